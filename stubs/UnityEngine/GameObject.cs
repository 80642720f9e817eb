// Stand-in for Unity: GameObject (components, activation, tags and layers, Find, SendMessage).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// A game object holds its components in one list, with its Transform first; adding a
    /// RectTransform swaps it in at the same place. Activation, messages and the component lookups
    /// walk that list and the child transforms, while Find and the tag lookups scan every object
    /// the host registered.
    /// </summary>
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        Transform transformComponent;
        bool active = true;
        internal bool constructing;
        internal bool dontDestroyOnLoad;
        internal bool isPrefabAsset;
        /// <summary>Being destroyed: it gets no more physics messages while it goes (e.g. the exits of its triggers).</summary>
        internal bool dying;
        internal int sceneHandle;
        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool constructing)
        {
            this.name = name;
            this.constructing = constructing;
            sceneHandle = EngineHost.CurrentSceneHandle;
            transformComponent = new Transform();
            transformComponent.Attach(this);
            components.Add(transformComponent);
            EngineHost.Register(this);
        }

        public Transform transform => transformComponent;
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted as a tag here, while Unity throws an error when a tag that is not
        /// defined in the project is set.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is stored as the layer here, whereas Unity logs an error for a layer outside 0
        /// to 31.
        /// </summary>
        public int layer { get; set; }
        public bool CompareTag(string t) => tag == t;
        public bool activeSelf => active;
        public bool activeInHierarchy
        {
            get
            {
                if (!active || destroyed || constructing || EngineHost.Loading) return false;
                Transform p = transformComponent.parent;
                return p != null ? p.gameObject.activeInHierarchy : !isPrefabAsset;
            }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            bool now = activeInHierarchy;
            if (was && !now) Deactivate();
            else if (!was && now) Activate();
        }
        internal void SetActiveSilently(bool value) => active = value;

        /// <summary>Runs Awake/OnEnable down the hierarchy, for objects that are now active in it.</summary>
        internal void Activate()
        {
            foreach (var c in components.ToArray())
            {
                if (!activeInHierarchy) return;
                if (!c.destroyed) c.Activate();
            }
            foreach (Transform child in transformComponent.Children())
                if (child.gameObject.activeSelf) child.gameObject.Activate();
        }

        internal void Deactivate()
        {
            foreach (var c in components.ToArray()) if (!c.destroyed) c.Deactivate();
            foreach (Transform child in transformComponent.Children())
                if (child.gameObject.activeSelf) child.gameObject.Deactivate();
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        static readonly HashSet<Type> adding = new HashSet<Type>();
        public Component AddComponent(Type type)
        {
            adding.Add(type);
            try
            {
                // Two components may require each other, as Unity allows: the one being added counts as there.
                foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                    foreach (var needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                        if (needed != null && !adding.Contains(needed) && GetComponent(needed) == null && !needed.IsAbstract) AddComponent(needed);
            }
            finally { adding.Remove(type); }
            Component c = AddComponentSilently(type);
            if (activeInHierarchy) c.Activate();
            return c;
        }
        internal Component AddComponentSilently(Type type)
        {
            if (type == typeof(RectTransform)) return ToRectTransform();
            var c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            components.Add(c);
            return c;
        }
        RectTransform ToRectTransform()
        {
            if (transformComponent is RectTransform r) return r;
            var rt = new RectTransform();
            rt.Attach(this);
            rt.CopyLocal(transformComponent);
            Transform old = transformComponent, p = old.parent;
            int index = old.GetSiblingIndex();
            foreach (Transform child in old.Children()) child.SetParentSilently(rt);
            old.SetParentSilently(null);
            rt.SetParentSilently(p);
            rt.SetSiblingIndex(index);
            components[components.IndexOf(old)] = rt;
            old.destroyed = true;
            return (RectTransform)(transformComponent = rt);
        }
        internal void RemoveComponent(Component c) => components.Remove(c);

        IEnumerable<Component> Live => components.Where(c => !c.destroyed);

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => Live.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => Live.OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var result = new List<T>();
            Collect(this, includeInactive, result);
            return result.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            result.AddRange(go.Live.OfType<T>());
            foreach (Transform child in go.transform.Children()) Collect(child.gameObject, includeInactive, result);
        }
        public T GetComponentInParent<T>() => GetComponentsInParent<T>().FirstOrDefault();
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            for (Transform t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) result.AddRange(t.gameObject.Live.OfType<T>());
            return result.ToArray();
        }
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!activeInHierarchy) return;
            bool received = false;
            foreach (var mb in Live.OfType<MonoBehaviour>().ToArray())
                received |= mb.CallMessage(methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError($"SendMessage {methodName} has no receiver!");
        }

        // ---- find ----
        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                string[] parts = name.Trim('/').Split('/');
                foreach (var root in EngineHost.GameObjects().Where(g => g.transform.parent == null && g.activeInHierarchy && g.name == parts[0]))
                {
                    Transform found = parts.Length == 1 ? root.transform : root.transform.Find(string.Join("/", parts.Skip(1)));
                    if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
                }
                return null;
            }
            return EngineHost.GameObjects().FirstOrDefault(g => g.activeInHierarchy && g.name == name);
        }
        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws for an
        /// undefined tag.
        /// </summary>
        public static GameObject FindWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            EngineHost.GameObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
    }
}
