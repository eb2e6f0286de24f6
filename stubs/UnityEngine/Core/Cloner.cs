// Stand-in for Unity's Object.Instantiate: deep copy of a GameObject hierarchy (or ScriptableObject) with references remapped to the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// Instantiate copies more state than Unity's, which carries only serialized fields: here
    /// private fields without [SerializeField] are copied too, and references into the cloned tree
    /// are pointed at the copies.
    /// </summary>
    internal sealed class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, bool> plainStruct = new Dictionary<Type, bool>();
        static readonly Assembly gameAssembly = typeof(Object).Assembly;
        readonly Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.go;
            var cl = new Cloner();
            if (srcGo is null) return cl.CloneAsset(original);

            var root = cl.CloneTree(srcGo);
            root.name = srcGo.name + "(Clone)";
            var st = srcGo.tr;
            bool local = parent is not null && (position.HasValue || !worldPositionStays);
            root.tr.lp = local ? st.localPosition : st.position;
            root.tr.lr = local ? st.localRotation : st.rotation;
            root.tr.ls = local ? st.localScale : st.lossyScale;
            if (parent is not null) root.tr.SetParentRaw(parent, !local);
            if (position.HasValue) root.tr.position = position.Value;
            if (rotation.HasValue) root.tr.rotation = rotation.Value;
            cl.CopyAllFields();
            if (parent is null) root.sceneData = EngineLoop.CreationScene;
            if (root.Live && root.activeInHierarchy) EngineLoop.AwakePass(EngineLoop.Collect(root, false));
            return original is GameObject ? root : (Object)cl.map[original];
        }

        GameObject CloneTree(GameObject src)
        {
            var g = new GameObject(src.name) { layer = src.layer, isStatic = src.isStatic, hideFlags = src.hideFlags };
            g.sceneData = EngineLoop.prefabScene;
            g.tag = src.tag;
            g.m_Active = src.m_Active;
            map[src] = g;
            foreach (var c in src.comps)
            {
                if (c.m_Destroyed) continue;
                Component n;
                if (ReferenceEquals(c, src.tr))
                {
                    n = g.tr;
                    if (c.GetType() != typeof(Transform))
                    {
                        var nt = (Transform)Activator.CreateInstance(c.GetType(), true);
                        nt.go = g; nt.TakeOver(g.tr); g.comps[0] = nt; g.tr = nt; n = nt;
                    }
                    var t = (Transform)c;
                    g.tr.lp = t.lp; g.tr.lr = t.lr; g.tr.ls = t.ls;
                }
                else
                {
                    n = (Component)Activator.CreateInstance(c.GetType(), true);
                    n.go = g;
                    g.comps.Add(n);
                    if (c is Behaviour b) ((Behaviour)n).m_Enabled = b.m_Enabled;
                }
                n.hideFlags = c.hideFlags;
                map[c] = n;
            }
            foreach (var ch in src.tr.children)
            {
                if (ch.go.m_Destroyed) continue;
                var cg = CloneTree(ch.go);
                cg.tr.parentT = g.tr;
                g.tr.children.Add(cg.tr);
            }
            return g;
        }

        void CopyAllFields()
        {
            var pairs = new List<KeyValuePair<object, object>>(map);
            foreach (var kv in pairs) if (kv.Key is Component) CopyFields(kv.Key, kv.Value, kv.Key.GetType());
        }

        Object CloneAsset(Object original)
        {
            Object c;
            if (original is ScriptableObject)
            {
                c = (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = c;
                CopyFields(original, c, original.GetType());
                EngineLoop.CallPlain(c, "Awake");
                EngineLoop.CallPlain(c, "OnEnable");
            }
            else
            {
                c = original.CloneRaw();
                map[original] = c;
                CopyFields(original, c, original.GetType());
            }
            c.name = original.name + "(Clone)";
            return c;
        }

        static bool IsEngineBase(Type t) => t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
            || t == typeof(Transform) || t == typeof(ScriptableObject) || t == typeof(object) || t == typeof(ValueType);

        // Instance fields a copy carries: all of them down to the engine base classes, less [NonSerialized] and plain delegates.
        static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var r)) return r;
            var l = new List<FieldInfo>();
            for (var t = type; t != null && !IsEngineBase(t); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Only [NonSerialized], delegate and Coroutine fields are left out at this
                    // level, so a private field that starts from its initial value in Unity's copy
                    // keeps the original's value here.
                    if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (typeof(Coroutine).IsAssignableFrom(f.FieldType)) continue;
                    l.Add(f);
                }
            return fieldCache[type] = l.ToArray();
        }

        void CopyFields(object src, object dst, Type type)
        {
            foreach (var f in Fields(type))
            {
                try { f.SetValue(dst, Copy(f.GetValue(src))); }
                catch (Exception e) { Debug.LogWarning("Instantiate: field " + type.Name + "." + f.Name + " not copied: " + e.Message); }
            }
        }

        bool IsPlainStruct(Type t)
        {
            if (t.IsPrimitive || t.IsEnum) return true;
            if (plainStruct.TryGetValue(t, out var r)) return r;
            plainStruct[t] = true;
            r = true;
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (!f.FieldType.IsValueType || !IsPlainStruct(f.FieldType)) { r = false; break; }
            return plainStruct[t] = r;
        }

        object Copy(object v)
        {
            if (v == null) return null;
            var t = v.GetType();
            if (t.IsValueType)
            {
                if (IsPlainStruct(t)) return v;
                var box = RuntimeHelpers.GetUninitializedObject(t);
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) f.SetValue(box, Copy(f.GetValue(v)));
                return box;
            }
            if (v is string || v is Type || v is MemberInfo || v is Assembly) return v;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (map.TryGetValue(v, out var done)) return done;
            if (v is Delegate d) return CopyDelegate(d);
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), LengthsOf(a));
                map[v] = na;
                if (t.GetElementType().IsValueType && IsPlainStruct(t.GetElementType())) Array.Copy(a, na, a.Length);
                else if (a.Rank == 1) for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i)), i);
                else Array.Copy(a, na, a.Length);
                return na;
            }
            if (v is UnityEventBase ev)
            {
                var ne = (UnityEventBase)Activator.CreateInstance(t, true);
                map[v] = ne;
                foreach (var pd in ev.persistent) ne.persistent.Add(CopyDelegate(pd));
                CopyFields(v, ne, t);
                return ne;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var src = (IList)v;
                var nl = (IList)Activator.CreateInstance(t, src.Count);
                map[v] = nl;
                foreach (var e in src) nl.Add(Copy(e));
                return nl;
            }
            // Dictionaries, which Unity does not serialize, are deep-copied key by key and value
            // by value, so the copy gets the original's entries, which Unity's copy would not.
            if (v is IDictionary dict && t.IsGenericType && t.GetConstructor(Type.EmptyTypes) != null)
            {
                var nd = (IDictionary)Activator.CreateInstance(t);
                map[v] = nd;
                foreach (DictionaryEntry e in dict) nd[Copy(e.Key)] = Copy(e.Value);
                return nd;
            }
            if (t.Assembly != gameAssembly)
            {
                // HashSet and Queue, which Unity does not serialize, are refilled with the same
                // element references; other types from an assembly other than Object's are shared,
                // not copied.
                if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(HashSet<>) || t.GetGenericTypeDefinition() == typeof(Queue<>)))
                    return map[v] = Activator.CreateInstance(t, v);
                return v;
            }
            var n = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            map[v] = n;
            for (var bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                foreach (var f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized || IsClosure(t)) f.SetValue(n, Copy(f.GetValue(v)));
            return n;
        }

        static bool IsClosure(Type t) => t.IsDefined(typeof(CompilerGeneratedAttribute), false);

        static int[] LengthsOf(Array a)
        {
            var l = new int[a.Rank];
            for (int i = 0; i < l.Length; i++) l[i] = a.GetLength(i);
            return l;
        }

        // A listener bound to an object inside the copied hierarchy (or to a closure over one) is bound to the copy.
        Delegate CopyDelegate(Delegate d)
        {
            var list = d.GetInvocationList();
            Delegate result = null;
            foreach (var one in list)
            {
                var target = one.Target;
                object nt = target;
                if (target is Object o) nt = map.TryGetValue(o, out var m) ? m : o;
                else if (target != null && IsClosure(target.GetType())) nt = Copy(target);
                var nd = ReferenceEquals(nt, target) ? one : Delegate.CreateDelegate(one.GetType(), nt, one.Method);
                result = Delegate.Combine(result, nd);
            }
            return result;
        }
    }
}
