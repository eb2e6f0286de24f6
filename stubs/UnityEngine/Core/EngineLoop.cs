// Stand-in for Unity's player loop and Time: message dispatch, activation, destruction and the fixed 60 fps frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public class DefaultExecutionOrder : Attribute
    {
        public DefaultExecutionOrder(int order) { this.order = order; }
        public int order { get; }
    }

    public static class Time
    {
        internal static double t, ut, ft, fut, fixedAccum;
        internal static bool inFixed;
        static float scale = 1f, fdt = 0.02f;
        public static int frameCount { get; internal set; }
        public static float timeScale { get => scale; set => scale = Math.Max(0f, value); }
        public static float fixedDeltaTime { get => fdt; set => fdt = Math.Max(0.0001f, value); }
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        public static float deltaTime => inFixed ? fdt : Math.Min(EngineLoop.FrameTime * scale, maximumDeltaTime);
        public static float unscaledDeltaTime => inFixed ? fixedUnscaledDeltaTime : EngineLoop.FrameTime;
        public static float fixedUnscaledDeltaTime => scale > 0f ? fdt / scale : fdt;
        public static float time => (float)timeAsDouble;
        public static double timeAsDouble => inFixed ? ft : t;
        public static float unscaledTime => (float)ut;
        public static float fixedTime => (float)ft;
        /// <summary>
        /// Unlike Unity, which reads the real clock, this value only grows by FrameTime once per
        /// simulated frame, so it stops while no frames run and never reflects how long the process
        /// has actually taken.
        /// </summary>
        public static double realtimeSinceStartupAsDouble => ut;

        internal static void Reset() { t = ut = ft = fut = fixedAccum = 0; frameCount = 0; scale = 1f; fdt = 0.02f; inFixed = false; }
    }

    public static class EngineLoop
    {
        /// <summary>
        /// Every frame lasts exactly this long, unlike Unity, which measures each frame's time from
        /// the wall clock. So deltaTime outside fixed steps is always FrameTime times timeScale,
        /// capped at maximumDeltaTime; at timeScale 1 that is about 0.0167 s.
        /// </summary>
        public const float FrameTime = 1f / 60f;
        public static event Action PreUpdate, PostUpdate, PostLateUpdate, PostFixedUpdate;
        public static bool QuitRequested { get; internal set; }

        internal sealed class Messages
        {
            public MethodInfo Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnDisable, OnDestroy, OnApplicationQuit;
        }

        static readonly Dictionary<Type, int> orderTable = new Dictionary<Type, int>();
        static readonly Dictionary<Type, Messages> msgCache = new Dictionary<Type, Messages>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static Behaviour[] snapshot = new Behaviour[0];
        static bool behavioursDirty, objectsDirty;
        static int seqCounter;
        static readonly List<(Object obj, double due)> pendingDestroy = new List<(Object, double)>();
        static readonly Stack<SceneData> creationStack = new Stack<SceneData>();
        internal static readonly SceneData prefabScene = new SceneData { name = "Prefabs", buildIndex = -1, isPrefab = true };

        public static void SetExecutionOrder(Type type, int order) => orderTable[type] = order;
        public static int GetExecutionOrder(Type type)
        {
            if (orderTable.TryGetValue(type, out int o)) return o;
            var a = type.GetCustomAttribute<DefaultExecutionOrder>(true);
            return a?.order ?? 0;
        }

        // Objects created inside build (and their components) belong to no scene: no messages, not found by Find*.
        public static T BuildPrefab<T>(Func<T> build)
        {
            creationStack.Push(prefabScene);
            try { return build(); }
            finally { creationStack.Pop(); }
        }

        public static bool Building => creationStack.Count > 0;
        internal static SceneData CreationScene => creationStack.Count > 0 ? creationStack.Peek() : SceneManager.ActiveData ?? SceneManager.ddol;
        internal static void PushCreation(SceneData s) => creationStack.Push(s);
        internal static void PopCreation() => creationStack.Pop();

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count && !QuitRequested; i++) Frame();
        }

        static void Frame()
        {
            Time.frameCount++;
            double dt = Time.deltaTime;
            Time.t += dt;
            Time.ut += FrameTime;
            SceneManager.ProcessOperations();
            HeadlessInput.BeginFrame();
            Fire(PreUpdate);
            StartPass();
            Time.fixedAccum += dt;
            int steps = 0, maxSteps = Math.Max(1, (int)Math.Ceiling(Time.maximumDeltaTime / Time.fixedDeltaTime));
            while (Time.fixedAccum >= Time.fixedDeltaTime - 1e-7 && steps++ < maxSteps)
            {
                Time.fixedAccum -= Time.fixedDeltaTime;
                Time.ft += Time.fixedDeltaTime;
                Time.fut += Time.fixedUnscaledDeltaTime;
                Time.inFixed = true;
                try
                {
                    foreach (var b in Snapshot()) if (b.msgs.FixedUpdate != null && b.started && b.enabledCalled && !b.m_Destroyed) Call(b, b.msgs.FixedUpdate);
                    Fire(PostFixedUpdate);
                    Coroutines.RunFixed();
                }
                finally { Time.inFixed = false; }
            }
            if (Time.fixedAccum > Time.fixedDeltaTime) Time.fixedAccum = 0;
            foreach (var b in Snapshot()) if (b.msgs.Update != null && b.started && b.enabledCalled && !b.m_Destroyed) Call(b, b.msgs.Update);
            Coroutines.RunFrame();
            Invokes.Run();
            Fire(PostUpdate);
            foreach (var b in Snapshot()) if (b.msgs.LateUpdate != null && b.started && b.enabledCalled && !b.m_Destroyed) Call(b, b.msgs.LateUpdate);
            Fire(PostLateUpdate);
            Coroutines.RunEndOfFrame();
            ProcessDestroys();
        }

        static void StartPass()
        {
            for (int pass = 0; pass < 16; pass++)
            {
                bool any = false;
                foreach (var b in Snapshot())
                {
                    if (b.started || !b.enabledCalled || b.m_Destroyed) continue;
                    b.started = true; any = true;
                    if (b.msgs.Start != null) Call(b, b.msgs.Start);
                }
                if (!any) break;
            }
        }

        static void Fire(Action ev)
        {
            if (ev == null) return;
            foreach (Action a in ev.GetInvocationList())
                try { a(); } catch (Exception e) { LogException(e); }
        }

        static Behaviour[] Snapshot()
        {
            if (behavioursDirty)
            {
                behaviours.RemoveAll(b => b.m_Destroyed);
                snapshot = behaviours.ToArray();
                behavioursDirty = false;
            }
            return snapshot;
        }

        public static void LogException(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            var sb = new System.Text.StringBuilder(e.GetType().Name + ": " + e.Message);
            foreach (var l in (e.StackTrace ?? "").Split('\n'))
            {
                if (l.Contains("System.Reflection.") || l.Contains("InvokeStub_") || l.Contains("UnityEngine.EngineLoop.Call(")) continue;
                sb.Append('\n').Append(l.TrimEnd('\r'));
            }
            // Exceptions from messages, coroutines and events go straight to standard output here,
            // not through Debug and Application.logMessageReceived as in Unity. Frames from
            // reflection and from Call are dropped from the printed trace.
            Console.Out.WriteLine(sb.ToString());
        }

        // ---- messages ----
        internal static Messages MsgFor(Type t)
        {
            if (msgCache.TryGetValue(t, out var m)) return m;
            m = new Messages
            {
                Awake = FindMethod(t, "Awake"), OnEnable = FindMethod(t, "OnEnable"), Start = FindMethod(t, "Start"),
                Update = FindMethod(t, "Update"), FixedUpdate = FindMethod(t, "FixedUpdate"), LateUpdate = FindMethod(t, "LateUpdate"),
                OnDisable = FindMethod(t, "OnDisable"), OnDestroy = FindMethod(t, "OnDestroy"), OnApplicationQuit = FindMethod(t, "OnApplicationQuit"),
            };
            msgCache[t] = m;
            return m;
        }

        // Most-derived declaration of an instance method with that name, any access; paramCount -1 = any count.
        internal static MethodInfo FindMethod(Type type, string name, bool oneParam = false) => FindMethod(type, name, oneParam ? 1 : 0);
        internal static MethodInfo FindMethod(Type type, string name, int paramCount)
        {
            var key = (type, name, paramCount);
            if (methodCache.TryGetValue(key, out var r)) return r;
            for (var t = type; t != null && t != typeof(object) && r == null; t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (m.Name == name && !m.IsGenericMethodDefinition && (paramCount < 0 || m.GetParameters().Length == paramCount)) { r = m; break; }
            methodCache[key] = r;
            return r;
        }

        internal static void Call(object target, MethodInfo m, object[] args = null)
        {
            try
            {
                var r = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
                // Any called method that returns IEnumerator is started as a coroutine here, Awake
                // and Update included, if the owner's GameObject is active. Unity runs only
                // certain messages, such as Start, as coroutines and reports an error for Awake or
                // Update written that way.
                if (r is IEnumerator e && target is MonoBehaviour mb && mb.go is not null && mb.go.activeInHierarchy) Coroutines.Start(mb, e, null, null);
            }
            catch (Exception ex) { LogException(ex); }
        }

        public static bool CallPlain(object target, string method)
        {
            if (target == null) return false;
            var m = FindMethod(target.GetType(), method, 0);
            if (m == null) return false;
            Call(target, m);
            return true;
        }

        // Calls `method` on every component of go that declares it (no parameter, or one parameter taking value).
        public static bool SendMessage(GameObject go, string method, object value)
        {
            if (go is null || go.m_Destroyed || !go.activeInHierarchy) return false;
            bool any = false;
            foreach (var c in go.comps.ToArray())
            {
                if (c.m_Destroyed || !(c is Behaviour)) continue;
                var t = c.GetType();
                var m1 = FindMethod(t, method, 1);
                if (m1 != null && (value == null ? !m1.GetParameters()[0].ParameterType.IsValueType : m1.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
                { Call(c, m1, new[] { value }); any = true; continue; }
                var m0 = FindMethod(t, method, 0);
                if (m0 != null) { Call(c, m0); any = true; }
                else if (m1 != null && m1.GetParameters()[0].IsOptional) { Call(c, m1, new[] { m1.GetParameters()[0].DefaultValue }); any = true; }
            }
            return any;
        }

        // ---- registry ----
        internal static void RegisterObject(GameObject g) => objects.Add(g);

        internal static IEnumerable<GameObject> LiveObjects()
        {
            for (int i = 0; i < objects.Count; i++)
            {
                var g = objects[i];
                if (!g.m_Destroyed && g.Live) yield return g;
            }
        }
        internal static IEnumerable<GameObject> Roots(SceneData s)
        {
            for (int i = 0; i < objects.Count; i++)
            {
                var g = objects[i];
                if (!g.m_Destroyed && g.tr.parentT is null && g.sceneData == s) yield return g;
            }
        }
        internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
        {
            bool wantGo = type == typeof(GameObject);
            for (int i = 0; i < objects.Count; i++)
            {
                var g = objects[i];
                if (g.m_Destroyed || !g.Live || (!includeInactive && !g.activeInHierarchy)) continue;
                if (wantGo) { yield return g; continue; }
                for (int j = 0; j < g.comps.Count; j++)
                {
                    var c = g.comps[j];
                    if (type.IsInstanceOfType(c) && !c.m_Destroyed) yield return c;
                }
            }
        }

        static void Register(Behaviour b)
        {
            b.seq = ++seqCounter;
            b.order = GetExecutionOrder(b.GetType());
            int i = behaviours.Count;
            while (i > 0 && behaviours[i - 1].order > b.order) i--;
            behaviours.Insert(i, b);
            behavioursDirty = true;
        }

        // ---- activation ----
        internal static void ActivationChanged(GameObject g, bool before)
        {
            bool after = g.Live && g.activeInHierarchy;
            if (after == before) return;
            if (after) AwakePass(Collect(g, false)); else Deactivate(g);
        }

        internal static List<Behaviour> Collect(GameObject root, bool includeInactive)
        {
            var l = new List<Behaviour>();
            foreach (var g in root.Walk(includeInactive)) foreach (var c in g.comps) if (c is Behaviour b) l.Add(b);
            return l;
        }

        // Awake (first time) then OnEnable, per behaviour, lower execution order first.
        internal static void AwakePass(List<Behaviour> list)
        {
            foreach (var b in list.OrderBy(x => GetExecutionOrder(x.GetType())).ToList())
            {
                if (b.m_Destroyed || b.go is null || !b.go.Live || !b.go.activeInHierarchy) continue;
                if (!b.awoken)
                {
                    b.awoken = true;
                    b.msgs = MsgFor(b.GetType());
                    Register(b);
                    if (b.msgs.Awake != null) Call(b, b.msgs.Awake);
                }
                if (b.m_Enabled && !b.enabledCalled && !b.m_Destroyed && b.go.activeInHierarchy)
                {
                    b.enabledCalled = true;
                    if (b.msgs.OnEnable != null) Call(b, b.msgs.OnEnable);
                }
            }
        }

        static void Deactivate(GameObject g)
        {
            foreach (var b in Collect(g, true))
            {
                if (b is MonoBehaviour mb) Coroutines.StopWhere(c => c.owner == mb);
                if (!b.enabledCalled) continue;
                b.enabledCalled = false;
                if (b.msgs.OnDisable != null) Call(b, b.msgs.OnDisable);
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.go is null || !b.go.Live || !b.go.activeInHierarchy) return;
            if (b.m_Enabled) AwakePass(new List<Behaviour> { b });
            else if (b.enabledCalled)
            {
                b.enabledCalled = false;
                if (b.msgs.OnDisable != null) Call(b, b.msgs.OnDisable);
            }
        }

        internal static Component AddComponent(GameObject g, Type type)
        {
            if (g is null || g.m_Destroyed) throw new NullReferenceException("AddComponent on a destroyed GameObject");
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + type);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type.IsInstanceOfType(g.tr) && g.tr.GetType() == type) return g.tr;
                var nt = (Transform)Activator.CreateInstance(type, true);
                nt.go = g;
                nt.TakeOver(g.tr);
                g.comps[0] = nt;
                g.tr = nt;
                return nt;
            }
            if (type.GetCustomAttribute<DisallowMultipleComponent>(true) != null && g.GetComponent(type) is not null)
            {
                Debug.LogWarning("Can't add component '" + type.Name + "' to " + g.name + " because it disallows multiple components of the same type.");
                return null;
            }
            foreach (var req in type.GetCustomAttributes<RequireComponent>(true))
                foreach (var rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (rt != null && g.GetComponent(rt) is null) AddComponent(g, rt);
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = g;
            g.comps.Add(c);
            if (c is Behaviour b && g.Live && g.activeInHierarchy) AwakePass(new List<Behaviour> { b });
            return c;
        }

        // ---- destruction ----
        internal static void QueueDestroy(Object o, float delay) => pendingDestroy.Add((o, Time.timeAsDouble + Math.Max(0f, delay)));

        static void ProcessDestroys()
        {
            for (int guard = 0; guard < 8 && pendingDestroy.Count > 0; guard++)
            {
                var due = new List<Object>();
                for (int i = 0; i < pendingDestroy.Count; i++)
                    if (pendingDestroy[i].due <= Time.timeAsDouble + 1e-6) { due.Add(pendingDestroy[i].obj); pendingDestroy.RemoveAt(i--); }
                if (due.Count == 0) break;
                foreach (var o in due) DestroyNow(o);
            }
            if (objectsDirty) { objects.RemoveAll(g => g.m_Destroyed); objectsDirty = false; }
        }

        internal static void DestroyNow(Object o)
        {
            if (!Object.Alive(o)) return;
            switch (o)
            {
                case GameObject g: DestroyGameObject(g); break;
                case Transform t when ReferenceEquals(t.go?.tr, t):
                    Debug.LogError("Can't destroy Transform component of '" + t.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                    break;
                case Component c: DestroyComponent(c); break;
                default:
                    CallPlain(o, "OnDisable"); CallPlain(o, "OnDestroy");
                    o.m_Destroyed = true;
                    break;
            }
        }

        static void Teardown(Component c, bool live)
        {
            if (c is Behaviour b)
            {
                if (b is MonoBehaviour mb) { Coroutines.StopWhere(x => x.owner == mb); Invokes.Cancel(mb, null); }
                if (b.enabledCalled) { b.enabledCalled = false; if (b.msgs.OnDisable != null) Call(b, b.msgs.OnDisable); }
                if (b.awoken && b.msgs.OnDestroy != null) Call(b, b.msgs.OnDestroy);
            }
            else if (live) CallPlain(c, "OnDestroy");
        }

        static void DestroyGameObject(GameObject g)
        {
            bool live = g.Live;
            var gos = g.Walk(true).ToList();
            foreach (var x in gos) foreach (var c in x.comps.ToArray()) if (!c.m_Destroyed) Teardown(c, live);
            if (g.tr.parentT is not null) { g.tr.parentT.children.Remove(g.tr); g.tr.parentT = null; }
            foreach (var x in gos)
            {
                x.m_Destroyed = true;
                foreach (var c in x.comps) c.m_Destroyed = true;
            }
            behavioursDirty = objectsDirty = true;
        }

        static void DestroyComponent(Component c)
        {
            Teardown(c, c.go is not null && c.go.Live);
            c.go?.comps.Remove(c);
            c.m_Destroyed = true;
            behavioursDirty = true;
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            var g = target as GameObject ?? (target as Component)?.go;
            if (g is null) return;
            if (g.tr.parentT is not null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            var s = g.sceneData;
            if (s != null && s.isPrefab) return;
            if (s != null && s.building) { s.pendingDdol.Add(g); return; }
            g.sceneData = SceneManager.ddol;
        }

        internal static void SendApplicationQuit()
        {
            foreach (var b in Snapshot()) if (!b.m_Destroyed && b.msgs.OnApplicationQuit != null) Call(b, b.msgs.OnApplicationQuit);
            Application.RaiseQuitting();
        }

        // Clears every object, scene, timer and input state (keeps subscribers and the execution order table).
        internal static void ResetWorld()
        {
            foreach (var g in objects) { g.m_Destroyed = true; foreach (var c in g.comps) c.m_Destroyed = true; }
            objects.Clear(); behaviours.Clear(); snapshot = new Behaviour[0]; behavioursDirty = false;
            pendingDestroy.Clear(); creationStack.Clear();
            Coroutines.Clear(); Invokes.Clear();
            Time.Reset();
            HeadlessInput.Clear();
            SceneManager.Reset();
            QuitRequested = false;
        }
    }
}
