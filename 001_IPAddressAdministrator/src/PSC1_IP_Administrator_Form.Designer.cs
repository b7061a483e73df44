namespace IPAddressAdministrator
{
    partial class PSC1_IP_Administrator_Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.adapterLabel = new System.Windows.Forms.Label();
            this.adapterComboBox = new System.Windows.Forms.ComboBox();
            this.openAdapterButton = new System.Windows.Forms.Button();
            this.searchButton = new System.Windows.Forms.Button();
            this.pnGroupBox = new System.Windows.Forms.GroupBox();
            this.pnListView = new System.Windows.Forms.ListView();
            this.ipLabel = new System.Windows.Forms.Label();
            this.ipTextBox = new System.Windows.Forms.TextBox();
            this.subnetMaskLabel = new System.Windows.Forms.Label();
            this.subnetMaskTextBox = new System.Windows.Forms.TextBox();
            this.gatewayLabel = new System.Windows.Forms.Label();
            this.gatewayTextBox = new System.Windows.Forms.TextBox();
            this.stationNameLabel = new System.Windows.Forms.Label();
            this.stationNameTextBox = new System.Windows.Forms.TextBox();
            this.permanentCheckBox = new System.Windows.Forms.CheckBox();
            this.setIPButton = new System.Windows.Forms.Button();
            this.setNameButton = new System.Windows.Forms.Button();
            this.eipGroupBox = new System.Windows.Forms.GroupBox();
            this.eipListView = new System.Windows.Forms.ListView();
            this.eipAddressLabel = new System.Windows.Forms.Label();
            this.eipAddressTextBox = new System.Windows.Forms.TextBox();
            this.portLabel = new System.Windows.Forms.Label();
            this.portTextBox = new System.Windows.Forms.TextBox();
            this.dhcpOnButton = new System.Windows.Forms.Button();
            this.dhcpOffButton = new System.Windows.Forms.Button();
            this.dhcpGroupBox = new System.Windows.Forms.GroupBox();
            this.dhcpActiveCheckBox = new System.Windows.Forms.CheckBox();
            this.firstAddressLabel = new System.Windows.Forms.Label();
            this.firstAddressTextBox = new System.Windows.Forms.TextBox();
            this.dhcpMaskLabel = new System.Windows.Forms.Label();
            this.dhcpMaskTextBox = new System.Windows.Forms.TextBox();
            this.dhcpRouterLabel = new System.Windows.Forms.Label();
            this.dhcpRouterTextBox = new System.Windows.Forms.TextBox();
            this.dnsLabel = new System.Windows.Forms.Label();
            this.dnsTextBox = new System.Windows.Forms.TextBox();
            this.logServerLabel = new System.Windows.Forms.Label();
            this.logServerTextBox = new System.Windows.Forms.TextBox();
            this.domainNameLabel = new System.Windows.Forms.Label();
            this.domainNameTextBox = new System.Windows.Forms.TextBox();
            this.leaseTimeLabel = new System.Windows.Forms.Label();
            this.leaseTimeTextBox = new System.Windows.Forms.TextBox();
            this.offersListView = new System.Windows.Forms.ListView();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.statusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.trafficLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.enablerTimer = new System.Windows.Forms.Timer(this.components);
            this.pnGroupBox.SuspendLayout();
            this.eipGroupBox.SuspendLayout();
            this.dhcpGroupBox.SuspendLayout();
            this.statusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // adapterLabel
            // 
            this.adapterLabel.Location = new System.Drawing.Point(12, 15);
            this.adapterLabel.Name = "adapterLabel";
            this.adapterLabel.Size = new System.Drawing.Size(60, 20);
            this.adapterLabel.TabIndex = 0;
            this.adapterLabel.Text = "Adapter";
            // 
            // adapterComboBox
            // 
            this.adapterComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.adapterComboBox.Location = new System.Drawing.Point(80, 12);
            this.adapterComboBox.Name = "adapterComboBox";
            this.adapterComboBox.Size = new System.Drawing.Size(600, 24);
            this.adapterComboBox.TabIndex = 1;
            // 
            // openAdapterButton
            // 
            this.openAdapterButton.Location = new System.Drawing.Point(690, 10);
            this.openAdapterButton.Name = "openAdapterButton";
            this.openAdapterButton.Size = new System.Drawing.Size(90, 28);
            this.openAdapterButton.TabIndex = 2;
            this.openAdapterButton.Text = "Open";
            this.openAdapterButton.Click += new System.EventHandler(this.openAdapterButton_Click);
            // 
            // searchButton
            // 
            this.searchButton.Enabled = false;
            this.searchButton.Location = new System.Drawing.Point(790, 10);
            this.searchButton.Name = "searchButton";
            this.searchButton.Size = new System.Drawing.Size(98, 28);
            this.searchButton.TabIndex = 3;
            this.searchButton.Text = "Search";
            this.searchButton.Click += new System.EventHandler(this.searchButton_Click);
            // 
            // pnGroupBox
            // 
            this.pnGroupBox.Controls.Add(this.pnListView);
            this.pnGroupBox.Controls.Add(this.ipLabel);
            this.pnGroupBox.Controls.Add(this.ipTextBox);
            this.pnGroupBox.Controls.Add(this.subnetMaskLabel);
            this.pnGroupBox.Controls.Add(this.subnetMaskTextBox);
            this.pnGroupBox.Controls.Add(this.gatewayLabel);
            this.pnGroupBox.Controls.Add(this.gatewayTextBox);
            this.pnGroupBox.Controls.Add(this.stationNameLabel);
            this.pnGroupBox.Controls.Add(this.stationNameTextBox);
            this.pnGroupBox.Controls.Add(this.permanentCheckBox);
            this.pnGroupBox.Controls.Add(this.setIPButton);
            this.pnGroupBox.Controls.Add(this.setNameButton);
            this.pnGroupBox.Location = new System.Drawing.Point(12, 46);
            this.pnGroupBox.Name = "pnGroupBox";
            this.pnGroupBox.Size = new System.Drawing.Size(876, 250);
            this.pnGroupBox.TabIndex = 4;
            this.pnGroupBox.Text = "PROFINET devices";
            // 
            // pnListView
            // 
            this.pnListView.FullRowSelect = true;
            this.pnListView.HideSelection = false;
            this.pnListView.MultiSelect = false;
            this.pnListView.View = System.Windows.Forms.View.Details;
            this.pnListView.Columns.Add("MAC", 130);
            this.pnListView.Columns.Add("Name of station", 130);
            this.pnListView.Columns.Add("IP address", 95);
            this.pnListView.Columns.Add("Subnet mask", 95);
            this.pnListView.Columns.Add("Gateway", 85);
            this.pnListView.Location = new System.Drawing.Point(10, 22);
            this.pnListView.Name = "pnListView";
            this.pnListView.Size = new System.Drawing.Size(540, 218);
            this.pnListView.TabIndex = 0;
            this.pnListView.SelectedIndexChanged += new System.EventHandler(this.pnListView_SelectedIndexChanged);
            // 
            // ipLabel
            // 
            this.ipLabel.Location = new System.Drawing.Point(560, 25);
            this.ipLabel.Name = "ipLabel";
            this.ipLabel.Size = new System.Drawing.Size(110, 20);
            this.ipLabel.TabIndex = 1;
            this.ipLabel.Text = "IP address";
            // 
            // ipTextBox
            // 
            this.ipTextBox.Location = new System.Drawing.Point(675, 22);
            this.ipTextBox.Name = "ipTextBox";
            this.ipTextBox.Size = new System.Drawing.Size(190, 24);
            this.ipTextBox.TabIndex = 2;
            // 
            // subnetMaskLabel
            // 
            this.subnetMaskLabel.Location = new System.Drawing.Point(560, 57);
            this.subnetMaskLabel.Name = "subnetMaskLabel";
            this.subnetMaskLabel.Size = new System.Drawing.Size(110, 20);
            this.subnetMaskLabel.TabIndex = 3;
            this.subnetMaskLabel.Text = "Subnet mask";
            // 
            // subnetMaskTextBox
            // 
            this.subnetMaskTextBox.Location = new System.Drawing.Point(675, 54);
            this.subnetMaskTextBox.Name = "subnetMaskTextBox";
            this.subnetMaskTextBox.Size = new System.Drawing.Size(190, 24);
            this.subnetMaskTextBox.TabIndex = 4;
            // 
            // gatewayLabel
            // 
            this.gatewayLabel.Location = new System.Drawing.Point(560, 89);
            this.gatewayLabel.Name = "gatewayLabel";
            this.gatewayLabel.Size = new System.Drawing.Size(110, 20);
            this.gatewayLabel.TabIndex = 5;
            this.gatewayLabel.Text = "Gateway";
            // 
            // gatewayTextBox
            // 
            this.gatewayTextBox.Location = new System.Drawing.Point(675, 86);
            this.gatewayTextBox.Name = "gatewayTextBox";
            this.gatewayTextBox.Size = new System.Drawing.Size(190, 24);
            this.gatewayTextBox.TabIndex = 6;
            // 
            // stationNameLabel
            // 
            this.stationNameLabel.Location = new System.Drawing.Point(560, 121);
            this.stationNameLabel.Name = "stationNameLabel";
            this.stationNameLabel.Size = new System.Drawing.Size(110, 20);
            this.stationNameLabel.TabIndex = 7;
            this.stationNameLabel.Text = "Name of station";
            // 
            // stationNameTextBox
            // 
            this.stationNameTextBox.Location = new System.Drawing.Point(675, 118);
            this.stationNameTextBox.Name = "stationNameTextBox";
            this.stationNameTextBox.Size = new System.Drawing.Size(190, 24);
            this.stationNameTextBox.TabIndex = 8;
            // 
            // permanentCheckBox
            // 
            this.permanentCheckBox.Location = new System.Drawing.Point(560, 152);
            this.permanentCheckBox.Name = "permanentCheckBox";
            this.permanentCheckBox.Size = new System.Drawing.Size(300, 24);
            this.permanentCheckBox.TabIndex = 9;
            this.permanentCheckBox.Text = "Permanent (saved in the device)";
            // 
            // setIPButton
            // 
            this.setIPButton.Location = new System.Drawing.Point(560, 190);
            this.setIPButton.Name = "setIPButton";
            this.setIPButton.Size = new System.Drawing.Size(150, 30);
            this.setIPButton.TabIndex = 10;
            this.setIPButton.Text = "Set IP";
            this.setIPButton.Click += new System.EventHandler(this.setIPButton_Click);
            // 
            // setNameButton
            // 
            this.setNameButton.Location = new System.Drawing.Point(715, 190);
            this.setNameButton.Name = "setNameButton";
            this.setNameButton.Size = new System.Drawing.Size(150, 30);
            this.setNameButton.TabIndex = 11;
            this.setNameButton.Text = "Set name";
            this.setNameButton.Click += new System.EventHandler(this.setNameButton_Click);
            // 
            // eipGroupBox
            // 
            this.eipGroupBox.Controls.Add(this.eipListView);
            this.eipGroupBox.Controls.Add(this.eipAddressLabel);
            this.eipGroupBox.Controls.Add(this.eipAddressTextBox);
            this.eipGroupBox.Controls.Add(this.portLabel);
            this.eipGroupBox.Controls.Add(this.portTextBox);
            this.eipGroupBox.Controls.Add(this.dhcpOnButton);
            this.eipGroupBox.Controls.Add(this.dhcpOffButton);
            this.eipGroupBox.Location = new System.Drawing.Point(12, 302);
            this.eipGroupBox.Name = "eipGroupBox";
            this.eipGroupBox.Size = new System.Drawing.Size(430, 300);
            this.eipGroupBox.TabIndex = 5;
            this.eipGroupBox.Text = "EtherNet/IP devices";
            // 
            // eipListView
            // 
            this.eipListView.FullRowSelect = true;
            this.eipListView.HideSelection = false;
            this.eipListView.MultiSelect = false;
            this.eipListView.View = System.Windows.Forms.View.Details;
            this.eipListView.Columns.Add("MAC", 150);
            this.eipListView.Columns.Add("IP address", 150);
            this.eipListView.Location = new System.Drawing.Point(10, 22);
            this.eipListView.Name = "eipListView";
            this.eipListView.Size = new System.Drawing.Size(410, 170);
            this.eipListView.TabIndex = 0;
            this.eipListView.SelectedIndexChanged += new System.EventHandler(this.eipListView_SelectedIndexChanged);
            // 
            // eipAddressLabel
            // 
            this.eipAddressLabel.Location = new System.Drawing.Point(10, 205);
            this.eipAddressLabel.Name = "eipAddressLabel";
            this.eipAddressLabel.Size = new System.Drawing.Size(90, 20);
            this.eipAddressLabel.TabIndex = 1;
            this.eipAddressLabel.Text = "IP address";
            // 
            // eipAddressTextBox
            // 
            this.eipAddressTextBox.Location = new System.Drawing.Point(105, 202);
            this.eipAddressTextBox.Name = "eipAddressTextBox";
            this.eipAddressTextBox.Size = new System.Drawing.Size(150, 24);
            this.eipAddressTextBox.TabIndex = 2;
            // 
            // portLabel
            // 
            this.portLabel.Location = new System.Drawing.Point(265, 205);
            this.portLabel.Name = "portLabel";
            this.portLabel.Size = new System.Drawing.Size(60, 20);
            this.portLabel.TabIndex = 3;
            this.portLabel.Text = "TCP port";
            // 
            // portTextBox
            // 
            this.portTextBox.Location = new System.Drawing.Point(330, 202);
            this.portTextBox.Name = "portTextBox";
            this.portTextBox.Size = new System.Drawing.Size(90, 24);
            this.portTextBox.TabIndex = 4;
            this.portTextBox.Text = "44818";
            // 
            // dhcpOnButton
            // 
            this.dhcpOnButton.Location = new System.Drawing.Point(10, 240);
            this.dhcpOnButton.Name = "dhcpOnButton";
            this.dhcpOnButton.Size = new System.Drawing.Size(200, 30);
            this.dhcpOnButton.TabIndex = 5;
            this.dhcpOnButton.Text = "Switch DHCP on";
            this.dhcpOnButton.Click += new System.EventHandler(this.dhcpOnButton_Click);
            // 
            // dhcpOffButton
            // 
            this.dhcpOffButton.Location = new System.Drawing.Point(220, 240);
            this.dhcpOffButton.Name = "dhcpOffButton";
            this.dhcpOffButton.Size = new System.Drawing.Size(200, 30);
            this.dhcpOffButton.TabIndex = 6;
            this.dhcpOffButton.Text = "Switch DHCP off";
            this.dhcpOffButton.Click += new System.EventHandler(this.dhcpOffButton_Click);
            // 
            // dhcpGroupBox
            // 
            this.dhcpGroupBox.Controls.Add(this.dhcpActiveCheckBox);
            this.dhcpGroupBox.Controls.Add(this.firstAddressLabel);
            this.dhcpGroupBox.Controls.Add(this.firstAddressTextBox);
            this.dhcpGroupBox.Controls.Add(this.dhcpMaskLabel);
            this.dhcpGroupBox.Controls.Add(this.dhcpMaskTextBox);
            this.dhcpGroupBox.Controls.Add(this.dhcpRouterLabel);
            this.dhcpGroupBox.Controls.Add(this.dhcpRouterTextBox);
            this.dhcpGroupBox.Controls.Add(this.dnsLabel);
            this.dhcpGroupBox.Controls.Add(this.dnsTextBox);
            this.dhcpGroupBox.Controls.Add(this.logServerLabel);
            this.dhcpGroupBox.Controls.Add(this.logServerTextBox);
            this.dhcpGroupBox.Controls.Add(this.domainNameLabel);
            this.dhcpGroupBox.Controls.Add(this.domainNameTextBox);
            this.dhcpGroupBox.Controls.Add(this.leaseTimeLabel);
            this.dhcpGroupBox.Controls.Add(this.leaseTimeTextBox);
            this.dhcpGroupBox.Controls.Add(this.offersListView);
            this.dhcpGroupBox.Location = new System.Drawing.Point(452, 302);
            this.dhcpGroupBox.Name = "dhcpGroupBox";
            this.dhcpGroupBox.Size = new System.Drawing.Size(436, 300);
            this.dhcpGroupBox.TabIndex = 6;
            this.dhcpGroupBox.Text = "DHCP server";
            // 
            // dhcpActiveCheckBox
            // 
            this.dhcpActiveCheckBox.Location = new System.Drawing.Point(10, 20);
            this.dhcpActiveCheckBox.Name = "dhcpActiveCheckBox";
            this.dhcpActiveCheckBox.Size = new System.Drawing.Size(200, 24);
            this.dhcpActiveCheckBox.TabIndex = 0;
            this.dhcpActiveCheckBox.Text = "Answer DHCP requests";
            this.dhcpActiveCheckBox.CheckedChanged += new System.EventHandler(this.dhcpActiveCheckBox_CheckedChanged);
            // 
            // firstAddressLabel
            // 
            this.firstAddressLabel.Location = new System.Drawing.Point(10, 52);
            this.firstAddressLabel.Name = "firstAddressLabel";
            this.firstAddressLabel.Size = new System.Drawing.Size(95, 20);
            this.firstAddressLabel.TabIndex = 1;
            this.firstAddressLabel.Text = "First address";
            // 
            // firstAddressTextBox
            // 
            this.firstAddressTextBox.Location = new System.Drawing.Point(105, 49);
            this.firstAddressTextBox.Name = "firstAddressTextBox";
            this.firstAddressTextBox.Size = new System.Drawing.Size(108, 24);
            this.firstAddressTextBox.TabIndex = 2;
            // 
            // dhcpMaskLabel
            // 
            this.dhcpMaskLabel.Location = new System.Drawing.Point(223, 52);
            this.dhcpMaskLabel.Name = "dhcpMaskLabel";
            this.dhcpMaskLabel.Size = new System.Drawing.Size(95, 20);
            this.dhcpMaskLabel.TabIndex = 3;
            this.dhcpMaskLabel.Text = "Subnet mask";
            // 
            // dhcpMaskTextBox
            // 
            this.dhcpMaskTextBox.Location = new System.Drawing.Point(318, 49);
            this.dhcpMaskTextBox.Name = "dhcpMaskTextBox";
            this.dhcpMaskTextBox.Size = new System.Drawing.Size(108, 24);
            this.dhcpMaskTextBox.TabIndex = 4;
            this.dhcpMaskTextBox.Text = "255.255.255.0";
            // 
            // dhcpRouterLabel
            // 
            this.dhcpRouterLabel.Location = new System.Drawing.Point(10, 82);
            this.dhcpRouterLabel.Name = "dhcpRouterLabel";
            this.dhcpRouterLabel.Size = new System.Drawing.Size(95, 20);
            this.dhcpRouterLabel.TabIndex = 5;
            this.dhcpRouterLabel.Text = "Router";
            // 
            // dhcpRouterTextBox
            // 
            this.dhcpRouterTextBox.Location = new System.Drawing.Point(105, 79);
            this.dhcpRouterTextBox.Name = "dhcpRouterTextBox";
            this.dhcpRouterTextBox.Size = new System.Drawing.Size(108, 24);
            this.dhcpRouterTextBox.TabIndex = 6;
            // 
            // dnsLabel
            // 
            this.dnsLabel.Location = new System.Drawing.Point(223, 82);
            this.dnsLabel.Name = "dnsLabel";
            this.dnsLabel.Size = new System.Drawing.Size(95, 20);
            this.dnsLabel.TabIndex = 7;
            this.dnsLabel.Text = "DNS server";
            // 
            // dnsTextBox
            // 
            this.dnsTextBox.Location = new System.Drawing.Point(318, 79);
            this.dnsTextBox.Name = "dnsTextBox";
            this.dnsTextBox.Size = new System.Drawing.Size(108, 24);
            this.dnsTextBox.TabIndex = 8;
            // 
            // logServerLabel
            // 
            this.logServerLabel.Location = new System.Drawing.Point(10, 112);
            this.logServerLabel.Name = "logServerLabel";
            this.logServerLabel.Size = new System.Drawing.Size(95, 20);
            this.logServerLabel.TabIndex = 9;
            this.logServerLabel.Text = "Log server";
            // 
            // logServerTextBox
            // 
            this.logServerTextBox.Location = new System.Drawing.Point(105, 109);
            this.logServerTextBox.Name = "logServerTextBox";
            this.logServerTextBox.Size = new System.Drawing.Size(108, 24);
            this.logServerTextBox.TabIndex = 10;
            // 
            // domainNameLabel
            // 
            this.domainNameLabel.Location = new System.Drawing.Point(223, 112);
            this.domainNameLabel.Name = "domainNameLabel";
            this.domainNameLabel.Size = new System.Drawing.Size(95, 20);
            this.domainNameLabel.TabIndex = 11;
            this.domainNameLabel.Text = "Domain name";
            // 
            // domainNameTextBox
            // 
            this.domainNameTextBox.Location = new System.Drawing.Point(318, 109);
            this.domainNameTextBox.Name = "domainNameTextBox";
            this.domainNameTextBox.Size = new System.Drawing.Size(108, 24);
            this.domainNameTextBox.TabIndex = 12;
            this.domainNameTextBox.Text = "local";
            // 
            // leaseTimeLabel
            // 
            this.leaseTimeLabel.Location = new System.Drawing.Point(10, 142);
            this.leaseTimeLabel.Name = "leaseTimeLabel";
            this.leaseTimeLabel.Size = new System.Drawing.Size(95, 20);
            this.leaseTimeLabel.TabIndex = 13;
            this.leaseTimeLabel.Text = "Lease time (s)";
            // 
            // leaseTimeTextBox
            // 
            this.leaseTimeTextBox.Location = new System.Drawing.Point(105, 139);
            this.leaseTimeTextBox.Name = "leaseTimeTextBox";
            this.leaseTimeTextBox.Size = new System.Drawing.Size(108, 24);
            this.leaseTimeTextBox.TabIndex = 14;
            this.leaseTimeTextBox.Text = "86400";
            // 
            // offersListView
            // 
            this.offersListView.FullRowSelect = true;
            this.offersListView.View = System.Windows.Forms.View.Details;
            this.offersListView.Columns.Add("MAC", 140);
            this.offersListView.Columns.Add("IP address", 130);
            this.offersListView.Columns.Add("State", 120);
            this.offersListView.Location = new System.Drawing.Point(10, 172);
            this.offersListView.Name = "offersListView";
            this.offersListView.Size = new System.Drawing.Size(416, 118);
            this.offersListView.TabIndex = 15;
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.statusLabel, this.trafficLabel });
            this.statusStrip.Name = "statusStrip";
            // 
            // statusLabel
            // 
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Spring = true;
            this.statusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // trafficLabel
            // 
            this.trafficLabel.Name = "trafficLabel";
            this.trafficLabel.Text = "0 bytes/s";
            // 
            // enablerTimer
            // 
            this.enablerTimer.Interval = 500;
            this.enablerTimer.Tick += new System.EventHandler(this.enablerTimer_Tick);
            // 
            // PSC1_IP_Administrator_Form
            // 
            this.ClientSize = new System.Drawing.Size(900, 635);
            this.Controls.Add(this.adapterLabel);
            this.Controls.Add(this.adapterComboBox);
            this.Controls.Add(this.openAdapterButton);
            this.Controls.Add(this.searchButton);
            this.Controls.Add(this.pnGroupBox);
            this.Controls.Add(this.eipGroupBox);
            this.Controls.Add(this.dhcpGroupBox);
            this.Controls.Add(this.statusStrip);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "PSC1_IP_Administrator_Form";
            this.Text = "IP administrator";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PSC1_IP_Administrator_Form_FormClosing);
            this.pnGroupBox.ResumeLayout(false);
            this.pnGroupBox.PerformLayout();
            this.eipGroupBox.ResumeLayout(false);
            this.eipGroupBox.PerformLayout();
            this.dhcpGroupBox.ResumeLayout(false);
            this.dhcpGroupBox.PerformLayout();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label adapterLabel;
        private System.Windows.Forms.ComboBox adapterComboBox;
        private System.Windows.Forms.Button openAdapterButton;
        private System.Windows.Forms.Button searchButton;
        private System.Windows.Forms.GroupBox pnGroupBox;
        private System.Windows.Forms.ListView pnListView;
        private System.Windows.Forms.Label ipLabel;
        private System.Windows.Forms.TextBox ipTextBox;
        private System.Windows.Forms.Label subnetMaskLabel;
        private System.Windows.Forms.TextBox subnetMaskTextBox;
        private System.Windows.Forms.Label gatewayLabel;
        private System.Windows.Forms.TextBox gatewayTextBox;
        private System.Windows.Forms.Label stationNameLabel;
        private System.Windows.Forms.TextBox stationNameTextBox;
        private System.Windows.Forms.CheckBox permanentCheckBox;
        private System.Windows.Forms.Button setIPButton;
        private System.Windows.Forms.Button setNameButton;
        private System.Windows.Forms.GroupBox eipGroupBox;
        private System.Windows.Forms.ListView eipListView;
        private System.Windows.Forms.Label eipAddressLabel;
        private System.Windows.Forms.TextBox eipAddressTextBox;
        private System.Windows.Forms.Label portLabel;
        private System.Windows.Forms.TextBox portTextBox;
        private System.Windows.Forms.Button dhcpOnButton;
        private System.Windows.Forms.Button dhcpOffButton;
        private System.Windows.Forms.GroupBox dhcpGroupBox;
        private System.Windows.Forms.CheckBox dhcpActiveCheckBox;
        private System.Windows.Forms.Label firstAddressLabel;
        private System.Windows.Forms.TextBox firstAddressTextBox;
        private System.Windows.Forms.Label dhcpMaskLabel;
        private System.Windows.Forms.TextBox dhcpMaskTextBox;
        private System.Windows.Forms.Label dhcpRouterLabel;
        private System.Windows.Forms.TextBox dhcpRouterTextBox;
        private System.Windows.Forms.Label dnsLabel;
        private System.Windows.Forms.TextBox dnsTextBox;
        private System.Windows.Forms.Label logServerLabel;
        private System.Windows.Forms.TextBox logServerTextBox;
        private System.Windows.Forms.Label domainNameLabel;
        private System.Windows.Forms.TextBox domainNameTextBox;
        private System.Windows.Forms.Label leaseTimeLabel;
        private System.Windows.Forms.TextBox leaseTimeTextBox;
        private System.Windows.Forms.ListView offersListView;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.ToolStripStatusLabel statusLabel;
        private System.Windows.Forms.ToolStripStatusLabel trafficLabel;
        private System.Windows.Forms.Timer enablerTimer;
    }
}
