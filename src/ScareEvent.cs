/*
 * Runs one scripted scare in the scene. When it is not launched from script, its trigger volume
 * calls RandomScareEventOnEnter on entry. If the player can be interrupted, that starts the intro
 * animation and sound and hands this event to the player's ScareEventSystem. That system later
 * calls DoScare after a failed prompt, or EndEvent when the sequence finishes, and each switches
 * the Animator to the scare or idle state. Animation names are hashed once in Start, so the hash
 * fields hold nothing useful before then.
 */
using MireZo;
using RogueMansion;
using UnityEngine;

// Scare Events is a specific type of fear event in which gameplay is interrupted to play a short cutscene
// that ends with an interactable object and a sound or jumpscare.

public class ScareEvent : MonoBehaviour
{
    private Transform thisTransform;

    [Space]
    #region scareEvent variables
    public EventTrigger Trigger;

    [Space]
    public Transform LookPoint;
    public Transform PlayerPoint;

    [Space]
    public Animator Anim;

    public Cinematic Cinematic;
    
    [Space]
    [Tooltip("Intro Animation Length = 12")]
    public State Intro;
    
    [Tooltip("Scare Animation Length = 9")]
    public State Scare;
    
    public string IdleAnimation;
    private int IdleAnimationHash;

    [Space]
    public UnityEngine.Events.UnityEvent OnEnd;
    
    /// <summary>
    /// Cleared after the first run unless debug is set; Update then switches the trigger off
    /// through this flag.
    /// </summary>
    public bool Active = true;
    
    private int roomsReset = 0;

    [System.Serializable]
    public struct State
    {
        public string Animation;
        public AudioObject AudioObject;
        public Transform SoundPoint;
        
        /// <summary>
        /// Filled in Start from Animation via Animator.StringToHash.
        /// </summary>
        [HideInInspector] public int AnimationHash;
        public UnityEngine.Events.UnityEvent OnStateStart;
    }

    [Space(15)]
    public bool LaunchFromScript;

    public bool debug;

    #endregion

    private void Start()
    {
        thisTransform = transform;
        
        // Init Events
        if (!LaunchFromScript)
        {
            // OneTime stays false because the trigger is re-enabled or disabled every frame in
            // Update from the room cooldown and Active.
            Trigger.AddOnEnterEvent(RandomScareEventOnEnter);
            Trigger.OneTime = false;
            Trigger.Active = MasterManager.Scene.ScareEventRoomCooldown < 1 && Active;
        }

        // Set animation hash keys
        Intro.AnimationHash = Animator.StringToHash(Intro.Animation);
        Scare.AnimationHash = Animator.StringToHash(Scare.Animation);
        IdleAnimationHash = Animator.StringToHash(IdleAnimation);
    }

    /// <summary>
    /// Script-launched events always run; a trigger-launched one reaches here through
    /// RandomScareEventOnEnter and runs while it is still Active.
    /// </summary>
    public void InitEvent()
    {
        if(LaunchFromScript || Active) {
            Intro.OnStateStart?.Invoke();
            MasterManager.Scene.Player.ScareEvent.InitEvent(this);
            // Clearing Active before the animation plays keeps a second trigger entry from
            // starting the same event again.
            if (!debug) Active = false;
            Anim.Play(Intro.AnimationHash, 0, 0);
            Intro.AudioObject.Play(Intro.SoundPoint);
        }
    }

    public void DoScare()
    {
        Scare.OnStateStart?.Invoke();
        
        // Blends into the scare state on layer 0 over a 0.125 normalized transition instead of
        // snapping to it.
        Anim.CrossFade(Scare.AnimationHash, 0.125f, 0);
        Scare.AudioObject.Play(Scare.SoundPoint);
    }

    public void EndEvent()
    {
        Anim.Play(IdleAnimationHash, 0, 0);
        
        OnEnd?.Invoke();
        MasterManager.InputManager.Vibrate(MasterManager.InputManager.HIGH_LEVEL_VIBRATION.x,
            MasterManager.InputManager.HIGH_LEVEL_VIBRATION.y, 0.4f, 0.4f);
    }

    public void RandomScareEventOnEnter()
    {
        // In debug mode every guard below is skipped, and the random roll is forced to pass.
        if (!debug) {
            if (LaunchFromScript) return;
            
            var player = MasterManager.Scene.Player;
            // Entry is ignored while the player can't be interrupted or another scare, cutscene or
            // enemy encounter is already in progress.
            if (MasterManager.Scene.CurrentRoom.SafeRoom
                 || player.NumericFear >= 100
                 || player.ScareEventCoolDownTimer > 0
                 || player.DoingScriptedAnimation
                 || player.isDead
                 || player.InvulnerabilityTimer > 0
                 || player.ScareEvent.ScareEventStarted
                 || player.Cutscene
                 || MasterManager.Scene.EnemiesSeeingThePlayer > 0
                 || MasterManager.Scene.IgnoreAllFearEvents) {
                return;
            }
        }
        
        // Valid entries still depend on MathTools.RandomBool unless debug forces the start.
        if (MathTools.RandomBool || debug) InitEvent();
    }

    private void Update()
    {
        if (LaunchFromScript) return;
        
        // Kept in sync every frame, so the trigger only fires while the room cooldown is below 1
        // and the event is still Active.
        Trigger.Active = MasterManager.Scene.ScareEventRoomCooldown < 1 && Active;
    }
}
