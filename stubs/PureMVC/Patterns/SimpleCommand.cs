// Stand-in for PureMVC's SimpleCommand: subclasses override Execute.
using PureMVC.Interfaces;

namespace PureMVC.Patterns
{
    public class SimpleCommand : ICommand
    {
        public virtual void Execute(INotification notification)
        {
        }
    }
}
