/*
 * Option that cycles through ValueKeys with left and right steps, wrapping at both ends. It shows
 * the chosen entry either as a localization key or as raw text. Every change goes through the
 * Selection setter to OnSelectionChanged, which reports the index and flags the menu as changed.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuSelectorParameter : MenuOptionParameter
{
    public LocalizedText OptionName;
    [Space]
    public bool UseKeys = true;
    public string[] ValueKeys;
    int selection;
    public int Selection
    {
        get { return selection; }
        set
        {
            OnSelectionChanged(value);
        }
    }

    [Space]
    public Button RightButton;
    public Button LeftButton;

    /// <summary>
    /// With three keys, stepping next from 2 wraps to 0, and stepping back from 0 wraps to 2.
    /// </summary>
    public void ChangeSelection(bool _next)
    {
        int m_Selection = selection;
        if (_next)
        {
            ++m_Selection;
            if (m_Selection >= ValueKeys.Length)
                m_Selection = 0;
            Selection = m_Selection;
        }
        else
        {
            --m_Selection;
            if (m_Selection < 0)
                m_Selection = ValueKeys.Length - 1;
            Selection = m_Selection;
        }

        MasterManager.Menu.PlayUISound(MasterManager.Menu.ConfirmSnd);
    }

    void OnSelectionChanged(int _value)
    {
        selection = _value;
        if (UseKeys)
        {
            OptionName.enabled = true;
            OptionName.StringKey = ValueKeys[selection];
        }
        else
        {
            OptionName.enabled = false;
            // The raw-text branch clamps the index into the array's range before reading it.
            int selection = Mathf.Clamp(this.selection, 0, ValueKeys.Length - 1);
            OptionName.TextComponent.text = ValueKeys[selection];
        }

        // Reports the index, then the parameter ID; for example, index 2 of parameter 5 gives "2
        // 5".
        OnValueChanged?.Invoke(_value.ToString() + " " + ParameterID.ToString());
        MasterManager.Menu.ValueChanged = true;
    }
}
