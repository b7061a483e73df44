/*
 * Compiles the active document's logical configuration master by master and reports the result.
 * After a hardlock check, it clears every master's previous configuration, rejects one fixed
 * five-child network layout and validates the master-to-master network. Only when those checks
 * pass does each master get a ConfigurationMgr that resets, prepares, compiles and writes its
 * configuration and then saves it beside the project file. All messages gather in one
 * InlineCompilerResult. A single compilationFailed flag, which any step can set, decides the final
 * dialog, the message-window line and the document's IsCompilationDirty state.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using SafePLC.Core.Compiler;
using SafePLC.Core.Configuration;
using SafePLC.MVVM.ViewModel.Document;
using AlneZo.SharedEnums;
using System.IO;

namespace SafePLC.Core.Commands
{
    //////////////////////
    /// Compile Logical = Validate Devices, Validate Scheme, Create Configuration
    //////////////////////

    #region Logical

    internal sealed class CompileCommand : UndoBaseCommand
    {
        #region Constructor

        /// <summary>
        /// CompileCommand constructor
        /// </summary>
        public CompileCommand() : base("IDS_Undo_Compile") { }

        /// <summary>
        /// Enabled only when the base command allows it and the logical tree holds at least one
        /// real master device, since compilation works per master.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            if (!base.CanExecute(parameter))
            {
                return false;
            }

            return ActiveDocument.LogicalTreeVM.RealMasterDevicesVM.Any();
        }

        #endregion

        /// <summary>
        /// Returns false only when no document is open or the hardlock check fails; a compilation
        /// with errors still returns true and signals failure through the dialog, the message
        /// window and IsCompilationDirty.
        /// </summary>
        protected override bool OnExecute(object parameter)
        {
            if (ActiveDocument == null)
                return false;

            // Compilation is blocked when CheckLock reports zero or less, unless IsDeveloper
            // returns true, which lets the run go on without a key.
            if (SafePlcApi.Current.Hardlock.CheckLock() <= 0 && !SafePlcApi.Current.Hardlock.IsDeveloper())
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(LocalizationMgr.GetString("IDS_Hardlock_Not_Found", true),
                    LocalizationMgr.GetString("IDS_Warning", true));
                return false;
            }

            // The stopwatch spans the whole run, failed masters included, and feeds both the log
            // line and the rounded time in the success message.
            var stopwatch = new Stopwatch();
            stopwatch.Start();
            var compilationFailed = false;

            SafePlcApi.Current.Main.MessageWindow.AddDiLine(LocalizationMgr.GetString("IDS_Compiling", true), MessageKind.LinkLine);

            // Clears the configuration of every master up front, so a master that is skipped or
            // fails below carries no configuration from an earlier run.
            ActiveDocument.LogicalTreeVM.RealMasterDevicesVM.ToList().ForEach(dev =>
            {
                dev.ModelAsLogicalDeviceM.DeviceConfiguration = null;
            });

            // compilerResult gathers every message shown in the compilation output; each master
            // also gets its own result, which is joined into this one.
            InlineCompilerResult compilerResult = new InlineCompilerResult();
            compilerResult.Initialize(ActiveDocument);

            // Matches one fixed tree shape: a NetworkVM first, exactly five children, and a
            // LogicalDeviceVM in the fifth place; a tree with four or six children skips the name
            // test.
            if (ActiveDocument.LogicalTreeVM.ChildrenVM.ElementAt(0).GetType() == typeof(NetworkVM) &&
                ActiveDocument.LogicalTreeVM.ChildrenVM.Count() == 5 &&
                ActiveDocument.LogicalTreeVM.ChildrenVM.ElementAt(4).GetType() == typeof(LogicalDeviceVM))
            {
                // When the fifth device's DefaultNameIDS is one of these six names, a message is
                // added and the run is marked failed, which also keeps every master below from
                // compiling.
                if (ActiveDocument.LogicalTreeVM.ChildrenVM.ElementAt(4).DefaultNameIDS == "PSC1-C-10-FB1" ||
                    ActiveDocument.LogicalTreeVM.ChildrenVM.ElementAt(4).DefaultNameIDS == "PSC1-C-10-SDM1-FB1" ||
                    ActiveDocument.LogicalTreeVM.ChildrenVM.ElementAt(4).DefaultNameIDS == "PSC1-C-10-SDM2-FB1" ||
                    ActiveDocument.LogicalTreeVM.ChildrenVM.ElementAt(4).DefaultNameIDS == "PSC1-C-10-FB2" ||
                    ActiveDocument.LogicalTreeVM.ChildrenVM.ElementAt(4).DefaultNameIDS == "PSC1-C-10-SDM1-FB2" ||
                    ActiveDocument.LogicalTreeVM.ChildrenVM.ElementAt(4).DefaultNameIDS == "PSC1-C-10-SDM2-FB2")
                {
                    // Temporary stub for network between 2 compact PCRs and manual test of configuration
                    compilerResult.Add(LocalizationMgr.GetString("IDS_SMMC_CompactDevice_Check_By_Compile", true) + "\n\n");
                    compilationFailed = true;
                }
            }

            //validation of mastertomaster network
            if (MainVM.DocVM.LogicalTreeVM.MasterToMasterNetwork != null)
            {
                MainVM.DocVM.LogicalTreeVM.MasterToMasterNetwork.UpdateProperties(false);
                // PrintValidationResults writes the network's findings into the output; any
                // non-whitespace text from GetValidationResults(true) counts as a failure, sets
                // the error flag and keeps every master from compiling.
                SchemeCompiler.PrintValidationResults(compilerResult, MainVM.DocVM.LogicalTreeVM.MasterToMasterNetwork);

                if (!string.IsNullOrWhiteSpace(MainVM.DocVM.LogicalTreeVM.MasterToMasterNetwork.GetValidationResults(true)))
                {
                    compilerResult.SetErrorFlag();
                    compilationFailed = true;
                }
            }

            // Masters are compiled only when neither the fixed-layout check nor the network
            // validation failed.
            if (!compilationFailed)
            {
                // logMastersCount decides whether saved files get a per-master suffix; masterN
                // starts at -1 and is raised at the top of each pass, so the first master is 0 and
                // skipped masters still use up their index.
                var logMastersCount = ActiveDocument.LogicalTreeVM.RealMasterDevicesVM.Count();
                var masterN = -1;

                //this cycle is for masters
                foreach (var masterManager in ActiveDocument.LogicalTreeVM.RealMasterDevicesVM)
                {
                    masterN++;
                    // Each master compiles into its own result, so its ErrorOccured flag tells
                    // this master's outcome apart from the others before the result is merged.
                    InlineCompilerResult localCompilerResult = new InlineCompilerResult();
                    localCompilerResult.Initialize(ActiveDocument);

                    String strException = null;
                    // The constructor reports a problem through strException rather than a return
                    // value; a non-empty string skips this master with continue, leaving its
                    // configuration null.
                    var configurationManager = new ConfigurationMgr(masterManager, ref strException);
                    if (!string.IsNullOrEmpty(strException))
                    {
                        compilerResult.Add(strException);
                        compilationFailed = true;
                        continue;
                    }
                    // The configuration is reset before PrepareConfiguration, which returns false
                    // with a message in strException to stop this master.
                    configurationManager.ResetConfiguration(masterManager);
                    if(!configurationManager.OpCodeCompiler.PrepareConfiguration(masterManager, configurationManager, ref strException))
                    {
                        compilerResult.Add(strException);
                        compilationFailed = true;
                        continue;
                    }

                    // GetCompilerResult fills localCompilerResult with the compiled scheme text
                    // and messages; its Text is what Write stores later.
                    SchemeCompiler.GetCompilerResult(configurationManager, masterManager, localCompilerResult);


                    // A blank line separates master outputs, and the first master in the list gets
                    // none.
                    if (masterManager != ActiveDocument.LogicalTreeVM.RealMasterDevicesVM.First())
                    {
                        compilerResult.Add("\r\n");
                    }

                    string resultString = "";

                    // The header names the master and states success or failure; it is added
                    // before the master's own messages are joined.
                    if (!localCompilerResult.ErrorOccured)
                    {
                        resultString = LocalizationMgr.GetStringFormat("IDS_Compilation_successfully_finished_Assembler_code", masterManager.Name);
                    }
                    else
                    {
                        resultString = LocalizationMgr.GetStringFormat("IDS_Compilation_failed_with_following_errors", masterManager.Name);
                    }

                    compilerResult.Add(resultString + "\r\n\r\n");
                    compilerResult.JoinCompilerResult(localCompilerResult);

                    // A master with compile errors stops here, so nothing is written or saved for
                    // it.
                    if (localCompilerResult.ErrorOccured)
                    {
                        compilationFailed = true;
                        continue;
                    }

                    // strException is checked again because it is passed by reference to
                    // PrepareConfiguration and may hold text even when that call returned true.
                    if (!string.IsNullOrEmpty(strException))
                    {
                        compilerResult.Add(strException);
                        compilationFailed = true;
                        continue;
                    }

                    //master device found to know what file name to use
                    if (configurationManager.Write(masterManager, localCompilerResult.Text, ref strException))
                    {
                        // Files are saved only after Write succeeds. With a project path, the base
                        // name is the path up to its last dot: a single master uses it as is, and
                        // several add _<localized Master>_<masterN>, so Plant.xyz and the second
                        // master give Plant_<Master>_1.
                        if (!string.IsNullOrEmpty(MainVM.CurrentFilePath))
                        {
                            var iLast = MainVM.CurrentFilePath.LastIndexOf('.');
                            if (iLast != -1)
                            {
                                var partFileName = MainVM.CurrentFilePath.Substring(0, iLast);
                                if (logMastersCount == 1)
                                {
                                    configurationManager.SaveToFile(masterManager, partFileName);
                                }
                                else
                                {
                                    configurationManager.SaveToFile(masterManager, partFileName + "_" + LocalizationMgr.GetString("IDS_Master", true) + "_" + masterN);
                                }
                            }
                        }
                        else
                        {
                            //save to testing folder on the development machine
                            if (Environment.MachineName == "DEVHOST1")
                            {
                                // Without a project path, files are saved only on a machine with
                                // the fixed name tested above, to a fixed folder, using the same
                                // single or indexed naming.
                                if (logMastersCount == 1)
                                {
                                    configurationManager.SaveToFile(masterManager, @"e:\SafePLC\testing\currentConfigurationData");
                                }
                                else
                                {
                                    configurationManager.SaveToFile(masterManager, @"e:\SafePLC\testing\currentConfigurationData_" + LocalizationMgr.GetString("IDS_Master", true) + "_" + masterN);
                                }
                            }
                        }
                        
                        // Status is read from the ConfigurationMgr type rather than this instance
                        // and is added after the files are saved.
                        compilerResult.Add(ConfigurationMgr.Status);

                        // Write can succeed and still leave text in strException; that text is
                        // reported and counts as a failure, even though the files were already
                        // saved.
                        if (!string.IsNullOrEmpty(strException))
                        {
                            compilerResult.Add(strException);
                            compilationFailed = true;
                        }
                    }
                    else
                    {
                        // A failed Write adds the status, a localized failure line and any
                        // message, and marks the run failed.
                        compilerResult.Add(ConfigurationMgr.Status);
                        compilerResult.Add("\r\n" + LocalizationMgr.GetString("IDS_Creating_of_configuration_failed_with_error", true) + "\r\n");
                        if (!string.IsNullOrEmpty(strException))
                        {
                            compilerResult.Add(strException);
                        }
                        compilationFailed = true;
                    }
                }
            }

            stopwatch.Stop();
            // The divisor is the number of ticks per microsecond, so the quotient counts
            // microseconds and the multiplication turns it into seconds: with a Frequency of
            // 10,000,000 the divisor is 10, and 25,000,000 ticks give 2,500,000, then 2.5 s.
            var nanoseconds = stopwatch.ElapsedTicks / (Stopwatch.Frequency / (1000L * 1000L));
            var compilationTime = nanoseconds * 1e-6;

            MainVM.LogVM.Add("Compilation time: " + compilationTime + " s\r\n");

            // The output view gets the inlines only when the message window view model exists; the
            // log file and the dialogs below do not depend on it.
            if (MainVM.MessageWindowVM != null)
                MainVM.MessageWindowVM.SetCompilationContent(compilerResult.Inlines);

            //save to log file if needed
            if (!string.IsNullOrEmpty(MainVM.CurrentFilePath) && PropertiesProvider.SaveCompilationOutputToLogFile && System.IO.File.Exists(MainVM.CurrentFilePath))
            {
                // The log goes beside the project file, with .log in place of the extension, and
                // only when the setting is on and the project file exists; a write failure is
                // swallowed so it cannot change the compilation outcome.
                var iLast = MainVM.CurrentFilePath.LastIndexOf('.');
                if (iLast != -1)
                {
                    var logFilePath = MainVM.CurrentFilePath.Substring(0, iLast) + ".log";

                    try
                    {
                        System.IO.File.WriteAllText(logFilePath, compilerResult.Text);
                    }
                    catch (Exception)
                    {
                        //ignore
                    }
                }
            }

            // On failure a warning dialog and a message line point to the output; on success the
            // line shows the time rounded up to whole seconds, so 2.5 s is shown as 3.
            if (compilationFailed)
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(LocalizationMgr.GetString("IDS_Compilation_Failed_See_Message_Window", true),
                    LocalizationMgr.GetString("IDS_Warning", true));

                SafePlcApi.Current.Main.MessageWindow.AddDiLine(LocalizationMgr.GetString("IDS_Compilation_Failed_See_Compilation_Output",true),
                    MessageKind.LinkLine);
            }
            else
            {
                SafePlcApi.Current.Main.MessageWindow.AddDiLine(string.Format(LocalizationMgr.GetStringFormat("IDS_Compilation_Successful",
                        Math.Ceiling(compilationTime).ToString("#"))),MessageKind.LinkLine);
            }

            // ShowCompilationOutput is sent in both outcomes, after the content has been set.
            Messenger.Default.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage("ShowCompilationOutput"));

            // The document stays marked for recompilation only when the run failed.
            ActiveDocument.IsCompilationDirty = compilationFailed;

            return true;
        }
    }
    #endregion
}
