// Stand-in for Prism (Prism.Commands): a command that runs a delegate while its predicate allows.
using System;
using System.Windows.Input;

namespace Prism.Commands
{
    public class DelegateCommand : ICommand
    {
        private readonly Action _executeMethod;
        private readonly Func<bool> _canExecuteMethod;

        public DelegateCommand(Action executeMethod) : this(executeMethod, () => true)
        {
        }

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
        {
            _executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            _canExecuteMethod = canExecuteMethod ?? throw new ArgumentNullException(nameof(canExecuteMethod));
        }

        public event EventHandler CanExecuteChanged;

        public void Execute() => _executeMethod();

        public bool CanExecute() => _canExecuteMethod();

        /// <summary>
        /// Invokes on the caller's thread; Prism posts to the captured synchronization context.
        /// </summary>
        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

        void ICommand.Execute(object parameter) => Execute();

        bool ICommand.CanExecute(object parameter) => CanExecute();
    }
}
