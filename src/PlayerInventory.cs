/*
 * Drives part of the in-game inventory screen: the selection cursor over item slots, the combine
 * and healing flashes, the dissolve effect on the inspected 3D model, a popup notification queue,
 * the equipped-weapon badge and the quick-slot bar. Most serialized fields are scene references
 * for the inventory's panels (files, map, pickup prompt, examine view, perks, sounds). The
 * dissolve runs as a chain: DissolveInspectModel sets StopInventory and starts tweens,
 * UpdateDissolve pushes each tweened value into the model's renderers, and EndDissolveEvent undoes
 * it all. The notification methods feed each other through a list and DOTween OnComplete callbacks
 * until the list is empty. Tweens run on unscaled time through SetUpdate(true) and carry numeric
 * ids, so later calls can kill or restart them.
 */
using UnityEngine;
using TMPro;
using Rewired;
using UnityEngine.UI;
using MireZo;

using DG.Tweening;

using static MasterManager;
using UnityEngine.Events;
using UnityEngine.Serialization;

public partial class PlayerInventory : MonoBehaviour
{
    private bool playerSet;
    public Light[] ModelInspectLights;

    public ItemCombinations ItemCombinations;

    public Canvas inventoryCanvas;
    public GameObject InventorySlotRef;
    private InventorySlot inventoryEquippedWeaponSlot;
    private int itemIndex;

    private InventorySlot selectedInventorySlot;
    private ItemInstance combiningInstance;

    /// <summary>
    /// Used for exchange
    /// </summary>
    private ItemInstance externalCombiningInstance;
    /// <summary>
    /// The flash runs only when the value actually changes, in either direction. It selects the
    /// slot holding lastCombineItemResult and moves CombineHighlight onto it. Killing id 195 first
    /// stops an earlier flash from fighting the new one. The highlight then fades from opaque white
    /// to transparent over one second.
    /// </summary>
    public bool HighlightCombinedItem
    {
        get => highlightCombinedItem; set
        {
            if (highlightCombinedItem != value)
            {
                InventorySlot _combinedSlot = GetInventorySlot(lastCombineItemResult);
                SelectInventorySlot(_combinedSlot);

                CombineHighlight.transform.position = _combinedSlot.transform.position;
                DOTween.Kill(195);
                CombineHighlight.color = Color.white;
                CombineHighlight.DOColor(new Color(1, 1, 1, 0), 1).SetEase(Ease.OutSine).SetUpdate(true).SetId(195);
            }
            highlightCombinedItem = value;
        }
    }
    /// <summary>
    /// Reads and writes the same highlightCombinedItem flag as HighlightCombinedItem, so setting
    /// one changes what the other reports. The flash goes on the currently selected slot, in green
    /// rather than white, and shares tween id 195 with the combine flash, so the two effects cancel
    /// each other.
    /// </summary>
    public bool HighlightHealingItem
    {
        get => highlightCombinedItem; set
        {
            if (highlightCombinedItem != value)
            {
                InventorySlot _is = selectedInventorySlot;

                CombineHighlight.transform.position = _is.transform.position;
                DOTween.Kill(195);
                CombineHighlight.color = Color.green;
                CombineHighlight.DOColor(new Color(0, 1, 0, 0), 1).SetEase(Ease.OutSine).SetUpdate(true).SetId(195);
            }
            highlightCombinedItem = value;
        }
    }
    /// <summary>
    /// True while any of the three puzzle-selection modes is active.
    /// </summary>
    public bool SelectingPuzzleItem { get => selectingPuzzleItem || selectingPuzzleItemCamera || selectingPuzzleItemUsed; }


    private bool sort;

    public bool Show;
    public bool ShowPickup;

    //3DModel inspect
    public Canvas ModelInspectCanvas;
    public RectTransform ModelInspectCanvasRect;
    public Transform ModelOrigin;
    public Transform ModelOriginY;
    private InventoryModelInspect currentInspectModel;
    public AudioObject DissolveSound;
    /// <summary>
    /// One property block is reused for every dissolve update, so no new block is allocated on each
    /// tween step.
    /// </summary>
    private MaterialPropertyBlock dissolveMaterialPropertyBlock;
    private float dissolveValue;
    private float dissolveTime;
    /// <summary>
    /// Records the model being dissolved, so UpdateDissolve keeps targeting it even if
    /// currentInspectModel changes mid-effect.
    /// </summary>
    private InventoryModelInspect lastDissolvedModel;

    private float modelInspectRotation;
    private float canvasAlpha;

    //3DModel inspect END

    
    public CanvasGroup CanvasGroupFade;

    [FormerlySerializedAs("StaticCanvas")]
    public Canvas StaticInventoryCanvas;
    public Image InfoBack;
    private RectTransform infoBackRectTrf;
    public TextMeshProUGUI InfoTitle;
    public LocalizedText InfoTitleLocalizedText;
    public TextMeshProUGUI InfoDescription;
    public LocalizedText InfoDescriptionLocalizedText;

    [SerializeField]
    private Image specialInventorySupport;
    public Sprite InfoBackSpriteSpecial;

    public int SlotsOccupied;
    private bool sortedForFirstTime;

    public RectTransform InventoryRoot;
    public float[] InventoryRootPosition;

    [Space]
    public Image Selector;
    public Image ExchangeSelector;
    public Sprite CombineExchangeSelectorSprite;
    public Sprite DualSelectorSpr;
    public Image CombineSelector;

    public Image MovingItemGhost;
    public Transform MovingItemGhostTrf;

    public Sprite CombineDualSelectorSpr;

    private float selectorAlpha;

    public Transform EquippedBadgeTrf;
    public Image EquippedBadgeImg;
    public Sprite DualEquippedSpr;

    [Space]
    public InventorySlot[] QuickSlotsUI;
    public Image[] QuickSlotsUISelected;
    public Image[] QuickSlotsUIUsing;
    public TextMeshProUGUI EquipedWeaponUIText;
    public Image EquipedWeaponUIIcon;
    public CanvasGroup EquippedWeaponAlpha;
    public CanvasGroup QuickSlotsAlpha;
    public InfoGlyph QuickSlotButton;
    public int LastQuickSlotIndex;
    public InventorySlot LastQuickSlot;

    [Space]
    public Image FearGlow;

    [HideInInspector]
    public bool weaponEquipped;
    private bool discarding;

    private bool pickupTaken;
    public Canvas PickupCanvas;
    public CanvasGroup PickupGroupAlpha;
    public RectTransform PickupCursor;
    public Image PickupCursorImage;
    public TextMeshProUGUI PickupYesOption;
    public TextMeshProUGUI PickupNoOption;
    public TextMeshProUGUI PickupItemName;
    public TextMeshProUGUI PickupText;
    private float pickupGroupAlpha;
    [HideInInspector]
    public Color pickupNotSelectedOptionColor;
    [HideInInspector]
    public Color pickupSelectedOptionColor;
    private float pickupActiveDelayTimer;

    private bool pickupObjectCanBeTaken;
    private bool fakePickup;
    [HideInInspector]
    public PickableObject pickableObject;

    private bool openMenuAfterPickup;

    public Canvas FilesCanvas;
    public CanvasGroup FilesGroupAlpha;
    public GameObject FilesItemRef;
    public RectTransform FilesGrid;
    private Vector2 filesGridDefaultPosition;
    private float filesGroupAlpha;
    private float filesSmallGroupAlpha;
    private float filesBigGroupAlpha;

    public RawImage FilesPreview;
    public TextMeshProUGUI FilesDocumentText;
    public TextMeshProUGUI FilesDocumentTitleText;

    public TextMeshProUGUI FilesEmptyText;

    public RawImage FilesPreviewBig;
    public TextMeshProUGUI FilesDocumentTextBig;
    public TextMeshProUGUI FilesDocumentTitleTextBig;

    public TextMeshProUGUI FilesItemsCountText;

    public CanvasGroup FilesSmallGroupAlpha;
    public CanvasGroup FilesBigGroupAlpha;
    public CanvasGroup FilesTabsGroupAlpha;
    public Texture2D EmptyFilePreview;


    public RectTransform FilesMaskTopPoint;
    public RectTransform FilesMaskBottomPoint;

    public Image filesPageRightArrow;
    public Image filesPageLeftArrow;
    public Image filesPageRightArrowBig;
    public Image filesPageLeftArrowBig;

    public RectMask2D FilesPreviewPhotoMask;
    public RectMask2D FilesPreviewPhotoMaskBig;
    public Image FilesPreviewPhotoMaskImg;
    public Image FilesPreviewPhotoMaskImgBig;
    public Image FilesPreviewPhotoBorder;
    public Image FilesPreviewPhotoBorderBig;

    public Transform FilesPreviewPrefabParent;
    public Transform FilesPreviewPrefabParentBig;
    public CanvasGroup FilesPreviewCanvasGroup;
    public CanvasGroup FilesPreviewCanvasGroupBig;

    public Image FileAlert1Img;
    public Image FileAlert2Img;

    private ItemFile prevSelectedItemFile;

    public FileObject CurrentPreviewFile;
    private int currentFilePageIndex;

    private int fileIndex;
    private bool addFileOnExit;

    private bool changingPage;
    private FilePrefab lastFilePrefab;

    private int totalFiles;
    private bool showingFiles;
    private bool showingExpandedFile;
    private bool showingExpandedFileInstantaneous;
    public ItemFile[] FilesItems;
    private bool requestFilesUpdate;

    [Space]
    public Sprite MapDoorOpen;
    public Sprite MapDoorLocked;

    [Space]
    public Sprite MapTreeLockIcon;
    public Sprite MapHourglassIcon;
    public Sprite MapPhoenixIcon;
    public Sprite MapLockIcon;

    [Space]
    public Sprite MapRoomNormalIcon;
    public Sprite MapRoomPlayerIcon;

    [Space]
    public Color MapDefaultDoorColor;
    public Color MapTreeDoorColor;
    public Color MapHourglassColor;
    public Color MapPhoenixColor;
    public Color MapLockColor;

    [Space]
    [Header("Map References")]
    public MapRoom MapRoomTemplate;
    public RectTransform MapScrollTrf;

    public LocalizedText RoomName;
    public LocalizedText AreaName;
    public RectTransform MapRoomSelectorTrf;
    public RectTransform CompassArrowTrf;
    public Image MapRoomSelectionImg;
    public RectTransform MapRoomSelectionTrf;
    public Image MapRoomSelectorImg;

    public Transform MapItemsRoot;
    public MapItem MapPickupTemplate;
    public MapItem MapPuzzleTemplate;

    public Canvas MapCanvas;
    public CanvasGroup MapGroupAlpha;

    private bool showingMap;
    private float mapAlpha;

    private float mapInputWaitTime;
    private bool mapIgnoreInputs;

    private MapRoom HallUpperMap;
    private MapRoom HallBottomMap;
    private MapRoom selectedMapRoom;

    [HideInInspector]
    public MapRoom MarkedRoom;

    private Collider lastMapRoomCol;

    [HideInInspector]
    public MapRoom PlayerMapRoom;
    private int currentFloor;
    private Vector3 lastMapScrollPosition;
    private Vector2 smoothMapMouseAxis;

    private bool waitForNextFrame;

    private int inventoryTab;

    

    [Space]
    public Transform SubMenuTrf;
    public CanvasGroup SubMenuCanvasGroup;
    public Animator SubMenuAnimator;
    public TextMeshProUGUI SubMenuOptionName;
    public Image SubMenuEquip;
    public Image SubMenuUse;
    public Image SubMenuRightArrow;
    public Image SubMenuLeftArrow;
    public Image SubMenuTextBack;
    public UnityEngine.EventSystems.EventTrigger SubMenuLeftBtn;
    public UnityEngine.EventSystems.EventTrigger SubMenuRightBtn;
    public UnityEngine.EventSystems.EventTrigger SubMenuCenterBtn;

    public Image SubMenuLeftBtnImg;
    public Image SubMenuRightBtnImg;
    public Image SubMenuCenterBtnImg;
    public Image SubMenuProhibited;

    public GraphicRaycaster SubMenuRaycaster;

    private bool combining;
    private bool movingItem;
    private bool selectingPuzzleItem;
    [HideInInspector]
    public bool exchangingItem;
    [HideInInspector]
    public bool exchangingItemSlotIgnore;
    private bool selectingPuzzleItemCamera;
    private bool selectingPuzzleItemUsed;
    private bool SubMenuProhibitedShow;
    private float subMenuProhibitedAlphaLerp;

    private bool usingSubMenu;
    private int subMenuOptionIndex;
    private float subMenuAlpha;
    private float subMenuOptionDelayTimer;
    public Image CombineHighlight;
    public Sprite CombineDualHighlightSpr;
    /// <summary>
    /// HighlightCombinedItem looks up the slot holding this instance. GetInventorySlot falls back
    /// to slot 0, so that slot is flashed when the instance is not in any slot.
    /// </summary>
    private ItemInstance lastCombineItemResult;
    /// <summary>
    /// Backing flag shared by HighlightCombinedItem and HighlightHealingItem.
    /// </summary>
    private bool highlightCombinedItem;

    private bool examining;
    public CanvasGroup ExamineGroupFade;
    public CanvasGroup ExamineInteractionButton;
    public Transform ExamineInteractionButtonTransform;
    public TextMeshProUGUI ExamineItemName;
    public TextMeshProUGUI ExamineItemDescription;
    public TextMeshProUGUI FindingContainedItemMsg;
    public Image FindingContainedItemSupport;
    private float examineMenuAlpha;
    private Vector2 smoothModelMouseAxis;
    private bool examiningAnimation;
    private float examiningAnimationTimer;
    private float findingContainedItemMsgTimer;

    [Space]
    public CanvasGroup InventoryModelCanvasGroup;

    private bool showingNotifications;
    [Space]
    public Canvas NotificationCanvas;
    public CanvasGroup NotificationGroupFade;
    public Image NotificacionIcon;
    public TextMeshProUGUI NotificacionText;

    public Sprite[] NotificationIcons;

    [Space]
    public PerkDescriptionItem EquippedPerk1;
    public PerkDescriptionItem EquippedPerk2;
    public PerkDescriptionItem EquippedPerk3;
    public GameObject EquippedPerk1Hidden;
    public GameObject EquippedPerk2Hidden;
    public GameObject EquippedPerk3Hidden;
    public Image EquippedPerk1SIcon;
    public Image EquippedPerk2SIcon;
    public Image EquippedPerk3SIcon;
    public Image EquippedPerk1STier;
    public Image EquippedPerk2STier;
    public Image EquippedPerk3STier;
    public TextMeshProUGUI EquippedPerk1SText;
    public TextMeshProUGUI EquippedPerk2SText;
    public TextMeshProUGUI EquippedPerk3SText;

    [Space]
    public CanvasGroup PerksHidden;
    public CanvasGroup PerksShowed;
    public GameObject PerksDetails;
    private bool showingPerks;

    [Space]
    public AudioObject CursorMoveSnd;
    public AudioObject ConfirmSnd;
    public AudioObject BackSnd;
    public AudioObject PageSnd;
    public AudioObject PickupSnd;
    public AudioObject InventoryOpenSnd;
    public AudioObject ErrorSnd;
    public AudioObject HealthSnd;
    public AudioObject CombineSnd;
    public AudioObject ChangePageSnd;
    public AudioObject PoucheSnd;
    public AudioObject ItemPickupSnd;
    public AudioObject ItemDiscardSnd;
    public AudioObject WeaponEquipSnd;
    public AudioObject NotificationSnd;
    /// <summary>
    /// While true, SetEquippedWeaponSlot and UpdateSelector return at once. DissolveInspectModel
    /// sets it and EndDissolveEvent clears it.
    /// </summary>
    public bool StopInventory;
    private float stopInventoryTime;
    private float stopItemUseAnimation;

    public delegate void OnInventoryCloseEvent();

    public OnInventoryCloseEvent OnInventoryClose;

    public UnityAction OnPickupClose;
    private bool forceUpdateModel;

    private Coroutine scrollSearchFile;

    private ItemInstance prevInventoryInspectModel;

    /// <summary>
    /// The dissolve value tweens from 0 to 1 over two seconds, calling UpdateDissolve on each step.
    /// A separate timer reaches 1 after 1.25 seconds and calls EndDissolveEvent, which kills the
    /// dissolve sequence before it finishes. For example, at 1.25 s the OutFlash-eased value is
    /// part-way to 1 when it is reset to 0.
    /// </summary>
    public void DissolveInspectModel()
    {
        StopInventory = true;
        lastDissolvedModel = currentInspectModel;
        dissolveValue = 0;
        dissolveTime = 0;
        // The sound plays while the game is paused, matching the unscaled-time tweens below.
        DissolveSound.PlayIgnoringPause(transform.position);

        Sequence dissolveSequence = DOTween.Sequence();
        dissolveSequence.Append(DOTween.To(() => dissolveValue, x => dissolveValue = x, 1, 2).OnUpdate(UpdateDissolve).SetEase(Ease.OutFlash));
        dissolveSequence.SetUpdate(true);
        dissolveSequence.SetId(-789456);

        DOTween.To(() => dissolveTime, x => dissolveTime = x, 1, 1.25f).OnComplete(EndDissolveEvent).SetId(-789455).SetUpdate(true);

        // The laugh starts half a second after the dissolve begins and also ignores the listener
        // pause.
        MultiAudioManager.PlayDelayedAudioObject(Scene.CatherineLaugh, 0.5f, 333666999, Vector3.zero).IgnoreListenerPause = true;
    }

    /// <summary>
    /// Runs from the 1.25-second timer's OnComplete. pickableObject must be assigned here, or
    /// deactivating its GameObject throws.
    /// </summary>
    private void EndDissolveEvent()
    {
        StopInventory = false;
        UIIndicators.ResetButtonIndicator();
        pickableObject.gameObject.SetActive(false);
        ConfirmPickupCursor(false);
        // Writing 0 back and applying it once resets the renderers' dissolve property, since the
        // killed sequence will not run UpdateDissolve again.
        dissolveValue = 0;
        UpdateDissolve();
        DOTween.Kill(-789455);
        DOTween.Kill(-789456);
    }

    /// <summary>
    /// SetPropertyBlock replaces each renderer's block with this shared one, so every renderer of
    /// the model gets the same dissolve value. Needs lastDissolvedModel to be set before the first
    /// tween update.
    /// </summary>
    private void UpdateDissolve()
    {
        dissolveMaterialPropertyBlock.SetFloat(dissolveID, dissolveValue);
        for (int i = 0; i < lastDissolvedModel.Renderers.Length; i++)
        {
            lastDissolvedModel.Renderers[i].SetPropertyBlock(dissolveMaterialPropertyBlock);
        }
    }

    /// <summary>
    /// Queues the notification and starts the display chain only if none is running. Later calls
    /// just add to the list, and the running chain picks them up through CheckForMoreNotifications.
    /// </summary>
    public void ShowNotification(Sprite _notificationIcon, string _notificationText)
    {
        Notification notification = new Notification();
        notification.Icon = _notificationIcon;
        notification.Text = _notificationText;
        notifications.Add(notification);

        if (!showingNotifications)
        {
            showingNotifications = true;
            ShowNotification();
        }
    }

    /// <summary>
    /// Takes the most recently added entry, not the oldest. With A then B queued, B shows first,
    /// then A. The entry is removed before its tween starts, so the Count check in
    /// CheckForMoreNotifications sees only what is still waiting.
    /// </summary>
    private void ShowNotification()
    {
        if (notifications.Count < 1)
            return;

        NotificacionIcon.sprite = notifications[notifications.Count - 1].Icon;
        NotificacionText.text = notifications[notifications.Count - 1].Text;
        NotificationSnd.PlayIgnoringPause(11445566, Vector3.zero);
        notifications.RemoveAt(notifications.Count - 1);

        // Each popup fades in after 0.4 s, holds for 2.25 s and fades out over 0.25 s, 3.15 s in
        // total. It then hands control to CheckForMoreNotifications.
        Sequence notificationSequence = DOTween.Sequence();
        notificationSequence.Append(NotificationGroupFade.DOFade(1, 0.25f).SetDelay(0.4f));
        notificationSequence.AppendInterval(2.25f);
        notificationSequence.Append(NotificationGroupFade.DOFade(0, 0.25f));
        notificationSequence.SetId(NotificationGroupFade).OnComplete(CheckForMoreNotifications);
    }

    /// <summary>
    /// Either shows the next queued entry or resets the alpha and clears showingNotifications, so
    /// the next public ShowNotification call can restart the chain.
    /// </summary>
    private void CheckForMoreNotifications()
    {
        if (notifications.Count > 0)
        {
            ShowNotification();
            return;
        }

        NotificationGroupFade.alpha = 0;
        showingNotifications = false;
    }

    /// <summary>
    /// Linear scan that returns the first non-empty slot whose instance equals _instance under ==.
    /// When nothing matches it returns slot 0 instead of null, so callers always get a slot, but
    /// the wrong one. An empty InventorySlots array throws.
    /// </summary>
    private InventorySlot GetInventorySlot(ItemInstance _instance)
    {
        for (int i = 0; i < InventorySlots.Length; i++)
        {
            if (!InventorySlots[i].Empty && InventorySlots[i].ItemInstance == _instance)
                return InventorySlots[i];
        }

        return InventorySlots[0];
    }

    /// <summary>
    /// Does nothing while the inventory is stopped or an item is being examined. A null weapon, or
    /// one without WeaponData, hides the badge.
    /// </summary>
    public void SetEquippedWeaponSlot(WeaponInstance _weapon, bool _setSlot = true)
    {
        if (StopInventory)
            return;

        if (examining)
            return;

        if (_weapon == null || _weapon.WeaponData == null)
        {
            EquippedBadgeTrf.gameObject.SetActive(false);
            return;
        }

        if (!EquippedBadgeTrf.gameObject.activeSelf)
            EquippedBadgeTrf.gameObject.SetActive(true);

        // Two-slot weapons get the dual-width badge sprite. Null restores the Image's own sprite.
        EquippedBadgeImg.overrideSprite = _weapon.WeaponData.Takes2Slots ? DualEquippedSpr : null;

        // With _setSlot false, only visibility and sprite change and the badge stays where it was.
        // If no slot holds the weapon, it also stays in place but visible.
        if (_setSlot)
        {
            for (int i = 0; i < InventorySlots.Length; i++)
            {
                if (InventorySlots[i].ItemInstance == _weapon)
                {
                    EquippedBadgeTrf.position = InventorySlots[i].transform.position;
                    return;
                }
            }
        }
    }

    /// <summary>
    /// The running fade is killed first so it cannot overwrite the alpha set here. A negative index
    /// clears every highlight and hides the button glyph. Otherwise only the matching index is
    /// tinted white at 15% alpha, and an index past the array's end tints none.
    /// </summary>
    public void ShowQuickSlot(int _selected, bool _fade = false, bool _aiming = false)
    {
        DOTween.Kill(QuickSlotsAlpha);

        if (_selected < 0)
        {
            for (int i = 0; i < QuickSlotsUISelected.Length; i++)
            {
                QuickSlotsUISelected[i].color = Color.clear;
            }
            QuickSlotButton.HideGlyph();
        }
        else
        {
            Color selectedColor = Color.white;
            selectedColor.a = 0.15f;
            for (int i = 0; i < QuickSlotsUISelected.Length; i++)
            {
                QuickSlotsUISelected[i].color = i == _selected ? selectedColor : Color.clear;
            }
        }

        // Without a fade the bar shows at full alpha at once. With a fade it goes to half alpha if
        // the player is aiming or _aiming is passed, otherwise to full, over 0.25 s.
        if (!_fade)
        {
            QuickSlotsAlpha.alpha = 1;
            return;
        }

        QuickSlotsAlpha.DOFade(Scene.Player.Aiming || _aiming ? 0.5f : 1f, 0.25f).SetId(QuickSlotsAlpha).SetUpdate(true);
    }

    /// <summary>
    /// The target alpha is chosen at call time: 0.5 while aiming, unless _ignoreAiming is set,
    /// otherwise 0. The glyph check runs in OnStart, after the delay, so it reads the aiming state
    /// at that later moment. With _delay 1 while aiming, the bar starts dropping to 0.5 after one
    /// second and the highlights clear then.
    /// </summary>
    public void FadeQuickSlot(float _delay = 0, bool _ignoreAiming = false)
    {
        DOTween.Kill(QuickSlotsAlpha);
        QuickSlotsAlpha.DOFade(!_ignoreAiming && Scene.Player.Aiming ? 0.5f : 0f, 0.25f).SetId(QuickSlotsAlpha).SetDelay(_delay).SetUpdate(true).OnStart(() => UpdateQuickSlotGlyphs(_ignoreAiming));
    }

    /// <summary>
    /// Clears the slot highlights and hides the glyph only when aiming counts. Otherwise it leaves
    /// them as they are.
    /// </summary>
    private void UpdateQuickSlotGlyphs(bool _ignoreAiming = false)
    {
        if (!_ignoreAiming && Scene.Player.Aiming)
        {
            for (int i = 0; i < QuickSlotsUISelected.Length; i++)
            {
                QuickSlotsUISelected[i].color = Color.clear;
            }
            QuickSlotButton.HideGlyph();
        }
    }

    /// <summary>
    /// Stops any quick-slot fade and hides the bar instantly.
    /// </summary>
    public void KillQuickSlot()
    {
        DOTween.Kill(QuickSlotsAlpha);
        QuickSlotsAlpha.alpha = 0;
    }

    /// <summary>
    /// Frozen while StopInventory is set, so the cursor keeps its last place during a dissolve.
    /// Both selectors jump to the selected slot.
    /// </summary>
    private void UpdateSelector()
    {
        if (StopInventory)
            return;

        if (selectedInventorySlot != null)
        {
            Selector.transform.position = selectedInventorySlot.transform.position;
            Selector.enabled = true;
            CombineSelector.transform.position = selectedInventorySlot.transform.position;

            // The exchange cursor gets the combine sprite only when the slot holds an item, an
            // exchange is in progress, the outside item is set and ItemCombinations accepts the
            // pair. In every other case it reverts to its default sprite.
            if (!selectedInventorySlot.Empty && exchangingItem && externalCombiningInstance != null && ItemCombinations.CanBeCombined(selectedInventorySlot.ItemInstance.ItemData, externalCombiningInstance.ItemData))
                ExchangeSelector.overrideSprite = CombineExchangeSelectorSprite;
            else
                ExchangeSelector.overrideSprite = null;

            CombineSelector.enabled = true;
            // Restarts the tweens registered under ids 119 and 148 on every selection update, so
            // they replay from their start.
            DOTween.Restart(119);
            DOTween.Restart(148);
            return;
        }

        // With no slot selected, both selectors are hidden. ExchangeSelector's sprite is left as
        // it was.
        Selector.enabled = false;
        CombineSelector.enabled = false;
    }
}
