/*
 * A configurable interactable that hands its inspector fields to the player systems through
 * explicit IInteractable, IInspectable and IRetrieve members. Interact either starts an inspection
 * through the player, optionally with dialog options, or, for a non-inspected object, fires its
 * events directly, opens a file in the inventory and deactivates the object, then opens the
 * inventory for required items. OnStopInspection ends the inspection path and adds the file if it
 * is still pending. The flags interactEventExecuted, stopEventExecuted and fileAdded carry state
 * between calls. Awake must run before Interact because it caches the transform.
 */
using StackableDecorator;
using UnityEngine;
using UnityEngine.Events;
using MireZo;

[DisallowMultipleComponent]
public class InteractableObject : ObjectInstance, IInteractable, IInspectable, IRetrieve

{
    [StackableField][SerializeField][ShowIf("$NeedLockpick")] private Transform LockPoint;
    [HideInInspector] public bool ContainsPuzzleSpawnPoints;
    [HideInInspector] public bool ContainsPills;
    [HideInInspector] public bool ContainsLockpick;
    /// <summary>
    /// These Contains flags are set by other components; ItemSpawnPoint.SpawnWeapon sets
    /// ContainsItem on its Interaction.
    /// </summary>
    [HideInInspector] public bool ContainsItem;
    [Space] public Sprite InteractionIcon;
    [StackableField][ShowIf("$InspectObject")] public float DialogTime;
    [StackableField][ShowIf("$InspectObject")][ShowIf("$ShowDialog")] public bool ShowOptions = false;
    public string[] DialogKey;
    [Space][Tooltip("MAX 4 OPTIONS")]
    public PlayerBehaviour.OptionItem[] OptionItems;
    private Transform thisTransform;
    public Transform CameraAnchorPoint;

    [Space] public bool UseDifferentLookAtPoint;
    [StackableField][ShowIf("$UseDifferentLookAtPoint")] public Transform LookAtPoint;
    [Space] public bool PlaySoundOnInteract;
    [StackableField][ShowIf("$PlaySoundOnInteract")] public MireZo.AudioObject InteractSound;

    [Space] public MasterManager.InteractionVisibility InteractionVisibility;
    public MasterManager.InteractionType InteractionType;

    [Space] public float IndicatorYOffset = 0.5f;

    [Space] public bool AddToFiles;
    [StackableField][ShowIf("$AddToFiles")] public FileObject FileData;
    private bool fileAdded = false;
    /// <summary>
    /// Uses Unity's object-to-bool conversion, so it is true only when CameraAnchorPoint is
    /// assigned and not destroyed.
    /// </summary>
    public bool HasCamera => CameraAnchorPoint;
    [Space] public bool InspectObject = true;
    [StackableField][ShowIf("#HasCamera")] public float CameraFOV = 55;
    [StackableField][ShowIf("#HasCamera")] public float AnimationDistance = 0.05f;
    [StackableField][ShowIf("$InspectObject")] public bool ShowDialog = true;
    [StackableField][ShowIf("$InspectObject")] public bool StayAfterLastDialog = true;
    [Space][SerializeField] private bool active = true;
    public bool LookAt = true;

    /// <summary>
    /// OnDrawGizmosSelected draws any value below 0.8, such as the default -1, as a sphere with a
    /// radius of 1 unit.
    /// </summary>
    public float MinInteractableDistance = -1f;

    MasterManager.InteractionType IInteractable.InteractableType => InteractionType;
    float IInteractable.IndicatorYOffset => IndicatorYOffset;
    float IInteractable.MinInteractableDistance => MinInteractableDistance;    
    bool IInspectable.AddToFiles => AddToFiles;
    FileObject IInspectable.FileData => FileData;
    bool IInteractable.Active => Active;
    MasterManager.InteractionVisibility IInteractable.InteractionVisibility => InteractionVisibility;
    Transform IInspectable.CameraAnchor => CameraAnchorPoint;
    private float dialogTimer = 0f;
    /// <summary>
    /// Damaged only stores the flag that is written through the interface; this class never reads
    /// it itself.
    /// </summary>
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

    private bool damaged = false;

    float IInspectable.CameraFOV => CameraFOV;
    bool IInspectable.StayAfterLastDialog => StayAfterLastDialog;
    float IInspectable.AnimationDistance => AnimationDistance;
    bool IInspectable.ShowDialog => ShowDialog;
    string[] IInspectable.DialogKey => DialogKey;

    Component IInteractable.InteractableComponent => this;

    bool IInteractable.LookAt => LookAt;

    bool IInteractable.NeedLockpick
    {
        get { return NeedLockpick; }
        set { NeedLockpick = value; }
    }

    bool IInteractable.Door => false;

    Transform IInteractable.LockPoint => this.LockPoint;

    public bool UsingParentController;
    bool IInteractable.UsingParentController => UsingParentController;

    InteractionsController IInteractable.ParentController() => ParentController;

    [Space] public InteractionsController ParentController;

    /// <summary>
    /// rangeChecked is only read and written through IInteractable.OnRangeExecuted.
    /// </summary>
    bool rangeChecked = false;

    bool IInteractable.OnRangeExecuted
    {
        get { return rangeChecked; }
        set { rangeChecked = value; }
    }

    /// <summary>
    /// Each read returns a new delegate that raises OnEnterRange when it is invoked.
    /// </summary>
    UnityAction IInteractable.OnRange => delegate ()
    {
        OnEnterRange?.Invoke();
    };

    public bool Active
    {
        get => active;
        set => active = value;
    }

    Transform IInspectable.InspectableForward => InspectableForward;
    [Space] public Transform InspectableForward;

    [Space] public UnityEvent OnInteract;
    public UnityEvent OnStopInspection;
    public UnityEvent OnEnterRange;
    public UnityEvent OnStartInspection;

    /// <summary>
    /// When this is false, the executed flags are reassigned false on every call, so OnInteract and
    /// OnStopInspection fire on each use. When it is true, they fire once.
    /// </summary>
    public bool ExecuteEventsOneTime;

    private bool interactEventExecuted = false;
    private bool stopEventExecuted = false;

    [Space] public bool NeedLockpick = false;

    [Space][Header("RETRIEVE")] public bool RequireItem = false;

    ItemObject[] IRetrieve.RequiredObjects => RequiredItems;
    MasterManager.RetrieveEvent[] IRetrieve.OnRetrieveEvents => RetrieveEvents;

    CameraController.CameraParameters IRetrieve.InventoryCamera => InventoryCamera;

    public CameraController.CameraParameters InventoryCamera;

    public ItemObject[] RequiredItems;
    public MasterManager.RetrieveEvent[] RetrieveEvents;

    /// <summary>
    /// Returns true as soon as any entry of RequiredItems is non-null. Returns false for an empty
    /// array or an array holding only nulls.
    /// </summary>
    private bool CheckItemMissing()
    {
        var missing = false;
        for (int i = 0; i < RequiredItems.Length; i++)
        {
            if (RequiredItems[i] != null)
            {
                missing = true;
                break;
            }
        }
        return missing;
    }
    public void LaunchOnPuzzleSolveEvent() {
        MasterManager.Scene.CurrentRoom.OnPuzzleSolve?.Invoke();
    }

    private void Awake()
    {
        thisTransform = transform;
    }

    void IInteractable.OnInteract()
    {
        Interact();
    }

    public void Interact()
    {
        if (PlaySoundOnInteract)
            InteractSound.PlayIgnoringPause(thisTransform.position);

        if (InspectObject)
        {
            // The executed flag is set before the event is invoked, so a listener that interacts
            // again does not re-run the event when ExecuteEventsOneTime is true.
            if (!interactEventExecuted && OnInteract != null)
            {
                interactEventExecuted = ExecuteEventsOneTime;
                OnInteract.Invoke();
            }

            MasterManager.Scene.Player.StartObjectInspection(this);
            // With options, the dialog must have exactly one non-empty key; otherwise an error is
            // logged, but the options are still shown. Without options, the cursor is hidden
            // instead.
            if (ShowOptions) {
                if (ShowDialog) {
                    if (DialogKey.Length == 0 || string.IsNullOrEmpty(DialogKey[0]) || DialogKey.Length > 1)
                        Debug.LogError("\"DialogKey\" is empty or array length larger than 1", gameObject);
                    MasterManager.Scene.Player.ShowDialogOptions(OptionItems);
                }
            } else
                MasterManager.InputManager.HideCursor = true;

            if (OnStartInspection != null) OnStartInspection?.Invoke();
        }
        else
        {
            if (!interactEventExecuted && OnInteract != null)
            {
                interactEventExecuted = ExecuteEventsOneTime;
                OnInteract.Invoke();
            }

            if (AddToFiles)
            {
                // The prefab is added only on first use; later interactions just reopen the same
                // file. The last ExpandFile argument is true only the first time.
                if (!fileAdded)
                    MasterManager.Scene.Player.PlayerInventory.AddFilePrefab(FileData);

                MasterManager.Scene.Player.PlayerInventory.CurrentPreviewFile = FileData;
                MasterManager.Scene.Player.PlayerInventory.ExpandFile(true, true, !fileAdded);
                fileAdded = true;
                gameObject.SetActive(false);
            }

            // For a non-inspected object, the inventory opens for the puzzle, and stopping the
            // inspection is deferred until the inventory closes.
            if (RequireItem && CheckItemMissing())
            {
                MasterManager.Scene.Player.PlayerInventory.ShowInventoryForPuzzle(this);
                MasterManager.Scene.Player.PlayerInventory.OnInventoryClose += delegate ()
                {
                    (this as IInspectable).OnStopInspection();
                };
            }
        }
    }

    void IInspectable.OnStopInspection()
    {
        if (!stopEventExecuted && OnStopInspection != null)
        {
            stopEventExecuted = ExecuteEventsOneTime;
            OnStopInspection.Invoke();
        }

        // An inspected object gets its file here, once, when the inspection ends rather than when
        // it starts.
        if (AddToFiles && !fileAdded)
        {
            MasterManager.Scene.Player.PlayerInventory.AddFile(FileData);
            fileAdded = true;
        }

        // An inspected object opens the puzzle inventory only after its inspection stops.
        if (InspectObject)
        {
            if (RequireItem && CheckItemMissing())
            {
                MasterManager.Scene.Player.PlayerInventory.ShowInventoryForPuzzle(this);
            }
        }
    }

    Sprite IInteractable.InteractionIcon()
    {
        // An object that needs a lockpick shows the lockpick icon for any character ID other than
        // 0. Character 0 sees that icon only when the player has this object in
        // forcedSnapGunInteractables, and otherwise sees the snap gun icon.
        if (NeedLockpick)
        {
            if (MasterManager.SelectedCharacterData.CharacterID != 0 ||
                (MasterManager.SelectedCharacterData.CharacterID == 0 && MasterManager.Scene.Player.forcedSnapGunInteractables.ContainsKey(this)))
            {
                return MasterManager.Scene.LockpickLockIcon;
            }
            else
                return MasterManager.Scene.SnapGunIcon;
        }
        return InteractionIcon;
    }

    GameObject IInteractable.Go()
    {
        return gameObject;
    }

    Transform IInteractable.LookAtPoint()
    {
        // Falls back to this object's own transform unless a separate look-at point is enabled.
        if (!UseDifferentLookAtPoint)
            return thisTransform;
        else
            return LookAtPoint;
    }

    Transform IInteractable.Trf()
    {
        return thisTransform;
    }

    private void OnDrawGizmosSelected()
    {
        var thres = (this as IInteractable).MinInteractableDistance;
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(transform.position, thres < 0.8f ? 1f : thres);
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        // Draws a small sphere at IndicatorYOffset above the object to preview that offset.
        Gizmos.DrawSphere(transform.position + Vector3.up * (this as IInteractable).IndicatorYOffset, 0.02f);
    }
}
