/*
 * Runs a game scene: on the first Update it picks the run's weapons and item pool, builds and
 * spawns the rooms, marks lockpick locks and starts the SpawnItems coroutine, which places items
 * room by room and then starts the player intro. After setup it handles room changes, a timed
 * fear-event loop driven by a DOTween countdown, the warp shader and sound effect, ambient audio,
 * pause menu state and time scale. Awake must run first, because it registers the instance as
 * MasterManager.Scene and sets CurrentRoom and Player, which the later steps use. Run-wide flags,
 * counters and keyed DataSet records sit in public fields for other systems to read and write.
 */
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using MireZo;
using DG.Tweening;
using Rewired;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;

public class SceneController : MonoBehaviour
{
	public delegate void OnFearLevelChangedEvent(PlayerBehaviour.FearLevel _fear);

	public delegate void OnRoomChangeEvent(RoomController _prevRoom, RoomController _newRoom);

	[System.NonSerialized] [Space] [HideInInspector]
	public int MaxEnemyTotalCostPerRoom = 6;

	private readonly string exposedPitchParameter = "SfxPitch";

	private readonly string exposedVolumeParameter = "SfxVolume";

	private readonly string exposedVolumeBGMParameter = "BgmVolume";

	[HideInInspector] public GlobalCulling GlobalCulling;

	public RoomController InitRoom;

	public List<RoomController> Rooms;

	/// <summary>
	/// Cached shader property id; Update writes Time.unscaledTime to it every frame, including
	/// while the menu holds timeScale at 0.
	/// </summary>
	private int shaderUnscaledTimeID = Shader.PropertyToID("_UnscaledTime");

	/// <summary>
	/// Read and cleared by PlayGeneralAmbient so that the extra ambient sources of the first call
	/// fade in over 15 seconds, and over 1 second on later calls.
	/// </summary>
	private bool firstTime = true;

	[HideInInspector] public bool FirstRoomWithEnemies = true;

	public List<RoomController> ExploredRooms = new();

	[HideInInspector] public float TimeScale = 1f;

	[SerializeField] [Range(0f, 1f)]
	private float timeScaleMultiplier = 1f;

	[HideInInspector] public readonly float VinesLockTime = 10f;
	[HideInInspector] public readonly float VinesWaitTime = 40f;
	[HideInInspector] public readonly float VinesFearEventPercent = 0.35f;

	public List<PickableObject> DiscartedItems = new();
	public List<ItemObject> SpawnableItems = new();

	public List<WeaponObject> SpawnableWeapons = new();

	public List<ItemSpawnPoint> ItemSpawnPoints = new();


	private readonly string warpEffectID = "warp";
	private readonly float warpEffectMaxIntensity = 40f;
	[HideInInspector] public List<ItemObject> ShuffledItemsDatabase = new();

	[HideInInspector] public List<WeaponObject> ShuffledWeaponsDatabase = new();

	public List<ItemObject> PuzzlesProgressItems = new();

	public List<string> MissingOnesUsed = new();
	public List<string> MissingOnesDialogsUsed = new();

	private readonly float fearWaitTime = 120;
	private int warpID = Shader.PropertyToID("_GlobalWarpPercent");

	/// <summary>
	/// DOTween id of the countdown that triggers LaunchFearEvent; killing it by this id keeps at
	/// most one countdown pending.
	/// </summary>
	private readonly int fearEventTweenID = -123456789;
	/// <summary>
	/// Used as the audio source id for the whisper sound, so StopWhisperings fades out exactly what
	/// PlayWhisperings started.
	/// </summary>
	private readonly int currentFearEventTweenID = -123456788;
	[Space] [HideInInspector] public PlayerBehaviour Player;
	[HideInInspector] public RoomController CurrentRoom;
	[HideInInspector] public DoorEntity CurrentDoor;
	[HideInInspector] public RoomController PreviousRoom;
	[HideInInspector] public DoorEntity PreviousDoor;

	public AudioMixer AudioMixer;
	public AudioMixerSnapshot NormalAudioSnapshot;
	public AudioMixerSnapshot InventoryAudioSnapshot;

	[Space] public Sprite DoorLockedIcon;
	public Sprite LockpickLockIcon;
	public Sprite SnapGunIcon;
	public Sprite UseDoorIcon;
	public Sprite PickupIcon;

	[HideInInspector] public int UniqueEntityID;

	public int EnemiesChasingThePlayer;
	private int enemiesSeeingThePlayer;

	public EnemyBehaviour CurrentMainEnemy;

	public List<ItemObject> ItemsCache;

	private bool inGameMenu;
	public int MenuID;

	public OnRoomChangeEvent OnRoomChange;

	[HideInInspector] public bool RoomsSpawned;
	private float volume;

	public MultiAudioSource GeneralAmbient;
	private MultiAudioSource[] lastExtraAmbientSources;
	public float WarpEffectIntensity;
	public bool OrganicRoom;
	public bool SafeRoom;

	private bool bgmLowpass;

	public OnFearLevelChangedEvent OnFearLevelChanged;
	private bool fearWarped;

	public int ScareEventRoomCooldown;

	public GameObject EnemyHeartGO;
	public GameObject EnemyHeartFearGO;

	private bool ignoreAllFearEvents;

	private int dodgeFearCount;
	public bool CheckUpdateDodgeMeter;

	/// <summary>
	/// Run-scoped records keyed by string; AddPersistentRunDataSet overwrites an existing key
	/// instead of adding a second entry.
	/// </summary>
	private Dictionary<string, DataSet> PersistentRunDataSets = new();

	//World Stats Variables
	public int MissingOnes;
	public int RoomsWithoutMissingOnes;
	public int TotalMissingOnes;
	public int PlayerMedkitsGrabbed;

	public FearEvent LastFearEvent;
	[HideInInspector] public bool FearEventEnabled;
	/// <summary>
	/// Tweened from 0 to 100 over fearWaitTime seconds; reaching 100 calls LaunchFearEvent.
	/// </summary>
	private float fearEventWaitTime;
	private float currentFearEventTime;

	private bool fearEventsDisabled;
	/// <summary>
	/// Window in seconds, set to 20 on each room change and each launched fear event; FixedUpdate
	/// counts down the active event's duration only while it is above zero.
	/// </summary>
	private float fearEventRoomTestTimer;
	private bool lightsOff;


	private FearEvent[] FearEvents;
	[HideInInspector] public bool BossFight;

	[Space] public AudioObject WarpAO;
	public AudioObject WarpOutAO;
	public AudioObject WarpHitAO;
	public AudioObject FullFearHitAO;
	public AudioObject WhisperingsFX;

	[FormerlySerializedAs("RandomDoorSound")]
	public AudioObject CatherineLaugh;

	//World Stats Variables
	public int RoomsWithoutEnemies;

	public bool LastRoomWithEnemies;

	public int Coins;
	public int MissingOnesRescued;
	public int EnemiesDefeated;

	public GameObject[] UIElements;
	public DoorEntity LastDoorOpened;

	public bool VinesEnabled;
	[HideInInspector] public float VinesFearEventWaitTimer;
	[HideInInspector] public float VinesLockWaitTimer;
	public GameObject VinesPrefab;
	public AudioObject VinesAO;
	/// <summary>
	/// Four pooled vine instances built in Awake; RemoveVines clears every one of them.
	/// </summary>
	[HideInInspector] public VinesFearEvent[] VinesPool;

	[HideInInspector] public bool firstRoom;

	[HideInInspector] public bool enterDoor;

	public AlphaRandomLayouts alphaRandomLayouts;

	/// <summary>
	/// Range of rooms around the computed weapon spacing, built in Update as (value - 1, value +
	/// 1).
	/// </summary>
	public Vector2Int WeaponsRoomsInterval;
	public int ValidWeaponRoomsExplored;
	public bool SpawnWeapon;
	public int LockpickLocks;
	public bool HandgunInRun;
	public bool ShotgunInRun;
	public bool RevolverInRun;
	public bool FlaregunInRun;
	public bool PillsInRun;

	public bool MedkitByMissingOne;
	public bool PillsByMissingOne;
	public bool ShotgunAmmoByMissingOne;
	public bool RevolverAmmoByMissingOne;
	public bool FlaregunAmmoByMissingOne;
	public bool HandgunAmmoByMissingOne;

	public bool MedkitByBoss;
	public bool ShotgunAmmoByBoss;
	public bool RevolverAmmoByBoss;
	public bool FlaregunAmmoByBoss;
	public bool HandgunAmmoByBoss;

	public bool InfiniteWeaponDropped;
	[HideInInspector] public GameObject InfiniteWeaponPickup;

	[HideInInspector] public bool FirstEnemyTipSpawned;

	public int PuzzlesProgress;

	public bool TreeKeyObtained;
	public bool HourglassKeyObtained;
	public bool PhoenixKeyObtained;

	public bool TreeKeyUsed;
	public bool HourglassKeyUsed;
	public bool PhoenixKeyUsed;

	public bool BossKilled;

	[HideInInspector] public bool BGMDisabled;

	public UnityEvent OnIntroSkip;
	[Space] public SceneReference GeneratorScene;
	public SceneReference CharacterSelectScene;

	private bool statusTripLaunched;

	[Space] public UnityEvent OnRunStart;

	private bool quitting;

	public int EnemiesSeeingThePlayer
	{
		get => enemiesSeeingThePlayer;
		set
		{
			// Fires only when the count crosses between none and some: 0 to 2 passes true, 2 to 0
			// passes false, and 2 to 3 calls nothing.
			if ((enemiesSeeingThePlayer < 1 && value > 0) || (enemiesSeeingThePlayer > 0 && value < 1))
				UpdateFearTimer(value > 0);
			enemiesSeeingThePlayer = value;
		}
	}

	public bool InGameMenu
	{
		get => inGameMenu;
		set
		{
			// On closing a menu that was open, any tip queued while it was open is shown now.
			if (inGameMenu != value && !value)
				if (MasterManager.Tips.QueuedTip)
					MasterManager.Tips.LaunchQueuedTip();

			Player.PlayerInventory.NotificationCanvas.enabled = !value;

			Player.HideBrokenWeaponInfo();

			MasterManager.InputManager.LockCursor = !value;
			inGameMenu = value;
			MenuID = 0;

			MasterManager.InputManager.CanMoveCursor = !Player.GameCamera.FirstPerson && value;
			// Update sets the same value every frame, so the pause holds while the menu flag stays
			// true.
			Time.timeScale = value ? 0 : 1;
			// Leaving the menu starts a 0.2 second delay before aiming; opening it turns off
			// stamina toggling.
			if (!value)
				Player.AimingAfterMenuDelayTimer = 0.2f;
			else
				Player.ToggleStamina = false;

			SetMenuControllerMapState(value);
			MasterManager.InputManager.ShowCursor = !Player.GameCamera.FirstPerson && value;
			if (!Player.GameCamera.FirstPerson) Player.UIIndicators.InteractableCanvas.enabled = !value;
		}
	}


	public float Volume
	{
		get => volume;
		set
		{
			volume = value;
        }
    }

    public float TimeScaleMultiplier
    {
        get => timeScaleMultiplier;
        // E.g. 0 becomes 0.00001 and 1.5 becomes 1, so the scare tween down to 0.05 stays inside
        // the allowed range.
        set => timeScaleMultiplier = Mathf.Clamp(value, 0.00001f, 1f);
    }

    public int WarpID
    {
        get => warpID;
        set => warpID = value;
    }

    public float WarpEffectMaxIntensity => warpEffectMaxIntensity;

    public bool BGMLowpass
    {
        get => bgmLowpass;
        set
        {
            // The mixer snapshot changes only on a real change, so repeated writes of the same
            // value do not restart the transition.
            if (bgmLowpass != value) MasterManager.Scene.ToggleLowpass(value);
            bgmLowpass = value;
        }
    }

    public bool LightsOff
    {
        get => lightsOff;
        set
        {
            lightsOff = value;
            // Needs CurrentRoom to be set; the room's lights are the inverse of the flag.
            CurrentRoom.ToggleLights(!value);
        }
    }

    public bool FearWarped => fearWarped;

    public bool IgnoreAllFearEvents
    {
        get => ignoreAllFearEvents;
        set
        {
            ignoreAllFearEvents = value;
            // Turning the flag on also ends a fear event that is already running.
            if (value) TerminateCurrentFearEvent();
        }
    }

    public int DodgeFearCount
    {
        get => dodgeFearCount;
        set
        {
            dodgeFearCount = value;
            // This class only sets the flag; while it is true, Update refreshes the dodge meter
            // every frame.
            CheckUpdateDodgeMeter = true;
        }
    }


    public void SetPuzzleProgress()
    {
        PuzzlesProgress++;
    }

    public void CompletePuzzleProgress()
    {
        // Sets the counter straight to 20 whatever its current value, unlike SetPuzzleProgress
        // which adds one.
        PuzzlesProgress = 20;
    }

    public void KeyObtained(int _key)
    {
        // Keys 0, 1 and 2 set the tree, hourglass and phoenix flags; any other value changes
        // nothing.
        if (_key == 0)
            TreeKeyObtained = true;
        if (_key == 1)
            HourglassKeyObtained = true;
        if (_key == 2)
            PhoenixKeyObtained = true;
    }


    public void LaunchStatusTip()
    {
        // Runs at most once per scene instance, and not at all when tips are off.
        if (statusTripLaunched || !MasterManager.SaveGameManager.CurrentData.ShowTips()) return;
        if ((MasterManager.SaveGameManager.CurrentData.ShowTips() &&
             !MasterManager.SaveGameManager.CurrentData.GameData.TipsShown.Contains("status")) ||
            MasterManager.SaveGameManager.CurrentData.GameConfig.GameSettings.ShowTips == 1
        )
        {
            Player.FadeInStatus(true);
            MasterManager.Tips.ShowTip("Status", false);
        }

        // Set even when the tip was not shown, so later calls return at once.
        statusTripLaunched = true;
    }

    public void AddPersistentRunDataSet(string _dataKey, DataSet _data)
    {
        if (!PersistentRunDataSets.ContainsKey(_dataKey))
            PersistentRunDataSets.Add(_dataKey, _data);
        else
            PersistentRunDataSets[_dataKey] = _data;
    }

    public DataSet GetPersistentRunDataSet(string _dataKey)
    {
        // Uses the Dictionary indexer, so a missing key throws KeyNotFoundException; check
        // PersistentRunDataSetExists first.
        return PersistentRunDataSets[_dataKey];
    }

    public bool PersistentRunDataSetExists(string _dataKey)
    {
        return PersistentRunDataSets.ContainsKey(_dataKey);
    }


    private void UpdateFearTimer(bool _toggle)
    {
    }

    public void ToggleLowpass(bool _toggle)
    {
        // The inventory snapshot is reached almost at once (0.001 s), while returning to normal
        // takes 0.5 s.
        if (_toggle)
            InventoryAudioSnapshot.TransitionTo(0.001f);
        else
            NormalAudioSnapshot.TransitionTo(0.5f);
    }


    public void PlayWhisperings()
    {
        MultiAudioManager.FadeInAudioObject(WhisperingsFX, currentFearEventTweenID, Vector3.zero, 1f);
    }

    public void StopWhisperings()
    {
        MultiAudioManager.FadeOutAudioSource(currentFearEventTweenID, 1f);
    }

    public void LaunchFearEvent()
    {
        // An attempt goes ahead only when fear events are not ignored, MathTools.RandomBool comes
        // up true and the room is not safe; every failure restarts the countdown.
        if (!IgnoreAllFearEvents && MathTools.RandomBool &&
            !CurrentRoom.SafeRoom)
        {
            // The search starts at a random index and walks forward with wraparound, checking each
            // event once; e.g. with four events starting at 2 it checks 2, 3, 0, 1 and takes the
            // first whose RequiredFearLevel the player's NumericFear meets.
            var randomIndex = Random.Range(0, FearEvents.Length);

            var validFear = false;
            for (var i = 0; i < FearEvents.Length; i++)
            {
                if (MasterManager.Scene.Player.NumericFear >= FearEvents[randomIndex].RequiredFearLevel)
                {
                    validFear = true;
                    break;
                }

                randomIndex++;
                if (randomIndex > FearEvents.Length - 1) randomIndex = 0;
            }

            if (validFear)
            {
                MasterManager.Scene.CatherineLaugh.PlayIgnoringPause(333666999, Vector3.zero);
                LastFearEvent = FearEvents[randomIndex];
                LastFearEvent.OnStart();
                FearEventEnabled = true;
                // The countdown is stopped while the event runs; TerminateCurrentFearEvent starts
                // it again.
                DOTween.Kill(fearEventTweenID);
                fearEventWaitTime = 0;
                // FixedUpdate counts this duration down, and only while the 20 second room window
                // set on the next line is still open.
                currentFearEventTime = LastFearEvent.Duration;
                fearEventRoomTestTimer = 20f;
            }
            else
            {
                ResetFearEventTimer();
            }
        }
        else
        {
            ResetFearEventTimer();
        }
    }


    public void StopGameTimer()
    {
        MasterManager.GameTimer.StopTimer();
    }

    public void StartGameTimer()
    {
        MasterManager.GameTimer.StartTimer();
    }

    public void TerminateCurrentFearEvent()
    {
        // A no-op when no event is active, so callers such as ToggleFearEvents and the
        // IgnoreAllFearEvents setter may call it freely.
        if (!FearEventEnabled) return;


        currentFearEventTime = 0;
        LastFearEvent.OnEnd();
        FearEventEnabled = false;
        ResetFearEventTimer();
    }

    private void ResetFearEventTimer()
    {
        // Killing by id before creating a new tween keeps a single countdown even if this is
        // called twice.
        DOTween.Kill(fearEventTweenID);
        fearEventWaitTime = 0f;

        // Linear 0 to 100 over 120 seconds of scaled time, so the countdown stops while the menu
        // holds timeScale at 0 and slows with TimeScaleMultiplier.
        DOTween.To(() => fearEventWaitTime, x => fearEventWaitTime = x, 100f, fearWaitTime).SetId(fearEventTweenID)
            .SetEase(Ease.Linear)
            .OnComplete(LaunchFearEvent);
    }

    public void ToggleFearEvents(bool _toggle)
    {
        // Any running event ends and the countdown is cleared first; a new countdown starts only
        // when _toggle is true.
        TerminateCurrentFearEvent();
        DOTween.Kill(fearEventTweenID);
        fearEventWaitTime = 0f;
        fearEventsDisabled = _toggle;
        if (_toggle)
            ResetFearEventTimer();
    }

    public void ToggleFearWarpEffect(bool _toggle)
    {
        // Repeated calls with the current state do nothing, so the hit sound and vibration play
        // only on a real change to warped.
        if (_toggle == fearWarped) return;

        fearWarped = _toggle;

        if (_toggle)
        {
            WarpHitAO.PlayIgnoringPause(Vector3.zero);
            MasterManager.InputManager.Vibrate(MasterManager.InputManager.HIGH_LEVEL_VIBRATION.x,
                MasterManager.InputManager.HIGH_LEVEL_VIBRATION.y, 0.2f, 0.2f);
        }

        // Organic and safe rooms get a fixed shader value in SetCurrentRoom, so the tween and the
        // sound crossfade run only in ordinary rooms.
        if (!MasterManager.Scene.OrganicRoom && !MasterManager.Scene.SafeRoom)
        {
            DOTween.Kill(warpEffectID);
            if (_toggle)
            {
                // The two sound ids are swapped between directions: turning on fades out the
                // warp-out sound (3536) and starts the warp-in sound (3535), and turning off does
                // the reverse.
                MultiAudioManager.FadeOutAudioSource(3536, 0.5f);
                WarpAO.Play(3535, Vector3.zero);
            }
            else
            {
                MultiAudioManager.FadeOutAudioSource(3535, 0.5f);
                WarpOutAO.Play(3536, Vector3.zero);
            }

            // If the intensity is already past 25 when turning on, the warp-in sound just started
            // is faded out again; if it is under 25 when turning off, the warp-out sound is faded
            // out.
            if (_toggle && MasterManager.Scene.WarpEffectIntensity > 25)
                MultiAudioManager.FadeOutAudioSource(3535, 0.5f);
            if (!_toggle && MasterManager.Scene.WarpEffectIntensity < 25)
                MultiAudioManager.FadeOutAudioSource(3536, 0.5f);

            // Turning on eases in to 40 over 4 s, turning off eases out to 0 over 3.5 s; each
            // update writes intensity / 100 to the shader, so full warp is 0.4.
            DOTween.To(() => MasterManager.Scene.WarpEffectIntensity,
                    x => MasterManager.Scene.WarpEffectIntensity = x,
                    _toggle ? WarpEffectMaxIntensity : 0f,
                    _toggle ? 4f : 3.5f)
                .SetId(warpEffectID).SetEase(_toggle ? Ease.InQuad : Ease.OutQuad).OnUpdate(() =>
                {
                    Shader.SetGlobalFloat(MasterManager.Scene.WarpID,
                        MasterManager.Scene.WarpEffectIntensity / 100);
                })
                .OnComplete(UpdateWarpReflection);
        }
    }

    private void UpdateWarpReflection()
    {
        // The reflection probe refresh is skipped while the flashlight is on or the lights are
        // off.
        if (Player.Flashlight || lightsOff) return;

        MasterManager.Scene.CurrentRoom.OnReflectionProbeUpdate?.Invoke();
    }

    public void PlayGeneralAmbient(AudioObject _ao, MultiAudioSource[] _extraSources)
    {
        // A null audio object stops the main ambient; the extra sources are still restarted below.
        if (!_ao)
            GeneralAmbient.Stop();
        for (var i = 0; i < _extraSources.Length; i++)
        {
            var extraAmbientSource = _extraSources[i];
            extraAmbientSource.Stop();
            extraAmbientSource.PlayFadeIn(firstTime ? 15f : 1f);
        }

        lastExtraAmbientSources = _extraSources;

        if (firstTime)
            firstTime = false;

        // The same clip already playing is left alone so that moving between rooms with equal
        // ambient does not restart it.
        if (GeneralAmbient.IsPlaying && GeneralAmbient.AudioObject == _ao) return;

        GeneralAmbient.Stop();
        GeneralAmbient.AudioObject = _ao;
        GeneralAmbient.PlayFadeIn(firstTime ? 15f : 1f);
    }

    public void StopGeneralAmbient(bool _fade = true)
    {
        if (GeneralAmbient.IsPlaying)
        {
            if (_fade)
                GeneralAmbient.FadeOut();
            else
                GeneralAmbient.Stop();
        }

        // Reads the sources stored by the last PlayGeneralAmbient call, so that call must have
        // happened first.
        for (var i = 0; i < lastExtraAmbientSources.Length; i++)
        {
            var extraAmbientSource = lastExtraAmbientSources[i];
            if (_fade)
                extraAmbientSource.FadeOut();
            else
                extraAmbientSource.Stop();
        }
    }

    private float SetVolume(float _linearValue)
    {
        return Mathf.Log10(Mathf.Clamp(_linearValue, 0.0001f, 1)) * 20;
    }

    public void SetAudioMixerVolume()
    {
        AudioListener.volume = Volume;
    }

    public void FadeVolumeON()
    {
        // SetUpdate(true) makes the fade run on unscaled time, so it reaches 1 over 2.5 s even
        // while the game is paused.
        DOTween.To(() => Volume, x => Volume = x, 1, 2.5f).SetUpdate(true).OnUpdate(SetAudioMixerVolume)
            .SetId(-789);
    }


    private void Awake()
    {
        FirstRoomWithEnemies = true;
        firstRoom = true;

        // Registered before anything else so that MasterManager.Scene calls made during the rest
        // of setup reach this instance.
        MasterManager.Scene = this;

        // Audio starts muted; FadeVolumeON later raises it to 1.
        Volume = 0;
        SetAudioMixerVolume();

        MasterManager.InputManager.ShowCursor = false;
        SetMenuControllerMapState(false);

        CurrentRoom = InitRoom;

        Player = FindObjectOfType<PlayerBehaviour>();

        GlobalCulling = GetComponent<GlobalCulling>();

        //Creating Inventory Items from cache
        foreach (var itemObject in MasterManager.SelectedCharacterData.StartingItems)
            if (!ItemsCache.Contains(itemObject))
            {
                ItemsCache.Add(itemObject);
                var inspectModel = Instantiate(itemObject.InspectModel.gameObject, Player.PlayerInventory.ModelOrigin)
                    .GetComponent<InventoryModelInspect>();
                inspectModel.transform.parent = Player.PlayerInventory.ModelOrigin;
                inspectModel.transform.localPosition = itemObject.InspectModel.transform.position;
                inspectModel.transform.localRotation = itemObject.InspectModel.transform.rotation;
                Player.PlayerInventory.ItemsModels.Add(itemObject.ItemNameKey, inspectModel);
            }

        // Called after the inspect models exist, so the inventory is set up with the starting
        // items in place.
        Player.Init();

        VinesPool = new VinesFearEvent[4];
        for (var i = 0; i < VinesPool.Length; i++)
        {
            var instance = Instantiate(VinesPrefab, transform.position, Quaternion.identity)
                .GetComponent<VinesFearEvent>();

            // Pool members start hidden and not marked as main.
            instance.SingleVines.gameObject.SetActive(false);
            instance.DoubleVines.gameObject.SetActive(false);
            instance.Main = false;
            VinesPool[i] = instance;

            // Asegúrate de que el GameObject está en la escena adecuada
            SceneManager.MoveGameObjectToScene(instance.gameObject, gameObject.scene);
        }
    }

    public void SetMenuControllerMapState(bool _value)
    {
        // Turns on or off every Rewired controller map in category 1 together.
        foreach (var uiControllerMap in MasterManager.InputManager.Input.controllers.maps.GetAllMapsInCategory(1))
            uiControllerMap.enabled = _value;
    }

    private float GetSpawnableWeaponRate(WeaponObject _data)
    {
        if (_data.Tier == WeaponObject.Tiers.C)
            return 20f;

        if (_data.Tier == WeaponObject.Tiers.B)
            return 50f;

        if (_data.Tier == WeaponObject.Tiers.A)
            return 80f;

        return 100f;
    }

    private void PrioritizePropSpawnPoints(ref List<ItemSpawnPoint> _spawnPoints)
    {
        for (var i = 0; i < _spawnPoints.Count; i++)
            if (_spawnPoints[i].InsideProp)
            {
                var cachedSpawnPoint = _spawnPoints[i];
                _spawnPoints[i] = _spawnPoints[0];
                _spawnPoints[0] = cachedSpawnPoint;
            }
    }

    private IEnumerator SpawnItems()
    {
        // Room controller to iterate.
        List<RoomController> _shuffledRooms = new List<RoomController>();
        // A copy, so shuffling it does not reorder the scene's Rooms list.
        _shuffledRooms.AddRange(MasterManager.Scene.Rooms);

        // Spawn locked items in unique spawn points.
        List<ItemSpawnPoint> _interactableSpawnPoints = new List<ItemSpawnPoint>();
        for (var i = 0; i < ItemSpawnPoints.Count; i++)
        {
            // Only lockpick interactions that are neither puzzle-only nor hidden receive an item
            // in this first phase.
            if (ItemSpawnPoints[i].OnlyForPuzzle || ItemSpawnPoints[i].HiddenItem ||
                ItemSpawnPoints[i].Interaction == null || !ItemSpawnPoints[i].Interaction.NeedLockpick) continue;
            _interactableSpawnPoints.Add(ItemSpawnPoints[i]);
        }

        MasterManager.Scene.SpawnableItems.Shuffle();

        // Loop interactable spawn points
        for (var i = 0; i < _interactableSpawnPoints.Count; i++)
        {
            var spawnPoint = _interactableSpawnPoints[i];
            var room = spawnPoint.Room;

            MasterManager.Scene.SpawnableItems.Shuffle();
            // Loops all spawnable items
            for (var j = 0; j < MasterManager.Scene.SpawnableItems.Count; j++)
            {
                // Items must fit the room's tags, must add a category the room does not yet hold,
                // and must not be lockpick items themselves.
                if (!room.Data.CheckValidTags(MasterManager.Scene.SpawnableItems[j].TagFilters) ||
                    room.SpawnedItems.ContainsKey(MasterManager.Scene.SpawnableItems[j].Category) ||
                    MasterManager.Scene.SpawnableItems[j].ExtraSpawnMethod == "lockpick")
                    continue;

                var _item = MasterManager.Scene.SpawnableItems[j];

                var _index = j;
                if (spawnPoint.CheckValidTags(_item.TagFilters))
                {
                    var instance = Instantiate(
                            spawnPoint.SpawnBigItems && spawnPoint.UseVerticalPrefab &&
                            _item.PrefabVertical != null
                                ? _item.PrefabVertical.gameObject
                                : _item.Prefab.gameObject,
                            spawnPoint.transform.position, spawnPoint.transform.rotation)
                        .GetComponent<PickableObject>();
                    instance.transform.parent = spawnPoint.transform;
                    instance.transform.position = spawnPoint.transform.position;
                    instance.transform.rotation = spawnPoint.transform.rotation;
                    instance.Quantity = 1;
                    instance.Room = spawnPoint.Room;

                    var consumableObject = instance.ItemData as ConsumableObject;
                    if (consumableObject != null)
                        if (consumableObject.Ammo)
                            instance.Quantity = Mathf.Clamp(
                                Mathf.RoundToInt(consumableObject.MaxQuantity * 0.25f), 1,
                                consumableObject.MaxQuantity);

                    spawnPoint.Occupied = true;

                    if (!room.SpawnedItems.ContainsKey(_item.Category))
                        room.SpawnedItems.Add(_item.Category, 1);
                    else
                        room.SpawnedItems[_item.Category]++;

                    // Removing the entry means each placed item is used up; the break then moves
                    // on to the next locked spawn point.
                    MasterManager.Scene.SpawnableItems.RemoveAt(_index);


                    Debug.Log("LOCKED ITEM ADDED");

                    break;
                }
            }
        }


        // Passes repeat until every item has been placed, or until a pass that skips no corridor
        // places nothing. Each pass places at most one item per room, and the coroutine waits a
        // frame between passes.
        var lastPassSpawned = true;
        while (MasterManager.Scene.SpawnableItems.Count > 0)
        {
            var passSpawned = false;
            _shuffledRooms.Shuffle();
            // Loop rooms
            for (var k = 0; k < _shuffledRooms.Count; k++)
            {
                var room = _shuffledRooms[k];

                if (!room.SpawnItems || !room.Spawned) continue;
                // Corridors are skipped a quarter of the time, but only after a pass that placed
                // something, so a pass after an empty pass considers every room.
                if (lastPassSpawned && room.Data.IsCorridor() && MathTools.RandomChance(0.25f)) continue;

                room.ItemSpawnPoints.Shuffle();

                // Half the time, every spawn point inside a prop is moved to the front: e.g. [a,
                // P1, b, P2] becomes [P2, P1, a, b], so prop points are tried first.
                if (MathTools.RandomBool)
                    for (var i = 0; i < room.ItemSpawnPoints.Count; i++)
                        if (room.ItemSpawnPoints[i].InsideProp)
                        {
                            var cachedSpawnPoint = room.ItemSpawnPoints[i];
                            room.ItemSpawnPoints.RemoveAt(i);
                            room.ItemSpawnPoints.Insert(0, cachedSpawnPoint);
                        }

                MasterManager.Scene.SpawnableItems.Shuffle();

                // Loops all spawnable items
                for (var j = 0; j < MasterManager.Scene.SpawnableItems.Count; j++)
                {
                    // The category check means a room holds at most one item of each category
                    // across both phases.
                    if (!room.Data.CheckValidTags(MasterManager.Scene.SpawnableItems[j].TagFilters) ||
                        room.SpawnedItems.ContainsKey(MasterManager.Scene.SpawnableItems[j].Category))
                        continue;

                    var itemSpawned = false;
                    var _item = MasterManager.Scene.SpawnableItems[j];
                    var _index = j;
                    // Loop spawn points.
                    for (var i = 0; i < room.ItemSpawnPoints.Count; i++)
                    {
                        var spawnPoint = room.ItemSpawnPoints[i];

                        if (spawnPoint.OnlyForPuzzle || spawnPoint.HiddenItem) continue;
                        if (spawnPoint.Occupied)
                        {
                            Debug.Log(room.Data.name + " " + spawnPoint.GetInstanceID() + " OCCUPIED");
                            continue;
                        }

                        if (!spawnPoint.CheckValidTags(_item.TagFilters)) continue;
                        //OBTAIN ASSET TO BE INSTANTIATED
                        var instance = Instantiate(
                                spawnPoint.SpawnBigItems && spawnPoint.UseVerticalPrefab &&
                                _item.PrefabVertical != null
                                    ? _item.PrefabVertical.gameObject
                                    : _item.Prefab.gameObject,
                                spawnPoint.transform.position, spawnPoint.transform.rotation)
                            .GetComponent<PickableObject>();

                        instance.transform.parent = spawnPoint.transform;
                        instance.transform.position = spawnPoint.transform.position;
                        instance.transform.rotation = spawnPoint.transform.rotation;
                        instance.Quantity = 1;
                        instance.Room = spawnPoint.Room;

                        var consumableObject = instance.ItemData as ConsumableObject;
                        if (consumableObject != null)
                            if (consumableObject.Ammo)
                                instance.Quantity = Mathf.Clamp(
                                    Mathf.RoundToInt(consumableObject.MaxQuantity * 0.25f), 1,
                                    consumableObject.MaxQuantity);

                        spawnPoint.Occupied = true;
                        itemSpawned = true;

                        if (!room.SpawnedItems.ContainsKey(_item.Category))
                            room.SpawnedItems.Add(_item.Category, 1);
                        else
                            room.SpawnedItems[_item.Category]++;

                        MasterManager.Scene.SpawnableItems.RemoveAt(_index);
                        j--;

                        // The interaction of the chosen point is told what it contains, so
                        // lockpick and pills items also set their own flags on it.
                        if (_item.ExtraSpawnMethod == "Pills" && spawnPoint.Interaction != null)
                            spawnPoint.Interaction.ContainsPills = true;

                        if (_item.ExtraSpawnMethod == "lockpick" && spawnPoint.Interaction != null)
                            spawnPoint.Interaction.ContainsLockpick = true;

                        if (spawnPoint.Interaction != null)
                            spawnPoint.Interaction.ContainsItem = true;

                        break;
                    }

                    // One item per room per pass, so items spread across rooms instead of filling
                    // the first room that fits.
                    if (itemSpawned)
                    {
                        passSpawned = true;
                        break;
                    }
                }
            }

            Debug.Log("Finish STATE");
            if (!passSpawned && !lastPassSpawned) break;
            lastPassSpawned = passSpawned;
            yield return null; // Wait next frame to opt against a freeze.
        }

        Debug.Log("Finish Item Spawn");
        // The intro starts only after item placement has ended.
        MasterManager.Scene.Player.RunIntro();
    }

    private void Update()
    {
        // The whole generation block runs on the first frame only; RoomsSpawned is set inside it.
        if (!RoomsSpawned)
        {
            #region New Spawn system

            // Rolling for Weapons
            var meleeObjects = Random.Range(1, 3); // 1 or 2
            var weaponObjects = 3 - meleeObjects; // Remainder of the meleeObjects roll
            int forcedWeapons = Random.Range(1, weaponObjects + 1); // From 1 to weaponObjects max.

            // Increase chance only for 1 forced weapon.
            if (MathTools.RandomChance(0.7f))
            {
                meleeObjects = 1;
                forcedWeapons = 1;
            }
            else
            {
                meleeObjects = 2;
                forcedWeapons = 0;
            }

            bool hasShotgun = false;
            bool hasRevolver = false;
            bool hasHandgun = true;
            bool hasFlaregun = false;

            for (int i = 0; i < forcedWeapons; i++)
            {
                // GetRandomWeaponWeightedIndex receives the list by ref, so it can see the weapons
                // already chosen.
                var weapon =
                    MasterManager.ItemSpawnDatabase.Weapons[
                        MasterManager.ItemSpawnDatabase.GetRandomWeaponWeightedIndex(false, ref SpawnableWeapons)];
                SpawnableWeapons.Add(weapon);

                if (weapon.IsShotgun()) hasShotgun = true;

                if (weapon.WeaponType == WeaponObject.RangedWeaponTypes.Magnum)
                    hasRevolver = true;

                if (weapon.WeaponType == WeaponObject.RangedWeaponTypes.Pistol)
                    hasHandgun = true;

                if (weapon.WeaponType == WeaponObject.RangedWeaponTypes.Flare)
                    hasFlaregun = true;
            }

            HandgunInRun = hasHandgun;
            ShotgunInRun = hasShotgun;
            RevolverInRun = hasRevolver;
            FlaregunInRun = hasFlaregun;

            for (int i = 0; i < meleeObjects; i++)
            {
                var weapon =
                    MasterManager.ItemSpawnDatabase.Weapons[
                        MasterManager.ItemSpawnDatabase.GetRandomWeaponWeightedIndex(true, ref SpawnableWeapons)];
                SpawnableWeapons.Add(weapon);
            }

            // The index array has the same length as SpawnableWeapons for counts of 1, 2 and 4,
            // and three indices otherwise; shuffling it and copying by index gives the weapons a
            // random order.
            int[] temporalShuffle = { 0, 1, 2 };
            if (SpawnableWeapons.Count == 2) temporalShuffle = new int[] { 0, 1 };
            if (SpawnableWeapons.Count == 1) temporalShuffle = new int[1];
            if (SpawnableWeapons.Count == 4) temporalShuffle = new int[] { 0, 1, 2, 3 };

            temporalShuffle.Shuffle();

            List<WeaponObject> shuffledSpawnableWeapons = new();
            for (var i = 0; i < temporalShuffle.Length; i++)
            {
                shuffledSpawnableWeapons.Add(null);
                shuffledSpawnableWeapons[i] = SpawnableWeapons[temporalShuffle[i]];
            }

            SpawnableWeapons = shuffledSpawnableWeapons;

            #endregion

            var totalBandages = 0;

            for (var i = 0; i < MasterManager.ItemSpawnDatabase.Items.Length; i++)
            {
                var instance = MasterManager.ItemSpawnDatabase.Items[i];
                // ExtraSpawnMethod is compared lowercased, so database values match regardless of
                // letter case.
                var lockpick = instance.ExtraSpawnMethod.ToLower() == "lockpick";


                if (instance.ExtraSpawnMethod.ToLower() == "handgun" && !hasHandgun) continue;

                if (instance.ExtraSpawnMethod.ToLower() == "shotgun" && !hasShotgun) continue;

                if (instance.ExtraSpawnMethod.ToLower() == "revolver" && !hasRevolver) continue;

                if (instance.ExtraSpawnMethod.ToLower() == "flaregun" && !hasFlaregun) continue;

                // An item that serves both guns is skipped only when neither gun is in the run.
                if (instance.ExtraSpawnMethod.ToLower() == "shotgun&revolver" && !hasShotgun && !hasRevolver) continue;

                // The +1 is needed because int Random.Range excludes its upper bound: SpawnLimit
                // (1, 3) gives 1, 2 or 3 copies.
                var maxAmount = instance.SpawnLimit.y + 1;
                // Items tagged bandage are capped at the count rolled for the item named Bandage,
                // so their amount depends on whether that item comes earlier in the database; if
                // it comes later, totalBandages is still 0 and the upper bound is 1.
                if (instance.ExtraSpawnMethod.ToLower() == "bandage") maxAmount = totalBandages + 1;

                if (instance.ExtraSpawnMethod.ToLower() == "pills") PillsInRun = true;

                var minAmount = instance.SpawnLimit.x;
                if (instance.ExtraSpawnMethod.ToLower() == "shotgun&revolver" && hasRevolver) minAmount = 2;

                var randomAmount = Random.Range(minAmount, maxAmount);
                if (instance.name == "Bandage") totalBandages = randomAmount;
                if (randomAmount > 0)
                    for (var j = 0; j < randomAmount; j++)
                    {
                        SpawnableItems.Add(instance);
                        // Each lockpick copy adds one lock for the placement loop further down.
                        if (lockpick) MasterManager.Scene.LockpickLocks++;
                    }
            }

            for (var i = 0; i < Rooms.Count; i++)
                if (Rooms[i].Root.activeSelf)
                    Rooms[i].LoadRoom();

            
            // An assigned alphaRandomLayouts builds the layout; without it, the shared generator
            // does.
            if(alphaRandomLayouts != null) alphaRandomLayouts.GenerateLayout();
            else MasterManager.Generator.Generate();

            // Rooms the layout did not mark as Spawned are hidden; the rest are spawned before any
            // is post-validated, so PostValidate sees every spawned room.
            for (var i = 0; i < Rooms.Count; i++)
            {
                if (!Rooms[i].Spawned)
                {
                    Rooms[i].Root.SetActive(false);
                    continue;
                }

                if (!Rooms[i].Root.activeSelf) continue;
                Rooms[i].SpawnRoom();
            }

            for (var i = 0; i < Rooms.Count; i++)
            {
                if (!Rooms[i].Spawned) continue;
                if (!Rooms[i].Root.activeSelf) continue;
                Rooms[i].PostValidate();
                // Every spawned room ends inactive; SetCurrentRoom later activates only the room
                // being entered.
                Rooms[i].Root.SetActive(false);
            }

            var visitableRooms = 0;
            for (var i = 0; i < Rooms.Count; i++)
            {
                if (!Rooms[i].Spawned) continue;
                if (!Rooms[i].SpecialRoom) visitableRooms++;
            }

            // Clamped between 5 and 8, then scaled to 80%.
            var tempRW = Mathf.RoundToInt(Mathf.Clamp(visitableRooms / SpawnableWeapons.Count, 5, 8) * 0.8f);
            WeaponsRoomsInterval = new Vector2Int(tempRW - 1, tempRW + 1);

            // Shuffled so the lockpick locks below land on random points.
            ItemSpawnPoints.Shuffle();

            if (MasterManager.Scene.LockpickLocks > 0)
            {
                var containedLocks = new List<RoomController>();
                // Each lock takes the first suitable point in a room that has no lock yet: not
                // hidden, inside a prop with an interaction, and not tied to puzzles.
                for (var i = 0; i < MasterManager.Scene.LockpickLocks; i++)
                    for (var j = 0; j < ItemSpawnPoints.Count; j++)
                    {
                        var itemSpawnPoint = ItemSpawnPoints[j];

                        if (containedLocks.Contains(itemSpawnPoint.Room)) continue;
                        if (itemSpawnPoint.HiddenItem) continue;
                        if (!itemSpawnPoint.InsideProp) continue;
                        if (itemSpawnPoint.Interaction == null) continue;
                        if (itemSpawnPoint.Puzzle || itemSpawnPoint.OnlyForPuzzle) continue;
                        if (itemSpawnPoint.Interaction != null && itemSpawnPoint.Interaction.ContainsPuzzleSpawnPoints)
                            continue;

                        Debug.Log("LOCKPICK ADDED");
                        itemSpawnPoint.NeedLockpick = true;
                        itemSpawnPoint.Interaction.NeedLockpick = true;
                        containedLocks.Add(itemSpawnPoint.Room);


                        break;
                    }
            }

            // Must follow the lock marking, because the first phase of SpawnItems looks for
            // interactions with NeedLockpick; Unity runs the coroutine up to its first yield
            // before this call returns.
            StartCoroutine(SpawnItems());

            MasterManager.Scene.Player.PlayerInventory.AddHallMap(InitRoom);
            RoomsSpawned = true;

            // Runs with CurrentRoom already set to InitRoom by Awake, so entering the first room
            // also goes through the old-room cleanup path.
            MasterManager.Scene.SetCurrentRoom(InitRoom);

            MasterManager.Scene.Player.GameCamera.InitCamera();
            MasterManager.Scene.Player.PlayerInventory.RefreshMapCells();
            firstRoom = true;
            //Subscribe fear events
            FearEvents = GetComponentsInChildren<FearEvent>();
            for (var i = 0; i < FearEvents.Length; i++) FearEvents[i].OnInit();

            //Launch fear events system
            ResetFearEventTimer();
        }
        else
        {
            // After setup, the active fear event gets an update call every frame.
            if (FearEventEnabled) LastFearEvent.OnUpdate();
        }

        Shader.SetGlobalFloat(shaderUnscaledTimeID, Time.unscaledTime);

        if (CheckUpdateDodgeMeter)
            Player.UpdateDodgeMeter();

        if (!InGameMenu)
        {
            Time.timeScale = TimeScaleMultiplier;
        }
        else
        {
            Time.timeScale = 0;
        }

        MultiAudioManager.Paused = InGameMenu;

        // Debug rooms have their enemy cost reset to 0 every frame.
        if (CurrentRoom.Debug) CurrentRoom.EnemyManagement.TotalEnemyCost = 0;


        // F3 flips the active state of each listed UI element.
        if (Input.GetKeyDown(KeyCode.F3))
            for (var i = 0; i < UIElements.Length; i++)
                UIElements[i].SetActive(!UIElements[i].activeSelf);
    }

    private void FixedUpdate()
    {
        //Vine Logic
        if (VinesFearEventWaitTimer > 0)
            VinesFearEventWaitTimer -= Time.deltaTime;
        else
            VinesFearEventWaitTimer = 0;

        // When the lock timer runs out while vines are active, they are removed.
        if (VinesLockWaitTimer > 0)
            VinesLockWaitTimer -= Time.deltaTime;
        else if (VinesEnabled) RemoveVines();


        if (fearEventRoomTestTimer > 0)
        {
            // Once an active event's duration runs out inside the room window, it is ended, which
            // restarts the countdown.
            if (currentFearEventTime > 0)
            {
                currentFearEventTime -= Time.deltaTime;
            }
            else
            {
                if (FearEventEnabled) TerminateCurrentFearEvent();
            }
        }

        if (fearEventRoomTestTimer > 0)
            fearEventRoomTestTimer -= Time.deltaTime;
        else
            fearEventRoomTestTimer = 0;
    }


    public void RemoveVines()
    {
        VinesEnabled = false;
        VinesLockWaitTimer = 0f;
        // Every pooled vine is cleared, then one sound and a medium vibration play.
        for (var i = 0; i < VinesPool.Length; i++)
            VinesPool[i].RemoveVines();
        MasterManager.Scene.VinesAO.Play(Vector3.zero);
        MasterManager.InputManager.Vibrate(MasterManager.InputManager.MID_LEVEL_VIBRATION.x,
            MasterManager.InputManager.MID_LEVEL_VIBRATION.y, 0.2f, 0.2f);
    }

    private void Start()
    {
        // Needs Player, which Awake sets, so the subscription is made in Start.
        Player.ScareEvent.OnScareEventStart += OnScareEventStart;
        Player.ScareEvent.OnScareEventEnd += OnScareEventEnd;
    }

    private void OnScareEventStart()
    {
        DOTween.Kill(Player.ScareEvent);
        TimeScaleMultiplier = 1;
        // After a 0.2 s delay, game speed drops to 0.05 over 0.1 s; the ScareEvent object is the
        // tween id, so the end handler can kill it.
        DOTween.To(()=> TimeScaleMultiplier, x => TimeScaleMultiplier = x, 0.05f,0.1f).SetDelay(0.2f).SetId(Player.ScareEvent);
    }

    private void OnScareEventEnd(bool _valid)
    {
        DOTween.Kill(Player.ScareEvent);
        // Killing the tween before resetting keeps a pending slowdown from running after the scare
        // has ended.
        TimeScaleMultiplier = 1;
    }

    private void OnApplicationQuit()
    {
        // Unity calls this before objects are destroyed on quit, so OnDestroy can skip its cleanup
        // when the whole application is closing.
        quitting = true;
    }

    private void OnDestroy()
    {
        if (quitting) return;

        // On a normal scene unload, the tween with id 111 is stopped, audio is unpaused, the
        // cursor is unlocked and the list of shown tips is cleared.
        DOTween.Kill(111);


        if (MultiAudioManager.Instance != null) MultiAudioManager.Paused = false;

        if (MasterManager.InputManager) MasterManager.InputManager.LockCursor = false;

        MasterManager.Tips.TipsShown.Clear();
    }


    public void SetCurrentRoom(RoomController _room)
    {
        if (CurrentRoom)
        {
            for (var i = 0; i < CurrentRoom.SpawnedEnemies.Count; i--, i++)
            {
                // Each enemy of the room being left is reset and sent through its death event
                // before the list is cleared.
                CurrentRoom.SpawnedEnemies[i].ResetPosition();
                CurrentRoom.SpawnedEnemies[i].DeathEvent();
            }

            for (var i = 0; i < CurrentRoom.SpawnedMissingOnes.Count; i++)
                CurrentRoom.SpawnedMissingOnes[i].Disabled();

            for (var i = 0; i < CurrentRoom.SpawnedHearts.Count; i++)
                CurrentRoom.SpawnedHearts[i].Disable();
            CurrentRoom.SpawnedHearts.Clear();

            CurrentRoom.SpawnedEnemies.Clear();
            CurrentRoom.SpawnedMissingOnes.Clear();

            // Null entries are skipped, since some of these objects may already be destroyed.
            for (var i = 0; i < CurrentRoom.EntitiesToClean.Count; i++)
                if (CurrentRoom.EntitiesToClean[i] != null)
                    Destroy(CurrentRoom.EntitiesToClean[i]);
            CurrentRoom.EntitiesToClean.Clear();
            CurrentRoom.DisableRoom();
            CurrentRoom.Root.SetActive(false);
        }

        MultiAudioManager.FadeOutAudioSource(3536, 0.5f);
        MultiAudioManager.FadeOutAudioSource(3535, 0.5f);

        // Goes through the property, so a crossing from some watchers to none is reported.
        EnemiesSeeingThePlayer = 0;
        EnemiesChasingThePlayer = 0;

        // The new room is activated before the callbacks, and they receive (old, new) while
        // CurrentRoom still points to the old room.
        _room.Root.SetActive(true);

        Player.OnRoomChange(CurrentRoom, _room);
        if (OnRoomChange != null) OnRoomChange(CurrentRoom, _room);

        // firstRoom stays true only until the player leaves a non-safe room.
        if (!CurrentRoom.SafeRoom)
            firstRoom = false;

        PreviousRoom = CurrentRoom;
        CurrentRoom = _room;

        OrganicRoom = _room.OrganicRoom;
        SafeRoom = _room.SafeRoom;

        Player.UpdateDodgeMeter();

        if (!OrganicRoom && !SafeRoom)
        {
            DOTween.Kill(warpEffectID);
            // The warp is set at once with no tween: full intensity if the fear warp is on,
            // otherwise 0.
            if (fearWarped)
                MasterManager.Scene.WarpEffectIntensity = MasterManager.Scene.WarpEffectMaxIntensity;
            else
                MasterManager.Scene.WarpEffectIntensity = 0f;


            Shader.SetGlobalFloat(MasterManager.Scene.WarpID, MasterManager.Scene.WarpEffectIntensity / 100);
        }
        else
        {
            DOTween.Kill(warpEffectID);

            // Safe rooms get 0 and other organic rooms get 100, whatever the fear warp state.
            Shader.SetGlobalFloat(MasterManager.Scene.WarpID, SafeRoom ? 0f : 100);
        }


        // A full garbage collection runs on each room change, while the room transition is
        // happening.
        System.GC.Collect();


        _room.EnableRoom();

        if (CurrentRoom.MapCell != null && Player.PlayerInventory.MarkedRoom != null)
        {
            // Reaching the marked room clears the mark; otherwise the map points to the next door
            // towards it.
            if (CurrentRoom.MapCell.Room == Player.PlayerInventory.MarkedRoom.Room)
                Player.PlayerInventory.UnmarkRoom();
            else
            {
                if (Player.PlayerInventory.MarkedRoom)
                    Player.PlayerInventory.MarkNextDoorForMarkedRoom();
            }
        }

        MasterManager.Scene.Player.AudioListener.ReverbPreset = _room.ReverbPreset;

        // Opens a new 20 second window in which an active fear event's duration counts down.
        fearEventRoomTestTimer = 20f;
    }

    /// <summary>
    /// Holds one array of each kind; a default instance has all four arrays null, while each
    /// constructor fills one array and sets the other three to empty arrays.
    /// </summary>
    [System.Serializable]
    public struct DataSet
    {
        public string[] StringValues;
        public int[] IntValues;
        public float[] FloatValues;
        public bool[] BoolValues;

        /// <summary>
        /// Replaces the int array with the passed arguments and leaves the other arrays as they
        /// are.
        /// </summary>
        public void SetInts(params int[] _intValues)
        {
            IntValues = _intValues;
        }

        public void SetFloats(params float[] _floatValues)
        {
            FloatValues = _floatValues;
        }

        public void SetBools(params bool[] _boolValues)
        {
            BoolValues = _boolValues;
        }

        public void SetStrings(params string[] _stringValues)
        {
            StringValues = _stringValues;
        }

        /// <summary>
        /// With params overloads, new DataSet(1, 2) picks this int version and new DataSet(true)
        /// picks the bool version.
        /// </summary>
        public DataSet(params int[] _intValues)
        {
            IntValues = _intValues;
            StringValues = new string[0];
            FloatValues = new float[0];
            BoolValues = new bool[0];
        }

        public DataSet(params string[] _stringValues)
        {
            IntValues = new int[0];
            StringValues = _stringValues;
            FloatValues = new float[0];
            BoolValues = new bool[0];
        }

        public DataSet(params float[] _floatValues)
        {
            IntValues = new int[0];
            StringValues = new string[0];
            FloatValues = _floatValues;
            BoolValues = new bool[0];
        }

        public DataSet(params bool[] _boolValues)
        {
            IntValues = new int[0];
            StringValues = new string[0];
            FloatValues = new float[0];
            BoolValues = _boolValues;
        }
    }
}
