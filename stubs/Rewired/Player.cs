// Stand-in for Rewired: Player with per-frame action values from typed commands and its controller maps.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public class Player
    {
        class State { public float value, prev; }
        readonly Dictionary<int, State> states = new Dictionary<int, State>();

        public int id { get; }
        public string name { get; }
        public string descriptiveName { get; }
        public bool isPlaying { get; set; }
        public ControllerHelper controllers { get; }

        internal Player(int id, string name, string descriptiveName, bool human)
        {
            this.id = id; this.name = name; this.descriptiveName = descriptiveName; isPlaying = human;
            controllers = new ControllerHelper(this, human);
            if (human) { controllers.maps.LoadDefaultMaps(ControllerType.Keyboard); controllers.maps.LoadDefaultMaps(ControllerType.Mouse); }
        }

        internal void Reset()
        {
            states.Clear();
            isPlaying = controllers.hasKeyboard;
            controllers.RemoveLastActiveControllerChangedDelegate();
            controllers.maps.maps.Clear();
            if (controllers.hasKeyboard) { controllers.maps.LoadDefaultMaps(ControllerType.Keyboard); controllers.maps.LoadDefaultMaps(ControllerType.Mouse); }
        }

        internal void Refresh()
        {
            foreach (var a in ReInput.mapping.Actions)
            {
                if (!states.TryGetValue(a.id, out var s)) states[a.id] = s = new State();
                s.prev = s.value;
                s.value = isPlaying ? Evaluate(a) : 0f;
            }
        }

        float Evaluate(InputAction a)
        {
            float v = 0f;
            // Typed commands count only while some enabled map binds the action. When they sum to
            // a nonzero value, the bound keyboard and mouse elements are skipped rather than
            // combined with them. Rewired itself has no typed command source.
            if (controllers.maps.maps.Exists(m => m.enabled && m.ContainsAction(a.id)))
                foreach (var (n, sign) in a.commandNames) v += HeadlessInput.GetAction(n) * sign;
            if (v == 0f)
                foreach (var m in controllers.maps.maps)
                    if (m.enabled) foreach (var e in m.elements) if (e.actionId == a.id) v += e.Value();
            return Mathf.Clamp(v, -1f, 1f);
        }

        internal bool AnyKeyboardOrCommandInput()
        {
            foreach (var a in ReInput.mapping.Actions)
                foreach (var (n, _) in a.commandNames) if (HeadlessInput.GetAction(n) != 0f) return true;
            foreach (var m in controllers.maps.maps)
                if (m.controllerType == ControllerType.Keyboard)
                    foreach (var e in m.elements) if (e.Value() != 0f) return true;
            return false;
        }

        State S(int actionId) => states.TryGetValue(actionId, out var s) ? s : new State();
        int Id(string actionName) => ReInput.mapping.ActionId(actionName);

        public float GetAxis(int actionId) => S(actionId).value;
        public float GetAxis(string actionName) => GetAxis(Id(actionName));
        /// <summary>
        /// In this stub the raw value equals GetAxis. In Rewired the raw value leaves out digital
        /// axis simulation, so a keyboard-driven axis can read differently from the two calls
        /// there.
        /// </summary>
        public float GetAxisRaw(int actionId) => S(actionId).value;
        public float GetAxisRaw(string actionName) => GetAxisRaw(Id(actionName));
        public Vector2 GetAxis2D(int xAxisActionId, int yAxisActionId) => new Vector2(GetAxis(xAxisActionId), GetAxis(yAxisActionId));
        public Vector2 GetAxis2D(string xAxisActionName, string yAxisActionName) => GetAxis2D(Id(xAxisActionName), Id(yAxisActionName));
        /// <summary>
        /// This returns the same vector as GetAxis2D in this stub.
        /// </summary>
        public Vector2 GetAxis2DRaw(int xAxisActionId, int yAxisActionId) => GetAxis2D(xAxisActionId, yAxisActionId);
        public Vector2 GetAxis2DRaw(string xAxisActionName, string yAxisActionName) => GetAxis2D(xAxisActionName, yAxisActionName);

        public bool GetButton(int actionId) => S(actionId).value > 0f;
        public bool GetButton(string actionName) => GetButton(Id(actionName));
        public bool GetButtonDown(int actionId) { var s = S(actionId); return s.value > 0f && s.prev <= 0f; }
        public bool GetButtonDown(string actionName) => GetButtonDown(Id(actionName));
        public bool GetButtonUp(int actionId) { var s = S(actionId); return s.value <= 0f && s.prev > 0f; }
        public bool GetButtonUp(string actionName) => GetButtonUp(Id(actionName));
        public bool GetNegativeButton(int actionId) => S(actionId).value < 0f;
        public bool GetNegativeButton(string actionName) => GetNegativeButton(Id(actionName));
        public bool GetNegativeButtonDown(int actionId) { var s = S(actionId); return s.value < 0f && s.prev >= 0f; }
        public bool GetNegativeButtonDown(string actionName) => GetNegativeButtonDown(Id(actionName));

        public bool GetAnyButton() { foreach (var s in states.Values) if (s.value > 0f) return true; return false; }
        public bool GetAnyButtonDown() { foreach (var s in states.Values) if (s.value > 0f && s.prev <= 0f) return true; return false; }

        public void SetVibration(int motorIndex, float motorLevel) { foreach (var j in controllers.Joysticks) j.SetVibration(motorIndex, motorLevel); }
        public void SetVibration(int motorIndex, float motorLevel, float duration) { foreach (var j in controllers.Joysticks) j.SetVibration(motorIndex, motorLevel, duration); }
        public void SetVibration(int motorIndex, float motorLevel, float duration, bool stopOtherMotors) { foreach (var j in controllers.Joysticks) j.SetVibration(motorIndex, motorLevel, duration, stopOtherMotors); }
        public void StopVibration() { foreach (var j in controllers.Joysticks) j.StopVibration(); }

        public sealed class ControllerHelper
        {
            readonly Player player;
            readonly bool human;
            event PlayerActiveControllerChangedDelegate lastActiveChanged;
            internal ControllerHelper(Player player, bool human) { this.player = player; this.human = human; maps = new MapHelper(player); }
            public MapHelper maps { get; }
            /// <summary>
            /// Here hasKeyboard is read-only and follows the human flag, while Rewired lets it be
            /// set to assign or remove the keyboard.
            /// </summary>
            public bool hasKeyboard => human;
            public Keyboard Keyboard => human ? ReInput.controllers.Keyboard : null;
            public Mouse Mouse => human ? ReInput.controllers.Mouse : null;
            /// <summary>
            /// A human player sees every joystick in ReInput, with no per-player assignment.
            /// Rewired lists only the joysticks assigned to that player.
            /// </summary>
            public IList<Joystick> Joysticks => human ? ReInput.controllers.Joysticks : new List<Joystick>().AsReadOnly();
            public int joystickCount => Joysticks.Count;
            public int controllerCount => Joysticks.Count + (human ? 2 : 0);
            public IEnumerable<Controller> Controllers { get { if (!human) yield break; foreach (var c in ReInput.controllers.Controllers) yield return c; } }
            public Controller GetController(ControllerType type, int controllerId) => human ? ReInput.controllers.GetController(type, controllerId) : null;
            public Controller GetLastActiveController() => human ? ReInput.controllers.GetLastActiveController() : null;
            public Controller GetLastActiveController(ControllerType type) => human ? ReInput.controllers.GetLastActiveController(type) : null;
            public void AddLastActiveControllerChangedDelegate(PlayerActiveControllerChangedDelegate d) => lastActiveChanged += d;
            public void RemoveLastActiveControllerChangedDelegate(PlayerActiveControllerChangedDelegate d) => lastActiveChanged -= d;
            public void RemoveLastActiveControllerChangedDelegate() => lastActiveChanged = null;
            internal void NotifyLastActive(Controller c) { if (human) lastActiveChanged?.Invoke(player, c); }
        }

        public sealed class MapHelper
        {
            readonly Player player;
            internal readonly List<ControllerMap> maps = new List<ControllerMap>();
            internal MapHelper(Player player) { this.player = player; }


            public IEnumerable<ControllerMap> GetAllMapsInCategory(int categoryId) => maps.FindAll(m => m.categoryId == categoryId);
            public IEnumerable<ControllerMap> GetAllMapsInCategory(string categoryName) => GetAllMapsInCategory(ReInput.mapping.GetMapCategoryId(categoryName));
            public IEnumerable<ControllerMap> GetAllMapsInCategory(int categoryId, ControllerType controllerType) => maps.FindAll(m => m.categoryId == categoryId && m.controllerType == controllerType);
            public ControllerMap GetMap(int mapId) => maps.Find(m => m.id == mapId);
            public ControllerMap GetMap(ControllerType controllerType, int controllerId, int categoryId, int layoutId) =>
                maps.Find(m => m.controllerType == controllerType && m.controllerId == controllerId && m.categoryId == categoryId && m.layoutId == layoutId);
            /// <summary>
            /// In this stub layoutName is ignored and layout 0 is always searched, while Rewired
            /// looks the layout up by its name.
            /// </summary>
            public ControllerMap GetMap(ControllerType controllerType, int controllerId, string categoryName, string layoutName) =>
                GetMap(controllerType, controllerId, ReInput.mapping.GetMapCategoryId(categoryName), 0);

            public IEnumerable<ActionElementMap> ElementMapsWithAction(int actionId, bool skipDisabledMaps) => Collect(null, actionId, skipDisabledMaps);
            public IEnumerable<ActionElementMap> ElementMapsWithAction(string actionName, bool skipDisabledMaps) => ElementMapsWithAction(ReInput.mapping.ActionId(actionName), skipDisabledMaps);
            public IEnumerable<ActionElementMap> ElementMapsWithAction(ControllerType controllerType, int actionId, bool skipDisabledMaps) => Collect(controllerType, actionId, skipDisabledMaps);
            public int GetElementMapsWithAction(int actionId, bool skipDisabledMaps, List<ActionElementMap> results) => Fill(Collect(null, actionId, skipDisabledMaps), results);
            public int GetElementMapsWithAction(ControllerType controllerType, int actionId, bool skipDisabledMaps, List<ActionElementMap> results) => Fill(Collect(controllerType, actionId, skipDisabledMaps), results);
            public int GetElementMapsWithAction(ControllerType controllerType, int controllerId, int actionId, bool skipDisabledMaps, List<ActionElementMap> results) =>
                Fill(Collect(controllerType, actionId, skipDisabledMaps).FindAll(e => e.controllerMap.controllerId == controllerId), results);
            public ActionElementMap GetFirstElementMapWithAction(int actionId, bool skipDisabledMaps) { var l = Collect(null, actionId, skipDisabledMaps); return l.Count > 0 ? l[0] : null; }
            public ActionElementMap GetFirstElementMapWithAction(ControllerType controllerType, int actionId, bool skipDisabledMaps) { var l = Collect(controllerType, actionId, skipDisabledMaps); return l.Count > 0 ? l[0] : null; }
            public ActionElementMap GetFirstElementMapWithAction(string actionName, bool skipDisabledMaps) => GetFirstElementMapWithAction(ReInput.mapping.ActionId(actionName), skipDisabledMaps);

            List<ActionElementMap> Collect(ControllerType? type, int actionId, bool skipDisabled)
            {
                var r = new List<ActionElementMap>();
                foreach (var m in maps)
                    if ((type == null || m.controllerType == type) && (!skipDisabled || m.enabled))
                        r.AddRange(m.elements.FindAll(e => e.actionId == actionId));
                return r;
            }
            static int Fill(List<ActionElementMap> found, List<ActionElementMap> results)
            {
                if (results == null) return found.Count;
                results.Clear(); results.AddRange(found);
                return found.Count;
            }

            public void LoadDefaultMaps(ControllerType controllerType)
            {
                maps.RemoveAll(m => m.controllerType == controllerType);
                maps.AddRange(DefaultMaps.Build(controllerType));
            }
        }
    }
}
