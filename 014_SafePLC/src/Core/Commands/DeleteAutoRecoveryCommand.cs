/*
 * Deletes an auto-recovery file and reports failures through the dialog provider. The path comes
 * from a string parameter or, when none is given, from the application's configured auto-recovery
 * location.
 */
using SafePLC.MVVM.ViewModel;
using System.Windows;
using SafePLC.Core.Utilities;
using System.Linq;
using Microsoft.Win32;
using System;
using SafePLC.MVVM.Model;
using System.IO;

namespace SafePLC.Core.Commands
{
    class DeleteAutoRecoveryCommand : BaseCommand
    {
        protected override bool OnExecute(object parameter)
        {
            // A null or non-string parameter falls back to the default path. An empty string is
            // kept as it is and leads to the exception branch when FileInfo is created.
            var path = parameter as string ?? AppInfo.Paths.AutoRecoveryFilePath;
            try
            {
                var fi = new FileInfo(path);

                // A missing file counts as success only for the default path. An explicitly passed
                // path that does not exist shows a message and returns false.
                if (fi.Exists)
                    fi.Delete();
                else
                    if (!string.IsNullOrEmpty(parameter as string))
                    {
                        SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(LocalizationMgr.GetStringFormat("IDS_AutoRecovery_Cannot_Delete", path), "IDS_Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return false;
                    }

                return true;
            }
            catch (Exception ex)
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowError("Cannot delete autorecovery file from path: " + AppInfo.Paths.AutoRecoveryFilePath + "\n Message: " + ex.Message + "\n StackTrace: " + ex.StackTrace, true);
                return false;
            }
        }
    }
}
