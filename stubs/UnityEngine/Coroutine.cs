// Stand-in for UnityEngine.Coroutine: a running coroutine, stepped by the frame loop.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal bool m_Done;
        private readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        private object m_Wait;
        private int m_Tick;
        private int m_Frame;
        private float m_ResumeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Stack.Push(routine);
        }

        /// <summary>Whether what it waits for has come, after the Updates or at the end of the frame.</summary>
        internal bool Ready(bool endOfFrame)
        {
            if (m_Tick == EngineLoop.s_Tick)
            {
                return false;
            }
            if (m_Wait is Coroutine inner)
            {
                return inner.m_Done;
            }
            if (m_Wait is WaitForEndOfFrame)
            {
                return endOfFrame;
            }
            if (endOfFrame || Time.frameCount <= m_Frame)
            {
                return false;
            }
            if (m_Wait is AsyncOperation operation)
            {
                return operation.isDone;
            }
            // Any other yielded object resumes on the next frame after the Updates; Unity resumes
            // a WaitForFixedUpdate after the fixed update step instead.
            return !(m_Wait is WaitForSeconds) || Time.time >= m_ResumeTime;
        }

        /// <summary>A coroutine that yielded this one goes on as soon as this one ends.</summary>
        private void ResumeWaiters()
        {
            foreach (Coroutine waiter in EngineLoop.s_Coroutines.ToArray())
            {
                if (waiter.m_Wait == this && !waiter.m_Done)
                {
                    waiter.Step();
                }
            }
        }

        /// <summary>Runs the coroutine to its next yield; a nested IEnumerator runs inside it.</summary>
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
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                    m_Done = true;
                    return;
                }
                if (m_Done)
                {
                    return;
                }
                if (!more)
                {
                    m_Stack.Pop();
                    if (m_Stack.Count == 0)
                    {
                        m_Done = true;
                        ResumeWaiters();
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    m_Stack.Push(nested);
                    continue;
                }
                if (current is Coroutine inner && inner.m_Done)
                {
                    continue;
                }
                m_Wait = current;
                m_Tick = EngineLoop.s_Tick;
                m_Frame = Time.frameCount;
                m_ResumeTime = Time.time + (current is WaitForSeconds wait ? wait.m_Seconds : 0f);
                return;
            }
        }
    }
}
