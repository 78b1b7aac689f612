// Stand-in for the Unity engine: GameObject with its components, activation and the
// MonoBehaviour messages (Awake and OnEnable on activation, OnDisable, OnDestroy), scene membership,
// Find and SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal SceneData sceneData;
        bool activeSelf_ = true;
        bool prefab;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, new Type[0]) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            // Every object gets a RectTransform as its transform in this stub, where Unity gives a
            // new GameObject a plain Transform, so a check for transform is RectTransform is true
            // here for all objects.
            var t = new RectTransform();
            Attach(t);
            MoveToScene(SceneManager.SceneForNewObjects);
            foreach (Type type in components) AddComponent(type);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted as a tag here, whereas Unity throws when the tag is not defined
        /// in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public Scene scene => sceneData == null ? default(Scene) : sceneData.Handle;
        public bool activeSelf => activeSelf_;
        public bool isStatic { get; set; }

        /// <summary>
        /// Stand-in only: turns this object into a prefab asset. It leaves the scenes and gets no
        /// messages; Instantiate makes live copies of it.
        /// </summary>
        public GameObject MarkAsPrefab()
        {
            prefab = true;
            MoveToScene(null);
            return this;
        }

        internal bool IsPrefab => prefab || (transform.parent != null && transform.parent.gameObject.IsPrefab);

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || IsPrefab || !activeSelf_) return false;
                Transform p = transform.parent;
                return p == null ? sceneData != null : p.gameObject.activeInHierarchy;
            }
        }

        public bool CompareTag(string t) { return tag == t; }

        internal void Attach(Component c)
        {
            c.gameObjectRef = this;
            components.Add(c);
        }

        internal void MoveToScene(SceneData target)
        {
            if (transform.parent != null) { transform.SetParent(null, true); }
            sceneData?.roots.Remove(this);
            sceneData = target;
            target?.roots.Add(this);
            foreach (Transform child in transform.AllChildren()) child.gameObject.sceneData = target;
        }

        public void SetActive(bool value)
        {
            if (destroyed || value == activeSelf_) return;
            if (value)
            {
                activeSelf_ = true;
                if (activeInHierarchy) Lifecycle.Activate(this);
            }
            else
            {
                if (activeInHierarchy) Lifecycle.Deactivate(this);
                activeSelf_ = false;
            }
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type required in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (required != null && GetComponent(required) == null) AddComponent(required);
            Component c = (Component)Activator.CreateInstance(type, true);
            SerializedFields.FillNulls(c, 0);
            Attach(c);
            if (activeInHierarchy) Lifecycle.Added(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c) && c) return c;
            return null;
        }

        public T[] GetComponents<T>() { return components.Where(c => c is T && c).Cast<T>().ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (GameObject go in transform.SelfAndDescendants().Select(t => t.gameObject))
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                T c = go.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var result = new List<T>();
            foreach (GameObject go in transform.SelfAndDescendants().Select(t => t.gameObject))
                if (includeInactive || go.activeInHierarchy) result.AddRange(go.GetComponents<T>());
            return result.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public static GameObject Find(string name)
        {
            // The name is compared as a whole, so a path such as "Parent/Child" matches nothing
            // here, whereas Unity's Find walks the hierarchy when the name contains a slash.
            return SceneManager.AllGameObjects().FirstOrDefault(g => g.activeInHierarchy && g.name == name);
        }

        /// <summary>Calls the named method, public or not, on every MonoBehaviour of this object.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            // Components with no matching method are skipped silently here, while Unity's
            // SendMessage, with its default RequireReceiver option, logs an error when no
            // component has the method.
            foreach (Component c in components.ToArray())
            {
                if (!(c is MonoBehaviour) || !c) continue;
                MethodInfo m = Lifecycle.FindMethod(c.GetType(), methodName);
                if (m == null) continue;
                Lifecycle.Call(c, m, m.GetParameters().Length == 0 ? null : new[] { value });
            }
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            if (activeInHierarchy) Lifecycle.Deactivate(this);
            foreach (Transform child in transform.Children().ToList()) child.gameObject.DestroyNow();
            foreach (Component c in components.ToList()) c.DestroyNow();
            transform.SetParent(null, false);
            sceneData?.roots.Remove(this);
            sceneData = null;
            components[0].destroyed = true;
            base.DestroyNow();
        }

        /// <summary>Copies source with its children and components (see Object.Instantiate).</summary>
        internal static GameObject CloneHierarchy(GameObject source, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            GameObject clone;
            using (Lifecycle.Suspend())
            {
                clone = CloneShell(source, map);
                clone.name = source.name + "(Clone)";
                foreach (var pair in map.ToList())
                    if (pair.Key is Component c) SerializedFields.CopyInto(c, pair.Value, map);
                clone.MoveToScene(parent == null ? SceneManager.SceneForNewObjects : null);
                if (parent != null) clone.transform.SetParent(parent, false);
                if (clone.activeInHierarchy) Lifecycle.QueueActivation(clone);
            }
            return clone;
        }

        static GameObject CloneShell(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name);
            go.MoveToScene(null);
            go.activeSelf_ = source.activeSelf_;
            go.tag = source.tag;
            go.layer = source.layer;
            map[source] = go;
            Transform st = source.transform, ct = go.transform;
            map[st] = ct;
            ct.localPosition = st.localPosition; ct.localRotation = st.localRotation; ct.localScale = st.localScale;
            foreach (Component c in source.components.Skip(1))
            {
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in st.Children())
            {
                GameObject childClone = CloneShell(child.gameObject, map);
                childClone.transform.SetParent(ct, false);
            }
            return go;
        }
    }
}
