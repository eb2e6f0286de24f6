/*
 * Static hub holding the scene's manager instances, shared gameplay constants and small data types
 * used across the game. Components register by assigning their field, as LocalizationManager does
 * in Awake, and callers reach them through MasterManager. Init clears these references at
 * subsystem registration, before any scene loads. OnRuntimeMethodLoad fills the number-string
 * cache and reads command-line flags.
 */
using UnityEngine;

public static class MasterManager
{
    public static SceneController Scene;
    /// <summary>
    /// Cached once, so material property calls can pass an int id instead of hashing the name each
    /// time.
    /// </summary>
    public static int TransparencyShaderID = Shader.PropertyToID("_Transparency");

    public static PoolingSystem PoolingSystem;
    public static InputManager InputManager;
    public static LocalizationManager LocalizationManager;
    public static MansionGenerator Generator;
    public static GameTimer GameTimer;
    public static PerksManager Perks;
    public static UITips Tips;
    public static SaveGameManager SaveGameManager;
    public static GameMenu Menu;
    public static ObjectDatabase Database;
    public static ItemSpawnDatabase ItemSpawnDatabase;
    public static LoadingScreen LoadingScreen;

    public static bool ShowDodgeButton = true;
    public static bool TempQuickStart = false;

    /// <summary>
    /// SubsystemRegistration runs at play start even when domain reload is disabled in the editor.
    /// Static references from a previous play session are therefore cleared here instead of leaking
    /// into the next one.
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    static void Init()
    {
        // RELOAD TO AVOID BUG
        Scene = null;
        PoolingSystem = null;
        InputManager = null;
        LocalizationManager = null;
        // Stays empty until OnRuntimeMethodLoad refills it.
        stringNumber = new string[0];
        SelectedCharacterData = null;
        WallFOWBlackMat = null;
        PhotoArgument = false;
        Generator = null;
        GameTimer = null;
        Perks = null;
        Tips = null;
        SaveGameManager = null;
        Menu = null;
        Database = null;
        LoadingScreen = null;
        ItemSpawnDatabase = null;

        Shader.SetGlobalFloat("_GlobalWarpPercent", 0);
    }

    public static Vector3 EntitiesGravity(bool _grounded)
    {
        // Returns the per-frame fall step of 5 units per second scaled by deltaTime; a deltaTime
        // of 0.02 gives (0, -0.1, 0). Grounded entities get zero.
        if (_grounded == false)
            return Vector3.up * -5f * Time.deltaTime;

        return Vector3.zero;
    }
    [System.Serializable]
    public struct RetrieveEvent
    {
        public UnityEngine.Events.UnityEvent retrieveEvent;
        public UnityEngine.Events.UnityEvent postRetrieveEvent;

        /// <summary>
        /// Not recommended to add multiple events, for readibility reasons, is just nice to split the code into two different methods, instead of trying to fit every logic into one single method
        /// </summary>
        /// <param name="_action">Action 1</param>
        /// <param name="_postAction">Action 2</param>
        public RetrieveEvent(UnityEngine.Events.UnityAction _action, UnityEngine.Events.UnityAction _postAction = null)
        {
            // Both events are always created, so a struct built this way never holds null; when
            // _postAction is null, the post event simply has no listener.
            UnityEngine.Events.UnityEvent unityEvent = new UnityEngine.Events.UnityEvent();
            unityEvent.AddListener(_action);
            retrieveEvent = unityEvent;
            UnityEngine.Events.UnityEvent postUnityEvent = new UnityEngine.Events.UnityEvent();

            if (_postAction != null)
                postUnityEvent.AddListener(_postAction);

            postRetrieveEvent = postUnityEvent;
        }

        public void InvokeRetrieveEvent()
        {
            // A default-constructed struct has null events, which is why these checks are needed.
            if (retrieveEvent != null)
                retrieveEvent.Invoke();
        }

        public void InvokePostRetrieveEvent()
        {
            if (postRetrieveEvent != null)
                postRetrieveEvent.Invoke();
        }
    }

    public enum AudioChannels
    {
        /// <summary>
        /// Values are set explicitly, with EnemyVoice at 1000, apart from the small ones.
        /// </summary>
        PlayerVoice = 1,
        PlayerAttack = 2,
        Step = 3,
        EnemyVoice = 1000,
        UI = 4,
        UI2 = 5,
    }

    public static float Gravity = 2.5f;

    [System.Serializable]
    public class ItemInstance
    {
        public ItemObject ItemData;
        public int Quantity;

        public bool ContainsItem;
        public PickableObject ItemContained;

        public int ExtraInt;
    }

    [System.Serializable]
    public class WeaponInstance : ItemInstance
    {
        public WeaponObject WeaponData;
    }

    [System.Serializable]
    public class ConsumableItemInstance : ItemInstance
    {
        public ConsumableObject ConsumableData;
    }

    public enum InteractionType
    {
        Default
    }

    public enum Difficulty
    {
        Easy,
        Normal,
        Hard,
        VeryHard
    }

    public enum Layers
    {
        /// <summary>
        /// Each member is 1 shifted by its layer index (Solid is layer 9), so casting to int gives
        /// a layer mask. Combine members with | to query several layers at once.
        /// </summary>
        Solid = 1 << 9,
        Enemy = 1 << 12,
        Player = 1 << 8,
        Interactable = 1 << 10,
        Obstruction = 1 << 17,
        Mirror = 1 << 18,
        Dynamic = 1 << 15,
        Hitbox = 1 << 23,
    }

    #region [[  ENEMY AI VALUES  ]]

    public const float ENEMY_HEART_TIME_ON_FLOOR = 4.5f;

    public const int ENEMY_FEAR_DECREASE_ENHANCED_AMOUNT = 16;
    public const int ENEMY_FEAR_INCREASE_ENHANCED_AMOUNT = 13;

    public const int ENEMY_FEAR_DECREASE_AMOUNT = 8;
    public const int ENEMY_FEAR_INCREASE_AMOUNT = 13;
    public const int DODGE_FEAR_DECREASE_AMOUNT = 15;
    public const int HEART_FEAR_DECREASE_AMOUNT = 15;
    public const int SCARE_EVENT_FEAR_INCREASE_AMOUNT = 25;
    public const int MISSING_ONE_FEAR_DECREASE_AMOUNT = 25;

    public const float SCARE_EVENT_EXECUTE_TIME = 5;
    public const int SCARE_EVENT_ROOM_COOLDOWN = 2;

    #endregion
    public static CharacterData SelectedCharacterData;

    /// <summary>
    /// Lookup from each number 0 to 999 to its decimal string, filled by OnRuntimeMethodLoad.
    /// </summary>
    public static string[] stringNumber;
    static string[] exeArguments;
    public static bool PhotoArgument;

    public enum InteractionVisibility
    {
        Normal,
        Hidden
    }

    public static Material WallFOWBlackMat;

    [System.Serializable]
    public class PuzzleAnswer
    {
    }

    public static void OnRuntimeMethodLoad()
    {
        // A value of -1 leaves the frame rate to the platform default.
        Application.targetFrameRate = -1;

        Shader.SetGlobalFloat("_GlobalWarpPercent", 0);
        stringNumber = new string[1000];

        // Precomputing these strings lets callers show numbers under 1000 without allocating a new
        // string each time. Index i holds i.ToString().
        for (int i = 0; i < stringNumber.Length; i++)
        {
            stringNumber[i] = i.ToString();
        }

        exeArguments = System.Environment.GetCommandLineArgs();

        for (int i = 0; i < exeArguments.Length; i++)
        {
            // The flag is matched case-insensitively anywhere in the arguments, including index 0,
            // which holds the executable path.
            if (exeArguments[i].ToLower() == "-debug")
            {
                PhotoArgument = true;
            }
        }
    }

    #region COINS

    public const int COINS_PER_PERCENTAGE = 20;

    public const float COINS_MULTIPLIER_TREE_KEY = 1.2f;
    public const float COINS_MULTIPLIER_HOURGLASS_KEY = 1.25f;
    public const float COINS_MULTIPLIER_PHOENIX_KEY = 1.30f;

    #endregion
}
