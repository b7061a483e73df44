/*
 * Locks a user library object with a password. A fresh model instance is built from the library
 * entry, and the user is asked for a password until it meets the minimum length or the answer is
 * empty. The locked instance is then exported back to the library. Only after a successful export
 * is the library entry itself marked locked and are the view models showing it refreshed.
 */
using System;
using System.Linq;
using SafePLC.MVVM.Model;
using System.Windows;
using SafePLC.MVVM.ViewModel;

namespace SafePLC.Core.Commands
{
    /// <summary>
    /// Command for locking library object
    /// </summary>
	internal class LockLibraryStoredObjectCommand : BaseCommand
	{
        /// <summary>
        /// Check the argument if it can be used for execute.
        /// </summary>
        /// <param name="parameter">argument</param>
        /// <returns>Success.</returns>
		public override bool CanExecute(object parameter)
		{
            if (parameter == null)
                return false;
            var clickedObject = (LibraryStoredObject)parameter;
            return clickedObject.IsUserObject && !clickedObject.IsLocked && base.CanExecute(parameter);
		}
        /// <summary>
        /// Execute command
        /// </summary>
        /// <param name="parameter">argument</param>
        /// <returns>command success</returns>
		protected override bool OnExecute(object parameter)
		{
            var libStoredObj = (LibraryStoredObject)parameter;   
            // Locking works on a new model instance, not on the library entry. Objects that cannot
            // be locked or are already locked end the command with false.
            var storedObj = libStoredObj.CreateModelInstance();
            if (storedObj == null)
                return false;
            var lockableObj = storedObj as ILockableObjectM;
            if (lockableObj == null)
                return false;
            if (lockableObj.IsLocked())
                return false;

            string pass = null;
            string actualUser = MainVM.CurrentUser != null ? MainVM.CurrentUser.Name : null;
		    bool isPasswordStrongEnough;
		    var isGroup = lockableObj is LogicalGroupM;
		    while (true)
		    {
                pass = SafePlcApi.Current.SimpleDialogProvider.ShowPasswordEditBox("IDS_Lock", "IDS_Password", null, true, isGroup, out isPasswordStrongEnough);
		        // An empty or null answer ends the command without locking anything.
		        if (string.IsNullOrEmpty(pass))
		            return false;
		        if (pass.Length >= Constants.MinimumLengthOfPassword)
		        {
		            // Groups use their own overload, which also stores the strength flag reported
		            // by the dialog.
		            if (isGroup)
		                ((LogicalGroupM) lockableObj).SetPassword(pass, actualUser, isPasswordStrongEnough);
		            else
		                lockableObj.SetPassword(pass, actualUser);
		            break;
		        }
		        // A too-short password shows a warning, and the loop asks again.
		        SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(LocalizationMgr.GetStringFormat("IDS_Short_Password", Constants.MinimumLengthOfPassword), "IDS_Lock", MessageBoxButton.OK, MessageBoxImage.Warning);
		    }

		    Type objType;
		    var exported = storedObj.ExportToLibrary(out objType, true);
		    if (exported)
		    {
		        libStoredObj.SetLockUnlockOnDeserializedObj(true, pass, actualUser);
		        foreach (var obj in MainVM.DocVM.Library.GetAllLibraryObjectsVMs(SchemeTypeM.NotDefined, false).Where(obj => ReferenceEquals(obj.LibObject, libStoredObj)))
		            obj.RefreshIsLocked();
		    }
		    return exported;
		}
	}
}
