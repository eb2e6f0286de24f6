// Stand-in for DOTween (DG.Tweening): the static manager; tweens advanced by the engine loop.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum UpdateType { Normal, Late, Fixed, Manual }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public static class DOTween
    {
        public static Ease defaultEaseType = Ease.OutQuad;
        public static LoopType defaultLoopType = LoopType.Restart;
        public static bool defaultAutoKill = true;
        public static float timeScale = 1f;
        static readonly List<Tween> tweens = new List<Tween>();

        internal static void Register(Tween t)
        {
            EngineLoop.PostUpdate -= UpdateNormal;
            EngineLoop.PostUpdate += UpdateNormal;
            EngineLoop.PostLateUpdate -= UpdateLate;
            EngineLoop.PostLateUpdate += UpdateLate;
            tweens.Add(t);
        }

        internal static void Unregister(Tween t) { tweens.Remove(t); }

        static void UpdateNormal() => Update(false);
        static void UpdateLate() => Update(true);

        static void Update(bool late)
        {
            if (tweens.Count == 0) return;
            float scaled = Time.deltaTime * timeScale, unscaled = Time.unscaledDeltaTime * timeScale;
            // In this stub only Late tweens run in the late pass, and Normal, Fixed and Manual
            // tweens all advance in the per-frame pass. DOTween itself advances Fixed tweens in
            // FixedUpdate and Manual tweens only through DOTween.ManualUpdate.
            foreach (var t in tweens.ToArray())
                if (t.active && t.sequenceParent == null && (t.updateType == UpdateType.Late) == late)
                    t.Tick(t.isIndependentUpdate ? unscaled : scaled);
        }

        /// <summary>
        /// The destroy argument is ignored in this stub. In DOTween, destroy set to true also
        /// destroys its manager object and resets its settings.
        /// </summary>
        public static void Clear(bool destroy = false)
        {
            foreach (var t in tweens.ToArray()) { t.active = false; if (t is Sequence s) s.KillChildren(); }
            tweens.Clear();
        }

        internal static void DoKill(Tween t)
        {
            if (t == null || !t.active) return;
            t.active = false;
            tweens.Remove(t);
            if (t is Sequence s) s.KillChildren();
            Tween.Fire(t.onKill);
        }

        static bool Match(Tween t, object o)
        {
            if (ReferenceEquals(t.target, o) || ReferenceEquals(t.id, o)) return true;
            return t.id != null && (o is ValueType || o is string) && t.id.Equals(o);
        }

        static int Each(object targetOrId, Action<Tween> f)
        {
            if (targetOrId == null) return 0;
            int n = 0;
            foreach (var t in tweens.ToArray())
                if (t.active && t.sequenceParent == null && Match(t, targetOrId)) { f(t); n++; }
            return n;
        }

        static int All(Action<Tween> f)
        {
            int n = 0;
            foreach (var t in tweens.ToArray()) if (t.active && t.sequenceParent == null) { f(t); n++; }
            return n;
        }

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => new TweenerCore<float, float, FloatOptions>(getter, setter, endValue, duration);
        public static TweenerCore<int, int, NoOptions> To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
            => new TweenerCore<int, int, NoOptions>(getter, setter, endValue, duration);
        public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
            => new TweenerCore<Vector3, Vector3, VectorOptions>(getter, setter, endValue, duration);
        public static TweenerCore<Color, Color, ColorOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
            => new TweenerCore<Color, Color, ColorOptions>(getter, setter, endValue, duration);

        public static Sequence Sequence() => new Sequence();

        public static int Kill(object targetOrId, bool complete = false) => Each(targetOrId, t => t.KillWith(complete));
        public static int KillAll(bool complete = false) => All(t => t.KillWith(complete));
        public static int Pause(object targetOrId) => Each(targetOrId, t => t.DoPause());
        public static int Play(object targetOrId) => Each(targetOrId, t => t.DoPlay());
        public static int TogglePause(object targetOrId) => Each(targetOrId, t => { if (t.isPlaying) t.DoPause(); else t.DoPlay(); });
        public static int Restart(object targetOrId, bool includeDelay = true, float changeDelayTo = -1f)
            => Each(targetOrId, t => { if (changeDelayTo >= 0f) t.delay = changeDelayTo; t.DoRestart(includeDelay); });
        public static int Rewind(object targetOrId, bool includeDelay = true) => Each(targetOrId, t => t.DoRewind(includeDelay));
    }
}
