/*
 * Saves an auto-recovery copy of the document through the inherited save-as steps, aimed at
 * AppInfo.Paths.AutoRecoveryFilePath. OnPreExecute either records a pending request when recovery
 * is blocked, or backs up the current recovery file and removes this instance's old ones before
 * handing over to the base. OnPostExecute removes one leftover backup file, and TryExecute turns
 * exceptions into an error dialog and always resets the IsCreatingAutoRecovery flag.
 */
using SafePLC.Core.Utilities;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel;
using System;
using System.IO;
using System.Linq;
using System.Windows;

namespace SafePLC.Core.Commands
{
    class CreateAutoRecoveryCommand : SaveDocumentAsCommand
    {
        #region Overriden methods

        protected override bool RecordData
        {
            get { return false; }
        }
        /// <summary>
        /// The finally block resets IsCreatingAutoRecovery even when OnPreExecute returned early or
        /// the save threw.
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
            // A blocked request is not dropped: IsAutoRecoveryPending is set, and false stops this
            // run.
            if (MainVM.IsAutoRecoveryBlocked)
            {
                Utils.PrintTime("AutoRecoveryBlocked --> setting Pending flag: ");
                MainVM.IsAutoRecoveryPending = true;
                return false;
            }
            Utils.PrintTime("AutoRecovery START: ");

            MainVM.IsCreatingAutoRecovery = true;

            var source = AppInfo.Paths.AutoRecoveryFilePath;
            if (File.Exists(source))
            {
                try
                {
                    // The existing recovery file is copied over the backup path before being
                    // replaced; failure is reported and does not stop the save.
                    File.Copy(source, AppInfo.Paths.AutoRecoveryBackupFilePath, true);
                }
                catch (Exception ex)
                {
                    SafePlcApi.Current.SimpleDialogProvider.ShowError("Cannot copy AutoRecovery backup file: " + ex.Message, true);
                }
            }

            try
            {
                // The pattern matches only names carrying "_r_" and this instance's short GUID.
                new DirectoryInfo(AppInfo.Paths.AutoRecoveryTempDir).EnumerateFiles(string.Format("*_r_{0}.*", AppInfo.InstanceGuidShort)).ForEach(fi => fi.Delete());
            }
            catch (Exception ex)
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowError("Cannot delete AutoRecovery file: " + ex.Message, true);
            }

            AppInfo.Paths.AutoRecoveryFileName = null;
            // The base receives the recovery path, not the parameter, read after
            // AutoRecoveryFileName was set to null.
            return base.OnPreExecute(AppInfo.Paths.AutoRecoveryFilePath);
        }

        protected override void OnPostExecute(object parameter, bool isAborted)
        {
            base.OnPostExecute(parameter, isAborted);

            var dir = new DirectoryInfo(AppInfo.Paths.AutoRecoveryTempDir);
            // FirstOrDefault limits the cleanup to a single backup file.
            var backupFileInfo = dir.EnumerateFiles("backup_b_" + AppInfo.InstanceGuidShort + "*.*").FirstOrDefault();
            if (backupFileInfo != null)
            {
                try
                {
                    backupFileInfo.Delete();
                }
                catch (Exception ex)
                {
                    SafePlcApi.Current.SimpleDialogProvider.ShowError("Cannot delete AutoRecovery backup file: " + ex.Message, true);
                }
            }
            if (!isAborted)
            {
                Utils.PrintTime("AutoRecovery END: ");
            }
        }

        /// <summary>
        /// Does nothing, so auto-recovery saves leave no script entry.
        /// </summary>
        protected override void WriteCommnadToScript(object parameter)
        {
            return;
        }

        #endregion
    }
}
