/*
 * Makes a scene object into a pickup that the player's interaction system can use, with its
 * settings exposed through explicit IInteractable members. Awake loads the inspect model for this
 * item, and for any item it combines with, into the shared scene cache. Start finds a parent
 * InteractionsController, hides any contained item, joins culling lists and subscribes to room
 * changes. Interact fires OnInteract, then either shows the inventory pickup message or, for Coin-
 * or File-tagged items, grants coins or fires OnPickup and deactivates the object. AddToRoom and
 * RemoveFromRoom keep the room's remaining-object list or puzzle counter in step, and the
 * addedToRoom flag stops a repeated add from counting twice.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;



public class PickableObject : ObjectInstance, IInteractable
{
    [Space]
    [SerializeField] private bool active = true;


    [Space]
    public InteractionsController ParentController;
    public bool UsingParentController;

    [Space] public ItemObject ItemData;

    [HideInInspector] public int ExtraInt;


    /// <summary>
    /// Passed to AddCoins when the item carries the Coin tag, so it is the number of coins granted.
    /// </summary>
    public int      Quantity = -1;
    public Transform  OriginalPosition;
 
    public SphereCollider Coll;
    public GameObject       Visual;

    // INTERACTION DATA
    public float IndicatorYOffset = 0.25f;
    /// <summary>
    /// The gizmo treats any value below 0.8 as a radius of 1, so the default of -1 draws a sphere
    /// of radius 1.
    /// </summary>
    public float MinInteractableDistance = -1;
   
    [Space]
    [Header("Extra")]
    public PickableObject ItemContained;


    [Space]
    public UnityEvent OnInteract;
    [Space]
    public UnityEvent OnPickup;
    [Space]
    public UnityEvent OnIgnore;
    [Space]
    public UnityEvent OnRoomEnabled;

    /// <summary>
    /// When true, OnInteract fires only on the first Interact call. When false, it fires on every
    /// call.
    /// </summary>
    public bool ExecuteEventsOneTime = true;
    private bool eventExecuted;
    /// <summary>
    /// Cached from ItemData's special tags in Awake, so Interact must not run before Awake.
    /// </summary>
    private bool coins;
    private bool file;

    public bool Active
    {
        get { return active; }
        set { active = value; }
    }


    public RoomController  Room; 
    private bool addedToRoom;
    public bool  InsideProp;

    /// <summary>
    /// Handles MasterManager.Scene.OnRoomChange. It resolves Room from the root object if it is
    /// unset, then fires OnRoomEnabled when the new room is this item's room. It checks activeSelf,
    /// so an item under an inactive parent still fires.
    /// </summary>
    private void CheckRoom(RoomController _prev, RoomController _new)
    {
        if (Room == null)
        {
            Room = transform.root.gameObject.GetComponent<RoomController>();

            if (Room == null)
            {
                Debug.LogWarning("MISSING ROOM FOR: " + gameObject.name + " Root:" + transform.root.gameObject.name);
            }
        }

        if (Room == _new && gameObject.activeSelf)
        {
            OnRoomEnabled?.Invoke();
        }
    }

    private bool damaged;
    bool IInteractable.Damaged
    {
        get { return damaged; }
        set { damaged = value; }
    }


    MasterManager.InteractionType IInteractable.InteractableType
    {
        get { return MasterManager.InteractionType.Default; }
    }


    float   IInteractable.IndicatorYOffset
    {
        get { return IndicatorYOffset; }
    }

    float IInteractable.MinInteractableDistance
    {
        get { return MinInteractableDistance; }
    }

    bool IInteractable.Active
    {
        get { return Active; }
    }

    private bool    lockPick = false;

    bool    IInteractable.NeedLockpick
    {
        get { return lockPick; }
        set { lockPick = value; }
    }


    bool    IInteractable.Door
    {
        get { return false; }
    }

    Transform   IInteractable.LockPoint
    {
        get { return null; }
    }

    bool    IInteractable.LookAt
    {
        get { return true; }
    }

    Component   IInteractable.InteractableComponent
    {
        get { return this; }
    }

    MasterManager.InteractionVisibility IInteractable.InteractionVisibility
    {
        get { return MasterManager.InteractionVisibility.Normal; }
    }

    [Space]

    public bool FakePickup = false;

    Sprite IInteractable.InteractionIcon()
    {
        return MasterManager.Scene.PickupIcon;
    }

    GameObject IInteractable.Go()
    {
        return gameObject;
    }

    void IInteractable.OnInteract()
    {
        Interact();
    }

    /// <summary>
    /// Counts progress once per ItemData, so several instances that share one ItemData add only 1.
    /// </summary>
    public void SetPuzzleProgress()
    {
        if (!MasterManager.Scene.PuzzlesProgressItems.Contains(ItemData))
        {
            MasterManager.Scene.PuzzlesProgress++;
            MasterManager.Scene.PuzzlesProgressItems.Add(ItemData);
        }

    }

    public void KeyObtained(int _key)
    {
        MasterManager.Scene.KeyObtained(_key);
    }

    public void Interact()
    {
        if (OnInteract != null)
        {
            // && binds tighter than ||, so this reduces to "not one-time, or not yet executed".
            // With ExecuteEventsOneTime true, the first call invokes and later calls skip.
            if (ExecuteEventsOneTime && !eventExecuted || !ExecuteEventsOneTime)
            {
                OnInteract.Invoke();
            }
        }

        // Set even when OnInteract is null, so a listener added later still counts as already
        // executed.
        eventExecuted = true;

        // A plain item only shows the pickup message and stays active. An item tagged both Coin
        // and File gets both actions below.
        if (!coins && !file)
        {
            MasterManager.Scene.Player.PlayerInventory.ShowPickupMessage(true, this, false);
        }
        else
        {
            if (coins)
            {
             MasterManager.Scene.Player.AddCoins(Quantity);
            }

            if (file)
            {
                OnPickup.Invoke();
            }

            // Deactivating triggers OnDisable with activeSelf false, which removes the item from
            // the room counts.
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Also returned as the OnRange action. It is skipped with no Room, while inside an inactive
    /// prop, or when held by another pickup. File items raise PuzzleComponentsLeft instead of
    /// joining ObjectsLeft.
    /// </summary>
    public void AddToRoom()
    {
        Debug.Log("ADD TO ROOM: " + gameObject.name);
        if (!addedToRoom && Room && !InsideProp && !Contained)
        {
            if (!ItemData.ContainsSpecialTag("File"))
            {
                Room.ObjectsLeft.Add(this);
            }
            else
            {
                Room.PuzzleComponentsLeft++;
            }

            addedToRoom = true;
        }   
       
    }

    /// <summary>
    /// Branches on the same File tag as AddToRoom, so each undoes exactly what the add did.
    /// </summary>
    public void RemoveFromRoom()
    {
        if (addedToRoom)
        {
            if (!ItemData.ContainsSpecialTag("File"))
            {
                Room.ObjectsLeft.Remove(this);
            }
            else
            {
                Room.PuzzleComponentsLeft--;
            }
            addedToRoom = false;
        }
    }


    Transform   IInteractable.Trf()
    {
        return transform;
    }

    Transform   IInteractable.LookAtPoint()
    {
        return transform;
    }

    bool    IInteractable.UsingParentController
    {
        get { return UsingParentController; }
    }

    private bool    rangeChecked = false;

    bool    IInteractable.OnRangeExecuted
    {
        get { return rangeChecked; }
        set { rangeChecked = value; }
    }

    /// <summary>
    /// Creates a new delegate on each access, always pointing at AddToRoom.
    /// </summary>
    UnityAction IInteractable.OnRange
    {
        get { return new UnityAction(AddToRoom); }
    }

    InteractionsController  IInteractable.ParentController()
    {
        return ParentController; 
    }



    /// <summary>
    /// ItemsCache ensures one inspect model per ItemData in the scene. The prefab's own position
    /// and rotation become local offsets under ModelOrigin, and the model is stored under
    /// ItemNameKey.
    /// </summary>
    public void Awake()
    {
        if (!MasterManager.Scene.ItemsCache.Contains(ItemData))
        {
            MasterManager.Scene.ItemsCache.Add(ItemData);

            InventoryModelInspect newModel = Instantiate(ItemData.InspectModel.gameObject, MasterManager.Scene.Player.PlayerInventory.ModelOrigin).GetComponent<InventoryModelInspect>();

            newModel.transform.parent = MasterManager.Scene.Player.PlayerInventory.ModelOrigin;
            newModel.transform.localPosition = ItemData.InspectModel.transform.position;
            newModel.transform.localRotation = ItemData.InspectModel.transform.rotation;

            MasterManager.Scene.Player.PlayerInventory.ItemsModels.Add(ItemData.ItemNameKey, newModel);
        }


        ItemObject[] items;
        // Items that can combine with this one are also preloaded, so their inspect models exist
        // before the combination is made.
        if (MasterManager.Scene.Player.PlayerInventory.ItemCombinations.HasCombination(ItemData, out items))
        {
            for (int j = 0; j < items.Length; j++)
            {
                ItemObject item = items[j];

                if (!MasterManager.Scene.ItemsCache.Contains(item))
                {
                    MasterManager.Scene.ItemsCache.Add(item);

                    InventoryModelInspect newModel = Instantiate(item.InspectModel.gameObject, MasterManager.Scene.Player.PlayerInventory.ModelOrigin).GetComponent<InventoryModelInspect>();

                    newModel.transform.parent = MasterManager.Scene.Player.PlayerInventory.ModelOrigin;
                    newModel.transform.localPosition = item.InspectModel.transform.position;
                    newModel.transform.localRotation = item.InspectModel.transform.rotation;

                    MasterManager.Scene.Player.PlayerInventory.ItemsModels.Add(item.ItemNameKey, newModel);
                }
            }
            
        }


        coins       =  ItemData.ContainsSpecialTag("Coin");
        file        =  ItemData.ContainsSpecialTag("File");
    }


    /// <summary>
    /// Only activation is handled. It clears InsideProp so the AddToRoom guard passes, and a later
    /// deactivation leaves the counts unchanged.
    /// </summary>
    public  void    OnParentControllerChangesState(bool _active)
    {
        if (_active)
        {
            InsideProp = false;
            AddToRoom();
        }
    }

    [HideInInspector] public bool Contained;

    private bool parentEventAdded;

    /// <summary>
    /// tWasUsing stays false, so the subscription check below depends only on
    /// UsingParentController, parentEventAdded and Contained.
    /// </summary>
    void Start()
    {
        var tParentController = GetComponentInParent<InteractionsController>();
        var tWasUsing = false;

        if (tParentController != null)
        {
            UsingParentController = true;
            ParentController = tParentController;

            // Pickups inside camera-obstacle controllers start hidden until the culling below
            // shows them.
            if (ParentController.UseCameraObstacle)
            {
                Visual.SetActive(false);
            }
        }

        // The contained item is hidden and made non-interactable, its room count is undone, and
        // Contained is set so its own AddToRoom does nothing later.
        if (ItemContained != null)
        {
            ItemContained.Coll.enabled = false;
            ItemContained.transform.parent = transform;
            ItemContained.Visual.SetActive(false);

            if (ItemContained.addedToRoom)
            {
                ItemContained.RemoveFromRoom();
            }

            ItemContained.Contained = true;
            ItemContained.InsideProp = false;
            ItemContained.RemoveParentControllerEvent();
        }

        if (UsingParentController)
        {
            if (ParentController.UseCameraObstacle)
            {
                ParentController.CamObstacle.CullPickups = true;

                ParentController.CamObstacle.PickupsToCull.Add(this);

                ParentController.CamObstacle.PickupsCulling(true);
            }

            if (ParentController.UseCullableEntity)
            {
                ParentController.CullableEntity.CullPickups = true;

                ParentController.CullableEntity.PickupsToCull.Add(this);
            }
        }

        // The listener is added only while the parent controller is inactive. parentEventAdded is
        // set either way, so this block runs once.
        if (tWasUsing != UsingParentController && UsingParentController && !parentEventAdded && !Contained)
        {
            if (!ParentController.Active)
            {
                InsideProp = true;
                ParentController.OnActiveStateChange.AddListener(OnParentControllerChangesState);
            }

            parentEventAdded = true;
        }

        // The flag prevents double subscription when UpdateSpawnPoint reruns Start.
        if (!roomEventAdded)
        {
            MasterManager.Scene.OnRoomChange += CheckRoom;

            roomEventAdded = true;
        }
    }


    private void RemoveImportantInteraction()
    {
    }


    private void RemoveParentControllerEvent()
    {
        if (parentEventAdded)
        {
            ParentController.OnActiveStateChange.RemoveListener(OnParentControllerChangesState);
        }
    }


    private bool  checkRoom;

    /// <summary>
    /// Resolves Room from parent objects at most once, because checkRoom is set before the lookup.
    /// </summary>
    private void CheckRoom()
    {
        if (!checkRoom)
        {
            checkRoom = true;
            if (Room == null)
            {
                Room = GetComponentInParent<RoomController>();

                if (Room == null)
                {
                    Debug.LogError("MISSING ROOM");
                }
            }
        }
    }

    /// <summary>
    /// Reruns all of Start. Its flags stop the parent and room subscriptions from being repeated.
    /// </summary>
    public void UpdateSpawnPoint()
    {
        Start();
    }


    private bool  roomEventAdded;

    private void OnDrawGizmosSelected()
    {
        float   tOffset = ((IInteractable)this).MinInteractableDistance;
        Gizmos.color = Color.green;

        // Example: a MinInteractableDistance of 0.5 draws radius 1, and 2.0 draws radius 2.
        Gizmos.DrawWireSphere(((IInteractable)this).Trf().position, tOffset < .8F? 1 : tOffset);
    }

    void    OnDrawGizmos()
    {
        // Red marks a FakePickup and yellow a real one, drawn at the indicator height.
        Gizmos.color = FakePickup ? Color.red : Color.yellow;

        Gizmos.DrawSphere(transform.position + Vector3.up * ((IInteractable)this).IndicatorYOffset, .02F);
    }

    private void CullByObstacle(bool _cull)
    {
        Visual.SetActive(!_cull);
    }

    void    OnDisable()
    {
       
        // OnDisable also runs when an ancestor is deactivated. The activeSelf check limits room
        // removal to this object's own deactivation.
        if (gameObject.activeSelf == false)
           RemoveFromRoom();
    }

    private     bool quit;

    /// <summary>
    /// Set so that OnDestroy skips scene cleanup during application shutdown.
    /// </summary>
    private void OnApplicationQuit()
    {
        quit = true;
    }

    void OnDestroy()
    {
        if (!quit && roomEventAdded)
        {
            MasterManager.Scene.OnRoomChange -= CheckRoom;

            roomEventAdded = false;
        }

        // Leaves the culling lists, and turns CullPickups off once the last pickup is removed.
        if (!quit && UsingParentController)
        {
            if (ParentController.UseCameraObstacle)
            {
                ParentController.CamObstacle.PickupsToCull.Remove(this);

                if (ParentController.CamObstacle.PickupsToCull.Count == 0)
                {
                    ParentController.CamObstacle.CullPickups = false;
                }
            }


            if (ParentController.UseCullableEntity)
            {
                ParentController.CullableEntity.PickupsToCull.Remove(this);

                if (ParentController.CullableEntity.PickupsToCull.Count == 0)
                {
                    ParentController.CullableEntity.CullPickups = false;
                }
            }
        }
    }
}
