using LORRITORMergeTool.Core;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.Linq;

namespace LORRITORMergeTool
{
    public partial class LORRITORForm : Form
    {
        LORRITORModel LORRITORModel;

        //treeView structure
        List<TreeNode> selectedNodes;
        /// <summary>
        /// This is the anchor for shift ranges. It is set by a plain click and by a ctrl click that
        /// adds.
        /// </summary>
        TreeNode previousNode;

        IESIMergeLocalizaion Localization;
        /*! A constructor. 
        * @param IESIMergeLocalizaion* a localization class implementation
        */
        public LORRITORForm(IESIMergeLocalizaion localization)
        {
            this.Localization = localization;

            this.selectedNodes = new List<TreeNode>();
            InitializeComponent();

            loadEvents();
        }

        private void loadEvents()
        {
            //listen for select_event and block it effectively block selection
            this.allModulesTreeView.BeforeSelect += treeView_BeforeSelect;
            this.allModulesTreeView.MouseDown += treeView_MouseDown;

            this.selectedModulesTreeView.BeforeSelect += treeView_BeforeSelect;
            this.selectedModulesTreeView.MouseDown += treeView_MouseDown;
        }

/** 
   * Event before giving the user the ability to save a file
   * @param Object sender of the event, EventArgs event args for event as system
   * @pre An LORRITOR has been loaded
   * @post Requires a saving path 
   */
        private void saveESIbutton_Click(object sender, EventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "LORRITOR xml|*.xml";
            saveFileDialog.Title = "Save an LORRITOR File";
            saveFileDialog.ShowDialog();

            // Cancelling the dialog leaves FileName empty, so nothing is changed or written.
            if (saveFileDialog.FileName != "")
            {
                //first, update the modules and newModules accordingly 
                updateModuleIdentAndCRC();
                //update the device with the new modules
                updateDevices();

                FileStream fs = (FileStream)saveFileDialog.OpenFile();

                //write the template in START ... Modules
                StreamWriter sw = new StreamWriter(fs);
                // The output order is: header text, Devices, the Modules start tag with the
                // template's unselectable modules, the chosen modules, then the text from
                // </Modules> to the end.
                sw.WriteLine(Regex.Replace(this.LORRITORModel.BeforeDevices, "  ", "\t"));

                //write the Devices in START ... Modules
                sw.WriteLine(this.formatDevices(Regex.Replace(this.LORRITORModel.Devices.ToString(), "  ", "\t")));

                //write the template in Modules
                sw.WriteLine(Regex.Replace(this.LORRITORModel.BeforeModules, "  ", "\t"));

                //write all the modules in the chosen
                foreach (TreeNode node in selectedModulesTreeView.Nodes)
                {
                    sw.WriteLine(this.formatTagContent(((Module)node.Tag).ModuleContent));
                }

                //write the rest of the file
                sw.Write(Regex.Replace(this.LORRITORModel.AfterModules, "  ", "\t"));

                sw.Flush();
                sw.Close();
                fs.Close();
                MessageBox.Show(saveFileDialog.FileName + " was successfully saved");
            }
        }

 /** 
   * Event trigger before updating the deviceds in LORRITOR
   * @post The devices content is reflects the chosen slots
   */
        private void updateDevices()
        {
            //1. add all the devices need to be added
            foreach (TreeNode node in this.selectedModulesTreeView.Nodes)
            {
                int deviceId =((Module)node.Tag).DeviceId;
                if (deviceId > 0)
                {
                    XElement deviceSlotToAdd = ((Module)node.Tag).DeviceSlotContent;
                    string moduleClass = ((Module)node.Tag).ModuleClass;
                    int deviceSlot = ((Module)node.Tag).DeviceSlotId;

                    // This is a plain text search for the Class element anywhere in the target
                    // device. Once one slot for a class is added, later modules of that class add
                    // nothing.
                    if (!this.LORRITORModel.getDevice(deviceId).ToString().Trim().Contains("<Class>" + moduleClass + "</Class>"))
                    {
                        addSlotToDevice(deviceId, deviceSlot, deviceSlotToAdd);
                    }
                }
            }
        }

        /// <summary>
        /// deviceId is the device position in the module's own file, applied by position to the
        /// template's Devices.
        /// </summary>
        private void addSlotToDevice(int deviceId, int deviceSlotId, XElement deviceSlotContent)
        {
            //iterate over Device nodes
            int currentDeviceId = 0;
            XElement lastNodeDevice = null;
            foreach (XNode devicesNode in this.LORRITORModel.Devices.Nodes()) //Devices
            {
                if (devicesNode is XElement && ((XElement)devicesNode).Name.LocalName.Equals("Device"))
                {
                    currentDeviceId ++;
                    if (currentDeviceId == deviceId)
                    {
                        addSlot((XElement)devicesNode, deviceSlotId, deviceSlotContent);
                    }
                    lastNodeDevice = (XElement)devicesNode;
                }                
            }
            if (currentDeviceId < deviceId)
            {
                addSlot(lastNodeDevice, deviceSlotId, deviceSlotContent);
            }
        }

        /// <summary>
        /// Slots are counted from 0 here, while DeviceSlotId counts from 1. DeviceSlotId 2
        /// therefore inserts after the third Slot, and with too few slots the new slot goes after
        /// the last one.
        /// </summary>
        private void addSlot(XElement nodeDevice, int deviceSlotId, XElement deviceSlotContent)
        {
            int indexCounter = 0;
            bool wasAdded = false;
            XElement lastNodeDevice = null;
            foreach (XElement nodeDeviceInnerDevice in nodeDevice.Descendants()) // Device
            {
                if (nodeDeviceInnerDevice.Name.LocalName.Equals("Slot"))
                {
                    if (indexCounter == deviceSlotId)
                    {
                        // An element that already has a parent is cloned when added, so the source
                        // file's tree stays as it was.
                        nodeDeviceInnerDevice.AddAfterSelf(deviceSlotContent);
                        wasAdded = true;
                    }
                    lastNodeDevice = nodeDeviceInnerDevice;
                    indexCounter++;                    
                }
            }
            // A device with no Slot at all receives nothing.
            if (!wasAdded && lastNodeDevice != null)
            {
                lastNodeDevice.AddAfterSelf(deviceSlotContent);
            }
        }



        /// <summary>
        /// Only the first line needs indenting; formatModuleContent already indented the rest.
        /// </summary>
        private string formatTagContent(string tag)
        {
            return "\t\t\t" + tag;
        }


        /// <summary>
        /// Shifts every line of Devices two tabs deeper.
        /// </summary>
        private string formatDevices(string tag)
        {
            return "\t\t" + Regex.Replace(Regex.Replace(tag, "  ", "\t"), "\r?\n", "\r\n\t\t");
        }
        //ModuleIdent
        //Crc32
        private void updateModuleIdentAndCRC()
        {
            List<string> newModuleIdentList = new List<string>();

            foreach (TreeNode node in this.selectedModulesTreeView.Nodes)
            {
                string moduleContent = ((Module)node.Tag).ModuleContent;
                // Strips the Module start tag line, so the CRC covers only what follows it and a
                // new start tag can be prepended. That new tag carries Crc32 only; other
                // attributes of the old tag are not kept.
                moduleContent = Regex.Replace(moduleContent, "<Module.*>\r\n", "\r\n");
                
                string existingModuleIdent;
                // The lookup uses the unmodified ModuleContent as the key. Content missing from
                // AllModuleIdent is never renumbered and is recorded as a null ident.
                bool hasSameModule = this.LORRITORModel.AllModuleIdent.TryGetValue(((Module)node.Tag).ModuleContent, out existingModuleIdent);

                bool wasChanged = false;
                //need to update the ModuleIdent
                while (hasSameModule && existingModuleIdent != null && newModuleIdentList.Contains(existingModuleIdent))
                {                    
                    wasChanged = true;
                    // The ident must be "#x" followed by hex digits. Anything else throws here,
                    // which ends the save before the output file is opened.
                    long currentModuleId = long.Parse(existingModuleIdent.Replace("#x", ""), System.Globalization.NumberStyles.HexNumber);
                    currentModuleId++;
                    string newModuleIdent = currentModuleId.ToString("X");
                    //add zeros until is 4 digit lenght
                    while (newModuleIdent.Length < (existingModuleIdent.Length - 2))
                    {
                        newModuleIdent = "0" + newModuleIdent;
                    }
                    moduleContent = moduleContent.Replace("ModuleIdent=\"" + existingModuleIdent, "ModuleIdent=\"#x" + newModuleIdent);
                    existingModuleIdent = "#x" + newModuleIdent;
                }
                newModuleIdentList.Add(existingModuleIdent);

                //revalidate Crc32
                if (wasChanged)
                {
                    // Other nodes may share this Module (the source node, the same module chosen
                    // again), so the renumbered content goes to a copy of this node's own.
                    node.Tag = ((Module)node.Tag).Copy();
                    ((Module)node.Tag).ModuleContent = updateCRC(node, moduleContent);
                }
            }
        }


        /// <summary>
        /// The CRC covers the text exactly as it will be written, including the leading CRLF and
        /// tabs, so reformatting after this step changes the content it covers.
        /// </summary>
        private string updateCRC(TreeNode node, string moduleContent)
        {
            string CRC32 = Crc32.calculateCRC32(moduleContent);
            return "<Module Crc32=\"" + CRC32 + "\">" + moduleContent;
        }

/** 
   * Event trigger to add a module to the chosen modules
   * @param Object sender of the event, EventArgs event args for event as system
   * @pre An LORRITOR has been loaded & modules chose
   * @post Updated list of chosen modules with new modules
   */
        private void addButton_Click(object sender, EventArgs e)
        {
            // Only module nodes under each file group are copied, in tree order rather than click
            // order. Highlighted group nodes themselves are skipped.
            foreach (object tvi in this.allModulesTreeView.Nodes)
            {
                foreach (TreeNode tn in ((TreeNode)tvi).Nodes)
                {
                    if (selectedNodes.Contains(tn))
                    {
                        TreeNode copy = new TreeNode(tn.Text);
                        // The copy shares the Module object; a renumbering on save gives the copy
                        // a Module of its own.
                        copy.Tag = tn.Tag;
                        this.selectedModulesTreeView.Nodes.Add(copy);
                    }
                }
            }
        }


/** 
   * Event trigger to remove a module to the chosen modules
   * @param Object sender of the event, EventArgs event args for event as system
   * @pre An LORRITOR has been loaded & modules chose
   * @post Updated list of chosen modules without removed modules
   */
        private void deleteButton_Click(object sender, EventArgs e)
        {
            // Nodes are collected first because removing them inside the loop would change the
            // collection being enumerated.
            List<TreeNode> nodesToDelete = new List<TreeNode>();

            foreach (TreeNode tn in this.selectedModulesTreeView.Nodes)
            {
                if (selectedNodes.Contains(tn))
                {
                    nodesToDelete.Add(tn);
                }
            }

            foreach (TreeNode tn in nodesToDelete)
            {
                tn.Remove();
            }
        }
/** 
   * Event for event in load LORRITOR
   * @param Object sender of the event, EventArgs event args for event as system
   */
        private void loadLORRITORButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    // Opening and closing a reader checks that the file can be opened before it is
                    // parsed.
                    var fileStream = new StreamReader(openFileDialog.FileName);
                    fileStream.Close();
                    string rootElement = "EtherCATInfo";

                    // Builds a new model, discarding all earlier groups and the chosen list. A file
                    // that does not load leaves the model shown before.
                    LORRITORModel model = new LORRITORModel(openFileDialog.FileName, openFileDialog.SafeFileName, rootElement);

                    if (model.LORRITORTemplate != null)
                    {
                        this.LORRITORModel = model;
                        this.loadLORRITORModules.Enabled = true;
                        this.saveESIbutton.Enabled = true;
                        this.addButton.Enabled = true;
                        this.allModulesTreeView.Nodes.Clear();
                        this.allModulesTreeView.Nodes.AddRange(LORRITORModel.ModulesGroups.ToArray());

                        //load all modules
                        this.selectedModulesTreeView.Nodes.Clear();
                        // Group 0 is the template's own group, so the chosen list starts with all
                        // its modules.
                        foreach (TreeNode node in LORRITORModel.ModulesGroups.ToArray()[0].Nodes) {
                            TreeNode copy = new TreeNode(node.Text);
                            copy.Tag = node.Tag;
                            this.selectedModulesTreeView.Nodes.Add(copy);
                        }
                    }
                }
                catch (System.Security.SecurityException ex)
                {
                    MessageBox.Show($"Security error.\n\nError message: {ex.Message}\n\n" +
                    $"Details:\n\n{ex.StackTrace}");
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    MessageBox.Show($"The file could not be read.\n\nError message: {ex.Message}");
                }
            }
        }


/** 
   * Event for event in load module LORRITOR
   * @param Object sender of the event, EventArgs event args for event as system
   */
        private void loadLORRITORModules_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Multiselect = true;
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    foreach (string fileName in openFileDialog.SafeFileNames)
                    {
                        // FileName is the full path of the first selected file. The other paths
                        // are built by swapping in each name, so they all use that file's folder.
                        string PathName = openFileDialog.FileName.Replace(openFileDialog.SafeFileNames[0], fileName);
                        var fileStream = new StreamReader(PathName);
                        fileStream.Close();
                        string rootElement = "EtherCATInfo";

                        if (this.LORRITORModel.LORRITORTemplate != null)
                        {
                            // Each extra file only adds a tree group; Devices and the template
                            // text stay from the template.
                            this.LORRITORModel.loadLORRITORTemplate(PathName, fileName, rootElement);
                            this.allModulesTreeView.Nodes.Clear();
                            this.allModulesTreeView.Nodes.AddRange(LORRITORModel.ModulesGroups.ToArray());
                        }
                    }
                }
                catch (System.Security.SecurityException ex)
                {
                    MessageBox.Show($"Security error.\n\nError message: {ex.Message}\n\n" +
                    $"Details:\n\n{ex.StackTrace}");
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    MessageBox.Show($"The file could not be read.\n\nError message: {ex.Message}");
                }
            }
        }
/** 
   * Catches the Before Select event and cancel it
   */
        private void treeView_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            // Cancels the user's ability to select a node with default event
            e.Cancel = true;
        }

/** 
   * Catches the Mouse Down event and chooses the highlighted nodes
   */
        private void treeView_MouseDown(object sender, MouseEventArgs e)
        {
            TreeView treeView = (TreeView)sender;
            // Add and Delete sit in the same spot, so only the one for the clicked tree is shown.
            this.addButton.Visible = sender.Equals(this.allModulesTreeView);
            this.deleteButton.Visible = !sender.Equals(this.allModulesTreeView);

            TreeNode node = treeView.GetNodeAt(e.Location);

            // there are no nodes given
            if (node == null)
            {
                // do nothing
                return;
            }

            // get flags for node selection
            bool ctrl = ModifierKeys == Keys.Control;    // control key for appending/removing nodes
            bool shift = ModifierKeys == Keys.Shift; // shift key for consecutive nodes

            if (ctrl)
            {
                // add all changes to onto a list
                List<TreeNode> addedNodes = new List<TreeNode>();
                List<TreeNode> removedNodes = new List<TreeNode>();

                if (!this.selectedNodes.Contains(node))
                {
                    // append node and descendants to the end of the list
                    addedNodes.Add(node);
                    if (node.Nodes.Count > 0)
                        foreach (TreeNode child in node.Nodes)
                            if (!addedNodes.Contains(child))
                                addedNodes.Add(child);

                    // update previous node
                    this.previousNode = node;
                }
                else
                {
                    // remove node and descendants to the end of the list
                    removedNodes.Add(node);
                    if (node.Nodes.Count > 0)
                        foreach (TreeNode child in node.Nodes)
                            if (!removedNodes.Contains(child))
                                removedNodes.Add(child);
                }

                // perform selection change with a copy of nodes
                changeSelection(treeView, addedNodes, removedNodes);
            }
            else if (shift && this.previousNode != null)
            {
                // add all changes to onto a list
                List<TreeNode> addedNodes = new List<TreeNode>();
                List<TreeNode> removedNodes = new List<TreeNode>();

                // span through all sibling nodes to check if the given node resides within
                bool appending = false;
                bool finished = false;

                TreeNodeCollection scopedNodeCollection = null;
                // A shift range only spans the anchor's siblings and only ever adds. If the
                // clicked node is not among them, the range runs from the anchor to the end of
                // that collection.
                if (this.previousNode.Parent == null)
                {
                    scopedNodeCollection = treeView.Nodes;
                }
                else
                {
                    scopedNodeCollection = this.previousNode.Parent.Nodes;
                }
                foreach (TreeNode child in scopedNodeCollection)
                {
                    // select
                    if (child == node || child == this.previousNode)
                    {
                        if (appending)
                            finished = true;
                        if (!appending)
                            appending = true;
                    }

                    // append the node
                    if (appending && !this.selectedNodes.Contains(child))
                    {
                        addedNodes.Add(child);

                        // also add all descendants of the nodes
                        if (child.Nodes.Count > 0)
                            foreach (TreeNode loopChild in child.Nodes)
                                if (appending && !addedNodes.Contains(loopChild))
                                    addedNodes.Add(loopChild);
                    }

                    // completed operation
                    if (finished) break;
                }

                // perform selection change with a copy of nodes
                if (addedNodes.Count > 0)
                {
                    changeSelection(treeView, addedNodes, removedNodes);
                }
            }
            else
            {
                // add all changes to onto a list
                List<TreeNode> addedNodes = new List<TreeNode>();
                List<TreeNode> removedNodes = new List<TreeNode>();

                // add all list items to change to a temporary list
                List<TreeNode> loopNodes = new List<TreeNode>();
                foreach (TreeNode added in this.selectedNodes)
                {
                    loopNodes.Add(added);
                }
                //  we select a highlighted element
                if (loopNodes.Contains(node) && node.BackColor != SystemColors.Highlight)
                {
                    loopNodes.Remove(node);
                    if (node.Nodes.Count > 0)
                        foreach (TreeNode child in node.Nodes)
                            if (loopNodes.Contains(child))
                                loopNodes.Remove(child);
                }
                // clicked node is not highlighted and not moved to removed list, therefor selected
                if (node.BackColor != SystemColors.Highlight)
                {
                    // append node and descendants to the end of the list
                    addedNodes.Add(node);
                    if (node.Nodes.Count > 0)
                        foreach (TreeNode child in node.Nodes)
                        {
                            if (!addedNodes.Contains(child))
                                addedNodes.Add(child);
                            if (loopNodes.Contains(child))
                                loopNodes.Remove(child);
                        }
                }

                // perform selection change with a copy of nodes
                changeSelection(treeView, addedNodes, loopNodes);

                // update previous node
                this.previousNode = node;
            }
        }
/** 
   * Switch the color of the given lists
   * @param TreeView* the treeView to change colors on
   * @param List<TreeNode>* of nodes to be added
   * @param List<TreeNode>* of nodes to be removed
   * @post colors switched
   */
        protected void changeSelection(TreeView treeView, List<TreeNode> addedNodes, List<TreeNode> removedNodes)
        {
            // loop added nodes
            foreach (TreeNode tn in addedNodes)
            {
                tn.BackColor = SystemColors.Highlight;
                tn.ForeColor = SystemColors.HighlightText;
                if (!this.selectedNodes.Contains(tn))
                    this.selectedNodes.Add(tn);
            }

            // loop removed nodes
            foreach (TreeNode tn in removedNodes)
            {
                tn.BackColor = treeView.BackColor;
                tn.ForeColor = treeView.ForeColor;
                if (this.selectedNodes.Contains(tn))
                    this.selectedNodes.Remove(tn);
            }
        }
    }
}
