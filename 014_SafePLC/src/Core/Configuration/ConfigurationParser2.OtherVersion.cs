using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using SafePLC.Core.Configuration.Toc;
using SafePLC.Core.Interfaces;
using SafePLC.Core.Utilities;

namespace SafePLC.Core.Configuration
{
    /// <summary>
    /// Turns layout XML into ConfigurationMapping objects keyed by configuration name. Every step
    /// appends messages to a shared error string and returns false to stop the parse.
    /// </summary>
    internal static class ConfigurationParser2
    {
        /// <summary>
        /// Fills configurations from the file and its includes and appends readable messages to
        /// error. False means failure, but a true result can still come with messages.
        /// </summary>
        public static bool ParseConfigurationFile(string fileName, Dictionary<string, ConfigurationMapping> configurations, ref string error)
        {
            var root = (XmlElement) null;

            if (!OpenXmlFile(fileName, ref root, ref error))
            {
                return false;
            }

            // The dictionary is cleared only once the file has opened, so an open failure leaves
            // earlier content in place. A later parse failure leaves it partly filled.
            configurations.Clear();

            var structureDefinitions = new Dictionary<string, Dictionary<string, CfgProperty2>>();

            if (!ParseConfigurationXml(root, configurations, structureDefinitions, ref error))
            {
                return false;
            }
            
            if (configurations.Count == 0)
            {
                error += "No Configuration defined.\r\n";
                return false;
            }


            return true;
        }

        /// <summary>
        /// Tries a "File" root element first and falls back to "Root", so either top-level name is
        /// accepted.
        /// </summary>
        private static bool OpenXmlFile(string fileName, ref XmlElement root, ref string error)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                error += "File name is empty or null.\r\n";
                return false;
            }
            
            // Check that file exists.

            var librarySystem = SafePlcApi.Current.LibraryProvider.LibrarySystem;

            // A missing library system is reported the same way as a missing file.
            if (librarySystem == null || !librarySystem.FileExists(fileName))
            {
                error += "File not found. Path: " + fileName + ".\r\n";
                return false;
            }

            // Open Configuration file and load configuration parameters.

            root = XmlExtension.LoadXmlWithVersionCheck(null, fileName, ref error, "File");

            if (root == null)
            {
                // Clearing here discards the failure from the "File" attempt, and also every
                // message gathered earlier in the same parse, because include files are opened
                // with the caller's error string.
                error = "";
                root = XmlExtension.LoadXmlWithVersionCheck(null, fileName, ref error, "Root");

                if (root == null)
                {
                    return false;
                }
            }
            
            return true;
        }


        private static bool ParseConfigurationXml(XmlNode parent, Dictionary<string, ConfigurationMapping> configurations, Dictionary<string, Dictionary<string, CfgProperty2>> structureDefinitions, ref string error)
        {
            foreach (XmlNode node in parent.ChildNodes)
            {
                if (node is XmlComment)
                {
                    continue;
                }
                
                // Check if Include node.

                if (node.Name == "Include" && node.Attributes?["File"] != null)
                {
                    var root = (XmlElement) null;

                    if (!OpenXmlFile(node.Attributes["File"].Value, ref root, ref error))
                    {
                        return false;
                    }

                    if (!ParseConfigurationXml(root, configurations, structureDefinitions, ref error))
                    {
                        return false;
                    }

                    continue;
                }

                // Parse StructureDefinition nodes.

                if (node.Name == "StructureDefinitions")
                {
                    if (!ParseStructureDefinitions(node, structureDefinitions, ref error))
                    {
                        return false;
                    }

                    continue;
                }

                // Parse Configuration nodes.

                if (node.Name == "Configuration")
                {
                    if (!ParseConfigurationNode(node, configurations, structureDefinitions, ref error))
                    {
                        return false;
                    }
                    
                    continue;
                }

                // An unsupported node does not stop parsing. The message makes any later property
                // addition fail, but if nothing follows, the parse can still return true with this
                // text in error.
                error += "Found not supported node: " + node.Name + ".\r\n";
            }

            return true;
        }

        private static bool ParseConfigurationNode(XmlNode nodeConfiguration, Dictionary<string, ConfigurationMapping> configurations, Dictionary<string, Dictionary<string, CfgProperty2>> structureDefinitions, ref string error)
        {
            string cfgName = null;

            if (nodeConfiguration.Attributes["Name"] == null)
            {
                error += "Missing Name attribute in Configuration node.\r\n";
                return false;
            }
            else
            {
                cfgName = nodeConfiguration.Attributes["Name"].InnerText;

                // Names are unique across the main file and all included files, because they share
                // one dictionary.
                if (configurations.ContainsKey(cfgName))
                {
                    error += "Configuration: " + cfgName + " already defined.\r\n";
                    return false;
                }
            }

            if (nodeConfiguration.Attributes["SaveExtension"] == null)
            {
                error += "Missing SaveExtension attribute in Configuration node: " + cfgName + ".\r\n";
                return false;
            }

            // Parse confiugration element.

            bool isTocFormat = false;

            // Only the exact, case-sensitive value "Toc" selects the table-of-contents format; any
            // other value or no Type gives a flat mapping.
            if (nodeConfiguration.Attributes["Type"] != null && nodeConfiguration.Attributes["Type"].InnerText == "Toc")
            {
                isTocFormat = true;
            }

            if (isTocFormat)
            {
                var cfgMapToc = new ConfigurationMappingToc(null, nodeConfiguration.Attributes["SaveExtension"].InnerText);

                // The TOC mapping holds the same dictionary object, so structures parsed after
                // this node or in later includes are visible to it. Non-TOC configurations do not
                // use structure definitions.
                cfgMapToc.StructureDefinitions = structureDefinitions;

                if (nodeConfiguration.Attributes["HeaderSize"] != null)
                {
                    var size = nodeConfiguration.Attributes["HeaderSize"].InnerText;

                    int sizeInt;

                    // A missing, empty or unparsable HeaderSize is skipped without a message,
                    // leaving the mapping's default.
                    if (!string.IsNullOrEmpty(size) && MathUtils.TryParseIntegerOrHexNumber(size, out sizeInt))
                    {
                        cfgMapToc.HeaderSize = sizeInt;
                    }
                }

                // The Head child is required and is the only child read here; other children of a
                // TOC configuration are ignored.
                if (nodeConfiguration[TocHead.HeadStructureType] == null)
                {
                    error += "Missing Head xml element in: " + cfgName + ".\r\n";
                    return false;
                }

                if (!ParseTocNode("", nodeConfiguration[TocHead.HeadStructureType], cfgMapToc, true, ref error))
                {
                    return false;
                }

                configurations.Add(cfgName, cfgMapToc);
            }
            else
            {
                var configFormat = new Dictionary<string, CfgProperty2>();

                foreach (XmlNode node in nodeConfiguration.ChildNodes)
                {
                    if (node is XmlComment)
                    {
                        continue;
                    }

                    if (!ParseNode("", node, configFormat, ref error))
                    {
                        return false;
                    }
                }

                // A configuration that yields no properties, for example one containing only
                // comments, is rejected.
                if (configFormat.Count == 0)
                {
                    error += "No Configuration parameter defined in Configuration node: " + cfgName + ".\r\n";
                    return false;
                }

                configurations.Add(cfgName, new ConfigurationMapping(configFormat, nodeConfiguration.Attributes["SaveExtension"].InnerText));
            }

            return true;
        }

        private static bool ParseStructureDefinitions(XmlNode parent, Dictionary<string, Dictionary<string, CfgProperty2>> structureDefinitions, ref string error)
        {
            foreach (XmlNode node in parent.ChildNodes)
            {
                if (node is XmlComment)
                {
                    continue;
                }

                // Check if Include node.

                if (node.Name == "Include" && node.Attributes?["File"] != null)
                {
                    var root = (XmlElement) null;

                    if (!OpenXmlFile(node.Attributes["File"].Value, ref root, ref error))
                    {
                        return false;
                    }

                    // Only the included file's top-level children are read, and each must be an
                    // Include or a structure definition.
                    if (!ParseStructureDefinitions(root, structureDefinitions, ref error))
                    {
                        return false;
                    }

                    continue;
                }

                if (!ParseStructureDefinition(node, structureDefinitions, ref error))
                {
                    return false;
                }
            }

            return true;
        }

        private static bool ParseStructureDefinition(XmlNode node, Dictionary<string, Dictionary<string, CfgProperty2>> structureDefinitions, ref string error)
        {
            var structure = new Dictionary<string, CfgProperty2>();

            // The definition node's own name becomes the key prefix. A Struct node gives keys such
            // as "Name.Field", while a leaf node gives a single entry keyed by its name.
            if (!ParseNode("", node, structure, ref error))
            {
                return false;
            }

            // A repeated name is reported through error; names share one dictionary across all
            // includes.
            if (structureDefinitions.ContainsKey(node.Name))
            {
                error += "Structure definition: " + node.Name + " already defined.\r\n";
                return false;
            }

            structureDefinitions.Add(node.Name, structure);

            return true;
        }

        private static bool ParseNode(string path, XmlNode parent, Dictionary<string, CfgProperty2> configFormat, ref string error)
        {
            if (parent.Attributes["Struct"] != null)
            {
                var arrayIndexAttribute = parent.Attributes["ArrayIndex"];
                var arrayIndex = -1;

                if (arrayIndexAttribute != null && !MathUtils.TryParseIntegerOrHexNumber(arrayIndexAttribute.InnerText, out arrayIndex))
                {
                    arrayIndex = -1;
                    error += "Cannot parse: " + arrayIndexAttribute.InnerText + ".\r\n";
                    return false;
                }
                
                // A struct node contributes only a name prefix, and its children's offsets are
                // kept as written. For example, "Axis" with ArrayIndex 2 and a child "Speed"
                // yields the key "Axis[2].Speed".
                var childrenPath = path + parent.Name;

                if (arrayIndex != -1)
                {
                    childrenPath += "[" + arrayIndex + "].";
                }
                else
                {
                    childrenPath += ".";
                }

                // Parse children.

                foreach (XmlNode childNode in parent.ChildNodes)
                {
                    if (childNode is XmlComment)
                    {
                        continue;
                    }

                    if (!ParseNode(childrenPath, childNode, configFormat, ref error))
                    {
                        return false;
                    }
                }
            }
            else
            {
                var cfg = new CfgProperty2();

                // Offset.

                var offsetAttribute = parent.Attributes["Offset"];

                if (offsetAttribute != null)
                {
                    var val = offsetAttribute.InnerText;
                    var isHex = false;

                    if (val.Length > 0)
                    {
                        // Strip a trailing h or H used to mark a hexadecimal number.

                        if ((val[val.Length - 1] == 'h' || val[val.Length - 1] == 'H'))
                        {
                            val = val.Substring(0, val.Length - 1);
                            isHex = true;
                        }
                    }

                    var parse = 0;

                    if (isHex
                        ? (int.TryParse(val, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out parse) || MathUtils.TryParseIntegerOrHexNumber(val, out parse))
                        : MathUtils.TryParseIntegerOrHexNumber(val, out parse))
                    {
                        cfg.Offset = parse;
                    }
                    else
                    {
                        error += "Cannot parse: " + val + ".\r\n";
                        return false;
                    }
                }
                else
                {
                    error += "Missing Offset attribute.\r\n";
                    return false;
                }

                // ByteSize.

                var byteSizeAttribute = parent.Attributes["ByteSize"];

                if (byteSizeAttribute != null)
                {
                    var parse = 0;

                    if (MathUtils.TryParseIntegerOrHexNumber(byteSizeAttribute.InnerText, out parse))
                    {
                        cfg.Size = parse;
                    }
                    else
                    {
                        // Parsing continues with Size left at 0; the message makes the next
                        // AddCfgProperty2 call return false.
                        error += "Cannot parse: " + byteSizeAttribute.InnerText + ".\r\n";
                    }
                }
                else
                {
                    error += "Missing ByteSize attribute.\r\n";
                    return false;
                }

                // Type.

                var typeAttribute = parent.Attributes["Type"];

                if (typeAttribute != null)
                {
                    cfg.TypeString = typeAttribute.InnerText;
                }
                else
                {
                    error += "Missing Type attribute.\r\n";
                    return false;
                }

                // Array index.

                var arrayIndexAttribute = parent.Attributes["ArrayIndex"];
                var arrayIndex = -1;

                if (arrayIndexAttribute != null && !MathUtils.TryParseIntegerOrHexNumber(arrayIndexAttribute.InnerText, out arrayIndex))
                {
                    arrayIndex = -1;
                    error += "Cannot parse: " + arrayIndexAttribute.InnerText + ".\r\n";
                    return false;
                }

                // Array size.

                var arraySize = -1;
                var arraySize2 = -1;
                
                if (parent.Attributes["ArraySize"] != null)
                {
                    var arraySizeAttribute = parent.Attributes["ArraySize"];

                    if (arraySizeAttribute != null && !MathUtils.TryParseIntegerOrHexNumber(arraySizeAttribute.InnerText, out arraySize))
                    {
                        arraySize = -1;
                        error += "Cannot parse: " + arraySizeAttribute.InnerText + ".\r\n";
                        return false;
                    }

                    // ArraySize2 is only read when ArraySize is present; on its own it is ignored.
                    if (parent.Attributes["ArraySize2"] != null)
                    {
                        var arraySize2Attribute = parent.Attributes["ArraySize2"];

                        if (arraySize2Attribute != null && !MathUtils.TryParseIntegerOrHexNumber(arraySize2Attribute.InnerText, out arraySize2))
                        {
                            arraySize2 = -1;
                            error += "Cannot parse: " + arraySize2Attribute.InnerText + ".\r\n";
                            return false;
                        }
                    }
                }

                // Add Parameter.

                var childPath = path + parent.Name;

                // ArrayIndex takes precedence, so ArraySize and ArraySize2 are ignored for an
                // indexed element. A literal -1 in either attribute counts as absent.
                if (arrayIndex != -1)
                {
                    childPath += "[" + arrayIndex + "]";

                    if (!AddCfgProperty2(configFormat, childPath, cfg, ref error))
                    {
                        return false;
                    }
                }
                else if (arraySize != -1)
                {
                    if (arraySize2 != -1)
                    {
                        // Two dimentional array.

                        for (var i = 0; i < arraySize; i++)
                        {
                            for (var j = 0; j < arraySize2; j++)
                            {
                                // Each element gets its own clone because cfg keeps being mutated.
                                // Elements are laid out row by row: with Offset 0, ByteSize 2,
                                // ArraySize 2 and ArraySize2 3, [0][1] is at 2 and [1][0] is at 6.
                                if (!AddCfgProperty2(configFormat, childPath + "[" + i + "][" + j + "]", cfg.Clone(), ref error))
                                {
                                    return false;
                                }

                                cfg.Offset += cfg.Size;
                            }
                        }
                    }
                    else
                    {
                        // Array.

                        for (var i = 0; i < arraySize; i++)
                        {
                            // With Offset 16, ByteSize 4 and ArraySize 3, the entries are [0] at
                            // 16, [1] at 20 and [2] at 24. An ArraySize of 0 or a negative one
                            // other than -1 adds nothing.
                            if (!AddCfgProperty2(configFormat, childPath + "[" + i + "]", cfg.Clone(), ref error))
                            {
                                return false;
                            }

                            cfg.Offset += cfg.Size;
                        }
                    }
                }
                else
                {
                    if (!AddCfgProperty2(configFormat, childPath, cfg, ref error))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        private static bool AddCfgProperty2(Dictionary<string, CfgProperty2> configFormat, string childPath, CfgProperty2 cfg, ref string error)
        {
            // Check that type and sizes are compatible.

            if (cfg.TypeString == "long" || cfg.TypeString == "LONG" || cfg.TypeString == "int")
            {
                if (cfg.Size != 4)
                {
                    error += "Size not match with type. Type is " + cfg.TypeString + " size is " + cfg.Size + " but sizeof(int) is " + 4 + ".\r\n";
                }
            }
            else if (cfg.TypeString == "ULONG" || cfg.TypeString == "UINT32" || cfg.TypeString == "unsigned long")
            {
                if (cfg.Size != 4)
                {
                    error += "Size not match with type. Type is " + cfg.TypeString + " size is " + cfg.Size + " but sizeof(uint) is " + 4 + ".\r\n";
                }
            }
            else if (cfg.TypeString == "short")
            {
                if (cfg.Size != 2)
                {
                    error += "Size not match with type. Type is " + cfg.TypeString + " size is " + cfg.Size + " but sizeof(short) is " + 2 + ".\r\n";
                }
            }
            else if (cfg.TypeString == "unsigned short" || cfg.TypeString == "USHORT" || cfg.TypeString == "UINT16")
            {
                if (cfg.Size != 2)
                {
                    error += "Size not match with type. Type is " + cfg.TypeString + " size is " + cfg.Size + " but sizeof(ushort) is " + 2 + ".\r\n";
                }
            }
            else if (cfg.TypeString == "char")
            {
                if (cfg.Size != 1)
                {
                    error += "Size not match with type. Type is " + cfg.TypeString + " size is " + cfg.Size + " but sizeof(sbyte) is " + 1 + ".\r\n";
                }
            }
            else if (cfg.TypeString == "UCHAR" || cfg.TypeString == "BYTE" || cfg.TypeString == "UINT8")
            {
                if (cfg.Size != 1)
                {
                    error += "Size not match with type. Type is " + cfg.TypeString + " size is " + cfg.Size + " but sizeof(byte) is " + 1 + ".\r\n";
                }
            }
            else if (cfg.TypeString == "string")
            {
                // A string only needs a non-negative size; any length, including 0, is accepted.
                if (cfg.Size < 0)
                {
                    error += "Size not match with type. Type is " + cfg.TypeString + " size is " + cfg.Size + ".\r\n";
                }
            }
            else if (cfg.TypeString == "FLOAT")
            {
                if (cfg.Size != 4)
                {
                    error += "Size not match with type. Type is " + cfg.TypeString + " size is " + cfg.Size + " but sizeof(float) is " + 4 + ".\r\n";
                }
            }
            else if (cfg.TypeString == "BOOL")
            {
                if (cfg.Size != 1)
                {
                    error += "Size not match with type. Type is " + cfg.TypeString + " size is " + cfg.Size + " but sizeof(bool) is " + 1 + ".\r\n";
                }
            }
            else
            {
                error += "Unknows type found. Type string is: " + cfg.TypeString + " size is " + cfg.Size + ".\r\n";
            }

            // This tests the whole accumulated error string, not only messages from this call, so
            // any earlier message fails every later property: an unparsable ByteSize, an
            // unsupported node or a failed check in a previous call.
            if (!string.IsNullOrEmpty(error))
            {
                return false;
            }

            // Add to list.

            if (configFormat.ContainsKey(childPath))
            {
                error += "Path already exists: " + childPath + ".\r\n";
                return false;
            }

            configFormat.Add(childPath, cfg);

            return true;
        }

        private static bool ParseTocNode(string path, XmlNode parentNode, ConfigurationMappingToc cfgMapToc, bool parentIsRoot, ref string error)
        {
            if (parentNode.Attributes["ClassId"] == null)
            {
                error += "ParseTocNode: Missing ClassId attribute.\r\n";
                return false;
            }
            
            var classIdText = parentNode.Attributes["ClassId"].InnerText;

            ushort classId;

            if (!MathUtils.TryParseIntegerOrHexNumberUshort(classIdText, out classId))
            {
                error += "ParseTocNode: Cannot parse: " + classIdText + "\r\n";
                return false;
            }

            if (parentNode.Name == TocHead.HeadStructureType)
            {
                // The Head is registered under its parent's path with a count of 1, before its
                // children get the extended path.
                cfgMapToc.AddTocElement(path, TocHead.HeadStructureType, classId, 1);

                var newPath = "";

                // The root Head adds no path segment. A nested Head adds "ENTRY[0x" plus the
                // four-digit hex class id, e.g. ClassId 0x12 then 0x34 gives
                // "ENTRY[0x0012].ENTRY[0x0034]".
                if (!parentIsRoot)
                {
                    newPath = "ENTRY[0x" + classId.ToString("X4") + "]";
                }
                
                if (!string.IsNullOrEmpty(path))
                {
                    newPath = path + "." + newPath;
                }

                foreach (XmlNode childNode in parentNode.ChildNodes)
                {
                    if (childNode is XmlComment)
                    {
                        continue;
                    }

                    if (!ParseTocNode(newPath, childNode, cfgMapToc, false, ref error))
                    {
                        return false;
                    }
                }
            }
            else if (parentNode.Name == "Entry")
            {
                if (parentNode.Attributes["Type"] == null)
                {
                    error += "ParseTocNode: Missing Type attribute in Entry with ClassId: " + classId + "\r\n";
                    return false;
                }

                var classType = parentNode.Attributes["Type"].InnerText;

                // Count defaults to 1 and must fit in a ushort.
                ushort count = 1;
            
                if (parentNode.Attributes["Count"] != null)
                {
                    if (!MathUtils.TryParseIntegerOrHexNumberUshort(parentNode.Attributes["Count"].InnerText, out count))
                    {
                        error += "ParseTocNode: Cannot parse count from string: " + parentNode.Attributes["Count"].InnerText + " for Entry with ClassId: " + classId + "\r\n";
                        return false;
                    }
                }
                
                cfgMapToc.AddTocElement(path, classType, classId, count);
            }
            else
            {
                error += "Unknow xml element: " + parentNode.Name + "\r\n";
                return false;
            }

            return true;
        }
    }
}
