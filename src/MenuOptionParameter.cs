/*
 * Abstract option carrying a parameter ID and a callback that takes "value id" strings.
 */
using UnityEngine;
using UnityEngine.Events;

public abstract class MenuOptionParameter : MenuOption
{
	public int ParameterID;
    public UnityAction<string> OnValueChanged;
}
