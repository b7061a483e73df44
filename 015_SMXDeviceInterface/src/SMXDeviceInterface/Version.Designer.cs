namespace SMXDeviceInterface
{
    partial class Version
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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            this.Okbutton = new System.Windows.Forms.Button();
            this.VersiondataGridView = new System.Windows.Forms.DataGridView();
            this.ComponentdataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.VersiondataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.VersiondataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // Okbutton
            // 
            this.Okbutton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Okbutton.Location = new System.Drawing.Point(128, 222);
            this.Okbutton.Margin = new System.Windows.Forms.Padding(2);
            this.Okbutton.Name = "Okbutton";
            this.Okbutton.Size = new System.Drawing.Size(68, 25);
            this.Okbutton.TabIndex = 3;
            this.Okbutton.Text = "Ok";
            this.Okbutton.UseVisualStyleBackColor = true;
            // 
            // VersiondataGridView
            // 
            this.VersiondataGridView.AllowUserToAddRows = false;
            this.VersiondataGridView.AllowUserToDeleteRows = false;
            this.VersiondataGridView.AllowUserToResizeColumns = false;
            this.VersiondataGridView.AllowUserToResizeRows = false;
            this.VersiondataGridView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.VersiondataGridView.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.VersiondataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.VersiondataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ComponentdataGridViewTextBoxColumn,
            this.VersiondataGridViewTextBoxColumn});
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.VersiondataGridView.DefaultCellStyle = dataGridViewCellStyle2;
            this.VersiondataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.VersiondataGridView.Enabled = false;
            this.VersiondataGridView.Location = new System.Drawing.Point(11, 11);
            this.VersiondataGridView.Margin = new System.Windows.Forms.Padding(2);
            this.VersiondataGridView.Name = "VersiondataGridView";
            this.VersiondataGridView.ReadOnly = true;
            this.VersiondataGridView.RowHeadersVisible = false;
            this.VersiondataGridView.RowTemplate.Height = 20;
            this.VersiondataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.VersiondataGridView.ShowEditingIcon = false;
            this.VersiondataGridView.Size = new System.Drawing.Size(302, 201);
            this.VersiondataGridView.TabIndex = 5;
            // 
            // ComponentdataGridViewTextBoxColumn
            // 
            this.ComponentdataGridViewTextBoxColumn.HeaderText = "Component";
            this.ComponentdataGridViewTextBoxColumn.Name = "ComponentdataGridViewTextBoxColumn";
            this.ComponentdataGridViewTextBoxColumn.ReadOnly = true;
            this.ComponentdataGridViewTextBoxColumn.Width = 150;
            // 
            // VersiondataGridViewTextBoxColumn
            // 
            this.VersiondataGridViewTextBoxColumn.HeaderText = "Version";
            this.VersiondataGridViewTextBoxColumn.Name = "VersiondataGridViewTextBoxColumn";
            this.VersiondataGridViewTextBoxColumn.ReadOnly = true;
            this.VersiondataGridViewTextBoxColumn.Width = 150;
            // 
            // Version
            // 
            this.AcceptButton = this.Okbutton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(324, 254);
            this.ControlBox = false;
            this.Controls.Add(this.VersiondataGridView);
            this.Controls.Add(this.Okbutton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Version";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Version";
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Version_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.VersiondataGridView)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.Button Okbutton;
        private System.Windows.Forms.DataGridView VersiondataGridView;
        private System.Windows.Forms.DataGridViewTextBoxColumn ComponentdataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn VersiondataGridViewTextBoxColumn;
    }
}
