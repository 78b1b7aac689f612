// Stand-in for the Unity engine: Application (persistentDataPath from the UNITY_PERSISTENT_DATA_PATH
// environment variable; OpenURL and Quit recorded), PlayerPrefs kept in a file of that folder,
// Debug (console plus logMessageReceived), Input (a test presses a key for the next frame) and
// Random.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public enum SystemLanguage { English = 10, French = 14, German = 15, Spanish = 34, Unknown = 42 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>Stand-in only: every URL the game asked to open, in order.</summary>
        public static readonly List<string> openedURLs = new List<string>();

        /// <summary>Stand-in only: set once the game asked to quit.</summary>
        public static bool quitRequested { get; private set; }

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "unity-standin-data");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string dataPath => Resources.Folder;
        /// <summary>
        /// Always Android here, while Unity reports the platform the game runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static string version => "1.0";
        /// <summary>
        /// Always French here; Unity reports the language set on the device.
        /// </summary>
        public static SystemLanguage systemLanguage => SystemLanguage.French;
        public static int targetFrameRate { get; set; } = 30;

        public static void OpenURL(string url) { openedURLs.Add(url); Debug.Log("Application.OpenURL " + url); }

        /// <summary>
        /// Only flags the request and sends OnApplicationQuit to every script; the process keeps
        /// running, and unlike Unity nothing writes PlayerPrefs to disk, so a value set without
        /// Save is lost.
        /// </summary>
        public static void Quit()
        {
            quitRequested = true;
            foreach (GameObject go in SceneManagement.SceneManager.AllGameObjects().ToList())
                foreach (Component c in go.components.ToList()) if (c is MonoBehaviour) Lifecycle.Send(c, "OnApplicationQuit");
        }

        internal static void Reset() { openedURLs.Clear(); quitRequested = false; logMessageReceived = null; }

        static bool dispatching;

        internal static void Log(object message, LogType type)
        {
            string text = message?.ToString() ?? "Null";
            string prefix = type == LogType.Log ? "" : type.ToString().ToUpperInvariant() + ": ";
            Console.WriteLine(prefix + text);
            if (dispatching) return;
            dispatching = true;
            try { logMessageReceived?.Invoke(text, "", type); }
            finally { dispatching = false; }
        }
    }

    public static class Debug
    {
        public static bool isDebugBuild => true;
        public static void Log(object message) { Application.Log(message, LogType.Log); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Application.Log(message, LogType.Warning); }
        public static void LogError(object message) { Application.Log(message, LogType.Error); }
        public static void LogException(Exception exception) { Application.Log(exception, LogType.Exception); }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
        public static void DrawLine(Vector3 start, Vector3 end) { }
    }

    /// <summary>PlayerPrefs live in playerprefs.json of persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string loadedFrom;

        static Dictionary<string, object> Values
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "playerprefs.json");
                if (values == null || loadedFrom != file)
                {
                    loadedFrom = file;
                    values = File.Exists(file) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(file)) : new Dictionary<string, object>();
                }
                return values;
            }
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void SetInt(string key, int value) { Values[key] = value; }
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out object v) ? Convert.ToInt32(v) : defaultValue; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static float GetFloat(string key, float defaultValue = 0f) { return Values.TryGetValue(key, out object v) ? Convert.ToSingle(v) : defaultValue; }
        public static void SetString(string key, string value) { Values[key] = value; }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out object v) ? Convert.ToString(v) : defaultValue; }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }
        public static void Save() { File.WriteAllText(loadedFrom ?? Path.Combine(Application.persistentDataPath, "playerprefs.json"), JsonConvert.SerializeObject(Values)); }
    }

    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, F = 102, R = 114, Mouse0 = 323 }

    public static class Input
    {
        static readonly HashSet<KeyCode> pressedNext = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        /// <summary>Stand-in only: the key goes down during the next frame.</summary>
        public static void PressKey(KeyCode key) { pressedNext.Add(key); }

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        /// <summary>
        /// GetKey answers the same as GetKeyDown: true only in the frame after PressKey, while
        /// Unity's GetKey stays true for every frame the key is held.
        /// </summary>
        public static bool GetKey(KeyCode key) { return down.Contains(key); }
        /// <summary>
        /// Always false here, as is GetMouseButtonDown below; in Unity each is true in the frame
        /// the key is released or the button pressed.
        /// </summary>
        public static bool GetKeyUp(KeyCode key) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static Vector3 mousePosition => Vector3.zero;
        public static int touchCount => 0;

        internal static void BeginFrame() { down.UnionWith(pressedNext); pressedNext.Clear(); }
        internal static void EndFrame() { down.Clear(); }
        internal static void Reset() { down.Clear(); pressedNext.Clear(); }
    }

    public static class Random
    {
        static System.Random generator = new System.Random();

        public static void InitState(int seed) { generator = new System.Random(seed); }
        public static int Range(int minInclusive, int maxExclusive) { return maxExclusive <= minInclusive ? minInclusive : generator.Next(minInclusive, maxExclusive); }
        public static float Range(float minInclusive, float maxInclusive) { return minInclusive + (float)generator.NextDouble() * (maxInclusive - minInclusive); }
        public static float value => (float)generator.NextDouble();
    }
}
