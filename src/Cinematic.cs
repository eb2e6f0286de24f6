/*
 * Drives the player's game camera through a scripted list of camera states, with optional fades,
 * cutscene bars and an ambient sound fade. StartCinematic can fade in first, then InitSequence
 * puts the camera on the first state and SequenceStart starts the clock. With a positive
 * CinematicLength, one tween runs a normalized time from 0 to 1 and CheckCameraStates switches
 * states by their StartTime. Otherwise each state holds for its own StateTime and then chains to
 * the next. Camera tweens use this component as their id, while clock tweens use a name-based
 * string id, so switching states never stops the clock.
 */
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;

public class Cinematic : MonoBehaviour {

    public bool Realtime = false;

    [Space]
    public bool FadeOnStart = false;
    public float FadeOnStartTime = 0.5f;
    public float FadeOnExitTime = 0.5f;

    [Space]
    public bool FadeOnExit = false;

    [Space]
    public bool CinematicBars = false;

    public bool FadeAmbientSound = false;

    [Space]
    [Header("Inverted End Forward")]
    public Transform EndCameraForward;

    [System.Serializable]
    public class CameraState {
        public Transform Point;
        
        [Header("Follow Point (Ignores Alternative Points)")]
        public bool FollowPoint = false;

        [Header("Invert Zoom-IN Animation?")]
        public bool InvertAnimation = false;
        [Header("Normalized Time (0-1)")]
        [Range(0f, 0.99f)] public float StartTime = 0f;
        [Header("How many seconds this state is used? (Ignores Start Time)")]
        public float StateTime = 0f;
        [Header("Default FOV = 55")]
        public float FOV = 55f;
        [Header("Zoom-IN Animation Distance (0.05)")]
        public float AnimationDistance = 0.05f;
        [Header("Zoom-IN Animation Time (0.5)")]
        public float AnimationTime = 0.5f;
        [Space]
        [Header("Alternative Point On Collision")]
        public Transform AlternativePoint;
        public Transform AlternativeCollisionOrigin;

        [Space]
        [Header("Callbacks")]
        public UnityEvent OnStateStart;
    }

    [Space]
    public CameraState[] CameraStates;

    [Space]
    [Header("Callbacks")]
    public UnityEvent OnStart;
    public UnityEvent OnEnd;

    [Space]
    private bool UseCinematicLength = true;
    [Header("Length in Seconds")]
    public float CinematicLength = 1f;

    /// <summary>
    /// Pose captured only when the first state has no Point, so the camera can be put back where it
    /// was after ResetCamera.
    /// </summary>
    private Vector3 defaultPos;
    private Quaternion defaultRot;
    private float defaultFov;
    /// <summary>
    /// Index of the active state. InitSequence sets it to 0, and UpdateCameraState changes it only
    /// after that state's OnStateStart has run.
    /// </summary>
    int lastCameraState = -1;
    /// <summary>
    /// Normalized clock from 0 to 1, advanced by the main tween while CinematicLength is in use.
    /// </summary>
    float cinematicTime;

    bool hasMultipleStates;

    private void Awake() {
        hasMultipleStates = CameraStates.Length > 1;
        if(CameraStates == null || CameraStates.Length == 0) {
            Debug.LogError("Cinematic: At least ONE Camera State needs to be setted", this.gameObject);
        }

        // A CinematicLength of 0 or less switches the sequence to per-state StateTime timers.
        UseCinematicLength = CinematicLength > 0f;
    }
    // We don't want to use update unless its necessary in this case...
    public void StartCinematic() {
        var player = MasterManager.Scene.Player;
        if(FadeOnStart) {
            MasterManager.Menu.FadeIn(FadeOnStartTime, 0f, InitSequence);
        } else {
            InitSequence();
        }
    }
    /// <summary>
    /// Zoom blend for follow states: 1 places the camera AnimationDistance behind Point, and 0
    /// places it on Point.
    /// </summary>
    private float animZoomLerp;

    private void InitSequence() {
        var player = MasterManager.Scene.Player;

        lastCameraState = 0;
        cinematicTime = 0f;

        CameraState cs = CameraStates[0];
        // A first state without a Point keeps the current camera pose instead of moving the camera
        // to a point.
        var resetPosition = cs.Point == null;
        if (resetPosition) {
            defaultPos = player.GameCamera.transform.position;
            defaultRot = player.GameCamera.transform.rotation;
            defaultFov = player.GameCamera.CameraComponent.fieldOfView;
        }

        // These calls run before the saved pose is reapplied below, so with a null Point the
        // camera stays where it was when the cinematic started.
        player.GameCamera.ResetCamera();
        player.GameCamera.CameraFollow(false);
        player.StartCutscene(!Realtime, Realtime);
        if (CinematicBars) {
            player.ToggleCutsceneBars(true);
        }

        // Stops camera tweens left from an earlier run. The clock tweens use a string id and are
        // not touched here.
        DOTween.Kill(this);

        if (!resetPosition) {
            var thisPoint = CameraCollision(cs) ? cs.AlternativePoint : cs.Point;

            // The start sits AnimationDistance behind the point along its forward axis, so the
            // camera pushes into it. For example, a point at z = 10 facing +z with a distance of
            // 0.05 tweens from 9.95 to 10. InvertAnimation swaps the two ends so the camera pulls
            // back instead.
            var fromPos = thisPoint.position + (thisPoint.forward * -cs.AnimationDistance);
            var toPos = thisPoint.position;

            if (cs.InvertAnimation) {
                var aux = fromPos;
                fromPos = toPos;
                toPos = aux;
            }

            player.GameCamera.transform.position = fromPos;
            // Late update with the independent flag ignores Time.timeScale, so the move still
            // plays when the time scale is 0.
            player.GameCamera.transform.DOMove(toPos, cs.AnimationTime, false).SetEase(Ease.OutCirc).SetUpdate(UpdateType.Late, true).SetId(this);
            player.GameCamera.transform.rotation = thisPoint.rotation;

            if (cs.FollowPoint) {
                // A follow state recomputes the position from Point (never the alternative)
                // through UpdateZoom, and only while this tween runs. The position is set once
                // here so the first frame already matches.
                if (cs.AnimationTime > 0f) {
                    animZoomLerp = cs.InvertAnimation ? 0f : 1f;
                    DOTween.To(() => animZoomLerp, x => animZoomLerp = x, (cs.InvertAnimation ? 1f : 0f), cs.AnimationTime)
                            .SetEase(Ease.OutSine).SetUpdate(UpdateType.Late, true).OnUpdate(UpdateZoom).SetId(this);


                    player.GameCamera.transform.position = Vector3.Lerp(cs.Point.position, cs.Point.position + (cs.Point.forward * -cs.AnimationDistance), animZoomLerp);
                } else {
                    player.GameCamera.transform.position = cs.Point.position;
                }
            }

            player.GameCamera.CameraComponent.fieldOfView = cs.FOV;
        } else {
            player.GameCamera.transform.position = defaultPos;
            player.GameCamera.transform.rotation = defaultRot;
            player.GameCamera.CameraComponent.fieldOfView = defaultFov;
        }

        OnStart?.Invoke();
        cs.OnStateStart?.Invoke();
        started = true;

        if (FadeOnStart) {
            // This fade-out uses fixed 0.5 second values rather than FadeOnStartTime.
            MasterManager.Menu.FadeOut(0.5f, 0.5f, SequenceStart);
        } else {
            SequenceStart();
        }
    }

    private void SequenceStart() {
        if (FadeAmbientSound) {
            MasterManager.Scene.GeneralAmbient.FadeOut(1f);
        }

        // The clock ends the cinematic when it reaches 1. A length above 0 but at most 0.01 starts
        // neither this clock nor the state timer.
        if (UseCinematicLength && CinematicLength > 0.01f) {
            // Cinematic Synced with Timer
            DOTween.To(() => cinematicTime, x => cinematicTime = x, 1f, CinematicLength)
                .SetEase(Ease.Linear).SetUpdate(true)
                .OnUpdate(CheckCameraStates)
                .OnComplete(EndCinematic).SetId("Cinematic" + gameObject.name);
        }

        if (!UseCinematicLength) {
            StartStateTimer();
        }
    }

    void StartStateTimer() {
        // Counts stateTime from 0 up to the state's StateTime over that many unscaled seconds,
        // then moves on to the next state.
        var cs = CameraStates[lastCameraState];
        stateTime = 0f;
        DOTween.To(() => stateTime, x => stateTime = x, cs.StateTime, cs.StateTime)
                .SetEase(Ease.Linear).SetUpdate(true)
                .OnComplete(SetNextCameraState).SetId("Cinematic" + gameObject.name);
    }

    private void SetNextCameraState() {
        // After the last state the cinematic ends instead of wrapping around.
        if(lastCameraState >= CameraStates.Length - 1) {
            // End cinematic
            Debug.Log("CINEMATIC ENDS");
            EndCinematic();
            return;
        }

        var nextState = lastCameraState + 1;
        UpdateCameraState(nextState);
        StartStateTimer();
    }

    private void UpdateCameraState(int _stateID) {
        var player = MasterManager.Scene.Player;
        var cs = CameraStates[_stateID];
        // Kills the previous state's move and zoom tweens before starting new ones on the same
        // camera.
        DOTween.Kill(this);

        var thisPoint = CameraCollision(cs) ? cs.AlternativePoint : cs.Point;

        var fromPos = thisPoint.position + (thisPoint.forward * -cs.AnimationDistance);
        var toPos = thisPoint.position;

        if (cs.InvertAnimation) {
            var aux = fromPos;
            fromPos = toPos;
            toPos = aux;
        }

        player.GameCamera.transform.position = fromPos;
        player.GameCamera.transform.DOMove(toPos, cs.AnimationTime, false).SetEase(Ease.OutCirc).SetUpdate(UpdateType.Late, true).SetId(this);
        player.GameCamera.transform.rotation = thisPoint.rotation;

        if (cs.FollowPoint) {
            if (cs.AnimationTime > 0f) {
                animZoomLerp = cs.InvertAnimation ? 0f : 1f;
                DOTween.To(() => animZoomLerp, x => animZoomLerp = x, (cs.InvertAnimation ? 1f : 0f), cs.AnimationTime)
                        .SetEase(Ease.OutSine).SetUpdate(UpdateType.Late, true)
                        .OnUpdate(UpdateZoom).SetId(this);


                player.GameCamera.transform.position = Vector3.Lerp(cs.Point.position, cs.Point.position + (cs.Point.forward * -cs.AnimationDistance), animZoomLerp);
            } else {
                player.GameCamera.transform.position = cs.Point.position;
            }
        }

        player.GameCamera.CameraComponent.fieldOfView = cs.FOV;
        cs.OnStateStart?.Invoke();

        // Set last, so OnStateStart listeners still see the previous index.
        lastCameraState = _stateID;
    }
    
    private void CheckCameraStates() {
        if (UseCinematicLength) {
            if (hasMultipleStates) {
                var cs = CameraStates[lastCameraState];
                var player = MasterManager.Scene.Player;
                // States are tested in ascending order, and only forward moves are taken. For
                // example, with StartTimes 0, 0.3 and 0.6 on a 10 s cinematic, the switch to state
                // 1 happens once cinematicTime passes 0.3, just after 3 s. If several thresholds
                // pass in one frame, each state is started in turn.
                for (int i = 1; i < CameraStates.Length; i++) {
                    var csInside = CameraStates[i];
                    if (cinematicTime > csInside.StartTime) {
                        if (lastCameraState < i) {
                            UpdateCameraState(i);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs on each frame of the zoom tween and reads the active state through lastCameraState. It
    /// copies Point's current rotation and the blended position, so a moving Point carries the
    /// camera with it until the tween ends.
    /// </summary>
    private void UpdateZoom() {
        var player = MasterManager.Scene.Player;
        var cs = CameraStates[lastCameraState];
        if (cs.FollowPoint) {
            player.GameCamera.transform.rotation = cs.Point.rotation;
            if (cs.AnimationTime <= 0f) {
                player.GameCamera.transform.position = cs.Point.position;
            } else {
                player.GameCamera.transform.position = Vector3.Lerp(cs.Point.position, cs.Point.position + (cs.Point.forward * -cs.AnimationDistance), animZoomLerp);
            }
        }
    }

    public void EndCinematic() {
        DOTween.Kill("Cinematic" + gameObject.name);
        DOTween.Kill(this);
        var player = MasterManager.Scene.Player;
        // Without EndCameraForward the camera is reset. Otherwise the camera and the player are
        // turned to face opposite that transform's forward.
        if (EndCameraForward == null) {
            player.GameCamera.ResetCamera();
        } else {
            player.GameCamera.RotateCamera(-EndCameraForward.forward);
            player.RotatePlayer(-EndCameraForward.forward);
        }

        if (FadeOnExit) {
            MasterManager.Menu.FadeIn(FadeOnExitTime, 0f, SequenceStop);
        } else {
            SequenceStop();
        }
    }

    /// <summary>
    /// Aborts at once, with no exit fade, no ambient restore and no OnEnd. The player goes through
    /// KillCutscene rather than StopCutscene.
    /// </summary>
    public void KillCinematic() {
        DOTween.Kill("Cinematic" + gameObject.name);
        DOTween.Kill(this);

        var player = MasterManager.Scene.Player;
        if (CinematicBars) {
            player.ToggleCutsceneBars(false);
        }

        player.KillCutscene();

        MasterManager.Scene.Player.SetStopTime();
    }

    /// <summary>
    /// Stops both tween groups so they can't keep moving the camera, or end the cinematic, while
    /// this object is disabled.
    /// </summary>
    private void OnDisable() {
        DOTween.Kill("Cinematic" + gameObject.name);
        DOTween.Kill(this);
    }

    /// <summary>
    /// Undoes the ambient fade from SequenceStart and the bars from InitSequence, then fires OnEnd
    /// before the closing fade-out.
    /// </summary>
    private void SequenceStop() {
        if (FadeAmbientSound) {
            MasterManager.Scene.GeneralAmbient.PlayFadeIn(0.5f);
        }

        var player = MasterManager.Scene.Player;
        if (CinematicBars) {
            player.ToggleCutsceneBars(false);
        }

        player.StopCutscene();

        UIIndicators.ResetButtonIndicator();

        DoEndEvent();

        if (FadeOnExit) {
            MasterManager.Menu.FadeOut(0.5f, 0f, null);
        }
    }

    private void DoEndEvent() {
        OnEnd?.Invoke();

        started = false;
    }

    private bool CameraCollision(CameraState _state) {
        // Without both alternative transforms, the main Point is always used.
        if (_state.AlternativePoint == null || _state.AlternativeCollisionOrigin == null) {
            return false;
        }

        RaycastHit hit = new RaycastHit();
        // Any collider in layer mask 512 on the segment from the origin to Point counts as
        // blocking.
        if(Physics.Linecast(_state.AlternativeCollisionOrigin.position, _state.Point.position, out hit, 512)){
            return true;
        }

        return false;
    }

    private bool started = false;

    float stateTime = 0f;
}
