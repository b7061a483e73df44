/*
 * Reads an XML configuration file, plus any files it pulls in through Include elements, into a
 * dictionary of named ConfigurationMapping objects keyed by each Configuration element's Name
 * attribute. ParseConfigurationFile opens the root element, clears the target dictionary and walks
 * the top-level elements. StructureDefinitions elements fill one shared dictionary of named
 * layouts. Each Configuration element becomes either a flat map from dotted property paths to
 * CfgProperty2 offset, size and type records, or, when its Type is Toc, a ConfigurationMappingToc
 * built from a Head tree and optionally extended from the compiler export. Problems are appended
 * to one ref error string as CRLF-terminated lines, and failure is signalled by returning false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Security;
using System.Xml.XPath;
using System.IO;

using SafePLC.Core.Interfaces;
using SafePLC.Core.Configuration.Toc;
using SafePLC.Core.Utilities;
using SafePLC.Core.Compiler;
using SafePLC.Core.Library;

/// <summary>
/// New version of xml configuration file parser.
/// Internally represents a flat structure suitable for reading single values.
/// </summary>

namespace SafePLC.Core.Configuration
{
    static class ConfigurationParser2
    {

        /// <summary>
        /// Returns false if the file cannot be opened, if the top-level walk stops, or if no
        /// Configuration was added. The dictionary is cleared only after the file opens, so a
        /// failed open leaves the caller's earlier contents in place. error is only ever appended
        /// to here, never reset.
        /// </summary>
        public static Boolean ParseConfigurationFile(
            String fileName,
            Dictionary<String, ConfigurationMapping> configurations,
            String typeCfg,
            ref String error
        )
        {
            XElement root = null;
            if (!OpenXmlFile(fileName, ref root, ref error))
            {
                return false;
            }
            configurations.Clear();
            // Created once per call and passed through every Include level, so definitions from
            // the root file and from included files land in the same dictionary, which is then
            // handed to each TOC mapping.
            Dictionary<String, Dictionary<String, CfgProperty2>> structureDefinitions = new Dictionary<string, Dictionary<string, CfgProperty2>>();
            if (!ParseConfigurationXml(root, configurations, structureDefinitions, typeCfg, ref error))
            {
                return false;
            }
            // A file made only of StructureDefinitions or unsupported nodes can still pass the
            // walk, so an empty result is rejected here.
            if (configurations.Count == 0)
            {
                error += "No Configuration defined.\r\n";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Resolves the file through the library file system rather than the local disk, so a name
        /// is accepted only if that provider reports it as existing. On success root holds the
        /// loaded element.
        /// </summary>
        static private Boolean OpenXmlFile(String fileName, ref XElement root, ref String error)
        {
            if (String.IsNullOrEmpty(fileName))
            {
                error += "File name is empty or null.\r\n";
                return false;
            }

            var fileSystem = SafePlcApi.Current.LibraryProvider.LibrarySystem;
            if (fileSystem == null || !fileSystem.FileExists(fileName))
            {
                error += "File not found. Path: " + fileName + ".\r\n";
                return false;
            }

            // Saved so that a message written by a failed first load can be discarded before the
            // second attempt.
            String previousError = error;
            root = XmlExtension.LoadXmlWithVersionCheck((String)null, fileName, ref error, "File"); //load XML
            if (root == null)
            {
                // The first attempt's message is dropped, and only text from the second attempt
                // can remain in error. The two attempts differ only in their last argument.
                error = previousError;
                root = XmlExtension.LoadXmlWithVersionCheck((String)null, fileName, ref error, "Root");
                if (root == null)
                {
                    return false;
                }
            }
            
            return true;
        }

        /// <summary>
        /// Handles the root file and every included file with the same grammar: Include,
        /// StructureDefinitions and Configuration are the only elements recognised. Returns false
        /// only when an Include cannot be opened or parsed. Any other child just adds a message and
        /// the loop moves on.
        /// </summary>
        static private Boolean ParseConfigurationXml(
            XElement parent,
            Dictionary<String, ConfigurationMapping> configurations,
            Dictionary<String, Dictionary<String, CfgProperty2>> structureDefinitions,
            String typeCfg,
            ref String error
            )
        {
            foreach (XElement element in parent.Elements())
            {
                if (element.NodeType == XmlNodeType.Comment)
                {
                    continue;
                }

                // An Include without a File attribute is not treated as an include and falls
                // through to the unsupported-node branch. A recognised include is parsed
                // recursively into the same dictionaries, so its configurations and definitions
                // merge with those of the including file.
                if (element.Name == "Include" && element.Attribute("File") != null)
                {
                    XElement includeRoot = null;
                    if (!OpenXmlFile(element.Attribute("File").Value, ref includeRoot, ref error))
                    {
                        return false;
                    }

                    if (!ParseConfigurationXml(includeRoot, configurations, structureDefinitions, typeCfg, ref error))
                    {
                        return false;
                    }
                }
                else if (element.Name == "StructureDefinitions")
                {
                    ParseStructureDefinitions(
                        element,
                        structureDefinitions,
                        ref error);
                }
                else if (element.Name == "Configuration")
                {
                    ParseConfigurationNode(element, configurations, structureDefinitions, typeCfg, ref error);
                }
                else
                {
                    // The walk continues after this, but error is no longer empty, and
                    // AddCfgProperty2 refuses every later property while error holds any text.
                    error += "Found not supported node: " + element.Name + ".\r\n";
                }
            }
            return true;
        }

        /// <summary>
        /// Validates one Configuration element and adds exactly one mapping under its Name. Name
        /// and SaveExtension are required. Any failure returns before the Add, so a rejected
        /// configuration is never partly registered.
        /// </summary>
        static private Boolean ParseConfigurationNode(
            XElement nodeConfiguration,
            Dictionary<String, ConfigurationMapping> configurations,
            Dictionary<String, Dictionary<String, CfgProperty2>> structureDefinitions,
            String typeCfg,
            ref String error
        )
        {
            String name = null;
            if (nodeConfiguration.Attribute("Name") == null)
            {
                error += "Missing Name attribute in Configuration node.\r\n";
                return false;
            }
            name = nodeConfiguration.Attribute("Name").Value;
            // Names must be unique across the root file and all includes, so the second
            // Configuration with a given Name is rejected.
            if (configurations.ContainsKey(name))
            {
                error += "Configuration: " + name + " already defined.\r\n";
                return false;
            }
            if (nodeConfiguration.Attribute("SaveExtension") == null)
            {
                error += "Missing SaveExtension attribute in Configuration node: " + name + ".\r\n";
                return false;
            }

            // The Type comparison is exact and case-sensitive. A missing Type, or any value other
            // than Toc, selects the flat layout in the else branch.
            Boolean toc = false;
            if (nodeConfiguration.Attribute("Type") != null
                    && nodeConfiguration.Attribute("Type").Value == "Toc")
            {
                toc = true;
            }
            if (toc)
            {
                ConfigurationMappingToc cfgMapToc = new ConfigurationMappingToc(
                    null, nodeConfiguration.Attribute("SaveExtension").Value
                );
                cfgMapToc.StructureDefinitions = structureDefinitions;
                // HeaderSize is optional. An empty or unparsable value leaves HeaderSize at
                // whatever the constructor set, without adding a message.
                if (nodeConfiguration.Attribute("HeaderSize") != null)
                {
                    String mbSizeString = nodeConfiguration.Attribute("HeaderSize").Value;
                    Int32 mbSizeInt;
                    if (!String.IsNullOrEmpty(mbSizeString) &&
                        MathUtils.TryParseIntegerOrHexNumber(mbSizeString, out mbSizeInt))
                    {
                        cfgMapToc.HeaderSize = mbSizeInt;
                    }
                }
                // The Head element is looked up by the name held in TocHead.HeadStructureType, and
                // only the first such child is used.
                if (nodeConfiguration.Element(TocHead.HeadStructureType) == null)
                {
                    error += "Missing Head xml element in: " + name + ".\r\n";
                    return false;
                }
                // parentIsRoot is true here, so the Head's direct children are placed at the empty
                // path rather than under an ENTRY segment.
                if (!ParseTocNode("", nodeConfiguration.Element(TocHead.HeadStructureType), cfgMapToc, true, ref error))
                {
                    return false;
                }

                configurations.Add(name, cfgMapToc);
                // Compiler export data is merged only when the CompilationHelper singleton reports
                // itself initialized. Otherwise the mapping holds only what the XML describes.
                if (CompilationHelper.Instance().isInitialized)
                {
                    AddTocElementFromExport(cfgMapToc, CompilationHelper.Instance());
                }
            }
            else
            {
                // Every child is parsed from an empty path, so each key starts with the child
                // element's own name. The first child that fails aborts the whole configuration.
                Dictionary<String, CfgProperty2> configFormat = new Dictionary<string, CfgProperty2>();
                foreach (XElement element in nodeConfiguration.Elements())
                {
                    if (element.NodeType == XmlNodeType.Comment)
                    {
                        continue;
                    }

                    if (!ParseNode("", element, configFormat, ref error))
                    {
                        return false;
                    }
                }
                if (configFormat.Count == 0)
                {
                    error += "No Configuration parameter defined in Configuration node: " + name + ".\r\n";
                    return false;
                }
                // SaveExtension was checked near the start of the method, so it is known to be
                // present here.
                configurations.Add(name, new ConfigurationMapping(configFormat, nodeConfiguration.Attribute("SaveExtension").Value));
            }

            return true;
        }

        static private void AddTocElementFromExport(
            ConfigurationMappingToc cfgMapToc,
            CompilationHelper compilationHelper
        )
        {
            // Nothing is added when the export holds at most one struct: an export without active
            // items holds only its closing entry.
            if(compilationHelper.PMT_ExportStructs.Count <= 1)
            {
                return;
            }
            cfgMapToc.AddStructFromExport(compilationHelper.xElement);
            // Each TOC element item from the compiler is registered, and then the full list of
            // export structs is written as its DATA rows.
            foreach (TocElementItem item in compilationHelper.TocElementItems)
            {
                cfgMapToc.AddTocElement(item);

                // Restarts at 0 for every item, so each item's rows are numbered DATA[0], DATA[1],
                // and so on.
                int dataIndex = 0;
                // Orders by TocIndex ascending. Within one TocIndex, structs with a non-zero
                // EntryClassId come before those with EntryClassId 0, and each group is ordered by
                // Offset. For example, with equal TocIndex, (class 5, offset 8) sorts before
                // (class 0, offset 0), and (class 0, offset 4) before (class 0, offset 12).
                compilationHelper.PMT_ExportStructs.Sort((x, y) =>
                {
                    if (x.TocIndex!=y.TocIndex)
                    {
                        return x.TocIndex.CompareTo(y.TocIndex);
                    }
                    if (x.EntryClassId == 0)
                    {
                        if (y.EntryClassId == 0)
                        {
                            return x.Offset.CompareTo(y.Offset);
                        }
                        else
                        {
                            return 1;
                        }
                    }
                    else
                    {
                        if (y.EntryClassId == 0)
                        {
                            return -1;
                        }
                        else
                        {
                            return x.Offset.CompareTo(y.Offset);
                        }
                    }
                });

                foreach (PMT_ExportStruct pmt in compilationHelper.PMT_ExportStructs)
                {
                    // For an item with Path "HEAD", ClassId 0x12 and StructName "S", the third row
                    // becomes "HEAD.DATA[0].ENTRY[0x0012].DATA[2].S.", and the field name is
                    // appended to it. ClassId is formatted as four upper-case hex digits.
                    String path = item.Path +
                        ".DATA[0].ENTRY[0x" + item.ClassId.ToString("X4") + "]"+
                        ".DATA["+ dataIndex.ToString() + "]." +
                        item.StructName + ".";
                    cfgMapToc.SetPMTPropertyValue(path + "TocIndex", pmt.TocIndex, 0);
                    cfgMapToc.SetPMTPropertyValue(path + "EntryClassId", pmt.EntryClassId, 0);
                    cfgMapToc.SetPMTPropertyValue(path + "EntryIndex", pmt.EntryIndex, 0);
                    cfgMapToc.SetPMTPropertyValue(path + "Offset", pmt.Offset, 0);
                    cfgMapToc.SetPMTPropertyValue(path + "Encoding", pmt.Encoding, 0);
                    dataIndex++;
                }

                // Runs after the struct rows for each item, so the export values are written once
                // per item. Their paths are taken verbatim from StructPath, not built from the
                // item.
                foreach (PMT_ExportValue decl in compilationHelper.PMT_ExportValues)
                {
                    cfgMapToc.SetPMTPropertyValue(decl.StructPath, decl.Value, decl.Encoding);
                }
            }
        }

        /// <summary>
        /// Returns false without a message when parent is null. Each child that is not an Include
        /// is parsed as one named definition, and the first definition that fails stops the loop.
        /// </summary>
        static internal Boolean ParseStructureDefinitions(
            XElement parent,
            Dictionary<String, Dictionary<String, CfgProperty2>> structureDefinitions,
            ref String error
        )
        {
            if (parent == null)
            {
                return false;
            }
            foreach (XElement element in parent.Elements())
            {
                if (element.NodeType == XmlNodeType.Comment)
                {
                    continue;
                }

                // An included file's root element is treated like a StructureDefinitions element:
                // each of its children is a definition or a further Include.
                if (element.Name == "Include" && element.Attribute("File") != null)
                {
                    XElement includeRoot = null;
                    if (!OpenXmlFile(element.Attribute("File").Value, ref includeRoot, ref error))
                    {
                        return false;
                    }

                    if (!ParseStructureDefinitions(
                        includeRoot,
                        structureDefinitions,
                        ref error))
                    {
                        return false;
                    }
                    continue;
                }

                if (!ParseStructureDefinition(element, structureDefinitions, ref error))
                {
                    return false;
                }
            }
            return true;
        }

        static private Boolean ParseStructureDefinition(
            XElement node,
            Dictionary<String, Dictionary<String, CfgProperty2>> structureDefinitions,
            ref String error
        )
        {
            Dictionary<String, CfgProperty2> structDefinition = new Dictionary<String, CfgProperty2>();
            // The definition element itself is parsed from an empty path. A definition with a
            // Struct attribute yields keys such as "Motor.Speed", while one without is parsed as a
            // single leaf keyed "Motor".
            if (!ParseNode("", node, structDefinition, ref error))
            {
                return false;
            }
            // The first definition with a given local name wins. A later one with the same name is
            // still parsed and checked, but then dropped without a message.
            if (!structureDefinitions.ContainsKey(node.Name.LocalName))
            {
                structureDefinitions.Add(node.Name.LocalName, structDefinition);
            }
            return true;
        }

        /// <summary>
        /// Recursively flattens an element into configFormat. Elements carrying a Struct attribute
        /// only extend the path for their children. All other elements are leaves that need Offset,
        /// ByteSize and Type, and they become one property or an expanded array of properties.
        /// </summary>
        static private Boolean ParseNode(
            String path,
            XElement parent,
            Dictionary<String, CfgProperty2> configFormat,
            ref String error
        )
        {
            // Only the presence of the Struct attribute matters; its value is never read.
            if (parent.Attribute("Struct") != null)
            {
                //struct
                XAttribute arrayIndexAttribute = parent.Attribute("ArrayIndex");
                // -1 means "no index", so an explicit ArrayIndex of -1 behaves as if the attribute
                // were absent.
                int arrayIndex = -1;
                if (arrayIndexAttribute != null &&
                    !MathUtils.TryParseIntegerOrHexNumber(
                    arrayIndexAttribute.Value, out arrayIndex)
                    )
                {
                    arrayIndex = -1;
                    error += "Cannot parse: " + arrayIndexAttribute.Value + ".\r\n";
                    return false;
                }
                // With an empty path, an element Axis with ArrayIndex 2 gives "Axis[2]." to its
                // children, so a leaf child Speed is stored as "Axis[2].Speed". Without ArrayIndex
                // the prefix is "Axis.".
                String childPath = "" + path + parent.Name + (arrayIndex != -1 ? "[" + arrayIndex + "]." : ".");

                foreach (XElement element in parent.Elements())
                {
                    if (element.NodeType == XmlNodeType.Comment)
                    {
                        continue;
                    }

                    if (!ParseNode(childPath, element, configFormat, ref error))
                    {
                        return false;
                    }
                }

                return true;
            }

            //unit16/bool or array
            CfgProperty2 cfg = new CfgProperty2();

            XAttribute offsetAttribute = parent.Attribute("Offset");
            if (offsetAttribute != null)
            {
                String tempString = offsetAttribute.Value;
                // A trailing 'h' or 'H' marks assembler-style hex, so "1Ah" reaches the parser as
                // "0x1A".
                if (tempString.Length > 0 && (tempString[tempString.Length - 1] == 'h' || tempString[tempString.Length - 1] == 'H'))
                {
                    tempString = "0x" + tempString.Substring(0, tempString.Length - 1);
                }
                Int32 offset = 0;
                // After the suffix rewrite, the string goes to the same decimal-or-hex parser used
                // for every other numeric attribute here.
                if (MathUtils.TryParseIntegerOrHexNumber(tempString, out offset))
                {
                    cfg.Offset = offset;
                }
                else
                {
                    error += "Cannot parse: " + tempString + ".\r\n";
                    return false;
                }
            }
            else
            {
                error += "Missing Offset attribute.\r\n";
                return false;
            }

            XAttribute byteSizeAttribute = parent.Attribute("ByteSize");
            if (byteSizeAttribute != null)
            {
                Int32 byteSize = 0;
                // If ByteSize cannot be parsed, a message is added but parsing continues with Size
                // left at its default. The message then makes AddCfgProperty2 return false for
                // this property.
                if (MathUtils.TryParseIntegerOrHexNumber(byteSizeAttribute.Value, out byteSize))
                {
                    cfg.Size = byteSize;
                }
                else
                {
                    error += "Cannot parse: " + byteSizeAttribute.Value + ".\r\n";
                }
            }
            else
            {
                error += "Missing ByteSize attribute.\r\n";
                return false;
            }

            XAttribute typeAttribute = parent.Attribute("Type");
            if (typeAttribute != null)
            {
                cfg.TypeString = typeAttribute.Value;
            }
            else
            {
                error += "Missing Type attribute.\r\n";
                return false;
            }

            // A leaf with its own ArrayIndex is stored as one entry such as "Value[3]", and any
            // ArraySize on it is ignored.
            XAttribute arrayIndex1Attribute = parent.Attribute("ArrayIndex");
            int arrayIndex1 = -1;
            if (arrayIndex1Attribute != null &&
                !MathUtils.TryParseIntegerOrHexNumber(
                arrayIndex1Attribute.Value, out arrayIndex1)
                )
            {
                arrayIndex1 = -1;
                error += "Cannot parse: " + arrayIndex1Attribute.Value + ".\r\n";
                return false;
            }

            int arraySize1 = -1;
            int arraySize2 = -1;
            // ArraySize2 is read only when ArraySize is present, so a lone ArraySize2 is silently
            // ignored.
            if (parent.Attribute("ArraySize") != null)
            {
                XAttribute arraySizeAttribute = parent.Attribute("ArraySize");
                if (arraySizeAttribute != null &&
                    !MathUtils.TryParseIntegerOrHexNumber(
                        arraySizeAttribute.Value, out arraySize1))
                {
                    arraySize1 = -1;
                    error += "Cannot parse: " + arraySizeAttribute.Value + ".\r\n";
                    return false;
                }
                if (parent.Attribute("ArraySize2") != null)
                {
                    XAttribute arraySize2Attribute = parent.Attribute("ArraySize2");
                    if (arraySize2Attribute != null &&
                        !MathUtils.TryParseIntegerOrHexNumber(
                            arraySize2Attribute.Value, out arraySize2))
                    {
                        arraySize2 = -1;
                        error += "Cannot parse: " + arraySize2Attribute.Value + ".\r\n";
                        return false;
                    }
                }
            }

            String childPath1 = path + parent.Name + (arrayIndex1 != -1 ? "[" + arrayIndex1 + "]" : "");
            if (arrayIndex1 == -1)
            {
                //add array to Dictionary
                if (arraySize1 != -1)
                {
                    // Elements are laid out row-major: [i][j] sits at Offset + (i * ArraySize2 +
                    // j) * ByteSize. For example, Offset 0x10, ByteSize 2, ArraySize 2 and
                    // ArraySize2 3 put [1][0] at 0x16.
                    if (arraySize2 != -1)
                    {
                        for (int i = 0; i < arraySize1; i++)
                        {
                            for (int j = 0; j < arraySize2; j++)
                            {
                                // Each entry gets a clone because cfg is advanced afterwards, and
                                // every stored entry must keep its own Offset.
                                if (!AddCfgProperty2(configFormat, childPath1 + "[" + i + "][" + j + "]", cfg.Clone(), ref error))
                                {
                                    return false;
                                }
                                cfg.Offset = cfg.Offset + cfg.Size;
                            }
                        }
                        return true;
                    }
                    else
                    {
                        // With Offset 16, ByteSize 4 and ArraySize 3, entries [0], [1] and [2]
                        // land at 16, 20 and 24. An ArraySize of 0 or less adds nothing and still
                        // returns true.
                        for (int i = 0; i < arraySize1; i++)
                        {
                            if (!AddCfgProperty2(configFormat, childPath1 + "[" + i + "]", cfg.Clone(), ref error))
                            {
                                return false;
                            }
                            cfg.Offset = cfg.Offset + cfg.Size;
                        }
                        return true;
                    }
                }
            }
            // Reached for scalars and for leaves with an explicit ArrayIndex. The single cfg
            // object is stored directly rather than cloned.
            return AddCfgProperty2(configFormat, childPath1, cfg, ref error);
        }

        /// <summary>
        /// Checks that the declared ByteSize matches the C# size of the named type, then adds the
        /// entry under a path that must not already exist. Type names are matched exactly and
        /// case-sensitively.
        /// </summary>
        static private Boolean AddCfgProperty2(
            Dictionary<String, CfgProperty2> configFormat,
            String childPath,
            CfgProperty2 cfg,
            ref String error
        )
        {
            if (cfg.TypeString == "long" || cfg.TypeString == "LONG" || cfg.TypeString == "int")
            {
                if (cfg.Size != sizeof(Int32))
                {
                    error += ("Size not match with type. Type is " + cfg.TypeString + " size is " + cfg.Size + " but sizeof(int) is " + sizeof(Int32) + ".\r\n");
                }
            }
            else if (cfg.TypeString == "ULONG" || cfg.TypeString == "UINT32" || cfg.TypeString == "unsigned long")
            {
                if (cfg.Size != sizeof(UInt32))
                {
                    error += ("Size not match with type. Type is " + cfg.TypeString + " size is " + cfg.Size + " but sizeof(uint) is " + sizeof(UInt32) + ".\r\n");
                }
            }
            else if (cfg.TypeString == "short")
            {
                if (cfg.Size != sizeof(Int16))
                {
                    error += ("Size not match with type. Type is " + cfg.TypeString + " size is " + cfg.Size + " but sizeof(short) is " + sizeof(Int16) + ".\r\n");
                }
            }
            else if (cfg.TypeString == "unsigned short" || cfg.TypeString == "USHORT" || cfg.TypeString == "UINT16")
            {
                if (cfg.Size != sizeof(UInt16))
                {
                    error += ("Size not match with type. Type is " + cfg.TypeString + " size is " + cfg.Size + " but sizeof(ushort) is " + sizeof(UInt16) + ".\r\n");
                }
            }
            else if (cfg.TypeString == "char")
            {
                if (cfg.Size != sizeof(sbyte))
                {
                    error += ("Size not match with type. Type is " + cfg.TypeString + " size is " + cfg.Size + " but sizeof(sbyte) is " + sizeof(sbyte) + ".\r\n");
                }
            }
            else if (cfg.TypeString == "UCHAR" || cfg.TypeString == "BYTE" || cfg.TypeString == "UINT8")
            {
                if (cfg.Size != sizeof(byte))
                {
                    error += ("Size not match with type. Type is " + cfg.TypeString + " size is " + cfg.Size + " but sizeof(byte) is " + sizeof(byte) + ".\r\n");
                }
            }
            else if (cfg.TypeString == "string")
            {
                // A string may have any non-negative size, including zero.
                if (cfg.Size < 0)
                {
                    error += ("Size not match with type. Type is " + cfg.TypeString + " size is " + cfg.Size + ".\r\n");
                }
            }
            else if (cfg.TypeString == "FLOAT")
            {
                if (cfg.Size != sizeof(float))
                {
                    error += ("Size not match with type. Type is " + cfg.TypeString + " size is " + cfg.Size + " but sizeof(float) is " + sizeof(float) + ".\r\n");
                }
            }
            else if (cfg.TypeString == "BOOL")
            {
                // sizeof(bool) is 1 in C#, so a BOOL must be declared with ByteSize 1.
                if (cfg.Size != sizeof(bool))
                {
                    error += ("Size not match with type. Type is " + cfg.TypeString + " size is " + cfg.Size + " but sizeof(bool) is " + sizeof(bool) + ".\r\n");
                }
            }
            else
            {
                error += ("Unknows type found. Type string is: " + cfg.TypeString + " size is " + cfg.Size + ".\r\n");
            }

            // This tests the whole shared error string, not just this call's checks. Any message
            // already collected, even from an unrelated node or an earlier file, makes every later
            // property fail here.
            if (!String.IsNullOrEmpty(error))
            {
                return false;
            }

            // Two properties that flatten to the same path, such as a scalar "A[0]" next to an
            // array A, are rejected here.
            if (configFormat.ContainsKey(childPath))
            {
                error += ("Path already exists: " + childPath + ".\r\n"); ;
                return false;
            }
            configFormat.Add(childPath, cfg);
            return true;
        }

        /// <summary>
        /// Walks the Head tree of a TOC configuration and registers each Head and Entry with the
        /// mapping. Both kinds of element need a ClassId that fits in an unsigned 16-bit value.
        /// Head elements recurse into their children, while Entry elements are leaves.
        /// </summary>
        static private Boolean ParseTocNode(
            String path,
            XElement parentNode,
            ConfigurationMappingToc cfgMapToc,
            Boolean parentIsRoot,
            ref String error
        )
        {
            if(parentNode.Attribute("ClassId") == null)
            {
                error += "ParseTocNode: Missing ClassId attribute.\r\n";
                return false;
            }
            String classIdLocal = parentNode.Attribute("ClassId").Value;
            ushort classId;
            if(!MathUtils.TryParseIntegerOrHexNumberUshort(classIdLocal, out classId))
            {
                error += "ParseTocNode: Cannot parse: " + classIdLocal+"\r\n";
                return false;
            }

            if (parentNode.Name == TocHead.HeadStructureType)
            {
                // A Head is always registered with a count of 1, at the path of its parent.
                cfgMapToc.AddTocElement(path, TocHead.HeadStructureType, classId, 1);
                String newPath = "";
                // The root Head passes the empty path to its children. A nested Head with ClassId
                // 0x20 passes "ENTRY[0x0020]", and a Head with ClassId 0x30 inside that one passes
                // "ENTRY[0x0020].ENTRY[0x0030]".
                if (!parentIsRoot)
                {
                    newPath = "ENTRY[0x" + classId.ToString("X4") + "]";
                }
                if (!String.IsNullOrEmpty(path))
                {
                    newPath = path + "." + newPath;
                }
                foreach (XElement element in parentNode.Elements())
                {
                    if (element.NodeType == XmlNodeType.Comment)
                    {
                        continue;
                    }
                    if (!ParseTocNode(newPath, element, cfgMapToc, false, ref error))
                    {
                        return false;
                    }
                }
            }
            else if (parentNode.Name == "Entry") //Entry
            {
                if (parentNode.Attribute("Type") == null)
                {
                    error += "ParseTocNode: Missing Type attribute in Entry with ClassId: " + classId + "\r\n";
                    return false;
                }
                String type = parentNode.Attribute("Type").Value;
                // Count is optional and defaults to 1. When present it must parse as an unsigned
                // 16-bit value.
                ushort count = 1;
                if (parentNode.Attribute("Count")!=null)
                {
                    if(!MathUtils.TryParseIntegerOrHexNumberUshort(parentNode.Attribute("Count").Value, out count))
                    {
                        error += "ParseTocNode: Cannot parse count from string: " + parentNode.Attribute("Count").Value + " for Entry with ClassId: " + classId + "\r\n";
                        return false;
                    }
                }

                cfgMapToc.AddTocElement(path, type, classId, count);
            }
            else
            {
                // Only Head and Entry elements are allowed in the TOC tree. Any other element
                // fails the whole configuration.
                error += "Unknow xml element: " + parentNode.Name + "\r\n";
                return false;
            }
            return true;
        }
    }
}
