using System;
using System.Drawing;
using System.Windows.Forms;

namespace Diagnosis
{
    partial class DiagnosisControl
    {
        #region Component Designer generated code

        /// <summary>
        /// Creates the controls. The pages for the function blocks, the logbook, the field bus,
        /// SDDC, blink device, the EncoderBox pages and FC_SCU are created here but are put on the
        /// tab control only by the Activate methods.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.Statustimer = new System.Windows.Forms.Timer(this.components);
            this.DiagtabControl = new System.Windows.Forms.TabControl();
            this.SuspendLayout();

            // Process image: inputs and outputs beside each other, process data in the second panel
            this.PIIDlabel = Caption("PIIDlabel", "Process ID: ");
            this.PITickerlabel = Caption("PITickerlabel", "Ticker: ");
            this.PAEIdx = Column("PAEIdx", "No.");
            this.PAEName = Column("PAEName", "Input");
            this.PAEValue = Column("PAEValue", "Value");
            this.PAEdataGridView = Grid("PAEdataGridView", this.PAEIdx, this.PAEName, this.PAEValue);
            this.PAAIdx = Column("PAAIdx", "No.");
            this.PAAName = Column("PAAName", "Output");
            this.PAAValue = Column("PAAValue", "Value");
            this.PAAdataGridView = Grid("PAAdataGridView", this.PAAIdx, this.PAAName, this.PAAValue);
            this.ProcessImagetableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.ProcessImagetableLayoutPanel.Name = "ProcessImagetableLayoutPanel";
            this.ProcessImagetableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ProcessImagetableLayoutPanel.ColumnCount = 2;
            this.ProcessImagetableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.ProcessImagetableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.ProcessImagetableLayoutPanel.RowCount = 2;
            this.ProcessImagetableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            this.ProcessImagetableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.ProcessImagetableLayoutPanel.Controls.Add(this.PIIDlabel, 0, 0);
            this.ProcessImagetableLayoutPanel.Controls.Add(this.PITickerlabel, 1, 0);
            this.ProcessImagetableLayoutPanel.Controls.Add(this.PAEdataGridView, 0, 1);
            this.ProcessImagetableLayoutPanel.Controls.Add(this.PAAdataGridView, 1, 1);
            this.ProcessDatalabel = Caption("ProcessDatalabel", "Process Data");
            this.dataGridViewTextBoxColumn11 = Column("dataGridViewTextBoxColumn11", "No.");
            this.dataGridViewTextBoxColumn12 = Column("dataGridViewTextBoxColumn12", "Name");
            this.dataGridViewTextBoxColumn13 = Column("dataGridViewTextBoxColumn13", "Value");
            this.ProcessDatadataGridView = Grid("ProcessDatadataGridView", this.dataGridViewTextBoxColumn11, this.dataGridViewTextBoxColumn12, this.dataGridViewTextBoxColumn13);
            this.ProcessDatatableLayoutPanel = Stack("ProcessDatatableLayoutPanel", this.ProcessDatalabel, this.ProcessDatadataGridView);
            this.ProcesssplitContainer = new System.Windows.Forms.SplitContainer();
            this.ProcesssplitContainer.Name = "ProcesssplitContainer";
            this.ProcesssplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ProcesssplitContainer.Panel1.Controls.Add(this.ProcessImagetableLayoutPanel);
            this.ProcesssplitContainer.Panel2.Controls.Add(this.ProcessDatatableLayoutPanel);
            this.ProcessImgtabPage = Page("ProcessImgtabPage", "Process Img", this.ProcessImgtabPage_Enter, this.ProcesssplitContainer);

            this.SIDescriptiondataGridViewTextBoxColumn = Column("SIDescriptiondataGridViewTextBoxColumn", "Description");
            this.SIValuedataGridViewTextBoxColumn = Column("SIValuedataGridViewTextBoxColumn", "Value");
            this.SystemInfodataGridView = Grid("SystemInfodataGridView", this.SIDescriptiondataGridViewTextBoxColumn, this.SIValuedataGridViewTextBoxColumn);
            this.SystemInfotabPage = Page("SystemInfotabPage", "System Info", this.SystemInfotabPage_Enter, this.SystemInfodataGridView);

            this.dataGridViewTextBoxColumn5 = Column("dataGridViewTextBoxColumn5", "Description");
            this.dataGridViewTextBoxColumn6 = Column("dataGridViewTextBoxColumn6", "Value");
            this.PMTInfodataGridView = Grid("PMTInfodataGridView", this.dataGridViewTextBoxColumn5, this.dataGridViewTextBoxColumn6);
            this.PMTInfotabPage = Page("PMTInfotabPage", "PMT Info", this.PMTtabPage_Enter, this.PMTInfodataGridView);

            // Encoder position: axis and device choice and the snapshot of the start positions
            this.Axislabel = Caption("Axislabel", "Axis");
            this.AxiscomboBox = Combo("AxiscomboBox", this.AxiscomboBox_SelectedIndexChanged);
            this.EncoderPosition_Devicelabel = Caption("EncoderPosition_Devicelabel", "Device");
            this.EncoderPosition_DevicecomboBox = Combo("EncoderPosition_DevicecomboBox", this.DevicecomboBox_SelectedIndexChanged);
            this.Snapshotbutton = new System.Windows.Forms.Button();
            this.Snapshotbutton.Name = "Snapshotbutton";
            this.Snapshotbutton.Text = "Snapshot";
            this.Snapshotbutton.AutoSize = true;
            this.Snapshotbutton.Click += new System.EventHandler(this.Snapshotbutton_Click);
            this.EncoderPositionConfigpanel = Bar("EncoderPositionConfigpanel", this.Axislabel, this.AxiscomboBox, this.EncoderPosition_Devicelabel, this.EncoderPosition_DevicecomboBox, this.Snapshotbutton);
            this.dataGridViewTextBoxColumn3 = Column("dataGridViewTextBoxColumn3", "Description");
            this.dataGridViewTextBoxColumn4 = Column("dataGridViewTextBoxColumn4", "Value");
            this.Snapshot = Column("Snapshot", "Snapshot");
            this.Distance = Column("Distance", "Distance");
            this.EncPositiondataGridView = Grid("EncPositiondataGridView", this.dataGridViewTextBoxColumn3, this.dataGridViewTextBoxColumn4, this.Snapshot, this.Distance);
            this.EncoderPositiontableLayoutPanel = Stack("EncoderPositiontableLayoutPanel", this.EncoderPositionConfigpanel, this.EncPositiondataGridView);
            this.EncoderPositiontabPage = Page("EncoderPositiontabPage", "Encoder Position", this.EncoderPositiontabPage_Enter, this.EncoderPositiontableLayoutPanel);

            this.EncoderInterface_Devicelabel = Caption("EncoderInterface_Devicelabel", "Device");
            this.EncoderInterface_DevicecomboBox = Combo("EncoderInterface_DevicecomboBox", this.DevicecomboBox_SelectedIndexChanged);
            this.EncoderInterfaceConfigpanel = Bar("EncoderInterfaceConfigpanel", this.EncoderInterface_Devicelabel, this.EncoderInterface_DevicecomboBox);
            this.dataGridViewTextBoxColumn1 = Column("dataGridViewTextBoxColumn1", "Description");
            this.dataGridViewTextBoxColumn2 = Column("dataGridViewTextBoxColumn2", "Value");
            this.EncInterfacedataGridView = Grid("EncInterfacedataGridView", this.dataGridViewTextBoxColumn1, this.dataGridViewTextBoxColumn2);
            this.EncoderInterfaceLayoutPanel = Stack("EncoderInterfaceLayoutPanel", this.EncoderInterfaceConfigpanel, this.EncInterfacedataGridView);
            this.EncoderInterfacetabPage = Page("EncoderInterfacetabPage", "Encoder Interface", this.EncoderInterfacetabPage_Enter, this.EncoderInterfaceLayoutPanel);

            this.dataGridViewTextBoxColumn9 = Column("dataGridViewTextBoxColumn9", "Description");
            this.Active = Column("Active", "Active");
            this.dataGridViewTextBoxColumn10 = Column("dataGridViewTextBoxColumn10", "Counter");
            this.Alarm = Column("Alarm", "Alarm");
            this.AlarmMutingdataGridView = Grid("AlarmMutingdataGridView", this.dataGridViewTextBoxColumn9, this.Active, this.dataGridViewTextBoxColumn10, this.Alarm);
            this.AlarmMutingtabPage = Page("AlarmMutingtabPage", "Alarm Muting", this.AlarmMutingtabPage_Enter, this.AlarmMutingdataGridView);

            this.dataGridViewTextBoxColumn14 = Column("dataGridViewTextBoxColumn14", "Description");
            this.dataGridViewTextBoxColumn15 = Column("dataGridViewTextBoxColumn15", "Value");
            this.PrfSmfdataGridView = Grid("PrfSmfdataGridView", this.dataGridViewTextBoxColumn14, this.dataGridViewTextBoxColumn15);
            this.PRFSMFtabPage = Page("PRFSMFtabPage", "PRF/SMF CRC", this.PrfSmfCRCtabPage_Enter, this.PrfSmfdataGridView);

            this.FirmwareInfo_Devicelabel = Caption("FirmwareInfo_Devicelabel", "Device");
            this.FirmwareInfo_DevicecomboBox = Combo("FirmwareInfo_DevicecomboBox", this.DevicecomboBox_SelectedIndexChanged);
            this.FirmwareInfoConfigpanel = Bar("FirmwareInfoConfigpanel", this.FirmwareInfo_Devicelabel, this.FirmwareInfo_DevicecomboBox);
            this.dataGridViewTextBoxColumn16 = Column("dataGridViewTextBoxColumn16", "Description");
            this.dataGridViewTextBoxColumn17 = Column("dataGridViewTextBoxColumn17", "Value");
            this.FirmwareInfodataGridView = Grid("FirmwareInfodataGridView", this.dataGridViewTextBoxColumn16, this.dataGridViewTextBoxColumn17);
            this.FirmwareInfoLayoutPanel = Stack("FirmwareInfoLayoutPanel", this.FirmwareInfoConfigpanel, this.FirmwareInfodataGridView);
            this.FirmwareInfotabPage = Page("FirmwareInfotabPage", "Firmware Info", this.FirmwareInfotabPage_Enter, this.FirmwareInfoLayoutPanel);

            // SMMC: provider and four peers, whose rows ShowSMMCInfo writes by index
            this.SMMC_Providerlabel = Caption("SMMC_Providerlabel", "Provider ID");
            this.SMMC_ProvidertextBox = Box("SMMC_ProvidertextBox");
            this.SMMCpanel = Bar("SMMCpanel", this.SMMC_Providerlabel, this.SMMC_ProvidertextBox);
            this.dataGridViewTextBoxColumn28 = Column("dataGridViewTextBoxColumn28", "Peer");
            this.dataGridViewTextBoxColumn29 = Column("dataGridViewTextBoxColumn29", "Status");
            this.dataGridViewTextBoxColumn30 = Column("dataGridViewTextBoxColumn30", "Delay");
            this.dataGridViewTextBoxColumn31 = Column("dataGridViewTextBoxColumn31", "Max Delay");
            this.dataGridViewTextBoxColumn32 = Column("dataGridViewTextBoxColumn32", "Error");
            this.ErrorFirst = Column("ErrorFirst", "First Error");
            this.ErrorCount = Column("ErrorCount", "Error Count");
            this.SMMC_DevicedataGridView = Grid("SMMC_DevicedataGridView", this.dataGridViewTextBoxColumn28, this.dataGridViewTextBoxColumn29, this.dataGridViewTextBoxColumn30, this.dataGridViewTextBoxColumn31, this.dataGridViewTextBoxColumn32, this.ErrorFirst, this.ErrorCount);
            for (int i = 1; i <= 4; i++)
                this.SMMC_DevicedataGridView.Rows.Add("Peer " + i, "-", "-", "-", "-", "-", "-");
            this.SMMC_DatatableLayoutPanel = Stack("SMMC_DatatableLayoutPanel", null, this.SMMC_DevicedataGridView);
            this.SMMC_HeadertableLayoutPanel = Stack("SMMC_HeadertableLayoutPanel", this.SMMCpanel, this.SMMC_DatatableLayoutPanel);
            this.SMMCtabPage = Page("SMMCtabPage", "SMMC", this.SMMCtabPage_Enter, this.SMMC_HeadertableLayoutPanel);

            // Pages that the Activate methods add
            this.FP_BlkIDColumn = Column("FP_BlkIDColumn", "Block ID");
            this.FP_SymbolAddressColumn = Column("FP_SymbolAddressColumn", "Address");
            this.FP_ValueColumn = Column("FP_ValueColumn", "Value");
            this.FP_DescriptionColumn = Column("FP_DescriptionColumn", "Description");
            this.FunctionBlockdataGridView = Grid("FunctionBlockdataGridView", this.FP_BlkIDColumn, this.FP_SymbolAddressColumn, this.FP_ValueColumn, this.FP_DescriptionColumn);
            this.FunctionBlockdataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.FunctionBlockdataGridView.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.FunctionBlockdataGridView_CellMouseDoubleClick);
            this.FunctionBlockdataGridView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FunctionBlockdataGridView_KeyDown);
            this.FunctionBlocktabPage = Page("FunctionBlocktabPage", "Function Block", this.FunctionBlocktabPage_Enter, this.FunctionBlockdataGridView);
            this.FunctionBlocktabPage.Leave += new System.EventHandler(this.FunctionBlocktabPage_Leave);

            this.LogIndex = Column("LogIndex", "No.");
            this.Time = Column("Time", "Time");
            this.dataGridViewTextBoxColumn19 = Column("dataGridViewTextBoxColumn19", "Number");
            this.dataGridViewTextBoxColumn18 = Column("dataGridViewTextBoxColumn18", "Info");
            this.Status = Column("Status", "Status");
            this.LogBookdataGridView = Grid("LogBookdataGridView", this.LogIndex, this.Time, this.dataGridViewTextBoxColumn19, this.dataGridViewTextBoxColumn18, this.Status);
            for (int i = 1; i <= 50; i++)
                this.LogBookdataGridView.Rows.Add(i, "-", "-", "-", "-");
            this.LogBooktabPage = Page("LogBooktabPage", "LogBook", this.LogBooktabPage_Enter, this.LogBookdataGridView);

            this.AddressdataGridViewTextBoxColumn = Column("AddressdataGridViewTextBoxColumn", "No.");
            this.FSoEStatusdataGridViewTextBoxColumn = Column("FSoEStatusdataGridViewTextBoxColumn", "FSoE Status");
            this.FSoEAdrdataGridViewTextBoxColumn = Column("FSoEAdrdataGridViewTextBoxColumn", "FSoE Address");
            this.MasterColumn = Column("MasterColumn", "Fault Master");
            this.SlaveColumn = Column("SlaveColumn", "Fault Slave");
            this.FBusdataGridView = Grid("FBusdataGridView", this.AddressdataGridViewTextBoxColumn, this.FSoEStatusdataGridViewTextBoxColumn, this.FSoEAdrdataGridViewTextBoxColumn, this.MasterColumn, this.SlaveColumn);
            for (int i = 1; i <= 8; i++)
                this.FBusdataGridView.Rows.Add(i, "-", "-", "-", "-");
            this.FBustabPage = Page("FBustabPage", "FBus", this.FBustabPage_Enter, this.FBusdataGridView);

            this.SDDC_BusStatuslabel = Caption("SDDC_BusStatuslabel", "Bus Status");
            this.SDDC_BusStatustextBox = Box("SDDC_BusStatustextBox");
            this.SDDC_BusErrorlabel = Caption("SDDC_BusErrorlabel", "Error Device / Number");
            this.SDDC_DevNrErrortextBox = Box("SDDC_DevNrErrortextBox");
            this.SDDC_ErrorNumbertextBox = Box("SDDC_ErrorNumbertextBox");
            this.SDDCpanel = Bar("SDDCpanel", this.SDDC_BusStatuslabel, this.SDDC_BusStatustextBox, this.SDDC_BusErrorlabel, this.SDDC_DevNrErrortextBox, this.SDDC_ErrorNumbertextBox);
            this.SlaveNumber = Column("SlaveNumber", "Slave");
            this.ConfiguredDeviceType = Column("ConfiguredDeviceType", "Device Type");
            this.RegisteredBusDevice = Column("RegisteredBusDevice", "Manufacturer");
            this.SerialNumber = Column("SerialNumber", "Device Index");
            this.Error = Column("Error", "Error");
            this.SDDC_DevicedataGridView = Grid("SDDC_DevicedataGridView", this.SlaveNumber, this.ConfiguredDeviceType, this.RegisteredBusDevice, this.SerialNumber, this.Error);
            this.SDDC_DatatableLayoutPanel = Stack("SDDC_DatatableLayoutPanel", null, this.SDDC_DevicedataGridView);
            this.SDDC_tableLayoutPanel = Stack("SDDC_tableLayoutPanel", this.SDDCpanel, this.SDDC_DatatableLayoutPanel);
            this.SDDCtabPage = Page("SDDCtabPage", "SDDC", this.SDDCtabPage_Enter, this.SDDC_tableLayoutPanel);

            this.BlinkDevicedvclabel = Caption("BlinkDevicedvclabel", "Device");
            this.BlinkDevicecomboBox = Combo("BlinkDevicecomboBox", null);
            this.BlinkDeviceCodelabel = Caption("BlinkDeviceCodelabel", "Code");
            this.BlinkDeviceCodetextBox = new System.Windows.Forms.TextBox();
            this.BlinkDeviceCodetextBox.Name = "BlinkDeviceCodetextBox";
            this.BlinkDeviceOnbutton = new System.Windows.Forms.Button();
            this.BlinkDeviceOnbutton.Name = "BlinkDeviceOnbutton";
            this.BlinkDeviceOnbutton.Text = "On";
            this.BlinkDeviceOnbutton.Click += new System.EventHandler(this.BlinkDeviceOnbutton_Click);
            this.BlinkDeviceOffbutton = new System.Windows.Forms.Button();
            this.BlinkDeviceOffbutton.Name = "BlinkDeviceOffbutton";
            this.BlinkDeviceOffbutton.Text = "Off";
            this.BlinkDeviceOffbutton.Click += new System.EventHandler(this.BlinkDeviceOffbutton_Click);
            this.BlinkDevicepanel = Bar("BlinkDevicepanel", this.BlinkDevicedvclabel, this.BlinkDevicecomboBox, this.BlinkDeviceCodelabel, this.BlinkDeviceCodetextBox, this.BlinkDeviceOnbutton, this.BlinkDeviceOffbutton);
            this.BlinkDevicetableLayoutPanel = Stack("BlinkDevicetableLayoutPanel", this.BlinkDevicepanel, null);
            this.BlinkDevicetabPage = Page("BlinkDevicetabPage", "Blink Device", this.BlinkDevicetabPage_Enter, this.BlinkDevicetableLayoutPanel);

            this.FSoEInfo_Devicelabel = Caption("FSoEInfo_Devicelabel", "Channel");
            this.FSoEInfo_DevicecomboBox = Combo("FSoEInfo_DevicecomboBox", this.FSoEInfo_DevicecomboBox_SelectedIndexChanged);
            this.FSoEConfigpanel = Bar("FSoEConfigpanel", this.FSoEInfo_Devicelabel, this.FSoEInfo_DevicecomboBox);
            this.dataGridViewTextBoxColumn20 = Column("dataGridViewTextBoxColumn20", "Description");
            this.dataGridViewTextBoxColumn21 = Column("dataGridViewTextBoxColumn21", "Value");
            this.FSoEdataGridView = Grid("FSoEdataGridView", this.dataGridViewTextBoxColumn20, this.dataGridViewTextBoxColumn21);
            this.FSoEtableLayoutPanel = Stack("FSoEtableLayoutPanel", this.FSoEConfigpanel, this.FSoEdataGridView);
            this.FSoEEncoderBoxtabPage = Page("FSoEEncoderBoxtabPage", "FSoE", this.FSoEEncoderBoxtabPage_Enter, this.FSoEtableLayoutPanel);

            this.DiagEncoderBox_Devicelabel = Caption("DiagEncoderBox_Devicelabel", "Encoder");
            this.DiagEncoderBox_DevicecomboBox = Combo("DiagEncoderBox_DevicecomboBox", this.DiagEncoderBox_DevicecomboBox_SelectedIndexChanged);
            this.EncoderDiagCofigPanel = Bar("EncoderDiagCofigPanel", this.DiagEncoderBox_Devicelabel, this.DiagEncoderBox_DevicecomboBox);
            this.dataGridViewTextBoxColumn22 = Column("dataGridViewTextBoxColumn22", "Description");
            this.dataGridViewTextBoxColumn23 = Column("dataGridViewTextBoxColumn23", "Value");
            this.EncoderBoxDiagnosedataGridView = Grid("EncoderBoxDiagnosedataGridView", this.dataGridViewTextBoxColumn22, this.dataGridViewTextBoxColumn23);
            this.EncoderDiagtableLayoutPanel = Stack("EncoderDiagtableLayoutPanel", this.EncoderDiagCofigPanel, this.EncoderBoxDiagnosedataGridView);
            this.DiagEncoderBoxtabPage = Page("DiagEncoderBoxtabPage", "EncoderBox Diagnosis", this.DiagEncoderBoxtabPage_Enter, this.EncoderDiagtableLayoutPanel);

            this.dataGridViewTextBoxColumn24 = Column("dataGridViewTextBoxColumn24", "Description");
            this.dataGridViewTextBoxColumn25 = Column("dataGridViewTextBoxColumn25", "Value");
            this.AnalogEBoxdataGridView = Grid("AnalogEBoxdataGridView", this.dataGridViewTextBoxColumn24, this.dataGridViewTextBoxColumn25);
            this.AnalogEncoderBoxtabPage = Page("AnalogEncoderBoxtabPage", "EncoderBox Analog", this.AnalogEncoderBoxtabPage_Enter, this.AnalogEBoxdataGridView);

            this.dataGridViewTextBoxColumn26 = Column("dataGridViewTextBoxColumn26", "Description");
            this.dataGridViewTextBoxColumn27 = Column("dataGridViewTextBoxColumn27", "Value");
            this.PerformanceTracedataGridView = Grid("PerformanceTracedataGridView", this.dataGridViewTextBoxColumn26, this.dataGridViewTextBoxColumn27);
            this.PerformanceTraceEncoderBoxtabPage = Page("PerformanceTraceEncoderBoxtabPage", "Performance Trace", this.PerformanceTraceEncoderBoxtabPage_Enter, this.PerformanceTracedataGridView);

            this.dataGridViewTextBoxColumn33 = Column("dataGridViewTextBoxColumn33", "Description");
            this.dataGridViewTextBoxColumn34 = Column("dataGridViewTextBoxColumn34", "Value");
            this.FC_SCUdataGridView = Grid("FC_SCUdataGridView", this.dataGridViewTextBoxColumn33, this.dataGridViewTextBoxColumn34);
            this.FC_SCUtabPage = Page("FC_SCUtabPage", "Communication Channel", this.FC_SCUtabPage_Enter, this.FC_SCUdataGridView);

            // DiagtabControl
            this.DiagtabControl.Name = "DiagtabControl";
            this.DiagtabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DiagtabControl.Controls.Add(this.ProcessImgtabPage);
            this.DiagtabControl.Controls.Add(this.SystemInfotabPage);
            this.DiagtabControl.Controls.Add(this.PMTInfotabPage);
            this.DiagtabControl.Controls.Add(this.EncoderPositiontabPage);
            this.DiagtabControl.Controls.Add(this.EncoderInterfacetabPage);
            this.DiagtabControl.Controls.Add(this.AlarmMutingtabPage);
            this.DiagtabControl.Controls.Add(this.PRFSMFtabPage);
            this.DiagtabControl.Controls.Add(this.FirmwareInfotabPage);
            this.DiagtabControl.Controls.Add(this.SMMCtabPage);

            // Statustimer shows the data that the refresh thread has read
            this.Statustimer.Interval = 200;
            this.Statustimer.Enabled = true;
            this.Statustimer.Tick += new System.EventHandler(this.Statustimer_Tick);

            // DiagnosisControl
            this.Controls.Add(this.DiagtabControl);
            this.Name = "DiagnosisControl";
            this.Size = new System.Drawing.Size(640, 480);
            this.Load += new System.EventHandler(this.DiagnosisControl_Load);
            this.ResumeLayout(false);
        }

        private static System.Windows.Forms.DataGridViewTextBoxColumn Column(string name, string header)
        {
            System.Windows.Forms.DataGridViewTextBoxColumn column = new System.Windows.Forms.DataGridViewTextBoxColumn();
            column.Name = name;
            column.HeaderText = header;
            column.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            return column;
        }

        private static System.Windows.Forms.DataGridView Grid(string name, params System.Windows.Forms.DataGridViewColumn[] columns)
        {
            System.Windows.Forms.DataGridView grid = new System.Windows.Forms.DataGridView();
            grid.Name = name;
            grid.Dock = System.Windows.Forms.DockStyle.Fill;
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            grid.ReadOnly = true;
            grid.RowHeadersVisible = false;
            grid.BackgroundColor = System.Drawing.SystemColors.Window;
            grid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            grid.Columns.AddRange(columns);
            return grid;
        }

        private static System.Windows.Forms.TabPage Page(string name, string text, System.EventHandler enter, System.Windows.Forms.Control content)
        {
            System.Windows.Forms.TabPage page = new System.Windows.Forms.TabPage();
            page.Name = name;
            page.Text = text;
            page.Padding = new System.Windows.Forms.Padding(3);
            page.UseVisualStyleBackColor = true;
            page.Controls.Add(content);
            page.Enter += enter;
            return page;
        }

        /// <summary>
        /// A bar of fixed height over a part that fills the rest; either may be left out.
        /// </summary>
        private static System.Windows.Forms.TableLayoutPanel Stack(string name, System.Windows.Forms.Control top, System.Windows.Forms.Control fill)
        {
            System.Windows.Forms.TableLayoutPanel panel = new System.Windows.Forms.TableLayoutPanel();
            panel.Name = name;
            panel.Dock = System.Windows.Forms.DockStyle.Fill;
            panel.ColumnCount = 1;
            panel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            panel.RowCount = 2;
            panel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            panel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            if (top != null) panel.Controls.Add(top, 0, 0);
            if (fill != null) panel.Controls.Add(fill, 0, 1);
            return panel;
        }

        private static System.Windows.Forms.Panel Bar(string name, params System.Windows.Forms.Control[] controls)
        {
            System.Windows.Forms.FlowLayoutPanel panel = new System.Windows.Forms.FlowLayoutPanel();
            panel.Name = name;
            panel.Dock = System.Windows.Forms.DockStyle.Fill;
            panel.AutoSize = true;
            panel.Controls.AddRange(controls);
            return panel;
        }

        private static System.Windows.Forms.Label Caption(string name, string text)
        {
            System.Windows.Forms.Label label = new System.Windows.Forms.Label();
            label.Name = name;
            label.Text = text;
            label.AutoSize = true;
            label.Margin = new System.Windows.Forms.Padding(3, 7, 3, 0);
            return label;
        }

        private static System.Windows.Forms.ComboBox Combo(string name, System.EventHandler changed)
        {
            System.Windows.Forms.ComboBox combo = new System.Windows.Forms.ComboBox();
            combo.Name = name;
            combo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            if (changed != null) combo.SelectedIndexChanged += changed;
            return combo;
        }

        private static System.Windows.Forms.TextBox Box(string name)
        {
            System.Windows.Forms.TextBox box = new System.Windows.Forms.TextBox();
            box.Name = name;
            box.ReadOnly = true;
            box.Width = 200;
            return box;
        }

        #endregion
    }
}
