/*
 * Reads a library structure XML file through System.Xml nodes into a list of filtered structures
 * plus the device group definitions. It then picks the root folder that applies to a scheme type
 * and device group. ParseLibraryStructureXml builds the object, and GetRootFolderAccordingFilter
 * reads its Structures afterwards, so Structures must be set first.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml;
using SafePLC.Core;
using SafePLC.Core.Model;
using SafePLC.Core.Utilities;

namespace SafePLC.MVVM.Model
{
    internal class LibraryStructures
    {
        /// <summary>
        /// Definitions of DeviceGroups.
        /// </summary>
        public List<DeviceGroup> DeviceGroupDefinitions { get; set; }
        public List<LibraryStructure> Structures { get; set; }

        public LibraryStructureFolder GetRootFolderAccordingFilter(SchemeTypeM schemeType, string deviceGroupId)
        {
            // Scanning backward makes the last matching structure in the file win; null means none
            // match.
            for (int i = this.Structures.Count - 1; i >= 0; i--)
            {
                if (this.Structures[i].CheckForFilter(schemeType, deviceGroupId))
                {
                    return this.Structures[i].RootFolder;
                }
            }
            return null;
        }

        public static LibraryStructures ParseLibraryStructureXml(string relPath, ref string error)
        {
            XmlElement xRoot = XmlExtension.LoadXmlWithVersionCheck(null, relPath, ref error, "LibraryStructures");
            if (xRoot == null)
            {
                return null;
            }

            LibraryStructures libraryStructurePart = new LibraryStructures();
            libraryStructurePart.Structures = new List<LibraryStructure>();
            // The same folder dictionary is passed to each LibraryStructure.Parse call, so every
            // structure in one file shares one folder lookup.
            Dictionary<string, LibraryStructureFolder> allStructureFolders = new Dictionary<string, LibraryStructureFolder>();
            foreach (XmlNode xChildNode in xRoot.ChildNodes)
            {
                if (xChildNode.Name == "DeviceGroupDefinitions")
                {
                    libraryStructurePart.DeviceGroupDefinitions = XmlExtension.ParseDeviceGroupDefinitons(xChildNode, ref error, relPath);
                }
                if (xChildNode.Name == "Structure")
                {
                    LibraryStructure lsp = LibraryStructure.Parse(xChildNode, ref error, allStructureFolders, relPath);
                    if (lsp != null)
                    {
                        libraryStructurePart.Structures.Add(lsp);
                    }
                }
            }
            // With a null error, an empty result is returned rather than null; otherwise the
            // missing-structure message is appended and null is returned.
            if (libraryStructurePart.Structures.Count == 0 && error != null)
            {
                error += LocalizationMgr.GetString("IDS_Error_Xml_Not_Found_Any_Structure", true) + relPath + "\r\n";
                return null;
            }
            return libraryStructurePart;
        }
    }
}
