/*
 * Drives a third-person orbit camera rig around `target`. Each `Update` adds mouse movement to a
 * yaw `x` and a clamped pitch `y`. It places the rig behind the target and smoothly blends
 * distance, screen offset and a pitch-dependent extra offset between normal and aiming values. A
 * linecast then pulls the rig in front of any blocking geometry. `LateUpdate` moves the separate
 * `realCamera` toward the rig's pose, so the visible camera trails it smoothly.
 */
using UnityEngine;
using DG.Tweening;

public class MouseOrbitImproved : MonoBehaviour {

    public float sensitivity = 2.0f;

    public float fov = 75;

    private Camera thisCam;

    public Transform target;

    public float distance = 2.0f;

    public float xSpeed = 3f;
    public float ySpeed = 150f;

    /// <summary>
    /// Pitch limits in degrees. `Update` also divides `y` by 65, so with these defaults the pitch
    /// maps to about -1..1 for the up/down offset blend.
    /// </summary>
    public float yMinLimit = -65f;
    public float yMaxLimit = 65f;

    /// <summary>
    /// Yaw and pitch in degrees. They are accumulated from mouse deltas, not read back from the
    /// transform each frame.
    /// </summary>
    private float x = 0.0f;
    public float y = 0.0f;

    public Vector3 startingRotation;

    public Vector2 offset = new Vector2(0.3f, -0.1f);
    public float rotOffset = -5;
    Vector3 cameraOffset;
    public float cameraRadius = 0.3f;
    public float endFadeDistance = 0.3f;
    public float startFadeDistance = 1f;

    RaycastHit hit;

    void Awake () {

        thisCam = GetComponent<Camera>();

        transform.eulerAngles = startingRotation;
        
        // `eulerAngles` comes back in 0..360, so a `startingRotation` pitch of -10 is read back as
        // 350.
        var angles = transform.eulerAngles;
        x = angles.y;
        y = angles.x;

    }

    /// <summary>
    /// Sets the angles directly; the next `Update` goes on from yaw `rot` and pitch 20, which is
    /// inside the default limits.
    /// </summary>
    public void ForceRotation (float rot) {

        x = rot;
        y = 20;

        y = ClampAngle (y, yMinLimit, yMaxLimit);

        Quaternion rotation = Quaternion.Euler(y, x, 0);
        Vector3 dir = new Vector3(0, 0, -distance);

        Vector3 position = rotation * dir + target.position;

    }

    public bool aiming;
    private float lerpDistance;
    public float distanceAiming = 1.25f;
    public Vector2 aimingOffset = new Vector2(0.7f, 0.1f);
    private Vector2 lerpOffset = new Vector2(0.3f, -0.1f);
    private Vector3 extraLerp = Vector3.zero;
    private float lerpFOV = 0;
    public float aimingFov = 60;

    public Vector3 upAimOffset;
    public Vector3 downAimOffset;
    public Vector3 upOffset;
    public Vector3 downOffset;
    public float aimExtraOffset;

    void Update () {

        // Worked values: y=65 gives -1 (full down offsets), y=0 gives 0, and y=-65 gives 1 (full
        // up offsets).
        aimExtraOffset = y / 65 * -1;

        var aimExtraOffsetToHand = Lerp3(downAimOffset, Vector3.zero, upAimOffset, aimExtraOffset);
        var extraOffsetToHead = Lerp3(downOffset, Vector3.zero, upOffset, aimExtraOffset);

        lerpFOV = Mathf.Lerp(lerpFOV, aiming ? aimingFov : fov, Time.deltaTime * 10);
        
        // The 0.02 factor scales axis input to degrees. With the defaults, one unit of Mouse X
        // adds 3*2*0.02=0.12° of yaw, and one unit of Mouse Y changes pitch by 150*2*0.02=6°.
        // Pitch is subtracted, so moving the mouse up lowers `y`.
        x += Input.GetAxis("Mouse X") * xSpeed * sensitivity * 0.02f;
        y -= Input.GetAxis("Mouse Y") * ySpeed * sensitivity * 0.02f;
        
        y = ClampAngle (y, yMinLimit, yMaxLimit);

        // This runs after the clamp, so `lookOn` overrides both input and limits.
        if (lookOn) {
            x = 0;
            y = 0;
        }

        // `rotOffset` only skews the rotation applied this frame; it is never stored in `x`, so it
        // does not accumulate.
        Quaternion rotation = Quaternion.Euler(y, x + rotOffset, 0);

        // Frame-rate dependent smoothing: at 60 fps each frame moves about 17% of the remaining
        // gap. `Mathf.Lerp` clamps t to 1, so a deltaTime of 0.1 s or more snaps straight to the
        // target.
        lerpDistance = Mathf.Lerp(lerpDistance, aiming ? distanceAiming : distance, Time.deltaTime * 10);

        Vector3 dir = new Vector3(0, 0, -lerpDistance);

        lerpOffset = Vector2.Lerp(lerpOffset, aiming ? aimingOffset : offset, Time.deltaTime * 10);

        // `transform.right` and `transform.up` still hold last frame's orientation, because the
        // rotation is only assigned further down.
        Vector3 position = rotation * dir + target.position + transform.right * lerpOffset.x + transform.up * lerpOffset.y;

        extraLerp = Vector3.Lerp(extraLerp, aiming ? transform.TransformDirection(aimExtraOffsetToHand) : transform.TransformDirection(extraOffsetToHead), Time.deltaTime * 10);
        position += extraLerp;

        bool cameraNeedsFade = false;

        // Taken from the unobstructed position, before the linecast may move it. It points toward
        // the target with length `cameraRadius`.
        cameraOffset = (target.position- position).normalized * cameraRadius;

        // Any hit on the masked layers between target and desired position moves the camera to the
        // hit point.
        if (Physics.Linecast (target.position, position, out hit, 512)) {
            position = hit.point;
            cameraNeedsFade = false;
        }

        // Added whether or not the line was blocked. With a 2 m distance and a 0.3 radius, the
        // pull-in leaves the camera about 1.7 m out along the line before the side offsets.
        position += cameraOffset;

        if (!cameraNeedsFade) {

            transform.rotation = rotation;
            transform.position = position;

        } else {

            transform.rotation = Quaternion.Lerp(transform.rotation, rotation, Time.deltaTime * 15);
            transform.position = Vector3.Lerp(transform.position, position, Time.deltaTime * 15f);

        }

        prevY = Mathf.Lerp(prevY, y, Time.deltaTime * 15);

    }

    private float prevY;

    public static Transform cameraTrf;

    public Transform lookonTArget;
    public bool lookOn;
    public Transform realCamera;

    /// <summary>
    /// `LateUpdate` runs after every `Update`, so `realCamera` follows this frame's rig pose. At 60
    /// fps it closes about a third of the gap per frame.
    /// </summary>
    public void LateUpdate () {

        realCamera.position = Vector3.Slerp(realCamera.position, transform.position, Time.deltaTime * 20);
        realCamera.rotation = Quaternion.Slerp(realCamera.rotation, transform.rotation, Time.deltaTime * 20);

    }

    /// <summary>
    /// Wraps at most once by ±360 and then clamps. For example, -370 becomes -10 and stays -10
    /// within ±65, while 400 becomes 40.
    /// </summary>
    public static float ClampAngle(float angle, float min, float max)
    {
        if (angle < -360F)
            angle += 360F;
        if (angle > 360F)
            angle -= 360F;
        return Mathf.Clamp(angle, min, max);
    }
        
    /// <summary>
    /// Blends b toward a for t in [-1,0] and b toward c for t in [0,1]; t=-0.5 gives the midpoint
    /// of b and a. Values beyond ±1 are clamped by `Vector3.Lerp`.
    /// </summary>
    Vector3 Lerp3 (Vector3 a,Vector3 b, Vector3 c, float t) {
        if (t <= 0) {
           return  Vector3.Lerp(b, a, Mathf.Abs(t));
        }

        return Vector3.Lerp(b, c, t);
    }

}
