// Content: helpers for the run's scenes: placeholders for what a prefab only shows, hidden until the game shows them.
using System;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fills empty serialized references with hidden placeholder objects, walking each type's own
/// fields and recursing into serializable data and added components up to a fixed depth.
/// </summary>
public static class RunKit
{
    /// <summary>
    /// DeclaredOnly makes each step of the base-type walk in FillObject see only that type's own
    /// fields, so none is visited twice.
    /// </summary>
    const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    // Game components that are entities or singletons of their own: a placeholder must never stand in for them.
    static readonly HashSet<Type> Never = new HashSet<Type>
    {
        typeof(PlayerBehaviour), typeof(SceneController), typeof(RoomController), typeof(DoorEntity), typeof(CameraController),
        typeof(PlayerInventory), typeof(EnemyBehaviour), typeof(PickableObject), typeof(HeartItem), typeof(InteractableObject),
        typeof(MonoBehaviour), typeof(Behaviour), typeof(Component),
    };

    /// <summary>
    /// Mirrors Unity's field rule. A field counts only if it is public or marked [SerializeField],
    /// and not static, readonly, const or [NonSerialized].
    /// </summary>
    static bool Serialized(FieldInfo f) =>
        !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute)) &&
        (f.IsPublic || f.IsDefined(typeof(SerializeField)));

    /// <summary>
    /// Fills the component's empty object references (also array entries, n of them, and those inside its serializable
    /// classes and structs) with hidden placeholders under its object: disabled images, empty texts, transparent groups,
    /// disabled canvases and lights, blank assets; game components are added and filled the same way.
    /// </summary>
    public static void Fill(Component c, int n = 2, params string[] except) => FillObject(c, c.transform, n, except, 0);

    /// <summary>
    /// Walks the type chain and stops at MonoBehaviour, ScriptableObject, object or ValueType, so
    /// engine base fields are never touched. Recursion stops past depth 4.
    /// </summary>
    static void FillObject(object o, Transform parent, int n, string[] except, int depth)
    {
        if (o == null || depth > 4) return;
        for (var t = o.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            foreach (var f in t.GetFields(All))
            {
                // The except names are passed down into nested data too, so a listed name is
                // skipped at every level.
                if (!Serialized(f) || Array.IndexOf(except, f.Name) >= 0) continue;
                var ft = f.FieldType;
                var v = f.GetValue(o);
                if (typeof(UnityEngine.Object).IsAssignableFrom(ft))
                {
                    // Unity's overloaded != treats a destroyed object as null, so that case is
                    // refilled as well.
                    if (v is UnityEngine.Object uo && uo != null) continue;
                    var b = Placeholder(ft, f.Name, parent, n, depth);
                    // A null placeholder (an abstract or Never type) leaves the field as it was.
                    if (b != null) f.SetValue(o, b);
                }
                else if (ft.IsArray && typeof(UnityEngine.Object).IsAssignableFrom(ft.GetElementType()))
                {
                    var a = (Array)v;
                    var et = ft.GetElementType();
                    // A null or empty array becomes a new array of n entries. A non-empty array
                    // keeps its length, and only its empty slots are filled. Entry names are the
                    // field name plus the index, e.g. "Icons0".
                    if (a == null || a.Length == 0) a = Array.CreateInstance(et, n);
                    for (int i = 0; i < a.Length; i++)
                        if (!(a.GetValue(i) is UnityEngine.Object e && e != null)) a.SetValue(Placeholder(et, f.Name + i, parent, n, depth), i);
                    f.SetValue(o, a);
                }
                else if (ft.IsArray && IsData(ft.GetElementType()))
                {
                    var a = (Array)v;
                    if (a == null || a.Length == 0) a = Array.CreateInstance(ft.GetElementType(), n);
                    for (int i = 0; i < a.Length; i++)
                    {
                        // Null class entries are created with the default constructor. Struct
                        // entries come back boxed, so each is filled and then written back with
                        // SetValue.
                        var e = a.GetValue(i) ?? Activator.CreateInstance(ft.GetElementType());
                        FillObject(e, parent, n, except, depth + 1);
                        a.SetValue(e, i);
                    }
                    f.SetValue(o, a);
                }
                else if (IsData(ft))
                {
                    if (v == null) v = Activator.CreateInstance(ft);
                    FillObject(v, parent, n, except, depth + 1);
                    // The write-back is needed for structs, since v is a boxed copy.
                    f.SetValue(o, v);
                }
            }
    }

    /// <summary>
    /// Accepts serializable user classes and structs that can be built without arguments. It
    /// rejects primitives, enums, strings, arrays, delegates, UnityEvents, generics and System or
    /// UnityEngine types.
    /// </summary>
    static bool IsData(Type t) =>
        t.IsDefined(typeof(SerializableAttribute)) && !t.IsPrimitive && !t.IsEnum && t != typeof(string) && !t.IsArray &&
        (t.Namespace == null || !t.Namespace.StartsWith("System")) && !typeof(Delegate).IsAssignableFrom(t) &&
        !typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(t) && (t.IsValueType || t.GetConstructor(Type.EmptyTypes) != null) &&
        !t.IsGenericType && t.Namespace != "UnityEngine";

    /// <summary>
    /// Makes one hidden placeholder of the field's type under parent. It returns null for abstract
    /// types and for types in Never.
    /// </summary>
    public static object Placeholder(Type ft, string name, Transform parent, int n = 2, int depth = 0)
    {
        // These abstract bases are swapped for a concrete type before the abstract check.
        if (ft == typeof(Renderer)) ft = typeof(MeshRenderer);
        if (ft == typeof(Collider)) ft = typeof(BoxCollider);
        if (ft.IsAbstract || Never.Contains(ft)) return null;
        if (ft == typeof(GameObject)) return Kit.Ui(name, parent);
        if (ft == typeof(Transform) || ft == typeof(RectTransform)) return Kit.Ui(name, parent).transform;
        if (!typeof(Component).IsAssignableFrom(ft))
        {
            // Non-component objects such as assets come from Kit.Blank. ScriptableObjects are
            // normalized after.
            var b = Kit.Blank(ft, name, parent);
            if (b is ScriptableObject so) Kit.Normalize(so);
            return b;
        }
        var go = Kit.Ui(name, parent);
        // Components that the type requires are added first, so AddComponent(ft) finds them in
        // place.
        foreach (var r in ft.GetCustomAttributes<RequireComponent>(true))
            foreach (var rt in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                if (rt != null && go.GetComponent(rt) == null) go.AddComponent(rt);
        // An InfoGlyph gets a filled ButtonGlyph beside it. A HealthbarController gets a disabled
        // Image first.
        if (ft == typeof(InfoGlyph)) Partner<ButtonGlyph>(go, n, depth);
        if (ft == typeof(HealthbarController)) go.AddComponent<Image>().enabled = false;
        var c = go.AddComponent(ft);
        // Each visible kind is switched off. Colliders are disabled and also made triggers.
        switch (c)
        {
            case Image img: img.enabled = false; break;
            case CanvasGroup g: g.alpha = 0f; break;
            case Canvas cv: cv.enabled = false; break;
            case Light l: l.enabled = false; break;
            case Renderer r: r.enabled = false; break;
            case Collider col: col.enabled = false; col.isTrigger = true; break;
        }
        // Nested script components are filled in turn with no exceptions. depth + 1 keeps the
        // recursion cap.
        if (c is MonoBehaviour mb && !(c is Graphic) && !(c is CanvasGroup)) FillObject(mb, go.transform, n, new string[0], depth + 1);
        return c;
    }

    /// <summary>
    /// Adds a T next to a placeholder and fills it one level deeper.
    /// </summary>
    static void Partner<T>(GameObject go, int n, int depth) where T : MonoBehaviour
    {
        var t = go.AddComponent<T>();
        FillObject(t, go.transform, n, new string[0], depth + 1);
    }

    /// <summary>A hidden UI image (as the prefab held it before the game shows it).</summary>
    public static Image Img(string name, Transform parent, bool shown = false)
    {
        var i = Kit.Ui(name, parent).AddComponent<Image>();
        // The image stays hidden unless shown is true.
        i.enabled = shown;
        return i;
    }

    public static CanvasGroup Group(string name, Transform parent, float alpha = 0f)
    {
        var g = Kit.Ui(name, parent).AddComponent<CanvasGroup>();
        // The group is transparent unless another alpha is passed.
        g.alpha = alpha;
        return g;
    }
}
