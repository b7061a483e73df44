using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;

namespace SafePLC.Core.Commands
{
    /// <summary>
    /// Opens the release notes that ship in the application folder (the newest file whose name
    /// holds "Release" and "Notes").
    /// </summary>
    internal sealed class ReleaseNotesCommand : BaseCommand
    {
        public ReleaseNotesCommand()
        {
            UseWaitCursor = false;
        }

        protected override bool OnExecute(object parameter)
        {
            string dir = AppInfo.Paths.ExecutingDir;
            // When several files match, the one with the newest last-write time wins. A missing
            // folder counts the same as no matching file.
            FileInfo notes = Directory.Exists(dir)
                ? new DirectoryInfo(dir).GetFiles("*Release*Notes*", SearchOption.TopDirectoryOnly).OrderByDescending(f => f.LastWriteTime).FirstOrDefault()
                : null;
            if (notes == null)
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(LocalizationMgr.GetString("IDS_Release_Notes_Not_Found"),
                    LocalizationMgr.GetString("IDS_Release_Notes"), MessageBoxButton.OK, MessageBoxImage.Information);
                // Returning false tells the caller the command did not run. The message box is the
                // only feedback the user gets.
                return false;
            }
            Process.Start(notes.FullName);
            return true;
        }

        protected override void WriteCommnadToScript(object parameter)
        {
        }
    }
}
