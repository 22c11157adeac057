// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent listener lists.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private readonly List<UnityAction> m_Listeners = new List<UnityAction>();

        /// <summary>
        /// Unity's UnityEvent also has RemoveListener and RemoveAllListeners, but this stub can
        /// only add listeners.
        /// </summary>
        public void AddListener(UnityAction call) { m_Listeners.Add(call); }

        public void Invoke()
        {
            foreach (UnityAction call in m_Listeners.ToArray())
            {
                call();
            }
        }
    }

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> m_Listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { m_Listeners.Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in m_Listeners.ToArray())
            {
                call(arg0);
            }
        }
    }
}
