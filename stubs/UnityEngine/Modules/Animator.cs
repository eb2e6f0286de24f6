// Stand-in for UnityEngine's Animator: controller data (states, lengths, events, simple transitions) played per layer, firing animation events.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }
    public enum AnimatorConditionMode { If = 1, IfNot = 2, Greater = 3, Less = 4, Equals = 6, NotEqual = 7 }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public int intParameter;
        public float floatParameter;
        public string stringParameter;
        public Object objectReferenceParameter;
        public AnimatorStateInfo animatorStateInfo { get; internal set; }
        public AnimatorClipInfo animatorClipInfo { get; internal set; }
        public AnimationState animationState { get; internal set; }
        public bool isFiredByAnimator { get; internal set; }
        public bool isFiredByLegacy { get; internal set; }
        public AnimationEvent() { }
        internal AnimationEvent Copy() => (AnimationEvent)MemberwiseClone();
    }

    // One state of a controller, as content fills it.
    public class AnimatorStateData
    {
        public string name;
        public int layer;
        public float length = 1f;
        public bool loop;
        public float speed = 1f;
        public string speedParameter;
        public string tag;
        public bool isDefault;
        public List<AnimationEvent> events = new List<AnimationEvent>();
        internal AnimationClip clip;
        internal AnimationClip Clip()
        {
            if (clip == null) clip = new AnimationClip { name = name, length = length, wrapMode = loop ? WrapMode.Loop : WrapMode.Once, events = events.ToArray() };
            return clip;
        }
    }

    public class AnimatorConditionData
    {
        public string parameter;
        public AnimatorConditionMode mode = AnimatorConditionMode.If;
        public float threshold;
    }

    // A transition: from a state name (null = any state) to a state, when all conditions hold (and the exit time is reached if set).
    public class AnimatorTransitionData
    {
        public int layer;
        public string from;
        public string to;
        public bool hasExitTime;
        public float exitTime = 1f;
        public List<AnimatorConditionData> conditions = new List<AnimatorConditionData>();
    }

    public class RuntimeAnimatorController : Object
    {
        public List<AnimatorStateData> states = new List<AnimatorStateData>();
        public List<AnimatorTransitionData> transitions = new List<AnimatorTransitionData>();
        public List<string> layerNames = new List<string>();
        public List<float> layerWeights = new List<float>();

        public AnimatorStateData AddState(string name, float length, bool loop = false, int layer = 0, params AnimationEvent[] events)
        {
            var s = new AnimatorStateData { name = name, length = length, loop = loop, layer = layer };
            if (events != null) s.events.AddRange(events);
            states.Add(s);
            return s;
        }

        public AnimatorTransitionData AddTransition(string from, string to, int layer = 0, bool hasExitTime = false, float exitTime = 1f, params AnimatorConditionData[] conditions)
        {
            var t = new AnimatorTransitionData { from = from, to = to, layer = layer, hasExitTime = hasExitTime, exitTime = exitTime };
            if (conditions != null) t.conditions.AddRange(conditions);
            transitions.Add(t);
            return t;
        }

        public int LayerCount
        {
            get { int n = Math.Max(1, layerNames.Count); foreach (var s in states) n = Math.Max(n, s.layer + 1); return n; }
        }
        public string LayerName(int layer) => layer < layerNames.Count && !string.IsNullOrEmpty(layerNames[layer]) ? layerNames[layer] : layer == 0 ? "Base Layer" : "Layer " + layer;
        public float LayerWeight(int layer) => layer == 0 ? 1f : layer < layerWeights.Count ? layerWeights[layer] : 1f;

        Dictionary<(int, int), AnimatorStateData> lookup;
        int lookupCount = -1;
        internal AnimatorStateData Find(int layer, int hash)
        {
            if (lookup == null || lookupCount != states.Count)
            {
                lookup = new Dictionary<(int, int), AnimatorStateData>();
                lookupCount = states.Count;
                foreach (var s in states)
                {
                    if (s == null || s.name == null) continue;
                    lookup.TryAdd((s.layer, Animator.StringToHash(s.name)), s);
                    lookup.TryAdd((s.layer, Animator.StringToHash(LayerName(s.layer) + "." + s.name)), s);
                }
            }
            return lookup.TryGetValue((layer, hash), out var st) ? st : null;
        }
        internal AnimatorStateData DefaultState(int layer)
        {
            AnimatorStateData first = null;
            foreach (var s in states)
                if (s != null && s.layer == layer) { if (s.isDefault) return s; if (first == null) first = s; }
            return first;
        }
    }

    public struct AnimatorStateInfo
    {
        internal int m_Full, m_Short, m_Tag; internal float m_Norm, m_Length, m_Speed, m_SpeedMul; internal bool m_Loop;
        public bool IsName(string name) { int h = Animator.StringToHash(name); return h == m_Full || h == m_Short; }
        public float normalizedTime => m_Norm;
        public float length => m_Length;
        public float speed => m_Speed;
        public float speedMultiplier => m_SpeedMul;
        public bool loop => m_Loop;
    }

    public struct AnimatorClipInfo
    {
        internal AnimationClip m_Clip; internal float m_Weight;
        public AnimationClip clip => m_Clip;
        public float weight => m_Weight;
    }

    public class Animator : Behaviour
    {
        public static event Action<Animator, AnimationEvent> AnimatorEventFired;

        RuntimeAnimatorController m_Controller;
        public RuntimeAnimatorController runtimeAnimatorController { get => m_Controller; set { m_Controller = value; m_Run = null; } }
        public float speed { get; set; } = 1f;
        public AnimatorUpdateMode updateMode { get; set; }
        public bool keepAnimatorStateOnDisable { get; set; }
        public bool fireEvents { get; set; } = true;

        public static int StringToHash(string name)
        {
            if (name == null) return 0;
            uint crc = 0xFFFFFFFFu;
            foreach (byte by in System.Text.Encoding.UTF8.GetBytes(name))
            {
                crc ^= by;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return (int)~crc;
        }

        class LayerRun
        {
            public AnimatorStateData state;
            public int shortHash, fullHash;
            public float time, total, weight = 1f;
            public bool ended;
        }

        class Run
        {
            public Animator owner;
            public LayerRun[] layers;
            public Dictionary<int, float> floats = new Dictionary<int, float>();
            public Dictionary<int, int> ints = new Dictionary<int, int>();
            public Dictionary<int, bool> bools = new Dictionary<int, bool>();
            public HashSet<int> triggers = new HashSet<int>();
        }

        [NonSerialized] Run m_Run;
        [NonSerialized] bool m_NeedsReset;

        Run R
        {
            get
            {
                if (m_Run == null || !ReferenceEquals(m_Run.owner, this))
                {
                    m_Run = new Run { owner = this };
                    int n = m_Controller != null ? m_Controller.LayerCount : 1;
                    m_Run.layers = new LayerRun[n];
                    for (int i = 0; i < n; i++)
                    {
                        m_Run.layers[i] = new LayerRun { weight = m_Controller != null ? m_Controller.LayerWeight(i) : 1f };
                        var d = m_Controller?.DefaultState(i);
                        if (d != null) Enter(m_Run.layers[i], i, d, StringToHash(d.name), 0f);
                    }
                }
                return m_Run;
            }
        }

        LayerRun Layer(int layer)
        {
            var r = R;
            if (layer < 0) layer = 0;
            if (layer >= r.layers.Length)
            {
                var l = new LayerRun[layer + 1];
                Array.Copy(r.layers, l, r.layers.Length);
                for (int i = r.layers.Length; i < l.Length; i++) l[i] = new LayerRun();
                r.layers = l;
            }
            return r.layers[layer];
        }

        void Enter(LayerRun lr, int layer, AnimatorStateData st, int shortHash, float normalizedTime)
        {
            lr.state = st;
            lr.shortHash = st != null && st.name != null ? StringToHash(st.name) : shortHash;
            string lname = m_Controller != null ? m_Controller.LayerName(layer) : (layer == 0 ? "Base Layer" : "Layer " + layer);
            lr.fullHash = st != null && st.name != null ? StringToHash(lname + "." + st.name) : shortHash;
            float len = st != null ? Math.Max(st.length, 0f) : 1f;
            lr.total = normalizedTime * len;
            lr.time = st != null && st.loop && len > 0f ? lr.total % len : Math.Min(lr.total, len);
            lr.ended = false;
        }

        void GoTo(int hash, string name, int layer, float normalizedTime, bool restartSame)
        {
            if (layer < 0)
            {
                layer = 0;
                if (m_Controller != null)
                    for (int i = 0; i < m_Controller.LayerCount; i++) if (m_Controller.Find(i, hash) != null) { layer = i; break; }
            }
            var lr = Layer(layer);
            var st = m_Controller?.Find(layer, hash);
            // An unknown hash here enters a made-up one-second, non-looping state, while Unity
            // logs that the state could not be found and keeps the current state.
            if (st == null) st = new AnimatorStateData { name = name, layer = layer, length = 1f, loop = false };
            bool same = lr.state != null && (lr.shortHash == hash || lr.fullHash == hash);
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (same && !restartSame) return;
                normalizedTime = 0f;
            }
            Enter(lr, layer, st, hash, normalizedTime);
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => GoTo(StringToHash(stateName), stateName, layer, normalizedTime, false);
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) => GoTo(stateNameHash, null, layer, normalizedTime, false);
        public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = float.NegativeInfinity) => PlayInFixedTime(StringToHash(stateName), layer, fixedTime, stateName);
        public void PlayInFixedTime(int stateNameHash, int layer = -1, float fixedTime = float.NegativeInfinity) => PlayInFixedTime(stateNameHash, layer, fixedTime, null);
        void PlayInFixedTime(int hash, int layer, float fixedTime, string name)
        {
            GoTo(hash, name, layer, float.IsNegativeInfinity(fixedTime) ? fixedTime : 0f, false);
            if (!float.IsNegativeInfinity(fixedTime) && fixedTime > 0f) Seek(layer, hash, fixedTime);
        }
        void Seek(int layer, int hash, float t)
        {
            var lr = FindLayerOf(layer, hash);
            if (lr?.state == null) return;
            float len = Math.Max(lr.state.length, 0f);
            lr.total = t;
            lr.time = lr.state.loop && len > 0f ? t % len : Math.Min(t, len);
        }
        LayerRun FindLayerOf(int layer, int hash)
        {
            if (layer >= 0) return Layer(layer);
            foreach (var l in R.layers) if (l.shortHash == hash || l.fullHash == hash) return l;
            return null;
        }

        /// <summary>
        /// The transition duration and transition time are ignored, so the state is entered at once
        /// with no blending; Unity fades from the current state over the given normalized duration.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity, float normalizedTransitionTime = 0f)
            => GoTo(StringToHash(stateName), stateName, layer, normalizedTimeOffset, false);
        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity, float normalizedTransitionTime = 0f)
            => GoTo(stateHashName, null, layer, normalizedTimeOffset, false);
        /// <summary>
        /// The fixed transition duration is ignored here too and the switch is immediate, while
        /// Unity blends over that many seconds.
        /// </summary>
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f, float normalizedTransitionTime = 0f)
            => CrossFadeFixed(StringToHash(stateName), stateName, layer, fixedTimeOffset);
        public void CrossFadeInFixedTime(int stateHashName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f, float normalizedTransitionTime = 0f)
            => CrossFadeFixed(stateHashName, null, layer, fixedTimeOffset);
        void CrossFadeFixed(int hash, string name, int layer, float offset)
        {
            GoTo(hash, name, layer, 0f, true);
            if (offset > 0f) Seek(layer, hash, offset);
        }

        // Parameters
        public void SetFloat(string name, float value) => R.floats[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => R.floats[id] = value;
        /// <summary>
        /// Damping is ignored and the value is stored at once, while Unity moves the parameter
        /// toward the value over dampTime, stepped by deltaTime.
        /// </summary>
        public void SetFloat(string name, float value, float dampTime, float deltaTime) => SetFloat(name, value);
        public void SetFloat(int id, float value, float dampTime, float deltaTime) => SetFloat(id, value);
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => R.floats.TryGetValue(id, out var v) ? v : 0f;
        public void SetBool(string name, bool value) => R.bools[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => R.bools[id] = value;
        public void SetInteger(string name, int value) => R.ints[StringToHash(name)] = value;
        public void SetInteger(int id, int value) => R.ints[id] = value;
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => R.ints.TryGetValue(id, out var v) ? v : 0;
        public void SetTrigger(string name) => R.triggers.Add(StringToHash(name));
        public void SetTrigger(int id) => R.triggers.Add(id);
        public void ResetTrigger(string name) => R.triggers.Remove(StringToHash(name));
        public void ResetTrigger(int id) => R.triggers.Remove(id);
        // Layers and state info
        public int layerCount => R.layers.Length;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var lr = Layer(layerIndex);
            if (lr.state == null) return default;
            float len = lr.state.length;
            return new AnimatorStateInfo
            {
                m_Full = lr.fullHash, m_Short = lr.shortHash, m_Tag = StringToHash(lr.state.tag ?? ""),
                m_Norm = len > 0f ? lr.total / len : 1f, m_Length = len, m_Speed = lr.state.speed, m_SpeedMul = SpeedMul(lr.state), m_Loop = lr.state.loop
            };
        }

        /// <summary>
        /// The body is empty, so look-at weights are neither kept nor applied, while Unity uses
        /// them for IK look-at during OnAnimatorIK.
        /// </summary>
        public void SetLookAtWeight(float weight, float bodyWeight = 0f, float headWeight = 1f, float eyesWeight = 0f, float clampWeight = 0.5f) { }
        // Loop
        void OnDisable() { if (!keepAnimatorStateOnDisable) m_NeedsReset = true; }
        void OnEnable() { if (m_NeedsReset) { m_NeedsReset = false; m_Run = null; } }

        // Animators advance after all Update calls (and, in AnimatePhysics mode, after each fixed step), as in Unity.
        static readonly List<Animator> all = new List<Animator>();
        static bool hooked;
        public Animator()
        {
            if (!hooked) { hooked = true; EngineLoop.PostUpdate += () => Tick(false); EngineLoop.PostFixedUpdate += () => Tick(true); }
            all.Add(this);
        }

        static void Tick(bool fixedStep)
        {
            all.RemoveAll(a => a.m_Destroyed);
            foreach (var a in all.ToArray())
            {
                if (!a.isActiveAndEnabled || (a.updateMode == AnimatorUpdateMode.AnimatePhysics) != fixedStep) continue;
                a.Advance(fixedStep ? Time.fixedDeltaTime : a.updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
            }
        }

        float SpeedMul(AnimatorStateData st) => string.IsNullOrEmpty(st.speedParameter) ? 1f : GetFloat(st.speedParameter);

        void Advance(float dt)
        {
            if (m_Controller == null) return;
            var r = R;
            for (int li = 0; li < r.layers.Length; li++)
            {
                if (!ReferenceEquals(m_Run, r) || !isActiveAndEnabled) return;
                var lr = r.layers[li];
                var st = lr.state;
                if (st != null)
                {
                    float d = dt * speed * st.speed * SpeedMul(st);
                    if (d < 0f) d = 0f;
                    Step(lr, li, st, d);
                }
                if (ReferenceEquals(lr.state, st)) Transitions(lr, li);
            }
        }

        void Step(LayerRun lr, int layer, AnimatorStateData st, float d)
        {
            float len = st.length;
            if (lr.ended) return;
            float t0 = lr.time;
            lr.total += d;
            if (len <= 0f) { lr.ended = !st.loop; FireRange(lr, st, 0f, 0f, true); return; }
            if (!st.loop)
            {
                float t1 = t0 + d;
                if (t1 >= len) { lr.time = len; lr.ended = true; lr.total = len; FireRange(lr, st, t0, len, true); }
                else { lr.time = t1; FireRange(lr, st, t0, t1, false); }
                return;
            }
            float remaining = d; int guard = 0;
            while (guard++ < 1000)
            {
                if (!ReferenceEquals(lr.state, st)) return;
                float end = t0 + remaining;
                if (end < len) { lr.time = end; FireRange(lr, st, t0, end, false); return; }
                FireRange(lr, st, t0, len, false);
                remaining = end - len; t0 = 0f; lr.time = 0f;
                if (remaining <= 0f) return;
            }
        }

        // Fires events with from <= time < to (time == to too when inclusiveEnd).
        void FireRange(LayerRun lr, AnimatorStateData st, float from, float to, bool inclusiveEnd)
        {
            if (!fireEvents || st.events == null || st.events.Count == 0) return;
            foreach (var e in st.events.ToArray())
            {
                if (e == null || !ReferenceEquals(lr.state, st) || this == null) continue;
                if (e.time >= from && (inclusiveEnd ? e.time <= to : e.time < to)) Fire(lr, st, e);
            }
        }

        void Fire(LayerRun lr, AnimatorStateData st, AnimationEvent e)
        {
            var ev = e.Copy();
            ev.isFiredByAnimator = true;
            ev.animatorClipInfo = new AnimatorClipInfo { m_Clip = st.Clip(), m_Weight = 1f };
            float len = st.length;
            // The state info given with a fired event has speedMultiplier fixed at 1, unlike
            // GetCurrentAnimatorStateInfo here, which reads the speed parameter; Unity reports the
            // state's real multiplier.
            ev.animatorStateInfo = new AnimatorStateInfo { m_Full = lr.fullHash, m_Short = lr.shortHash, m_Norm = len > 0f ? lr.total / len : 1f, m_Length = len, m_Speed = st.speed, m_SpeedMul = 1f, m_Loop = st.loop };
            AnimatorEventFired?.Invoke(this, ev);
            if (this != null && !string.IsNullOrEmpty(ev.functionName)) AnimationEvents.Call(gameObject, ev);
        }

        void Transitions(LayerRun lr, int layer)
        {
            if (m_Controller == null || m_Controller.transitions.Count == 0) return;
            var r = R;
            foreach (var t in m_Controller.transitions)
            {
                if (t == null || t.layer != layer || string.IsNullOrEmpty(t.to)) continue;
                bool any = string.IsNullOrEmpty(t.from) || t.from == "Any State";
                if (!any && (lr.state == null || lr.state.name != t.from)) continue;
                if (any && lr.state != null && lr.state.name == t.to) continue;
                if (t.hasExitTime)
                {
                    float len = lr.state != null ? lr.state.length : 1f;
                    float norm = len > 0f ? lr.total / len : 1f;
                    if (norm < t.exitTime && !(lr.ended && t.exitTime >= 1f)) continue;
                }
                else if (t.conditions.Count == 0) continue;
                bool ok = true;
                foreach (var c in t.conditions) if (c != null && !Holds(r, c)) { ok = false; break; }
                if (!ok) continue;
                foreach (var c in t.conditions) if (c != null && c.parameter != null) r.triggers.Remove(StringToHash(c.parameter));
                int h = StringToHash(t.to);
                // Controller transitions switch instantly with no blend, while Unity blends over
                // the transition's duration.
                Enter(lr, layer, m_Controller.Find(layer, h) ?? new AnimatorStateData { name = t.to, layer = layer }, h, 0f);
                return;
            }
        }

        static bool Holds(Run r, AnimatorConditionData c)
        {
            int h = StringToHash(c.parameter);
            float v = r.floats.TryGetValue(h, out var f) ? f : r.ints.TryGetValue(h, out var i) ? i : 0f;
            bool b = r.triggers.Contains(h) || (r.bools.TryGetValue(h, out var bb) && bb);
            switch (c.mode)
            {
                case AnimatorConditionMode.If: return b;
                case AnimatorConditionMode.IfNot: return !b;
                case AnimatorConditionMode.Greater: return v > c.threshold;
                case AnimatorConditionMode.Less: return v < c.threshold;
                case AnimatorConditionMode.Equals: return v == c.threshold;
                case AnimatorConditionMode.NotEqual: return v != c.threshold;
            }
            return false;
        }
    }

    // Calls an animation event's function on every MonoBehaviour of a GameObject with the matching parameter.
    internal static class AnimationEvents
    {
        public static void Call(GameObject go, AnimationEvent e)
        {
            if (go == null) return;
            foreach (var mb in go.GetComponents<MonoBehaviour>())
            {
                if ((Object)mb == null) continue;
                var ms = Messages.Find(mb.GetType(), e.functionName);
                if (ms.Length == 0) continue;
                System.Reflection.MethodInfo pick = null; object[] args = null;
                foreach (var mi in ms)
                {
                    var ps = mi.GetParameters();
                    if (ps.Length == 0) { if (pick == null) { pick = mi; args = null; } continue; }
                    Type pt = ps[0].ParameterType; object a;
                    if (pt == typeof(AnimationEvent)) a = e;
                    else if (pt == typeof(int)) a = e.intParameter;
                    else if (pt == typeof(float)) a = e.floatParameter;
                    else if (pt == typeof(string)) a = e.stringParameter;
                    else if (pt == typeof(bool)) a = e.intParameter != 0;
                    else if (pt.IsEnum) a = Enum.ToObject(pt, e.intParameter);
                    else if (typeof(Object).IsAssignableFrom(pt)) a = pt.IsInstanceOfType(e.objectReferenceParameter) ? e.objectReferenceParameter : null;
                    else continue;
                    pick = mi; args = new[] { a }; break;
                }
                if (pick != null) Messages.Invoke(mb, pick, args);
            }
        }
    }
}
