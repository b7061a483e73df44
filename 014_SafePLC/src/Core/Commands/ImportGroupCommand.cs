/*
 * Imports one or more zip archives, chosen in an open dialog, as user library groups. Each archive
 * is first checked so that no entry would land outside a shared temp folder, then extracted there.
 * It is accepted only if the root holds "def_<name>.xml", "<name>.png" and "<name>.zip", where the
 * name comes from the zip file found in that root. An accepted folder is moved into the user
 * groups directory under that name and the library is reloaded; the temp folder is removed after
 * every archive, and errors are reported once at the end.
 */
using System.Windows;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Text;
using System;
using System.IO;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Library;
using SafePLC.Core.Interfaces;

namespace SafePLC.Core.Commands
{
    internal sealed class ImportGroupCommand : BaseCommand
    {

        #region Overrides

        /// <summary>
        /// Returns true only when every selected archive was imported. A rejected entry path stops
        /// the whole import with false and shows no message.
        /// </summary>
        protected override bool OnExecute(object parameter)
        {
            string InitialPath = "";

            InitialPath = AppInfo.SettingFile.RecentFilesSettings.DefaultDocumentPath;
            // Leftover temp folders from an earlier run are removed first, so an extraction never
            // mixes with stale files.
            if(Directory.Exists(AppInfo.Paths.DefaultUserGroupsDir + "\\temp"))
            {
                Directory.Delete(AppInfo.Paths.DefaultUserGroupsDir + "\\temp", true);
            }
            if (Directory.Exists(AppInfo.Paths.GroupImportTempDir + "\\temp"))
            {
                Directory.Delete(AppInfo.Paths.GroupImportTempDir + "\\temp", true);
            }
            OpenFileDialog fileDialog = new OpenFileDialog()
            {
                Filter = "zip files (*.zip)|*.zip",
                FilterIndex = 1,
                InitialDirectory = InitialPath,
                RestoreDirectory = true,
                Multiselect = true,
            };

            if (!fileDialog.ShowDialog().Value)
            {
                return false;
            }
            bool errorFilename = false;
            string errorExistingGroups = "";
            foreach (string path in fileDialog.FileNames)
            { // all paths to zip files
                try
                {
                    using(Ionic.Zip.ZipFile zip1 = new Ionic.Zip.ZipFile(path))
                    {
                        // GetFullPath keeps the trailing separator, so a target in a sibling
                        // folder such as "...\temp2\a" does not pass the prefix test.
                        string extractRoot = Path.GetFullPath(AppInfo.Paths.GroupImportTempDir + "\\temp\\");
                        foreach (Ionic.Zip.ZipEntry entry in zip1)
                        {
                            // Entry names are resolved against the root before anything is
                            // written. For example, "..\x.dll" resolves above temp and fails the
                            // check, which returns false at once and leaves the remaining archives
                            // unprocessed.
                            string entryTarget = Path.GetFullPath(Path.Combine(extractRoot, entry.FileName));
                            if (!entryTarget.StartsWith(extractRoot, StringComparison.OrdinalIgnoreCase))
                            {
                                return false;
                            }
                        }
                        zip1.ExtractAll(AppInfo.Paths.GroupImportTempDir + "\\temp\\");
                    }
                    
                }
                catch(Exception e)
                {
                    // An archive that cannot be read or extracted counts as a wrong group: its
                    // files are removed and the next archive is imported.
                    if (Directory.Exists(AppInfo.Paths.GroupImportTempDir + "\\temp"))
                    {
                        Directory.Delete(AppInfo.Paths.GroupImportTempDir + "\\temp", true);
                    }
                    errorFilename = true;
                    continue;
                }

                // Only the root of the extracted folder is scanned. The group name is the text
                // before the first dot of the last .zip file found: "Pumps.zip" gives "Pumps", and
                // "My.Pumps.zip" gives "My". With no .zip file, the name stays empty and the check
                // below looks for "def_.xml", ".png" and ".zip".
                FileInfo[] files = new DirectoryInfo(AppInfo.Paths.GroupImportTempDir + "\\temp\\").GetFiles();
                string groupname = "";
                for (int i = 0; i < files.Length; i++)
                {
                    if (files[i].Extension == ".zip")
                    {
                        groupname = files[i].Name.Split(new string[] { "." }, StringSplitOptions.None)[0];
                    }
                }

                if (File.Exists(AppInfo.Paths.GroupImportTempDir + "\\temp\\def_" + groupname + ".xml")
                    && File.Exists(AppInfo.Paths.GroupImportTempDir + "\\temp\\" + groupname + ".png")
                    && File.Exists(AppInfo.Paths.GroupImportTempDir + "\\temp\\" + groupname + ".zip"))
                {
                    // An existing group with the same name is never overwritten; its name goes
                    // into the conflict text instead.
                    if(!Directory.Exists(AppInfo.Paths.DefaultUserGroupsDir + "\\" + groupname))
                    {
                        // The temp folder itself becomes the group folder, so the cleanup after
                        // this block finds nothing to delete.
                        Directory.Move(AppInfo.Paths.GroupImportTempDir + "\\temp", AppInfo.Paths.DefaultUserGroupsDir + "\\" + groupname);
                        // The library is reloaded and the view updated after each archive that is
                        // imported.
                        MainVM.LibraryVM.ReloadUserStoredObjects(typeof(LibraryStoredGroup));
                        MainVM.DocVM.UpdateLibraryView();
                    }
                    else
                    {
                        // Adds one line per conflicting group, using the localized
                        // IDS_Group_Exists text.
                        errorExistingGroups += groupname + ": " + LocalizationMgr.GetString("IDS_Group_Exists", true) + "\n";
                        if (Directory.Exists(AppInfo.Paths.GroupImportTempDir + "\\temp"))
                        {
                            Directory.Delete(AppInfo.Paths.GroupImportTempDir + "\\temp", true);
                        }
                        errorFilename = true;
                    }
                }
                else
                {
                    errorFilename = true;
                }
                if (Directory.Exists(AppInfo.Paths.GroupImportTempDir + "\\temp"))
                {
                    Directory.Delete(AppInfo.Paths.GroupImportTempDir + "\\temp", true);
                }
            }
            // When only structural errors occurred, the generic IDS_Group_Not_Correct warning is
            // shown. Once any name conflict occurred, the conflict lines are shown instead, even
            // if other archives were also malformed.
            if(errorFilename && errorExistingGroups == "")
            {
                MessageBoxResult overWriteResult = SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Group_Not_Correct", "IDS_Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            if(errorFilename && errorExistingGroups != "")
            {
                MessageBoxResult overWriteResult = SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(errorExistingGroups, "IDS_Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns null when no library system is available. Otherwise it parses a XAML file at a
        /// fixed absolute path and discards the title returned through menuDescTitle.
        /// </summary>
        public FrameworkElement GetDescriptionContent()
        {
            ILibrarySystem lbSystem = SafePlcApi.Current.LibraryProvider.LibrarySystem;
            if(lbSystem == null)
            {
                return null;
            }
            string menuDescTitle = "";
            return lbSystem.ParseXaml<FrameworkElement>("D:\\Desc\\desc_confirm_button.de-de.xaml", ref menuDescTitle);
        }

        #endregion Overrides

        /// <summary>
        /// Copies files and, when asked, subfolders. True signals a caught exception; a failure in
        /// a nested call is caught there, and its result is ignored.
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
            catch(Exception e)
            {
                return true;
            }
            return false;
        }
    }
}
