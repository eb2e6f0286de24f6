/*
 * Billboards the object every frame so that its forward is the reverse of the game camera's
 * orientation direction. When that direction is zero or NaN, the current rotation is kept, since
 * Quaternion.LookRotation needs a finite non-zero vector.
 */
using UnityEngine;

public class LookAtCamera : MonoBehaviour
{
    public bool LerpRotation = true;
    public float lerpDuration = 0.25f;
    RoomController room;
    Transform thisTransform;
    CameraController cam;

    void Awake()
    {
        thisTransform = transform;
        cam = MasterManager.Scene.Player.GameCamera;
    }

    void Start()
    {
        if (transform.root.TryGetComponent(out RoomController _room))
            room = _room;
    }

    void Update()
    {
        Vector3 dir = transform.forward;

        dir = -MasterManager.Scene.Player.GameCamera.OrientationDirection;

        Quaternion rot;

        if (!MathTools.Vector3NanCheck(dir) && dir != Vector3.zero)
            rot = Quaternion.LookRotation(dir);
        else
            rot = thisTransform.rotation;

        thisTransform.rotation = rot;
    }
}
