/*
 * Builds the export dialog's window: menus, parameter grid, tree, status strip and option
 * controls, with their events wired to handlers of this partial class.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using System.Timers;
using System.Threading;
using Diagnosis;
using Scope;
using System.Reflection;
using System.Media;
using LibSMXReport;

namespace SMXDeviceInterface
{
    /// <summary>
    /// Form class for Export Dialog Form
    /// </summary>
    public partial class ExportDialogForm : System.Windows.Forms.Form
    {
        #region PRIVATE_METHODS
        /// <summary>
        /// Layout is suspended before any property is set and resumed at the end, so the controls
        /// are laid out once.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportDialogForm));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();

            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();


            this.IconsimageList = new System.Windows.Forms.ImageList(this.components);
            this.BigIconsimageList = new System.Windows.Forms.ImageList(this.components);
            this.FlagsImageList = new System.Windows.Forms.ImageList(this.components);
            this.GridcontextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.UndoselectedtoolStripMenuItemContext = new System.Windows.Forms.ToolStripMenuItem();
            this.undoGlobalToolStripMenuItemContext = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.changeValueToolStripMenuItemContext = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.resetToOriginalSelectedToolStripMenuItemContext = new System.Windows.Forms.ToolStripMenuItem();
            this.resetToOriginalGlobalToolStripMenuItemContext = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.SelectAlltoolStripMenuItemContext = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.activateSelectedToolStripMenuItemContext = new System.Windows.Forms.ToolStripMenuItem();
            this.activateAllToolStripMenuItemContext = new System.Windows.Forms.ToolStripMenuItem();
            this.activateGlobalToolStripMenuItemContext = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.deactivateSelectedToolStripMenuItemContext = new System.Windows.Forms.ToolStripMenuItem();
            this.deactivateAllToolStripMenuItemContext = new System.Windows.Forms.ToolStripMenuItem();
            this.deactivateGlobalToolStripMenuItemContext = new System.Windows.Forms.ToolStripMenuItem();
            this.TabimageList = new System.Windows.Forms.ImageList(this.components);
            this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.undoSelectedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.undoGlobalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem8 = new System.Windows.Forms.ToolStripSeparator();
            this.changeValueToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.resetToOriginalSelectedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.resetToOriginalGlobalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.selectAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem11 = new System.Windows.Forms.ToolStripSeparator();
            this.activateSelectedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.activateAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.activateGlobalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem10 = new System.Windows.Forms.ToolStripSeparator();
            this.deactivateSelectedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deactivateAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deactivateGlobalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem9 = new System.Windows.Forms.ToolStripSeparator();
            this.lockValuesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.unlockValuesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.languagesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deutschToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.englishToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.versionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.alwaysOnTopToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ConnectionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SettingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.connectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.disconnectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
            this.runToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.stopToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripSeparator();
            this.sendConfigToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sendSerialToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sendPRFTableToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sendPDFTableToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sendSMFMartixToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripSeparator();
            this.sendToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.UL_configurationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.UL_programToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.UL_pRFTableToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.UL_pDFTableToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.UL_sMFMatrixToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.readToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.DL_configurationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.DL_programToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.DL_pRFTableToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.DL_pDFTableToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.DL_sMFMatrixToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.prfSmfCRCToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fRamDiagToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem7 = new System.Windows.Forms.ToolStripSeparator();
            this.recoverFromDeviceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.validationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.generateExportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.validateAndSaveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.generatePMTReportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.lockConfigToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.generateReportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.debugToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deviceMonitorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showingCaseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deviceToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.exportToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.pMTToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.uploadCurrentConfigurationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pRFSMFEditorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem12 = new System.Windows.Forms.ToolStripSeparator();
            this.firmwareToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.readFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sendFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sendWithCRCToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showCRCToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.edtorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.reportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deviceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pMTToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.completeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.resetCachePasswordToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.oKToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.denyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.allowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.configurationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.programToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cachePRFToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.prfToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sMFToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.offsetTableToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.readCompactToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.writeCompactToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem13 = new System.Windows.Forms.ToolStripSeparator();
            this.readModularToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sendModularToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.readTestModularToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sendPMTCRCModularToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.emptyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.binaryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.readToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.sendOriginalConfigToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.modularToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.compactToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.readFRAMToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.NetworkConfigToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.readToolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.sendToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.Statustimer = new System.Windows.Forms.Timer(this.components);
            this.DeviceProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.ConnectiontoolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.TransmittoolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.StatustoolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.MediatoolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.MainstatusStrip = new System.Windows.Forms.StatusStrip();
            this.DUStatustoolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.DescStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.DLocktoolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.MaintabControl = new SMXDeviceInterface.FixedTabControl();
            this.ParameterstabPage = new System.Windows.Forms.TabPage();
            this.MainsplitContainer = new System.Windows.Forms.SplitContainer();
            this.ParameterCounterlabel = new System.Windows.Forms.Label();
            this.ElementstreeView = new System.Windows.Forms.TreeView();
            this.ParametersdataGridView = new System.Windows.Forms.DataGridView();
            this.ActiveColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.NameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.RengeFagColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.ValColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Minimum = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.MaxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.UnitColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Description = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Configurationpanel = new System.Windows.Forms.Panel();
            this.LockpictureBox = new System.Windows.Forms.PictureBox();
            this.Titlelabel = new System.Windows.Forms.Label();
            this.ElementSymbolpictureBox = new System.Windows.Forms.PictureBox();
            this.CycleTimelabel = new System.Windows.Forms.Label();
            this.StatuspictureBox = new System.Windows.Forms.PictureBox();
            this.ErrorpictureBox = new System.Windows.Forms.PictureBox();
            this.P_CompleteReportOpen = new System.Windows.Forms.Button();
            this.P_ValidationReportOpen = new System.Windows.Forms.Button();
            this.P_SavecheckBox = new System.Windows.Forms.CheckBox();
            this.P_PMTReportOpen = new System.Windows.Forms.Button();
            this.P_ReportTypecomboBox = new System.Windows.Forms.ComboBox();
            this.P_PMTReportTypecomboBox = new System.Windows.Forms.ComboBox();
            this.P_GenerateReportcheckBox = new System.Windows.Forms.CheckBox();
            this.P_GenerateCompleteReportcheckBox = new System.Windows.Forms.CheckBox();
            this.P_GeneratePMTReportcheckBox = new System.Windows.Forms.CheckBox();
            this.P_LockcheckBox = new System.Windows.Forms.CheckBox();
            this.P_SendSMFcheckBox = new System.Windows.Forms.CheckBox();
            this.P_SendPDFcheckBox = new System.Windows.Forms.CheckBox();
            this.P_SendPRFcheckBox = new System.Windows.Forms.CheckBox();
            this.P_ConfigcheckBox = new System.Windows.Forms.CheckBox();
            this.E_PRFMessageCRClabel = new System.Windows.Forms.Label();
            this.E_ValidationReportOpen = new System.Windows.Forms.Button();
            this.E_ExportReportOpen = new System.Windows.Forms.Button();
            this.E_ReportTypecomboBox = new System.Windows.Forms.ComboBox();
            this.E_ExportReportTypecomboBox = new System.Windows.Forms.ComboBox();
            this.E_GenerateReportcheckBox = new System.Windows.Forms.CheckBox();
            this.E_GenerateExportReportcheckBox = new System.Windows.Forms.CheckBox();
            this.E_ValidateSavecheckBox = new System.Windows.Forms.CheckBox();
            this.E_SendSMFcheckBox = new System.Windows.Forms.CheckBox();
            this.E_SendPDFcheckBox = new System.Windows.Forms.CheckBox();
            this.E_SendPRFcheckBox = new System.Windows.Forms.CheckBox();
            this.E_GenerateExportcheckBox = new System.Windows.Forms.CheckBox();
            this.D_ValidationReportOpen = new System.Windows.Forms.Button();
            this.D_ReportTypecomboBox = new System.Windows.Forms.ComboBox();
            this.D_LockcheckBox = new System.Windows.Forms.CheckBox();
            this.D_GotoRUNcheckBox = new System.Windows.Forms.CheckBox();
            this.D_GenerateReportcheckBox = new System.Windows.Forms.CheckBox();
            this.D_SendSMFcheckBox = new System.Windows.Forms.CheckBox();
            this.D_SendPDFcheckBox = new System.Windows.Forms.CheckBox();
            this.D_SendPRFcheckBox = new System.Windows.Forms.CheckBox();
            this.D_ConfigcheckBox = new System.Windows.Forms.CheckBox();
            this.ContactDetailsgroupBox = new System.Windows.Forms.GroupBox();
            this.InstallationtextBox = new System.Windows.Forms.TextBox();
            this.InstallationLabel = new System.Windows.Forms.Label();
            this.FaxcheckBox4 = new System.Windows.Forms.CheckBox();
            this.Customerlabel = new System.Windows.Forms.Label();
            this.FaxcheckBox3 = new System.Windows.Forms.CheckBox();
            this.Versionlabel = new System.Windows.Forms.Label();
            this.FaxcheckBox2 = new System.Windows.Forms.CheckBox();
            this.Phonelabel1 = new System.Windows.Forms.Label();
            this.FaxcheckBox1 = new System.Windows.Forms.CheckBox();
            this.VersiontextBox = new System.Windows.Forms.TextBox();
            this.InstallercheckBox = new System.Windows.Forms.CheckBox();
            this.Phonelabel2 = new System.Windows.Forms.Label();
            this.AKZcheckBox = new System.Windows.Forms.CheckBox();
            this.AKZlabel = new System.Windows.Forms.Label();
            this.SuppliercheckBox = new System.Windows.Forms.CheckBox();
            this.Phonelabel3 = new System.Windows.Forms.Label();
            this.PhonecheckBox4 = new System.Windows.Forms.CheckBox();
            this.PhonetextBox1 = new System.Windows.Forms.TextBox();
            this.PhonecheckBox3 = new System.Windows.Forms.CheckBox();
            this.Phonelabel4 = new System.Windows.Forms.Label();
            this.PhonecheckBox2 = new System.Windows.Forms.CheckBox();
            this.Faxlabel1 = new System.Windows.Forms.Label();
            this.PhonecheckBox1 = new System.Windows.Forms.CheckBox();
            this.PhonetextBox2 = new System.Windows.Forms.TextBox();
            this.CustomercheckBox = new System.Windows.Forms.CheckBox();
            this.AKZtextBox = new System.Windows.Forms.TextBox();
            this.VersioncheckBox = new System.Windows.Forms.CheckBox();
            this.PhonetextBox3 = new System.Windows.Forms.TextBox();
            this.InstallationcheckBox = new System.Windows.Forms.CheckBox();
            this.Faxlabel2 = new System.Windows.Forms.Label();
            this.InstallertextBox = new System.Windows.Forms.TextBox();
            this.PhonetextBox4 = new System.Windows.Forms.TextBox();
            this.SuppliertextBox = new System.Windows.Forms.TextBox();
            this.FaxtextBox1 = new System.Windows.Forms.TextBox();
            this.Installerlabel = new System.Windows.Forms.Label();
            this.Faxlabel3 = new System.Windows.Forms.Label();
            this.CustomertextBox = new System.Windows.Forms.TextBox();
            this.FaxtextBox2 = new System.Windows.Forms.TextBox();
            this.Supplierlabel = new System.Windows.Forms.Label();
            this.Faxlabel4 = new System.Windows.Forms.Label();
            this.FaxtextBox4 = new System.Windows.Forms.TextBox();
            this.FaxtextBox3 = new System.Windows.Forms.TextBox();
            this.DescriptionsgroupBox = new System.Windows.Forms.GroupBox();
            this.EndCustomertextBox = new System.Windows.Forms.TextBox();
            this.EndCustomerlabel = new System.Windows.Forms.Label();
            this.FunctionalcharacteristictextBox = new System.Windows.Forms.TextBox();
            this.HardwarecheckBox = new System.Windows.Forms.CheckBox();
            this.Labellinglabel = new System.Windows.Forms.Label();
            this.Desclabel = new System.Windows.Forms.Label();
            this.HardwaretextBox = new System.Windows.Forms.TextBox();
            this.Datelabel = new System.Windows.Forms.Label();
            this.Configurationlabel = new System.Windows.Forms.Label();
            this.DesctextBox = new System.Windows.Forms.TextBox();
            this.Hardwarelabel = new System.Windows.Forms.Label();
            this.Functionalcharacteristicslabel = new System.Windows.Forms.Label();
            this.DesccheckBox = new System.Windows.Forms.CheckBox();
            this.DatetextBox = new System.Windows.Forms.TextBox();
            this.ConfigurationtextBox = new System.Windows.Forms.TextBox();
            this.FunctionalcharacteristiccheckBox = new System.Windows.Forms.CheckBox();
            this.InstallercheckBox_Des = new System.Windows.Forms.CheckBox();
            this.Locationlabel = new System.Windows.Forms.Label();
            this.LabellingtextBox = new System.Windows.Forms.TextBox();
            this.Installerlabel_Des = new System.Windows.Forms.Label();
            this.LocationtextBox = new System.Windows.Forms.TextBox();
            this.LocationcheckBox = new System.Windows.Forms.CheckBox();
            this.InstallertextBox_Des = new System.Windows.Forms.TextBox();
            this.DatecheckBox = new System.Windows.Forms.CheckBox();
            this.EndCustomercheckBox = new System.Windows.Forms.CheckBox();
            this.ConfigurationcheckBox = new System.Windows.Forms.CheckBox();
            this.LabellingcheckBox = new System.Windows.Forms.CheckBox();
            this.buttonClose = new System.Windows.Forms.Button();
            this.buttonExport = new System.Windows.Forms.Button();
            this.buttonExportPMT = new System.Windows.Forms.Button();
            this.GridcontextMenuStrip.SuspendLayout();
            this.MainstatusStrip.SuspendLayout();
            this.MaintabControl.SuspendLayout();
            this.ParameterstabPage.SuspendLayout();
            this.MainsplitContainer.Panel1.SuspendLayout();
            this.MainsplitContainer.Panel2.SuspendLayout();
            this.MainsplitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ParametersdataGridView)).BeginInit();
            this.Configurationpanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.LockpictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ElementSymbolpictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.StatuspictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ErrorpictureBox)).BeginInit();
            this.ContactDetailsgroupBox.SuspendLayout();
            this.DescriptionsgroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // IconsimageList
            // 
            this.IconsimageList.Images.AddStrip(new System.Drawing.Bitmap(64, 16));
            this.IconsimageList.TransparentColor = System.Drawing.Color.Transparent;
            this.IconsimageList.Images.SetKeyName(0, "Null");
            this.IconsimageList.Images.SetKeyName(1, "Pointer");
            this.IconsimageList.Images.SetKeyName(2, "Lock");
            this.IconsimageList.Images.SetKeyName(3, "Unlock");
            // 
            // BigIconsimageList
            // 
            this.BigIconsimageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.BigIconsimageList.ImageSize = new System.Drawing.Size(64, 64);
            this.BigIconsimageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // FlagsImageList
            // 
            this.FlagsImageList.Images.AddStrip(new System.Drawing.Bitmap(32, 16));
            this.FlagsImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.FlagsImageList.Images.SetKeyName(0, "deu.png");
            this.FlagsImageList.Images.SetKeyName(1, "Eng");
            // 
            // GridcontextMenuStrip
            // 
            this.GridcontextMenuStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.GridcontextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.UndoselectedtoolStripMenuItemContext,
            this.undoGlobalToolStripMenuItemContext,
            this.toolStripSeparator3,
            this.changeValueToolStripMenuItemContext,
            this.toolStripSeparator4,
            this.resetToOriginalSelectedToolStripMenuItemContext,
            this.resetToOriginalGlobalToolStripMenuItemContext,
            this.toolStripSeparator5,
            this.SelectAlltoolStripMenuItemContext,
            this.toolStripSeparator6,
            this.activateSelectedToolStripMenuItemContext,
            this.activateAllToolStripMenuItemContext,
            this.activateGlobalToolStripMenuItemContext,
            this.toolStripSeparator7,
            this.deactivateSelectedToolStripMenuItemContext,
            this.deactivateAllToolStripMenuItemContext,
            this.deactivateGlobalToolStripMenuItemContext});
            this.GridcontextMenuStrip.Name = "GridcontextMenuStrip";
            this.GridcontextMenuStrip.Size = new System.Drawing.Size(259, 322);
            // 
            // UndoselectedtoolStripMenuItemContext
            // 
            this.UndoselectedtoolStripMenuItemContext.Name = "UndoselectedtoolStripMenuItemContext";
            this.UndoselectedtoolStripMenuItemContext.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Z)));
            this.UndoselectedtoolStripMenuItemContext.Size = new System.Drawing.Size(258, 24);
            this.UndoselectedtoolStripMenuItemContext.Text = "Undo (Selected)";
            this.UndoselectedtoolStripMenuItemContext.Click += new System.EventHandler(this.undoSelectedToolStripMenuItem_Click);
            // 
            // undoGlobalToolStripMenuItemContext
            // 
            this.undoGlobalToolStripMenuItemContext.Name = "undoGlobalToolStripMenuItemContext";
            this.undoGlobalToolStripMenuItemContext.Size = new System.Drawing.Size(258, 24);
            this.undoGlobalToolStripMenuItemContext.Text = "Undo (Global)";
            this.undoGlobalToolStripMenuItemContext.Click += new System.EventHandler(this.undoGlobalToolStripMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(255, 6);
            // 
            // changeValueToolStripMenuItemContext
            // 
            this.changeValueToolStripMenuItemContext.Name = "changeValueToolStripMenuItemContext";
            this.changeValueToolStripMenuItemContext.ShortcutKeys = System.Windows.Forms.Keys.F2;
            this.changeValueToolStripMenuItemContext.Size = new System.Drawing.Size(258, 24);
            this.changeValueToolStripMenuItemContext.Text = "Change Value";
            this.changeValueToolStripMenuItemContext.Click += new System.EventHandler(this.changeValueToolStripMenuItem_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(255, 6);
            // 
            // resetToOriginalSelectedToolStripMenuItemContext
            // 
            this.resetToOriginalSelectedToolStripMenuItemContext.Name = "resetToOriginalSelectedToolStripMenuItemContext";
            this.resetToOriginalSelectedToolStripMenuItemContext.Size = new System.Drawing.Size(258, 24);
            this.resetToOriginalSelectedToolStripMenuItemContext.Text = "Reset to original (Selected)";
            this.resetToOriginalSelectedToolStripMenuItemContext.Click += new System.EventHandler(this.resetToOriginalSelectedToolStripMenuItem_Click);
            // 
            // resetToOriginalGlobalToolStripMenuItemContext
            // 
            this.resetToOriginalGlobalToolStripMenuItemContext.Name = "resetToOriginalGlobalToolStripMenuItemContext";
            this.resetToOriginalGlobalToolStripMenuItemContext.Size = new System.Drawing.Size(258, 24);
            this.resetToOriginalGlobalToolStripMenuItemContext.Text = "Reset to original (Global)";
            this.resetToOriginalGlobalToolStripMenuItemContext.Click += new System.EventHandler(this.resetToOroginalGlobalToolStripMenuItem_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(255, 6);
            // 
            // SelectAlltoolStripMenuItemContext
            // 
            this.SelectAlltoolStripMenuItemContext.Name = "SelectAlltoolStripMenuItemContext";
            this.SelectAlltoolStripMenuItemContext.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.A)));
            this.SelectAlltoolStripMenuItemContext.Size = new System.Drawing.Size(258, 24);
            this.SelectAlltoolStripMenuItemContext.Text = "Select All";
            this.SelectAlltoolStripMenuItemContext.Click += new System.EventHandler(this.selectAllToolStripMenuItem_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(255, 6);
            // 
            // activateSelectedToolStripMenuItemContext
            // 
            this.activateSelectedToolStripMenuItemContext.Name = "activateSelectedToolStripMenuItemContext";
            this.activateSelectedToolStripMenuItemContext.Size = new System.Drawing.Size(258, 24);
            this.activateSelectedToolStripMenuItemContext.Text = "Activate Selected";
            this.activateSelectedToolStripMenuItemContext.Click += new System.EventHandler(this.activateSelectedToolStripMenuItem1_Click);
            // 
            // activateAllToolStripMenuItemContext
            // 
            this.activateAllToolStripMenuItemContext.Name = "activateAllToolStripMenuItemContext";
            this.activateAllToolStripMenuItemContext.Size = new System.Drawing.Size(258, 24);
            this.activateAllToolStripMenuItemContext.Text = "Activate All";
            this.activateAllToolStripMenuItemContext.Click += new System.EventHandler(this.activateAllToolStripMenuItem_Click);
            // 
            // activateGlobalToolStripMenuItemContext
            // 
            this.activateGlobalToolStripMenuItemContext.Name = "activateGlobalToolStripMenuItemContext";
            this.activateGlobalToolStripMenuItemContext.Size = new System.Drawing.Size(258, 24);
            this.activateGlobalToolStripMenuItemContext.Text = "Activate Global";
            this.activateGlobalToolStripMenuItemContext.Click += new System.EventHandler(this.activateGlobalToolStripMenuItem_Click);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(255, 6);
            // 
            // deactivateSelectedToolStripMenuItemContext
            // 
            this.deactivateSelectedToolStripMenuItemContext.Name = "deactivateSelectedToolStripMenuItemContext";
            this.deactivateSelectedToolStripMenuItemContext.Size = new System.Drawing.Size(258, 24);
            this.deactivateSelectedToolStripMenuItemContext.Text = "Deactivate Selected";
            this.deactivateSelectedToolStripMenuItemContext.Click += new System.EventHandler(this.deactivateSelectedToolStripMenuItem1_Click);
            // 
            // deactivateAllToolStripMenuItemContext
            // 
            this.deactivateAllToolStripMenuItemContext.Name = "deactivateAllToolStripMenuItemContext";
            this.deactivateAllToolStripMenuItemContext.Size = new System.Drawing.Size(258, 24);
            this.deactivateAllToolStripMenuItemContext.Text = "Deactivate All";
            this.deactivateAllToolStripMenuItemContext.Click += new System.EventHandler(this.deactivateAllToolStripMenuItem_Click);
            // 
            // deactivateGlobalToolStripMenuItemContext
            // 
            this.deactivateGlobalToolStripMenuItemContext.Name = "deactivateGlobalToolStripMenuItemContext";
            this.deactivateGlobalToolStripMenuItemContext.Size = new System.Drawing.Size(258, 24);
            this.deactivateGlobalToolStripMenuItemContext.Text = "Deactivate Global";
            this.deactivateGlobalToolStripMenuItemContext.Click += new System.EventHandler(this.deactivateGlobalToolStripMenuItem_Click);
            // 
            // TabimageList
            // 
            this.TabimageList.Images.AddStrip(new System.Drawing.Bitmap(128, 16));
            this.TabimageList.TransparentColor = System.Drawing.Color.Transparent;
            this.TabimageList.Images.SetKeyName(0, "Control");
            this.TabimageList.Images.SetKeyName(1, "Parameters");
            this.TabimageList.Images.SetKeyName(2, "Diagnosis");
            this.TabimageList.Images.SetKeyName(3, "Scope");
            this.TabimageList.Images.SetKeyName(4, "PRFSMF");
            this.TabimageList.Images.SetKeyName(5, "Version");
            this.TabimageList.Images.SetKeyName(6, "Scope_Dis");
            this.TabimageList.Images.SetKeyName(7, "Diagnosis_Dis");
            // 
            // editToolStripMenuItem
            // 
            this.editToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.undoSelectedToolStripMenuItem,
            this.undoGlobalToolStripMenuItem,
            this.toolStripMenuItem8,
            this.changeValueToolStripMenuItem,
            this.toolStripMenuItem2,
            this.resetToOriginalSelectedToolStripMenuItem,
            this.resetToOriginalGlobalToolStripMenuItem,
            this.toolStripMenuItem3,
            this.selectAllToolStripMenuItem,
            this.toolStripMenuItem11,
            this.activateSelectedToolStripMenuItem,
            this.activateAllToolStripMenuItem,
            this.activateGlobalToolStripMenuItem,
            this.toolStripMenuItem10,
            this.deactivateSelectedToolStripMenuItem,
            this.deactivateAllToolStripMenuItem,
            this.deactivateGlobalToolStripMenuItem,
            this.toolStripMenuItem9,
            this.lockValuesToolStripMenuItem,
            this.unlockValuesToolStripMenuItem});
            this.editToolStripMenuItem.Name = "editToolStripMenuItem";
            this.editToolStripMenuItem.Size = new System.Drawing.Size(49, 24);
            this.editToolStripMenuItem.Text = "Edit";
            // 
            // undoSelectedToolStripMenuItem
            // 
            this.undoSelectedToolStripMenuItem.Name = "undoSelectedToolStripMenuItem";
            this.undoSelectedToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Z)));
            this.undoSelectedToolStripMenuItem.Size = new System.Drawing.Size(272, 26);
            this.undoSelectedToolStripMenuItem.Text = "Undo (Selected)";
            this.undoSelectedToolStripMenuItem.Click += new System.EventHandler(this.undoSelectedToolStripMenuItem_Click);
            // 
            // undoGlobalToolStripMenuItem
            // 
            this.undoGlobalToolStripMenuItem.Name = "undoGlobalToolStripMenuItem";
            this.undoGlobalToolStripMenuItem.Size = new System.Drawing.Size(272, 26);
            this.undoGlobalToolStripMenuItem.Text = "Undo (Global)";
            this.undoGlobalToolStripMenuItem.Click += new System.EventHandler(this.undoGlobalToolStripMenuItem_Click);
            // 
            // toolStripMenuItem8
            // 
            this.toolStripMenuItem8.Name = "toolStripMenuItem8";
            this.toolStripMenuItem8.Size = new System.Drawing.Size(269, 6);
            // 
            // changeValueToolStripMenuItem
            // 
            this.changeValueToolStripMenuItem.Name = "changeValueToolStripMenuItem";
            this.changeValueToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F2;
            this.changeValueToolStripMenuItem.Size = new System.Drawing.Size(272, 26);
            this.changeValueToolStripMenuItem.Text = "Change Value";
            this.changeValueToolStripMenuItem.Click += new System.EventHandler(this.changeValueToolStripMenuItem_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(269, 6);
            // 
            // resetToOriginalSelectedToolStripMenuItem
            // 
            this.resetToOriginalSelectedToolStripMenuItem.Name = "resetToOriginalSelectedToolStripMenuItem";
            this.resetToOriginalSelectedToolStripMenuItem.Size = new System.Drawing.Size(272, 26);
            this.resetToOriginalSelectedToolStripMenuItem.Text = "Reset to original (Selected)";
            this.resetToOriginalSelectedToolStripMenuItem.Click += new System.EventHandler(this.resetToOriginalSelectedToolStripMenuItem_Click);
            // 
            // resetToOriginalGlobalToolStripMenuItem
            // 
            this.resetToOriginalGlobalToolStripMenuItem.Name = "resetToOriginalGlobalToolStripMenuItem";
            this.resetToOriginalGlobalToolStripMenuItem.Size = new System.Drawing.Size(272, 26);
            this.resetToOriginalGlobalToolStripMenuItem.Text = "Reset to original (Global)";
            this.resetToOriginalGlobalToolStripMenuItem.Click += new System.EventHandler(this.resetToOroginalGlobalToolStripMenuItem_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(269, 6);
            // 
            // selectAllToolStripMenuItem
            // 
            this.selectAllToolStripMenuItem.Name = "selectAllToolStripMenuItem";
            this.selectAllToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.A)));
            this.selectAllToolStripMenuItem.Size = new System.Drawing.Size(272, 26);
            this.selectAllToolStripMenuItem.Text = "Select All";
            this.selectAllToolStripMenuItem.Click += new System.EventHandler(this.selectAllToolStripMenuItem_Click);
            // 
            // toolStripMenuItem11
            // 
            this.toolStripMenuItem11.Name = "toolStripMenuItem11";
            this.toolStripMenuItem11.Size = new System.Drawing.Size(269, 6);
            // 
            // activateSelectedToolStripMenuItem
            // 
            this.activateSelectedToolStripMenuItem.Name = "activateSelectedToolStripMenuItem";
            this.activateSelectedToolStripMenuItem.Size = new System.Drawing.Size(272, 26);
            this.activateSelectedToolStripMenuItem.Text = "Activate Selected";
            this.activateSelectedToolStripMenuItem.Click += new System.EventHandler(this.activateSelectedToolStripMenuItem1_Click);
            // 
            // activateAllToolStripMenuItem
            // 
            this.activateAllToolStripMenuItem.Name = "activateAllToolStripMenuItem";
            this.activateAllToolStripMenuItem.Size = new System.Drawing.Size(272, 26);
            this.activateAllToolStripMenuItem.Text = "Activate All";
            this.activateAllToolStripMenuItem.Click += new System.EventHandler(this.activateAllToolStripMenuItem_Click);
            // 
            // activateGlobalToolStripMenuItem
            // 
            this.activateGlobalToolStripMenuItem.Name = "activateGlobalToolStripMenuItem";
            this.activateGlobalToolStripMenuItem.Size = new System.Drawing.Size(272, 26);
            this.activateGlobalToolStripMenuItem.Text = "Activate Global";
            this.activateGlobalToolStripMenuItem.Click += new System.EventHandler(this.activateGlobalToolStripMenuItem_Click);
            // 
            // toolStripMenuItem10
            // 
            this.toolStripMenuItem10.Name = "toolStripMenuItem10";
            this.toolStripMenuItem10.Size = new System.Drawing.Size(269, 6);
            // 
            // deactivateSelectedToolStripMenuItem
            // 
            this.deactivateSelectedToolStripMenuItem.Name = "deactivateSelectedToolStripMenuItem";
            this.deactivateSelectedToolStripMenuItem.Size = new System.Drawing.Size(272, 26);
            this.deactivateSelectedToolStripMenuItem.Text = "Deactivate Selected";
            this.deactivateSelectedToolStripMenuItem.Click += new System.EventHandler(this.deactivateSelectedToolStripMenuItem1_Click);
            // 
            // deactivateAllToolStripMenuItem
            // 
            this.deactivateAllToolStripMenuItem.Name = "deactivateAllToolStripMenuItem";
            this.deactivateAllToolStripMenuItem.Size = new System.Drawing.Size(272, 26);
            this.deactivateAllToolStripMenuItem.Text = "Deactivate All";
            this.deactivateAllToolStripMenuItem.Click += new System.EventHandler(this.deactivateAllToolStripMenuItem_Click);
            // 
            // deactivateGlobalToolStripMenuItem
            // 
            this.deactivateGlobalToolStripMenuItem.Name = "deactivateGlobalToolStripMenuItem";
            this.deactivateGlobalToolStripMenuItem.Size = new System.Drawing.Size(272, 26);
            this.deactivateGlobalToolStripMenuItem.Text = "Deactivate Global";
            this.deactivateGlobalToolStripMenuItem.Click += new System.EventHandler(this.deactivateGlobalToolStripMenuItem_Click);
            // 
            // toolStripMenuItem9
            // 
            this.toolStripMenuItem9.Name = "toolStripMenuItem9";
            this.toolStripMenuItem9.Size = new System.Drawing.Size(269, 6);
            // 
            // lockValuesToolStripMenuItem
            // 
            this.lockValuesToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("lockValuesToolStripMenuItem.Image")));
            this.lockValuesToolStripMenuItem.Name = "lockValuesToolStripMenuItem";
            this.lockValuesToolStripMenuItem.Size = new System.Drawing.Size(272, 26);
            this.lockValuesToolStripMenuItem.Text = "Lock Values";
            this.lockValuesToolStripMenuItem.Click += new System.EventHandler(this.lockValuesToolStripMenuItem_Click);
            // 
            // unlockValuesToolStripMenuItem
            // 
            this.unlockValuesToolStripMenuItem.Name = "unlockValuesToolStripMenuItem";
            this.unlockValuesToolStripMenuItem.Size = new System.Drawing.Size(272, 26);
            this.unlockValuesToolStripMenuItem.Text = "Unlock Values";
            this.unlockValuesToolStripMenuItem.Click += new System.EventHandler(this.unlockValuesToolStripMenuItem_Click);
            // 
            // viewToolStripMenuItem
            // 
            this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.languagesToolStripMenuItem,
            this.versionToolStripMenuItem,
            this.alwaysOnTopToolStripMenuItem});
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            this.viewToolStripMenuItem.Size = new System.Drawing.Size(55, 24);
            this.viewToolStripMenuItem.Text = "View";
            // 
            // languagesToolStripMenuItem
            // 
            this.languagesToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.deutschToolStripMenuItem,
            this.englishToolStripMenuItem});
            this.languagesToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("languagesToolStripMenuItem.Image")));
            this.languagesToolStripMenuItem.Name = "languagesToolStripMenuItem";
            this.languagesToolStripMenuItem.Size = new System.Drawing.Size(190, 26);
            this.languagesToolStripMenuItem.Text = "Languages";
            // 
            // deutschToolStripMenuItem
            // 
            this.deutschToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("deutschToolStripMenuItem.Image")));
            this.deutschToolStripMenuItem.Name = "deutschToolStripMenuItem";
            this.deutschToolStripMenuItem.Size = new System.Drawing.Size(145, 26);
            this.deutschToolStripMenuItem.Text = "Deutsch";
            this.deutschToolStripMenuItem.Click += new System.EventHandler(this.deutschToolStripMenuItem_Click);
            // 
            // englishToolStripMenuItem
            // 
            this.englishToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("englishToolStripMenuItem.Image")));
            this.englishToolStripMenuItem.Name = "englishToolStripMenuItem";
            this.englishToolStripMenuItem.Size = new System.Drawing.Size(145, 26);
            this.englishToolStripMenuItem.Text = "English";
            this.englishToolStripMenuItem.Click += new System.EventHandler(this.englishToolStripMenuItem_Click);
            // 
            // versionToolStripMenuItem
            // 
            this.versionToolStripMenuItem.Image = global::SMXDeviceInterface.Properties.Resources.About_icon1;
            this.versionToolStripMenuItem.Name = "versionToolStripMenuItem";
            this.versionToolStripMenuItem.Size = new System.Drawing.Size(190, 26);
            this.versionToolStripMenuItem.Text = "Version";
            this.versionToolStripMenuItem.Click += new System.EventHandler(this.versionToolStripMenuItem_Click);
            // 
            // alwaysOnTopToolStripMenuItem
            // 
            this.alwaysOnTopToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("alwaysOnTopToolStripMenuItem.Image")));
            this.alwaysOnTopToolStripMenuItem.Name = "alwaysOnTopToolStripMenuItem";
            this.alwaysOnTopToolStripMenuItem.Size = new System.Drawing.Size(190, 26);
            this.alwaysOnTopToolStripMenuItem.Text = "Always On Top";
            this.alwaysOnTopToolStripMenuItem.Click += new System.EventHandler(this.alwaysOnTopToolStripMenuItem_Click);
            // 
            // ConnectionToolStripMenuItem
            // 
            this.ConnectionToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.SettingToolStripMenuItem,
            this.connectToolStripMenuItem,
            this.disconnectToolStripMenuItem,
            this.toolStripMenuItem4,
            this.runToolStripMenuItem,
            this.stopToolStripMenuItem,
            this.toolStripMenuItem6,
            this.sendConfigToolStripMenuItem,
            this.sendSerialToolStripMenuItem,
            this.sendPRFTableToolStripMenuItem,
            this.sendPDFTableToolStripMenuItem,
            this.sendSMFMartixToolStripMenuItem,
            this.toolStripSeparator2,
            this.toolStripMenuItem5,
            this.sendToolStripMenuItem,
            this.readToolStripMenuItem,
            this.toolStripMenuItem7,
            this.recoverFromDeviceToolStripMenuItem});
            this.ConnectionToolStripMenuItem.Name = "ConnectionToolStripMenuItem";
            this.ConnectionToolStripMenuItem.Size = new System.Drawing.Size(98, 24);
            this.ConnectionToolStripMenuItem.Text = "Connection";
            // 
            // SettingToolStripMenuItem
            // 
            this.SettingToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("SettingToolStripMenuItem.Image")));
            this.SettingToolStripMenuItem.Name = "SettingToolStripMenuItem";
            this.SettingToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F9;
            this.SettingToolStripMenuItem.Size = new System.Drawing.Size(228, 26);
            this.SettingToolStripMenuItem.Text = "Settings";
            this.SettingToolStripMenuItem.Click += new System.EventHandler(this.settingsToolStripMenuItem_Click);
            // 
            // connectToolStripMenuItem
            // 
            this.connectToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("connectToolStripMenuItem.Image")));
            this.connectToolStripMenuItem.Name = "connectToolStripMenuItem";
            this.connectToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F10;
            this.connectToolStripMenuItem.Size = new System.Drawing.Size(228, 26);
            this.connectToolStripMenuItem.Text = "Connect";
            this.connectToolStripMenuItem.Click += new System.EventHandler(this.connectToolStripMenuItem_Click);
            // 
            // disconnectToolStripMenuItem
            // 
            this.disconnectToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("disconnectToolStripMenuItem.Image")));
            this.disconnectToolStripMenuItem.Name = "disconnectToolStripMenuItem";
            this.disconnectToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F11;
            this.disconnectToolStripMenuItem.Size = new System.Drawing.Size(228, 26);
            this.disconnectToolStripMenuItem.Text = "Disconnect";
            this.disconnectToolStripMenuItem.Click += new System.EventHandler(this.disconnectToolStripMenuItem_Click);
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            this.toolStripMenuItem4.Size = new System.Drawing.Size(225, 6);
            // 
            // runToolStripMenuItem
            // 
            this.runToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("runToolStripMenuItem.Image")));
            this.runToolStripMenuItem.Name = "runToolStripMenuItem";
            this.runToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F5;
            this.runToolStripMenuItem.Size = new System.Drawing.Size(228, 26);
            this.runToolStripMenuItem.Text = "Run";
            this.runToolStripMenuItem.Click += new System.EventHandler(this.runToolStripMenuItem_Click);
            // 
            // stopToolStripMenuItem
            // 
            this.stopToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("stopToolStripMenuItem.Image")));
            this.stopToolStripMenuItem.Name = "stopToolStripMenuItem";
            this.stopToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.F5 | System.Windows.Forms.Keys.Shift)));
            this.stopToolStripMenuItem.Size = new System.Drawing.Size(228, 26);
            this.stopToolStripMenuItem.Text = "Stop";
            this.stopToolStripMenuItem.Click += new System.EventHandler(this.stopToolStripMenuItem_Click);
            // 
            // toolStripMenuItem6
            // 
            this.toolStripMenuItem6.Name = "toolStripMenuItem6";
            this.toolStripMenuItem6.Size = new System.Drawing.Size(225, 6);
            // 
            // sendConfigToolStripMenuItem
            // 
            this.sendConfigToolStripMenuItem.Name = "sendConfigToolStripMenuItem";
            this.sendConfigToolStripMenuItem.Size = new System.Drawing.Size(228, 26);
            this.sendConfigToolStripMenuItem.Text = "Send Config";
            this.sendConfigToolStripMenuItem.Click += new System.EventHandler(this.sendConfigToolStripMenuItem_Click);
            // 
            // sendSerialToolStripMenuItem
            // 
            this.sendSerialToolStripMenuItem.Name = "sendSerialToolStripMenuItem";
            this.sendSerialToolStripMenuItem.Size = new System.Drawing.Size(228, 26);
            this.sendSerialToolStripMenuItem.Text = "Send Serial";
            this.sendSerialToolStripMenuItem.Click += new System.EventHandler(this.sendSerialToolStripMenuItem_Click);
            // 
            // sendPRFTableToolStripMenuItem
            // 
            this.sendPRFTableToolStripMenuItem.Name = "sendPRFTableToolStripMenuItem";
            this.sendPRFTableToolStripMenuItem.Size = new System.Drawing.Size(228, 26);
            this.sendPRFTableToolStripMenuItem.Text = "Send PRF Table";
            this.sendPRFTableToolStripMenuItem.Click += new System.EventHandler(this.sendPRFTableToolStripMenuItem_Click);
            // 
            // sendPDFTableToolStripMenuItem
            // 
            this.sendPDFTableToolStripMenuItem.Name = "sendPDFTableToolStripMenuItem";
            this.sendPDFTableToolStripMenuItem.Size = new System.Drawing.Size(228, 26);
            this.sendPDFTableToolStripMenuItem.Text = "Send PDF Table";
            this.sendPDFTableToolStripMenuItem.Click += new System.EventHandler(this.sendPDFTableToolStripMenuItem_Click);
            // 
            // sendSMFMartixToolStripMenuItem
            // 
            this.sendSMFMartixToolStripMenuItem.Name = "sendSMFMartixToolStripMenuItem";
            this.sendSMFMartixToolStripMenuItem.Size = new System.Drawing.Size(228, 26);
            this.sendSMFMartixToolStripMenuItem.Text = "Send SMF Martix";
            this.sendSMFMartixToolStripMenuItem.Click += new System.EventHandler(this.sendSMFMartixToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(225, 6);
            // 
            // toolStripMenuItem5
            // 
            this.toolStripMenuItem5.Name = "toolStripMenuItem5";
            this.toolStripMenuItem5.Size = new System.Drawing.Size(225, 6);
            // 
            // sendToolStripMenuItem
            // 
            this.sendToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.UL_configurationToolStripMenuItem,
            this.UL_programToolStripMenuItem,
            this.UL_pRFTableToolStripMenuItem,
            this.UL_pDFTableToolStripMenuItem,
            this.UL_sMFMatrixToolStripMenuItem});
            this.sendToolStripMenuItem.Name = "sendToolStripMenuItem";
            this.sendToolStripMenuItem.Size = new System.Drawing.Size(228, 26);
            this.sendToolStripMenuItem.Text = "Send";
            // 
            // UL_configurationToolStripMenuItem
            // 
            this.UL_configurationToolStripMenuItem.Name = "UL_configurationToolStripMenuItem";
            this.UL_configurationToolStripMenuItem.Size = new System.Drawing.Size(183, 26);
            this.UL_configurationToolStripMenuItem.Text = "Configuration";
            this.UL_configurationToolStripMenuItem.Click += new System.EventHandler(this.UL_configurationToolStripMenuItem_Click);
            // 
            // UL_programToolStripMenuItem
            // 
            this.UL_programToolStripMenuItem.Name = "UL_programToolStripMenuItem";
            this.UL_programToolStripMenuItem.Size = new System.Drawing.Size(183, 26);
            this.UL_programToolStripMenuItem.Text = "Program";
            this.UL_programToolStripMenuItem.Click += new System.EventHandler(this.programToolStripMenuItem_Click);
            // 
            // UL_pRFTableToolStripMenuItem
            // 
            this.UL_pRFTableToolStripMenuItem.Name = "UL_pRFTableToolStripMenuItem";
            this.UL_pRFTableToolStripMenuItem.Size = new System.Drawing.Size(183, 26);
            this.UL_pRFTableToolStripMenuItem.Text = "PRF Table";
            this.UL_pRFTableToolStripMenuItem.Click += new System.EventHandler(this.UL_pRFTableToolStripMenuItem_Click);
            // 
            // UL_pDFTableToolStripMenuItem
            // 
            this.UL_pDFTableToolStripMenuItem.Name = "UL_pDFTableToolStripMenuItem";
            this.UL_pDFTableToolStripMenuItem.Size = new System.Drawing.Size(183, 26);
            this.UL_pDFTableToolStripMenuItem.Text = "PDF Table";
            this.UL_pDFTableToolStripMenuItem.Click += new System.EventHandler(this.UL_pDFTableToolStripMenuItem_Click);
            // 
            // UL_sMFMatrixToolStripMenuItem
            // 
            this.UL_sMFMatrixToolStripMenuItem.Name = "UL_sMFMatrixToolStripMenuItem";
            this.UL_sMFMatrixToolStripMenuItem.Size = new System.Drawing.Size(183, 26);
            this.UL_sMFMatrixToolStripMenuItem.Text = "SMF Matrix";
            this.UL_sMFMatrixToolStripMenuItem.Click += new System.EventHandler(this.UL_sMFMatrixToolStripMenuItem_Click);
            // 
            // readToolStripMenuItem
            // 
            this.readToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.DL_configurationToolStripMenuItem,
            this.DL_programToolStripMenuItem,
            this.DL_pRFTableToolStripMenuItem,
            this.DL_pDFTableToolStripMenuItem,
            this.DL_sMFMatrixToolStripMenuItem,
            this.prfSmfCRCToolStripMenuItem,
            this.fRamDiagToolStripMenuItem});
            this.readToolStripMenuItem.Name = "readToolStripMenuItem";
            this.readToolStripMenuItem.Size = new System.Drawing.Size(228, 26);
            this.readToolStripMenuItem.Text = "Read";
            // 
            // DL_configurationToolStripMenuItem
            // 
            this.DL_configurationToolStripMenuItem.Name = "DL_configurationToolStripMenuItem";
            this.DL_configurationToolStripMenuItem.Size = new System.Drawing.Size(183, 26);
            this.DL_configurationToolStripMenuItem.Text = "Configuration";
            this.DL_configurationToolStripMenuItem.Click += new System.EventHandler(this.DL_configurationToolStripMenuItem_Click);
            // 
            // DL_programToolStripMenuItem
            // 
            this.DL_programToolStripMenuItem.Name = "DL_programToolStripMenuItem";
            this.DL_programToolStripMenuItem.Size = new System.Drawing.Size(183, 26);
            this.DL_programToolStripMenuItem.Text = "Program";
            this.DL_programToolStripMenuItem.Click += new System.EventHandler(this.DL_programToolStripMenuItem_Click);
            // 
            // DL_pRFTableToolStripMenuItem
            // 
            this.DL_pRFTableToolStripMenuItem.Name = "DL_pRFTableToolStripMenuItem";
            this.DL_pRFTableToolStripMenuItem.Size = new System.Drawing.Size(183, 26);
            this.DL_pRFTableToolStripMenuItem.Text = "PRF Table";
            this.DL_pRFTableToolStripMenuItem.Click += new System.EventHandler(this.DL_pRFTableToolStripMenuItem_Click);
            // 
            // DL_pDFTableToolStripMenuItem
            // 
            this.DL_pDFTableToolStripMenuItem.Name = "DL_pDFTableToolStripMenuItem";
            this.DL_pDFTableToolStripMenuItem.Size = new System.Drawing.Size(183, 26);
            this.DL_pDFTableToolStripMenuItem.Text = "PDF Table";
            this.DL_pDFTableToolStripMenuItem.Click += new System.EventHandler(this.DL_pDFTableToolStripMenuItem_Click);
            // 
            // DL_sMFMatrixToolStripMenuItem
            // 
            this.DL_sMFMatrixToolStripMenuItem.Name = "DL_sMFMatrixToolStripMenuItem";
            this.DL_sMFMatrixToolStripMenuItem.Size = new System.Drawing.Size(183, 26);
            this.DL_sMFMatrixToolStripMenuItem.Text = "SMF Matrix";
            this.DL_sMFMatrixToolStripMenuItem.Click += new System.EventHandler(this.DL_sMFMatrixToolStripMenuItem_Click);
            // 
            // prfSmfCRCToolStripMenuItem
            // 
            this.prfSmfCRCToolStripMenuItem.Name = "prfSmfCRCToolStripMenuItem";
            this.prfSmfCRCToolStripMenuItem.Size = new System.Drawing.Size(183, 26);
            this.prfSmfCRCToolStripMenuItem.Text = "Prf Smf CRC";
            this.prfSmfCRCToolStripMenuItem.Click += new System.EventHandler(this.prfSmfCRCToolStripMenuItem1_Click);
            // 
            // fRamDiagToolStripMenuItem
            // 
            this.fRamDiagToolStripMenuItem.Name = "fRamDiagToolStripMenuItem";
            this.fRamDiagToolStripMenuItem.Size = new System.Drawing.Size(183, 26);
            this.fRamDiagToolStripMenuItem.Text = "F-Ram Diag";
            this.fRamDiagToolStripMenuItem.Visible = false;
            this.fRamDiagToolStripMenuItem.Click += new System.EventHandler(this.fRamDiagToolStripMenuItem_Click);
            // 
            // toolStripMenuItem7
            // 
            this.toolStripMenuItem7.Name = "toolStripMenuItem7";
            this.toolStripMenuItem7.Size = new System.Drawing.Size(225, 6);
            // 
            // recoverFromDeviceToolStripMenuItem
            // 
            this.recoverFromDeviceToolStripMenuItem.Name = "recoverFromDeviceToolStripMenuItem";
            this.recoverFromDeviceToolStripMenuItem.Size = new System.Drawing.Size(228, 26);
            this.recoverFromDeviceToolStripMenuItem.Text = "Recover from device";
            this.recoverFromDeviceToolStripMenuItem.Click += new System.EventHandler(this.recoverFromDeviceToolStripMenuItem_Click);
            // 
            // validationToolStripMenuItem
            // 
            this.validationToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.generateExportToolStripMenuItem,
            this.validateAndSaveToolStripMenuItem,
            this.generatePMTReportToolStripMenuItem,
            this.lockConfigToolStripMenuItem,
            this.generateReportToolStripMenuItem});
            this.validationToolStripMenuItem.Name = "validationToolStripMenuItem";
            this.validationToolStripMenuItem.Size = new System.Drawing.Size(90, 24);
            this.validationToolStripMenuItem.Text = "Validation";
            // 
            // generateExportToolStripMenuItem
            // 
            this.generateExportToolStripMenuItem.Name = "generateExportToolStripMenuItem";
            this.generateExportToolStripMenuItem.Size = new System.Drawing.Size(234, 26);
            this.generateExportToolStripMenuItem.Text = "Generate Export";
            this.generateExportToolStripMenuItem.Click += new System.EventHandler(this.sendConfigToolStripMenuItem_Click);
            // 
            // validateAndSaveToolStripMenuItem
            // 
            this.validateAndSaveToolStripMenuItem.Name = "validateAndSaveToolStripMenuItem";
            this.validateAndSaveToolStripMenuItem.Size = new System.Drawing.Size(234, 26);
            this.validateAndSaveToolStripMenuItem.Text = "Validate and Save";
            this.validateAndSaveToolStripMenuItem.Click += new System.EventHandler(this.validateAndSaveToolStripMenuItem_Click);
            // 
            // generatePMTReportToolStripMenuItem
            // 
            this.generatePMTReportToolStripMenuItem.Name = "generatePMTReportToolStripMenuItem";
            this.generatePMTReportToolStripMenuItem.Size = new System.Drawing.Size(234, 26);
            this.generatePMTReportToolStripMenuItem.Text = "Generate PMT Report";
            this.generatePMTReportToolStripMenuItem.Click += new System.EventHandler(this.generatePMTReportToolStripMenuItem_Click);
            // 
            // lockConfigToolStripMenuItem
            // 
            this.lockConfigToolStripMenuItem.Name = "lockConfigToolStripMenuItem";
            this.lockConfigToolStripMenuItem.Size = new System.Drawing.Size(234, 26);
            this.lockConfigToolStripMenuItem.Text = "Lock Configuration";
            this.lockConfigToolStripMenuItem.Click += new System.EventHandler(this.lockConfigToolStripMenuItem_Click);
            // 
            // generateReportToolStripMenuItem
            // 
            this.generateReportToolStripMenuItem.Name = "generateReportToolStripMenuItem";
            this.generateReportToolStripMenuItem.Size = new System.Drawing.Size(234, 26);
            this.generateReportToolStripMenuItem.Text = "Generate Report";
            this.generateReportToolStripMenuItem.Click += new System.EventHandler(this.generateReportToolStripMenuItem_Click);
            // 
            // debugToolStripMenuItem
            // 
            this.debugToolStripMenuItem.BackColor = System.Drawing.SystemColors.Control;
            this.debugToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.deviceMonitorToolStripMenuItem,
            this.showingCaseToolStripMenuItem,
            this.uploadCurrentConfigurationToolStripMenuItem,
            this.pRFSMFEditorToolStripMenuItem,
            this.toolStripMenuItem12,
            this.firmwareToolStripMenuItem,
            this.reportToolStripMenuItem,
            this.resetCachePasswordToolStripMenuItem,
            this.saveToolStripMenuItem1,
            this.offsetTableToolStripMenuItem,
            this.sendPMTCRCModularToolStripMenuItem,
            this.sendOriginalConfigToolStripMenuItem,
            this.readFRAMToolStripMenuItem,
            this.NetworkConfigToolStripMenuItem});
            this.debugToolStripMenuItem.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.debugToolStripMenuItem.ForeColor = System.Drawing.SystemColors.ControlText;
            this.debugToolStripMenuItem.Name = "debugToolStripMenuItem";
            this.debugToolStripMenuItem.Size = new System.Drawing.Size(67, 24);
            this.debugToolStripMenuItem.Text = "Admin";
            this.debugToolStripMenuItem.Visible = false;
            // 
            // deviceMonitorToolStripMenuItem
            // 
            this.deviceMonitorToolStripMenuItem.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.deviceMonitorToolStripMenuItem.Name = "deviceMonitorToolStripMenuItem";
            this.deviceMonitorToolStripMenuItem.Size = new System.Drawing.Size(264, 26);
            this.deviceMonitorToolStripMenuItem.Text = "Device Monitor";
            this.deviceMonitorToolStripMenuItem.Click += new System.EventHandler(this.deviceMonitorToolStripMenuItem_Click);
            // 
            // showingCaseToolStripMenuItem
            // 
            this.showingCaseToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.deviceToolStripMenuItem1,
            this.exportToolStripMenuItem1,
            this.pMTToolStripMenuItem1});
            this.showingCaseToolStripMenuItem.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.showingCaseToolStripMenuItem.Name = "showingCaseToolStripMenuItem";
            this.showingCaseToolStripMenuItem.Size = new System.Drawing.Size(264, 26);
            this.showingCaseToolStripMenuItem.Text = "Showing Case";
            // 
            // deviceToolStripMenuItem1
            // 
            this.deviceToolStripMenuItem1.Name = "deviceToolStripMenuItem1";
            this.deviceToolStripMenuItem1.Size = new System.Drawing.Size(137, 26);
            this.deviceToolStripMenuItem1.Text = "Device";
            this.deviceToolStripMenuItem1.Click += new System.EventHandler(this.deviceToolStripMenuItem1_Click);
            // 
            // exportToolStripMenuItem1
            // 
            this.exportToolStripMenuItem1.Name = "exportToolStripMenuItem1";
            this.exportToolStripMenuItem1.Size = new System.Drawing.Size(137, 26);
            this.exportToolStripMenuItem1.Text = "Export";
            this.exportToolStripMenuItem1.Click += new System.EventHandler(this.exportToolStripMenuItem1_Click);
            // 
            // pMTToolStripMenuItem1
            // 
            this.pMTToolStripMenuItem1.Name = "pMTToolStripMenuItem1";
            this.pMTToolStripMenuItem1.Size = new System.Drawing.Size(137, 26);
            this.pMTToolStripMenuItem1.Text = "PMT";
            this.pMTToolStripMenuItem1.Click += new System.EventHandler(this.pMTToolStripMenuItem1_Click);
            // 
            // uploadCurrentConfigurationToolStripMenuItem
            // 
            this.uploadCurrentConfigurationToolStripMenuItem.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.uploadCurrentConfigurationToolStripMenuItem.Name = "uploadCurrentConfigurationToolStripMenuItem";
            this.uploadCurrentConfigurationToolStripMenuItem.Size = new System.Drawing.Size(264, 26);
            this.uploadCurrentConfigurationToolStripMenuItem.Text = "Send Cache Configuration";
            this.uploadCurrentConfigurationToolStripMenuItem.Click += new System.EventHandler(this.uploadCurrentConfigurationToolStripMenuItem_Click);
            // 
            // pRFSMFEditorToolStripMenuItem
            // 
            this.pRFSMFEditorToolStripMenuItem.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.pRFSMFEditorToolStripMenuItem.Name = "pRFSMFEditorToolStripMenuItem";
            this.pRFSMFEditorToolStripMenuItem.Size = new System.Drawing.Size(264, 26);
            this.pRFSMFEditorToolStripMenuItem.Text = "PRF SMF Editor";
            this.pRFSMFEditorToolStripMenuItem.Click += new System.EventHandler(this.pRFSMFEditorToolStripMenuItem_Click);
            // 
            // toolStripMenuItem12
            // 
            this.toolStripMenuItem12.Name = "toolStripMenuItem12";
            this.toolStripMenuItem12.Size = new System.Drawing.Size(261, 6);
            // 
            // firmwareToolStripMenuItem
            // 
            this.firmwareToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.readFileToolStripMenuItem,
            this.sendFileToolStripMenuItem,
            this.sendWithCRCToolStripMenuItem,
            this.showCRCToolStripMenuItem,
            this.edtorToolStripMenuItem});
            this.firmwareToolStripMenuItem.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.firmwareToolStripMenuItem.Name = "firmwareToolStripMenuItem";
            this.firmwareToolStripMenuItem.Size = new System.Drawing.Size(264, 26);
            this.firmwareToolStripMenuItem.Text = "Firmware";
            // 
            // readFileToolStripMenuItem
            // 
            this.readFileToolStripMenuItem.Name = "readFileToolStripMenuItem";
            this.readFileToolStripMenuItem.Size = new System.Drawing.Size(188, 26);
            this.readFileToolStripMenuItem.Text = "Read";
            this.readFileToolStripMenuItem.Click += new System.EventHandler(this.readFileToolStripMenuItem_Click);
            // 
            // sendFileToolStripMenuItem
            // 
            this.sendFileToolStripMenuItem.Name = "sendFileToolStripMenuItem";
            this.sendFileToolStripMenuItem.Size = new System.Drawing.Size(188, 26);
            this.sendFileToolStripMenuItem.Text = "Send ";
            this.sendFileToolStripMenuItem.Click += new System.EventHandler(this.sendFileToolStripMenuItem_Click);
            // 
            // sendWithCRCToolStripMenuItem
            // 
            this.sendWithCRCToolStripMenuItem.Name = "sendWithCRCToolStripMenuItem";
            this.sendWithCRCToolStripMenuItem.Size = new System.Drawing.Size(188, 26);
            this.sendWithCRCToolStripMenuItem.Text = "Send with CRC";
            this.sendWithCRCToolStripMenuItem.Click += new System.EventHandler(this.sendWithCRCToolStripMenuItem_Click);
            // 
            // showCRCToolStripMenuItem
            // 
            this.showCRCToolStripMenuItem.Name = "showCRCToolStripMenuItem";
            this.showCRCToolStripMenuItem.Size = new System.Drawing.Size(188, 26);
            this.showCRCToolStripMenuItem.Text = "ShowCRC";
            this.showCRCToolStripMenuItem.Click += new System.EventHandler(this.showCRCToolStripMenuItem_Click);
            // 
            // edtorToolStripMenuItem
            // 
            this.edtorToolStripMenuItem.Name = "edtorToolStripMenuItem";
            this.edtorToolStripMenuItem.Size = new System.Drawing.Size(188, 26);
            this.edtorToolStripMenuItem.Text = "Editor";
            this.edtorToolStripMenuItem.Click += new System.EventHandler(this.edtorToolStripMenuItem_Click);
            // 
            // reportToolStripMenuItem
            // 
            this.reportToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.deviceToolStripMenuItem,
            this.exportToolStripMenuItem,
            this.pMTToolStripMenuItem,
            this.completeToolStripMenuItem});
            this.reportToolStripMenuItem.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.reportToolStripMenuItem.Name = "reportToolStripMenuItem";
            this.reportToolStripMenuItem.Size = new System.Drawing.Size(264, 26);
            this.reportToolStripMenuItem.Text = "Direct Report";
            // 
            // deviceToolStripMenuItem
            // 
            this.deviceToolStripMenuItem.Name = "deviceToolStripMenuItem";
            this.deviceToolStripMenuItem.Size = new System.Drawing.Size(157, 26);
            this.deviceToolStripMenuItem.Text = "Device";
            this.deviceToolStripMenuItem.Click += new System.EventHandler(this.deviceToolStripMenuItem_Click);
            // 
            // exportToolStripMenuItem
            // 
            this.exportToolStripMenuItem.Name = "exportToolStripMenuItem";
            this.exportToolStripMenuItem.Size = new System.Drawing.Size(157, 26);
            this.exportToolStripMenuItem.Text = "Export";
            this.exportToolStripMenuItem.Click += new System.EventHandler(this.exportToolStripMenuItemOld_Click);
            // 
            // pMTToolStripMenuItem
            // 
            this.pMTToolStripMenuItem.Name = "pMTToolStripMenuItem";
            this.pMTToolStripMenuItem.Size = new System.Drawing.Size(157, 26);
            this.pMTToolStripMenuItem.Text = "PMT";
            this.pMTToolStripMenuItem.Click += new System.EventHandler(this.pMTToolStripMenuItemOld_Click);
            // 
            // completeToolStripMenuItem
            // 
            this.completeToolStripMenuItem.Name = "completeToolStripMenuItem";
            this.completeToolStripMenuItem.Size = new System.Drawing.Size(157, 26);
            this.completeToolStripMenuItem.Text = "Complete";
            this.completeToolStripMenuItem.Click += new System.EventHandler(this.completeToolStripMenuItem_Click);
            // 
            // resetCachePasswordToolStripMenuItem
            // 
            this.resetCachePasswordToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.oKToolStripMenuItem,
            this.denyToolStripMenuItem,
            this.allowToolStripMenuItem});
            this.resetCachePasswordToolStripMenuItem.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.resetCachePasswordToolStripMenuItem.Name = "resetCachePasswordToolStripMenuItem";
            this.resetCachePasswordToolStripMenuItem.Size = new System.Drawing.Size(264, 26);
            this.resetCachePasswordToolStripMenuItem.Text = "Authenticate";
            // 
            // oKToolStripMenuItem
            // 
            this.oKToolStripMenuItem.Name = "oKToolStripMenuItem";
            this.oKToolStripMenuItem.Size = new System.Drawing.Size(193, 26);
            this.oKToolStripMenuItem.Text = "Password Reset";
            this.oKToolStripMenuItem.Click += new System.EventHandler(this.oKToolStripMenuItem_Click);
            // 
            // denyToolStripMenuItem
            // 
            this.denyToolStripMenuItem.Name = "denyToolStripMenuItem";
            this.denyToolStripMenuItem.Size = new System.Drawing.Size(193, 26);
            this.denyToolStripMenuItem.Text = "Deny";
            this.denyToolStripMenuItem.Click += new System.EventHandler(this.denyToolStripMenuItem_Click);
            // 
            // allowToolStripMenuItem
            // 
            this.allowToolStripMenuItem.Name = "allowToolStripMenuItem";
            this.allowToolStripMenuItem.Size = new System.Drawing.Size(193, 26);
            this.allowToolStripMenuItem.Text = "Allow";
            this.allowToolStripMenuItem.Click += new System.EventHandler(this.allowToolStripMenuItem_Click);
            // 
            // saveToolStripMenuItem1
            // 
            this.saveToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.configurationToolStripMenuItem,
            this.programToolStripMenuItem,
            this.cachePRFToolStripMenuItem,
            this.prfToolStripMenuItem,
            this.sMFToolStripMenuItem});
            this.saveToolStripMenuItem1.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.saveToolStripMenuItem1.Name = "saveToolStripMenuItem1";
            this.saveToolStripMenuItem1.Size = new System.Drawing.Size(264, 26);
            this.saveToolStripMenuItem1.Text = "Save Cached";
            // 
            // configurationToolStripMenuItem
            // 
            this.configurationToolStripMenuItem.Name = "configurationToolStripMenuItem";
            this.configurationToolStripMenuItem.Size = new System.Drawing.Size(183, 26);
            this.configurationToolStripMenuItem.Text = "Configuration";
            this.configurationToolStripMenuItem.Click += new System.EventHandler(this.configurationToolStripMenuItem_Click);
            // 
            // programToolStripMenuItem
            // 
            this.programToolStripMenuItem.Name = "programToolStripMenuItem";
            this.programToolStripMenuItem.Size = new System.Drawing.Size(183, 26);
            this.programToolStripMenuItem.Text = "Program";
            this.programToolStripMenuItem.Click += new System.EventHandler(this.programToolStripMenuItem_Click_1);
            // 
            // cachePRFToolStripMenuItem
            // 
            this.cachePRFToolStripMenuItem.Name = "cachePRFToolStripMenuItem";
            this.cachePRFToolStripMenuItem.Size = new System.Drawing.Size(183, 26);
            this.cachePRFToolStripMenuItem.Text = "PDF";
            this.cachePRFToolStripMenuItem.Click += new System.EventHandler(this.cachePRFToolStripMenuItem_Click);
            // 
            // prfToolStripMenuItem
            // 
            this.prfToolStripMenuItem.Name = "prfToolStripMenuItem";
            this.prfToolStripMenuItem.Size = new System.Drawing.Size(183, 26);
            this.prfToolStripMenuItem.Text = "PRF";
            this.prfToolStripMenuItem.Click += new System.EventHandler(this.prfToolStripMenuItem_Click);
            // 
            // sMFToolStripMenuItem
            // 
            this.sMFToolStripMenuItem.Name = "sMFToolStripMenuItem";
            this.sMFToolStripMenuItem.Size = new System.Drawing.Size(183, 26);
            this.sMFToolStripMenuItem.Text = "SMF";
            this.sMFToolStripMenuItem.Click += new System.EventHandler(this.sMFToolStripMenuItem_Click);
            // 
            // offsetTableToolStripMenuItem
            // 
            this.offsetTableToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.readCompactToolStripMenuItem,
            this.writeCompactToolStripMenuItem,
            this.toolStripMenuItem13,
            this.readModularToolStripMenuItem,
            this.sendModularToolStripMenuItem,
            this.readTestModularToolStripMenuItem});
            this.offsetTableToolStripMenuItem.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.offsetTableToolStripMenuItem.Name = "offsetTableToolStripMenuItem";
            this.offsetTableToolStripMenuItem.Size = new System.Drawing.Size(264, 26);
            this.offsetTableToolStripMenuItem.Text = "Offset Table";
            // 
            // readCompactToolStripMenuItem
            // 
            this.readCompactToolStripMenuItem.Name = "readCompactToolStripMenuItem";
            this.readCompactToolStripMenuItem.Size = new System.Drawing.Size(216, 26);
            this.readCompactToolStripMenuItem.Text = "Read Compact";
            this.readCompactToolStripMenuItem.Click += new System.EventHandler(this.readCompactToolStripMenuItem_Click);
            // 
            // writeCompactToolStripMenuItem
            // 
            this.writeCompactToolStripMenuItem.Name = "writeCompactToolStripMenuItem";
            this.writeCompactToolStripMenuItem.Size = new System.Drawing.Size(216, 26);
            this.writeCompactToolStripMenuItem.Text = "Send Compact";
            this.writeCompactToolStripMenuItem.Click += new System.EventHandler(this.writeCompactToolStripMenuItem_Click);
            // 
            // toolStripMenuItem13
            // 
            this.toolStripMenuItem13.Name = "toolStripMenuItem13";
            this.toolStripMenuItem13.Size = new System.Drawing.Size(213, 6);
            // 
            // readModularToolStripMenuItem
            // 
            this.readModularToolStripMenuItem.Name = "readModularToolStripMenuItem";
            this.readModularToolStripMenuItem.Size = new System.Drawing.Size(216, 26);
            this.readModularToolStripMenuItem.Text = "Read Modular";
            this.readModularToolStripMenuItem.Click += new System.EventHandler(this.readModularToolStripMenuItem_Click);
            // 
            // sendModularToolStripMenuItem
            // 
            this.sendModularToolStripMenuItem.Name = "sendModularToolStripMenuItem";
            this.sendModularToolStripMenuItem.Size = new System.Drawing.Size(216, 26);
            this.sendModularToolStripMenuItem.Text = "Send Modular";
            this.sendModularToolStripMenuItem.Click += new System.EventHandler(this.sendModularToolStripMenuItem_Click);
            // 
            // readTestModularToolStripMenuItem
            // 
            this.readTestModularToolStripMenuItem.Name = "readTestModularToolStripMenuItem";
            this.readTestModularToolStripMenuItem.Size = new System.Drawing.Size(216, 26);
            this.readTestModularToolStripMenuItem.Text = "Read Test Modular";
            this.readTestModularToolStripMenuItem.Click += new System.EventHandler(this.readTestModularToolStripMenuItem_Click);
            // 
            // sendPMTCRCModularToolStripMenuItem
            // 
            this.sendPMTCRCModularToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.emptyToolStripMenuItem,
            this.binaryToolStripMenuItem,
            this.readToolStripMenuItem1});
            this.sendPMTCRCModularToolStripMenuItem.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.sendPMTCRCModularToolStripMenuItem.Name = "sendPMTCRCModularToolStripMenuItem";
            this.sendPMTCRCModularToolStripMenuItem.Size = new System.Drawing.Size(264, 26);
            this.sendPMTCRCModularToolStripMenuItem.Text = "PMT CRC Modular";
            // 
            // emptyToolStripMenuItem
            // 
            this.emptyToolStripMenuItem.Name = "emptyToolStripMenuItem";
            this.emptyToolStripMenuItem.Size = new System.Drawing.Size(171, 26);
            this.emptyToolStripMenuItem.Text = "Send Empty";
            this.emptyToolStripMenuItem.Click += new System.EventHandler(this.emptyToolStripMenuItem_Click);
            // 
            // binaryToolStripMenuItem
            // 
            this.binaryToolStripMenuItem.Name = "binaryToolStripMenuItem";
            this.binaryToolStripMenuItem.Size = new System.Drawing.Size(171, 26);
            this.binaryToolStripMenuItem.Text = "Send Binary";
            this.binaryToolStripMenuItem.Click += new System.EventHandler(this.binaryToolStripMenuItem_Click);
            // 
            // readToolStripMenuItem1
            // 
            this.readToolStripMenuItem1.Name = "readToolStripMenuItem1";
            this.readToolStripMenuItem1.Size = new System.Drawing.Size(171, 26);
            this.readToolStripMenuItem1.Text = "Read";
            this.readToolStripMenuItem1.Click += new System.EventHandler(this.readToolStripMenuItem1_Click);
            // 
            // sendOriginalConfigToolStripMenuItem
            // 
            this.sendOriginalConfigToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.modularToolStripMenuItem,
            this.compactToolStripMenuItem});
            this.sendOriginalConfigToolStripMenuItem.Name = "sendOriginalConfigToolStripMenuItem";
            this.sendOriginalConfigToolStripMenuItem.Size = new System.Drawing.Size(264, 26);
            this.sendOriginalConfigToolStripMenuItem.Text = "Send Validation Data";
            // 
            // modularToolStripMenuItem
            // 
            this.modularToolStripMenuItem.Name = "modularToolStripMenuItem";
            this.modularToolStripMenuItem.Size = new System.Drawing.Size(152, 26);
            this.modularToolStripMenuItem.Text = "Modular";
            this.modularToolStripMenuItem.Click += new System.EventHandler(this.modularToolStripMenuItem_Click);
            // 
            // compactToolStripMenuItem
            // 
            this.compactToolStripMenuItem.Name = "compactToolStripMenuItem";
            this.compactToolStripMenuItem.Size = new System.Drawing.Size(152, 26);
            this.compactToolStripMenuItem.Text = "Compact";
            this.compactToolStripMenuItem.Click += new System.EventHandler(this.compactToolStripMenuItem_Click);
            // 
            // readFRAMToolStripMenuItem
            // 
            this.readFRAMToolStripMenuItem.Name = "readFRAMToolStripMenuItem";
            this.readFRAMToolStripMenuItem.Size = new System.Drawing.Size(264, 26);
            this.readFRAMToolStripMenuItem.Text = "Read FRAM";
            this.readFRAMToolStripMenuItem.Click += new System.EventHandler(this.readFRAMToolStripMenuItem_Click);
            // 
            // NetworkConfigToolStripMenuItem
            // 
            this.NetworkConfigToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.readToolStripMenuItem2,
            this.sendToolStripMenuItem1});
            this.NetworkConfigToolStripMenuItem.Name = "NetworkConfigToolStripMenuItem";
            this.NetworkConfigToolStripMenuItem.Size = new System.Drawing.Size(264, 26);
            this.NetworkConfigToolStripMenuItem.Text = "Network config";
            // 
            // readToolStripMenuItem2
            // 
            this.readToolStripMenuItem2.Name = "readToolStripMenuItem2";
            this.readToolStripMenuItem2.Size = new System.Drawing.Size(126, 26);
            this.readToolStripMenuItem2.Text = "Read";
            this.readToolStripMenuItem2.Click += new System.EventHandler(this.readToolStripMenuItem2_Click);
            // 
            // sendToolStripMenuItem1
            // 
            this.sendToolStripMenuItem1.Name = "sendToolStripMenuItem1";
            this.sendToolStripMenuItem1.Size = new System.Drawing.Size(126, 26);
            this.sendToolStripMenuItem1.Text = "Send";
            this.sendToolStripMenuItem1.Click += new System.EventHandler(this.sendToolStripMenuItem1_Click);
            // 
            // Statustimer
            // 
            this.Statustimer.Enabled = true;
            this.Statustimer.Tick += new System.EventHandler(this.Statustimer_Tick);
            // 
            // DeviceProgressBar
            // 
            this.DeviceProgressBar.Name = "DeviceProgressBar";
            this.DeviceProgressBar.Size = new System.Drawing.Size(400, 34);
            // 
            // ConnectiontoolStripStatusLabel
            // 
            this.ConnectiontoolStripStatusLabel.AutoSize = false;
            this.ConnectiontoolStripStatusLabel.AutoToolTip = true;
            this.ConnectiontoolStripStatusLabel.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this.ConnectiontoolStripStatusLabel.BorderStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.ConnectiontoolStripStatusLabel.Name = "ConnectiontoolStripStatusLabel";
            this.ConnectiontoolStripStatusLabel.Size = new System.Drawing.Size(120, 36);
            this.ConnectiontoolStripStatusLabel.Text = "Connection";
            // 
            // TransmittoolStripStatusLabel
            // 
            this.TransmittoolStripStatusLabel.AutoSize = false;
            this.TransmittoolStripStatusLabel.AutoToolTip = true;
            this.TransmittoolStripStatusLabel.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this.TransmittoolStripStatusLabel.BorderStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.TransmittoolStripStatusLabel.Name = "TransmittoolStripStatusLabel";
            this.TransmittoolStripStatusLabel.Size = new System.Drawing.Size(100, 36);
            this.TransmittoolStripStatusLabel.Text = "Transmit";
            // 
            // StatustoolStripStatusLabel
            // 
            this.StatustoolStripStatusLabel.AutoSize = false;
            this.StatustoolStripStatusLabel.AutoToolTip = true;
            this.StatustoolStripStatusLabel.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this.StatustoolStripStatusLabel.BorderStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.StatustoolStripStatusLabel.Name = "StatustoolStripStatusLabel";
            this.StatustoolStripStatusLabel.Size = new System.Drawing.Size(100, 36);
            this.StatustoolStripStatusLabel.Text = "Status";
            // 
            // MediatoolStripStatusLabel
            // 
            this.MediatoolStripStatusLabel.BorderStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.MediatoolStripStatusLabel.Name = "MediatoolStripStatusLabel";
            this.MediatoolStripStatusLabel.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.MediatoolStripStatusLabel.Size = new System.Drawing.Size(51, 36);
            this.MediatoolStripStatusLabel.Text = "Media";
            this.MediatoolStripStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // MainstatusStrip
            // 
            this.MainstatusStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.MainstatusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.DeviceProgressBar,
            this.DUStatustoolStripStatusLabel,
            this.ConnectiontoolStripStatusLabel,
            this.TransmittoolStripStatusLabel,
            this.StatustoolStripStatusLabel,
            this.DescStripStatusLabel,
            this.MediatoolStripStatusLabel,
            this.DLocktoolStripStatusLabel});
            this.MainstatusStrip.Location = new System.Drawing.Point(0, 690);
            this.MainstatusStrip.Name = "MainstatusStrip";
            this.MainstatusStrip.Padding = new System.Windows.Forms.Padding(1, 0, 19, 0);
            this.MainstatusStrip.Size = new System.Drawing.Size(1485, 42);
            this.MainstatusStrip.TabIndex = 27;
            // 
            // DUStatustoolStripStatusLabel
            // 
            this.DUStatustoolStripStatusLabel.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this.DUStatustoolStripStatusLabel.BorderStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.DUStatustoolStripStatusLabel.Name = "DUStatustoolStripStatusLabel";
            this.DUStatustoolStripStatusLabel.Size = new System.Drawing.Size(4, 36);
            // 
            // DescStripStatusLabel
            // 
            this.DescStripStatusLabel.AutoSize = false;
            this.DescStripStatusLabel.AutoToolTip = true;
            this.DescStripStatusLabel.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Bottom;
            this.DescStripStatusLabel.BorderStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.DescStripStatusLabel.Name = "DescStripStatusLabel";
            this.DescStripStatusLabel.Size = new System.Drawing.Size(50, 36);
            this.DescStripStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // DLocktoolStripStatusLabel
            // 
            this.DLocktoolStripStatusLabel.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this.DLocktoolStripStatusLabel.BorderStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.DLocktoolStripStatusLabel.Name = "DLocktoolStripStatusLabel";
            this.DLocktoolStripStatusLabel.Size = new System.Drawing.Size(60, 36);
            this.DLocktoolStripStatusLabel.Text = "Locked";
            // 
            // MaintabControl
            // 
            this.MaintabControl.Alignment = System.Windows.Forms.TabAlignment.Left;
            this.MaintabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.MaintabControl.Controls.Add(this.ParameterstabPage);
            this.MaintabControl.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MaintabControl.ImageList = this.TabimageList;
            this.MaintabControl.Location = new System.Drawing.Point(0, 37);
            this.MaintabControl.Margin = new System.Windows.Forms.Padding(0);
            this.MaintabControl.Multiline = true;
            this.MaintabControl.Name = "MaintabControl";
            this.MaintabControl.Padding = new System.Drawing.Point(0, 0);
            this.MaintabControl.SelectedIndex = 0;
            this.MaintabControl.Size = new System.Drawing.Size(1488, 655);
            this.MaintabControl.TabIndex = 28;
            this.MaintabControl.Selecting += new System.Windows.Forms.TabControlCancelEventHandler(this.MaintabControl_Selecting);
            // 
            // ParameterstabPage
            // 
            this.ParameterstabPage.BackColor = System.Drawing.SystemColors.Control;
            this.ParameterstabPage.Controls.Add(this.MainsplitContainer);
            this.ParameterstabPage.ImageKey = "Parameters";
            this.ParameterstabPage.Location = new System.Drawing.Point(27, 4);
            this.ParameterstabPage.Margin = new System.Windows.Forms.Padding(0);
            this.ParameterstabPage.Name = "ParameterstabPage";
            this.ParameterstabPage.Size = new System.Drawing.Size(1457, 647);
            this.ParameterstabPage.TabIndex = 0;
            this.ParameterstabPage.Text = "Parameters";
            this.ParameterstabPage.Leave += new System.EventHandler(this.ParameterstabPage_Leave);
            // 
            // MainsplitContainer
            // 
            this.MainsplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MainsplitContainer.Location = new System.Drawing.Point(0, 0);
            this.MainsplitContainer.Margin = new System.Windows.Forms.Padding(4);
            this.MainsplitContainer.Name = "MainsplitContainer";
            // 
            // MainsplitContainer.Panel1
            // 
            this.MainsplitContainer.Panel1.Controls.Add(this.ParameterCounterlabel);
            this.MainsplitContainer.Panel1.Controls.Add(this.ElementstreeView);
            this.MainsplitContainer.Panel1.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.MainsplitContainer.Panel1.RightToLeft = System.Windows.Forms.RightToLeft.No;
            // 
            // MainsplitContainer.Panel2
            // 
            this.MainsplitContainer.Panel2.Controls.Add(this.ParametersdataGridView);
            this.MainsplitContainer.Panel2.Controls.Add(this.Configurationpanel);
            this.MainsplitContainer.Panel2.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.MainsplitContainer.Panel2.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.MainsplitContainer.Size = new System.Drawing.Size(1457, 647);
            this.MainsplitContainer.SplitterDistance = 300;
            this.MainsplitContainer.TabIndex = 17;
            this.MainsplitContainer.TabStop = false;
            // 
            // ParameterCounterlabel
            // 
            this.ParameterCounterlabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ParameterCounterlabel.AutoSize = true;
            this.ParameterCounterlabel.Location = new System.Drawing.Point(8, 624);
            this.ParameterCounterlabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.ParameterCounterlabel.Name = "ParameterCounterlabel";
            this.ParameterCounterlabel.Size = new System.Drawing.Size(122, 17);
            this.ParameterCounterlabel.TabIndex = 3;
            this.ParameterCounterlabel.Text = "Parameters Count";
            // 
            // ElementstreeView
            // 
            this.ElementstreeView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ElementstreeView.HideSelection = false;
            this.ElementstreeView.ImageIndex = 0;
            this.ElementstreeView.ImageList = this.IconsimageList;
            this.ElementstreeView.Location = new System.Drawing.Point(3, 2);
            this.ElementstreeView.Margin = new System.Windows.Forms.Padding(4);
            this.ElementstreeView.Name = "ElementstreeView";
            this.ElementstreeView.SelectedImageKey = "Pointer";
            this.ElementstreeView.Size = new System.Drawing.Size(296, 617);
            this.ElementstreeView.TabIndex = 2;
            this.ElementstreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.ElementstreeView_AfterSelect);
            // 
            // ParametersdataGridView
            // 
            this.ParametersdataGridView.AllowUserToAddRows = false;
            this.ParametersdataGridView.AllowUserToDeleteRows = false;
            this.ParametersdataGridView.AllowUserToResizeRows = false;
            this.ParametersdataGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ParametersdataGridView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.ParametersdataGridView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.Sunken;
            this.ParametersdataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.ParametersdataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ActiveColumn,
            this.NameColumn,
            this.RengeFagColumn,
            this.ValColumn,
            this.Minimum,
            this.MaxColumn,
            this.UnitColumn,
            this.Description});
            this.ParametersdataGridView.ContextMenuStrip = this.GridcontextMenuStrip;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.Color.Blue;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.Color.Yellow;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.ParametersdataGridView.DefaultCellStyle = dataGridViewCellStyle1;
            this.ParametersdataGridView.Location = new System.Drawing.Point(4, 59);
            this.ParametersdataGridView.Margin = new System.Windows.Forms.Padding(4);
            this.ParametersdataGridView.Name = "ParametersdataGridView";
            this.ParametersdataGridView.RowHeadersVisible = false;
            this.ParametersdataGridView.RowHeadersWidth = 51;
            this.ParametersdataGridView.RowTemplate.Height = 24;
            this.ParametersdataGridView.Size = new System.Drawing.Size(1145, 584);
            this.ParametersdataGridView.TabIndex = 21;
            this.ParametersdataGridView.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.ParametersdataGridView_CellDoubleClick);
            this.ParametersdataGridView.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.ParametersdataGridView_CellEndEdit);
            this.ParametersdataGridView.CurrentCellDirtyStateChanged += new System.EventHandler(this.ParametersdataGridView_CurrentCellDirtyStateChanged);
            this.ParametersdataGridView.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.ParametersdataGridView_PreviewKeyDown);
            // 
            // ActiveColumn
            // 
            this.ActiveColumn.HeaderText = "Export";
            this.ActiveColumn.MinimumWidth = 6;
            this.ActiveColumn.Name = "Active";
            this.ActiveColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.ActiveColumn.Width = 50;
            // 
            // NameColumn
            // 
            this.NameColumn.HeaderText = "Name";
            this.NameColumn.MinimumWidth = 6;
            this.NameColumn.Name = "Name";
            this.NameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.NameColumn.Width = 250;
            // 
            // RengeFagColumn
            // 
            this.RengeFagColumn.HeaderText = "RF";
            this.RengeFagColumn.MinimumWidth = 6;
            this.RengeFagColumn.Name = "RengeFag";
            this.RengeFagColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.RengeFagColumn.Visible = false;
            this.RengeFagColumn.Width = 30;
            // 
            // ValColumn
            // 
            this.ValColumn.DataPropertyName = "Value";
            dataGridViewCellStyle2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.ValColumn.DefaultCellStyle = dataGridViewCellStyle2;
            this.ValColumn.HeaderText = "Value";
            this.ValColumn.MinimumWidth = 6;
            this.ValColumn.Name = "Value";
            this.ValColumn.ReadOnly = true;
            this.ValColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.ValColumn.Width = 125;
            // 
            // Minimum
            // 
            this.Minimum.HeaderText = "Min";
            this.Minimum.MinimumWidth = 6;
            this.Minimum.Name = "Min";
            this.Minimum.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Minimum.Width = 125;
            // 
            // MaxColumn
            // 
            this.MaxColumn.HeaderText = "Max";
            this.MaxColumn.MinimumWidth = 6;
            this.MaxColumn.Name = "Max";
            this.MaxColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.MaxColumn.Width = 125;
            // 
            // UnitColumn
            // 
            dataGridViewCellStyle3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.UnitColumn.DefaultCellStyle = dataGridViewCellStyle3;
            this.UnitColumn.HeaderText = "Unit";
            this.UnitColumn.MinimumWidth = 6;
            this.UnitColumn.Name = "Unit";
            this.UnitColumn.ReadOnly = true;
            this.UnitColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Description
            // 
            this.Description.HeaderText = "Description";
            this.Description.MinimumWidth = 6;
            this.Description.Name = "Description";
            this.Description.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Description.Width = 350;
            // 
            // Configurationpanel
            // 
            this.Configurationpanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.Configurationpanel.BackColor = System.Drawing.Color.LightBlue;
            this.Configurationpanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.Configurationpanel.Controls.Add(this.LockpictureBox);
            this.Configurationpanel.Controls.Add(this.Titlelabel);
            this.Configurationpanel.Controls.Add(this.ElementSymbolpictureBox);
            this.Configurationpanel.Controls.Add(this.CycleTimelabel);
            this.Configurationpanel.Location = new System.Drawing.Point(4, 6);
            this.Configurationpanel.Margin = new System.Windows.Forms.Padding(4);
            this.Configurationpanel.Name = "Configurationpanel";
            this.Configurationpanel.Size = new System.Drawing.Size(1148, 52);
            this.Configurationpanel.TabIndex = 25;
            // 
            // LockpictureBox
            // 
            this.LockpictureBox.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.LockpictureBox.Image = ((System.Drawing.Image)(resources.GetObject("LockpictureBox.Image")));
            this.LockpictureBox.Location = new System.Drawing.Point(1085, 4);
            this.LockpictureBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.LockpictureBox.Name = "LockpictureBox";
            this.LockpictureBox.Size = new System.Drawing.Size(45, 39);
            this.LockpictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.LockpictureBox.TabIndex = 14;
            this.LockpictureBox.TabStop = false;
            this.LockpictureBox.Visible = false;
            // 
            // Titlelabel
            // 
            this.Titlelabel.AutoSize = true;
            this.Titlelabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Titlelabel.Location = new System.Drawing.Point(65, 12);
            this.Titlelabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.Titlelabel.Name = "Titlelabel";
            this.Titlelabel.Size = new System.Drawing.Size(0, 20);
            this.Titlelabel.TabIndex = 3;
            // 
            // ElementSymbolpictureBox
            // 
            this.ElementSymbolpictureBox.Location = new System.Drawing.Point(4, 4);
            this.ElementSymbolpictureBox.Margin = new System.Windows.Forms.Padding(4);
            this.ElementSymbolpictureBox.Name = "ElementSymbolpictureBox";
            this.ElementSymbolpictureBox.Size = new System.Drawing.Size(43, 39);
            this.ElementSymbolpictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.ElementSymbolpictureBox.TabIndex = 2;
            this.ElementSymbolpictureBox.TabStop = false;
            // 
            // CycleTimelabel
            // 
            this.CycleTimelabel.AutoSize = true;
            this.CycleTimelabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.CycleTimelabel.Location = new System.Drawing.Point(507, 12);
            this.CycleTimelabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.CycleTimelabel.Name = "CycleTimelabel";
            this.CycleTimelabel.Size = new System.Drawing.Size(0, 17);
            this.CycleTimelabel.TabIndex = 1;
            this.CycleTimelabel.Visible = false;
            // 
            // StatuspictureBox
            // 
            this.StatuspictureBox.Image = global::SMXDeviceInterface.Properties.Resources.Play_1_Normal_Red_icon;
            this.StatuspictureBox.InitialImage = global::SMXDeviceInterface.Properties.Resources.Play_1_Normal_Red_icon;
            this.StatuspictureBox.Location = new System.Drawing.Point(4, 4);
            this.StatuspictureBox.Margin = new System.Windows.Forms.Padding(4);
            this.StatuspictureBox.Name = "StatuspictureBox";
            this.StatuspictureBox.Size = new System.Drawing.Size(33, 31);
            this.StatuspictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.StatuspictureBox.TabIndex = 46;
            this.StatuspictureBox.TabStop = false;
            this.StatuspictureBox.Visible = false;
            // 
            // ErrorpictureBox
            // 
            this.ErrorpictureBox.Image = global::SMXDeviceInterface.Properties.Resources._1352973427_Error;
            this.ErrorpictureBox.InitialImage = global::SMXDeviceInterface.Properties.Resources._1352973427_Error;
            this.ErrorpictureBox.Location = new System.Drawing.Point(4, 4);
            this.ErrorpictureBox.Margin = new System.Windows.Forms.Padding(4);
            this.ErrorpictureBox.Name = "ErrorpictureBox";
            this.ErrorpictureBox.Size = new System.Drawing.Size(33, 31);
            this.ErrorpictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.ErrorpictureBox.TabIndex = 45;
            this.ErrorpictureBox.TabStop = false;
            this.ErrorpictureBox.Visible = false;
            // 
            // P_CompleteReportOpen
            // 
            this.P_CompleteReportOpen.Image = global::SMXDeviceInterface.Properties.Resources.Clipboard_icon;
            this.P_CompleteReportOpen.Location = new System.Drawing.Point(220, 217);
            this.P_CompleteReportOpen.Margin = new System.Windows.Forms.Padding(4);
            this.P_CompleteReportOpen.Name = "P_CompleteReportOpen";
            this.P_CompleteReportOpen.Size = new System.Drawing.Size(27, 25);
            this.P_CompleteReportOpen.TabIndex = 9;
            this.P_CompleteReportOpen.UseVisualStyleBackColor = true;
            this.P_CompleteReportOpen.Visible = false;
            this.P_CompleteReportOpen.Click += new System.EventHandler(this.P_CompleteReportOpen_Click);
            // 
            // P_ValidationReportOpen
            // 
            this.P_ValidationReportOpen.Image = global::SMXDeviceInterface.Properties.Resources.Clipboard_icon;
            this.P_ValidationReportOpen.Location = new System.Drawing.Point(220, 188);
            this.P_ValidationReportOpen.Margin = new System.Windows.Forms.Padding(4);
            this.P_ValidationReportOpen.Name = "P_ValidationReportOpen";
            this.P_ValidationReportOpen.Size = new System.Drawing.Size(27, 25);
            this.P_ValidationReportOpen.TabIndex = 9;
            this.P_ValidationReportOpen.UseVisualStyleBackColor = true;
            this.P_ValidationReportOpen.Visible = false;
            this.P_ValidationReportOpen.Click += new System.EventHandler(this.ValidationReportOpen_Click);
            // 
            // P_SavecheckBox
            // 
            this.P_SavecheckBox.AutoSize = true;
            this.P_SavecheckBox.Location = new System.Drawing.Point(20, 27);
            this.P_SavecheckBox.Margin = new System.Windows.Forms.Padding(4);
            this.P_SavecheckBox.Name = "P_SavecheckBox";
            this.P_SavecheckBox.Size = new System.Drawing.Size(110, 21);
            this.P_SavecheckBox.TabIndex = 0;
            this.P_SavecheckBox.Text = "Save Project";
            this.P_SavecheckBox.UseVisualStyleBackColor = true;
            // 
            // P_PMTReportOpen
            // 
            this.P_PMTReportOpen.Image = global::SMXDeviceInterface.Properties.Resources.Clipboard_icon;
            this.P_PMTReportOpen.Location = new System.Drawing.Point(220, 159);
            this.P_PMTReportOpen.Margin = new System.Windows.Forms.Padding(4);
            this.P_PMTReportOpen.Name = "P_PMTReportOpen";
            this.P_PMTReportOpen.Size = new System.Drawing.Size(27, 25);
            this.P_PMTReportOpen.TabIndex = 6;
            this.P_PMTReportOpen.UseVisualStyleBackColor = true;
            this.P_PMTReportOpen.Visible = false;
            this.P_PMTReportOpen.Click += new System.EventHandler(this.P_PMTReportOpen_Click);
            // 
            // P_ReportTypecomboBox
            // 
            this.P_ReportTypecomboBox.DisplayMember = "1";
            this.P_ReportTypecomboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.P_ReportTypecomboBox.FormattingEnabled = true;
            this.P_ReportTypecomboBox.Items.AddRange(new object[] {
            "PDF",
            "Excel"});
            this.P_ReportTypecomboBox.Location = new System.Drawing.Point(249, 188);
            this.P_ReportTypecomboBox.Margin = new System.Windows.Forms.Padding(4);
            this.P_ReportTypecomboBox.Name = "P_ReportTypecomboBox";
            this.P_ReportTypecomboBox.Size = new System.Drawing.Size(89, 25);
            this.P_ReportTypecomboBox.TabIndex = 10;
            // 
            // P_PMTReportTypecomboBox
            // 
            this.P_PMTReportTypecomboBox.DisplayMember = "1";
            this.P_PMTReportTypecomboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.P_PMTReportTypecomboBox.FormattingEnabled = true;
            this.P_PMTReportTypecomboBox.Items.AddRange(new object[] {
            "PDF",
            "Excel"});
            this.P_PMTReportTypecomboBox.Location = new System.Drawing.Point(249, 159);
            this.P_PMTReportTypecomboBox.Margin = new System.Windows.Forms.Padding(4);
            this.P_PMTReportTypecomboBox.Name = "P_PMTReportTypecomboBox";
            this.P_PMTReportTypecomboBox.Size = new System.Drawing.Size(89, 25);
            this.P_PMTReportTypecomboBox.TabIndex = 7;
            // 
            // P_GenerateReportcheckBox
            // 
            this.P_GenerateReportcheckBox.AutoSize = true;
            this.P_GenerateReportcheckBox.Location = new System.Drawing.Point(20, 190);
            this.P_GenerateReportcheckBox.Margin = new System.Windows.Forms.Padding(4);
            this.P_GenerateReportcheckBox.Name = "P_GenerateReportcheckBox";
            this.P_GenerateReportcheckBox.Size = new System.Drawing.Size(203, 21);
            this.P_GenerateReportcheckBox.TabIndex = 8;
            this.P_GenerateReportcheckBox.Text = "Generate Validation Report";
            this.P_GenerateReportcheckBox.UseVisualStyleBackColor = true;
            // 
            // P_GenerateCompleteReportcheckBox
            // 
            this.P_GenerateCompleteReportcheckBox.AutoSize = true;
            this.P_GenerateCompleteReportcheckBox.Location = new System.Drawing.Point(20, 217);
            this.P_GenerateCompleteReportcheckBox.Margin = new System.Windows.Forms.Padding(4);
            this.P_GenerateCompleteReportcheckBox.Name = "P_GenerateCompleteReportcheckBox";
            this.P_GenerateCompleteReportcheckBox.Size = new System.Drawing.Size(200, 21);
            this.P_GenerateCompleteReportcheckBox.TabIndex = 4;
            this.P_GenerateCompleteReportcheckBox.Text = "Generate Complete Report";
            this.P_GenerateCompleteReportcheckBox.UseVisualStyleBackColor = true;
            // 
            // P_GeneratePMTReportcheckBox
            // 
            this.P_GeneratePMTReportcheckBox.AutoSize = true;
            this.P_GeneratePMTReportcheckBox.Location = new System.Drawing.Point(20, 162);
            this.P_GeneratePMTReportcheckBox.Margin = new System.Windows.Forms.Padding(4);
            this.P_GeneratePMTReportcheckBox.Name = "P_GeneratePMTReportcheckBox";
            this.P_GeneratePMTReportcheckBox.Size = new System.Drawing.Size(170, 21);
            this.P_GeneratePMTReportcheckBox.TabIndex = 5;
            this.P_GeneratePMTReportcheckBox.Text = "Generate PMT Report";
            this.P_GeneratePMTReportcheckBox.UseVisualStyleBackColor = true;
            // 
            // P_LockcheckBox
            // 
            this.P_LockcheckBox.AutoSize = true;
            this.P_LockcheckBox.Location = new System.Drawing.Point(20, 244);
            this.P_LockcheckBox.Margin = new System.Windows.Forms.Padding(4);
            this.P_LockcheckBox.Name = "P_LockcheckBox";
            this.P_LockcheckBox.Size = new System.Drawing.Size(148, 21);
            this.P_LockcheckBox.TabIndex = 11;
            this.P_LockcheckBox.Text = "Lock Configuration";
            this.P_LockcheckBox.UseVisualStyleBackColor = true;
            // 
            // P_SendSMFcheckBox
            // 
            this.P_SendSMFcheckBox.AutoSize = true;
            this.P_SendSMFcheckBox.Location = new System.Drawing.Point(20, 135);
            this.P_SendSMFcheckBox.Margin = new System.Windows.Forms.Padding(4);
            this.P_SendSMFcheckBox.Name = "P_SendSMFcheckBox";
            this.P_SendSMFcheckBox.Size = new System.Drawing.Size(95, 21);
            this.P_SendSMFcheckBox.TabIndex = 4;
            this.P_SendSMFcheckBox.Text = "Send SMF";
            this.P_SendSMFcheckBox.UseVisualStyleBackColor = true;
            // 
            // P_SendPDFcheckBox
            // 
            this.P_SendPDFcheckBox.AutoSize = true;
            this.P_SendPDFcheckBox.Location = new System.Drawing.Point(20, 108);
            this.P_SendPDFcheckBox.Margin = new System.Windows.Forms.Padding(4);
            this.P_SendPDFcheckBox.Name = "P_SendPDFcheckBox";
            this.P_SendPDFcheckBox.Size = new System.Drawing.Size(94, 21);
            this.P_SendPDFcheckBox.TabIndex = 3;
            this.P_SendPDFcheckBox.Text = "Send PDF";
            this.P_SendPDFcheckBox.UseVisualStyleBackColor = true;
            // 
            // P_SendPRFcheckBox
            // 
            this.P_SendPRFcheckBox.AutoSize = true;
            this.P_SendPRFcheckBox.Location = new System.Drawing.Point(20, 81);
            this.P_SendPRFcheckBox.Margin = new System.Windows.Forms.Padding(4);
            this.P_SendPRFcheckBox.Name = "P_SendPRFcheckBox";
            this.P_SendPRFcheckBox.Size = new System.Drawing.Size(94, 21);
            this.P_SendPRFcheckBox.TabIndex = 2;
            this.P_SendPRFcheckBox.Text = "Send PRF";
            this.P_SendPRFcheckBox.UseVisualStyleBackColor = true;
            // 
            // P_ConfigcheckBox
            // 
            this.P_ConfigcheckBox.AutoSize = true;
            this.P_ConfigcheckBox.Location = new System.Drawing.Point(20, 54);
            this.P_ConfigcheckBox.Margin = new System.Windows.Forms.Padding(4);
            this.P_ConfigcheckBox.Name = "P_ConfigcheckBox";
            this.P_ConfigcheckBox.Size = new System.Drawing.Size(151, 21);
            this.P_ConfigcheckBox.TabIndex = 1;
            this.P_ConfigcheckBox.Text = "Send Configuration";
            this.P_ConfigcheckBox.UseVisualStyleBackColor = true;
            // 
            // E_PRFMessageCRClabel
            // 
            this.E_PRFMessageCRClabel.AutoSize = true;
            this.E_PRFMessageCRClabel.Location = new System.Drawing.Point(177, 57);
            this.E_PRFMessageCRClabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.E_PRFMessageCRClabel.Name = "E_PRFMessageCRClabel";
            this.E_PRFMessageCRClabel.Size = new System.Drawing.Size(157, 17);
            this.E_PRFMessageCRClabel.TabIndex = 11;
            this.E_PRFMessageCRClabel.Text = "PRF CRC was changed!";
            this.E_PRFMessageCRClabel.Visible = false;
            // 
            // E_ValidationReportOpen
            // 
            this.E_ValidationReportOpen.Image = global::SMXDeviceInterface.Properties.Resources.Clipboard_icon;
            this.E_ValidationReportOpen.Location = new System.Drawing.Point(220, 165);
            this.E_ValidationReportOpen.Margin = new System.Windows.Forms.Padding(4);
            this.E_ValidationReportOpen.Name = "E_ValidationReportOpen";
            this.E_ValidationReportOpen.Size = new System.Drawing.Size(27, 25);
            this.E_ValidationReportOpen.TabIndex = 8;
            this.E_ValidationReportOpen.UseVisualStyleBackColor = true;
            this.E_ValidationReportOpen.Visible = false;
            this.E_ValidationReportOpen.Click += new System.EventHandler(this.ValidationReportOpen_Click);
            // 
            // E_ExportReportOpen
            // 
            this.E_ExportReportOpen.Image = global::SMXDeviceInterface.Properties.Resources.Clipboard_icon;
            this.E_ExportReportOpen.Location = new System.Drawing.Point(220, 137);
            this.E_ExportReportOpen.Margin = new System.Windows.Forms.Padding(4);
            this.E_ExportReportOpen.Name = "E_ExportReportOpen";
            this.E_ExportReportOpen.Size = new System.Drawing.Size(27, 25);
            this.E_ExportReportOpen.TabIndex = 5;
            this.E_ExportReportOpen.UseVisualStyleBackColor = true;
            this.E_ExportReportOpen.Visible = false;
            this.E_ExportReportOpen.Click += new System.EventHandler(this.E_ExportReportOpen_Click);
            // 
            // E_ReportTypecomboBox
            // 
            this.E_ReportTypecomboBox.DisplayMember = "1";
            this.E_ReportTypecomboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.E_ReportTypecomboBox.FormattingEnabled = true;
            this.E_ReportTypecomboBox.Items.AddRange(new object[] {
            "PDF",
            "Excel"});
            this.E_ReportTypecomboBox.Location = new System.Drawing.Point(251, 164);
            this.E_ReportTypecomboBox.Margin = new System.Windows.Forms.Padding(4);
            this.E_ReportTypecomboBox.Name = "E_ReportTypecomboBox";
            this.E_ReportTypecomboBox.Size = new System.Drawing.Size(89, 25);
            this.E_ReportTypecomboBox.TabIndex = 9;
            // 
            // E_ExportReportTypecomboBox
            // 
            this.E_ExportReportTypecomboBox.DisplayMember = "1";
            this.E_ExportReportTypecomboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.E_ExportReportTypecomboBox.FormattingEnabled = true;
            this.E_ExportReportTypecomboBox.Items.AddRange(new object[] {
            "PDF",
            "Excel"});
            this.E_ExportReportTypecomboBox.Location = new System.Drawing.Point(251, 135);
            this.E_ExportReportTypecomboBox.Margin = new System.Windows.Forms.Padding(4);
            this.E_ExportReportTypecomboBox.Name = "E_ExportReportTypecomboBox";
            this.E_ExportReportTypecomboBox.Size = new System.Drawing.Size(89, 25);
            this.E_ExportReportTypecomboBox.TabIndex = 6;
            // 
            // E_GenerateReportcheckBox
            // 
            this.E_GenerateReportcheckBox.AutoSize = true;
            this.E_GenerateReportcheckBox.Location = new System.Drawing.Point(12, 169);
            this.E_GenerateReportcheckBox.Margin = new System.Windows.Forms.Padding(4);
            this.E_GenerateReportcheckBox.Name = "E_GenerateReportcheckBox";
            this.E_GenerateReportcheckBox.Size = new System.Drawing.Size(203, 21);
            this.E_GenerateReportcheckBox.TabIndex = 7;
            this.E_GenerateReportcheckBox.Text = "Generate Validation Report";
            this.E_GenerateReportcheckBox.UseVisualStyleBackColor = true;
            // 
            // E_GenerateExportReportcheckBox
            // 
            this.E_GenerateExportReportcheckBox.AutoSize = true;
            this.E_GenerateExportReportcheckBox.Location = new System.Drawing.Point(12, 140);
            this.E_GenerateExportReportcheckBox.Margin = new System.Windows.Forms.Padding(4);
            this.E_GenerateExportReportcheckBox.Name = "E_GenerateExportReportcheckBox";
            this.E_GenerateExportReportcheckBox.Size = new System.Drawing.Size(181, 21);
            this.E_GenerateExportReportcheckBox.TabIndex = 4;
            this.E_GenerateExportReportcheckBox.Text = "Generate Export Report";
            this.E_GenerateExportReportcheckBox.UseVisualStyleBackColor = true;
            // 
            // E_ValidateSavecheckBox
            // 
            this.E_ValidateSavecheckBox.AutoSize = true;
            this.E_ValidateSavecheckBox.Location = new System.Drawing.Point(12, 197);
            this.E_ValidateSavecheckBox.Margin = new System.Windows.Forms.Padding(4);
            this.E_ValidateSavecheckBox.Name = "E_ValidateSavecheckBox";
            this.E_ValidateSavecheckBox.Size = new System.Drawing.Size(189, 21);
            this.E_ValidateSavecheckBox.TabIndex = 10;
            this.E_ValidateSavecheckBox.Text = "Validate and Save Export";
            this.E_ValidateSavecheckBox.UseVisualStyleBackColor = true;
            this.E_ValidateSavecheckBox.CheckedChanged += new System.EventHandler(this.E_ValidateSavecheckBox_CheckedChanged);
            // 
            // E_SendSMFcheckBox
            // 
            this.E_SendSMFcheckBox.AutoSize = true;
            this.E_SendSMFcheckBox.Location = new System.Drawing.Point(12, 112);
            this.E_SendSMFcheckBox.Margin = new System.Windows.Forms.Padding(4);
            this.E_SendSMFcheckBox.Name = "E_SendSMFcheckBox";
            this.E_SendSMFcheckBox.Size = new System.Drawing.Size(95, 21);
            this.E_SendSMFcheckBox.TabIndex = 3;
            this.E_SendSMFcheckBox.Text = "Send SMF";
            this.E_SendSMFcheckBox.UseVisualStyleBackColor = true;
            // 
            // E_SendPDFcheckBox
            // 
            this.E_SendPDFcheckBox.AutoSize = true;
            this.E_SendPDFcheckBox.Location = new System.Drawing.Point(12, 84);
            this.E_SendPDFcheckBox.Margin = new System.Windows.Forms.Padding(4);
            this.E_SendPDFcheckBox.Name = "E_SendPDFcheckBox";
            this.E_SendPDFcheckBox.Size = new System.Drawing.Size(94, 21);
            this.E_SendPDFcheckBox.TabIndex = 2;
            this.E_SendPDFcheckBox.Text = "Send PDF";
            this.E_SendPDFcheckBox.UseVisualStyleBackColor = true;
            // 
            // E_SendPRFcheckBox
            // 
            this.E_SendPRFcheckBox.AutoSize = true;
            this.E_SendPRFcheckBox.Location = new System.Drawing.Point(12, 55);
            this.E_SendPRFcheckBox.Margin = new System.Windows.Forms.Padding(4);
            this.E_SendPRFcheckBox.Name = "E_SendPRFcheckBox";
            this.E_SendPRFcheckBox.Size = new System.Drawing.Size(94, 21);
            this.E_SendPRFcheckBox.TabIndex = 1;
            this.E_SendPRFcheckBox.Text = "Send PRF";
            this.E_SendPRFcheckBox.UseVisualStyleBackColor = true;
            this.E_SendPRFcheckBox.CheckedChanged += new System.EventHandler(this.E_SendPRFcheckBox_CheckedChanged);
            // 
            // E_GenerateExportcheckBox
            // 
            this.E_GenerateExportcheckBox.AutoSize = true;
            this.E_GenerateExportcheckBox.Location = new System.Drawing.Point(12, 27);
            this.E_GenerateExportcheckBox.Margin = new System.Windows.Forms.Padding(4);
            this.E_GenerateExportcheckBox.Name = "E_GenerateExportcheckBox";
            this.E_GenerateExportcheckBox.Size = new System.Drawing.Size(134, 21);
            this.E_GenerateExportcheckBox.TabIndex = 0;
            this.E_GenerateExportcheckBox.Text = "Generate Export";
            this.E_GenerateExportcheckBox.UseVisualStyleBackColor = true;
            this.E_GenerateExportcheckBox.CheckedChanged += new System.EventHandler(this.E_GenerateExportcheckBox_CheckedChanged);
            // 
            // D_ValidationReportOpen
            // 
            this.D_ValidationReportOpen.Image = global::SMXDeviceInterface.Properties.Resources.Clipboard_icon;
            this.D_ValidationReportOpen.Location = new System.Drawing.Point(220, 137);
            this.D_ValidationReportOpen.Margin = new System.Windows.Forms.Padding(4);
            this.D_ValidationReportOpen.Name = "D_ValidationReportOpen";
            this.D_ValidationReportOpen.Size = new System.Drawing.Size(27, 25);
            this.D_ValidationReportOpen.TabIndex = 5;
            this.D_ValidationReportOpen.UseVisualStyleBackColor = true;
            this.D_ValidationReportOpen.Visible = false;
            this.D_ValidationReportOpen.Click += new System.EventHandler(this.ValidationReportOpen_Click);
            // 
            // D_ReportTypecomboBox
            // 
            this.D_ReportTypecomboBox.DisplayMember = "1";
            this.D_ReportTypecomboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.D_ReportTypecomboBox.FormattingEnabled = true;
            this.D_ReportTypecomboBox.Items.AddRange(new object[] {
            "PDF",
            "Excel"});
            this.D_ReportTypecomboBox.Location = new System.Drawing.Point(252, 135);
            this.D_ReportTypecomboBox.Margin = new System.Windows.Forms.Padding(4);
            this.D_ReportTypecomboBox.Name = "D_ReportTypecomboBox";
            this.D_ReportTypecomboBox.Size = new System.Drawing.Size(80, 25);
            this.D_ReportTypecomboBox.TabIndex = 6;
            // 
            // D_LockcheckBox
            // 
            this.D_LockcheckBox.AutoSize = true;
            this.D_LockcheckBox.Location = new System.Drawing.Point(16, 197);
            this.D_LockcheckBox.Margin = new System.Windows.Forms.Padding(4);
            this.D_LockcheckBox.Name = "D_LockcheckBox";
            this.D_LockcheckBox.Size = new System.Drawing.Size(148, 21);
            this.D_LockcheckBox.TabIndex = 8;
            this.D_LockcheckBox.Text = "Lock Configuration";
            this.D_LockcheckBox.UseVisualStyleBackColor = true;
            // 
            // D_GotoRUNcheckBox
            // 
            this.D_GotoRUNcheckBox.AutoSize = true;
            this.D_GotoRUNcheckBox.Location = new System.Drawing.Point(16, 169);
            this.D_GotoRUNcheckBox.Margin = new System.Windows.Forms.Padding(4);
            this.D_GotoRUNcheckBox.Name = "D_GotoRUNcheckBox";
            this.D_GotoRUNcheckBox.Size = new System.Drawing.Size(209, 21);
            this.D_GotoRUNcheckBox.TabIndex = 7;
            this.D_GotoRUNcheckBox.Text = "Change device state to RUN";
            this.D_GotoRUNcheckBox.UseVisualStyleBackColor = true;
            // 
            // D_GenerateReportcheckBox
            // 
            this.D_GenerateReportcheckBox.AutoSize = true;
            this.D_GenerateReportcheckBox.Location = new System.Drawing.Point(16, 140);
            this.D_GenerateReportcheckBox.Margin = new System.Windows.Forms.Padding(4);
            this.D_GenerateReportcheckBox.Name = "D_GenerateReportcheckBox";
            this.D_GenerateReportcheckBox.Size = new System.Drawing.Size(203, 21);
            this.D_GenerateReportcheckBox.TabIndex = 4;
            this.D_GenerateReportcheckBox.Text = "Generate Validation Report";
            this.D_GenerateReportcheckBox.UseVisualStyleBackColor = true;
            // 
            // D_SendSMFcheckBox
            // 
            this.D_SendSMFcheckBox.AutoSize = true;
            this.D_SendSMFcheckBox.Location = new System.Drawing.Point(16, 112);
            this.D_SendSMFcheckBox.Margin = new System.Windows.Forms.Padding(4);
            this.D_SendSMFcheckBox.Name = "D_SendSMFcheckBox";
            this.D_SendSMFcheckBox.Size = new System.Drawing.Size(95, 21);
            this.D_SendSMFcheckBox.TabIndex = 3;
            this.D_SendSMFcheckBox.Text = "Send SMF";
            this.D_SendSMFcheckBox.UseVisualStyleBackColor = true;
            // 
            // D_SendPDFcheckBox
            // 
            this.D_SendPDFcheckBox.AutoSize = true;
            this.D_SendPDFcheckBox.Location = new System.Drawing.Point(16, 84);
            this.D_SendPDFcheckBox.Margin = new System.Windows.Forms.Padding(4);
            this.D_SendPDFcheckBox.Name = "D_SendPDFcheckBox";
            this.D_SendPDFcheckBox.Size = new System.Drawing.Size(94, 21);
            this.D_SendPDFcheckBox.TabIndex = 2;
            this.D_SendPDFcheckBox.Text = "Send PDF";
            this.D_SendPDFcheckBox.UseVisualStyleBackColor = true;
            // 
            // D_SendPRFcheckBox
            // 
            this.D_SendPRFcheckBox.AutoSize = true;
            this.D_SendPRFcheckBox.Location = new System.Drawing.Point(16, 55);
            this.D_SendPRFcheckBox.Margin = new System.Windows.Forms.Padding(4);
            this.D_SendPRFcheckBox.Name = "D_SendPRFcheckBox";
            this.D_SendPRFcheckBox.Size = new System.Drawing.Size(94, 21);
            this.D_SendPRFcheckBox.TabIndex = 1;
            this.D_SendPRFcheckBox.Text = "Send PRF";
            this.D_SendPRFcheckBox.UseVisualStyleBackColor = true;
            // 
            // D_ConfigcheckBox
            // 
            this.D_ConfigcheckBox.AutoSize = true;
            this.D_ConfigcheckBox.Location = new System.Drawing.Point(16, 27);
            this.D_ConfigcheckBox.Margin = new System.Windows.Forms.Padding(4);
            this.D_ConfigcheckBox.Name = "D_ConfigcheckBox";
            this.D_ConfigcheckBox.Size = new System.Drawing.Size(151, 21);
            this.D_ConfigcheckBox.TabIndex = 0;
            this.D_ConfigcheckBox.Text = "Send Configuration";
            this.D_ConfigcheckBox.UseVisualStyleBackColor = true;
            // 
            // ContactDetailsgroupBox
            // 
            this.ContactDetailsgroupBox.Controls.Add(this.InstallationtextBox);
            this.ContactDetailsgroupBox.Controls.Add(this.InstallationLabel);
            this.ContactDetailsgroupBox.Controls.Add(this.FaxcheckBox4);
            this.ContactDetailsgroupBox.Controls.Add(this.Customerlabel);
            this.ContactDetailsgroupBox.Controls.Add(this.FaxcheckBox3);
            this.ContactDetailsgroupBox.Controls.Add(this.Versionlabel);
            this.ContactDetailsgroupBox.Controls.Add(this.FaxcheckBox2);
            this.ContactDetailsgroupBox.Controls.Add(this.Phonelabel1);
            this.ContactDetailsgroupBox.Controls.Add(this.FaxcheckBox1);
            this.ContactDetailsgroupBox.Controls.Add(this.VersiontextBox);
            this.ContactDetailsgroupBox.Controls.Add(this.InstallercheckBox);
            this.ContactDetailsgroupBox.Controls.Add(this.Phonelabel2);
            this.ContactDetailsgroupBox.Controls.Add(this.AKZcheckBox);
            this.ContactDetailsgroupBox.Controls.Add(this.AKZlabel);
            this.ContactDetailsgroupBox.Controls.Add(this.SuppliercheckBox);
            this.ContactDetailsgroupBox.Controls.Add(this.Phonelabel3);
            this.ContactDetailsgroupBox.Controls.Add(this.PhonecheckBox4);
            this.ContactDetailsgroupBox.Controls.Add(this.PhonetextBox1);
            this.ContactDetailsgroupBox.Controls.Add(this.PhonecheckBox3);
            this.ContactDetailsgroupBox.Controls.Add(this.Phonelabel4);
            this.ContactDetailsgroupBox.Controls.Add(this.PhonecheckBox2);
            this.ContactDetailsgroupBox.Controls.Add(this.Faxlabel1);
            this.ContactDetailsgroupBox.Controls.Add(this.PhonecheckBox1);
            this.ContactDetailsgroupBox.Controls.Add(this.PhonetextBox2);
            this.ContactDetailsgroupBox.Controls.Add(this.CustomercheckBox);
            this.ContactDetailsgroupBox.Controls.Add(this.AKZtextBox);
            this.ContactDetailsgroupBox.Controls.Add(this.VersioncheckBox);
            this.ContactDetailsgroupBox.Controls.Add(this.PhonetextBox3);
            this.ContactDetailsgroupBox.Controls.Add(this.InstallationcheckBox);
            this.ContactDetailsgroupBox.Controls.Add(this.Faxlabel2);
            this.ContactDetailsgroupBox.Controls.Add(this.InstallertextBox);
            this.ContactDetailsgroupBox.Controls.Add(this.PhonetextBox4);
            this.ContactDetailsgroupBox.Controls.Add(this.SuppliertextBox);
            this.ContactDetailsgroupBox.Controls.Add(this.FaxtextBox1);
            this.ContactDetailsgroupBox.Controls.Add(this.Installerlabel);
            this.ContactDetailsgroupBox.Controls.Add(this.Faxlabel3);
            this.ContactDetailsgroupBox.Controls.Add(this.CustomertextBox);
            this.ContactDetailsgroupBox.Controls.Add(this.FaxtextBox2);
            this.ContactDetailsgroupBox.Controls.Add(this.Supplierlabel);
            this.ContactDetailsgroupBox.Controls.Add(this.Faxlabel4);
            this.ContactDetailsgroupBox.Controls.Add(this.FaxtextBox4);
            this.ContactDetailsgroupBox.Controls.Add(this.FaxtextBox3);
            this.ContactDetailsgroupBox.Location = new System.Drawing.Point(23, 426);
            this.ContactDetailsgroupBox.Margin = new System.Windows.Forms.Padding(4);
            this.ContactDetailsgroupBox.Name = "ContactDetailsgroupBox";
            this.ContactDetailsgroupBox.Padding = new System.Windows.Forms.Padding(4);
            this.ContactDetailsgroupBox.Size = new System.Drawing.Size(1411, 188);
            this.ContactDetailsgroupBox.TabIndex = 64;
            this.ContactDetailsgroupBox.TabStop = false;
            this.ContactDetailsgroupBox.Text = "Contact Details";
            // 
            // InstallationtextBox
            // 
            this.InstallationtextBox.Location = new System.Drawing.Point(121, 23);
            this.InstallationtextBox.Margin = new System.Windows.Forms.Padding(4);
            this.InstallationtextBox.Name = "InstallationtextBox";
            this.InstallationtextBox.Size = new System.Drawing.Size(297, 22);
            this.InstallationtextBox.TabIndex = 120;
            // 
            // InstallationLabel
            // 
            this.InstallationLabel.AutoSize = true;
            this.InstallationLabel.Location = new System.Drawing.Point(15, 27);
            this.InstallationLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.InstallationLabel.Name = "InstallationLabel";
            this.InstallationLabel.Size = new System.Drawing.Size(75, 17);
            this.InstallationLabel.TabIndex = 44;
            this.InstallationLabel.Text = "Installation";
            // 
            // FaxcheckBox4
            // 
            this.FaxcheckBox4.Appearance = System.Windows.Forms.Appearance.Button;
            this.FaxcheckBox4.Checked = true;
            this.FaxcheckBox4.CheckState = System.Windows.Forms.CheckState.Checked;
            this.FaxcheckBox4.Cursor = System.Windows.Forms.Cursors.Hand;
            this.FaxcheckBox4.FlatAppearance.BorderSize = 0;
            this.FaxcheckBox4.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.FaxcheckBox4.ImageKey = "Lock";
            this.FaxcheckBox4.ImageList = this.IconsimageList;
            this.FaxcheckBox4.Location = new System.Drawing.Point(1383, 119);
            this.FaxcheckBox4.Margin = new System.Windows.Forms.Padding(0);
            this.FaxcheckBox4.Name = "FaxcheckBox4";
            this.FaxcheckBox4.Size = new System.Drawing.Size(27, 25);
            this.FaxcheckBox4.TabIndex = 147;
            this.FaxcheckBox4.Text = "  ";
            this.FaxcheckBox4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.FaxcheckBox4.UseVisualStyleBackColor = false;
            this.FaxcheckBox4.CheckStateChanged += new System.EventHandler(this.LockUnlockcheckBox_CheckStateChanged);
            // 
            // Customerlabel
            // 
            this.Customerlabel.AutoSize = true;
            this.Customerlabel.Location = new System.Drawing.Point(15, 60);
            this.Customerlabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.Customerlabel.Name = "Customerlabel";
            this.Customerlabel.Size = new System.Drawing.Size(68, 17);
            this.Customerlabel.TabIndex = 48;
            this.Customerlabel.Text = "Customer";
            // 
            // FaxcheckBox3
            // 
            this.FaxcheckBox3.Appearance = System.Windows.Forms.Appearance.Button;
            this.FaxcheckBox3.Checked = true;
            this.FaxcheckBox3.CheckState = System.Windows.Forms.CheckState.Checked;
            this.FaxcheckBox3.Cursor = System.Windows.Forms.Cursors.Hand;
            this.FaxcheckBox3.FlatAppearance.BorderSize = 0;
            this.FaxcheckBox3.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.FaxcheckBox3.ImageKey = "Lock";
            this.FaxcheckBox3.ImageList = this.IconsimageList;
            this.FaxcheckBox3.Location = new System.Drawing.Point(1383, 87);
            this.FaxcheckBox3.Margin = new System.Windows.Forms.Padding(0);
            this.FaxcheckBox3.Name = "FaxcheckBox3";
            this.FaxcheckBox3.Size = new System.Drawing.Size(27, 25);
            this.FaxcheckBox3.TabIndex = 145;
            this.FaxcheckBox3.Text = "  ";
            this.FaxcheckBox3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.FaxcheckBox3.UseVisualStyleBackColor = false;
            this.FaxcheckBox3.CheckStateChanged += new System.EventHandler(this.LockUnlockcheckBox_CheckStateChanged);
            // 
            // Versionlabel
            // 
            this.Versionlabel.AutoSize = true;
            this.Versionlabel.Location = new System.Drawing.Point(15, 155);
            this.Versionlabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.Versionlabel.Name = "Versionlabel";
            this.Versionlabel.Size = new System.Drawing.Size(56, 17);
            this.Versionlabel.TabIndex = 45;
            this.Versionlabel.Text = "Version";
            // 
            // FaxcheckBox2
            // 
            this.FaxcheckBox2.Appearance = System.Windows.Forms.Appearance.Button;
            this.FaxcheckBox2.Checked = true;
            this.FaxcheckBox2.CheckState = System.Windows.Forms.CheckState.Checked;
            this.FaxcheckBox2.Cursor = System.Windows.Forms.Cursors.Hand;
            this.FaxcheckBox2.FlatAppearance.BorderSize = 0;
            this.FaxcheckBox2.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.FaxcheckBox2.ImageKey = "Lock";
            this.FaxcheckBox2.ImageList = this.IconsimageList;
            this.FaxcheckBox2.Location = new System.Drawing.Point(1383, 55);
            this.FaxcheckBox2.Margin = new System.Windows.Forms.Padding(0);
            this.FaxcheckBox2.Name = "FaxcheckBox2";
            this.FaxcheckBox2.Size = new System.Drawing.Size(27, 25);
            this.FaxcheckBox2.TabIndex = 143;
            this.FaxcheckBox2.Text = "  ";
            this.FaxcheckBox2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.FaxcheckBox2.UseVisualStyleBackColor = false;
            this.FaxcheckBox2.CheckStateChanged += new System.EventHandler(this.LockUnlockcheckBox_CheckStateChanged);
            // 
            // Phonelabel1
            // 
            this.Phonelabel1.AutoSize = true;
            this.Phonelabel1.Location = new System.Drawing.Point(511, 28);
            this.Phonelabel1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.Phonelabel1.Name = "Phonelabel1";
            this.Phonelabel1.Size = new System.Drawing.Size(49, 17);
            this.Phonelabel1.TabIndex = 43;
            this.Phonelabel1.Text = "Phone";
            // 
            // FaxcheckBox1
            // 
            this.FaxcheckBox1.Appearance = System.Windows.Forms.Appearance.Button;
            this.FaxcheckBox1.Checked = true;
            this.FaxcheckBox1.CheckState = System.Windows.Forms.CheckState.Checked;
            this.FaxcheckBox1.Cursor = System.Windows.Forms.Cursors.Hand;
            this.FaxcheckBox1.FlatAppearance.BorderSize = 0;
            this.FaxcheckBox1.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.FaxcheckBox1.ImageKey = "Lock";
            this.FaxcheckBox1.ImageList = this.IconsimageList;
            this.FaxcheckBox1.Location = new System.Drawing.Point(1383, 23);
            this.FaxcheckBox1.Margin = new System.Windows.Forms.Padding(0);
            this.FaxcheckBox1.Name = "FaxcheckBox1";
            this.FaxcheckBox1.Size = new System.Drawing.Size(27, 25);
            this.FaxcheckBox1.TabIndex = 141;
            this.FaxcheckBox1.Text = "  ";
            this.FaxcheckBox1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.FaxcheckBox1.UseVisualStyleBackColor = false;
            this.FaxcheckBox1.CheckStateChanged += new System.EventHandler(this.LockUnlockcheckBox_CheckStateChanged);
            // 
            // VersiontextBox
            // 
            this.VersiontextBox.Location = new System.Drawing.Point(121, 151);
            this.VersiontextBox.Margin = new System.Windows.Forms.Padding(4);
            this.VersiontextBox.Name = "VersiontextBox";
            this.VersiontextBox.Size = new System.Drawing.Size(297, 22);
            this.VersiontextBox.TabIndex = 128;
            // 
            // InstallercheckBox
            // 
            this.InstallercheckBox.Appearance = System.Windows.Forms.Appearance.Button;
            this.InstallercheckBox.Checked = true;
            this.InstallercheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.InstallercheckBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this.InstallercheckBox.FlatAppearance.BorderSize = 0;
            this.InstallercheckBox.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.InstallercheckBox.ImageKey = "Lock";
            this.InstallercheckBox.ImageList = this.IconsimageList;
            this.InstallercheckBox.Location = new System.Drawing.Point(428, 118);
            this.InstallercheckBox.Margin = new System.Windows.Forms.Padding(0);
            this.InstallercheckBox.Name = "InstallercheckBox";
            this.InstallercheckBox.Size = new System.Drawing.Size(27, 25);
            this.InstallercheckBox.TabIndex = 127;
            this.InstallercheckBox.Text = "  ";
            this.InstallercheckBox.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.InstallercheckBox.UseVisualStyleBackColor = false;
            this.InstallercheckBox.CheckStateChanged += new System.EventHandler(this.LockUnlockcheckBox_CheckStateChanged);
            // 
            // Phonelabel2
            // 
            this.Phonelabel2.AutoSize = true;
            this.Phonelabel2.Location = new System.Drawing.Point(511, 60);
            this.Phonelabel2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.Phonelabel2.Name = "Phonelabel2";
            this.Phonelabel2.Size = new System.Drawing.Size(49, 17);
            this.Phonelabel2.TabIndex = 43;
            this.Phonelabel2.Text = "Phone";
            // 
            // AKZcheckBox
            // 
            this.AKZcheckBox.Appearance = System.Windows.Forms.Appearance.Button;
            this.AKZcheckBox.Checked = true;
            this.AKZcheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.AKZcheckBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this.AKZcheckBox.FlatAppearance.BorderSize = 0;
            this.AKZcheckBox.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.AKZcheckBox.ImageKey = "Lock";
            this.AKZcheckBox.ImageList = this.IconsimageList;
            this.AKZcheckBox.Location = new System.Drawing.Point(905, 150);
            this.AKZcheckBox.Margin = new System.Windows.Forms.Padding(0);
            this.AKZcheckBox.Name = "AKZcheckBox";
            this.AKZcheckBox.Size = new System.Drawing.Size(27, 25);
            this.AKZcheckBox.TabIndex = 139;
            this.AKZcheckBox.Text = "  ";
            this.AKZcheckBox.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.AKZcheckBox.UseVisualStyleBackColor = false;
            this.AKZcheckBox.CheckStateChanged += new System.EventHandler(this.LockUnlockcheckBox_CheckStateChanged);
            // 
            // AKZlabel
            // 
            this.AKZlabel.AutoSize = true;
            this.AKZlabel.Location = new System.Drawing.Point(511, 155);
            this.AKZlabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.AKZlabel.Name = "AKZlabel";
            this.AKZlabel.Size = new System.Drawing.Size(35, 17);
            this.AKZlabel.TabIndex = 42;
            this.AKZlabel.Text = "AKZ";
            // 
            // SuppliercheckBox
            // 
            this.SuppliercheckBox.Appearance = System.Windows.Forms.Appearance.Button;
            this.SuppliercheckBox.Checked = true;
            this.SuppliercheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.SuppliercheckBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this.SuppliercheckBox.FlatAppearance.BorderSize = 0;
            this.SuppliercheckBox.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.SuppliercheckBox.ImageKey = "Lock";
            this.SuppliercheckBox.ImageList = this.IconsimageList;
            this.SuppliercheckBox.Location = new System.Drawing.Point(428, 87);
            this.SuppliercheckBox.Margin = new System.Windows.Forms.Padding(0);
            this.SuppliercheckBox.Name = "SuppliercheckBox";
            this.SuppliercheckBox.Size = new System.Drawing.Size(27, 25);
            this.SuppliercheckBox.TabIndex = 125;
            this.SuppliercheckBox.Text = "  ";
            this.SuppliercheckBox.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.SuppliercheckBox.UseVisualStyleBackColor = false;
            this.SuppliercheckBox.CheckStateChanged += new System.EventHandler(this.LockUnlockcheckBox_CheckStateChanged);
            // 
            // Phonelabel3
            // 
            this.Phonelabel3.AutoSize = true;
            this.Phonelabel3.Location = new System.Drawing.Point(511, 92);
            this.Phonelabel3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.Phonelabel3.Name = "Phonelabel3";
            this.Phonelabel3.Size = new System.Drawing.Size(49, 17);
            this.Phonelabel3.TabIndex = 43;
            this.Phonelabel3.Text = "Phone";
            // 
            // PhonecheckBox4
            // 
            this.PhonecheckBox4.Appearance = System.Windows.Forms.Appearance.Button;
            this.PhonecheckBox4.Checked = true;
            this.PhonecheckBox4.CheckState = System.Windows.Forms.CheckState.Checked;
            this.PhonecheckBox4.Cursor = System.Windows.Forms.Cursors.Hand;
            this.PhonecheckBox4.FlatAppearance.BorderSize = 0;
            this.PhonecheckBox4.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.PhonecheckBox4.ImageKey = "Lock";
            this.PhonecheckBox4.ImageList = this.IconsimageList;
            this.PhonecheckBox4.Location = new System.Drawing.Point(905, 119);
            this.PhonecheckBox4.Margin = new System.Windows.Forms.Padding(0);
            this.PhonecheckBox4.Name = "PhonecheckBox4";
            this.PhonecheckBox4.Size = new System.Drawing.Size(27, 25);
            this.PhonecheckBox4.TabIndex = 137;
            this.PhonecheckBox4.Text = "  ";
            this.PhonecheckBox4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.PhonecheckBox4.UseVisualStyleBackColor = false;
            this.PhonecheckBox4.CheckStateChanged += new System.EventHandler(this.LockUnlockcheckBox_CheckStateChanged);
            // 
            // PhonetextBox1
            // 
            this.PhonetextBox1.Location = new System.Drawing.Point(599, 23);
            this.PhonetextBox1.Margin = new System.Windows.Forms.Padding(4);
            this.PhonetextBox1.Name = "PhonetextBox1";
            this.PhonetextBox1.Size = new System.Drawing.Size(297, 22);
            this.PhonetextBox1.TabIndex = 130;
            // 
            // PhonecheckBox3
            // 
            this.PhonecheckBox3.Appearance = System.Windows.Forms.Appearance.Button;
            this.PhonecheckBox3.Checked = true;
            this.PhonecheckBox3.CheckState = System.Windows.Forms.CheckState.Checked;
            this.PhonecheckBox3.Cursor = System.Windows.Forms.Cursors.Hand;
            this.PhonecheckBox3.FlatAppearance.BorderSize = 0;
            this.PhonecheckBox3.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.PhonecheckBox3.ImageKey = "Lock";
            this.PhonecheckBox3.ImageList = this.IconsimageList;
            this.PhonecheckBox3.Location = new System.Drawing.Point(905, 87);
            this.PhonecheckBox3.Margin = new System.Windows.Forms.Padding(0);
            this.PhonecheckBox3.Name = "PhonecheckBox3";
            this.PhonecheckBox3.Size = new System.Drawing.Size(27, 25);
            this.PhonecheckBox3.TabIndex = 135;
            this.PhonecheckBox3.Text = "  ";
            this.PhonecheckBox3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.PhonecheckBox3.UseVisualStyleBackColor = false;
            this.PhonecheckBox3.CheckStateChanged += new System.EventHandler(this.LockUnlockcheckBox_CheckStateChanged);
            // 
            // Phonelabel4
            // 
            this.Phonelabel4.AutoSize = true;
            this.Phonelabel4.Location = new System.Drawing.Point(511, 124);
            this.Phonelabel4.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.Phonelabel4.Name = "Phonelabel4";
            this.Phonelabel4.Size = new System.Drawing.Size(49, 17);
            this.Phonelabel4.TabIndex = 43;
            this.Phonelabel4.Text = "Phone";
            // 
            // PhonecheckBox2
            // 
            this.PhonecheckBox2.Appearance = System.Windows.Forms.Appearance.Button;
            this.PhonecheckBox2.Checked = true;
            this.PhonecheckBox2.CheckState = System.Windows.Forms.CheckState.Checked;
            this.PhonecheckBox2.Cursor = System.Windows.Forms.Cursors.Hand;
            this.PhonecheckBox2.FlatAppearance.BorderSize = 0;
            this.PhonecheckBox2.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.PhonecheckBox2.ImageKey = "Lock";
            this.PhonecheckBox2.ImageList = this.IconsimageList;
            this.PhonecheckBox2.Location = new System.Drawing.Point(905, 55);
            this.PhonecheckBox2.Margin = new System.Windows.Forms.Padding(0);
            this.PhonecheckBox2.Name = "PhonecheckBox2";
            this.PhonecheckBox2.Size = new System.Drawing.Size(27, 25);
            this.PhonecheckBox2.TabIndex = 133;
            this.PhonecheckBox2.Text = "  ";
            this.PhonecheckBox2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.PhonecheckBox2.UseVisualStyleBackColor = false;
            this.PhonecheckBox2.CheckStateChanged += new System.EventHandler(this.LockUnlockcheckBox_CheckStateChanged);
            // 
            // Faxlabel1
            // 
            this.Faxlabel1.AutoSize = true;
            this.Faxlabel1.Location = new System.Drawing.Point(988, 28);
            this.Faxlabel1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.Faxlabel1.Name = "Faxlabel1";
            this.Faxlabel1.Size = new System.Drawing.Size(30, 17);
            this.Faxlabel1.TabIndex = 46;
            this.Faxlabel1.Text = "Fax";
            // 
            // PhonecheckBox1
            // 
            this.PhonecheckBox1.Appearance = System.Windows.Forms.Appearance.Button;
            this.PhonecheckBox1.Checked = true;
            this.PhonecheckBox1.CheckState = System.Windows.Forms.CheckState.Checked;
            this.PhonecheckBox1.Cursor = System.Windows.Forms.Cursors.Hand;
            this.PhonecheckBox1.FlatAppearance.BorderSize = 0;
            this.PhonecheckBox1.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.PhonecheckBox1.ImageKey = "Lock";
            this.PhonecheckBox1.ImageList = this.IconsimageList;
            this.PhonecheckBox1.Location = new System.Drawing.Point(905, 23);
            this.PhonecheckBox1.Margin = new System.Windows.Forms.Padding(0);
            this.PhonecheckBox1.Name = "PhonecheckBox1";
            this.PhonecheckBox1.Size = new System.Drawing.Size(27, 25);
            this.PhonecheckBox1.TabIndex = 131;
            this.PhonecheckBox1.Text = "  ";
            this.PhonecheckBox1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.PhonecheckBox1.UseVisualStyleBackColor = false;
            this.PhonecheckBox1.CheckStateChanged += new System.EventHandler(this.LockUnlockcheckBox_CheckStateChanged);
            // 
            // PhonetextBox2
            // 
            this.PhonetextBox2.Location = new System.Drawing.Point(599, 55);
            this.PhonetextBox2.Margin = new System.Windows.Forms.Padding(4);
            this.PhonetextBox2.Name = "PhonetextBox2";
            this.PhonetextBox2.Size = new System.Drawing.Size(297, 22);
            this.PhonetextBox2.TabIndex = 132;
            // 
            // CustomercheckBox
            // 
            this.CustomercheckBox.Appearance = System.Windows.Forms.Appearance.Button;
            this.CustomercheckBox.Checked = true;
            this.CustomercheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.CustomercheckBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this.CustomercheckBox.FlatAppearance.BorderSize = 0;
            this.CustomercheckBox.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.CustomercheckBox.ImageKey = "Lock";
            this.CustomercheckBox.ImageList = this.IconsimageList;
            this.CustomercheckBox.Location = new System.Drawing.Point(428, 55);
            this.CustomercheckBox.Margin = new System.Windows.Forms.Padding(0);
            this.CustomercheckBox.Name = "CustomercheckBox";
            this.CustomercheckBox.Size = new System.Drawing.Size(27, 25);
            this.CustomercheckBox.TabIndex = 123;
            this.CustomercheckBox.Text = "  ";
            this.CustomercheckBox.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.CustomercheckBox.UseVisualStyleBackColor = false;
            this.CustomercheckBox.CheckStateChanged += new System.EventHandler(this.LockUnlockcheckBox_CheckStateChanged);
            // 
            // AKZtextBox
            // 
            this.AKZtextBox.Location = new System.Drawing.Point(599, 151);
            this.AKZtextBox.Margin = new System.Windows.Forms.Padding(4);
            this.AKZtextBox.Name = "AKZtextBox";
            this.AKZtextBox.Size = new System.Drawing.Size(297, 22);
            this.AKZtextBox.TabIndex = 138;
            // 
            // VersioncheckBox
            // 
            this.VersioncheckBox.Appearance = System.Windows.Forms.Appearance.Button;
            this.VersioncheckBox.Checked = true;
            this.VersioncheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.VersioncheckBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this.VersioncheckBox.FlatAppearance.BorderSize = 0;
            this.VersioncheckBox.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.VersioncheckBox.ImageKey = "Lock";
            this.VersioncheckBox.ImageList = this.IconsimageList;
            this.VersioncheckBox.Location = new System.Drawing.Point(428, 150);
            this.VersioncheckBox.Margin = new System.Windows.Forms.Padding(0);
            this.VersioncheckBox.Name = "VersioncheckBox";
            this.VersioncheckBox.Size = new System.Drawing.Size(27, 25);
            this.VersioncheckBox.TabIndex = 129;
            this.VersioncheckBox.Text = "  ";
            this.VersioncheckBox.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.VersioncheckBox.UseVisualStyleBackColor = false;
            this.VersioncheckBox.CheckStateChanged += new System.EventHandler(this.LockUnlockcheckBox_CheckStateChanged);
            // 
            // PhonetextBox3
            // 
            this.PhonetextBox3.Location = new System.Drawing.Point(599, 87);
            this.PhonetextBox3.Margin = new System.Windows.Forms.Padding(4);
            this.PhonetextBox3.Name = "PhonetextBox3";
            this.PhonetextBox3.Size = new System.Drawing.Size(297, 22);
            this.PhonetextBox3.TabIndex = 134;
            // 
            // InstallationcheckBox
            // 
            this.InstallationcheckBox.Appearance = System.Windows.Forms.Appearance.Button;
            this.InstallationcheckBox.Checked = true;
            this.InstallationcheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.InstallationcheckBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this.InstallationcheckBox.FlatAppearance.BorderSize = 0;
            this.InstallationcheckBox.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.InstallationcheckBox.ImageKey = "Lock";
            this.InstallationcheckBox.ImageList = this.IconsimageList;
            this.InstallationcheckBox.Location = new System.Drawing.Point(428, 23);
            this.InstallationcheckBox.Margin = new System.Windows.Forms.Padding(0);
            this.InstallationcheckBox.Name = "InstallationcheckBox";
            this.InstallationcheckBox.Size = new System.Drawing.Size(27, 25);
            this.InstallationcheckBox.TabIndex = 121;
            this.InstallationcheckBox.Text = "  ";
            this.InstallationcheckBox.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.InstallationcheckBox.UseVisualStyleBackColor = false;
            this.InstallationcheckBox.CheckStateChanged += new System.EventHandler(this.LockUnlockcheckBox_CheckStateChanged);
            // 
            // Faxlabel2
            // 
            this.Faxlabel2.AutoSize = true;
            this.Faxlabel2.Location = new System.Drawing.Point(988, 60);
            this.Faxlabel2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.Faxlabel2.Name = "Faxlabel2";
            this.Faxlabel2.Size = new System.Drawing.Size(30, 17);
            this.Faxlabel2.TabIndex = 46;
            this.Faxlabel2.Text = "Fax";
            // 
            // InstallertextBox
            // 
            this.InstallertextBox.Location = new System.Drawing.Point(121, 119);
            this.InstallertextBox.Margin = new System.Windows.Forms.Padding(4);
            this.InstallertextBox.Name = "InstallertextBox";
            this.InstallertextBox.Size = new System.Drawing.Size(297, 22);
            this.InstallertextBox.TabIndex = 126;
            // 
            // PhonetextBox4
            // 
            this.PhonetextBox4.Location = new System.Drawing.Point(599, 119);
            this.PhonetextBox4.Margin = new System.Windows.Forms.Padding(4);
            this.PhonetextBox4.Name = "PhonetextBox4";
            this.PhonetextBox4.Size = new System.Drawing.Size(297, 22);
            this.PhonetextBox4.TabIndex = 136;
            // 
            // SuppliertextBox
            // 
            this.SuppliertextBox.Location = new System.Drawing.Point(121, 87);
            this.SuppliertextBox.Margin = new System.Windows.Forms.Padding(4);
            this.SuppliertextBox.Name = "SuppliertextBox";
            this.SuppliertextBox.Size = new System.Drawing.Size(297, 22);
            this.SuppliertextBox.TabIndex = 124;
            // 
            // FaxtextBox1
            // 
            this.FaxtextBox1.Location = new System.Drawing.Point(1076, 23);
            this.FaxtextBox1.Margin = new System.Windows.Forms.Padding(4);
            this.FaxtextBox1.Name = "FaxtextBox1";
            this.FaxtextBox1.Size = new System.Drawing.Size(297, 22);
            this.FaxtextBox1.TabIndex = 140;
            // 
            // Installerlabel
            // 
            this.Installerlabel.AutoSize = true;
            this.Installerlabel.Location = new System.Drawing.Point(15, 124);
            this.Installerlabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.Installerlabel.Name = "Installerlabel";
            this.Installerlabel.Size = new System.Drawing.Size(57, 17);
            this.Installerlabel.TabIndex = 51;
            this.Installerlabel.Text = "Installer";
            // 
            // Faxlabel3
            // 
            this.Faxlabel3.AutoSize = true;
            this.Faxlabel3.Location = new System.Drawing.Point(988, 92);
            this.Faxlabel3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.Faxlabel3.Name = "Faxlabel3";
            this.Faxlabel3.Size = new System.Drawing.Size(30, 17);
            this.Faxlabel3.TabIndex = 46;
            this.Faxlabel3.Text = "Fax";
            // 
            // CustomertextBox
            // 
            this.CustomertextBox.Location = new System.Drawing.Point(121, 55);
            this.CustomertextBox.Margin = new System.Windows.Forms.Padding(4);
            this.CustomertextBox.Name = "CustomertextBox";
            this.CustomertextBox.Size = new System.Drawing.Size(297, 22);
            this.CustomertextBox.TabIndex = 122;
            // 
            // FaxtextBox2
            // 
            this.FaxtextBox2.Location = new System.Drawing.Point(1076, 55);
            this.FaxtextBox2.Margin = new System.Windows.Forms.Padding(4);
            this.FaxtextBox2.Name = "FaxtextBox2";
            this.FaxtextBox2.Size = new System.Drawing.Size(297, 22);
            this.FaxtextBox2.TabIndex = 142;
            // 
            // Supplierlabel
            // 
            this.Supplierlabel.AutoSize = true;
            this.Supplierlabel.Location = new System.Drawing.Point(15, 92);
            this.Supplierlabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.Supplierlabel.Name = "Supplierlabel";
            this.Supplierlabel.Size = new System.Drawing.Size(60, 17);
            this.Supplierlabel.TabIndex = 49;
            this.Supplierlabel.Text = "Supplier";
            // 
            // Faxlabel4
            // 
            this.Faxlabel4.AutoSize = true;
            this.Faxlabel4.Location = new System.Drawing.Point(988, 124);
            this.Faxlabel4.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.Faxlabel4.Name = "Faxlabel4";
            this.Faxlabel4.Size = new System.Drawing.Size(30, 17);
            this.Faxlabel4.TabIndex = 46;
            this.Faxlabel4.Text = "Fax";
            // 
            // FaxtextBox4
            // 
            this.FaxtextBox4.Location = new System.Drawing.Point(1076, 119);
            this.FaxtextBox4.Margin = new System.Windows.Forms.Padding(4);
            this.FaxtextBox4.Name = "FaxtextBox4";
            this.FaxtextBox4.Size = new System.Drawing.Size(297, 22);
            this.FaxtextBox4.TabIndex = 146;
            // 
            // FaxtextBox3
            // 
            this.FaxtextBox3.Location = new System.Drawing.Point(1076, 87);
            this.FaxtextBox3.Margin = new System.Windows.Forms.Padding(4);
            this.FaxtextBox3.Name = "FaxtextBox3";
            this.FaxtextBox3.Size = new System.Drawing.Size(297, 22);
            this.FaxtextBox3.TabIndex = 144;
            // 
            // DescriptionsgroupBox
            // 
            this.DescriptionsgroupBox.Controls.Add(this.EndCustomertextBox);
            this.DescriptionsgroupBox.Controls.Add(this.EndCustomerlabel);
            this.DescriptionsgroupBox.Controls.Add(this.FunctionalcharacteristictextBox);
            this.DescriptionsgroupBox.Controls.Add(this.HardwarecheckBox);
            this.DescriptionsgroupBox.Controls.Add(this.Labellinglabel);
            this.DescriptionsgroupBox.Controls.Add(this.Desclabel);
            this.DescriptionsgroupBox.Controls.Add(this.HardwaretextBox);
            this.DescriptionsgroupBox.Controls.Add(this.Datelabel);
            this.DescriptionsgroupBox.Controls.Add(this.Configurationlabel);
            this.DescriptionsgroupBox.Controls.Add(this.DesctextBox);
            this.DescriptionsgroupBox.Controls.Add(this.Hardwarelabel);
            this.DescriptionsgroupBox.Controls.Add(this.Functionalcharacteristicslabel);
            this.DescriptionsgroupBox.Controls.Add(this.DesccheckBox);
            this.DescriptionsgroupBox.Controls.Add(this.DatetextBox);
            this.DescriptionsgroupBox.Controls.Add(this.ConfigurationtextBox);
            this.DescriptionsgroupBox.Controls.Add(this.FunctionalcharacteristiccheckBox);
            this.DescriptionsgroupBox.Controls.Add(this.InstallercheckBox_Des);
            this.DescriptionsgroupBox.Controls.Add(this.Locationlabel);
            this.DescriptionsgroupBox.Controls.Add(this.LabellingtextBox);
            this.DescriptionsgroupBox.Controls.Add(this.Installerlabel_Des);
            this.DescriptionsgroupBox.Controls.Add(this.LocationtextBox);
            this.DescriptionsgroupBox.Controls.Add(this.LocationcheckBox);
            this.DescriptionsgroupBox.Controls.Add(this.InstallertextBox_Des);
            this.DescriptionsgroupBox.Controls.Add(this.DatecheckBox);
            this.DescriptionsgroupBox.Controls.Add(this.EndCustomercheckBox);
            this.DescriptionsgroupBox.Controls.Add(this.ConfigurationcheckBox);
            this.DescriptionsgroupBox.Controls.Add(this.LabellingcheckBox);
            this.DescriptionsgroupBox.Location = new System.Drawing.Point(23, 4);
            this.DescriptionsgroupBox.Margin = new System.Windows.Forms.Padding(4);
            this.DescriptionsgroupBox.Name = "DescriptionsgroupBox";
            this.DescriptionsgroupBox.Padding = new System.Windows.Forms.Padding(4);
            this.DescriptionsgroupBox.Size = new System.Drawing.Size(1409, 415);
            this.DescriptionsgroupBox.TabIndex = 63;
            this.DescriptionsgroupBox.TabStop = false;
            this.DescriptionsgroupBox.Text = "Descriptions";
            // 
            // EndCustomertextBox
            // 
            this.EndCustomertextBox.Location = new System.Drawing.Point(121, 25);
            this.EndCustomertextBox.Margin = new System.Windows.Forms.Padding(4);
            this.EndCustomertextBox.Name = "EndCustomertextBox";
            this.EndCustomertextBox.Size = new System.Drawing.Size(297, 22);
            this.EndCustomertextBox.TabIndex = 100;
            // 
            // EndCustomerlabel
            // 
            this.EndCustomerlabel.AutoSize = true;
            this.EndCustomerlabel.Location = new System.Drawing.Point(19, 28);
            this.EndCustomerlabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.EndCustomerlabel.Name = "EndCustomerlabel";
            this.EndCustomerlabel.Size = new System.Drawing.Size(97, 17);
            this.EndCustomerlabel.TabIndex = 44;
            this.EndCustomerlabel.Text = "End Customer";
            // 
            // FunctionalcharacteristictextBox
            // 
            this.FunctionalcharacteristictextBox.Location = new System.Drawing.Point(597, 26);
            this.FunctionalcharacteristictextBox.Margin = new System.Windows.Forms.Padding(4);
            this.FunctionalcharacteristictextBox.Multiline = true;
            this.FunctionalcharacteristictextBox.Name = "FunctionalcharacteristictextBox";
            this.FunctionalcharacteristictextBox.Size = new System.Drawing.Size(776, 120);
            this.FunctionalcharacteristictextBox.TabIndex = 112;
            // 
            // HardwarecheckBox
            // 
            this.HardwarecheckBox.Appearance = System.Windows.Forms.Appearance.Button;
            this.HardwarecheckBox.Checked = true;
            this.HardwarecheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.HardwarecheckBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this.HardwarecheckBox.FlatAppearance.BorderSize = 0;
            this.HardwarecheckBox.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.HardwarecheckBox.ImageKey = "Lock";
            this.HardwarecheckBox.ImageList = this.IconsimageList;
            this.HardwarecheckBox.Location = new System.Drawing.Point(1381, 154);
            this.HardwarecheckBox.Margin = new System.Windows.Forms.Padding(0);
            this.HardwarecheckBox.Name = "HardwarecheckBox";
            this.HardwarecheckBox.Size = new System.Drawing.Size(27, 25);
            this.HardwarecheckBox.TabIndex = 115;
            this.HardwarecheckBox.Text = "  ";
            this.HardwarecheckBox.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.HardwarecheckBox.UseVisualStyleBackColor = false;
            this.HardwarecheckBox.CheckStateChanged += new System.EventHandler(this.LockUnlockcheckBox_CheckStateChanged);
            // 
            // Labellinglabel
            // 
            this.Labellinglabel.AutoSize = true;
            this.Labellinglabel.Location = new System.Drawing.Point(19, 62);
            this.Labellinglabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.Labellinglabel.Name = "Labellinglabel";
            this.Labellinglabel.Size = new System.Drawing.Size(65, 17);
            this.Labellinglabel.TabIndex = 48;
            this.Labellinglabel.Text = "Labelling";
            // 
            // Desclabel
            // 
            this.Desclabel.AutoSize = true;
            this.Desclabel.Location = new System.Drawing.Point(489, 286);
            this.Desclabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.Desclabel.Name = "Desclabel";
            this.Desclabel.Size = new System.Drawing.Size(74, 17);
            this.Desclabel.TabIndex = 40;
            this.Desclabel.Text = "Comments";
            // 
            // HardwaretextBox
            // 
            this.HardwaretextBox.Location = new System.Drawing.Point(596, 154);
            this.HardwaretextBox.Margin = new System.Windows.Forms.Padding(4);
            this.HardwaretextBox.Multiline = true;
            this.HardwaretextBox.Name = "HardwaretextBox";
            this.HardwaretextBox.Size = new System.Drawing.Size(776, 120);
            this.HardwaretextBox.TabIndex = 114;
            // 
            // Datelabel
            // 
            this.Datelabel.AutoSize = true;
            this.Datelabel.Location = new System.Drawing.Point(19, 250);
            this.Datelabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.Datelabel.Name = "Datelabel";
            this.Datelabel.Size = new System.Drawing.Size(84, 17);
            this.Datelabel.TabIndex = 45;
            this.Datelabel.Text = "Create Date";
            // 
            // Configurationlabel
            // 
            this.Configurationlabel.AutoSize = true;
            this.Configurationlabel.Location = new System.Drawing.Point(19, 218);
            this.Configurationlabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.Configurationlabel.Name = "Configurationlabel";
            this.Configurationlabel.Size = new System.Drawing.Size(92, 17);
            this.Configurationlabel.TabIndex = 45;
            this.Configurationlabel.Text = "Configuration";
            // 
            // DesctextBox
            // 
            this.DesctextBox.Location = new System.Drawing.Point(596, 282);
            this.DesctextBox.Margin = new System.Windows.Forms.Padding(4);
            this.DesctextBox.Multiline = true;
            this.DesctextBox.Name = "DesctextBox";
            this.DesctextBox.Size = new System.Drawing.Size(776, 120);
            this.DesctextBox.TabIndex = 116;
            // 
            // Hardwarelabel
            // 
            this.Hardwarelabel.Location = new System.Drawing.Point(489, 159);
            this.Hardwarelabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.Hardwarelabel.Name = "Hardwarelabel";
            this.Hardwarelabel.Size = new System.Drawing.Size(107, 47);
            this.Hardwarelabel.TabIndex = 60;
            this.Hardwarelabel.Text = "Hardware";
            // 
            // Functionalcharacteristicslabel
            // 
            this.Functionalcharacteristicslabel.Location = new System.Drawing.Point(491, 30);
            this.Functionalcharacteristicslabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.Functionalcharacteristicslabel.Name = "Functionalcharacteristicslabel";
            this.Functionalcharacteristicslabel.Size = new System.Drawing.Size(107, 47);
            this.Functionalcharacteristicslabel.TabIndex = 39;
            this.Functionalcharacteristicslabel.Text = "Functional characteristics";
            // 
            // DesccheckBox
            // 
            this.DesccheckBox.Appearance = System.Windows.Forms.Appearance.Button;
            this.DesccheckBox.Checked = true;
            this.DesccheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.DesccheckBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this.DesccheckBox.FlatAppearance.BorderSize = 0;
            this.DesccheckBox.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.DesccheckBox.ImageKey = "Lock";
            this.DesccheckBox.ImageList = this.IconsimageList;
            this.DesccheckBox.Location = new System.Drawing.Point(1381, 281);
            this.DesccheckBox.Margin = new System.Windows.Forms.Padding(0);
            this.DesccheckBox.Name = "DesccheckBox";
            this.DesccheckBox.Size = new System.Drawing.Size(27, 25);
            this.DesccheckBox.TabIndex = 117;
            this.DesccheckBox.Text = "  ";
            this.DesccheckBox.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.DesccheckBox.UseVisualStyleBackColor = false;
            this.DesccheckBox.CheckStateChanged += new System.EventHandler(this.LockUnlockcheckBox_CheckStateChanged);
            // 
            // DatetextBox
            // 
            this.DatetextBox.Location = new System.Drawing.Point(121, 246);
            this.DatetextBox.Margin = new System.Windows.Forms.Padding(4);
            this.DatetextBox.Name = "DatetextBox";
            this.DatetextBox.Size = new System.Drawing.Size(297, 22);
            this.DatetextBox.TabIndex = 110;
            // 
            // ConfigurationtextBox
            // 
            this.ConfigurationtextBox.Location = new System.Drawing.Point(121, 214);
            this.ConfigurationtextBox.Margin = new System.Windows.Forms.Padding(4);
            this.ConfigurationtextBox.Name = "ConfigurationtextBox";
            this.ConfigurationtextBox.Size = new System.Drawing.Size(297, 22);
            this.ConfigurationtextBox.TabIndex = 108;
            // 
            // FunctionalcharacteristiccheckBox
            // 
            this.FunctionalcharacteristiccheckBox.Appearance = System.Windows.Forms.Appearance.Button;
            this.FunctionalcharacteristiccheckBox.Checked = true;
            this.FunctionalcharacteristiccheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.FunctionalcharacteristiccheckBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this.FunctionalcharacteristiccheckBox.FlatAppearance.BorderSize = 0;
            this.FunctionalcharacteristiccheckBox.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.FunctionalcharacteristiccheckBox.ImageKey = "Lock";
            this.FunctionalcharacteristiccheckBox.ImageList = this.IconsimageList;
            this.FunctionalcharacteristiccheckBox.Location = new System.Drawing.Point(1383, 26);
            this.FunctionalcharacteristiccheckBox.Margin = new System.Windows.Forms.Padding(0);
            this.FunctionalcharacteristiccheckBox.Name = "FunctionalcharacteristiccheckBox";
            this.FunctionalcharacteristiccheckBox.Size = new System.Drawing.Size(27, 25);
            this.FunctionalcharacteristiccheckBox.TabIndex = 113;
            this.FunctionalcharacteristiccheckBox.Text = "  ";
            this.FunctionalcharacteristiccheckBox.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.FunctionalcharacteristiccheckBox.UseVisualStyleBackColor = false;
            this.FunctionalcharacteristiccheckBox.CheckStateChanged += new System.EventHandler(this.LockUnlockcheckBox_CheckStateChanged);
            // 
            // InstallercheckBox_Des
            // 
            this.InstallercheckBox_Des.Appearance = System.Windows.Forms.Appearance.Button;
            this.InstallercheckBox_Des.Checked = true;
            this.InstallercheckBox_Des.CheckState = System.Windows.Forms.CheckState.Checked;
            this.InstallercheckBox_Des.Cursor = System.Windows.Forms.Cursors.Hand;
            this.InstallercheckBox_Des.FlatAppearance.BorderSize = 0;
            this.InstallercheckBox_Des.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.InstallercheckBox_Des.ImageKey = "Lock";
            this.InstallercheckBox_Des.ImageList = this.IconsimageList;
            this.InstallercheckBox_Des.Location = new System.Drawing.Point(428, 119);
            this.InstallercheckBox_Des.Margin = new System.Windows.Forms.Padding(0);
            this.InstallercheckBox_Des.Name = "InstallercheckBox_Des";
            this.InstallercheckBox_Des.Size = new System.Drawing.Size(27, 25);
            this.InstallercheckBox_Des.TabIndex = 107;
            this.InstallercheckBox_Des.Text = "  ";
            this.InstallercheckBox_Des.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.InstallercheckBox_Des.UseVisualStyleBackColor = false;
            this.InstallercheckBox_Des.CheckStateChanged += new System.EventHandler(this.LockUnlockcheckBox_CheckStateChanged);
            // 
            // Locationlabel
            // 
            this.Locationlabel.AutoSize = true;
            this.Locationlabel.Location = new System.Drawing.Point(19, 94);
            this.Locationlabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.Locationlabel.Name = "Locationlabel";
            this.Locationlabel.Size = new System.Drawing.Size(62, 17);
            this.Locationlabel.TabIndex = 49;
            this.Locationlabel.Text = "Location";
            // 
            // LabellingtextBox
            // 
            this.LabellingtextBox.Location = new System.Drawing.Point(121, 57);
            this.LabellingtextBox.Margin = new System.Windows.Forms.Padding(4);
            this.LabellingtextBox.Name = "LabellingtextBox";
            this.LabellingtextBox.Size = new System.Drawing.Size(297, 22);
            this.LabellingtextBox.TabIndex = 102;
            // 
            // Installerlabel_Des
            // 
            this.Installerlabel_Des.AutoSize = true;
            this.Installerlabel_Des.Location = new System.Drawing.Point(19, 126);
            this.Installerlabel_Des.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.Installerlabel_Des.Name = "Installerlabel_Des";
            this.Installerlabel_Des.Size = new System.Drawing.Size(57, 17);
            this.Installerlabel_Des.TabIndex = 51;
            this.Installerlabel_Des.Text = "Installer";
            // 
            // LocationtextBox
            // 
            this.LocationtextBox.Location = new System.Drawing.Point(121, 89);
            this.LocationtextBox.Margin = new System.Windows.Forms.Padding(4);
            this.LocationtextBox.Name = "LocationtextBox";
            this.LocationtextBox.Size = new System.Drawing.Size(297, 22);
            this.LocationtextBox.TabIndex = 104;
            // 
            // LocationcheckBox
            // 
            this.LocationcheckBox.Appearance = System.Windows.Forms.Appearance.Button;
            this.LocationcheckBox.Checked = true;
            this.LocationcheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.LocationcheckBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this.LocationcheckBox.FlatAppearance.BorderSize = 0;
            this.LocationcheckBox.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.LocationcheckBox.ImageKey = "Lock";
            this.LocationcheckBox.ImageList = this.IconsimageList;
            this.LocationcheckBox.Location = new System.Drawing.Point(428, 89);
            this.LocationcheckBox.Margin = new System.Windows.Forms.Padding(0);
            this.LocationcheckBox.Name = "LocationcheckBox";
            this.LocationcheckBox.Size = new System.Drawing.Size(27, 25);
            this.LocationcheckBox.TabIndex = 105;
            this.LocationcheckBox.Text = "  ";
            this.LocationcheckBox.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.LocationcheckBox.UseVisualStyleBackColor = false;
            this.LocationcheckBox.CheckStateChanged += new System.EventHandler(this.LockUnlockcheckBox_CheckStateChanged);
            // 
            // InstallertextBox_Des
            // 
            this.InstallertextBox_Des.Location = new System.Drawing.Point(121, 121);
            this.InstallertextBox_Des.Margin = new System.Windows.Forms.Padding(4);
            this.InstallertextBox_Des.Name = "InstallertextBox_Des";
            this.InstallertextBox_Des.Size = new System.Drawing.Size(297, 22);
            this.InstallertextBox_Des.TabIndex = 106;
            // 
            // DatecheckBox
            // 
            this.DatecheckBox.Appearance = System.Windows.Forms.Appearance.Button;
            this.DatecheckBox.Checked = true;
            this.DatecheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.DatecheckBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this.DatecheckBox.FlatAppearance.BorderSize = 0;
            this.DatecheckBox.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.DatecheckBox.ImageKey = "Lock";
            this.DatecheckBox.ImageList = this.IconsimageList;
            this.DatecheckBox.Location = new System.Drawing.Point(428, 245);
            this.DatecheckBox.Margin = new System.Windows.Forms.Padding(0);
            this.DatecheckBox.Name = "DatecheckBox";
            this.DatecheckBox.Size = new System.Drawing.Size(27, 25);
            this.DatecheckBox.TabIndex = 111;
            this.DatecheckBox.Text = "  ";
            this.DatecheckBox.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.DatecheckBox.UseVisualStyleBackColor = false;
            this.DatecheckBox.CheckStateChanged += new System.EventHandler(this.LockUnlockcheckBox_CheckStateChanged);
            // 
            // EndCustomercheckBox
            // 
            this.EndCustomercheckBox.Appearance = System.Windows.Forms.Appearance.Button;
            this.EndCustomercheckBox.Checked = true;
            this.EndCustomercheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.EndCustomercheckBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this.EndCustomercheckBox.FlatAppearance.BorderSize = 0;
            this.EndCustomercheckBox.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.EndCustomercheckBox.ImageKey = "Lock";
            this.EndCustomercheckBox.ImageList = this.IconsimageList;
            this.EndCustomercheckBox.Location = new System.Drawing.Point(428, 25);
            this.EndCustomercheckBox.Margin = new System.Windows.Forms.Padding(0);
            this.EndCustomercheckBox.Name = "EndCustomercheckBox";
            this.EndCustomercheckBox.Size = new System.Drawing.Size(27, 25);
            this.EndCustomercheckBox.TabIndex = 101;
            this.EndCustomercheckBox.Text = "  ";
            this.EndCustomercheckBox.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.EndCustomercheckBox.UseVisualStyleBackColor = false;
            this.EndCustomercheckBox.CheckStateChanged += new System.EventHandler(this.LockUnlockcheckBox_CheckStateChanged);
            // 
            // ConfigurationcheckBox
            // 
            this.ConfigurationcheckBox.Appearance = System.Windows.Forms.Appearance.Button;
            this.ConfigurationcheckBox.Checked = true;
            this.ConfigurationcheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ConfigurationcheckBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this.ConfigurationcheckBox.FlatAppearance.BorderSize = 0;
            this.ConfigurationcheckBox.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.ConfigurationcheckBox.ImageKey = "Lock";
            this.ConfigurationcheckBox.ImageList = this.IconsimageList;
            this.ConfigurationcheckBox.Location = new System.Drawing.Point(428, 213);
            this.ConfigurationcheckBox.Margin = new System.Windows.Forms.Padding(0);
            this.ConfigurationcheckBox.Name = "ConfigurationcheckBox";
            this.ConfigurationcheckBox.Size = new System.Drawing.Size(27, 25);
            this.ConfigurationcheckBox.TabIndex = 109;
            this.ConfigurationcheckBox.Text = "  ";
            this.ConfigurationcheckBox.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.ConfigurationcheckBox.UseVisualStyleBackColor = false;
            this.ConfigurationcheckBox.CheckStateChanged += new System.EventHandler(this.LockUnlockcheckBox_CheckStateChanged);
            // 
            // LabellingcheckBox
            // 
            this.LabellingcheckBox.Appearance = System.Windows.Forms.Appearance.Button;
            this.LabellingcheckBox.Checked = true;
            this.LabellingcheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.LabellingcheckBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this.LabellingcheckBox.FlatAppearance.BorderSize = 0;
            this.LabellingcheckBox.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.LabellingcheckBox.ImageKey = "Lock";
            this.LabellingcheckBox.ImageList = this.IconsimageList;
            this.LabellingcheckBox.Location = new System.Drawing.Point(428, 57);
            this.LabellingcheckBox.Margin = new System.Windows.Forms.Padding(0);
            this.LabellingcheckBox.Name = "LabellingcheckBox";
            this.LabellingcheckBox.Size = new System.Drawing.Size(27, 25);
            this.LabellingcheckBox.TabIndex = 103;
            this.LabellingcheckBox.Text = "  ";
            this.LabellingcheckBox.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.LabellingcheckBox.UseVisualStyleBackColor = false;
            this.LabellingcheckBox.CheckStateChanged += new System.EventHandler(this.LockUnlockcheckBox_CheckStateChanged);
            // 
            // buttonClose
            // 
            this.buttonClose.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonClose.Location = new System.Drawing.Point(1347, 695);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(108, 36);
            this.buttonClose.TabIndex = 29;
            this.buttonClose.Text = "Close";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.MainForm_FormClosing2);
            // 
            // buttonExport
            // 
            this.buttonExport.Location = new System.Drawing.Point(1198, 695);
            this.buttonExport.Name = "buttonExport";
            this.buttonExport.Size = new System.Drawing.Size(122, 36);
            this.buttonExport.TabIndex = 30;
            this.buttonExport.Text = "Export";
            this.buttonExport.UseVisualStyleBackColor = true;
            this.buttonExport.Click += new System.EventHandler(this.MainForm_Export);
            // 
            // buttonExportPMT
            // 
            this.buttonExportPMT.Location = new System.Drawing.Point(1000, 695);
            this.buttonExportPMT.Name = "buttonExportPMT";
            this.buttonExportPMT.Size = new System.Drawing.Size(122, 36);
            this.buttonExportPMT.TabIndex = 30;
            this.buttonExportPMT.Text = "Export PMT";
            this.buttonExportPMT.UseVisualStyleBackColor = true;
            this.buttonExportPMT.Click += new System.EventHandler(this.MainForm_ExportPMT);
            // 
            // ExportDialogForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(1485, 732);
            this.Controls.Add(this.buttonExport);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.MaintabControl);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "ExportDialogForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Param Export";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Shown += new System.EventHandler(this.DialogForm_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(DialogForm_KeyDown);
            this.GridcontextMenuStrip.ResumeLayout(false);
            this.MainstatusStrip.ResumeLayout(false);
            this.MainstatusStrip.PerformLayout();
            this.MaintabControl.ResumeLayout(false);
            this.ParameterstabPage.ResumeLayout(false);
            this.MainsplitContainer.Panel1.ResumeLayout(false);
            this.MainsplitContainer.Panel1.PerformLayout();
            this.MainsplitContainer.Panel2.ResumeLayout(false);
            this.MainsplitContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ParametersdataGridView)).EndInit();
            this.Configurationpanel.ResumeLayout(false);
            this.Configurationpanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.LockpictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ElementSymbolpictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.StatuspictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ErrorpictureBox)).EndInit();
            this.ContactDetailsgroupBox.ResumeLayout(false);
            this.ContactDetailsgroupBox.PerformLayout();
            this.DescriptionsgroupBox.ResumeLayout(false);
            this.DescriptionsgroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
