using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using SafePLC.MVVM.ViewModel.Document;
using Microsoft.Win32;
using System.IO;
using SafePLC.MVVM.ViewModel;
using SafePLCBase.Core;


namespace SafePLC.Core.Commands
{
    /// <summary>
    /// Reads everything it needs from MainVM and the application settings rather than from the
    /// command parameter.
    /// </summary>
    internal sealed class CopyToSDCardCommand : BaseCommand
    {

        #region Overrides

        /// <summary>
        /// Returns true after a copy that DirectoryCopy reports as error-free, and also when the
        /// master selection list returns no index. Every other path returns false.
        /// </summary>
        protected override bool OnExecute(object parameter)
        {
            string paramString = (string)parameter;
            

            string zipFileName = string.Format("{0}.{1}", Constants.LibraryDefaultFileName, SafePLCBase.Core.Utilities.LibraryFileExtension.zip);
            if (!string.IsNullOrEmpty(MainVM.LastExportedLibraryPath))
            {
                zipFileName = Path.GetFileName(MainVM.LastExportedLibraryPath);
            }
            string InitialPath = "";

            // Compiled project folders are looked up under the default document path. If that
            // directory is missing, the base becomes an empty string, so the bin paths built below
            // start with a backslash.
            InitialPath = AppInfo.SettingFile.RecentFilesSettings.DefaultDocumentPath;
            if (!Directory.Exists(InitialPath))
            {
                InitialPath = "";
            }
            // A project without a current file path is treated as not compiled: the final else
            // branch shows IDS_No_Compiled_Project.
            if (MainVM.CurrentFilePath != null)
            {
                var index = MainVM.CurrentFilePath.LastIndexOf('.');
                var filepath = MainVM.CurrentFilePath.Substring(0, index);
                // Only real master devices from the logical tree are considered. The condition
                // below narrows them by DefaultNameIDS using exact, case-sensitive string
                // comparison.
                IEnumerable<LogicalDeviceVM> devices = MainVM.DocVM.LogicalTreeVM.RealMasterDevicesVM;
                int masternum = 0;
                List<string> masters = new List<string>();
                foreach (LogicalDeviceVM device in devices)
                {
                    if(device.DefaultNameIDS == "PSC1-C-10-MC" || device.DefaultNameIDS == "PSC1-C-10-FB1" || device.DefaultNameIDS == "PSC1-C-10-FB2"
                        || device.DefaultNameIDS == "PSC1-C-10-SDM1-MC" || device.DefaultNameIDS == "PSC1-C-10-SDM1-FB1" || device.DefaultNameIDS == "PSC1-C-10-SDM1-FB2"
                        || device.DefaultNameIDS == "PSC1-C-10-SDM2-MC" || device.DefaultNameIDS == "PSC1-C-10-SDM2-FB1" || device.DefaultNameIDS == "PSC1-C-10-SDM2-FB2"
                        || device.DefaultNameIDS == "PSC1-C-100-MC" || device.DefaultNameIDS == "PSC1-C-100-FB1" || device.DefaultNameIDS == "PSC1-C-100-FB2"
                        || device.DefaultNameIDS == "PSC1-C-10-FB1-PBPS" || device.DefaultNameIDS == "PSC1-C-10-FB1-PNPS" || device.DefaultNameIDS == "PSC1-C-10-FB1-ECFS"
                        || device.DefaultNameIDS == "PSC1-C-10-FB1-MT" || device.DefaultNameIDS == "PSC1-C-10-SDM1-FB1-PNPS" || device.DefaultNameIDS == "PSC1-C-10-SDM1-FB1-ECFS"
                        || device.DefaultNameIDS == "PSC1-C-10-SDM1-FB1-MT" || device.DefaultNameIDS == "PSC1-C-10-SDM1-FB2-PBPS" || device.DefaultNameIDS == "PSC1-C-10-SDM2-FB1-PNPS"
                        || device.DefaultNameIDS == "PSC1-C-10-SDM2-FB1-ECFS" || device.DefaultNameIDS == "PSC1-C-10-SDM2-FB1-MT" || device.DefaultNameIDS == "PSC1-C-10-SDM2-FB2-PBPS"
                        || device.DefaultNameIDS == "PSC1-C-10-FB10-MT" || device.DefaultNameIDS == "PSC1-C-10-FB10" || device.DefaultNameIDS == "PSC1-C-10-FB20" 
                        || device.DefaultNameIDS == "PSC1-C-10-SDM1-FB10" || device.DefaultNameIDS == "PSC1-C-10-SDM1-FB10-MT" || device.DefaultNameIDS == "PSC1-C-10-SDM1-FB20"
                        || device.DefaultNameIDS == "PSC1-C-10-SDM2-FB10" || device.DefaultNameIDS == "PSC1-C-10-SDM2-FB10-MT" || device.DefaultNameIDS == "PSC1-C-10-SDM2-FB20" 
                        || device.DefaultNameIDS == "PSC1-C-100-FB10" || device.DefaultNameIDS == "PSC1-C-100-FB10-MT" || device.DefaultNameIDS == "PSC1-C-100-FB20")
                    {
                        // Labels are numbered in iteration order. With two matching devices named
                        // A and B, the list shows "Master 0: A" and "Master 1: B", and index 1
                        // later selects the folder ending in "_Master_1_MC".
                        masters.Add ("Master " + masternum.ToString() + ": " + device.Name);
                        masternum++;

                    }
                    
                }
                IEnumerable<string> mastersdisplay = masters;
                IEnumerable<string> mastersprocess = masters;
                string docname = MainVM.DocVM.Name;

                // Copying needs a named document, no pending compilation changes and at least one
                // matching master. Otherwise the else branch chooses between a not-compiled
                // message and a no-master-device message.
                if (docname != null && !MainVM.DocVM.IsCompilationDirty && masternum > 0)
                {
                    //if actual compiled file exists
                    bool exists = true;
                    // With two or more masters, the output is expected in one folder per master,
                    // suffixed with its zero-based number.
                    if (masternum > 1)
                    {
                        for (int i = 0; i < masternum; i++)
                        {
                            // For document "Plant" and three masters, this checks
                            // "Plant_Master_0_MC\bin" through "Plant_Master_2_MC\bin" under the
                            // base path. A single missing folder blocks the copy for every master.
                            if (!Directory.Exists(InitialPath + "\\" + docname + "_Master_" + i.ToString() + "_MC" + "\\bin"))
                            {
                                exists = false;
                            }

                        }
                        if (exists)
                        {
                            // The list starts with entry 0 selected. The returned index matches
                            // the Master number in the folder names because both come from the
                            // same ordered list.
                            int? masterIndex = SafePlcApi.Current.SimpleDialogProvider.ShowSingleSelectionListBox("IDS_Select_Master_Label", "IDS_Select_Device_For_Copy_To_SDHC_Card_Label", mastersdisplay, 0);

                            // When no index comes back, no save dialog is shown and the method
                            // falls through to return true.
                            if (masterIndex != null)
                            {
                                // The save dialog serves only to choose a target folder: the file
                                // name is prefilled with localized text, and only the directory
                                // part of the chosen name is used.
                                SaveFileDialog fileDialog = new SaveFileDialog()
                                {
                                    Title = LocalizationMgr.GetString("IDS_Choose_SDHC_Card", true),
                                    Filter = "",
                                    InitialDirectory = InitialPath,
                                    FileName = LocalizationMgr.GetString("IDS_Choose_SDHC_Card", true)
                                };

                                if (!fileDialog.ShowDialog().Value)
                                {
                                    return false;
                                }

                                // Drops the last path segment and keeps a trailing backslash. For
                                // example, "E:\Cards\card" gives "E:\Cards\", so the copy goes to
                                // "E:\Cards\bin".
                                string[] firstPaths = fileDialog.FileName.Split('\\');
                                string destPath = "";
                                for (int i = 0; i < (firstPaths.Length - 1); i++)
                                {
                                    destPath = destPath + firstPaths[i] + "\\";
                                }

                                bool errCopyFiles = false;
                                // Copies the selected master's bin folder including all
                                // subfolders; the nullable index is concatenated as its number
                                // text.
                                errCopyFiles = DirectoryCopy(InitialPath + "\\" + docname + "_Master_" + masterIndex + "_MC" + "\\bin", destPath + "bin", true);

                                // DirectoryCopy returns true on failure, so a true result here
                                // means the copy did not finish.
                                if (errCopyFiles)
                                {
                                    //error message cannot copy files
                                    MessageBoxResult overWriteResult4 = SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Files_Could_Not_Be_copied", "IDS_Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                    return false;
                                }
                            }
                            return true;

                        }
                        else
                        {
                            //error message: cannot find bin
                            MessageBoxResult overWriteResult = SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_No_Project_Files", "IDS_Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }

                    }
                    else
                    {
                        // With exactly one master, the folder carries no master number, for
                        // example "Plant_MC\bin".
                        if (!Directory.Exists(InitialPath + "\\" + docname + "_MC" + "\\bin"))
                        {
                            exists = false;
                        }
                        if (exists)
                        {
                            // The selection list is still shown even though it holds a single
                            // entry.
                            int? masterIndex = SafePlcApi.Current.SimpleDialogProvider.ShowSingleSelectionListBox("IDS_Select_Master_Label", "IDS_Select_Device_For_Copy_To_SDHC_Card_Label", mastersdisplay, 0);

                            if (masterIndex != null)
                            {
                                SaveFileDialog fileDialog = new SaveFileDialog()
                                {
                                    Title = LocalizationMgr.GetString("IDS_Choose_SDHC_Card", true),
                                    Filter = "",
                                    InitialDirectory = InitialPath,
                                    FileName = LocalizationMgr.GetString("IDS_Choose_SDHC_Card", true)
                                };

                                if (!fileDialog.ShowDialog().Value)
                                {
                                    return false;
                                }

                                string[] firstPaths = fileDialog.FileName.Split('\\');
                                string destPath = "";
                                for (int i = 0; i < (firstPaths.Length - 1); i++)
                                {
                                    destPath = destPath + firstPaths[i] + "\\";
                                }

                                bool errCopyFiles = false;
                                // Unlike the multi-master case, subfolders are not copied here:
                                // only the files directly inside bin reach the target.
                                errCopyFiles = DirectoryCopy(InitialPath + "\\" + docname + "_MC" + "\\bin", destPath + "bin", false);

                                if (errCopyFiles)
                                {
                                    //error message cannot copy files
                                    MessageBoxResult overWriteResult4 = SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Files_Could_Not_Be_copied", "IDS_Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                    return false;
                                }
                            }
                            return true;

                        }
                        else
                        {
                            //error message: cannot find bin
                            MessageBoxResult overWriteResult = SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_No_Project_Files", "IDS_Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            return false;
                        }

                    }
                }
                else
                {
                    //error message: not exists, you should compiled it
                    if(masternum > 0)
                    {
                        // A dirty or unnamed document that has masters gets the not-compiled
                        // message. When no device matches the list at all, IDS_No_MC_Card_Device
                        // is shown instead.
                        MessageBoxResult overWriteResult = SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_No_Compiled_Project", "IDS_Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                    else
                    {
                        MessageBoxResult overWriteResult = SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_No_MC_Card_Device", "IDS_Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                    return false;
                }
            }
            //message that you should first save file
            else
            {
                MessageBoxResult overWriteResult = SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_No_Compiled_Project", "IDS_Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            // Reached only in the multi-master case when a bin folder is missing, after the
            // IDS_No_Project_Files message has been shown.
            return false;
        }

        #endregion Overrides

        /// <summary>
        /// Copies the files of sourceDirName into destDirName, creating it if needed, and recurses
        /// into subfolders when copySubDirs is true. The return value is an error flag: true when
        /// an exception was caught, false otherwise. It is also false when the source does not
        /// exist and nothing was copied.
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
                        // Files with the same name already in the target are overwritten.
                        file.CopyTo(temppath, true);
                    }

                    // If copying subdirectories, copy them and their contents to new location.
                    if (copySubDirs)
                    {
                        foreach (DirectoryInfo subdir in dirs)
                        {
                            string temppath = Path.Combine(destDirName, subdir.Name);
                            // A failed nested copy returns true at once, so the remaining
                            // subfolders at this level are skipped.
                            if (DirectoryCopy(subdir.FullName, temppath, copySubDirs))
                            {
                                return true;
                            }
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
