/*
 * Locks a lockable view-model object with a password the user enters and records the current
 * user's name with it. OnActivate prompts until a password of at least
 * Constants.MinimumLengthOfPassword characters is given or the user cancels, and keeps the
 * accepted password in Password. OnExecute locks with that password and does nothing while
 * Password is null.
 */
using System.Windows;
using SafePLC.Core.Interfaces;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.Core.Commands
{
    internal class LockObjectVMCommand : UndoBaseCommand
    {
        #region properties

        /// <summary>
        /// Carries the accepted password from OnActivate to OnExecute. A null value means no valid
        /// password was entered.
        /// </summary>
        private string Password { get; set; }

        #endregion

        #region constructors

        public LockObjectVMCommand()
            : base("IDS_Undo_Lock_Object")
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
            // An object that is already locked ends activation at once.
            if (lockable.IsLocked)
            {
                return false;
            }
            while (true)
            {
                // Prefills the dialog with the object's old password and passes its property
                // dictionary. An empty or cancelled entry clears Password, so a later OnExecute
                // fails.
                var pass = SafePlcApi.Current.SimpleDialogProvider.ShowPasswordEditBox("IDS_Lock", "IDS_Password", lockable.OldPassword, true, lockable.GetDictionaryOfProperties());
                if (string.IsNullOrEmpty(pass))
                {
                    Password = null;
                    return false;
                }
                // A password exactly at the minimum length is accepted. A shorter one shows a
                // warning that includes the required length, and the prompt repeats.
                if (pass.Length >= Constants.MinimumLengthOfPassword)
                {
                    Password = pass;
                    lockable.AddProperties(lockable.GetDictionaryOfProperties()); // adds the password column to the property grid
                    return true;
                }
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(LocalizationMgr.GetStringFormat("IDS_Short_Password", Constants.MinimumLengthOfPassword), "IDS_Lock", MessageBoxButton.OK, MessageBoxImage.Exclamation);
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
            // The lock still goes ahead with a null user name when no user is logged in.
            var curUserName = MainVM.CurrentUser != null ? MainVM.CurrentUser.Name : null;
            obj.Lock(Password, curUserName);
            return true;
        }

        #endregion
    }
}
