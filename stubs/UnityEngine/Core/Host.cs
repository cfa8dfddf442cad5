// Stand-in for UnityEngine (the Unity engine): the player loop and scene registry, driven by the host program.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal sealed class Invocation
        {
            internal readonly MonoBehaviour m_Target;
            internal readonly string m_Method;
            internal readonly double m_At;

            internal Invocation(MonoBehaviour target, string method, double at)
            {
                m_Target = target;
                m_Method = method;
                m_At = at;
            }
        }

        internal static readonly List<GameObject> s_All = new List<GameObject>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> s_Invokes = new List<Invocation>();
        internal static readonly List<Object> s_Doomed = new List<Object>();
        internal static HashSet<KeyCode> s_KeysPending = new HashSet<KeyCode>(), s_KeysDown = new HashSet<KeyCode>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
        static int s_Scene = -1;

        public static event Action Tick;
        public static event Action Cleared;
        public static Action<int> SceneLoader;
        public static bool PointerOverGameObject;
        public static bool QuitRequested;

        /// <summary>
        /// Time advances a fixed 1/targetFrameRate per frame, or 1/30 (about 0.033 s) when unset,
        /// whereas Unity measures real elapsed time.
        /// </summary>
        public static float FrameTime { get { return 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30); } }

        public static void Frame()
        {
            Time.Advance(FrameTime);
            s_KeysDown = s_KeysPending;
            s_KeysPending = new HashSet<KeyCode>();
            List<Behaviour> live = Live();
            foreach (Behaviour b in live)
                if (b.m_Live && !b.m_Started)
                {
                    b.m_Started = true;
                    Send(b, "Start");
                }
            foreach (Behaviour b in live)
                if (b.m_Live && b.m_Started)
                    Send(b, "Update");
            foreach (Coroutine c in s_Coroutines.ToArray())
                if (c.Ready(false))
                    c.Step();
            foreach (Invocation i in s_Invokes.ToArray())
                if (i.m_At <= Time.s_Time + 1e-5 && s_Invokes.Remove(i))
                    Send(i.m_Target, i.m_Method);
            Raise(Tick);
            // Physics steps once per frame here, after Update, coroutines, Invokes and Tick,
            // whereas Unity runs it on a fixed timestep before Update.
            Rigidbody2D.StepBodies();
            Collider2D.StepContacts();
            foreach (Coroutine c in s_Coroutines.ToArray())
                if (c.Ready(true))
                    c.Step();
            s_Coroutines.RemoveAll(c => c.m_Done);
            while (s_Doomed.Count > 0)
            {
                Object[] doomed = s_Doomed.ToArray();
                s_Doomed.Clear();
                foreach (Object o in doomed)
                    Object.DestroyNow(o);
            }
            s_All.RemoveAll(g => g.m_Destroyed);
            if (s_Scene >= 0)
            {
                int index = s_Scene;
                Clear();
                SceneLoader?.Invoke(index);
            }
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-4);
            for (int i = 0; i < frames; i++)
                Frame();
        }

        // Calls the most-derived method of that name (any access); a parameterless one accepts any arguments.
        public static bool Send(object target, string method, params object[] args)
        {
            if (target == null || (target is Object o && o.m_Destroyed))
                return false;
            args = args ?? new object[1];
            MethodInfo m = FindMethod(target.GetType(), method, args.Length);
            if (m == null)
                return false;
            try
            {
                m.Invoke(target, m.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return true;
        }

        public static void Broadcast(string method, params object[] args)
        {
            foreach (Behaviour b in Live())
                if (b.m_Live && b is MonoBehaviour)
                    Send(b, method, args);
        }

        public static IEnumerable<GameObject> Roots()
        {
            return s_All.Where(g => !g.m_Destroyed && g.transform.m_Parent is null).ToList();
        }

        public static void Clear()
        {
            // Objects are dropped without OnDisable or OnDestroy here, both of which Unity sends
            // when it unloads a scene.
            foreach (GameObject go in s_All.ToArray())
                if (!go.m_Destroyed)
                    go.Kill(false);
            s_All.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_Doomed.Clear();
            s_KeysPending.Clear();
            s_KeysDown.Clear();
            Collider2D.s_Overlaps.Clear();
            Time.Reset();
            PlayerPrefs.s_Path = null;
            QuitRequested = false;
            s_Scene = -1;
            Raise(Cleared);
        }

        public static void LoadScene(int index) { s_Scene = index; }
        public static void PressKey(KeyCode key) { s_KeysPending.Add(key); }
        public static void ApplicationQuit() { Broadcast("OnApplicationQuit"); }

        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (s_Methods.TryGetValue(key, out MethodInfo found))
                return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                MethodInfo bare = null;
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition)
                        continue;
                    int n = m.GetParameters().Length;
                    if (n == argCount)
                    {
                        found = m;
                        break;
                    }
                    if (n == 0)
                        bare = m;
                }
                found = found ?? bare;
            }
            return s_Methods[key] = found;
        }

        static List<Behaviour> Live()
        {
            var live = new List<Behaviour>();
            foreach (GameObject go in s_All)
                foreach (Component c in go.m_Components)
                    if (c.m_Live && c is Behaviour b)
                        live.Add(b);
            return live;
        }

        static void Raise(Action handlers)
        {
            if (handlers == null)
                return;
            foreach (Action a in handlers.GetInvocationList())
            {
                try
                {
                    a();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
