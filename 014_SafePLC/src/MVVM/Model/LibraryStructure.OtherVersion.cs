/*
 * Turns a Structure XML element into a named tree of library folders, with an optional filter that
 * limits which scheme types and device groups it applies to. LibraryStructure.Parse reads the name
 * and filter, creates an empty root folder and passes the element's children to
 * LibraryStructureFolder.ParseChildNodes, which calls ParseFolder for each Folder or ComboFolder,
 * and ParseFolder calls back into ParseChildNodes for that folder's own children. Most problems
 * are appended to the shared error string through XmlExtension.AddError and parsing goes on; a
 * missing Name, or a structure or folder with no folders and no items, makes the parse return
 * null. Each successfully parsed structure registers its root folder under its name in
 * structureRootFolders. A later Structure child with a DefinitionId copies that root's folders and
 * items, so a referenced structure must be parsed before the one that uses it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using SafePLC.Core;
using SafePLC.Core.Resources;
using SafePLC.Core.Utilities;
using SafePLC.Core.Utilities.EventArgs;
using SafePLC.MVVM.ViewModel;

namespace SafePLC.MVVM.Model
{
    internal class LibraryStructure
    {
        public string Name { get; set; }
        public List<SchemeTypeM> SchemeFilter { get; set; }
        public List<string> DeviceGroupFilter { get; set; }
        public LibraryStructureFolder RootFolder { get; set; }

        /// <summary>
        /// Returns false when SchemeFilter is null or lacks schemeType. A null or empty
        /// DeviceGroupFilter accepts any device group; otherwise deviceGroupId must equal one entry
        /// exactly. For example, with SchemeFilter {S} and DeviceGroupFilter {"G1"}, (S,"G1") gives
        /// true, (S,"G2") gives false, and any other scheme gives false.
        /// </summary>
        public bool CheckForFilter(SchemeTypeM schemeType, string deviceGroupId)
        {
            if (SchemeFilter != null && SchemeFilter.Contains(schemeType))
            {
                if (DeviceGroupFilter != null && DeviceGroupFilter.Any())
                {
                    return DeviceGroupFilter.Any(dg => dg == deviceGroupId);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Name is checked first, because it is needed as the registration key. A null result means
        /// nothing was added to structureRootFolders. A duplicate name still returns the structure,
        /// but the first registration is kept.
        /// </summary>
        public static LibraryStructure Parse(XmlNode parentNode, ref String error, Dictionary<string, LibraryStructureFolder> structureRootFolders, string relPath)
        {
            LibraryStructure structure = new LibraryStructure();
            if (parentNode.Attributes["Name"] != null)
            {
                structure.Name = parentNode.Attributes["Name"].InnerText;
            }
            else
            {
                XmlExtension.AddError(ref error, LocalizationMgr.GetStringFormat("IDS_Error_Xml_Missing_Attribute", "Name", "Structure"), relPath, true, parentNode);
                return null;
            }

            // The indexer returns only the first StructureFilter child element, so any further
            // StructureFilter elements are not read as filters here.
            XmlNode structureFilterNode = parentNode["StructureFilter"];
            if (structureFilterNode != null)
            {
                foreach (XmlNode node in structureFilterNode.ChildNodes)
                {
                    if (node.Name == "SchemeFilter")
                    {
                        SchemeTypeM scheme;
                        // Enum.TryParse in this form is case-sensitive and also accepts numeric
                        // strings. A name that fails to parse is reported and left out of the
                        // filter, so the filter may stay null.
                        if (Enum.TryParse(node.InnerText, out scheme))
                        {
                            if (structure.SchemeFilter == null)
                            {
                                structure.SchemeFilter = new List<SchemeTypeM>();
                            }
                            structure.SchemeFilter.Add(scheme);
                        }
                        else
                        {
                            XmlExtension.AddError(ref error, LocalizationMgr.GetStringFormat("IDS_Error_Xml_Cannot_Parse_Value", node.InnerText, "SchemeFilter"), relPath, true, node);
                        }
                    }
                    else if (node.Name == "DeviceGroupFilter")
                    {
                        if (structure.DeviceGroupFilter == null)
                        {
                            structure.DeviceGroupFilter = new List<string>();
                        }
                        structure.DeviceGroupFilter.Add(node.InnerText);
                    }
                    else if(!(node is XmlComment))
                    {
                        // Comments are skipped, but any other node is reported as unexpected,
                        // including text nodes.
                        XmlExtension.AddError(ref error, LocalizationMgr.GetStringFormat("IDS_Error_Xml_Unexpected_Element", node.Name, "StructureFilter"), relPath, true, node);
                    }
                }
            }

            // A new root folder has IsComboFolder false, so it may hold Folder and ComboFolder
            // children. ParseChildNodes matches only Folder, ComboFolder, Item and Structure, so
            // the StructureFilter element is ignored there.
            structure.RootFolder = new LibraryStructureFolder();
            LibraryStructureFolder.ParseChildNodes(parentNode.ChildNodes, structure.RootFolder, ref error, structureRootFolders, relPath);
            // Folders and ItemList are created only when a child is actually added. If every child
            // folder fails to parse, both stay null, and the structure is rejected even though it
            // had child elements.
            if(structure.RootFolder.Folders == null && structure.RootFolder.ItemList == null)
            {
                XmlExtension.AddError(ref error, LocalizationMgr.GetStringFormat("IDS_Error_Xml_Element_No_Children", "Structure"), relPath, true, parentNode);
                return null;
            }

            // Registration happens only after the children are parsed, so a Structure child cannot
            // refer to its own enclosing structure. Such a reference ends in a not-found error.
            if (structureRootFolders.ContainsKey(structure.Name))
            {
                XmlExtension.AddError(ref error, LocalizationMgr.GetStringFormat("IDS_Error_Xml_Element_With_Same_Name", "Structure", structure.Name), relPath, true, parentNode);
            }
            else
            {
                structureRootFolders.Add(structure.Name, structure.RootFolder);
            }

            return structure;
        }
    }

    internal class LibraryStructureFolder
    {
        public string DisplayName { get; set; }
        public string Icon { get; set; }
        public List<LibraryStructureFolder> Folders { get; set; }
        public List<String> ItemList { get; set; }
        public string HelpKeyword { get; set; }
        /// <summary>
        /// Set from the element name. A combo folder may contain only Item and Structure children;
        /// nested Folder or ComboFolder elements are reported and dropped.
        /// </summary>
        public bool IsComboFolder { get; private set; }
        /// <summary>
        /// Only set inside a combo folder. If several items are marked Default="true", the last one
        /// read wins.
        /// </summary>
        public string DefaultComboItem { get; private set; }
        public string ComboItemNameProperty { get; private set; }
        public bool IsExpanded { get; private set; }

        /// <summary>
        /// A missing DisplayName is reported but does not stop parsing; the folder gets the name
        /// "Unknown". IsExpanded stays false when the attribute is absent or cannot be parsed. The
        /// folder's children are parsed last. Null is returned, and the caller drops the folder,
        /// when it ends up with no folders and no items.
        /// </summary>
        static private LibraryStructureFolder ParseFolder(XmlNode parentNode, ref String error, Dictionary<string, LibraryStructureFolder> structureRootFolders, bool isComboFolder, string relPath)
        {
            LibraryStructureFolder libFolder = new LibraryStructureFolder();
            libFolder.IsComboFolder = isComboFolder;
            if (parentNode.Attributes != null && parentNode.Attributes["DisplayName"] != null)
            {
                libFolder.DisplayName = parentNode.Attributes["DisplayName"].InnerText;
            }
            else
            {
                XmlExtension.AddError(ref error, LocalizationMgr.GetStringFormat("IDS_Error_Xml_Missing_Attribute", "DisplayName", parentNode.Name), relPath, true, parentNode);
                libFolder.DisplayName = "Unknown";
            }

            if (parentNode.Attributes != null && parentNode.Attributes["IsExpanded"] != null)
            {
                // A null result from StringToBool is treated as unparseable text. In that case an
                // error is recorded and the default of false is kept.
                bool? isExpanded = Utils.StringToBool(parentNode.Attributes["IsExpanded"].Value);
                if (isExpanded.HasValue)
                {
                    libFolder.IsExpanded = isExpanded.Value;
                }
                else
                {
                    XmlExtension.AddError(ref error, LocalizationMgr.GetStringFormat("IDS_Error_Xml_Cannot_Parse_Value", parentNode.Attributes["IsExpanded"].Value, "bool"), relPath, true, parentNode);
                }
            }

            // If no Icon attribute is given, the folder falls back to the resource key
            // "Icon_LibraryFolder_32".
            libFolder.Icon = (parentNode.Attributes != null && parentNode.Attributes["Icon"] != null) ? parentNode.Attributes["Icon"].InnerText : "Icon_LibraryFolder_32";

            if (parentNode.Attributes != null && parentNode.Attributes["HelpKeyword"] != null)
            {
                libFolder.HelpKeyword = parentNode.Attributes["HelpKeyword"].InnerText;
            }

            if (parentNode.Attributes != null)
            {
                var itemNameAttr = parentNode.Attributes["ItemNameProperty"];
                if(itemNameAttr != null)
                {
                    libFolder.ComboItemNameProperty = itemNameAttr.Value;
                }
            }

            LibraryStructureFolder.ParseChildNodes(parentNode.ChildNodes, libFolder, ref error, structureRootFolders, relPath);
            if (libFolder.Folders == null && libFolder.ItemList == null)
            {
                XmlExtension.AddError(ref error, LocalizationMgr.GetStringFormat("IDS_Error_Xml_Element_No_Children", parentNode.Name), relPath, true, parentNode);
                return null;
            }

            return libFolder;
        }

        public static void ParseChildNodes(XmlNodeList childNodes, LibraryStructureFolder libFolder, ref string error, Dictionary<string, LibraryStructureFolder> structureRootFolders, string relPath)
        {
            foreach (XmlNode node in childNodes)
            {
                if (node.Name == "Folder" || node.Name == "ComboFolder")
                {
                    if (libFolder.IsComboFolder)
                    {
                        XmlExtension.AddError(ref error, LocalizationMgr.GetStringFormat("IDS_Error_Xml_Cannot_Have_Child_Type", "ComboFolder", "Folder"), relPath, true, node);
                    }
                    else
                    {
                        bool isComboFolder = node.Name == "ComboFolder";
                        // This is the recursive step. ParseFolder calls ParseChildNodes for the
                        // child's own elements, so the nesting depth follows the XML nesting.
                        LibraryStructureFolder childFolder = ParseFolder(node, ref error, structureRootFolders, isComboFolder, relPath);
                        if (childFolder != null)
                        {
                            if (libFolder.Folders == null)
                            {
                                libFolder.Folders = new List<LibraryStructureFolder>();
                            }
                            libFolder.Folders.Add(childFolder);
                        }
                    }
                }
                else if (node.Name == "Item")
                {
                    // InnerText includes text from all descendants. An Item with empty text is
                    // reported and not added, and in that case ItemList is not created.
                    if (!String.IsNullOrEmpty(node.InnerText))
                    {
                        if (libFolder.ItemList == null)
                        {
                            libFolder.ItemList = new List<String>();
                        }

                        // The Default attribute is read only inside a combo folder; on items in
                        // ordinary folders it is ignored without any error.
                        if (libFolder.IsComboFolder)
                        {
                            if (node.Attributes != null)
                            {
                                var defaultAttr = node.Attributes["Default"];
                                if (defaultAttr != null)
                                {
                                    var isDefault = Utils.StringToBool(defaultAttr.Value);
                                    if (isDefault.HasValue)
                                    {
                                        if (isDefault.Value)
                                        {
                                            libFolder.DefaultComboItem = node.InnerText;
                                        }
                                    }
                                    else
                                    {
                                        XmlExtension.AddError(ref error, LocalizationMgr.GetStringFormat("IDS_Error_Xml_Cannot_Parse_Value", defaultAttr.Value, "bool"), relPath, true, node);
                                    }
                                }
                            }
                        }

                        libFolder.ItemList.Add(node.InnerText);
                    }
                    else
                    {
                        XmlExtension.AddError(ref error, LocalizationMgr.GetStringFormat("IDS_Error_Xml_Missing_Value", "Item"), relPath, true, node);
                    }
                }
                else if (node.Name == "Structure")
                {
                    if (node.Attributes != null && node.Attributes["DefinitionId"] != null)
                    {
                        string definitionId = node.Attributes["DefinitionId"].InnerText;
                        // The lookup sees only the structures registered so far, which depends on
                        // the order in which the caller parses them.
                        if (structureRootFolders.ContainsKey(definitionId))
                        {
                            LibraryStructureFolder structureFolder = structureRootFolders[definitionId];
                            if (structureFolder.Folders != null)
                            {
                                if (libFolder.Folders == null)
                                {
                                    libFolder.Folders = new List<LibraryStructureFolder>();
                                }
                                // The referenced folder objects are shared, not duplicated. A
                                // change made to one of them later shows up in every structure
                                // that included it.
                                libFolder.Folders.AddRange(structureFolder.Folders);
                            }
                            if (structureFolder.ItemList != null)
                            {
                                if (libFolder.ItemList == null)
                                {
                                    libFolder.ItemList = new List<String>();
                                }
                                // Copies the referenced item names after any items already added,
                                // so the final order follows the order of child elements.
                                libFolder.ItemList.AddRange(structureFolder.ItemList);
                            }
                        }
                        else
                        {
                            XmlExtension.AddError(ref error, LocalizationMgr.GetStringFormat("IDS_Error_Xml_Not_Found_In", definitionId, "DefinitionId"), relPath, true, node);
                        }
                    }
                    else
                    {
                        XmlExtension.AddError(ref error, LocalizationMgr.GetStringFormat("IDS_Error_Xml_Missing_Attribute", "DefinitionId", "Structure"), relPath, true, node);
                    }
                }
            }
        }
    }
}
