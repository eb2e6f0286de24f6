/*
 * Handles the closing animation event of a scare. Fear is sampled before the camera transition
 * runs. Inside the transition callback, the current ScareEvent is ended, and the cinematic, the
 * music low-pass and the end sound are restored only if that sample was below 100.
 */
using UnityEngine;
using MireZo;

public class ScareEventAnimationEvent : MonoBehaviour
{
    public void End(AnimationEvent _event)
    {
        // Read before the transition, so fear added during it through AddFear does not change this
        // choice.
        bool _death = MasterManager.Scene.Player.NumericFear >= 100;
        
        MasterManager.Scene.Player.GameCamera.DoScareTransition(true, () => {

            MasterManager.Scene.Player.ScareEvent.CurrentScareEvent.EndEvent();

            if (!_death) {
                MasterManager.Scene.Player.ScareEvent.CurrentScareEvent.Cinematic.EndCinematic();
                MasterManager.Scene.BGMLowpass = false;
                
                MasterManager.Scene.Player.ScareEvent.EndAO.PlayIgnoringPause(transform.position);
            }
            
        }, 0, MasterManager.Scene.Player.ScareEvent.AddFear);
    }
}
