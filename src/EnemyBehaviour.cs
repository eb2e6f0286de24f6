/*
 * Drives one enemy. It runs a layered state machine with ten layers, moves through a kinematic
 * character motor that reads eased rotation and velocity targets fed from pathfinding, checks
 * whether the player is in sight, reacts to hits with damage, stun or flinch, and plays a dissolve
 * effect on spawn and on death. Animation events registered in Initialize call back into
 * NextState, EmptyState, PlayEvent and the dodgeable-attack methods. DefineStates has to run
 * before the first Update, because Update enters initState on layer 0 and SetState expects states
 * that are already initialized. Update runs each non-empty layer's Stay. LateUpdate refreshes the
 * player distance and sight data that states read. Scene-wide counters of chasing and seeing
 * enemies are kept in step through the Add and Remove counter methods.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using KinematicCharacterController;
using MireZo;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.AI;
using System;
using DG.Tweening;

public class EnemyBehaviour : MonoBehaviour, ICharacterController, ITargetable
{
    /// <summary>
    /// When false, Update only eases rotation and then returns, and FixedUpdate does nothing.
    /// DeactivateAI clears it.
    /// </summary>
    internal bool active = true;
    /// <summary>
    /// Holds one state per layer, ten layers in all; Update's state loop is hard-coded to ten to
    /// match. A layer's reference is kept even after its NULL flag is set again, so the flags in
    /// currentStateNULL, not this array, mark a layer as empty.
    /// </summary>
    private EnemyState[] currentState = new EnemyState[10];
    /// <summary>
    /// Starts all true so that the first SetState on each layer skips Exit, and so that Update
    /// enters initState on layer 0. ResetPosition sets them all true again, which makes the next
    /// Update restart from initState.
    /// </summary>
    private bool[] currentStateNULL = new bool[10] { true, true, true, true, true, true, true, true, true, true };

    /// <summary>
    /// Read and written only when UsingInstanceData is set; health and fear are mirrored into it on
    /// spawn and on every hit.
    /// </summary>
    [HideInInspector] public EnemyManagement.EnemyInstanceData InstanceData;
    [HideInInspector] public EnemyManagement.HeartInstanceData HeartInstance;

    /// <summary>
    /// Changes the fear added on first sighting, the shotgun stun multiplier, the magnum damage
    /// bonus and the clamp on a weapon's stun multiplier.
    /// </summary>
    public bool Boss;
    public bool UsingInstanceData;

    [Space, Header("Basics")] 
    public int Health = 100;
    [HideInInspector] public int MaxHealth = 100;
    [Space] public bool CanBeStunned = true;
    /// <summary>
    /// Used as a percent threshold in EnemyDeath against Random.Range(0, 101); halved on
    /// fear-enhanced spawns.
    /// </summary>
    public int StunFactor = 10;
    [HideInInspector] public float StunFactorMultiplier = 1;
    [HideInInspector] public bool DoFlinchState = true;
    
    private Transform thisTransform;

    /// <summary>
    /// Per-layer state that the NextState animation event switches to; SetNextState fills it ahead
    /// of time.
    /// </summary>
    private EnemyState[] nextState = new EnemyState[10];

    /// <summary>
    /// When HitFX is Sparks and ShowInvulnerableTip is set, OnHit queues the invulnerable-enemy
    /// tip.
    /// </summary>
    public enum HitEffect 
    {
        Blood = 0,
        Armour = 1,
        Parry = 2,
        Sparks = 3,
    }

    /// <summary>
    /// A value of exactly 360 skips both the in-front test and the angle test in LateUpdate, so
    /// only distance and height decide sight.
    /// </summary>
    [Space, Range(1,360), SerializeField] float visionAngle = 70f;
    [SerializeField] private float maxSightDistance = Mathf.Infinity;
    /// <summary>
    /// Eased copy of Rotation that Update moves toward the target; the motor reads this, not
    /// Rotation, in UpdateRotation.
    /// </summary>
    private Quaternion lerpedRotation = new Quaternion();
    /// <summary>
    /// Sum of Push calls since the last motor velocity update; added once in UpdateVelocity and
    /// then cleared.
    /// </summary>
    private Vector3 pushMovement = new Vector3();
    /// <summary>
    /// Written every frame by the Force coroutine and added on every motor update while it is
    /// non-zero, so it persists until the coroutine ends or is stopped.
    /// </summary>
    private Vector3 forceMovement = new Vector3();
    /// <summary>
    /// Only one force runs at a time; AddImpulseForce, ResetPosition, Teleport and StopAllForces
    /// stop it through this handle.
    /// </summary>
    private Coroutine forceCoroutine;
    private Vector3 pathDirection = new Vector3();
    private Vector3 lerpedVelocity = new Vector3();
    /// <summary>
    /// Target rotation and velocity; states and MoveToDestination write these, and Update eases
    /// lerpedRotation and lerpedVelocity toward them.
    /// </summary>
    [HideInInspector] public Quaternion Rotation = new Quaternion();
    [HideInInspector] public Vector3 Velocity = new Vector3();
    /// <summary>
    /// Guards MoveToDestination and StopMovingToDestination so that pathfinding is switched on or
    /// off only on a change.
    /// </summary>
    private bool movingToDestination;

    private RoomController room;

    private bool isDead = false;

    private bool playerOnSight = false;
    private float playerDistance;
    private Vector3 playerPosition;
    private Vector3 playerDirection;
    private Vector3 playerFlatDirection;
    /// <summary>
    /// A single block is reused for every renderer; each SetPropertyBlock call applies the current
    /// dissolve value to that renderer.
    /// </summary>
    private MaterialPropertyBlock dissolveMaterialPropertyBlock;
    private int dissolveID = Shader.PropertyToID("_DissolvePercent");
    private int bloodID = Shader.PropertyToID("_DetailIntensity");
    private float dissolveValue;

    /// <summary>
    /// Spawn position as read back from the nav agent; ResetPosition returns the motor and the
    /// agent here.
    /// </summary>
    [HideInInspector] public Vector3 originalPosition;
    [HideInInspector] public Quaternion originalRotation;

    /// <summary>
    /// Offsets several per-enemy IDs: flinch audio uses 1000 + EnemyID, dissolve tweens use -2000 +
    /// EnemyID, and dodgeable attacks use EnemyID plus the event's int. It is also compared with
    /// the room's attacking ID and the player's aimed enemy.
    /// </summary>
    [Space, HideInInspector] public int EnemyID = 0;
    [Space] public KinematicCharacterMotor CharacterMotor;
    [SerializeField] private Pathfinding pathfinding;
    /// <summary>
    /// Appended as the last entry by DefineStates and used to clear a layer, by EmptyState and by
    /// StopLayer flags in SetState.
    /// </summary>
    [SerializeField] private EnemyState layeredEmptyState;
    [SerializeField] private Animator animator;
    [SerializeField] private MLPASAnimatorSFXController animatorSFX;
    [SerializeField] private Collider aiCollision;
    [SerializeField] private Transform targetPointTrf;
    /// <summary>
    /// Captured in Awake from the target point's local Y; LateUpdate pins the target point back to
    /// this height every frame.
    /// </summary>
    public float TargetYPos;

    [SerializeField] private ShadowMeshController shadow;
    [SerializeField] private AlignPosition shadowAlignPosition;

    /// <summary>
    /// Set to 0.25 s when a stun animation starts. While it is positive, SetState ignores every
    /// state except deathState, so a stun cannot be cut short at once.
    /// </summary>
    private float avoidChangeStateTimer;
    /// <summary>
    /// Set by the tackle branch of OnHit and cleared when tackleTimer runs out or any regular
    /// weapon hit lands. While it is set, this enemy pushes harder and can knock other enemies it
    /// runs into.
    /// </summary>
    [HideInInspector] public bool Tackled = false;
    private bool playFlinchSound;
    [HideInInspector] public bool IgnoreFlinchSound;
    private AudioObject flinchAO;
    /// <summary>
    /// Cooldown of 0.5 s between flinch voice clips, counted down in FixedUpdate.
    /// </summary>
    private float flinchSoundTimer;
    /// <summary>
    /// Cooldown set to StunIntervalTime after a stun; random and critical stuns are blocked until
    /// it reaches zero, but ForceStun is not.
    /// </summary>
    private float stunTimer;
    /// <summary>
    /// While positive, a pending playerSpotted flag is held back in Update; ResetPosition sets it
    /// to 1 s.
    /// </summary>
    private float ignorePlayerTimer;
    [HideInInspector] public bool HasFlare = false;
    [HideInInspector] public AttachedFlare Flare;

    private bool hasTimedActions = false;
    /// <summary>
    /// Fixed pool of ten slots; the add and remove methods clamp IDs to 0..9, so out-of-range IDs
    /// reuse the first or last slot.
    /// </summary>
    private TimedAction[] timedActions = new TimedAction[10];

    public UnityAction OnEnemyLoad;
    public UnityAction OnEnemyReset;
    public UnityAction OnEnemyDeath;
    public UnityAction OnEnemyStart;
    public UnityAction OnEnemyHit;
    public UnityAction OnEnemyStun;
    public UnityAction OnEnemyFlinch;
    public UnityAction OnPlayerSpotted;
    public UnityAction OnFearEnhanced;
    public UnityAction OnHealthChanged;
    public UnityAction OnCompleteSpawnDissolve;
    public UnityAction OnCompleteDeathDissolve;
    public UnityAction OnStartDissolveAnimation;
    /// <summary>
    /// Set per hit in OnHit from the weapon type and the distance, then read by the stun roll in
    /// EnemyDeath.
    /// </summary>
    private float stunFactorWeaponMultiplier;
    /// <summary>
    /// Assigning moves this enemy's registration from the old room to the new one; assigning the
    /// same room unregisters it and then registers it again.
    /// </summary>
    public RoomController Room
    {
        get
        {
            return room;
        }
        set
        {
            if (room != null)
            {
                room.UnregisterEnemy(this);
            }
            room = value;
            room.RegisterEnemy(this);
        }
    }

    /// <summary>
    /// Setting a non-null clip enables flinch voice playback; setting null disables it.
    /// </summary>
    public AudioObject FlinchAO
    {
        get
        {
            return flinchAO;
        }
        set
        {
            flinchAO = value;
            playFlinchSound = value != null;
        }
    }

    public float PlayerDistance { get => playerDistance; }
    public Vector3 PlayerDirection { get => playerDirection; }
    public Vector3 PlayerFlatDirection { get => playerFlatDirection; }
    public Vector3 PlayerPosition { get => playerPosition; }
    public bool PlayerOnSight { get => playerOnSight; }
    bool ITargetable.Listed { get { return enemyListed; } set { enemyListed = value; } }
    /// <summary>
    /// TargetPoint and CriticalPoint return the same transform.
    /// </summary>
    public Transform TargetPoint
    {
        get => targetPointTrf;
    }

    public Transform CriticalPoint
    {
        get => targetPointTrf;
    }

    /// <summary>
    /// Also requires movementLerp above 0.1, so it reads true only once the movement animation
    /// blend has actually ramped up.
    /// </summary>
    public bool MovingToDestination { get => movingToDestination && movementLerp > 0.1f; }
    public bool IsDead { get => isDead;}
    public Renderer[] Visuals { get => visuals; }
    public Pathfinding Pathfinding { get => pathfinding; }
    public float TackleTimer { get => tackleTimer; set => tackleTimer = value; }
    public bool ChasingThePlayer { get => chasingThePlayer; }
    public bool WaitingForTurn { get => waitingForTurn; }
    public float IgnorePlayerTimer { get => ignorePlayerTimer; set => ignorePlayerTimer = value; }
    public float DissolveValue { get => dissolveValue; }
    public bool Spawned { get => spawned; }
    public MLPASAnimatorSFXController AnimatorSFX { get => animatorSFX; set => animatorSFX = value; }
    public Animator Animator { get => animator; set => animator = value; }

    /// <summary>
    /// The flags make repeated calls harmless: each scene counter goes up at most once until the
    /// matching Remove call. With _onlySeeing only the seeing counter can change. Fear is added
    /// once per instance data, through FearAdded: non-bosses add the shared increase, and bosses
    /// set the value 99 with different flags.
    /// </summary>
    public void AddEnemyToChasingPlayerCounter(bool _onlySeeing = false)
    {
        if (!_onlySeeing && !chasingThePlayer)
        {
            chasingThePlayer = true;
            MasterManager.Scene.EnemiesChasingThePlayer++;
        }

        if (!seeingThePlayer)
        {
            seeingThePlayer = true;
            MasterManager.Scene.EnemiesSeeingThePlayer++;

            if (UsingInstanceData && !InstanceData.FearAdded)
            {
                if (!Boss)
                {
                    MasterManager.Scene.Player.SetFear(MasterManager.ENEMY_FEAR_INCREASE_AMOUNT, true, false);
                }
                else
                {
                    MasterManager.Scene.Player.SetFear(99, false, true);
                }
                InstanceData.FearAdded = true;
            }
        }
    }

    /// <summary>
    /// The chasing counter drops only when _onlySeeing is false, but the seeing counter drops
    /// whenever this enemy is counted as seeing, whatever the argument.
    /// </summary>
    public void RemoveEnemyFromChasingPlayerCounter(bool _onlySeeing = false)
    {
        if (!_onlySeeing && chasingThePlayer)
        {
            chasingThePlayer = false;
            MasterManager.Scene.EnemiesChasingThePlayer--;
        }

        if (seeingThePlayer)
        {
            seeingThePlayer = false;
            MasterManager.Scene.EnemiesSeeingThePlayer--;
        }
    }

    /// <summary>
    /// Does nothing while the player's scare event runs. Otherwise it makes this enemy the scene's
    /// main enemy and fires OnPlayerSpotted. This happens only once per component, because
    /// playerSpottedEvent is private and is only ever set to true.
    /// </summary>
    public void SpotPlayer()
    {
        if (MasterManager.Scene.Player.ScareEvent.ScareEventStarted)
        {
            return;
        }
        
        if (!playerSpottedEvent)
        {
            MasterManager.Scene.CurrentMainEnemy = this;
            OnPlayerSpotted?.Invoke();

            playerSpottedEvent = true;
        }
    }

    /// <summary>
    /// Passing false also snaps the eased value, so the motor turns at once instead of easing
    /// toward the new rotation.
    /// </summary>
    public void SetRotation(Quaternion _rot, bool _doLerp = true)
    {
        if (!_doLerp)
        {
            lerpedRotation = _rot;
        }
        Rotation = _rot;
    }

    /// <summary>
    /// Passing false also snaps lerpedVelocity, so the motor uses the new velocity on its next
    /// update without easing.
    /// </summary>
    public void SetVelocity(Vector3 _vel, bool _doLerp = true)
    {
        if (!_doLerp)
        {
            lerpedVelocity = _vel;
        }
        Velocity = _vel;
    }

    public void Move(Vector3 _pos)
    {
        CharacterMotor.MoveCharacter(_pos);
    }

    public void ShowCombatTip()
    {
        MasterManager.Tips.ShowTip("Combat");
    }

    /// <summary>
    /// Places and prepares the enemy at a spawn point. _health of -1 keeps the prefab health, and
    /// _fear of -1 lets the fear roll decide, while any positive _fear forces fear enhancement.
    /// With _doDissolveEffect the enemy fades in from fully dissolved and counts as spawned only
    /// after setup.
    /// </summary>
    public void SpawnEnemy(EnemySpawnPoint _spawnPoint, int _health = -1, int _fear = -1, bool _doDissolveEffect = true, bool _playerAlreadySpotted = false)
    {
        spawned = !_doDissolveEffect;
        playerSpotted = _playerAlreadySpotted;

        // The Room setter registers this enemy with the current room.
        Room = MasterManager.Scene.CurrentRoom;

        // Random offset of up to 0.32 m on the ground plane, so that enemies from the same spawn
        // point do not stack.
        Vector2 random = UnityEngine.Random.insideUnitCircle * 0.32f;
        Vector3 pos = _spawnPoint.transform.position + Vector3.right * random.x + Vector3.forward * random.y;
        Quaternion rot = _spawnPoint.transform.rotation;
        if (playerSpotted)
        {
            Vector3 _direction = MasterManager.Scene.Player.ThisTransform.position - pos;
            _direction.y = 0;
            _direction.Normalize();
            rot = Quaternion.LookRotation(_direction);
        }

        originalPosition = pos;
        originalRotation = rot;
        transform.position = pos;
        transform.rotation = rot;

        // The first-enemy cinematic runs only when tips are on, the "combat" tip has not been
        // shown yet and a cinematic is assigned. The player gets 3 s of invulnerability, and the
        // enemy and the cinematic's end camera are turned toward the player.
        if (MasterManager.SaveGameManager.CurrentData.ShowTips() && 
            !MasterManager.SaveGameManager.CurrentData.GameData.TipsShown.Contains("combat") && 
            FirstEnemyCinematic != null)
        {
            firstEnemy = true;
            _playerAlreadySpotted = false;
            
            MasterManager.Scene.Player.InvulnerabilityTimer = 3;
            FirstEnemyAO.PlayIgnoringPause(transform.position);
            
            Vector3 _direction = MasterManager.Scene.Player.ThisTransform.position - transform.position;
            _direction.y = 0;
            _direction.Normalize();
            rot = Quaternion.LookRotation(_direction);
            
            transform.rotation = rot;
            originalRotation = rot;

            FirstEnemyCinematic.EndCameraForward.forward = _direction;

            FirstEnemyCinematic.StartCinematic();

        }

        // The spawn position is passed through the agent's nextPosition and read back, so that the
        // stored origin is the position the agent holds; ResetPosition later returns to that
        // point.
        Pathfinding.NavMeshAgent.nextPosition = originalPosition;
        originalPosition = Pathfinding.NavMeshAgent.nextPosition;
        CharacterMotor.SetPositionAndRotation(pos, rot, true);
        pathfinding.WarpAgent(originalPosition);
        Rotation = rot;
        lerpedRotation = rot;

        bool _wasNotSpawned = false;
        // Without a dissolve spawn the renderers are set to fully dissolved (1) and
        // ToggleDissolve(false) tweens them to 0. Otherwise they are shown at once with the shadow
        // on.
        if (!spawned)
        {
            dissolveValue = 1;
            UpdateDissolve();
            ToggleDissolve(false);
            _wasNotSpawned = true;
        }
        else
        {
            dissolveValue = 0;
            UpdateDissolve();
            shadow.ToggleShadow(true);
        }

        // Rolls 1..100 against the player's fear clamped to 30..75. Because && binds tighter than
        // ||, a positive _fear forces enhancement even when the room already has one. Example:
        // fear 50 gives a 50% chance, fear 90 caps at 75%, and fear 20 fails the 25 minimum. The
        // first enemy and explicit -1/0 fear values never roll in.
        if (CanBeFearEnhanced)
        {
            int _random = UnityEngine.Random.Range(1, 101);
            int _fearRequired = Mathf.RoundToInt(Mathf.Clamp(MasterManager.Scene.Player.NumericFear, 30f, 75f));
            if ((!Room.FearEnhancedEnemy) && (!firstEnemy) && (_fear == -1) && (MasterManager.Scene.Player.NumericFear >= 25f) && (_random <= _fearRequired)
                || (_fear > 0))
            {
                FearEnhanced = true;

                OnFearEnhanced?.Invoke();
                Room.FearEnhancedEnemy = true;
            }
        }

        // Fear enhancement scales health by 1.5 and rounds it (100 to 150), sets the damage
        // multiplier to 1.5, halves and rounds StunFactor (10 to 5) and lowers the voice pitch to
        // 0.8.
        if (FearEnhanced)
        {
            Health = Mathf.RoundToInt(Health * 1.5f);
            DamageMultiplier = 1.5f;
            float _stun = StunFactor;
            _stun *= 0.5f;
            if (_stun < 0)
            {
                _stun = 1;
            }
            StunFactor = Mathf.RoundToInt(_stun);
            VoicePitchMultiplier = 0.8f;
        }

        // MaxHealth is taken before the _health override, so restoring a damaged enemy keeps its
        // full maximum and only lowers the current health.
        MaxHealth = Health;

        if (_health > -1)
        {
            Health = _health;
        }

        if (UsingInstanceData)
        {
            InstanceData.Health = Health;
            InstanceData.Fear = FearEnhanced ? 1 : 0;
        }

        OnEnemyLoad?.Invoke();

        if (_wasNotSpawned)
        {
            spawned = true;
        }
    }

    /// <summary>
    /// Builds the state list from the arguments plus layeredEmptyState as the final entry; for
    /// example three states give an array of four. Each state is bound to this enemy, its animation
    /// name is hashed, and it is initialized and marked init. The last state of each special type
    /// (Stun, Flinch, Idle, Death) becomes stunState, flinchState, initState or deathState, so a
    /// later duplicate overrides an earlier one.
    /// </summary>
    public void DefineStates(params EnemyState[] _enemyStates)
    {
        int _statesAmount = _enemyStates.Length + 1;
        enemyStates = new EnemyState[_statesAmount];

        for (int i = 0; i < _statesAmount; i++)
        {
            if (i < _statesAmount - 1)
            {
                enemyStates[i] = _enemyStates[i];
            }
            else
            {
                enemyStates[i] = layeredEmptyState;
            }
            EnemyState _state = enemyStates[i];

            _state.behaviour = this;
            _state.AnimationID = Animator.StringToHash(_state.AnimationName);
            _state.Init();
            _state.init = true;
            if (_state.Type == EnemyState.StateType.Stun)
            {
                stunState = _state;
            }
            else if (_state.Type == EnemyState.StateType.Flinch)
            {
                flinchState = _state;
            }
            else if (_state.Type == EnemyState.StateType.Idle)
            {
                initState = _state;
            }
            else if (_state.Type == EnemyState.StateType.Death)
            {
                deathState = _state;
            }
        }
    }

    /// <summary>
    /// Compares references on one layer only; because emptying a layer keeps the old reference,
    /// this can still match a state on a layer whose NULL flag is set.
    /// </summary>
    public bool CheckState(EnemyState _state, int _layer = 0)
    {
        return currentState[_layer] == _state;
    }

    public bool CheckStateAll(EnemyState _state)
    {
        for (int i = 0; i < currentState.Length; i++)
        {
            if (currentState[i] == _state)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Matches by animation hash and skips null slots, so different states that share an animation
    /// both match.
    /// </summary>
    public bool CheckStateAll(int _animationHash)
    {
        for (int i = 0; i < currentState.Length; i++)
        {
            if (currentState[i] != null && currentState[i].AnimationID == _animationHash)
            {
                return true;
            }
        }
        return false;
    }

    private void Awake()
    {
        Initialize();
        TargetYPos = targetPointTrf.localPosition.y;
    }

    /// <summary>
    /// Has to run before any dissolve update, because UpdateDissolve writes into the property block
    /// created here. It binds the motor to this controller and parks every timed action as
    /// inactive. It also registers the animation-event callbacks that animation clips invoke by
    /// method.
    /// </summary>
    public void Initialize()
    {
        dissolveMaterialPropertyBlock = new MaterialPropertyBlock();

        thisTransform = transform;
        CharacterMotor.CharacterController = this;

        for (int i = 0; i < timedActions.Length; i++)
        {
            timedActions[i] = new TimedAction(Vector2.one, false, null);
            timedActions[i].Active = false;
        }

        animatorSFX.RegisterCustomMethod(PlayEvent);
        animatorSFX.RegisterCustomMethod(NextState);
        animatorSFX.RegisterCustomMethod(AddDodgeableAttack);
        animatorSFX.RegisterCustomMethod(AddDodgeableAttackDownOnly);
        animatorSFX.RegisterCustomMethod(AddDodgeableAttackSidewaysAiming);
        animatorSFX.RegisterCustomMethod(EmptyState);
    }

    /// <summary>
    /// Runs the registered action at the event's int index, clamped to 0..14; a slot that was never
    /// registered is null, and invoking it throws.
    /// </summary>
    void PlayEvent(MLPASACustomPlayMethodParameters _params)
    {
        animationEvents[Mathf.Clamp(_params.CustomParameters.IntParameter, 0, animationEvents.Length - 1)]();
    }

    /// <summary>
    /// The three dodgeable-attack callbacks differ only in the final arguments passed to the
    /// player. Each one uses this enemy's target point and forward direction, and EnemyID plus the
    /// event int as the attack ID.
    /// </summary>
    public void AddDodgeableAttack(MLPASACustomPlayMethodParameters _params)
    {
        MasterManager.Scene.Player.AddDodgeableAttack(targetPointTrf, thisTransform.forward, _params.CustomParameters.FloatParameter, EnemyID+_params.CustomParameters.IntParameter, _params.CustomParameters.BoolParameter, _params.CustomParameters.StringParameter, false, false);
    }

    public void AddDodgeableAttackDownOnly(MLPASACustomPlayMethodParameters _params)
    {
        MasterManager.Scene.Player.AddDodgeableAttack(targetPointTrf, thisTransform.forward, _params.CustomParameters.FloatParameter, EnemyID+_params.CustomParameters.IntParameter, false, null, true, false);
    }

    public void AddDodgeableAttackSidewaysAiming(MLPASACustomPlayMethodParameters _params)
    {
        MasterManager.Scene.Player.AddDodgeableAttack(targetPointTrf, thisTransform.forward, _params.CustomParameters.FloatParameter, EnemyID+_params.CustomParameters.IntParameter, _params.CustomParameters.BoolParameter, _params.CustomParameters.StringParameter, false, true);
    }

    /// <summary>
    /// The event's int is used as the layer, both to pick the queued state and to set it; ignored
    /// after death.
    /// </summary>
    void NextState(MLPASACustomPlayMethodParameters _params)
    {
        if (isDead)
        {
            return;
        }
        SetState(nextState[_params.CustomParameters.IntParameter], _params.CustomParameters.IntParameter);
    }

    /// <summary>
    /// Clears the layer given by the event's int to the empty state; ignored after death.
    /// </summary>
    void EmptyState(MLPASACustomPlayMethodParameters _params)
    {
        if (isDead)
        {
            return;
        }
        SetState(layeredEmptyState, _params.CustomParameters.IntParameter);
    }

    public void SetNextState(EnemyState _nextState, int _layer = 0)
    {
        nextState[_layer] = _nextState;
    }
    /// <summary>
    /// Keeps the longer signature for callers; the animation arguments are dropped.
    /// </summary>
    public void SetNextState(EnemyState _nextState, int _layer, int _AnimationLayer, float _AnimationTransitionLength, int _AnimationID) => SetNextState(_nextState, _layer);

    /// <summary>
    /// IDs are clamped to 0..14, so any ID above 14 overwrites slot 14.
    /// </summary>
    public void RegisterAnimatorEvent(int _id, UnityAction _action)
    {
        animationEvents[Mathf.Clamp(_id, 0, animationEvents.Length - 1)] = _action;
    }

    public void AddTimedAction(int _id, float _time, bool _repeat, UnityAction _action)
    {
        AddTimedAction(_id, UnityEngine.Vector2.one * _time, _repeat, _action);
    }

    /// <summary>
    /// Reconfigures a pooled slot in place and rolls its first delay uniformly between time.x and
    /// time.y; a repeating action rolls again after each firing.
    /// </summary>
    public void AddTimedAction(int _id, UnityEngine.Vector2 _time, bool _repeat, UnityAction _action)
    {
        TimedAction _timedAction = timedActions[Mathf.Clamp(_id, 0, timedActions.Length - 1)];
        _timedAction.time = _time;
        _timedAction.action = _action;
        _timedAction.repeat = _repeat;
        _timedAction.Active = true;

        hasTimedActions = true;

        _timedAction.timer = UnityEngine.Random.Range(_timedAction.time.x, _timedAction.time.y);
    }

    public void RemoveTimedAction(int _id)
    {
        timedActions[Mathf.Clamp(_id, 0, timedActions.Length - 1)].Active = false;
    }

    /// <summary>
    /// Countdown driven only from FixedUpdate and only while Active. A one-shot action fires once
    /// when the timer reaches zero and then deactivates itself. A repeating action fires and rolls
    /// a new delay each time.
    /// </summary>
    [Serializable]
    public class TimedAction
    {
        public UnityEngine.Vector2 time;
        public bool repeat;
        public UnityAction action;
        public float timer;

        public bool Active;

        public TimedAction(UnityEngine.Vector2 _time, bool _repeat, UnityAction _action)
        {
            time = _time;
            repeat = _repeat;
            action = _action;
            // New instances start active; Initialize switches its pooled instances off right after
            // creating them.
            timer = UnityEngine.Random.Range(time.x, time.y);
            Active = true;
        }

        /// <summary>
        /// Subtracts fixedDeltaTime, so the delays are measured in physics time. For example, a
        /// timer of 0.05 with a 0.02 step fires on the third step.
        /// </summary>
        public void FixedStep()
        {
            timer -= Time.fixedDeltaTime;

            if (timer <= 0)
            {
                if (!repeat)
                {
                    if (Active)
                    {
                        action();
                    }
                    Active = false;
                }
                else
                {
                    action();
                    timer = UnityEngine.Random.Range(time.x, time.y);
                }
            }
        }
    }

    /// <summary>
    /// Shortcut that rotates the enemy during the force and has no end callback.
    /// </summary>
    public void AddImpulseForce(AnimationCurve _forceCurve, Vector3 _forceDirection, float _forceDuration = 1, float _multiplier = 1, Vector3 _rotDirection = new Vector3())
    {
        AddImpulseForce(false, null, _forceCurve, _forceDirection, _forceDuration, _multiplier, _rotDirection);
    }

    /// <summary>
    /// Replaces any running force. The previous force's end callback is invoked first so that it
    /// still runs when that force is cut short.
    /// </summary>
    public void AddImpulseForce(bool _ignoreRotation, UnityAction _OnEnd, AnimationCurve _forceCurve, Vector3 _forceDirection, float _forceDuration = 1, float _multiplier = 1, Vector3 _rotDirection = new Vector3())
    {
        if (forceCoroutine != null)
        {
            StopCoroutine(forceCoroutine);
            lastForceOnEndAction?.Invoke();
        }
        forceCoroutine = StartCoroutine(Force(_ignoreRotation, _OnEnd, _forceCurve, _forceDirection, _forceDuration, _multiplier, _rotDirection));
    }

    /// <summary>
    /// A negative layer applies the value to all ten layers.
    /// </summary>
    private void SetCurrentStateNULL(bool _value, int _layer = -1)
    {
        if (_layer < 0)
        {
            int _length = currentStateNULL.Length;
            for (int i = 0; i < _length; i++)
            {
                currentStateNULL[i] = _value;
            }
        }
        else
        {
            currentStateNULL[_layer] = _value;
        }
    }

    private void SetCurrentState(EnemyState _state, int _layer = -1)
    {
        if (_layer < 0)
        {
            int _length = currentState.Length;
            for (int i = 0; i < _length; i++)
            {
                currentState[i] = _state;
            }
        }
        else
        {
            currentState[_layer] = _state;
        }
    }

    /// <summary>
    /// Stops any force, ignores the player for 1 s, drops sight, and snaps rotation, motor and
    /// agent back to the spawn origin. Clearing every state flag makes the next Update fire
    /// OnEnemyStart and enter initState again.
    /// </summary>
    public void ResetPosition()
    {
        if (forceCoroutine != null)
        {
            StopCoroutine(forceCoroutine);
            lastForceOnEndAction?.Invoke();
            forceMovement = Vector3.zero;
        }

        ignorePlayerTimer = 1;
        playerOnSight = false;

        OnEnemyReset?.Invoke();
        Rotation = originalRotation;
        lerpedRotation = originalRotation;

        CharacterMotor.SetPositionAndRotation(originalPosition, originalRotation, true);
        Pathfinding.NavMeshAgent.nextPosition = originalPosition;
        if (pathfinding.NavMeshAgent.isOnNavMesh && pathfinding.NavMeshAgent.isActiveAndEnabled)
        {
            pathfinding.NavMeshAgent.ResetPath();
            pathfinding.NavMeshAgent.isStopped = true;
        }

        SetCurrentStateNULL(true);
    }

    /// <summary>
    /// Same snapping as ResetPosition but to a given pose, and without touching states, sight or
    /// the ignore timer.
    /// </summary>
    public void Teleport(Vector3 _position, Quaternion _rotation)
    {
        if (forceCoroutine != null)
        {
            StopCoroutine(forceCoroutine);
            lastForceOnEndAction?.Invoke();
            forceMovement = Vector3.zero;
        }

        Rotation = _rotation;
        lerpedRotation = _rotation;

        CharacterMotor.SetPositionAndRotation(_position, _rotation, true);
        Pathfinding.NavMeshAgent.nextPosition = _position;
        if (pathfinding.NavMeshAgent.isOnNavMesh && pathfinding.NavMeshAgent.isActiveAndEnabled)
        {
            pathfinding.NavMeshAgent.ResetPath();
            pathfinding.NavMeshAgent.isStopped = true;
        }
    }

    public void StopAllForces()
    {
        if (forceCoroutine != null)
        {
            StopCoroutine(forceCoroutine);
            lastForceOnEndAction?.Invoke();
            forceMovement = Vector3.zero;
        }
    }

    /// <summary>
    /// Stops the Update logic, pathfinding, the nav agent and the motor, and removes the capsule
    /// collision; it is called from DeathEvent.
    /// </summary>
    public void DeactivateAI()
    {
        active = false;
        pathfinding.enabled = false;
        if (pathfinding.NavMeshAgent.isOnNavMesh && pathfinding.NavMeshAgent.isActiveAndEnabled)
        {
            pathfinding.NavMeshAgent.ResetPath();
            pathfinding.NavMeshAgent.isStopped = true;
        }
        pathfinding.NavMeshAgent.enabled = false;
        CharacterMotor.enabled = false;
        CharacterMotor.SetCapsuleCollisionsActivation(false);
        CharacterMotor.Capsule.enabled = false;
    }

    /// <summary>
    /// Uses the capsule's trigger flag as the record of whether collisions are on, so a repeated
    /// call does nothing; _changeCapsule also toggles the collider component itself.
    /// </summary>
    public void DisableControllerCollision(bool _changeCapsule = false)
    {
        if (!CharacterMotor.Capsule.isTrigger)
        {
            CharacterMotor.SetCapsuleCollisionsActivation(false);
            if (_changeCapsule)
            {
                CharacterMotor.Capsule.enabled = false;
            }
        }
    }

    public void EnableControllerCollision(bool _changeCapsule = false)
    {
        if (CharacterMotor.Capsule.isTrigger)
        {
            CharacterMotor.SetCapsuleCollisionsActivation(true);
            if (_changeCapsule)
            {
                CharacterMotor.Capsule.enabled = true;
            }
        }
    }

    /// <summary>
    /// Non-additive states on layer 0 first stop path movement, then the old state exits and the
    /// new one enters and is stored. Additive states only run Enter and leave the stored state
    /// alone. Every true StopLayer index clears that layer through a recursive call. The animation
    /// plays when the layer was empty, the animation differs, the state is additive or
    /// ResetSameAnimation is set, so re-entering the same state without that flag keeps the clip
    /// running.
    /// </summary>
    public void SetState(EnemyState _state, int _layer = 0, int _AnimationLayer = -1, float _AnimationTransitionLength = -1, int _AnimationID = -1)
    {
        if (avoidChangeStateTimer > 0 && _state != deathState)
        {
            return;
        }
        
        // Only logs; the state is still applied.
        if (!_state.init)
        {
            Debug.LogError("State: "+_state.StateName+" has been not defined.");
        }

        bool _nullState = currentStateNULL[_layer];
        var _tmpState = currentState[_layer];
        int _lastAnimationID = _nullState ? -1 : _tmpState.AnimationID;
        bool _wasNull = _nullState;
        if (!_state.Additive)
        {
            if (_layer == 0)
            {
                StopMovingToDestination();
            }

            if (!_nullState)
            {
                _tmpState.OnExit?.Invoke();
                _tmpState.Exit();
            }
            else
            {
                SetCurrentStateNULL(false, _layer);
            }
            _state.OnEnter?.Invoke();
            _state.Enter();
            SetCurrentState(_state, _layer);
        }
        else
        {
            _state.OnEnter?.Invoke();
            _state.Enter();
        }

        int _stopLayerCount = _state.StopLayer.Length;
        for (int i = 0; i < _stopLayerCount; i++)
        {
            if (_state.StopLayer[i])
            {
                SetState(layeredEmptyState, i);
            }
        }

        if (((_state.ResetSameAnimation || !_wasNull && !(_lastAnimationID == _state.AnimationID)) || (_wasNull)) || (_state.Additive))
        {
            PlayStateAnimation(_state, _layer, _AnimationLayer, _AnimationTransitionLength, _AnimationID);
        }
    }

    /// <summary>
    /// Override arguments of zero or more replace the state's hash, layer or transition. The choice
    /// between CrossFade and Play still depends on the state's own transition length, not on the
    /// override. Empty-type states take their transition and animator layer from the per-layer
    /// arrays, indexed by the logical layer.
    /// </summary>
    private void PlayStateAnimation(EnemyState _state, int _layer = 0, int _AnimationLayer = -1, float _AnimationTransitionLength = -1, int _AnimationID = -1)
    {
        if (_state.Type != EnemyState.StateType.None)
        {
            if (_state.AnimationTransitionLength > 0.001f)
            {
                animator.CrossFade(_AnimationID < 0 ? _state.AnimationID : _AnimationID, _AnimationTransitionLength < 0 ? _state.AnimationTransitionLength : _AnimationTransitionLength, _AnimationLayer < 0 ? _state.AnimationLayer : _AnimationLayer, 0);
            }
            else
            {
                animator.Play(_AnimationID < 0 ? _state.AnimationID : _AnimationID, _AnimationLayer < 0 ? _state.AnimationLayer : _AnimationLayer, 0);
            }

            if (_state.Type == EnemyState.StateType.Stun)
            {
                avoidChangeStateTimer = 0.25f;
            }
        }
        else
        {
            if (EmptyStateTransitionLength[_layer] > 0.001f)
            {
                animator.CrossFade(_state.AnimationID, EmptyStateTransitionLength[_layer], EmptyStateAnimationLayer[_layer], 0);
            }
            else
            {
                animator.Play(_state.AnimationID, EmptyStateAnimationLayer[_layer], 0);
            }
        }
    }

    /// <summary>
    /// Each frame, advances by deltaTime and sets forceMovement to direction × curve(t / duration)
    /// × multiplier, with the curve value clamped to 0..1 by the Lerp. Example: duration 0.5,
    /// multiplier 4 and a curve of 1 at t = 0.25 give 4 units along the direction. Unless the first
    /// flag is set, the enemy faces _rotDirection, or else away from the force.
    /// </summary>
    IEnumerator Force(bool _RotateToPlayerDirection, UnityEngine.Events.UnityAction _OnEnd, AnimationCurve _forceCurve, Vector3 _forceDirection, float _forceDuration = 1, float _multiplier = 1, Vector3 _rotDirection = new Vector3())
    {
        float _animationTimePosition = 0;
        float _Value = 0;
        forceMovement = Vector3.zero;
        lastForceOnEndAction = _OnEnd;
        while (_animationTimePosition < _forceDuration)
        {
            _animationTimePosition += Time.deltaTime;
            if (!_RotateToPlayerDirection)
            {
                if (_rotDirection != Vector3.zero)
                {
                    Rotation = Quaternion.LookRotation(_rotDirection);
                }
                else
                {
                    Rotation = Quaternion.LookRotation(_forceDirection * -1f);
                }
            }

            _Value = Mathf.Lerp(0, 1, _forceCurve.Evaluate(_animationTimePosition / _forceDuration)) * _multiplier;
            forceMovement = _forceDirection * _Value;
            yield return null;
        }
        // Cleared before the callback, so a later stop cannot invoke the same callback a second
        // time.
        lastForceOnEndAction = null;
        _OnEnd?.Invoke();    
        forceMovement = Vector3.zero;
    }

    /// <summary>
    /// Accumulates; several pushes in one frame add together and are applied once in the next motor
    /// velocity update.
    /// </summary>
    public void Push(Vector3 _direction, float _force)
    {
        if (CanBePushed)
        {
            pushMovement += (_direction * _force);
        }
    }

    void Update()
    {
        // Debug spawn: with PhotoArgument on, holding G and pressing 2 spawns this enemy at a
        // random spawn point of the current room.
        if (MasterManager.PhotoArgument && Input.GetKey(KeyCode.G) && Input.GetKeyDown(KeyCode.Alpha2))
        {
            SpawnEnemy(MasterManager.Scene.CurrentRoom.EnemyManagement.EnemySpawnPoints[UnityEngine.Random.Range(0, MasterManager.Scene.CurrentRoom.EnemyManagement.EnemySpawnPoints.Count)]);
        }

        // Runs before the active check, so a deactivated enemy still finishes turning toward its
        // last Rotation.
        MathTools.ExponentialSlerp(ref lerpedRotation, Rotation, 4 * RotationSpeedMultiplier);

        if (!active)
        {
            return;
        }

        pathfinding.transform.localPosition = Vector3.zero;

        // Group nerf applies while more than one enemy chases the player; EnemyDeath then doubles
        // the stun threshold.
        Nerfed = NerfEnemyOnGroup && MasterManager.Scene.EnemiesChasingThePlayer > 1;
        Aimed = MasterManager.Scene.Player.TargetIsEnemy && MasterManager.Scene.Player.CurrentEnemy.EnemyID == EnemyID;
        // This enemy waits while another enemy holds the room's attack turn, or while the player
        // tackles or dodges.
        waitingForTurn = (WaitForAttackTurn && Room.CurrentAttackingEnemyID > -1 && Room.CurrentAttackingEnemyID != EnemyID) || MasterManager.Scene.Player.Tackling || MasterManager.Scene.Player.Dodging;

        if (currentStateNULL[0])
        {
            OnEnemyStart?.Invoke();
            SetState(initState, 0);
        }
        
        MathTools.ExponentialLerp(ref lerpedVelocity, Velocity, 10, false);
        // Each non-empty layer runs the state's own Stay before its OnStay event.
        for (int i = 0; i < 10; i++)
        {
            if (!currentStateNULL[i])
            {
                var _tmpState = currentState[i];
                _tmpState.Stay();
                _tmpState.OnStay?.Invoke();
            }
        }

        // Blend target is the agent's direction length, zero when the motor is not moving, scaled
        // by MovementSpeedMultiplier × 1.25 clamped to 1. For example, a multiplier of 0.6 gives
        // 0.75, and 0.8 or more gives the full 1.
        MathTools.ExponentialLerp(ref movementLerp, pathfinding.AgentDirection.magnitude * (CharacterMotor.BaseVelocity.magnitude>0.01f?1:0) * Mathf.Clamp01(MovementSpeedMultiplier * 1.25f), MovementLerpSpeed);
        animator.SetFloat(movementAnimatorID, movementLerp * AnimatorMovementMultiplier);

        // A spawn that starts already spotted triggers SpotPlayer only once the ignore timer has
        // run out.
        if (IgnorePlayerTimer <= 0 && playerSpotted)
        {
            playerSpotted = false;
            SpotPlayer();
        }
    }

    /// <summary>
    /// Keeps the target point under AimingPoint on X and Z and facing the same way, with its local
    /// height pinned to TargetYPos. It then recomputes the player data that states read in Update.
    /// </summary>
    private void LateUpdate()
    {
        Vector3 _pos = targetPointTrf.position;
        _pos.x = AimingPoint.position.x;
        _pos.z = AimingPoint.position.z;
        targetPointTrf.position = _pos;

        targetPointTrf.localPosition = new Vector3(targetPointTrf.localPosition.x, TargetYPos, targetPointTrf.localPosition.z);

        targetPointTrf.forward = AimingPoint.forward;

        Vector3 EnemyPositionV3 = thisTransform.position;
        playerPosition = MasterManager.Scene.Player.transform.position;
        playerDistance = MathTools.Distance(EnemyPositionV3, PlayerPosition);
        playerDirection = playerPosition - EnemyPositionV3;
        playerFlatDirection = playerDirection;
        playerDirection.Normalize();
        playerFlatDirection.Normalize();
        playerFlatDirection.y = 0;
        Vector3 EnemyForward = thisTransform.forward;

        float _playerHeight = playerPosition.y;
        float _enemyHeight = thisTransform.position.y;

        // The player has to be less than 3 m above or below the enemy, as an open interval, to
        // count as seen.
        bool _heightCondition = (_playerHeight < _enemyHeight + 3) && (_playerHeight > _enemyHeight - 3);

        // Within maxSightDistance, within the height band and, unless visionAngle is 360, both in
        // front and inside the vision cone.
        playerOnSight = (PlayerDistance <= maxSightDistance) && ((visionAngle == 360) || (MathTools.HeadingValue(EnemyPositionV3, playerPosition, EnemyForward) > 0)) && ((visionAngle == 360) || MathTools.CheckDirectionAngle(EnemyPositionV3, playerPosition, EnemyForward, visionAngle)) && _heightCondition;
    }

    void FixedUpdate()
    {
        if (!active)
        {
            return;
        }

        // Only active slots step; one-shot actions switch themselves off after firing.
        for (int i = 0; i < timedActions.Length; i++)
        {
            TimedAction _timedAction = timedActions[i];
            if (_timedAction.Active)
            {
                _timedAction.FixedStep();
            }
        }

        if (slowAnimation)
        {
            if (slowMotionTimer > 0)
            {
                slowMotionTimer -= Time.deltaTime;
            }
            else
            {
                slowMotionTimer = 0;
                slowAnimation = false;
                animator.speed = 1;
            }
        }

        // OnHit sets this delay to 0.2 s, after which the invulnerable tip is shown once per
        // queued request.
        if (invulnerableTipTimer > 0)
        {
            invulnerableTipTimer -= Time.deltaTime;
        }
        else if (ShowInvulnerableTip && showInvulnerableTip)
        {
            MasterManager.Tips.ShowTip("InvulnerableEnemies");
            showInvulnerableTip = false;
        }

        if (avoidChangeStateTimer > 0)
        {
            avoidChangeStateTimer -= Time.deltaTime;
        }
        else
        {
            avoidChangeStateTimer = 0;
        }

        // When the tackle window runs out, Tackled is cleared, which re-enables tackle stuns and
        // ends the stronger push and the knock chaining.
        if (tackleTimer > 0)
        {
            tackleTimer -= Time.deltaTime;
        }
        else
        {
            if (Tackled)
            {
                Tackled = false;
            }
            tackleTimer = 0;
        }

        if (flinchSoundTimer > 0)
        {
            flinchSoundTimer -= Time.deltaTime;
        }
        else
        {
            flinchSoundTimer = 0;
        }

        if (stunTimer > 0)
        {
            stunTimer -= Time.deltaTime;
        }
        else
        {
            stunTimer = 0;
        }

        if (ignorePlayerTimer > 0)
        {
            ignorePlayerTimer -= Time.deltaTime;
        }
        else
        {
            ignorePlayerTimer = 0;
        }
    }

    /// <summary>
    /// Switches pathfinding on only on the first call, then updates stop distance, follow distance
    /// and destination on every call. The agent's current rotation and direction are copied into
    /// the motor targets; for example, with defaults the speed is 3.2 × MovementSpeedMultiplier.
    /// </summary>
    public void MoveToDestination(Vector3 _destinationPoint, float _speed = 3.2f, float _stopDistance = 0.5f, float _followDistance = 1.4f)
    { 
        if (!movingToDestination)
        {
            pathfinding.MoveToDestination = true;
            movingToDestination = true;
        }

        pathfinding.stopDistance = _stopDistance;
        pathfinding.FollowDistance = _followDistance;
        pathfinding.DestinationPosition = _destinationPoint;
        Rotation = pathfinding.AgentRotation;
        Velocity = pathfinding.AgentDirection * _speed * MovementSpeedMultiplier;
    }


    /// <summary>
    /// Same as MoveToDestination, but also asks pathfinding to set the destination now and
    /// recomputes the distance to it.
    /// </summary>
    public void RefreshPathfinding(Vector3 _destinationPoint, float _speed = 3.2f, float _stopDistance = 0.5f, float _followDistance = 1.4f)
    {
        if (!movingToDestination)
        {
            pathfinding.MoveToDestination = true;
            movingToDestination = true;
        }

        pathfinding.stopDistance = _stopDistance;
        pathfinding.FollowDistance = _followDistance;
        pathfinding.DestinationPosition = _destinationPoint;

        Rotation = pathfinding.AgentRotation;

        Velocity = pathfinding.AgentDirection * _speed * MovementSpeedMultiplier;
        
        pathfinding.SetDestination(false);

        pathfinding.destinationDistance = MathTools.Distance(pathfinding.DestinationPosition, pathfinding.transform.position);

    }

    /// <summary>
    /// Zeroes the target velocity, so the eased velocity slows to a stop instead of halting at
    /// once.
    /// </summary>
    public void StopMovingToDestination()
    {
        if (movingToDestination)
        {
            pathfinding.MoveToDestination = false;
            movingToDestination = false;
            Velocity = Vector3.zero;
            pathfinding.StopPathfinding();
        }
    }

    /// <summary>
    /// Takes a random offset in the unit circle, scaled and limited by the two distances, and maps
    /// its Y onto Z around the enemy. It returns the nearest navmesh point within _maxDistance of
    /// that offset.
    /// </summary>
    public Vector3 GetRandomNavMeshPoint(float _minDistance = Mathf.Infinity, float _maxDistance = 1)
    {
        Vector3 _finalPosition = UnityEngine.Random.insideUnitCircle;
        _finalPosition = MathTools.ClampMagnitude(_finalPosition * _maxDistance, _minDistance, _maxDistance);
        _finalPosition.z = _finalPosition.y;
        _finalPosition.y = 0;
        _finalPosition += thisTransform.position;

        UnityEngine.AI.NavMeshHit _navMeshHit;
        NavMesh.SamplePosition(_finalPosition, out _navMeshHit, _maxDistance, NavMesh.AllAreas);

        return _navMeshHit.position;
    }

    public void OnHit(MasterManager.WeaponInstance _weapon, bool _specialHit = false)
    {
        // Weapons whose AimingAnimationIndex is 850 take the else branch, which deals no damage
        // and only stuns or flinches through the tackle rules.
        if (_weapon.WeaponData.AimingAnimationIndex != 850)
        {
            if (ShowInvulnerableTip && HitFX == HitEffect.Sparks)
            {
                showInvulnerableTip = true;
                invulnerableTipTimer = 0.2f;
            }

            bool _critical = false;
            bool _adjustDamageByDistanceToPlayer = false;
            bool _shotgun = _weapon.WeaponData.WeaponType == WeaponObject.RangedWeaponTypes.Shotgun;
            float _regularShotgunMultiplier = _shotgun && MasterManager.Scene.Player.ShotgunBulletsFired > 0 ? 1.15f : 1;
            _adjustDamageByDistanceToPlayer = MathTools.Distance(TargetPoint.position, MasterManager.Scene.Player.ThisTransform.position) < 4;
            // Within 4 m, shotguns get a stun weight of 10 and other weapons 1; farther away,
            // shotguns get 0 and others 1. Bosses cap the close-range shotgun weight at 1.
            stunFactorWeaponMultiplier = _adjustDamageByDistanceToPlayer ? _shotgun ? 10 : 1 : _shotgun ? 0 : 1;
            if (Boss)
            {
                stunFactorWeaponMultiplier = _adjustDamageByDistanceToPlayer ? _shotgun ? 1 : 1 : _shotgun ? 0 : 1;
            }
            Tackled = false;
            float _weaponDamage = _weapon.WeaponData.Damage;
            // Rooms with more than two enemy instances add 20% damage, and non-boss enemies take
            // double damage from magnums.
            if (MasterManager.Scene.CurrentRoom.EnemyManagement.EnemyInstances.Count > 2)
            {
                _weaponDamage *= 1.2f;
            }

            if (!Boss && _weapon.WeaponData.WeaponType == WeaponObject.RangedWeaponTypes.Magnum)
            {
                _weaponDamage *= 2;
            }

            bool _weakPointCondition = (MasterManager.Scene.Player.Critical && MasterManager.Scene.Player.CriticalEnemyAffected == this);

            Vector3 _enemyPosition = thisTransform.position;
            Vector3 _playerPosition = MasterManager.Scene.Player.ThisTransform.position;
            // A hit counts as from behind when this enemy is not seeing the player and the
            // player's heading relative to its forward is below 0.1; it doubles damage like a
            // weak-point hit.
            bool _backAttrackCondition = (!seeingThePlayer && MathTools.HeadingValue(_enemyPosition, _playerPosition, thisTransform.forward) < 0.1f);
            
            if (!Invulnerable)
            {
                if (_weakPointCondition || _backAttrackCondition)
                {
                    if (!MasterManager.Scene.Player.Critical)
                    {
                        MasterManager.Scene.Player.GameCamera.DoCriticalFX();
                    }
                    
                    _critical = true;
                    _weaponDamage *= 2;
                }

                // Ranged weapons and melee weapons with ammo left (or -1) use the full multiplier
                // chain; other melee hits deal a flat 10, or 15 on a critical. Example: a
                // 20-damage shotgun hit beyond 4 m after a previous shotgun bullet gives 20 × 0.5
                // / 1.15 ≈ 8.7, rounded to 9.
                if (_weapon.Quantity > 0 || !_weapon.WeaponData.MeleeWeapon || _weapon.Quantity == -1)
                {
                    _weaponDamage *= HitMultiplier;
                    if (_weapon.WeaponData.WeaponType == ((int)WeaponObject.RangedWeaponTypes.Pistol))
                    {
                        _weaponDamage *= MasterManager.Perks.GetEquippedPerkValue(MasterManager.SaveGameManager.CurrentData.GameData.EquippedPerksValues.EnhancedHandgunAmmo);
                    }
                    if (MasterManager.Scene.Player.HurtPose)
                    {
                        _weaponDamage *= MasterManager.Perks.GetEquippedPerkValue(MasterManager.SaveGameManager.CurrentData.GameData.EquippedPerksValues.LastStand);
                    }

                    if (_shotgun)
                    {
                        if (!_adjustDamageByDistanceToPlayer)
                        {
                            _weaponDamage *= 0.5f;
                        }
                        _weaponDamage /= _regularShotgunMultiplier;
                    }
                }
                else
                {
                    _weaponDamage = 10;
                    if (_critical)
                    {
                        _weaponDamage = 15;
                    }
                }

                // Health is not reduced while the player is dead, but the change event and the
                // instance mirror still run.
                if (!MasterManager.Scene.Player.isDead)
                {
                    Health -= Mathf.RoundToInt(_weaponDamage);
                }

                OnHealthChanged?.Invoke();

                if (UsingInstanceData)
                {
                    InstanceData.Health = Health;
                }

                UpdateBlood();
            }

            // Runs even for invulnerable enemies, so they still fire OnEnemyHit and spot the
            // player, though EnemyDeath skips their stun and flinch.
            EnemyDeath(_weapon.WeaponData, _specialHit, _critical);
        }
        else 
        {
            stunFactorWeaponMultiplier = 1;
            // A stunnable enemy gets a 1 s tackle window, the stun state and a quieter flinch clip
            // pitched 0.025 lower. Otherwise, flinch-capable enemies get the window and the flinch
            // state. A second tackle during the window does nothing.
            if (!Tackled && CanBeStunned && !IgnoreTackle)
            {
                tackleTimer = 1;
                Tackled = true;
                SetState(stunState, 0);
                OnEnemyStun?.Invoke();

                if (playFlinchSound && flinchSoundTimer <= 0)
                {
                    MultiAudioSource _mao = MultiAudioManager.PlayAudioObject(flinchAO, 1000 + EnemyID, thisTransform);
                    _mao.MasterVolume = 0.5f;
                    _mao.PitchOverride = (_mao.AudioObject.pitch - 0.025f) * VoicePitchMultiplier;
                    flinchSoundTimer = 0.5f;
                }
            }
            else if (DoFlinchState && !Tackled)
            {
                tackleTimer = 1;
                Tackled = true;

                SetState(flinchState, 0);
                if (stunState != null)
                {
                    stunState.Enter();
                }
            }
        }
    }

    public void ToggleHitboxes(bool _toggle)
    {
        for (int i = 0; i < Hitboxes.Length; i++)
        {
            Hitboxes[i].enabled = _toggle;
        }
    }

    /// <summary>
    /// Disables AI and collisions, fires the death events and leaves the room. isDead is set only
    /// after the callbacks have run, and the object is queued in the room's cleanup list.
    /// </summary>
    public void DeathEvent()
    {
        DeactivateAI();
        aiCollision.enabled = false;

        OnEnemyDeath?.Invoke();
        room.UnregisterEnemy(this);
        room.OnEnemyDeath.Invoke(this);

        ToggleHitboxes(false);

        isDead = true;
        room.EntitiesToClean.Add(gameObject);
    }

    /// <summary>
    /// Places the heart one unit below the enemy. A ray of 2 m down on layer mask 512 from the
    /// heart point (at the enemy's height) can instead put it on the hit ground, but only if no
    /// line or sphere check at half a metre up finds that layer in the way. The heart instance is
    /// spawned when the dissolve animation starts.
    /// </summary>
    public void SpawnHeart()
    {
        Vector3 _position = transform.position - Vector3.up;
        RaycastHit _hit = new RaycastHit();
        Vector3 _startPoint = HeartPoint ? HeartPoint.position : transform.position;
        _startPoint.y = transform.position.y;
        if (Physics.Raycast(_startPoint, Vector3.down, out _hit, 2, 512) &&
                !Physics.Linecast(_startPoint + Vector3.up * 0.5f, _hit.point + Vector3.up * 0.5f, 512) &&
                !Physics.CheckSphere(_startPoint + Vector3.up * 0.5f, 0.5f, 512))
        {
            _position = _hit.point;
        }

        HeartInstance = MasterManager.Scene.CurrentRoom.EnemyManagement.AddHeartInstance(_position, transform.rotation, FearEnhanced);
        OnStartDissolveAnimation += () =>
        {
            MasterManager.Scene.CurrentRoom.EnemyManagement.SpawnHeartInstance(HeartInstance);
        };
    }

    public void EnemyDeath(WeaponObject _wpn, bool _specialHit, bool _critical = false)
    {
        // The isDead guard makes the death path run once: DeathEvent sets isDead, so later calls
        // only skip. deathState is allowed through the stun lock in SetState.
        if (!isDead && Health <= 0)
        {
            if (UsingInstanceData)
            {
                Room.EnemyManagement.RemoveEnemyInstance(InstanceData);
            }

            DeathEvent();
            ToggleDissolve(true);
            SetState(deathState, 0);

            if (DropHeart)
            {
                SpawnHeart();
            }

            if (FearEnhanced)
            {
                Room.FearEnhancedEnemy = false;
            }

            // When the last enemy instance of a room with vines dies, the vine lock waits 2 s.
            if (MasterManager.Scene.VinesEnabled && MasterManager.Scene.CurrentRoom.EnemyManagement.EnemyInstances.Count <= 0)
            {
                MasterManager.Scene.VinesLockWaitTimer = 2f;
            }

            MasterManager.Scene.EnemiesDefeated++;
        }
        else if (!isDead)
        {
            LastHitMelee = _wpn.MeleeWeapon;
            OnEnemyHit?.Invoke();

            SpotPlayer();
            MasterManager.Scene.CurrentMainEnemy = this;

            if (!Invulnerable)
            {
                // A weapon multiplier of 10 or more becomes 500, which makes any positive
                // threshold exceed 100 and so guarantees the roll; bosses instead clamp the
                // multiplier to 0..5.
                float _stunFactorMultiplier = _wpn.StunFactorMultiplier >= 10 ? 500 : _wpn.StunFactorMultiplier;
                if (Boss)
                {
                    _stunFactorMultiplier = Mathf.Clamp(_wpn.StunFactorMultiplier, 0, 5);
                }
                // The roll is an integer 0..100 against the rounded product. Example: StunFactor
                // 10, weapon weight 1, multiplier 2, no nerf and no special hit give 20, so a 20
                // in 101 chance.
                bool _stunConditions = UnityEngine.Random.Range(0, 101) < Mathf.RoundToInt(StunFactor * StunFactorMultiplier * stunFactorWeaponMultiplier * (Nerfed ? 2 : 1) * (_stunFactorMultiplier * (_specialHit ? 2 : 1)));
                
                // Because && binds tighter than ||, ForceStun alone is enough. A roll or a
                // critical needs CanBeStunned and an expired stunTimer. An enemy that qualifies
                // but has StunFactor 0 and no ForceStun neither stuns nor flinches.
                if (CanBeStunned && (_stunConditions && stunTimer <= 0 || (_critical && stunTimer <= 0)) || ForceStun)
                {
                    if (StunFactor > 0 || ForceStun)
                    {
                        stunTimer = StunIntervalTime;
                        SetState(stunState);
                        OnEnemyStun?.Invoke();
                    }
                }
                else if (DoFlinchState)
                {
                    SetState(flinchState);
                    OnEnemyFlinch?.Invoke();
                }

                if (playFlinchSound && !IgnoreFlinchSound && flinchSoundTimer <= 0)
                {
                    // The flinch clip starts after a random 0 to 0.25 s delay, pitched by the
                    // voice multiplier.
                    MultiAudioManager.PlayDelayedAudioObject(flinchAO, UnityEngine.Random.Range(0f, 0.25f), 1000 + EnemyID, thisTransform).PitchOverride = flinchAO.pitch * VoicePitchMultiplier;
                    flinchSoundTimer = 0.5f;
                }
            }
        }
    }

    /// <summary>
    /// Direct damage with no weapon multipliers, criticals, stun or flinch; only the LastStand perk
    /// applies. It is skipped on dead enemies and while IgnoreHits is set.
    /// </summary>
    public void ApplyDamage(int _damage)
    {
        float _tmpDamage = _damage;
        if (!isDead && !IgnoreHits)
        {
            if (!MasterManager.Scene.Player.isDead)
            {
                if (MasterManager.Scene.Player.HurtPose)
                {
                    _tmpDamage *= MasterManager.Perks.GetEquippedPerkValue(MasterManager.SaveGameManager.CurrentData.GameData.EquippedPerksValues.LastStand);
                }
                Health -= Mathf.RoundToInt(_tmpDamage);
            }

            OnHealthChanged?.Invoke();

            if (UsingInstanceData)
            {
                InstanceData.Health = Health;
            }

            UpdateBlood();

            if (Health <= 0)
            {
                EnemyDeath(null, false);
            }
        }
    }

    /// <summary>
    /// Forces health to zero and goes through the normal death path.
    /// </summary>
    public void KillEnemy()
    {
        Health = 0;

        OnHealthChanged?.Invoke();

        EnemyDeath(null, false);
    }

    /// <summary>
    /// Killing the tween with this enemy's ID first means a spawn fade and a death fade never run
    /// at once. Spawning fades from 1 to 0 over 1 s with the sound at once. Death turns off any
    /// flare and fades from 0 to 1 over 2 s after DeathDissolveDelay, with the sound when the tween
    /// starts.
    /// </summary>
    private void ToggleDissolve(bool _toggle)
    {
        DOTween.Kill(-2000 + EnemyID);

        if (!_toggle)
        {
            dissolveValue = 1;
            dissolveSound.Play(transform.position);
            DOTween.To(() => dissolveValue, x => dissolveValue = x, 0, 1)
                .OnUpdate(() =>
                {
                    UpdateDissolve();
                })
                .OnStart(() => 
                {
                    OnStartDissolveAnimation?.Invoke();
                })
                .SetId(-2000+EnemyID)
                .OnComplete(OnSpawnDissolveEnd);
        }
        else
        {
            if (HasFlare)
            {
                Flare.Deactivate();
            }
            dissolveValue = 0;
            DOTween.To(() => dissolveValue, x => dissolveValue = x, 1, 2)
                .SetDelay(DeathDissolveDelay)
                .OnUpdate(() =>
                {
                    UpdateDissolve();
                })
                .SetId(-2000+EnemyID)
                .OnStart(() => 
                {
                    dissolveSound.Play(transform.position);
                    OnStartDissolveAnimation?.Invoke();
                })
                .OnComplete(() => 
                {                    
                    OnCompleteDeathDissolve?.Invoke();
                });
        }
    }

    /// <summary>
    /// The first enemy has its cinematic, so only later enemies show the combat tip here, and only
    /// when the ShowTips setting is 1.
    /// </summary>
    private void OnSpawnDissolveEnd()
    {
        OnCompleteSpawnDissolve?.Invoke();

        if (MasterManager.SaveGameManager.CurrentData.GameConfig.GameSettings.ShowTips == 1 && !firstEnemy)
        {
            ShowCombatTip();
        }
    }

    /// <summary>
    /// The shadow shows at dissolve values up to 0.5 and hides above that. Once the enemy is dead
    /// and at 0.99 or more, the renderers are disabled.
    /// </summary>
    private void UpdateDissolve()
    {
        if (dissolveValue <= 0.5f)
        {
            shadow.ShowShadow = true;
        }
        if (dissolveValue > 0.5f)
        {
            shadow.ShowShadow = false;
        }
        dissolveMaterialPropertyBlock.SetFloat(dissolveID, dissolveValue);

        for (int i = 0; i < visuals.Length; i++)
        {
            visuals[i].SetPropertyBlock(dissolveMaterialPropertyBlock);

            if (dissolveValue >= 0.99f && isDead)
            {
                visuals[i].enabled = false;
            }
        }
    }

    private void UpdateBlood()
    {
    }

    #region ICharacterController

    void ICharacterController.UpdateRotation(ref Quaternion currentRotation, float deltaTime)
    {
        currentRotation = lerpedRotation;
    }

    /// <summary>
    /// Adds gravity, scaled by 5, to the eased velocity; pushes apply once per motor update, while
    /// a running force applies on every update.
    /// </summary>
    void ICharacterController.UpdateVelocity(ref Vector3 currentVelocity, float deltaTime)
    {
        currentVelocity = lerpedVelocity + MasterManager.EntitiesGravity(CharacterMotor.GroundingStatus.IsStableOnGround)*5;
        if (pushMovement.sqrMagnitude > 0)
        {
            currentVelocity += pushMovement;
            pushMovement = Vector3.zero;
        }
        if (forceMovement.sqrMagnitude > 0)
        {
            currentVelocity += forceMovement;
        }
    }

    void ICharacterController.BeforeCharacterUpdate(float deltaTime)
    {
    }

    void ICharacterController.PostGroundingUpdate(float deltaTime)
    {
    }

    void ICharacterController.AfterCharacterUpdate(float deltaTime)
    {
    }

    /// <summary>
    /// The enemy's own aiCollision collider is excluded from the motor's collision checks.
    /// </summary>
    bool ICharacterController.IsColliderValidForCollisions(Collider coll)
    {
        return coll != aiCollision;
    }

    void ICharacterController.OnGroundHit(Collider hitCollider, Vector3 hitNormal, Vector3 hitPoint, ref HitStabilityReport hitStabilityReport)
    {
    }

    /// <summary>
    /// Pushes any enemy it walks into away along the hit normal, four times harder while tackled.
    /// During the first 0.6 s of a tackle (timer above 0.4) it also hits that enemy with the
    /// player's tackle data, which can chain the tackle.
    /// </summary>
    void ICharacterController.OnMovementHit(Collider hitCollider, Vector3 hitNormal, Vector3 hitPoint, ref HitStabilityReport hitStabilityReport)
    {
        if (hitCollider.TryGetComponent(out EnemyBehaviour _enemyBehaviour))
        {
            _enemyBehaviour.Push(-hitNormal, (!Tackled ? 1 : 4) * _enemyBehaviour.PushAmount);
            if (Tackled && !_enemyBehaviour.Tackled && tackleTimer > 0.4f)
            {
                _enemyBehaviour.OnHit(MasterManager.Scene.Player.TackleData);
            }
        }
    }

    void ICharacterController.ProcessHitStabilityReport(Collider hitCollider, Vector3 hitNormal, Vector3 hitPoint, Vector3 atCharacterPosition, Quaternion atCharacterRotation, ref HitStabilityReport hitStabilityReport)
    {
    }

    void ICharacterController.OnDiscreteCollisionDetected(Collider hitCollider)
    {
    }

    #endregion

    EnemyBehaviour ITargetable.EnemyBehaviour()
    {
        return this;
    }

    Transform ITargetable.TargetPoint()
    {
        return targetPointTrf;
    }

    /// <summary>
    /// Drops out of targeting once dead or when Targetable is cleared.
    /// </summary>
    bool ITargetable.ActiveTarget()
    {
        return !isDead && Targetable;
    }

    bool ITargetable.IsAnEnemy()
    {
        return true;
    }

    void ITargetable.OnHit(MasterManager.WeaponInstance _weapon, bool _specialHit)
    {
        if (!isDead)
        {
            OnHit(_weapon, _specialHit);
        }
    }

    private void OnApplicationQuit()
    {
        onApplicationQuit = true;
    }

    /// <summary>
    /// Skips the tween kill while the application quits.
    /// </summary>
    private void OnDestroy()
    {
        if (!onApplicationQuit)
        {
            DOTween.Kill(-2000 + EnemyID);
        }
    }
    /// <summary>
    /// Smoothed 0..1 movement blend sent to the animator's "Movement" float and used by
    /// MovingToDestination.
    /// </summary>
    private float movementLerp;
    private int movementAnimatorID = Animator.StringToHash("Movement");
    [HideInInspector] public float VoicePitchMultiplier = 1;
    [HideInInspector] public bool FearEnhanced;
    [HideInInspector] public float AnimatorMovementMultiplier = 1;
    [HideInInspector] public float MovementLerpSpeed = 12;
    [HideInInspector] public float MovementSpeedMultiplier = 1;
    [HideInInspector] public float DamageMultiplier = 1;
    [HideInInspector] public float HitMultiplier = 1;
    [HideInInspector] public float RotationSpeedMultiplier = 1;
    [SpaceAttribute]
    private EnemyState[] enemyStates = new EnemyState[0];
    /// <summary>
    /// Fifteen slots, filled through RegisterAnimatorEvent and run by PlayEvent.
    /// </summary>
    private UnityAction[] animationEvents = new UnityAction[15];
    /// <summary>
    /// Per-layer transition length and animator layer, used when a layer switches to an empty-type
    /// state.
    /// </summary>
    [HideInInspector] public float[] EmptyStateTransitionLength = new float[10];
    [HideInInspector] public int[] EmptyStateAnimationLayer = new int[10];
    private EnemyState deathState;
    private EnemyState flinchState;
    private EnemyState stunState;
    private EnemyState initState;
    [Space, SerializeField] private AudioObject dissolveSound;
    [Space, FormerlySerializedAs("EnemyHealthPositionOffset")] public float TargetIndicatorHeight = 0.7f;
    [SerializeField] private Renderer[] visuals;
    public Collider[] Hitboxes;
    /// <summary>
    /// False until SpawnEnemy has started the fade-in; it is set to true at the end of SpawnEnemy.
    /// </summary>
    [SerializeField] private bool spawned;
    /// <summary>
    /// A pending spot request that Update turns into SpotPlayer once the ignore timer reaches zero.
    /// </summary>
    [SerializeField] private bool playerSpotted;
    [Space] public float DeathDissolveDelay = 3f;
    private bool enemyListed;
    public Transform TargetIndicatorPoint;

    [Space]
    public bool CanBePushed = true;
    public float PushAmount = 1;
    public bool Targetable = true;
    [Space, FormerlySerializedAs("ShowHitBloodEffect")] public bool ShowHitEffect = true;
    public HitEffect HitFX;
    public bool HitEffectUseLocalRotation;
    [Space]
    public bool ShowHealthbar = true;
    /// <summary>
    /// When set, the enemy's stun threshold is doubled while more than one enemy chases the player.
    /// </summary>
    [Space] public bool NerfEnemyOnGroup = true;
    [Space] public bool CanBeFearEnhanced = true;
    [HideInInspector] public bool Nerfed;
    [HideInInspector] public bool Aimed;
    [HideInInspector] public bool IgnoreHits;
    [HideInInspector] public bool IgnoreTackle;
    /// <summary>
    /// When set, this enemy counts as waiting while another enemy holds the room's attack turn.
    /// </summary>
    [Space] public bool WaitForAttackTurn;
    /// <summary>
    /// Invulnerable enemies take no weapon damage and skip stun and flinch on regular hits;
    /// ApplyDamage still reduces their health.
    /// </summary>
    [Space] public bool Invulnerable;
    [Space] public bool DropHeart = true;
    private float tackleTimer;
    private bool waitingForTurn;
    [HideInInspector] public bool LastHitMelee;

    [HideInInspector] private bool chasingThePlayer = false;
    [HideInInspector] private bool seeingThePlayer = false;

    public Transform AimingPoint;
    public Transform BloodPoint;
    public Transform CriticalAimingPoint;

    public Transform HeartPoint;

    /// <summary>
    /// Cooldown, in seconds, after a stun before the next stun can start.
    /// </summary>
    public float StunIntervalTime;

    public bool ShowInvulnerableTip;
    private bool showInvulnerableTip;
    private float invulnerableTipTimer;

    [SpaceAttribute]
    public Cinematic FirstEnemyCinematic;
    public AudioObject FirstEnemyAO;
    /// <summary>
    /// Set when the first-enemy cinematic runs; it blocks fear enhancement and the combat tip after
    /// the fade-in.
    /// </summary>
    [HideInInspector] public bool firstEnemy;
    private bool playerSpottedEvent;
    /// <summary>
    /// End callback of the running force, invoked when the force is stopped early.
    /// </summary>
    private UnityAction lastForceOnEndAction;
    /// <summary>
    /// Makes every non-invulnerable hit stun, whatever the roll, cooldown, CanBeStunned or
    /// StunFactor.
    /// </summary>
    [HideInInspector] public bool ForceStun;
    private float slowMotionTimer;
    private bool slowAnimation;
    private bool onApplicationQuit;
}
