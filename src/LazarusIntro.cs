/*
 * Plays a chain of five localized cinematic dialog lines. Each method passes the next one as its
 * completion callback along with its own display time, and OnLastDialogEnds is invoked after the
 * fifth line. ShowFirstDialogue starts the chain and sets the player's Lazarus-intro flag;
 * EndDialogue closes the cinematic dialog.
 */
using UnityEngine;
using UnityEngine.Events;

public class LazarusIntro : MonoBehaviour
{
    public UnityEvent OnLastDialogEnds;

    public void ShowFirstDialogue()
    {
        MasterManager.Scene.Player.doingLazarusIntro = true;
        MasterManager.Scene.Player.ShowCinematicDialog(MasterManager.LocalizationManager.GetString("Dialog_LazarusIntro1"), 3f, ShowSecondDialogue);
    }

    void ShowSecondDialogue()
    {
        MasterManager.Scene.Player.ShowCinematicDialog(MasterManager.LocalizationManager.GetString("Dialog_LazarusIntro2"), 6f, ShowThirdDialogue);
    }

    void ShowThirdDialogue()
    {
        MasterManager.Scene.Player.ShowCinematicDialog(MasterManager.LocalizationManager.GetString("Dialog_LazarusIntro3"), 6f, ShowFourthDialogue);
    }

    void ShowFourthDialogue()
    {
        MasterManager.Scene.Player.ShowCinematicDialog(MasterManager.LocalizationManager.GetString("Dialog_LazarusIntro4"), 7f, ShowFifthDialogue);
    }

    void ShowFifthDialogue()
    {
        // The last line's callback raises the event instead of chaining further.
        MasterManager.Scene.Player.ShowCinematicDialog(MasterManager.LocalizationManager.GetString("Dialog_LazarusIntro5"), 4.5f, delegate ()
        {
            OnLastDialogEnds?.Invoke();
        });
    }

    public void EndDialogue()
    {
        MasterManager.Scene.Player.CinematicDialogEnds();
    }
}
