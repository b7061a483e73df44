namespace SafePLC.MVVM.View.DeviceInterface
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScopeForm));
            this.scopePanel = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // scopePanel
            // 
            this.scopePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.scopePanel.Location = new System.Drawing.Point(0, 0);
            this.scopePanel.Name = "scopePanel";
            this.scopePanel.Size = new System.Drawing.Size(1012, 484);
            this.scopePanel.TabIndex = 0;
            // 
            // ScopeForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1012, 484);
            this.Controls.Add(this.scopePanel);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "ScopeForm";
            this.Text = "ScopeForm";
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel scopePanel;
    }
}
