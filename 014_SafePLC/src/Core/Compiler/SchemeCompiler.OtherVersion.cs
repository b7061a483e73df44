/*
 * Turns the logic scheme under a master device into assembly text written to an ICompilerResult.
 * GetCompilerResult drives the run: it checks SDDC serials, resets connector symbol addresses and
 * orders blocks with SortBlockAccordingConnectionsAndOutputs. It then prints validation errors and
 * stops if the master has any; otherwise it prints a header and hands each ordered group to
 * CompileBlocks. CompileBlocks emits a block once all its input connectors have addresses, and
 * CompileBlock resolves the block's placeholder symbols through FillMXRegisters. Every block draws
 * from one SymbolAddressGenerator shared by the whole run, and MX usage is checked against the
 * device capacity at the end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;

using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.MVVM.Model;
using SafePLC.Core.Configuration;
using SafePLC.Resources.Strings;
using System.Text.RegularExpressions;

using SafePLC.Core.Compiler.OpCode;

namespace SafePLC.Core.Compiler
{
    static class SchemeCompiler
    {
        public const bool GenerateTheSameAssemblyCodeTheirCompiler = true;
        #region Compiling

        /// <summary>
        /// Writes errors, warnings and code into compilerResult in emission order and sets its
        /// error flag on failure. It returns early, with no code emitted, in three cases: the
        /// master is null, the master's validation text is non-blank, or the device ID table can't
        /// be built. Other problems set the flag but still let the rest of the output be written.
        /// </summary>
        public static void GetCompilerResult(ConfigurationMgr configurationMgr, LogicalDeviceVM masterDevice, ICompilerResult compilerResult)
        {
            if (masterDevice == null)
            {
                compilerResult.Add("Error: Master device was not found!");
                compilerResult.SetErrorFlag();
                return;
            }

            #region SDDC Serial validation
            // Check if sddc serial number is set on device!

            List<int> sdSerialList = new List<int>();

            bool sdSerialIsEmpty = false;
            int serialCount = 0;

            // All direct and indirect descendants are scanned, so devices nested under other
            // devices are checked as well.
            List<ObjectVM> all = masterDevice.CollectAllDirectAndIndirectDescendants(null);
            IEnumerable<LogicalDeviceVM> devices = all.OfType<LogicalDeviceVM>();

            for (int i = 0; i < devices.Count(); i++)
            {
                // Only devices with one of these two library ids have their SDDC serial checked;
                // every other device is skipped.
                if (devices.ElementAt(i).LibraryId == "ID_Dev_PSC1-E-37-14DI-4DO-2RO-RIO" ||
                    devices.ElementAt(i).LibraryId == "ID_Dev_PSC1-E-38-14DI-4DO-10DIO-2RO-RIO")
                {
                    IEnumerable<KeyValuePair<String, BaseProperty>> properties = devices.ElementAt(i).ElementData.Properties.Where(o => o.Key == "IDP_SDDC_Serial");

                    foreach (var item in properties)
                    {
                        serialCount++;
                        // The property grid value goes through Convert.ToInt32, and a resulting 0
                        // is what the next loop treats as unset.
                        sdSerialList.Add(Convert.ToInt32(item.Value.PropertyGridValue));
                    }
                }
            }

            // Any single zero serial sets the flag; the loop does not stop at the first one.
            for (int i = 0; i < sdSerialList.Count(); i++)
            {
                if (sdSerialList.ElementAt(i) == 0)
                {
                    sdSerialIsEmpty = true;
                }
            }

            // The dialog is only a notice. Its result is not checked, and compilation goes on
            // whether or not a serial is zero.
            if (sdSerialIsEmpty)
            {
                MessageBoxResult sddcSerialMessageBoxResult = SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_SDDC_Serial_Identical", "IDS_Attention", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            
            #endregion

            // One generator serves every block compiled in this run, and addresses keep counting
            // up across all groups. Its count of used addresses is what the MX usage line at the
            // end reports.
            SymbolAddressGenerator symbolAddressGenerator = new SymbolAddressGenerator(masterDevice.GetStartMXAddressIndex(), masterDevice.GetTimeMonitoredCount(), 64, 2);

            // 1) Create list of blocks for compilation
            // 2) Create validation results for every block and master device!
            List<LogicalElementVM> blocksToCompile = masterDevice.GetAllDescendantsAs<LogicalElementVM>().ToList();

            // Addresses left from an earlier run are cleared first. Then only the master and the
            // sub-devices get connector addresses, before the sort below fills connector addresses
            // into block code to rank the outputs.
            masterDevice.ClearSymbolAddressOfConnectors();
            foreach (LogicalElementVM block in blocksToCompile)
            {
                block.ClearSymbolAddressOfConnectors();
            }

            masterDevice.AssignSymbolAddressForConnectors();
            foreach (LogicalDeviceVM device in blocksToCompile.OfType<LogicalDeviceVM>())
            {
                device.AssignSymbolAddressForConnectors();
            }

            #region sorting of blocks
            // Sorting removes every entry from blocksToCompile: devices through RemoveAll, the
            // rest through CollectBlocks or the final Clear. From here on, blocks are reached only
            // through sortedBlocks.
            List<List<LogicalElementVM>> sortedBlocks = null;
            SortBlockAccordingConnectionsAndOutputs(masterDevice, configurationMgr, blocksToCompile, out sortedBlocks);
            #endregion

            // Every element's properties are updated before any validation text is read below.
            masterDevice.UpdateProperties(false);
            foreach (List<LogicalElementVM> lst in sortedBlocks)
            {
                foreach (LogicalElementVM block in lst)
                {
                    block.UpdateProperties(false);
                }
            }

            // Validation of every block is printed even when the master turns out to be invalid,
            // so all errors appear in one run. Only the master's text decides whether compilation
            // goes on.
            PrintValidationResults(compilerResult, masterDevice);
            foreach (List<LogicalElementVM> lst in sortedBlocks)
            {
                foreach (LogicalElementVM block in lst)
                {
                    PrintValidationResults(compilerResult, block);
                }
            }

            // Any non-blank validation text on the master sets the error flag and returns before
            // the code header or any block code is written.
            if (!String.IsNullOrWhiteSpace(masterDevice.GetValidationResults(true)))
            {
                compilerResult.SetErrorFlag();
                return;
            }

            #region compilation
            compilerResult.Add("// ---------- " + LocalizationMgr.GetStringFormat("IDS_Code_for_device", masterDevice.Name) + " ----------\r\n");

            // Device ID table
            string isValidResult = "";
            // isValidResult receives any message from building the map but is not printed here;
            // only a null map is treated as failure.
            Dictionary<int, int> deviceIDTable = OpCodeCompiler.GetLogicalDeviceAddressToDeviceIdMap(masterDevice, ref isValidResult);
            if (deviceIDTable == null)
            {
                compilerResult.Add("Error: Cannot create Device ID table!");
                compilerResult.SetErrorFlag();
                return;
            }

            // Print ID table
            compilerResult.Add("// " + LocalizationMgr.GetString("IDS_Device_Id_table") + " ");
            // Pairs are joined as "key: value" with ", " between them. For example, a map {1:10,
            // 2:11} prints "1: 10, 2: 11".
            string content = "";
            foreach (KeyValuePair<int, int> pair in deviceIDTable)
            {
                if (!String.IsNullOrEmpty(content)) content += ", ";
                content += pair.Key.ToString() + ": " + pair.Value.ToString();
            }
            compilerResult.Add(content + "\r\n");

            compilerResult.Add("// ");
            // The header ends with the local time of compilation, followed by a blank line before
            // the block code.
            compilerResult.Add(String.Format("{0:d.M.yyyy HH:mm:ss}", DateTime.Now));
            compilerResult.Add("\r\n\r\n");

            // Compact masters get one extra caption line before the block code.
            if (masterDevice.IsCompact)
            {
                compilerResult.Add("// " + LocalizationMgr.GetString("IDS_3_initialization_OP_Code_commands") + "\r\n");
            }

            // Connector addresses are reset a second time so that compilation starts with only the
            // master and sub-devices addressed. Every other block receives its connector addresses
            // from the shared generator when CompileBlock reaches it. That is what CompileBlocks
            // tests to decide which block is ready.
            masterDevice.ClearSymbolAddressOfConnectors();
            foreach (List<LogicalElementVM> lst in sortedBlocks)
            {
                foreach (LogicalElementVM block in lst)
                {
                    block.ClearSymbolAddressOfConnectors();
                }
            }

            masterDevice.AssignSymbolAddressForConnectors();
            foreach (List<LogicalElementVM> lst in sortedBlocks)
            {
                foreach (LogicalDeviceVM device in lst.OfType<LogicalDeviceVM>())
                {
                    device.AssignSymbolAddressForConnectors();
                }
            }

            // print compiled blocks to result
            LinkedList<LogicalElementVM> notCompiledBlocks = new LinkedList<LogicalElementVM>();
            // Groups are compiled in sorted order: sub-devices first, then one group per output
            // block in PI order, then the unreachable leftovers. Each group's code is therefore
            // emitted as one run.
            foreach (List<LogicalElementVM> lst in sortedBlocks)
            {
                // lst2 holds only the compilable blocks of this group. CompileBlocks removes each
                // block it handles, and whatever is still in lst2 afterwards is collected as not
                // compiled.
                LinkedList<LogicalElementVM> lst2 = new LinkedList<LogicalElementVM>();
                foreach (LogicalElementVM block in lst)
                {
                    // Blocks of these ten logical types are compiled. Devices, terminals and the
                    // structural types listed below are skipped silently, and any other type
                    // produces an unknown-type warning.
                    if (block.IsAnyLogTypeOf(new string[] { "LogicalBlock", "SafeMonitoringBlock", "MutingFunction", "TimerBlock", "FunctionalInput", "FunctionalOutput", "SDBusGroupPeripheral", "InputPeripheral", "OutputPeripheral", "ProfileBlock" }))
                    {
                        lst2.AddLast(block);
                    }
                    else if (!(block is LogicalDeviceVM) && !block.IsTerminal &&
                        !block.IsAnyLogTypeOf(new string[] { "Axis", "Group", "Axis", "GroupInput", "GroupOutput", "AnalogAdder", "SafeMonitoringChild", "SDBusElement", "Network", "EncoderPeripheral", "EncoderCombination" }))
                    {
                        compilerResult.Add("// Warning: Block with unknown type " + block.InstanceLogicalType.ToString() + " was found: ");
                        compilerResult.Add(block.Name + "\r\n", block.Id);
                    }
                }

                // The generator is not reset between groups, so a later group continues the
                // address sequence where the previous one stopped.
                CompileBlocks(symbolAddressGenerator, lst2, compilerResult);

                foreach (LogicalElementVM block in lst2)
                {
                    notCompiledBlocks.AddLast(block);
                }
            }

            compilerResult.Add("\n");
            // Not-compiled warnings come after all code, in the order the groups were processed.
            PrintNotCompiledBlocks(notCompiledBlocks, compilerResult);

            // The percentage is used addresses over device capacity. For example, 30 used of 120
            // gives "25.0": one decimal, with the invariant culture so the separator is always a
            // point.
            string MXAdressesCountStr = ((((double)symbolAddressGenerator.GetCountOfUsedSymbolAddresses()) / ((double)masterDevice.MXAdressesCount)) * 100.0).ToString("F1", System.Globalization.CultureInfo.InvariantCulture);
            compilerResult.AddLine("// " + LocalizationMgr.GetStringFormat("IDS_Used_MX_Addresses", symbolAddressGenerator.GetCountOfUsedSymbolAddresses().ToString(), MXAdressesCountStr));
            // Exceeding capacity is reported as an error, but the code already written stays in
            // the result.
            if (symbolAddressGenerator.GetCountOfUsedSymbolAddresses() > masterDevice.MXAdressesCount)
            {
                compilerResult.AddLine("// " + LocalizationMgr.GetStringFormat("IDS_Error_MX_address_capacity_is_exceeded", masterDevice.MXAdressesCount.ToString()));
                compilerResult.SetErrorFlag();
            }
            #endregion
        }

        /// <summary>
        /// Each warning passes the block Id along with its name, matching how other name lines are
        /// added to the result.
        /// </summary>
        private static void PrintNotCompiledBlocks(LinkedList<LogicalElementVM> blocks, ICompilerResult compilerResult)
        {
            foreach (LogicalElementVM block in blocks)
            {
                compilerResult.Add("// Warning: Following block was not compiled: ");
                compilerResult.Add(block.Name + "\r\n", block.Id);
            }
        }

        /// <summary>
        /// Prints nothing for blank text or text of a single character. Otherwise it prints a
        /// caption naming the block, each validation line indented by two spaces, and one closing
        /// blank line.
        /// </summary>
        public static void PrintValidationResults(ICompilerResult compilerResult, LogicalElementVM block)
        {
            string result = block.GetValidationResults(true).Trim();
            if (String.IsNullOrWhiteSpace(result)) return;

            // This is because of some springs have comments with asterisk thats why we check also 1 characters lenght
            if (result.Length == 1) return;

            #region LogicalDeviceVM
            // Devices split their text at '*': the first part holds the device's own errors and
            // the second its children's. Each part gets its own caption only when it is not blank,
            // and parts after the second are not printed.
            if (block is LogicalDeviceVM)
            {
                // device error is separated by asterisk from other devices errors
                string[] mixedValidationResults = result.Split('*');
                if (!String.IsNullOrWhiteSpace(mixedValidationResults[0]))
                {
                    compilerResult.AddLine(LocalizationMgr.GetStringFormat("IDS_Error_Errors_In_Element", block.Name), block.Id);
                    // The pattern tries CRLF first, so a Windows line ending gives one break
                    // rather than two, and mixed endings still give one indented line each.
                    string[] lines = Regex.Split(mixedValidationResults[0], "\r\n|\r|\n");
                    foreach (string line in lines)
                    {
                        compilerResult.Add(String.Format("  {0}\r\n", line));
                    }
                }
                if (!String.IsNullOrWhiteSpace(mixedValidationResults[1]))
                {
                    compilerResult.AddLine(LocalizationMgr.GetStringFormat("IDS_Error_Children_With_Errors_Of_Element", block.Name), block.Id);
                    string[] lines = Regex.Split(mixedValidationResults[1], "\r\n|\r|\n");
                    foreach (string line in lines)
                    {
                        compilerResult.Add(String.Format("  {0}\r\n", line));
                    }
                }
            }
            #endregion
            else
            {
                // Non-device blocks have no split; the whole trimmed text is printed under a
                // single caption.
                compilerResult.AddLine(LocalizationMgr.GetStringFormat("IDS_Error_Errors_In_Element", block.Name), block.Id);

                string[] lines = Regex.Split(result, "\r\n|\r|\n");
                foreach (string line in lines)
                {
                    compilerResult.Add(String.Format("  {0}\r\n", line));
                }
            }
            compilerResult.Add("\r\n");
        }

        /// <summary>
        /// Repeats passes over blocks; each pass compiles at most one block, the first whose input
        /// connectors all have addresses. When none is ready, the head of the list is either
        /// unblocked by addressing one of its inputs (a loop) or reported and dropped. The do-while
        /// ends only on a pass where nothing was ready and the list was already empty.
        /// </summary>
        private static void CompileBlocks(SymbolAddressGenerator symbolAddressGenerator, LinkedList<LogicalElementVM> blocks, ICompilerResult compilerResult)
        {
            #region Blocks compilation
            bool blockIsCompiled = false;
            do
            {
                blockIsCompiled = false;

                // V ramci jednoho nasazeni bylo zjitseno, ze se vyhledany blok byl za cyklu davat z kolekce blocks pryc.
                // Proto se provede zapoumatku vyhledani platnych bloku a vyhledanny platny blok se pak dava z kolekce blocks pryc.
                LogicalElementVM foundLogicalBlock = null;
                foreach (LogicalElementVM block in blocks)
                {
                    // all input connectors have assigned symbol address -> compile block;
                    if (block.AllInputConnectorsHaveSymbolAddressAssigned())
                    {
                        // CompileBlock writes output as a side effect, so the chosen block is
                        // removed once, after the foreach. A LinkedList can't be changed while it
                        // is being enumerated.
                        if (CompileBlock(block, symbolAddressGenerator, compilerResult))
                        {
                            blockIsCompiled = true;

                            foundLogicalBlock = block;
                            break;
                        }
                    }
                }
                if (foundLogicalBlock != null)
                {
                    blocks.Remove(foundLogicalBlock);
                }

                // no block was compiled, but compilation was not done yet
                if (!blockIsCompiled)
                {
                    // infinite loop error
                    // if there are no compatibile blocks which can be compiled!
                    // but there are not compiled blocks yet!!!

                    LogicalElementVM firstFoundBlock = blocks.FirstOrDefault();
                    // GetInputBlockWithNotAssignedSymbolAddress returns an upstream block that
                    // still lacks addresses. Addressing it now breaks the cycle so the head block
                    // can compile on a later pass, and the warning names that upstream block.
                    if (firstFoundBlock != null)
                    {
                        LogicalElementVM inputBlock = firstFoundBlock.GetInputBlockWithNotAssignedSymbolAddress();
                        // SAG is modified !!!
                        if (inputBlock != null && inputBlock.AssignSymbolAddressForConnectors(symbolAddressGenerator))
                        {
                            blockIsCompiled = true;
                            compilerResult.Add("// " + LocalizationMgr.GetString("IDS_Warning_Loop_detected") + " ");
                            compilerResult.Add(inputBlock.Name + "\r\n", inputBlock.Id);
                        }
                        else
                        {
                            // When the cycle can't be broken, the head block is reported, flagged
                            // as an error and dropped. blockIsCompiled is still set, so the
                            // remaining blocks get another pass.
                            compilerResult.Add("// " + LocalizationMgr.GetString("IDS_Error_Cannot_compile_block") + " ");
                            compilerResult.Add(firstFoundBlock.Name + "\r\n", firstFoundBlock.Id);
                            compilerResult.SetErrorFlag();
                            blocks.Remove(firstFoundBlock);
                            blockIsCompiled = true;
                        }
                    }
                }
            } while (blockIsCompiled);
            #endregion
        }

        /// <summary>
        /// Writes a caption "// &lt;kind&gt;: &lt;name&gt;" followed by the block's code with every
        /// placeholder resolved. A type outside this chain gets no kind text, giving "// : name".
        /// It returns true whenever it returns, so CompileBlocks treats every ready block as
        /// compiled.
        /// </summary>
        private static bool CompileBlock(LogicalElementVM block, SymbolAddressGenerator symbolAddressGenerator, ICompilerResult compilerResult)
        {
            #region compile

            compilerResult.Add("// ");
            if (block.IsLogTypeOf("InputPeripheral"))
            {
                compilerResult.Add(LocalizationMgr.GetString("IDS_Input_peripheral"));
            }
            else if (block.IsLogTypeOf("OutputPeripheral"))
            {
                compilerResult.Add(LocalizationMgr.GetString("IDS_Output_peripheral"));
            }
            else if (block.IsLogTypeOf("SDBusGroupPeripheral"))
            {
                compilerResult.Add(LocalizationMgr.GetString("IDS_SD_Bus_Group_peripheral"));
            }
            else if (block.IsLogTypeOf("LogicalBlock"))
            {
                compilerResult.Add(LocalizationMgr.GetString("IDS_Logic_block"));
            }
            else if (block.IsLogTypeOf("TimerBlock"))
            {
                compilerResult.Add(LocalizationMgr.GetString("IDS_Timer_block"));
            }
            else if (block.IsLogTypeOf("SafeMonitoringBlock"))
            {
                compilerResult.Add(LocalizationMgr.GetString("IDS_Safety_Monitoring"));
            }
            else if (block.IsLogTypeOf("MutingFunction"))
            {
                compilerResult.Add(LocalizationMgr.GetString("IDS_Muting_Function"));
            }
            else if (block.IsLogTypeOf("FunctionalInput"))
            {
                compilerResult.Add(LocalizationMgr.GetString("IDS_Functional_Input"));
            }
            else if (block.IsLogTypeOf("FunctionalOutput"))
            {
                compilerResult.Add(LocalizationMgr.GetString("IDS_Functional_Output"));
            }
            else if (block.IsLogTypeOf("ProfileBlock"))
            {
                compilerResult.Add(LocalizationMgr.GetString("IDS_Profile"));
            }
            compilerResult.Add(": ");
            compilerResult.Add(block.Name + "\r\n", block.Id);

            // A start-test address is drawn from the generator only when the block has both
            // dynamic properties and IDP_Start_Test is true. It is drawn before the code's own
            // placeholders, so it takes the earlier address.
            if (block.ModelAsElementObjectM.HasDynamicProperty("IDP_Start_Test") &&
                (bool)block["IDP_Start_Test"] &&
                block.ModelAsElementObjectM.HasDynamicProperty("IDP_Start_Test_Symbol_Address"))
            {
                block["IDP_Start_Test_Symbol_Address"] = symbolAddressGenerator.GetNextSymbolAddress();
            }
            string code = block.GetAssemblyCode();
            // Placeholders in the code are resolved first. The block's connectors then receive
            // addresses from the same generator, and those connector addresses are written into
            // the code in the step after.
            FillMXRegisters(ref code, symbolAddressGenerator, block.GetResourceIDForCompiler());
            block.AssignSymbolAddressForConnectors(symbolAddressGenerator);
            block.FillSymbolAddressAccordingConnectorsInAssemblyCode(ref code);
            compilerResult.Add(code);
            return true;
            #endregion
        }

        /// <summary>
        /// A block counts as an output when it has no output connector in the Functional or Groups
        /// scheme and at least one input in either. A block with two Functional inputs and nothing
        /// else qualifies; one with no connectors at all does not.
        /// </summary>
        private static bool IsOutputBlock(LogicalElementVM block)
        {
            if (block.GetAllConnectorVMsAccordingScheme(SchemeTypeM.Functional).Any(con => !con.IsInput)) return false;
            if (block.GetAllConnectorVMsAccordingScheme(SchemeTypeM.Groups).Any(con => !con.IsInput)) return false;

            if (!block.GetAllConnectorVMsAccordingScheme(SchemeTypeM.Functional).Any(con => con.IsInput) &&
                !block.GetAllConnectorVMsAccordingScheme(SchemeTypeM.Groups).Any(con => con.IsInput))
                return false;
            return true;
        }

        /// <summary>
        /// Depth-first walk upstream from currentBlock over its Functional and Groups inputs. A
        /// block is appended only after every producer feeding it, so starting at C in A → B → C
        /// gives A, B, C. processingBlocks holds the current path, which stops the descent on a
        /// cycle.
        /// </summary>
        private static void CollectBlocks(List<LogicalElementVM> blocksToCompile, List<LogicalElementVM> currentBlockList, List<LogicalElementVM> processingBlocks, LogicalElementVM currentBlock)
        {
            processingBlocks.Add(currentBlock);

            List<VisualConnectorVM> inputConnectors = currentBlock.GetAllConnectorVMsAccordingScheme(SchemeTypeM.Functional).Where(con => con.IsInput).ToList();
            inputConnectors.AddRange(currentBlock.GetAllConnectorVMsAccordingScheme(SchemeTypeM.Groups).Where(con => con.IsInput));

            foreach (VisualConnectorVM con in inputConnectors)
            {
                if (con != null && con.ConnectionVM != null)
                {
                    // GetRealOutLogicalElement resolves the connection to its producing element. A
                    // producer no longer in blocksToCompile, such as a device removed earlier or a
                    // block placed under an earlier output, ends the walk there.
                    LogicalElementVM outBlock = con.ConnectionVM.GetRealOutLogicalElement(null, null);
                    if (outBlock != null && !processingBlocks.Contains(outBlock) && blocksToCompile.Contains(outBlock))
                    {
                        CollectBlocks(blocksToCompile, currentBlockList, processingBlocks, outBlock);
                    }
                }
            }

            // Removing the block from blocksToCompile marks it as placed, so a block shared by two
            // outputs lands in the group of the output sorted first.
            blocksToCompile.Remove(currentBlock);
            currentBlockList.Add(currentBlock);
            processingBlocks.Remove(currentBlock);
        }

        /// <summary>
        /// Builds the groups in compile order: all devices first, then one group per output block
        /// in PI order holding that output and its not-yet-placed producers. A last group holds
        /// whatever no output reached. blocksToCompile is empty on return.
        /// </summary>
        private static void SortBlockAccordingConnectionsAndOutputs(LogicalDeviceVM masterDevice, ConfigurationMgr configurationMgr, List<LogicalElementVM> blocksToCompile, out List<List<LogicalElementVM>> sortedBlocks)
        {
            sortedBlocks = new List<List<LogicalElementVM>>();

            // The device group is added even when it is empty, so sortedBlocks always starts with
            // it.
            List<LogicalElementVM> masterDeviceList = blocksToCompile.Where(block => block is LogicalDeviceVM).ToList();
            sortedBlocks.Add(masterDeviceList);
            blocksToCompile.RemoveAll(block => block is LogicalDeviceVM);

            // Output blocks are chosen with IsOutputBlock and then ranked by SortAccordingPI
            // before any chain is collected.
            List<LogicalElementVM> outputBlocks = blocksToCompile.Where(block => IsOutputBlock(block)).ToList();
            SortAccordingPI(masterDevice, configurationMgr, outputBlocks);

            foreach (LogicalElementVM block in outputBlocks)
            {
                List<LogicalElementVM> currentBlockList = new List<LogicalElementVM>();
                List<LogicalElementVM> processingBlocks = new List<LogicalElementVM>();
                CollectBlocks(blocksToCompile, currentBlockList, processingBlocks, block);
                sortedBlocks.Add(currentBlockList);
            }
            if (blocksToCompile.Any())
            {
                List<LogicalElementVM> currentBlockList = new List<LogicalElementVM>(blocksToCompile);
                sortedBlocks.Add(currentBlockList);
                blocksToCompile.Clear();
            }
        }

        private static ulong GetOutputPITotalBitIntex(LogicalDeviceVM masterDevice, ConfigurationMgr configurationMgr, LogicalElementVM block)
        {
            string code = block.GetAssemblyCode();

            // A block whose normal code is empty can supply code for ranking in
            // IDP_AssemblyCode_For_Sorting_Blocks. A missing or non-string value becomes an empty
            // string, which ranks last.
            if (String.IsNullOrEmpty(code))
            {
                if (block.HasDynamicProperty("IDP_AssemblyCode_For_Sorting_Blocks"))
                {
                    code = block["IDP_AssemblyCode_For_Sorting_Blocks"] as string;
                }
                if (code == null)
                {
                    code = "";
                }
            }

            // A throwaway generator is used, so ranking takes no addresses from the run's
            // generator; only the resolved text matters here.
            FillMXRegisters(ref code, new SymbolAddressGenerator(1, 64, 64, 2), block.GetResourceIDForCompiler());
            block.FillSymbolAddressAccordingConnectorsInAssemblyCode(ref code);

            // For a line "ST OUT_5\r\n", the text between "ST " and the '\r' gives "OUT_5". '\r'
            // is searched first with '\n' as fallback, and the rest of the string is taken when
            // neither follows.
            int stIndex = code.IndexOf("ST ");
            if (stIndex == -1 || stIndex + 3 >= code.Length) return UInt64.MaxValue;

            int endLineIndex = code.IndexOf('\r', stIndex + 3);
            if (endLineIndex == -1)
            {
                endLineIndex = code.IndexOf('\n', stIndex + 3);
            }

            String symbolAddressForPI = null;
            if (endLineIndex != -1)
            {
                symbolAddressForPI = code.Substring(stIndex + 3, endLineIndex - (stIndex + 3));
            }
            else
            {
                symbolAddressForPI = code.Substring(stIndex + 3);
            }

            if (configurationMgr == null || configurationMgr.OpCodeCompiler == null) return UInt64.MaxValue;

            string isValid = "";
            // Both maps are rebuilt for every ranked block. Messages from the three calls go into
            // isValid and are not printed; pi holds whatever
            // GetCompilationOrderNumberForSymbolAddress writes to it.
            Dictionary<int, int> deviceIDTable = OpCodeCompiler.GetLogicalDeviceAddressToDeviceIdMap(masterDevice, ref isValid);
            Dictionary<int, int> deviceSubIDTable = OpCodeCompiler.GetLogicalDeviceAddressToDeviceSubIdMap(masterDevice, ref isValid);
            UInt64 pi;
            configurationMgr.OpCodeCompiler.GetCompilationOrderNumberForSymbolAddress(deviceIDTable, deviceSubIDTable,
                symbolAddressForPI, out pi, ref isValid);

            return pi;
        }

        /// <summary>
        /// Orders by PI ascending and, on equal PI, by name with String.Compare. All unranked
        /// outputs share UInt64.MaxValue, so they end up last, in name order.
        /// </summary>
        private static int CompareOutputBlocksAccordingPI(KeyValuePair<UInt64, LogicalElementVM> a, KeyValuePair<UInt64, LogicalElementVM> b)
        {
            if (a.Key > b.Key) return 1;
            if (a.Key < b.Key) return -1;
            return String.Compare(a.Value.Name, b.Value.Name);
        }

        /// <summary>
        /// Rewrites outputBlocks in place in ranked order. Each block is ranked once before
        /// sorting, since ranking builds its code and the device maps.
        /// </summary>
        private static void SortAccordingPI(LogicalDeviceVM masterDevice, ConfigurationMgr configurationMgr, List<LogicalElementVM> outputBlocks)
        {
            List<KeyValuePair<UInt64, LogicalElementVM>> outputBlockPis = new List<KeyValuePair<UInt64, LogicalElementVM>>();
            foreach (LogicalElementVM block in outputBlocks)
            { 
                outputBlockPis.Add(new KeyValuePair<UInt64, LogicalElementVM>(GetOutputPITotalBitIntex(masterDevice, configurationMgr, block), block));
            }

            outputBlockPis.Sort(CompareOutputBlocksAccordingPI);

            outputBlocks.Clear();
            foreach (var pair in outputBlockPis)
            {
                outputBlocks.Add(pair.Value);
            }
        }

        /// <summary>
        /// Replaces placeholder symbols in code in separate passes, one per symbol family, each
        /// scanning from the start. A replacement changes the length of the text, so each pass
        /// resumes right after the inserted symbol rather than at the old end position.
        /// </summary>
        private static void FillMXRegisters(ref string code, SymbolAddressGenerator symbolAddressGenerator, int safeMonitoringResourceID)
        {
            // We have different assemblyCode then opCodeCompiler!
            // assembly code has mapping in symbol addresses: MX_1, MEA.1, MET.1, MEZ.1 and so..

            Dictionary<String, String> symbolAddresses = new Dictionary<String, String>();
            int startPos = 0;
            while (true)
            {
                int findBeginPos = 0;
                int findEndPos = -1;
                // The map is local to this call. A placeholder repeated within one block's code,
                // such as MX_2 appearing twice, gets one address, while the same placeholder in
                // another block gets a new one.
                String foundString = GetNextSymbol(code, "MX_", startPos, ref findBeginPos, ref findEndPos);
                if (foundString == null) break;

                String newSymbolAddress;
                if (symbolAddresses.ContainsKey(foundString))
                {
                    newSymbolAddress = symbolAddresses[foundString];
                }
                else
                {
                    newSymbolAddress = symbolAddressGenerator.GetNextSymbolAddress();
                    symbolAddresses.Add(foundString, newSymbolAddress);
                }
                ReplaceSymbol(ref code, newSymbolAddress, findBeginPos, findEndPos);

                // The search resumes at the end of the inserted text; the pass ends when no MX_ is
                // left or the end of the code is reached.
                startPos = findBeginPos + newSymbolAddress.Length;
                if (startPos >= code.Length) break;
            }

            #region Timers
            // Process MET_EN, METB_EN, MET
            startPos = 0;
            // Each round looks for META_EN_, then METB_EN_, then MET_, each starting where the
            // previous replacement ended, so the three are expected in that order for one timer.
            // Only META_EN_ calls GeneteraNextMET; the other two only read their getters. Rounds
            // stop when nothing changed or the end is reached.
            while (true)
            {
                int findBeginPos = 0;
                int findEndPos = -1;

                int restartStartPos = startPos;

                // GetNextSymbol2 also stops at '.', so in "MET_1.Q" only "MET_1" is replaced and
                // the suffix after the dot is kept.
                String foundString = GetNextSymbol2(code, "META_EN_", startPos, ref findBeginPos, ref findEndPos);
                if (foundString != null)
                {
                    symbolAddressGenerator.GeneteraNextMET();
                    String newSymbolAddress = symbolAddressGenerator.Get_META_EN();
                    ReplaceSymbol(ref code, newSymbolAddress, findBeginPos, findEndPos);

                    startPos = findBeginPos + newSymbolAddress.Length;
                }
                foundString = GetNextSymbol2(code, "METB_EN_", startPos, ref findBeginPos, ref findEndPos);
                if (foundString != null)
                {
                    String newSymbolAddress = symbolAddressGenerator.Get_METB_EN();
                    ReplaceSymbol(ref code, newSymbolAddress, findBeginPos, findEndPos);

                    startPos = findBeginPos + newSymbolAddress.Length;
                }
                foundString = GetNextSymbol2(code, "MET_", startPos, ref findBeginPos, ref findEndPos);
                if (foundString != null)
                {
                    String newSymbolAddress = symbolAddressGenerator.Get_MET();
                    ReplaceSymbol(ref code, newSymbolAddress, findBeginPos, findEndPos);

                    startPos = findBeginPos + newSymbolAddress.Length;
                }

                if (startPos == restartStartPos || startPos >= code.Length) break;
            }

            // Process METF_EN, METF
            startPos = 0;
            // Same round structure for the F timer symbols. Each of the three enable symbols calls
            // GeneteraNextMETF_EN, and each of the two plain ones calls GeneteraNextMETF, before
            // its getter is read.
            while (true)
            {
                int findBeginPos = 0;
                int findEndPos = -1;

                int restartStartPos = startPos;

                String foundString = GetNextSymbol2(code, "METFA_EN_", startPos, ref findBeginPos, ref findEndPos);
                if (foundString != null)
                {
                    symbolAddressGenerator.GeneteraNextMETF_EN();
                    String newSymbolAddress = symbolAddressGenerator.Get_METFA_EN();
                    ReplaceSymbol(ref code, newSymbolAddress, findBeginPos, findEndPos);

                    startPos = findBeginPos + newSymbolAddress.Length;
                }
                foundString = GetNextSymbol2(code, "METFB_EN_", startPos, ref findBeginPos, ref findEndPos);
                if (foundString != null)
                {
                    symbolAddressGenerator.GeneteraNextMETF_EN();
                    String newSymbolAddress = symbolAddressGenerator.Get_METFB_EN();
                    ReplaceSymbol(ref code, newSymbolAddress, findBeginPos, findEndPos);

                    startPos = findBeginPos + newSymbolAddress.Length;
                }
                foundString = GetNextSymbol2(code, "METFC_EN_", startPos, ref findBeginPos, ref findEndPos);
                if (foundString != null)
                {
                    symbolAddressGenerator.GeneteraNextMETF_EN();
                    String newSymbolAddress = symbolAddressGenerator.Get_METFC_EN();
                    ReplaceSymbol(ref code, newSymbolAddress, findBeginPos, findEndPos);

                    startPos = findBeginPos + newSymbolAddress.Length;
                }

                foundString = GetNextSymbol2(code, "METFA_", startPos, ref findBeginPos, ref findEndPos);
                if (foundString != null)
                {
                    symbolAddressGenerator.GeneteraNextMETF();
                    String newSymbolAddress = symbolAddressGenerator.Get_METFA();
                    ReplaceSymbol(ref code, newSymbolAddress, findBeginPos, findEndPos);

                    startPos = findBeginPos + newSymbolAddress.Length;
                }
                foundString = GetNextSymbol2(code, "METFB_", startPos, ref findBeginPos, ref findEndPos);
                if (foundString != null)
                {
                    symbolAddressGenerator.GeneteraNextMETF();
                    String newSymbolAddress = symbolAddressGenerator.Get_METFB();
                    ReplaceSymbol(ref code, newSymbolAddress, findBeginPos, findEndPos);

                    startPos = findBeginPos + newSymbolAddress.Length;
                }

                if (startPos == restartStartPos || startPos >= code.Length) break;
            }

            #endregion

            #region Analog Adder
            // Process MEAA_EN
            startPos = 0;
            // Only MEAA_EN_1_ advances the generator; MEAA_EN_2_ and MEA_ that follow read from
            // that same step. These use GetNextSymbol, so a dot does not end the symbol.
            while (true)
            {
                int findBeginPos = 0;
                int findEndPos = -1;

                int restartStartPos = startPos;

                String foundString = GetNextSymbol(code, "MEAA_EN_1_", startPos, ref findBeginPos, ref findEndPos);
                if (foundString != null)
                {
                    symbolAddressGenerator.GeneteraNextMEA();
                    String newSymbolAddress = symbolAddressGenerator.Get_MEAA_EN_1();
                    ReplaceSymbol(ref code, newSymbolAddress, findBeginPos, findEndPos);

                    startPos = findBeginPos + newSymbolAddress.Length;
                }
                foundString = GetNextSymbol(code, "MEAA_EN_2_", startPos, ref findBeginPos, ref findEndPos);
                if (foundString != null)
                {
                    String newSymbolAddress = symbolAddressGenerator.Get_MEAA_EN_2();
                    ReplaceSymbol(ref code, newSymbolAddress, findBeginPos, findEndPos);

                    startPos = findBeginPos + newSymbolAddress.Length;
                }
                foundString = GetNextSymbol(code, "MEA_", startPos, ref findBeginPos, ref findEndPos);
                if (foundString != null)
                {
                    String newSymbolAddress = symbolAddressGenerator.Get_MEA();
                    ReplaceSymbol(ref code, newSymbolAddress, findBeginPos, findEndPos);

                    startPos = findBeginPos + newSymbolAddress.Length;
                }

                if (startPos == restartStartPos || startPos >= code.Length) break;
            }
            #endregion

            #region Average
            // Process MEZ_EN
            startPos = 0;
            // These symbols map to fixed names and use no generator. For example, "MEZ_EN_2"
            // becomes "MEZ_EN.2", and anything after the prefix up to whitespace is replaced with
            // it.
            while (true)
            {
                int findBeginPos = 0;
                int findEndPos = -1;

                int restartStartPos = startPos;

                String foundString = GetNextSymbol(code, "MEZ_EN_1", startPos, ref findBeginPos, ref findEndPos);
                if (foundString != null)
                {
                    String newSymbolAddress = "MEZ_EN.1";
                    ReplaceSymbol(ref code, newSymbolAddress, findBeginPos, findEndPos);

                    startPos = findBeginPos + newSymbolAddress.Length;
                }
                foundString = GetNextSymbol(code, "MEZ_EN_2", startPos, ref findBeginPos, ref findEndPos);
                if (foundString != null)
                {
                    String newSymbolAddress = "MEZ_EN.2";
                    ReplaceSymbol(ref code, newSymbolAddress, findBeginPos, findEndPos);

                    startPos = findBeginPos + newSymbolAddress.Length;
                }
                foundString = GetNextSymbol(code, "MEZ_EN_3", startPos, ref findBeginPos, ref findEndPos);
                if (foundString != null)
                {
                    String newSymbolAddress = "MEZ_EN.3";
                    ReplaceSymbol(ref code, newSymbolAddress, findBeginPos, findEndPos);

                    startPos = findBeginPos + newSymbolAddress.Length;
                }
                foundString = GetNextSymbol(code, "MEZ_1", startPos, ref findBeginPos, ref findEndPos);
                if (foundString != null)
                {
                    String newSymbolAddress = "MEZ.1";
                    ReplaceSymbol(ref code, newSymbolAddress, findBeginPos, findEndPos);

                    startPos = findBeginPos + newSymbolAddress.Length;
                }

                if (startPos == restartStartPos || startPos >= code.Length) break;
            }
            #endregion

            #region Safe monitoring pair

            // Pair numbers are based on the resource ID minus one. For ID 3: CW gives SLP_EN.5,
            // CCW gives SLP_EN.6, S gives SLP_EN.9 and Q gives SLP_EN.10.
            Int32 bfuZeroBased = safeMonitoringResourceID - 1;

            // Process SLP_EN
            startPos = 0;
            while (true)
            {
                int findBeginPos = 0;
                int findEndPos = -1;

                int restartStartPos = startPos;

                String foundString = GetNextSymbol(code, "SLP_EN_CW", startPos, ref findBeginPos, ref findEndPos);
                if (foundString != null)
                {
                    String newSymbolAddress = "SLP_EN." + ((2 * bfuZeroBased) + 1).ToString();                    
                    ReplaceSymbol(ref code, newSymbolAddress, findBeginPos, findEndPos);

                    startPos = findBeginPos + newSymbolAddress.Length;
                }
                foundString = GetNextSymbol(code, "SLP_EN_CCW", startPos, ref findBeginPos, ref findEndPos);
                if (foundString != null)
                {                    
                    String newSymbolAddress = "SLP_EN." + ((2 * bfuZeroBased) + 2).ToString();
                    ReplaceSymbol(ref code, newSymbolAddress, findBeginPos, findEndPos);

                    startPos = findBeginPos + newSymbolAddress.Length;
                }
                foundString = GetNextSymbol(code, "SLP_EN_S", startPos, ref findBeginPos, ref findEndPos);
                if (foundString != null)
                {                    
                    String newSymbolAddress = "SLP_EN." + ((2 * bfuZeroBased) + 5).ToString();
                    ReplaceSymbol(ref code, newSymbolAddress, findBeginPos, findEndPos);

                    startPos = findBeginPos + newSymbolAddress.Length;
                }
                foundString = GetNextSymbol(code, "SLP_EN_Q", startPos, ref findBeginPos, ref findEndPos);
                if (foundString != null)
                {
                    // WB flag is always BFU*2 + 4 !!!
                    String newSymbolAddress = "SLP_EN." + ((2 * bfuZeroBased) + 6).ToString();
                    ReplaceSymbol(ref code, newSymbolAddress, findBeginPos, findEndPos);

                    startPos = findBeginPos + newSymbolAddress.Length;
                }

                if (startPos == restartStartPos || startPos >= code.Length) break;
            }
            #endregion
        }

        /// <summary>
        /// Returns the text from the first occurrence of symbolPrefix at or after startPos up to
        /// the next space, tab, CR or LF, and reports its span. For "LD MX_3\r\n" with "MX_" it
        /// returns "MX_3" with begin 3 and end 7. findEndPos is -1 when the symbol runs to the end,
        /// and null means no match.
        /// </summary>
        private static String GetNextSymbol(String code, String symbolPrefix, int startPos, ref int findBeginPos, ref int findEndPos)
        {
            findBeginPos = code.IndexOf(symbolPrefix, startPos);
            if (findBeginPos == -1) return null;

            findEndPos = code.IndexOfAny(new char[] { ' ', '\t', '\r', '\n' }, findBeginPos);
            if (findEndPos != -1)
            {
                return code.Substring(findBeginPos, findEndPos - findBeginPos);
            }

            return code.Substring(findBeginPos);
        }

        /// <summary>
        /// Same as GetNextSymbol, but '.' also ends the symbol: "MET_4.Q" yields "MET_4" with the
        /// end at the dot.
        /// </summary>
        private static String GetNextSymbol2(String code, String symbolPrefix, int startPos, ref int findBeginPos, ref int findEndPos)
        {
            findBeginPos = code.IndexOf(symbolPrefix, startPos);
            if (findBeginPos == -1) return null;

            findEndPos = code.IndexOfAny(new char[] { ' ', '\t', '\r', '\n', '.' }, findBeginPos);
            if (findEndPos != -1)
            {
                return code.Substring(findBeginPos, findEndPos - findBeginPos);
            }

            return code.Substring(findBeginPos);
        }

        /// <summary>
        /// Splices newSymbol over the range from beginPos up to endPos; an endPos of -1 replaces
        /// everything to the end. For example, "LD MX_3\r\n" with "X9", 3 and 7 gives "LD X9\r\n".
        /// </summary>
        private static void ReplaceSymbol(ref String code, String newSymbol, int beginPos, int endPos)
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
        #endregion
    }
}
