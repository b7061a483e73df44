/*
 * Defines the fields, events and diagnosis setup of a Windows Forms window that works with one
 * connected device. The fields hold the form's controls: menus, tool strip buttons, tab pages,
 * grids, panels and status-strip labels. `ConnectClass` and `MyParentClass` are public fields that
 * outside code must set before `InitDiagnosisControl` runs. That method reads them, builds a
 * `Diagnosis.DiagnosisControl`, docks it in `DiagtabPage` and hands it the same connection. It
 * then turns on extra features according to `Config.FormCase`, flags on the parent and the
 * parent's `Device_Type`, and reports success as a bool.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Security.Cryptography;

namespace SMXDeviceInterface
{
	public partial class DialogForm : Form
    {
        /// <summary>
        /// Static, so one value is shared by every `DialogForm` instance in the process rather than
        /// held per window; it starts as false.
        /// </summary>
        private static bool _isLibraryOnly;
        /// <summary>
        /// A nullable bool starts as null rather than false, so code can tell "not yet set" apart
        /// from an explicit false; the same holds for the field below.
        /// </summary>
        private bool? _isInDiag;
        private bool? _isInScope;
        /// <summary>
        /// From here to the end of the control list are references to the form's widgets; event
        /// handlers and setup code in this partial class reach the controls through them, so
        /// renaming one means updating every use.
        /// </summary>
        private System.Windows.Forms.PictureBox LogopictureBox;
        private System.Windows.Forms.ImageList IconsimageList;
        private System.Windows.Forms.ImageList BigIconsimageList;
        private System.Windows.Forms.ImageList FlagsImageList;
        private System.Windows.Forms.SplitContainer MainsplitContainer;
        private System.Windows.Forms.TreeView ElementstreeView;
        private System.Windows.Forms.Panel Configurationpanel;
        private System.Windows.Forms.PictureBox LockpictureBox;
        private System.Windows.Forms.Label Titlelabel;
        private System.Windows.Forms.PictureBox ElementSymbolpictureBox;
        private System.Windows.Forms.Label CycleTimelabel;
        /// <summary>
        /// The parameters grid; the eight column fields that follow are its columns, kept as fields
        /// so code can address a column directly instead of looking it up by index or name.
        /// </summary>
        private System.Windows.Forms.DataGridView ParametersdataGridView;
        private System.Windows.Forms.DataGridViewCheckBoxColumn ActiveColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn NameColumn;
        private System.Windows.Forms.DataGridViewCheckBoxColumn RengeFagColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn ValColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn MinColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn MaxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn UnitColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn DescriptionColumn;
        /// <summary>
        /// Main menu bar; the `ToolStripMenuItem` and `ToolStripSeparator` fields after it are its
        /// entries and dividers, grouped under file, edit, settings, view and debug items.
        /// </summary>
        private System.Windows.Forms.MenuStrip MainmenuStrip;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ConnectionToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem validationToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem selectAllToolStripMenuItem;
        /// <summary>
        /// Main tool strip; several of its buttons mirror menu items (connect, disconnect, run,
        /// stop, lock values), so enabling one without the other leaves the two out of step.
        /// </summary>
        private System.Windows.Forms.ToolStrip MaintoolStrip;
        private System.Windows.Forms.ToolStripButton ConnecttoolStripButton;
        private System.Windows.Forms.ToolStripMenuItem undoSelectedToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem undoGlobalToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem resetToOriginalSelectedToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem resetToOriginalGlobalToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem SettingToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem connectToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem disconnectToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem runToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem stopToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem6;
        private System.Windows.Forms.ToolStripMenuItem sendConfigToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem lockValuesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem unlockValuesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem diagnosisToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem5;
        private System.Windows.Forms.ToolStripMenuItem sendToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem readToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem7;
        private System.Windows.Forms.ToolStripMenuItem recoverFromDeviceToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveAsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem generateExportToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem validateAndSaveToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem generatePMTReportToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem lockConfigToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem UL_configurationToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem UL_pRFTableToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem UL_sMFMatrixToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem DL_configurationToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem DL_pRFTableToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem DL_sMFMatrixToolStripMenuItem;
        /// <summary>
        /// A `System.Windows.Forms.Timer` raises its `Tick` event on the UI thread, so its handler
        /// can touch controls without invoking across threads.
        /// </summary>
        private System.Windows.Forms.Timer Statustimer;
        /// <summary>
        /// Context menu for the grid; the fields ending in `Context` below are its items, copies of
        /// the edit menu's undo, reset, select and activate commands.
        /// </summary>
        private System.Windows.Forms.ContextMenuStrip GridcontextMenuStrip;
        private System.Windows.Forms.ToolStripButton DisconnecttoolStripButton;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem8;
        private System.Windows.Forms.ToolStripMenuItem changeValueToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton RuntoolStripButton;
        private System.Windows.Forms.ToolStripButton StoptoolStripButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton LockValuestoolStripButton;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem9;
        private System.Windows.Forms.ToolStripMenuItem activateSelectedToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deactivateSelectedToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem activateAllToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deactivateAllToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem activateGlobalToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deactivateGlobalToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem11;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem10;
        private System.Windows.Forms.ToolStripMenuItem UndoselectedtoolStripMenuItemContext;
        private System.Windows.Forms.ToolStripMenuItem undoGlobalToolStripMenuItemContext;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem changeValueToolStripMenuItemContext;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem resetToOriginalSelectedToolStripMenuItemContext;
        private System.Windows.Forms.ToolStripMenuItem resetToOriginalGlobalToolStripMenuItemContext;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripMenuItem SelectAlltoolStripMenuItemContext;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripMenuItem activateSelectedToolStripMenuItemContext;
        private System.Windows.Forms.ToolStripMenuItem activateAllToolStripMenuItemContext;
        private System.Windows.Forms.ToolStripMenuItem activateGlobalToolStripMenuItemContext;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        private System.Windows.Forms.ToolStripMenuItem deactivateSelectedToolStripMenuItemContext;
        private System.Windows.Forms.ToolStripMenuItem deactivateAllToolStripMenuItemContext;
        private System.Windows.Forms.ToolStripMenuItem deactivateGlobalToolStripMenuItemContext;
        /// <summary>
        /// Tab pages of `MaintabControl`; `DiagtabPage` is the one that `InitDiagnosisControl`
        /// fills with the diagnosis control.
        /// </summary>
        private System.Windows.Forms.TabPage ParameterstabPage;
        private System.Windows.Forms.TabPage DiagtabPage;
        private System.Windows.Forms.TabPage ScopetabPage;
        private System.Windows.Forms.ToolStripButton DiagnosistoolStripButton;
        private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem languagesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deutschToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem englishToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem alwaysOnTopToolStripMenuItem;
        private System.Windows.Forms.Label ParameterCounterlabel;
        private System.Windows.Forms.ImageList TabimageList;
        /// <summary>
        /// Status strip items; the progress bar and status labels here sit inside
        /// `MainstatusStrip`, which is declared after them.
        /// </summary>
        private System.Windows.Forms.ToolStripProgressBar DeviceProgressBar;
        private System.Windows.Forms.ToolStripStatusLabel ConnectiontoolStripStatusLabel;
        private System.Windows.Forms.ToolStripStatusLabel TransmittoolStripStatusLabel;
        private System.Windows.Forms.ToolStripStatusLabel StatustoolStripStatusLabel;
        private System.Windows.Forms.ToolStripStatusLabel MediatoolStripStatusLabel;
        private System.Windows.Forms.StatusStrip MainstatusStrip;
        private System.Windows.Forms.TabPage ProjecttabPage;
        private System.Windows.Forms.ToolStripMenuItem debugToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deviceMonitorToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem12;
        /// <summary>
        /// The main tab control uses the project's own `FixedTabControl` type instead of the stock
        /// `TabControl`.
        /// </summary>
        private FixedTabControl MaintabControl;
        private System.Windows.Forms.ToolStripStatusLabel DLocktoolStripStatusLabel;
        private System.Windows.Forms.ToolStripMenuItem uploadCurrentConfigurationToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton ScopetoolStripButton;
        private System.Windows.Forms.ToolStripMenuItem scopeToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton ValidateAndSavetoolStripButton;
        private System.Windows.Forms.ToolStripButton GeneratePMTReporttoolStripButton;
        private System.Windows.Forms.ToolStripButton LockConfigurationtoolStripButton;
        private System.Windows.Forms.ToolStripButton SendSMFtoolStripButton;
        private System.Windows.Forms.ToolStripButton SendPRFtoolStripButton;
        private System.Windows.Forms.ToolStripMenuItem sendPRFTableToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sendSMFMartixToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.TabPage PrfSmftabPage;
        /// <summary>
        /// Grids and labels of the `PrfSmftabPage` tab; the X and Y grids each have a count label
        /// next to them.
        /// </summary>
        private System.Windows.Forms.DataGridView SMFdataGridView;
        private System.Windows.Forms.DataGridView PRFYdataGridView;
        private System.Windows.Forms.Label PRFXlabel;
        private System.Windows.Forms.DataGridView PRFXdataGridView;
        private System.Windows.Forms.Label PRFYlabel;
        private System.Windows.Forms.Label YCountlabel;
        private System.Windows.Forms.Label XCountlabel;
        /// <summary>
        /// Buttons on the same tab for loading from the device or the original, importing,
        /// exporting and applying GUI values to the SMF/PRF tables.
        /// </summary>
        private System.Windows.Forms.Button Devicebutton;
        private System.Windows.Forms.Button Originalbutton;
        private System.Windows.Forms.Button Exportbutton;
        private System.Windows.Forms.Button Importbutton;
        private System.Windows.Forms.Button ApplyGUItoSMFPRFbutton;
        private System.Windows.Forms.ToolStripMenuItem sendSerialToolStripMenuItem;
        private System.Windows.Forms.ToolStripStatusLabel DUStatustoolStripStatusLabel;
        private System.Windows.Forms.ToolStripMenuItem generateReportToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton GenerateReporttoolStripButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
        private System.Windows.Forms.ToolStripButton SettingtoolStripButton;
        private System.Windows.Forms.ToolStripButton SendConfigtoolStripButton;
        private System.Windows.Forms.ToolStripMenuItem prfSmfCRCToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton SendPDFtoolStripButton;
        private System.Windows.Forms.ToolStripMenuItem sendPDFTableToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem UL_pDFTableToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem DL_pDFTableToolStripMenuItem;
        private System.Windows.Forms.ToolStripStatusLabel DescStripStatusLabel;
        private System.Windows.Forms.ToolStripMenuItem sendPMTCRCModularToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem emptyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem binaryToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem readToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem pRFSMFEditorToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem firmwareToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem readFileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sendWithCRCToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sendFileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem offsetTableToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem readCompactToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem13;
        private System.Windows.Forms.ToolStripMenuItem sendModularToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem reportToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deviceToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exportToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pMTToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem showingCaseToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deviceToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem exportToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem pMTToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem resetCachePasswordToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem oKToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem denyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem allowToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem configurationToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cachePRFToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem prfToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sMFToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem readTestModularToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sendOriginalConfigToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem modularToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem compactToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem showCRCToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem readModularToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem versionToolStripMenuItem;
        private System.Windows.Forms.TabPage ControltabPage;
        /// <summary>
        /// Text boxes and labels for project details (installer, supplier, customer, AKZ, version,
        /// installation, descriptions); each value field has a `Label` next to it.
        /// </summary>
        private System.Windows.Forms.TextBox LogtextBox;
        private System.Windows.Forms.TextBox InstallertextBox;
        private System.Windows.Forms.TextBox SuppliertextBox;
        private System.Windows.Forms.Label Installerlabel;
        private System.Windows.Forms.TextBox CustomertextBox;
        private System.Windows.Forms.Label Supplierlabel;
        private System.Windows.Forms.TextBox FaxtextBox1;
        private System.Windows.Forms.TextBox AKZtextBox;
        private System.Windows.Forms.Label Faxlabel1;
        private System.Windows.Forms.TextBox PhonetextBox1;
        private System.Windows.Forms.Label AKZlabel;
        private System.Windows.Forms.TextBox VersiontextBox;
        private System.Windows.Forms.Label Phonelabel1;
        private System.Windows.Forms.TextBox InstallationtextBox;
        private System.Windows.Forms.Label Versionlabel;
        private System.Windows.Forms.Label Customerlabel;
        private System.Windows.Forms.Label InstallationLabel;
        private System.Windows.Forms.TextBox FunctionalcharacteristictextBox;
        private System.Windows.Forms.Label Functionalcharacteristicslabel;
        private System.Windows.Forms.TextBox DesctextBox;
        private System.Windows.Forms.Label Desclabel;
        /// <summary>
        /// Three option panels (Device, Export, PMT); their checkbox and combo box names carry the
        /// prefixes D_, E_ and P_, so code can tell which panel a control belongs to.
        /// </summary>
        private System.Windows.Forms.Panel DevicePanel;
        private System.Windows.Forms.CheckBox D_LockcheckBox;
        private System.Windows.Forms.CheckBox D_GotoRUNcheckBox;
        private System.Windows.Forms.CheckBox D_GenerateReportcheckBox;
        private System.Windows.Forms.CheckBox D_SendSMFcheckBox;
        private System.Windows.Forms.CheckBox D_SendPDFcheckBox;
        private System.Windows.Forms.CheckBox D_SendPRFcheckBox;
        private System.Windows.Forms.CheckBox D_ConfigcheckBox;
        private System.Windows.Forms.Button Applybutton;
        private System.Windows.Forms.CheckBox AgreementcheckBox;
        private System.Windows.Forms.ComboBox D_ReportTypecomboBox;
        private System.Windows.Forms.Panel Exportpanel;
        private System.Windows.Forms.ComboBox E_ReportTypecomboBox;
        private System.Windows.Forms.ComboBox E_ExportReportTypecomboBox;
        private System.Windows.Forms.CheckBox E_GenerateReportcheckBox;
        private System.Windows.Forms.CheckBox E_GenerateExportReportcheckBox;
        private System.Windows.Forms.CheckBox E_ValidateSavecheckBox;
        private System.Windows.Forms.CheckBox E_SendSMFcheckBox;
        private System.Windows.Forms.CheckBox E_SendPDFcheckBox;
        private System.Windows.Forms.CheckBox E_SendPRFcheckBox;
        private System.Windows.Forms.CheckBox E_GenerateExportcheckBox;
        private System.Windows.Forms.Panel PMTpanel;
        private System.Windows.Forms.ComboBox P_ReportTypecomboBox;
        private System.Windows.Forms.ComboBox P_PMTReportTypecomboBox;
        private System.Windows.Forms.CheckBox P_GenerateReportcheckBox;
        private System.Windows.Forms.CheckBox P_GeneratePMTReportcheckBox;
        private System.Windows.Forms.CheckBox P_LockcheckBox;
        private System.Windows.Forms.CheckBox P_SendSMFcheckBox;
        private System.Windows.Forms.CheckBox P_SendPDFcheckBox;
        private System.Windows.Forms.CheckBox P_SendPRFcheckBox;
        private System.Windows.Forms.CheckBox P_ConfigcheckBox;
        /// <summary>
        /// Status panel with its status and error picture boxes.
        /// </summary>
        private System.Windows.Forms.Panel Statuspanel;
        private System.Windows.Forms.PictureBox StatuspictureBox;
        private System.Windows.Forms.PictureBox ErrorpictureBox;
        private System.Windows.Forms.CheckBox P_SavecheckBox;
        private System.Windows.Forms.ToolStripMenuItem UL_programToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton SendSerialtoolStripButton;
        /// <summary>
        /// Checkboxes whose names match the text fields above (installation, description, fax,
        /// installer, AKZ, supplier, phone, customer, version).
        /// </summary>
        private System.Windows.Forms.CheckBox InstallationcheckBox;
        private System.Windows.Forms.CheckBox DesccheckBox;
        private System.Windows.Forms.CheckBox FunctionalcharacteristiccheckBox;
        private System.Windows.Forms.CheckBox FaxcheckBox1;
        private System.Windows.Forms.CheckBox InstallercheckBox;
        private System.Windows.Forms.CheckBox AKZcheckBox;
        private System.Windows.Forms.CheckBox SuppliercheckBox;
        private System.Windows.Forms.CheckBox PhonecheckBox1;
        private System.Windows.Forms.CheckBox CustomercheckBox;
        private System.Windows.Forms.CheckBox VersioncheckBox;
        private System.Windows.Forms.CheckBox PMTCPcheckBox;
        /// <summary>
        /// PMT settings group box; the PMT-prefixed checkboxes and combo box around it belong to
        /// the PMT settings, and the `*ReportOpen` buttons below open the matching reports.
        /// </summary>
        private System.Windows.Forms.GroupBox PMTSettingsgroupBox;
        private System.Windows.Forms.CheckBox PMTSendConfigurationcheckBox;
        private System.Windows.Forms.CheckBox PMTSendPRFcheckBox;
        private System.Windows.Forms.ComboBox PMTGeneratePMTReportcomboBox;
        private System.Windows.Forms.CheckBox PMTSendPDFcheckBox;
        private System.Windows.Forms.CheckBox PMTSendSMFcheckBox;
        private System.Windows.Forms.CheckBox PMTLockConfigurationcheckBox;
        private System.Windows.Forms.CheckBox PMTGeneratePMTReportcheckBox;
        private System.Windows.Forms.Button P_ValidationReportOpen;
        private System.Windows.Forms.Button P_PMTReportOpen;
        private System.Windows.Forms.Button E_ValidationReportOpen;
        private System.Windows.Forms.Button E_ExportReportOpen;
        private System.Windows.Forms.Button D_ValidationReportOpen;
        private System.Windows.Forms.Button PMT_ValidationReportOpen;
        private System.Windows.Forms.Button PMT_ExportReportOpen;
        private System.Windows.Forms.ToolStripMenuItem DL_programToolStripMenuItem;
        private System.Windows.Forms.CheckBox PMTSaveProjectcheckBox;
        /// <summary>
        /// Extra phone and fax fields numbered 2 to 4, each with a checkbox, a text box and a
        /// label, following the pattern of the first phone and fax fields.
        /// </summary>
        private System.Windows.Forms.CheckBox FaxcheckBox4;
        private System.Windows.Forms.CheckBox FaxcheckBox3;
        private System.Windows.Forms.CheckBox FaxcheckBox2;
        private System.Windows.Forms.CheckBox PhonecheckBox4;
        private System.Windows.Forms.CheckBox PhonecheckBox3;
        private System.Windows.Forms.CheckBox PhonecheckBox2;
        private System.Windows.Forms.TextBox FaxtextBox4;
        private System.Windows.Forms.TextBox FaxtextBox3;
        private System.Windows.Forms.Label Faxlabel4;
        private System.Windows.Forms.TextBox FaxtextBox2;
        private System.Windows.Forms.Label Faxlabel3;
        private System.Windows.Forms.TextBox PhonetextBox4;
        private System.Windows.Forms.Label Faxlabel2;
        private System.Windows.Forms.TextBox PhonetextBox3;
        private System.Windows.Forms.TextBox PhonetextBox2;
        private System.Windows.Forms.Label Phonelabel4;
        private System.Windows.Forms.Label Phonelabel3;
        private System.Windows.Forms.Label Phonelabel2;
        private System.Windows.Forms.CheckBox HardwarecheckBox;
        private System.Windows.Forms.TextBox HardwaretextBox;
        private System.Windows.Forms.Label Hardwarelabel;
        /// <summary>
        /// Group boxes for contact details and descriptions, followed by the description-side
        /// fields (end customer, labelling, date, configuration, location, installer).
        /// </summary>
        private System.Windows.Forms.GroupBox ContactDetailsgroupBox;
        private System.Windows.Forms.GroupBox DescriptionsgroupBox;
        private System.Windows.Forms.TextBox EndCustomertextBox;
        private System.Windows.Forms.Label EndCustomerlabel;
        private System.Windows.Forms.Label Labellinglabel;
        private System.Windows.Forms.Label Datelabel;
        private System.Windows.Forms.Label Configurationlabel;
        private System.Windows.Forms.TextBox DatetextBox;
        private System.Windows.Forms.TextBox ConfigurationtextBox;
        private System.Windows.Forms.CheckBox InstallercheckBox_Des;
        private System.Windows.Forms.Label Locationlabel;
        private System.Windows.Forms.TextBox LabellingtextBox;
        private System.Windows.Forms.Label Installerlabel_Des;
        private System.Windows.Forms.TextBox LocationtextBox;
        private System.Windows.Forms.CheckBox LocationcheckBox;
        private System.Windows.Forms.TextBox InstallertextBox_Des;
        private System.Windows.Forms.CheckBox DatecheckBox;
        private System.Windows.Forms.CheckBox EndCustomercheckBox;
        private System.Windows.Forms.CheckBox ConfigurationcheckBox;
        private System.Windows.Forms.CheckBox LabellingcheckBox;
        private System.Windows.Forms.ToolStripMenuItem completeToolStripMenuItem;
        private System.Windows.Forms.CheckBox PMTGenerateCompleteReportcheckBox;
        private System.Windows.Forms.CheckBox P_GenerateCompleteReportcheckBox;
        private System.Windows.Forms.Button P_CompleteReportOpen;
        private System.Windows.Forms.ToolStripMenuItem writeCompactToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem edtorToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem readFRAMToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem programToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem fRamDiagToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem NetworkConfigToolStripMenuItem;
        private System.Windows.Forms.Label E_PRFMessageCRClabel;
        private System.Windows.Forms.ToolStripMenuItem sendToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem readToolStripMenuItem2;

        /// <summary>
        /// Connection object shared with the diagnosis control through `SetConnection`; the
        /// `DeviceId` property reads it, and a null value is handled there.
        /// </summary>
        public ConnectionClassLibrary.ConnectClass ConnectClass;
        /// <summary>
        /// Parent device object; `InitDiagnosisControl` reads its `StartupParameter`,
        /// `ActiveFunctionBlock`, `BlockEventHandler`, `DiagControls` and `Device_Type`, so it must
        /// be set before that call.
        /// </summary>
        public Device MyParentClass;
        /// <summary>
        /// Stays null when diagnosis is disabled, and when the constructor call in
        /// `InitDiagnosisControl` throws before assignment.
        /// </summary>
        private Diagnosis.DiagnosisControl DiagnosisControl;
        /// <summary>
        /// Raised for progress changes, in the same way as the documented status events below.
        /// </summary>
        public event EventHandler ProgressValueChanged;
        /// <summary>
        /// Event triggers if there is a change in the connection status to the device
        /// </summary>
        public event EventHandler ConnectionStatusChanged;
        /// <summary>
        /// Event triggers if there is a change in the transmission status to the device
        /// </summary>
        public event EventHandler TransmissionStatusChanged;
        /// <summary>
        /// Event triggers if there is a change in the MainForm status of the device
        /// </summary>
        public event EventHandler StatusChanged;
        /// <summary>
        /// Event triggers if there is a change in the Description status of the device
        /// </summary>
        public event EventHandler DescStatusChanged;

        /// <summary>
        /// Event triggers if there is a change in the DUStatus
        /// </summary>
        public event EventHandler DuStatusChanged;
        /// <summary>
        /// Further status and lock events, alongside the documented ones above, for media status,
        /// device lock, DU lock and general lock status.
        /// </summary>
        public event EventHandler MediaStatusChanged;
        public event EventHandler Device_LockChanged;
        public event EventHandler Device_DU_LockChanged;
        public event EventHandler LockStatusChanged;

        /// <summary>
        /// Evaluated on each read, so it always follows the current `ConnectClass`; with no
        /// connection object it yields null instead of throwing. `InitDiagnosisControl` passes it
        /// to `DynEnums.ValueOf` so that type names resolve for this device.
        /// </summary>
        private string DeviceId => ConnectClass == null ? null : ConnectClass.DeviceId;

        #region Functions
        /// <summary>
        /// Function to add the hanless of the diagnostic interface
        /// </summary>
        /// <returns></returns>
        public bool InitDiagnosisControl()
        {
            // This check sits outside the `try`, so a null `MyParentClass` or `StartupParameter`
            // throws to the caller instead of producing false. Disabled diagnosis counts as
            // success: the method returns true without creating a control, and `DiagnosisControl`
            // keeps its previous value.
            if (MyParentClass.StartupParameter.DisableDiagnosis)
            {
                return true;
            }

            // Any exception from here on turns into a false result. Steps that already ran are not
            // undone: if a later call throws, the control may already be on the tab page with its
            // handlers attached.
            try
            {
                // The encoder-disable flag from the startup parameters goes into the constructor,
                // so it is fixed at creation and this code does not change it afterwards.
                DiagnosisControl = new Diagnosis.DiagnosisControl(MyParentClass.StartupParameter.DisableDiagnosisEncoders);

                // The control is added to the tab page first and configured afterwards; the tab
                // page becomes its parent, and the settings below apply to a control that is
                // already hosted.
                DiagtabPage.Controls.Add(DiagnosisControl);
                // The control starts on axis 1; `DiagnosisControl_OnAxisChange` is subscribed
                // below to react when the axis changes.
                DiagnosisControl.CurrentAxis = 1;
                // With `DockStyle.Fill` the layout engine sizes the control to the tab page's
                // client area, so the `Location` and `Size` set next act only as initial values
                // until layout runs.
                DiagnosisControl.Dock = DockStyle.Fill;
                // Starts at `LanguageID` 0; the value is passed as is.
                DiagnosisControl.LanguageID = 0;
                DiagnosisControl.Location = new System.Drawing.Point(3, 3);
                DiagnosisControl.Name = "DiagnosisControl";
                DiagnosisControl.Size = new Size(1022, 517);

                // Both handlers are methods of this form. Each successful call of this method
                // creates a new control and subscribes them again, so the form receives device and
                // axis changes from whichever control was created last, as well as from earlier
                // ones still alive.
                DiagnosisControl.OnDeviceChange += DiagnosisControl_OnDeviceChange;
                DiagnosisControl.OnAxisChange += DiagnosisControl_OnAxisChange;
                DiagnosisControl.TabIndex = 0;
                // Gives the diagnosis control the same connection object as the form, so both talk
                // through one `ConnectClass`; if `ConnectClass` is still null, that null is what
                // the control receives.
                DiagnosisControl.SetConnection = ConnectClass;
                // The function-block, listener and registration steps run only when the form is
                // shown in the Device case; other showing cases get a plain diagnosis control.
                if (Config.FormCase == Config.ShowingCase.Device)
                {
                    // Function blocks are switched on only when the parent has them active.
                    if (MyParentClass.ActiveFunctionBlock)
                        DiagnosisControl.ActivateFunctionBlock();
                    // The listener is added only when the parent has a handler, so a null handler
                    // is never passed in.
                    if (MyParentClass.BlockEventHandler != null)
                        DiagnosisControl.BlockValueAddListener(MyParentClass.BlockEventHandler);
                    // Registers the control in the parent's `DiagControls` list so the parent can
                    // reach it. Each successful call in the Device case adds another entry;
                    // earlier ones are not removed here.
                    MyParentClass.DiagControls.Add(DiagnosisControl);
                }
                // `Device_Type` is compared with a value resolved by name through
                // `DynEnums.ValueOf` for this `DeviceId`. For example, when the device resolves to
                // the SCP type, both the logbook and FBus features are switched on.
                if (MyParentClass.Device_Type == AlneZo.DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId))
                {
                    DiagnosisControl.ActivateLogBook();
                    DiagnosisControl.ActivateFBus();
                }
                // A separate `if` rather than `else if`, so this check runs even when the SCP
                // check above matched. For the Modular type, each of the two extra features
                // depends on its own `Config` flag, so either, both or neither may be switched on.
                if (MyParentClass.Device_Type == AlneZo.DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
                {
                    if (Config.SDDCInfoActivate)
                        DiagnosisControl.ActivateSDDCInfo();
                    if (Config.BlinkDeviceActivate)
                        DiagnosisControl.ActivateBlinkDevice();
                }
                // Reached only after every step above has run without throwing.
                return true;

            }
            catch
            {
                // A catch without an exception variable handles every exception type and discards
                // its details; the caller learns only that setup failed and must check the return
                // value.
                return false;
            }
        }
        #endregion
    }
}
