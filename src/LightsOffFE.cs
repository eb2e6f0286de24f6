/*
 * A fear event lasting 60 seconds and needing fear level 25. On start it calls
 * ToggleFlashlight(true), plays the lights-off sound and sets the scene's LightsOff flag; OnEnd
 * reverses each of those steps.
 */
using MireZo;
using UnityEngine;

public class LightsOffFE : FearEvent
{
    public AudioObject LightsOffSound;

    public AudioObject LightsOnSound;


    public override float Duration
    {
        get
        {
            return 60f;
        }
    }

    public override int RequiredFearLevel
    {
        get
        {
            return 25;
        }
    }

    public override void OnInit()
    {
        // Only logs; no setup happens at initialisation.
        Debug.Log("INIT EVENT");
    }

    public override void OnStart()
    {
        MasterManager.Scene.Player.ToggleFlashlight(true);
        LightsOffSound.Play(Vector3.zero);
        MasterManager.Scene.LightsOff = true;
    }

    public override void OnUpdate()
    {

    }

    public override void OnEnd()
    {
        MasterManager.Scene.Player.ToggleFlashlight(false);
        LightsOnSound.Play(Vector3.zero);
        MasterManager.Scene.LightsOff = false;
    }
}
