/*
 * Builds the configuration byte arrays of a master device and saves them. The constructor reads
 * the paths of the configuration and op-code definition files from the device's dynamic
 * properties, parses the mappings into _mapConfigurations and picks the op-code compiler. Write
 * resets every buffer and lets the master, its devices and then its other elements write into the
 * mappings. It then compiles the op code, repeats the master write, runs the device's range
 * checker and compiles each TOC mapping into its buffer, adding the checksum to Status. SaveToFile
 * writes each buffer to disk, and CfgProperty and CfgNames hold property positions and the XML
 * names used by the parsers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.Core;
using SafePLC.Core.Compiler.OpCode;
using SafePLC.Core.Utilities;
using SafePLCBase.Core.Utilities;
using Path = System.IO.Path;
using File = System.IO.File;
using Directory = System.IO.Directory;

namespace SafePLC.Core.Configuration
{
	   internal class ConfigurationMgr
    {
        /// <summary>
        /// Mapping name to mapping, filled by ConfigurationParser2. The same keys name the buffers
        /// in the device configuration.
        /// </summary>
        Dictionary<string, ConfigurationMapping> _mapConfigurations = new Dictionary<string, ConfigurationMapping>();
        /// <summary>
        /// Provides functions for OpCode creation and getting from OpCode
        /// </summary>
        IOpCodeCompiler _opCode;
        /// <summary>
        /// Shared by all instances. Write clears it and appends one "// CRC : n" part per TOC
        /// mapping, so two TOC mappings give "// CRC : a// CRC : b".
        /// </summary>
        public static string Status
        {
            get;
            set;
        }
        

        /// <summary>
        /// Each failing step appends to error and returns, leaving later steps undone. A failed
        /// parse of the configuration file, for example, returns before any op-code compiler is
        /// created.
        /// </summary>
        public ConfigurationMgr(LogicalDeviceVM device, ref string error)
        {
            if(device == null)
            {
                error += "No master device.\r\n";
                return;
            }
            string configurationsXMLfile = null;
            // The definition file path is a dynamic property of the master; without it the
            // constructor stops here.
            if (device.ModelAsElementObjectM.HasDynamicProperty("IDP_ConfigDefinitionFile"))
            {
                configurationsXMLfile = device["IDP_ConfigDefinitionFile"] as string;
            }
            else
            {
                error += "Missing property: " + "IDP_ConfigDefinitionFile" + " in Master device: " + device.Name + ".\r\n";
                return;
            }
            //parse confiugrations
            if(ConfigurationParser2.ParseConfigurationFile(configurationsXMLfile, _mapConfigurations, ref error) == false)
            {
                return;
            }

            //now opCode
            string opCodeDefinitionFile = null;
            if (device.ModelAsElementObjectM.HasDynamicProperty("IDP_OpCodeDefinitionFile"))
            {
                opCodeDefinitionFile = device["IDP_OpCodeDefinitionFile"] as string;
            }
            else
            {
                error += "Missing property: " + "IDP_OpCodeDefinitionFile" + " in Master device: " + device.Name + ".\r\n";
                return;
            }
            if (device.IsModular200)
            {
                // Modular200 masters use their own compiler, and the return skips creating the
                // default one.
                _opCode = new OpcodeCompilerModular200();
                _opCode.Parse(opCodeDefinitionFile, ref error);
                return;
            }
            _opCode = new OpCodeCompiler();
            _opCode.Parse(opCodeDefinitionFile, ref error);
        }
        /// <summary>
        /// Indexer to get mapped configurations
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public ConfigurationMapping this[string key]
        {
            get
            {
                // An unknown key gives null instead of throwing.
                if(_mapConfigurations.ContainsKey(key) == false)
                {
                    return null;
                }
                return _mapConfigurations[key];
            }
        }
        /// <summary>
        /// Provides functions for OpCode creation and getting
        /// </summary>
        public IOpCodeCompiler OpCodeCompiler
        {
            get
            {
                return _opCode;
            }
        }

        /// <summary>
        /// Does nothing; messages passed here are dropped.
        /// </summary>
        public static void Log(string text, bool configurationWrite = false)
        {
        }

        public bool Write(LogicalDeviceVM masterDevice, string assemblyCode, ref string error)
        {
            Status = null;
            // Returns false without touching the device when there is no master or no mapping.
            // Errors from the element writes below are collected in error but do not stop the run;
            // only the op code, the range check and the TOC compile can make Write fail.
            if (masterDevice == null || _mapConfigurations.Count() == 0)
            {
                return false;
            }
            // Property change notifications stay off during the writes, and every return after
            // this point switches them back on.
            PropertyEvaluator.Current.CallRaisePropertyChanged = false;
            // Every buffer is replaced by a new zeroed one of the mapping's size before any
            // element writes.
            ResetConfiguration(masterDevice);

            //master device is also logical device, standard function calls
            masterDevice.WriteToConfiguration(masterDevice, this, false, false, ref error);



            //call all other calls except logical devices
            //either for primary or secundary (DgnDevice is such), datasecuence needs to be same. With same sequence there is no logic damage, but if sequence is different is would be fatal
            //Implemented logic is:
            //All devices are called first and then all other logical elements
            //Good enough solution.

            var descendants = masterDevice.GetAllDescendantsAs<LogicalElementVM>();
            var devices = descendants.OfType<LogicalDeviceVM>().ToList();
            foreach(var desc in devices)
            {
                // Devices first, so all devices have written before any other element.
                desc.WriteToConfiguration(masterDevice, this, false, false, ref error);
            }

            foreach (var desc in descendants)
            {
                // The second pass skips devices, which were already written in the first.
                if(desc is LogicalDeviceVM)
                {
                    continue;
                }
                desc.WriteToConfiguration(masterDevice, this, false, false, ref error);
            }



            // A separate string, so only the op-code compiler's messages are appended to error.
            string functionError = null;

            //compile OpCodeString to OpCode array and write to master device
            if (_opCode.WriteToConfiguration(masterDevice, this, assemblyCode, ref functionError) == false)
            {
                error += functionError;
                PropertyEvaluator.Current.CallRaisePropertyChanged = true;
                return false;
            }

            //male second normal write = all desribed.
            masterDevice.WriteToConfiguration(masterDevice, this, true, false, ref error);

            string rangeCheckerMessage = null;
            // The range check runs before the TOC compile, so it sees the TOC buffers as
            // ResetConfiguration made them, sized by GetConfigurationSize.
            if(RangeChecker(masterDevice, ref rangeCheckerMessage) == false)
            {
                error += rangeCheckerMessage;
                PropertyEvaluator.Current.CallRaisePropertyChanged = true;
                return false;
            }

            //Now parse TOC configurations in mapped configurations - create TOC head
            //if configuration is not TOC, it is skipped
            foreach(KeyValuePair<string, ConfigurationMapping> cfg in _mapConfigurations)
            {
                // Only TOC mappings have a compile step. Their result replaces the reset buffer
                // under the same key.
                if(cfg.Value is ConfigurationMappingToc)
                {
                    ConfigurationMappingToc createToc = (ConfigurationMappingToc)cfg.Value;
                    byte[] data = null;
                    // A failed compile stops Write; error holds the reason from CompileTocArray.
                    if (createToc.CompileTocArray(out data, ref error) == false)
                    {
                        PropertyEvaluator.Current.CallRaisePropertyChanged = true;
                        return false;
                    }
                    // GetTocHead holds the tree built by the successful compile just above.
                    Status += "// CRC : " + createToc.GetTocHead.Crc.ToString() ;
                    //successful toc array parse, store it to master device configurations
                    DeviceConfigurationM config = masterDevice.ModelAsLogicalDeviceM.DeviceConfiguration;
                    config[cfg.Key] = data;
                }
            }

            PropertyEvaluator.Current.CallRaisePropertyChanged = true;
            return true;
        }

        public void ResetConfiguration(LogicalDeviceVM masterDevice)
        {
            // Creates the device configuration if it is missing, clears it and adds a zeroed
            // buffer of GetConfigurationSize bytes per mapping. A TOC mapping that reports 0 gets
            // an empty array until its compile.
            if (masterDevice.ModelAsLogicalDeviceM.DeviceConfiguration == null)
            {
                masterDevice.ModelAsLogicalDeviceM.DeviceConfiguration = new DeviceConfigurationM();
            }
            DeviceConfigurationM deviceConfiguration = masterDevice.ModelAsLogicalDeviceM.DeviceConfiguration;
            deviceConfiguration.Reset();

            //Now call GetConfigurationSize of all mappings - when size is needed is called and configuration is created
            foreach (KeyValuePair<string, ConfigurationMapping> key in _mapConfigurations)
            {
                int configSize = key.Value.GetConfigurationSize();
                ConfigurationMgr.Log("Creating empty configuration with size: " + configSize.ToString(), false);
                byte[] cfg = new byte[configSize];
                deviceConfiguration[key.Key] = cfg;
            }
        }

        /// <summary>
        /// Save configurations to binary files
        /// </summary>
        /// <param name="masterDevice"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public bool SaveToFile(LogicalDeviceVM masterDevice, string fileName)
        {
            // Saves nothing and returns true when binary saving is off. Mappings are saved one by
            // one; the first failure returns false and leaves the files already written.
            if(PropertiesProvider.SaveConfigurationToBinaryFiles == true)
            {
                foreach(KeyValuePair<string, ConfigurationMapping> mapping in _mapConfigurations)
                {
                    //cheap solution now - all saving is not refactored after db created, this is only temporarly
                    string deviceName = masterDevice.DefaultNameIDS;
                    // Masters whose default name is in this list are saved with
                    // SaveToFileWithMCCard, which also gets the compact flag. Every other master
                    // is saved with SaveToFile.
                    if(deviceName == "PSC1-C-10-MC" ||
                        deviceName == "PSC1-C-10-MC" ||
                        deviceName == "PSC1-C-10-FB1" ||
                         deviceName == "PSC1-C-10-FB2" ||
                        deviceName == "PSC1-C-10-SDM1-MC" ||
                        deviceName == "PSC1-C-10-SDM1-FB1" ||
                        deviceName == "PSC1-C-10-SDM1-FB2" ||
                        deviceName == "PSC1-C-10-SDM2-MC" ||
                        deviceName == "PSC1-C-10-SDM2-FB1" ||
                        deviceName == "PSC1-C-10-SDM2-FB2" ||
                        deviceName == "PSC1-C-100-MC" ||
                        deviceName == "PSC1-C-100-FB1" ||
                        deviceName == "PSC1-C-100-FB2" ||
                        deviceName == "PSC1-C-10-FB1-PBPS" ||
                        deviceName == "PSC1-C-10-FB1-PNPS" ||
                        deviceName == "PSC1-C-10-FB1-ECFS" ||
                        deviceName == "PSC1-C-10-FB1-MT" ||
                        deviceName == "PSC1-C-10-SDM1-FB1-PNPS" ||
                        deviceName == "PSC1-C-10-SDM1-FB1-ECFS" ||
                        deviceName == "PSC1-C-10-SDM1-FB1-MT" ||
                        deviceName == "PSC1-C-10-SDM1-FB2-PBPS" ||
                        deviceName == "PSC1-C-10-SDM2-FB1-PNPS" ||
                        deviceName == "PSC1-C-10-SDM2-FB1-ECFS" ||
                        deviceName == "PSC1-C-10-SDM2-FB1-MT" ||
                        deviceName == "PSC1-C-10-SDM2-FB2-PBPS" ||
                        deviceName == "PSC1-C-10-FB10-MT" ||
                        deviceName == "PSC1-C-10-FB10" ||
                        deviceName == "PSC1-C-10-FB20" ||
                        deviceName == "PSC1-C-10-SDM1-FB10" ||
                        deviceName == "PSC1-C-10-SDM1-FB10-MT" ||
                        deviceName == "PSC1-C-10-SDM1-FB20" ||
                        deviceName == "PSC1-C-10-SDM2-FB10" ||
                        deviceName == "PSC1-C-10-SDM2-FB10-MT" ||
                        deviceName == "PSC1-C-10-SDM2-FB20" ||
                        deviceName == "PSC1-C-100-FB10" ||
                        deviceName == "PSC1-C-100-FB10-MT" ||
                        deviceName == "PSC1-C-100-FB20")
                    {
                        if(mapping.Value.SaveToFileWithMCCard(fileName, masterDevice.ModelAsLogicalDeviceM.DeviceConfiguration[mapping.Key], masterDevice.IsCompact) == false)
                        {
                            return false;
                        }
                        continue;
                    }
                    if (mapping.Value.SaveToFile(fileName, masterDevice.ModelAsLogicalDeviceM.DeviceConfiguration[mapping.Key]) == false)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Make range check of current dynamic properties weight against the device
        /// </summary>
        /// <param name="error"></param>
        /// <returns></returns>
        bool RangeChecker(LogicalDeviceVM masterDevice, ref string error)
        {
            // Only CompactMasterDevice and ModularMasterDevice have a checker. Other types, a
            // missing IDP_RangeCheckerDll property or a failed copy all return true.
            if(masterDevice.InstanceLogicalType == "CompactMasterDevice")
            {
                //this device has implemeneted a range checker library
                //BYF_331: The library is just in library so has te be copied to temporary directory
                if (masterDevice.HasDynamicProperty("IDP_RangeCheckerDll"))
                {
                    string libraryPathTemp = "";
                    // The checker library is copied out of the library system into a temporary
                    // file before it is used.
                    if(CopyFileFromLibraryToTempFolder(masterDevice["IDP_RangeCheckerDll"] as string, ref libraryPathTemp))
                    {
                        RangeCheckerCompact rangeCheckerCompact = new RangeCheckerCompact();
                        bool result = rangeCheckerCompact.RangeCheckerCompactFunc(this, masterDevice, libraryPathTemp, ref error);

                        //cleanup temporary directory
                        try 
                        {

                            // Removes the copy and then its folder. Directory.Delete without
                            // recursion succeeds only on an empty folder, which holds once the
                            // file is gone. Cleanup errors are ignored so they cannot change the
                            // result.
                            File.Delete(libraryPathTemp);
                            Directory.Delete(Path.GetDirectoryName(libraryPathTemp));
                        } 
                        catch 
                        {
                        }

                        // The checker's own result decides; its messages are already in error.
                        if(result == false)
                        {
                            return false;
                        }
                    }
                }
            }
            else if(masterDevice.InstanceLogicalType == "ModularMasterDevice")
            {
                //this device has implemeneted a range checker library
                //BYF_331: The library is just in library so has te be copied to temporary directory
                if (masterDevice.HasDynamicProperty("IDP_RangeCheckerDll"))
                {
                    string libraryPathTemp = "";
                    if (CopyFileFromLibraryToTempFolder(masterDevice["IDP_RangeCheckerDll"] as string, ref libraryPathTemp))
                    {
                        RangeCheckerModular rangeCheckerCompact = new RangeCheckerModular();
                        bool result = rangeCheckerCompact.RangeCheckerModularFunc(this, masterDevice, libraryPathTemp, ref error);

                        //cleanup temporary directory
                        try
                        {

                            File.Delete(libraryPathTemp);
                            Directory.Delete(Path.GetDirectoryName(libraryPathTemp));
                        }
                        catch
                        {
                        }

                        if (result == false)
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        bool CopyFileFromLibraryToTempFolder(string libraryFilePath, ref string tempFilePath)
        {
            // Copies a library file into a new folder named by a fresh GUID under the
            // range-checker temp directory, so no two runs share a file. tempFilePath is set even
            // when the copy fails.
            if(string.IsNullOrEmpty(libraryFilePath))
            {
                return false;
            }
            string tempFolder = Path.Combine(AppInfo.Paths.RangeCheckerTempDir, Guid.NewGuid().ToString());
            tempFilePath = Path.Combine(tempFolder, Path.GetFileName(libraryFilePath));

            try
            {
                var libProvider = SafePlcApi.Current.LibraryProvider;
                var libSystem = libProvider.LibrarySystem;
                if (libSystem == null)
                {
                    return false;
                }
                string hash = null;
                // The hash returned by GetStream is not used.
                var stream = libSystem.GetStream(libraryFilePath, ref hash);
                Utils.CopyStreamToFile(stream, tempFilePath);
            }
            catch
            {
                return false;
            }
            // Success is judged by the file existing after the copy; any exception above gives
            // false.
            return File.Exists(tempFilePath);
        }
    }

    /// <summary>
    /// Position and type of one configuration property, filled by ConfigurationParser.ParseProperty
    /// from the ByteOffs, BitOffs, BitLength and DataList children. Values the XML does not give
    /// stay 0 or null.
    /// </summary>
    class CfgProperty
    {
        public int ByteOffs { get; set; }
        public int BitOffs { get; set; }
        public int BitLength { get; set; }
        public string DataList { get; set; }
        public DataType DataType { get; set; }
    }

    /// <summary>
    /// Element and attribute names shared by the configuration parsers.
    /// </summary>
    class CfgNames
    {
        public const string AchsBG = "AchsBG";
        public const string Axis = "Axis";
        public const string Sensor = "Sensor";
        public const string Addierer = "Addierer";
        public const string Analog = "Analog";
        public const string ConfigNode = "Config";
        public const string Export = "Export";
        public const string Visible = "Visible";
        public const string Structure = "Structure";
        public const string Properties = "Properties";
        public const string Definitions = "Definitions";
        public const string ExportDef = "ExportDef";
        /// <summary>
        /// BaseStruct is the name of the root element that ConfigurationParser requires.
        /// </summary>
        public const string BaseStruct = "PMT";
        public const string Element = "Element";
        public const string Initial = "Initial";
        public const string Count = "Count";
        public const string IsExpanded = "IsExpanded";
        public const string Removable = "Removable";
        public const string GetId = "GetId";
        public const string IsMultiple = "IsMultiple";
        public const string Title = "Title";
        public const string bytes = "bytes";
        public const string bytesTitle = "Length (Bytes)";
        public const string InsertAfter = "InsertAfter";
        public const string IncOff = "IncOff";
        public const string StructReDef = "StructReDef";
        public const string ForceAfter = "ForceAfter";
        public const string ForceBefore = "ForceBefore";
        public const string ByteOffs = "ByteOffs";
        public const string BitOffs = "BitOffs";
        public const string BitLength = "BitLength";
        public const string DataList = "DataList";
        /// <summary>
        /// ID and Axis are the attributes that mark value nodes; a node with neither is taken as a
        /// data-type node.
        /// </summary>
        public const string ID = "Id";
        public const string IsReadOnly = "IsReadOnly";
        /// <summary>
        /// Same text as Visible.
        /// </summary>
        public const string IsVisible = Visible;
        public const string HeaderID = "HeaderID";
        public const string Direct = "Direct";
        public const string condition = "condition";
        public const string SpecialName = "SpecialName";
        public const string pem = "pem->";

        public const string Supervision = "Supervision";
        public const string Timer = "Timer";

        //structure primitive elements
        public const string Typ = "Typ";
        /// <summary>
        /// ConfigurationParser gives a property with this name a 16-bit short type when its
        /// data-type node has no Typ.
        /// </summary>
        public const string General_flags = "General_flags";


        
    }
}
