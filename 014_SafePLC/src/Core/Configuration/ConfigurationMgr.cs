/*
 * Builds and saves the configuration byte arrays of a master device, with optional fast-channel
 * code. The constructor reads definition file paths from the device's dynamic properties, parses
 * the mappings of type typeCfg and creates the op-code compiler. Modular200 masters with the
 * scheme enabled also get a fast-channel compiler. Write resets the buffers, lets the master, its
 * devices and then its other elements write, compiles the op code, compiles each TOC mapping with
 * parameter and stores the result, then runs the range checker. WriteFC works on top of what is
 * already there: it adds the fast-channel code, repeats the master write and recompiles the TOC
 * mappings, while SaveToFile writes the buffers to disk and keeps a copy of the TOC output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.IO;
using LORRITORMergeTool.Core;

using SMXDeviceInterface;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.Core.Compiler;
using SafePLC.Core.Configuration;
using SafePLC.Core.Compiler.OpCode;
using SafePLCBase.Core.Utilities;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.MVVM.ViewModel.Library;
using SafePLC.MVVM.Model;
using SafePLC.Core.Interfaces;

namespace SafePLC.Core.Configuration
{
    internal class ConfigurationMgr
    {
        /// <summary>
        /// Shared by all instances. Write clears it, and only WriteFC appends checksum text.
        /// </summary>
        public static string Status
        { get; set; }
        #region Fields

        /// <summary>
        /// The configuration mapping. Maps names to offset.
        /// </summary>
        private Dictionary<string, ConfigurationMapping> _mapConfigurations = new Dictionary<string, ConfigurationMapping>();

        #region Fast channel
        /// <summary>
        /// Always set once the op-code definition file name is found; Write fails when it is still
        /// null.
        /// </summary>
        IOpCodeCompiler _opCode;
        /// <summary>
        /// Created only for Modular200 masters with the fast-channel scheme enabled;
        /// IsFastChannelConfigured tests it.
        /// </summary>
        IOpCodeCompiler _fastChannelCode;
        IOpCodeCompiler _lorritorCode;
        #endregion Fast channel

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationMgr"/> class.
        /// </summary>
        /// <param name="device">The master device that names the definition files.</param>
        /// <param name="typeCfg">The configuration type to parse.</param>
        /// <param name="error">Collects the error messages.</param>
        public ConfigurationMgr(LogicalDeviceVM device, string typeCfg, ref string error)
        {
            // Each failing step appends to error or leaves the message from the parser, then
            // returns, so fields set by later steps stay null.
            if (device == null)
            {
                error += "No master device.\r\n";
                return;
            }

            //Load parsing rule for datas
            string configDefinitionFileName = null;
            if (device.ModelAsElementObjectM.HasDynamicProperty("IDP_ConfigDefinitionFile"))
            {
                configDefinitionFileName = device["IDP_ConfigDefinitionFile"] as string;
            }
            else
            {
                error += "Missing property: IDP_ConfigDefinitionFile in Master device: " + device.Name + ".\r\n";
                return;
            }

            if (!ConfigurationParser2.ParseConfigurationFile(configDefinitionFileName, _mapConfigurations, typeCfg, ref error))
            {
                // On a parse failure the shared CompilationHelper instance is cleared as well.
                CompilationHelper.Instance().Clear();
                return;
            }

            string opCodeDefinitionFileName = null;
            if (device.ModelAsElementObjectM.HasDynamicProperty("IDP_OpCodeDefinitionFile"))
            {
                opCodeDefinitionFileName = device["IDP_OpCodeDefinitionFile"] as string;
            }
            else
            {
                error += "Missing property: IDP_OpCodeDefinitionFile in Master device: " + device.Name + ".\r\n";
                return;
            }

            if (device.IsModular200)
            {
                _opCode = new OpcodeCompilerModular200();
                // A failed op-code parse returns before the fast-channel compiler is considered.
                if (!_opCode.Parse(opCodeDefinitionFileName, ref error))
                {
                    return;
                }
            }
            else
            {
                _opCode = new OpCodeCompiler();
                if (!_opCode.Parse(opCodeDefinitionFileName, ref error))
                {
                    return;
                }
            }

            // The fast-channel compiler is kept even when its Parse fails, so
            // IsFastChannelConfigured still reports true in that case.
            if (device.IsModular200 && device.IsFastChannelSchemeEnabled())
            {
                string fastChannelCodeDefinitionFileName = null;
                if (device.ModelAsElementObjectM.HasDynamicProperty("IDP_FcCodeDefinitionFile"))
                {
                    fastChannelCodeDefinitionFileName = device["IDP_FcCodeDefinitionFile"] as string;
                }
                else
                {
                    error += "Missing property: IDP_FcCodeDefinitionFile in Master device: " + device.Name + ".\r\n";
                    return;
                }
                _fastChannelCode = new FastChannelCodeCompilerModular200();
                _fastChannelCode.Parse(fastChannelCodeDefinitionFileName, ref error);
            }

        }
        #endregion Constructors

        #region Indexer

        /// <summary>
        /// Gets the <see cref="ConfigurationMapping"/> at the specified key.
        /// </summary>
        public ConfigurationMapping this[string key]
        {
            get
            {
                // An unknown key gives null instead of throwing.
                if (!_mapConfigurations.ContainsKey(key))
                    return null;

                return _mapConfigurations[key];
            }
        }

        public IOpCodeCompiler OpCodeCompiler
        {
            get
            {
                return _opCode;
            }
        }

        /// <summary>
        /// The mappings read from the configuration definition file, by name.
        /// </summary>
        public Dictionary<string, ConfigurationMapping> MapConfigurations
        {
            // The live dictionary; changes made through it affect later Write and SaveToFile
            // calls.
            get { return _mapConfigurations; }
        }

        /// <summary>
        /// Type name of a structure definition where it differs from the definition's name; a
        /// definition not listed here is its own type.
        /// </summary>
        public Dictionary<string, string> StructureTypes { get; } = new Dictionary<string, string>();

        #endregion Indexer 

        /// <summary>
        /// Does nothing; messages passed here are dropped.
        /// </summary>
        public static void Log(string text, bool configurationWrite = false)
        {
        }

        public bool Write(LogicalDeviceVM masterDevice, string assemblyCode, object parameter, ref string error)
        {
            Status = null;
            // parameter is passed to every TOC compile. Null, "PMT" or "Export" choose the JSON
            // record name, and "PMT" also stores the checksums. Element write errors go into error
            // without stopping the run; op code, TOC compile and range check failures return
            // false.
            if (masterDevice == null || _mapConfigurations.Count() == 0)
                return false;

            // Notifications stay off during the writes, and every return after this point switches
            // them back on.
            PropertyEvaluator.Current.CallRaisePropertyChanged = false;

            // Every buffer is replaced by a new zeroed one of the mapping's size before any
            // element writes.
            ResetConfiguration(masterDevice);

            //Évaluer les propriétés du master
            masterDevice.WriteToConfiguration(masterDevice, this, false, false, ref error);

            //Evaluer les propriétés de tout les éléments
            var allchild = masterDevice.GetAllDescendantsAs<LogicalElementVM>();
            //Chargement
            foreach (var logicalDevice in allchild.OfType<LogicalDeviceVM>().ToList())
            {
                // Devices write first, before any other element.
                logicalDevice.WriteToConfiguration(masterDevice, this, false, false, ref error);
            }


            //Chargement des axes.
            foreach (var child in allchild)
            {
                //Les équipements ont été évalués plus haut
                if (child is LogicalDeviceVM == false)
                {
                    // Non-device elements write in a second pass.
                    child.WriteToConfiguration(masterDevice, this, false, false, ref error);
                }
            }

            //Evaluer les op code
            string errorOpCode = null;
            // A missing compiler fails here as well; errorOpCode is then null and adds nothing to
            // error.
            if (_opCode == null || _opCode.WriteToConfiguration(masterDevice, this,assemblyCode, ref errorOpCode) == false)
            {
                error += errorOpCode;
                PropertyEvaluator.Current.CallRaisePropertyChanged = true;
                return false;
            }


            #region TOC

            //Pour les blocks TOC, on transforme le buffer en array
            foreach (var item in _mapConfigurations)
            {
                // Only TOC mappings are compiled. The array replaces the empty buffer that
                // ResetConfiguration created under the same key.
                if (item.Value is ConfigurationMappingToc)
                {
                    var currentToc = (ConfigurationMappingToc)item.Value;
                    byte[] tocArray = null;
                    if (currentToc.CompileTocArray(out tocArray, parameter, ref error) == false)
                    {
                        PropertyEvaluator.Current.CallRaisePropertyChanged = true;
                        return false;
                    }
                    masterDevice.ModelAsLogicalDeviceM.DeviceConfiguration[item.Key] = tocArray;
                }
            }

            #endregion

            #region RangeChecker
            ////-----------RangeChecker----------///
            string rangeErrors = null;

            // The range check runs after the TOC compile, so the checker sees the compiled TOC
            // arrays.
            if (!RangeChecker(masterDevice, ref rangeErrors))
            {
                error += rangeErrors;
                PropertyEvaluator.Current.CallRaisePropertyChanged = true;
                return false;
            }
            ///////////////////////////////////////////

            #endregion RangeChecker

            PropertyEvaluator.Current.CallRaisePropertyChanged = true;
            return true;
        }

        #region Fast channel
        public bool WriteFC(LogicalDeviceVM masterDevice, string assemblyCodeFC, ref string error)
        {
            // Does not reset the buffers or rewrite the descendants, so it builds on what the
            // device configuration and the TOC mappings already hold. A TOC mapping keeps every
            // write recorded since it was created, so this compile includes the earlier writes
            // plus those from the fast-channel code and the repeated master write.
            Status = null;
            PropertyEvaluator.Current.CallRaisePropertyChanged = false;
        
                string errorFC = null;
            
                // Without a fast-channel compiler only the master write, the TOC compile and the
                // range check run.
                if (_fastChannelCode != null)
                {
                    if (!_fastChannelCode.WriteToConfiguration(masterDevice, this, assemblyCodeFC, ref errorFC))
                    {
                        error += errorFC;
                        PropertyEvaluator.Current.CallRaisePropertyChanged = true;
                        return false;
                    }
                }

                    //Évaluer les propriétés du master
                    masterDevice.WriteToConfiguration(masterDevice, this, true, false, ref error);

                    #region TOCFC

                    //Pour les blocks TOC, on transforme le buffer en array
                    foreach (var item in _mapConfigurations)
                    {
                        if (item.Value is ConfigurationMappingToc)
                        {

                            var currentToc = (ConfigurationMappingToc)item.Value;
                            byte[] tocArray = null;
                            // "FC" matches none of the names CompileTocArray records under, so no
                            // JSON and no checksums reach the document.
                            if (currentToc.CompileTocArray(out tocArray, "FC", ref error) == false)
                            {
                                PropertyEvaluator.Current.CallRaisePropertyChanged = true;
                                return false;
                            }

                            // Example: a checksum of 255 adds "// CRC : 255 (0xFF)".
                            Status += "// CRC : " + currentToc.GetTocHead.Crc.ToString() + " (0x" + currentToc.GetTocHead.Crc.ToString("X") + ")"; 

                            masterDevice.ModelAsLogicalDeviceM.DeviceConfiguration[item.Key] = tocArray;
                        }
                    }

                    #endregion
            
            ////-----------RangeChecker----------///
            string rangeErrors = null;
                       
             // Runs after the TOC compile, on the arrays just stored.
             if (!RangeChecker(masterDevice, ref rangeErrors))
             {
                 error += rangeErrors;
                 PropertyEvaluator.Current.CallRaisePropertyChanged = true;
                 return false;
             }
             ///////////////////////////////////////////

            PropertyEvaluator.Current.CallRaisePropertyChanged = true;
            return true;
        }
        #endregion Fast channel

        /// <summary>
        /// Resets the configuration.
        /// </summary>
        public void ResetConfiguration(LogicalDeviceVM masterDevice)
        {
            //S'il n'y a pas de configuration on en crée un
            if (masterDevice.ModelAsLogicalDeviceM.DeviceConfiguration == null)
            {
                // Creates the configuration when missing; Reset then clears it before new buffers
                // are added.
                masterDevice.ModelAsLogicalDeviceM.DeviceConfiguration = new DeviceConfigurationM();
            }
            DeviceConfigurationM configuration = masterDevice.ModelAsLogicalDeviceM.DeviceConfiguration;
            configuration.Reset();


            foreach (var item in _mapConfigurations)
            {
                // A TOC mapping reports 0 and so gets an empty array until its compile.
                int configSize = item.Value.GetConfigurationSize();
                ConfigurationMgr.Log("Creating empty configuration with size: " + configSize.ToString(), false);
                byte[] buffer = new byte[configSize];
                configuration[item.Key] = buffer;
            }
        }


        /// <summary>
        /// Saves the configuration to a file.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns></returns>
        public bool SaveToFile(LogicalDeviceVM masterDevice, string fileName, string parameter)
        {
            // Saves nothing and returns true when binary saving is off. parameter is passed to
            // each mapping, and a TOC mapping adds "_export" or "_pmt" to the file name for the
            // export and PMT parameters. The first failure returns false.
            if (PropertiesProvider.SaveConfigurationToBinaryFiles)
            {
                foreach (var item in _mapConfigurations)
                {
                    if (item.Value.SaveToFile(fileName, masterDevice.ModelAsLogicalDeviceM.DeviceConfiguration[item.Key], parameter) == false)
                    {
                        return false;
                    }

                    if(item.Value is ConfigurationMappingToc)
                    {
                        // The TOC output is copied into the static Device.CfgExport, so with
                        // several TOC mappings the last one remains. ExportCfg gets a zero-filled
                        // array of the same length, not a copy.
                        Device.CfgExport = new byte[masterDevice.ModelAsLogicalDeviceM.DeviceConfiguration[item.Key].Length];
                        masterDevice.ModelAsLogicalDeviceM.DeviceConfiguration[item.Key].CopyTo(Device.CfgExport, 0);
                        masterDevice.ExportCfg = new byte[masterDevice.ModelAsLogicalDeviceM.DeviceConfiguration[item.Key].Length];
                    }
                }
            }
            return true;
        }

        public bool IsToc()
        {
            // True when any mapping is a TOC mapping.
            foreach (var item in _mapConfigurations)
            {
                if (item.Value is ConfigurationMappingToc)
                {
                    return true;
                }
            }
            return false;

        }

        #region Fast channel
        public bool IsFastChannelConfigured()
        {
            return (_fastChannelCode != null);
        }
        #endregion Fast channel

        private bool RangeChecker(LogicalDeviceVM masterDevice, ref string error)
        {
            // Compact, modular and Modular200 masters have a checker. Other types, a missing
            // IDP_RangeCheckerDll or a failed copy all return true.
            if (masterDevice.InstanceLogicalType == "CompactMasterDevice")
            {
                if (masterDevice.HasDynamicProperty("IDP_RangeCheckerDll"))
                {
                    string tempDllFullPath = "";
                    if (CopyFileFromLibraryToTempFolder(masterDevice["IDP_RangeCheckerDll"] as string, ref tempDllFullPath))
                    {
                        RangeCheckerCompact rangeChecker = new RangeCheckerCompact();

                        bool res = rangeChecker.RangeCheckerCompactFunc(this, masterDevice, tempDllFullPath, ref error);
                        try
                        {
                            // Removes the copy, then its now empty folder; errors are ignored so
                            // cleanup cannot change the result.
                            File.Delete(tempDllFullPath);
                            Directory.Delete(Path.GetDirectoryName(tempDllFullPath));
                        }
                        catch
                        {
                        }
                        if (res == false)
                        {
                            return false;
                        }
                    }
                }
            }
            else if (masterDevice.InstanceLogicalType == "ModularMasterDevice")
            {
                if (masterDevice.HasDynamicProperty("IDP_RangeCheckerDll"))
                {
                    string tempDllFullPath = "";
                    if (CopyFileFromLibraryToTempFolder(masterDevice["IDP_RangeCheckerDll"] as string, ref tempDllFullPath))
                    {
                        RangeCheckerModular rangeChecker = new RangeCheckerModular();

                        bool res = rangeChecker.RangeCheckerModularFunc(this, masterDevice, tempDllFullPath, ref error);
                        try
                        {
                            File.Delete(tempDllFullPath);
                            Directory.Delete(Path.GetDirectoryName(tempDllFullPath));
                        }
                        catch
                        {
                        }
                        if (res == false)
                        {
                            return false;
                        }
                    }
                }

            }
            else if (masterDevice.InstanceLogicalType == "Modular200MasterDevice")
            {
                if (masterDevice.HasDynamicProperty("IDP_RangeCheckerDll"))
                {
                    string tempDllFullPath = "";
                    if (CopyFileFromLibraryToTempFolder(masterDevice["IDP_RangeCheckerDll"] as string, ref tempDllFullPath))
                    {
                        RangeCheckerModular200 rangeChecker = new RangeCheckerModular200();

                        bool res = rangeChecker.RangeCheckerModular200Func(this, masterDevice, tempDllFullPath, ref error);
                        try
                        {
                            File.Delete(tempDllFullPath);
                            Directory.Delete(Path.GetDirectoryName(tempDllFullPath));
                        }
                        catch
                        {
                        }
                        if (res == false)
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Copies file from library to temporary folder.
        /// </summary>
        /// <param name="libraryFilePath">
        /// Path to file in library.
        /// </param>
        /// <param name="tempFilePath">
        /// Path to copied file in tempfolder.
        /// </param>
        /// <returns>
        /// True if success, false otherwise
        /// </returns>
        private bool CopyFileFromLibraryToTempFolder(string libraryFilePath, ref string tempFilePath)
        {
            // Copies a library file into a new GUID-named folder under the range-checker temp
            // directory, so no two runs share a file. tempFilePath is set even when the copy
            // fails, and any exception gives false.
            if (string.IsNullOrEmpty(libraryFilePath))
            {
                return false;
            }

            string secureDirApplicationTemp = Path.Combine(AppInfo.Paths.RangeCheckerTempDir, Guid.NewGuid().ToString());
            tempFilePath = Path.Combine(secureDirApplicationTemp, Path.GetFileName(libraryFilePath));

            try
            {
                ILibrarySystem currentLibSys = SafePlcApi.Current.LibraryProvider.LibrarySystem;
                if (currentLibSys == null)
                {
                    return false;
                }

                // The name returned by GetStream is not used.
                string ResName = null;
                
                Utils.CopyStreamToFile(currentLibSys.GetStream(libraryFilePath,ref ResName), tempFilePath);
            }
            catch
            {
                return false;
            }

            // Success is judged by the file existing after the copy.
            return File.Exists(tempFilePath);
        }
    }

}
