/*
 * Drives the game's ending. EndGame stops the game timer, vibrates, plays the scream, stops room
 * music, fades, ends the cinematic, switches the scene into the in-game menu and shows the
 * to-be-continued screen. When the credits end, ThanksForPlaying runs with End as its callback.
 * End marks every key as obtained and used, records the boss kill and the puzzle progress, and
 * then shows the final run stats.
 */
using MireZo;
using UnityEngine;
using DG.Tweening;

public class CatherineEnd : MonoBehaviour
{
    public Cinematic Cutscene;
    public AudioObject Scream;
    public Renderer Rndr;
    public Material ScreamFace;

    public void EndGame(MLPASACustomPlayMethodParameters _params)
    {
        MasterManager.Scene.StopGameTimer();
        MasterManager.InputManager.Vibrate(MasterManager.InputManager.HIGH_LEVEL_VIBRATION.x, MasterManager.InputManager.HIGH_LEVEL_VIBRATION.y, 0.4f, 0.4f);
        Scream.PlayIgnoringPause(transform.position);
        MasterManager.Scene.CurrentRoom.StopAmbientMusic(false);
        MasterManager.Menu.FadeIn(0, 0f, null, false, Ease.InOutQuad);
        Cutscene.EndCinematic();
        MasterManager.Scene.InGameMenu = true;
        MasterManager.Scene.MenuID = 99;
        MasterManager.Menu.ToBeContinued();
        MasterManager.Menu.OnCreditsEnd += delegate ()
        {
            MasterManager.Menu.ThanksForPlaying(End);
        };
        MasterManager.Scene.Player.BlackScreen.color = Color.black;
        MasterManager.Menu.KillBlackScreen();
    }

    private void End()
    {
        MasterManager.Scene.PuzzlesProgress = 21;
        MasterManager.Scene.TreeKeyObtained = true;
        MasterManager.Scene.HourglassKeyObtained = true;
        MasterManager.Scene.PhoenixKeyObtained = true;
        MasterManager.Scene.TreeKeyUsed = true;
        MasterManager.Scene.HourglassKeyUsed = true;
        MasterManager.Scene.PhoenixKeyUsed = true;
        MasterManager.Scene.BossKilled = true;
        // Stops any running tweens on the black screen without completing them, so that a pending
        // fade cannot change it while the stats are on screen.
        DOTween.Kill(MasterManager.Scene.Player.BlackScreen, false);
        MasterManager.Scene.Player.CalculateFinalRunStats();
        MasterManager.Scene.Player.ShowGameOverStats();
    }

    public void ChangeFace(MLPASACustomPlayMethodParameters _params)
    {
        // sharedMaterials returns a copy of the array, so slot 1 is changed in the copy and then
        // written back. The renderer needs at least two material slots.
        var mat = Rndr.sharedMaterials;
        mat[1] = ScreamFace;
        Rndr.sharedMaterials = mat;
    }

    public void Risa()
    {
        MasterManager.Scene.CatherineLaugh.PlayIgnoringPause(Vector3.zero);
    }
}
