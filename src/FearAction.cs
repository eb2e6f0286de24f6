/*
 * Lets scene events branch on the player's fear: ExecuteEvent invokes Fear only when fear meets
 * FearThreshold and a random coin flip succeeds, otherwise NonFear.
 */
using UnityEngine;
using UnityEngine.Events;
using MireZo;
public class FearAction : MonoBehaviour
{
    public int FearThreshold = 50;
    public UnityEvent Fear;

    public UnityEvent NonFear;

    public void ExecuteEvent()
    {
        if (MasterManager.Scene.Player.NumericFear >= FearThreshold && MathTools.RandomBool)
        {
            Fear?.Invoke();
            return;
        }

        NonFear?.Invoke();
    }

    public void PlayCatherineLaugh()
    {
        MasterManager.Scene.CatherineLaugh.PlayIgnoringPause(333666999, Vector3.zero);
    }
}
