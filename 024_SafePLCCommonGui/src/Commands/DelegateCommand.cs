/*
 * Wraps delegates as an ICommand, and each shorter constructor chains into the full one:
 * parameterless delegates ignore the command parameter, and where no canExecute is given, one that
 * always returns true is used.
 */
using System;
using System.Windows.Input;

namespace SafePLC.Common.Gui.Commands
{
    public class DelegateCommand : ICommand
    {
        private readonly Func<object, bool> _canExecute;
        private readonly Action<object> _execute;

        public DelegateCommand(Action execute)
            : this(x => true, x => execute())
        {
        }

        public DelegateCommand(Action<object> execute)
            : this(x => true, execute)
        {
        }

        public DelegateCommand(Func<bool> canExecute, Action execute)
            : this(x => canExecute(), x => execute())
        {
        }

        /// <summary>
        /// Starting with an empty handler lets RaiseCanExecuteChanged invoke the event without a
        /// null check; the event is raised only when RaiseCanExecuteChanged is called.
        /// </summary>
        public event EventHandler CanExecuteChanged = (d, e) => { };

        public DelegateCommand(Func<object, bool> canExecute, Action<object> execute)
        {
            _canExecute = canExecute;
            _execute = execute;
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged(this, EventArgs.Empty);
        }
    }
}
