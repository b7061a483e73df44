/*
 * Imports user library groups from one or more zip archives picked in a file dialog. Each archive
 * is unpacked into a shared temp folder under the user groups directory. It is then checked for
 * exactly three files: def_<name>.xml, <name>.png and an inner <name>.zip. If no group folder of
 * that name exists yet, the temp folder is renamed to the group folder and the library views are
 * reloaded. The temp folder is cleared between archives, and failures are gathered into one
 * warning after the loop; a recursive directory copy helper sits beside the command.
 */
namespace SafePLC.Core.Commands
{
    using System;
    using System.IO;
    using System.Windows;

    using Ionic.Zip;

    using Microsoft.Win32;

    using SafePLCBase.Configuration;

    /// <summary>
    /// Import group command.
    /// </summary>
    internal sealed class ImportGroupCommand : BaseCommand
    {
        /// <summary>
        /// The on execute.
        /// </summary>
        /// <param name="parameter">
        /// The parameter.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        protected override bool OnExecute(object parameter)
        {
            string path = string.Empty;
            path = AppInfo.SettingFile.RecentFilesSettings.DefaultDocumentPath;
            // Multiselect lets several archives be imported in one run; RestoreDirectory puts the
            // process working directory back after the dialog closes.
            OpenFileDialog dlg = new OpenFileDialog { Filter = "zip files (*.zip)|*.zip", FilterIndex = 1, InitialDirectory = path, RestoreDirectory = true, Multiselect = true };
            // notfiles marks that at least one archive failed; msg collects group-name conflicts
            // so the final warning can list them.
            bool notfiles = false;
            string msg = string.Empty;

            // ShowDialog returns bool?, so only an explicit false (cancel) ends the command here.
            if (dlg.ShowDialog() == false)
            {
                return false;
            }

            foreach (string zipname in dlg.FileNames)
            {
                try
                {
                    ZipFile zip = new ZipFile(zipname);
                    // GetFullPath normalises the temp folder, keeping its trailing separator, so
                    // the prefix test below compares like with like.
                    string extractDir = Path.GetFullPath(AppInfo.Paths.DefaultUserGroupsDir + "\\temp\\");
                    foreach (ZipEntry entry in zip)
                    {
                        // Each entry name is resolved against the temp folder; a name such as
                        // "..\x.xml" resolves outside it, fails the prefix test and ends the whole
                        // command with false before anything is extracted.
                        string entryPath = Path.GetFullPath(Path.Combine(extractDir, entry.FileName));
                        if (!entryPath.StartsWith(extractDir, StringComparison.OrdinalIgnoreCase))
                        {
                            return false;
                        }
                    }

                    zip.ExtractAll(AppInfo.Paths.DefaultUserGroupsDir + "\\temp\\");
                }
                catch (Exception)
                {
                    // Opening or extracting threw: partial output is removed, the archive counts
                    // as failed and the loop moves on to the next file.
                    if (Directory.Exists(AppInfo.Paths.DefaultUserGroupsDir + "\\temp"))
                    {
                        Directory.Delete(AppInfo.Paths.DefaultUserGroupsDir + "\\temp", true);
                    }

                    notfiles = true;
                    continue;
                }

                DirectoryInfo dir = new DirectoryInfo(AppInfo.Paths.DefaultUserGroupsDir + "\\temp\\");
                FileInfo[] Files = dir.GetFiles();

                // Any file count other than three discards the archive without setting notfiles,
                // so no warning is shown for it.
                if (Files.Length != 3)
                {
                    if (Directory.Exists(AppInfo.Paths.DefaultUserGroupsDir + "\\temp"))
                    {
                        Directory.Delete(AppInfo.Paths.DefaultUserGroupsDir + "\\temp", true);
                    }

                    continue;
                }

                string fileName = string.Empty;
                for (int n = 0; n < Files.Length; n++)
                {
                    if (Files[n].Extension == ".zip")
                    {
                        // The group name is the inner zip name up to its first dot, e.g.
                        // "Pump.v2.zip" gives "Pump", so the other files must be def_Pump.xml and
                        // Pump.png.
                        fileName = Files[n].Name.Split('.')[0];
                    }
                }

                if (File.Exists(AppInfo.Paths.DefaultUserGroupsDir + "\\temp\\def_" + fileName + ".xml"))
                {
                    if (File.Exists(AppInfo.Paths.DefaultUserGroupsDir + "\\temp\\" + fileName + ".png"))
                    {
                        if (File.Exists(AppInfo.Paths.DefaultUserGroupsDir + "\\temp\\" + fileName + ".zip"))
                        {
                            // An existing group folder is never overwritten; its name goes into
                            // msg instead.
                            if (Directory.Exists(AppInfo.Paths.DefaultUserGroupsDir + "\\" + fileName) == false)
                            {
                                // The move turns the temp folder into the group folder, so the
                                // cleanup after this block finds nothing to delete.
                                Directory.Move(AppInfo.Paths.DefaultUserGroupsDir + "\\temp", AppInfo.Paths.DefaultUserGroupsDir + "\\" + fileName);

                                // The stored groups are reloaded first so the refreshed library
                                // view shows the new group.
                                MainVM.LibraryVM.ReloadUserStoredObjects(typeof(MVVM.Model.LibraryStoredGroup));
                                MainVM.DocVM.UpdateLibraryView();
                            }
                            else
                            {
                                msg += fileName + ": " + LocalizationMgr.GetString("IDS_Group_Exists", true) + "\n";
                                if (Directory.Exists(AppInfo.Paths.DefaultUserGroupsDir + "\\temp"))
                                {
                                    Directory.Delete(AppInfo.Paths.DefaultUserGroupsDir + "\\temp", true);
                                }

                                notfiles = true;
                            }
                        }
                        else
                        {
                            notfiles = true;
                        }
                    }
                    else
                    {
                        notfiles = true;
                    }
                }
                else
                {
                    notfiles = true;
                }

                // Clears what is left after a failed check so the next archive is not mixed with
                // leftovers.
                if (Directory.Exists(AppInfo.Paths.DefaultUserGroupsDir + "\\temp"))
                {
                    Directory.Delete(AppInfo.Paths.DefaultUserGroupsDir + "\\temp", true);
                }
            }

            // msg is only ever filled together with notfiles, so this case means failures without
            // name conflicts and shows the generic resource warning; the command returns false
            // even if other archives were imported.
            if (notfiles == true && msg == string.Empty)
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Group_Not_Correct", "IDS_Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            if (notfiles == true && msg != string.Empty)
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(msg, "IDS_Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copies every file of sourceDirName into destDirName, overwriting existing ones, and
        /// recurses into subfolders when copySubDirs is set. It returns true only when an exception
        /// was caught at this level; a missing source returns false, and the results of recursive
        /// calls are ignored.
        /// </summary>
        private static bool DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);

            try
            {
                if (dir.Exists)
                {
                    DirectoryInfo[] dirs = dir.GetDirectories();
                    if (!Directory.Exists(destDirName))
                    {
                        Directory.CreateDirectory(destDirName);
                    }

                    FileInfo[] files = dir.GetFiles();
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
    }
}
