using SafePLC.Core.Interfaces;
using SafePLC.MVVM.Model.Document.Base;
using SafePLC.MVVM.ViewModel.Document;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace SafePLC.MVVM.Model
{
    /// <summary>
    /// Library logical device
    /// </summary>
    internal class LibraryLogicalDevice : LibraryLogicalElement
    {
        #region PROPERTIES

        /// <summary>
        /// Master dev and tableplates
        /// </summary>
        public string HardwareAndFirmware { get; set; }

        /// <summary>
        /// How the device's properties are grouped in the PMT export (its PmtExport definition);
        /// null for devices that are not exported.
        /// </summary>
        public SafePLC.LibraryProvider.Model.Descriptors.PmtExport.PmtExportDescriptor PmtExportDescriptor { get; set; }

        /// <summary>
        /// Gets or sets encoder combinations
        /// </summary>
        public List<LibraryEncoderCombination> EncoderCombinations { get; private set; }

        /// <summary>
        /// Gets or sets properties for which to reload encoder combinations
        /// </summary>
        public HashSet<string> PropertiesForReloadEncoderCombs { get; private set; }

        /// <summary>
        /// Gets or sets Common Connector IDs mapped with Logical Connector ID's
        /// </summary>
        public IDictionary<string, string> ConnectorMap { get; set; }

        /// <summary>
        /// Gets or sets relative file path where is located file enums.xml
        /// </summary>
        public string DynEnumsFilePath { get; set; }

        /// <summary>
        /// Gets or sets relative file path where is located file dicts.xml
        /// </summary>
        public string DynDictsFilePath { get; set; }

        /// <summary>
        /// Collection of functions which are able to generate xml definition of export element from configuration read from device. 
        /// Functions are executed in given order.
        /// </summary>
        public List<GetDataFromConfigurationFunction> GenerateExportElementsFunctions { get; private set; }

        /// <summary>
        /// Gets or sets function which is able to write export element xml
        /// </summary>
        public WriteExportElementToPeXmlFunction WriteToPeXml { get; set; }

        /// <summary>
        /// Gets or sets module ident content in decimal format
        /// </summary>
        public int ModuleIdentInt { get; set; }

        #endregion PROPERTIES

        #region CONSTRUCTORS

        /// <summary>
        /// Initializes a new instance of the LibraryLogicalDevice class.
        /// </summary>
        public LibraryLogicalDevice()
        {
            EncoderCombinations = new List<LibraryEncoderCombination>();
            PropertiesForReloadEncoderCombs = new HashSet<string>();
        }

        #endregion CONSTRUCTORS

        #region METHODS

        protected override ObjectM CreateInstance(VisualData visualData, ElementData elementData, ObjectM logicalParent, LogicalDeviceVM activeMaster)
        {
            // A null or empty LogicalTypes gives a null device type; the first listed type is the
            // default.
            string deviceType = (LogicalTypes == null || !LogicalTypes.Any()) ? null : LogicalTypes.First();
            // When several types are listed, the type is narrowed by role; if nothing decides it,
            // the first type stays in use.
            if (LogicalTypes != null && LogicalTypes.Length > 1)
            {
                // try to detect proper logical device type
                if (CanBeMasterDevice())
                {
                    // The master capability takes precedence over any active master.
                    deviceType = this.GetPossibleMasterDevLogicalTypes().First();
                }
                else if (activeMaster != null)
                {
                    if (CanBeSlaveDevice())
                    {
                        IEnumerable<string> types = activeMaster.GetSupportedSlaveChildren().Intersect(this.LogicalTypes);
                        // The slave type is chosen only if it is unambiguous. With zero or several
                        // types supported by the master, the default is kept.
                        if (types.Count() == 1)
                        {
                            deviceType = types.First();
                        }
                    }
                    else if (CanBeComplexDevice())
                    {
                        IEnumerable<string> types = activeMaster.GetSupportedComplexChildren().Intersect(this.LogicalTypes);
                        // The same single-match rule applies to complex device children.
                        if (types.Count() == 1)
                        {
                            deviceType = types.First();
                        }
                    }
                }
            }

            var logDev = new LogicalDeviceM(this.Version, elementData, deviceType);

            List<EncoderCombinationM> enCombs = new List<EncoderCombinationM>(this.EncoderCombinations.Count);
            // Library combinations are converted to model objects with copied arrays, so the
            // device does not share the library's lists.
            enCombs.AddRange(this.EncoderCombinations.Select(delegate(LibraryEncoderCombination comb)
            {
                return new EncoderCombinationM(comb.AxisNumber, comb.Id, comb.Connections.ToArray(), comb.Properties.ToArray(), comb.PropertyValueIsTrueId, comb.PropertyValueIsFalseId);
            }));
            string[] propertiesForReload = this.PropertiesForReloadEncoderCombs.ToArray();
            logDev.AddEncoderCombinations(enCombs, propertiesForReload);

            return logDev;
        }

        /// <summary>
        /// Add encoder combination
        /// </summary>
        /// <param name="combination">Encoder combination to add</param>
        public void AddEncoderCombination(LibraryEncoderCombination combination)
        {
            EncoderCombinations.Add(combination);

            if (!string.IsNullOrEmpty(combination.PropertyValueIsTrueId))
            {
                // These property ids are collected so that changing them triggers a reload of
                // encoder combinations. The HashSet removes duplicates across combinations.
                PropertiesForReloadEncoderCombs.Add(combination.PropertyValueIsTrueId);
            }

            if (!string.IsNullOrEmpty(combination.PropertyValueIsFalseId))
            {
                PropertiesForReloadEncoderCombs.Add(combination.PropertyValueIsFalseId);
            }
        }

        /// <summary>
        /// Gets full file path to file enums.xml
        /// </summary>
        /// <returns>Full file path to file enums.xml</returns>
        public string GetDynEnumsFullFilePath()
        {
            // The relative path is resolved against the folder of this device's library file.
            return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(this.Path), this.DynEnumsFilePath);
        }

        /// <summary>
        /// Gets full file path to file dicts.xml
        /// </summary>
        /// <returns>Full file path to file dicts.xml</returns>
        public string GetDynDictsFullFilePath()
        {
            return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(this.Path), this.DynDictsFilePath);
        }

        /// <summary>
        /// Adds function which is able to generate xml definition of export element from configuration read from device. 
        /// Functions are executed in order of addition.
        /// </summary>
        /// <param name="function">Function to add</param>
        public void AddGenerateExportElementsFunction(GetDataFromConfigurationFunction function)
        {
            // The list is created lazily, so GenerateExportElementsFunctions stays null until a
            // function is added; readers must handle null.
            if (function == null) return;
            if (this.GenerateExportElementsFunctions == null)
            {
                this.GenerateExportElementsFunctions = new List<GetDataFromConfigurationFunction>();
            }
            this.GenerateExportElementsFunctions.Add(function);
        }

        #endregion METHODS
    }
}
