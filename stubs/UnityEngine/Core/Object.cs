// Stand-in for UnityEngine (the Unity engine): Object with Unity's fake null, Instantiate, Destroy and FindObjectOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;
        static readonly Dictionary<Type, FieldInfo[]> s_Serialized = new Dictionary<Type, FieldInfo[]>();
        readonly int m_Id = ++s_NextId;
        string m_Name = "";
        internal bool m_Destroyed;

        public virtual string name { get { return m_Name; } set { m_Name = value; } }
        public int GetInstanceID() { return m_Id; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && m_Destroyed; }
        public override int GetHashCode() { return m_Id; }

        static bool Alive(Object o) { return !(o is null) && !o.m_Destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            if (a is null || b is null)
                return !Alive(a) && !Alive(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return Alive(o); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, null); }
        /// <summary>
        /// The rotation argument is ignored: the clone keeps the original's rotation, while Unity
        /// gives it the rotation passed.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, position); }

        public static void Destroy(Object obj)
        {
            if (Alive(obj) && !Host.s_Doomed.Contains(obj))
                Host.s_Doomed.Add(obj);
        }

        /// <summary>
        /// Empty: nothing marks the object to outlive a scene load, while in Unity it survives
        /// LoadScene.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }

        /// <summary>
        /// Only components are collected, so FindObjectsOfType&lt;GameObject&gt;() gives an empty
        /// array here, while Unity returns the active GameObjects.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (GameObject go in Host.s_All)
                if (!go.m_Destroyed && go.activeInHierarchy)
                    foreach (Component c in go.m_Components)
                        if (c is T t)
                            found.Add(t);
            return found.ToArray();
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed)
                return;
            if (obj is GameObject go)
                go.Kill(true);
            else if (obj is Component c)
            {
                // Destroying a Transform is skipped without a message here; Unity also refuses but
                // logs an error.
                if (c is Transform)
                    return;
                c.gameObject.m_Components.Remove(c);
                c.Kill(true);
            }
            else
                obj.m_Destroyed = true;
        }

        static Object Clone(Object original, Transform parent, Vector3? position)
        {
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            // Only a GameObject or a Component can be copied here; Unity can also instantiate a
            // ScriptableObject or another asset, which throws in this stub.
            if (!Alive(original) || src is null)
                throw new ArgumentException("The Object you want to instantiate is null or not a GameObject/Component.");
            var map = new Dictionary<Object, Object>();
            GameObject root = Shell(src, map);
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component && !(pair.Key is Transform))
                    CopyFields(pair.Key, pair.Value, map, 0);
            root.name = src.name + "(Clone)";
            Transform t = root.transform;
            if (parent is null)
                t.localPosition = position ?? src.transform.position;
            else
                t.Link(parent);
            root.RefreshTree();
            return map[original];
        }

        // Builds the clone hierarchy: fresh components (constructors run), no messages yet.
        static GameObject Shell(GameObject src, Dictionary<Object, Object> map)
        {
            Transform st = src.transform;
            var go = new GameObject(src.name, st is RectTransform) { layer = src.layer, tag = src.tag };
            go.m_ActiveSelf = src.m_ActiveSelf;
            Transform t = go.transform;
            map[src] = go;
            map[st] = t;
            t.localPosition = st.localPosition;
            t.localScale = st.localScale;
            t.rotation = st.rotation;
            if (st is RectTransform sr)
                ((RectTransform)t).sizeDelta = sr.sizeDelta;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform)
                    continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b)
                    ((Behaviour)copy).m_Enabled = b.m_Enabled;
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in st.m_Children)
                Shell(child.gameObject, map).transform.Link(t);
            return go;
        }

        // Unity's serialization rule for scripts and plain [Serializable] classes: public or [SerializeField] fields.
        // Built-in engine components keep all their state.
        static FieldInfo[] Serialized(Type type)
        {
            if (s_Serialized.TryGetValue(type, out FieldInfo[] cached))
                return cached;
            var list = new List<FieldInfo>();
            for (Type t = type; t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour)
                && t != typeof(MonoBehaviour) && t != typeof(Transform) && t != typeof(RectTransform) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                bool script = !typeof(Object).IsAssignableFrom(t) || typeof(MonoBehaviour).IsAssignableFrom(t) || typeof(ScriptableObject).IsAssignableFrom(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType))
                        continue;
                    if (!script || f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                        list.Add(f);
                }
            }
            return s_Serialized[type] = list.ToArray();
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in Serialized(src.GetType()))
                if (TryCopy(f.GetValue(src), map, depth, out object v))
                    f.SetValue(dst, v);
        }

        static bool TryCopy(object v, Dictionary<Object, Object> map, int depth, out object r)
        {
            r = v;
            if (v == null || v is string)
                return true;
            if (v is Object o)
            {
                if (map.TryGetValue(o, out Object c))
                    r = c;
                return true;
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum)
                return true;
            if (depth > 7 || v is Delegate)
                return false;
            if (v is Array a && a.Rank == 1)
            {
                Array n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    if (!TryCopy(a.GetValue(i), map, depth + 1, out object e))
                        return false;
                    n.SetValue(e, i);
                }
                r = n;
                return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var n = (IList)Activator.CreateInstance(t);
                foreach (object x in (IList)v)
                {
                    if (!TryCopy(x, map, depth + 1, out object e))
                        return false;
                    n.Add(e);
                }
                r = n;
                return true;
            }
            if (!t.IsDefined(typeof(SerializableAttribute), false))
                return t.IsValueType;
            r = t.IsValueType ? v : Activator.CreateInstance(t, true);
            CopyFields(v, r, map, depth + 1);
            return true;
        }
    }
}
