// Stand-in for UnityEngine.GameObject: components, active state, Find, and the placeholder rule.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_IsAsset;
        internal bool m_KeepOnLoad;

        /// <summary>
        /// Set on objects made from a placeholder prefab or a scene root the scene didn't build (and on
        /// children created under them): a Find of a missing path makes blank children, and asking for a
        /// missing engine component adds it.
        /// </summary>
        public bool isPlaceholder;
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }

        /// <summary>An object in the scene, or (asset) a prefab kept out of it.</summary>
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            m_IsAsset = asset;
            Transform t = new Transform();
            t.m_GameObject = this;
            m_Components.Add(t);
            if (!asset)
            {
                EngineLoop.AddRoot(this);
            }
        }

        public Transform transform { get { return (Transform)m_Components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                Transform parent = transform.m_Parent;
                return m_ActiveSelf && !m_Destroyed && (parent == null ? !m_IsAsset : parent.gameObject.activeInHierarchy);
            }
        }

        public bool CompareTag(string tag) { return this.tag == tag; }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf != value)
            {
                m_ActiveSelf = value;
                RefreshTree();
            }
        }

        /// <summary>Brings every script under this object up to date with its active state (Awake, OnEnable, OnDisable).</summary>
        internal void RefreshTree()
        {
            foreach (Component c in m_Components.ToArray())
            {
                (c as MonoBehaviour)?.Refresh();
            }
            foreach (Transform child in transform.m_Children.ToArray())
            {
                child.gameObject.RefreshTree();
            }
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.m_GameObject = this;
            if (c is Transform t)
            {
                // A Transform subclass (RectTransform) takes the place of the plain Transform.
                transform.CopyTo(t);
                m_Components[0] = t;
                return t;
            }
            m_Components.Add(c);
            (c as MonoBehaviour)?.Refresh();
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return AddPlaceholder(type);
        }

        /// <summary>On a placeholder, a missing engine component is added where it is asked for.</summary>
        private Component AddPlaceholder(Type type)
        {
            if (isPlaceholder && !type.IsAbstract && typeof(Component).IsAssignableFrom(type) && IsEngineType(type))
            {
                return AddComponent(type);
            }
            return null;
        }

        public T[] GetComponents<T>() { return Array.ConvertAll(GetComponents(typeof(T)), c => (T)(object)c); }

        public Component[] GetComponents(Type type)
        {
            return m_Components.FindAll(c => type.IsInstanceOfType(c)).ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        private Component GetComponentInChildren(Type type, bool includeInactive)
        {
            List<Component> found = new List<Component>();
            Collect(type, includeInactive, found, true);
            return found.Count > 0 ? found[0] : AddPlaceholder(type);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => (T)(object)c);
        }

        private Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            List<Component> found = new List<Component>();
            Collect(type, includeInactive, found, false);
            return found.ToArray();
        }

        /// <summary>Depth first over this object and its children (the active ones unless includeInactive).</summary>
        private void Collect(Type type, bool includeInactive, List<Component> found, bool firstOnly)
        {
            if (!includeInactive && !m_ActiveSelf)
            {
                return;
            }
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c))
                {
                    found.Add(c);
                    if (firstOnly)
                    {
                        return;
                    }
                }
            }
            foreach (Transform child in transform.m_Children)
            {
                child.gameObject.Collect(type, includeInactive, found, firstOnly);
                if (firstOnly && found.Count > 0)
                {
                    return;
                }
            }
        }

        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

        private Component GetComponentInParent(Type type)
        {
            for (Transform t = transform; t != null; t = t.m_Parent)
            {
                foreach (Component c in t.gameObject.m_Components)
                {
                    if (type.IsInstanceOfType(c))
                    {
                        return c;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Finds an active object by name, or by path: "/Root/child" from a scene root, "a/b" from any object
        /// named a. A scene root "/Name" that the scene didn't build is made as a placeholder.
        /// </summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.Split(new[] { '/' }, 2);
            if (name.StartsWith("/", StringComparison.Ordinal))
            {
                parts = name.Substring(1).Split(new[] { '/' }, 2);
                GameObject root = EngineLoop.s_Roots.Find(r => r.name == parts[0]);
                if (root == null)
                {
                    root = new GameObject(parts[0]);
                    root.isPlaceholder = true;
                }
                return Resolve(root, parts);
            }
            foreach (GameObject go in EngineLoop.AllGameObjects())
            {
                if (go.name == parts[0] && go.activeInHierarchy)
                {
                    GameObject found = Resolve(go, parts);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        private static GameObject Resolve(GameObject start, string[] parts)
        {
            Transform t = parts.Length > 1 ? start.transform.Find(parts[1]) : start.transform;
            return t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
        }
    }
}
