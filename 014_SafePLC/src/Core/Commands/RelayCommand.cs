/*
 * Holds either a parameterless action or an object-parameter action, together with a parameterless
 * guard, and exposes them as an ICommand with an optional key gesture. The constructor used
 * decides whether Execute passes its parameter on, and the guard never sees the parameter. Execute
 * blocks re-entry through IsExecuting, logs any exception instead of rethrowing it, and clears the
 * flag in finally.
 */
using System;
using System.Windows.Input;
using SafePLC.MVVM.ViewModel.Document.Base;
using System.Collections.Concurrent;
using SafePLC.Core.Utilities;

namespace SafePLC.Core.Commands
{
    class RelayCommand : IBaseCommand
    {
        Func<bool> canExecute = null;
        Action action = null;
        Action<object> actionWithParameter = null;

        public bool IsExecuting { get; private set; }

        public RelayCommand(Action action, Func<bool> canExecute)
        {
            this.action = action;
            this.canExecute = canExecute;
        }

        /// <summary>
        /// Sets only actionWithParameter, which Execute checks first; action stays null.
        /// </summary>
        public RelayCommand(Action<object> action, Func<bool> canExecute)
        {
            this.actionWithParameter = action;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;
        public void RaiseCanExecuteChanged()
        {
            if (this.CanExecuteChanged != null)
            {
                this.CanExecuteChanged(this, new EventArgs());
            }
        }

        public bool TryExecute(object parameter)
        {
            bool b = this.CanExecute(parameter);
            if (b)
            {
                this.Execute(parameter);
            }
            return b;
        }

        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            return this.canExecute();
        }

        public void Execute(object parameter)
        {
            if (this.IsExecuting)
                return;
            this.IsExecuting = true;
            try
            {
                if (this.actionWithParameter != null)
                    this.actionWithParameter(parameter);
                else
                    this.action();
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so TryExecute still returns true for a
                // run that threw.
                SafePlcApi.Current.Log.AddError("RelayCommand.Execute(" + ex.ToString() + ")", true, true, false);
            }
            finally
            {
                // Runs on both the normal and the exception path, so a throwing action does not
                // leave the command blocked.
                this.IsExecuting = false;
            }
        }
        #endregion

        public KeyGesture Gesture { get; set; }

        /// <summary>
        /// Creates a gesture without modifiers; each call replaces any earlier Gesture.
        /// </summary>
        public void AddGesture(Key key)
        {
            this.AddGesture(key, ModifierKeys.None);
        }

        public void AddGesture(Key key, ModifierKeys modifiers)
        {
            this.Gesture = new KeyGesture(key, modifiers);
        }
    }
}
