using System;
using System.Collections.Generic;
using System.Xml;
using SafePLC.Core.Common.Code;
using SafePLC.Core;
using SafePLC.Core.Configuration;
using SafePLC.Core.Module.Provider;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.Core.Compiler.OpCode;
using SafePLC.Core.Utilities;
using SafePLC.Core.Utilities.SimplePackage;

namespace SafePLC.MVVM.Model
{
    class GetByteAndBitIndexForSymbolAddressInstruction : BaseInstruction
    {
        public override object Evaluate(Dictionary<string, object> inputs, ref string error)
        {
            var symbolAddress = EvaluateInputAsString(Right, inputs, ref error);
            // Only a null evaluation is rejected; an empty string continues to index generation.
            if (symbolAddress == null) {
                AddErrorLine(ref error, "Empty symbol address for GetByteAndBitAddressForSymbolAddress. Parameter: " + Right);
                return null;
            }

            // get configuration object:
            object configurationMgrObject;
            // The manager supplies the compiler used below; a missing key or wrong type ends
            // evaluation with an error.
            if (!inputs.TryGetValue("ConfigurationMgr", out configurationMgrObject) || !(configurationMgrObject is ConfigurationMgr)) {
                AddErrorLine(ref error, "Missing Configuration object for writing configuration.");
                return null;
            }
            var configurationMgr = (ConfigurationMgr)configurationMgrObject;

            object masterDeviceObject;
            if (!inputs.TryGetValue("MasterDevice", out masterDeviceObject) || !(masterDeviceObject is LogicalDeviceVM)) {
                AddErrorLine(ref error, "Missing MasterDevice object for writing configuration.");
                return null;
            }
            var masterDevice = (LogicalDeviceVM)masterDeviceObject;
            if (masterDevice == null) {
                return null;
            }

            // Get map of logical addresses -> device ids.
            var deviceIdsLookup = OpCodeCompiler.GetLogicalDeviceAddressToDeviceIdMap(masterDevice, ref error);
            // If the id map is null the method returns false and writes neither ByteIndex nor
            // BitIndex, so both keep whatever they held before.
            if (deviceIdsLookup == null) return false;
            var deviceSubIdsLookup = OpCodeCompiler.GetLogicalDeviceAddressToDeviceSubIdMap(masterDevice, ref error);

            if (configurationMgr.OpCodeCompiler is Core.Compiler.OpCode.OpCodeCompiler) {
                var opCodeCompiler = (Core.Compiler.OpCode.OpCodeCompiler) configurationMgr.OpCodeCompiler;

                int byteIndex, bitIndex;
                // Generate byte and bit indexes for the symbol address.
                if (opCodeCompiler.GenerateAddressIndexes(deviceIdsLookup, deviceSubIdsLookup, "ST", symbolAddress, out byteIndex, out bitIndex, ref error)) {
                    inputs["ByteIndex"] = byteIndex;
                    inputs["BitIndex"] = bitIndex;
                } else {
                    inputs["ByteIndex"] = null;
                    inputs["BitIndex"] = null;
                }
               
            } else {
                AddErrorLine(ref error, "GetByteAndBitIndexForSymbolAddress instruction is not implemented for Modular 200.");
                return null;
            }

            return null;
        }

        public static BaseCode Parse(XmlNode parentNode, Dictionary<string, object> inputs, ref string error)
        {
            var instruction = new GetByteAndBitIndexForSymbolAddressInstruction();
                       
            instruction._xmlPath = parentNode.GetXmlPath();

            instruction.Right = parentNode.InnerText;

            // Whitespace-only text is rejected, but Right keeps any surrounding whitespace and is
            // passed unchanged to FillInputs and to evaluation.
            if (instruction.Right.Trim().Length == 0) {
                instruction.AddErrorLine(ref error, "Empty input parameter for GetByteAndBitAddressForSymbolAddress instruction.");
                return null;
            }

            FillInputs(instruction.Right, inputs, ref error, instruction);

            return instruction;
        }
    }
}
