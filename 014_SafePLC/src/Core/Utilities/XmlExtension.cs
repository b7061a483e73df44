using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using SafePLC.Common.Logger.Interfaces;
using SafePLC.MVVM.Model;

namespace SafePLC.Core.Utilities
{
    /// <summary>
    /// Loading of the library's and the tool's XML files and reporting of their errors. A loaded
    /// root carries its file path in the attribute FilePathForXmlLine and line information, so
    /// errors found later (XElementExtension.GetLocationInfo) name file and line. The version check
    /// refuses files whose root Version attribute is newer than the running program.
    /// </summary>
    internal static partial class XmlExtension
    {
        private const string FilePathAttribute = "FilePathForXmlLine";
        private const string VersionAttribute = "Version";

        /// <summary>
        /// Root element of the file relPath: read from the loaded library when rootPath is null,
        /// from inside the zip when rootPath is a zipped library, else from rootPath combined with
        /// relPath (an absolute relPath stands alone). When
        /// rootName is given, the root must have that name. Null, with the reason added to error,
        /// when the file is missing, not XML, has another root or a newer version.
        /// </summary>
        public static XElement LoadXmlWithVersionCheck(string rootPath, string relPath, ref string error, string rootName = null)
        {
            Stream stream = OpenStream(rootPath, relPath, ref error);
            if (stream == null)
                return null;

            XDocument document;
            try
            {
                using (stream)
                {
                    document = XDocument.Load(stream, LoadOptions.SetLineInfo);
                }
            }
            catch (XmlException ex)
            {
                AddError(ref error, LocalizationMgr.GetStringFormat("IDS_Error_Parsing_XML_File_Failed", relPath) + ex.Message, relPath);
                return null;
            }

            XElement root = document.Root;
            if (!CheckRoot(root.Name.LocalName, (string)root.Attribute(VersionAttribute), rootName, relPath, ref error))
                return null;

            root.SetAttributeValue(FilePathAttribute, relPath);
            return root;
        }

        /// <summary>
        /// The same load for a file given by a path inside the library or an absolute path, with
        /// the expected root name in readAttribute; what goes wrong is also written to the logger
        /// when there is one. (Its callers name every argument; error comes first so that calls of the
        /// other form with a null first argument stay unambiguous.)
        /// </summary>
        public static XElement LoadXmlWithVersionCheck(ref string error, ILogger logger, string filePathR, string readAttribute = null)
        {
            string loadError = string.Empty;
            XElement root = LoadXmlWithVersionCheck(Path.IsPathRooted(filePathR) ? string.Empty : null, filePathR, ref loadError, readAttribute);
            if (loadError.Length > 0)
            {
                if (logger != null)
                    logger.LogError(loadError);
                if (error != null)
                    error += loadError;
            }
            return root;
        }

        /// <summary>
        /// The same file and checks as LoadXmlWithVersionCheck, as an XmlDocument for callers that
        /// edit and save the file (so no path attribute is added).
        /// </summary>
        public static XmlDocument LoadXmlDocumentWithVersionCheck(string rootPath, string relPath, ref string error, string rootName = null)
        {
            Stream stream = OpenStream(rootPath, relPath, ref error);
            if (stream == null)
                return null;

            XmlDocument document = new XmlDocument();
            try
            {
                using (stream)
                {
                    document.Load(stream);
                }
            }
            catch (XmlException ex)
            {
                AddError(ref error, LocalizationMgr.GetStringFormat("IDS_Error_Parsing_XML_File_Failed", relPath) + ex.Message, relPath);
                return null;
            }

            XmlElement root = document.DocumentElement;
            string version = root.HasAttribute(VersionAttribute) ? root.GetAttribute(VersionAttribute) : null;
            return CheckRoot(root.LocalName, version, rootName, relPath, ref error) ? document : null;
        }

        /// <summary>
        /// Appends a message to error, prefixed with "file(line): " when a file is known (given or
        /// from the node's document) and a line (given or the node's). Nothing is collected when
        /// error is null.
        /// </summary>
        public static void AddError(ref string error, string message, string fileName = null, bool newLine = true, XElement node = null, int lineNumber = -1)
        {
            if (error == null)
                return;

            if (node != null)
            {
                if (fileName == null && node.Document != null && node.Document.Root != null)
                    fileName = (string)node.Document.Root.Attribute(FilePathAttribute);
                if (((IXmlLineInfo)node).HasLineInfo())
                    lineNumber = ((IXmlLineInfo)node).LineNumber;
            }

            string location = string.IsNullOrEmpty(fileName) ? string.Empty
                : lineNumber > 0 ? string.Format("{0}({1}): ", fileName, lineNumber) : fileName + ": ";
            error += location + message + (newLine ? Environment.NewLine : string.Empty);
        }

        /// <summary>
        /// The device groups of the library structure: each DeviceGroup element with its Id,
        /// DisplayName (the Id when missing) and DongleNotRequired flag (false when missing). A
        /// group without Id is reported and left out.
        /// </summary>
        public static List<DeviceGroup> ParseDeviceGroupDefinitons(XElement definitions, ref string error, string relPath)
        {
            List<DeviceGroup> groups = new List<DeviceGroup>();
            foreach (XElement groupNode in definitions.Elements("DeviceGroup"))
            {
                string id = (string)groupNode.Attribute("Id");
                if (string.IsNullOrEmpty(id))
                {
                    AddError(ref error, LocalizationMgr.GetStringFormat("IDS_Error_Xml_Missing_Attribute", "Id", groupNode.Name.LocalName), relPath, true, groupNode);
                    continue;
                }

                XAttribute dongleNotRequired = groupNode.Attribute("DongleNotRequired");
                groups.Add(new DeviceGroup
                {
                    Id = id,
                    DisplayName = (string)groupNode.Attribute("DisplayName") ?? id,
                    DongleNotRequired = dongleNotRequired != null && Utils.StringToBool(dongleNotRequired.Value) == true
                });
            }
            return groups;
        }

        /// <summary>
        /// Adds the encoder combinations of one EncoderCombinations element to the device:
        /// Axis (1 when missing) and the PropertyValueIsTrue_Id / PropertyValueIsFalse_Id
        /// conditions of the element apply to each Combination (Id, moduleIdent, revision), whose
        /// Connection children give (Encoder, EncoderConnector, DeviceConnector) and Property
        /// children (Id, Value). A combination whose Id the device already has is kept as it is,
        /// so parsing a device file again only adds the new ones; one without Id or a connection
        /// missing an attribute is reported and left out. False when anything was reported.
        /// </summary>
        public static bool ParseEncoderCombinations(this XElement encoderCombinations, LibraryLogicalDevice device, ILogger logger, string relPath, ref string error)
        {
            bool ok = true;
            if (device == null)
            {
                Report(ref error, logger, LocalizationMgr.GetStringFormat("IDS_Error_Xml_Missing_Element", "LogicalDevice", encoderCombinations.Name.LocalName), relPath, encoderCombinations);
                return false;
            }

            int axisNumber;
            string axisText = (string)encoderCombinations.Attribute("Axis");
            if (string.IsNullOrEmpty(axisText))
                axisNumber = 1;
            else if (!int.TryParse(axisText, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out axisNumber))
            {
                Report(ref error, logger, LocalizationMgr.GetStringFormat("IDS_Error_Xml_Cannot_Parse_Value", axisText, "Axis"), relPath, encoderCombinations);
                return false;
            }

            string valueIsTrueId = NullIfEmpty((string)encoderCombinations.Attribute("PropertyValueIsTrue_Id"));
            string valueIsFalseId = NullIfEmpty((string)encoderCombinations.Attribute("PropertyValueIsFalse_Id"));

            foreach (XElement combination in encoderCombinations.Elements("Combination"))
            {
                string id = (string)combination.Attribute("Id");
                if (string.IsNullOrEmpty(id))
                {
                    Report(ref error, logger, LocalizationMgr.GetStringFormat("IDS_Error_Xml_Missing_Attribute", "Id", combination.Name.LocalName), relPath, combination);
                    ok = false;
                    continue;
                }
                if (device.EncoderCombinations.Exists(existing => existing.Id == id))
                    continue;

                List<Tuple<string, string, string>> connections = new List<Tuple<string, string, string>>();
                bool connectionsOk = true;
                foreach (XElement connection in combination.Elements("Connection"))
                {
                    string encoder = (string)connection.Attribute("Encoder");
                    string encoderConnector = (string)connection.Attribute("EncoderConnector");
                    string deviceConnector = (string)connection.Attribute("DeviceConnector");
                    string missing = string.IsNullOrEmpty(encoder) ? "Encoder"
                        : string.IsNullOrEmpty(encoderConnector) ? "EncoderConnector"
                        : string.IsNullOrEmpty(deviceConnector) ? "DeviceConnector" : null;
                    if (missing != null)
                    {
                        Report(ref error, logger, LocalizationMgr.GetStringFormat("IDS_Error_Xml_Missing_Attribute", missing, connection.Name.LocalName), relPath, connection);
                        connectionsOk = false;
                        continue;
                    }
                    connections.Add(Tuple.Create(encoder, encoderConnector, deviceConnector));
                }
                if (!connectionsOk)
                {
                    ok = false;
                    continue;
                }

                List<Tuple<string, string>> properties = new List<Tuple<string, string>>();
                foreach (XElement property in combination.Elements("Property"))
                {
                    string propertyId = (string)property.Attribute("Id");
                    if (string.IsNullOrEmpty(propertyId))
                    {
                        Report(ref error, logger, LocalizationMgr.GetStringFormat("IDS_Error_Xml_Missing_Attribute", "Id", property.Name.LocalName), relPath, property);
                        ok = false;
                        continue;
                    }
                    properties.Add(Tuple.Create(propertyId, (string)property.Attribute("Value") ?? string.Empty));
                }

                device.AddEncoderCombination(new LibraryEncoderCombination(axisNumber, id, connections, properties,
                    valueIsTrueId, valueIsFalseId, (string)combination.Attribute("moduleIdent"), (string)combination.Attribute("revision")));
            }
            return ok;
        }

        /// <summary>
        /// Loads the file an Include node names in its File attribute (a path in the library, or
        /// under rootPath when one is given) and returns the root element of that file; null, with
        /// the reason added to error, when the attribute is missing or the file cannot be loaded.
        /// relPath is the file holding the Include node, named in the message.
        /// </summary>
        public static XElement TryParseIncludeNode(XElement includeNode, string rootPath, string relPath, ref string error)
        {
            string file = (string)includeNode.Attribute("File");
            if (string.IsNullOrEmpty(file))
            {
                AddError(ref error, LocalizationMgr.GetStringFormat("IDS_Error_Xml_Missing_Attribute", "File", includeNode.Name.LocalName), string.IsNullOrEmpty(relPath) ? null : relPath, true, includeNode);
                return null;
            }
            return LoadXmlWithVersionCheck(string.IsNullOrEmpty(rootPath) ? null : rootPath, file, ref error);
        }

        private static string NullIfEmpty(string text)
        {
            return string.IsNullOrEmpty(text) ? null : text;
        }

        /// <summary>
        /// Collects the message in error (as AddError) and hands it to the logger when there is one.
        /// </summary>
        private static void Report(ref string error, ILogger logger, string message, string relPath, XElement node)
        {
            AddError(ref error, message, relPath, true, node);
            if (logger != null)
                logger.LogError(message);
        }

        private static Stream OpenStream(string rootPath, string relPath, ref string error)
        {
            if (rootPath != null)
                return LibraryZipSystem.IsZipFile(rootPath) ? LibraryZipSystem.GetStream(rootPath, relPath, ref error)
                    : LibraryFileSystem.GetStream(rootPath, relPath, ref error);

            var libraryProvider = SafePlcApi.Current.LibraryProvider;
            if (libraryProvider == null || libraryProvider.LibrarySystem == null)
            {
                AddError(ref error, LocalizationMgr.GetString("IDS_File_System_Library_Not_Found", false) + " " + relPath);
                return null;
            }
            return libraryProvider.LibrarySystem.GetStream(relPath, ref error);
        }

        private static bool CheckRoot(string actualRootName, string version, string rootName, string relPath, ref string error)
        {
            if (rootName != null && actualRootName != rootName)
            {
                AddError(ref error, LocalizationMgr.GetStringFormat("IDS_Error_Xml_Missing_Element", rootName, actualRootName), relPath);
                return false;
            }

            Version fileVersion;
            if (version != null && Version.TryParse(version, out fileVersion) && fileVersion > AppInfo.AppVersion)
            {
                AddError(ref error, LocalizationMgr.GetStringFormat("IDS_Error_Xml_Newer_Version", version, AppInfo.AppVersion), relPath);
                return false;
            }
            return true;
        }
    }
}
