// Stand-in for UnityEngine (the Unity engine): Transform and RectTransform (positions are plain sums, no rotation or scale).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion rotation { get; set; } = Quaternion.identity;

        public Vector3 position
        {
            get { return m_Parent is null ? localPosition : m_Parent.position + localPosition; }
            set { localPosition = m_Parent is null ? value : value - m_Parent.position; }
        }

        public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
        public int childCount { get { return m_Children.Count; } }
        public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (!(t.m_Parent is null))
                    t = t.m_Parent;
                return t;
            }
        }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, m_Parent))
                return;
            Vector3 world = position;
            Link(p);
            if (worldPositionStays)
                position = world;
            gameObject.RefreshTree();
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.m_Children.FirstOrDefault(c => c.name == part);
                if (t is null)
                    return null;
            }
            return t;
        }

        public int GetSiblingIndex()
        {
            return m_Parent is null ? Host.Roots().ToList().IndexOf(gameObject) : m_Parent.m_Children.IndexOf(this);
        }

        public void SetSiblingIndex(int index)
        {
            // A root object keeps its place here, while Unity reorders it among the scene's root
            // objects.
            if (m_Parent is null)
                return;
            List<Transform> list = m_Parent.m_Children;
            list.Remove(this);
            list.Insert(Math.Clamp(index, 0, list.Count), this);
        }

        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        internal void Link(Transform p)
        {
            m_Parent?.m_Children.Remove(this);
            m_Parent = p;
            p?.m_Children.Add(this);
        }

        // AddComponent<RectTransform>() on a plain object: the new transform takes this one's place.
        internal Transform ReplaceWith(Transform t)
        {
            GameObject go = gameObject;
            go.m_Components[go.m_Components.IndexOf(this)] = t;
            t.m_GameObject = go;
            t.m_Awoken = m_Awoken;
            t.localPosition = localPosition;
            t.localScale = localScale;
            t.rotation = rotation;
            t.m_Parent = m_Parent;
            if (!(m_Parent is null))
                m_Parent.m_Children[m_Parent.m_Children.IndexOf(this)] = t;
            foreach (Transform child in m_Children)
            {
                child.m_Parent = t;
                t.m_Children.Add(child);
            }
            m_Destroyed = true;
            return t;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        public Vector2 anchoredPosition
        {
            // Plain localPosition here; Unity measures it from the anchors.
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        /// <summary>
        /// Always centred and sized by sizeDelta alone; Unity also takes the pivot and the anchors
        /// into account.
        /// </summary>
        public Rect rect { get { return new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y); } }
    }
}
