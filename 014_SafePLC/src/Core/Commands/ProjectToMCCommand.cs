using System.IO;
using System.Windows.Forms;
using SafePLC.Core.Utilities;

namespace SafePLC.Core.Commands
{
    /// <summary>
    /// Project to memory card: writes the open project, with the library it uses, as one package
    /// file into a folder the user picks (the drive of the memory card), under the document's name.
    /// </summary>
    internal sealed class ProjectToMCCommand : BaseCommand
    {
        public override bool CanExecute(object parameter)
        {
            return base.CanExecute(parameter) && ActiveDocument != null;
        }

        protected override bool OnPreExecute(object parameter)
        {
            // Writing the project to another place is a save-as, which needs the hardlock.
            if (SafePlcApi.Current.Hardlock.CheckLock() <= 0)
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(LocalizationMgr.GetString("IDS_Hardlock_Not_Found"), LocalizationMgr.GetString("IDS_Warning"));
                return false;
            }

            return base.OnPreExecute(parameter);
        }

        protected override bool OnExecute(object parameter)
        {
            string folder = parameter as string;
            if (string.IsNullOrEmpty(folder))
            {
                using (var dlg = new FolderBrowserDialog())
                {
                    if (dlg.ShowDialog() != DialogResult.OK)
                        return false;
                    folder = dlg.SelectedPath;
                }
            }
            if (!Directory.Exists(folder))
                return false;

            string fileName = Path.Combine(folder, Utils.SanitizeString(ActiveDocument.Name) + ".spl2");
            ((SaveDocumentAsCommand)Commands.SaveDocumentAsCommand).SavePMTfile(fileName);
            return File.Exists(fileName);
        }
    }
}
