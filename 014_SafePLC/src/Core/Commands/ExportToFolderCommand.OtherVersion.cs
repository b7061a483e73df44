using System.Windows;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Text;
using System;
using System.IO;
using SafePLC.MVVM.Model;

namespace SafePLC.Core.Commands
{
    /// <summary>
    /// Exports a library group folder as a zip archive at a place the user chooses.
    /// </summary>
    internal class ExportToFolderCommand : BaseCommand
    {
        #region Overrides
        /// <summary>
        /// Always enabled; the parameter is not checked here, so OnExecute refuses anything but a
        /// LibraryStoredGroup.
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
            if (libStoredGroup == null)
            {
                return false;
            }
            string path = libStoredGroup.PathToFolder;
            // A group whose folder is missing is refused without any message.
            if (!Directory.Exists(path))
            {
                return false;
            }
            string InitialPath = "";

            InitialPath = AppInfo.SettingFile.RecentFilesSettings.DefaultDocumentPath;
            if (!Directory.Exists(InitialPath))
            {
                InitialPath = "";
            }
            var dialog = new SaveFileDialog()
            {
                Title = LocalizationMgr.GetString("IDS_Choose_SaveFolder", true),
                Filter = "zip files (*.zip)|*.zip",
                InitialDirectory = InitialPath,
                FileName = libStoredGroup.DisplayName
            };

            if (!dialog.ShowDialog().Value)
            {
                return false;
            }

            string setname = dialog.FileName;

            // The folder of the chosen file, with trailing backslash, becomes the default for
            // later dialogs, e.g. "D:\Out\Pumps.zip" stores "D:\Out\".
            string[] firstPaths = setname.Split('\\');
            string destPath = "";
            for (int i = 0; i < (firstPaths.Length - 1); i++)
            {
                destPath = destPath + firstPaths[i] + "\\";
            }
            AppInfo.SettingFile.RecentFilesSettings.DefaultDocumentPath = destPath;

            try
            {
                using (Ionic.Zip.ZipFile zip1 = new Ionic.Zip.ZipFile())
                {
                    // DotNetZip puts the folder's top-level files at the archive root, which is
                    // where the import expects def_<name>.xml, <name>.png and <name>.zip.
                    zip1.AddDirectory(path);
                    zip1.Save(setname);
                }
            }
            catch (Exception e)
            {
                // Any archive error is reported once and the command fails.
                MessageBoxResult overWriteResult = SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Zip_Archive_Error", "IDS_Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true when an exception stopped the copy and false otherwise, including when the
        /// source folder does not exist.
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
