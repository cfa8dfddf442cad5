// Stand-in for UnityEngine (the Unity engine): MonoBehaviour, base of the scripts (coroutines, Invoke). Messages are found by reflection.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine) { return Coroutine.Start(this, routine); }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = Host.FindMethod(GetType(), methodName, 0);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return StartCoroutine((IEnumerator)m.Invoke(this, null));
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in m_Coroutines.ToArray())
                if (c.m_Root == routine)
                    c.Finish();
        }

        public void StopCoroutine(Coroutine routine) { routine?.Finish(); }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in m_Coroutines.ToArray())
                c.Finish();
        }

        /// <summary>
        /// A method that cannot be found is passed over silently here, while Unity logs an error
        /// for it.
        /// </summary>
        public void Invoke(string methodName, float time) { Host.s_Invokes.Add(new Host.Invocation(this, methodName, Time.s_Time + time)); }
    }
}
