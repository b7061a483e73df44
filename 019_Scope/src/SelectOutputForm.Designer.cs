namespace Scope
{
    partial class SelectOutputForm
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
            this.OutputCombo = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.ComfirmButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // OutputCombo
            this.OutputCombo.FormattingEnabled = true;
            this.OutputCombo.Items.AddRange(new object[] {
            "None",
            "AD0.0_P",
            "AD0.0_M",
            "AD0.1_P",
            "AD0.1_M",
            "AK0.1",
            "AK0.2",
            "A0.1",
            "A0.2"});
            this.OutputCombo.Location = new System.Drawing.Point(61, 131);
            this.OutputCombo.Name = "OutputCombo";
            this.OutputCombo.Size = new System.Drawing.Size(121, 21);
            this.OutputCombo.TabIndex = 0;
            // label1
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(12, 21);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(216, 48);
            this.label1.TabIndex = 1;
            this.label1.Text = "Please select one output\r\nfor export ";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // ComfirmButton
            this.ComfirmButton.Location = new System.Drawing.Point(82, 195);
            this.ComfirmButton.Name = "ComfirmButton";
            this.ComfirmButton.Size = new System.Drawing.Size(75, 23);
            this.ComfirmButton.TabIndex = 2;
            this.ComfirmButton.Text = "OK";
            this.ComfirmButton.UseVisualStyleBackColor = true;
            this.ComfirmButton.Click += new System.EventHandler(this.ComfirmButton_Click);
            // SelectOutputForm
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(242, 230);
            this.Controls.Add(this.ComfirmButton);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.OutputCombo);
            this.Name = "SelectOutputForm";
            this.Text = "SelectOutputForm";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ComboBox OutputCombo;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button ComfirmButton;
    }
}
