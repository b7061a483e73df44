/*
 * Opens the options dialog for a stored library group when the group is not locked. The dialog
 * receives the description path "desc_<name>" and the image path "<name>.png" inside the group
 * folder, together with the display name. A locked group gets a warning instead. A private
 * recursive copy helper reports errors as a true result.
 */
using System;
using SafePLC.MVVM.Model;
using System.IO;
using System.Windows;

namespace SafePLC.Core.Commands
{
    internal class GroupOptionsCommand : BaseCommand
    {

        #region Overrides
        /// <summary>
        /// Always enabled; the cast result plays no part in the decision.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            ILibExportableObjectM libExpObj = parameter as ILibExportableObjectM;
            return true;
        }

        #endregion Overrides

        protected override bool OnExecute(object parameter)
        {
            LibraryStoredGroup libStoredGroup = parameter as LibraryStoredGroup;
            // Locked groups never reach the dialog.
            if(!libStoredGroup.IsLocked)
            {
                string path = libStoredGroup.PathToFolder;
                // A group whose folder is gone yields false without any message.
                if (!Directory.Exists(path))
                {
                    return false;
                }
                // The dialog result is not checked; the command counts as done once the dialog has
                // been shown. For group "Pumps" in "C:\G\Pumps", the description path is
                // "C:\G\Pumps\desc_Pumps" and the image path is "C:\G\Pumps\Pumps.png".
                int result = SafePlcApi.Current.SimpleDialogProvider.ShowGroupOptionsMessageBox("IDS_Group_Description", "IDS_Warning", path + "\\desc_" + libStoredGroup.DisplayName, libStoredGroup.DisplayName, path + "\\" + libStoredGroup.DisplayName + ".png");
                return true;
            }
            MessageBoxResult overWriteResult = SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Group_Is_Locked", "IDS_Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            return false;
        }

        /// <summary>
        /// Copies files and, optionally, subfolders. True means an exception was caught; false
        /// means no error, including when the source is missing.
        /// </summary>
        private static bool DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            // Get the subdirectories for the specified directory.
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);

            try
            {
                if (dir.Exists)
                {
                    DirectoryInfo[] dirs = dir.GetDirectories();
                    // If the destination directory doesn't exist, create it.
                    if (!Directory.Exists(destDirName))
                    {
                        Directory.CreateDirectory(destDirName);
                    }

                    // Get the files in the directory and copy them to the new location.
                    FileInfo[] files = dir.GetFiles();
                    foreach (FileInfo file in files)
                    {
                        string temppath = Path.Combine(destDirName, file.Name);
                        file.CopyTo(temppath, true);
                    }

                    // If copying subdirectories, copy them and their contents to new location.
                    if (copySubDirs)
                    {
                        foreach (DirectoryInfo subdir in dirs)
                        {
                            string temppath = Path.Combine(destDirName, subdir.Name);
                            DirectoryCopy(subdir.FullName, temppath, copySubDirs);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                return true;
            }
            return false;
        }
    }
}
