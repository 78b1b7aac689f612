// Stand-in for the Unity engine: scenes are named containers of root objects. Scenes are not
// written: a scene loads empty unless a builder was registered for its name (tests register the
// few objects a scene would hold). Loads complete, and raise sceneLoaded, on the next frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    internal sealed class SceneData
    {
        static int nextHandle = 1;
        internal readonly int handle = nextHandle++;
        internal string name;
        internal bool loaded;
        internal readonly List<GameObject> roots = new List<GameObject>();
        internal Scene Handle => new Scene(handle);
    }

    public struct Scene
    {
        internal Scene(int handle) { this.handle = handle; }
        public int handle { get; }
        internal SceneData Data => SceneManager.Find(handle);
        public string name => Data?.name;
        public bool isLoaded => Data != null && Data.loaded;
        public int rootCount => Data?.roots.Count ?? 0;
        public bool IsValid() { return Data != null; }
        public GameObject[] GetRootGameObjects() { return Data?.roots.Where(g => g).ToArray() ?? new GameObject[0]; }
        public static bool operator ==(Scene a, Scene b) { return a.handle == b.handle; }
        public static bool operator !=(Scene a, Scene b) { return a.handle != b.handle; }
        public override bool Equals(object o) { return o is Scene s && s.handle == handle; }
        public override int GetHashCode() { return handle; }
    }

    public static class SceneManager
    {
        static readonly List<SceneData> scenes = new List<SceneData>();
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation op, int frame)> loads = new List<(string, LoadSceneMode, AsyncOperation, int)>();
        static readonly List<(SceneData scene, AsyncOperation op, int frame)> unloads = new List<(SceneData, AsyncOperation, int)>();
        static readonly Dictionary<string, Action<Scene>> builders = new Dictionary<string, Action<Scene>>();
        static SceneData active, loading, dontDestroy;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        static SceneManager() { Reset(); }

        internal static SceneData DontDestroyScene
        {
            get
            {
                if (dontDestroy == null) { dontDestroy = new SceneData { name = "DontDestroyOnLoad", loaded = true }; scenes.Add(dontDestroy); }
                return dontDestroy;
            }
        }

        internal static SceneData SceneForNewObjects
        {
            get
            {
                if (loading == null && active == null) { active = new SceneData { name = "Untitled", loaded = true }; scenes.Add(active); }
                return loading ?? active;
            }
        }
        internal static SceneData Find(int handle) { return scenes.FirstOrDefault(s => s.handle == handle); }

        internal static IEnumerable<GameObject> AllGameObjects()
        {
            foreach (SceneData s in scenes.ToList())
                foreach (GameObject root in s.roots.ToList())
                    foreach (Transform t in root.transform.SelfAndDescendants())
                        yield return t.gameObject;
        }

        /// <summary>Stand-in only: what a scene holds. The builder creates its objects when it loads.</summary>
        public static void SetSceneBuilder(string sceneName, Action<Scene> builder)
        {
            if (builder == null) builders.Remove(sceneName); else builders[sceneName] = builder;
        }

        internal static void Reset()
        {
            scenes.Clear(); loads.Clear(); unloads.Clear(); builders.Clear();
            dontDestroy = null;
            loading = null;
            active = new SceneData { name = "Boot", loaded = true };
            scenes.Add(active);
            sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null;
        }

        public static int sceneCount => scenes.Count(s => s != dontDestroy);
        public static Scene GetActiveScene() { return SceneForNewObjects.Handle; }
        public static Scene GetSceneAt(int index) { return scenes.Where(s => s != dontDestroy).ElementAt(index).Handle; }
        public static Scene GetSceneByName(string name) { return scenes.FirstOrDefault(s => s != dontDestroy && s.name == name)?.Handle ?? default(Scene); }

        public static bool SetActiveScene(Scene scene)
        {
            SceneData d = scene.Data;
            if (d == null || !d.loaded || d == dontDestroy) return false;
            Scene previous = active?.Handle ?? default(Scene);
            active = d;
            activeSceneChanged?.Invoke(previous, scene);
            return true;
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { Request(sceneName, mode); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { return Request(sceneName, mode); }

        static AsyncOperation Request(string sceneName, LoadSceneMode mode)
        {
            if (string.IsNullOrEmpty(sceneName))
            {
                Debug.LogError("Cannot load scene: Invalid scene name (empty string) and invalid build index -1");
                return null;
            }
            var op = new AsyncOperation();
            loads.Add((sceneName, mode, op, Time.frameCount));
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            SceneData d = scene.Data;
            // Nothing here stops the only loaded scene from being queued for unloading; Unity
            // refuses to unload the last loaded scene.
            if (d == null || !d.loaded) return null;
            var op = new AsyncOperation();
            unloads.Add((d, op, Time.frameCount));
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }

        /// <summary>Moves the source scene's objects into the destination scene and unloads the source.</summary>
        public static void MergeScenes(Scene sourceScene, Scene destinationScene)
        {
            SceneData src = sourceScene.Data, dst = destinationScene.Data;
            if (src == null || dst == null || src == dst) return;
            foreach (GameObject root in src.roots.ToList()) root.MoveToScene(dst);
            Unload(src);
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene) { if (scene.Data != null) go.MoveToScene(scene.Data); }

        internal static void ProcessRequests()
        {
            foreach (var u in unloads.Where(u => u.frame < Time.frameCount).ToList())
            {
                unloads.Remove(u);
                Unload(u.scene);
                u.op.Complete();
            }
            foreach (var l in loads.Where(l => l.frame < Time.frameCount).ToList())
            {
                loads.Remove(l);
                if (l.mode == LoadSceneMode.Single)
                    foreach (SceneData s in scenes.Where(s => s != dontDestroy).ToList()) Unload(s);
                // Any name loads here, as an empty scene unless a builder was registered for it;
                // Unity logs an error and loads nothing for a scene that is not in the build
                // settings.
                var data = new SceneData { name = l.name };
                scenes.Add(data);
                loading = data;
                using (Lifecycle.Suspend())
                {
                    if (builders.TryGetValue(l.name, out Action<Scene> build))
                    {
                        try { build(data.Handle); } catch (Exception e) { Debug.LogException(e); }
                    }
                    loading = null;
                    data.loaded = true;
                    if (l.mode == LoadSceneMode.Single || active == null || !active.loaded) active = data;
                }
                l.op.Complete();
                // This log line is the stub's own; Unity writes no log when a scene loads.
                Debug.Log("Scene '" + l.name + "' loaded (" + l.mode + ")");
                if (sceneLoaded != null)
                    foreach (Action<Scene, LoadSceneMode> handler in sceneLoaded.GetInvocationList())
                    {
                        try { handler(data.Handle, l.mode); } catch (Exception e) { Debug.LogException(e); }
                    }
            }
        }

        static void Unload(SceneData s)
        {
            if (!scenes.Contains(s)) return;
            foreach (GameObject root in s.roots.ToList()) root.DestroyNow();
            s.loaded = false;
            scenes.Remove(s);
            if (active == s) active = scenes.FirstOrDefault(x => x != dontDestroy && x.loaded);
            sceneUnloaded?.Invoke(new Scene(s.handle));
        }
    }
}
