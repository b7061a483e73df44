/*
 * Unlocks a lockable view-model object once the user gives its correct password. OnActivate loops
 * on the password prompt, stores a validated password in Password and resets the object's
 * properties. OnExecute passes that password to UnLock and returns its result, and fails while
 * Password is null.
 */
using System.Windows;
using SafePLC.Core.Interfaces;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.Core.Commands
{
    internal class UnlockObjectVMCommand : UndoBaseCommand
    {
        #region properties

        private string Password { get; set; }

        #endregion

        #region constructors

        public UnlockObjectVMCommand()
            : base("IDS_Undo_Unlock_Object")
        {
        }

        #endregion

        #region overrides

        public override bool CanExecute(object parameter)
        {
            var obj = parameter as ILockableObjectVM;
            return obj != null && obj.IsSupportedLockingForInstance && base.CanExecute(parameter);
        }

        protected override bool OnActivate(object parameter)
        {
            if (!base.OnActivate(parameter))
            {
                return false;
            }
            var lockable = (ILockableObjectVM)parameter;
            // An object that is not locked ends activation at once.
            if (!lockable.IsLocked)
            {
                return false;
            }
            while (true)
            {
                // An empty or cancelled entry clears Password so a later OnExecute fails. A wrong
                // password shows a warning and the prompt repeats.
                var pass = SafePlcApi.Current.SimpleDialogProvider.ShowPasswordEditBox("IDS_Unlock", "IDS_Password", null, false, null);
                if (string.IsNullOrEmpty(pass))
                {
                    Password = null;
                    return false;
                }
                if (lockable.ValidatePassword(pass))
                {
                    Password = pass;
                    lockable.ResetProperties(); // discards RECENT password change
                    return true;
                }
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Incorrect_Password", "IDS_Unlock", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>Activation code.</summary>
        /// <param name="parameter">Object to activate with.</param>
        /// <returns>True if allowed to execute.</returns>
        protected override bool OnExecute(object parameter)
        {
            if (Password == null)
            {
                return false;
            }
            var obj = (ILockableObjectVM)parameter;
            // Whether the command counts as executed depends on the result of UnLock.
            return obj.UnLock(Password);
        }

        #endregion
    }
}
