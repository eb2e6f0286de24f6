// Stand-in for Rewired: ReInput (players, controllers, mapping) and the per-frame input refresh.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        public static PlayerHelper players { get; }
        public static ControllerHelper controllers { get; }
        public static MappingHelper mapping { get; }
        public static float unscaledTime { get; private set; }
        public static int frame { get; private set; }
        public static event Action InputSourceUpdateEvent;

        static readonly Dictionary<KeyboardKeyCode, KeyCode> toKeyCode = new Dictionary<KeyboardKeyCode, KeyCode>();
        static readonly Dictionary<KeyCode, KeyboardKeyCode> toKeyboard = new Dictionary<KeyCode, KeyboardKeyCode>();

        static ReInput()
        {
            mapping = new MappingHelper();
            controllers = new ControllerHelper();
            players = new PlayerHelper();
            EngineLoop.PreUpdate += Refresh;
        }

        public static KeyCode ToKeyCode(KeyboardKeyCode k)
        {
            if (!toKeyCode.TryGetValue(k, out var c))
                toKeyCode[k] = c = Enum.TryParse(k.ToString(), out KeyCode p) && Enum.IsDefined(typeof(KeyCode), p) ? p : KeyCode.None;
            return c;
        }
        public static KeyboardKeyCode ToKeyboardKeyCode(KeyCode k)
        {
            if (!toKeyboard.TryGetValue(k, out var c))
                toKeyboard[k] = c = Enum.TryParse(k.ToString(), out KeyboardKeyCode p) && Enum.IsDefined(typeof(KeyboardKeyCode), p) ? p : KeyboardKeyCode.None;
            return c;
        }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void ResetOnBoot()
        {
            frame = 0; unscaledTime = 0f;
            controllers.Reset();
            foreach (var p in players.AllPlayers) p.Reset();
        }

        static void Refresh()
        {
            frame++;
            unscaledTime += Time.unscaledDeltaTime;
            foreach (var p in players.AllPlayers) p.Refresh();
            controllers.DetectActivity();
            InputSourceUpdateEvent?.Invoke();
        }

        public sealed class PlayerHelper
        {
            readonly List<Player> players = new List<Player>();
            readonly List<Player> all = new List<Player>();
            internal PlayerHelper()
            {
                var system = new Player(RewiredConsts.Player.SYSTEM, "SYSTEM", "System", false);
                var main = new Player(RewiredConsts.Player.PLAYER, "Player0", "Player 0", true);
                all.Add(system); all.Add(main); players.Add(main);
            }
            public IList<Player> AllPlayers => all.AsReadOnly();
            public Player GetPlayer(int playerId) => all.Find(p => p.id == playerId);
            public Player GetPlayer(string playerName) => all.Find(p => p.name == playerName || p.descriptiveName == playerName);
        }

        public sealed class ControllerHelper
        {
            readonly List<Joystick> joysticks = new List<Joystick>();
            Controller lastActive;
            internal ControllerHelper() { Keyboard = new Keyboard(); Mouse = new Mouse(); lastActive = Keyboard; }
            internal void Reset() { lastActive = Keyboard; lastActiveChanged = null; StopVibration(); }
            public Keyboard Keyboard { get; }
            public Mouse Mouse { get; }
            public IList<Joystick> Joysticks => joysticks.AsReadOnly();
            public int joystickCount => joysticks.Count;
            public int controllerCount => joysticks.Count + 2;
            public IEnumerable<Controller> Controllers { get { yield return Keyboard; yield return Mouse; foreach (var j in joysticks) yield return j; } }
            public Controller GetController(ControllerType type, int controllerId) => type switch
            {
                ControllerType.Keyboard => Keyboard, ControllerType.Mouse => Mouse,
                ControllerType.Joystick => joysticks.Find(j => j.id == controllerId), _ => null
            };
            public Controller GetLastActiveController() => lastActive;
            /// <summary>
            /// For joysticks this returns the first joystick rather than the last one used, and for
            /// other types it returns that controller whether or not it was used. Rewired tracks
            /// the last active controller of each type.
            /// </summary>
            public Controller GetLastActiveController(ControllerType type) => type == ControllerType.Joystick ? (joysticks.Count > 0 ? joysticks[0] : null) : GetController(type, 0);
            /// <summary>
            /// Joysticks are left out here, while Rewired checks every controller.
            /// </summary>
            public bool GetAnyButton() => Keyboard.GetAnyButton() || Mouse.GetAnyButton();
            public bool GetAnyButtonDown() => Keyboard.GetAnyButtonDown() || Mouse.GetAnyButtonDown();
            public void StopVibration() { foreach (var j in joysticks) j.StopVibration(); }

            event ActiveControllerChangedDelegate lastActiveChanged;
            public void AddLastActiveControllerChangedDelegate(ActiveControllerChangedDelegate d) => lastActiveChanged += d;
            public void RemoveLastActiveControllerChangedDelegate(ActiveControllerChangedDelegate d) => lastActiveChanged -= d;
            public void RemoveLastActiveControllerChangedDelegate() => lastActiveChanged = null;

            // Mouse buttons or movement make the mouse active; keys or typed actions make the keyboard active.
            internal void DetectActivity()
            {
                Controller now = null;
                // No joystick ever becomes the last active controller in this stub, unlike
                // Rewired.
                if (Mouse.GetAnyButton() || Mouse.Moved()) now = Mouse;
                else if (players.GetPlayer(0).AnyKeyboardOrCommandInput()) now = Keyboard;
                if (now == null || now == lastActive) return;
                lastActive = now;
                lastActiveChanged?.Invoke(now);
                foreach (var p in players.AllPlayers) p.controllers.NotifyLastActive(now);
            }
        }

        public sealed class MappingHelper
        {
            static readonly HashSet<int> axisActions = new HashSet<int> { 0, 1, 6, 10, 22, 24, 31, 32, 33 };
            static readonly (int id, string name, float sign)[] aliases =
            {
                (0, "Move Right", 1), (0, "Move Left", -1), (1, "Move Forward", 1), (1, "Move Back", -1),
                (6, "Rotate Camera Right", 1), (6, "Rotate Camera Left", -1), (10, "Next Target", 1), (10, "Previous Target", -1),
                (22, "Confirm", 1), (22, "Cancel", -1), (24, "Next Tab", 1), (24, "Previous Tab", -1),
                (31, "Scroll Up", 1), (31, "Scroll Down", -1)
            };
            readonly List<InputAction> actions = new List<InputAction>();
            readonly List<InputCategory> actionCategories = new List<InputCategory>();
            readonly List<InputMapCategory> mapCategories = new List<InputMapCategory>();

            internal MappingHelper()
            {
                foreach (var f in typeof(RewiredConsts.Category).GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    int id = (int)f.GetValue(null);
                    string n = Pretty(f.Name);
                    actionCategories.Add(new InputActionCategory { id = id, name = n });
                    mapCategories.Add(new InputMapCategory { id = id, name = n });
                }
                foreach (var f in typeof(RewiredConsts.Action).GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    var info = f.GetCustomAttribute<Dev.ActionIdFieldInfoAttribute>();
                    int id = (int)f.GetValue(null);
                    string n = info?.friendlyName ?? Pretty(f.Name);
                    var cat = actionCategories.Find(c => string.Equals(c.name, info?.categoryName, StringComparison.OrdinalIgnoreCase));
                    var a = new InputAction
                    {
                        id = id, name = n, descriptiveName = n, categoryId = cat?.id ?? 0,
                        type = axisActions.Contains(id) ? InputActionType.Axis : InputActionType.Button,
                        positiveDescriptiveName = n, negativeDescriptiveName = n
                    };
                    a.commandNames.Add((n, 1f));
                    if (Pretty(f.Name) != n) a.commandNames.Add((Pretty(f.Name), 1f));
                    actions.Add(a);
                }
                foreach (var (id, name, sign) in aliases)
                {
                    var a = GetAction(id);
                    if (a == null) continue;
                    a.commandNames.Add((name, sign));
                    if (sign > 0) a.positiveDescriptiveName = name; else a.negativeDescriptiveName = name;
                }
            }

            static string Pretty(string constant)
            {
                var parts = constant.ToLowerInvariant().Split('_', StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < parts.Length; i++) parts[i] = char.ToUpperInvariant(parts[i][0]) + parts[i].Substring(1);
                return string.Join(" ", parts);
            }

            public IList<InputAction> Actions => actions.AsReadOnly();
            public InputAction GetAction(int actionId) => actions.Find(a => a.id == actionId);
            public InputAction GetAction(string actionName) => actions.Find(a => a.name == actionName)
                ?? actions.Find(a => string.Equals(a.name, actionName, StringComparison.OrdinalIgnoreCase) || a.commandNames.Exists(c => c.sign > 0 && string.Equals(c.name, actionName, StringComparison.OrdinalIgnoreCase)));
            public InputMapCategory GetMapCategory(int categoryId) => mapCategories.Find(c => c.id == categoryId);
            public InputMapCategory GetMapCategory(string name) => mapCategories.Find(c => c.name == name);
            public int GetMapCategoryId(string name) => GetMapCategory(name)?.id ?? -1;
            internal int ActionId(string actionName) => GetAction(actionName)?.id ?? -1;
            internal string MapCategoryName(int id) => GetMapCategory(id)?.name ?? id.ToString();
        }
    }
}
