using System;
using System.Windows.Input;

namespace SafePLCBase.Core.RelayCommands
{
    /// <summary>
    /// Command that forwards Execute and CanExecute to delegates; without a canExecute delegate the
    /// command is always enabled. WPF requeries CanExecute through the CommandManager.
    /// </summary>
    public class SafePlcRelayCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public SafePlcRelayCommand(Action execute)
            : this(execute, null)
        {
        }

        public SafePlcRelayCommand(Action execute, Func<bool> canExecute)
        {
            if (execute == null)
                throw new ArgumentNullException(nameof(execute));
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute();
        }

        public void Execute(object parameter)
        {
            _execute();
        }
    }

    /// <summary>
    /// Always enabled command whose delegate takes the command parameter, cast to T.
    /// </summary>
    public class SafePlcRelayCommand<T> : ICommand
    {
        private readonly Action<T> _execute;

        public SafePlcRelayCommand(Action<T> execute)
        {
            if (execute == null)
                throw new ArgumentNullException(nameof(execute));
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _execute((T)parameter);
        }
    }
}
