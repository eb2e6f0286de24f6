// Stand-in for Rewired: keyboard, mouse and joystick controllers read from the engine's legacy input.
using System;
using UnityEngine;

namespace Rewired
{
    public abstract class Controller
    {
        public int id { get; internal set; }
        public string name { get; internal set; }
        public string tag { get; set; }
        public ControllerType type { get; internal set; }
        public bool enabled { get; set; } = true;
        public virtual bool GetAnyButton() => false;
        public virtual bool GetAnyButtonDown() => false;
        public virtual bool GetButton(int index) => false;
        public virtual bool GetButtonDown(int index) => false;
        public virtual bool GetButtonUp(int index) => false;
        public virtual float GetAxis(int index) => 0f;
        public override string ToString() => name;
    }

    public sealed class Keyboard : Controller
    {
        static KeyCode[] allKeys;
        internal Keyboard() { type = ControllerType.Keyboard; name = "Keyboard"; }
        static KeyCode[] AllKeys => allKeys ??= Array.ConvertAll((KeyboardKeyCode[])Enum.GetValues(typeof(KeyboardKeyCode)), ReInput.ToKeyCode);
        internal static bool KeyHeld(KeyCode k) { try { return k != KeyCode.None && UnityEngine.Input.GetKey(k); } catch { return false; } }
        internal static bool ModifiersHeld(ModifierKeyFlags f) =>
            ((f & ModifierKeyFlags.Control) == 0 || KeyHeld(KeyCode.LeftControl) || KeyHeld(KeyCode.RightControl)) &&
            ((f & ModifierKeyFlags.Alt) == 0 || KeyHeld(KeyCode.LeftAlt) || KeyHeld(KeyCode.RightAlt)) &&
            ((f & ModifierKeyFlags.Shift) == 0 || KeyHeld(KeyCode.LeftShift) || KeyHeld(KeyCode.RightShift));
        public bool GetKey(KeyCode key) => KeyHeld(key);
        public bool GetKeyDown(KeyCode key) => UnityEngine.Input.GetKeyDown(key);
        public bool GetKeyUp(KeyCode key) => UnityEngine.Input.GetKeyUp(key);
        public bool GetKey(KeyboardKeyCode key) => KeyHeld(ReInput.ToKeyCode(key));
        public override bool GetAnyButton() => Array.Exists(AllKeys, KeyHeld);
        public override bool GetAnyButtonDown() => Array.Exists(AllKeys, k => k != KeyCode.None && UnityEngine.Input.GetKeyDown(k));
        /// <summary>
        /// Not overridden here: GetButtonDown and GetButtonUp by index always give false for the
        /// keyboard in this stub, unlike Rewired, which reports the key's press and release.
        /// </summary>
        public override bool GetButton(int index) => index >= 0 && index < AllKeys.Length && KeyHeld(AllKeys[index]);
    }

    public sealed class Mouse : Controller
    {
        static readonly string[] axisNames = { "Mouse X", "Mouse Y", "Mouse ScrollWheel" };
        internal Mouse() { type = ControllerType.Mouse; name = "Mouse"; }
        internal static float ElementValue(int id)
        {
            try
            {
                if (id >= 0 && id < 3) return UnityEngine.Input.GetAxis(axisNames[id]);
                int b = id - 3;
                if (b < 0 || b > 6) return 0f;
                return (b < 3 && UnityEngine.Input.GetMouseButton(b)) || Keyboard.KeyHeld(KeyCode.Mouse0 + b) ? 1f : 0f;
            }
            catch { return 0f; }
        }
        internal static bool Moved() => ElementValue(0) != 0f || ElementValue(1) != 0f || ElementValue(2) != 0f;
        public override bool GetButton(int index) => ElementValue(index + 3) != 0f;
        public override bool GetAnyButton() { for (int i = 0; i < 7; i++) if (GetButton(i)) return true; return false; }
        /// <summary>
        /// In this stub only buttons 0 to 2 report a press, and GetButtonUp always gives false;
        /// Rewired reports both for every mouse button.
        /// </summary>
        public override bool GetButtonDown(int index) => index >= 0 && index < 3 && UnityEngine.Input.GetMouseButtonDown(index);
        public override bool GetAnyButtonDown() => GetButtonDown(0) || GetButtonDown(1) || GetButtonDown(2);
        public override float GetAxis(int index) => ElementValue(index);
    }

    public sealed class Joystick : Controller
    {
        readonly float[] motorLevels = new float[2];
        internal Joystick(int id, string name) { type = ControllerType.Joystick; this.id = id; this.name = name; }
        public bool supportsVibration { get; internal set; } = true;
        public void SetVibration(int motorIndex, float motorLevel) => SetVibration(motorIndex, motorLevel, 0f, false);
        public void SetVibration(int motorIndex, float motorLevel, bool stopOtherMotors) => SetVibration(motorIndex, motorLevel, 0f, stopOtherMotors);
        public void SetVibration(int motorIndex, float motorLevel, float duration) => SetVibration(motorIndex, motorLevel, duration, false);
        /// <summary>
        /// This stub only stores the clamped level, so no device vibrates and duration is ignored,
        /// leaving the level in place until it is reset; Rewired stops the motor after duration
        /// seconds.
        /// </summary>
        public void SetVibration(int motorIndex, float motorLevel, float duration, bool stopOtherMotors)
        {
            if (stopOtherMotors) StopVibration();
            if (motorIndex >= 0 && motorIndex < motorLevels.Length) motorLevels[motorIndex] = Mathf.Clamp01(motorLevel);
        }
        public void SetVibration(float leftMotorLevel, float rightMotorLevel) { motorLevels[0] = Mathf.Clamp01(leftMotorLevel); motorLevels[1] = Mathf.Clamp01(rightMotorLevel); }
        public void SetVibration(float leftMotorLevel, float rightMotorLevel, float leftMotorDuration, float rightMotorDuration) => SetVibration(leftMotorLevel, rightMotorLevel);
        public void StopVibration() { motorLevels[0] = 0f; motorLevels[1] = 0f; }
    }
}
