/*
 * Resets an unlocked user-stored library group's picture to the bundled ImportGroup-32x32.png
 * icon. If the group's current image exists under DefaultUserGroupsDir, it is deleted and the
 * default icon is copied in under the same name, after which the stored groups are reloaded and
 * the library view refreshed. A locked group gets a warning box and false. DirectoryCopy is a
 * recursive folder-copy helper.
 */
using System.IO;
using System;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Library;
using System.Windows;

namespace SafePLC.Core.Commands
{
    class GroupChangePictureToDefaultCommand : BaseCommand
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

                string RecentFile = "";

                RecentFile = SafePLC.AppInfo.SettingFile.RecentFilesSettings.DefaultDocumentPath;

                // Example: for a group shown as Pumps, the file
                // DefaultUserGroupsDir\Pumps\Pumps.png must already exist. Otherwise nothing is
                // reset and true is still returned.
                if (File.Exists(AppInfo.Paths.DefaultUserGroupsDir + @"\" + aObj.DisplayName + @"\" + aObj.DisplayName + ".png"))
                {

                    // Any failure is swallowed. If it happens after the delete, the group has no
                    // image and no reload takes place.
                    try
                    {
                        // The delete comes first because File.Copy without the overwrite flag
                        // fails when the target exists.
                        File.Delete(AppInfo.Paths.DefaultUserGroupsDir + @"\" + aObj.DisplayName + @"\" + aObj.DisplayName + ".png"); // delete old images
                        // The source icon is looked up under the executing folder's
                        // Resources\Branding\Default\Icons path.
                        File.Copy(AppInfo.Paths.ExecutingDir + @"\Resources\Branding\Default\Icons\ImportGroup-32x32.png", AppInfo.Paths.DefaultUserGroupsDir + @"\" + aObj.DisplayName + @"\" + aObj.DisplayName + ".png"); // create new image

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
                // A locked group is left untouched; the message box result is not inspected.
                MessageBoxResult result = SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Group_Is_Locked", "IDS_Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }


        }


        #region ExportionHelper
        /// <summary>
        /// Copies all files from sourceDirName into destDirName with overwrite, creates the
        /// destination if needed, and recurses into subfolders when copySubDirs is true. It returns
        /// true only when an exception stopped the copy, and files copied before that stay in
        /// place. A missing source gives false.
        /// </summary>
        static private bool DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            DirectoryInfo sourceDir = new DirectoryInfo(sourceDirName);

            try
            {
                if (sourceDir.Exists)
                {
                    // Subfolders are listed before the destination is created, so a destination
                    // inside the source is not copied into itself at this level.
                    DirectoryInfo[] dirs = sourceDir.GetDirectories();
                    if (!Directory.Exists(destDirName))
                    {
                        Directory.CreateDirectory(destDirName);
                    }

                    FileInfo[] files = sourceDir.GetFiles();
                    foreach (FileInfo file in files)
                    {
                        string temppath = Path.Combine(destDirName, file.Name);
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
