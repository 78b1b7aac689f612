// Stand-in for the Unity engine: Component, Transform/RectTransform (a plain TRS hierarchy),
// Behaviour and MonoBehaviour (coroutines, Invoke), and the message dispatch that calls a
// script's Awake, OnEnable, Start, Update, LateUpdate, OnDisable and OnDestroy by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject gameObjectRef;

        public GameObject gameObject => gameObjectRef;
        public Transform transform => gameObjectRef?.transform;
        public override string name { get { return gameObjectRef?.name; } set { if (gameObjectRef != null) gameObjectRef.name = value; } }
        public string tag { get { return gameObjectRef.tag; } set { gameObjectRef.tag = value; } }

        public T GetComponent<T>() { return gameObjectRef.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObjectRef.GetComponent(type); }
        public T[] GetComponents<T>() { return gameObjectRef.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return gameObjectRef.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return gameObjectRef.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return gameObjectRef.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObjectRef.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return gameObjectRef.GetComponentInParent<T>(); }
        public bool CompareTag(string t) { return gameObjectRef.CompareTag(t); }
        public void SendMessage(string methodName, object value = null) { gameObjectRef.SendMessage(methodName, value); }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            // A Transform is left in place while its GameObject lives; Unity refuses this too but
            // logs an error, whereas this stub returns without a word.
            if (this is Transform && gameObjectRef != null && !gameObjectRef.destroyed) return;
            if (this is Behaviour b && b.isEnabledNotified) { b.isEnabledNotified = false; Lifecycle.Send(this, "OnDisable"); }
            if (this is MonoBehaviour mb) FrameLoop.StopCoroutines(mb);
            if (this is Behaviour ab && ab.awoken) Lifecycle.Send(this, "OnDestroy");
            gameObjectRef?.components.Remove(this);
            base.DestroyNow();
        }
    }

    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        Transform parentRef;
        readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent { get { return parentRef; } set { SetParent(value, true); } }
        public int childCount => children.Count;
        public Transform root => parentRef == null ? this : parentRef.root;
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
        internal IEnumerable<Transform> Children() { return children; }

        internal IEnumerable<Transform> AllChildren()
        {
            foreach (Transform c in children.ToList())
            {
                yield return c;
                foreach (Transform d in c.AllChildren()) yield return d;
            }
        }

        internal IEnumerable<Transform> SelfAndDescendants() { return new[] { this }.Concat(AllChildren()); }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentRef) return;
            Vector3 worldPos = position; Quaternion worldRot = rotation;
            bool wasActive = gameObject.activeInHierarchy;
            if (parentRef != null) parentRef.children.Remove(this);
            else gameObject.sceneData?.roots.Remove(gameObject);
            parentRef = p;
            var scene = p != null ? p.gameObject.sceneData : gameObject.sceneData;
            if (p != null) p.children.Add(this);
            else scene?.roots.Add(gameObject);
            foreach (Transform t in SelfAndDescendants()) t.gameObject.sceneData = scene;
            if (worldPositionStays) { position = worldPos; rotation = worldRot; }
            bool nowActive = gameObject.activeInHierarchy;
            if (!wasActive && nowActive) Lifecycle.Activate(gameObject);
            else if (wasActive && !nowActive) Lifecycle.DeactivatedByParent(gameObject);
        }

        /// <summary>
        /// A root object gives 0 here, while Unity gives its position among the scene's root
        /// objects.
        /// </summary>
        public int GetSiblingIndex() { return parentRef != null ? parentRef.children.IndexOf(this) : 0; }

        public void SetSiblingIndex(int index)
        {
            // Reordering a root object does nothing here; Unity moves it among the scene's roots.
            if (parentRef == null) return;
            parentRef.children.Remove(this);
            parentRef.children.Insert(Math.Max(0, Math.Min(index, parentRef.children.Count)), this);
        }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                current = current.children.FirstOrDefault(c => c.name == part);
                if (current == null) return null;
            }
            return current;
        }

        public void DetachChildren() { foreach (Transform c in children.ToList()) c.SetParent(null, true); }

        public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.parentRef) if (t == p) return true; return false; }

        public Vector3 lossyScale => parentRef == null ? localScale : Vector3.Scale(parentRef.lossyScale, localScale);

        public Vector3 position
        {
            get { return parentRef == null ? localPosition : parentRef.TransformPoint(localPosition); }
            set { localPosition = parentRef == null ? value : parentRef.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentRef == null ? localRotation : parentRef.rotation * localRotation; }
            set { localRotation = parentRef == null ? value : Quaternion.Inverse(parentRef.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
        public Vector3 InverseTransformPoint(Vector3 p) { return Vector3.InverseScale(Quaternion.Inverse(rotation) * (p - position), lossyScale); }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
        public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }
        public Vector3 InverseTransformDirection(float x, float y, float z) { return InverseTransformDirection(new Vector3(x, y, z)); }

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = localRotation * q; else rotation = q * rotation;
        }

        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            if (relativeTo == Space.Self) localRotation = localRotation * q; else rotation = q * rotation;
        }
        public void Translate(Vector3 t) { position = position + rotation * t; }
        /// <summary>
        /// Empty: the rotation stays as it was, while Unity turns the transform so its forward axis
        /// points at the target.
        /// </summary>
        public void LookAt(Vector3 worldPosition) { }
    }

    /// <summary>Every GameObject of the stand-in carries a RectTransform, so UI code finds one.</summary>
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get { return new Vector2(localPosition.x, localPosition.y); } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// Built from sizeDelta and pivot alone, with anchors ignored: the defaults give (-50, -50,
        /// 100, 100), as Unity does for point anchors, but when anchorMin differs from anchorMax
        /// Unity widens the rect by the parent's size times the anchor span, which never happens
        /// here.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y);
    }

    public class Behaviour : Component
    {
        bool enabledValue = true;
        internal bool awoken, started, isEnabledNotified;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (value == enabledValue) return;
                enabledValue = value;
                if (gameObject == null || !gameObject.activeInHierarchy || !awoken || value == isEnabledNotified) return;
                isEnabledNotified = value;
                Lifecycle.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }

        public bool isActiveAndEnabled => enabledValue && gameObject != null && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public bool useGUILayout { get; set; } = true;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return FrameLoop.StartCoroutine(this, routine);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = Lifecycle.FindMethod(GetType(), methodName);
            return StartCoroutine((IEnumerator)m.Invoke(this, null));
        }

        public void StopCoroutine(Coroutine routine) { FrameLoop.StopCoroutine(this, routine); }
        public void StopCoroutine(IEnumerator routine) { FrameLoop.StopCoroutine(this, routine); }
        public void StopAllCoroutines() { FrameLoop.StopCoroutines(this); }

        public void Invoke(string methodName, float time)
        {
            FrameLoop.After(time, () => { if (this) Lifecycle.Call(this, Lifecycle.FindMethod(GetType(), methodName), null); });
        }

        public static void print(object message) { Debug.Log(message); }
    }

    /// <summary>
    /// Calls the engine messages. Methods are found by name on the script's type and its base
    /// types, public or not, as Unity does. An exception in a message is logged, not thrown.
    /// </summary>
    internal static class Lifecycle
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();
        static int suspended;
        static readonly List<GameObject> pendingActivation = new List<GameObject>();

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                         .FirstOrDefault(m => m.Name == name && !m.IsGenericMethodDefinition);
                if (found != null) break;
            }
            cache[(type, name)] = found;
            return found;
        }

        internal static bool Has(Component c, string message) { return FindMethod(c.GetType(), message) != null; }

        internal static void Send(Component c, string message, params object[] args)
        {
            if (!(c is MonoBehaviour)) { (c as IEngineMessages)?.OnMessage(message); return; }
            MethodInfo m = FindMethod(c.GetType(), message);
            if (m != null) Call(c, m, m.GetParameters().Length == 0 ? null : args);
        }

        internal static void Call(Component c, MethodInfo m, object[] args)
        {
            try
            {
                object result = m.Invoke(c, args);
                if (result is IEnumerator e && m.Name == "Start" && c is MonoBehaviour mb) FrameLoop.StartCoroutine(mb, e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static IDisposable Suspend()
        {
            suspended++;
            return new Resume();
        }

        sealed class Resume : IDisposable
        {
            public void Dispose()
            {
                if (--suspended > 0) return;
                var list = pendingActivation.ToList();
                pendingActivation.Clear();
                foreach (GameObject go in list) if (go && go.activeInHierarchy) Activate(go);
            }
        }

        internal static void QueueActivation(GameObject go) { pendingActivation.Add(go); }

        /// <summary>Awake (once) and OnEnable for every component of go and its active children.</summary>
        internal static void Activate(GameObject go)
        {
            if (suspended > 0) { pendingActivation.Add(go); return; }
            foreach (Component c in go.components.ToList())
            {
                if (!c || !go.activeInHierarchy) return;
                Added(c);
            }
            foreach (Transform child in go.transform.Children().ToList())
                if (child.gameObject.activeSelf && go.activeInHierarchy) Activate(child.gameObject);
        }

        internal static void Added(Component c)
        {
            if (suspended > 0) { if (!pendingActivation.Contains(c.gameObject)) pendingActivation.Add(c.gameObject); return; }
            if (!(c is Behaviour b)) return;
            if (!b.awoken)
            {
                b.awoken = true;
                FrameLoop.Register(b);
                Send(c, "Awake");
                if (!c || !c.gameObject.activeInHierarchy) return;
            }
            if (b.enabled && !b.isEnabledNotified) { b.isEnabledNotified = true; Send(c, "OnEnable"); }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Transform child in go.transform.Children().ToList())
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
            foreach (Component c in go.components.ToList())
            {
                if (c is Behaviour b && b.awoken && b.enabled && b.isEnabledNotified) { b.isEnabledNotified = false; Send(c, "OnDisable"); }
                if (c is MonoBehaviour mb) FrameLoop.StopCoroutines(mb);
            }
        }

        internal static void DeactivatedByParent(GameObject go) { Deactivate(go); }
    }

    /// <summary>Engine components that are not scripts receive their messages through this.</summary>
    internal interface IEngineMessages { void OnMessage(string message); }
}
