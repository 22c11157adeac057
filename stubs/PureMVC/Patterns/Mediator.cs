// Stand-in for PureMVC's Mediator: subclasses list their interests and handle those notifications.
using PureMVC.Interfaces;

namespace PureMVC.Patterns
{
    /// <summary>
    /// Unlike PureMVC's Mediator, this does not extend Notifier, so it has no SendNotification.
    /// </summary>
    public class Mediator : IMediator
    {
        public const string NAME = "Mediator";

        public Mediator(string mediatorName = NAME, object viewComponent = null)
        {
            MediatorName = mediatorName;
            ViewComponent = viewComponent;
        }

        public string MediatorName { get; protected set; }
        public object ViewComponent { get; set; }

        public virtual string[] ListNotificationInterests()
        {
            return new string[0];
        }

        public virtual void HandleNotification(INotification notification)
        {
        }

        public virtual void OnRegister()
        {
        }

        public virtual void OnRemove()
        {
        }
    }
}
