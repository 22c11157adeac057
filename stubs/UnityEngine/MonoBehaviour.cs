// Stand-in for UnityEngine.MonoBehaviour: the script life cycle, coroutines and Invoke by method name.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_Started;
        internal bool m_IsOn;

        /// <summary>Runs Awake the first time the object is active, then OnEnable/OnDisable as the script turns on or off.</summary>
        internal void Refresh()
        {
            if (m_Destroyed)
            {
                return;
            }
            if (!m_Awoken && m_GameObject.activeInHierarchy)
            {
                m_Awoken = true;
                EngineLoop.s_Behaviours.Add(this);
                EngineLoop.Call(this, "Awake");
            }
            bool live = m_GameObject.activeInHierarchy;
            bool on = live && m_Enabled && m_Awoken && !m_Destroyed;
            if (on != m_IsOn)
            {
                m_IsOn = on;
                EngineLoop.Call(this, on ? "OnEnable" : "OnDisable");
            }
            if (!live)
            {
                StopAllCoroutines();
            }
        }

        /// <summary>Starts a coroutine and runs it to its first yield at once.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(this, routine);
            EngineLoop.s_Coroutines.Add(coroutine);
            coroutine.Step();
            // Like Unity, a coroutine that ends in its first run gives null.
            return coroutine.m_Done ? null : coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.m_Done = true;
            }
        }

        public void StopAllCoroutines()
        {
            EngineLoop.s_Coroutines.ForEach(c => c.m_Done |= c.m_Owner == this);
        }

        public void Invoke(string methodName, float time)
        {
            EngineLoop.s_Invokes.Add(new EngineLoop.Invocation { m_Owner = this, m_Method = methodName, m_Time = Time.time + time });
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            EngineLoop.s_Invokes.Add(new EngineLoop.Invocation { m_Owner = this, m_Method = methodName, m_Time = Time.time + time, m_Rate = repeatRate });
        }

        public void CancelInvoke()
        {
            EngineLoop.s_Invokes.ForEach(i => i.m_Cancelled |= i.m_Owner == this);
        }

        public void CancelInvoke(string methodName)
        {
            EngineLoop.s_Invokes.ForEach(i => i.m_Cancelled |= i.m_Owner == this && i.m_Method == methodName);
        }
    }
}
