using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using PrilaVo.Core;

namespace PrilaVo
{
    /// <summary>
    /// Reads one LORRITOR file for the importer. Each device becomes a tree group named after the
    /// device, holding the modules (those with a Crc32) that its slots allow; the group's module
    /// nodes carry a Module tag. For an existing slave (newSlave false) the modules that no slot
    /// names are listed too, in a group named after the file.
    /// </summary>
    public class LORRITORModel
    {
        public XElement LORRITORTemplate { get; private set; }

        public List<TreeNode> ModulesGroups { get; private set; }

        public IEnumerable<Module> AllModules
        {
            get { return ModulesGroups.SelectMany(group => group.Nodes.Cast<TreeNode>()).Select(node => (Module)node.Tag); }
        }

        public LORRITORModel(string fullPath, string fileName, string rootElement, bool newSlave)
        {
            ModulesGroups = new List<TreeNode>();
            try
            {
                XElement root = XDocument.Load(fullPath).Root;
                LORRITORTemplate = (root != null && root.Name.LocalName.Equals(rootElement)) ? root : null;
            }
            catch (Exception)
            {
                // A file that does not parse leaves the template null, which the callers check.
                LORRITORTemplate = null;
            }
            if (LORRITORTemplate == null)
            {
                return;
            }

            string vendorId = "" + parseModuleIdent(childValue(LORRITORTemplate.Elements().FirstOrDefault(e => e.Name.LocalName == "Vendor"), "Id"));
            List<XElement> modules = LORRITORTemplate.Descendants().Where(e => e.Name.LocalName == "Module" && e.Attribute("Crc32") != null && child(e, "Type") != null).ToList();
            List<XElement> usedModules = new List<XElement>();

            foreach (XElement device in LORRITORTemplate.Descendants().Where(e => e.Name.LocalName == "Device"))
            {
                XElement type = child(device, "Type");
                List<int> slotIdents = new List<int>();
                List<string> slotClasses = new List<string>();
                foreach (XElement slotItem in device.Elements().Where(e => e.Name.LocalName == "Slots").Elements().Where(e => e.Name.LocalName == "Slot").Elements())
                {
                    if (slotItem.Name.LocalName == "ModuleIdent")
                    {
                        slotIdents.Add(parseModuleIdent(slotItem.Value));
                    }
                    else if (slotItem.Name.LocalName == "ModuleClass")
                    {
                        // The class stands in a Class attribute or as the element's text (a Class child).
                        slotClasses.Add(slotItem.Attribute("Class") != null ? slotItem.Attribute("Class").Value : slotItem.Value);
                    }
                }
                List<XElement> deviceModules = modules.Where(m => slotIdents.Contains(parseModuleIdent(attributeValue(child(m, "Type"), "ModuleIdent")))
                    || slotClasses.Contains(attributeValue(child(m, "Type"), "ModuleClass"))).ToList();
                usedModules.AddRange(deviceModules);
                addGroup(childValue(device, "Name") ?? fileName, deviceModules, vendorId, attributeValue(type, "ProductCode"), attributeValue(type, "RevisionNo"));
            }

            if (!newSlave)
            {
                addGroup(fileName, modules.Except(usedModules).ToList(), vendorId, null, null);
            }
        }

        /// <summary>
        /// "#x..." and "0x..." are read as hex, everything else as decimal; null or empty gives 0.
        /// </summary>
        public static int parseModuleIdent(string moduleIdent)
        {
            if (string.IsNullOrEmpty(moduleIdent))
            {
                return 0;
            }
            string value = moduleIdent.Trim();
            if (value.StartsWith("#x", StringComparison.OrdinalIgnoreCase) || value.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                return unchecked((int)long.Parse(value.Substring(2), NumberStyles.HexNumber));
            }
            return int.Parse(value);
        }

        private void addGroup(string groupName, List<XElement> moduleElements, string vendorId, string productCode, string revision)
        {
            if (moduleElements.Count == 0)
            {
                return;
            }
            TreeNode group = new TreeNode(groupName);
            List<string> siblings = moduleElements.Select(m => attributeValue(child(m, "Type"), "ModuleIdent")).ToList();
            foreach (XElement moduleElement in moduleElements)
            {
                XElement type = child(moduleElement, "Type");
                Module module = new Module();
                module.ModuleIdent = attributeValue(type, "ModuleIdent");
                module.ModuleClass = attributeValue(type, "ModuleClass");
                module.VendorId = vendorId;
                module.ProductCode = productCode;
                module.Revision = revision;
                module.ModuleName = childValue(moduleElement, "Name") ?? type.Value;
                module.ModuleContent = moduleElement.ToString();
                module.LengthIn = safeDataLength(moduleElement, "RxPdo");
                module.LengthOut = safeDataLength(moduleElement, "TxPdo");
                module.Appparalength = applicationParaLength(moduleElement);
                module.SpeedOrPositionArray = new string[] { "None" }.Concat(analogOutputs(moduleElement)).ToArray();
                module.SiblingsModuleIdents = siblings;
                group.Nodes.Add(module.ModuleName).Tag = module;
            }
            group.Expand();
            ModulesGroups.Add(group);
        }

        /// <summary>
        /// Entries of a PDO direction, without the FSoE frame entries and without those of the
        /// first entry's index (the safety command).
        /// </summary>
        private static List<XElement> safeDataEntries(XElement module, string pdoName)
        {
            List<XElement> entries = module.Elements(pdoName).Elements("Entry").ToList();
            if (entries.Count == 0)
            {
                return entries;
            }
            string firstIndex = entries[0].Element("Index") != null ? entries[0].Element("Index").Value : null;
            return entries.Where(e => e.Element("Index") != null && e.Element("Index").Value != firstIndex
                && (e.Element("Name") == null || !e.Element("Name").Value.ToUpperInvariant().Contains("FSOE"))).ToList();
        }

        /// <summary>
        /// Safe data bytes of a PDO direction: its entries' bits rounded up to whole bytes.
        /// </summary>
        private static int safeDataLength(XElement module, string pdoName)
        {
            int bits = safeDataEntries(module, pdoName).Sum(e => e.Element("BitLen") != null ? int.Parse(e.Element("BitLen").Value) : 0);
            return (bits + 7) / 8;
        }

        /// <summary>
        /// Named TxPdo entries that are neither BOOL nor BIT nor padding (index 0), each name once.
        /// </summary>
        private static IEnumerable<string> analogOutputs(XElement module)
        {
            return safeDataEntries(module, "TxPdo")
                .Where(e => e.Element("Name") != null && e.Element("DataType") != null && parseModuleIdent(e.Element("Index").Value) != 0)
                .Where(e => e.Element("DataType").Value != "BOOL" && e.Element("DataType").Value != "BIT")
                .Select(e => e.Element("Name").Value).Distinct();
        }

        /// <summary>
        /// Bytes of the application parameters: the entries after the first three of the first
        /// SafetyParaMapping without SRA_Parameter.
        /// </summary>
        private static int applicationParaLength(XElement module)
        {
            XElement mapping = module.Elements("SafetyParaMapping").FirstOrDefault(m => m.Attribute("SRA_Parameter") == null);
            if (mapping == null)
            {
                return 0;
            }
            return mapping.Elements("Entry").Skip(3).Sum(e => e.Element("BitLen") != null ? int.Parse(e.Element("BitLen").Value) : 0) / 8;
        }

        private static XElement child(XElement element, string localName)
        {
            return element == null ? null : element.Elements().FirstOrDefault(e => e.Name.LocalName == localName);
        }

        private static string childValue(XElement element, string localName)
        {
            XElement found = child(element, localName);
            return found == null ? null : found.Value;
        }

        private static string attributeValue(XElement element, string name)
        {
            return (element == null || element.Attribute(name) == null) ? null : element.Attribute(name).Value;
        }
    }
}
