// Stand-in for DOTween (DG.Tweening): Tween, Tweener and Sequence timing, loops and callbacks.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        public object id;
        public object target;
        public float timeScale = 1f;
        internal float duration, delay, elapsedDelay, fullPosition;
        internal int loops = 1, completedLoops;
        internal LoopType loopType = DOTween.defaultLoopType;
        internal Ease easeType = DOTween.defaultEaseType;
        internal AnimationCurve customEase;
        internal float overshootOrAmplitude = 1.70158f, period;
        internal UpdateType updateType;
        internal bool isIndependentUpdate, autoKill = DOTween.defaultAutoKill, isRelative, isRecyclable;
        internal bool active = true, isPlaying = true, started, isComplete;
        internal Sequence sequenceParent;
        internal TweenCallback onStart, onPlay, onPause, onUpdate, onStepComplete, onComplete, onKill, onRewind;

        internal const float Eps = 1e-5f;

        internal Tween() { DOTween.Register(this); }

        internal static void Fire(TweenCallback cb)
        {
            if (cb == null) return;
            try { cb(); }
            catch (Exception e) { Debug.LogError("DOTween callback error: " + e); }
        }

        internal abstract void Startup();
        internal abstract void Apply(int loopIndex, float frac, bool callbacks);

        internal bool TargetDestroyed => target is UnityEngine.Object o && o == null;

        internal void Tick(float dt)
        {
            if (!active || !isPlaying || isComplete) return;
            if (TargetDestroyed) { DOTween.DoKill(this); return; }
            dt *= timeScale;
            if (elapsedDelay < delay)
            {
                elapsedDelay += dt;
                if (elapsedDelay + Eps < delay) return;
                dt = elapsedDelay - delay;
                elapsedDelay = delay;
            }
            GotoFull(fullPosition + dt, true);
            if (active && isComplete && autoKill) DOTween.DoKill(this);
        }

        internal void GotoFull(float to, bool cb)
        {
            if (!started)
            {
                started = true;
                Startup();
                if (cb) { Fire(onPlay); Fire(onStart); }
                if (!active) return;
            }
            bool infinite = loops < 0;
            if (to < 0f) to = 0f;
            int prev = completedLoops, done, li;
            float frac;
            if (duration <= 0f) { done = infinite ? prev + 1 : loops; li = Math.Max(0, done - 1); frac = 1f; }
            else
            {
                double q = to / (double)duration;
                done = (int)Math.Floor(q + Eps);
                if (!infinite && done >= loops) { done = loops; li = loops - 1; frac = 1f; to = duration * loops; }
                else { li = done; frac = (float)Math.Max(0.0, Math.Min(1.0, q - done)); }
            }
            fullPosition = to;
            completedLoops = done;
            Apply(li, frac, cb);
            if (!active) return;
            if (cb) Fire(onUpdate);
            for (int i = prev; i < done && active; i++) if (cb) Fire(onStepComplete);
            if (active && !infinite && done >= loops && !isComplete)
            {
                isComplete = true;
                if (cb) Fire(onComplete);
            }
        }

        internal virtual void Seek(float to)
        {
            completedLoops = 0;
            isComplete = false;
            GotoFull(to, false);
        }

        internal void DoComplete()
        {
            if (!active || loops < 0 || isComplete || sequenceParent != null) return;
            elapsedDelay = delay;
            GotoFull(duration * loops, true);
            if (active && isComplete && autoKill) DOTween.DoKill(this);
        }

        internal void KillWith(bool complete)
        {
            if (sequenceParent != null) return;
            if (complete) DoComplete();
            DOTween.DoKill(this);
        }

        internal void DoPause()
        {
            if (!active || !isPlaying) return;
            isPlaying = false;
            Fire(onPause);
        }

        internal void DoPlay()
        {
            if (!active || isPlaying) return;
            isPlaying = true;
            if (started) Fire(onPlay);
        }

        internal void DoRestart(bool includeDelay)
        {
            if (!active || sequenceParent != null) return;
            if (started) Seek(0f);
            isComplete = false;
            completedLoops = 0;
            fullPosition = 0f;
            elapsedDelay = includeDelay ? 0f : delay;
            isPlaying = true;
        }

        internal void DoRewind(bool includeDelay)
        {
            if (!active || sequenceParent != null) return;
            if (started) Seek(0f);
            isComplete = false;
            completedLoops = 0;
            fullPosition = 0f;
            if (includeDelay) elapsedDelay = 0f;
            isPlaying = false;
            Fire(onRewind);
        }
    }

    public abstract class Tweener : Tween
    {
        internal bool fromDone;

        internal abstract void Setup();
        internal abstract void SetValue(float k);
        internal virtual void DoFrom(bool relative) { }

        internal override void Startup()
        {
            try { Setup(); }
            catch (Exception e) { Fail(e); }
        }

        internal override void Apply(int li, float frac, bool cb)
        {
            if (TargetDestroyed || !active) return;
            float x = loopType == LoopType.Yoyo && (li & 1) == 1 ? 1f - frac : frac;
            float e = EaseCalc.Eval(easeType, customEase, x, overshootOrAmplitude, period);
            try { SetValue((loopType == LoopType.Incremental ? li : 0) + e); }
            catch (Exception ex) { Fail(ex); }
        }

        void Fail(Exception e)
        {
            Debug.LogWarning("DOTween: tween target missing or setter failed, tween killed (" + e.Message + ")");
            DOTween.DoKill(sequenceParent ?? (Tween)this);
        }
    }

    internal sealed class ActionTweener : Tweener
    {
        readonly Action setup;
        readonly Action<float> apply;

        internal ActionTweener(object target, float duration, Action setup, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.setup = setup;
            this.apply = apply;
        }

        internal override void Setup() => setup?.Invoke();
        internal override void SetValue(float k) => apply(k);
    }

    public sealed class Sequence : Tween
    {
        sealed class Entry { internal float at, full; internal Tween tween; internal TweenCallback cb; internal bool done; }
        List<Entry> entries = new List<Entry>();
        float lastAt, curP;
        int curLoop;

        internal Sequence() { easeType = Ease.Linear; }

        internal Sequence Put(float at, Tween t, TweenCallback cb)
        {
            if (started) return this;
            float full = 0f;
            if (t != null)
            {
                if (t.sequenceParent != null || !t.active || t == this) return this;
                DOTween.Unregister(t);
                t.sequenceParent = this;
                at += t.delay;
                t.delay = t.elapsedDelay = 0f;
                t.isPlaying = true;
                if (t.loops < 0) t.loops = 1;
                full = t.duration * t.loops;
            }
            entries.Add(new Entry { at = at, full = full, tween = t, cb = cb });
            lastAt = at;
            if (at + full > duration) duration = at + full;
            return this;
        }

        internal Sequence Shift(float by)
        {
            if (started || by <= 0f) return this;
            foreach (var e in entries) e.at += by;
            duration += by;
            lastAt += by;
            return this;
        }

        internal Sequence Prepend(Tween t)
        {
            if (started || t == null || t.sequenceParent != null || !t.active) return this;
            Shift(t.delay + t.duration * Math.Max(1, t.loops));
            return Put(0f, t, null);
        }

        internal Sequence Interval(float i) { if (!started && i > 0f) duration += i; return this; }
        internal float Duration => duration;
        internal float LastAt => lastAt;

        internal void KillChildren()
        {
            foreach (var e in entries)
                if (e.tween != null && e.tween.active)
                {
                    e.tween.active = false;
                    if (e.tween is Sequence s) s.KillChildren();
                }
        }

        internal override void Startup()
        {
            entries = entries.OrderBy(e => e.at).ToList();
            curLoop = 0;
            curP = 0f;
        }

        internal override void Apply(int li, float frac, bool cb)
        {
            while (curLoop < li && active)
            {
                Run(curLoop, 1f, cb);
                curLoop++;
                if (loopType != LoopType.Yoyo) RewindEntries();
            }
            if (active) Run(li, frac, cb);
        }

        void RewindEntries()
        {
            for (int i = entries.Count - 1; i >= 0; i--)
            {
                var e = entries[i];
                if (e.tween != null && e.tween.started) e.tween.Seek(0f);
                e.done = false;
            }
            curP = 0f;
        }

        void Run(int li, float frac, bool cb)
        {
            bool back = loopType == LoopType.Yoyo && (li & 1) == 1;
            float x = back ? 1f - frac : frac;
            bool atEnd = x >= 1f;
            float p = atEnd ? duration : EaseCalc.Eval(easeType, customEase, x, overshootOrAmplitude, period) * duration;
            if (p >= curP)
            {
                for (int i = 0; i < entries.Count && active; i++)
                {
                    var e = entries[i];
                    if (e.done || (!atEnd && p + Eps < e.at)) continue;
                    if (e.tween == null) { e.done = true; if (cb) Fire(e.cb); continue; }
                    float l = atEnd || p - e.at + Eps >= e.full ? e.full : Math.Max(0f, p - e.at);
                    e.tween.GotoFull(l, cb);
                    if (l >= e.full) e.done = true;
                }
            }
            else
            {
                for (int i = entries.Count - 1; i >= 0 && active; i--)
                {
                    var e = entries[i];
                    if (e.tween == null) { e.done = p >= e.at; continue; }
                    if (!e.tween.started) continue;
                    float l = Math.Max(0f, Math.Min(p - e.at, e.full));
                    e.tween.Seek(l);
                    e.done = l >= e.full && p >= e.at + e.full;
                }
            }
            curP = p;
        }

        internal override void Seek(float to)
        {
            if (started) { RewindEntries(); curLoop = 0; }
            completedLoops = 0;
            isComplete = false;
            fullPosition = 0f;
            if (to > 0f) base.Seek(to);
        }
    }
}
