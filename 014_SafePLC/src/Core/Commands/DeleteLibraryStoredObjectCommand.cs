/*
 * Deletes a user-created library object from disk after the user confirms, and first asks for the
 * object's password when it is locked. OnActivate does all the prompting: a Yes/No confirmation,
 * then, for locked objects, a password loop checked against a model instance built from the stored
 * data. OnExecute removes the directory that holds the object's file and tells the library view
 * model that the object is gone.
 */
using System;
using System.IO;
using System.Windows;
using SafePLC.Core.Interfaces;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Library;

namespace SafePLC.Core.Commands
{
    internal class DeleteLibraryStoredObjectCommand : BaseCommand
    {
        #region overrides

        public override bool CanExecute(object parameter)
        {
            // A non-null parameter of any other type makes the cast throw, and built-in (non-user)
            // library objects are never offered for deletion.
            return parameter != null && ((LibraryStoredObject)parameter).IsUserObject && base.CanExecute(parameter);
        }

        /// <summary> Command activate. </summary>
        /// <param name="parameter">Object tag.</param>
        /// <returns>True if command got executed.</returns>
        protected override bool OnActivate(object parameter)
        {
            if (!base.OnActivate(parameter))
            {
                return false;
            }
           var libStoredObject = (LibraryStoredObject)parameter;
            var stringConfirmation = LocalizationMgr.GetString("IDS_Sure_About_Delete") + "\n\n" + libStoredObject.DisplayName;
            if (SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(stringConfirmation, "IDS_Delete", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) != MessageBoxResult.Yes)
            {
                return false;
            }
            // The password check runs on a model built from the stored object. If no model, or no
            // ILockableObjectM, can be obtained, deletion is refused rather than allowed.
            if (libStoredObject.IsLocked)
            {
                var objModel = libStoredObject.CreateModelInstance();
                if (objModel == null)
                {
                    return false;
                }
                var objM = objModel as ILockableObjectM;
                if (objM == null)
                {
                    return false;
                }
                // the only thing left would be to get validated
                while (true)
                {
                    string pass = SafePlcApi.Current.SimpleDialogProvider.ShowPasswordEditBox("IDS_Delete", "IDS_Password", null, false, null);
                    if (string.IsNullOrEmpty(pass))
                    {
                        return false;
                    }

                    if (objM.ValidatePassword(pass))
                    {
                        return true;
                    }

                    SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Incorrect_Password", "IDS_Delete", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
            return true;
        }

        /// <summary>Activation code.</summary>
        /// <param name="parameter">Object to activate with.</param>
        /// <returns>True if allowed to execute.</returns>
        protected override bool OnExecute(object parameter)
        {
           var libStoredObject = (LibraryStoredObject)parameter;
            var libDir = Path.GetDirectoryName(libStoredObject.Path);
            if (libDir == null || !Directory.Exists(libDir))
            {
                return false;
            }
            // PERFORM REMOVAL
            try
            {
                Directory.Delete(libDir, true); // BAD Directory.Delete(libDir, false) leaves an empty directory behind!
            }
            catch (Exception ex)
            {
                // On any delete failure the message is shown and the library view model is not
                // notified, so the entry stays listed.
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(ex.Message, "IDS_Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            MainVM.DocVM.Library.OnLibraryObjectDeleted(libStoredObject);
            return true;
        }

        #endregion
    }
}
