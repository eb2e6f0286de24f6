/*
 * Shows the player a localized dialog for DialogKey, then invokes OnDialogEnd once the player's
 * OnDialogClose event fires.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class DialogHelper : MonoBehaviour
{
	public string DialogKey;

	public UnityEvent OnDialogEnd;

	public void ShowDialog()
	{
		MasterManager.Scene.Player.ShowDialog(MasterManager.LocalizationManager.GetString(DialogKey, _uppercase: false, _ignoreSpecialChars: false), TextAlignmentOptions.TopLeft);
		PlayerBehaviour player = MasterManager.Scene.Player;
		player.OnDialogClose += PlayEvent;
	}

	private void PlayEvent()
	{
		if (OnDialogEnd != null)
		{
			OnDialogEnd.Invoke();
		}
	}
}
