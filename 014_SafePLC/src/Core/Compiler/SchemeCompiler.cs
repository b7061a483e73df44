/*
 * Compiles the logic scheme under a master device into assembly text, writing main code to one
 * ICompilerResult and fast-channel code to a second. GetCompilerResult resets connector addresses
 * and orders blocks with SortBlockAccordingConnectionsAndOutputs; CompilationOrderRearranger then
 * adjusts resources to that order. It prints validation errors and stops if the master has any,
 * then prints a header and compiles each ordered group. Blocks drawn on the Functional or Groups
 * scheme go through CompileBlocks into the main result, and blocks on the FastChannel scheme (when
 * configured) into the FC result, both drawing from one SymbolAddressGenerator. MX usage is
 * checked against the device capacity at the end.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using SafePLC.Core;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.MVVM.Model;
using SafePLC.Core.Configuration;
using SafePLC.Core.Compiler;
using SafePLC.Core.Compiler.OpCode;

namespace SafePLC.Core.Compiler
{
    /// <summary>
    /// Compiler class to generate assembly codes for different layouts
    /// </summary>
    static class SchemeCompiler
    {
        public const bool GenerateTheSameAssemblyCodeTheirCompiler = true;

        /// <summary>
        /// Returns early, with no code emitted, when the master is null, its validation text is
        /// non-blank, or the device ID table can't be built. Other problems set the error flag but
        /// let the rest of the output be written. compilerResultFC receives text only when at least
        /// one block is queued for the fast channel.
        /// </summary>
        static public void GetCompilerResult(ConfigurationMgr configurationMgr, LogicalDeviceVM masterDevice, ICompilerResult compilerResult, ICompilerResult compilerResultFC)
        {
            if (masterDevice == null)
            {
                compilerResult.Add("Error: Master device was not found!");
                compilerResult.SetErrorFlag();
                return;
            }

            // One generator serves both main and fast-channel code, so FC blocks and main blocks
            // draw from the same address sequence within this run.
            var symbolAddressGenerator = new SymbolAddressGenerator(masterDevice.GetStartMXAddressIndex(), masterDevice.GetTimeMonitoredCount(),
                masterDevice.GetTimeMonitoredFCount(), masterDevice.GetMEACount(), 144u);

            var allBlocks = masterDevice.GetAllDescendantsAs<LogicalElementVM>().ToList();

            // Addresses from an earlier compile are cleared before anything reads them, since the
            // sort below fills connector addresses into code to rank the outputs.
            masterDevice.ClearSymbolAddressOfConnectors();
            foreach (var block in allBlocks)
            {
                block.ClearSymbolAddressOfConnectors();
            }

            masterDevice.AssignSymbolAddressForConnectors();

            // Complex devices can have own scheme - therefore the symbol address asignment for them must me called separatly
            foreach (var device in allBlocks.OfType<LogicalDeviceVM>())
            {
                device.AssignSymbolAddressForConnectors();
            }

            List<List<LogicalElementVM>> sortedBlocks = null;
            // After this call allBlocks is empty and blocks are reached only through sortedBlocks.
            // isFC is false, so outputs are ranked by their main code.
            SortBlockAccordingConnectionsAndOutputs(masterDevice, configurationMgr, allBlocks, false, out sortedBlocks);

            // The slots of resources tied to the compilation order follow the order of the sorted blocks.
            CompilationOrderRearranger.RearrangeTiedToCompilationOrderResources(masterDevice, configurationMgr, sortedBlocks);

            // Properties are updated after the resource rearrangement and before any validation
            // text is read.
            masterDevice.UpdateProperties(false);

            foreach (var blocks in sortedBlocks)
            {
                foreach (var block in blocks)
                {
                    block.UpdateProperties(false);
                }
            }

            // Every block's validation is printed even if the master fails, so all errors appear
            // in one run.
            PrintValidationResults(compilerResult, masterDevice);

            foreach (var blocks in sortedBlocks)
            {
                foreach (var block in blocks)
                {
                    PrintValidationResults(compilerResult, block);
                }
            }

            if (!String.IsNullOrWhiteSpace(masterDevice.GetValidationResults(true)))
            {
                compilerResult.SetErrorFlag();
                // Don't generate assembly code when errors found in model
                return;
            }

            compilerResult.Add("// ---------- " + LocalizationMgr.GetStringFormat("IDS_Code_for_device", masterDevice.Name) + " ----------\r\n");

            string error = "";
            // error receives any message from building the map but is not printed; only a null map
            // counts as failure.
            var addressToDeviceIdMap = OpCodeCompiler.GetLogicalDeviceAddressToDeviceIdMap(masterDevice, ref error);
            if (addressToDeviceIdMap == null)
            {
                compilerResult.Add("Error: Cannot create Device ID table!");
                compilerResult.SetErrorFlag();
                return;
            }

            compilerResult.Add("// " + LocalizationMgr.GetString("IDS_Device_Id_table", true) + " " );
            {
                string idInt = "";
                // Printed as "key: value" pairs joined by ", ". For example, {1:10, 2:11} prints
                // "1: 10, 2: 11".
                foreach (KeyValuePair<int, int> kvp in addressToDeviceIdMap)
                {
                    if (!String.IsNullOrEmpty(idInt))
                        idInt += ", ";
                    idInt += kvp.Key.ToString() + ": " + kvp.Value.ToString();
                }
                compilerResult.Add(idInt + "\r\n");
            }
            compilerResult.Add("// ");
            compilerResult.Add($"{DateTime.Now:d.M.yyyy HH:mm:ss}");
            compilerResult.Add("\r\n\r\n");

            if (masterDevice.IsCompact)
            {
                compilerResult.Add("// " + LocalizationMgr.GetString("IDS_3_initialization_OP_Code_commands", true) + "\r\n");
            }

            // Second reset: compilation starts with only the master and sub-devices addressed.
            // Each block receives its connector addresses from the shared generator when
            // CompileBlock reaches it, which is what CompileBlocks tests to decide which block is
            // ready.
            masterDevice.ClearSymbolAddressOfConnectors();
            foreach (var blocks in sortedBlocks)
            {
                foreach (var block in blocks)
                {
                    block.ClearSymbolAddressOfConnectors();
                }
            }

            masterDevice.AssignSymbolAddressForConnectors();
            foreach (var blocks in sortedBlocks)
            {
                // Complex devices can have own scheme - therefore the symbol address asignment for them must me called separatly
                foreach (var device in blocks.OfType<LogicalDeviceVM>())
                {
                    device.AssignSymbolAddressForConnectors();
                }
            }
                
            var notCompileBlocks = new LinkedList<LogicalElementVM>();
            // bAddFCCaption makes the FC header appear once, just before the first FC block is
            // queued. It also decides whether the FC result gets a trailing newline after all
            // groups.
            bool bAddFCCaption = false;
            foreach (var blocks in sortedBlocks)
            {
                var blocksToCompile = new LinkedList<LogicalElementVM>();
                var blocksToCompileFC = new LinkedList<LogicalElementVM>();

                foreach (var block in blocks)
                {
                    // Only these ten logical types are compiled. Devices, terminals and the
                    // structural types in the else branch are skipped silently, and any other type
                    // gets a warning.
                    if (block.IsAnyLogTypeOf("LogicalBlock", "SafeMonitoringBlock", "MutingFunction", "TimerBlock", "FunctionalInput", "FunctionalOutput", 
                        "SDBusGroupPeripheral", "InputPeripheral", "OutputPeripheral", "ProfileBlock"))
                    {
                        // A block goes to the main list when it has no visual element, or its
                        // first one has no parent scheme, or any of its visual elements targets
                        // the Functional or Groups scheme. A block whose visual elements all
                        // target the FastChannel scheme stays out of the main list.
                        if ((block.VisualElementsVM == null) || (block.VisualElementsVM.FirstOrDefault() == null) || (block.VisualElementsVM.FirstOrDefault().ParentSchemeVM == null) ||
                            block.VisualElementsVM.Count() == 0 || (block.VisualElementsVM.Count() > 0 && block.VisualElementsVM.FirstOrDefault(ebc => (ebc.TargetScheme == SchemeTypeM.Functional) || (ebc.TargetScheme == SchemeTypeM.Groups)) != null))
                        {
                            blocksToCompile.AddLast(block);
                        }

                        if (block.VisualElementsVM != null)
                        {
                            // Independently, when a fast channel is configured and any visual
                            // element targets FastChannel, the block is also queued for FC. One
                            // block may therefore be compiled into both results.
                            if ((configurationMgr.IsFastChannelConfigured() == true) && block.VisualElementsVM.FirstOrDefault(ebc => ebc.TargetScheme == SchemeTypeM.FastChannel) != null)
                            {
                                blocksToCompileFC.AddLast(block);

                                if (!bAddFCCaption)
                                {
                                    compilerResultFC.Add("\n\n// ---------- " + LocalizationMgr.GetStringFormat("IDS_FC_Code_for_device", masterDevice.Name) + " ----------\r\n");
                                    compilerResultFC.Add("// ");
                                    compilerResultFC.Add($"{DateTime.Now:d.M.yyyy HH:mm:ss}");
                                    compilerResultFC.Add("\r\n\r\n");
                                }

                                bAddFCCaption = true;
                            }
                        }
                    }
                    else if (!(block is LogicalDeviceVM) && !block.IsTerminal && !block.IsAnyLogTypeOf("Axis", "Group", "Axis", "GroupInput", "GroupOutput", "AnalogAdder",
                        "SafeMonitoringChild", "SDBusElement", "Network", "EncoderPeripheral", "EncoderCombination"))
                    {
                        // Not supported block
                        compilerResult.Add("// Warning: Block with unknown type " + block.InstanceLogicalType.ToString() + " was found: ");
                        compilerResult.Add(block.Name + "\r\n", block.Id);

                    }
                }

                // Within each group the main list is compiled first, then the FC list, with the
                // same generator. Only leftovers of the main list are reported as not compiled.
                CompileBlocks(symbolAddressGenerator, blocksToCompile, compilerResult);
                CompileBlocks(symbolAddressGenerator, blocksToCompileFC, compilerResultFC, true);

                foreach (var block in blocksToCompile)
                {
                    notCompileBlocks.AddLast(block);
                }
            }

            compilerResult.Add("\n");

            if (bAddFCCaption)
                compilerResultFC.Add("\n");

            PrintNotCompiledBlocks(notCompileBlocks, compilerResult);

            // Symbol address usage information
            string usedPercentage = ((double)symbolAddressGenerator.GetCountOfUsedSymbolAddresses() / masterDevice.MXAdressesCount * 100).ToString("F1", CultureInfo.InvariantCulture);
            compilerResult.AddLine("// " + LocalizationMgr.GetStringFormat("IDS_Used_MX_Addresses", symbolAddressGenerator.GetCountOfUsedSymbolAddresses().ToString(), usedPercentage));

            // Exceeding capacity is an error, but the code already written stays in the result.
            if (symbolAddressGenerator.GetCountOfUsedSymbolAddresses() > masterDevice.MXAdressesCount)
            {
                compilerResult.AddLine("// " + LocalizationMgr.GetStringFormat("IDS_Error_MX_address_capacity_is_exceeded", masterDevice.MXAdressesCount.ToString()));
                compilerResult.SetErrorFlag();
            }
        }
       
        private static void PrintNotCompiledBlocks(LinkedList<LogicalElementVM> blocks, ICompilerResult compilerResult)
        {
            foreach (var block in blocks)
            {
                compilerResult.Add("// Warning: Following block was not compiled: ");
                compilerResult.Add(block.Name + "\r\n", block.Id);
            }
        }

        /// <summary>
        /// Prints a caption carrying the block Id, then each validation line indented by two
        /// spaces, then a blank line. For devices the text is split at every '*', and only the
        /// first part (own errors) and second part (children's errors) are printed, each only when
        /// not blank.
        /// </summary>
        public static void PrintValidationResults(ICompilerResult compilerResult, LogicalElementVM block)
        {
            string validation = block.GetValidationResults(true).Trim();
            
            if (string.IsNullOrWhiteSpace(validation) || validation.Length == 1) // Empty string return by devices is 1 newline character
                return;

            if (block is LogicalDeviceVM) // Distinguish Children with validation errors
            {
                var validations = validation.Split('*');

                if (!string.IsNullOrWhiteSpace(validations[0]))
                {
                    compilerResult.AddLine(LocalizationMgr.GetStringFormat("IDS_Error_Errors_In_Element", block.Name), block.Id);

                    // The pattern tries CRLF before CR and LF, so a Windows line ending gives one
                    // indented line, not an extra empty one.
                    foreach (var line in Regex.Split(validations[0], "\r\n|\r|\n"))
                        compilerResult.Add(String.Format("  {0}\r\n", line));
                }

                if (!string.IsNullOrWhiteSpace(validations[1]))
                {
                    compilerResult.AddLine(LocalizationMgr.GetStringFormat("IDS_Error_Children_With_Errors_Of_Element", block.Name), block.Id);

                    foreach (var line in Regex.Split(validations[1], "\r\n|\r|\n"))
                        compilerResult.Add(String.Format("  {0}\r\n", line));
                }
            }
            else
            {
                compilerResult.AddLine(LocalizationMgr.GetStringFormat("IDS_Error_Errors_In_Element", block.Name), block.Id);

                foreach (var line in Regex.Split(validation, "\r\n|\r|\n"))
                    compilerResult.Add(String.Format("  {0}\r\n", line));
            }
            compilerResult.Add("\r\n");
        }


        /// <summary>
        /// Passes repeat until one makes no progress. Each pass compiles at most the first ready
        /// block, one whose input connectors all have addresses, and removes it after the foreach,
        /// since a LinkedList can't change during enumeration. The loop stops when the list is
        /// empty or its head block is inactive, and any blocks left stay in the list for the
        /// caller.
        /// </summary>
        private static void CompileBlocks(SymbolAddressGenerator symbolAddressGenerator, LinkedList<LogicalElementVM> blocks, ICompilerResult compilerResult, bool isFC = false)
        {
            bool foundCompileableBlock = false;
            do
            {
                foundCompileableBlock = false;
                LogicalElementVM removeBlock = null;

                foreach (var block in blocks)
                {
                    // Because of &&, CompileBlock, which writes output, runs only for a block
                    // whose inputs are all addressed.
                    if (block.AllInputConnectorsHaveSymbolAddressAssigned() &&
                        CompileBlock(block, symbolAddressGenerator, compilerResult, isFC))
                    {
                        foundCompileableBlock = true;
                        removeBlock = block;
                        break;
                    }
                }

                if (removeBlock != null)
                {
                    blocks.Remove(removeBlock);
                }

                if (!foundCompileableBlock)
                {
                    LogicalElementVM block = blocks.FirstOrDefault();

                    if (block != null)
                    {
                        // An inactive head block (IDP_Inactive true) is neither unblocked nor
                        // reported. The loop then ends with that block and every block behind it
                        // still in the list.
                        if (!block.HasProperty("IDP_Inactive") || !(bool)block["IDP_Inactive"])
                        {
                            // Cycle case: an upstream block that still lacks addresses is
                            // addressed now, which lets the head compile on a later pass; the
                            // warning names that upstream block.
                            LogicalElementVM prevBlock = block.GetInputBlockWithNotAssignedSymbolAddress();

                            if (prevBlock != null && prevBlock.AssignSymbolAddressForConnectors(symbolAddressGenerator))
                            {
                                foundCompileableBlock = true;
                                compilerResult.Add("// " + LocalizationMgr.GetString("IDS_Warning_Loop_detected", true) + " ");
                                compilerResult.Add(prevBlock.Name + "\r\n", prevBlock.Id);
                            }
                            else
                            {
                                // If the cycle can't be broken, the head block is reported,
                                // flagged as an error and dropped, and another pass runs for the
                                // rest.
                                compilerResult.Add("// " + LocalizationMgr.GetString("IDS_Error_Cannot_compile_block", true) + " ");
                                compilerResult.Add(block.Name + "\r\n", block.Id);
                                compilerResult.SetErrorFlag();

                                blocks.Remove(block);
                                foundCompileableBlock = true;
                            }
                        }
                    }
                }
            }
            while (foundCompileableBlock);
        }

        /// <summary>
        /// Writes "// &lt;kind&gt;: &lt;name&gt;" and then the resolved code, and returns true
        /// whenever it returns. A type outside this chain gets no kind text, giving "// : name".
        /// isFC selects GetAssemblyCodeFC instead of GetAssemblyCode.
        /// </summary>
        private static bool CompileBlock(LogicalElementVM block, SymbolAddressGenerator symbolAddressGenerator, ICompilerResult compilerResult, bool isFC = false)
        {
            compilerResult.Add("// ");
            if (block.IsLogTypeOf("InputPeripheral"))
                compilerResult.Add(LocalizationMgr.GetString("IDS_Input_peripheral", true));
            else if (block.IsLogTypeOf("OutputPeripheral"))
                compilerResult.Add(LocalizationMgr.GetString("IDS_Output_peripheral", true));
            else if (block.IsLogTypeOf("SDBusGroupPeripheral"))
                compilerResult.Add(LocalizationMgr.GetString("IDS_SD_Bus_Group_peripheral", true));
            else if (block.IsLogTypeOf("LogicalBlock"))
                compilerResult.Add(LocalizationMgr.GetString("IDS_Logic_block", true));
            else if (block.IsLogTypeOf("TimerBlock"))
                compilerResult.Add(LocalizationMgr.GetString("IDS_Timer_block", true));
            else if (block.IsLogTypeOf("SafeMonitoringBlock"))
                compilerResult.Add(LocalizationMgr.GetString("IDS_Safety_Monitoring", true));
            else if (block.IsLogTypeOf("MutingFunction"))
                compilerResult.Add(LocalizationMgr.GetString("IDS_Muting_Function", true));
            else if (block.IsLogTypeOf("FunctionalInput"))
                compilerResult.Add(LocalizationMgr.GetString("IDS_Functional_Input", true));
            else if (block.IsLogTypeOf("FunctionalOutput"))
                compilerResult.Add(LocalizationMgr.GetString("IDS_Functional_Output", true));
            else if (block.IsLogTypeOf("ProfileBlock"))
                compilerResult.Add(LocalizationMgr.GetString("IDS_Profile", true));
            compilerResult.Add(": ");
            compilerResult.Add(block.Name + "\r\n", block.Id);

            // A start-test address is drawn only when both dynamic properties exist and
            // IDP_Start_Test is true. It is drawn before the code's placeholders, so it takes the
            // earlier address.
            if (block.ModelAsElementObjectM.HasDynamicProperty("IDP_Start_Test") && (bool)block["IDP_Start_Test"] == true &&
                block.ModelAsElementObjectM.HasDynamicProperty("IDP_Start_Test_Symbol_Address"))
                block["IDP_Start_Test_Symbol_Address"] = symbolAddressGenerator.GetNextSymbolAddress();

            string s;
            if (isFC)
            {
                s = block.GetAssemblyCodeFC();
            }
            else
            {
                s = block.GetAssemblyCode();
            }

            // Placeholders are resolved first. The block's connectors then get addresses from the
            // same generator, and those connector addresses are written into the code in the step
            // after.
            FillMXRegisters(ref s, symbolAddressGenerator, block.GetResourceIDForCompiler());

            block.AssignSymbolAddressForConnectors(symbolAddressGenerator);

            block.FillSymbolAddressAccordingConnectorsInAssemblyCode(ref s);

            compilerResult.Add(s);

            return true;
        }

        /// <summary>
        /// A block is an output when it has no output connector on Functional or Groups, nor on
        /// FastChannel if its parent master or complex device enables that scheme. It also needs an
        /// input on Functional or Groups, plus one on FastChannel when that scheme is enabled. With
        /// FastChannel enabled, a block with one Functional input and no FastChannel input is not
        /// an output.
        /// </summary>
        static bool IsOutputBlock(LogicalElementVM block)
        {
            if (block.GetAllConnectorVMsAccordingScheme(SchemeTypeM.Functional).Any(con => !con.IsInput))
                return false;

            if (block.GetAllConnectorVMsAccordingScheme(SchemeTypeM.Groups).Any(con => !con.IsInput))
                return false;

            if (block.GetParentMasterOrComplexDevice().IsFastChannelSchemeEnabled())
            {
                if (block.GetAllConnectorVMsAccordingScheme(SchemeTypeM.FastChannel).Any(con => !con.IsInput))
                    return false;
            }

            if (!block.GetAllConnectorVMsAccordingScheme(SchemeTypeM.Functional).Any(con => con.IsInput))
            {
                if (!block.GetAllConnectorVMsAccordingScheme(SchemeTypeM.Groups).Any(con => con.IsInput))
                    return false;
            }

            if (block.GetParentMasterOrComplexDevice().IsFastChannelSchemeEnabled())
            {
                if (!block.GetAllConnectorVMsAccordingScheme(SchemeTypeM.FastChannel).Any(con => con.IsInput))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Recursively collects output blocks and blocks connected to them.
        /// Note that this search is not limited just for logical blocks but also goes trough the peripherals.
        /// </summary>
        static void CollectBlocks(List<LogicalElementVM> blocksToCompile, List<LogicalElementVM> currentBlockList, 
            List<LogicalElementVM> processingBlocks, LogicalElementVM currentBlock)
        {
            // Post-order walk: producers are appended before the block they feed, so starting at
            // Out in A → B → Out gives A, B, Out. processingBlocks holds the current path, so a
            // cycle back into it stops the descent. FastChannel inputs are followed as well as
            // Functional and Groups.
            processingBlocks.Add(currentBlock);

            var inputConnectors = currentBlock.GetAllConnectorVMsAccordingScheme(SchemeTypeM.Functional).Where(con => con.IsInput).ToList();
            inputConnectors.AddRange(currentBlock.GetAllConnectorVMsAccordingScheme(SchemeTypeM.Groups).Where(con => con.IsInput));
            inputConnectors.AddRange(currentBlock.GetAllConnectorVMsAccordingScheme(SchemeTypeM.FastChannel).Where(con => con.IsInput));

            foreach (var outConnector in inputConnectors)
            {
                if (outConnector != null && outConnector.ConnectionVM != null)
                {
                    // Producers no longer in blocksToCompile, such as devices removed earlier or
                    // blocks placed under an earlier output, are not visited.
                    var outBlock = outConnector.ConnectionVM.GetRealOutLogicalElement(null, null);

                    if (outBlock != null && !processingBlocks.Contains(outBlock) && (blocksToCompile.Contains(outBlock)))
                        CollectBlocks(blocksToCompile, currentBlockList, processingBlocks, outBlock);
                }
            }

            // A block shared by two outputs ends up in the group of the output that was sorted
            // first.
            blocksToCompile.Remove(currentBlock);
            currentBlockList.Add(currentBlock);
            processingBlocks.Remove(currentBlock);
        }

        /// <summary>
        /// Builds the groups in compile order: all devices (added even when there are none), then
        /// each output block's chain from CollectBlocks in PI order, then one group for blocks no
        /// output reached. blocksToCompile is emptied.
        /// </summary>
        static void SortBlockAccordingConnectionsAndOutputs(LogicalDeviceVM masterDevice, ConfigurationMgr configurationMgr, 
            List<LogicalElementVM> blocksToCompile, bool isFC, out List<List<LogicalElementVM>> sortedBlocks)
        {
            sortedBlocks = new List<List<LogicalElementVM>>();
            var subdevices = blocksToCompile.Where(block => block is LogicalDeviceVM).ToList();
            sortedBlocks.Add(subdevices);               // Subdevice must be at first, because output connectors must be assigned
            blocksToCompile.RemoveAll(block => block is LogicalDeviceVM);

            // Sort all output blocks according PI
            var outputBlocks = blocksToCompile.Where(block => IsOutputBlock(block)).ToList();
            // isFC is passed on so that outputs could be ranked by their FC code instead of their
            // main code.
            SortAccordingPI(masterDevice, configurationMgr, outputBlocks, isFC);
                
            foreach (var outputBlock in outputBlocks)
            {
                var locksToCompile = new List<LogicalElementVM>();
                var processingBlocks = new List<LogicalElementVM>();
                CollectBlocks(blocksToCompile, locksToCompile, processingBlocks, outputBlock);
                sortedBlocks.Add(locksToCompile);
            }
                
            if (blocksToCompile.Any())
            {
                var blocksOutsideSchema = new List<LogicalElementVM>(blocksToCompile);
                sortedBlocks.Add(blocksOutsideSchema);
                blocksToCompile.Clear();
            }
        }

        static ulong GetOutputPITotalBitIntex(LogicalDeviceVM masterDevice, ConfigurationMgr configurationMgr, LogicalElementVM block, bool isFC = false)
        {
            // With isFC the main code is still built first and then replaced by the FC code.
            string s = block.GetAssemblyCode();
            if (isFC)
            {
                s = block.GetAssemblyCodeFC();
            }

            if (String.IsNullOrEmpty(s))
            {
                // A block with empty code can supply ranking code in
                // IDP_AssemblyCode_For_Sorting_Blocks; a missing or non-string value becomes an
                // empty string, which ranks last.
                if (block.HasDynamicProperty("IDP_AssemblyCode_For_Sorting_Blocks"))
                {
                    s = block["IDP_AssemblyCode_For_Sorting_Blocks"] as string;
                }

                if (s == null)
                    s = "";
            }

            // A throwaway generator is used here, so ranking takes no addresses from the run's
            // shared generator.
            FillMXRegisters(ref s, new SymbolAddressGenerator(1u, 64u, 64u, 2u, 144u), block.GetResourceIDForCompiler());

            block.FillSymbolAddressAccordingConnectorsInAssemblyCode(ref s);

            // Fetch ST instruction
            int findStBeginPos = s.IndexOf("ST ");

            // For a line "ST OUT_5\r\n", the text between "ST " and the '\r' gives "OUT_5". '\n'
            // is the fallback end, and the rest of the string is taken when neither follows.
            if (findStBeginPos == -1 || findStBeginPos + 3 >= s.Length)
                return UInt64.MaxValue;

            int findStEndPos = s.IndexOf('\r', findStBeginPos + 3);
            if (findStEndPos == -1)
                findStEndPos = s.IndexOf('\n', findStBeginPos + 3);

            string outSymbolAddress = null;

            if (findStEndPos != -1)
            {
                outSymbolAddress = s.Substring(findStBeginPos + 3, findStEndPos - (findStBeginPos + 3));
            }
            else
            {
                outSymbolAddress = s.Substring(findStBeginPos + 3);
            }

            if (configurationMgr == null || configurationMgr.OpCodeCompiler == null)
                return UInt64.MaxValue;

            // Messages from the three calls collect in error and are not printed; outTotalBitIndex
            // keeps whatever the order-number call writes.
            string error = "";
            var addressToDeviceId = OpCodeCompiler.GetLogicalDeviceAddressToDeviceIdMap(masterDevice, ref error);
            var addressToDeviceSubId = OpCodeCompiler.GetLogicalDeviceAddressToDeviceSubIdMap(masterDevice, ref error);

            ulong outTotalBitIndex = UInt64.MaxValue;
            configurationMgr.OpCodeCompiler.GetCompilationOrderNumberForSymbolAddress(addressToDeviceId, addressToDeviceSubId, outSymbolAddress, out outTotalBitIndex, ref error);

            return outTotalBitIndex;
        }

        /// <summary>
        /// Ascending by PI, then by name via String.Compare, so outputs sharing UInt64.MaxValue
        /// sort last in name order.
        /// </summary>
        static int CompareOutputBlocksAccordingPI(KeyValuePair<ulong, LogicalElementVM> a, KeyValuePair<ulong, LogicalElementVM> b)
        {
            if (a.Key > b.Key)
                return 1;
            if (a.Key < b.Key)
                return -1;

            return String.Compare(a.Value.Name, b.Value.Name);
        }

        /// <summary>
        /// Reorders outputBlocks in place; each block is ranked once before sorting, since ranking
        /// builds code and device maps.
        /// </summary>
        static void SortAccordingPI(LogicalDeviceVM masterDevice, ConfigurationMgr configurationMgr, List<LogicalElementVM> outputBlocks, bool isFC = false)
        {
            List<KeyValuePair<ulong, LogicalElementVM>> outputBlocksWithPI = new List<KeyValuePair<ulong, LogicalElementVM>>();

            foreach (var block in outputBlocks)
            {
                outputBlocksWithPI.Add(new KeyValuePair<ulong, LogicalElementVM>(GetOutputPITotalBitIntex(masterDevice, configurationMgr, block, isFC), block));
            }

            outputBlocksWithPI.Sort(CompareOutputBlocksAccordingPI);

            outputBlocks.Clear();

            foreach (var bi in outputBlocksWithPI)
            {
                outputBlocks.Add(bi.Value);
            }
        }

        /// <summary>
        /// Replaces placeholder symbols in separate passes, one per symbol family, each starting at
        /// position 0. A replacement changes the text length, so every pass resumes just after the
        /// inserted symbol. Most passes stop when a round replaces nothing or the end is reached.
        /// </summary>
        static void FillMXRegisters(ref string code, SymbolAddressGenerator symbolAddressGenerator, int safeMonitoringResourceID)
        {
            Dictionary<string, string> symbolMappings = new Dictionary<string, string>();
            
            int startPos = 0;
            int previousStartPos;
            do
            {
                int beginPos = 0, endPos = -1;
                // The map is local to this call: a placeholder repeated inside one block's code
                // gets one address, while the same placeholder in another block gets a new one.
                string symbol = GetNextSymbol(code, "MX_", startPos, ref beginPos, ref endPos);

                if (symbol == null)
                    break;

                // FC_MX_ placeholders are left for the fast channel pass below.
                if (beginPos >= 3 && String.CompareOrdinal(code, beginPos - 3, "FC_", 0, 3) == 0)
                {
                    // Example: in "ST FC_MX_2" the MX_ match follows "FC_", so the search jumps
                    // past it. continue goes to the while test, which ends the pass once startPos
                    // reaches the end.
                    startPos = beginPos + 3;
                    continue;
                }

                string newSymbol = null;

                if (symbolMappings.ContainsKey(symbol))
                {
                    newSymbol = symbolMappings[symbol];
                }
                else
                {
                    newSymbol = symbolAddressGenerator.GetNextSymbolAddress();
                    symbolMappings.Add(symbol, newSymbol);
                }

                ReplaceSymbol(ref code, newSymbol, beginPos, endPos);

                // The search resumes at the end of the inserted symbol; the pass ends when no MX_
                // is left or the end is reached.
                startPos = beginPos + newSymbol.Length;
            }
            while (startPos < code.Length);

            //FC_MX
            startPos = 0;
            // Each FC_MX_ occurrence gets a fresh generator step with no name map, so the same
            // placeholder appearing twice receives two different addresses.
            do
            {
                int beginPos = 0, endPos = -1;
                previousStartPos = startPos;
                if (GetNextSymbol2(code, "FC_MX_", startPos, ref beginPos, ref endPos) != null)
                {
                    symbolAddressGenerator.GeneteraNextFC_MX();
                    string newSymbol = symbolAddressGenerator.Get_FC_MX();

                    ReplaceSymbol(ref code, newSymbol, beginPos, endPos);

                    startPos = beginPos + newSymbol.Length;
                }
            }
            while (startPos != previousStartPos && startPos < code.Length);

            //METB
            startPos = 0;
            // Each round expects META_EN_, METB_EN_ and MET_ in that order. Only META_EN_ calls
            // GeneteraNextMET, and the other two read their getters from that step. GetNextSymbol2
            // keeps any ".suffix" after the symbol.
            do
            {
                int beginPos = 0, endPos = -1;

                previousStartPos = startPos;

                // META_EN
                if (GetNextSymbol2(code, "META_EN_", startPos, ref beginPos, ref endPos) != null)
                {
                    symbolAddressGenerator.GeneteraNextMET();
                    string newSymbol = symbolAddressGenerator.Get_META_EN();

                    ReplaceSymbol(ref code, newSymbol, beginPos, endPos);

                    startPos = beginPos + newSymbol.Length;
                }

                // METB_EN
                if (GetNextSymbol2(code, "METB_EN_", startPos, ref beginPos, ref endPos) != null)
                {
                    string newSymbol = symbolAddressGenerator.Get_METB_EN();

                    ReplaceSymbol(ref code, newSymbol, beginPos, endPos);

                    startPos = beginPos + newSymbol.Length;
                }

                // MET
                if (GetNextSymbol2(code, "MET_", startPos, ref beginPos, ref endPos) != null)
                {
                    string newSymbol = symbolAddressGenerator.Get_MET();

                    ReplaceSymbol(ref code, newSymbol, beginPos, endPos);

                    startPos = beginPos + newSymbol.Length;
                }
            }
            while (startPos != previousStartPos && startPos < code.Length);

            //METBSCU
            startPos = 0;
            // The SCU timer symbols follow the same pattern and advance through the same
            // GeneteraNextMET call as plain timers; METSCU_ is replaced with Get_MET.
            do
            {
                int beginPos = 0, endPos = -1;

                previousStartPos = startPos;

                // META_EN
                if (GetNextSymbol2(code, "METASCU_EN_", startPos, ref beginPos, ref endPos) != null)
                {
                    symbolAddressGenerator.GeneteraNextMET();
                    string newSymbol = symbolAddressGenerator.Get_SCUMETA_EN();

                    ReplaceSymbol(ref code, newSymbol, beginPos, endPos);

                    startPos = beginPos + newSymbol.Length;
                }

                // METB_EN
                if (GetNextSymbol2(code, "METBSCU_EN_", startPos, ref beginPos, ref endPos) != null)
                {
                    string newSymbol = symbolAddressGenerator.Get_SCUMETB_EN();

                    ReplaceSymbol(ref code, newSymbol, beginPos, endPos);

                    startPos = beginPos + newSymbol.Length;
                }

                // MET
                if (GetNextSymbol2(code, "METSCU_", startPos, ref beginPos, ref endPos) != null)
                {
                    string newSymbol = symbolAddressGenerator.Get_MET();

                    ReplaceSymbol(ref code, newSymbol, beginPos, endPos);

                    startPos = beginPos + newSymbol.Length;
                }
            }
            while (startPos != previousStartPos && startPos < code.Length);

            // For the F timer symbols, each of the three enable symbols calls GeneteraNextMETF_EN
            // and each of the two plain ones calls GeneteraNextMETF before reading its getter.
            startPos = 0;
            do
            {
            int beginPos = 0, endPos = -1;
            previousStartPos = startPos;

                if (GetNextSymbol2(code, "METFA_EN_", startPos, ref beginPos, ref endPos) != null)
                {
                    symbolAddressGenerator.GeneteraNextMETF_EN();
                    string newSymbol = symbolAddressGenerator.Get_METFA_EN();

                    ReplaceSymbol(ref code, newSymbol, beginPos, endPos);

                    startPos = beginPos + newSymbol.Length;
                }

                if (GetNextSymbol2(code, "METFB_EN_", startPos, ref beginPos, ref endPos) != null)
                {
                    symbolAddressGenerator.GeneteraNextMETF_EN();
                    string newSymbol = symbolAddressGenerator.Get_METFB_EN();

                    ReplaceSymbol(ref code, newSymbol, beginPos, endPos);

                    startPos = beginPos + newSymbol.Length;
                }

                if (GetNextSymbol2(code, "METFC_EN_", startPos, ref beginPos, ref endPos) != null)
                {
                    symbolAddressGenerator.GeneteraNextMETF_EN();
                    string newSymbol = symbolAddressGenerator.Get_METFC_EN();

                    ReplaceSymbol(ref code, newSymbol, beginPos, endPos);

                    startPos = beginPos + newSymbol.Length;
                }

                if (GetNextSymbol2(code, "METFA_", startPos, ref beginPos, ref endPos) != null)
                {
                    symbolAddressGenerator.GeneteraNextMETF();
                    string newSymbol = symbolAddressGenerator.Get_METFA();

                    ReplaceSymbol(ref code, newSymbol, beginPos, endPos);

                    startPos = beginPos + newSymbol.Length;
                }

                if (GetNextSymbol2(code, "METFB_", startPos, ref beginPos, ref endPos) != null)
                {
                    symbolAddressGenerator.GeneteraNextMETF();
                    string newSymbol = symbolAddressGenerator.Get_METFB();

                    ReplaceSymbol(ref code, newSymbol, beginPos, endPos);

                    startPos = beginPos + newSymbol.Length;
                }
            }
            while (startPos != previousStartPos && startPos < code.Length);

            //MEA
            startPos = 0;
            // Only MEAA_EN_1_ advances the generator; MEAA_EN_2_ and MEA_ that follow read from
            // that step. GetNextSymbol is used, so a dot does not end these symbols.
            do
            {
                int beginPos = 0, endPos = -1;

                previousStartPos = startPos;

                // MEAA_EN_1
                if (GetNextSymbol(code, "MEAA_EN_1_", startPos, ref beginPos, ref endPos) != null)
                {
                    symbolAddressGenerator.GeneteraNextMEA();
                    string newSymbol = symbolAddressGenerator.Get_MEAA_EN_1();

                    ReplaceSymbol(ref code, newSymbol, beginPos, endPos);

                    startPos = beginPos + newSymbol.Length;
                }

                // MEAA_EN_2
                if (GetNextSymbol(code, "MEAA_EN_2_", startPos, ref beginPos, ref endPos) != null)
                {
                    string newSymbol = symbolAddressGenerator.Get_MEAA_EN_2();

                    ReplaceSymbol(ref code, newSymbol, beginPos, endPos);

                    startPos = beginPos + newSymbol.Length;
                }

                // MEA
                if (GetNextSymbol(code, "MEA_", startPos, ref beginPos, ref endPos) != null)
                {
                    string newSymbol = symbolAddressGenerator.Get_MEA();

                    ReplaceSymbol(ref code, newSymbol, beginPos, endPos);

                    startPos = beginPos + newSymbol.Length;
                }
            }
            while (startPos != previousStartPos && startPos < code.Length);

            //MEZ
            startPos = 0;
            // These map to fixed names without touching the generator; for example "MEZ_EN_3"
            // becomes "MEZ_EN.3".
            do
            {
                int beginPos = 0, endPos = -1;

                previousStartPos = startPos;

                // MEZ_EN_1
                if (GetNextSymbol(code, "MEZ_EN_1", startPos, ref beginPos, ref endPos) != null)
                {
                    string newSymbol = "MEZ_EN.1";

                    ReplaceSymbol(ref code, newSymbol, beginPos, endPos);

                    startPos = beginPos + newSymbol.Length;
                }

                // MEZ_EN_2
                if (GetNextSymbol(code, "MEZ_EN_2", startPos, ref beginPos, ref endPos) != null)
                {
                    string newSymbol = "MEZ_EN.2";

                    ReplaceSymbol(ref code, newSymbol, beginPos, endPos);

                    startPos = beginPos + newSymbol.Length;
                }

                // MEZ_EN_3
                if (GetNextSymbol(code, "MEZ_EN_3", startPos, ref beginPos, ref endPos) != null)
                {
                    string newSymbol = "MEZ_EN.3";

                    ReplaceSymbol(ref code, newSymbol, beginPos, endPos);

                    startPos = beginPos + newSymbol.Length;
                }

                // MEZ_1
                if (GetNextSymbol(code, "MEZ_1", startPos, ref beginPos, ref endPos) != null)
                {
                    string newSymbol = "MEZ.1";

                    ReplaceSymbol(ref code, newSymbol, beginPos, endPos);

                    startPos = beginPos + newSymbol.Length;
                }
            }
            while (startPos != previousStartPos && startPos < code.Length);

            startPos = 0;
            // The resource ID is used directly: for ID 3, CW gives SLP_EN.5, CCW gives SLP_EN.6, S
            // gives SLP_EN.9 and Q gives SLP_EN.10. Debug.Assert(false) fires only in debug builds
            // for a negative ID; release builds still write the computed number.
            do
            {
                int beginPos = 0, endPos = -1;

                previousStartPos = startPos;

                if (GetNextSymbol(code, "SLP_EN_CW", startPos, ref beginPos, ref endPos) != null)
                {
                    if (safeMonitoringResourceID < 0)
                    {
                        Debug.Assert(false);
                    }

                    string newSymbol = "SLP_EN." + (2 * safeMonitoringResourceID - 1).ToString();

                    ReplaceSymbol(ref code, newSymbol, beginPos, endPos);

                    startPos = beginPos + newSymbol.Length;
                }

                if (GetNextSymbol(code, "SLP_EN_CCW", startPos, ref beginPos, ref endPos) != null)
                {
                    if (safeMonitoringResourceID < 0)
                    {
                        Debug.Assert(false);
                    }

                    string newSymbol = "SLP_EN." + (2 * safeMonitoringResourceID).ToString();

                    ReplaceSymbol(ref code, newSymbol, beginPos, endPos);

                    startPos = beginPos + newSymbol.Length;
                }

                if (GetNextSymbol(code, "SLP_EN_S", startPos, ref beginPos, ref endPos) != null)
                {
                    if (safeMonitoringResourceID < 0)
                    {
                        Debug.Assert(false);
                    }

                    string newSymbol = "SLP_EN." + (2 * safeMonitoringResourceID + 3).ToString();

                    ReplaceSymbol(ref code, newSymbol, beginPos, endPos);

                    startPos = beginPos + newSymbol.Length;
                }

                if (GetNextSymbol(code, "SLP_EN_Q", startPos, ref beginPos, ref endPos) != null)
                {
                    if (safeMonitoringResourceID < 0)
                    {
                        Debug.Assert(false);
                    }

                    string newSymbol = "SLP_EN." + (2 * safeMonitoringResourceID + 4).ToString();

                    ReplaceSymbol(ref code, newSymbol, beginPos, endPos);

                    startPos = beginPos + newSymbol.Length;
                }
            }
            while (startPos != previousStartPos && startPos < code.Length);
        }

        /// <summary>
        /// Returns the text from the first symbolPrefix at or after startPos up to the next space,
        /// tab, CR or LF, and reports its span. For "LD MX_3\r\n" with "MX_" it returns "MX_3",
        /// begin 3, end 7. findEndPos is -1 when the symbol runs to the end, and null means no
        /// match.
        /// </summary>
        static string GetNextSymbol(string code, string symbolPrefix, int startPos, ref int findBeginPos, ref int findEndPos)
        {
            findBeginPos = code.IndexOf(symbolPrefix, startPos);

            if (findBeginPos == -1)
                return null;

            findEndPos = code.IndexOfAny(new char[] { ' ', '\t', '\r', '\n' }, findBeginPos);

            if (findEndPos != -1)
            {
                return code.Substring(findBeginPos, findEndPos - findBeginPos);
            }
            else
            {
                return code.Substring(findBeginPos);
            }
        }

        /// <summary>
        /// Like GetNextSymbol, but '.' also ends the symbol: "MET_4.Q" yields "MET_4" with the end
        /// at the dot, leaving ".Q" in place.
        /// </summary>
        static string GetNextSymbol2(string code, string symbolPrefix, int startPos, ref int findBeginPos, ref int findEndPos)
        {
            findBeginPos = code.IndexOf(symbolPrefix, startPos);

            if (findBeginPos == -1)
                return null;

            findEndPos = code.IndexOfAny(new char[] { ' ', '\t', '\r', '\n', '.' }, findBeginPos);

            if (findEndPos != -1)
            {
                return code.Substring(findBeginPos, findEndPos - findBeginPos);
            }
            else
            {
                return code.Substring(findBeginPos);
            }
        }

        /// <summary>
        /// Splices newSymbol over the range from beginPos up to endPos, or to the end when endPos
        /// is -1. For example, "LD MX_3\r\n" with "X9", 3 and 7 gives "LD X9\r\n".
        /// </summary>
        static void ReplaceSymbol(ref string code, string newSymbol, int beginPos, int endPos)
        {
            if (endPos != -1)
            {
                code = code.Substring(0, beginPos) + newSymbol + code.Substring(endPos);
            }
            else
            {
                code = code.Substring(0, beginPos) + newSymbol;
            }
        }
    }
}
