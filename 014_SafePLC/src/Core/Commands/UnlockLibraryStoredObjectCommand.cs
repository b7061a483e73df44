/*
 * Removes the lock from a user-created library object once its password is confirmed, and rewrites
 * the library entry. A model instance is built from the stored object. After a valid password, the
 * model's password and properties are reset and the model is exported back to the library. On
 * success, the stored object and every library view model that points at it are marked unlocked.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using SafePLC.Core.Interfaces;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Library;

namespace SafePLC.Core.Commands
{
    internal class UnlockLibraryStoredObjectCommand : BaseCommand
    {
        #region overrides

        public override bool CanExecute(object parameter)
        {
            if (parameter == null)
            {
                return false;
            }
            // A non-null parameter of another type makes this cast throw.
            var obj = (LibraryStoredObject)parameter;
            return obj.IsUserObject && obj.IsLocked && base.CanExecute(parameter);
        }

        /// <summary>Activation code.</summary>
        /// <param name="parameter">Object to activate with.</param>
        /// <returns>True if allowed to execute.</returns>
        protected override bool OnExecute(object parameter)
        {
           var libStoredObject = (LibraryStoredObject)parameter;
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
            // The lock state is checked again on the built model. If the model is not locked, the
            // command does nothing.
            if (!objM.IsLocked())
            {
                return false;
            }
            // FIRST: Unlock process
            while (true)
            {
                var pass = SafePlcApi.Current.SimpleDialogProvider.ShowPasswordEditBox("IDS_Unlock", "IDS_Password", null, false, null);
                if (string.IsNullOrEmpty(pass))
                {
                    return false;
                }

                if (objM.ValidatePassword(pass))
                {
                    objM.ResetPassword();
                    objM.ResetProperties(); 
                    break;
                }
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Incorrect_Password", "IDS_Unlock", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            // SECOND: Unlock it
            Type serializedType;
            // Writes the now-unlocked model back to the library. If this fails, the stored object
            // and its view models keep their locked state, even though the in-memory model was
            // already reset.
            var success = objModel.ExportToLibrary(out serializedType, true);
            if (success)
            {
                libStoredObject.SetLockUnlockOnDeserializedObj(false, null, null);
                // REFRESH: adjust also existing instances of library objects
                foreach (var obj in MainVM.DocVM.Library.GetAllLibraryObjectsVMs(SchemeTypeM.NotDefined).Where(obj => obj.LibObject == libStoredObject))
                {
                    obj.RefreshIsLocked();
                }
            }
            return success;
        }

        #endregion
       
    }
}
