// Stand-in for PureMVC's View: the observers of each notification name, and the mediators.
using System.Collections.Generic;
using PureMVC.Interfaces;
using PureMVC.Patterns;

namespace PureMVC.Core
{
    /// <summary>
    /// PureMVC's View is a singleton, while this class is made with new, so each instance keeps its
    /// own maps.
    /// </summary>
    public class View
    {
        private Dictionary<string, List<Observer>> m_observerMap = new Dictionary<string, List<Observer>>();
        private Dictionary<string, IMediator> m_mediatorMap = new Dictionary<string, IMediator>();

        public void RegisterObserver(string notificationName, Observer observer)
        {
            List<Observer> observers;
            if (!m_observerMap.TryGetValue(notificationName, out observers))
            {
                observers = new List<Observer>();
                m_observerMap[notificationName] = observers;
            }
            observers.Add(observer);
        }

        /// <summary>
        /// Observers run in the order they registered. A copy is walked, so observers added or removed
        /// meanwhile take effect from the next notification.
        /// </summary>
        public void NotifyObservers(INotification notification)
        {
            List<Observer> observers;
            if (m_observerMap.TryGetValue(notification.Name, out observers))
            {
                foreach (Observer observer in observers.ToArray())
                {
                    observer.NotifyMethod(notification);
                }
            }
        }

        public void RemoveObserver(string notificationName, object notifyContext)
        {
            List<Observer> observers;
            if (m_observerMap.TryGetValue(notificationName, out observers))
            {
                // Removes every observer with this context, where PureMVC removes only the first
                // match; the two differ only when one context registered twice for a name.
                observers.RemoveAll(observer => observer.NotifyContext == notifyContext);
                if (observers.Count == 0)
                {
                    m_observerMap.Remove(notificationName);
                }
            }
        }

        /// <summary>A name already registered is kept as it is; the new mediator is ignored.</summary>
        public void RegisterMediator(IMediator mediator)
        {
            if (m_mediatorMap.ContainsKey(mediator.MediatorName))
            {
                return;
            }
            m_mediatorMap[mediator.MediatorName] = mediator;
            foreach (string notificationName in mediator.ListNotificationInterests())
            {
                RegisterObserver(notificationName, new Observer(mediator.HandleNotification, mediator));
            }
            mediator.OnRegister();
        }

        public IMediator RetrieveMediator(string mediatorName)
        {
            IMediator mediator;
            m_mediatorMap.TryGetValue(mediatorName, out mediator);
            return mediator;
        }

        public IMediator RemoveMediator(string mediatorName)
        {
            IMediator mediator;
            if (!m_mediatorMap.TryGetValue(mediatorName, out mediator))
            {
                return null;
            }
            foreach (string notificationName in mediator.ListNotificationInterests())
            {
                RemoveObserver(notificationName, mediator);
            }
            m_mediatorMap.Remove(mediatorName);
            mediator.OnRemove();
            return mediator;
        }
    }
}
