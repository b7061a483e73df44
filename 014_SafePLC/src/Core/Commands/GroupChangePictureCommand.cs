/*
 * Replaces the picture of an unlocked user-stored library group with a PNG the user picks.
 * OnExecute opens a file dialog starting in the default document path. If the group's current
 * image exists, it deletes that image, copies the chosen file into its place, reloads the stored
 * groups and refreshes the library view. A locked group gets a warning box instead. DirectoryCopy
 * is a recursive folder-copy helper.
 */
using Microsoft.Win32;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Library;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace SafePLC.Core.Commands
{
    class GroupChangePictureCommand : BaseCommand
    {
        /// <summary>
        /// Enabled for any parameter; OnExecute expects a LibraryStoredGroup.
        /// </summary>
        public override bool CanExecute(object parameter)
        {

            // check type
            var aObj = parameter as ILibExportableObjectM;
            return true;
        }


        protected override bool OnExecute(object parameter)
        {


            var aObj = parameter as LibraryStoredGroup;
            if (aObj.IsLocked == false)
            {

                // read last directory from confing file
                string RecentFile = "";

                RecentFile = SafePLC.AppInfo.SettingFile.RecentFilesSettings.DefaultDocumentPath;


                var myOpenFileDlg = new OpenFileDialog
                {
                    Filter = "png files (*.png)|*.png",
                    FilterIndex = 1,
                    InitialDirectory = RecentFile,
                    RestoreDirectory = true,
                    Multiselect = false
                };


                // Cancelling the dialog returns false, leaving the files untouched.
                if (myOpenFileDlg.ShowDialog() == false)
                    return false;

                // Example: for a group shown as Pumps, the target is
                // DefaultUserGroupsDir\Pumps\Pumps.png. If that file is missing, nothing is copied
                // and the command still returns true.
                if (File.Exists(AppInfo.Paths.DefaultUserGroupsDir + @"\" + aObj.DisplayName + @"\" + aObj.DisplayName + ".png"))
                {

                    // Any failure is swallowed. If it happens after the delete, the group is left
                    // without an image and the library is not reloaded.
                    try
                    {
                        // The delete comes first because File.Copy without the overwrite flag
                        // fails when the target exists.
                        File.Delete(AppInfo.Paths.DefaultUserGroupsDir + @"\" + aObj.DisplayName + @"\" + aObj.DisplayName + ".png"); // delete old images
                        File.Copy(myOpenFileDlg.FileName, AppInfo.Paths.DefaultUserGroupsDir + @"\" + aObj.DisplayName + @"\" + aObj.DisplayName + ".png"); // create new image
                        var aNewSource = MainVM.LibraryVM.ReloadUserStoredObjects(typeof(LibraryStoredGroup)); // then reload them
                        MainVM.DocVM.UpdateLibraryView();

                    }
                    catch (Exception)
                    {
                    }
                }

                return true;
            }
            else
            {
                // A locked group is left untouched; the message box result is not inspected, and
                // false is returned.
                MessageBoxResult result = SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Group_Is_Locked", "IDS_Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }


        }


        #region ExportionHelper
        /// <summary>
        /// Copies every file of sourceDirName into destDirName, overwriting, and creates the
        /// destination if needed; it recurses into subfolders when copySubDirs is true. Returns
        /// true only when an exception ended the copy early, leaving the files copied so far in
        /// place. A missing source returns false with nothing copied.
        /// </summary>
        static private bool DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            DirectoryInfo sourceDir = new DirectoryInfo(sourceDirName);

            try
            {
                if (sourceDir.Exists)
                {
                    // Subfolders are listed before the destination is created, so a destination
                    // inside the source is not picked up at this level.
                    DirectoryInfo[] dirs = sourceDir.GetDirectories();
                    if (!Directory.Exists(destDirName))
                    {
                        Directory.CreateDirectory(destDirName);
                    }

                    FileInfo[] files = sourceDir.GetFiles();
                    foreach (FileInfo file in files)
                    {
                        string temppath = Path.Combine(destDirName, file.Name);
                        // The overwrite flag lets a repeated copy replace existing files instead
                        // of throwing.
                        file.CopyTo(temppath, true);
                    }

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
            catch (Exception)
            {
                return true;
            }

            return false;
        }
        #endregion
    }
}
