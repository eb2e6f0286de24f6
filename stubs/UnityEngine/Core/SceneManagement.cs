// Stand-in for UnityEngine.SceneManagement: a build list of scenes built in code, loaded, activated and unloaded by the loop.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// Loads and unloads are queued as operations whose step runs on a later frame from
    /// ProcessOperations, and scene state is kept in SceneData records that Scene values look up by
    /// handle.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        Action<AsyncOperation> onCompleted;
        internal Func<AsyncOperation, bool> step;
        internal int createdFrame;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value?.Invoke(this); else onCompleted += value; }
            remove { onCompleted -= value; }
        }
        internal void Complete()
        {
            progress = 1f; isDone = true;
            var c = onCompleted; onCompleted = null;
            if (c != null) foreach (Action<AsyncOperation> a in c.GetInvocationList())
                try { a(this); } catch (Exception e) { EngineLoop.LogException(e); }
        }
    }

    internal sealed class SceneData
    {
        public int handle;
        public string name;
        public int buildIndex;
        public bool loaded, valid, building, isPrefab, unloading;
        public readonly List<GameObject> pendingDdol = new List<GameObject>();
        public bool live => loaded && !building && !isPrefab;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }
    public enum UnloadSceneOptions { None, UnloadAllEmbeddedSceneObjects }

    public sealed class SceneDefinition
    {
        public string Name;
        public Action Build;
        public SceneDefinition() { }
        public SceneDefinition(string name, Action build) { Name = name; Build = build; }
    }

    public struct Scene : IEquatable<Scene>
    {
        readonly int m_Handle;
        internal Scene(SceneData d) { m_Handle = d?.handle ?? 0; }
        internal SceneData Data => SceneManager.ByHandle(m_Handle);
        public int handle => m_Handle;
        public string name => Data?.name;
        /// <summary>
        /// The path is built from the name under Assets/Scenes; Unity returns the scene asset's
        /// real path from the build settings.
        /// </summary>
        public string path => Data == null ? "" : "Assets/Scenes/" + Data.name + ".unity";
        public int buildIndex => Data?.buildIndex ?? -1;
        public bool isLoaded => Data != null && Data.loaded;
        public static bool operator ==(Scene a, Scene b) => a.m_Handle == b.m_Handle;
        public static bool operator !=(Scene a, Scene b) => a.m_Handle != b.m_Handle;
        public bool Equals(Scene o) => m_Handle == o.m_Handle;
        public override bool Equals(object o) => o is Scene s && s.m_Handle == m_Handle;
        public override int GetHashCode() => m_Handle;
        public override string ToString() => name ?? "";
    }

    public static class SceneManager
    {
        static readonly Dictionary<int, SceneData> byHandle = new Dictionary<int, SceneData>();
        static readonly List<SceneData> loaded = new List<SceneData>();
        static readonly List<AsyncOperation> ops = new List<AsyncOperation>();
        static IList<SceneDefinition> buildList = new List<SceneDefinition>();
        static int nextHandle = 1;
        static SceneData active;
        internal static SceneData ddol = NewData("DontDestroyOnLoad", -1, true);

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        internal static SceneData ActiveData => active;
        internal static SceneData ByHandle(int h) => h != 0 && byHandle.TryGetValue(h, out var d) ? d : null;
        internal static IList<SceneDefinition> BuildList { get => buildList; set => buildList = value ?? new List<SceneDefinition>(); }
        internal static IEnumerable<SceneData> LoadedWithDdol() { foreach (var s in loaded.ToArray()) yield return s; yield return ddol; }

        static SceneData NewData(string name, int index, bool isLoaded)
        {
            var d = new SceneData { handle = nextHandle++, name = name, buildIndex = index, loaded = isLoaded, valid = true };
            byHandle[d.handle] = d;
            return d;
        }

        internal static void Reset()
        {
            foreach (var s in loaded) { s.loaded = false; s.valid = false; }
            loaded.Clear(); ops.Clear(); active = null;
            ddol = NewData("DontDestroyOnLoad", -1, true);
        }

        public static Scene GetActiveScene() => new Scene(active);
        public static bool SetActiveScene(Scene scene)
        {
            var d = scene.Data;
            if (d == null || !d.loaded || d == ddol) throw new ArgumentException("SceneManager.SetActiveScene failed; scene '" + scene.name + "' is not loaded and therefore cannot be set active");
            SetActive(d);
            return true;
        }
        static void SetActive(SceneData d)
        {
            if (d == active) return;
            var old = active;
            active = d;
            try { activeSceneChanged?.Invoke(new Scene(old), new Scene(d)); } catch (Exception e) { EngineLoop.LogException(e); }
        }
        public static Scene GetSceneByName(string name)
        {
            foreach (var s in loaded) if (NameMatches(s.name, name)) return new Scene(s);
            return default;
        }
        public static Scene GetSceneByBuildIndex(int buildIndex)
        {
            foreach (var s in loaded) if (s.buildIndex == buildIndex) return new Scene(s);
            return default;
        }

        static bool NameMatches(string sceneName, string query)
        {
            if (query == null) return false;
            var q = query.Replace('\\', '/');
            q = q.Substring(q.LastIndexOf('/') + 1);
            if (q.EndsWith(".unity", StringComparison.OrdinalIgnoreCase)) q = q.Substring(0, q.Length - 6);
            return string.Equals(sceneName, q, StringComparison.OrdinalIgnoreCase);
        }
        static int IndexOf(string name)
        {
            for (int i = 0; i < buildList.Count; i++) if (NameMatches(buildList[i].Name, name)) return i;
            return -1;
        }

        public static void LoadScene(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => LoadSceneAsync(sceneBuildIndex, mode);
        public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadSceneAsync(sceneName, mode);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            int i = IndexOf(sceneName);
            if (i < 0) { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded."); return null; }
            return LoadSceneAsync(i, mode);
        }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= buildList.Count)
            {
                Debug.LogError("Scene with build index: " + sceneBuildIndex + " couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            var def = buildList[sceneBuildIndex];
            var data = NewData(def.Name, sceneBuildIndex, false);
            var op = new AsyncOperation { createdFrame = Time.frameCount };
            op.step = o =>
            {
                if (o.progress < 0.9f) o.progress = 0.9f;
                if (!o.allowSceneActivation) return false;
                Activate(data, def, mode);
                return true;
            };
            ops.Add(op);
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex));
        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(Scene scene) => UnloadSceneAsync(scene, UnloadSceneOptions.None);
        public static AsyncOperation UnloadSceneAsync(Scene scene, UnloadSceneOptions options)
        {
            var d = scene.Data;
            if (d == null || !d.valid || d == ddol) throw new ArgumentException("Scene to unload is invalid");
            if (d.unloading) return null;
            if (loaded.Count <= 1 && d.loaded) { Debug.LogWarning("Unloading the last loaded scene " + d.name + " is not supported."); return null; }
            d.unloading = true;
            var op = new AsyncOperation { createdFrame = Time.frameCount };
            op.step = o => { Unload(d); return true; };
            ops.Add(op);
            return op;
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            var d = scene.Data;
            if (go is null || d == null || !d.loaded) throw new ArgumentException("MoveGameObjectToScene: invalid GameObject or scene");
            if (go.transform.parent is not null) throw new ArgumentException("Gameobject is not a root in a scene");
            bool before = go.Live && go.activeInHierarchy;
            go.sceneData = d;
            EngineLoop.ActivationChanged(go, before);
        }

        // Loads one scene right now (used at boot): build, Awake/OnEnable, sceneLoaded.
        internal static void LoadNow(int index, LoadSceneMode mode)
        {
            var def = buildList[index];
            Activate(NewData(def.Name, index, false), def, mode);
        }

        // Runs queued operations in order; a load held by allowSceneActivation blocks the ones behind it.
        internal static void ProcessOperations()
        {
            while (ops.Count > 0)
            {
                var op = ops[0];
                if (op.createdFrame >= Time.frameCount) break;
                bool finished;
                try { finished = op.step(op); }
                catch (Exception e) { EngineLoop.LogException(e); finished = true; }
                if (!finished) break;
                ops.RemoveAt(0);
                op.Complete();
            }
        }

        static void Activate(SceneData data, SceneDefinition def, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (var s in loaded.ToArray()) Unload(s);
            }
            data.building = true;
            data.loaded = true;
            EngineLoop.PushCreation(data);
            try { def.Build?.Invoke(); }
            catch (Exception e) { EngineLoop.LogException(e); }
            finally { EngineLoop.PopCreation(); data.building = false; }
            loaded.Add(data);
            foreach (var g in data.pendingDdol) if (!g.m_Destroyed && g.sceneData == data && g.transform.parent is null) g.sceneData = ddol;
            data.pendingDdol.Clear();
            if (mode == LoadSceneMode.Single || active == null) SetActive(data);
            var list = new List<Behaviour>();
            foreach (var g in EngineLoop.objects.ToArray())
                if (g.born == data && !g.m_Destroyed) foreach (var c in g.comps) if (c is Behaviour b) list.Add(b);
            EngineLoop.AwakePass(list);
            try { sceneLoaded?.Invoke(new Scene(data), mode); } catch (Exception e) { EngineLoop.LogException(e); }
        }

        static void Unload(SceneData d)
        {
            if (!d.loaded) return;
            foreach (var r in new List<GameObject>(EngineLoop.Roots(d))) EngineLoop.DestroyNow(r);
            d.loaded = false; d.valid = false;
            loaded.Remove(d);
            if (active == d) SetActive(loaded.Count > 0 ? loaded[0] : null);
            try { sceneUnloaded?.Invoke(new Scene(d)); } catch (Exception e) { EngineLoop.LogException(e); }
        }
    }
}
