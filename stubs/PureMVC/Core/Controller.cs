// Stand-in for PureMVC's Controller: maps notification names to command types.
using System;
using System.Collections.Generic;
using PureMVC.Interfaces;
using PureMVC.Patterns;

namespace PureMVC.Core
{
    public class Controller
    {
        private View m_view;
        private Dictionary<string, Type> m_commandMap = new Dictionary<string, Type>();

        public Controller(View view)
        {
            m_view = view;
        }

        /// <summary>A new command of the registered type runs for each notification.</summary>
        public void ExecuteCommand(INotification notification)
        {
            Type commandType;
            if (m_commandMap.TryGetValue(notification.Name, out commandType))
            {
                ((ICommand)Activator.CreateInstance(commandType)).Execute(notification);
            }
        }

        /// <summary>Registering a name again replaces its command type.</summary>
        public void RegisterCommand(string notificationName, Type commandType)
        {
            if (!m_commandMap.ContainsKey(notificationName))
            {
                m_view.RegisterObserver(notificationName, new Observer(ExecuteCommand, this));
            }
            m_commandMap[notificationName] = commandType;
        }

        public void RemoveCommand(string notificationName)
        {
            if (m_commandMap.Remove(notificationName))
            {
                m_view.RemoveObserver(notificationName, this);
            }
        }
    }
}
