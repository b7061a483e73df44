/*
 * Loads LORRITOR XML files into the state the form edits and saves. The constructor's file becomes
 * the template: its Devices element and the text around Devices and Modules are kept. Every loaded
 * file, template or extra, adds one tree group whose leaf nodes carry a Module built from a Module
 * element that has a Crc32 attribute. AllModuleIdent gathers content-to-ident pairs across all
 * files, so the form can spot repeated idents on save.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Security.Permissions;
using LORRITORMergeTool.Core;
using System.Text;


namespace LORRITORMergeTool
{
    class LORRITORModel
    {
        /// <summary>
        /// Keyed by formatted module text and valued by its ModuleIdent; the first file to bring a
        /// given text sets the ident and later identical texts are ignored, so a lookup by a
        /// Module's ModuleContent finds that first ident.
        /// </summary>
        public Dictionary<string, string> AllModuleIdent { get; private set; }

        public XElement LORRITORTemplate { get; private set; }

        /// <summary>
        /// This is the template's own element, not a copy, so slots the form inserts into it appear
        /// in the Devices text written on save.
        /// </summary>
        public XElement Devices { get; set; }

        public List<TreeNode> ModulesGroups { get; private set; } // each of them is a separate treenode with the fileName as root

        /// <summary>
        /// Holds the opening Modules tag followed by the template's Module elements that lack a
        /// Crc32 attribute; these are written ahead of the chosen modules.
        /// </summary>
        public string BeforeModules { get; private set; }
        /// <summary>
        /// Text before the template's Devices tag, with any "\n\t\t&lt;Devices&gt;" removed; other
        /// indentation before that tag is left in place.
        /// </summary>
        public string BeforeDevices { get; private set; }
        public string AfterModules { get; private set; }

        /// <summary>
        /// Both collections are created before loading because addModules adds to both.
        /// </summary>
        public LORRITORModel(string fullPath, string fileName, string rootElement)
        {
            this.AllModuleIdent = new Dictionary<string, string>();
            ModulesGroups = new List<TreeNode>();
            this.loadLORRITORTemplate(fullPath, fileName, rootElement, useAsTemplate: true);
        }

        public void loadLORRITORTemplate(string fullPath, string fileName, string rootElement, bool useAsTemplate = false)
        {
            // Only a template that loads is kept, with Devices and the text parts. An extra file
            // only adds its tree group; a file that does not load only shows a message.
            XElement loaded = XMLExtension.LoadXml(fullPath, rootElement);
            // A null load in template mode falls to the else branch, where addModules shows the
            // invalid-file message; the template properties then stay null, which the form checks
            // before it keeps the model.
            if (useAsTemplate && loaded != null)
            {
                LORRITORTemplate = loaded;
                //loading the data from start to modules to keep description, Info, and others
                BeforeDevices = XMLExtension.LoadXMLPartFromTo(null, "<Devices>", fullPath).Replace("\n\t\t<Devices>", "");
                Devices = this.parseDevicesNode(LORRITORTemplate);

                BeforeModules = "\t\t<Modules>" + addModules(fileName, LORRITORTemplate);

                //loading the data from </Modules> to end to keep all the details after modules
                AfterModules = XMLExtension.LoadXMLPartFromTo("</Modules>", null, fullPath);
            }
            else
            {
                addModules(fileName, loaded);
            }
        }

        /// <summary>
        /// Returns the n-th Device child of Devices, counting from 1, so getDevice(2) is the second
        /// Device; 0, a negative number or one past the last Device gives null.
        /// </summary>
        public XElement getDevice(int indexDevice)
        {
            int indexCounter = 0;
            foreach(XNode innerNode in this.Devices.Elements())
            {
                if (innerNode is XElement && ((XElement)innerNode).Name.LocalName.Equals("Device"))
                {
                    indexCounter++;
                    if (indexCounter == indexDevice)
                    {
                        return (XElement)innerNode;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Finds the first element named Devices, matched by local name and so in any namespace, in
        /// document order including the root; null when there is none.
        /// </summary>
        private XElement parseDevicesNode(XElement lorriTorTemplate)
        {
            foreach (XElement innerElement in lorriTorTemplate.DescendantsAndSelf())
            {
                if (innerElement.Name.LocalName.Equals("Devices"))
                {
                    return innerElement;
                }
            }
            return null;
        }

        /// <summary>
        /// Walks the whole document once in order. Device elements are numbered from 1 across the
        /// document, and Slot elements from 1 within each Slots list. A class is recorded with the
        /// first device number, slot number and Slot element where it appears, so a class in the
        /// second Slot of the second Device maps to device 2, slot 2.
        /// </summary>
        private string addModules(string fileName, XElement lorriTorTemplate)
        {
            if (lorriTorTemplate == null)
            {
                MessageBox.Show(fileName + " is not valid LORRITOR XML!");
                return "";
            }
            //create a new treenode group based on filename
            TreeNode groupTreeNode = new TreeNode(fileName);
            groupTreeNode.Expand();

            //build tag
            string beforeModules = "";
            Dictionary<string, XElement> moduleClass2DeviceSlot = new Dictionary<string, XElement>();
            Dictionary<string, int> mapModule2DeviceSlot = new Dictionary<string, int>();
            Dictionary<string, int> mapModule2Device = new Dictionary<string, int>();

            int deviceCounter = 0;
            // The maps fill as the walk goes, so a Module that comes before the Device naming its
            // class finds no entry.
            foreach (XElement rootInnerElement in lorriTorTemplate.DescendantsAndSelf())
            {
                if (rootInnerElement.Name.LocalName.Equals("Device"))
                {
                    deviceCounter++;
                    foreach (XElement deviceInnerElement in rootInnerElement.Elements())
                    {
                        if (deviceInnerElement.Name.LocalName.Equals("Slots"))
                        {
                            int slotInnerCounter = 0;
                            foreach (XElement slotInnerElement in deviceInnerElement.Elements())
                            {
                                if (slotInnerElement.Name.LocalName.Equals("Slot"))
                                {
                                    slotInnerCounter++;
                                    foreach (XElement innerDescendant in slotInnerElement.Descendants())
                                    {
                                        if (innerDescendant.Name.LocalName.Equals("Class"))
                                        {
                                            if (!moduleClass2DeviceSlot.ContainsKey(innerDescendant.Value))
                                            {
                                                moduleClass2DeviceSlot.Add(innerDescendant.Value, slotInnerElement);
                                            }

                                            if (!mapModule2DeviceSlot.ContainsKey(innerDescendant.Value))
                                            {
                                                mapModule2DeviceSlot.Add(innerDescendant.Value, slotInnerCounter);
                                            }

                                            if (!mapModule2Device.ContainsKey(innerDescendant.Value))
                                            {
                                                mapModule2Device.Add(innerDescendant.Value, deviceCounter);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                if (rootInnerElement.Name.LocalName.Equals("Module"))
                {
                    // Only Module elements with a Crc32 attribute become choosable nodes; the rest
                    // are kept as text for BeforeModules.
                    if (rootInnerElement.Attribute("Crc32") != null)
                    {
                        foreach (XElement moduleElem in rootInnerElement.Elements())
                        {
                            // One tree node per Name child, so two Name elements give two nodes
                            // tagged with modules of the same content.
                            if (moduleElem.Name.LocalName.Equals("Name"))
                            {
                                //find ModuleIdent
                                string moduleIdent = "";
                                string moduleClass = "";
                                // Ident and class are read from the Module's first child node,
                                // which must be an element or the cast throws
                                // InvalidCastException; a missing attribute leaves the empty
                                // string.
                                foreach (XAttribute attribute in ((XElement)rootInnerElement.FirstNode).Attributes())
                                {
                                    if (attribute.Name.LocalName.Equals("ModuleIdent"))
                                    {
                                        moduleIdent = attribute.Value;
                                    }
                                    if (attribute.Name.LocalName.Equals("ModuleClass"))
                                    {
                                        moduleClass = attribute.Value;
                                    }
                                }                           

                                //find parent
                                TreeNode groupTreeInnerNode = groupTreeNode.Nodes.Add(moduleElem.Value);
                                string moduleContent = this.formatModuleContent(rootInnerElement.ToString());

                                if (!this.AllModuleIdent.ContainsKey(moduleContent))
                                {
                                    this.AllModuleIdent.Add(moduleContent, moduleIdent);
                                }

                                //build simple attributes
                                Module module = new Module();
                                module.ModuleIdent = moduleIdent;
                                module.ModuleClass = moduleClass;
                                module.ModuleContent = moduleContent;
                                // A class that no slot mentions leaves DeviceId and DeviceSlotId
                                // at 0 and DeviceSlotContent null; the form adds slots only for a
                                // DeviceId above 0.
                                int outDeviceCounter;
                                mapModule2Device.TryGetValue(moduleClass, out outDeviceCounter);
                                module.DeviceId = outDeviceCounter;

                                int outSlotCounter;
                                mapModule2DeviceSlot.TryGetValue(moduleClass, out outSlotCounter);
                                module.DeviceSlotId = outSlotCounter;

                                XElement outSlotModuleElement;
                                moduleClass2DeviceSlot.TryGetValue(moduleClass, out outSlotModuleElement);
                                module.DeviceSlotContent = outSlotModuleElement;

                                groupTreeInnerNode.Tag = module;
                            }
                        }
                    } else { 
                        // Each such module is appended as a new line led by three tabs, with "\t<"
                        // widened to four tabs and its closing tag given three.
                        beforeModules += "\n\t\t\t" + rootInnerElement.ToString().Replace("\t<", "\t\t\t\t<").Replace("</Module>", "\t\t\t</Module>");
                    }
                }
            }
            //add to the global modules
            ModulesGroups.Add(groupTreeNode);


            return beforeModules;
        }

        /// <summary>
        /// Converts ToString output (two spaces per level; its line ends, LF or CRLF by platform,
        /// become CRLF first) into tabs at module depth. Each
        /// line gets 8 spaces and space pairs become tabs; then one tab is taken off. A child line
        /// with 2 spaces becomes 10 spaces, then 5 tabs, then 4 tabs. "&lt;/Module&gt;" becomes 4
        /// tabs, then 3.
        /// </summary>
        private string formatModuleContent(string v)
        {
            StringBuilder stb = new StringBuilder(v.Replace("\r\n", "\n").Replace("\n", "\r\n"));


            stb.Replace("\r\n", "\r\n        ");
            stb.Replace("  ", "\t");

            //we have 4 levels
            stb.Replace("\r\n\t\t\t\t\t", "\r\n\t\t\t\t");
            stb.Replace("\r\n\t\t\t\t</Module>", "\r\n\t\t\t</Module>");
            stb.Replace("\r", "\r");
            stb.Replace("\n", "\n");
            stb.Replace("\t", "\t");

            return stb.ToString();
        }

    }
}
