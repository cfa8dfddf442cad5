// Stand-in for UnityEngine (the Unity engine): GameObject, the holder of components and of the active flag.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }

        public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0)
        {
            foreach (Type t in components)
                AddComponent(t);
        }

        internal GameObject(string name, bool rect)
        {
            this.name = name;
            transform = rect ? new RectTransform() : new Transform();
            Attach(transform);
            Host.s_All.Add(this);
        }

        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag here, where Unity throws for a tag not defined in the
        /// project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get { return m_ActiveSelf && (transform.m_Parent is null || transform.m_Parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
                return;
            m_ActiveSelf = value;
            RefreshTree();
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (!type.IsInstanceOfType(transform))
                    transform = transform.ReplaceWith((Transform)Activator.CreateInstance(type, true));
                return transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            c.LifeSync();
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
                if (c is T t)
                    return t;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            foreach (Component c in m_Components)
                if (c is T t)
                    found.Add(t);
            return found.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] found = GetComponentsInChildren<T>(includeInactive);
            return found.Length > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            if (includeInactive || activeInHierarchy)
                Collect(found, includeInactive);
            return found.ToArray();
        }

        void Collect<T>(List<T> found, bool includeInactive)
        {
            foreach (Component c in m_Components)
                if (c is T t)
                    found.Add(t);
            foreach (Transform child in transform.m_Children)
                if (includeInactive || child.gameObject.m_ActiveSelf)
                    child.gameObject.Collect(found, includeInactive);
        }

        /// <summary>
        /// Searches inactive objects too, where Unity's GetComponentInParent skips them unless
        /// asked to include them.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; !(t is null); t = t.m_Parent)
                foreach (Component c in t.gameObject.m_Components)
                    if (c is T found)
                        return found;
            return default(T);
        }

        /// <summary>
        /// Matches the whole name only; Unity also accepts a path with slashes.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in Host.s_All)
                if (!go.m_Destroyed && go.name == name && go.activeInHierarchy)
                    return go;
            return null;
        }

        public void SendMessage(string methodName, object value = null)
        {
            if (!activeInHierarchy)
                return;
            bool received = false;
            foreach (Component c in m_Components.ToArray())
                if (c is MonoBehaviour)
                    received |= value == null ? Host.Send(c, methodName) : Host.Send(c, methodName, new object[] { value });
            if (!received)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
        }

        // Brings every component of the subtree in line with its active/enabled state (Awake, OnEnable, OnDisable).
        internal void RefreshTree()
        {
            foreach (Component c in m_Components.ToArray())
                c.LifeSync();
            foreach (Transform child in transform.m_Children.ToArray())
                child.gameObject.RefreshTree();
        }

        internal void Kill(bool messages)
        {
            m_Destroyed = true;
            foreach (Transform child in transform.m_Children.ToArray())
                child.gameObject.Kill(messages);
            foreach (Component c in m_Components.ToArray())
                c.Kill(messages);
            transform.Link(null);
        }
    }
}
