// Content: the player's inventory UI (slots, quick slots, sub-menu, examine, pickup prompt, files, map, notifications), wired to PlayerInventory as the prefab held it.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds the player's inventory UI. Each panel is a canvas or group on the HUD root, hidden or
/// transparent at first. The inspect model and the map are placed in front of the UI camera, and
/// every part is assigned to its PlayerInventory field.
/// </summary>
public static class InventoryUI
{
    /// <summary>
    /// The sprite is a blank one named after the given name, or null when no name is given. on sets
    /// whether the image starts enabled.
    /// </summary>
    static Image Img(string name, Transform p, string sprite = null, bool on = true)
    {
        var i = Kit.Ui(name, p).AddComponent<Image>();
        i.sprite = sprite != null ? Sprites.Blank(sprite) : null;
        i.enabled = on;
        return i;
    }

    /// <summary>
    /// The image is enabled but fully transparent. It can still be a raycast target, which is how
    /// the EventTrigger buttons placed on such images catch the pointer.
    /// </summary>
    static Image Clear(string name, Transform p) { var i = Img(name, p); i.color = Color.clear; return i; }

    /// <summary>
    /// The group takes input only when it is visible. An alpha of 0 leaves both interactable and
    /// blocksRaycasts false.
    /// </summary>
    static CanvasGroup Group(string name, Transform p, float alpha)
    {
        var g = Kit.Ui(name, p).AddComponent<CanvasGroup>();
        g.alpha = alpha;
        g.interactable = g.blocksRaycasts = alpha > 0;
        return g;
    }

    /// <summary>
    /// Adds a canvas and sets whether it starts enabled.
    /// </summary>
    static Canvas Cv(string name, Transform p, bool on)
    {
        var c = Kit.Ui(name, p).AddComponent<Canvas>();
        c.enabled = on;
        return c;
    }

    /// <summary>
    /// Sets the local x and y with z = 0 and returns the same component, so it can wrap a create
    /// call.
    /// </summary>
    static T At<T>(T c, float x, float y) where T : Component { c.transform.localPosition = new Vector3(x, y, 0); return c; }

    /// <summary>
    /// Returns the TMP text of a localized text and hands the LocalizedText back through l.
    /// </summary>
    static TextMeshProUGUI LText(string name, Transform p, string key, out LocalizedText l)
    {
        l = Kit.LText(name, p, key);
        return (TextMeshProUGUI)l.TextComponent;
    }

    /// <summary>
    /// Builds a ButtonGlyph with one key image and an action text, plus an InfoGlyph. Callers take
    /// the InfoGlyph.
    /// </summary>
    static ButtonGlyph Glyph(string name, Transform p)
    {
        var g = Kit.Ui(name, p).AddComponent<ButtonGlyph>();
        g.Glyphs = new[] { Img("Key", g.transform) };
        g.ActionText = Kit.Text("Action", g.transform);
        g.gameObject.AddComponent<InfoGlyph>();
        return g;
    }

    /// <summary>The player's inventory: its own HUD root with the PlayerInventory; also the player's lockpick and snap gun data and use animations.</summary>
    public static PlayerInventory Build(PlayerBehaviour p)
    {
        // A root-level canvas that holds the PlayerInventory. PlayerPrefab.Build normalizes it as
        // a separate root.
        var root = Kit.Ui("Inventory HUD", null);
        root.AddComponent<Canvas>();
        var inv = root.AddComponent<PlayerInventory>();
        // Uses p.UICamera, which PlayerPrefab.Build sets before calling this.
        Build(inv, root.transform, p.UICamera);
        p.LockpickData = ItemAssets.Lockpick;
        p.SnapGunData = ItemAssets.SnapGun;
        // The use states go into the shared player controller only once, even when Build runs
        // again.
        if (!PlayerPrefab.Controller.states.Exists(x => x.name == "UseMedkit")) ItemAssets.AddUseStates(PlayerPrefab.Controller);
        return inv;
    }

    /// <summary>
    /// Builds the inventory UI under the HUD root and wires it to the PlayerInventory. The 3D inspect model and the
    /// map sit in front of the UI camera (which must look down +z, unrotated): the map cells are picked by a ray from it.
    /// </summary>
    public static void Build(PlayerInventory inv, Transform hudRoot, Camera uiCamera)
    {
        // The placeholders that Kit.Blanks makes at the end go under this object.
        var unused = Kit.Go("Unused", inv.transform, false).transform;
        inv.ItemCombinations = ItemAssets.Combinations;
        // An empty light array, rather than null.
        inv.ModelInspectLights = new Light[0];

        // Inventory tab.
        inv.inventoryCanvas = Cv("Inventory", hudRoot, false);
        var root = inv.inventoryCanvas.transform;
        inv.CanvasGroupFade = root.gameObject.AddComponent<CanvasGroup>();
        inv.CanvasGroupFade.alpha = 0;
        inv.InventoryRoot = (RectTransform)Kit.Ui("Slots", root).transform;
        // Two positions for the slot grid.
        inv.InventoryRootPosition = new[] { -60f, -120f };
        // The grid is 272 wide, two 136 cells, and 952 high, seven 136 rows.
        var grid = inv.InventoryRoot.gameObject.AddComponent<GridLayoutGroup>();
        grid.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
        grid.cellSize = new Vector2(136, 136);
        inv.InventoryRoot.sizeDelta = new Vector2(272, 952);
        var slotRef = Slot("Slot", inv.InventoryRoot, inv.inventoryCanvas);
        // The slot template stays inactive. PlayerInventory keeps it as InventorySlotRef.
        slotRef.gameObject.SetActive(false);
        inv.InventorySlotRef = slotRef.gameObject;
        // The three cursors start hidden.
        inv.Selector = Img("SlotCursor", root, "Selector", false);
        inv.CombineSelector = Img("CombineCursor", root, "CombineSelector", false);
        inv.ExchangeSelector = Img("ExchangeCursor", root, "ExchangeSelector", false);
        inv.CombineExchangeSelectorSprite = Sprites.Blank("CombineExchangeSelector");
        inv.DualSelectorSpr = Sprites.Blank("DualSelector");
        inv.CombineDualSelectorSpr = Sprites.Blank("CombineDualSelector");
        inv.MovingItemGhost = Img("MovingItem", root, null, false);
        inv.MovingItemGhostTrf = inv.MovingItemGhost.transform;
        inv.EquippedBadgeImg = Img("EquippedBadge", root, "Equipped");
        inv.EquippedBadgeTrf = inv.EquippedBadgeImg.transform;
        // The equipped badge object starts inactive.
        inv.EquippedBadgeTrf.gameObject.SetActive(false);
        inv.DualEquippedSpr = Sprites.Blank("EquippedDual");
        inv.CombineHighlight = Img("CombineHighlight", root, "Highlight");
        // The combine highlight starts clear.
        inv.CombineHighlight.color = Color.clear;
        inv.CombineDualHighlightSpr = Sprites.Blank("HighlightDual");
        inv.InfoBack = Img("Info", root, "InfoBack", false);
        Kit.Set(inv, "specialInventorySupport", Img("InfoSupport", inv.InfoBack.transform, "InfoSupport"));
        inv.InfoBackSpriteSpecial = Sprites.Blank("InfoBackSpecial");
        // An empty key. The LocalizedText is written straight into its PlayerInventory field
        // through out.
        inv.InfoTitle = LText("Title", inv.InfoBack.transform, "", out inv.InfoTitleLocalizedText);
        inv.InfoDescription = LText("Description", inv.InfoBack.transform, "", out inv.InfoDescriptionLocalizedText);

        // Sub-menu: Use/Equip, Discard, Combine, Examine, turned with left/right.
        inv.SubMenuCanvasGroup = Group("SubMenu", root, 0);
        var sm = inv.SubMenuCanvasGroup.transform;
        inv.SubMenuTrf = sm;
        inv.SubMenuAnimator = sm.gameObject.AddComponent<Animator>();
        var smc = (RuntimeAnimatorController)Kit.Blank(typeof(RuntimeAnimatorController), "SubMenu", null);
        // States "Option1" to "Option4", each of length 0.2.
        for (int i = 1; i <= 4; i++) smc.AddState("Option" + i, 0.2f);
        inv.SubMenuAnimator.runtimeAnimatorController = smc;
        inv.SubMenuRaycaster = sm.gameObject.AddComponent<GraphicRaycaster>();
        inv.SubMenuTextBack = Img("OptionBack", sm, "OptionBack");
        inv.SubMenuOptionName = Kit.Text("Option", sm);
        inv.SubMenuEquip = Img("EquipIcon", sm, "Equip", false);
        inv.SubMenuUse = Img("UseIcon", sm, "Use", false);
        inv.SubMenuRightArrow = Img("RightArrow", sm, "ArrowRight");
        inv.SubMenuLeftArrow = Img("LeftArrow", sm, "ArrowLeft");
        inv.SubMenuProhibited = Img("Prohibited", sm, "Prohibited");
        // A reddish tint, but with alpha 0, so it starts invisible.
        inv.SubMenuProhibited.color = new Color(1, 0.3f, 0.3f, 0);
        // Transparent hit images. The EventTriggers added below them make them act as buttons.
        inv.SubMenuLeftBtnImg = Clear("LeftButton", sm);
        inv.SubMenuRightBtnImg = Clear("RightButton", sm);
        inv.SubMenuCenterBtnImg = Clear("CenterButton", sm);
        inv.SubMenuLeftBtn = inv.SubMenuLeftBtnImg.gameObject.AddComponent<EventTrigger>();
        inv.SubMenuRightBtn = inv.SubMenuRightBtnImg.gameObject.AddComponent<EventTrigger>();
        inv.SubMenuCenterBtn = inv.SubMenuCenterBtnImg.gameObject.AddComponent<EventTrigger>();

        // Examine: the item's name and description over the turning model, the open prompt for containers.
        inv.ExamineGroupFade = Group("Examine", root, 0);
        var ex = inv.ExamineGroupFade.transform;
        inv.ExamineItemName = Kit.Text("Name", ex);
        inv.ExamineItemDescription = Kit.Text("Description", ex);
        inv.FindingContainedItemSupport = Img("FoundBack", ex, "FoundBack", false);
        inv.FindingContainedItemMsg = Kit.Text("Found", ex);
        // The found message starts disabled, along with its backing image.
        inv.FindingContainedItemMsg.enabled = false;
        inv.ExamineInteractionButton = Group("OpenPrompt", ex, 0);
        inv.ExamineInteractionButtonTransform = inv.ExamineInteractionButton.transform;
        // The open prompt's text is localized from "Item_OpenPrompt".
        Kit.LText("Text", inv.ExamineInteractionButtonTransform, "Item_OpenPrompt");

        // Equipped perks, shown beside the grid.
        inv.PerksShowed = Group("Perks", root, 0);
        inv.PerksHidden = Group("PerksHidden", root, 0);
        inv.PerksDetails = Kit.Ui("PerksDetails", inv.PerksShowed.transform);
        inv.EquippedPerk1 = Perk("Perk1", inv.PerksShowed.transform);
        inv.EquippedPerk2 = Perk("Perk2", inv.PerksShowed.transform);
        inv.EquippedPerk3 = Perk("Perk3", inv.PerksShowed.transform);
        var ph = inv.PerksHidden.transform;
        // The hidden perks row holds only an icon, a tier image and a name for each perk.
        inv.EquippedPerk1Hidden = Kit.Ui("Perk1", ph);
        inv.EquippedPerk2Hidden = Kit.Ui("Perk2", ph);
        inv.EquippedPerk3Hidden = Kit.Ui("Perk3", ph);
        inv.EquippedPerk1SIcon = Img("Icon", inv.EquippedPerk1Hidden.transform);
        inv.EquippedPerk2SIcon = Img("Icon", inv.EquippedPerk2Hidden.transform);
        inv.EquippedPerk3SIcon = Img("Icon", inv.EquippedPerk3Hidden.transform);
        inv.EquippedPerk1STier = Img("Tier", inv.EquippedPerk1Hidden.transform);
        inv.EquippedPerk2STier = Img("Tier", inv.EquippedPerk2Hidden.transform);
        inv.EquippedPerk3STier = Img("Tier", inv.EquippedPerk3Hidden.transform);
        inv.EquippedPerk1SText = Kit.Text("Name", inv.EquippedPerk1Hidden.transform);
        inv.EquippedPerk2SText = Kit.Text("Name", inv.EquippedPerk2Hidden.transform);
        inv.EquippedPerk3SText = Kit.Text("Name", inv.EquippedPerk3Hidden.transform);

        // Tab headers (inventory tab), with the new-file alert.
        inv.StaticInventoryCanvas = Cv("InventoryTabs", hudRoot, false);
        // Only the "UI_Inventory" header gets a text here.
        Tabs(inv.StaticInventoryCanvas.transform, "UI_Inventory");
        inv.FileAlert1Img = Img("FileAlert", inv.StaticInventoryCanvas.transform, "NewFile", false);

        // The inspect model stands in front of the UI camera.
        inv.ModelInspectCanvas = Cv("ModelInspect", hudRoot, false);
        // The canvas uses the UI camera as its world camera.
        inv.ModelInspectCanvas.worldCamera = uiCamera;
        inv.ModelInspectCanvasRect = (RectTransform)inv.ModelInspectCanvas.transform;
        inv.InventoryModelCanvasGroup = inv.ModelInspectCanvas.gameObject.AddComponent<CanvasGroup>();
        inv.InventoryModelCanvasGroup.alpha = 0;
        // The anchor is 2 units ahead along the UI camera's forward axis. ModelOrigin sits under
        // ModelOriginY.
        var anchor = Kit.Go("InspectAnchor", uiCamera.transform).transform;
        anchor.localPosition = new Vector3(0, 0, 2);
        inv.ModelOriginY = Kit.Go("ModelOriginY", anchor).transform;
        inv.ModelOrigin = Kit.Go("ModelOrigin", inv.ModelOriginY).transform;
        inv.DissolveSound = Kit.Asset<MireZo.AudioObject>("Dissolve");

        // Pickup prompt: "Take this?" yes / no.
        inv.PickupCanvas = Cv("Pickup", hudRoot, false);
        var pk = inv.PickupCanvas.transform;
        inv.PickupGroupAlpha = pk.gameObject.AddComponent<CanvasGroup>();
        inv.PickupGroupAlpha.alpha = 0;
        // The item name is placed at y -120 and the question at -170. The Yes and No options sit
        // at x -100 and +100 on y -220.
        inv.PickupItemName = At(Kit.Text("ItemName", pk), 0, -120);
        inv.PickupText = At(Kit.Text("Question", pk), 0, -170);
        inv.PickupYesOption = (TextMeshProUGUI)Kit.LText("Text", At(Kit.Ui("Yes", pk).transform, -100, -220), "UI_Yes").TextComponent;
        inv.PickupNoOption = (TextMeshProUGUI)Kit.LText("Text", At(Kit.Ui("No", pk).transform, 100, -220), "UI_No").TextComponent;
        // No starts grey, at 0.5.
        inv.PickupNoOption.color = new Color(0.5f, 0.5f, 0.5f, 1);
        inv.PickupCursorImage = Img("PickupCursor", pk, "Cursor");
        inv.PickupCursor = (RectTransform)inv.PickupCursorImage.transform;

        // Both builders use hudRoot and the UI camera.
        BuildFiles(inv, hudRoot);
        BuildMap(inv, uiCamera);

        // Notifications (file collected, pouch used).
        inv.NotificationCanvas = Cv("Notification", hudRoot, true);
        inv.NotificationGroupFade = inv.NotificationCanvas.gameObject.AddComponent<CanvasGroup>();
        inv.NotificationGroupFade.alpha = 0;
        inv.NotificacionIcon = Img("Icon", inv.NotificationCanvas.transform);
        inv.NotificacionText = Kit.Text("Text", inv.NotificationCanvas.transform);
        // The icon sprites in order: file, item, pouch.
        inv.NotificationIcons = new[] { Sprites.Blank("NotifyFile"), Sprites.Blank("NotifyItem"), Sprites.Blank("NotifyPouch") };

        // HUD: quick slots 1-4 and the equipped weapon's slot; the aiming readout; the fear glow.
        inv.QuickSlotsAlpha = Group("QuickSlots", hudRoot, 0);
        var qs = inv.QuickSlotsAlpha.transform;
        var qsCanvas = qs.gameObject.AddComponent<Canvas>();
        // Five slots, the last being the equipped weapon. Only the four quick slots get Selected
        // and Using images, so those arrays have four entries.
        inv.QuickSlotsUI = new InventorySlot[5];
        inv.QuickSlotsUISelected = new Image[4];
        inv.QuickSlotsUIUsing = new Image[4];
        for (int i = 0; i < 5; i++)
        {
            // x = -300 + 150·i, giving -300, -150, 0, 150 and 300 for the five slots.
            var s = At(Slot(i < 4 ? "QuickSlot" + (i + 1) : "EquippedSlot", qs, qsCanvas), -300 + 150 * i, 0);
            inv.QuickSlotsUI[i] = s;
            // Index 4 is the equipped slot, which has no selected or using overlay.
            if (i == 4) continue;
            inv.QuickSlotsUISelected[i] = Img("Selected", s.transform, "QuickSlotSelected");
            inv.QuickSlotsUISelected[i].color = Color.clear;
            inv.QuickSlotsUIUsing[i] = Img("Using", s.transform, "QuickSlotUsing");
            inv.QuickSlotsUIUsing[i].type = Image.Type.Filled;
            // The using image is filled, starting at 0.
            inv.QuickSlotsUIUsing[i].fillAmount = 0;
        }
        inv.QuickSlotButton = Glyph("QuickSlotButton", qs).GetComponent<InfoGlyph>();
        inv.EquippedWeaponAlpha = Group("EquippedWeapon", hudRoot, 0);
        inv.EquipedWeaponUIIcon = Img("Icon", inv.EquippedWeaponAlpha.transform, "NoWeapon");
        inv.EquipedWeaponUIText = Kit.Text("Ammo", inv.EquippedWeaponAlpha.transform);
        inv.FearGlow = Img("FearGlow", hudRoot, "FearGlow", false);

        // Sprites and colours for map doors, locks and room markers.
        inv.MapDoorOpen = Sprites.Blank("MapDoorOpen");
        inv.MapDoorLocked = Sprites.Blank("MapDoorLocked");
        inv.MapTreeLockIcon = Sprites.Blank("MapTreeLock");
        inv.MapHourglassIcon = Sprites.Blank("MapHourglassLock");
        inv.MapPhoenixIcon = Sprites.Blank("MapPhoenixLock");
        inv.MapLockIcon = Sprites.Blank("MapLock");
        inv.MapRoomNormalIcon = Sprites.Blank("MapRoom");
        inv.MapRoomPlayerIcon = Sprites.Blank("MapRoomPlayer");
        inv.MapDefaultDoorColor = Color.white;
        inv.MapLockColor = new Color(0.6f, 0.6f, 0.6f, 1);
        inv.MapTreeDoorColor = new Color(0.4f, 0.8f, 0.4f, 1);
        inv.MapHourglassColor = new Color(0.9f, 0.8f, 0.3f, 1);
        inv.MapPhoenixColor = new Color(0.9f, 0.3f, 0.2f, 1);

        // Sounds and looks nothing reads back.
        Kit.Blanks(inv, unused, "CurrentPreviewFile", "pickableObject", "MarkedRoom", "PlayerMapRoom", "LastQuickSlot");
        Kit.Normalize(inv);
    }

    /// <summary>
    /// Makes a tabs container, and only the key equal to current gets a "Current" text. For
    /// example, "UI_Map" gives one text with the UI_Map key.
    /// </summary>
    static void Tabs(Transform p, string current)
    {
        var t = Kit.Ui("Tabs", p).transform;
        foreach (var key in new[] { "UI_Inventory", "UI_FilesTab", "UI_Map" })
            if (key == current) Kit.LText("Current", t, key);
    }

    /// <summary>
    /// Builds a slot with normal and wide variants for its frames, quantity texts, overlays and hit
    /// areas. The quick-slot groups start transparent.
    /// </summary>
    static InventorySlot Slot(string name, Transform parent, Canvas canvas)
    {
        var t = Kit.Ui(name, parent).transform;
        var s = t.gameObject.AddComponent<InventorySlot>();
        s.InventoryCanvas = canvas;
        s.SlotBase = new[] { Clear("Frame", t), Clear("FrameWide", t), Clear("FrameSpecial", t), Clear("FrameSpecialWide", t) };
        s.Icon = Img("Icon", t, "Empty");
        s.SlotQuantity = new[] { Kit.Text("Quantity", t), Kit.Text("QuantityWide", t) };
        s.SlotOverlay = new[] { Img("Overlay", t, "Overlay", false), Img("OverlayWide", t, "Overlay", false) };
        s.SlotCombineOverlay = new[] { Img("CombineOverlay", t, "CombineOverlay", false), Img("CombineOverlayWide", t, "CombineOverlay", false) };
        s.SlotMoveOverlay = new[] { Img("MoveOverlay", t, "MoveOverlay", false), Img("MoveOverlayWide", t, "MoveOverlay", false) };
        s.BlackOverlay = Img("Unavailable", t, "BlackOverlay", false);
        s.NewItem = Img("New", t, "New", false);
        s.ExtraSlot = Img("ExtraSlot", t, "ExtraSlot", false);
        s.TriggerImg = new[] { Clear("Hit", t), Clear("HitWide", t) };
        // Each transparent hit image carries its own EventTrigger, in the same normal/wide order.
        s.EventTrigger = new[] { s.TriggerImg[0].gameObject.AddComponent<EventTrigger>(), s.TriggerImg[1].gameObject.AddComponent<EventTrigger>() };
        s.ProhibitedCombination = Img("Prohibited", t, "Prohibited");
        s.ProhibitedCombination.color = Color.clear;
        s.QuickSlotGroup = Group("QuickSlot", t, 0);
        s.QuickSlotGlyph = Glyph("Glyph", s.QuickSlotGroup.transform).GetComponent<InfoGlyph>();
        // The quick-slot glyph image is the first image of the glyph's ButtonGlyph.
        s.QuickSlotGlyphImage = s.QuickSlotGlyph.GetComponent<ButtonGlyph>().Glyphs[0];
        s.QuickSlotInvalidColor = new Color(0.4f, 0.4f, 0.4f, 1);
        s.QuickSlotEmptyGroup = Group("QuickSlotEmpty", t, 0);
        s.QuickSlotEmptyGlyph = Glyph("Glyph", s.QuickSlotEmptyGroup.transform).GetComponent<InfoGlyph>();
        return s;
    }

    static PerkDescriptionItem Perk(string name, Transform p)
    {
        var d = Kit.Ui(name, p).AddComponent<PerkDescriptionItem>();
        var t = d.transform;
        d.Icon = Img("Icon", t);
        d.Tier = Img("Tier", t);
        d.Divider = Img("Divider", t, "Divider");
        d.Name = Kit.Text("Name", t);
        d.Description = Kit.Text("Description", t);
        d.Percentage = Kit.Text("Percentage", t);
        d.TierSprites = new Sprite[4];
        d.TierSpritesUpgrade = new Sprite[4];
        // Four tier sprites and four upgrade sprites, indexed from 0 to 3.
        for (int i = 0; i < 4; i++) { d.TierSprites[i] = Sprites.Blank("Tier" + i); d.TierSpritesUpgrade[i] = Sprites.Blank("TierUp" + i); }
        // The perk entry starts inactive.
        d.gameObject.SetActive(false);
        return d;
    }

    static void BuildFiles(PlayerInventory inv, Transform hudRoot)
    {
        // Builds the files canvas: tabs, the list with its small preview, and the expanded page.
        // The entry template is inactive.
        inv.FilesCanvas = Cv("Files", hudRoot, false);
        var root = inv.FilesCanvas.transform;
        inv.FilesGroupAlpha = root.gameObject.AddComponent<CanvasGroup>();
        inv.FilesGroupAlpha.alpha = 0;
        inv.FilesTabsGroupAlpha = Group("Tabs", root, 1);
        Tabs(inv.FilesTabsGroupAlpha.transform, "UI_FilesTab");
        inv.FileAlert2Img = Img("FileAlert", inv.FilesTabsGroupAlpha.transform, "NewFile", false);

        // The list and its small preview.
        inv.FilesSmallGroupAlpha = Group("List", root, 1);
        var small = inv.FilesSmallGroupAlpha.transform;
        inv.FilesGrid = (RectTransform)Kit.Ui("Entries", small).transform;
        // The list area is 400 by 1200.
        inv.FilesGrid.sizeDelta = new Vector2(400, 1200);
        inv.FilesGrid.gameObject.AddComponent<VerticalLayoutGroup>();
        // The entry template is inactive. Its size and parts are set here, and it is kept as
        // FilesItemRef.
        var entry = Kit.Ui("Entry", inv.FilesGrid, false).AddComponent<ItemFile>();
        ((RectTransform)entry.transform).sizeDelta = new Vector2(400, 112.76193f);
        entry.RectTrf = (RectTransform)entry.transform;
        entry.Selector = Img("EntryCursor", entry.transform, "FileSelector");
        entry.Selector.color = Color.clear;
        entry.Text = Kit.LText("Name", entry.transform, "");
        entry.EventTrigger = entry.gameObject.AddComponent<EventTrigger>();
        inv.FilesItemRef = entry.gameObject;
        // The mask points sit at y +700 and -700.
        inv.FilesMaskTopPoint = (RectTransform)At(Kit.Ui("MaskTop", small).transform, 0, 700);
        inv.FilesMaskBottomPoint = (RectTransform)At(Kit.Ui("MaskBottom", small).transform, 0, -700);
        inv.FilesEmptyText = Kit.LText("NoFiles", small, "UI_Empty").TextComponent as TextMeshProUGUI;
        inv.FilesEmptyText.enabled = false;
        inv.FilesItemsCountText = Kit.Text("Count", small);
        // An empty 4×4 texture shown when there is no preview.
        inv.EmptyFilePreview = new Texture2D(4, 4) { name = "NoFilePreview" };
        // Preview fills one set of fields for the small list. The second call fills the "Big" set
        // for the expanded page.
        Preview(small, out inv.FilesPreview, out inv.FilesDocumentTitleText, out inv.FilesDocumentText, out inv.filesPageLeftArrow, out inv.filesPageRightArrow,
            out inv.FilesPreviewPhotoMask, out inv.FilesPreviewPhotoMaskImg, out inv.FilesPreviewPhotoBorder, out inv.FilesPreviewPrefabParent, out inv.FilesPreviewCanvasGroup);

        // The expanded file, read page by page.
        inv.FilesBigGroupAlpha = Group("Expanded", root, 0);
        Preview(inv.FilesBigGroupAlpha.transform, out inv.FilesPreviewBig, out inv.FilesDocumentTitleTextBig, out inv.FilesDocumentTextBig, out inv.filesPageLeftArrowBig, out inv.filesPageRightArrowBig,
            out inv.FilesPreviewPhotoMaskBig, out inv.FilesPreviewPhotoMaskImgBig, out inv.FilesPreviewPhotoBorderBig, out inv.FilesPreviewPrefabParentBig, out inv.FilesPreviewCanvasGroupBig);
    }

    static void Preview(Transform p, out RawImage preview, out TextMeshProUGUI title, out TextMeshProUGUI text, out Image left, out Image right,
        out RectMask2D mask, out Image maskImg, out Image border, out Transform prefabParent, out CanvasGroup previewGroup)
    {
        // The picture's RectMask2D clips its children, the photo mask and the border. The document
        // parent and texts go directly under p, outside the page group, so that group's alpha does
        // not fade them.
        previewGroup = Group("Page", p, 1);
        preview = Kit.Ui("Picture", previewGroup.transform).AddComponent<RawImage>();
        mask = preview.gameObject.AddComponent<RectMask2D>();
        maskImg = Img("PhotoMask", preview.transform, "PhotoMask", false);
        border = Img("PhotoBorder", preview.transform, "PhotoBorder", false);
        prefabParent = Kit.Ui("Document", p).transform;
        title = Kit.Text("Title", p);
        text = Kit.Text("Text", p);
        left = Img("PreviousPage", p, "ArrowLeft", false);
        right = Img("NextPage", p, "ArrowRight", false);
    }

    static void BuildMap(PlayerInventory inv, Camera uiCamera)
    {
        // A camera-space canvas 5 units ahead of the UI camera, 100 canvas units to the world unit.
        inv.MapCanvas = Cv("Map", uiCamera.transform, false);
        var root = inv.MapCanvas.transform;
        // 5 units ahead at a scale of 0.01, so 100 canvas units make 1 world unit.
        root.localPosition = new Vector3(0, 0, 5);
        root.localScale = Vector3.one * 0.01f;
        inv.MapGroupAlpha = root.gameObject.AddComponent<CanvasGroup>();
        inv.MapGroupAlpha.alpha = 0;
        Tabs(root, "UI_Map");
        inv.MapScrollTrf = (RectTransform)Kit.Ui("Rooms", root).transform;
        inv.MapRoomSelectorTrf = (RectTransform)Kit.Ui("Center", root).transform;
        inv.MapRoomSelectorImg = Img("CenterCursor", inv.MapRoomSelectorTrf, "MapCenter");
        inv.MapRoomSelectorImg.color = Color.clear;
        inv.MapRoomSelectionImg = Img("SelectedRoom", root, "MapSelection");
        inv.MapRoomSelectionTrf = (RectTransform)inv.MapRoomSelectionImg.transform;
        inv.CompassArrowTrf = (RectTransform)Img("Compass", root, "Compass").transform;
        inv.RoomName = Kit.LText("RoomName", root, "");
        inv.AreaName = Kit.LText("Floor", root, "");
        inv.MapItemsRoot = Kit.Ui("RoomContents", root).transform;
        inv.MapPickupTemplate = MapIcon("Item", inv.MapItemsRoot, "MapItem");
        inv.MapPuzzleTemplate = MapIcon("PuzzlePiece", inv.MapItemsRoot, "MapPuzzlePiece");

        // The room cell is an inactive template on layer 20. Its 250×250×10 collider, at 0.01
        // scale, spans 2.5 world units for the pick ray.
        var cell = Kit.Ui("Room", inv.MapScrollTrf, false);
        cell.layer = 20;
        var box = cell.AddComponent<BoxCollider>();
        box.size = new Vector3(250, 250, 10);
        var m = cell.AddComponent<MapRoom>();
        m.EventTrg = cell.AddComponent<EventTrigger>();
        m.RoomSquare = Img("Square", cell.transform, "MapRoom");
        m.Interaction = Img("Puzzle", cell.transform, "MapPuzzle", false);
        m.Home = Img("Home", cell.transform, "MapHome", false);
        // Builds one door side: a child at (x, y) with door, connection, lock and stairs images,
        // all hidden.
        MapRoom.DoorConnection Door(string side, float x, float y)
        {
            var d = At(Kit.Ui(side, cell.transform).transform, x, y);
            return new MapRoom.DoorConnection
            {
                Door = Img("Door", d, "MapDoorOpen", false), Connection = Img("Connection", d, "MapConnection", false),
                LockedIcon = Img("Lock", d, "MapLock", false), StairIcon = Img("Stairs", d, "MapStairs", false),
            };
        }
        // ±125 is half the 250 cell, so each door sits on the edge it names.
        m.FrontDoor = Door("Front", 0, 125);
        m.BackDoor = Door("Back", 0, -125);
        m.RightDoor = Door("Right", 125, 0);
        m.LeftDoor = Door("Left", -125, 0);
        inv.MapRoomTemplate = m;
    }

    static MapItem MapIcon(string name, Transform p, string support)
    {
        // The map icon is an inactive template with a support image and an icon.
        var i = Kit.Ui(name, p, false).AddComponent<MapItem>();
        i.Support = Img("Support", i.transform, support);
        i.Icon = Img("Icon", i.transform);
        return i;
    }
}
