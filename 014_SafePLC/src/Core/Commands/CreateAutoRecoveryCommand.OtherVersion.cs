/*
 * Writes an auto-recovery copy of the current document by reusing the save-as flow with a fixed
 * target path. Before saving, it backs up any existing recovery file, deletes this instance's
 * earlier recovery files and clears the stored recovery file name. After saving, it deletes one
 * backup file of this instance. A blocked state turns a request into a pending flag instead of a
 * save, and IsCreatingAutoRecovery stays true from the pre-step until TryExecute finishes.
 */
using System;
using SafePLC.MVVM.ViewModel.SafetyLogic;
using SafePLC.Core.MyException;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.Model;
using System.IO;
using SafePLC.Core.Resources;
using System.Windows;
using System.Linq;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.ViewModel;
using SafePLCBase.Core;

namespace SafePLC.Core.Commands
{
    internal class CreateAutoRecoveryCommand : SaveDocumentAsCommand
    {
        protected override bool RecordData
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Any exception from the save is shown as an error and turned into false. The finally
        /// block clears IsCreatingAutoRecovery on every exit, including when the pre-step bailed
        /// out early.
        /// </summary>
        public override bool TryExecute(object parameter)
        {
            try
            {
                return base.TryExecute(parameter);
            }
            catch (Exception ex)
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowError("Error in Auto-Recovery: " + ex.Message, true);
                return false;
            }
            finally
            {
                MainVM.IsCreatingAutoRecovery = false;
            }
        }

        protected override bool OnPreExecute(object parameter)
        {
            // While blocked, no save happens: the pending flag records that a recovery was
            // requested, and returning false cancels this run.
            if (MainVM.IsAutoRecoveryBlocked)
            {
                Utils.PrintTime("AutoRecoveryBlocked --> setting Pending flag: ");
                MainVM.IsAutoRecoveryPending = true;
                return false;
            }

            Utils.PrintTime("AutoRecovery START: ");
            MainVM.IsCreatingAutoRecovery = true;

            string backupPath = AppInfo.Paths.AutoRecoveryFilePath;
            if (File.Exists(backupPath))
            {
                try
                {
                    // Keeps the previous recovery file under the backup path before it is
                    // replaced. A copy error is only reported, and the save continues.
                    File.Copy(backupPath, AppInfo.Paths.AutoRecoveryBackupFilePath, true);
                }
                catch (Exception ex)
                {
                    SafePlcApi.Current.SimpleDialogProvider.ShowError(
                        "Cannot copy AutoRecovery backup file: " + ex.Message, true);
                }
            }
            try
            {
                // Deletes only files whose names contain "_r_" followed by this instance's short
                // GUID, leaving files tagged with other GUIDs alone.
                new DirectoryInfo(AppInfo.Paths.AutoRecoveryTempDir)
                    .EnumerateFiles(string.Format("*_r_{0}.*", AppInfo.InstanceGuidShort))
                    .ForEach(fi => fi.Delete());
            }
            catch (Exception ex)
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowError(
                    "Cannot delete AutoRecovery file: " + ex.Message, true);
            }
            AppInfo.Paths.AutoRecoveryFileName = null;
            // The incoming parameter is ignored; the base pre-step receives AutoRecoveryFilePath
            // as read after the file name was cleared.
            return base.OnPreExecute(AppInfo.Paths.AutoRecoveryFilePath);
        }

        protected override void OnPostExecute(object parameter, bool isAborted)
        {
            base.OnPostExecute(parameter, isAborted);

            var dirInfo = new DirectoryInfo(AppInfo.Paths.AutoRecoveryTempDir);
            // Only the first matching backup file is deleted.
            var backupFileInfo = dirInfo.EnumerateFiles(
                "backup_b_" + AppInfo.InstanceGuidShort + "*.*").FirstOrDefault();
            if (backupFileInfo != null)
            {
                try
                {
                    backupFileInfo.Delete();
                }
                catch (Exception ex)
                {
                    SafePlcApi.Current.SimpleDialogProvider.ShowError(
                        "Cannot delete AutoRecovery backup file: " + ex.Message, true);
                }
            }
            
            if (!isAborted)
            {
                Utils.PrintTime("AutoRecovery END: ");
            }
        }

        /// <summary>
        /// Empty override: this command writes nothing to the script.
        /// </summary>
        protected override void WriteCommnadToScript(object parameter)
        {
        }
    }
}
