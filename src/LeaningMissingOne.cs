/*
 * Drives a wounded NPC leaning on a wall, choosing its pose and behaviour from two flags on
 * Behaviour.InstanceData: leftBehind and rescued. Awake hooks the Behaviour's spawn, disable and
 * rescue events and the room's enemy-death event. OnSpawn then does one of three things: it sets
 * up a fight (cover pose, at least two enemies, random spawns off), replays the cleared state, or
 * shows the corpse. Each enemy death calls CheckEnemies, which frees the NPC once the room's enemy
 * list is empty. The stand-up interaction then hides the swap behind a fade, destroys this object
 * and spawns a new instance built from the rescued data.
 */
using System.Collections.Generic;
using UnityEngine;
using MireZo;

public class LeaningMissingOne : MonoBehaviour
{
    public MissingOneBehaviour Behaviour;
    public Animator Anim;
    public InteractableObject StandUpInteraction;
    public InteractableObject FinalInteraction;
    public GameObject Blood;
    public MireZo.AudioObject Scream;
    public Cinematic Intro;
    public string IntroDialogKey;
    /// <summary>
    /// Delay in seconds before FixedUpdate may start the intro; Awake sets it to 0.1.
    /// </summary>
    float timer;
    bool introShowed;

    /// <summary>
    /// Facing stored in OnSpawn after the wall offset; ResetRotationAndAnim restores it when an
    /// inspection ends.
    /// </summary>
    Vector3 orgForward;

    /// <summary>
    /// Set by OnApplicationQuit so that OnDestroy skips unsubscribing while the application shuts
    /// down.
    /// </summary>
    bool quit;

    /// <summary>
    /// Raises the player's invulnerability timer to at least 1 and leaves a larger value untouched;
    /// it runs as an intro end listener.
    /// </summary>
    void SetInvulnerability()
    {
        if (MasterManager.Scene.Player.InvulnerabilityTimer < 1)
            MasterManager.Scene.Player.InvulnerabilityTimer = 1f;
    }

    private void FixedUpdate()
    {
        // The intro only runs for an NPC that is still waiting to be rescued; a left-behind or
        // rescued one skips it.
        if (!Behaviour.InstanceData.leftBehind && !Behaviour.InstanceData.rescued)
        {
            if (timer > 0)
            {
                // Inside FixedUpdate, Time.deltaTime returns the fixed step, so the 0.1 s delay
                // counts down in physics ticks.
                timer -= Time.deltaTime;
                return;
            }
            if (!introShowed)
            {
                // Unscaled time lets the animator run regardless of Time.timeScale during the
                // cinematic; an end listener switches it back to Normal.
                Anim.updateMode = AnimatorUpdateMode.UnscaledTime;
                Intro.OnEnd.AddListener(() => MasterManager.Tips.ShowTip("MissingOne"));
                Intro.OnEnd.AddListener(() => Anim.updateMode = AnimatorUpdateMode.Normal);
                Intro.OnEnd.AddListener(SetInvulnerability);
                Intro.OnStart.AddListener(() => MasterManager.Scene.Player.ShowCinematicDialog(MasterManager.LocalizationManager.GetString(IntroDialogKey), 2.25f));
                Intro.OnStart.AddListener(() => Scream.PlayIgnoringPause(transform.position));
                // The listeners are registered before StartCinematic so they are in place when it
                // starts; introShowed stops them from being added again on later ticks.
                Intro.StartCinematic();

                introShowed = true;
            }
        }
    }

    public void Awake()
    {
        timer = 0.1f;
        Behaviour.OnSpawn += OnSpawn;
        Behaviour.OnDisabled += OnDisabled;
        Behaviour.OnRescued += OnRescued;

        // Subscribes to whichever room is current at Awake.
        MasterManager.Scene.CurrentRoom.OnEnemyDeath += CheckEnemies;
    }

    /// <summary>
    /// Frees the NPC once the room has no enemy instances left, unless it was left behind. The
    /// argument is never read, so OnSpawn can pass null. A first rescue blends into the wounded
    /// pose over one second, while an already-rescued NPC snaps straight to it from frame 0.
    /// </summary>
    public void CheckEnemies(EnemyBehaviour _enemy)
    {
        if (!Behaviour.InstanceData.leftBehind && Behaviour.Room.EnemyManagement.EnemyInstances.Count == 0)
        {
            if (!Behaviour.InstanceData.rescued)
            {
                Anim.CrossFade("Leaning On Wall - Wounded", 1f, 0);
            }
            else
            {
                Anim.Play("Leaning On Wall - Wounded", 0, 0);
            }
            Behaviour.Rescued(false);
            // The stand-up interaction only becomes usable here, after the room is clear.
            StandUpInteraction.Active = true;
            Behaviour.ToggleLookIK(true);
        }
    }

    void OnSpawn()
    {
        FinalInteraction.OnStopInspection.AddListener(OnInteractionEnd);
        FinalInteraction.OnInteract.AddListener(OnInteractionStart);
        // Pushes the NPC 0.542 units backwards along its own facing, before that facing is stored.
        transform.position += transform.forward * -0.542f;

        orgForward = transform.forward;
        if (!Behaviour.InstanceData.leftBehind)
        {
            if (!Behaviour.InstanceData.rescued)
            {
                Anim.Play("Leaning On Wall - Wounded Cover", 0, 0);

                MasterManager.Scene.CurrentRoom.MissingOneManagement.MissingOneInDanger = true;

                // Tops the room up so it holds at least two enemies while the NPC waits.
                if (Behaviour.Room.EnemyManagement.EnemyInstances.Count < 2)
                {
                    Behaviour.Room.EnemyManagement.CreateEnemies(2);
                }

                // Random spawns stay off while the NPC waits; OnDisabled turns them back on if it
                // is abandoned.
                Behaviour.Room.DisableEnemySpawns = true;
            }
            else
            {
                // A rescued NPC re-enters the cleared state: with no enemies present, CheckEnemies
                // restores the wounded pose and the interaction.
                CheckEnemies(null);
            }
        }
        else
        {
            // Left-behind state: death pose and blood, and the room no longer counts the NPC as in
            // danger.
            MasterManager.Scene.CurrentRoom.MissingOneManagement.MissingOneInDanger = false;
            Anim.Play("Leaning On Wall - Death", 0, 0);
            Blood.SetActive(true);
        }
    }

    void OnDisabled()
    {
        // Queues this object on the room's cleanup list whatever its state.
        MasterManager.Scene.CurrentRoom.EntitiesToClean.Add(gameObject);

        // Leaving while the NPC is unrescued and enemies are alive marks it as left behind, so its
        // next spawn takes the death branch. It also re-arms random enemy spawns for the room.
        if (!Behaviour.InstanceData.rescued && Behaviour.Room.EnemyManagement.EnemyInstances.Count > 0)
        {
            Behaviour.InstanceData.leftBehind = true;
            Behaviour.Room.DisableEnemySpawns = false;
            Behaviour.Room.randomEnemiesSpawnEventLaunched = false;
        }

        MasterManager.Scene.CurrentRoom.MissingOneManagement.MissingOneInDanger = false;
    }

    void OnRescued()
    {
        Behaviour.InstanceData.rescued = true;
        MasterManager.Scene.CurrentRoom.MissingOneManagement.MissingOneInDanger = false;
    }

    public void OnLeaningInteraction()
    {
        // Turned off first so the interaction can't be triggered again during the fade.
        StandUpInteraction.Active = false;

        // OnLeaningInteractionPost is passed as the fade's callback, so the swap happens after the
        // fade is set up.
        MasterManager.Scene.Player.CinematicFade(true, .5f, 0, true, OnLeaningInteractionPost);
        MasterManager.Scene.Player.SetStopTime(500f, true);
    }

    public void OnLeaningInteractionPost()
    {
        Anim.Play("Idle Wounded", 0, 0);
        // Turns to face the player on the horizontal plane; zeroing y keeps the NPC upright when
        // their heights differ.
        Vector3 dir = MasterManager.Scene.Player.ThisTransform.position - transform.position;
        dir.y = 0;
        transform.forward = dir;

        MasterManager.Scene.Player.CinematicFade(false, .5f, .5f, false);
        MasterManager.Scene.CurrentRoom.MissingOneManagement.RemoveMissingOneInstance(Behaviour.InstanceData);
        MasterManager.Scene.CurrentRoom.SpawnedMissingOnes.Remove(Behaviour);
        // Unity destroys the object at the end of the frame, so the next line can still read
        // Behaviour.InstanceData.
        Destroy(gameObject);

        // Replaces this NPC with a new instance created from the rescued data of the same missing
        // one.
        MasterManager.Scene.CurrentRoom.MissingOneManagement.SpawnMissingOne(MasterManager.Scene.CurrentRoom.MissingOneManagement.CreateMissingOne(Behaviour.InstanceData.missingOne.RescuedData));
    }

    public void OnLeaningInteractionEnd()
    {

    }

    /// <summary>
    /// Keeps only the second dialog key, so DialogKey needs at least two entries. It then removes
    /// itself from OnInteract, so the swap happens once.
    /// </summary>
    public void SetLastDialog()
    {
        string dialog = FinalInteraction.DialogKey[1];
        FinalInteraction.DialogKey = new string[] { dialog };
        FinalInteraction.OnInteract.RemoveListener(SetLastDialog);
    }

    public void OnInteractionEnd()
    {
        // Undoes OnInteractionStart: the animator goes back to scaled time and the NPC to its
        // original facing.
        Anim.updateMode = AnimatorUpdateMode.Normal;
        ResetRotationAndAnim();
    }

    public void OnInteractionStart()
    {
        // Faces the player horizontally for the inspection and runs the animator on unscaled time
        // until OnInteractionEnd.
        Vector3 dir = MasterManager.Scene.Player.ThisTransform.position - transform.position;
        dir.y = 0;
        transform.forward = dir;
        Anim.updateMode = AnimatorUpdateMode.UnscaledTime;
    }

    private void OnApplicationQuit()
    {
        quit = true;
    }

    private void OnDestroy()
    {
        if (quit)
            return;
        Behaviour.Room.OnEnemyDeath -= CheckEnemies;
    }

    void ResetRotationAndAnim()
    {
        transform.forward = orgForward;
    }
}
