/*
 * Saves a logical element's configuration by reusing LoadItemInstruction and overriding only its
 * SaveConfiguration step. That step hands the element to WriteToConfigurationInLogicalTree
 * together with the master device, the configuration manager, the CRC flag and UsePresetValues.
 * Parse creates a fresh instance and delegates the XmlNode to ParseLoadItemInstruction.
 */
using System.Collections.Generic;
using System.Xml;
using SafePLC.Core.Configuration;
using SafePLC.Core.Configuration.AdditionalData;
using SafePLC.Core.Configuration.ExtraOptions;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.Model.Library.LibraryObjects.LibraryProperties.PropertyContent;
using SafePLC.MVVM.ViewModel.Common.ElectricalCircuitComponent;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.MVVM.Model
{
    /// <summary>
    /// Save electrical circuit element name, value and additional data to configuration.
    /// </summary>
	class WriteItemInstruction : LoadItemInstruction
	{
	    protected override void SaveConfiguration(LogicalDeviceVM masterDevice, LogicalElementVM itemVMasLogicalElementVM, ConfigurationMgr configurations, bool callConfigurationCRCFunction, ref string error)
	    {
			// Problems are reported only through the ref error string, since the method returns
			// nothing.
			itemVMasLogicalElementVM.WriteToConfigurationInLogicalTree(masterDevice, configurations, callConfigurationCRCFunction, UsePresetValues, ref error);
	    }

        public static BaseCode Parse(XmlNode parentNode, Dictionary<string, object> inputs, ref string error)
        {
            var instruction = new WriteItemInstruction();
            return instruction.ParseLoadItemInstruction(parentNode, inputs, ref error);
        }
	}
}
