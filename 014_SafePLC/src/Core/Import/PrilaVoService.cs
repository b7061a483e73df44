/*
 * Imports slave devices and their modules into the SafePLC device library by filling XML templates
 * and writing the results through the library system. Import picks a path by mode. In slave-device
 * mode each device not yet in the library gets a directory tree, three configuration definitions
 * and a root definition built from templates, is registered in library_structure.xml, is loaded
 * back as a LibraryLogicalDevice, and then has its modules imported. In profile mode the modules
 * are imported onto an existing target slave. Module import turns each module into a profile keyed
 * by its CRC and then rewrites the slave's EncoderCombinations block.
 */
namespace SafePLC.Core.Import
{
    using SafePLC.Common.ServiceProvider.Interfaces;
    using SafePLC.Core.Library;
    using System.Collections.Generic;
    using System.Linq;
    using SafePLC.LORRITOR.Import.Result;
    using SafePLC.MVVM.Model;
    using System.Xml.Linq;
    using System;
    using System.IO;
    using SafePLC.Common;
    using System.Text.RegularExpressions;
    using SafePLC.LORRITOR.Import.Model;
    using System.Windows.Media.Imaging;
    using SafePLC.Core.Utilities;
    using System.Windows;
    using SafePLC.LORRITOR.Model;
    using SafePLC.LORRITOR.Model.Extensions;
    using System.Windows.Media;

    /// <summary>
    /// Library writes go through SafePlcApi.Current.LibraryHandler. The only direct disk read is
    /// the preview image, loaded with File.ReadAllBytes. Templates come from a
    /// LibraryTemplateService that each instance creates for itself.
    /// </summary>
    internal class PrilaVoService : ISafePlcPrilaVoService
    {
        #region Private Fields

        /// <summary>
        /// Static, so one cache is shared by every instance and every call in the process. It maps
        /// a device model path to the last text AddProfileToSlave wrote for it. It is read only
        /// when LibrarySystem.GetText returns null for that path.
        /// </summary>
        private static readonly Dictionary<string, string> _filesText = new Dictionary<string, string>();

        private readonly ILibraryTemplateService _libraryTemplateService;

        #endregion Private Fields

        #region Nested Classes
        /// <summary>
        /// Values derived once from an imported device, such as the sanitized names, the free
        /// directory name and the library id. The same instance is handed to each generation step,
        /// so all files of one slave agree on names and paths.
        /// </summary>
        public class SlaveDeviceImportInfo
        {
            public string TemplateSlaveDirectoryPath { get; set; }
            public string SlaveDirectoryName { get; set; }
            public string SafeSlaveName { get; set; }
            public string PreviewName { get; set; }
            public string PreviewPath { get; set; }
            public string VendorId { get; set; }
            public string VendorName { get; set; }
            public string ProductCode { get; set; }
            public string RevisionNo { get; set; }
            public string SlaveDeviceLibraryId { get; set; }
            public string DefaultModuleIdent { get; set; }
            public IEnumerable<IESISlaveDeviceSlot> Slots { get; set; }
            public string GroupName { get; set; }
            public ImageSource Icon { get; set; }
        }

        /// <summary>
        /// Loads library_structure.xml once. A single instance is created per Import call and
        /// shared by every slave in that call, so each UpdateLibraryStructureWithImportedSlave call
        /// adds to the tree that earlier calls already changed.
        /// </summary>
        private class LibraryDataContext
        {
            public LibraryDataContext()
            {
                string error = null;
                LibraryStructure = XmlExtension.LoadXmlWithVersionCheck(null, "library_structure.xml", ref error, "LibraryStructures");
            }

            public XElement LibraryStructure { get; }
        }

        /// <summary>
        /// Paths here are relative to the library root used by LibrarySystem, not to the file
        /// system.
        /// </summary>
        private static class Const
        {
            public const string SlavesDirectoryRelativePath = "BBH\\Devices\\SMX 2xx Slaves";
            public const string DefaultVendorName = "Unbranded";
        }

        #endregion Nested Classes

        #region Constructors

        public PrilaVoService()
        {
            _libraryTemplateService = new LibraryTemplateService();
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Reads the slave's device model text, obtains the encoder-combination XML for the given
        /// profile names from LibraryHandler, and splices it into the text. It then caches and
        /// writes the new text and parses the combinations into slaveLibObj. If neither the library
        /// nor the cache yields text, or the text is empty, it returns without any change.
        /// </summary>
        public static void AddProfileToSlave(LibraryLogicalDevice slaveLibObj, List<string> freeProfileNamesCRC, Dictionary<string, IEnumerable<Tuple<string, string>>> propertiesMap, Dictionary<string, string> existingProfilesCRCandModuleIdent = null, Dictionary<string, string> existingProfilesCRCandRevision = null)
        {
            var deviceModelPath = slaveLibObj.Path;
            var deviceModelText = SafePlcApi.Current.LibraryHandler.LibrarySystem.GetText(deviceModelPath);

            if (deviceModelText == null)
            {
                if (_filesText.ContainsKey(deviceModelPath))
                {
                    deviceModelText = _filesText[deviceModelPath];
                }
            }
            if (string.IsNullOrEmpty(deviceModelText))
            {
                return;
            }

            // The two optional maps carry each profile name's moduleIdent and revision, keyed by
            // the CRC-based name. ImportModules fills both maps and passes null for propertiesMap.
            var encoderCombinations = SafePlcApi.Current.LibraryHandler.GetCombinationsForSlave(freeProfileNamesCRC, deviceModelText, existingProfilesCRCandModuleIdent, existingProfilesCRCandRevision, propertiesMap);
            var error = "";
            // The combination text replaces the last closing EncoderCombinations tag. It must
            // therefore bring its own closing tag, both for the file to stay well-formed and for
            // the Parse below to succeed.
            var newData = AddEncoderCombinations(deviceModelText, "</EncoderCombinations>", encoderCombinations);

            // The cache is keyed by path and holds the latest text written for a path.
            if (!_filesText.ContainsKey(deviceModelPath))
            {
                _filesText.Add(deviceModelPath, newData);
            }
            else
            {
                _filesText[deviceModelPath] = newData;
            }

            // The cache is updated before the write, so a later call finds this text even when
            // GetText cannot yet return it for the path.
            SafePlcApi.Current.LibraryHandler.LibrarySystem.AddFile(deviceModelPath, newData, ref error);

            // The opening tag is prepended here only for parsing. ParseEncoderCombinations then
            // applies the combinations to the in-memory slave object, so it matches the file just
            // written.
            var encoderElement = XElement.Parse("<EncoderCombinations Axis=\"1\">" + encoderCombinations);
            encoderElement.ParseEncoderCombinations(slaveLibObj, null, deviceModelPath, ref error);
        }

        public void Import(IPrilaVoData prilaVoData)
        {
            // Created per call, so library_structure.xml is read again on every import.
            LibraryDataContext context = new LibraryDataContext();

            switch (prilaVoData.Mode)
            {
                case PrilaVoMode.SLAVE_DEVICE:
                    ImportSlaveDevices(prilaVoData, context);
                    break;

                case PrilaVoMode.PROFILE:
                    ImportProfiles(prilaVoData, context);
                    break;

                default:
                    throw new NotSupportedException($"LORRITOR import mode '{prilaVoData.Mode}' is not supported");
            }
        }

        /// <summary>
        /// Returns early for a null slave or one that can act as a master. A null slave occurs when
        /// LoadSlaveDevice or the target lookup does not yield a LibraryLogicalDevice. Modules
        /// lacking a CRC or a name are skipped. Each remaining CRC becomes one profile name, and
        /// the final AddProfileToSlave call links every collected name to the slave.
        /// </summary>
        public void ImportModules(LibraryLogicalDevice slave, List<IPrilaVoModule> modules, bool isAutomatic, ref string error)
        {
            if (slave == null || slave.CanBeMasterDevice())
            {
                return;
            }
            var existingProfiles = SafePlcApi.Current.LibraryHandler.LibrarySystem.GetExistingProfiles(PropertiesProvider.ProfilesLibraryPath);
            var existingProfilesIDs = SafePlcApi.Current.LibraryHandler.LibrarySystem.GetExistingProfilesIDs(PropertiesProvider.ProfilesLibraryPath);

            var freeProfilesNamesCRC = new List<string>();
            var profileNameIdentMap = new Dictionary<string, string> { };
            var profileNameRevisionMap = new Dictionary<string, string> { };

            foreach (var module in modules.Where(m => m.Crc32 != null && m.Name != null))
            {
                var moduleName = module.Name;
                var crc = module.Crc32;
                // Display name built from the module name and CRC. Example: Name "In/Out" with
                // Crc32 "#x1A2B" gives "In-Out (#x1A2B)".
                var moduleNameCrc = GetFreeProfileName(existingProfiles, moduleName.Replace("/", "-") + " (" + crc + ")");

                // Profile key without the "#x" marker. With the same example it is "1A2B", which
                // gives the profile id "IDE_1A2B" and the candidate folder name "1A2B".
                var freeProfileNameCrc = GetFreeProfileName(existingProfiles, crc.Replace("#x", ""));
                var freeFolderName = GetFreeFolderName(PropertiesProvider.ProfilesLibraryPath, freeProfileNameCrc);

                // A CRC seen earlier in this batch is skipped. This also keeps the two maps from
                // receiving a duplicate key, which Dictionary.Add would reject.
                if (!freeProfilesNamesCRC.Contains(freeProfileNameCrc))
                {
                    //check if profile already exists (same crc32)
                    if (existingProfilesIDs.Contains("IDE_" + freeProfileNameCrc))
                    {
                        profileNameIdentMap.Add(freeProfileNameCrc, module.ModuleIdent);
                        profileNameRevisionMap.Add(freeProfileNameCrc, module.Revision);
                        freeProfilesNamesCRC.Add(freeProfileNameCrc);
                        AddProfileToSlave(slave, new List<string> { freeProfileNameCrc }, null, profileNameIdentMap, profileNameRevisionMap);
                    }
                    else
                    {
                        profileNameIdentMap.Add(freeProfileNameCrc, module.ModuleIdent);
                        profileNameRevisionMap.Add(freeProfileNameCrc, module.Revision);
                        freeProfilesNamesCRC.Add(freeProfileNameCrc);
                        CreateNewProfile(module, slave, freeFolderName, moduleNameCrc, existingProfiles, freeProfileNameCrc);
                    }
                }
            }
            // Runs even when no module qualified. In that case the list is empty and only the
            // existing encoder combinations are rewritten.
            AddProfileToSlave(slave, freeProfilesNamesCRC, null, profileNameIdentMap, profileNameRevisionMap);
        }

        /// <summary>
        /// Creates a profile folder with a functional-scheme subfolder, fills three templates
        /// (functional scheme, code and directory definition) from the module and slave, writes
        /// them, and copies the template profile image. The display name is added to the caller's
        /// existingProfiles list. The templates must carry a FilePathForXmlLine attribute, because
        /// Remove is called on it without a null check.
        /// </summary>
        private string CreateNewProfile(IPrilaVoModule module, LibraryLogicalDevice slave, string freeFolderName, string freeProfileName, List<string> existingProfiles, string freeProfileNameCrc)
        {
            string error = string.Empty;

            string profileDirPath = PropertiesProvider.ProfilesLibraryPath + "\\" + freeFolderName;
            SafePlcApi.Current.LibraryHandler.LibrarySystem.CreateDirectory(profileDirPath);

            // Mutates the list owned by ImportModules, so later modules in the same batch see this
            // name as taken.
            existingProfiles.Add(freeProfileName);

            string profileFunctionalSchemeDirPath = profileDirPath + "\\" + freeFolderName + " - Functional";
            SafePlcApi.Current.LibraryHandler.LibrarySystem.CreateDirectory(profileFunctionalSchemeDirPath);

            string templateProfilePath = PropertiesProvider.ProfilesLibraryPath + "\\Template Profile";
            var templateProfileFunctionalScheme = _libraryTemplateService.GetTemplate(TemplateTypes.ProfileFunctionalScheme);
            var attribute = templateProfileFunctionalScheme.Attribute("FilePathForXmlLine");
            attribute.Remove();
            templateProfileFunctionalScheme.Element("VisualItem").SetAttributeValue("Id", "IDE_" + freeProfileNameCrc + "_Functional");
            templateProfileFunctionalScheme.Element("VisualItem").SetAttributeValue("DisplayName", freeProfileName);

            // The first ChildrenArray receives the functional input count, computed by the source
            // module from that element.
            var childrenArray = templateProfileFunctionalScheme.Element("VisualItem").Element("Children").Element("ChildrenArray");
            var countEntryFunctionalInputs = module.SourceModule.getCountEntryForFunctionalInputs(childrenArray);
            childrenArray.SetAttributeValue("Number", countEntryFunctionalInputs);

            // The last child of Children is taken as the outputs array. This must happen before
            // the axis child is added below, otherwise Last() would return the axis child instead.
            childrenArray = templateProfileFunctionalScheme.Element("VisualItem").Element("Children").Elements().Last();

            var countEntryFunctionaldOutputs = module.SourceModule.getCountEntryForFunctionalOutputs(childrenArray);
            childrenArray.SetAttributeValue("Number", countEntryFunctionaldOutputs);

            // The axis child is added only when the module reports a speed or a position.
            if (!string.IsNullOrEmpty(module.Speed) || !string.IsNullOrEmpty(module.Position))
            {
                templateProfileFunctionalScheme.Element("VisualItem").Element("Children").Add(IdchAxisChild());
            }

            SafePlcApi.Current.LibraryHandler.LibrarySystem.AddFile($"{profileFunctionalSchemeDirPath}\\def_{freeFolderName} - Functional.xml", templateProfileFunctionalScheme.ToString(), ref error);

            var templateProfileCode = _libraryTemplateService.GetTemplate(TemplateTypes.ProfileCode);
            var attributeCode = templateProfileCode.Attribute("FilePathForXmlLine");
            attributeCode.Remove();

            // Input code goes inside the PropertyString default-value Code element. Output code is
            // appended directly to the root of the code template.
            templateProfileCode.Element("PropertyString").Element("DefaultValue").Element("Code").Add(module.getCodeForInputs());
            templateProfileCode.Add(module.getCodeForOutputs());

            SafePlcApi.Current.LibraryHandler.LibrarySystem.AddFile($"{profileDirPath}\\code.xml", templateProfileCode.ToString(), ref error);

            var templateProfileDirDefinition = _libraryTemplateService.GetTemplate(TemplateTypes.ProfileDirectoryDefinition);
            var attribute2 = templateProfileDirDefinition.Attribute("FilePathForXmlLine");
            attribute2.Remove();
            // The Id "IDE_" plus the CRC key is the same id ImportModules checks with
            // existingProfilesIDs, so a later import of this CRC takes the existing-profile path.
            templateProfileDirDefinition.Element("LogicalElement").SetAttributeValue("Id", "IDE_" + freeProfileNameCrc);
            templateProfileDirDefinition.Element("LogicalElement").SetAttributeValue("moduleIdent", module.ModuleIdent);
            templateProfileDirDefinition.Element("LogicalElement").SetAttributeValue("eCatRevision", module.Revision);
            templateProfileDirDefinition.Element("LogicalElement").SetAttributeValue("eCatVendorId", slave.ECatVendorID);
            templateProfileDirDefinition.Element("LogicalElement").SetAttributeValue("eCatProductCode", slave.ECatProductCode);
            templateProfileDirDefinition.Element("LogicalElement").SetAttributeValue("DisplayName", freeProfileName);

            // Module properties are inserted after the sixth child of Properties. The template
            // therefore needs at least six children there, or the index throws.
            templateProfileDirDefinition.Element("LogicalElement").Element("Properties").Elements().ToArray()[5].AddAfterSelf(module.getDefProperties());

            templateProfileDirDefinition.Element("LogicalElement").Element("Properties").Element("PropertyGrid").Add(module.getDefPropertyGrid());

            var defPropertyForChildrenElement = templateProfileDirDefinition.Element("LogicalElement").Element("Children");
            module.getDefPropertyForChildren(defPropertyForChildrenElement);
            templateProfileDirDefinition.Element("LogicalElement").Element("Configurations").Element("Configuration").Element("Code").Add(module.getDefCode());

            SafePlcApi.Current.LibraryHandler.LibrarySystem.AddFile($"{profileDirPath}\\def_{freeFolderName}.xml", templateProfileDirDefinition.ToString(), ref error);

            SafePlcApi.Current.LibraryHandler.LibrarySystem.CopyFile(templateProfilePath + "\\Profile.png", profileDirPath + "\\Profile.png");

            // Holds whatever the last AddFile call left in the shared error variable.
            return error;
        }
        /// <summary>
        /// The name check runs over the whole batch first, so one unnamed device stops the import
        /// of all devices, with a warning. Devices whose library id already exists are skipped
        /// silently.
        /// </summary>
        private void ImportSlaveDevices(IPrilaVoData prilaVoData, LibraryDataContext context)
        {
            var slaveDevices = prilaVoData.SlaveDevices.ToList();

            if (slaveDevices.Select(x => x.Name).Any(string.IsNullOrEmpty))
            {
                ShowMessage("IDS_Please_Set_Name");
                return;
            }
            foreach (var sList in slaveDevices)
            {
                // This id must be built exactly as GetSlaveDevicePathInfo builds
                // SlaveDeviceLibraryId, or existing slaves would be imported again.
                if (!SafePlcApi.Current.LibraryHandler.LibrarySystem.ContainsLibraryObjectId($"ID_Dev_{sList.VendorId}_{sList.ProductCode}_{sList.RevisionNo}_Slave"))
                {
                    ImportSlaveDevice(sList, context);
                }
            }
        }

        private void ImportSlaveDevice(IPrilaVoSlaveDevice slaveDevice, LibraryDataContext context)
        {
            string error = string.Empty;
            var slaveDeviceLibObj = GenerateSlaveFromTemplate(slaveDevice, context);
            var moduleRes = slaveDevice.Modules.ToList();
            ImportModules(slaveDeviceLibObj, moduleRes, false, ref error);
        }

        private void ImportProfiles(IPrilaVoData prilaVoData, LibraryDataContext context)
        {
            string error = string.Empty;
            // The `as` cast yields null when the id does not resolve to a LibraryLogicalDevice,
            // and ImportModules then returns without work.
            var slave = SafePlcApi.Current.LibraryHandler.GetLibraryObject(prilaVoData.TargetSlaveDevice.Id) as LibraryLogicalDevice;
            var selectedProfiles = prilaVoData.Modules.ToList();
            ImportModules(slave, selectedProfiles, false, ref error);
        }

        /// <summary>
        /// Order matters. Directories are created before any AddFile writes into them. The root
        /// step produces the config that LoadSlaveDevice loads from memory. The library structure
        /// is updated before the slave is loaded.
        /// </summary>
        private LibraryLogicalDevice GenerateSlaveFromTemplate(IPrilaVoSlaveDevice slaveDevice, LibraryDataContext context)
        {
            var slavePathInfo = GetSlaveDevicePathInfo(slaveDevice);

            CreateSlaveDirectoryStructure(slavePathInfo);
            GenerateSlaveInnerDirectoryContent(TemplateTypes.Network, slavePathInfo);
            GenerateSlaveInnerDirectoryContent(TemplateTypes.Terminal, slavePathInfo);
            GenerateSlaveInnerDirectoryContent(TemplateTypes.Wiring, slavePathInfo);
            GenerateSlaveRootDirectoryContent(slavePathInfo, out var config);

            string error = null;
            UpdateLibraryStructureWithImportedSlave(slavePathInfo, context, ref error);

            return LoadSlaveDevice(slavePathInfo, config);
        }

        /// <summary>
        /// Returns the given name as is; existingProfiles is not consulted.
        /// </summary>
        private static string GetFreeProfileName(List<string> existingProfiles, string moduleName)
        {
            return moduleName;
        }

        /// <summary>
        /// Builds the naming and path data for one slave. The directory name comes from at most the
        /// first 20 characters of the name with unsafe characters replaced by underscores. It is
        /// then made unique under the slaves directory. An empty vendor name falls back to the
        /// default vendor name.
        /// </summary>
        private static SlaveDeviceImportInfo GetSlaveDevicePathInfo(IPrilaVoSlaveDevice slaveDevice)
        {
            string slaveDirNameSeed = $"{(slaveDevice.Name.Length > 20 ? slaveDevice.Name.Substring(0, 20) : slaveDevice.Name)}";
            var slaveName = slaveDevice.Name;
            var vendor = slaveDevice.VendorName;
            var previewPath = slaveDevice.PreviewPath;

            var safeSlaveName = slaveName.Replace("/", "-");
            var previewName = string.IsNullOrEmpty(previewPath) ? null : Path.GetFileName(previewPath);
            // In the regex the escaped colon is only a colon, so backslash is not in the class;
            // the extra Replace handles it. Example: "Drive A/B" becomes "Drive_A_B". If that
            // exists, GetFreeFolderName yields "Drive_A_B 0", then "Drive_A_B 1".
            var slaveDirName = GetFreeFolderName(Const.SlavesDirectoryRelativePath, Regex.Replace(slaveDirNameSeed, "[ /\\:*?\"<>|']", "_").Replace("\\", "_"));
            var templateSlavePath = $"{Const.SlavesDirectoryRelativePath}\\Template Slave";
            return new SlaveDeviceImportInfo
            {
                TemplateSlaveDirectoryPath = templateSlavePath,
                SlaveDirectoryName = slaveDirName,
                SafeSlaveName = safeSlaveName,
                PreviewName = previewName,
                PreviewPath = previewPath,
                SlaveDeviceLibraryId = $"ID_Dev_{slaveDevice.VendorId}_{slaveDevice.ProductCode}_{slaveDevice.RevisionNo}_Slave",
                VendorId = slaveDevice.VendorId,
                VendorName = string.IsNullOrEmpty(vendor) ? Const.DefaultVendorName : vendor,
                RevisionNo = slaveDevice.RevisionNo,
                ProductCode = slaveDevice.ProductCode,
                DefaultModuleIdent = slaveDevice.DefaultModuleIdent,
                Slots = slaveDevice.Slots,
                GroupName = slaveDevice.GroupName,
                Icon = slaveDevice.Icon
            };
        }

        /// <summary>
        /// Creates the slave root and its Network, Terminal and Wiring subdirectories. Each
        /// subdirectory name is the slave directory name plus a " - " suffix, which the def file
        /// paths written later rely on.
        /// </summary>
        private static void CreateSlaveDirectoryStructure(SlaveDeviceImportInfo pathInfo)
        {
            string slaveDirectory = $"{Const.SlavesDirectoryRelativePath}\\{pathInfo.SlaveDirectoryName}";
            SafePlcApi.Current.LibraryHandler.LibrarySystem.CreateDirectory(slaveDirectory);

            string slaveNetworkConfigDirectory = $"{slaveDirectory}\\{pathInfo.SlaveDirectoryName} - Network";
            SafePlcApi.Current.LibraryHandler.LibrarySystem.CreateDirectory(slaveNetworkConfigDirectory);

            string slaveTerminalConfigDirectory = $"{slaveDirectory}\\{pathInfo.SlaveDirectoryName} - Terminal";
            SafePlcApi.Current.LibraryHandler.LibrarySystem.CreateDirectory(slaveTerminalConfigDirectory);

            string slaveWiringConfigDirectory = $"{slaveDirectory}\\{pathInfo.SlaveDirectoryName} - Wiring";
            SafePlcApi.Current.LibraryHandler.LibrarySystem.CreateDirectory(slaveWiringConfigDirectory);
        }

        /// <summary>
        /// Fills one configuration template: its Id becomes the slave library id plus "_" plus the
        /// config name, and its display name becomes the safe slave name. The file path uses the
        /// config name as the folder suffix and in lowercase in the file name. The file lands in a
        /// directory made by CreateSlaveDirectoryStructure only when the config name matches one of
        /// its suffixes.
        /// </summary>
        private void GenerateSlaveInnerDirectoryContent(TemplateTypes templateType, SlaveDeviceImportInfo pathInfo)
        {
            string error = null;
            var networkTemplate = _libraryTemplateService.GetTemplate(templateType);
            var configName = _libraryTemplateService.GetConfigTemplateName(templateType);
            var pathForXmlLine = networkTemplate.Attribute("FilePathForXmlLine");

            pathForXmlLine?.Remove();
            networkTemplate.Element("VisualItem")?.SetAttributeValue("Id", $"{ pathInfo.SlaveDeviceLibraryId }_{configName}");
            networkTemplate.Element("VisualItem")?.SetAttributeValue("DisplayName", $"{ pathInfo.SafeSlaveName }");
            // Icon paths start with "..\" because this def file sits one level below the slave
            // directory. The names match the files GenerateSlaveRootDirectoryContent writes: the
            // preview keeps its extension, otherwise the template jpg is copied under the safe
            // slave name.
            if (!string.IsNullOrEmpty(pathInfo.PreviewName))
            {
                var ext = Path.GetExtension(pathInfo.PreviewPath);
                var name = $"{pathInfo.SafeSlaveName}{ext}";
                networkTemplate.Element("VisualItem")?.Element("Properties")?.Elements("PropertyIcon")
                    ?.FirstOrDefault(x => x.Attribute("Id")?.Value == "IDP_Icon")
                    ?.Element("DefaultValue")?.SetValue($"..\\{ name }");
            }
            else
            {
                networkTemplate.Element("VisualItem")?.Element("Properties")?.Elements("PropertyIcon")
                    ?.FirstOrDefault(x => x.Attribute("Id")?.Value == "IDP_Icon")
                    ?.Element("DefaultValue")?.SetValue($"..\\{pathInfo.SafeSlaveName}.jpg");
            }
            // Points at the small JPEG that GenerateSlaveRootDirectoryContent encodes from the
            // device icon.
            networkTemplate.Element("VisualItem")?.Element("Properties")?.Elements("PropertyIcon")
                ?.FirstOrDefault(x => x.Attribute("Id")?.Value == "IDP_Small_Icon")
                ?.Element("DefaultValue")?.SetValue($"..\\{pathInfo.SafeSlaveName}_icon.jpg");
            var defPath = $"{Const.SlavesDirectoryRelativePath}\\{pathInfo.SlaveDirectoryName}\\{pathInfo.SlaveDirectoryName} - {configName}\\def_{pathInfo.SlaveDirectoryName}_{configName.ToLower()}.xml";
            SafePlcApi.Current.LibraryHandler.LibrarySystem.AddFile(defPath, networkTemplate.ToString(), ref error);
        }

        /// <summary>
        /// Builds a dynamic enum property. Example: listed values "#x1" and "#x2" with no default
        /// give two Value elements shown as "Profile #x1" and "Profile #x2", and DefaultValue
        /// "None". A null or empty list produces no ListedValues element.
        /// </summary>
        private XElement GenerateDynamicPropertyEnum(string id, string displayName, List<string> listedValues, string defaultValue = null)
        {
            var propertyElement = new XElement("PropertyEnumDynamic");
            propertyElement.SetAttributeValue("Id", id);
            propertyElement.SetAttributeValue("DisplayName", displayName);
            if (listedValues != null && listedValues.Any())
            {
                var listedValuesElement = new XElement("ListedValues");
                foreach (var listedValue in listedValues)
                {
                    var element = new XElement("Value", listedValue);
                    element.SetAttributeValue("DisplayName", $"Profile {listedValue}");
                    listedValuesElement.Add(element);
                }
                propertyElement.Add(listedValuesElement);
            }

            propertyElement.Add(new XElement("DefaultValue", defaultValue ?? "None"));

            return propertyElement;
        }

        /// <summary>
        /// Fills the root directory definition, writes the preview or template image and the small
        /// icon, and saves the definition. The filled config is handed back through the out
        /// parameter so the slave can be loaded without reading the file again. A missing template
        /// or missing LogicalDevice element throws ApplicationException.
        /// </summary>
        private void GenerateSlaveRootDirectoryContent(SlaveDeviceImportInfo info, out XElement config)
        {
            config = _libraryTemplateService.GetTemplate(TemplateTypes.DirectoryDefinition);
            if (config == null)
            {
                throw new ApplicationException("Can't get slave device config template file");
            }

            config.Attribute("FilePathForXmlLine")?.Remove();

            var logicalDeviceElement = config.Element("LogicalDevice");
            if (logicalDeviceElement == null)
            {
                throw new ApplicationException("Can't find 'LogicalDevice' element in the template file");
            }

            logicalDeviceElement.SetAttributeValue("Id", info.SlaveDeviceLibraryId);
            logicalDeviceElement.SetAttributeValue("DisplayName", info.SafeSlaveName);
            logicalDeviceElement.SetAttributeValue("eCatVendorName", info.VendorName.Trim());
            // GroupName must not be null here, since Trim is called on it. VendorName was already
            // given a default in GetSlaveDevicePathInfo.
            logicalDeviceElement.SetAttributeValue("eCatGroupName", info.GroupName.Trim());
            logicalDeviceElement.SetAttributeValue("eCatVendorID", info.VendorId);
            logicalDeviceElement.SetAttributeValue("eCatProductCode", info.ProductCode);
            logicalDeviceElement.SetAttributeValue("eCatRevision", info.RevisionNo);
            logicalDeviceElement.SetAttributeValue("moduleIdent", info.DefaultModuleIdent);

            var id = "ENCODER_COMBINATIONS_AXIS_1";
            var displayName = "Profile";
            // Only the first slot is used. All of its module idents become enum values, and the
            // one marked Default "1" becomes the default. With no slots, both values are null and
            // the enum gets no values and the default "None".
            var allModuleIdents = info.Slots?.FirstOrDefault()?.ModuleIdents?.Select(m => m.Value)?.ToList();
            var defaulModuleIdent = info.Slots?.FirstOrDefault()?.ModuleIdents?.FirstOrDefault(m => m.Default == "1")?.Value;

            var enumProperyDynamic= GenerateDynamicPropertyEnum(id, displayName, allModuleIdents, defaulModuleIdent);

            var propertiesGroup = logicalDeviceElement.Element("Properties");

            // Any ENCODER_COMBINATIONS_AXIS_1 enum already in the template is removed, matching
            // the id attribute case-insensitively, so the definition ends up with exactly one.
            var existingEnumDynamicProperies = propertiesGroup?.Elements("PropertyEnumDynamic");
            if (propertiesGroup?.Elements("PropertyEnumDynamic") != null)
            {
                foreach (var item in existingEnumDynamicProperies)
                {
                    var firstAttribute = item.Attributes().FirstOrDefault(attr => attr.Name.ToString().Equals("id", StringComparison.OrdinalIgnoreCase));
                    if (firstAttribute != null)
                    {
                        if (firstAttribute.Value.Equals("ENCODER_COMBINATIONS_AXIS_1", StringComparison.OrdinalIgnoreCase))
                        {
                            item.Remove();
                        }
                    }
                }
            }

            propertiesGroup?.Add(enumProperyDynamic);

            string slaveDirectory = $"{Const.SlavesDirectoryRelativePath}\\{info.SlaveDirectoryName}";
            string error = null;

            // The preview image is read from disk and stored under the safe slave name with its
            // own extension. Without a preview, the template slave jpg is copied instead.
            if (!string.IsNullOrEmpty(info.PreviewPath))
            {
                var ext = Path.GetExtension(info.PreviewPath);
                var name = info.SafeSlaveName + ext;
                SafePlcApi.Current.LibraryHandler.LibrarySystem.AddFile($"{slaveDirectory}\\{name}", File.ReadAllBytes(info.PreviewPath), ref error);
            }
            else
            {
                var templateIconSourcePath = $"{info.TemplateSlaveDirectoryPath}\\Template_Slave.jpg";
                var libraryDestinationPath = $"{slaveDirectory}\\{info.SafeSlaveName}.jpg";

                SafePlcApi.Current.LibraryHandler.LibrarySystem.CopyFile(templateIconSourcePath, libraryDestinationPath);
            }

            // Info.Icon must be a BitmapSource, because of the cast. It is encoded as JPEG into
            // the "_icon.jpg" file that LibraryIcon and the small-icon properties point to.
            var encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create((BitmapSource)info.Icon));

            using (var stream = new MemoryStream())
            {
                encoder.Save(stream);
                SafePlcApi.Current.LibraryHandler.LibrarySystem.AddFile($"{slaveDirectory}\\{info.SafeSlaveName}_icon.jpg", stream.ToArray(), ref error);
            }

            config.Element("LogicalDevice")?.SetAttributeValue("LibraryIcon", info.SafeSlaveName + "_icon.jpg");
            // Same path that LoadSlaveDevice passes to LoadSlave.
            var definitionPath = $"{slaveDirectory}\\def_{info.SlaveDirectoryName}.xml";
            SafePlcApi.Current.LibraryHandler.LibrarySystem.AddFile(definitionPath, config.ToString(), ref error);
        }

        /// <summary>
        /// Adds an Item with Import true, whose value is the slave library id, under each Folder
        /// with DisplayName IDS_Slave_Device in every Structure whose Name starts with "Slave
        /// Devices". The vendor and group folders are created when missing. The structure is then
        /// written and reloaded. A Structure without a Name throws. Folders without a DisplayName
        /// attribute would fail at the Value access.
        /// </summary>
        private static void UpdateLibraryStructureWithImportedSlave(SlaveDeviceImportInfo pathInfo, LibraryDataContext context, ref string error)
        {
            var libraryStructure = context.LibraryStructure;
            var structures = libraryStructure.Elements("Structure");
            foreach (var item in structures)
            {
                var structure = (string)item.Attribute("Name");
                if (structure == null)
                {
                    throw new ApplicationException("Can't find name attribute");
                }
                if (structure.StartsWith("Slave Devices"))
                {
                    var folders = item.Elements("Folder");
                    foreach (var folder in folders)
                    {
                        if (folder.Attribute("DisplayName").Value.Equals("IDS_Slave_Device"))
                        {
                            var newItemElement = new XElement("Item");
                            newItemElement.SetAttributeValue("Import", true);
                            newItemElement.Value = pathInfo.SlaveDeviceLibraryId;
                            // Vendor and group folders are matched by the value of their first
                            // attribute, not by an attribute name, so this relies on DisplayName
                            // being the first attribute. New folders created here follow that
                            // order.
                            var existingVendorFolder = folder.Elements().FirstOrDefault(f => f.HasAttributes && f.FirstAttribute.Value.Equals(pathInfo.VendorName));
                            if (existingVendorFolder != null)
                            {
                                var existingGroupFolder = existingVendorFolder.Elements("Folder").FirstOrDefault(f => (f.HasAttributes && f.FirstAttribute.Value.Equals(pathInfo.GroupName)));
                                if (existingGroupFolder != null)
                                {
                                    existingGroupFolder.Add(newItemElement);
                                }
                                else
                                {
                                    var groupFolderElement = new XElement("Folder");
                                    groupFolderElement.SetAttributeValue("DisplayName", pathInfo.GroupName);
                                    groupFolderElement.Add(newItemElement);
                                    existingVendorFolder.Add(groupFolderElement);
                                }
                            }
                            else
                            {
                                var newFolderElement = new XElement("Folder");
                                newFolderElement.SetAttributeValue("DisplayName", pathInfo.VendorName);
                                newFolderElement.SetAttributeValue("Icon", "Icon_SlaveDevice_32");
                                newFolderElement.SetAttributeValue("HelpKeyword", "HELP_LIB_DEV_SLAVES");

                                var groupFolderElement = new XElement("Folder");
                                groupFolderElement.SetAttributeValue("DisplayName", pathInfo.GroupName);
                                groupFolderElement.Add(newItemElement);
                                newFolderElement.Add(groupFolderElement);

                                folder.Add(newFolderElement);
                            }
                        }
                    }
                }
            }

            // Writing the file alone is not enough: loadStructure refreshes the library system's
            // view. This relies on LibrarySystem being a LibraryBaseSystem, since the cast throws
            // otherwise.
            SafePlcApi.Current.LibraryHandler.LibrarySystem.AddFile("library_structure.xml", libraryStructure.ToString(), ref error);
            ((LibraryBaseSystem)SafePlcApi.Current.LibraryHandler.LibrarySystem).loadStructure();
        }

        /// <summary>
        /// Public entry for callers outside the import flow. It loads a fresh structure and fills
        /// only the id, vendor and group, which are the only fields the private overload reads.
        /// </summary>
        public static void UpdateLibraryStructureWithImportedSlave(string deviceLibraryId, string vendorName, string groupName, ref string error)
        {
            var context = new LibraryDataContext();

            UpdateLibraryStructureWithImportedSlave(new SlaveDeviceImportInfo
            {
                SlaveDeviceLibraryId = deviceLibraryId,
                VendorName = vendorName,
                GroupName = groupName
            }, context, ref error);
        }

        /// <summary>
        /// Loads the slave from the in-memory config with the definition path written by
        /// GenerateSlaveRootDirectoryContent. The `as` cast yields null when the result is not a
        /// LibraryLogicalDevice.
        /// </summary>
        private static LibraryLogicalDevice LoadSlaveDevice(SlaveDeviceImportInfo pathInfo, XElement config)
        {
            string error = null;
            var definitionPath = $"{Const.SlavesDirectoryRelativePath}\\{pathInfo.SlaveDirectoryName}" + "\\def_" + pathInfo.SlaveDirectoryName + ".xml";
            return SafePlcApi.Current.LibraryHandler.LibrarySystem.LoadSlave(config, definitionPath, null, ref error) as LibraryLogicalDevice;
        }

        /// <summary>
        /// When the text has no closing EncoderCombinations tag, a new block is opened right after
        /// the last closing Properties tag. The combination text then supplies the block's content
        /// and closing tag.
        /// </summary>
        private static string AddEncoderCombinations(string Source, string Find, string Replace)
        {
            if (Source.LastIndexOf(Find) == -1)
            {
                return AddEncoderCombinations(Source, "</Properties>", "</Properties>\n\t<EncoderCombinations Axis=\"1\">\n\t" + Replace);
            }
            else
            {
                return ReplaceLastOccurrence(Source, Find, Replace);
            }
        }

        /// <summary>
        /// Only the last match is replaced. Example: Source "a&lt;/X&gt;b&lt;/X&gt;" with Find
        /// "&lt;/X&gt;" and Replace "Y" gives place 6 and the result "a&lt;/X&gt;bY". No match
        /// returns Source unchanged.
        /// </summary>
        private static string ReplaceLastOccurrence(string Source, string Find, string Replace)
        {
            int place = Source.LastIndexOf(Find);

            if (place == -1)
            {
                return Source;
            }
            else
            {
                return Source.Remove(place, Find.Length).Insert(place, Replace);
            }
        }

        /// <summary>
        /// Recurses until the name is free under slaveFolder. A trailing number after a space is
        /// incremented. A multi-word name without a number gets " 2". A single word gets " 0",
        /// because the count check skips both branches. Example: "My Dev" exists, so it tries "My
        /// Dev 2", then "My Dev 3".
        /// </summary>
        private static string GetFreeFolderName(string slaveFolder, string folderName)
        {
            if(SafePlcApi.Current.LibraryHandler.LibrarySystem.DirectoryExists($"{slaveFolder}\\{folderName}"))
            {
                var parts = folderName.Split(' ');
                var ending = 0;

                if (parts.Count() >= 2)
                {
                    if(int.TryParse(parts[parts.Count() - 1], out ending))
                    {
                        ++ending;
                        folderName = string.Join(" ", parts.Take(parts.Count() - 1));
                    }
                    else
                    {
                        ending = 2;
                    }
                }

                return GetFreeFolderName(slaveFolder, $"{folderName.Trim() } {ending}");
            }

            return folderName;
        }
        #endregion Public Methods

        /// <summary>
        /// The message is a localization key resolved through LocalizationMgr. The title key
        /// "IDS_Warning" is passed through as given.
        /// </summary>
        public void ShowMessage(string message)
        {
            SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(LocalizationMgr.GetStringFormat(message), "IDS_Warning",
                        MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        /// <summary>
        /// Child element added to a functional scheme when the module has speed or position. It
        /// references the IDE_TR_Profile_Axis_functional library object at a fixed relative
        /// position.
        /// </summary>
        private static XElement IdchAxisChild()
        {
            var child = new XElement("Child");
            child.SetAttributeValue("Id", "IDCH_Axis1");
            child.SetAttributeValue("LibraryObjectId", "IDE_TR_Profile_Axis_functional");
            var position = new XElement("Position");
            position.SetAttributeValue("RelativeX", "0.5");
            position.SetAttributeValue("RelativeY", "1.09");
            child.Add(position);

            return child;
        }
    }
}
