// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes a host registers by name; loads complete at the end of the frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    internal sealed class SceneData
    {
        static int lastHandle;
        public readonly int handle = ++lastHandle;
        public string name;
        public int buildIndex = -1;
        public bool loaded, gone;
        public readonly List<GameObject> roots = new List<GameObject>();
    }

    internal sealed class SceneOp
    {
        public AsyncOperation op;
        public bool load;
        public string name;
        public LoadSceneMode mode;
        public SceneData target;
    }

    public struct Scene
    {
        internal readonly SceneData d;

        internal Scene(SceneData d) { this.d = d; }

        public string name => d?.name;
        public int buildIndex => d?.buildIndex ?? -1;
        public bool isLoaded => d != null && d.loaded;
        public int handle => d?.handle ?? 0;
        public bool IsValid() => d != null && !d.gone;

        public static bool operator ==(Scene a, Scene b) => a.d == b.d;
        public static bool operator !=(Scene a, Scene b) => a.d != b.d;
        public override bool Equals(object other) => other is Scene s && s.d == d;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static string[] buildScenes = new string[0];
        static readonly List<SceneData> loaded = new List<SceneData>();
        static readonly List<SceneOp> queue = new List<SceneOp>();
        static SceneData active, loading;
        internal static SceneData ddol;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        static SceneManager() { ResetAll(); }

        // Host API: what a scene holds (build creates its root objects when it loads), and the build order for load-by-index.
        public static void RegisterScene(string name, Action build) { builders[name] = build; }

        public static void SetBuildScenes(params string[] names) { buildScenes = names ?? new string[0]; }

        // Host API: forget every registered scene, as a new launch of the host that registers its own.
        public static void ClearScenes() { builders.Clear(); buildScenes = new string[0]; }

        internal static void ResetAll()
        {
            foreach (var s in loaded) s.gone = true;
            loaded.Clear();
            queue.Clear();
            loading = null;
            ddol = new SceneData { name = "DontDestroyOnLoad", loaded = true };
            active = new SceneData { name = "", loaded = true };
            loaded.Add(active);
        }

        internal static SceneData TargetScene
        {
            get
            {
                if (loading != null) return loading;
                if (active == null)
                {
                    active = new SceneData { name = "", loaded = true };
                    loaded.Add(active);
                }
                return active;
            }
        }

        public static int sceneCount => loaded.Count;
        public static Scene GetSceneAt(int index) => new Scene(loaded[index]);
        public static Scene GetActiveScene() => new Scene(active);

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded || scene.d == ddol) return false;
            if (scene.d != active)
            {
                var old = active;
                active = scene.d;
                RaiseActive(old, active);
            }
            return true;
        }

        public static Scene GetSceneByName(string name)
        {
            foreach (var s in loaded)
            {
                if (s.name == name) return new Scene(s);
            }
            return default;
        }

        public static Scene GetSceneByBuildIndex(int buildIndex)
        {
            foreach (var s in loaded)
            {
                if (s.buildIndex == buildIndex) return new Scene(s);
            }
            return default;
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(sceneName, mode);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(sceneBuildIndex, mode);

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= buildScenes.Length)
            {
                Engine.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it is not in the build settings.");
                return null;
            }
            return LoadSceneAsync(buildScenes[sceneBuildIndex], mode);
        }

        /// <summary>
        /// This stub queues the load without checking the name, so a name that is neither
        /// registered nor in the build list still loads, as a scene with no builder run and
        /// buildIndex -1. Unity instead logs that the scene is not in the build settings and
        /// returns null.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var op = new AsyncOperation();
            op.op = new SceneOp { op = op, load = true, name = sceneName, mode = mode };
            queue.Add(op.op);
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => Unload(GetSceneByName(sceneName).d);
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => Unload(GetSceneByBuildIndex(sceneBuildIndex).d);
        public static AsyncOperation UnloadSceneAsync(Scene scene) => Unload(scene.d);

        [Obsolete("Use UnloadSceneAsync.")]
        public static bool UnloadScene(string sceneName) => UnloadNow(GetSceneByName(sceneName).d);
        [Obsolete("Use UnloadSceneAsync.")]
        public static bool UnloadScene(int sceneBuildIndex) => UnloadNow(GetSceneByBuildIndex(sceneBuildIndex).d);
        [Obsolete("Use UnloadSceneAsync.")]
        public static bool UnloadScene(Scene scene) => UnloadNow(scene.d);

        static AsyncOperation Unload(SceneData s)
        {
            if (s == null || !s.loaded || s == ddol) return null;
            if (loaded.Count <= 1)
            {
                Engine.LogError("Unloading the last loaded scene " + s.name + " is not supported.");
                return null;
            }
            var op = new AsyncOperation();
            op.op = new SceneOp { op = op, load = false, target = s };
            queue.Add(op.op);
            return op;
        }

        static bool UnloadNow(SceneData s)
        {
            if (s == null || !s.loaded || s == ddol) return false;
            Drop(s);
            return true;
        }

        // Runs at the end of Engine.Step: ops queued before this point, in order; a load held by allowSceneActivation holds the rest.
        internal static void ProcessPending()
        {
            int n = queue.Count;
            for (int i = 0; i < n && queue.Count > 0; i++)
            {
                var q = queue[0];
                if (q.load)
                {
                    q.op._progress = 0.9f;
                    if (!q.op.allowSceneActivation) break;
                    queue.RemoveAt(0);
                    Load(q);
                }
                else
                {
                    queue.RemoveAt(0);
                    if (q.target.loaded) Drop(q.target);
                    q.op.Finish();
                }
            }
        }

        static void Load(SceneOp q)
        {
            var s = new SceneData { name = q.name, buildIndex = Array.IndexOf(buildScenes, q.name) };
            var old = active;
            loading = s;
            try
            {
                if (q.mode == LoadSceneMode.Single)
                {
                    foreach (var o in loaded.ToArray()) Drop(o, false);
                }
                loaded.Add(s);
                if (q.mode == LoadSceneMode.Single || active == null) active = s;
                if (builders.TryGetValue(q.name, out var build) && build != null)
                {
                    try { build(); }
                    catch (Exception e) { Engine.LogException(e); }
                }
            }
            finally { loading = null; }
            s.loaded = true;
            q.op.Finish();
            if (active != old) RaiseActive(old, active);
            var h = sceneLoaded;
            if (h != null)
            {
                foreach (Action<Scene, LoadSceneMode> d in h.GetInvocationList())
                {
                    try { d(new Scene(s), q.mode); }
                    catch (Exception e) { Engine.LogException(e); }
                }
            }
        }

        static void Drop(SceneData s, bool pickActive = true)
        {
            loaded.Remove(s);
            // As Unity closes a scene: every behaviour of it gets OnDisable before any gets OnDestroy.
            foreach (var g in s.roots.ToArray()) Engine.Deactivate(g);
            foreach (var g in s.roots.ToArray()) Engine.DestroyGameObject(g);
            s.roots.Clear();
            s.loaded = false;
            s.gone = true;
            if (active == s)
            {
                active = null;
                if (pickActive && loaded.Count > 0)
                {
                    active = loaded[0];
                    RaiseActive(s, active);
                }
            }
        }

        static void RaiseActive(SceneData a, SceneData b)
        {
            var h = activeSceneChanged;
            if (h == null) return;
            foreach (Action<Scene, Scene> d in h.GetInvocationList())
            {
                try { d(new Scene(a), new Scene(b)); }
                catch (Exception e) { Engine.LogException(e); }
            }
        }
    }
}
