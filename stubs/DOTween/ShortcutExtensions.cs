// Stand-in for DOTween (DG.Tweening): shortcut tweens on Transform, Light and components.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static TweenerCore<Vector3, Vector3, VectorOptions> V(Transform t, DOGetter<Vector3> g, DOSetter<Vector3> s, Vector3 end, float d, bool snapping)
        {
            var tw = DOTween.To(g, s, end, d).SetTarget(t);
            tw.snapping = snapping;
            return tw;
        }

        static TweenerCore<float, float, FloatOptions> F(object target, DOGetter<float> g, DOSetter<float> s, float end, float d, bool snapping = false)
        {
            var tw = DOTween.To(g, s, end, d).SetTarget(target);
            tw.snapping = snapping;
            return tw;
        }

        static Vector3 With(Vector3 v, int axis, float x) { if (axis == 0) v.x = x; else if (axis == 1) v.y = x; else v.z = x; return v; }
        static float Axis(Vector3 v, int axis) => axis == 0 ? v.x : axis == 1 ? v.y : v.z;

        static TweenerCore<float, float, FloatOptions> MoveAxis(Transform t, bool local, int axis, float end, float d, bool snapping)
            => local
                ? F(t, () => Axis(t.localPosition, axis), x => t.localPosition = With(t.localPosition, axis, x), end, d, snapping)
                : F(t, () => Axis(t.position, axis), x => t.position = With(t.position, axis, x), end, d, snapping);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => V(target, () => target.position, x => target.position = x, endValue, duration, snapping);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => V(target, () => target.localPosition, x => target.localPosition = x, endValue, duration, snapping);
        public static TweenerCore<float, float, FloatOptions> DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
            => MoveAxis(target, true, 0, endValue, duration, snapping);
        public static TweenerCore<float, float, FloatOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => MoveAxis(target, true, 1, endValue, duration, snapping);
        public static TweenerCore<float, float, FloatOptions> DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
            => MoveAxis(target, true, 2, endValue, duration, snapping);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
            => V(target, () => target.localScale, x => target.localScale = x, endValue, duration, false);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
            => target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Rotate(target, true, endValue, duration, mode);
        public static Tweener DOLocalRotateQuaternion(this Transform target, Quaternion endValue, float duration)
            => RotateQ(target, true, endValue, duration);

        static void SetRot(Transform t, bool local, Quaternion q) { if (local) t.localRotation = q; else t.rotation = q; }

        // Fast: shortest way to the end orientation; FastBeyond360: euler angles tweened in full;
        // WorldAxisAdd / LocalAxisAdd: endValue is added as a rotation about world / local axes.
        static Tweener Rotate(Transform t, bool local, Vector3 end, float d, RotateMode mode)
        {
            Quaternion q0 = Quaternion.identity, q1 = Quaternion.identity;
            Vector3 e0 = Vector3.zero, delta = Vector3.zero;
            return new ActionTweener(t, d, () =>
            {
                q0 = local ? t.localRotation : t.rotation;
                e0 = local ? t.localEulerAngles : t.eulerAngles;
                q1 = Quaternion.Euler(end);
                delta = mode == RotateMode.FastBeyond360 ? end - e0 : end;
            }, k =>
            {
                if (mode == RotateMode.Fast) SetRot(t, local, k == 1f ? q1 : Quaternion.SlerpUnclamped(q0, q1, k));
                else if (mode == RotateMode.FastBeyond360) SetRot(t, local, Quaternion.Euler(e0 + delta * k));
                else if (mode == RotateMode.LocalAxisAdd) SetRot(t, local, q0 * Quaternion.Euler(delta * k));
                else SetRot(t, local, Quaternion.Euler(delta * k) * q0);
            });
        }

        static Tweener RotateQ(Transform t, bool local, Quaternion end, float d)
        {
            Quaternion q0 = Quaternion.identity;
            return new ActionTweener(t, d, () => q0 = local ? t.localRotation : t.rotation,
                k => SetRot(t, local, k == 1f ? end : Quaternion.SlerpUnclamped(q0, end, k)));
        }

        // Blendable: applies only the change since the last update, so several can run on one transform.
        public static Tweener DOBlendableLocalRotateBy(this Transform target, Vector3 byValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            // In this stub, mode is never read: byValue is always applied as Euler steps
            // multiplied onto localRotation. DOTween passes mode on to its rotation options.
            Vector3 applied = Vector3.zero;
            return new ActionTweener(target, duration, () => applied = Vector3.zero, k =>
            {
                Vector3 now = byValue * k, diff = now - applied;
                applied = now;
                target.localRotation = target.localRotation * Quaternion.Euler(diff);
            });
        }

        public static TweenerCore<float, float, FloatOptions> DOIntensity(this Light target, float endValue, float duration)
            => F(target, () => target.intensity, x => target.intensity = x, endValue, duration);

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }
}
