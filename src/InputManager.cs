/*
 * Holds a single Rewired player's input state for the game: every frame Update polls Rewired
 * action IDs into public flags and axes, then builds menu cursor presses with delay-then-repeat
 * timing. Cursor visibility, cursor lock and the UI EventSystem follow whether the last active
 * controller is a mouse, keyboard or joystick, which ControllerHasChanged records. A glyph cache
 * maps each PlayerAction to keyboard/mouse and gamepad sprites, taken from the player's current
 * Rewired bindings and from inspector-authored GlyphSpriteData entries. ShowInfoButtons draws up
 * to six prompt slots from that cache and redraws them whenever the cache is rebuilt. Vibrate
 * drives the first joystick's motors.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Rewired;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

/// <summary>
/// Awake registers this component as MasterManager.InputManager, and UpdateGlyphsCache and
/// ControllerHasChanged read their data back through that reference, so registration must come
/// first.
/// </summary>
public class InputManager : MonoBehaviour
{
    #region Enums

    /// <summary>
    /// PlayerAction values are cache keys and prompt identifiers, not Rewired action IDs: Run_RB is
    /// 1, but its glyph and RunButton both come from Rewired action 3.
    /// </summary>
    public enum PlayerAction
    {
        //Gameplay
        Interact_A = 0,

        Run_RB = 1,
        Aim_LT = 2,
        ChangeTarget_RB = 3,
        Attack_RT = 4,
        Reload_X = 5,
        Dodge_B = 6,        

        Inventory_Y = 7,
        Map_LB = 8,
        /// <summary>
        /// The numbering skips 9, so there are 38 names and the highest value is 38.
        /// UpdateGlyphsCache counts up to the name count inclusive so that value 38 is still
        /// cached.
        /// </summary>
        Pause_Start = 10,

        ExtraMenu_Back = 11,

        ResetCamera_LS = 12,
        CameraRotateRight_RightStickX = 13,
        CameraRotateLeft_RightStickX = 14,

        HorizontalMovement_LeftStickX = 15,
        VerticalMovement_LeftStickY = 16,
        HorizontalCamera_RightStickX = 17,
        VerticalCamera_RightStickY = 18,

        Movement_LeftStick = 19,
        Camera_RightStick = 20,

        QuickSlot1_DPadLeft = 21,
        QuickSlot2_DPadUp = 22,
        QuickSlot3_DPadRight = 23,
        QuickSlot4_DPadDown = 24,

        /// <summary>
        /// Menu_ actions, apart from the two mouse ones, look up their keyboard/mouse bindings in
        /// map category 1. ControllerHasChanged enables that category only outside a scene or while
        /// the scene's in-game menu is open.
        /// </summary>
        Menu_Confirm_A = 25,

        Menu_Back_B = 26,
        Menu_SwithTab_Next_RB = 27,
        Menu_SwithTab_Back_LB = 28,
        Menu_Scroll_RightStickY = 29,

        MovementUp_LeftStickY = 30,
        MovementDown_LeftStickY = 31,
        MovementRight_LeftStickX = 32,
        MovementLeft_LeftStickX = 33,

        /// <summary>
        /// These two actions get the fixed MouseClickSpr and MouseSpr sprites rather than a sprite
        /// found from a binding.
        /// </summary>
        Menu_MouseClick = 34,
        Menu_MouseMovement = 35,

        Menu_SwithTabs_LB_RB = 36,

        Menu_MoveItem = 37,
        Menu_UnequipPerk = 38,
    }

    /// <summary>
    /// Keyboard and Mouse both send glyph lookup to the player's keyboard/mouse bindings. The
    /// values 0 to 3 name gamepad sprite sets, which are matched against GlyphSpriteData.glyphType.
    /// </summary>
    public enum GlyphType
    {
        Keyboard = 10,
        Mouse = 11,
        LettersA = 0,
        Symbols = 1,
        LettersB = 2,
        Joycon = 3
    }

    #endregion Enums

    /// <summary>
    /// Bundles motor levels, durations and the stop-other-motors flag in the same shape as
    /// Vibrate's parameters.
    /// </summary>
    [Serializable]
    public struct VibrationData
    {
        public float leftMotorLevel;
        public float rightMotorLevel;

        public float leftMotorDuration;
        public float rightMotorDuration;

        public bool stopOtherMotors;

        public VibrationData(float _leftMotorLevel, float _rightMotorLevel, float _leftMotorDuration, float _rightMotorDuration, bool _stopOtherMotors = true)
        {
            leftMotorLevel = _leftMotorLevel;
            rightMotorLevel = _rightMotorLevel;

            leftMotorDuration = _leftMotorDuration;
            rightMotorDuration = _rightMotorDuration;

            stopOtherMotors = _stopOtherMotors;
        }
    }
    /// <summary>
    /// Describes one button prompt. Gamepad and PC can each have their own action and text key.
    /// </summary>
    [Serializable]
    public struct InfoButton
    {
        public string infoKey;
        public string infoKeyPC;
        public PlayerAction actionGlyph;

        /// <summary>
        /// These fields are hidden from the inspector, so an inspector-made entry has fromCode
        /// false and ShowInfoButtons overwrites its PC fields with the gamepad ones before drawing.
        /// </summary>
        [HideInInspector] public PlayerAction pcActionGlyph;
        [HideInInspector] public bool showExclusivePcAction;
        [HideInInspector] public bool fromCode;

        /// <summary>
        /// With one action, the PC action and text are copied from the gamepad ones and
        /// showExclusivePcAction stays false.
        /// </summary>
        public InfoButton(string _infoKey, PlayerAction _actionGlyph)
        {
            infoKey = _infoKey;
            infoKeyPC = infoKey;

            actionGlyph = _actionGlyph;
            showExclusivePcAction = false;
            pcActionGlyph = actionGlyph;
            fromCode = true;
        }

        /// <summary>
        /// The PC prompt shows a different action but keeps the same text key.
        /// </summary>
        public InfoButton(string _infoKey, PlayerAction _actionGlyph, PlayerAction _PCActionGlyph)
        {
            infoKey = _infoKey;
            infoKeyPC = infoKey;

            actionGlyph = _actionGlyph;
            showExclusivePcAction = true;
            pcActionGlyph = _PCActionGlyph;
            fromCode = true;
        }

        /// <summary>
        /// Both the text key and the action differ between PC and gamepad.
        /// </summary>
        public InfoButton(string _infoKey, string _infoKeyPc, PlayerAction _actionGlyph, PlayerAction _PCActionGlyph)
        {
            infoKey = _infoKey;
            infoKeyPC = _infoKeyPc;

            actionGlyph = _actionGlyph;
            showExclusivePcAction = true;
            pcActionGlyph = _PCActionGlyph;
            fromCode = true;
        }
    }
    /// <summary>
    /// Cached sprites for one action. These are arrays because some actions need several keyboard
    /// sprites, such as the four keys shown for Movement_LeftStick.
    /// </summary>
    [Serializable]
    public struct GlyphSprite
    {
        public PlayerAction action;
        public Sprite[] keys;
        public Sprite[] gamepadButton;
    }


    #region Fields
    public Rewired.Player Input;
    public EventSystem EventSystem;
    [Space]
    public Sprite MouseSpr;
    public Sprite MouseClickSpr;

    /// <summary>
    /// These settings are read elsewhere, except ControllerVibration, which Vibrate checks before
    /// driving any motor.
    /// </summary>
    public bool HoldToRun = true;
    public bool HoldToAim = true;
    public bool ControllerVibration = true;
    public float CameraSensitivity = 1;

    [Space]
    public Vector2 MovementInput;
    public Vector2 CameraInput;

    public bool ResetCameraButton;

    public bool RunButton;
    public bool RunButtonDown;

    public bool AimButton;
    public bool AimButtonDown;

    public bool ChangeTargetButton;

    public bool AttackButton;
    public bool AttackButtonDown;

    public bool ReloadButton;

    public bool CameraRotateRightButton;
    public bool CameraRotateLeftButton;

    public bool ActionButton;

    /// <summary>
    /// DodgeButton is true only on the press frame, while DodgeButtonHeld stays true for as long as
    /// action 35 is held.
    /// </summary>
    public bool DodgeButton;
    public bool DodgeButtonHeld;

    public bool TackleButton;

    public bool AptitudeButton;

    public bool InventoryButton;
    public bool MapButton;
    public bool PauseButton;

    public bool QuickSlot1ButtonDown;
    public bool QuickSlot2ButtonDown;
    public bool QuickSlot3ButtonDown;
    public bool QuickSlot4ButtonDown;

    public bool QuickSlot1Button;
    public bool QuickSlot2Button;
    public bool QuickSlot3Button;
    public bool QuickSlot4Button;

    /// <summary>
    /// These are the cursor outputs menus should read. Each is true on the frame a direction is
    /// pressed, and again on every repeat frame while it stays held.
    /// </summary>
    public bool CursorUp;
    public bool CursorDown;
    public bool CursorRight;
    public bool CursorLeft;

    public bool ConfirmButton;
    public bool CancelButton;

    public bool MoveItemButton;
    public bool UnequipPerkButton;

    public bool SwitchTabRightButton;
    public bool SwitchTabLeftButton;

    public bool ScrollUp;
    public bool ScrollDown;

    public bool ConfirmButtonHold;
    public bool CancelButtonHold;

    bool canMoveCursor;
    /// <summary>
    /// Setting this true also sets skipInputThisFrame and clears inputs now. The next Update then
    /// clears everything again and returns before polling, so nothing pressed on that frame reaches
    /// the menu.
    /// </summary>
    public bool CanMoveCursor
    {
        get => canMoveCursor;
        set
        {
            canMoveCursor = value;
            if (value)
            {
                skipInputThisFrame = true;
                ResetInputs();
            }
        }
    }
    bool skipInputThisFrame;

    /// <summary>
    /// These are the raw held states of the cursor directions, gated by CanMoveCursor. Update
    /// combines them with the repeat timers to produce CursorUp and the other outputs.
    /// </summary>
    public bool cursorUpButton;
    public bool cursorDownButton;
    public bool cursorRightButton;
    public bool cursorLeftButton;

    bool showCursor;
    /// <summary>
    /// Turning the cursor off also clears HideCursor, so a stale HideCursor cannot keep it hidden
    /// the next time ShowCursor is set to true.
    /// </summary>
    public bool ShowCursor
    {
        get => showCursor;
        set
        {
            showCursor = value;
            if (!showCursor)
            {
                HideCursor = false;
            }
        }

    }

    /// <summary>
    /// ControllerHasChanged sets these from the last active controller's type. If that controller
    /// is null, both are false.
    /// </summary>
    public bool UsingJoystick;
    public bool UsingMouse;

    /// <summary>
    /// While LockCursor is true and a mouse is active, Update hides and locks the cursor every
    /// frame, whatever ShowCursor says.
    /// </summary>
    public bool LockCursor;
    public bool HideCursor;

    public bool cursorUpButtonDown;
    public bool cursorDownButtonDown;
    public bool cursorRightButtonDown;
    public bool cursorLeftButtonDown;

    /// <summary>
    /// inputRepeat is true for a single frame whenever a held direction should fire again.
    /// inputRepeating becomes true once the initial delay has run out.
    /// </summary>
    bool inputRepeat;
    bool inputRepeating;

    /// <summary>
    /// inputRepeatingWaitForDelay tracks a held direction from its press until every direction is
    /// released. The two timers count down in unscaled seconds.
    /// </summary>
    bool inputRepeatingWaitForDelay;
    float inputRepeatingDelayTimer;
    float inputRepeatingRateTimer;

    /// <summary>
    /// Vibrate always drives the player's joystick at this index, which is the first one.
    /// </summary>
    int joystickID = 0;

    public bool AlwaysRun;
    public bool AutoReload;

    bool supportsVibration;

    /// <summary>
    /// Each level doubles both components of the level below: 0.0625 becomes 0.125 and then 0.25.
    /// </summary>
    readonly public Vector2 LOW_LEVEL_VIBRATION = new Vector2(0.0625f, 0.1875f);
    readonly public Vector2 MID_LEVEL_VIBRATION = new Vector2(0.125f, 0.375f);
    readonly public Vector2 HIGH_LEVEL_VIBRATION = new Vector2(0.25f, 0.75f);
    #endregion Fields

    #region Buttons Sprites
    [Space]
    [Header("Buttons Sprites")]
    public GlyphType GamepadGlyphs;

    /// <summary>
    /// Update compares this with GamepadGlyphs to notice a change of gamepad sprite set and rebuild
    /// the cache.
    /// </summary>
    GlyphType prevGamepadGlyphs;

    [SerializeField]
    Sprite[] UnknownGlyph;

    [Space]
    [SerializeField]
    Canvas GlyphsCanvas;

    [SerializeField]
    ButtonGlyph[] ButtonGlyphs;

    [Serializable]
    private struct GlyphSpriteData
    {
        public enum GamepadButton
        {
            BottomRow1,
            BottomRow2,
            TopRow1,
            TopRow2,
            LeftShoulder1,
            LeftShoulder2,
            RightShoulder1,
            RightShoulder2,
            Center1,
            Center2,
            LeftStickButton,
            RightStickButton,
            RightStickRight,
            RightStickLeft,
            LeftStickX,
            LeftStickY,
            LeftStick,
            RightStickX,
            RightStickY,
            RightStick,
            DPad,
            DPadUp,
            DPadDown,
            DPadRight,
            DPadLeft,
            LeftStickUp,
            LeftStickDown,
            LeftStickRight,
            LeftStickLeft
        }

        public GlyphType glyphType;
        public Sprite glyphSprite;

        //Keyboard Glyphs
        public KeyboardKeyCode keyboardKey;

        //Mouse Glyphs
        public MouseInputElement mouseButton;

        //Axis Glyphs
        public int axis;

        //Joystick Glyphs
        public GamepadButton gamepadButton;
    }
    [SerializeField]
    List<GlyphSpriteData> GlyphSprites = new List<GlyphSpriteData>();
    /// <summary>
    /// Rebuilt by UpdateGlyphsCache with one entry for each integer from 0 to 38. ShowInfoButtons
    /// indexes it directly.
    /// </summary>
    public Dictionary<PlayerAction, GlyphSprite> GlyphSpritesCache = new Dictionary<PlayerAction, GlyphSprite>();
    #endregion Buttons Sprites


    [HideInInspector]
    public UnityEngine.Events.UnityAction OnRedrawGlyphs;

    /// <summary>
    /// canBeRefreshed is true only while prompts are shown. It lets RefreshInfoButtons redraw
    /// lastInfoButtons after a glyph change.
    /// </summary>
    bool canBeRefreshed;
    InfoButton[] lastInfoButtons;



    private void Awake()
    {
        MasterManager.InputManager = this;

        // Input must be assigned before ControllerHasChanged runs, because that method reaches the
        // maps through MasterManager.InputManager.Input.
        Input = ReInput.players.GetPlayer(0);

        // Runs the handler once by hand so the controller flags, vibration support and map
        // enabling are correct before the first change event.
        ControllerHasChanged(Input, Input.controllers.GetLastActiveController());
        Input.controllers.AddLastActiveControllerChangedDelegate(ControllerHasChanged);

        // Recording the current set first stops the first Update from rebuilding the cache again.
        prevGamepadGlyphs = GamepadGlyphs;
        UpdateGlyphsCache();

        EventSystem.enabled = true;
    }

    #region Public Methods
    #region Buttons Sprites
    /// <summary>
    /// Rebuilds the glyph cache for every PlayerAction value, then notifies listeners and redraws
    /// any prompts on screen. Keyboard/mouse sprites follow the player's current bindings, while
    /// gamepad sprites follow GamepadGlyphs.
    /// </summary>
    public void UpdateGlyphsCache()
    {
        GlyphSpritesCache.Clear();

        // There are 38 names, so i runs from 0 to 38. The unnamed value 9 also gets an entry, and
        // it falls through to the default case and holds UnknownGlyph.
        for (int i = 0; i < Enum.GetNames(typeof(PlayerAction)).Length + 1; i++)
        {
            // The two mouse actions use the same fixed sprite for both the keyboard and gamepad
            // arrays, read through the registered MasterManager instance.
            if (i == (int)PlayerAction.Menu_MouseClick || i == (int)PlayerAction.Menu_MouseMovement)
            {
                Sprite glyph = null;

                if (i == (int)PlayerAction.Menu_MouseClick)
                {
                    glyph = MasterManager.InputManager.MouseClickSpr;
                }
                if(i == (int)PlayerAction.Menu_MouseMovement)
                {
                    glyph = MasterManager.InputManager.MouseSpr;
                }

                GlyphSprite glyphSpr = new GlyphSprite
                {
                    keys = new Sprite[] { glyph },
                    gamepadButton = new Sprite[] { glyph }
                };
                GlyphSpritesCache.Add((PlayerAction)i, glyphSpr);
            }
            else
            {
                // Menu_Back_B asks for the Mouse type, but Mouse and Keyboard lead to the same
                // binding lookup.
                GlyphSprite glyphSpr = new GlyphSprite
                {
                    keys = GetGlyphSpriteForAction((PlayerAction)i, i == (int)PlayerAction.Menu_Back_B ? GlyphType.Mouse : GlyphType.Keyboard),
                    gamepadButton = GetGlyphSpriteForAction((PlayerAction)i, GamepadGlyphs)
                };
                GlyphSpritesCache.Add((PlayerAction)i, glyphSpr);
            }
        }


        OnRedrawGlyphs?.Invoke();
        // Redraws the prompts on screen with the new sprites. This does nothing if no prompts are
        // shown.
        RefreshInfoButtons();
    }

    //Button Glyphs
    public void ShowInfoButtons(params InfoButton[] _infoButtons)
    {
        // HideInfoButtons also clears canBeRefreshed, so if the player's HUD is hidden the method
        // returns with nothing shown and later refreshes do nothing.
        HideInfoButtons();
        if (MasterManager.Scene != null && MasterManager.Scene.Player.HudHidden) return;

        GlyphsCanvas.enabled = true;
        for (int i = 0; i < Mathf.Clamp(_infoButtons.Length, 0, 6); i++)
        {
            // The array elements are structs, but indexing the array changes them in place. The
            // stored lastInfoButtons therefore keeps these copied PC fields, and repeating the
            // copy on a refresh changes nothing.
            if (!_infoButtons[i].fromCode)
            {
                _infoButtons[i].showExclusivePcAction = false;
                _infoButtons[i].pcActionGlyph = _infoButtons[i].actionGlyph;
                _infoButtons[i].infoKeyPC = _infoButtons[i].infoKey;
            }
            // This lookup assumes both actions are in the cache, which UpdateGlyphsCache arranges
            // for every enum value.
            ButtonGlyphs[i].ToggleGlyph(true, GlyphSpritesCache[_infoButtons[i].actionGlyph], GlyphSpritesCache[_infoButtons[i].pcActionGlyph], _infoButtons[i].infoKey, _infoButtons[i].infoKeyPC);
        }
        canBeRefreshed = true;
        // Keeps a reference to the caller's array, not a copy, for RefreshInfoButtons.
        lastInfoButtons = _infoButtons;
    }
    public void RefreshInfoButtons()
    {
        if (canBeRefreshed)
        {
            ShowInfoButtons(lastInfoButtons);
        }
    }
    /// <summary>
    /// Disables every slot, not only the first six, and marks the prompts as not refreshable.
    /// </summary>
    public void HideInfoButtons()
    {
        for (int i = 0; i < ButtonGlyphs.Length; i++)
        {
            ButtonGlyphs[i].ToggleGlyph(false, default(GlyphSprite), default(GlyphSprite), null, null);
        }

        GlyphsCanvas.enabled = false;
        canBeRefreshed = false;
    }

    /// <summary>
    /// Finds a sprite for a Rewired action's keyboard/mouse binding in the given map category.
    /// Mouse bindings are tried first, then keyboard bindings, and UnknownGlyph[0] is returned if
    /// neither has an authored sprite.
    /// </summary>
    Sprite GetKeyboardMouseGlyph(int _actionID, int _axis = 0, int _categoryID = 0)
    {
        bool foundKeyboardMap = false;
        List<ActionElementMap> _keyboardResults = new List<ActionElementMap>();
        Input.controllers.maps.GetElementMapsWithAction(ControllerType.Keyboard, _actionID, false, _keyboardResults);
        if (_keyboardResults.Count > 0)
        {
            foundKeyboardMap = true;
        }

        List<ActionElementMap> _mouseResults = new List<ActionElementMap>();
        Input.controllers.maps.GetElementMapsWithAction(ControllerType.Mouse, _actionID, false, _mouseResults);
        if (_mouseResults.Count > 0)
        {
            for (int i = 0; i < _mouseResults.Count; i++)
            {
                if (_mouseResults[i].controllerMap.categoryId != _categoryID) continue;
                // A mouse binding passes if its pole matches the sign of _axis, or if _axis is 0,
                // or if it is a full-range axis that covers both directions. For example, _axis =
                // -1 accepts a Negative binding or a full-range mouse axis, but rejects a Positive
                // button binding.
                if (!((_axis > 0 && _mouseResults[i].axisContribution == Pole.Positive) || (_axis < 0 && _mouseResults[i].axisContribution == Pole.Negative) || _axis == 0 || (_mouseResults[i].elementType == ControllerElementType.Axis && _mouseResults[i].axisRange == AxisRange.Full))) continue;
                // The first search wants an entry authored for this exact axis sign. If none
                // exists, the second search falls back to an entry authored with axis 0 for the
                // same element.
                Predicate<GlyphSpriteData> mouseGlyph = x => (x.glyphType == GlyphType.Mouse) && (int)x.mouseButton == _mouseResults[i].elementIdentifierId && x.axis == _axis;
                if (GlyphSprites.Exists(mouseGlyph))
                {
                    return GlyphSprites.Find(mouseGlyph).glyphSprite;
                }
                mouseGlyph = x => (x.glyphType == GlyphType.Mouse) && (int)x.mouseButton == _mouseResults[i].elementIdentifierId && x.axis == 0;
                if (GlyphSprites.Exists(mouseGlyph))
                {
                    return GlyphSprites.Find(mouseGlyph).glyphSprite;
                }
            }
        }
        if (foundKeyboardMap)
        {
            for (int i = 0; i < _keyboardResults.Count; i++)
            {
                if (_keyboardResults[i].controllerMap.categoryId != _categoryID) continue;
                // With _axis 0 any pole is accepted. Otherwise the binding's pole must match the
                // sign of _axis, so -1 picks the key that pushes the axis negative.
                if (_axis > 0 && _keyboardResults[i].axisContribution != Pole.Positive) continue;
                if (_axis < 0 && _keyboardResults[i].axisContribution != Pole.Negative) continue;
                Predicate<GlyphSpriteData> keyGlyph = x => (x.glyphType == GlyphType.Keyboard) && x.keyboardKey == _keyboardResults[i].keyboardKeyCode;

                if (GlyphSprites.Exists(keyGlyph))
                {
                    return GlyphSprites.Find(keyGlyph).glyphSprite;
                }
            }
        }

        return UnknownGlyph[0];
    }
    /// <summary>
    /// Matches against the GamepadGlyphs field, not a passed type, so the result always comes from
    /// the sprite set currently selected.
    /// </summary>
    Sprite GetGamepadGlyph(GlyphSpriteData.GamepadButton _button)
    {
        Predicate<GlyphSpriteData> buttonGlyph = x => (x.glyphType == GamepadGlyphs) && (x.gamepadButton == _button);

        if (GlyphSprites.Exists(buttonGlyph))
        {
            return GlyphSprites.Find(buttonGlyph).glyphSprite;
        }
        return UnknownGlyph[0];
    }

    /// <summary>
    /// Maps each PlayerAction to the Rewired action ID it displays, a gamepad button, an optional
    /// axis sign and an optional map category. For Keyboard or Mouse the binding lookup is used.
    /// Otherwise the gamepad sprite is used, and the axis and category are ignored.
    /// </summary>
    Sprite[] GetGlyphSpriteForAction(PlayerAction _action, GlyphType _glyphType)
    {
        bool isMouseOrKeyboard = _glyphType == GlyphType.Keyboard || _glyphType == GlyphType.Mouse;
        switch (_action)
        {
            case PlayerAction.Interact_A:
                return new Sprite[] { GetCorrespondingControllerGlyph(2, GlyphSpriteData.GamepadButton.BottomRow1, _glyphType) };
            case PlayerAction.Run_RB:
                return new Sprite[] { GetCorrespondingControllerGlyph(3, GlyphSpriteData.GamepadButton.RightShoulder1, _glyphType) };
            case PlayerAction.Aim_LT:
                return new Sprite[] { GetCorrespondingControllerGlyph(8, GlyphSpriteData.GamepadButton.LeftShoulder2, _glyphType) };
            case PlayerAction.ChangeTarget_RB:
                return new Sprite[] { GetCorrespondingControllerGlyph(10, GlyphSpriteData.GamepadButton.RightShoulder1, _glyphType) };
            case PlayerAction.Attack_RT:
                return new Sprite[] { GetCorrespondingControllerGlyph(9, GlyphSpriteData.GamepadButton.RightShoulder2, _glyphType) };
            case PlayerAction.Reload_X:
                return new Sprite[] { GetCorrespondingControllerGlyph(11, GlyphSpriteData.GamepadButton.TopRow1, _glyphType) };
            case PlayerAction.Dodge_B:
                return new Sprite[] { GetCorrespondingControllerGlyph(35, GlyphSpriteData.GamepadButton.BottomRow2, _glyphType) };
            case PlayerAction.Inventory_Y:
                return new Sprite[] { GetCorrespondingControllerGlyph(13, GlyphSpriteData.GamepadButton.TopRow2, _glyphType) };
            case PlayerAction.Map_LB:
                return new Sprite[] { GetCorrespondingControllerGlyph(14, GlyphSpriteData.GamepadButton.LeftShoulder1, _glyphType) };
            case PlayerAction.Pause_Start:
                return new Sprite[] { GetCorrespondingControllerGlyph(15, GlyphSpriteData.GamepadButton.Center2, _glyphType) };
            case PlayerAction.ExtraMenu_Back:
                return new Sprite[] { GetCorrespondingControllerGlyph(14, GlyphSpriteData.GamepadButton.Center1, _glyphType) };
            case PlayerAction.ResetCamera_LS:
                return new Sprite[] { GetCorrespondingControllerGlyph(34, GlyphSpriteData.GamepadButton.RightStickButton, _glyphType) };
            case PlayerAction.CameraRotateRight_RightStickX:
                return new Sprite[] { GetCorrespondingControllerGlyph(6, GlyphSpriteData.GamepadButton.RightStickRight, _glyphType, 1) };
            case PlayerAction.CameraRotateLeft_RightStickX:
                return new Sprite[] { GetCorrespondingControllerGlyph(6, GlyphSpriteData.GamepadButton.RightStickLeft, _glyphType, -1) };
            case PlayerAction.HorizontalMovement_LeftStickX:
                // The keyboard needs two sprites for one axis, negative key first and then
                // positive. A gamepad shows one stick sprite.
                if (isMouseOrKeyboard)
                {
                    return new Sprite[] { GetCorrespondingControllerGlyph(0, GlyphSpriteData.GamepadButton.LeftStickX, _glyphType, -1), GetCorrespondingControllerGlyph(0, GlyphSpriteData.GamepadButton.LeftStickX, _glyphType, 1) };
                }
                else
                {
                    return new Sprite[] { GetCorrespondingControllerGlyph(0, GlyphSpriteData.GamepadButton.LeftStickX, _glyphType, -1) };
                }
            case PlayerAction.MovementLeft_LeftStickX:
                return new Sprite[] { GetCorrespondingControllerGlyph(0, GlyphSpriteData.GamepadButton.LeftStickLeft, _glyphType, -1) };
            case PlayerAction.MovementRight_LeftStickX:
                return new Sprite[] { GetCorrespondingControllerGlyph(0, GlyphSpriteData.GamepadButton.LeftStickRight, _glyphType, 1)};
            case PlayerAction.VerticalMovement_LeftStickY:
                // Here the order is positive key first, then negative.
                if (isMouseOrKeyboard)
                {
                    return new Sprite[] { GetCorrespondingControllerGlyph(1, GlyphSpriteData.GamepadButton.LeftStickY, _glyphType, 1), GetCorrespondingControllerGlyph(1, GlyphSpriteData.GamepadButton.LeftStickY, _glyphType, -1) };
                }
                else
                {
                    return new Sprite[] { GetCorrespondingControllerGlyph(1, GlyphSpriteData.GamepadButton.LeftStickY, _glyphType, 1) };
                }
            case PlayerAction.MovementUp_LeftStickY:
                return new Sprite[] { GetCorrespondingControllerGlyph(1, GlyphSpriteData.GamepadButton.LeftStickUp, _glyphType, 1) };
            case PlayerAction.MovementDown_LeftStickY:
                return new Sprite[] { GetCorrespondingControllerGlyph(1, GlyphSpriteData.GamepadButton.LeftStickDown, _glyphType, -1) };
            case PlayerAction.HorizontalCamera_RightStickX:
                return new Sprite[] { GetCorrespondingControllerGlyph(32, GlyphSpriteData.GamepadButton.RightStickX, _glyphType) };
            case PlayerAction.VerticalCamera_RightStickY:
                return new Sprite[] { GetCorrespondingControllerGlyph(33, GlyphSpriteData.GamepadButton.RightStickY, _glyphType) };
            case PlayerAction.Movement_LeftStick:
                // The keyboard gets four sprites in this order: action 1 positive, action 0
                // negative, action 1 negative, action 0 positive. The third and fourth calls also
                // take the keyboard path, because only the Keyboard/Mouse check decides the route.
                if (isMouseOrKeyboard)
                {
                    return new Sprite[] { GetCorrespondingControllerGlyph(1, GlyphSpriteData.GamepadButton.LeftStick, _glyphType, 1), GetCorrespondingControllerGlyph(0, GlyphSpriteData.GamepadButton.LeftStick, _glyphType, -1), GetCorrespondingControllerGlyph(1, GlyphSpriteData.GamepadButton.LeftStick, InputManager.GlyphType.Keyboard, -1), GetCorrespondingControllerGlyph(0, GlyphSpriteData.GamepadButton.LeftStickX, _glyphType, 1) };
                }
                else
                {
                    return new Sprite[] { GetCorrespondingControllerGlyph(1, GlyphSpriteData.GamepadButton.LeftStick, _glyphType, 1) };
                }
            case PlayerAction.Camera_RightStick:
                return new Sprite[] { GetCorrespondingControllerGlyph(32, GlyphSpriteData.GamepadButton.RightStickX, _glyphType) };
            case PlayerAction.QuickSlot1_DPadLeft:
                return new Sprite[] { GetCorrespondingControllerGlyph(36, GlyphSpriteData.GamepadButton.DPadLeft, _glyphType) };
            case PlayerAction.QuickSlot2_DPadUp:
                return new Sprite[] { GetCorrespondingControllerGlyph(37, GlyphSpriteData.GamepadButton.DPadUp, _glyphType) };
            case PlayerAction.QuickSlot3_DPadRight:
                return new Sprite[] { GetCorrespondingControllerGlyph(38, GlyphSpriteData.GamepadButton.DPadRight, _glyphType) };
            case PlayerAction.QuickSlot4_DPadDown:
                return new Sprite[] { GetCorrespondingControllerGlyph(39, GlyphSpriteData.GamepadButton.DPadDown, _glyphType) };
            case PlayerAction.Menu_Confirm_A:
                // Confirm and back both display Rewired action 22 in category 1: confirm shows its
                // positive binding and back shows its negative one. Update reads the same action
                // as ConfirmButton and CancelButton.
                return new Sprite[] { GetCorrespondingControllerGlyph(22, GlyphSpriteData.GamepadButton.BottomRow1, _glyphType, 1, 1) };
            case PlayerAction.Menu_Back_B:
                return new Sprite[] { GetCorrespondingControllerGlyph(22, GlyphSpriteData.GamepadButton.BottomRow2, _glyphType, -1, 1) };
            case PlayerAction.Menu_MoveItem:
                return new Sprite[] { GetCorrespondingControllerGlyph(40, GlyphSpriteData.GamepadButton.TopRow1, _glyphType, 0, 1) };
            case PlayerAction.Menu_UnequipPerk:
                return new Sprite[] { GetCorrespondingControllerGlyph(42, GlyphSpriteData.GamepadButton.TopRow1, _glyphType, 0, 1) };
            case PlayerAction.Menu_MouseClick:
                return new Sprite[] { MouseClickSpr };
            case PlayerAction.Menu_MouseMovement:
                return new Sprite[] { MouseSpr };
            case PlayerAction.Menu_SwithTab_Next_RB:
                return new Sprite[] { GetCorrespondingControllerGlyph(24, GlyphSpriteData.GamepadButton.RightShoulder1, _glyphType, 1, 1) };
            case PlayerAction.Menu_SwithTab_Back_LB:
                return new Sprite[] { GetCorrespondingControllerGlyph(24, GlyphSpriteData.GamepadButton.LeftShoulder1, _glyphType, -1, 1) };
            case PlayerAction.Menu_SwithTabs_LB_RB:
                // Tab switching shows action 24's negative binding followed by its positive
                // binding.
                return new Sprite[] { GetCorrespondingControllerGlyph(24, GlyphSpriteData.GamepadButton.LeftShoulder1, _glyphType, -1, 1), GetCorrespondingControllerGlyph(24, GlyphSpriteData.GamepadButton.RightShoulder1, _glyphType, 1, 1) };
            case PlayerAction.Menu_Scroll_RightStickY:
                return new Sprite[] { GetCorrespondingControllerGlyph(31, GlyphSpriteData.GamepadButton.RightStickY, _glyphType, 0, 1)};
            default:
                return UnknownGlyph;
        }
    }
    /// <summary>
    /// Only _glyphType decides the route. The button is used for gamepads, and the axis and
    /// category are used for keyboard/mouse.
    /// </summary>
    Sprite GetCorrespondingControllerGlyph(int _actionID, GlyphSpriteData.GamepadButton _button, GlyphType _glyphType, int _axis = 0, int _categoryID = 0)
    {
        if (_glyphType == GlyphType.Keyboard || _glyphType == GlyphType.Mouse)
        {
            return GetKeyboardMouseGlyph(_actionID, _axis, _categoryID);
        }
        else
        {
            return GetGamepadGlyph(_button);
        }
    }
    #endregion Buttons Sprites

    /// <summary>
    /// Clears the per-frame input flags, the axes and the cursor repeat state, so nothing stays
    /// pressed after input is suspended.
    /// </summary>
    public void ResetInputs()
    {
        MovementInput = Vector2.zero;
        CameraInput = Vector2.zero;

        ResetCameraButton = false;
        RunButton = false;
        MapButton = false;
        RunButtonDown = false;

        AimButton = false;
        AimButtonDown = false;

        ChangeTargetButton = false;

        AttackButton = false;
        AttackButtonDown = false;
        ReloadButton = false;

        CameraRotateRightButton = false;
        CameraRotateLeftButton = false;

        ActionButton = false;
        DodgeButton = false;
        DodgeButtonHeld = false;
        TackleButton = false;

        AptitudeButton = false;

        InventoryButton = false;

        PauseButton = false;

        QuickSlot1ButtonDown = false;
        QuickSlot2ButtonDown = false;
        QuickSlot3ButtonDown = false;
        QuickSlot4ButtonDown = false;

        QuickSlot1Button = false;
        QuickSlot2Button = false;
        QuickSlot3Button = false;
        QuickSlot4Button = false;

        CursorUp = false;
        CursorDown = false;
        CursorRight = false;
        CursorLeft = false;

        ConfirmButton = false;
        CancelButton = false;

        MoveItemButton = false;
        UnequipPerkButton = false;

        SwitchTabRightButton = false;
        SwitchTabLeftButton = false;

        ConfirmButtonHold = false;
        CancelButtonHold = false;

        inputRepeatingRateTimer = 0;
        inputRepeatingDelayTimer = 0;
        inputRepeating = false;
        inputRepeat = false;

        cursorUpButton = false;
        cursorDownButton = false;
        cursorRightButton = false;
        cursorLeftButton = false;

        cursorUpButtonDown = false;
        cursorDownButtonDown = false;
        cursorRightButtonDown = false;
        cursorLeftButtonDown = false;

        inputRepeatingWaitForDelay = false;
    }
    #endregion Public Methods

    #region Input Handling
    /// <summary>
    /// Called from Awake and by Rewired whenever the last active controller changes.
    /// </summary>
    private void ControllerHasChanged(Rewired.Player _player, Controller _controller)
    {
        UsingJoystick = _controller != null && _controller.type == ControllerType.Joystick;
        UsingMouse = _controller != null && _controller.type == ControllerType.Mouse;

        if (UsingJoystick)
        {
            // Vibration support is read only from joysticks. A keyboard, a mouse or a null
            // controller leaves it false, and Vibrate then does nothing.
            supportsVibration = ((Joystick)_controller).supportsVibration;
        }
        else
        {
            supportsVibration = false;
        }


        // Map category 1 is enabled outside a scene, and inside a scene only while its in-game
        // menu is open. Its keyboard/mouse bindings are also the ones shown for Menu_ prompts.
        foreach (var item in MasterManager.InputManager.Input.controllers.maps.GetAllMapsInCategory(1))
        {
            bool inScene = MasterManager.Scene != null;
            item.enabled = (inScene && MasterManager.Scene.InGameMenu) || !inScene;
        }
    }
    void Update()
    {
        // This check runs before the skip below, so a change of sprite set is applied even on a
        // skipped frame.
        if (GamepadGlyphs != prevGamepadGlyphs)
        {
            prevGamepadGlyphs = GamepadGlyphs;
            UpdateGlyphsCache();
        }

        if (UsingMouse)
        {
            // A visible cursor with a mouse active is hidden and locked, with the UI EventSystem
            // disabled, when it should not show or when LockCursor is set. It is shown, unlocked
            // and the EventSystem enabled only when wanted, not locked and hidden at that moment.
            bool desiredCursorState = ShowCursor && !HideCursor;
            if ((desiredCursorState && UsingJoystick && Cursor.visible) || ((!desiredCursorState && Cursor.visible) || LockCursor))
            {
                Cursor.visible = false;
                Cursor.lockState = CursorLockMode.Locked;
                EventSystem.enabled = false;
            }
            if (desiredCursorState && !UsingJoystick && !Cursor.visible && !LockCursor)
            {
                Cursor.visible = true;
                Cursor.lockState = CursorLockMode.None;
                EventSystem.enabled = true;
            }
        }
        else
        {
            // Without a mouse, a visible cursor is hidden and the EventSystem disabled. The lock
            // state is left unchanged.
            if (Cursor.visible)
            {
                Cursor.visible = false;
                EventSystem.enabled = false;
            }
        }

        // A skip requested through CanMoveCursor uses up one whole frame: inputs are cleared and
        // no actions are polled.
        if (skipInputThisFrame)
        {
            skipInputThisFrame = false;
            ResetInputs();
            return;
        }

        // GetAxis2DRaw reads actions 0 and 1 without smoothing. Action pairs 0/1 and 32/33 come
        // back as the vector's x and y.
        MovementInput = Input.GetAxis2DRaw(0, 1);
        CameraInput = Input.GetAxis2DRaw(32, 33);

        ResetCameraButton = Input.GetButtonDown(34);

        RunButton = Input.GetButton(3);
        RunButtonDown = Input.GetButtonDown(3);

        AimButton = Input.GetButton(8);
        AimButtonDown = Input.GetButtonDown(8);

        // A single action gives changes of target in both directions: a press of either its
        // positive or its negative binding counts.
        ChangeTargetButton = Input.GetButtonDown(10) || Input.GetNegativeButtonDown(10);

        AttackButton = Input.GetButton(9);
        AttackButtonDown = Input.GetButtonDown(9);
        ReloadButton = Input.GetButtonDown(11);

        CameraRotateRightButton = Input.GetButton(6);
        CameraRotateLeftButton = Input.GetNegativeButton(6);

        ActionButton = Input.GetButtonDown(2);

        DodgeButton = Input.GetButtonDown(35);
        DodgeButtonHeld = Input.GetButton(35);

        TackleButton = Input.GetButtonDown(12);

        AptitudeButton = Input.GetButtonDown(20);

        InventoryButton = Input.GetButtonDown(13);
        MapButton = Input.GetButtonDown(14);

        PauseButton = Input.GetButtonDown(15);

        QuickSlot1ButtonDown = Input.GetButtonDown(36);
        QuickSlot2ButtonDown = Input.GetButtonDown(37);
        QuickSlot3ButtonDown = Input.GetButtonDown(38);
        QuickSlot4ButtonDown = Input.GetButtonDown(39);

        QuickSlot1Button = Input.GetButton(36);
        QuickSlot2Button = Input.GetButton(37);
        QuickSlot3Button = Input.GetButton(38);
        QuickSlot4Button = Input.GetButton(39);

        // Confirm is true for a press of action 22 or of action 2, which also feeds ActionButton.
        // Cancel is action 22's negative binding.
        ConfirmButton = Input.GetButtonDown(22) || Input.GetButtonDown(2);
        CancelButton = Input.GetNegativeButtonDown(22);

        SwitchTabRightButton = Input.GetButtonDown(24);

        SwitchTabLeftButton = Input.GetNegativeButtonDown(24);

        ScrollUp = Input.GetButtonDown(31);
        ScrollDown = Input.GetNegativeButtonDown(31);

        MoveItemButton = Input.GetButtonDown(40);
        UnequipPerkButton = Input.GetButtonDown(42);

        ConfirmButtonHold = Input.GetButton(22);
        CancelButtonHold = Input.GetNegativeButton(22);

        // Cursor directions reuse the movement actions: action 1 positive is up and negative is
        // down, and action 0 positive is right and negative is left. All of them read false while
        // CanMoveCursor is off.
        cursorUpButton = CanMoveCursor && Input.GetButton(1);
        cursorDownButton = CanMoveCursor && Input.GetNegativeButton(1);
        cursorRightButton = CanMoveCursor && Input.GetButton(0);
        cursorLeftButton = CanMoveCursor && Input.GetNegativeButton(0);

        cursorUpButtonDown = CanMoveCursor && Input.GetButtonDown(1);
        cursorDownButtonDown = CanMoveCursor && Input.GetNegativeButtonDown(1);
        cursorRightButtonDown = CanMoveCursor && Input.GetButtonDown(0);
        cursorLeftButtonDown = CanMoveCursor && Input.GetNegativeButtonDown(0);

        // A repeat lasts only one frame, so it is cleared before the timers decide whether this
        // frame fires again.
        if (inputRepeat)
        {
            inputRepeat = false;
        }

        // Any new direction press restarts the 0.3 s delay, even while another direction is held.
        if (cursorUpButtonDown || cursorDownButtonDown ||
            cursorRightButtonDown || cursorLeftButtonDown)
        {
            inputRepeatingRateTimer = 0;
            inputRepeatingDelayTimer = 0.3f;
            inputRepeating = false;
            inputRepeatingWaitForDelay = true;
        }

        // With a direction held, the delay counts down in unscaled time, so repeats still work
        // while Time.timeScale is 0. When the delay runs out, one repeat fires and repeats
        // continue every 0.1 s. At 60 fps, that is the first repeat about 18 frames after the
        // press, then one roughly every 6 to 7 frames.
        if (inputRepeatingWaitForDelay)
        {
            if (cursorUpButton || cursorDownButton ||
                        cursorRightButton || cursorLeftButton)
            {
                if (inputRepeatingDelayTimer > 0)
                {
                    inputRepeatingDelayTimer -= Time.unscaledDeltaTime;
                }
                else
                {
                    if (!inputRepeating)
                    {
                        inputRepeat = true;
                        inputRepeatingRateTimer = 0.1f;
                        inputRepeating = true;
                    }
                }
                if (inputRepeating)
                {
                    if (inputRepeatingRateTimer > 0)
                    {
                        inputRepeatingRateTimer -= Time.unscaledDeltaTime;
                    }
                    else
                    {
                        inputRepeat = true;
                        inputRepeatingRateTimer = 0.1f;
                    }
                }
            }
        }

        // Releasing every direction stops tracking, and the next press starts again from the full
        // delay.
        if (!cursorUpButton && !cursorDownButton &&
                    !cursorRightButton && !cursorLeftButton)
        {
            inputRepeatingWaitForDelay = false;
        }

        // On a repeat frame, every direction that is held reports true. On other frames, only a
        // direction pressed this frame reports true.
        CursorUp = (CanMoveCursor && inputRepeat) ? cursorUpButton : (CanMoveCursor && cursorUpButtonDown);
        CursorDown = (CanMoveCursor && inputRepeat) ? cursorDownButton : (CanMoveCursor && cursorDownButtonDown);
        CursorRight = (CanMoveCursor && inputRepeat) ? cursorRightButton : (CanMoveCursor && cursorRightButtonDown);
        CursorLeft = (CanMoveCursor && inputRepeat) ? cursorLeftButton : (CanMoveCursor && cursorLeftButtonDown);
    }
    /// <summary>
    /// Does nothing unless vibration is enabled and the last active joystick supports it. When all
    /// four values are positive, both motors run. Otherwise one motor runs: with no valid right
    /// values, motor 0 runs at the left level. With no valid left values, motor 1 runs at the right
    /// level. For example, Vibrate(0.5f, 0) runs motor 0 at 0.5 for 0.2 s. Only the single-motor
    /// calls pass _stopOtherMotors.
    /// </summary>
    public void Vibrate(float _leftMotorLevel, float _rightMotorLevel, float _leftMotorDuration = 0.2f, float _rightMotorDuration = 0.2f, bool _stopOtherMotors = true)
    {
        if (ControllerVibration && supportsVibration)
        {
            if (_rightMotorLevel > 0 && _rightMotorDuration > 0 && _leftMotorLevel > 0 && _leftMotorDuration > 0)
            {
                Input.controllers.Joysticks[joystickID].SetVibration(_leftMotorLevel, _rightMotorLevel, _leftMotorDuration, _rightMotorDuration);
            }
            else if (_rightMotorLevel <= 0 || _rightMotorDuration <= 0)
            {
                Input.controllers.Joysticks[joystickID].SetVibration(0, _leftMotorLevel, _leftMotorDuration, _stopOtherMotors);
            }
            else if (_leftMotorLevel <= 0 || _leftMotorDuration <= 0)
            {
                Input.controllers.Joysticks[joystickID].SetVibration(1, _rightMotorLevel, _rightMotorDuration, _stopOtherMotors);
            }
        }
    }

    /// <summary>
    /// Set only when the application quits, so that OnDestroy can skip unregistering.
    /// </summary>
    bool applicationQuit = false;

    private void OnApplicationQuit()
    {
        applicationQuit = true;
        // Stops any vibration still running when the application quits.
        Input.StopVibration();
    }

    private void OnDestroy()
    {
        if(applicationQuit)
        {
            return;
        }
        // Outside a quit, removes the delegate added in Awake so that Rewired stops calling into
        // this destroyed component.
        Input.controllers.RemoveLastActiveControllerChangedDelegate(ControllerHasChanged);
    }
    #endregion Input Handling
}
