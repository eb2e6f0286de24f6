// Stand-in for Rewired: enums, delegates, templates and the Dev/ControlMapper helpers the game refers to.
using System;

namespace Rewired
{
    /// <summary>
    /// Rewired's enums, delegates, template interfaces and field-info attributes as bare
    /// declarations, plus a ControlMapper that shows and hides no screen.
    /// </summary>
    public enum ControllerType { Keyboard = 0, Mouse = 1, Joystick = 2, Custom = 20 }
    public enum Pole { Positive = 0, Negative = 1 }
    public enum AxisRange { Full = 0, Positive = 1, Negative = 2 }
    public enum ControllerElementType { Axis = 0, Button = 1, CompoundElement = 2 }
    public enum InputActionType { Axis = 0, Button = 1 }
    [Flags] public enum ModifierKeyFlags { None = 0, Control = 1, Alt = 2, Shift = 4, Command = 8 }
    public enum ElementAssignmentType { KeyboardKey = 0, SplitAxis = 1, FullAxis = 2, Button = 3 }
    public enum InputActionEventType
    {
        Update, ButtonPressed, ButtonJustPressed, ButtonReleased, ButtonJustReleased, ButtonDoublePressed,
        ButtonJustDoublePressed, AxisActive, AxisInactive, AxisActiveOrJustInactive
    }
    public enum MouseInputElement
    {
        Axis1 = 0, Axis2 = 1, Axis3 = 2, Button0 = 3, Button1 = 4, Button2 = 5, Button3 = 6, Button4 = 7, Button5 = 8, Button6 = 9
    }

    // Names and values mirror UnityEngine.KeyCode's keyboard keys.
    public enum KeyboardKeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40,
        RightParen = 41, Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270,
        KeypadEnter = 271, KeypadEquals = 272, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305,
        LeftControl = 306, RightAlt = 307, LeftAlt = 308, RightCommand = 309, LeftCommand = 310,
        LeftWindows = 311, RightWindows = 312, AltGr = 313, Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319
    }

    public delegate void PlayerActiveControllerChangedDelegate(Player player, Controller controller);
    public delegate void ActiveControllerChangedDelegate(Controller controller);

    public interface IControllerTemplateElement { int id { get; } string name { get; } }
    public interface IControllerTemplateAxis : IControllerTemplateElement { float value { get; } }
    public interface IControllerTemplateButton : IControllerTemplateElement { bool value { get; } }
    public interface IControllerTemplate { Guid typeGuid { get; } string name { get; } Controller controller { get; } }
}

namespace Rewired.Dev
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ActionIdFieldInfoAttribute : Attribute { public string categoryName { get; set; } public string friendlyName { get; set; } }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class PlayerIdFieldInfoAttribute : Attribute { public string friendlyName { get; set; } }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class CustomControllerFieldInfoAttribute : Attribute { public string friendlyName { get; set; } }
}

namespace Rewired.UI.ControlMapper
{
    public class ControlMapper : UnityEngine.MonoBehaviour
    {
        public event Action ScreenOpenedEvent;
        /// <summary>
        /// Open only raises ScreenOpenedEvent here, where Rewired's ControlMapper also shows its
        /// mapping screen.
        /// </summary>
        public void Open() { ScreenOpenedEvent?.Invoke(); }
        /// <summary>
        /// Close does nothing in this stub, so the save flag is ignored; Rewired's closes the
        /// screen and saves the mappings when save is true.
        /// </summary>
        public void Close(bool save) { }
    }
}
