/*
 * Locks and hides a user library object stored on disk. A model instance is created from the
 * stored object, protected with a password of at least Constants.MinimumLengthOfPassword
 * characters plus the current user's name, hidden, and exported back to the library. On success,
 * the stored object and every library view model pointing to it are updated to the locked, hidden
 * state.
 */
using SafePLC.MVVM.Model;
using System;
using SafePLCBase.Core;
using System.Collections.Generic;
using System.IO.Compression;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Library;
using SafePLC.MVVM.ViewModel;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.ViewModel.Document.Base;
using System.Windows;
using System.Linq;
using SafePLC.Core.Interfaces;
using System.Windows.Controls;
namespace SafePLC.Core.Commands
{
    internal class LockHideLibraryStoredObjectCommand : BaseCommand
    {
        /// <summary>
        /// Enabled only for unlocked user objects, and only when the base check also passes.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            if (parameter == null)
            {
                return false;
            }
            LibraryStoredObject libStoredObject = (LibraryStoredObject)parameter;
            return libStoredObject.IsUserObject && !libStoredObject.IsLocked && base.CanExecute(parameter);
        }

        protected override bool OnExecute(object parameter)
        {
            var libStoredObject = (LibraryStoredObject)parameter;
            var libExportableObj = libStoredObject.CreateModelInstance();
            if (libExportableObj == null)
            {
                return false;
            }
            var lockable = libExportableObj as ILockableObjectM;
            if (lockable == null)
            {
                return false;
            }
            // An already locked model also ends the command, before any password prompt.
            if (lockable.IsLocked())
            {
                return false;
            }
            string password = null;
            // Without a current user, the lock is recorded with a null user name.
            string userName = MainVM.CurrentUser != null ? MainVM.CurrentUser.Name : null;
            // Loops until a long enough password is entered, and an empty or cancelled entry ends
            // the command with false. If the minimum were 8, a 5-character password would show
            // IDS_Short_Password and prompt again.
            while (true)
            { 
                password = SafePlcApi.Current.SimpleDialogProvider.ShowPasswordEditBox("IDS_Lock", "IDS_Password", null, true);
                if (string.IsNullOrEmpty(password))
                {
                    return false;
                }

                if (password.Length >= Constants.MinimumLengthOfPassword)
                {
                    break;
                }

                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(
                    LocalizationMgr.GetStringFormat("IDS_Short_Password", Constants.MinimumLengthOfPassword),
                    "IDS_Lock",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
            }
            lockable.SetPassword(password, userName);
            lockable.SetHide(true);
            Type type;
            // The stored object and the view models are updated only when the export succeeds; the
            // export result becomes the command result.
            bool result = libExportableObj.ExportToLibrary(out type, true);
            if (result)
            {
                libStoredObject.SetLockUnlockOnDeserializedObj(true, password, userName);
                libStoredObject.setHide(true);
                // Matches view models by reference to this stored object across all scheme types,
                // so every place it appears refreshes its lock display.
                IEnumerable<LibraryObjectVM> libObjs = MainVM.DocVM.Library.GetAllLibraryObjectsVMs(SchemeTypeM.NotDefined, false, false).Where(obj => obj.LibObject == libStoredObject);
                foreach (LibraryObjectVM libVM in libObjs)
                {
                    libVM.RefreshIsLocked();
                }
            }
            return result;
        }
    }
}
