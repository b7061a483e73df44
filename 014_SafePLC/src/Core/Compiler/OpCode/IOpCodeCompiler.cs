/*
 * Contract for parsing a file, preparing and writing a master device's configuration, and
 * resolving symbol addresses to ulong order numbers. Each method returns bool and reports failure
 * text through a ref error string.
 */
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.Core.Configuration;
using System.Collections.Generic;

namespace SafePLC.Core.Compiler.OpCode
{
    interface IOpCodeCompiler
    {
        bool Parse(string fileName, ref string error);
        bool PrepareConfiguration(MVVM.ViewModel.Document.LogicalDeviceVM masterDevice, ConfigurationMgr configurations, ref string error);
        bool WriteToConfiguration(MVVM.ViewModel.Document.LogicalDeviceVM masterDevice, ConfigurationMgr configurations, string assemblyCode, ref string error);
        /// <summary>
        /// Uses two maps from logical device address to id and sub-id, and returns the number
        /// through output.
        /// </summary>
        bool GetCompilationOrderNumberForSymbolAddress(Dictionary<int, int> logicalDeviceAddressToDeviceIdMap,
            Dictionary<int, int> logicalDeviceAddressToDeviceSubIdMap, string symbolAddress, out ulong output, ref string error);
    }
}
