/*
 * Wraps a document action and its guard as an ICommand that acts only on an IDocumentVM parameter.
 * Both CanExecute and Execute cast the parameter. With any other type, CanExecute returns false
 * and Execute does nothing. IsExecuting blocks a second run while the action is running.
 * TryExecute combines the check and the run and returns whether the command ran.
 */
using System;
using System.Windows.Input;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.Core.Interfaces;

namespace SafePLC.Core.Commands
{
    class MufCommand : IBaseCommand
    {
        private Func<IDocumentVM, bool> canExecute;
        private Action<IDocumentVM> action;

        public bool IsExecuting { get; private set; }

        public KeyGesture Gesture { get; set; }

        /// <summary>
        /// Both delegates are required, and null for either throws ArgumentNullException.
        /// CanExecute and Execute therefore call them without null checks.
        /// </summary>
        public MufCommand(Action<IDocumentVM> action, Func<IDocumentVM, bool> canExecute)
        {
            if (action == null)
                throw new ArgumentNullException("action");

            if (canExecute == null)
                throw new ArgumentNullException("canExecute");

            this.action = action;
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
            // A running command reports false, so a call made from inside the action cannot start
            // the command again.
            if (this.IsExecuting)
                return false;

            IDocumentVM document = parameter as IDocumentVM;
            if (document == null)
                return false;

            return this.canExecute(document);
        }

        public void Execute(object parameter)
        {
            if (this.IsExecuting)
                return;
            this.IsExecuting = true;
            IDocumentVM document = parameter as IDocumentVM;
            if (document != null)
                this.action(document);
            this.IsExecuting = false;
        }

        #endregion
    }
}
