namespace Emulator
{
    public partial class EmulatorForm
    {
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EmulatorForm));
            this.labelInputs = new System.Windows.Forms.Label();
            this.panel = new System.Windows.Forms.Panel();
            this.vScrollBar1 = new System.Windows.Forms.VScrollBar();
            this.animationPanel = new System.Windows.Forms.Panel();
            this.activePictureBox = new System.Windows.Forms.PictureBox();
            this.serverWorker = new System.ComponentModel.BackgroundWorker();
            this.animationWorker = new System.ComponentModel.BackgroundWorker();
            this.buttonReset = new System.Windows.Forms.Button();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.flowLayoutPanel1 = new System.Windows.Forms.Panel();
            this.animFlowLayoutPanel = new System.Windows.Forms.Panel();
            this.outputsPanel = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.statusLabel = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.devicesComboBox = new System.Windows.Forms.ComboBox();
            this.animPanel = new System.Windows.Forms.Panel();
            this.flowLayoutPanel2 = new System.Windows.Forms.FlowLayoutPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.contPanel = new System.Windows.Forms.Panel();
            this.encodersPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.animationPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.activePictureBox)).BeginInit();
            this.flowLayoutPanel1.SuspendLayout();
            this.animFlowLayoutPanel.SuspendLayout();
            this.panel2.SuspendLayout();
            this.animPanel.SuspendLayout();
            this.flowLayoutPanel2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.contPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelInputs
            // 
            this.labelInputs.AutoSize = true;
            this.labelInputs.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelInputs.Location = new System.Drawing.Point(3, 3);
            this.labelInputs.Name = "labelInputs";
            this.labelInputs.Size = new System.Drawing.Size(60, 20);
            this.labelInputs.TabIndex = 3;
            this.labelInputs.Text = "Inputs";
            // 
            // panel
            // 
            this.panel.AutoScroll = true;
            this.panel.Location = new System.Drawing.Point(3, 36);
            this.panel.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.panel.Name = "panel";
            this.panel.Size = new System.Drawing.Size(700, 98);
            this.panel.TabIndex = 11;
            // 
            // vScrollBar1
            // 
            this.vScrollBar1.Dock = System.Windows.Forms.DockStyle.Right;
            this.vScrollBar1.LargeChange = 30;
            this.vScrollBar1.Location = new System.Drawing.Point(278, 0);
            this.vScrollBar1.Name = "vScrollBar1";
            this.vScrollBar1.Size = new System.Drawing.Size(21, 319);
            this.vScrollBar1.TabIndex = 7;
            // 
            // animationPanel
            // 
            this.animationPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.animationPanel.Controls.Add(this.activePictureBox);
            this.animationPanel.Location = new System.Drawing.Point(12, 5);
            this.animationPanel.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.animationPanel.Name = "animationPanel";
            this.animationPanel.Size = new System.Drawing.Size(301, 406);
            this.animationPanel.TabIndex = 12;
            // 
            // activePictureBox
            // 
            this.activePictureBox.BackColor = System.Drawing.Color.Transparent;
            this.activePictureBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.activePictureBox.Image = ((System.Drawing.Image)(resources.GetObject("activePictureBox.Image")));
            this.activePictureBox.Location = new System.Drawing.Point(0, 0);
            this.activePictureBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.activePictureBox.Name = "activePictureBox";
            this.activePictureBox.Size = this.animationPanel.Size;
            this.activePictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.activePictureBox.TabIndex = 0;
            this.activePictureBox.TabStop = false;
            // 
            // buttonReset
            // 
            this.buttonReset.Location = new System.Drawing.Point(7, 13);
            this.buttonReset.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.buttonReset.Name = "buttonReset";
            this.buttonReset.Size = new System.Drawing.Size(145, 23);
            this.buttonReset.TabIndex = 18;
            this.buttonReset.Text = "Function reset";
            this.buttonReset.UseVisualStyleBackColor = true;
            this.buttonReset.Click += new System.EventHandler(this.ResetFunction);
            // 
            // splitter1
            // 
            this.splitter1.Location = new System.Drawing.Point(0, 0);
            this.splitter1.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(3, 657);
            this.splitter1.TabIndex = 29;
            this.splitter1.TabStop = false;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.AllowDrop = true;
            this.flowLayoutPanel1.AutoSize = true;
            this.flowLayoutPanel1.Controls.Add(this.animFlowLayoutPanel);
            this.flowLayoutPanel1.Controls.Add(this.flowLayoutPanel2);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(3, 0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.flowLayoutPanel1.Size = new System.Drawing.Size(1003, 657);
            this.flowLayoutPanel1.TabIndex = 31;
            // 
            // animFlowLayoutPanel
            // 
            this.animFlowLayoutPanel.Controls.Add(this.outputsPanel);
            this.animFlowLayoutPanel.Controls.Add(this.panel2);
            this.animFlowLayoutPanel.Controls.Add(this.devicesComboBox);
            this.animFlowLayoutPanel.Controls.Add(this.animPanel);
            this.animFlowLayoutPanel.Location = new System.Drawing.Point(3, 3);
            this.animFlowLayoutPanel.Name = "animFlowLayoutPanel";
            this.animFlowLayoutPanel.Size = new System.Drawing.Size(340, 800);
            this.animFlowLayoutPanel.TabIndex = 3;
            // 
            // outputsPanel
            // 
            this.outputsPanel.AutoScroll = true;
            this.outputsPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.outputsPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.outputsPanel.Location = new System.Drawing.Point(0, 536);
            this.outputsPanel.Margin = new System.Windows.Forms.Padding(1);
            this.outputsPanel.Name = "outputsPanel";
            this.outputsPanel.Size = new System.Drawing.Size(340, 88);
            this.outputsPanel.TabIndex = 12;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.statusLabel);
            this.panel2.Controls.Add(this.label3);
            this.panel2.Controls.Add(this.label5);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(0, 474);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(340, 62);
            this.panel2.TabIndex = 4;
            // 
            // statusLabel
            // 
            this.statusLabel.AutoSize = true;
            this.statusLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.statusLabel.Location = new System.Drawing.Point(148, 9);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(19, 20);
            this.statusLabel.TabIndex = 7;
            this.statusLabel.Text = "0";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.label3.Location = new System.Drawing.Point(3, 9);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(129, 20);
            this.label3.TabIndex = 6;
            this.label3.Text = "Device State: ";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.label5.Location = new System.Drawing.Point(3, 34);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(75, 20);
            this.label5.TabIndex = 3;
            this.label5.Text = "Outputs";
            // 
            // devicesComboBox
            // 
            this.devicesComboBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.devicesComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.devicesComboBox.FormattingEnabled = true;
            this.devicesComboBox.Location = new System.Drawing.Point(0, 450);
            this.devicesComboBox.Name = "devicesComboBox";
            this.devicesComboBox.Size = new System.Drawing.Size(340, 24);
            this.devicesComboBox.TabIndex = 1;
            // 
            // animPanel
            // 
            this.animPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.animPanel.Controls.Add(this.animationPanel);
            this.animPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.animPanel.Location = new System.Drawing.Point(0, 0);
            this.animPanel.Name = "animPanel";
            this.animPanel.Size = new System.Drawing.Size(340, 450);
            this.animPanel.TabIndex = 0;
            // 
            // flowLayoutPanel2
            // 
            this.flowLayoutPanel2.Controls.Add(this.panel1);
            this.flowLayoutPanel2.Controls.Add(this.panel);
            this.flowLayoutPanel2.Controls.Add(this.contPanel);
            this.flowLayoutPanel2.Location = new System.Drawing.Point(349, 3);
            this.flowLayoutPanel2.Name = "flowLayoutPanel2";
            this.flowLayoutPanel2.Size = new System.Drawing.Size(800, 1000);
            this.flowLayoutPanel2.TabIndex = 2;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.labelInputs);
            this.panel1.Location = new System.Drawing.Point(3, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(639, 28);
            this.panel1.TabIndex = 0;
            // 
            // contPanel
            // 
            this.contPanel.Controls.Add(this.encodersPanel);
            this.contPanel.Controls.Add(this.buttonReset);
            this.contPanel.Location = new System.Drawing.Point(3, 139);
            this.contPanel.Name = "contPanel";
            this.contPanel.Size = new System.Drawing.Size(770, 602);
            this.contPanel.TabIndex = 1;
            // 
            // encodersPanel
            // 
            this.encodersPanel.Location = new System.Drawing.Point(7, 41);
            this.encodersPanel.Name = "encodersPanel";
            this.encodersPanel.Size = new System.Drawing.Size(780, 600);
            this.encodersPanel.TabIndex = 19;
            // 
            // EmulatorForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(1006, 657);
            this.Controls.Add(this.flowLayoutPanel1);
            this.Controls.Add(this.splitter1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.Name = "EmulatorForm";
            this.Text = "SMX Emulator";
            this.TopMost = true;
            this.Closing += new System.ComponentModel.CancelEventHandler(this.Form_Closing);
            this.animationPanel.ResumeLayout(false);
            this.animationPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.activePictureBox)).EndInit();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.animFlowLayoutPanel.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.animPanel.ResumeLayout(false);
            this.flowLayoutPanel2.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.contPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
