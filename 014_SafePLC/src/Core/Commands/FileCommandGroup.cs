/*
 * Defines the command objects for document, edit and file actions. Most are exported through MEF
 * under a string name as non-shared IBaseCommand parts. Each command answers CanExecute from its
 * base check plus its own conditions, and does its work in OnExecute. Several of them screen the
 * request first in OnActivate, where a password is validated or the user confirms a deletion.
 * Commands that write files override ShowFileDialog to return the chosen path, or null on cancel.
 * IODocumentCommand adds a step after execution that marks the document clean, stores its path and
 * moves that path to the front of the recent-files list kept in the settings file.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;

using SafePLC;
using SafePLC.Core.Interfaces;
using SafePLC.Core.Settings;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.Properties;
using SafePLCBase.Core.Utilities;

using System;
using SafePLC.MVVM.Model;
using System.Linq;
using DevExpress.Mvvm.UI.Interactivity;
using SafePLC.Core.Observers;
using MufVM = SafePLC.MVVM.ViewModel.MufViewModel;

namespace SafePLC.Core.Commands
{
    #region SaveScriptFileCommand

    /// <summary>
    /// Writes the text of ScriptRecord to a file chosen in the save dialog. It is enabled only
    /// while the base check passes and a user is logged in.
    /// </summary>
    [Serializable]
    [Export("SaveScriptFileCommand", typeof(IBaseCommand))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class SaveScriptFileCommand : IOCommand
    {
        public SaveScriptFileCommand()
            : base()
        {
        }

        public override bool CanExecute(object parameter)
        {
            if (!base.CanExecute(parameter))
            {
                return false;
            }

            if (MainVM.CurrentUser == null)
            {
                return false;
            }

            return true;
        }

        protected override bool OnExecute(object parameter)
        {
            // The path arrives as the parameter. A non-string or empty value shows an error box
            // and reports failure instead of writing.
            string filePath = parameter as string;
            if (string.IsNullOrEmpty(filePath))
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("Cannot save because file name is missing or empty.", "Script is not saved",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                return false;
            }

            System.Text.Encoding encoding = System.Text.Encoding.UTF8;
            // The whole script text replaces any existing file at that path and is encoded as
            // UTF-8.
            System.IO.File.WriteAllText(filePath, ScriptRecord.ToString(), encoding);

            return true;
        }

        /// <summary>
        /// Returns the chosen path, or null when the user cancels the dialog.
        /// </summary>
        protected override string ShowFileDialog()
        {
            // The suggestion defaults to the document default name with the script extension. When
            // a document path is known, that file's name is used instead, with the script extension.
            string defaultFileName = Constants.DocumentDefaultFileName + ".splcs";
            if (!string.IsNullOrEmpty(MainVM.CurrentFilePath))
            {
                defaultFileName = System.IO.Path.GetFileNameWithoutExtension(MainVM.CurrentFilePath) + ".splcs";
            }
            
            // The remembered default document folder is used only if it still exists. Otherwise an
            // empty initial directory leaves the choice of folder to the dialog.
            string initialDirectory = AppInfo.SettingFile.RecentFilesSettings.DefaultDocumentPath;
            if (!System.IO.Directory.Exists(initialDirectory))
            {
                initialDirectory = "";
            }

            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog()
            {
                Title = LocalizationMgr.GetString("Save script file", true),
                Filter = "SafePLC Script|*.splcs",
                FilterIndex = 1,
                InitialDirectory = initialDirectory,
                FileName = defaultFileName
            };
            // ShowDialog returns a nullable bool, and only a confirmed dialog reads as true.
            bool result = saveFileDialog.ShowDialog().Value;
            if (!result)
            {
                return null;
            }

            return saveFileDialog.FileName;

        }

        /// <summary>
        /// Left empty, so saving the script adds no entry to the script record being saved.
        /// </summary>
        protected override void WriteCommnadToScript(object parameter)
        {            
        }
    }

    #endregion

    #region UnlockDocumentCommand

    /// <summary>
    /// Unlocks the active document after checking the password typed into the PasswordBox that is
    /// passed as the parameter. The string key passed to the base names the undo step.
    /// </summary>
    [Serializable]
    [Export("UnlockDocumentCommand", typeof(IBaseCommand))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class UnlockDocumentCommand : UndoBaseCommand
    {
        public UnlockDocumentCommand()
            : base("IDS_Undo_Unlock_Object")
        { }

        /// <summary>
        /// Enabled only when the parameter is a PasswordBox and the active document supports
        /// locking for its instance. The base check runs last.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            if (parameter == null)
            {
                return false;
            }
            if (!(parameter is System.Windows.Controls.PasswordBox))
            {
                return false;
            }

            ILockableObjectVM doc = ActiveDocument;
            if (doc == null || doc.IsSupportedLockingForInstance == false)
            {
                return false;
            }
            return base.CanExecute(parameter);
        }

        /// <summary>
        /// Runs before OnExecute. It rejects a document that is not locked, and it shows a warning
        /// and stops when the password does not validate, so OnExecute is reached only with a
        /// correct password.
        /// </summary>
        protected override bool OnActivate(object parameter)
        {
            if (!base.OnActivate(parameter))
            {
                return false;
            }

            System.Windows.Controls.PasswordBox passwordBox = parameter as System.Windows.Controls.PasswordBox;
            if (passwordBox == null)
            {
                return false;
            }

            ILockableObjectVM doc = ActiveDocument;
            if (doc == null || !doc.IsLocked)
            {
                return false;
            }

            string password = passwordBox.Password;
            if (password == null)
            {
                return false;
            }

            if (doc.ValidatePassword(password) == false)
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Incorrect_Password", "IDS_Unlock",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return false;
            }

            return true;
        }

        protected override bool OnExecute(object parameter)
        {
            // An empty box stops here without a message.
            System.Windows.Controls.PasswordBox passwordBox = parameter as System.Windows.Controls.PasswordBox;
            if (passwordBox == null || String.IsNullOrEmpty(passwordBox.Password))
            {
                return false;
            }

            // The password is copied before Clear empties the box, so the typed text does not stay
            // in the control. The result of UnLock becomes the command result.
            string password = passwordBox.Password;
            passwordBox.Clear();
            return ((ILockableObjectVM)ActiveDocument).UnLock(password);
        }
    }


    #endregion

    #region LockDocumentCommand

    /// <summary>
    /// Locks the active document with a password taken from a PasswordBox parameter. Its checks
    /// mirror UnlockDocumentCommand.
    /// </summary>
    [Serializable]
    [Export("LockDocumentCommand", typeof(IBaseCommand))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class LockDocumentCommand : UndoBaseCommand
    {
        public LockDocumentCommand()
            : base("IDS_Undo_Lock_Object")
        { }

        public override bool CanExecute(object parameter)
        {
            if (parameter == null)
            {
                return false;
            }
            if (!(parameter is System.Windows.Controls.PasswordBox))
            {
                return false;
            }

            ILockableObjectVM doc = ActiveDocument;
            if (doc == null || doc.IsSupportedLockingForInstance == false)
            {
                return false;
            }
            return base.CanExecute(parameter);
        }

        protected override bool OnActivate(object parameter)
        {
            if (!base.OnActivate(parameter))
            {
                return false;
            }

            System.Windows.Controls.PasswordBox passwordBox = parameter as System.Windows.Controls.PasswordBox;
            if (passwordBox == null)
            {
                return false;
            }

            ILockableObjectVM doc = ActiveDocument;
            // A document that is already locked is rejected, the reverse of the unlock check.
            if (doc == null || doc.IsLocked)
            {
                return false;
            }

            string password = passwordBox.Password;
            if (password == null)
            {
                return false;
            }

            // A password shorter than Constants.MinimumLengthOfPassword is refused with a warning
            // that shows the minimum. A password of exactly that length passes.
            if (password.Length < Constants.MinimumLengthOfPassword)
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(LocalizationMgr.GetStringFormat("IDS_Short_Password", Constants.MinimumLengthOfPassword), "IDS_Lock",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return false;
            }
            return true;
        }

        protected override bool OnExecute(object parameter)
        {
            System.Windows.Controls.PasswordBox passwordBox = parameter as System.Windows.Controls.PasswordBox;
            if (passwordBox == null || String.IsNullOrEmpty(passwordBox.Password))
            {
                return false;
            }

            // The second argument to Lock is the current user's name, or null when nobody is
            // logged in.
            string passwordHashValue = MainVM.CurrentUser != null ? MainVM.CurrentUser.Name : null;
            ((ILockableObjectVM)ActiveDocument).Lock(passwordBox.Password, passwordHashValue);
            // Cleared after locking so the typed password does not remain in the box.
            passwordBox.Clear();

            return true;
        }
    }


    #endregion

    #region RedoCommand

    /// <summary>
    /// Redoes the last undone step through the MufVM taken from a ViewModelLocator. It is bound to
    /// Ctrl+Y, with a localized label for the key.
    /// </summary>
    [Serializable]
    [Export("RedoCommand", typeof(IBaseCommand))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    class RedoCommand : BaseCommand
    {
        public RedoCommand() : base()
        {
            Gesture = new System.Windows.Input.KeyGesture(System.Windows.Input.Key.Y, System.Windows.Input.ModifierKeys.Control, LocalizationMgr.GetString("IDS_Key_Ctrl", true) + "+Y");
        }

        public override bool CanExecute(object parameter)
        {
            if (!base.CanExecute(parameter))
            {
                return false;
            }

            // A new ViewModelLocator is created on every check and every execution. The command
            // keeps no reference to the manager between calls.
            MufVM manager = new ViewModelLocator().MufVM;

            if (!manager.CanRedoExecute())
            {
                return false;
            }

            return true;
        }

        protected override bool OnExecute(object parameter)
        {
            MufVM manager = new ViewModelLocator().MufVM;

            manager.RedoExecute();
            
            return true;
        }
    }

    #endregion

    #region UndoCommand

    /// <summary>
    /// Undo counterpart of RedoCommand, bound to Ctrl+Z. It is enabled only while the manager
    /// reports that something can be undone.
    /// </summary>
    [Serializable]
    [Export("UndoCommand", typeof(IBaseCommand))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    class UndoCommand : BaseCommand
    {
        public UndoCommand() : base()
        {
            Gesture = new System.Windows.Input.KeyGesture(System.Windows.Input.Key.Z, System.Windows.Input.ModifierKeys.Control, LocalizationMgr.GetString("IDS_Key_Ctrl", true) + "+Z");
        }

        public override bool CanExecute(object parameter)
        {
            if (!base.CanExecute(parameter))
            {
                return false;
            }

            MufVM manager = new ViewModelLocator().MufVM;

            if (!manager.CanUndoExecute())
            {
                return false;
            }

            return true;
        }

        protected override bool OnExecute(object parameter)
        {
            MufVM manager = new ViewModelLocator().MufVM;

            manager.UndoExecute();
            
            return true;
        }
    }

    #endregion

    #region SelectAllObjectsCommand

    /// <summary>
    /// Selects every child of the active sheet when Ctrl+A is pressed.
    /// </summary>
    [Serializable]
    [Export("SelectAllObjectsCommand", typeof(IBaseCommand))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    class SelectAllObjectsCommand : BaseCommand
    {
        public SelectAllObjectsCommand()
            : base()
        {
            Gesture = new System.Windows.Input.KeyGesture(System.Windows.Input.Key.A, System.Windows.Input.ModifierKeys.Control, LocalizationMgr.GetString("IDS_Key_Ctrl", true) + "+A");
        }

        public override bool CanExecute(object parameter)
        {

            if (!base.CanExecute(parameter))
            {
                return false;
            }

            if (ActiveSheet == null)
            {
                return false;
            }


            // An active sheet with no children disables the command, so Ctrl+A does nothing on an
            // empty sheet.
            if (!ActiveSheet.ChildrenVMReadOnly.Any())
            {
                return false;
            }


            return true;
        }

        protected override bool OnExecute(object parameter)
        {
            // Guards the same null case as CanExecute, returning failure without selecting
            // anything.
            if (ActiveSheet == null)
            {
                return false;
            }


            ActiveSheet.SelectAllChildren();
            
            return true;
        }
    }

    #endregion

    #region AddNewSheetCommand

    /// <summary>
    /// Adds a sheet to a scheme for a sheet owner and brings the new sheet into view. The parameter
    /// is either a NewSheetCommandParams or a SchemeVM.
    /// </summary>
    [Serializable]
    [Export("AddNewSheetCommand", typeof(IBaseCommand))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    class AddNewSheetCommand : UndoBaseCommand
    {
        /// <summary>
        /// Carries both the scheme that receives the sheet and the owner the sheet is added for.
        /// Callers use it to name the owner directly instead of taking it from the scheme's active
        /// sheet.
        /// </summary>
        public class NewSheetCommandParams
        {
            public SchemeVM ForScheme { get; private set; }
            public ISheetOwnerVM Owner { get; private set; }
            public NewSheetCommandParams(SchemeVM forScheme, ISheetOwnerVM owner)
            {
                ForScheme = forScheme;
                Owner = owner;
            }
        }


        public AddNewSheetCommand() : base("IDS_Undo_Add_New_Sheet") { }

        public override bool CanExecute(object parameter)
        {
            if (!base.CanExecute(parameter))
            {
                return false;
            }

            if (parameter == null)
            {
                return false;
            }


            // The owner comes from the params object when one is given, otherwise from the owner
            // of the scheme's active sheet. Any other parameter type leaves the owner null.
            ISheetOwnerVM owner = null;
            NewSheetCommandParams newSheetCommandParams = parameter as NewSheetCommandParams;
            if (newSheetCommandParams != null)
            {
                owner = newSheetCommandParams.Owner;
            }
            else
            {
                SchemeVM scheme = parameter as SchemeVM;
                if (scheme != null && scheme.ActiveSheetVM != null)
                {
                    owner = scheme.ActiveSheetVM.Owner;
                }
            }

            // Only a LogicalDeviceVM owner enables the command. A null owner also fails this test.
            if (!(owner is LogicalDeviceVM))
            {
                return false;
            }

            return true;
        }

        protected override bool OnExecute(object parameter)
        {
            if (parameter == null)
            {
                return false;
            }

            // Owner and scheme are resolved the same way as in CanExecute, with the params object
            // also supplying the scheme. The owner's type is not checked again here.
            ISheetOwnerVM owner = null;
            SchemeVM scheme = null;
            NewSheetCommandParams newSheetCommandParams = parameter as NewSheetCommandParams;
            if (newSheetCommandParams != null)
            {
                owner = newSheetCommandParams.Owner;
                scheme = newSheetCommandParams.ForScheme;
            }
            else
            {
                scheme = parameter as SchemeVM;
                if (scheme != null && scheme.ActiveSheetVM != null)
                {
                    owner = scheme.ActiveSheetVM.Owner;
                }
            }
            if (owner == null && scheme == null)
            {
                return false;
            }

            // AddSheet may return null, which is reported as failure. Otherwise the new sheet is
            // brought into view.
            SheetVM newSheetVM = scheme.AddSheet(owner);
            if (newSheetVM == null)
            {
                return false;
            }
            newSheetVM.BringToView();

            return true;
        }
    }

    #endregion

    #region OpenAutoRecoveryCommand

    /// <summary>
    /// Opens an auto-recovery file through the document-opening logic of its base, after confirming
    /// that the file exists.
    /// </summary>
    [Serializable]
    [Export("OpenAutoRecoveryCommand", typeof(IBaseCommand))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class OpenAutoRecoveryCommand : OpenDocumentCommand
    {
        protected override bool OnPreExecute(object parameter)
        {
            string filePath = parameter as string;
            // Only an existing file reaches the base pre-execute step. A missing file shows an
            // error box that names the path, and a null or empty path fails silently.
            if (!string.IsNullOrEmpty(filePath))
            {
                FileInfo fi = new FileInfo(filePath);
                if (fi.Exists)
                {
                    return base.OnPreExecute(parameter);
                }

                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(LocalizationMgr.GetStringFormat("IDS_AutoRecovery_Cannot_Open", filePath),
                    "IDS_Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return false;
            }

            return false;
        }

        /// <summary>
        /// Returns false to switch off the RecordData step. In IODocumentCommand that step clears
        /// the dirty flag, sets the current path and updates the recent files.
        /// </summary>
        protected override bool RecordData
        {
            get { return false; }
        }
    }

    #endregion

    #region DeleteSelectedObjectsCommand

    /// <summary>
    /// Deletes the user-deletable objects in the active document's selection, after an optional
    /// confirmation. It is bound to the Delete key.
    /// </summary>
    [Serializable]
    [Export("DeleteSelectedObjectsCommand", typeof(IBaseCommand))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    class DeleteSelectedObjectsCommand : UndoBaseCommand
    {
        public DeleteSelectedObjectsCommand() : base("IDS_Undo_Delete_Selected_Objects")
        {
            Gesture = new System.Windows.Input.KeyGesture(System.Windows.Input.Key.Delete, System.Windows.Input.ModifierKeys.None, LocalizationMgr.GetString("IDS_Key_Del", true));
        }

        public override bool CanExecute(object parameter)
        {
            if (!base.CanExecute(parameter))
            {
                return false;
            }

            if (ActiveDocument == null)
            {
                return false;
            }

            if (ActiveDocument.CanWrite == false)
            {
                return false;
            }

            // Enabled only for a writable active document whose selection holds at least one
            // IDeletableObj that the user may delete.
            if (!ActiveDocument.SelectionSet.OfType<IDeletableObj>().Any(obj => obj.CanBeDeletedByUser))
            {
                return false;
            }

            return true;
        }

        protected override bool OnActivate(object parameter)
        {
            // Each selected deletable item is mapped to its ObjectToDelete and duplicates are
            // removed. Two selected items that point to the same object therefore count once.
            List<IDeletableObj> objs =
            (
                from obj in ActiveDocument.SelectionSet.OfType<IDeletableObj>().Where(obj => obj.CanBeDeletedByUser)
                select obj.ObjectToDelete
            ).Distinct().ToList();

            if (objs.Count == 0)
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_No_Item_Selected", "IDS_Delete", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                return false;
            }

            // Names are de-duplicated separately for the message, so objects with equal names
            // appear once in the list.
            var distinctObjs = new List<string>(objs.Count);
            foreach (var obj in objs)
            { var name = obj.Name; if (!distinctObjs.Contains(name)) { distinctObjs.Add(name); } }

            string message = "";
            // Above ten distinct names the message gives only the object count. For example, 12
            // objects with 11 distinct names show the count 12, while 3 objects named X, X and Y
            // list Y and then X.
            if (distinctObjs.Count > 10)
            {
                message = LocalizationMgr.GetString("IDS_Sure_About_Delete", true) + "\n\n" +  LocalizationMgr.GetStringFormat("IDS_Selected_Items", objs.Count);
            }
            else
            {
                System.Text.StringBuilder selectedItemsStrings = new System.Text.StringBuilder();
                // Names are listed in the reverse of the order they were collected, one per line.
                distinctObjs.Reverse();
                distinctObjs.ForEach(obj => selectedItemsStrings.AppendLine(obj));
                message = LocalizationMgr.GetString("IDS_Sure_About_Delete", true) + "\n\n" + selectedItemsStrings;
            }
            // The confirmation box appears only when the ShowDeleteDialog setting is on. Any
            // answer other than OK cancels the deletion.
            if (PropertiesProvider.ShowDeleteDialog)
            {
                if (SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(message, "IDS_Delete",
                System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Warning)
                 != System.Windows.MessageBoxResult.OK)
                {
                    return false;
                }
            }
            // The base activation runs only after the confirmation, or when no confirmation is
            // asked.
            return base.OnActivate(parameter);
        }

        protected override bool OnExecute(object parameter)
        {
            // The list is rebuilt from the current selection instead of being carried over from
            // OnActivate.
            List<IDeletableObj> objs =
            (
                from obj in ActiveDocument.SelectionSet.OfType<IDeletableObj>().Where(obj => obj.CanBeDeletedByUser)
                select obj.ObjectToDelete
            ).Distinct().ToList();

            // ObjectVM.DeleteObjects carries out the deletion against the active document, and its
            // result becomes the command result.
            return ObjectVM.DeleteObjects(objs, ActiveDocument);
        }
    }

    #endregion

    #region ShowGlobalSearchCommand

    /// <summary>
    /// Ctrl+F sends the ShowGlobalSearch notification. The incoming parameter is ignored and
    /// replaced by that string.
    /// </summary>
    [Serializable]
    [Export("ShowGlobalSearchCommand", typeof(IBaseCommand))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    class ShowGlobalSearchCommand : SendNotificationCommand
    {
        public ShowGlobalSearchCommand()
            : base()
        {
            Gesture = new System.Windows.Input.KeyGesture(System.Windows.Input.Key.F, System.Windows.Input.ModifierKeys.Control, LocalizationMgr.GetString("IDS_Key_Ctrl", true) + "+F");
        }

        protected override bool OnExecute(object parameter)
        {
            return base.OnExecute("ShowGlobalSearch");
        }
    }

    #endregion

    #region SetAsSMMCMasterCommand

    /// <summary>
    /// Makes a master device the first of the real master devices in the logical tree by moving it
    /// ahead of the current first one.
    /// </summary>
    [Serializable]
    [Export("SetAsSMMCMasterCommand", typeof(IBaseCommand))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    sealed class SetAsSMMCMasterCommand : UndoBaseCommand
    {
        public SetAsSMMCMasterCommand()
            : base("IDS_Set_As_SMMC_Master")
        {
        }

        protected override bool OnExecute(object parameter)
        {
            LogicalDeviceVM logicalDevice = parameter as LogicalDeviceVM;

            // Only a LogicalDeviceVM of type Master with the MasterToMaster network enabled
            // qualifies.
            if (logicalDevice == null || logicalDevice.DevType != LogicalDeviceTypeM.Master || !logicalDevice.IsNetworkEnabled("MasterToMaster"))
            {
                return false;
            }
            DocumentVM document = ActiveDocument;

            // With no real master there is nothing to move before, so the command fails.
            LogicalDeviceVM firstMaster = document.LogicalTreeVM.RealMasterDevicesVM.FirstOrDefault();
            if (firstMaster == null)
            {
                return false;
            }

            document.LogicalTreeVM.MoveChildBeforeChild(logicalDevice, firstMaster);
            VisualUpdateDispatcher.Singleton.RaiseEvent(null, VisualUpdateDispatcher.EventSkipLogicalUpdate);

            return true;
        }

        public override bool CanExecute(object parameter)
        {
            LogicalDeviceVM logicalDevice = parameter as LogicalDeviceVM;

            if (logicalDevice == null || logicalDevice.DevType != LogicalDeviceTypeM.Master || !logicalDevice.IsNetworkEnabled("MasterToMaster"))
            {
                return false;
            }
            // Disabled when the device is already the first real master. When there is no real
            // master the command stays enabled, though OnExecute then fails.
            LogicalDeviceVM firstMaster = ActiveDocument.LogicalTreeVM.RealMasterDevicesVM.FirstOrDefault();
            if (firstMaster != null && firstMaster == logicalDevice)
            {
                return false;
            }

            return true;
        }
    }

    #endregion

    #region ExportLibraryCommand

    /// <summary>
    /// Exports the library to a file chosen in a save dialog. It is enabled only while the library
    /// provider has a library system, and the last successful export path seeds the next dialog.
    /// </summary>
    [Serializable]
    [Export("ExportLibraryCommand", typeof(IBaseCommand))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class ExportLibraryCommand : IOCommand
    {
        #region Overrides of BaseCommand

        public override bool CanExecute(object parameter)
        {
            if (!base.CanExecute(parameter))
            {
                return false;
            }

            return SafePlcApi.Current.LibraryProvider.LibrarySystem != null;
        }

        protected override bool OnExecute(object parameter)
        {
            string path = (string)parameter;
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            return ExportLibrary(path);
        }

        /// <summary>
        /// Returns the chosen path, or null on cancel. Each step logs its values through
        /// Emulator.Logger.
        /// </summary>
        protected override string ShowFileDialog()
        {
            Emulator.Logger.Info("**** ShowFileDialog", true);
            // The default name is the library default name plus the Cfg extension. After a
            // successful export, the file name of that export is suggested instead.
            string defaultFileName = string.Format("{0}.{1}", Constants.LibraryDefaultFileName, LibraryFileExtension.Cfg);
            Emulator.Logger.Info("**** defaultFileName=" + defaultFileName, true);

            if (!string.IsNullOrEmpty(MainVM.LastExportedLibraryPath))
            {
                defaultFileName = System.IO.Path.GetFileName(MainVM.LastExportedLibraryPath);
            }
            Emulator.Logger.Info("**** defaultFileName2=" + defaultFileName, true);
            
            string initialDirectory = "";
            // The folder of the last export takes precedence over the default document path.
            // Either one falls back to an empty directory if it no longer exists.
            if (!string.IsNullOrEmpty(MainVM.LastExportedLibraryPath))
            {
                initialDirectory = System.IO.Path.GetDirectoryName(MainVM.LastExportedLibraryPath);                
            }
            else
            {
                initialDirectory = AppInfo.SettingFile.RecentFilesSettings.DefaultDocumentPath;
            }
            Emulator.Logger.Info("**** initialDirectory=" + initialDirectory, true);

            if (!System.IO.Directory.Exists(initialDirectory))
            {
                initialDirectory = "";
            }

            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog()
            {
                Title = LocalizationMgr.GetString("IDS_Export_Library", true),
                Filter = SafePLCBase.Core.Utilities.Utils.GetExportLibraryFilterString(false),
                InitialDirectory = initialDirectory,
                FileName = defaultFileName
            };
            Emulator.Logger.Info("**** before saveFileDialog.ShowDialog()", true);
            bool result = saveFileDialog.ShowDialog().Value;
            if (!result)
            {
                return null;
            }
            Emulator.Logger.Info("**** before saveFileDialog.FileName=" + saveFileDialog.FileName, true);
            return saveFileDialog.FileName;
        }
        /// <summary>
        /// Reads the library system again and fails if it is null. Only a successful export updates
        /// MainVM.LastExportedLibraryPath.
        /// </summary>
        bool ExportLibrary(string outputPath)
        {
            Emulator.Logger.Info("++++ before ExportLibrary, outputPath=" + outputPath, true);
            ILibrarySystem libSystem = SafePlcApi.Current.LibraryProvider.LibrarySystem;
            if (libSystem == null)
            {
                return false;
            }
            Emulator.Logger.Info("++++ before ExportLibrary, libSystem=" + libSystem.ToString(), true);
            if (libSystem.ExportLibrary(outputPath))
            {
                Emulator.Logger.Info("++++ ExportLibrary success", true);
                MainVM.LastExportedLibraryPath = outputPath;
                return true;
            }
            Emulator.Logger.Info("++++ ExportLibrary failed", true);
            return false;
        }

        #endregion
    }

    #endregion

    #region IODocumentCommand

    /// <summary>
    /// Base for file commands that act on the whole document. It is enabled only when MainVM allows
    /// the document to be manipulated, and after a completed run it records the path passed as the
    /// parameter.
    /// </summary>
    [Serializable]
    internal abstract class IODocumentCommand : IOCommand
    {
        /// <summary>
        /// Subclasses return false to skip the recording done after execution.
        /// </summary>
        protected virtual bool RecordData
        {
            get { return true; }
        }

        #region Overrides of BaseCommand

        public override bool CanExecute(object parameter)
        {
            if (!base.CanExecute(parameter))
            {
                return false;
            }

            return MainVM.CanManipulateDocument;
        }

        /// <summary>
        /// Called for aborted runs too, but it records only when the run was not aborted and
        /// RecordData is true. The parameter must then be the file path string. The base
        /// post-execute step runs afterwards in both cases.
        /// </summary>
        protected override void OnPostExecute(object parameter, bool isAborted)
        {
            if (!isAborted && RecordData)
            {
                MainVM.DocVM.IsDocumentDirty = false;

                string path = (string) parameter;
                MainVM.CurrentFilePath = path;
                // Add file to the recent files.
                AddToRecentFiles(path);
            }

            base.OnPostExecute(parameter, isAborted);
        }

        #endregion

        /// <summary>
        /// Puts the path at the front of the recent-files list and keeps the list within
        /// MaxNumberOfFiles. It also remembers the file's folder and saves the settings.
        /// </summary>
        private void AddToRecentFiles(string filename)
        {
            // Files with the Self or LibA document extension are not recorded at all, and they
            // leave the default folder unchanged.
            if (System.IO.Path.GetExtension(filename) == string.Format(".{0}", DocumentFileExtension.Self)
                || System.IO.Path.GetExtension(filename) == string.Format(".{0}", DocumentFileExtension.LibA))
            {
                return;
            }

            string directoryName = System.IO.Path.GetDirectoryName(filename);
            // The file's folder becomes the default document path that the save dialogs start
            // from.
            if (directoryName != AppInfo.SettingFile.RecentFilesSettings.DefaultDocumentPath)
            {
                AppInfo.SettingFile.RecentFilesSettings.DefaultDocumentPath = directoryName;
            }

            if (MainVM.RecentFiles.Count > 0)
            {
                // A copy of the list taken before any change, from which entries are shifted down
                // by one.
                var isPreviousRecentFilesDateEmpty = new System.Collections.ObjectModel.ObservableCollection<string>(MainVM.RecentFiles);
                var recentFilesContainsIt = MainVM.RecentFiles.Contains(filename);
                // The path goes into slot 0 and earlier entries shift down until the slot where
                // the path used to be. With [A,B,C], opening B gives [B,A,C] and opening C gives
                // [C,A,B].
                MainVM.RecentFiles[0] = filename;
                for (int i = 1; i < MainVM.RecentFiles.Count; i++)
                {
                    if (isPreviousRecentFilesDateEmpty[i - 1] == filename)
                    {
                        break;
                    }

                    MainVM.RecentFiles[i] = isPreviousRecentFilesDateEmpty[i - 1];
                }

                // For a new path the shift pushed the old last entry out, so it is appended back
                // while the list is below the maximum. With [A,B,C] and a maximum of 5, D gives
                // [D,A,B,C]; with a maximum of 3, D gives [D,A,B].
                if (recentFilesContainsIt == false && MainVM.RecentFiles.Count < AppInfo.SettingFile.RecentFilesSettings.MaxNumberOfFiles)
                {
                    MainVM.RecentFiles.Add(isPreviousRecentFilesDateEmpty.Last());
                }
            }
            else
            {
                MainVM.RecentFiles.Add(filename);
            }

            // The list is stored as one string joined with '|', and the settings file is saved
            // right away.
            AppInfo.SettingFile.RecentFilesSettings.RecentFilesString = string.Join("|", MainVM.RecentFiles);
            AppInfo.SettingFile.Save();
        }
    }

    #endregion

    #region OpenMostRecentDocumentCommand

    /// <summary>
    /// Ctrl+R opens the first recent-files entry through OpenDocumentCommand. TryExecute runs only
    /// if that command's CanExecute accepts the path.
    /// </summary>
    [Serializable]
    [Export("OpenMostRecentDocumentCommand", typeof(IBaseCommand))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    class OpenMostRecentDocumentCommand : BaseCommand
    {
        public OpenMostRecentDocumentCommand() : base()
        {
            Gesture = new System.Windows.Input.KeyGesture(System.Windows.Input.Key.R, System.Windows.Input.ModifierKeys.Control, LocalizationMgr.GetString("IDS_Key_Ctrl", true) + "+R");
        }

        protected override bool OnExecute(object parameter)
        {
            // With no recent files the command fails without opening anything.
            if (MainVM.RecentFiles == null || !MainVM.RecentFiles.Any())
            {
                return false;
            }

            var filename = MainVM.RecentFiles.First();
            return Commands.OpenDocumentCommand.CanExecute(filename) && Commands.OpenDocumentCommand.TryExecute(filename);
        }
    }

    #endregion

    #region ResetPropertyValueCommand

    /// <summary>
    /// Resets the named property of the wrapped instance to its default value.
    /// </summary>
    [Serializable]
    [Export("ResetPropertyValueCommand", typeof(IBaseCommand))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class ResetPropertyValueCommand : BasePropertyChangeCommand
    {
        protected override bool OnPreExecute(object parameter)
        {
            // Before execution the parameter is replaced with the property's default value,
            // falling back to DefaultDefaultValue when DefaultValue returns null. The base
            // pre-execute step therefore sees the value being restored.
            BaseProperty property = (Instance as IPropertyGridItemWrapper).GetDynamicProperty(this.PropertyName) as BaseProperty;
            object value = property.DefaultValue() ?? property.DefaultDefaultValue();
            return base.OnPreExecute(value);
        }

        protected override bool OnExecute(object parameter)
        {
            BaseProperty property = (Instance as IPropertyGridItemWrapper).GetDynamicProperty(this.PropertyName) as BaseProperty;

            if (property == null)
            {
                return false;
            }

            property.ResetToDefaultValue();

            return true;
        }
    }

    #endregion

    #region ShowDevicePropertiesCommand

    /// <summary>
    /// Shows the document properties panel and opens the connection settings of the LogicalDeviceVM
    /// parameter. Any other parameter type fails before the panel is made visible.
    /// </summary>
    [Serializable]
    [Export("ShowDevicePropertiesCommand", typeof(IBaseCommand))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    class ShowDevicePropertiesCommand : BaseCommand
    {
        protected override bool OnExecute(object parameter)
        {
            LogicalDeviceVM device = parameter as LogicalDeviceVM;
            if (device == null)
            {
                return false;
            }

            MainVM.IsDocPropertiesVisible = true;
            return MainVM.DocVM.DocumentPropertiesVM.ShowConnectionSettings(device);
        }
    }

    #endregion
}
