/*
 * Builds a tree of library folders from XML and adds any problems to a shared error string instead
 * of throwing. ParseChildNodes walks one node's child elements and fills the given folder. For
 * each Folder or ComboFolder element it calls ParseFolder, which reads that element's attributes
 * and recurses back into ParseChildNodes. ParseFolder drops a folder that ends up with neither
 * subfolders nor items. Structure elements splice in the contents of folders looked up by id in
 * structureRootFolders, so a referenced definition must already be in that dictionary.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using SafePLC.Core.Utilities;
using SafePLC.Core;

namespace SafePLC.MVVM.Model {
    internal class LibraryStructureFolder {
        public string DisplayName { get; set; }
        public string Icon { get; set; }
        /// <summary>
        /// Stays null until a child folder or spliced structure adds one; ParseFolder relies on
        /// null, not empty, to detect a folder without subfolders.
        /// </summary>
        public List<LibraryStructureFolder> Folders { get; set; }
        /// <summary>
        /// Also null until the first item arrives; together with Folders it decides whether a
        /// parsed folder is kept.
        /// </summary>
        public List<string> ItemList { get; set; }
        /// <summary>
        /// Not filled by the parsing below; items marked Import go to the library provider's list
        /// instead.
        /// </summary>
        public List<string> ImportedItemList { get; set; }
        public string HelpKeyword { get; set; }
        /// <summary>
        /// Set from the element name; a combo folder may hold items but no nested folders.
        /// </summary>
        public bool IsComboFolder { get; private set; }
        /// <summary>
        /// Holds the text of the last Item in a combo folder whose Default attribute parses as
        /// true; stays null if none does.
        /// </summary>
        public string DefaultComboItem { get; private set; }
        public string ComboItemNameProperty { get; private set; }
        /// <summary>
        /// Stays false when the IsExpanded attribute is missing or cannot be parsed.
        /// </summary>
        public bool IsExpanded { get; private set; }

        /// <summary>
        /// Returns null, after adding an error, when the element yields no folders and no items;
        /// callers skip a null result. A missing DisplayName is reported, but the folder is still
        /// named Unknown so parsing can continue.
        /// </summary>
        private static LibraryStructureFolder ParseFolder(XElement parentNode, ref string error,
                                                          Dictionary<string, LibraryStructureFolder> structureRootFolders,
                                                          bool isComboFolder, string relPath) {
            LibraryStructureFolder folder = new LibraryStructureFolder();
            folder.IsComboFolder = isComboFolder;

            if(parentNode.Attribute("DisplayName") != null) {
                folder.DisplayName = parentNode.Attribute("DisplayName").Value;
            } else {
                XmlExtension.AddError(ref error, LocalizationMgr.GetStringFormat("IDS_Error_Xml_Missing_Attribute", "DisplayName", parentNode.Name.LocalName), relPath, true, parentNode);
                folder.DisplayName = "Unknown";
            }

            if(parentNode.Attribute("IsExpanded") != null) {
                bool? isExpanded = Utils.StringToBool(parentNode.Attribute("IsExpanded").Value);
                if(isExpanded.HasValue) {
                    folder.IsExpanded = isExpanded.Value;
                } else {
                    XmlExtension.AddError(ref error, LocalizationMgr.GetStringFormat("IDS_Error_Xml_Cannot_Parse_Value", parentNode.Attribute("IsExpanded").Value, "bool"), relPath, true, parentNode);
                }
            }
            if(parentNode.Attribute("Icon") != null) {
                folder.Icon = parentNode.Attribute("Icon").Value;
            } else {
                folder.Icon = "Icon_LibraryFolder_32";
            }
            if(parentNode.Attribute("HelpKeyword") != null) {
                folder.HelpKeyword = parentNode.Attribute("HelpKeyword").Value;
            }

            XAttribute comboNameAttr = parentNode.Attribute("ItemNameProperty");
            if(comboNameAttr != null) {
                folder.ComboItemNameProperty = comboNameAttr.Value;
            }

            ParseChildNodes(parentNode.Elements(), folder, ref error, structureRootFolders, relPath);
            if(folder.Folders == null && folder.ItemList == null) {
                XmlExtension.AddError(ref error, LocalizationMgr.GetStringFormat("IDS_Error_Xml_Element_No_Children", parentNode.Name.LocalName), relPath, true, parentNode);
                return null;
            }

            return folder;
        }

        /// <summary>
        /// Element names other than Folder, ComboFolder, Item and Structure are skipped without an
        /// error. Each problem is added to error and parsing continues with the next element, so
        /// one call can report several errors.
        /// </summary>
        public static void ParseChildNodes(IEnumerable<XElement> childNodes, LibraryStructureFolder libFolder, ref string error,
                                           Dictionary<string, LibraryStructureFolder> structureRootFolders, string relPath) {
            foreach(XElement e in childNodes) {
                if(e.Name.LocalName == "Folder" || e.Name.LocalName == "ComboFolder") {
                    // A nested folder inside a combo folder is reported and not parsed at all, so
                    // errors inside it are never reported.
                    if(libFolder.IsComboFolder) {
                        XmlExtension.AddError(ref error, LocalizationMgr.GetStringFormat("IDS_Error_Xml_Cannot_Have_Child_Type", "ComboFolder", "Folder"), relPath, true, e);
                    } else {
                        bool isComboFolder = e.Name.LocalName == "ComboFolder";
                        LibraryStructureFolder nestedFolder = LibraryStructureFolder.ParseFolder(e, ref error, structureRootFolders, isComboFolder, relPath);
                        if(nestedFolder != null) {
                            if(libFolder.Folders == null) {
                                libFolder.Folders = new List<LibraryStructureFolder>();
                            }
                            libFolder.Folders.Add(nestedFolder);
                        }
                    }
                } else if(e.Name.LocalName == "Item") {
                    // The Item's text, including any descendant text, must be non-empty; an empty
                    // Item is reported and not added.
                    if(!string.IsNullOrEmpty(e.Value)) {
                        if(libFolder.ItemList == null) {
                            libFolder.ItemList = new List<string>();
                        }
                        if(libFolder.IsComboFolder) {
                            XAttribute defaultAttr = e.Attribute("Default");
                            if(defaultAttr != null) {
                                bool? isDefault = Utils.StringToBool(defaultAttr.Value);
                                if(isDefault.HasValue) {
                                    // A Default of false is accepted and leaves the current
                                    // default unchanged.
                                    if(isDefault.Value) {
                                        libFolder.DefaultComboItem = e.Value;
                                    }
                                } else {
                                    XmlExtension.AddError(ref error, LocalizationMgr.GetStringFormat("IDS_Error_Xml_Cannot_Parse_Value", defaultAttr.Value, "bool"), relPath, true, e);
                                }
                            }
                        }
                        XAttribute importAttr = e.Attribute("Import");
                        // Only the exact lowercase string true counts here, unlike Default, which
                        // goes through Utils.StringToBool; the item is also added to this folder
                        // below.
                        if(importAttr != null && importAttr.Value.Equals("true")) {
                            SafePlcApi.Current.LibraryProvider.ImportedItemList.Add(e.Value);
                        }
                        libFolder.ItemList.Add(e.Value);
                    } else {
                        XmlExtension.AddError(ref error, LocalizationMgr.GetStringFormat("IDS_Error_Xml_Missing_Value", "Item"), relPath, true, e);
                    }
                } else if(e.Name.LocalName == "Structure") {
                    if(e.Attribute("DefinitionId") != null) {
                        var structureDefinitionId = e.Attribute("DefinitionId").Value;
                        // The referenced folder's subfolders and items are appended here; AddRange
                        // adds the same folder objects, so they are shared with the source folder
                        // rather than copied.
                        if(structureRootFolders.ContainsKey(structureDefinitionId)) {
                            LibraryStructureFolder srcStructure = structureRootFolders[structureDefinitionId];
                            if(srcStructure.Folders != null) {
                                if(libFolder.Folders == null) {
                                    libFolder.Folders = new List<LibraryStructureFolder>();
                                }
                                libFolder.Folders.AddRange(srcStructure.Folders);
                            }
                            if(srcStructure.ItemList != null) {
                                if(libFolder.ItemList == null) {
                                    libFolder.ItemList = new List<string>();
                                }
                                libFolder.ItemList.AddRange(srcStructure.ItemList);
                            }
                        } else {
                            XmlExtension.AddError(ref error, LocalizationMgr.GetStringFormat("IDS_Error_Xml_Not_Found_In", structureDefinitionId, "DefinitionId"), relPath, true, e);
                        }
                    } else {
                        XmlExtension.AddError(ref error, LocalizationMgr.GetStringFormat("IDS_Error_Xml_Missing_Attribute", "DefinitionId", "Structure"), relPath, true, e);
                    }
                }
            }
        }
    }
}
