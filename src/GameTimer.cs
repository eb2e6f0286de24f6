/*
 * Counts unscaled play time while started and registers itself on MasterManager. Each counted
 * frame adds the unscaled delta to both the local clock and the saved total runs time. Frames are
 * skipped while stopped or while either of two specific in-game menus is open.
 */
using UnityEngine;

public class GameTimer : MonoBehaviour
{
    private bool start;
    private float currentTime;

    public string GetTimeString()
    {

        float timer = currentTime;

        return FormatTime(timer);
    }

    public float GetTime()
    {
        return currentTime;
    }

    public string FormatTime(float time)
    {
        // For 3725.9 seconds: hours 1, minutes 2, seconds 5, giving 01:02:05; fractions are
        // truncated.
        int hours = (int)time / 3600;
        int minutes = (int)(time % 3600) / 60;
        int seconds = (int)(time % 3600) % 60;

        return string.Format("{0:00}:{1:00}:{2:00}", hours, minutes, seconds);
    }

    public void StartTimer()
    {
        start = true;
    }

    public void StopTimer()
    {
        start = false;
    }

    private void Awake()
    {
        MasterManager.GameTimer = this;
    }

    void Update()
    {
        if ((MasterManager.Scene.InGameMenu && MasterManager.Scene.MenuID == 50) || (!start || (MasterManager.Scene.InGameMenu && MasterManager.Scene.MenuID == 10)))
            return;

        currentTime += Time.unscaledDeltaTime;

        MasterManager.SaveGameManager.CurrentData.GameStats.TotalRunsTime += Time.unscaledDeltaTime;
    }
}
