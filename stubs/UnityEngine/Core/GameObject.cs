// Stand-in for UnityEngine.GameObject: components, activation, tags, layers, scene membership and lookups.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal Transform tr;
        internal bool m_Active = true;
        internal SceneData sceneData, born;
        string m_Tag = "Untagged";
        /// <summary>
        /// layer is a plain field with no range check, unlike Unity, whose setter rejects values
        /// outside 0 to 31.
        /// </summary>
        public int layer;
        public bool isStatic;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            m_Name = name ?? "";
            tr = new Transform();
            tr.go = this;
            comps.Add(tr);
            sceneData = EngineLoop.CreationScene;
            if (sceneData != null && (sceneData.building || sceneData.isPrefab)) born = sceneData;
            EngineLoop.RegisterObject(this);
        }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components) AddComponent(t);
        }

        public Transform transform => tr;
        public GameObject gameObject => this;
        public bool activeSelf => m_Active;
        public bool activeInHierarchy
        {
            get
            {
                for (var t = tr; t is not null; t = t.parentT) if (!t.go.m_Active) return false;
                return true;
            }
        }
        /// <summary>
        /// Any non-empty string is taken as a tag in this stub, and null or empty becomes
        /// "Untagged". Unity throws for a tag that is not defined in the project's tag list.
        /// </summary>
        public string tag { get => m_Tag; set => m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        /// <summary>
        /// CompareTag here is a plain string comparison, so an undefined tag just gives false,
        /// where Unity logs an error for it.
        /// </summary>
        public bool CompareTag(string tag) => m_Tag == tag;
        public Scene scene => new Scene(RootScene);
        internal SceneData RootScene => tr.root.go.sceneData;
        internal bool Live
        {
            get
            {
                var s = RootScene;
                return s != null && s.live && !m_Destroyed && (born == null || (!born.building && !born.isPrefab));
            }
        }

        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            bool before = Live && activeInHierarchy;
            m_Active = value;
            EngineLoop.ActivationChanged(this, before);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type) => EngineLoop.AddComponent(this, type);

        public T GetComponent<T>() { foreach (var c in comps) if (c is T t) return t; return default; }
        public Component GetComponent(Type type) { foreach (var c in comps) if (type.IsInstanceOfType(c)) return c; return null; }
        public Component GetComponent(string type) { foreach (var c in comps) if (c.GetType().Name == type) return c; return null; }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public bool TryGetComponent(Type type, out Component component) { component = GetComponent(type); return component is not null; }
        public T[] GetComponents<T>() { var l = new List<T>(); GetComponents(l); return l.ToArray(); }
        public void GetComponents<T>(List<T> results) { results.Clear(); foreach (var c in comps) if (c is T t) results.Add(t); }
        public Component[] GetComponents(Type type) { var l = new List<Component>(); foreach (var c in comps) if (type.IsInstanceOfType(c)) l.Add(c); return l.ToArray(); }
        public void GetComponents(Type type, List<Component> results) { results.Clear(); foreach (var c in comps) if (type.IsInstanceOfType(c)) results.Add(c); }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (var g in Walk(includeInactive)) foreach (var c in g.comps) if (c is T t) return t;
            return default;
        }
        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            foreach (var g in Walk(includeInactive)) foreach (var c in g.comps) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) { var l = new List<T>(); GetComponentsInChildren(includeInactive, l); return l.ToArray(); }
        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            foreach (var g in Walk(includeInactive)) foreach (var c in g.comps) if (c is T t) results.Add(t);
        }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var l = new List<Component>();
            foreach (var g in Walk(includeInactive)) foreach (var c in g.comps) if (type.IsInstanceOfType(c)) l.Add(c);
            return l.ToArray();
        }

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (var t = tr; t is not null; t = t.parentT)
                if (includeInactive || t.go.activeInHierarchy) foreach (var c in t.go.comps) if (c is T r) return r;
            return default;
        }
        public Component GetComponentInParent(Type type) => GetComponentInParent(type, false);
        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            for (var t = tr; t is not null; t = t.parentT)
                if (includeInactive || t.go.activeInHierarchy) foreach (var c in t.go.comps) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);
        public T[] GetComponentsInParent<T>(bool includeInactive) { var l = new List<T>(); GetComponentsInParent(includeInactive, l); return l.ToArray(); }
        public void GetComponentsInParent<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            for (var t = tr; t is not null; t = t.parentT)
                if (includeInactive || t.go.activeInHierarchy) foreach (var c in t.go.comps) if (c is T r) results.Add(r);
        }
        public Component[] GetComponentsInParent(Type type, bool includeInactive = false)
        {
            var l = new List<Component>();
            for (var t = tr; t is not null; t = t.parentT)
                if (includeInactive || t.go.activeInHierarchy) foreach (var c in t.go.comps) if (type.IsInstanceOfType(c)) l.Add(c);
            return l.ToArray();
        }

        // Depth-first, this object first; inactive objects (and their subtrees) are skipped unless asked for.
        internal IEnumerable<GameObject> Walk(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            var stack = new Stack<GameObject>();
            stack.Push(this);
            while (stack.Count > 0)
            {
                var g = stack.Pop();
                yield return g;
                var ch = g.tr.children;
                for (int i = ch.Count - 1; i >= 0; i--)
                    if (includeInactive || ch[i].go.m_Active) stack.Push(ch[i].go);
            }
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!EngineLoop.SendMessage(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool any = false;
            for (var t = tr; t is not null; t = t.parentT) any |= EngineLoop.SendMessage(t.go, methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName) => BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, object parameter) => BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            bool any = false;
            foreach (var g in new List<GameObject>(Walk(false))) any |= EngineLoop.SendMessage(g, methodName, parameter);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            foreach (var g in EngineLoop.LiveObjects())
                if (g.m_Active && HeadlessPlayer.PathMatches(g, name) && g.activeInHierarchy) return g;
            return null;
        }
    }
}
