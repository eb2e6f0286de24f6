/*
 * Plays the footstep sound at this transform from animation events, only when the firing clip's
 * blend weight exceeds 0.2.
 */
using UnityEngine;
using MireZo;

public class EnemyGeneralAnimationEvents : MonoBehaviour
{
    private Transform point;

    //SFX
    public AudioObject footstep;

    private void Awake()
    {
        point = transform;
    }

    private void Footstep(AnimationEvent evt)
    {
        if (evt.animatorClipInfo.weight > 0.2f)
        {
            footstep.Play(point);
        }
    }
}
