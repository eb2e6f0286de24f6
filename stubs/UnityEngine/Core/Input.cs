// Stand-in for UnityEngine.Input (legacy keys, mouse and axes) and KeyCode, fed by the typed commands through HeadlessInput.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public interface IHeadlessScreenItem { string ScreenLine(); }

    // The state the typed commands set: Rewired action values by name, held keys and the mouse position.
    public static class HeadlessInput
    {
        static readonly Dictionary<string, float> reqActions = new Dictionary<string, float>(StringComparer.OrdinalIgnoreCase);
        static Dictionary<string, float> cur = new Dictionary<string, float>(StringComparer.OrdinalIgnoreCase), prev = new Dictionary<string, float>(StringComparer.OrdinalIgnoreCase);
        static readonly HashSet<KeyCode> reqKeys = new HashSet<KeyCode>();
        static HashSet<KeyCode> curKeys = new HashSet<KeyCode>(), prevKeys = new HashSet<KeyCode>();
        public static Vector3 MousePosition = new Vector3(960f, 540f, 0f);

        public static void SetAction(string action, float value) { if (value == 0f) reqActions.Remove(action); else reqActions[action] = value; }
        public static float GetAction(string action) => cur.TryGetValue(action, out var v) ? v : 0f;
        public static float GetActionPrevious(string action) => prev.TryGetValue(action, out var v) ? v : 0f;
        public static bool GetActionDown(string action) => GetAction(action) != 0f && GetActionPrevious(action) == 0f;
        public static bool GetActionUp(string action) => GetAction(action) == 0f && GetActionPrevious(action) != 0f;

        public static void SetKey(KeyCode key, bool down) { if (down) reqKeys.Add(key); else reqKeys.Remove(key); }
        public static bool GetKey(KeyCode key) => curKeys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => curKeys.Contains(key) && !prevKeys.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !curKeys.Contains(key) && prevKeys.Contains(key);
        public static IEnumerable<KeyCode> HeldKeys => curKeys;

        internal static void BeginFrame()
        {
            (prev, cur) = (cur, prev);
            cur.Clear();
            foreach (var kv in reqActions) cur[kv.Key] = kv.Value;
            (prevKeys, curKeys) = (curKeys, prevKeys);
            curKeys.Clear();
            curKeys.UnionWith(reqKeys);
        }
        public static void Clear()
        {
            reqActions.Clear(); cur.Clear(); prev.Clear();
            reqKeys.Clear(); curKeys.Clear(); prevKeys.Clear();
            MousePosition = new Vector3(960f, 540f, 0f);
        }

        // "R", "r", "0" (Alpha0), "space", "left shift", "mouse 0", "Escape"...
        public static bool TryParseKey(string s, out KeyCode key)
        {
            key = KeyCode.None;
            if (string.IsNullOrWhiteSpace(s)) return false;
            s = s.Trim();
            if (s.Length == 1 && char.IsDigit(s[0])) { key = KeyCode.Alpha0 + (s[0] - '0'); return true; }
            if (s.Length == 1 && char.IsLetter(s[0])) { key = KeyCode.A + (char.ToLowerInvariant(s[0]) - 'a'); return true; }
            string n = s.Replace(" ", "").Replace("_", "");
            switch (n.ToLowerInvariant())
            {
                case "enter": n = "Return"; break;
                case "esc": n = "Escape"; break;
                case "up": n = "UpArrow"; break;
                case "down": n = "DownArrow"; break;
                case "left": n = "LeftArrow"; break;
                case "right": n = "RightArrow"; break;
                case "shift": n = "LeftShift"; break;
                case "ctrl": case "control": n = "LeftControl"; break;
                case "alt": n = "LeftAlt"; break;
                case "[0]": case "[1]": case "[2]": case "[3]": case "[4]": case "[5]": case "[6]": case "[7]": case "[8]": case "[9]": n = "Keypad" + n[1]; break;
            }
            if (int.TryParse(n, out _)) return false;
            return Enum.TryParse(n, true, out key);
        }
    }

    public static class Input
    {
        public static bool GetKey(KeyCode key) => HeadlessInput.GetKey(key);
        public static bool GetKeyDown(KeyCode key) => HeadlessInput.GetKeyDown(key);
        public static bool GetKeyUp(KeyCode key) => HeadlessInput.GetKeyUp(key);
        public static bool GetKey(string name) => HeadlessInput.TryParseKey(name, out var k) ? GetKey(k) : throw new ArgumentException("Input Key named: " + name + " is unknown");
        public static bool GetKeyDown(string name) => HeadlessInput.TryParseKey(name, out var k) ? GetKeyDown(k) : throw new ArgumentException("Input Key named: " + name + " is unknown");
        public static bool GetKeyUp(string name) => HeadlessInput.TryParseKey(name, out var k) ? GetKeyUp(k) : throw new ArgumentException("Input Key named: " + name + " is unknown");
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);

        static float KeyAxis(KeyCode neg, KeyCode neg2, KeyCode pos, KeyCode pos2) =>
            (GetKey(pos) || GetKey(pos2) ? 1f : 0f) - (GetKey(neg) || GetKey(neg2) ? 1f : 0f);
        /// <summary>
        /// A held action of the same name wins; otherwise Horizontal and Vertical give -1, 0 or 1
        /// from fixed keys with no smoothing, and any other name gives 0. Unity reads axes from its
        /// input settings, eases the value with sensitivity and gravity, and throws for an axis
        /// that is not set up.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            float v = HeadlessInput.GetAction(axisName);
            if (v != 0f) return v;
            switch (axisName)
            {
                case "Horizontal": return KeyAxis(KeyCode.A, KeyCode.LeftArrow, KeyCode.D, KeyCode.RightArrow);
                case "Vertical": return KeyAxis(KeyCode.S, KeyCode.DownArrow, KeyCode.W, KeyCode.UpArrow);
            }
            return 0f;
        }
        /// <summary>
        /// GetAxisRaw gives the same value as GetAxis here, while in Unity only GetAxisRaw skips
        /// the smoothing.
        /// </summary>
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);
        /// <summary>
        /// Button names map to fixed keys, and any other name maps to KeyCode.None, so an unknown
        /// button reads as not pressed unless an action of that name is held, instead of throwing
        /// as in Unity.
        /// </summary>
        static KeyCode ButtonKey(string name) => name switch { "Submit" => KeyCode.Return, "Cancel" => KeyCode.Escape, "Jump" => KeyCode.Space, "Fire1" => KeyCode.Mouse0, "Fire2" => KeyCode.Mouse1, "Fire3" => KeyCode.Mouse2, _ => KeyCode.None };
        public static bool GetButton(string buttonName) => HeadlessInput.GetAction(buttonName) != 0f || GetKey(ButtonKey(buttonName));
        public static bool GetButtonDown(string buttonName) => HeadlessInput.GetActionDown(buttonName) || GetKeyDown(ButtonKey(buttonName));
        public static bool GetButtonUp(string buttonName) => HeadlessInput.GetActionUp(buttonName) || GetKeyUp(ButtonKey(buttonName));

        /// <summary>
        /// The mouse stays at (960, 540) unless code assigns HeadlessInput.MousePosition, unlike
        /// Unity, which reports the real pointer.
        /// </summary>
        public static Vector3 mousePosition => HeadlessInput.MousePosition;
        public static string inputString
        {
            // Only keys newly down this frame become text, as lowercase letters, digits, space,
            // backspace and newline, in the held set's order. Unity gives the typed characters,
            // with shift and other symbols, in the order typed.
            get
            {
                var sb = new StringBuilder();
                foreach (var k in HeadlessInput.HeldKeys)
                {
                    if (!HeadlessInput.GetKeyDown(k)) continue;
                    if (k >= KeyCode.A && k <= KeyCode.Z) sb.Append((char)('a' + (k - KeyCode.A)));
                    else if (k >= KeyCode.Alpha0 && k <= KeyCode.Alpha9) sb.Append((char)('0' + (k - KeyCode.Alpha0)));
                    else if (k == KeyCode.Space) sb.Append(' ');
                    else if (k == KeyCode.Backspace) sb.Append('\b');
                    else if (k == KeyCode.Return || k == KeyCode.KeypadEnter) sb.Append('\n');
                }
                return sb.ToString();
            }
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Percent = 37, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
        Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        LeftCurlyBracket = 123, Pipe = 124, RightCurlyBracket = 125, Tilde = 126, Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
        RightAlt = 307, LeftAlt = 308, RightCommand = 309, RightApple = 309, LeftCommand = 310, LeftApple = 310, LeftWindows = 311, RightWindows = 312,
        AltGr = 313, Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5, JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9,
        JoystickButton10, JoystickButton11, JoystickButton12, JoystickButton13, JoystickButton14, JoystickButton15, JoystickButton16, JoystickButton17, JoystickButton18, JoystickButton19,
        Joystick1Button0 = 350, Joystick2Button0 = 370, Joystick3Button0 = 390, Joystick4Button0 = 410, Joystick5Button0 = 430, Joystick6Button0 = 450, Joystick7Button0 = 470,
        Joystick8Button0 = 490, Joystick8Button19 = 509,
    }
}
