using System.Diagnostics;
using System.IO;
using System.Windows;

namespace SafePLC.Core.Commands
{
    /// <summary>
    /// Profile management: opens the folder of the profiles library (one folder a profile, as the
    /// import of device descriptions writes them), where profiles are copied, renamed or removed;
    /// the library is then reloaded with the Reload library command.
    /// </summary>
    internal sealed class ProfileManagementCommand : BaseCommand
    {
        public ProfileManagementCommand()
        {
            UseWaitCursor = false;
        }

        protected override bool OnExecute(object parameter)
        {
            string path = PropertiesProvider.ProfilesLibraryPath;
            if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(LocalizationMgr.GetString("IDS_Profiles_Library_Not_Found") + "\n" + path,
                    LocalizationMgr.GetString("IDS_Warning"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            Process.Start(path);
            return true;
        }

        protected override void WriteCommnadToScript(object parameter)
        {
        }
    }
}
