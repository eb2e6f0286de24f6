/*
 * Triggers a scare once the player's fear reaches 100. Update arms a 10-second countdown, and
 * FixedUpdate runs it down only outside scare events, cutscenes, menus and safe rooms. On expiry
 * it places the hand at the player and starts ScareEvent if the surroundings are clear, or retries
 * after a short wait. Dropping fear below 100 disarms it.
 */
using UnityEngine;
using DG.Tweening;

public class HandOfDeathBehaviour : MonoBehaviour
{
    public Transform Trf;

    public Renderer Rndr;

    public ScareEvent ScareEvent;

    private float scareTimer;

    private bool doScare;

    private bool fearMax;

    private PlayerBehaviour player;

    [Space]
    public SphereCollider[] SphereColliders;

    private void OnRoomChange(RoomController _prevRoom, RoomController _newRoom)
    {
        // If the armed countdown has one second or less left when the room changes, it is raised
        // to one second, so the scare cannot fire the instant a room is entered.
        if (doScare && scareTimer <= 1f)
        {
            scareTimer = 1f;
        }
    }
    private void Awake()
    {
        Rndr.enabled = false;
    }
    private void Start()
    {
        player = MasterManager.Scene.Player;

        MasterManager.Scene.OnRoomChange += OnRoomChange;
    }
    private void FixedUpdate()
    {
        if (doScare && fearMax)
        {
            if (scareTimer > 0f)
            {
                if (!player.ScareEvent.ScareEventStarted && !player.Cutscene && !MasterManager.Scene.InGameMenu && !MasterManager.Scene.CurrentRoom.SafeRoom)
                {
                    scareTimer -= Time.deltaTime;
                }
            }
            else
            {
                if (CheckForEmptySpace())
                {
                    Trf.position = player.ThisTransform.position;
                    Rndr.enabled = true;
                    ScareEvent.InitEvent();
                    scareTimer = 0f;
                    doScare = false;
                }
                else
                {
                    // The retry delay is 5 seconds while any enemy sees the player, otherwise 0.5
                    // seconds.
                    scareTimer = MasterManager.Scene.EnemiesSeeingThePlayer > 0f ? 5 : 0.5f;
                }
            }
        }
    }

    private bool CheckForEmptySpace()
    {
        PlayerBehaviour playerBehaviour = player;
        // Any of these conditions blocks the scare outright, before any physics test is run.
        if (MasterManager.Scene.InGameMenu || playerBehaviour.DoingScriptedAnimation || playerBehaviour.StopAimingTime > 0f || playerBehaviour.isDead || playerBehaviour.InvulnerabilityTimer > 0f || playerBehaviour.ScareEvent.ScareEventStarted || playerBehaviour.Cutscene || MasterManager.Scene.EnemiesSeeingThePlayer > 0f || MasterManager.Scene.CurrentRoom.EnemyManagement.HeartInstances.Count > 0f)
        {
            return false;
        }

        bool check = true;
        for (int i = 0; i < SphereColliders.Length; i++)
        {
            SphereCollider sphereCollider = SphereColliders[i];
            // Each sphere is tested only against layer 9; any overlap marks the space as occupied
            // and stops the loop.
            if (Physics.CheckSphere(sphereCollider.transform.position, sphereCollider.radius, 1 << 9))
            {
                check = false;
                break;
            }
        }
        return check;
    }

    private void Update()
    {
        if (player.ScareEvent.ScareEventStarted)
        {
            return;
        }

        // Rearms after a finished scare: doScare was cleared when the scare fired, so while fear
        // stays at maximum a new 10-second countdown begins once the scare event is over.
        if (fearMax && !doScare)
        {
            scareTimer = 10f;
            doScare = true;
        }

        if (!fearMax)
        {
            if (player.NumericFear >= 100f)
            {
                scareTimer = 10f;
                doScare = true;
                fearMax = true;
            }
        }
        else if (player.NumericFear < 100f)
        {
            fearMax = false;
            doScare = false;
        }
    }
}
