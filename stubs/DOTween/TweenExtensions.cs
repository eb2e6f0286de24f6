// Stand-in for DOTween (DG.Tweening): tween settings, callbacks, Sequence building and tween control.
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Fluent setters store settings and callbacks on the tween, skip a null tween and return it so
    /// calls can chain. Sequence helpers place a tween or callback at the sequence's current end,
    /// at the last placed start, or at a given time. Control calls forward to the tween.
    /// </summary>
    public static class TweenSettingsExtensions
    {
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { if (t != null) t.autoKill = autoKillOnCompletion; return t; }
        public static T SetId<T>(this T t, object objectId) where T : Tween { if (t != null) t.id = objectId; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { if (t != null) t.target = target; return t; }
        public static T SetRecyclable<T>(this T t, bool recyclable = true) where T : Tween { if (t != null) t.isRecyclable = recyclable; return t; }
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { if (t != null && !t.started) t.isRelative = isRelative; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (t != null && !t.started && t.sequenceParent == null) t.delay = delay; return t; }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (t != null && t.sequenceParent == null) t.loops = loops == 0 ? 1 : loops < 0 ? -1 : loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t != null && t.sequenceParent == null) t.loopType = loopType;
            return t.SetLoops(loops);
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween { if (t != null) t.easeType = ease; return t; }
        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween { if (t != null) { t.easeType = ease; t.overshootOrAmplitude = overshoot; } return t; }
        public static T SetEase<T>(this T t, Ease ease, float amplitude, float period) where T : Tween
        {
            if (t != null) { t.easeType = ease; t.overshootOrAmplitude = amplitude; t.period = period; }
            return t;
        }
        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            if (t != null) { t.easeType = Ease.INTERNAL_Custom; t.customEase = animCurve; }
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { if (t != null) t.isIndependentUpdate = isIndependentUpdate; return t; }
        public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate = false) where T : Tween
        {
            if (t != null) { t.updateType = updateType; t.isIndependentUpdate = isIndependentUpdate; }
            return t;
        }

        public static T From<T>(this T t, bool isRelative = false) where T : Tweener { t?.DoFrom(isRelative); return t; }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onStart = action; return t; }
        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onPlay = action; return t; }
        public static T OnPause<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onPause = action; return t; }
        public static T OnRewind<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onRewind = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onUpdate = action; return t; }
        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onStepComplete = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onComplete = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onKill = action; return t; }

        public static Sequence Append(this Sequence s, Tween t) => s.Put(s.Duration, t, null);
        public static Sequence Prepend(this Sequence s, Tween t) => s.Prepend(t);
        public static Sequence Join(this Sequence s, Tween t) => s.Put(s.LastAt, t, null);
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) => s.Put(atPosition, t, null);
        public static Sequence AppendInterval(this Sequence s, float interval) => s.Interval(interval);
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) => s.Put(s.Duration, null, callback);
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false) => t?.KillWith(complete);
        public static void Complete(this Tween t) => t?.DoComplete();
        /// <summary>
        /// This stub ignores withCallbacks, unlike DOTween, which uses it.
        /// </summary>
        public static void Complete(this Tween t, bool withCallbacks) => t?.DoComplete();
        public static T Pause<T>(this T t) where T : Tween { t?.DoPause(); return t; }
        public static T Play<T>(this T t) where T : Tween { t?.DoPlay(); return t; }
        public static void TogglePause(this Tween t) { if (t == null) return; if (t.isPlaying) t.DoPause(); else t.DoPlay(); }
        public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1f)
        {
            if (t == null) return;
            if (changeDelayTo >= 0f) t.delay = changeDelayTo;
            t.DoRestart(includeDelay);
        }
        public static void Rewind(this Tween t, bool includeDelay = true) => t?.DoRewind(includeDelay);

        public static bool IsActive(this Tween t) => t != null && t.active;
        public static bool IsPlaying(this Tween t) => t != null && t.active && t.isPlaying && !t.isComplete;
        public static float Delay(this Tween t) => t == null ? 0f : t.delay;
        public static int Loops(this Tween t) => t == null ? 0 : t.loops;
    }
}
