// Content: the GameMenu canvas of the Init scene (main/pause options, options tabs, confirmation and keybinding
// dialogs, tips browser), wired as the editor would have wired it. Looks are blank placeholders.
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using P = InputManager.PlayerAction;

public static class MenuBuilder
{
    /// <summary>
    /// Builds the skeleton shared by every menu row: a UI object at height y, a text child whose
    /// LocalizedText points back at that text and uses NameKey, an EventTrigger for pointer input,
    /// and OnSelect. The result is typed as MenuOption, so Selector, Slider and Key cast it back to
    /// the T they asked for. The cast holds because the component added is exactly T.
    /// </summary>
    static MenuOption Option<T>(string name, Transform parent, string key, float y) where T : MenuOption
    {
        var go = Kit.Ui(name, parent);
        go.transform.localPosition = new Vector3(0, y, 0);
        var o = go.AddComponent<T>();
        o.NameKey = key;
        o.Text = Kit.Text("Text", go.transform);
        o.LocalizedTxt = o.Text.gameObject.AddComponent<LocalizedText>();
        o.LocalizedTxt.TextComponent = o.Text;
        o.EvtTrigger = go.AddComponent<EventTrigger>();
        o.Trf = go.transform;
        o.ChangeTextColorOnSelection = true;
        // A fresh UnityEvent is set so that Build can attach listeners to OnSelect as soon as the
        // row exists.
        o.OnSelect = new UnityEngine.Events.UnityEvent();
        return o;
    }

    static MenuSelectorParameter Selector(Transform tab, int id, string key, float y, params string[] values)
    {
        var s = (MenuSelectorParameter)Option<MenuSelectorParameter>("Selector" + id, tab, key, y);
        s.ParameterID = id;
        s.ValueKeys = values;
        // The value label starts on the first value key. When no values are given it starts on an
        // empty key, as with the resolution selector, which Build also switches to UseKeys false.
        s.OptionName = Kit.LText("Value", s.transform, values.Length > 0 ? values[0] : "");
        // Both arrow buttons are plain Buttons with no listeners added here.
        s.RightButton = Kit.Ui("Right", s.transform).AddComponent<Button>();
        s.LeftButton = Kit.Ui("Left", s.transform).AddComponent<Button>();
        return s;
    }

    static MenuSliderParameter Slider(Transform tab, int id, string key, float y, float min, float max)
    {
        var s = (MenuSliderParameter)Option<MenuSliderParameter>("Slider" + id, tab, key, y);
        s.ParameterID = id;
        s.Slider = Kit.Ui("Slider", s.transform).AddComponent<UnityEngine.UI.Slider>();
        // The UI slider always runs over 21 whole steps, 0 to 20, whatever the setting. The range
        // passed in is kept in SliderValues instead: 0 to 1 for volume and 0.25 to 1.75 for camera
        // sensitivity.
        s.Slider.minValue = 0; s.Slider.maxValue = 20; s.Slider.wholeNumbers = true;
        s.SliderValues = new Vector2(min, max);
        return s;
    }

    // A keybinding row shows the key bound to its action through a keyboard-only glyph.
    static MenuKeybindingParameter Key(Transform tab, string key, int action, int axis, InputManager.PlayerAction glyph, float y)
    {
        var k = (MenuKeybindingParameter)Option<MenuKeybindingParameter>("Key_" + key, tab, key, y);
        // ActionID is the input action number, and Axis picks a direction for axis actions. In
        // Build's table, forward is action 1 with axis 1 and back is action 1 with axis -1, while
        // button actions use axis 0.
        k.ActionID = action;
        k.Axis = axis;
        var g = Kit.Ui("Key", k.transform);
        var bg = g.AddComponent<ButtonGlyph>();
        bg.OnlyKeyboard = true;
        bg.Glyphs = new[] { Kit.Ui("Glyph", g.transform).AddComponent<Image>() };
        bg.ActionText = Kit.Text("ActionText", g.transform);
        // Kit.Set assigns the InfoGlyph's field named infoButton: an InfoButton carrying only the
        // row's action as named for the gamepad.
        Kit.Set(g.AddComponent<InfoGlyph>(), "infoButton", new InputManager.InfoButton { actionGlyph = glyph });
        return k;
    }

    static CanvasGroup Group(string name, Transform parent)
    {
        var g = Kit.Ui(name, parent).AddComponent<CanvasGroup>();
        // Groups start at alpha 0, so nothing built inside one is visible until its alpha is
        // raised.
        g.alpha = 0;
        return g;
    }

    /// <summary>
    /// Creates the GameMenu canvas under managers and fills the references GameMenu holds: the main
    /// and pause option lists, four option tabs with their parameters, the confirmation and
    /// keybinding dialogs, the tips browser, and the fade and credits elements. Each section hangs
    /// off its own CanvasGroup or canvas child, and the finished component is returned.
    /// </summary>
    public static GameMenu Build(Transform managers)
    {
        var canvas = Kit.Ui("GameMenu", managers);
        canvas.AddComponent<Canvas>();
        var menu = canvas.AddComponent<GameMenu>();
        menu.Raycaster = canvas.AddComponent<GraphicRaycaster>();
        menu.AudioMixer = Kit.Blank(typeof(UnityEngine.Audio.AudioMixer), "Mixer", null) as UnityEngine.Audio.AudioMixer;
        menu.RegularFont = Kit.Asset<TMP_FontAsset>("Regular");
        menu.BoldFont = Kit.Asset<TMP_FontAsset>("Bold");

        // Main and pause options.
        menu.MenuGroup = Group("MenuGroup", canvas.transform);
        var mg = menu.MenuGroup.transform;
        menu.MainOptionsCursorImg = Kit.Ui("MainOptionsCursor", mg).AddComponent<Image>();
        menu.MainOptionsCursorTrf = menu.MainOptionsCursorImg.transform;
        // Main options sit 60 units apart, from about 199 down to 19.
        var play = Option<MenuOption>("Play", mg, "UI_Play", 198.9932f);
        var options = Option<MenuOption>("Options", mg, "UI_Options", 138.9932f);
        var tips = Option<MenuOption>("Tips", mg, "UI_Tips", 78.9932f);
        var exit = Option<MenuOption>("Exit", mg, "UI_Exit", 18.9932f);
        // UnityEvent listeners run in the order they were added. Play therefore first closes the
        // menu through MasterManager.Menu, then asks the loading screen for scene 2.
        play.OnSelect.AddListener(() => MasterManager.Menu.ToggleMenu(false));
        play.OnSelect.AddListener(() => MasterManager.LoadingScreen.LoadScene(2, true));
        options.OnSelect.AddListener(menu.OpenOptionMenu);
        tips.OnSelect.AddListener(() => menu.ShowTips(true));
        exit.OnSelect.AddListener(menu.ExitMenu);
        menu.MenuOptions = new[] { play, options, tips, exit };
        // The pause-time set mirrors the main set slot for slot, in the same group and at the same
        // heights. Resume only closes this menu, and the last entry uses the exit-to-menu text.
        // Both sets call the same OpenOptionMenu, ShowTips and ExitMenu.
        var resume = Option<MenuOption>("Resume", mg, "UI_Resume", 198.9932f);
        var options2 = Option<MenuOption>("InGameOptions", mg, "UI_Options", 138.9932f);
        var tips2 = Option<MenuOption>("InGameTips", mg, "UI_Tips", 78.9932f);
        var exit2 = Option<MenuOption>("ExitToMenu", mg, "UI_ExitToMenu", 18.9932f);
        resume.OnSelect.AddListener(() => menu.ToggleMenu(false));
        options2.OnSelect.AddListener(menu.OpenOptionMenu);
        tips2.OnSelect.AddListener(() => menu.ShowTips(true));
        exit2.OnSelect.AddListener(menu.ExitMenu);
        menu.InGameOptions = new[] { resume, options2, tips2, exit2 };
        menu.TotalRunsTimeTxt = Kit.Text("TotalRunsTime", mg);
        menu.TriesTxt = Kit.Text("Tries", mg);
        // The watermark shows "v" followed by Application.version.
        menu.VersionWatermark = Kit.Text("Version", mg, "v" + Application.version);

        // Options tabs.
        menu.OptionsCanvas = Group("Options", canvas.transform);
        var oc = menu.OptionsCanvas.transform;
        menu.OptionTabsCursorImg = Kit.Ui("OptionTabsCursor", oc).AddComponent<Image>();
        menu.OptionTabsCursorTrf = menu.OptionTabsCursorImg.transform;
        menu.ParameterCursorImg = Kit.Ui("ParameterCursor", oc).AddComponent<Image>();
        menu.ParameterCursorTrf = menu.ParameterCursorImg.transform;
        menu.ParameterCursorGridImg = Kit.Ui("ParameterCursorGrid", oc).AddComponent<Image>();
        menu.ParameterCursorGridTrf = menu.ParameterCursorGridImg.transform;
        // UI_On comes before UI_Off, so index 0 of every on/off selector is the On value.
        string[] onOff = { "UI_On", "UI_Off" };
        // Each OptionTab element is filled in place with a header row and a CanvasGroup that
        // parents that tab's parameters.
        var tabs = new GameMenu.OptionTab[4];
        string[] tabKeys = { "UI_Game", "UI_Graphics", "UI_Controls", "UI_Keybindings" };
        var tabTrf = new Transform[4];
        for (int t = 0; t < 4; t++)
        {
            tabs[t].Tab = Option<MenuOption>("Tab" + t, oc, tabKeys[t], 300);
            // Headers are spaced 200 apart along one row at y 300: tab 0 at x -300, then -100, 100
            // and 300. This replaces the position Option gave the header.
            tabs[t].Tab.transform.localPosition = new Vector3(-300 + 200 * t, 300, 0);
            tabs[t].TabCanvas = Group("TabCanvas" + t, oc);
            tabTrf[t] = tabs[t].TabCanvas.transform;
        }
        // sel and sld are indexed by ParameterID, with each selector stored in the slot matching
        // the id it was built with. So SelectorParameters[id] is the selector with that id, and
        // all 15 slots, 0 to 14, are filled across the first three tabs.
        var sel = new MenuSelectorParameter[15];
        var sld = new MenuSliderParameter[2];
        sld[0] = Slider(tabTrf[0], 0, "UI_Volume", 200, 0, 1);
        sel[9] = Selector(tabTrf[0], 9, "UI_Language", 150, "%English", "%Español");
        sel[10] = Selector(tabTrf[0], 10, "UI_ShowTips", 100, "UI_TipsOnce", "UI_TipsSession", "UI_TipsNever");
        sel[12] = Selector(tabTrf[0], 12, "UI_ShowDodgeButton", 50, onOff);
        sel[14] = Selector(tabTrf[0], 14, "UI_ShowTackleCooldown", 0, onOff);
        sel[11] = Selector(tabTrf[0], 11, "UI_QuickStart", -50, onOff);
        // Each tab's Parameters list follows its rows from the top down, 50 units apart from y
        // 200, while the ids in it are out of order. For example, the game tab reads volume,
        // language, tips, dodge button, tackle cooldown and quick start.
        tabs[0].Parameters = new MenuOptionParameter[] { sld[0], sel[9], sel[10], sel[12], sel[14], sel[11] };
        // The resolution selector gets no value keys, so its label starts empty, and UseKeys is
        // turned off for it.
        sel[0] = Selector(tabTrf[1], 0, "UI_Resolution", 200);
        sel[0].UseKeys = false;
        sel[1] = Selector(tabTrf[1], 1, "UI_Windowed", 150, onOff);
        sel[2] = Selector(tabTrf[1], 2, "UI_VSync", 100, onOff);
        sel[3] = Selector(tabTrf[1], 3, "UI_HighQuality", 50, onOff);
        tabs[1].Parameters = new MenuOptionParameter[] { sel[0], sel[1], sel[2], sel[3] };
        sel[4] = Selector(tabTrf[2], 4, "UI_AlwaysRun", 200, onOff);
        sel[5] = Selector(tabTrf[2], 5, "UI_HoldToRun", 150, onOff);
        sel[6] = Selector(tabTrf[2], 6, "UI_HoldToAim", 100, onOff);
        sel[7] = Selector(tabTrf[2], 7, "UI_Vibration", 50, onOff);
        sel[8] = Selector(tabTrf[2], 8, "UI_Glyphs", 0, "UI_GlyphsXbox", "UI_GlyphsPS");
        sld[1] = Slider(tabTrf[2], 1, "UI_CameraSensitivity", -50, 0.25f, 1.75f);
        sel[13] = Selector(tabTrf[2], 13, "UI_AutoReload", -100, onOff);
        tabs[2].Parameters = new MenuOptionParameter[] { sel[4], sel[5], sel[6], sel[7], sel[8], sld[1], sel[13] };
        (string key, int action, int axis, InputManager.PlayerAction glyph)[] keys =
        {
            ("UI_Forward", 1, 1, P.MovementUp_LeftStickY), ("UI_Back_Key", 1, -1, P.MovementDown_LeftStickY),
            ("UI_Left", 0, -1, P.MovementLeft_LeftStickX), ("UI_Right", 0, 1, P.MovementRight_LeftStickX), ("UI_Run", 3, 0, P.Run_RB),
            ("UI_Interact", 2, 0, P.Interact_A), ("UI_Dodge", 35, 0, P.Dodge_B), ("UI_Aim", 8, 0, P.Aim_LT), ("UI_Attack", 9, 0, P.Attack_RT),
            ("UI_ChangeTarget", 10, 0, P.ChangeTarget_RB), ("UI_Reload", 11, 0, P.Reload_X), ("UI_Inventory", 13, 0, P.Inventory_Y),
            ("UI_Map", 14, 0, P.Map_LB), ("UI_Pause", 15, 0, P.Pause_Start), ("UI_ResetCamera", 34, 0, P.ResetCamera_LS),
            ("UI_QuickSlot1", 36, 0, P.QuickSlot1_DPadLeft), ("UI_QuickSlot2", 37, 0, P.QuickSlot2_DPadUp),
            ("UI_QuickSlot3", 38, 0, P.QuickSlot3_DPadRight), ("UI_QuickSlot4", 39, 0, P.QuickSlot4_DPadDown),
        };
        // One row is built per table entry, each 25 units below the last. The 19 entries run from
        // y 200 down to 200 - 25 * 18 = -250.
        tabs[3].Parameters = new MenuOptionParameter[keys.Length];
        for (int i = 0; i < keys.Length; i++)
            tabs[3].Parameters[i] = Key(tabTrf[3], keys[i].key, keys[i].action, keys[i].axis, keys[i].glyph, 200 - 25 * i);
        menu.OptionTabs = tabs;
        menu.SelectorParameters = sel;
        menu.SliderParameters = sld;
        // QuickStartInfo sits on the game tab and GamepadImg on the controls tab.
        menu.QuickStartInfo = Kit.LText("QuickStartInfo", tabTrf[0], "UI_QuickStartInfo").TextComponent;
        menu.GamepadImg = Kit.Ui("GamepadImg", tabTrf[2]).AddComponent<Image>();

        // Confirmation and keybinding dialogs.
        menu.ConfirmationMsgGroup = Group("ConfirmationMsg", canvas.transform);
        var cm = menu.ConfirmationMsgGroup.transform;
        menu.ConfirmationMsgTitle = Kit.Text("Title", cm);
        menu.ConfirmationMsgDescription = Kit.Text("Description", cm);
        menu.ConfirmationMsgYesTrf = Kit.Ui("Yes", cm).transform;
        // Yes sits 100 left of the dialog's centre and No 100 right, both 100 below it. Each is
        // driven by an EventTrigger rather than a Button.
        menu.ConfirmationMsgYesTrf.localPosition = new Vector3(-100, -100, 0);
        menu.ConfirmationMsgYesBtn = menu.ConfirmationMsgYesTrf.gameObject.AddComponent<EventTrigger>();
        menu.ConfirmationMsgYesTxt = Kit.LText("Text", menu.ConfirmationMsgYesTrf, "UI_Yes").TextComponent;
        menu.ConfirmationMsgNoTrf = Kit.Ui("No", cm).transform;
        menu.ConfirmationMsgNoTrf.localPosition = new Vector3(100, -100, 0);
        menu.ConfirmationMsgNoBtn = menu.ConfirmationMsgNoTrf.gameObject.AddComponent<EventTrigger>();
        menu.ConfirmationMsgNoTxt = Kit.LText("Text", menu.ConfirmationMsgNoTrf, "UI_No").TextComponent;
        menu.ConfirmationMsgCursorImg = Kit.Ui("ConfirmationCursor", cm).AddComponent<Image>();
        menu.ConfirmationMsgCursorTrf = menu.ConfirmationMsgCursorImg.transform;
        menu.KeybindingMsgGroup = Group("KeybindingMsg", canvas.transform);
        menu.KeybindingMsgDescription = Kit.Text("Description", menu.KeybindingMsgGroup.transform);

        // Tips browser: one list entry that InitializeFiles copies.
        menu.FilesCanvas = Kit.Ui("Tips", canvas.transform).AddComponent<Canvas>();
        // The tips canvas starts both disabled and fully transparent.
        menu.FilesCanvas.enabled = false;
        menu.FilesGroupAlpha = menu.FilesCanvas.gameObject.AddComponent<CanvasGroup>();
        menu.FilesGroupAlpha.alpha = 0;
        var ft = menu.FilesCanvas.transform;
        menu.FilesGrid = (RectTransform)Kit.Ui("Grid", ft).transform;
        var item = Kit.Ui("TipItem", menu.FilesGrid);
        var file = item.AddComponent<ItemFile>();
        file.RectTrf = (RectTransform)item.transform;
        file.Selector = Kit.Ui("Selector", item.transform).AddComponent<Image>();
        file.Text = Kit.LText("Text", item.transform, "");
        file.EventTrigger = item.AddComponent<EventTrigger>();
        // The template entry is deactivated so it never shows as a tip itself. FilesItemRef keeps
        // it as the source that is copied.
        item.SetActive(false);
        menu.FilesItemRef = item;
        menu.FilesMaskTopPoint = (RectTransform)Kit.Ui("MaskTop", ft).transform;
        menu.FilesMaskBottomPoint = (RectTransform)Kit.Ui("MaskBottom", ft).transform;
        menu.PreviewImg = Kit.Ui("PreviewImg", ft).AddComponent<Image>();
        menu.ButtonsBackImg = Kit.Ui("ButtonsBackImg", ft).AddComponent<Image>();
        menu.Title = Kit.LText("Title", ft, "");
        menu.Content = Kit.LText("Content", ft, "");
        menu.Pages = Kit.Text("Pages", ft);
        menu.FilesItemsCountText = Kit.Text("Count", ft);
        menu.TipRightArrow = Kit.Ui("RightArrow", ft).AddComponent<Image>();
        menu.TipLeftArrow = Kit.Ui("LeftArrow", ft).AddComponent<Image>();
        menu.ButtonsAlphaGroup = Kit.Ui("Buttons", ft).AddComponent<CanvasGroup>();
        // Two footer glyphs go into Buttons and a third into Button, all under ButtonsAlphaGroup
        // so that one alpha value covers all three.
        menu.Buttons = new GameMenu.BtnGlyph[2];
        for (int i = 0; i < 2; i++) menu.Buttons[i] = Glyph("Button" + i, menu.ButtonsAlphaGroup.transform);
        menu.Button = Glyph("Button", menu.ButtonsAlphaGroup.transform);

        // Fades, credits and the rest only show.
        menu.BlackScreen = Kit.Ui("BlackScreen", canvas.transform).AddComponent<Image>();
        // Both fade screens start at zero alpha, one black and one white.
        menu.BlackScreen.color = new Color(0, 0, 0, 0);
        menu.WhiteScreen = Kit.Ui("WhiteScreen", canvas.transform).AddComponent<Image>();
        menu.WhiteScreen.color = new Color(1, 1, 1, 0);
        menu.CreditsGO = Kit.Ui("Credits", canvas.transform, false);
        menu.CreditsText = Kit.Text("CreditsText", menu.CreditsGO.transform, "");
        menu.CreditsTextTrf = menu.CreditsText.transform;
        menu.ToBeContinuedText = Kit.LText("ToBeContinued", canvas.transform, "UI_ToBeContinued").TextComponent;
        // The end-of-game texts likewise start with zero alpha.
        menu.ToBeContinuedText.color = new Color(1, 1, 1, 0);
        menu.ThanksForPlayingText = Kit.LText("ThanksForPlaying", canvas.transform, "UI_ThanksForPlaying").TextComponent;
        menu.ThanksForPlayingText.color = new Color(1, 1, 1, 0);
        menu.RuleOfThirdsImg = Kit.Ui("RuleOfThirds", canvas.transform).AddComponent<Image>();
        menu.RuleOfThirdsImg.enabled = false;
        // Kit.Blanks runs last, after every reference above has been assigned.
        Kit.Blanks(menu);
        return menu;
    }

    /// <summary>
    /// Builds a button hint: a GameObject created with false passed to Kit.Ui, a localized name
    /// label, a ButtonGlyph with one glyph image and an action text, and an InfoGlyph stored as the
    /// hint's Glyphs, which Kit.Blanks then processes. Returns the BtnGlyph holding these
    /// references.
    /// </summary>
    public static GameMenu.BtnGlyph Glyph(string name, Transform parent)
    {
        var go = Kit.Ui(name, parent, false);
        var b = new GameMenu.BtnGlyph { GO = go };
        b.ButtonName = Kit.LText("Name", go.transform, "");
        var bg = go.AddComponent<ButtonGlyph>();
        bg.Glyphs = new[] { Kit.Ui("Glyph", go.transform).AddComponent<Image>() };
        bg.ActionText = Kit.Text("ActionText", go.transform);
        b.Glyphs = go.AddComponent<InfoGlyph>();
        Kit.Blanks(b.Glyphs);
        return b;
    }
}
