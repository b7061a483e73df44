namespace Scope
{
    partial class ScopeForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScopeForm));
            this.MaintableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.Toolspanel = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.Connectbutton = new System.Windows.Forms.Button();
            this.ButtonimageList = new System.Windows.Forms.ImageList(this.components);
            this.Settingsbutton = new System.Windows.Forms.Button();
            this.MaintableLayoutPanel.SuspendLayout();
            this.Toolspanel.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // MaintableLayoutPanel
            this.MaintableLayoutPanel.ColumnCount = 1;
            this.MaintableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.MaintableLayoutPanel.Controls.Add(this.Toolspanel, 0, 0);
            this.MaintableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MaintableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.MaintableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.MaintableLayoutPanel.Name = "MaintableLayoutPanel";
            this.MaintableLayoutPanel.RowCount = 2;
            this.MaintableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 5.271084F));
            this.MaintableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 94.72891F));
            this.MaintableLayoutPanel.Size = new System.Drawing.Size(1138, 651);
            this.MaintableLayoutPanel.TabIndex = 5;
            // Toolspanel
            this.Toolspanel.Controls.Add(this.panel1);
            this.Toolspanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Toolspanel.Location = new System.Drawing.Point(2, 2);
            this.Toolspanel.Margin = new System.Windows.Forms.Padding(2);
            this.Toolspanel.Name = "Toolspanel";
            this.Toolspanel.Size = new System.Drawing.Size(1137, 30);
            this.Toolspanel.TabIndex = 0;
            // panel1
            this.panel1.Controls.Add(this.Connectbutton);
            this.panel1.Controls.Add(this.Settingsbutton);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Margin = new System.Windows.Forms.Padding(2);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1137, 30);
            this.panel1.TabIndex = 1;
            // Connectbutton
            this.Connectbutton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.Connectbutton.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.Connectbutton.ImageKey = "Connect";
            this.Connectbutton.ImageList = this.ButtonimageList;
            this.Connectbutton.Location = new System.Drawing.Point(88, 1);
            this.Connectbutton.Margin = new System.Windows.Forms.Padding(2);
            this.Connectbutton.Name = "Connectbutton";
            this.Connectbutton.Size = new System.Drawing.Size(101, 27);
            this.Connectbutton.TabIndex = 4;
            this.Connectbutton.Text = "Connect";
            this.Connectbutton.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.Connectbutton.UseVisualStyleBackColor = true;
            this.Connectbutton.Click += new System.EventHandler(this.Connectbutton_Click);
            // ButtonimageList
            this.ButtonimageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ButtonimageList.ImageStream")));
            this.ButtonimageList.TransparentColor = System.Drawing.Color.Transparent;
            this.ButtonimageList.Images.SetKeyName(0, "Connect");
            this.ButtonimageList.Images.SetKeyName(1, "Disconnect");
            this.ButtonimageList.Images.SetKeyName(2, "Setting");
            this.ButtonimageList.Images.SetKeyName(3, "Data");
            // Settingsbutton
            this.Settingsbutton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.Settingsbutton.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.Settingsbutton.ImageKey = "Setting";
            this.Settingsbutton.ImageList = this.ButtonimageList;
            this.Settingsbutton.Location = new System.Drawing.Point(2, 1);
            this.Settingsbutton.Margin = new System.Windows.Forms.Padding(2);
            this.Settingsbutton.Name = "Settingsbutton";
            this.Settingsbutton.Size = new System.Drawing.Size(81, 27);
            this.Settingsbutton.TabIndex = 3;
            this.Settingsbutton.Text = "Settings";
            this.Settingsbutton.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.Settingsbutton.UseVisualStyleBackColor = true;
            this.Settingsbutton.Click += new System.EventHandler(this.Settingsbutton_Click);
            // ScopeForm
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1138, 651);
            this.Controls.Add(this.MaintableLayoutPanel);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "ScopeForm";
            this.Text = "ScopeForm";
            this.MaintableLayoutPanel.ResumeLayout(false);
            this.Toolspanel.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        public System.Windows.Forms.TableLayoutPanel MaintableLayoutPanel;
        public System.Windows.Forms.Panel Toolspanel;
        private System.Windows.Forms.ImageList ButtonimageList;
        public System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button Connectbutton;
        private System.Windows.Forms.Button Settingsbutton;
        private ScopeControl ScopeControl;
    }
}
