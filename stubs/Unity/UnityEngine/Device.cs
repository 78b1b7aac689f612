// Stand-in for the Unity engine's device side: Analytics and RemoteSettings (events are kept in
// a list, remote values are applied by the caller), and AndroidJavaClass/AndroidJavaObject as the
// Android device with the project's permission plugin: a permission table, and an asked
// permission answered, one frame later, through the named GameObject's
// permissionRequestCallbackInternal, as UnitySendMessage does.
using System;
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

    public static class Analytics
    {
        /// <summary>Stand-in only: every custom event sent, with its parameters.</summary>
        public static readonly List<KeyValuePair<string, IDictionary<string, object>>> sentEvents = new List<KeyValuePair<string, IDictionary<string, object>>>();

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            if (string.IsNullOrEmpty(customEventName)) return AnalyticsResult.InvalidData;
            sentEvents.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, new Dictionary<string, object>(eventData)));
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine
{
    public static class RemoteSettings
    {
        public delegate void UpdatedEventHandler();
        public static event UpdatedEventHandler Updated;
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        /// <summary>Stand-in only: the values a fetch brought, then Updated is raised.</summary>
        public static void Apply(IDictionary<string, object> fetched)
        {
            values.Clear();
            foreach (var pair in fetched) values[pair.Key] = pair.Value;
            Updated?.Invoke();
        }

        public static bool GetBool(string key, bool defaultValue = false) { return values.TryGetValue(key, out object v) ? Convert.ToBoolean(v) : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return values.TryGetValue(key, out object v) ? Convert.ToSingle(v) : defaultValue; }
        public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) ? Convert.ToInt32(v) : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out object v) ? Convert.ToString(v) : defaultValue; }
    }

    /// <summary>Stand-in only: the state of the Android device.</summary>
    public static class AndroidDevice
    {
        public static readonly HashSet<string> grantedPermissions = new HashSet<string>();
        /// <summary>What the user answers to the next permission dialogs.</summary>
        public static bool grantWhenAsked = true;
        public static readonly List<string> askedPermissions = new List<string>();
        public static int settingsOpened;
    }

    public class AndroidJavaObject : IDisposable
    {
        protected readonly string className;
        /// <summary>
        /// Constructor arguments are ignored and no Java object is created.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }
        public void Dispose() { }
        /// <summary>
        /// Every instance call does nothing and gives the type's default (null, 0, false); Unity
        /// would run the Java method through JNI.
        /// </summary>
        public T Call<T>(string methodName, params object[] args) { return default(T); }
        public void Call(string methodName, params object[] args) { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        const string PermissionPlugin = "com.quarefen.android.perrmissionchecker.PermissionChecker";
        const string HandlerObject = "QuarefenPermissionHandler";

        public AndroidJavaClass(string className) : base(className) { }

        public T GetStatic<T>(string fieldName)
        {
            if (className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity") return (T)(object)new AndroidJavaObject("android.app.Activity");
            // Any static field other than UnityPlayer.currentActivity gives the default value
            // instead of the Java field's value.
            return default(T);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            if (className == PermissionPlugin && methodName == "IsPermissionGranted") return (T)(object)AndroidDevice.grantedPermissions.Contains((string)args[1]);
            if (className == PermissionPlugin && methodName == "ShouldShowRequestReason") return (T)(object)false;
            throw new InvalidOperationException("No Java method " + className + "." + methodName);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            if (className != PermissionPlugin) throw new InvalidOperationException("No Java class " + className);
            if (methodName == "OpenSettingsApplicationToPackage") { AndroidDevice.settingsOpened++; return; }
            if (methodName != "AskPermission") throw new InvalidOperationException("No Java method " + methodName);
            string permission = (string)args[1];
            AndroidDevice.askedPermissions.Add(permission);
            bool granted = AndroidDevice.grantWhenAsked;
            if (granted) AndroidDevice.grantedPermissions.Add(permission);
            FrameLoop.Post(() =>
            {
                GameObject target = GameObject.Find(HandlerObject);
                if (target != null) target.SendMessage("permissionRequestCallbackInternal", granted ? "GRANTED" : "DENIED");
            });
        }
    }
}
