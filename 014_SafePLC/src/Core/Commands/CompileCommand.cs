/*
 * Compiles every real master device of the active document into its configuration files and
 * reports the merged results. It first reorganizes slave resources and marks each master dirty,
 * then checks the hardlock, clears old configurations and validates the master-to-master network;
 * only when that passes are the dirty masters compiled. For TOC configurations, each resource's
 * slots are compacted, or grouped by owner through SlotWrapper and WrappedSlot, before the
 * configuration is reset, prepared, compiled, written, turned into an FSS file and passed to the
 * LORRITOR step. One someErrors flag and one InlineCompilerResult collect the outcome for the log,
 * the dialogs and the dirty flags.
 */
using System;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using GalaSoft.MvvmLight.Messaging;
using static AlneZo.SharedEnums;
using SafePLC.Core.Compiler;
using SafePLC.Core.Compiler.LORRITOR;
using SafePLC.Core.Configuration;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.Model.ResourceChecker;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel;




namespace SafePLC.Core.Commands
{
    /// <summary>
    /// Command that starts compiling and saves the configuration to the appropriate file of the configuration tool. 
    /// </summary>
    internal sealed class CompileCommand : UndoBaseCommand
    {
        #region Constructors
        /// <summary>
        /// Sets the <see cref="UndoBaseCommand.UndoName"/> by the message id resources.
        /// </summary>
        public CompileCommand()
            : base("IDS_Undo_Compile")
        {
        }
        #endregion

        #region Implementation of ICommand
        /// <summary>
        /// Disabled when there is no current user, no logical tree or no real master device.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            if (!base.CanExecute(parameter))
                return false;

            if (MainVM.CurrentUser == null)
                return false;

            return ActiveDocument.LogicalTreeVM != null && ActiveDocument.LogicalTreeVM.RealMasterDevicesVM.Any();
        }

        /// <summary>
        /// Returns false only without a document or without a hardlock; a run with errors still
        /// returns true and reports them through the output, the dialogs and the dirty flags.
        /// </summary>
        protected override bool OnExecute(object parameter)
        {
            if (ActiveDocument == null)
                return false;

            // Every non-null master is marked dirty here, so the loop below compiles all of them
            // in this run; ToList iterates a copy while the masters are changed.
            foreach (LogicalDeviceVM masterDev in ActiveDocument.LogicalTreeVM.RealMasterDevicesVM.ToList())
            {
                if (masterDev != null)
                {
                    masterDev.ReorganizeResourcesOfSlaves(masterDev.GetResourcesTiedToLogDevAddr());

                    // mark this device as dirty
                    masterDev.IsCompilationDirty = true;
                }
            }

            ActiveDocument.UpdatePropertyGrid();

            // show compilation output
            Messenger.Default.Send(new NotificationMessage("ShowCompilationOutput"));

            // get Hard Key
            if (SafePlcApi.Current.Hardlock.CheckLock() <= 0)
            {
                // A CheckLock result of zero or less stops the command before any compilation,
                // with the masters still marked dirty and the output view already opened.
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(LocalizationMgr.GetString("IDS_Hardlock_Not_Found"),
                    LocalizationMgr.GetString("IDS_Warning"));
                return false;
            }

            // start compilation
            var timer = new Stopwatch(); //measure the compilation time
            // The stopwatch covers validation, every master and the TOC structure file, and feeds
            // the log line and the rounded time in the success message.
            timer.Start();

            bool someErrors = false;
            SafePlcApi.Current.Main.MessageWindow.AddDiLine(LocalizationMgr.GetString("IDS_Compiling"),
                                                            MessageKind.Information);


            // clear last compilation configuration
            ActiveDocument.LogicalTreeVM.RealMasterDevicesVM.ToList().ForEach(dev => dev.ModelAsLogicalDeviceM.DeviceConfiguration = null);

            // compilerMergedStatuses collects all output; per-master results are joined into it in
            // list order.
            var compilerMergedStatuses = new InlineCompilerResult();
            compilerMergedStatuses.Initialize(ActiveDocument);
            
            if (MainVM.DocVM.LogicalTreeVM.MasterToMasterNetwork != null)
            {
                MainVM.DocVM.LogicalTreeVM.MasterToMasterNetwork.UpdateProperties(false);

                SchemeCompiler.PrintValidationResults(compilerMergedStatuses, MainVM.DocVM.LogicalTreeVM.MasterToMasterNetwork);

                string MasterToMasterNetworkValResult = MainVM.DocVM.LogicalTreeVM.MasterToMasterNetwork.GetValidationResults(true);
                // Any non-whitespace validation text sets the error flag and keeps every master
                // from compiling.
                if (!string.IsNullOrWhiteSpace(MasterToMasterNetworkValResult))
                {
                    compilerMergedStatuses.SetErrorFlag();
                    someErrors = true;
                }
            }

            if (!someErrors)
            {
                // devCount decides the per-master file suffix; i starts at -1 and rises at the top
                // of each pass, so the first master is 0 and the index matches the list position
                // even for skipped masters.
                var devCount = ActiveDocument.LogicalTreeVM.RealMasterDevicesVM.Count();
                int i = -1;
                var writtenConfigurations = new List<ConfigurationMgr>();

                foreach (LogicalDeviceVM master in ActiveDocument.LogicalTreeVM.RealMasterDevicesVM)
                {
                    i++;

                    // Only dirty masters compile; after the marking at the start of this method,
                    // that is every master.
                    if (master.IsCompilationDirty)
                    {
                        // forLogic holds the scheme compilation and assemblerResults the assembler
                        // output that later goes to the FSS file; both are initialized from the
                        // active document.
                        var forLogic = new InlineCompilerResult();
                        forLogic.Initialize(ActiveDocument);
                        
                        var assemblerResults = new InlineCompilerResult();
                        assemblerResults.Initialize(ActiveDocument);
                        
                        string statusText = null;

                        // The command parameter is passed on as a string or null; a non-empty
                        // statusText from the constructor skips this master, which stays dirty.
                        var configurationMgr = new ConfigurationMgr(master, parameter != null ? parameter.ToString() : null, ref statusText);
                        if (!string.IsNullOrEmpty(statusText))
                        {
                            compilerMergedStatuses.Add(statusText);
                            someErrors = true;
                            continue;
                        }


                        // 18882
                        var resources = master.ModelAsLogicalElementM.Resources;

                        // Slot rearranging runs only for TOC configurations and changes each
                        // resource's OwnerUserSlots in place, before the configuration is reset
                        // and prepared.
                        if (configurationMgr.IsToc())
                        {
                            foreach (ResourceCheckerM.Resource toc in master.ResourceChecker.Resources)
                            {
                                // DefragSlot moves used slots to the front of the list in their
                                // original order, with empty slots after them; a list without any
                                // used slot is left as it is.
                                if (toc.DefragSlot)
                                {
                                    bool usedMapEntry = false;
                                    for (int index = 0; index < toc.OwnerUserSlots.Count(); index++)
                                    {
                                        if (toc.OwnerUserSlots[index].SingleUser != null)
                                        {
                                            usedMapEntry = true;
                                            break;
                                        }
                                    }
                                    if (usedMapEntry)
                                    {
                                        // Each empty slot found is rotated to the end by shifting
                                        // the rest left one place, and outer-- re-checks the
                                        // position when a used slot moved in. For [U1, E1, E2, U2]
                                        // the passes give [U1, E2, U2, E1], then [U1, U2, E1, E2],
                                        // then [U1, U2, E2, E1].
                                        for (int outer = 0; outer < toc.OwnerUserSlots.Count() - 1; outer++)
                                        {
                                            if (toc.OwnerUserSlots[outer].SingleUser == null &&
                                                outer < toc.OwnerUserSlots.Count() - 1)
                                            {
                                                bool mustBreak = true;
                                                ResourceCheckerM.ResourceSlot currentSlot = toc.OwnerUserSlots[outer];

                                                for (int inner = outer; inner < toc.OwnerUserSlots.Count() - 1; inner++)
                                                {
                                                    toc.OwnerUserSlots[inner] = toc.OwnerUserSlots[inner + 1];
                                                    if (toc.OwnerUserSlots[inner].SingleUser != null)
                                                    {
                                                        mustBreak = false;
                                                    }
                                                }
                                                // The empty slot taken from this position goes to
                                                // the last place; mustBreak stays true when only
                                                // empty slots were shifted, and the scan then moves
                                                // on.
                                                toc.OwnerUserSlots[toc.OwnerUserSlots.Count() - 1] = currentSlot;

                                                // re-check the same position after shifting
                                                if (!mustBreak)
                                                    outer--;
                                            }
                                        }
                                    }
                                }
                                // OwnerDefrag writes each owner's used slots in a row, followed by
                                // up to NumberOfSlots minus the group size free slots, and
                                // leftover free slots fill the tail. Every slot is written once,
                                // so the list keeps its length and contents: with NumberOfSlots 3
                                // and [A1, f1, B1, A2, f2, f3], the result is [A1, A2, f1, B1, f2,
                                // f3] when A's group comes first.
                                if (toc.OwnerDefrag)
                                {
                                    int possibleSlots = toc.NumberOfSlots;
                                    var arranger = new SlotWrapper();

                                    for (int inner = 0; inner < toc.OwnerUserSlots.Count(); inner++)
                                    {
                                        if (toc.OwnerUserSlots[inner].SingleUser != null)
                                        {
                                            arranger.addSlot(toc.OwnerUserSlots[inner].Owner, toc.OwnerUserSlots[inner].SingleUser,
                                                             toc.OwnerUserSlots[inner], possibleSlots);
                                        }
                                        else
                                        {
                                            arranger.addFreeSlot(toc.OwnerUserSlots[inner]);
                                        }

                                    }


                                    int slotCounter = 0;
                                    int freeSlotCounter = 0;
                                    // Groups are written in the order the SlotWrapper dictionary
                                    // yields its values.
                                    foreach (WrappedSlot ws in arranger.getFinalWrappedSlot())
                                    {
                                        foreach (ResourceCheckerM.ResourceSlot slot in ws._slots)
                                        {
                                            toc.OwnerUserSlots[slotCounter] = slot;
                                            slotCounter++;
                                        }
                                        // A group at or above NumberOfSlots gets no free slots,
                                        // because GetFreeSlots is then zero or negative and this
                                        // loop does not run.
                                        for (int i2 = 0; i2 < ws.GetFreeSlots(); i2++)
                                        {
                                            // Bounds checks prevent writing past the slot list or
                                            // reusing free slots once they run out; the counters
                                            // advance only with a slot placed, so the next
                                            // owner's slots follow right behind.
                                            if (slotCounter < toc.OwnerUserSlots.Count() && 
                                                freeSlotCounter < arranger.freeSlots.Count())
                                            {
                                                toc.OwnerUserSlots[slotCounter] = arranger.freeSlots[freeSlotCounter];
                                                freeSlotCounter++;
                                                slotCounter++;
                                            }
                                        }
                                    }
                                    // Free slots no share took fill the rest, so no slot stays
                                    // twice in the list.
                                    for (; freeSlotCounter < arranger.freeSlots.Count(); freeSlotCounter++, slotCounter++)
                                        toc.OwnerUserSlots[slotCounter] = arranger.freeSlots[freeSlotCounter];
                                }
                            }
                        }

                        // ResetConfiguration comes before PrepareConfiguration; when Prepare
                        // returns false, its statusText is added and this master is skipped, so it
                        // stays dirty.
                        configurationMgr.ResetConfiguration(master);

                        if (!configurationMgr.OpCodeCompiler.PrepareConfiguration(master, configurationMgr, ref statusText))
                        {
                            compilerMergedStatuses.Add(statusText);
                            
                            someErrors = true;
                            continue;
                        }
                        
                        // GetCompilerResult fills forLogic with the scheme result and
                        // assemblerResults with the assembler output.
                        SchemeCompiler.GetCompilerResult(configurationMgr, master, forLogic, assemblerResults);

                        // if there were masters to compile, add empty line between master's outputs
                        if (master != ActiveDocument.LogicalTreeVM.RealMasterDevicesVM.First())
                        {
                            compilerMergedStatuses.Add("\r\n");
                        }

                        string statusTitle = "";
                        // The header names the master and states whether its logic compiled; it
                        // goes before that master's messages.
                        if (!forLogic.ErrorOccured)
                        {
                            statusTitle = LocalizationMgr.GetStringFormat("IDS_Compilation_successfully_finished_Assembler_code", master.Name);
                        }
                        else
                        {
                            statusTitle = LocalizationMgr.GetStringFormat("IDS_Compilation_failed_with_following_errors", master.Name);
                        }
                        compilerMergedStatuses.Add(statusTitle + "\r\n\r\n");

                        compilerMergedStatuses.JoinCompilerResult(forLogic);
                        
                        // Logic errors, or text left in statusText by the earlier steps, end this
                        // master's work without writing anything, and the master stays dirty.
                        if (forLogic.ErrorOccured)
                        {
                            someErrors = true;
                        }
                        else if (!string.IsNullOrEmpty(statusText))
                        {
                            compilerMergedStatuses.Add(statusText);
                            someErrors = true;
                        }
                        else
                        {
                            // Write stores the compiled logic text together with the command
                            // parameter; Status is reported whether the write succeeded or not,
                            // and text left in statusText after a success still counts as an
                            // error.
                            bool success = configurationMgr.Write(master, forLogic.Text, parameter, ref statusText);
                            if (success)
                            {
                                compilerMergedStatuses.Add(ConfigurationMgr.Status);
                                if (!string.IsNullOrEmpty(statusText))
                                {
                                    compilerMergedStatuses.Add(statusText);
                                    someErrors = true;
                                }
                            }
                            else
                            {
                                compilerMergedStatuses.Add(ConfigurationMgr.Status);
                                compilerMergedStatuses.Add("\r\n" + LocalizationMgr.GetString("IDS_Creating_of_configuration_failed_with_error") + "\r\n");
                                if (!string.IsNullOrEmpty(statusText))
                                {
                                    compilerMergedStatuses.Add(statusText);
                                }

                                someErrors = true;
                            }

                            // The assembler output is joined after the configuration status, and
                            // WriteFC then uses the same text for the FSS file, with the same
                            // status and failure handling as Write.
                            compilerMergedStatuses.JoinCompilerResult(assemblerResults);

                            // generation of FSS file
                            if (configurationMgr.WriteFC(master, assemblerResults.Text, ref statusText))
                            {
                                compilerMergedStatuses.Add(ConfigurationMgr.Status);
                                if (!string.IsNullOrEmpty(statusText))
                                {
                                    compilerMergedStatuses.Add(statusText);
                                    someErrors = true;
                                }
                            }
                            else
                            {
                                compilerMergedStatuses.Add(ConfigurationMgr.Status);
                                compilerMergedStatuses.Add("\r\n" + LocalizationMgr.GetString("IDS_Creating_of_configuration_failed_with_error") + "\r\n");
                                if (!string.IsNullOrEmpty(statusText))
                                {
                                    compilerMergedStatuses.Add(statusText);
                                }

                                someErrors = true;
                            }

                            // LORRITOR compilation
                            LORRITORCompiler.GenerateESIifEnabled(master, ref statusText);
                            // Any text in statusText after the LORRITOR step is reported and
                            // counts as an error.
                            if (!string.IsNullOrEmpty(statusText))
                            {
                                compilerMergedStatuses.Add(statusText);
                                someErrors = true;
                            }

                            // Only a successful Write adds the configuration to
                            // writtenConfigurations and saves files beside the project: the path
                            // up to the last dot, plus _<localized Master>_<i> when there are
                            // several masters, so Plant.xyz and the second master give
                            // Plant_<Master>_1.
                            if (success)
                            {
                                writtenConfigurations.Add(configurationMgr);
                                // Save assembly and xml file as...                        
                                if (!string.IsNullOrEmpty(MainVM.CurrentFilePath))
                                {
                                    var dot = MainVM.CurrentFilePath.LastIndexOf('.');
                                    if (dot != -1)
                                    {
                                        var path = MainVM.CurrentFilePath.Substring(0, dot);
                                        if (devCount == 1)
                                            configurationMgr.SaveToFile(master, path, (string)parameter);
                                        else
                                            configurationMgr.SaveToFile(master, path + '_' + LocalizationMgr.GetString("IDS_Master")
                                                + '_' + i, (string)parameter);
                                    }
                                }
                            }
                            
                            // Reached whenever the logic compiled cleanly and no status text was
                            // left, even when a later write step failed; masters that stopped
                            // earlier stay dirty.
                            master.IsCompilationDirty = false;
                        }
                    }
                }

                // The structure definitions of the written TOCs go into the document (the PMT2
                // export packs them) and, where the user setting asks for it, beside the project file.
                writtenConfigurations.CreateTocStructureFile(MainVM.CurrentFilePath);
            }

            timer.Stop();

            // Ticks are divided by ticks per microsecond and then scaled to seconds: with a
            // Frequency of 10,000,000 the divisor is 10, and 25,000,000 ticks give 2,500,000 µs,
            // that is 2.5 s.
            var secondsTime = (timer.ElapsedTicks / (Stopwatch.Frequency / (1000L * 1000L))) * 0.000001;
            MainVM.LogVM.Add(@"Compilation time: " + secondsTime + " s\r\n");

            // show the compilation errors
            if (MainVM.MessageWindowVM != null)
                MainVM.MessageWindowVM.SetCompilationContent(compilerMergedStatuses.Inlines);

            // The log goes beside the project file, with .log in place of the extension, and only
            // when the setting is on and the project file exists; any write failure is swallowed.
            if (!string.IsNullOrEmpty(MainVM.CurrentFilePath) && 
                PropertiesProvider.SaveCompilationOutputToLogFile && File.Exists(MainVM.CurrentFilePath))
            {
                int lastDot = MainVM.CurrentFilePath.LastIndexOf('.');
                if (lastDot != -1)
                {
                    string path = MainVM.CurrentFilePath.Substring(0, lastDot) + @".log";
                    try
                    {
                        File.WriteAllText(path, compilerMergedStatuses.Text);
                    }
                    catch (Exception)
                    {

                    }
                }
            }

            if (someErrors)
            {
                // A BaseSimpleDialog provider gets its ShowWarning overload with a leading false
                // argument, and any other provider gets the two-argument ShowWarning.
                if (SafePlcApi.Current.SimpleDialogProvider is BaseSimpleDialog)
                    ((BaseSimpleDialog)SafePlcApi.Current.SimpleDialogProvider).ShowWarning(false, 
                        LocalizationMgr.GetString("IDS_Compilation_Failed_See_Message_Window"), true);
                else
                    SafePlcApi.Current.SimpleDialogProvider.ShowWarning(
                        LocalizationMgr.GetString("IDS_Compilation_Failed_See_Message_Window"), true);
                
                SafePlcApi.Current.Main.MessageWindow.AddDiLine(
                    LocalizationMgr.GetString("IDS_Compilation_Failed_See_Compilation_Output"),
                    MessageKind.Information);
            }
            else
            {
                // The success line shows the time rounded up to whole seconds, so 2.5 s is shown
                // as 3.
                SafePlcApi.Current.Main.MessageWindow.AddDiLine(
                    string.Format(LocalizationMgr.GetStringFormat("IDS_Compilation_Successful", Math.Ceiling(secondsTime).ToString("#"))), MessageKind.Information);
            }

            // The document stays dirty only when errors occurred; in that case the document's
            // active master is marked dirty as well.
            ActiveDocument.IsCompilationDirty = someErrors;

            if (someErrors && SafePlcApi.Current.Main.Document is DocumentVM
                && ((DocumentVM)SafePlcApi.Current.Main.Document).ActiveMasterDevice != null)
            {
                ((DocumentVM)SafePlcApi.Current.Main.Document).ActiveMasterDevice.IsCompilationDirty = true;
            }

            // compile was started from menu Device Interface -> Open
            if (MainVM.DocVM.isExecutingDeviceInterfaceOpenCommand)
            {
                // A compile started from the device interface open command clears that flag and
                // marks the document as changed.
                MainVM.DocVM.isExecutingDeviceInterfaceOpenCommand = false;

                MainVM.DocVM.IsDocumentDirty = true;
            }

            if (!someErrors)
            {
                bool exportOrPmt = false;
                if (parameter != null && parameter is string)
                {
                    if (((string)parameter).Equals("Export") || ((string)parameter).Equals("PMT"))
                    {
                        exportOrPmt = true;
                    }
                }
                if (!exportOrPmt && 
                    ((DocumentVM)SafePlcApi.Current.Main.Document).ActiveMasterDevice != null)
                {
                    var devIface = ((DocumentVM)SafePlcApi.Current.Main.Document).ActiveMasterDevice.DeviceInterfaceVM.Device;
                }
            }

            return true;
        }
        #endregion
    }

    #region SlotWrapper
    /// <summary>
    /// Groups a resource's used slots by owner and collects its free slots, for the OwnerDefrag
    /// rewrite in OnExecute.
    /// </summary>
    internal class SlotWrapper
    {

        /// <summary>
        /// Keyed by owner; each value keeps that owner's slots in the order they were added.
        /// </summary>
        private Dictionary<ObjectM, WrappedSlot> ownerSlotMap;

        /// <summary>
        /// Free slots in the order they were added; OnExecute reads this list directly to fill the
        /// places after each group and then the tail.
        /// </summary>
        internal List<ResourceCheckerM.ResourceSlot> freeSlots;

        internal SlotWrapper()
        {
            ownerSlotMap = new Dictionary<ObjectM, WrappedSlot>();
            freeSlots = new List<ResourceCheckerM.ResourceSlot>();
        }


        internal void addFreeSlot(ResourceCheckerM.ResourceSlot resourceSlot)
        {
            freeSlots.Add(resourceSlot);
        }

        /// <summary>
        /// A slot without a user becomes free; otherwise it joins its owner's group, and
        /// possibleSlots is stored only when the group is created, so later calls cannot change it.
        /// </summary>
        internal void addSlot(ObjectM owner, ObjectM user, ResourceCheckerM.ResourceSlot slot, int possibleSlots)
        {
            if(user == null)
            { 
                addFreeSlot(slot);
                return;
            }


            if (ownerSlotMap.ContainsKey(owner))
            {
                ownerSlotMap[owner]._slots.Add(slot);
               
            }
            else
            {
                WrappedSlot ws = new WrappedSlot();
                ws._slots.Add(slot);
                ws._numberPossibleSlots = possibleSlots;
                ownerSlotMap.Add(owner, ws);

            }
        }

        /// <summary>
        /// Returns a new list built from the dictionary values, in the order the dictionary yields
        /// them.
        /// </summary>
        internal List<WrappedSlot> getFinalWrappedSlot()
        {
            return ownerSlotMap.Values.ToList();
        }
    }

    /// <summary>
    /// Holds one owner's slots and the number of places that owner may use; the difference is the
    /// count of free slots placed after the group.
    /// </summary>
    internal class WrappedSlot
    {
        internal List<ResourceCheckerM.ResourceSlot> _slots;
        internal int _numberPossibleSlots;

        internal WrappedSlot()
        {
            _slots = new List<ResourceCheckerM.ResourceSlot>();
        }


        /// <summary>
        /// Can be zero or negative: with 3 possible places and 4 slots it returns -1, and OnExecute
        /// then adds no free slot.
        /// </summary>
        internal int GetFreeSlots()
        {
            return _numberPossibleSlots - _slots.Count();
        }
    }
    #endregion
}
