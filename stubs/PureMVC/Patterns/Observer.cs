// Stand-in for PureMVC's Observer: the method a notification is handed to, and whose it is.
using System;
using PureMVC.Interfaces;

namespace PureMVC.Patterns
{
    public class Observer
    {
        public Observer(Action<INotification> notifyMethod, object notifyContext)
        {
            NotifyMethod = notifyMethod;
            NotifyContext = notifyContext;
        }

        public Action<INotification> NotifyMethod { get; private set; }

        /// <summary>The owner, by which the observer is removed.</summary>
        public object NotifyContext { get; private set; }
    }
}
