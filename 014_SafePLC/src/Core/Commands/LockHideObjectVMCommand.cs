/*
 * Undoable command that locks and hides a view model object implementing ILockableObjectVM.
 * OnActivate asks for a password, pre-filled with the object's OldPassword and repeated until it
 * reaches the minimum length, and keeps it in Password. OnExecute then locks the object with that
 * password and the current user's name and hides it.
 */
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.MVVM.Model;
using System.IO.Compression;
using SafePLCBase.Core;
using System.Windows;
using System.Windows.Threading;
using SafePLC.MVVM.ViewModel;
using SafePLC.Core.Utilities;
using System.Windows.Xps.Packaging;
using System.Windows.Xps;
using System.Printing;
namespace SafePLC.Core.Commands
{
    internal class LockHideObjectVMCommand : UndoBaseCommand
    {
        public LockHideObjectVMCommand() : base("IDS_Undo_Lock_Object")
        {

        }

        /// <summary>
        /// Carries the accepted password from OnActivate to OnExecute; it is null after a cancelled
        /// prompt.
        /// </summary>
        private string Password { get; set; }


        #region BaseCommand

        public override bool CanExecute(object parameter)
        {
            var lockableObject = parameter as ILockableObjectVM;
            // Only objects that support locking on this instance qualify.
            return lockableObject != null && lockableObject.IsSupportedLockingForInstance && base.CanExecute(parameter);
        }

        protected override bool OnActivate(object parameter)
        {
            if (!base.OnActivate(parameter))
            {
                return false;
            }

            var lockObj = (ILockableObjectVM)parameter;
            // Already locked objects end activation with false before any prompt.
            if (lockObj.IsLocked)
            {
                return false;
            }

            while (true)
            {
                var password = SafePlcApi.Current.SimpleDialogProvider.ShowPasswordEditBox("IDS_Lock", "IDS_Password", lockObj.OldPassword, true);
                if (string.IsNullOrEmpty(password))
                {
                    Password = null;
                    return false;
                }

                // If the minimum were 6, "abc" would be rejected with a warning and the prompt
                // shown again.
                if (password.Length >= Constants.MinimumLengthOfPassword)
                {
                    Password = password;
                    return true;
                }

                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(
                    LocalizationMgr.GetStringFormat("IDS_Short_Password", Constants.MinimumLengthOfPassword),
                    "IDS_Lock",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
            }
        }

        protected override bool OnExecute(object parameter)
        {
            // A null Password means no password was accepted, so nothing is locked.
            if (Password == null)
            {
                return false;
            }
            var lockObj = (ILockableObjectVM)parameter;
            string userName = MainVM.CurrentUser != null ? MainVM.CurrentUser.Name : null;
            lockObj.Lock(Password, userName);
            lockObj.setHide(true);
            return true;
        }

        #endregion BaseCommand

    }
}
