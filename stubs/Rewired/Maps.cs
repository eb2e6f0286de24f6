// Stand-in for Rewired: actions, categories, controller maps and element maps (live key bindings).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public class InputAction
    {
        public int id { get; internal set; }
        public string name { get; internal set; }
        public string descriptiveName { get; internal set; }
        public string positiveDescriptiveName { get; internal set; }
        public string negativeDescriptiveName { get; internal set; }
        public InputActionType type { get; internal set; }
        public int categoryId { get; internal set; }
        internal readonly List<(string name, float sign)> commandNames = new List<(string, float)>();
    }

    public class InputCategory
    {
        public int id { get; internal set; }
        public string name { get; internal set; }
        public string descriptiveName => name;
    }
    public class InputMapCategory : InputCategory { }
    public class InputActionCategory : InputCategory { }

    public struct ElementAssignment
    {
        public ElementAssignmentType type;
        public int elementMapId, elementIdentifierId, actionId;
        public AxisRange axisRange;
        public KeyCode keyboardKey;
        public ModifierKeyFlags modifierKeys;
        public Pole axisContribution;
        public bool invert;

        public ElementAssignment(KeyCode keyboardKey, ModifierKeyFlags modifierKeys, int actionId, Pole axisContribution, int elementMapId = -1)
        {
            type = ElementAssignmentType.KeyboardKey; this.keyboardKey = keyboardKey; this.modifierKeys = modifierKeys;
            this.actionId = actionId; this.axisContribution = axisContribution; this.elementMapId = elementMapId;
            elementIdentifierId = (int)ReInput.ToKeyboardKeyCode(keyboardKey); axisRange = AxisRange.Positive; invert = false;
        }
        public ElementAssignment(ElementAssignmentType type, int elementIdentifierId, AxisRange axisRange, KeyCode keyboardKey,
            ModifierKeyFlags modifierKeys, int actionId, Pole axisContribution, bool invert, int elementMapId = -1)
        {
            this.type = type; this.elementIdentifierId = elementIdentifierId; this.axisRange = axisRange; this.keyboardKey = keyboardKey;
            this.modifierKeys = modifierKeys; this.actionId = actionId; this.axisContribution = axisContribution; this.invert = invert;
            this.elementMapId = elementMapId;
        }
        public ElementAssignment(int elementIdentifierId, int actionId, Pole axisContribution, int elementMapId = -1)
            : this(ElementAssignmentType.Button, elementIdentifierId, AxisRange.Positive, KeyCode.None, ModifierKeyFlags.None, actionId, axisContribution, false, elementMapId) { }
    }

    public class ActionElementMap
    {
        static int nextId = 1;
        public int id { get; internal set; } = nextId++;
        public int actionId { get; internal set; }
        public ControllerElementType elementType { get; internal set; }
        public int elementIdentifierId { get; internal set; }
        public Pole axisContribution { get; internal set; }
        public AxisRange axisRange { get; internal set; }
        public bool invert { get; internal set; }
        public KeyboardKeyCode keyboardKeyCode { get; internal set; }
        public ModifierKeyFlags modifierKeyFlags { get; internal set; }
        public ControllerMap controllerMap { get; internal set; }
        public bool enabled { get; set; } = true;
        public KeyCode keyCode => ReInput.ToKeyCode(keyboardKeyCode);

        internal void Assign(ElementAssignment a)
        {
            actionId = a.actionId; axisContribution = a.axisContribution; invert = a.invert; modifierKeyFlags = a.modifierKeys;
            if (a.type == ElementAssignmentType.KeyboardKey || (controllerMap != null && controllerMap.controllerType == ControllerType.Keyboard))
            {
                keyboardKeyCode = ReInput.ToKeyboardKeyCode(a.keyboardKey);
                elementIdentifierId = (int)keyboardKeyCode; elementType = ControllerElementType.Button; axisRange = AxisRange.Positive;
            }
            else
            {
                elementIdentifierId = a.elementIdentifierId; axisRange = a.axisRange;
                elementType = a.type == ElementAssignmentType.Button ? ControllerElementType.Button : ControllerElementType.Axis;
            }
        }

        // Signed contribution of this element to its action right now.
        internal float Value()
        {
            if (!enabled || controllerMap == null) return 0f;
            float v = 0f;
            // Joystick maps give 0 here because only keyboard and mouse maps are read, so joystick
            // bindings never drive an action; Rewired reads joystick elements as well.
            if (controllerMap.controllerType == ControllerType.Keyboard)
            {
                if (keyboardKeyCode != KeyboardKeyCode.None && Keyboard.KeyHeld(keyCode) && Keyboard.ModifiersHeld(modifierKeyFlags)) v = 1f;
            }
            else if (controllerMap.controllerType == ControllerType.Mouse)
            {
                v = Mouse.ElementValue(elementIdentifierId);
                if (elementType == ControllerElementType.Axis)
                {
                    if (axisRange == AxisRange.Positive) v = Mathf.Max(0f, v);
                    else if (axisRange == AxisRange.Negative) v = -Mathf.Min(0f, v);
                    if (invert) v = -v;
                }
                else v = v != 0f ? 1f : 0f;
            }
            return axisContribution == Pole.Negative ? -v : v;
        }
    }

    public class ControllerMap
    {
        static int nextId = 1;
        internal readonly List<ActionElementMap> elements = new List<ActionElementMap>();
        public int id { get; } = nextId++;
        public bool enabled { get; set; } = true;
        public int categoryId { get; internal set; }
        public int layoutId { get; internal set; }
        public ControllerType controllerType { get; internal set; }
        public int controllerId { get; internal set; }
        public Controller controller => ReInput.controllers.GetController(controllerType, controllerId);
        public string name => controllerType + " " + ReInput.mapping.MapCategoryName(categoryId);

        public bool ContainsAction(int actionId) => elements.Exists(x => x.actionId == actionId);
        public IEnumerable<ActionElementMap> ElementMapsWithAction(int actionId) => elements.FindAll(x => x.actionId == actionId);
        public IEnumerable<ActionElementMap> ElementMapsWithAction(string actionName) => ElementMapsWithAction(ReInput.mapping.ActionId(actionName));
        public ActionElementMap[] GetElementMapsWithAction(int actionId) => elements.FindAll(x => x.actionId == actionId).ToArray();
        public int GetElementMapsWithAction(int actionId, List<ActionElementMap> results)
        {
            if (results == null) return 0;
            results.Clear();
            results.AddRange(elements.FindAll(x => x.actionId == actionId));
            return results.Count;
        }
        public ActionElementMap GetFirstElementMapWithAction(int actionId) => elements.Find(x => x.actionId == actionId);
        public ActionElementMap GetFirstElementMapWithAction(string actionName) => GetFirstElementMapWithAction(ReInput.mapping.ActionId(actionName));
        public ActionElementMap GetFirstElementMapMatch(Predicate<ActionElementMap> predicate) => elements.Find(predicate);
        public ActionElementMap GetElementMap(int elementMapId) => elements.Find(x => x.id == elementMapId);

        public bool DeleteElementMap(int elementMapId) => elements.RemoveAll(x => x.id == elementMapId) > 0;
        public bool DeleteElementMapsWithAction(int actionId) => elements.RemoveAll(x => x.actionId == actionId) > 0;

        public bool ReplaceOrCreateElementMap(ElementAssignment assignment) => ReplaceOrCreateElementMap(assignment, out _);
        /// <summary>
        /// In this stub the method returns true in every case and applies the assignment without
        /// checking it, while Rewired's return value reports whether the element map could be
        /// replaced or created.
        /// </summary>
        public bool ReplaceOrCreateElementMap(ElementAssignment assignment, out ActionElementMap result)
        {
            result = assignment.elementMapId >= 0 ? GetElementMap(assignment.elementMapId) : null;
            if (result == null) { result = new ActionElementMap { controllerMap = this }; elements.Add(result); }
            result.Assign(assignment);
            return true;
        }
        public bool CreateElementMap(ElementAssignment assignment)
        {
            assignment.elementMapId = -1;
            return ReplaceOrCreateElementMap(assignment);
        }
        public bool CreateElementMap(int actionId, Pole axisContribution, KeyCode keyCode, ModifierKeyFlags modifierKeyFlags)
        {
            if (controllerType != ControllerType.Keyboard) return false;
            return CreateElementMap(new ElementAssignment(keyCode, modifierKeyFlags, actionId, axisContribution));
        }
        public bool CreateElementMap(int actionId, Pole axisContribution, int elementIdentifierId, ControllerElementType elementType, AxisRange axisRange, bool invert)
        {
            var type = elementType == ControllerElementType.Button ? ElementAssignmentType.Button
                : axisRange == AxisRange.Full ? ElementAssignmentType.FullAxis : ElementAssignmentType.SplitAxis;
            if (controllerType == ControllerType.Keyboard)
                return CreateElementMap(new ElementAssignment(ReInput.ToKeyCode((KeyboardKeyCode)elementIdentifierId), ModifierKeyFlags.None, actionId, axisContribution));
            return CreateElementMap(new ElementAssignment(type, elementIdentifierId, axisRange, KeyCode.None, ModifierKeyFlags.None, actionId, axisContribution, invert));
        }

        internal ControllerMap Add(int actionId, KeyboardKeyCode key, Pole pole = Pole.Positive)
        {
            CreateElementMap(actionId, pole, ReInput.ToKeyCode(key), ModifierKeyFlags.None);
            return this;
        }
        internal ControllerMap Add(int actionId, MouseInputElement element, Pole pole = Pole.Positive)
        {
            bool axis = element <= MouseInputElement.Axis3;
            CreateElementMap(actionId, pole, (int)element, axis ? ControllerElementType.Axis : ControllerElementType.Button, AxisRange.Full, false);
            return this;
        }
    }

    public class KeyboardMap : ControllerMap { public KeyboardMap() { controllerType = ControllerType.Keyboard; } }
    public class MouseMap : ControllerMap { public MouseMap() { controllerType = ControllerType.Mouse; } }
    public class JoystickMap : ControllerMap { public JoystickMap() { controllerType = ControllerType.Joystick; } }
}
