// Stand-in for UnityEngine's legacy Animation component and AnimationClip: clips by name with lengths and events, advanced each frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public class AnimationClip : Object
    {
        /// <summary>
        /// Here the length can be set and starts at 1 second. In Unity it is read-only and comes
        /// from the clip's curves.
        /// </summary>
        public float length { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; } = true;
        /// <summary>
        /// Always false in this stub. Unity reports true for a clip that has no curves and no
        /// events.
        /// </summary>
        public bool empty => false;
        public Bounds localBounds { get; set; }
        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
    }

    public class AnimationState
    {
        internal Animation m_Owner;
        public AnimationClip clip { get; internal set; }
        public string name { get; set; }
        public bool enabled { get; set; }
        public float weight { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public int layer { get; set; }
        public float length => clip != null ? clip.length : 0f;
        public float normalizedTime { get => length > 0f ? time / length : 0f; set => time = value * length; }
        internal bool Loops => (wrapMode == WrapMode.Default ? clip?.wrapMode ?? WrapMode.Default : wrapMode) is WrapMode.Loop or WrapMode.PingPong;
        internal bool Clamps => (wrapMode == WrapMode.Default ? clip?.wrapMode ?? WrapMode.Default : wrapMode) == WrapMode.ClampForever;
    }

    public class Animation : Behaviour, IEnumerable
    {
        public AnimationClip clip { get; set; }
        public List<AnimationClip> clips = new List<AnimationClip>();
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public bool animatePhysics { get; set; }
        public Bounds localBounds { get; set; }

        class Run { public Animation owner; public List<AnimationState> states = new List<AnimationState>(); }
        [NonSerialized] Run m_Run;
        List<AnimationState> States
        {
            get
            {
                if (m_Run == null || !ReferenceEquals(m_Run.owner, this))
                {
                    m_Run = new Run { owner = this };
                    if (clip != null) Add(clip, clip.name);
                    foreach (var c in clips) if (c != null && Find(c.name) == null) Add(c, c.name);
                }
                return m_Run.states;
            }
        }
        AnimationState Find(string name) { foreach (var s in m_Run.states) if (s.name == name) return s; return null; }
        AnimationState Add(AnimationClip c, string name)
        {
            var s = new AnimationState { m_Owner = this, clip = c, name = name, wrapMode = wrapMode };
            m_Run.states.Add(s);
            return s;
        }

        public AnimationState this[string name] { get { var l = States; return Find(name); } }
        public IEnumerator GetEnumerator() => States.GetEnumerator();

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) return;
            var l = States;
            var s = Find(newName);
            if (s != null) s.clip = clip; else Add(clip, newName);
        }
        /// <summary>
        /// The frame range and loop flag are ignored, and the whole clip is added under the new
        /// name. Unity would cut a new clip from those frames.
        /// </summary>
        public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame, bool addLoopFrame = false) => AddClip(clip, newName);
        public void RemoveClip(string clipName) => States.RemoveAll(s => s.name == clipName);
        public void RemoveClip(AnimationClip clip) => States.RemoveAll(s => ReferenceEquals(s.clip, clip));

        public bool isPlaying { get { foreach (var s in States) if (s.enabled) return true; return false; } }
        public bool IsPlaying(string name) => this[name]?.enabled ?? false;

        public bool Play() => Play(PlayMode.StopSameLayer);
        public bool Play(PlayMode mode)
        {
            if (clip == null) return false;
            if (this[clip.name] == null) AddClip(clip, clip.name);
            return Play(clip.name, mode);
        }
        public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
        {
            var s = this[animation];
            if (s == null) return false;
            foreach (var o in States) if (!ReferenceEquals(o, s) && (mode == PlayMode.StopAll || o.layer == s.layer)) { o.enabled = false; o.time = 0f; }
            if (!s.enabled) s.time = 0f;
            s.enabled = true;
            return true;
        }
        /// <summary>
        /// There is no fade here: fadeLength is ignored and the state starts at once. Unity blends
        /// the weights over fadeLength seconds.
        /// </summary>
        public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer) => Play(animation, mode);
        public void Stop() { foreach (var s in States) { s.enabled = false; s.time = 0f; } }
        public void Stop(string name) { var s = this[name]; if (s != null) { s.enabled = false; s.time = 0f; } }
        public void Rewind() { foreach (var s in States) s.time = 0f; }
        public void Rewind(string name) { var s = this[name]; if (s != null) s.time = 0f; }
        /// <summary>
        /// Empty in this stub. Unity samples the current states and writes the result to the
        /// animated object.
        /// </summary>
        public void Sample() { }

        void OnEnable()
        {
            if (playAutomatically && clip != null && !isPlaying) Play();
        }

        void Update() { if (!animatePhysics) Advance(Time.deltaTime); }
        void FixedUpdate() { if (animatePhysics) Advance(Time.fixedDeltaTime); }

        /// <summary>
        /// Only state time and events move forward. No curves are sampled, so unlike in Unity no
        /// property of the object changes.
        /// </summary>
        void Advance(float dt)
        {
            foreach (var s in States.ToArray())
            {
                if (!s.enabled || s.clip == null) continue;
                float len = s.clip.length, t0 = s.time, t1 = t0 + dt * s.speed;
                if (s.Loops && len > 0f)
                {
                    Fire(s, t0, Math.Min(t1, len), false);
                    while (t1 >= len && s.enabled) { t1 -= len; Fire(s, 0f, Math.Min(t1, len), false); }
                    s.time = t1;
                }
                else if (t1 >= len)
                {
                    s.time = len;
                    Fire(s, t0, len, true);
                    if (!s.Clamps) { s.enabled = false; s.time = 0f; }
                }
                else { s.time = t1; Fire(s, t0, t1, false); }
            }
        }

        void Fire(AnimationState s, float from, float to, bool inclusiveEnd)
        {
            var evs = s.clip.events;
            if (evs == null) return;
            foreach (var e in evs)
            {
                if (e == null || string.IsNullOrEmpty(e.functionName)) continue;
                bool lower = e.time >= from, upper = inclusiveEnd ? e.time <= to : e.time < to;
                if (!lower || !upper) continue;
                var ev = e.Copy(); ev.isFiredByLegacy = true; ev.animationState = s;
                if (this == null) return;
                AnimationEvents.Call(gameObject, ev);
            }
        }
    }
}

namespace UnityEngine.Animations
{
    public enum Axis { None = 0, X = 1, Y = 2, Z = 4 }
}

namespace UnityEngine.Playables
{
}
