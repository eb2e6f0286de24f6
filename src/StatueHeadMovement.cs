/*
 * Turns a statue's head toward the player with LookAtIK while fear is at level 1 or above. Each
 * fear change tweens lookAtWeight to 1 or 0 over one second. Update multiplies it by
 * distanceWeight, which eases toward 0 when the player is behind ForwardTransform (heading below
 * -0.2) and toward 1 otherwise.
 */
using UnityEngine;
using RootMotion.FinalIK;
using DG.Tweening;

public class StatueHeadMovement : MonoBehaviour
{
    private Transform thisTransform;

    public Transform ForwardTransform;

    private static int statueID = 0;
    
    public LookAtIK LookAtIK;

    private float lookAtWeight;
    private float distanceWeight;

    private bool lookAtPlayer;

    private Transform playerTransform;

    private bool applicationQuit;

    /// <summary>
    /// Base id for the weight tween; statueID is added to it so the Kill calls target that id.
    /// </summary>
    private int lookAtWeightTweenID = 20000;

    private void Awake()
    {
        statueID++;
        
        // Subscribed here and removed in OnDestroy.
        MasterManager.Scene.OnFearLevelChanged += CheckFear;
        playerTransform = MasterManager.Scene.Player.ThisTransform;
        thisTransform = transform;
    }

    private void CheckFear(PlayerBehaviour.FearLevel _fear)
    {
        // Any fear level whose enum value is 1 or more sets the player's hit point as the look
        // target.
        if ((int)_fear >= 1)
        {
            LookAtIK.solver.target = MasterManager.Scene.Player.HitPointTransform;
            // Kills the running weight tween first, so the new tween starts from the current
            // weight and does not fight the old one.
            DOTween.Kill(lookAtWeightTweenID + statueID);
            DOTween.To(() => lookAtWeight, x => lookAtWeight = x, 1, 1).SetEase(Ease.OutCubic).SetId(lookAtWeightTweenID + statueID);
            lookAtPlayer = true;
        }
        else
        {
            lookAtPlayer = false;
            DOTween.Kill(lookAtWeightTweenID + statueID);
            DOTween.To(() => lookAtWeight, x => lookAtWeight = x, 0, 1).SetEase(Ease.OutCubic).SetId(lookAtWeightTweenID + statueID);
        }
    }

    private void Update()
    {
        if (lookAtPlayer) {
            distanceWeight = MathTools.ExponentialLerp(distanceWeight, 
                MathTools.HeadingValue(ForwardTransform.position, playerTransform.position, ForwardTransform.forward) < -0.2f
                    ? 0
                    : 1, 2f);
        }
        else {
            // Fades out at rate 5 instead of 2 once the statue stops looking, so the head releases
            // faster than it turns.
            distanceWeight = MathTools.ExponentialLerp(distanceWeight, 0, 5);
        }

        LookAtIK.solver.SetLookAtWeight(lookAtWeight * distanceWeight);
    }

    private void UpdateLookWeight()
    {
        LookAtIK.solver.SetLookAtWeight(lookAtWeight);
    }
    
    private void OnApplicationQuit()
    {
        applicationQuit = true;
    }

    private void OnDestroy()
    {
        MasterManager.Scene.OnFearLevelChanged -= CheckFear;
    }
}
