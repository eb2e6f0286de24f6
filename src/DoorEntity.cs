using UnityEngine;
using DG.Tweening;
using MireZo;
using StackableDecorator;

/// <summary>
/// A door between rooms: it can be locked by a puzzle, an item, a lockpick or a master-key part, it
/// swaps materials by visual style, and it fades when the camera is behind it.
/// </summary>
public class DoorEntity : MonoBehaviour, IInteractable, IRetrieve, IInspectable
{
    [Space]
    [SerializeField] bool active = true;
    [SerializeField] bool lockedByPuzzle = true;
    [SerializeField] bool visibleInMap = true;
    public float Transparency
    {
        get
        {
            return transparency;
        }
        set
        {
            transparency = value;
            UpdateTransparencyMaterial();
        }
    }

    public int MasterKeyLockedID = -1;

    public float IndicatorYOffset = 0.25f;

    #region IInteractable
    bool IInteractable.Active
    {
        get
        {
            // A door locked by a puzzle is never offered for interaction, even while Active is
            // true.
            return Active && !LockedByPuzzle;
        }
    }

    MasterManager.InteractionType IInteractable.InteractableType
    {
        get
        {
            return MasterManager.InteractionType.Default;
        }
    }


    float IInteractable.IndicatorYOffset
    {
        get
        {
            return IndicatorYOffset;
        }
    }

    float IInteractable.MinInteractableDistance
    {
        get
        {
            return 0.92f;
        }
    }

    MasterManager.InteractionVisibility IInteractable.InteractionVisibility
    {
        get
        {
            return MasterManager.InteractionVisibility.Normal;
        }
    }

    Component IInteractable.InteractableComponent
    {
        get
        {
            return this;
        }
    }

    public bool Active
    {
        get
        {
            return active;
        }
        set
        {
            active = value;
        }
    }


    bool IInteractable.LookAt
    {
        get
        {
            return false;
        }
    }

    bool IInteractable.OnRangeExecuted
    {
        get
        {
            return rangeChecked;
        }
        set
        {
            rangeChecked = value;
        }
    }

    UnityEngine.Events.UnityAction IInteractable.OnRange
    {
        get
        {
            return null;
        }
    }

    private bool rangeChecked;

    Sprite IInteractable.InteractionIcon()
    {
        if (NeedLockpick)
        {
            // Any character other than ID 0 gets the lockpick icon; character 0 gets it only for
            // doors in forcedSnapGunInteractables, and the snap-gun icon otherwise.
            if (MasterManager.SelectedCharacterData.CharacterID != 0 || (MasterManager.SelectedCharacterData.CharacterID == 0 &&
                 MasterManager.Scene.Player.forcedSnapGunInteractables.ContainsKey(this)))
            {
                return MasterManager.Scene.LockpickLockIcon;
            }

            return MasterManager.Scene.SnapGunIcon;
        }

        if (Locked == true)
        {
            return MasterManager.Scene.DoorLockedIcon;
        }
        return MasterManager.Scene.UseDoorIcon;
    }

    GameObject IInteractable.Go()
    {
        return gameObject;
    }

    Transform IInteractable.LookAtPoint()
    {
        return HandleTrf;
    }

    void IInteractable.OnInteract()
    {
        // An unlocked door moves the player to the next room; a locked one plays the locked sound,
        // vibrates and starts an inspection, which can lead to the item prompt in
        // OnStopInspection.
        if (Locked == false)
        {
            OpenSnd.PlayIgnoringPause(MasterManager.Scene.Player.ThisTransform);
            MasterManager.Scene.Player.GoToRoom(this);
        }
        else
        {
            LockedSnd.PlayIgnoringPause(HandleTrf.position);
            MasterManager.InputManager.Vibrate(MasterManager.InputManager.MID_LEVEL_VIBRATION.x,
                MasterManager.InputManager.MID_LEVEL_VIBRATION.y, 0.2f, 0.2f);

            MasterManager.Scene.Player.StartObjectInspection(this);
        }
    }

    Transform IInteractable.Trf()
    {
        return HandleTrf;
    }

    bool IInteractable.UsingParentController
    {
        get
        {
            return UsingParentController;
        }
    }
    #endregion


    #region IRetrieve
    ItemObject[] IRetrieve.RequiredObjects
    {
        get
        {
            // Always returns a one-element array, even when RequiredItem is null.
            return new ItemObject[] { RequiredItem };
        }
    }

    MasterManager.RetrieveEvent[] IRetrieve.OnRetrieveEvents
    {
        get
        {
            // Handing over the required item unlocks the door with sound and vibration.
            return new MasterManager.RetrieveEvent[] { new MasterManager.RetrieveEvent(() => Unlock(true)) };
        }
    }

    CameraController.CameraParameters IRetrieve.InventoryCamera
    {
        get
        {
            return new CameraController.CameraParameters(null, 60);
        }
    }
    #endregion

    bool IInteractable.NeedLockpick
    {
        get
        {
            return NeedLockpick;
        }
        // Setting the lockpick flag also clears Locked, so the door then counts as locked only
        // through NeedLockpick.
        set
        {
            NeedLockpick = value;
            Locked = false;
        }
    }

    bool IInteractable.Door
    {
        get
        {
            // Only reports a plain locked door; a door that needs a lockpick is handled as a
            // lockpick lock instead.
            return Locked && NeedLockpick == false;
        }
    }

    Transform IInteractable.LockPoint
    {
        get
        {
            return LockPoint;
        }
    }

    bool IInteractable.Damaged
    {
        get
        {
            return damaged;
        }
        set
        {
            damaged = value;
        }
    }


    public bool LockedByPuzzle
    {
        get
        {
            return lockedByPuzzle;
        }
        set
        {
            lockedByPuzzle = value;
            UpdateMap();
        }
    }

    public bool VisibleInMap
    {
        get
        {
            return visibleInMap;
        }
        set
        {
            visibleInMap = value;
            UpdateMap();
        }
    }

    #region IInspectable
    Transform IInspectable.CameraAnchor
    {
        get
        {
            return null;
        }
    }

    Transform IInspectable.InspectableForward
    {
        get
        {
            return transform;
        }
    }

    float IInspectable.CameraFOV
    {
        get
        {
            // Returned as-is for every locked-door inspection.
            return 8888f;
        }
    }

    float IInspectable.AnimationDistance
    {
        get
        {
            return 0;
        }
    }

    bool IInspectable.ShowDialog
    {
        get
        {
            // The dialog shows only when a message key is set; an empty key skips it.
            return !string.IsNullOrEmpty(LockedMessageKey);
        }
    }

    string[] IInspectable.DialogKey
    {
        get
        {
            return new string[] { LockedMessageKey };
        }
    }

    bool IInspectable.AddToFiles
    {
        get
        {
            return false;
        }
    }

    FileObject IInspectable.FileData
    {
        get
        {
            return null;
        }
    }

    bool IInspectable.StayAfterLastDialog
    {
        get
        {
            return false;
        }
    }

    [Space]
    [Multiline(5)]
    public string LockedMessageKey = "Interaction_LockedDoor";
    #endregion

    /// <summary>
    /// Update the map gui 
    /// </summary>
    void UpdateMap()
    {
        // Map cells do not exist until the rooms are spawned, so earlier changes only store the
        // flags.
        if (MasterManager.Scene.RoomsSpawned == false) return;
        Room.MapCell.RefreshMapCell(Room);
    }

    InteractionsController IInteractable.ParentController()
    {
        return ParentController;
    }

    public InteractionsController ParentController;
    public bool UsingParentController;
    public RoomController Room;

    [Space]
    public Transform SingleDoorHandleTrf;
    public Transform DoubleDoorHandleTrf;
    public Transform DestinationPoint;
    [HideInInspector]
    public Transform HandleTrf;


    [Space]
    public bool Locked;
    public int Floor;
    public ItemObject RequiredItem;
    public bool NeedLockpick;

    [ShowIf("$NeedLockpick")]
    [StackableField]
    [SerializeField] private Transform LockPoint;

    [Space]
    public Transform PlayerSpawnPoint;
    public DoorEntity Connection;

    [Space]
    [Header("Sounds")]
    public AudioObject OpenSnd;
    public AudioObject CloseSnd;
    public AudioObject LockedSnd;
    public AudioObject UnlockedSnd;

    #region Visuals

    [Space]
    [Header("Visuals")]
    public bool CanBeDoubleDoor = true;

    public DoorVisualType VisualType;
    public DoorVisual[] DoorVisuals;

    [System.Serializable]
    public struct MaterialCull
    {
        [UnityEngine.Serialization.FormerlySerializedAs("normal")]
        public Material front;
        [UnityEngine.Serialization.FormerlySerializedAs("cull")]
        public Material back;
    }

    public MaterialCull DoorMaterial;
    public Material FrameMaterial;
    public MaterialCull HandleMaterial;
    public MaterialCull[] EmblemMaterials;
    public Material EmptyMaterial;


    [System.Serializable]
    public class DoorVisual
    {
        public GameObject frameGO;
        public GameObject[] doorGO;
        public GameObject[] handleGO;
        public GameObject[] EmblemGO;
        public GameObject Planks;
        public MeshRenderer frameMesh;
        public MeshRenderer[] doorMesh;
        public MeshRenderer[] handleMesh;
        public MeshRenderer[] EmblemMesh;
        public MeshRenderer[] plankMesh;
    }

    public enum DoorVisualType
    {
        SimpleSingle,
        DecoratedSingle,
        DecoratedDouble
    }
    #endregion

    bool culled;
    bool cullByDistance;
    Transform thisTransform;
    Transform cameraTrf;

    [Space]
    [Header("Only for Room Editor")]
    public GameObject EditorPreviewGO;

    float transparency;
    MaterialPropertyBlock materialPropertyBlock;
    private bool damaged;
    bool hasMats;
    bool applicationQuit;

    private void Awake()
    {
        thisTransform = transform;

        if (EditorPreviewGO)
        {
            EditorPreviewGO.SetActive(false);
        }

        transparency = 1;
        materialPropertyBlock = new MaterialPropertyBlock();
    }

    private void Start()
    {
        // An assigned Room is kept; otherwise the RoomController on the root object is used if
        // there is one.
        if (Room == null && transform.root.TryGetComponent<RoomController>(out RoomController _roomController))
        {
            Room = _roomController;
        }

        // Doors with no visual sets skip every transparency update.
        hasMats = DoorVisuals.Length != 0;

        // Needs the player camera to exist by Start, since CullDoor reads it every frame.
        cameraTrf = MasterManager.Scene.Player.GameCamera.ThisTransform;
    }

    public void UpdateVisuals()
    {
        // A door with no connection is always forced locked.
        if (Connection == null)
        {
            Locked = true;
        }

        if (VisualType == DoorVisualType.DecoratedDouble)
        {
            HandleTrf = DoubleDoorHandleTrf;
        }
        else
        {
            HandleTrf = SingleDoorHandleTrf;
        }

        // Falls back to the door's own transform so HandleTrf is never null for sounds and
        // look-at.
        if (!HandleTrf)
        {
            HandleTrf = thisTransform;
        }

        if (DoorVisuals.Length != 0)
        {
            SetVisuals();
        }
    }

    private void OnDrawGizmos()
    {
        if (Connection != null)
        {
            Gizmos.color = Color.green;

            Gizmos.DrawLine(transform.position + Vector3.up, Connection.transform.position + Vector3.up);

            if (Connection.Connection != null)
            {
                Gizmos.color = Color.blue;
                Gizmos.DrawLine(Connection.transform.position + (Vector3.up * 1.1f), Connection.Connection.transform.position + (Vector3.up * 1.1f));
            }
        }
    }

    private void Update()
    {
        CullDoor();
    }

    public void ShowPlanks()
    {
        // VisualType indexes DoorVisuals directly, so the array order must follow the enum:
        // SimpleSingle, DecoratedSingle, DecoratedDouble.
        int t = (int)VisualType;
        DoorVisuals[t].Planks.SetActive(true);
        Active = false;
        Locked = true;
        // Boarded doors are also dropped from the map, which refreshes it once rooms are spawned.
        VisibleInMap = false;
    }

    public void ShowInMap()
    {
        VisibleInMap = true;
    }
    public void HideInMap()
    {
        VisibleInMap = false;
    }

    void UpdateTransparencyMaterial()
    {
        if (hasMats)
        {
            // Only the visual set of the current VisualType is faded; the frame mesh keeps full
            // opacity.
            materialPropertyBlock.SetFloat(MasterManager.TransparencyShaderID, transparency);

            DoorVisual tVisuals = DoorVisuals[(int)VisualType];

            for (int i = 0; i < tVisuals.EmblemMesh.Length; i++)
            {
                tVisuals.EmblemMesh[i].SetPropertyBlock(materialPropertyBlock);
            }

            for (int i = 0; i < tVisuals.doorMesh.Length; i++)
            {
                tVisuals.doorMesh[i].SetPropertyBlock(materialPropertyBlock);
            }

            for (int i = 0; i < tVisuals.handleMesh.Length; i++)
            {
                tVisuals.handleMesh[i].SetPropertyBlock(materialPropertyBlock);
            }

            for (int i = 0; i < tVisuals.plankMesh.Length; i++)
            {
                tVisuals.plankMesh[i].SetPropertyBlock(materialPropertyBlock);
            }
        }
    }

    /// <summary>
    /// Update door visuals on this script
    /// </summary>
    public void SetVisuals()
    {
        int t = (int)VisualType;

        DoorVisual tVisual = DoorVisuals[t];

        // setup door mesh
        for (int i = 0; i < tVisual.doorGO.Length; i++)
        {
            tVisual.doorGO[i].SetActive(true);
            // Each door, emblem and handle mesh needs at least two material slots: slot 0 takes
            // the front material and slot 1 the back one.
            Material[] tMaterials = tVisual.doorMesh[i].sharedMaterials;
            tMaterials[0] = DoorMaterial.front;
            tMaterials[1] = DoorMaterial.back;
            tVisual.doorMesh[i].sharedMaterials = tMaterials;
        }

        // set emblem
        for (int i = 0; i < tVisual.EmblemGO.Length; i++)
        {
            // Emblems appear only for master-key IDs 0 to 2, which also index EmblemMaterials; -1
            // leaves them hidden.
            if (MasterKeyLockedID >= 0 && MasterKeyLockedID < 3)
            {
                tVisual.EmblemGO[i].SetActive(true);

                Material[] tMaterials = tVisual.EmblemMesh[i].sharedMaterials;
                tMaterials[0] = EmblemMaterials[MasterKeyLockedID].front;
                tMaterials[1] = EmblemMaterials[MasterKeyLockedID].back;
                tVisual.EmblemMesh[i].sharedMaterials = tMaterials;
            }
        }

        // setup handle mesh
        for (int i = 0; i < tVisual.handleGO.Length; i++)
        {
            tVisual.handleGO[i].SetActive(true);
            Material[] tMaterials = tVisual.handleMesh[i].sharedMaterials;
            tMaterials[0] = HandleMaterial.front;
            tMaterials[1] = HandleMaterial.back;
            tVisual.handleMesh[i].sharedMaterials = tMaterials;
        }

        // setup frame mesh
        tVisual.frameGO.SetActive(true);
        // The frame takes a single material instead of a front and back pair.
        tVisual.frameMesh.sharedMaterial = FrameMaterial;
    }

    private void OnDestroy()
    {

    }

    private void OnApplicationQuit()
    {
        applicationQuit = true;
    }

    /// <summary>
    /// Cull/Uncull door depending on which side of the door the camera is
    /// </summary>
    void CullDoor()
    {
        // The door's facing is snapped to the nearest world axis; a facing more than 0.5 from
        // every axis skips the side test completely.
        Vector3 tDoorForward = transform.forward;
        Vector3 tDoorPosition = transform.position;

        if (tDoorForward.z > 0.5f)
        {
            // Full opacity when the camera is on the side the door faces, faded when it is behind
            // it.
            if (cameraTrf.position.z > tDoorPosition.z)
            {
                Cull(false);
            }
            else if (cullByDistance == false)
            {
                Cull(true);
            }
        }
        else if (tDoorForward.z < -0.5f)
        {
            if (cameraTrf.position.z < tDoorPosition.z)
            {
                Cull(false);
            }
            else if (cullByDistance == false)
            {
                Cull(true);
            }
        }
        else if (tDoorForward.x > 0.5f)
        {
            if (cameraTrf.position.x > tDoorPosition.x)
            {
                Cull(false);
            }
            else if (cullByDistance == false)
            {
                Cull(true);
            }
        }
        else if (tDoorForward.x < -0.5f)
        {
            if (cameraTrf.position.x < tDoorPosition.x)
            {
                Cull(false);
            }
            else if (cullByDistance == false)
            {
                Cull(true);
            }
        }

        // A hidden door is revealed once the player is more than 2 units from it.
        if (cullByDistance && MathTools.Distance(MasterManager.Scene.Player.ThisTransform.position, thisTransform.position) > 2f)
        {
            Cull(false, true);
        }
    }

    /// <summary>
    /// Fade the door transparency to 0.25 or 1
    /// </summary>
    void Cull(bool _cull, bool _invisible = false)
    {
        // Repeated calls with an unchanged state do nothing, so a tween is not restarted every
        // frame.
        if (_cull == culled) return;
        culled = _cull;

        DOTween.Kill(this);

        DOTween.To(() => Transparency,
          x => Transparency = x, _cull ? 0.25f : 1, 0.35f)
          .SetId(this).SetUpdate(true);


        if (cullByDistance)
        {
            // Any real state change ends the hidden mode started by HideDoor.
            cullByDistance = false;
        }
    }

    public void HideDoor()
    {
        DOTween.Kill(this);
        // Marking the door as culled makes a later Cull(true) a no-op, so only Cull(false) can
        // restore it.
        culled = true;
        Transparency = 0.01f;
        cullByDistance = true;
    }

    #region Unlock/Lock methods
    /// <summary>
    /// Unlock this door, plus play unlock door sound
    /// </summary>
    public void Unlock(bool _playSfx = true)
    {
        if (_playSfx)
        {
            UnlockedSnd.PlayIgnoringPause(MasterManager.Scene.Player.ThisTransform);
            MasterManager.InputManager.Vibrate(MasterManager.InputManager.MID_LEVEL_VIBRATION.x,
                MasterManager.InputManager.MID_LEVEL_VIBRATION.y, 0.2f, 0.2f);
        }
        Locked = false;
        // The backing field is set directly, since UpdateMap runs on the next line anyway.
        lockedByPuzzle = false;
        UpdateMap();

        // if requires a master key (ForbiddenTree, MasterKey part1)
        if (MasterKeyLockedID == 0)
        {
            MasterManager.Scene.TreeKeyObtained = true;
            MasterManager.Scene.SetPuzzleProgress();
        }

        // if requires a master key (Hourglass, MasterKey part2)
        if (MasterKeyLockedID == 1)
        {
            MasterManager.Scene.HourglassKeyObtained = true;
            MasterManager.Scene.SetPuzzleProgress();
        }

        // if requires a master key (Vault, MasterKey part3)
        if (MasterKeyLockedID == 2)
        {
            MasterManager.Scene.PhoenixKeyObtained = true;
            MasterManager.Scene.SetPuzzleProgress();
        }
    }

    /// <summary>
    /// Lock this door, plus plays locked door sound
    /// </summary>
    public void Lock()
    {
        LockedSnd.Play(HandleTrf.position);
        Locked = true;
    }

    public void PlayUnlockSound()
    {
        UnlockedSnd.PlayIgnoringPause(MasterManager.Scene.Player.ThisTransform);
    }
    #endregion

    void IInspectable.OnStopInspection()
    {
        if (Locked)
        {
            // After inspecting a locked door, the inventory opens only when an item can open it.
            if (RequiredItem != null)
            {
                MasterManager.Scene.Player.PlayerInventory.ShowInventoryForPuzzle(this);
            }
        }
    }
}
