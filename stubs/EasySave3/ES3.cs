// Stand-in for Easy Save 3 (ES3): keyed values kept as JSON in a save file under the persistent data path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

/// <summary>
/// Settings name a save file relative to the persistent data path. Each call reads the whole store,
/// changes one key and writes it back. Each key is stored as a JSON object that holds the value's
/// type name and its serialized value. Files are written through a temporary file that then
/// replaces the save.
/// </summary>
public class ES3Settings
{
    public string path = "SaveFile.es3";
    public ES3.Location location = ES3.Location.File;
    public ES3Settings() { }
    public ES3Settings(string path) { if (!string.IsNullOrEmpty(path)) this.path = path; }
    public ES3Settings(ES3.Location location) { this.location = location; }
    public ES3Settings(string path, ES3.Location location) : this(path) { this.location = location; }
    public string FullPath => Path.IsPathRooted(path) ? path : Path.Combine(UnityEngine.Application.persistentDataPath ?? "", path);
}

public static class ES3
{
    public enum Location { File, PlayerPrefs, InternalMS, Resources, Cache }

    static readonly Dictionary<string, JsonObject> memory = new Dictionary<string, JsonObject>();
    static JsonSerializerOptions options;
    static JsonSerializerOptions Options => options ??= CreateOptions();

    public static void Save<T>(string key, T value) => Save(key, value, new ES3Settings());
    public static void Save<T>(string key, T value, string filePath) => Save(key, value, new ES3Settings(filePath));
    public static void Save<T>(string key, T value, string filePath, ES3Settings settings) => Save(key, value, new ES3Settings(filePath, settings.location));
    public static void Save<T>(string key, T value, ES3Settings settings)
    {
        var file = Read(settings);
        Type type = value?.GetType() ?? typeof(T);
        file[key] = new JsonObject
        {
            ["__type"] = type.FullName + ", " + type.Assembly.GetName().Name,
            ["value"] = JsonSerializer.SerializeToNode(value, type, Options)
        };
        Write(settings, file);
    }

    public static T Load<T>(string key) => Load<T>(key, new ES3Settings());
    public static T Load<T>(string key, string filePath) => Load<T>(key, new ES3Settings(filePath));
    public static T Load<T>(string key, string filePath, ES3Settings settings) => Load<T>(key, new ES3Settings(filePath, settings.location));
    public static T Load<T>(string key, ES3Settings settings)
    {
        var file = Read(settings);
        if (!file.TryGetPropertyValue(key, out var entry) || entry == null)
            throw new KeyNotFoundException("Key \"" + key + "\" was not found in file \"" + settings.path + "\".");
        return Convert<T>(entry);
    }
    public static T Load<T>(string key, T defaultValue) => Load(key, defaultValue, new ES3Settings());
    public static T Load<T>(string key, string filePath, T defaultValue) => Load(key, defaultValue, new ES3Settings(filePath));
    public static T Load<T>(string key, T defaultValue, ES3Settings settings)
    {
        var file = Read(settings);
        return file.TryGetPropertyValue(key, out var entry) && entry != null ? Convert<T>(entry) : defaultValue;
    }
    public static object Load(string key) => Load<object>(key);

    public static bool KeyExists(string key) => KeyExists(key, new ES3Settings());
    public static bool KeyExists(string key, string filePath) => KeyExists(key, new ES3Settings(filePath));
    public static bool KeyExists(string key, ES3Settings settings) => Read(settings).ContainsKey(key);

    public static void DeleteFile() => DeleteFile(new ES3Settings());
    public static void DeleteFile(string filePath) => DeleteFile(new ES3Settings(filePath));
    public static void DeleteFile(ES3Settings settings)
    {
        // Locations other than File live only in a static in-memory dictionary, so they are lost
        // when the process ends, unlike Easy Save, which writes the PlayerPrefs location to
        // PlayerPrefs.
        if (settings.location != Location.File) { memory.Remove(settings.path); return; }
        if (File.Exists(settings.FullPath)) File.Delete(settings.FullPath);
    }

    public static void DeleteKey(string key) => DeleteKey(key, new ES3Settings());
    public static void DeleteKey(string key, string filePath) => DeleteKey(key, new ES3Settings(filePath));
    public static void DeleteKey(string key, ES3Settings settings)
    {
        var file = Read(settings);
        if (file.Remove(key)) Write(settings, file);
    }

    static T Convert<T>(JsonNode entry)
    {
        Type type = typeof(T);
        string stored = entry["__type"]?.GetValue<string>();
        // The stored type name is used only when T is abstract, an interface or object, so a
        // concrete T always wins.
        if (stored != null && (type.IsAbstract || type.IsInterface || type == typeof(object)))
            type = Type.GetType(stored) ?? type;
        var value = entry["value"];
        if (value == null) return default;
        return (T)value.Deserialize(type, Options);
    }

    static JsonObject Read(ES3Settings settings)
    {
        if (settings.location != Location.File)
            return memory.TryGetValue(settings.path, out var m) ? (JsonObject)m.DeepClone() : new JsonObject();
        string path = settings.FullPath;
        if (!File.Exists(path)) return new JsonObject();
        string text = File.ReadAllText(path);
        if (string.IsNullOrWhiteSpace(text)) return new JsonObject();
        return JsonNode.Parse(text) as JsonObject ?? new JsonObject();
    }

    static void Write(ES3Settings settings, JsonObject file)
    {
        if (settings.location != Location.File) { memory[settings.path] = file; return; }
        string path = settings.FullPath;
        string dir = Path.GetDirectoryName(path);
        if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
        string tmp = path + ".tmp";
        File.WriteAllText(tmp, file.ToJsonString(new JsonSerializerOptions { WriteIndented = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
        File.Move(tmp, path, true);
    }

    // Like the engine's serializer: public fields and [SerializeField] fields, no properties; engine objects are not stored.
    static JsonSerializerOptions CreateOptions()
    {
        var resolver = new DefaultJsonTypeInfoResolver();
        resolver.Modifiers.Add(ti =>
        {
            if (ti.Kind != JsonTypeInfoKind.Object) return;
            ti.Properties.Clear();
            if (ti.CreateObject == null && !ti.Type.IsAbstract && !ti.Type.IsInterface)
            {
                var t = ti.Type;
                ti.CreateObject = () => RuntimeHelpers.GetUninitializedObject(t);
            }
            var seen = new HashSet<string>();
            for (var t = ti.Type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || f.Name.Contains('<') || !seen.Add(f.Name)) continue;
                    if (!f.IsPublic && !HasAttribute(f, "SerializeField")) continue;
                    if (IsEngineObject(f.FieldType)) continue;
                    var field = f;
                    var p = ti.CreateJsonPropertyInfo(f.FieldType, f.Name);
                    p.Get = o => field.GetValue(o);
                    p.Set = (o, v) => field.SetValue(o, v);
                    ti.Properties.Add(p);
                }
        });
        var o = new JsonSerializerOptions
        {
            TypeInfoResolver = resolver,
            IncludeFields = true,
            NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
            ReferenceHandler = ReferenceHandler.IgnoreCycles,
            MaxDepth = 128
        };
        o.Converters.Add(new JsonStringEnumConverter());
        return o;
    }

    static bool HasAttribute(FieldInfo f, string name)
    {
        foreach (var a in f.GetCustomAttributes(true)) if (a.GetType().Name == name || a.GetType().Name == name + "Attribute") return true;
        return false;
    }

    static bool IsEngineObject(Type t)
    {
        if (t.IsArray) t = t.GetElementType();
        else if (t.IsGenericType && t.GetGenericArguments().Length == 1 && typeof(System.Collections.IEnumerable).IsAssignableFrom(t)) t = t.GetGenericArguments()[0];
        for (; t != null; t = t.BaseType) if (t.FullName == "UnityEngine.Object") return true;
        return false;
    }
}
