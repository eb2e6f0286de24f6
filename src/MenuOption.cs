/*
 * Base menu entry: it holds a localization key for its label, switches font and colour when
 * highlighted, and invokes OnSelect when chosen.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MenuOption : MonoBehaviour
{
	public string NameKey;

	[Space]
	public LocalizedText LocalizedTxt;

	[Space]
	public TextMeshProUGUI Text;
	public bool ChangeTextColorOnSelection;

	[Space]
	public UnityEvent OnSelect;
	public EventTrigger EvtTrigger;

	[Space]
	public Transform Trf;

	[Space]
	public bool Grid;

	[HideInInspector]
	public bool eventsAdded;

	public void UpdateOptionName ()
	{ 
		LocalizedTxt.StringKey = NameKey;
	}

	/// <summary>
	/// Selected text becomes bold and black, unselected text regular and white; nothing changes
	/// unless ChangeTextColorOnSelection is set.
	/// </summary>
	public void HighlightOption (bool _select)
	{
		if (!ChangeTextColorOnSelection)
			return;

		Text.font = _select ? MasterManager.Menu.BoldFont : MasterManager.Menu.RegularFont;
		Text.color = _select ? Color.black : Color.white;
	}

	public void SelectOption ()
	{
		HighlightOption(true);
		OnSelect?.Invoke();
	}
}
