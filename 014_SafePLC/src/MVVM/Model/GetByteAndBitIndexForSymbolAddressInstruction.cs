/*
 * Resolves a symbol address to byte and bit indexes and writes them into inputs under ByteIndex
 * and BitIndex. Evaluate needs the address expression, a ConfigurationMgr under ConfigurationMgr
 * and a LogicalDeviceVM under MasterDevice. From the device it builds the id and sub-id lookup
 * maps that GenerateAddressIndexes consumes. The device and item parameters go unused; the master
 * device always comes from inputs.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using SafePLC.Core.Compiler;
using SafePLC.Core.Compiler.OpCode;
using SafePLC.Core.Configuration;
using SafePLC.Core.Xml;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.MVVM.Model
{
    class GetByteAndBitIndexForSymbolAddressInstruction : BaseInstruction
    {
        public override Object Evaluate(Dictionary<string, Object> inputs, LogicalDeviceVM device, ViewModel.Document.ObjectVM item, ref string error)
        {
            string right = EvaluateInputAsString(Right, inputs, ref error);
            // A null address stops evaluation, while an empty string is passed on to the compiler.
            if(right == null)
            {
                AddErrorLine(ref error, "Empty symbol address for GetByteAndBitAddressForSymbolAddress. Parameter: " + Right);
                return null;
            }

            Object config;
            if (!inputs.TryGetValue("ConfigurationMgr", out config) || !(config is ConfigurationMgr))
            {
                AddErrorLine(ref error, "Missing Configuration object for writing configuration.");
                return null;
            }
            var configMaapper = (ConfigurationMgr)config;

            Object targetDevice;
            if (!inputs.TryGetValue("MasterDevice", out targetDevice) || !(targetDevice is LogicalDeviceVM))
            {
                AddErrorLine(ref error, "Missing MasterDevice object for writing configuration.");
                return null;
            }
            var device2 = (LogicalDeviceVM)targetDevice;
            if (device2 == null)
                return null;
            var deviceIds = OpCodeCompiler.GetLogicalDeviceAddressToDeviceIdMap(device2, ref error);
            // When the device id map is null the method returns false and leaves the ByteIndex and
            // BitIndex entries unchanged.
            if (deviceIds == null)
                return false;
            var deviceSubIds = OpCodeCompiler.GetLogicalDeviceAddressToDeviceSubIdMap(device2, ref error);
            int byteIndex, bitIndex;
            
            if (configMaapper.OpCodeCompiler is OpCodeCompiler)
            {
                // With "ST" as the third argument, the compiler fills both out indexes. Success
                // stores them as ints, and failure sets both keys to null rather than leaving
                // earlier values in place.
                if (((OpCodeCompiler) configMaapper.OpCodeCompiler).GenerateAddressIndexes(deviceIds, deviceSubIds,
                    "ST", right, out byteIndex, out bitIndex, ref error))
                {
                    inputs["ByteIndex"] = byteIndex;
                    inputs["BitIndex"] = bitIndex;
                }
                else
                {
                    inputs["ByteIndex"] = null;
                    inputs["BitIndex"] = null;
                }
                return null;
            }
            else
            {
                AddErrorLine(ref error, "GetByteAndBitIndexForSymbolAddress instruction is not implemented for Modular 200.");
                return null;
            }
        }

        public static BaseCode Parse(XElement parentNode, Dictionary<string, Object> inputs, ref string error)
        {
            var retVal = new GetByteAndBitIndexForSymbolAddressInstruction();
            retVal.NodeLocationInfo = parentNode.GetLocationInfo();
            retVal.Right = parentNode.Value;

            // Blank element text is refused; otherwise the text, untrimmed, becomes Right and goes
            // to FillInputs.
            if(retVal.Right.Trim().Length == 0)
            {
                retVal.AddErrorLine(ref error, "Empty input parameter for GetByteAndBitAddressForSymbolAddress instruction.");
                return null;
            }
            FillInputs(retVal.Right, inputs, ref error, retVal);
            return retVal;
        }
    }
}
