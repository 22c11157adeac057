// Stand-in for PureMVC's Facade: each instance (one per subclass, e.g. the game's AppFacade) owns its
// View (observers, mediators) and Controller (commands).
using System;
using PureMVC.Core;
using PureMVC.Interfaces;

namespace PureMVC.Patterns
{
    public class Facade
    {
        protected View m_view = new View();
        protected Controller m_controller;

        protected Facade()
        {
            m_controller = new Controller(m_view);
        }

        public void RegisterCommand(string notificationName, Type commandType)
        {
            m_controller.RegisterCommand(notificationName, commandType);
        }

        public void RemoveCommand(string notificationName)
        {
            m_controller.RemoveCommand(notificationName);
        }

        public void RegisterMediator(IMediator mediator)
        {
            m_view.RegisterMediator(mediator);
        }

        public IMediator RetrieveMediator(string mediatorName)
        {
            return m_view.RetrieveMediator(mediatorName);
        }

        public IMediator RemoveMediator(string mediatorName)
        {
            return m_view.RemoveMediator(mediatorName);
        }

        /// <summary>Hands a new notification to every observer of its name: commands and mediators.</summary>
        public void SendNotification(string notificationName, object body = null, string type = null)
        {
            // Printed, so a run shows the notifications that the lost Lua screens handled.
            System.Console.WriteLine("[notification] " + notificationName + (body == null ? "" : " " + body));
            m_view.NotifyObservers(new Notification(notificationName, body, type));
        }
    }
}
