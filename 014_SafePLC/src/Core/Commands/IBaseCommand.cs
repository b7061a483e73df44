/*
 * Extends ICommand with a checked execute, a running flag, change notification and an optional key
 * gesture.
 */
using System.Windows.Input;

namespace SafePLC.Core.Commands
{
    public interface IBaseCommand : ICommand
    {
        bool TryExecute(object parameter = null);
        bool IsExecuting { get; }
        void RaiseCanExecuteChanged();
        KeyGesture Gesture { get; }
    }
}
