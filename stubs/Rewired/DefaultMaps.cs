// Stand-in for Rewired: the default keyboard and mouse maps each human player starts with.
using System.Collections.Generic;
using A = RewiredConsts.Action;
using C = RewiredConsts.Category;
using L = RewiredConsts.Layout;

namespace Rewired
{
    internal static class DefaultMaps
    {
        /// <summary>
        /// This stub builds the bindings in code; Rewired takes each player's default maps from the
        /// data set up in its Input Manager.
        /// </summary>
        internal static List<ControllerMap> Build(ControllerType type)
        {
            var r = new List<ControllerMap>();
            if (type == ControllerType.Keyboard)
            {
                var play = new KeyboardMap { categoryId = C.DEFAULT, layoutId = L.Keyboard.DEFAULT };
                play.Add(A.MOVE_HORIZONTAL, KeyboardKeyCode.D).Add(A.MOVE_HORIZONTAL, KeyboardKeyCode.A, Pole.Negative)
                    .Add(A.MOVE_VERTICAL, KeyboardKeyCode.W).Add(A.MOVE_VERTICAL, KeyboardKeyCode.S, Pole.Negative)
                    .Add(A.INTERACT, KeyboardKeyCode.E).Add(A.RUN, KeyboardKeyCode.LeftShift)
                    .Add(A.ROTATE_CAMERA, KeyboardKeyCode.C).Add(A.ROTATE_CAMERA, KeyboardKeyCode.Z, Pole.Negative)
                    .Add(A.RESET_CAMERA, KeyboardKeyCode.X).Add(A.DODGE, KeyboardKeyCode.Space)
                    .Add(A.TACKLE, KeyboardKeyCode.F).Add(A.CHANGE_TARGET, KeyboardKeyCode.Q)
                    .Add(A.RELOAD, KeyboardKeyCode.R).Add(A.APTITUDE, KeyboardKeyCode.G)
                    .Add(A.INVENTORY, KeyboardKeyCode.I).Add(A.INVENTORY, KeyboardKeyCode.Tab)
                    .Add(A.MAP, KeyboardKeyCode.M).Add(A.PAUSE_MENU, KeyboardKeyCode.Escape)
                    .Add(A.QUICK_SLOT_1, KeyboardKeyCode.Alpha1).Add(A.QUICK_SLOT_2, KeyboardKeyCode.Alpha2)
                    .Add(A.QUICK_SLOT_3, KeyboardKeyCode.Alpha3).Add(A.QUICK_SLOT_4, KeyboardKeyCode.Alpha4);
                var menus = new KeyboardMap { categoryId = C.MENUS, layoutId = L.Keyboard.DEFAULT };
                menus.Add(A.CONFIRM, KeyboardKeyCode.Return).Add(A.CONFIRM, KeyboardKeyCode.KeypadEnter)
                    .Add(A.CONFIRM, KeyboardKeyCode.Escape, Pole.Negative).Add(A.CONFIRM, KeyboardKeyCode.Backspace, Pole.Negative)
                    .Add(A.SWITCH_TAB, KeyboardKeyCode.PageDown).Add(A.SWITCH_TAB, KeyboardKeyCode.PageUp, Pole.Negative)
                    .Add(A.MOVE_ITEM, KeyboardKeyCode.T).Add(A.UNEQUIP_PERK, KeyboardKeyCode.U)
                    .Add(A.MOVE_HORIZONTAL, KeyboardKeyCode.RightArrow).Add(A.MOVE_HORIZONTAL, KeyboardKeyCode.LeftArrow, Pole.Negative)
                    .Add(A.MOVE_VERTICAL, KeyboardKeyCode.UpArrow).Add(A.MOVE_VERTICAL, KeyboardKeyCode.DownArrow, Pole.Negative);
                r.Add(play); r.Add(menus);
            }
            else if (type == ControllerType.Mouse)
            {
                var play = new MouseMap { categoryId = C.DEFAULT, layoutId = L.Mouse.DEFAULT };
                play.Add(A.ATTACK, MouseInputElement.Button0).Add(A.AIM, MouseInputElement.Button1)
                    .Add(A.CAMERA_HORIZONTAL, MouseInputElement.Axis1).Add(A.CAMERA_VERTICAL, MouseInputElement.Axis2);
                var menus = new MouseMap { categoryId = C.MENUS, layoutId = L.Mouse.DEFAULT };
                menus.Add(A.CONFIRM, MouseInputElement.Button1, Pole.Negative).Add(A.SCROLL, MouseInputElement.Axis3);
                r.Add(play); r.Add(menus);
            }
            return r;
        }
    }
}
