/*
 * Menu entry that starts rebinding one input action. RemapKey hands the action and axis to the
 * menu, shows the prompt, and records the key currently bound to that action on keyboard or mouse.
 */
using Rewired;
using UnityEngine;
using UnityEngine.UI;

public class MenuKeybindingParameter : MenuOptionParameter
{
    public int ActionID;
    public int Axis;
    public void RemapKey()
    {
        MasterManager.Menu.actionToAssign = ActionID;
        MasterManager.Menu.axisToAssign = Axis;
        MasterManager.Menu.ShowKeybindingMsg();
        MasterManager.Menu.PlayUISound(MasterManager.Menu.ConfirmSnd);

        foreach (ControllerMap map in MasterManager.InputManager.Input.controllers.maps.GetAllMapsInCategory(0))
        {
            bool isKeyboard = map.controllerType == ControllerType.Keyboard;
            bool isMouse = map.controllerType == ControllerType.Mouse;
            if ((isKeyboard || isMouse) && map.ContainsAction(ActionID))
            {
                // An Axis below zero looks for an element with axis contribution 1, and any other
                // value looks for 0; for example, Axis -1 selects contribution 1. If several maps
                // match, the last one found sets lastKey.
                ActionElementMap actionElementMap = map.GetFirstElementMapMatch(x => x.actionId == ActionID && (int)x.axisContribution == (Axis < 0 ? 1 : 0));
                if (actionElementMap != null)
                {
                    MasterManager.Menu.lastKey = MasterManager.Menu.GetKeyCodeFromActionElement(actionElementMap);
                }
            }
        }
    }
}
