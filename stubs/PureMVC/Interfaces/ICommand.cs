// Stand-in for PureMVC's ICommand: the work run for a notification the command is registered to.
namespace PureMVC.Interfaces
{
    public interface ICommand
    {
        void Execute(INotification notification);
    }
}
