/*
 * Holds the player's state and exposes it through properties whose setters push each change out to
 * the HUD, audio, lights and other managers. It is one part of a MonoBehaviour that also
 * implements the kinematic character controller interface. Several setters compare the old and new
 * value before storing it, so their side effects fire only on a transition: the status canvas,
 * stamina indicator, aiming quick slot, target acquisition and hold-aim timer. The stamina
 * indicator and the shared cooldown indicator both live on UIIndicators. Tackle cooldown and
 * tackle charging both drive that one cooldown widget, so whichever was set last decides its fill.
 * Other setters only raise flags, such as updateWeaponModel, or set timers that are handled
 * elsewhere in the class.
 */
using System;
using MireZo;
using DG.Tweening;
using DynamicShadowProjector;
using HighlightPlus;
using KinematicCharacterController;
using Rewired;
using RootMotion.FinalIK;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public partial class PlayerBehaviour : MonoBehaviour, ICharacterController
{
    #region Public Variables

    /// <summary>
    /// Its LightShine object is switched on and off together with the flashlight lights by the
    /// Flashlight setter.
    /// </summary>
    public CharacterModel CharacterModel;
    public CameraController GameCamera;
    public Camera UICamera;
    public Camera FilesCamera;
    /// <summary>
    /// HideInInspector keeps this public field serialized by Unity but hides it in the Inspector,
    /// so it is meant to be assigned from code.
    /// </summary>
    [HideInInspector] public Transform UICameraTransform;
    public MonoBehaviour[] CameraPostFX;
    public Transform HitPointTransform;
    public Transform HeadHitPointTransform;
    public Transform BottomsHitPointTransform;
    public HealthbarController healthbar;
    public HealthbarController fearBar;
    public DodgeMeter dodgeMeter;
    public Sprite DodgeMeterBall;
    public Sprite DodgeMeterEmpty;
    public Image DodgeMeterUsed;
    public CanvasGroup DodgeMeterGlow;
    public AudioObject DodgeMeterSnd;
    public ScareEventSystem ScareEvent;
    public PlayerInventory PlayerInventory;
    public KinematicCharacterMotor CharacterMotor;
    /// <summary>
    /// FormerlySerializedAs lets Unity load values saved under the old field name audioListener, so
    /// renaming the field does not lose scene references.
    /// </summary>
    [FormerlySerializedAs("audioListener")] public MultiAudioListener AudioListener;

    #endregion

    #region Private Variables

    private Transform thisTransform;
    public Transform CameraTarget;
    private Animator playerAnimator;
    private MLPASAnimatorSFXController sfxController;
    private bool applicationQuitting;

    #region Weapon Variables

    private MasterManager.WeaponInstance DefaultEquippedWeaponInstance;

    #endregion

    public bool Bleeding;

    private float fearDamageTimer;
    private float timedFear;
    private bool timedFearToggled;
    [HideInInspector] public float fearDecreasedTimer;
    public bool Invulnerable;

    #region Stats Variables

    private MasterManager.WeaponInstance equippedWeapon;

    /// <summary>
    /// Raw integer fear value. Fear maps the same value to a coarse band.
    /// </summary>
    public float NumericFear => fear;

    /// <summary>
    /// Buckets the integer fear into bands of 25: 0–24 is Low, 25–49 Medium, 50–74 High and 75–99
    /// VeryHigh. Any value outside those bands, including 100 and above, yields Extreme. For
    /// example, fear 60 fails the first two patterns and matches the third, giving High.
    /// </summary>
    public FearLevel Fear
    {
        get
        {
            if (fear is > -1 and < 25)
                return FearLevel.Low;
            if (fear is >= 25 and < 50)
                return FearLevel.Medium;
            if (fear is >= 50 and < 75)
                return FearLevel.High;
            if (fear is >= 75 and < 100)
                return FearLevel.VeryHigh;
            return FearLevel.Extreme;
        }
    }

    /// <summary>
    /// Assigning a weapon records whether one is equipped and marks the model for a later refresh.
    /// Assigning null also clears the equipped-weapon icon and resets its text.
    /// </summary>
    public MasterManager.WeaponInstance EquippedWeapon
    {
        get => equippedWeapon;
        set
        {
            // Set first so that the melee check and the null branch below both read the state for
            // the new value rather than the old one.
            hasWeaponEquipped = value != null;

            // The melee tip is requested only for a non-null melee weapon whose durability is
            // above zero. A broken melee weapon shows no tip.
            if (hasWeaponEquipped)
                if (value.WeaponData.MeleeWeapon && value.WeaponData.Durability > 0)
                    MasterManager.Tips.ShowTip("Melee");


            equippedWeapon = value;
            // Only raises a flag here. The weapon model is swapped later by the code that reads
            // updateWeaponModel, not inside this setter.
            updateWeaponModel = true;
            emptyWeaponFear = false;

            // When unequipping, the icon's override sprite is removed and the text is set to
            // rich-text dashes, so the HUD shows no ammo or durability.
            if (!hasWeaponEquipped)
            {
                PlayerInventory.EquipedWeaponUIIcon.overrideSprite = null;
                MasterManager.Scene.Player.PlayerInventory.EquipedWeaponUIText.text = "-<color=#a2a2a2>/</color><size=70><color=#a2a2a2>-</color></size>";
            }
        }
    }

    /// <summary>
    /// Backing value for NumericFear and the Fear bands. It is serialized so it can be inspected
    /// and set in the editor.
    /// </summary>
    [SerializeField] private int fear;
    [SerializeField] private int stamina;

    /// <summary>
    /// Setting health to zero or below flags the player dead, but only when the value actually
    /// changes. This setter never clears isDead.
    /// </summary>
    public int Health
    {
        get => health;
        set
        {
            // Example: health 10 set to 0 differs from the old value and is not above 0, so isDead
            // becomes true. Setting 0 again when it is already 0 skips the check entirely.
            if (health != value)
                if (value <= 0)
                    isDead = true;
            health = value;
        }
    }


    #endregion

    #region Status variables

    public Canvas StatusCanvas;
    public CanvasGroup StatusCanvasGroup;
    private float statusShowTimer;

    private float statusCanvasFade;

    /// <summary>
    /// Enables or disables StatusCanvas only when the visibility actually flips. Repeated
    /// assignments of the same value cost nothing.
    /// </summary>
    public bool ShowStatus
    {
        get => showStatus;
        set
        {
            if (showStatus != value)
                StatusCanvas.enabled = value;
            showStatus = value;
        }
    }

    #endregion

    #region Player State Variables

    public bool hasWeaponEquipped;
    public bool isDead;

    #endregion

    #region HUD Variables

    public Canvas GameplayHUD;

    /// <summary>
    /// Every assignment re-sorts the inventory, even if the size did not change. The field is
    /// stored first, so the sort sees the new size.
    /// </summary>
    public int InventorySize
    {
        get => inventorySize;
        set
        {
            inventorySize = value;
            PlayerInventory.SortInventory();
        }
    }

    private int inventorySize;

    private float startRunningTimer;
    public bool firstPerson;

    #endregion

    #region Movement Variables

    #region Speed & Damping Variables

    private const float WALK_SPEED_MULTIPLIER = 0.5f;
    private float multipliedMovementSpeed;

    [SerializeField] private float runningStaminaDrainTime;
    private float runningStaminaDrainTimer;
    [SerializeField] private int runningStaminaCost;

    private float smoothMovementSpeed;
    private float stopTime;
    private float stopAimingTime;
    private float flinchTime;
    private float aimingWaitTime;
    private bool quickSlotUsingConsumable;
    private float freezeRotationTime;
    private float acceleration;
    private float stopRunningTime;
    private float equipWeaponDelayTimer;
    private float equipWeaponAttackTimer;
    private string delayedMessageStr;
    private bool delayedMessage;

    #endregion

    #region Movement Input Variables

    #region General Surface Movement Variables

    public SurfaceStepSound[] SurfaceStepSounds;
    private AudioObject currentSurfaceStepSound;
    private bool lastGoreStep;

    #endregion

    private bool moving;
    private bool walking;
    private bool runButton;
    private bool disableRunButtonAfterMovementCheck;
    private float movementInputReleaseCheckTimer;

    private Vector2 movementDirection;
    private Vector2 movementDirectionSmooth;
    private Vector3 rawAngledDirection;
    private Vector3 lastDirection;
    private Vector3 lerpedDirection;
    private Vector3 playerVelocity;
    private Vector3 finalVelocity;
    private Quaternion finalRotation;
    private Quaternion prevRotation;

    #endregion

    #region Consumable Usage Variables

    private ConsumableObject lastConsumableObjectData;
    private MasterManager.ItemInstance lastConsumableInstance;

    #endregion

    #endregion

    #region Aiming Target Variables

    #region Aiming Tackle Variables

    [SerializeField] private WeaponObject tackleData;

    #endregion

    public Transform AimingPoint;
    private const float AIMING_WALKING_SPEED_MULTIPLIER = 0.35f;
    private const float MAX_AIM_DISTANCE = 8f;

    private Vector3 lastTargetPosition; //The last position stored of the current aiming target

    public ITargetable CurrentTarget;
    private EnemyBehaviour currentEnemy;
    [HideInInspector] public EnemyBehaviour CriticalEnemyAffected;
    [HideInInspector] public Transform CriticalPoint;
    private int nearestTargetablesCount;
    private int targetableIndex;

    private int targetablesFrameCounter;
    private float aimingDistance;
    private float attackDelayTime;
    private float staminaStartToRecoverTimer;


    #region Timer Variables

    private float showStaminaTimer;

    private float holdAimingTimer;
    private float specialTargetTimer;
    private float dodgeSoundTimer;
    private float tackleSoundTimer;
    public float AimingAfterMenuDelayTimer;

    #endregion

    #region Critical logic

    [HideInInspector] public int ShotgunBulletsFired;
    private float criticalHitTimer;
    private float criticalHitCooldownTimer;

    [HideInInspector] public float InvulnerabilityTimer;

    public bool Critical;

    public bool LastSpecialHit;

    #endregion

    #region Hold Aiming Variables

    private bool holdAimingAfterLastEnemy;

    #endregion

    #endregion

    #region Flags

    #region Action Flags

    private bool aiming;
    private bool aimButton;
    private bool attacking;
    private bool reloading;
    private bool usingConsumable;
    private bool aimingObstructed;

    /// <summary>
    /// Starting to hold aim after the last enemy arms the hold timer, only on the false-to-true
    /// transition. Turning it off just stores false.
    /// </summary>
    public bool HoldAimingAfterLastEnemy
    {
        get => holdAimingAfterLastEnemy;
        set
        {
            // The comparison runs before the store, so assigning true while already true does not
            // restart the timer.
            if (holdAimingAfterLastEnemy != value)
                if (value)
                    SetHoldLastEnemyTimer();
            holdAimingAfterLastEnemy = value;
        }
    }

    /// <summary>
    /// Entering or leaving aim calls OnAiming, then shows or fades the quick slot. Nothing happens
    /// when the value is unchanged.
    /// </summary>
    public bool Aiming
    {
        get => aiming;
        set
        {
            if (aiming != value)
            {
                // OnAiming runs before the aiming field is updated, so inside it the Aiming getter
                // still returns the previous state.
                OnAiming(value);

                // Index -1 is passed to ShowQuickSlot when aiming starts. Leaving aim fades the
                // slot with 0 as its first argument.
                if (value)
                    PlayerInventory.ShowQuickSlot(-1, true, true);
                else
                    PlayerInventory.FadeQuickSlot(0, true);
            }

            aiming = value;
        }
    }

    #endregion

    private bool targetFound;
    private bool noTargets;
    private bool validTarget;

    #region Targeting Variables

    private bool aimingTarget;
    private bool targetIsEnemy;
    private bool holdAimingAfterShoot;

    /// <summary>
    /// Reacts to acquiring or losing an aim target, only on a transition.
    /// </summary>
    public bool AimingTarget
    {
        get => aimingTarget;
        set
        {
            if (aimingTarget != value)
            {
                // On losing the target, both the smoothed and the last direction are reset to the
                // body's current forward vector, so later direction smoothing starts from where
                // the player faces.
                if (!value)
                {
                    lerpedDirection = thisTransform.forward;
                    lastDirection = thisTransform.forward;
                }
                else
                {
                    // Acquiring a target applies a stop time of 0.25 through SetStopTime before
                    // any weapon-specific timing.
                    SetStopTime(0.25f);

                    // With a weapon equipped, specialTargetTimer is raised to at least the
                    // weapon's attack time but never lowered. For example, a timer of 0.2 with an
                    // attack time of 0.5 becomes 0.5, while 0.8 stays 0.8.
                    if (hasWeaponEquipped)
                    {
                        var timer = GetEquippedWeaponAttackTime();
                        if (specialTargetTimer < timer)
                            specialTargetTimer = timer;
                    }
                }
            }

            aimingTarget = value;
        }
    }

    #endregion

    #region Targeting Vars

    public Vector3 CameraTargetOffset;
    private Vector3 holdAimingDirection;
    private Vector3 aimDirection;

    #endregion

    #region Flinch Variables

    private Vector3 flinchMovement;
    private Coroutine flinchCoroutine;
    private bool doingFlinch;
    public FlinchMovement SmallHit;

    #endregion

    #region Tackle Variables

    #region General Variables

    private bool cooldownTackleByDodge;

    #endregion

    #region Melee Tackle Variables

    [SerializeField] private AnimationCurve meleeImpulseCurve;
    [SerializeField] private float meleeDurationTime;
    [SerializeField] private AnimationCurve meleeHeavyImpulseCurve;
    [SerializeField] private float meleeHeavyDurationTime;
    [SerializeField] private float meleeDistance;

    private float meleeImpulse;
    private float meleeImpulseTimePosition;
    private float meleeTimer;

    private Vector3 meleeDirection;
    private Vector3 meleeVelocity;

    #endregion

    #region Melee Tackle Charged Variables

    [SerializeField] private AnimationCurve tackleImpulseCurve;
    [SerializeField] private float tackleDurationTime;
    [SerializeField] private float tackleDistance;
    private float tackleImpulse;
    private float tackleTimer;
    private float tackleImpulseTimePosition;
    [SerializeField] private int tackleStaminaCost;

    #endregion

    #region Melee Tackle Flags

    private float tackleCooldownTimer;
    private float tackleFreezeTimer;
    [SerializeField] private bool tackling;
    [HideInInspector] public bool hardTackle;
    [HideInInspector] public bool tackleHitting;
    private bool ignoreTackle;
    private bool ignoreDodge;
    private float tackleDodgeCooldownTimer;
    private float tackleChargeTimer;
    private bool tackleCharging;
    private bool canTackle;

    #endregion

    #region Melee Tackle Movement

    private Vector3 tackleDirection;
    private Vector3 tackleVelocity;

    #endregion

    #endregion

    #region Dodge Variables

    #region Dodge Backward & Left & Right Types Variables

    [SerializeField] private AnimationCurve dodgeImpulseCurve;
    [SerializeField] private float dodgeDurationTime;
    [SerializeField] private float dodgeDistance;

    private float autoDodgeIntervalTimer;
    #endregion

    #region Dodge Forward Type Variables

    [SerializeField] private AnimationCurve dodgeFrontImpulseCurve;
    [SerializeField] private float dodgeFrontDurationTime;
    [SerializeField] private float dodgeFrontDistance;

    #endregion

    #region General Variables

    private float dodgeCooldownTimer;
    private float dodgeImpulse;
    private float dodgeImpulseTimePosition;
    private float dodgeTimer;
    [SerializeField] private int dodgeStaminaCost;

    #endregion

    private bool dodging;
    private bool dodgingFront;
    private bool dodgingStay;
    private bool dodgeTackle;
    private bool canDodge;
    public bool DodgeInvulnerability;

    #region Dodge Movement

    private Vector3 dodgeDirection;
    private Vector3 dodgeVelocity;

    #endregion

    #region Last Enemy Attack Variables

    private int dodgeableAttackIndex;
    private DodgeableAttack lastDodgeableAttack;
    private const float dodgeableAttackDistance = 2.5f;
    private bool validLastDodgeableAttack;

    private float dodgePenaltyTime;
    private float lastDodgeTime;

    #endregion

    #endregion

    #endregion

    #region Interaction Variables

    #region Interaction Message Variables

    public TextMeshProUGUI InteractionMessage;
    public Image InteractionMessageButton;
    public TypewriterEffect InteractionMessageTypewriterEffect;
    public Image InteractionMessageBG;
    public CanvasGroup InteractionMessageCanvasGroup;
    private float interactionInfoCanvasGroupAlpha;
    private OptionItem[] interactionMessageOptions;

    #endregion

    #region Interaction Vars

    private IInteractable interactableObject;
    private IInteractable lockpickedInteractable;

    #endregion

    #region Question Mark

    public CanvasGroup QuestionMsgGroupFade;
    private float questionMsgAlpha;

    #endregion

    #region Scare Event Variables

    [HideInInspector] public float ScareEventCoolDownTimer;

    #endregion

    #region Camera Anchor Type Variables

    public bool UsingCameraAnchor;

    #endregion

    #region Flags

    private bool inspectingObject;
    private bool showingMessage;
    private bool hasCameraAnchorCache;
    private bool showingLongDialog;
    private bool dialogCompleted;

    private bool showOptions;
    private int optionSelected;
    private int optionsLength;

    #region Events

    public UnityEngine.Events.UnityAction OnDialogClose;
    private UnityEngine.Events.UnityAction onNextDialogClose;
    private bool hasNextDialogEvent;

    #endregion

    [SerializeField] private Image messageConfirmIcon;

    #endregion

    private bool cutscene;

    #region Puzzles Variables

    [HideInInspector] public bool UsingPuzzle;
    [HideInInspector] public IPuzzle LastPuzzle;

    #endregion

    #region Timers

    private float interactionInputWaitTimer;
    private float interactionLogicTimer;
    private float inventoryCooldownTimer;

    #endregion

    #endregion

    #region Interactions

    private bool interactableObjectInPickupRange;
    private IInspectable lastInteractableObject;
    [HideInInspector] public IRetrieve LastRetrieveObject;
    [HideInInspector] public ItemObject[] LastRetrieveObjects;
    [HideInInspector] public PickableObject LastExchangeObject;


    #region Open Door Type Interactions Variables

    private float doorOpeningDelay;

    #endregion

    #region Environment Store Interactions

    [HideInInspector] private int spikesOverlap;
    [HideInInspector] public UnityEngine.Events.UnityAction<int> OnSpikesOverlapChange;

    #endregion

    #endregion

    #region Animation Variables

    #region Animator IDs

    private int animAimingWeaponIndexId;
    private int animNormalWeaponIndexId;
    private int animHurtWeaponIndexId;
    private int animMovementBlendingId;
    private int animWalkingId;

    private int animHurtId;

    private int animMovingId;
    private int animDodgeDirectionId;
    private int animWallInFrontId;
    private int animAimingId;
    private int animMovementX;
    private int animMovementY;
    private int animReloadWalkSpeedID;
    private int animReloadSpeedID;
    private int animDeathID;

    #endregion

    private float movementBlending;
    private bool doingDrawingAnimation;
    private bool movementCycleRightLeg;
    private bool wallInFront;
    private bool ignoreWallInFront;
    private Vector3 movementAxisVisual;

    #endregion

    #region Misc Variables

    #region IK Variables

    [SerializeField] private FullBodyBipedIK fullBodyIK;
    [SerializeField] private LookAtIK lookAtIK;
    [SerializeField] private AimIK aimIK;

    #endregion

    private bool flashlight;
    [Space] [HideInInspector] public bool HudHidden;
    [Space] public Light[] FlashlightLights;
    public AudioObject FlashLightSwitchSnd;
    public Canvas[] HudCanvasElements;

    public GameObject[] HudRenderersElements;

    private bool toggleStamina;
    private RaycastHit floorHit;
    public Renderer[] PlayerGizmos;
    public Image FPSCrosshair;
    public Image BlackScreen;
    public Image CinematicTop;
    public Image CinematicBottom;

    [Space] public TextMeshProUGUI GameOverText;

    public CanvasGroup GameOverTextGroup;

    public Animator GameOverTextAnim;
    public AudioObject GameOverSnd;

    [Space] public GameObject GameOverStatsGO;

    public TextMeshProUGUI GOSTimeTxt;
    public TextMeshProUGUI GOSProgressTxt;
    public TextMeshProUGUI GOSCoinsEarnedTxt;

    public Image GOSProgressFill;

    public CanvasGroup GOSParentGroup;
    public CanvasGroup GOSTimeGroup;
    public CanvasGroup GOSProgressGroup;
    public CanvasGroup GOSCoinsEarnedGroup;
    public CanvasGroup GOSQuickRestartCanvasGroup;
    public CanvasGroup GOSExitCanvasGroup;
    public Image GOSQuickRestartCursor;
    public Image GOSExitCursor;
    private bool GOSExitOptionSelected;
    public TextMeshProUGUI GOSQuickRestartText;
    public TextMeshProUGUI GOSExitText;
    public TMP_FontAsset GOSBoldFont;
    public TMP_FontAsset GOSRegularFont;

    public CanvasGroup GOSCurrentCoinsGroup;
    public TextMeshProUGUI GOSCurrentCoinsText;


    [Space] public Color GOSCursorDefaultColor;
    public Color GOSCursorSelectedColor;

    public Color GOSCursorSelectedAnimColor;

    [Space] public AudioObject GOSProgressSnd;
    public AudioObject GOS1ooSnd;

    private int GOSProgressPercentageAnim;
    private int GOSCollectedCoinsAnim;
    private float GOSProgressPercentage;
    private int GOSCollectedCoins;

    [Space] [FormerlySerializedAs("uiIndicators")] public UIIndicators UIIndicators;

    public AudioObject dodgeSound;
    public AudioObject SwitchWeaponSound;
    public AudioObject WeaponBreakSound;
    public Image BrokenWeaponImg;
    public CanvasGroup BrokenWeaponCG;
    public float brokenWeaponAlpha;

    public CanvasGroup CoinsCG;
    public float CoinsAlpha;
    public TextMeshProUGUI CoinsQuantityText;
    public AudioObject CoinsSound;

    #endregion

    #region Dynamic Shadow Variables

    [SerializeField] private DrawTargetObject ShadowDrawTargetObject;

    public AlignPosition ShadowAlignPosition;

    #endregion

    #region Jiggle Variables

    [SerializeField] private SoxAtkJiggleBone[] jiggleBones;

    #endregion

    #region Player Lifetime Variables

    public Rigidbody DeathRigidbody;
    public CapsuleCollider DeathCapsule;
    public float deathCapsuleZPosition;
    public float deathCapsuleHeight;

    #endregion

    #region IK Hurt Pose Variables

    [Header("Hurt IK Pose Parameters")] public bool HurtPose;
    private float hurtWeight;
    private float hurtBodyWeight;
    private float lookAtWeight;
    private float aimAtWeight;
    private bool lookAt;
    private bool lookAtEnemy;
    [SerializeField] private Transform lookAtTarget;
    [SerializeField] private Transform aimAtTarget;
    [SerializeField] private Transform defaultAimTargetPoint;

    #endregion

    #region Dynamic Shadow Variables

    public FakeDynamicShadow FakeDynamicShadow;
    public GameObject FakeDynamicShadowRootGO;

    #endregion

    #region Fear Variables

    public Image FearHighlight;

    public ParticleSystem FearParticleEffect;
    private float fearParticleWaitTimer;
    public AudioObject FearAO;
    public Transform ShadowSphere;

    #endregion

    #region Environment Flags

    #region Inside Store Variables

    public Image RedTransition;
    public ParticleSystem FearOutParticleEffect;
    public AudioObject FearOutAO;

    #endregion

    #endregion

    #region Aiming Variables

    [Space] public Transform TargetIndicator;
    public Renderer TargerIndicatorRenderer;
    public Material NormalTargetIndicator;
    public Material InvulnerableTargetIndicator;
    private bool targetInvulnerable = false;
    private bool showTargetIndicator = false;

    [Space] public Transform DestinationIndicator;
    public Renderer DestinationIndicatorRenderer;

    #endregion

    #region Boss Fight Variables

    [Space] public CanvasGroup BossHealthCanvasGroup;
    public Image BossHealthFill;
    public CanvasGroup BossNameCanvasGroup;
    public TextMeshProUGUI BossName;

    #endregion

    #region Weapons Variables

    #region Weapons Attachment Variables

    [Space] [Header("Weapons Models")] public WeaponModel[] weaponsModels;

    private WeaponModel currentWeaponModel;
    private bool updateWeaponModel;
    private bool showWeaponModel;
    private bool emptyWeaponFear;

    #endregion

    #region Flare Variables

    [Header("Weapons Related")] public AttachedFlare FlareProjectile;
    private AttachedFlare[] FlareProjectiles;

    #endregion

    #region Heart Related

    [Space] public HeartItem LastHeart;

    #endregion

    #region Matches Variables
    public ItemObject MatchesData;
    #endregion
    #endregion

    #region Lockpicking Variables

    [Space] [Header("Lockpicking")] public LockpickingLogic lockpicking;

    public AudioObject LockpickLockedSnd;
    public string LockpickingLockedKey;

    public ItemObject LockpickData;

    #endregion

    #region Character Variables

    #region Character References

    [Space] [Header("Characters References")] [Header("Valentina")]
    public Cinematic SnapGunCinematic;

    public string SnapGunAlreadyUsedKey;
    public AudioObject SnapGunSuccessSnd;
    public AudioObject SnapGunFailureSnd;
    public ItemObject SnapGunData;
    public Image SnapGunFailureImg;
    public Image FailureCrossImg;
    public Image SnapGunSuccessImg;

    private MasterManager.WeaponInstance tackleInstance;
    #endregion

    #endregion

    #region Intro Variables

    [Space] public Cinematic IntroCinematic;

    public EnemyData FirstEnemy;

    #endregion

    #region Debug Variables

    [Space] [Header("Debug")] public GameObject DebugNecklace;

    private bool secondChancedUsed;

    #endregion

    #region Lazarus Intro Variables

    [Space] public GameObject LazarusIntroGO;

    private bool intro;
    private bool doingIntro;
    private float introSkipTimer;
    [HideInInspector] public bool doingLazarusIntro;

    #endregion

    #region Cutscene Variables

    #region Cutscene Skip Variables

    private bool skipCutscene;
    private float skipCutsceneTime;

    #endregion

    [Space] private Vector3 aimOffset;

    private float fixLerp;

    #endregion

    #region Gameplay Variables

    #region Enemy Variables

    public EnemyData CombusterData;

    #endregion

    #region Cinematic/Dialogue Variables

    public UnityEngine.Events.UnityAction OnCinematicDialogEnd;
    private float cinematicDialogTime;

    #endregion

    #region Sequences Script Variables

    private bool playingScriptedAnimation;

    #endregion

    #region Game Over Variables

    private float gameOverTimer;
    private int gosButtonTimer;
    private bool ignoreGOSButtons;

    #endregion

    #endregion

    /// <summary>
    /// Plain accessor over the serialized tackling field, which is visible in the Inspector for
    /// debugging the tackle state.
    /// </summary>
    public bool Tackling
    {
        get => tackling;
        set
        {
            tackling = value;
        }
    }

    public bool Dodging { 
        get => dodging;
        set => dodging = value;
    }

    public Transform ThisTransform
    {
        get => thisTransform;
        set => thisTransform = value;
    }

    public Animator PlayerAnimator
    {
        get => playerAnimator;
        set => playerAnimator = value;
    }

    public bool InteractableObjectInPickupRange
    {
        get => interactableObjectInPickupRange;
        set => interactableObjectInPickupRange = value;
    }

    /// <summary>
    /// Counts as moving once the animator movement blend exceeds 0.2, and never while dead. For
    /// example, a blend of 0.15 reads as not moving.
    /// </summary>
    public bool IsMoving => movementBlending > 0.2f && !isDead;

    /// <summary>
    /// Notifies OnSpikesOverlapChange with the new count before storing it, and only when the count
    /// changes.
    /// </summary>
    public int SpikesOverlap
    {
        get => spikesOverlap;
        set
        {
            // During the invoke, the field still holds the old count. A listener that reads
            // SpikesOverlap sees the previous value, and the argument carries the new one.
            if (spikesOverlap != value)
                OnSpikesOverlapChange.Invoke(value);
            spikesOverlap = value;
        }
    }

    /// <summary>
    /// Toggles the light-shine object and the flashlight lights together, and moves the shadow
    /// sphere to match.
    /// </summary>
    public bool Flashlight
    {
        get => flashlight;
        set
        {
            flashlight = value;
            CharacterModel.LightShine.SetActive(value);
            // The setter addresses two entries of FlashlightLights directly, so that array must
            // hold at least two lights.
            FlashlightLights[0].enabled = value;
            FlashlightLights[1].enabled = value;
            // With the flashlight on, the shadow sphere sits at the local origin. With it off, it
            // is raised by 0.25 on the up axis.
            ShadowSphere.localPosition = Vector3.up * (value ? 0 : 0.25f);
        }
    }

    /// <summary>
    /// Any change in stamina, up or down, requests the stamina indicator by setting ToggleStamina
    /// before the new value is stored.
    /// </summary>
    public int Stamina
    {
        get => stamina;
        set
        {
            if (stamina != value)
                ToggleStamina = true;

            stamina = value;
        }
    }

    /// <summary>
    /// Shows or hides the stamina indicator on UIIndicators. Its anchor position is captured from
    /// the player only when the flag flips, so the indicator does not follow the player on repeated
    /// true assignments.
    /// </summary>
    public bool ToggleStamina
    {
        get => toggleStamina;
        set
        {
            if (toggleStamina != value)
            {
                UIIndicators.StaminaPosition = thisTransform.position;
                UIIndicators.ShowStamina = value;
            }

            toggleStamina = value;
        }
    }

    /// <summary>
    /// Reads the cached flag, but writes go through UpdateWeaponModelVisibility. That method is
    /// responsible for updating showWeaponModel.
    /// </summary>
    public bool ShowWeaponModel
    {
        get => showWeaponModel;
        set => UpdateWeaponModelVisibility(value);
    }

    /// <summary>
    /// True while dead or while a scripted animation is playing. Death counts as a scripted
    /// animation here.
    /// </summary>
    public bool DoingScriptedAnimation => isDead || playingScriptedAnimation;

    /// <summary>
    /// True while reloading or using a consumable. Both count as an action in progress.
    /// </summary>
    public bool DoingAction => reloading || UsingConsumable;

    public EnemyBehaviour CurrentEnemy => currentEnemy;

    /// <summary>
    /// Requires all three flags: targets exist, one was found, and it is an enemy.
    /// </summary>
    public bool TargetIsEnemy => !noTargets && targetFound && targetIsEnemy;

    /// <summary>
    /// Exposes the runtime tackleInstance, not the serialized tackleData WeaponObject asset.
    /// </summary>
    public MasterManager.WeaponInstance TackleData => tackleInstance;

    public bool Cutscene => cutscene;

    public WeaponModel CurrentWeaponModel => currentWeaponModel;

    public Vector3 AimDirection
    {
        get => aimDirection;
        set => aimDirection = value;
    }

    public Vector3 LastTargetPosition
    {
        get => lastTargetPosition;
        set => lastTargetPosition = value;
    }
    public Vector3 LastDirection
    {
        get => lastDirection;
        set => lastDirection = value;
    }

    public bool InspectingObject
    {
        get => inspectingObject;
        set => inspectingObject = value;
    }

    public IInteractable InteractableObject
    {
        get => interactableObject;
        set => interactableObject = value;
    }

    public IInspectable LastInteractableObject
    {
        get => lastInteractableObject;
        set => lastInteractableObject = value;
    }

    public float StopAimingTime
    {
        get => stopAimingTime;
        set => stopAimingTime = value;
    }

    /// <summary>
    /// Clearing the consumable-use flag also stops the audio source registered under the numeric id
    /// passed to MultiAudioManager. Setting it to true has no side effect.
    /// </summary>
    public bool UsingConsumable
    {
        get => usingConsumable;
        set
        {
            usingConsumable = value;

            if (!value)
                MireZo.MultiAudioManager.StopAudioSource(777223);
        }
    }

    /// <summary>
    /// Both timers route through setters that keep the shared cooldown indicator in step with the
    /// value.
    /// </summary>
    public float TackleCooldownTimer { get => tackleCooldownTimer; set => SetTackleCooldown(value); }
    public float TackleChargeTimer { get => tackleChargeTimer; set => SetTackleChargingTime(value); }


    /// <summary>
    /// Stores the tackle cooldown and mirrors it on UIIndicators. A positive value shows the
    /// indicator just below the player, if the game setting allows it. Zero or below hides it.
    /// </summary>
    private void SetTackleCooldown(float value)
    {
        tackleCooldownTimer = value;
        // The position and first fill are set only when the indicator is not already showing.
        // Later positive values keep the original position and only update the fill below.
        if (value > 0)
        {
            if (!UIIndicators.ShowCooldown)
            {
                UIIndicators.CooldownPosition = thisTransform.position - Vector3.up * 0.12f;
                UIIndicators.CooldownFill = value / tackleCooldown;
                // Visibility comes from the saved ShowTackleCooldown setting. When that setting is
                // off, ShowCooldown stays false and the final fill update is skipped.
                UIIndicators.ShowCooldown = MasterManager.SaveGameManager.CurrentData.GameConfig.GameSettings.ShowTackleCooldown;
            }
        }
        else
        {
            // A cooldown at or below zero hides the indicator, whichever timer opened it.
            if (UIIndicators.ShowCooldown)
                UIIndicators.ShowCooldown = false;
        }

        // The fill is the remaining fraction of the cooldown. For example, 1.5 seconds left of a
        // 3-second tackleCooldown gives 0.5.
        if (UIIndicators.ShowCooldown)
            UIIndicators.CooldownFill = value / (tackleCooldown);

    }

    /// <summary>
    /// Same flow as SetTackleCooldown, but the fill is measured against tackleChargeTime. Charging
    /// and cooldown share one indicator, so the last setter called decides what it shows.
    /// </summary>
    private void SetTackleChargingTime(float value)
    {
        tackleChargeTimer = value;
        // The first positive charge value anchors the indicator 0.12 below the player's position.
        // Later values only refresh the fill.
        if (value > 0)
        {
            if (!UIIndicators.ShowCooldown)
            {
                UIIndicators.CooldownPosition = thisTransform.position - Vector3.up * 0.12f;
                UIIndicators.CooldownFill = value / tackleChargeTime;
                UIIndicators.ShowCooldown = MasterManager.SaveGameManager.CurrentData.GameConfig.GameSettings.ShowTackleCooldown;
            }
        }
        else
        {
            if (UIIndicators.ShowCooldown)
                UIIndicators.ShowCooldown = false;
        }

        // For example, 0.3 of a 1.2-second tackleChargeTime fills the indicator to 0.25.
        if (UIIndicators.ShowCooldown)
            UIIndicators.CooldownFill = value / (tackleChargeTime);

    }




    /// <summary>
    /// Redraws the three dodge-streak icons from the scene's DodgeFearCount and clears the scene
    /// flag that requested the refresh.
    /// </summary>
    public void UpdateDodgeMeter()
    {
        // The request flag is cleared before drawing, so the scene can ask for another refresh at
        // any point after this call.
        MasterManager.Scene.CheckUpdateDodgeMeter = false;
        // Each streak slot is filled once the count passes its index. A count of 2 fills the first
        // two slots and leaves the third with a null override sprite. A count of 3 or more fills
        // all three.
        dodgeMeter.Streak1.overrideSprite = MasterManager.Scene.DodgeFearCount > 0 ? DodgeMeterBall : null;
        dodgeMeter.Streak2.overrideSprite = MasterManager.Scene.DodgeFearCount > 1 ? DodgeMeterBall : null;
        dodgeMeter.Streak3.overrideSprite = MasterManager.Scene.DodgeFearCount > 2 ? DodgeMeterBall : null;
    }

    #endregion
}
