// Content: helpers that build the game's objects in code, the way the editor would have saved them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds game objects, UI text objects and ScriptableObject assets in code, and reads or writes
/// fields by name through reflection, so private serialized fields can be filled the way a saved
/// scene fills them. Set and Get search the runtime type and then each base type for a declared
/// field, and throw MissingFieldException when none matches. Normalize and NormalizeAll give
/// serialized fields the empty values Unity's deserializer would give them. Normalize leaves Unity
/// object references alone, so Blanks and Blank fill those with new placeholder children or assets.
/// Callers build first, then call Blanks, then NormalizeAll, so the placeholders get normalized
/// too.
/// </summary>
public static class Kit
{
    /// <summary>
    /// Used together with DeclaredOnly, so each level of the hierarchy is searched for its own
    /// fields, including private fields a base class declares.
    /// </summary>
    const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    public static GameObject Go(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        // With worldPositionStays false the child keeps a zero local position under its parent.
        if (parent != null) go.transform.SetParent(parent, false);
        // The object is parented before it is deactivated, so the caller gets an inactive child
        // that is already in place.
        if (!active) go.SetActive(false);
        return go;
    }

    public static T Add<T>(string name, Transform parent = null) where T : Component => Go(name, parent).AddComponent<T>();

    public static GameObject Ui(string name, Transform parent, bool active = true)
    {
        var go = Go(name, parent, active);
        // Adding a RectTransform replaces the plain Transform, which lets the object take part in
        // UI layout.
        go.AddComponent<RectTransform>();
        return go;
    }

    public static TextMeshProUGUI Text(string name, Transform parent, string text = "")
    {
        var t = Ui(name, parent).AddComponent<TextMeshProUGUI>();
        t.text = text;
        return t;
    }

    public static LocalizedText LText(string name, Transform parent, string key)
    {
        var t = Text(name, parent);
        var l = t.gameObject.AddComponent<LocalizedText>();
        l.TextComponent = t;
        // The key goes in through Set by field name; a misspelled name throws
        // MissingFieldException.
        Set(l, "stringKey", key);
        return l;
    }

    public static T Asset<T>(string name) where T : ScriptableObject
    {
        var a = ScriptableObject.CreateInstance<T>();
        a.name = name;
        return a;
    }

    /// <summary>Sets a field (private or inherited too) by name, as the inspector does.</summary>
    public static void Set(object o, string field, object value)
    {
        // The first type in the chain that declares the name wins, so a subclass field hides a
        // same-named base field.
        for (var t = o.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(field, All | BindingFlags.DeclaredOnly);
            if (f != null) { f.SetValue(o, value); return; }
        }
        throw new MissingFieldException(o.GetType().Name, field);
    }

    public static object Get(object o, string field)
    {
        for (var t = o.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(field, All | BindingFlags.DeclaredOnly);
            if (f != null) return f.GetValue(o);
        }
        throw new MissingFieldException(o.GetType().Name, field);
    }

    /// <summary>
    /// Serialized means an instance field that is not readonly or const, not marked NonSerialized,
    /// and is public or marked SerializeField.
    /// </summary>
    static bool Serialized(FieldInfo f) =>
        !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute)) &&
        (f.IsPublic || f.IsDefined(typeof(SerializeField)));

    /// <summary>
    /// What Unity's deserializer does for fields the scene file leaves empty: strings become "",
    /// arrays and lists empty, serializable classes and UnityEvents new instances.
    /// </summary>
    public static void Normalize(object o, int depth = 0)
    {
        // The depth cap of 6 ends recursion through serializable classes that contain themselves.
        if (o == null || depth > 6) return;
        // The walk stops before MonoBehaviour, ScriptableObject and object, so engine-declared
        // fields are never touched.
        for (var t = o.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
        {
            foreach (var f in t.GetFields(All | BindingFlags.DeclaredOnly))
            {
                if (!Serialized(f)) continue;
                var ft = f.FieldType;
                var v = f.GetValue(o);
                // Unity objects, pointers, interfaces and abstract types stay null, because no
                // empty instance can stand in for them.
                if (typeof(UnityEngine.Object).IsAssignableFrom(ft) || ft.IsPointer || ft.IsInterface || ft.IsAbstract && !ft.IsArray) continue;
                if (ft == typeof(string)) { if (v == null) f.SetValue(o, ""); continue; }
                if (ft.IsArray)
                {
                    // A null array becomes a length-zero array of the element type. Elements of an
                    // existing array are normalized only when they are neither Unity objects nor
                    // primitives.
                    if (v == null) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (!typeof(UnityEngine.Object).IsAssignableFrom(ft.GetElementType()) && !ft.GetElementType().IsPrimitive)
                        foreach (var e in (Array)v) Normalize(e, depth + 1);
                    continue;
                }
                if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                {
                    // A null list becomes a new empty list. The elements of an existing list are
                    // not visited.
                    if (v == null) f.SetValue(o, Activator.CreateInstance(ft));
                    continue;
                }
                if (typeof(Delegate).IsAssignableFrom(ft)) continue;
                if (ft.IsClass && (ft.IsDefined(typeof(SerializableAttribute)) || typeof(UnityEventBase).IsAssignableFrom(ft)))
                {
                    // A class gets a new instance only when it has a parameterless constructor;
                    // otherwise it stays null, and the recursive call returns at once on null.
                    if (v == null && ft.GetConstructor(Type.EmptyTypes) != null) { v = Activator.CreateInstance(ft); f.SetValue(o, v); }
                    Normalize(v, depth + 1);
                }
                else if (ft.IsValueType && !ft.IsPrimitive && !ft.IsEnum && ft.IsDefined(typeof(SerializableAttribute)) && ft.Namespace == null)
                {
                    Normalize(v, depth + 1);
                    // GetValue returns a boxed copy of the struct, so the normalized box has to be
                    // written back.
                    f.SetValue(o, v);
                }
            }
        }
    }

    /// <summary>Normalizes every component under the given roots (inactive ones included).</summary>
    public static void NormalizeAll(params GameObject[] roots)
    {
        // Passing true includes inactive children. Components that are not MonoBehaviours, such as
        // colliders, are not visited.
        foreach (var r in roots)
            foreach (var c in r.GetComponentsInChildren<MonoBehaviour>(true))
                Normalize(c);
    }

    /// <summary>
    /// Fills the empty object references of a component with blank placeholders: a child object
    /// named after the field holding that component, or a blank asset. Only for references that
    /// merely show something.
    /// </summary>
    public static void Blanks(Component c, params string[] except) => Blanks(c, c.transform, except);

    /// <summary>
    /// The walk stops at MonoBehaviour, so only the component's own fields and its game-level base
    /// fields are considered.
    /// </summary>
    public static void Blanks(Component c, Transform parent, params string[] except)
    {
        for (var t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (var f in t.GetFields(All | BindingFlags.DeclaredOnly))
            {
                if (!Serialized(f) || Array.IndexOf(except, f.Name) >= 0) continue;
                // Comparing as a UnityEngine.Object uses Unity's equality, so a destroyed
                // reference counts as empty and gets replaced.
                if (f.GetValue(c) is UnityEngine.Object o && o != null) continue;
                var b = Blank(f.FieldType, f.Name, parent);
                // Blank returns null for fields that are not Unity object types, so plain fields
                // keep their value.
                if (b != null) f.SetValue(c, b);
            }
    }

    /// <summary>
    /// A Transform field also gets a RectTransform, because Ui creates one. For example, an empty
    /// AudioObject field named "breath" gets a new asset named "breath".
    /// </summary>
    public static object Blank(Type ft, string name, Transform parent)
    {
        if (ft == typeof(GameObject)) return Ui(name, parent);
        if (ft == typeof(Transform) || ft == typeof(RectTransform)) return Ui(name, parent).transform;
        if (typeof(Component).IsAssignableFrom(ft))
        {
            if (ft.IsAbstract) return null;
            return Ui(name, parent).AddComponent(ft);
        }
        if (typeof(ScriptableObject).IsAssignableFrom(ft))
        {
            if (ft.IsAbstract) return null;
            var so = ScriptableObject.CreateInstance(ft);
            so.name = name;
            return so;
        }
        if (typeof(UnityEngine.Object).IsAssignableFrom(ft) && !ft.IsAbstract)
        {
            var o = (UnityEngine.Object)Activator.CreateInstance(ft, true);
            o.name = name;
            return o;
        }
        return null;
    }

    public static UnityEvent Event(UnityAction a)
    {
        var e = new UnityEvent();
        // AddListener registers a runtime listener, not a persistent one stored in the event's
        // serialized list.
        e.AddListener(a);
        return e;
    }
}
