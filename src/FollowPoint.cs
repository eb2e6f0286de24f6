/*
 * Keeps this object glued to a target transform, smoothing position and optionally rotation via
 * MathTools.ExponentialLerp in LateUpdate. The smoothed pose is held in lastPosition and
 * lastRotation, which Awake and MoveToPoint reset to the target so smoothing never starts from a
 * stale pose.
 */
using UnityEngine;

public class FollowPoint : MonoBehaviour
{

    public Transform PointToFollow;

    public float PositionLerpTime;

    public bool SyncRotation;
    public float RotationLerpTime;

    [Space]
    public bool IgnoreTimeScale;

    private Vector3 lastPosition;
    private Quaternion lastRotation;

    private void Awake()
    {
        lastPosition = PointToFollow.position;
        if (SyncRotation) lastRotation = PointToFollow.rotation;

        transform.position = lastPosition;
        if (SyncRotation) transform.rotation = lastRotation; 
    }

    private void LateUpdate()
    {
        // A lerp time of zero or less snaps straight to the target instead of smoothing.
        if (PositionLerpTime <= 0)
        {
            lastPosition = PointToFollow.position;
        }
        else
        {
            MathTools.ExponentialLerp(ref lastPosition, PointToFollow.position, PositionLerpTime, IgnoreTimeScale);
        }

        if (RotationLerpTime <= 0)
        {
            lastRotation = PointToFollow.rotation;
        }
        else
        {
            MathTools.ExponentialLerp(ref lastRotation, PointToFollow.rotation, RotationLerpTime, IgnoreTimeScale);
        }

        // LateUpdate runs after every Update, so the target has already moved this frame before
        // its pose is copied.
        transform.position = lastPosition;
        if (SyncRotation) transform.rotation = lastRotation;
    }

    public void MoveToPoint()
    {
        lastPosition = PointToFollow.position;
        transform.position = lastPosition;

        lastRotation = PointToFollow.rotation;
        if (SyncRotation) transform.rotation = lastRotation;
    }



}
