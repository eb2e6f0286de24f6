// Stand-in for Unity coroutines and yield instructions, and MonoBehaviour.Invoke timers, run by the engine loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, Seconds, EndOfFrame, Fixed, Other, Async }
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal Coroutine child;
        internal List<Coroutine> waiters;
        internal Wait kind;
        internal double until;
        internal int frame;
        internal AsyncOperation op;
        internal bool done;
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        double until = -1;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                // The realtime clock read here is the stub's simulated one, which moves a fixed
                // 1/60 s per frame, so this wait ends after a set number of simulated frames
                // rather than after wall-clock seconds as Unity's WaitForSecondsRealtime does.
                if (until < 0) until = Time.realtimeSinceStartupAsDouble + waitTime;
                bool wait = Time.realtimeSinceStartupAsDouble < until - 1e-6;
                if (!wait) until = -1;
                return wait;
            }
        }
        public override void Reset() => until = -1;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> all = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, Coroutine parent, string methodName)
        {
            var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            all.Add(c);
            Step(c);
            return c;
        }

        // Runs the routine up to its next yield and records what it waits for.
        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                bool more;
                try { more = c.routine.MoveNext(); }
                catch (Exception e) { EngineLoop.LogException(e); Finish(c); return; }
                if (c.done) return;
                if (!more) { Finish(c); return; }
                object y = c.routine.Current;
                c.frame = Time.frameCount;
                switch (y)
                {
                    case null: c.kind = Coroutine.Wait.Frame; return;
                    case WaitForSeconds w: c.kind = Coroutine.Wait.Seconds; c.until = Time.timeAsDouble + w.m_Seconds; return;
                    case WaitForEndOfFrame _: c.kind = Coroutine.Wait.EndOfFrame; return;
                    case WaitForFixedUpdate _: c.kind = Coroutine.Wait.Fixed; return;
                    case Coroutine other:
                        if (other.done) continue;
                        c.kind = Coroutine.Wait.Other;
                        (other.waiters ??= new List<Coroutine>()).Add(c);
                        return;
                    case AsyncOperation op:
                        if (op.isDone) continue;
                        c.kind = Coroutine.Wait.Async; c.op = op;
                        return;
                    case IEnumerator e:
                        var ch = Start(c.owner, e, c, null);
                        if (ch.done) continue;
                        c.child = ch;
                        c.kind = Coroutine.Wait.Other;
                        (ch.waiters ??= new List<Coroutine>()).Add(c);
                        return;
                    default: c.kind = Coroutine.Wait.Frame; return;
                }
            }
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            all.Remove(c);
            if (c.waiters == null) return;
            foreach (var w in c.waiters.ToArray()) if (!w.done) { w.child = null; Step(w); }
        }

        internal static void Stop(Coroutine c)
        {
            if (c.done) return;
            c.done = true;
            all.Remove(c);
            if (c.child != null) Stop(c.child);
        }

        internal static void StopWhere(Predicate<Coroutine> match)
        {
            if (all.Count == 0) return;
            foreach (var c in all.ToArray()) if (!c.done && match(c)) Stop(c);
        }

        internal static void RunFrame()
        {
            if (all.Count == 0) return;
            int f = Time.frameCount;
            foreach (var c in all.ToArray())
            {
                if (c.done) continue;
                switch (c.kind)
                {
                    case Coroutine.Wait.Frame: if (c.frame < f) Step(c); break;
                    case Coroutine.Wait.Seconds: if (c.frame < f && Time.timeAsDouble >= c.until - 1e-5) Step(c); break;
                    case Coroutine.Wait.Async: if (c.op.isDone) Step(c); break;
                }
            }
        }

        internal static void RunEndOfFrame() => RunKind(Coroutine.Wait.EndOfFrame);
        internal static void RunFixed() => RunKind(Coroutine.Wait.Fixed);
        static void RunKind(Coroutine.Wait kind)
        {
            if (all.Count == 0) return;
            foreach (var c in all.ToArray()) if (!c.done && c.kind == kind) Step(c);
        }

        internal static void Clear() { foreach (var c in all) c.done = true; all.Clear(); }
    }

    internal static class Invokes
    {
        sealed class Entry { public MonoBehaviour mb; public string name; public double due; public float rate; public bool dead; }
        static readonly List<Entry> list = new List<Entry>();

        internal static void Add(MonoBehaviour mb, string name, float time, float rate) =>
            list.Add(new Entry { mb = mb, name = name, due = Time.timeAsDouble + Math.Max(0f, time), rate = rate });

        internal static void Cancel(MonoBehaviour mb, string name)
        {
            foreach (var e in list) if (e.mb == (object)mb && (name == null || e.name == name)) e.dead = true;
        }

        internal static bool IsInvoking(MonoBehaviour mb, string name)
        {
            foreach (var e in list) if (!e.dead && e.mb == (object)mb && (name == null || e.name == name)) return true;
            return false;
        }

        internal static void Run()
        {
            if (list.Count == 0) return;
            foreach (var e in list.ToArray())
            {
                if (e.dead) continue;
                if (!Object.Alive(e.mb)) { e.dead = true; continue; }
                if (e.due > Time.timeAsDouble + 1e-5) continue;
                var m = EngineLoop.FindMethod(e.mb.GetType(), e.name, 0);
                if (m == null)
                {
                    Debug.LogError("Trying to Invoke method: " + e.mb.GetType().Name + "." + e.name + " couldn't be called.");
                    e.dead = true; continue;
                }
                if (e.rate > 0f) e.due += e.rate; else e.dead = true;
                EngineLoop.Call(e.mb, m);
            }
            list.RemoveAll(e => e.dead);
        }

        internal static void Clear() => list.Clear();
    }
}
