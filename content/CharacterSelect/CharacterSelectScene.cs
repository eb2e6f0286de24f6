// Content: build index 2 "CharacterSelect" - the character screen with the perk slots and the perk shop.
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class CharacterSelectScene
{
    /// <summary>
    /// This is white at zero alpha. It serves as every "default" (unselected) colour below, so
    /// unselected cursors and items stay invisible until the menu switches them to the white
    /// selected colour.
    /// </summary>
    static readonly Color Clear = new Color(1, 1, 1, 0);

    public static void Build()
    {
        var cam = Kit.Go("Main Camera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        // This object is empty here. The menu only receives its transform as CharacterTrf.
        var model = Kit.Go("CharacterModel");

        // A null parent makes the canvas a root object of the scene.
        var canvas = Kit.Ui("CharacterSelectMenu", null);
        canvas.AddComponent<Canvas>();
        var raycaster = canvas.AddComponent<GraphicRaycaster>();
        var menu = canvas.AddComponent<CharacterSelectMenu>();
        var c = canvas.transform;
        menu.Raycaster = raycaster;
        menu.CharacterTrf = model.transform;
        menu.MenuScene = new SceneReference { ScenePath = "Assets/Scenes/MainMenu.unity" };
        menu.GameScene = new SceneReference { ScenePath = "Assets/Scenes/Generator.unity" };

        var character = Kit.Ui("Character", c);
        character.transform.localPosition = new Vector3(0, -250, 0);
        menu.CharacterCursor = Img("CharacterCursor", character.transform);
        // Reading Assets.DemoCharacterData here builds and caches the demo character if nothing
        // has read it yet. Its FullName is then handed to LText as the text's key.
        Kit.LText("Text", character.transform, Assets.DemoCharacterData.FullName);

        var coins = Kit.Ui("Coins", c);
        coins.transform.localPosition = new Vector3(350, 250, 0);
        Kit.LText("Label", coins.transform, "UI_Coins");
        menu.CoinsTxt = Kit.Text("Amount", coins.transform);

        // Equipped perks: the personal one and the three slots, then the slot list with Ready.
        menu.PerkSlotsMenu = Group("PerkSlots", c);
        var e = menu.Equip;
        // The four descriptions stack down the left side at x -300 and y 150, 100, 50 and 0. The
        // personal perk passes slot false, so its icon stays hidden and it gets no "free slot"
        // text.
        e.PersonalPerk = Description("PersonalPerk", menu.PerkSlotsMenu.transform, 150, false);
        e.CustomPerk1 = Description("Slot1", menu.PerkSlotsMenu.transform, 100, true);
        e.CustomPerk2 = Description("Slot2", menu.PerkSlotsMenu.transform, 50, true);
        e.CustomPerk3 = Description("Slot3", menu.PerkSlotsMenu.transform, 0, true);
        menu.PerkSelectMenu = Group("PerkSelect", c);
        var ps = menu.PerkSelectMenu.transform;
        // Cursor indices 0 to 2 belong to the three custom slots and 3 to Ready; these are the
        // indices SelectEquipItem and ChooseEquipItem receive. Each cursor copies its slot's world
        // position once, so it has to come after Description has placed the slot.
        e.Perk1Cursor = SlotCursor(menu, "Perk1Cursor", ps, e.CustomPerk1.transform, 0);
        e.Perk2Cursor = SlotCursor(menu, "Perk2Cursor", ps, e.CustomPerk2.transform, 1);
        e.Perk3Cursor = SlotCursor(menu, "Perk3Cursor", ps, e.CustomPerk3.transform, 2);
        var ready = Kit.Ui("Ready", ps);
        ready.transform.localPosition = new Vector3(-300, -50, 0);
        // The Ready cursor is its own holder's child and takes the holder's own position, set just
        // above.
        e.ReadyCursor = SlotCursor(menu, "ReadyCursor", ready.transform, ready.transform, 3);
        e.ReadyTxt = Kit.LText("Text", ready.transform, "UI_Ready").TextComponent;
        e.PerkSelectedColor = Color.white;
        e.PerkDefaultColor = Clear;
        e.ReadySelectedColor = Color.white;
        e.ReadyDefaultColor = Clear;
        e.RegularFont = Kit.Asset<TMP_FontAsset>("Regular");
        e.BoldFont = Kit.Asset<TMP_FontAsset>("Bold");

        // The shop: equip / upgrade / buy tabs, the perk grid (one template copied per perk) and the preview.
        menu.PerksUpgradeMenu = Group("PerkShop", c);
        var shop = menu.Shop;
        var sh = menu.PerksUpgradeMenu.transform;
        // Tab 0 is equip, 1 upgrade and 2 buy. The two arrays sized 3 below, the loop bound and
        // these keys all have to agree.
        string[] tabKeys = { "UI_PerksEquip", "UI_PerksUpgrade", "UI_PerksBuy" };
        shop.TabTrfs = new Transform[3];
        shop.TabsTxt = new TextMeshProUGUI[3];
        for (int i = 0; i < 3; i++)
        {
            // The loop variable is copied because a C# for-loop variable is shared by all
            // iterations. Without the copy, every tab's lambdas would see i after the loop, which
            // is 3.
            int tab = i;
            var t = Kit.Ui("Tab" + i, sh);
            // The tabs sit in a row at y 200, at x 100, 200 and 300.
            t.transform.localPosition = new Vector3(100 + 100 * i, 200, 0);
            shop.TabTrfs[i] = t.transform;
            shop.TabsTxt[i] = Kit.LText("Text", t.transform, tabKeys[i]).TextComponent;
            Trigger(t, EventTriggerType.PointerEnter, _ => menu.PlayTabSelectorSnd(tab));
            Trigger(t, EventTriggerType.PointerClick, _ => menu.ChangeShopTab(tab));
        }
        shop.TabCursor = Img("TabCursor", Kit.Ui("TabCursorHolder", sh).transform);
        shop.TabCursor.color = Color.white;
        var grid = Kit.Ui("Items", sh).AddComponent<GridLayoutGroup>();
        grid.transform.localPosition = new Vector3(200, 100, 0);
        grid.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
        // The grid has two columns of 150×60 cells, so perks 0 and 1 fill the first row, 2 and 3
        // the second, and so on.
        grid.constraintCount = 2;
        grid.cellSize = new Vector2(150, 60);
        shop.PerkItemTemplate = ShopItem(grid.transform);
        // The item list starts as an empty array rather than null.
        shop.PerksItems = new PerkShopItem[0];
        shop.ItemSelectedColor = Color.white;
        shop.ItemDefaultColor = Clear;
        // The y of -150 given here is replaced on the next line, which moves the preview to (200,
        // -150). Its icon is then switched on, even though it was built with slot false.
        shop.PerksPreview = Description("Preview", sh, -150, false);
        shop.PerksPreview.transform.localPosition = new Vector3(200, -150, 0);
        shop.PerksPreview.Icon.enabled = true;
        shop.PerksPreviewGO = shop.PerksPreview.gameObject;
        shop.NoAvailablePerksEquip = Kit.LText("NoPerksEquip", sh, "UI_NoPerksEquip").TextComponent;
        shop.NoAvailablePerksUpgrade = Kit.LText("NoPerksUpgrade", sh, "UI_NoPerksUpgrade").TextComponent;
        shop.NoAvailablePerksBuy = Kit.LText("NoPerksBuy", sh, "UI_NoPerksBuy").TextComponent;

        Kit.Blanks(menu, Kit.Ui("Audio", c).transform);
        // Normalization runs once, after every child of the canvas has been created and wired.
        Kit.NormalizeAll(canvas);
    }

    /// <summary>
    /// Every group starts at alpha 0, which hides it until the menu raises its alpha.
    /// </summary>
    static CanvasGroup Group(string name, Transform parent)
    {
        var g = Kit.Ui(name, parent).AddComponent<CanvasGroup>();
        g.alpha = 0;
        return g;
    }

    /// <summary>
    /// Each image gets a blank sprite named after its object and the clear colour, so it is
    /// invisible until a selected colour is applied.
    /// </summary>
    static Image Img(string name, Transform parent)
    {
        var i = Kit.Ui(name, parent).AddComponent<Image>();
        i.sprite = Sprites.Blank(name);
        i.color = Clear;
        return i;
    }

    /// <summary>
    /// Each call appends one entry for the given event type. Hover and click on the same object
    /// therefore end up as two entries in that object's EventTrigger.
    /// </summary>
    static void Trigger(GameObject go, EventTriggerType type, UnityEngine.Events.UnityAction<BaseEventData> a)
    {
        var t = go.GetComponent<EventTrigger>() ?? go.AddComponent<EventTrigger>();
        var entry = new EventTrigger.Entry { eventID = type };
        entry.callback.AddListener(a);
        t.triggers.Add(entry);
    }

    // A slot's cursor sits on the slot; pointing at it selects the slot, clicking opens it.
    static Image SlotCursor(CharacterSelectMenu menu, string name, Transform parent, Transform slot, int index)
    {
        var cursor = Img(name, parent);
        cursor.transform.position = slot.position;
        Trigger(cursor.gameObject, EventTriggerType.PointerEnter, _ => menu.SelectEquipItem(index));
        Trigger(cursor.gameObject, EventTriggerType.PointerClick, _ => menu.ChooseEquipItem(index));
        return cursor;
    }

    /// <summary>
    /// This returns five blank sprites named name0 to name4; for example, "Tier" gives "Tier0"
    /// through "Tier4".
    /// </summary>
    static Sprite[] Tiers(string name)
    {
        var s = new Sprite[5];
        for (int i = 0; i < s.Length; i++) s[i] = Sprites.Blank(name + i);
        return s;
    }

    /// <summary>
    /// With slot true the icon is shown and a localized "UI_FreeSlot" text is added next to the
    /// hidden name. Whichever way slot is set, the name, description, tier and divider start
    /// disabled and the percentage object inactive.
    /// </summary>
    static PerkDescriptionItem Description(string name, Transform parent, float y, bool slot)
    {
        var go = Kit.Ui(name, parent);
        go.transform.localPosition = new Vector3(-300, y, 0);
        var d = go.AddComponent<PerkDescriptionItem>();
        d.TierSprites = Tiers("Tier");
        d.TierSpritesUpgrade = Tiers("TierUp");
        d.Icon = Kit.Ui("Icon", go.transform).AddComponent<Image>();
        d.Icon.sprite = Sprites.Blank("PerkSlot");
        d.Icon.enabled = slot;
        d.Tier = Kit.Ui("Tier", go.transform).AddComponent<Image>();
        d.Divider = Kit.Ui("Divider", go.transform).AddComponent<Image>();
        d.Divider.sprite = Sprites.Blank("Divider");
        d.Name = Kit.Text("Text", go.transform);
        d.Name.enabled = false;
        if (slot) d.NameEquip = Kit.LText("Text", go.transform, "UI_FreeSlot").TextComponent;
        d.Description = Kit.Text("Description", go.transform);
        d.Description.enabled = false;
        d.Percentage = Kit.Text("Percentage", go.transform);
        d.Percentage.gameObject.SetActive(false);
        d.Tier.enabled = d.Divider.enabled = false;
        return d;
    }

    /// <summary>
    /// There is one template item for the grid. Pointer enter and click are forwarded to the item's
    /// own MouseOver and MouseClick.
    /// </summary>
    static PerkShopItem ShopItem(Transform parent)
    {
        var go = Kit.Ui("PerkItem", parent, false);
        var p = go.AddComponent<PerkShopItem>();
        p.TierSprites = Tiers("Tier");
        p.TierSpritesUpgrade = Tiers("TierUp");
        p.Cursor = Img("Cursor", go.transform);
        p.Icon = Kit.Ui("Icon", go.transform).AddComponent<Image>();
        p.Tier = Kit.Ui("Tier", go.transform).AddComponent<Image>();
        p.Coin = Kit.Ui("Coin", go.transform).AddComponent<Image>();
        p.Coin.sprite = Sprites.Blank("Coin");
        p.Name = Kit.Text("Text", go.transform);
        p.TierTxt = Kit.Text("TierTxt", go.transform);
        p.Price = Kit.Text("Price", go.transform);
        Trigger(go, EventTriggerType.PointerEnter, _ => p.MouseOver());
        Trigger(go, EventTriggerType.PointerClick, _ => p.MouseClick());
        return p;
    }
}
