// Stand-in for PureMVC's IMediator: a named listener registered with the facade.
namespace PureMVC.Interfaces
{
    public interface IMediator
    {
        string MediatorName { get; }
        string[] ListNotificationInterests();
        void HandleNotification(INotification notification);
        void OnRegister();
        void OnRemove();
    }
}
