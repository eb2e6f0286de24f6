using UnityEngine;
using DG.Tweening;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class ObjectMover : MonoBehaviour {

    public Transform PointA;
    public Transform PointB;
    public float lerpSpeed = 1f;

    private bool lerpMove;
    private bool move;

    void Awake () {
        if (PointA != null && PointB != null) {
            lerpMove = true;
            transform.position = PointA.position;
            transform.rotation = PointA.rotation;
        }
    }

    void LateUpdate () {
        if (lerpMove && move) {
            transform.position =  MathTools.ExponentialLerp (transform.position, PointB.position, lerpSpeed);
            transform.rotation =  MathTools.ExponentialLerp (transform.rotation, PointB.rotation, lerpSpeed);
        }
    }

    public void LerpMove () {
        move = true;
    }

    public void LocalScale (float _scale) {
        transform.localScale = Vector3.one * _scale;
    }

    public void LocalRotationZ (float _z) {
        var lrot = transform.localEulerAngles;
        lrot.z = _z;
        transform.localEulerAngles = lrot;
    }

    public void LocalRotationY (float _y) {
        var lrot = transform.localEulerAngles;
        lrot.y = _y;
        transform.localEulerAngles = lrot;

    }

    public void LocalRotationX (float _x) {
        var lrot = transform.localEulerAngles;
        lrot.x = _x;
        transform.localEulerAngles = lrot;
    }

    public void LocalScaleZ (float _z) {
        var lscale = transform.localScale;
        lscale.z = _z;
        transform.localScale= lscale;
    }

    public void LocalScaleY (float _y) {
        var lscale = transform.localScale;
        lscale.y = _y;
        transform.localScale= lscale;
        
    }

    public void LocalScaleX (float _x) {
        var lscale = transform.localScale;
        lscale.x = _x;
        transform.localScale= lscale;
    }

    public void LocalMoveZ (float _z) {
        var lmove = transform.localPosition;
        lmove.z = _z;
        transform.localPosition = lmove;
    }

    public void LocalMoveY (float _y) {
        var lmove = transform.localPosition;
        lmove.y = _y;
        transform.localPosition = lmove;
    }

    public void LocalMoveX (float _x) {
        var lmove = transform.localPosition;
        lmove.x = _x;
        transform.localPosition = lmove;

    }

    public void GlobalMoveZ (float _z) {
        var lmove = transform.position;
        lmove.z = _z;
        transform.position = lmove;
    }

    public void GlobalMoveY (float _y) {
        var lmove = transform.position;
        lmove.y = _y;
        transform.position = lmove;
    }

    public void GlobalMoveX (float _x) {
        var lmove = transform.position;
        lmove.x = _x;
        transform.position = lmove;

    }

}
