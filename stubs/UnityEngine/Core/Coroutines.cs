// Stand-in for UnityEngine (the Unity engine): coroutines and their yield instructions, stepped by Host.Frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Root;
        object m_Wait;
        double m_Until;
        int m_Frame;
        internal bool m_Done;

        Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Root = routine;
            m_Stack.Push(routine);
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
                throw new NullReferenceException("routine is null");
            if (owner.m_Destroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(owner, routine);
            owner.m_Coroutines.Add(c);
            Host.s_Coroutines.Add(c);
            c.Step();
            return c;
        }

        internal bool Ready(bool endOfFrame)
        {
            if (m_Done)
                return false;
            if (m_Wait is WaitForEndOfFrame)
                return endOfFrame;
            if (endOfFrame)
                return false;
            // Uses the frame's time alone, so a zero-second wait yielded during Start or Update
            // resumes in that same frame; Unity waits at least until the next frame.
            if (m_Wait is WaitForSeconds)
                return Time.s_Time + 1e-5 >= m_Until;
            if (m_Wait is Coroutine c)
                return c.m_Done;
            if (m_Wait is CustomYieldInstruction y)
                return !y.keepWaiting;
            return m_Frame < Time.frameCount;
        }

        // Runs to the next yield; a yielded IEnumerator runs nested, an exception ends this coroutine only.
        internal void Step()
        {
            while (!m_Done)
            {
                IEnumerator top = m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish();
                    return;
                }
                if (m_Done)
                    return;
                if (!more)
                {
                    m_Stack.Pop();
                    if (m_Stack.Count == 0)
                        Finish();
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction))
                {
                    m_Stack.Push(nested);
                    continue;
                }
                m_Wait = y;
                m_Frame = Time.frameCount;
                if (y is WaitForSeconds w)
                    m_Until = Time.s_Time + w.m_Seconds;
                return;
            }
        }

        internal void Finish()
        {
            m_Done = true;
            m_Owner.m_Coroutines.Remove(this);
        }
    }
}
