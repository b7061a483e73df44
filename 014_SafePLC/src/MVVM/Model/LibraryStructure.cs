/*
 * Parses a Structure element with LINQ to XML into a name, an optional scheme and device-group
 * filter and a root folder, and tests whether the structure applies to a given scheme type and
 * device group. Parse hands the element's direct child elements to
 * LibraryStructureFolder.ParseChildNodes. It then registers the root folder under the structure's
 * name in the shared structureRootFolders dictionary. Problems are appended to the ref error
 * string. A missing Name, or a root folder that ends up with no folders and no items, makes Parse
 * return null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SafePLC.Core.Utilities;
using SafePLC.Core;

namespace SafePLC.MVVM.Model {
    internal class LibraryStructure {
        public string Name { get; set; }
        public List<SchemeTypeM> SchemeFilter { get; set; }
        public List<string> DeviceGroupFilter { get; set; }
        public LibraryStructureFolder RootFolder { get; set; }

        /// <summary>
        /// The scheme filter must contain schemeType. If device groups are filtered, a null
        /// deviceGroupId never matches. For example, with DeviceGroupFilter {"G1"}, (S,null) gives
        /// false, while an empty DeviceGroupFilter accepts (S,null).
        /// </summary>
        public bool CheckForFilter(SchemeTypeM schemeType, string deviceGroupId) {
            if(SchemeFilter == null || !SchemeFilter.Contains(schemeType)) {
                return false;
            } else {
                if(DeviceGroupFilter == null || !DeviceGroupFilter.Any()) {
                    return true;
                } else {
                    return deviceGroupId != null && DeviceGroupFilter.Any(dg => dg == deviceGroupId);
                }
            }
        }

        public static LibraryStructure Parse(XElement parentNode, ref string error, Dictionary<string, LibraryStructureFolder> structureRootFolders, string relPath) {
            LibraryStructure structure = new LibraryStructure();

            if(parentNode.Attribute("Name") != null) {
                structure.Name = parentNode.Attribute("Name").Value;
            } else {
                XmlExtension.AddError(ref error, LocalizationMgr.GetStringFormat("IDS_Error_Xml_Missing_Attribute", "Name", "Structure"), relPath, true, parentNode);
                return null;
            }

            XElement structureFilter = parentNode.Element("StructureFilter");
            if(structureFilter != null) {
                foreach(XElement e in structureFilter.Elements()) {
                    // LocalName is compared, so a namespace prefix on the filter elements does not
                    // prevent a match.
                    if(e.Name.LocalName == "SchemeFilter") {
                        SchemeTypeM enumValue;
                        // This TryParse overload is case-sensitive and also accepts numeric
                        // strings. A value that fails is reported and skipped.
                        if(Enum.TryParse(e.Value, out enumValue)) {
                            if(structure.SchemeFilter == null) {
                                structure.SchemeFilter = new List<SchemeTypeM>();
                            }
                            structure.SchemeFilter.Add(enumValue);
                        } else {
                            XmlExtension.AddError(ref error, LocalizationMgr.GetStringFormat("IDS_Error_Xml_Cannot_Parse_Value", e.Value, "SchemeFilter"), relPath, true, e);
                        }
                    } else if(e.Name.LocalName == "DeviceGroupFilter") {
                        if(structure.DeviceGroupFilter == null) {
                            structure.DeviceGroupFilter = new List<string>();
                        }
                        // e.Value joins the text of all descendants of the element.
                        structure.DeviceGroupFilter.Add(e.Value);
                    } else if(e.NodeType != System.Xml.XmlNodeType.Comment) {
                        XmlExtension.AddError(ref error, LocalizationMgr.GetStringFormat("IDS_Error_Xml_Unexpected_Element", e.Name.LocalName, "StructureFilter"), relPath, true, e);
                    }
                }
            }

            structure.RootFolder = new LibraryStructureFolder();
            // The StructureFilter element is also among these direct children.
            LibraryStructureFolder.ParseChildNodes(parentNode.Elements(), structure.RootFolder, ref error, structureRootFolders, relPath);
            if(structure.RootFolder.Folders == null && structure.RootFolder.ItemList == null) {
                XmlExtension.AddError(ref error, LocalizationMgr.GetStringFormat("IDS_Error_Xml_Element_No_Children", "Structure"), relPath, true, parentNode);
                return null;
            }
            // A duplicate name is reported, but the structure is still returned. The dictionary
            // keeps the root folder that was registered first.
            if(structureRootFolders.ContainsKey(structure.Name)) {
                XmlExtension.AddError(ref error, LocalizationMgr.GetStringFormat("IDS_Error_Xml_Element_With_Same_Name", "Structure", structure.Name), relPath, true, parentNode);
            } else {
                structureRootFolders.Add(structure.Name, structure.RootFolder);
            }

            return structure;
        }
    }
}
