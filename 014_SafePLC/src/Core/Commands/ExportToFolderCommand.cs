/*
 * Exports a library group to a zip archive the user names in a save dialog. The parameter may be a
 * LibraryStoredGroup, which is used directly, or a LogicalGroupM. A LogicalGroupM is first
 * exported to the user library, and the reloaded library is then searched for the stored group by
 * its saved name. The group's folder is zipped with DotNetZip, and the folder of the chosen
 * archive becomes the new default document path.
 */
using System.Collections.Generic;
using SafePLC.MVVM.ViewModel;
using System.IO;
using Ionic.Zip;
using SafePLC.MVVM.Model;
using System;
using SafePLC.MVVM.ViewModel.Library;
using SafePLC.MVVM.ViewModel.Document.Export;
using Microsoft.Win32;
using System.Windows;

namespace SafePLC.Core.Commands
{
    class ExportToFolderCommand : BaseCommand
    {
        /// <summary>
        /// Always enabled; null or unsupported parameters are rejected in OnExecute instead.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            return true;
        }

        protected override bool OnExecute(object parameter)
        {
            if(parameter == null)
                return false;

            // Null when the parameter is a LogicalGroupM; the branch below fills it from the
            // reloaded library.
            var libGroup = parameter as LibraryStoredGroup;

            if (parameter is LogicalGroupM)
            { 
                var group = parameter as LogicalGroupM;
                if (group == null)
                    return false;

                string savedName;
                // Exporting to the library comes first because the zip is made from the stored
                // group's folder. A cancelled or failed export ends the command.
                if (!group.ExportToLibrary("IDS_Export_To_Folder", out savedName, false))
                    return false;

                var l = MainVM.DocVM.Library.ReloadUserStoredObjects(typeof (LibraryStoredGroup));

                MainVM.DocVM.UpdateLibraryView();

                // Every top-level library node is expanded. The break leaves only the inner loop,
                // so the last node holding a child named savedName decides libGroup.
                foreach (var a in l)
                {
                    a.IsExpanded = true;

                    foreach (var child in a.Children)
                    {
                        if (child.Name.Equals(savedName))
                        {
                            libGroup = child.LibObject as LibraryStoredGroup;
                            break;
                        }
                    }
                }
            }

            if(libGroup == null)
                return false;


            string pathToSource = libGroup.PathToFolder;

            // No archive is made when the group folder is missing on disk.
            if (!System.IO.Directory.Exists(pathToSource))
                return false;

            string defaultFolder = "";
            defaultFolder = AppInfo.SettingFile.RecentFilesSettings.DefaultDocumentPath;
            if (!Directory.Exists(defaultFolder))
                defaultFolder = "";

            var saveDialog = new SaveFileDialog()
            {
                Title = LocalizationMgr.GetString("IDS_Choose_SaveFolder"),
                Filter = "zip files (*.zip)|*.zip",
                InitialDirectory = defaultFolder,
                FileName = libGroup.DisplayName,                    //proposed name
            };

            if (!saveDialog.ShowDialog().Value)
                return false;

            string pathToDestination = saveDialog.FileName;

            // Stores the chosen archive's folder with a trailing backslash, for example
            // "D:\Export\Group.zip" gives "D:\Export\". This happens before the zip is written, so
            // the new default is kept even when zipping fails.
            string[] split = pathToDestination.Split('\\');
            string tempPath = "";
            for (int i = 0; i < split.Length - 1; i++)
            {
                tempPath = tempPath + split[i] + "\\";
            }
            AppInfo.SettingFile.RecentFilesSettings.DefaultDocumentPath = tempPath;

            try
            {

                using (ZipFile zip = new ZipFile())
                {
                    // AddDirectory puts the folder's top-level files at the root of the archive
                    // and adds subfolders recursively.
                    zip.AddDirectory(pathToSource);       //source file path
                    zip.Save(pathToDestination);          //destination file path
                }
            }
            catch (Exception)
            {
                // Any zip error is shown as a warning and ends the command with false.
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Zip_Archive_Error", "IDS_Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }


            return true;
        }

        /// <summary>
        /// Error-flag copy helper: returns true when an exception was caught, false otherwise,
        /// including when the source folder is missing. An exception inside a subfolder is caught
        /// by that nested call, whose result is ignored here, so the loop goes on with the next
        /// subfolder.
        /// </summary>
        private static bool DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {

            var dir = new DirectoryInfo(sourceDirName);
            DirectoryInfo[] dirs;
            try
            {
                if (dir.Exists)
                {
                    dirs = dir.GetDirectories();
                    if (!Directory.Exists(destDirName))
                    {
                        Directory.CreateDirectory(destDirName);
                    }
                    var files = dir.GetFiles();
                    foreach (var file in files)
                    {
                        string temppath = Path.Combine(destDirName, file.Name);
                        file.CopyTo(temppath, true);
                    }

                    // If copying subdirectories, copy them and their contents to new location.
                    if (copySubDirs)
                    {
                        foreach (var subdir in dirs)
                        {
                            string temppath = Path.Combine(destDirName, subdir.Name);
                            DirectoryCopy(subdir.FullName, temppath, copySubDirs);
                        }
                    }
                }
            }
            catch (Exception)
            {
                return true;
            }
            return false;
        }

    }
}
