// Stand-in for UnityEngine (the Unity engine): Component and Behaviour, with the life-cycle messages.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken, m_Live, m_Started;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.transform; } }
        public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
        public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
        public void SendMessage(string methodName, object value = null) { m_GameObject.SendMessage(methodName, value); }

        internal virtual bool m_EnabledSelf { get { return true; } }

        // Awake on first life in an active hierarchy, then OnEnable/OnDisable whenever live-ness changes.
        internal void LifeSync(bool dying = false)
        {
            bool active = !dying && !m_Destroyed && m_GameObject.activeInHierarchy;
            if (active && !m_Awoken)
            {
                m_Awoken = true;
                Host.Send(this, "Awake");
                active = !m_Destroyed && m_GameObject.activeInHierarchy;
            }
            if (!active && this is MonoBehaviour mb)
                mb.StopAllCoroutines();
            bool live = active && m_EnabledSelf;
            if (live == m_Live)
                return;
            m_Live = live;
            Host.Send(this, live ? "OnEnable" : "OnDisable");
        }

        internal void Kill(bool messages)
        {
            if (messages)
                LifeSync(true);
            m_Destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                    return;
                m_Enabled = value;
                LifeSync();
            }
        }

        internal override bool m_EnabledSelf { get { return m_Enabled; } }
    }
}
