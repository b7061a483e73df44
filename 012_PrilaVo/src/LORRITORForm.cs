/*
 * Lets the user load a module description file, browse its modules grouped by device in one tree,
 * and build a list of chosen modules in a second tree. Both trees cancel native selection. The
 * mouse-down handler keeps its own multi-selection in selectedNodes and paints chosen nodes in
 * highlight colors: Ctrl toggles a node, Shift extends a range from previousNode, and a plain
 * click replaces the selection. The add and delete buttons copy module nodes into the second tree
 * or remove them from it. deviceNameLabel.Tag stores the device module, set by the first module
 * added, and it decides which modules may be added afterwards.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using PrilaVo.Core;

namespace PrilaVo
{
  public class LORRITORForm : Form
  {
    /// <summary>
    /// Model built by the last successful load; it supplies the module groups shown in
    /// allModulesTreeView.
    /// </summary>
    private LORRITORModel LORRITORModel;
    /// <summary>
    /// Nodes currently painted as selected, kept in the order they were selected. It may hold nodes
    /// from both trees at once.
    /// </summary>
    private List<TreeNode> selectedNodes;
    /// <summary>
    /// Anchor for Shift-range selection. A plain click or a Ctrl-add sets it; a Ctrl-remove or a
    /// Shift range leaves it unchanged.
    /// </summary>
    private TreeNode previousNode;
    /// <summary>
    /// May be null; getLocalization then returns the key unchanged.
    /// </summary>
    private IPrilaVoLocalization Localization;
    
    #region Private properties
    private bool isNewSlaveSelected = true;
    #endregion

    #region Public properties
    public string newSlaveName { get { return newSlaveTextBox.Text; } }
    
    /// <summary>
    /// SelectedIndex is -1 when a combo box is empty, and each fill selects index 0. So this is
    /// true only after the user picks a later entry in either box.
    /// </summary>
    public bool IsSetSpeedOrPosition
    {
      get
      {
        return (speedComboBox.SelectedIndex > 0 || positionComboBox.SelectedIndex > 0 ) ? true : false;
      }
    }
    #endregion

    public LORRITORForm(IPrilaVoLocalization localization)
    {
      this.Localization = localization;
      this.selectedNodes = new List<TreeNode>();
      this.InitializeComponent();
      this.loadEvents();
    }

    /// <summary>
    /// The designer wires only the button clicks. The tree handlers are attached here, and both
    /// trees share them; each handler tells the trees apart by sender.
    /// </summary>
    private void loadEvents()
    {
      this.allModulesTreeView.BeforeSelect += new TreeViewCancelEventHandler(treeView_BeforeSelect);
      this.allModulesTreeView.MouseDown += new MouseEventHandler(treeView_MouseDown);
      this.selectedModulesTreeView.BeforeSelect += new TreeViewCancelEventHandler(treeView_BeforeSelect);
      this.selectedModulesTreeView.MouseDown += new MouseEventHandler(treeView_MouseDown);
    }

    /// <summary>
    /// Only second-level nodes (modules under a group) are copied, so selecting a group node copies
    /// nothing by itself. Group selection still works because selecting a group also selects its
    /// children. Each copy gets a new TreeNode but the same Tag, so both trees refer to one Module
    /// object.
    /// </summary>
    private void addButton_Click(object sender, EventArgs e)
    {
      foreach (TreeNode group in this.allModulesTreeView.Nodes)
      {
        foreach (TreeNode node in group.Nodes)
        {
          if (this.selectedNodes.Contains(node))
          {
            TreeNode tn2 = new TreeNode(node.Text);
            tn2.Tag = node.Tag;
            this.selectedModulesTreeView.Nodes.Add(tn2);
            // The first module added while no device is set becomes the device. Its
            // SpeedOrPositionArray fills both combo boxes, and index 0 is preselected.
            if (this.deviceNameLabel.Tag == null)
            {
              this.deviceNameLabel.Text = group.Text;
              this.deviceNameLabel.Tag = node.Tag;
              speedComboBox.Items.Clear();
              positionComboBox.Items.Clear();
              speedComboBox.Items.AddRange(((Module)node.Tag).SpeedOrPositionArray);
              positionComboBox.Items.AddRange(((Module)node.Tag).SpeedOrPositionArray);
              speedComboBox.SelectedIndex = 0;
              positionComboBox.SelectedIndex = 0;
            }
          }
        }
      }
    }

    /// <summary>
    /// Shows or hides the new-slave controls and makes room for them in selectedModulesTreeView.
    /// </summary>
    public void changeVisibleNewName(bool visible)
    {
      // True when the text box already has the requested visibility. In that case the layout shift
      // is skipped, so repeated calls with the same value do not move the tree again.
      bool pastVisible = (this.newSlaveTextBox.Visible == visible);
      this.newSlaveTextBox.Visible = visible;
      this.newSlaveNameLabel.Visible = visible;
      this.deviceLabel.Visible = visible;
      this.deviceNameLabel.Visible = visible;
      this.clearDeviceButton.Visible = visible;
      this.speedComboBox.Visible = visible;
      this.speedLabel.Visible = visible;
      this.positionComboBox.Visible = visible;
      this.positionLabel.Visible = visible;
      if (!pastVisible)
      {
        int deltaY = 33;
        int deltaHeight = 110;
        // Showing moves the tree down 33 pixels and shortens it by 110; hiding does the reverse.
        // So a show followed by a hide restores the original bounds.
        if (visible)
        {
          this.selectedModulesTreeView.Height -= deltaHeight;
          this.selectedModulesTreeView.Location = new Point(this.selectedModulesTreeView.Location.X, this.selectedModulesTreeView.Location.Y + deltaY);
        }
        else
        {
          this.selectedModulesTreeView.Height += deltaHeight;
          this.selectedModulesTreeView.Location = new Point(this.selectedModulesTreeView.Location.X, this.selectedModulesTreeView.Location.Y - deltaY);
        }
      }
    }

    private void deleteButton_Click(object sender, EventArgs e)
    {
      // Nodes are gathered first and removed afterwards, because removing a node while enumerating
      // the same Nodes collection would break the enumeration.
      List<TreeNode> nodesforRemove = new List<TreeNode>();
      foreach (TreeNode node in this.selectedModulesTreeView.Nodes)
      {
        if (this.selectedNodes.Contains(node))
        {
          nodesforRemove.Add(node);
        }
      }
      foreach (TreeNode delNode in nodesforRemove)
      {
        delNode.Remove();
      }
    }

    private void loadLORRITORButton_Click(object sender, EventArgs e)
    {
      OpenFileDialog fileDialog = new OpenFileDialog();
      DialogResult result = fileDialog.ShowDialog();
      if (result == DialogResult.OK)
      {
        try
        {
          String sheetName = "EtherCATInfo";
          // The last argument is true when the first entry of slavesComboBox is selected.
          this.LORRITORModel = new LORRITORModel(fileDialog.FileName, fileDialog.SafeFileName, sheetName, this.slavesComboBox.SelectedIndex == 0);
          if (this.LORRITORModel.LORRITORTemplate != null)
          {
            // A successful load locks the slave name and slave choice and enables import and add.
            // Reset or a security error reverses this.
            this.setEnableSlaves(false);
            this.allModulesTreeView.Nodes.Clear();
            this.allModulesTreeView.Nodes.AddRange(this.LORRITORModel.ModulesGroups.ToArray());
            this.selectedModulesTreeView.Nodes.Clear();
            if (this.LORRITORModel.ModulesGroups.Count == 0)
            {
              // The key is stored in Tag before PerformClick raises the button's Click event, so
              // any handler reading Tag during that click sees it.
              this.errorButton.Tag = "IDS_No_Available_Module";
              this.errorButton.PerformClick();
              MessageBox.Show("No available module can be imported.", "Warning");
            }
            else
            {
              // The modules of the first group are preloaded into the selected tree. The first of
              // them becomes the device unless a device is already set.
              foreach(TreeNode node in this.LORRITORModel.ModulesGroups.ToArray()[0].Nodes)
              {
                TreeNode tn2 = new TreeNode(node.Text);
                tn2.Tag = node.Tag;
                this.selectedModulesTreeView.Nodes.Add(tn2);
                if (this.deviceNameLabel.Tag == null)
                {
                  this.deviceNameLabel.Text = this.LORRITORModel.ModulesGroups.ToArray()[0].Text;
                  this.deviceNameLabel.Tag = node.Tag;
                  speedComboBox.Items.Clear();
                  positionComboBox.Items.Clear();
                  speedComboBox.Items.AddRange(((Module)node.Tag).SpeedOrPositionArray);
                  positionComboBox.Items.AddRange(((Module)node.Tag).SpeedOrPositionArray);
                  speedComboBox.SelectedIndex = 0;
                  positionComboBox.SelectedIndex = 0;
                }
              }
            }
          }
        }
        catch (System.Security.SecurityException ex)
        {
          this.setEnableSlaves(true);
          // The user lacks appropriate permissions to read files, discover paths, etc.
          MessageBox.Show($"Security error.\n\nError message: {ex.Message}\n\nDetails:\n\n{ex.StackTrace}");
        }
      }
    }

    private void treeView_BeforeSelect(object sender, TreeViewCancelEventArgs e)
    {
      // Cancelling every native selection leaves treeView_MouseDown as the only way nodes get
      // selected and highlighted.
      e.Cancel = true;
    }

    private void treeView_MouseDown(object sender, MouseEventArgs e)
    {
      TreeView treeView = (TreeView)sender;
      // These run before the hit test, so even a click on empty space switches between showing add
      // and showing delete.
      this.addButton.Visible = sender.Equals(this.allModulesTreeView);
      this.deleteButton.Visible = !sender.Equals(this.allModulesTreeView);
      TreeNode choosen = treeView.GetNodeAt(e.Location);
      
      if (choosen == null)
      {
        return;
      }
      
      // The checks use exact equality, so Ctrl+Shift counts as neither and is handled as a plain
      // click.
      bool isCtrl = Control.ModifierKeys == Keys.Control;
      bool isShift = Control.ModifierKeys == Keys.Shift;

      // Ctrl toggles the clicked node together with its direct children; grandchildren are not
      // touched.
      if (isCtrl == true)
      {
        List<TreeNode> toAddNodes = new List<TreeNode>();
        List<TreeNode> toRemoveNodes = new List<TreeNode>();

        if (!this.selectedNodes.Contains(choosen))
        {
          toAddNodes.Add(choosen);
          if (choosen.Nodes.Count > 0)
          {
            foreach (TreeNode node in choosen.Nodes)
            {
              if (!toAddNodes.Contains(node))
              {
                toAddNodes.Add(node);
              }
            }
          }
          this.previousNode = choosen;
        }
        else
        {
          toRemoveNodes.Add(choosen);
          if (choosen.Nodes.Count > 0)
          {
            foreach (TreeNode node in choosen.Nodes)
            {
              if (!toRemoveNodes.Contains(node))
              {
                toRemoveNodes.Add(node);
              }
            }
          }
        }
        this.changeSelection(treeView, toAddNodes, toRemoveNodes);
        return;
      }
      else if (isShift == true && this.previousNode != null)
      {
        List<TreeNode> toShiftSelectionNodes = new List<TreeNode>();
        List<TreeNode> toShiftDeselectionNodes = new List<TreeNode>();
        bool isSelectingNode = false;
        bool isEnd = false;
        TreeNodeCollection nodes = null;
        if (this.previousNode.Parent == null)
        {
          nodes = treeView.Nodes;
        }
        else
        {
          nodes = this.previousNode.Parent.Nodes;
        }
        foreach (TreeNode node in nodes)
        {
          if (node.Equals(choosen) || node.Equals(this.previousNode))
          {
            if (isSelectingNode)
            {
              isEnd = true;
            }
            if (!isSelectingNode)
            {
              isSelectingNode = true;
            } 
          }
          if (isSelectingNode && !this.selectedNodes.Contains(node))
          {
            toShiftSelectionNodes.Add(node);
            if (node.Nodes.Count > 0)
            {
              foreach (TreeNode childNode in node.Nodes)
              {
                if (isSelectingNode && !toShiftSelectionNodes.Contains(childNode))
                {
                  toShiftSelectionNodes.Add(childNode);
                }
              }
            }
          }
          if (isEnd)
          {
            break;
          }
        }
        if (toShiftSelectionNodes.Count > 0)
        {
          this.changeSelection(treeView, toShiftSelectionNodes, toShiftDeselectionNodes);
          return;
        }
      }
      else
      {
        // A plain click starts by marking every selected node for removal. If the clicked node is
        // already highlighted it is not re-added, so clicking it clears the whole selection. For
        // example, with {A, B} selected, clicking A leaves nothing selected, while clicking an
        // unselected C leaves C and its children selected.
        List<TreeNode> toAddNodes = new List<TreeNode>();
        List<TreeNode> toRemoveNodes = new List<TreeNode>();
        foreach (TreeNode node in this.selectedNodes)
        {
          toRemoveNodes.Add(node);
        }
        if (toRemoveNodes.Contains(choosen) && choosen.BackColor != SystemColors.Highlight)
        {
          toRemoveNodes.Remove(choosen);
          if (choosen.Nodes.Count > 0)
          {
            foreach (TreeNode node in choosen.Nodes)
            {
              if (toRemoveNodes.Contains(node))
              {
                toRemoveNodes.Remove(node);
              }
            }
          }
        }
        if (choosen.BackColor != SystemColors.Highlight)
        {
          toAddNodes.Add(choosen);
          if (choosen.Nodes.Count > 0)
          {
            foreach (TreeNode node in choosen.Nodes)
            {
              if (!toAddNodes.Contains(node))
              {
                toAddNodes.Add(node);
              }
              if (toRemoveNodes.Contains(node))
              {
                toRemoveNodes.Remove(node);
              }
            }
          }
        }
        // While the new-slave controls are shown, add is allowed when no device is set yet, or
        // when the clicked module's ModuleIdent is in the device's SiblingsModuleIdents. Group
        // nodes with a null Tag disable it.
        if (this.newSlaveNameLabel.Visible)
        {
          Module selectedModule = (Module)choosen.Tag;
          if (this.SlaveModule == null)
          {
            this.addButton.Enabled = true;
          }
          else
          {
            if (selectedModule != null && this.SlaveModule.SiblingsModuleIdents.Contains(selectedModule.ModuleIdent))
            {
              this.addButton.Enabled = true;
            }
            else
            {
              this.addButton.Enabled = false;
            }
          }
        }
        this.changeSelection(treeView, toAddNodes, toRemoveNodes);
        this.previousNode = choosen;
      }
    }

    /// <summary>
    /// Additions are applied before removals, so a node in both lists ends deselected. The
    /// plain-click path strips the clicked node's children from the removal list for this reason.
    /// Deselected nodes take the colors of the tree passed in.
    /// </summary>
    protected void changeSelection(TreeView treeView, List<TreeNode> addedNodes, List<TreeNode> removedNodes)
    {
      foreach (TreeNode node in addedNodes)
      {
        node.BackColor = SystemColors.Highlight;
        node.ForeColor = SystemColors.HighlightText;
        if (!this.selectedNodes.Contains(node))
        {
          this.selectedNodes.Add(node);
        }
      }
      foreach (TreeNode node in removedNodes)
      {
        node.BackColor = treeView.BackColor;
        node.ForeColor = treeView.ForeColor;
        if (this.selectedNodes.Contains(node))
        {
          this.selectedNodes.Remove(node);
        }
      }
    }

    /// <summary>
    /// Clears both trees and the device, and unlocks the slave inputs so a new load can start from
    /// scratch.
    /// </summary>
    private void resetButton_Click(object sender, EventArgs e)
    {
      this.allModulesTreeView.Nodes.Clear();
      this.selectedModulesTreeView.Nodes.Clear();
      this.deviceNameLabel.Text = "";
      this.deviceNameLabel.Tag = null;
      speedComboBox.Items.Clear();
      positionComboBox.Items.Clear();
      this.setEnableSlaves(true);
    }

    /// <summary>
    /// Puts the form into one of two opposite states: slave name and choice are editable, or import
    /// and add are usable.
    /// </summary>
    private void setEnableSlaves(bool enabled)
    {
      this.newSlaveTextBox.Enabled = enabled;
      this.slavesComboBox.Enabled = enabled;
      this.importESIbutton.Enabled = !enabled;
      this.addButton.Enabled = !enabled;
    }

    /// <summary>
    /// Unlike reset, this keeps the loaded module tree and the slave lock; only the chosen list and
    /// the device are cleared.
    /// </summary>
    private void clearDeviceButton_Click(object sender, EventArgs e)
    {
      this.selectedModulesTreeView.Nodes.Clear();
      this.deviceNameLabel.Text = "";
      this.deviceNameLabel.Tag = null;
      speedComboBox.Items.Clear();
      positionComboBox.Items.Clear();
    }

    #region Windows Form Designer generated form controls
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Button loadLORRITORButton;
    private System.Windows.Forms.TreeView allModulesTreeView;
    private System.Windows.Forms.Button addButton;
    private System.Windows.Forms.Button deleteButton;
    private System.Windows.Forms.TreeView selectedModulesTreeView;
    private System.Windows.Forms.Button importESIbutton;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.ComboBox slavesComboBox;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.Label newSlaveNameLabel;
    private System.Windows.Forms.TextBox newSlaveTextBox;
    private System.Windows.Forms.Button resetButton;
    public System.Windows.Forms.Button errorButton;
    private System.Windows.Forms.Label deviceLabel;
    private System.Windows.Forms.Button clearDeviceButton;
    private System.Windows.Forms.Label deviceNameLabel;
    private System.Windows.Forms.Label positionLabel;
    private System.Windows.Forms.Label speedLabel;
    private System.Windows.Forms.ComboBox speedComboBox;
    private System.Windows.Forms.ComboBox positionComboBox;
    #endregion

    /// <summary>
    /// Returns the localized text for the key, or the key itself when no localization was supplied.
    /// </summary>
    private string getLocalization(string IDS_string)
    {
      if (Localization == null)
      {
        return IDS_string;
      }
      else
      {
        return Localization.getText(IDS_string);
      }
    }

    #region Windows Form Disposer
    /// <summary>
    /// Overrides the form disposer to clean up any components used. 
    /// </summary>
    /// <param name="disposing">Set to true if the component should be disposed</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
    #endregion
    #region Windows Form Designer generated code

    /// <summary>
    /// Sizes, positions and texts come from the form's resources through ApplyResources. Only
    /// button clicks are wired here; importESIbutton gets no handler, and callers reach it through
    /// ImportLORRITORButton.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LORRITORForm));
      this.loadLORRITORButton = new System.Windows.Forms.Button();
      this.allModulesTreeView = new System.Windows.Forms.TreeView();
      this.addButton = new System.Windows.Forms.Button();
      this.deleteButton = new System.Windows.Forms.Button();
      this.selectedModulesTreeView = new System.Windows.Forms.TreeView();
      this.importESIbutton = new System.Windows.Forms.Button();
      this.label1 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.slavesComboBox = new System.Windows.Forms.ComboBox();
      this.label3 = new System.Windows.Forms.Label();
      this.newSlaveNameLabel = new System.Windows.Forms.Label();
      this.newSlaveTextBox = new System.Windows.Forms.TextBox();
      this.resetButton = new System.Windows.Forms.Button();
      this.errorButton = new System.Windows.Forms.Button();
      this.deviceLabel = new System.Windows.Forms.Label();
      this.clearDeviceButton = new System.Windows.Forms.Button();
      this.deviceNameLabel = new System.Windows.Forms.Label();
      this.positionLabel = new System.Windows.Forms.Label();
      this.speedLabel = new System.Windows.Forms.Label();
      this.speedComboBox = new System.Windows.Forms.ComboBox();
      this.positionComboBox = new System.Windows.Forms.ComboBox();
      this.SuspendLayout();
      // 
      // loadLORRITORButton
      // 
      this.loadLORRITORButton.Cursor = System.Windows.Forms.Cursors.Hand;
      resources.ApplyResources(this.loadLORRITORButton, "loadLORRITORButton");
      this.loadLORRITORButton.Name = "loadLORRITORButton";
      this.loadLORRITORButton.UseVisualStyleBackColor = true;
      this.loadLORRITORButton.Click += new System.EventHandler(this.loadLORRITORButton_Click);
      // 
      // allModulesTreeView
      // 
      this.allModulesTreeView.BackColor = System.Drawing.SystemColors.Window;
      this.allModulesTreeView.Cursor = System.Windows.Forms.Cursors.Hand;
      resources.ApplyResources(this.allModulesTreeView, "allModulesTreeView");
      this.allModulesTreeView.Name = "allModulesTreeView";
      this.allModulesTreeView.ShowPlusMinus = false;
      // 
      // addButton
      // 
      this.addButton.Cursor = System.Windows.Forms.Cursors.Hand;
      resources.ApplyResources(this.addButton, "addButton");
      this.addButton.Name = "addButton";
      this.addButton.UseVisualStyleBackColor = true;
      this.addButton.Click += new System.EventHandler(this.addButton_Click);
      // 
      // deleteButton
      // 
      this.deleteButton.Cursor = System.Windows.Forms.Cursors.Hand;
      resources.ApplyResources(this.deleteButton, "deleteButton");
      this.deleteButton.Name = "deleteButton";
      this.deleteButton.UseVisualStyleBackColor = true;
      this.deleteButton.Click += new System.EventHandler(this.deleteButton_Click);
      // 
      // selectedModulesTreeView
      // 
      this.selectedModulesTreeView.Cursor = System.Windows.Forms.Cursors.Hand;
      resources.ApplyResources(this.selectedModulesTreeView, "selectedModulesTreeView");
      this.selectedModulesTreeView.Name = "selectedModulesTreeView";
      // 
      // importESIbutton
      // 
      this.importESIbutton.Cursor = System.Windows.Forms.Cursors.Hand;
      resources.ApplyResources(this.importESIbutton, "importESIbutton");
      this.importESIbutton.Name = "importESIbutton";
      this.importESIbutton.UseVisualStyleBackColor = true;
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // slavesComboBox
      // 
      this.slavesComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.slavesComboBox.FormattingEnabled = true;
      resources.ApplyResources(this.slavesComboBox, "slavesComboBox");
      this.slavesComboBox.Name = "slavesComboBox";
      // 
      // label3
      // 
      resources.ApplyResources(this.label3, "label3");
      this.label3.Name = "label3";
      // 
      // newSlaveNameLabel
      // 
      resources.ApplyResources(this.newSlaveNameLabel, "newSlaveNameLabel");
      this.newSlaveNameLabel.Name = "newSlaveNameLabel";
      // 
      // newSlaveTextBox
      // 
      resources.ApplyResources(this.newSlaveTextBox, "newSlaveTextBox");
      this.newSlaveTextBox.Name = "newSlaveTextBox";
      // 
      // resetButton
      // 
      this.resetButton.Cursor = System.Windows.Forms.Cursors.Hand;
      resources.ApplyResources(this.resetButton, "resetButton");
      this.resetButton.Name = "resetButton";
      this.resetButton.UseVisualStyleBackColor = true;
      this.resetButton.Click += new System.EventHandler(this.resetButton_Click);
      // 
      // errorButton
      // 
      this.errorButton.CausesValidation = false;
      this.errorButton.Cursor = System.Windows.Forms.Cursors.Hand;
      resources.ApplyResources(this.errorButton, "errorButton");
      this.errorButton.Name = "errorButton";
      this.errorButton.TabStop = false;
      this.errorButton.UseMnemonic = false;
      this.errorButton.UseVisualStyleBackColor = false;
      // 
      // deviceLabel
      // 
      resources.ApplyResources(this.deviceLabel, "deviceLabel");
      this.deviceLabel.Name = "deviceLabel";
      // 
      // clearDeviceButton
      // 
      this.clearDeviceButton.Cursor = System.Windows.Forms.Cursors.Hand;
      resources.ApplyResources(this.clearDeviceButton, "clearDeviceButton");
      this.clearDeviceButton.Name = "clearDeviceButton";
      this.clearDeviceButton.UseVisualStyleBackColor = true;
      this.clearDeviceButton.Click += new System.EventHandler(this.clearDeviceButton_Click);
      // 
      // deviceNameLabel
      // 
      resources.ApplyResources(this.deviceNameLabel, "deviceNameLabel");
      this.deviceNameLabel.Name = "deviceNameLabel";
      // 
      // positionLabel
      // 
      resources.ApplyResources(this.positionLabel, "positionLabel");
      this.positionLabel.Name = "positionLabel";
      // 
      // speedLabel
      // 
      resources.ApplyResources(this.speedLabel, "speedLabel");
      this.speedLabel.Name = "speedLabel";
      // 
      // speedComboBox
      // 
      this.speedComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.speedComboBox.FormattingEnabled = true;
      resources.ApplyResources(this.speedComboBox, "speedComboBox");
      this.speedComboBox.Name = "speedComboBox";
      // 
      // positionComboBox
      // 
      this.positionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.positionComboBox.FormattingEnabled = true;
      resources.ApplyResources(this.positionComboBox, "positionComboBox");
      this.positionComboBox.Name = "positionComboBox";
      // 
      // LORRITORForm
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.SystemColors.ButtonHighlight;
      this.Controls.Add(this.positionComboBox);
      this.Controls.Add(this.speedComboBox);
      this.Controls.Add(this.speedLabel);
      this.Controls.Add(this.positionLabel);
      this.Controls.Add(this.deviceNameLabel);
      this.Controls.Add(this.clearDeviceButton);
      this.Controls.Add(this.deviceLabel);
      this.Controls.Add(this.resetButton);
      this.Controls.Add(this.newSlaveTextBox);
      this.Controls.Add(this.newSlaveNameLabel);
      this.Controls.Add(this.label3);
      this.Controls.Add(this.slavesComboBox);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.importESIbutton);
      this.Controls.Add(this.selectedModulesTreeView);
      this.Controls.Add(this.deleteButton);
      this.Controls.Add(this.addButton);
      this.Controls.Add(this.allModulesTreeView);
      this.Controls.Add(this.loadLORRITORButton);
      this.Controls.Add(this.errorButton);
      this.Name = "LORRITORForm";
      this.ShowIcon = false;
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion

    public ComboBox SlavesComboBox
    {
      get { return this.slavesComboBox; }
    }
    public Button ImportLORRITORButton
    {
      get { return this.importESIbutton; }
    }
    public Button ErrorButton
    {
      get { return this.errorButton; }
    }
    /// <summary>
    /// Reads the device module stored in deviceNameLabel.Tag, which is set when modules are added
    /// or preloaded and cleared by reset or clear-device.
    /// </summary>
    public Module SlaveModule
    {
      get
      {
        if (this.deviceNameLabel.Tag != null)
        {
          return (Module)this.deviceNameLabel.Tag;
        }
        return null;
      }
    }
    /// <summary>
    /// Returns the modules in the order of the selected tree. Each node's text is written into its
    /// Module's ModuleName first, and because the Tag is shared, the module seen from
    /// allModulesTreeView changes too.
    /// </summary>
    public List<Module> selectedModules()
    {
      List<Module> modules = new List<Module>();
      foreach (TreeNode node in this.selectedModulesTreeView.Nodes)
      {
        ((Module)node.Tag).ModuleName = node.Text;
        modules.Add((Module)node.Tag);
      }
      return modules;
    }
  }
}
