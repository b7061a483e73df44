/*
 * Reuses LoadItemInstruction for XElement input and overrides only SaveConfiguration, which writes
 * the logical element into the configuration tree through WriteToConfigurationInLogicalTree with
 * UsePresetValues. Parse hides the base Parse with new and delegates to ParseLoadItemInstruction
 * on a fresh instance.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.Core.Configuration;
using SafePLC.Core.Xml;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.MVVM.Model
{
    internal class WriteItemInstruction : LoadItemInstruction
    {
        protected override void SaveConfiguration(LogicalDeviceVM masterDevice, LogicalElementVM itemVMasLogicalElementVM, ConfigurationMgr configurations, bool callConfigurationCRCFunction, ref string error)
        {
            itemVMasLogicalElementVM.WriteToConfigurationInLogicalTree(masterDevice, configurations, callConfigurationCRCFunction, this.UsePresetValues, ref error);
        }

        public static new BaseCode Parse(XElement parentNode, Dictionary<string, object> inputs, ref string error)
        {
            WriteItemInstruction retValue = new WriteItemInstruction();
            return retValue.ParseLoadItemInstruction(parentNode, inputs, ref error);
        }
    }
}
