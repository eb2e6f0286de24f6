// Stand-in for the Unity player executable: boots the build list and runs typed commands (stdin or a script) as frames of the loop.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class HeadlessPlayer
    {
        public static readonly Dictionary<string, Func<string[], string>> Commands = new Dictionary<string, Func<string[], string>>(StringComparer.OrdinalIgnoreCase);
        public static readonly List<Func<string>> ScreenExtras = new List<Func<string>>();
        public static string[] Args { get; private set; } = new string[0];
        public static int ExitCode { get; internal set; }

        public static int Run(string[] args, IList<SceneDefinition> buildList)
        {
            string script = OptionValue(args, "--script");
            if (script == null) return Run(args, buildList, Console.In);
            using var input = new StreamReader(script);
            return Run(args, buildList, input);
        }

        public static int Run(string[] args, IList<SceneDefinition> buildList, TextReader input)
        {
            Boot(args, buildList);
            string line;
            while (!EngineLoop.QuitRequested && (line = input.ReadLine()) != null)
            {
                if (string.IsNullOrWhiteSpace(line) || line.TrimStart().StartsWith("#")) continue;
                var result = Execute(line);
                if (result.Length > 0) Console.Out.Write(result.EndsWith("\n") ? result : result + "\n");
            }
            Shutdown();
            return ExitCode;
        }

        // Resets the engine, runs the RuntimeInitializeOnLoad methods and loads build index 0 (no frame is run yet).
        public static void Boot(string[] args, IList<SceneDefinition> buildList)
        {
            Args = args ?? new string[0];
            ExitCode = 0;
            hovered = null;
            EngineLoop.ResetWorld();
            SceneManager.BuildList = buildList;
            var data = OptionValue(Args, "--data");
            Application.SetPersistentDataPath(data);
            var seed = OptionValue(Args, "--seed") ?? Environment.GetEnvironmentVariable("GAME_SEED");
            // --seed, or else the GAME_SEED environment variable, fixes the Random state at boot,
            // but only when it parses as an int; any other text is silently ignored.
            if (seed != null && int.TryParse(seed, out int s)) Random.InitState(s);
            var inits = FindInitMethods();
            foreach (var t in new[] { RuntimeInitializeLoadType.SubsystemRegistration, RuntimeInitializeLoadType.AfterAssembliesLoaded, RuntimeInitializeLoadType.BeforeSplashScreen, RuntimeInitializeLoadType.BeforeSceneLoad })
                RunInits(inits, t);
            if (buildList != null && buildList.Count > 0) SceneManager.LoadNow(0, LoadSceneMode.Single);
            RunInits(inits, RuntimeInitializeLoadType.AfterSceneLoad);
        }

        public static void Shutdown() => EngineLoop.SendApplicationQuit();

        static string OptionValue(string[] args, string name)
        {
            if (args == null) return null;
            for (int i = 0; i < args.Length - 1; i++) if (args[i] == name) return args[i + 1];
            return null;
        }

        static List<(MethodInfo m, RuntimeInitializeLoadType t)> FindInitMethods()
        {
            var l = new List<(MethodInfo, RuntimeInitializeLoadType)>();
            Type[] types;
            // Only types in the assembly that holds HeadlessPlayer are scanned for
            // RuntimeInitializeOnLoadMethod, whereas Unity runs such methods from the game's
            // loaded assemblies.
            try { types = typeof(HeadlessPlayer).Assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = Array.FindAll(e.Types, x => x != null); }
            foreach (var t in types)
            {
                if (t.ContainsGenericParameters) continue;
                foreach (var m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var a = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                    if (a != null && m.GetParameters().Length == 0) l.Add((m, a.loadType));
                }
            }
            return l;
        }

        static void RunInits(List<(MethodInfo m, RuntimeInitializeLoadType t)> inits, RuntimeInitializeLoadType type)
        {
            foreach (var (m, t) in inits) if (t == type) EngineLoop.Call(null, m);
        }

        public static string[] Split(string line)
        {
            var parts = new List<string>();
            var sb = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char ch in line)
            {
                if (ch == '"') { quoted = !quoted; any = true; continue; }
                if (char.IsWhiteSpace(ch) && !quoted) { if (any) parts.Add(sb.ToString()); sb.Clear(); any = false; continue; }
                sb.Append(ch); any = true;
            }
            if (any) parts.Add(sb.ToString());
            return parts.ToArray();
        }

        // Runs one command line; Debug output of the frames goes to stdout as it happens, the returned text is the command's result.
        public static string Execute(string line)
        {
            var p = Split(line);
            if (p.Length == 0) return "";
            Console.Out.WriteLine("> " + line.Trim());
            var args = new string[p.Length - 1];
            Array.Copy(p, 1, args, 0, args.Length);
            try { return Run(p[0].ToLowerInvariant(), args) ?? ""; }
            catch (Exception e) { return "error: " + e.Message; }
        }

        static float Num(string[] a, int i, float def)
        {
            if (a.Length <= i) return def;
            return float.TryParse(a[i], NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : throw new FormatException("not a number: " + a[i]);
        }
        static string Need(string[] a, string what) => a.Length > 0 ? string.Join(" ", a) : throw new ArgumentException("missing " + what);
        static KeyCode Key(string[] a)
        {
            var s = Need(a, "KEYCODE");
            return HeadlessInput.TryParseKey(s, out var k) ? k : throw new ArgumentException("unknown key " + s);
        }

        static string Run(string cmd, string[] a)
        {
            switch (cmd)
            {
                // wait turns seconds into a whole number of simulated frames of
                // EngineLoop.FrameTime and runs them at once, so no real time passes, unlike the
                // Unity player, whose frames follow the clock.
                case "wait": EngineLoop.RunFrames((int)Math.Round(Num(a, 0, 1f) / EngineLoop.FrameTime)); return "";
                case "frames": EngineLoop.RunFrames((int)Num(a, 0, 1f)); return "";
                case "press":
                {
                    bool valued = a.Length >= 2 && float.TryParse(a[a.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out _);
                    var act = Need(valued ? a[..^1] : a, "ACTION");
                    HeadlessInput.SetAction(act, valued ? Num(a, a.Length - 1, 1f) : 1f); EngineLoop.RunFrames(1);
                    HeadlessInput.SetAction(act, 0f); EngineLoop.RunFrames(1);
                    return "";
                }
                case "hold":
                {
                    bool valued = a.Length >= 2 && float.TryParse(a[a.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out _);
                    var act = Need(valued ? a[..^1] : a, "ACTION");
                    HeadlessInput.SetAction(act, valued ? Num(a, a.Length - 1, 1f) : 1f);
                    return "";
                }
                case "release": HeadlessInput.SetAction(Need(a, "ACTION"), 0f); return "";
                case "key":
                {
                    var k = Key(a);
                    HeadlessInput.SetKey(k, true); EngineLoop.RunFrames(1);
                    HeadlessInput.SetKey(k, false); EngineLoop.RunFrames(1);
                    return "";
                }
                case "keydown": HeadlessInput.SetKey(Key(a), true); return "";
                case "keyup": HeadlessInput.SetKey(Key(a), false); return "";
                case "click": return Pointer(Need(a, "PATH"), true);
                case "hover": return Pointer(Need(a, "PATH"), false);
                case "screen": return Screen();
                case "quit": Application.Quit(); return "";
            }
            if (Commands.TryGetValue(cmd, out var f)) return f(a);
            return "error: unknown command '" + cmd + "'";
        }

        static GameObject hovered;
        static string Pointer(string path, bool click)
        {
            var go = FindActive(path);
            if (go == null) return "error: no active object '" + path + "'";
            var data = new PointerEventData(EventSystem.current);
            // Hovering only raises pointer exit on the previously hovered object and pointer enter
            // on the new one; it does not change Input.mousePosition, unlike moving a real pointer
            // in Unity.
            if (!click && hovered != null && hovered != go && hovered.activeInHierarchy)
                ExecuteEvents.Execute(hovered, new PointerEventData(EventSystem.current), ExecuteEvents.pointerExitHandler);
            if (!click) hovered = go;
            // A click raises only the pointer click event on the found object, with no pointer
            // down or up before it, whereas Unity's input module sends down, up and then click.
            bool handled = click
                ? ExecuteEvents.Execute(go, data, ExecuteEvents.pointerClickHandler)
                : ExecuteEvents.Execute(go, data, ExecuteEvents.pointerEnterHandler);
            return handled ? "" : "error: '" + PathOf(go) + "' does not take " + (click ? "clicks" : "pointer enter");
        }

        public static string PathOf(GameObject go)
        {
            var sb = new StringBuilder(go.name);
            for (var t = go.transform.parent; t is not null; t = t.parent) sb.Insert(0, t.name + "/");
            return sb.ToString();
        }

        // PATH is an object's name or the end of its hierarchy path ("A/B/C"); a leading '/' anchors it at a root.
        public static bool PathMatches(GameObject go, string path)
        {
            if (go.name == path) return true;
            if (path.IndexOf('/') < 0) return false;
            var parts = path.Trim('/').Split('/');
            var t = go.transform;
            for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
                if (t is null || t.name != parts[i]) return false;
            return !path.StartsWith("/") || t is null;
        }

        public static GameObject FindActive(string path)
        {
            GameObject found = null;
            foreach (var s in SceneManager.LoadedWithDdol())
                foreach (var r in new List<GameObject>(EngineLoop.Roots(s)))
                    foreach (var g in r.Walk(false))
                        if (PathMatches(g, path)) { if (PathOf(g) == path.TrimStart('/')) return g; found ??= g; }
            return found;
        }

        static string Screen()
        {
            var sb = new StringBuilder();
            foreach (var s in SceneManager.LoadedWithDdol())
                foreach (var r in new List<GameObject>(EngineLoop.Roots(s)))
                    foreach (var g in r.Walk(false))
                        foreach (var c in g.comps.ToArray())
                        {
                            if (!(c is IHeadlessScreenItem item) || c.m_Destroyed) continue;
                            if (c is Behaviour b && !b.isActiveAndEnabled) continue;
                            string text;
                            try { text = item.ScreenLine(); } catch (Exception e) { text = "<" + e.GetType().Name + ">"; }
                            if (text != null) sb.Append(PathOf(g)).Append(": ").Append(text).Append('\n');
                        }
            foreach (var f in ScreenExtras)
            {
                string text;
                try { text = f(); } catch (Exception e) { text = "<" + e.GetType().Name + ": " + e.Message + ">"; }
                if (!string.IsNullOrEmpty(text)) sb.Append(text).Append('\n');
            }
            return sb.ToString();
        }
    }
}
