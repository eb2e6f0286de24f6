/*
 * Writes either the final game time or the coin count into a 3D text label.
 */
using UnityEngine;
using TMPro;

public class DisplayTime : MonoBehaviour
{
    public TextMeshPro TimeText;

    public void ShowTimer()
    {
        // The timer is stopped first, so the string shown is the final time.
        MasterManager.GameTimer.StopTimer();
        var time = MasterManager.GameTimer.GetTimeString();
        TimeText.text = time;
    }

    public void ShowPoints()
    {
        // Any language other than Spanish (Spain) gets the English word.
        TimeText.text = MasterManager.Scene.Coins.ToString() + (MasterManager.LocalizationManager.CurrentLanguage == LocalizationManager.Language.SpanishSpain ? " Monedas" : " Coins");
    }
}
