namespace SafePLC2_Tester
{
    partial class MainForm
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
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.button1 = new System.Windows.Forms.Button();
            this.Initbutton = new System.Windows.Forms.Button();
            this.CTbutton = new System.Windows.Forms.Button();
            this.SafePLCbutton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.SampletextBox = new System.Windows.Forms.TextBox();
            this.FilesdataGridView = new System.Windows.Forms.DataGridView();
            this.Filename = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Result = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.TestcontextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.CreateTemplatetoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.CompiletoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.FilesdataGridView)).BeginInit();
            this.TestcontextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button1.Location = new System.Drawing.Point(524, 421);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(167, 29);
            this.button1.TabIndex = 7;
            this.button1.Text = "Close";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // Initbutton
            // 
            this.Initbutton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.Initbutton.Location = new System.Drawing.Point(351, 421);
            this.Initbutton.Name = "Initbutton";
            this.Initbutton.Size = new System.Drawing.Size(167, 29);
            this.Initbutton.TabIndex = 8;
            this.Initbutton.Text = "Compile/Compare";
            this.Initbutton.UseVisualStyleBackColor = true;
            this.Initbutton.Click += new System.EventHandler(this.Initbutton_Click);
            // 
            // CTbutton
            // 
            this.CTbutton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.CTbutton.Location = new System.Drawing.Point(178, 421);
            this.CTbutton.Name = "CTbutton";
            this.CTbutton.Size = new System.Drawing.Size(167, 29);
            this.CTbutton.TabIndex = 9;
            this.CTbutton.Text = "Create Template";
            this.CTbutton.UseVisualStyleBackColor = true;
            this.CTbutton.Click += new System.EventHandler(this.CTbutton_Click);
            // 
            // SafePLCbutton
            // 
            this.SafePLCbutton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.SafePLCbutton.Location = new System.Drawing.Point(599, 9);
            this.SafePLCbutton.Name = "SafePLCbutton";
            this.SafePLCbutton.Size = new System.Drawing.Size(34, 23);
            this.SafePLCbutton.TabIndex = 0;
            this.SafePLCbutton.Text = "...";
            this.SafePLCbutton.UseVisualStyleBackColor = true;
            this.SafePLCbutton.Click += new System.EventHandler(this.SafePLCbutton_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(52, 17);
            this.label1.TabIndex = 1;
            this.label1.Text = "Project";
            // 
            // SampletextBox
            // 
            this.SampletextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.SampletextBox.Location = new System.Drawing.Point(114, 9);
            this.SampletextBox.Name = "SampletextBox";
            this.SampletextBox.Size = new System.Drawing.Size(479, 22);
            this.SampletextBox.TabIndex = 2;
            // 
            // FilesdataGridView
            // 
            this.FilesdataGridView.AllowUserToAddRows = false;
            this.FilesdataGridView.AllowUserToDeleteRows = false;
            this.FilesdataGridView.AllowUserToResizeColumns = false;
            this.FilesdataGridView.AllowUserToResizeRows = false;
            this.FilesdataGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.FilesdataGridView.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.FilesdataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.FilesdataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Filename,
            this.Result});
            this.FilesdataGridView.ContextMenuStrip = this.TestcontextMenuStrip;
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle4.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle4.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle4.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle4.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle4.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle4.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.FilesdataGridView.DefaultCellStyle = dataGridViewCellStyle4;
            this.FilesdataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.FilesdataGridView.Location = new System.Drawing.Point(15, 38);
            this.FilesdataGridView.Name = "FilesdataGridView";
            this.FilesdataGridView.ReadOnly = true;
            dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle5.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle5.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle5.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle5.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle5.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle5.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.FilesdataGridView.RowHeadersDefaultCellStyle = dataGridViewCellStyle5;
            this.FilesdataGridView.RowHeadersVisible = false;
            this.FilesdataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.FilesdataGridView.RowTemplate.Height = 24;
            this.FilesdataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.FilesdataGridView.Size = new System.Drawing.Size(675, 367);
            this.FilesdataGridView.TabIndex = 10;
            this.FilesdataGridView.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.FilesdataGridView_CellDoubleClick);
            // 
            // Filename
            // 
            this.Filename.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.Filename.HeaderText = "File";
            this.Filename.Name = "Filename";
            this.Filename.ReadOnly = true;
            this.Filename.Width = 55;
            // 
            // Result
            // 
            this.Result.HeaderText = "Result";
            this.Result.Name = "Result";
            this.Result.ReadOnly = true;
            // 
            // TestcontextMenuStrip
            // 
            this.TestcontextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.CreateTemplatetoolStripMenuItem,
            this.CompiletoolStripMenuItem});
            this.TestcontextMenuStrip.Name = "TestcontextMenuStrip";
            this.TestcontextMenuStrip.Size = new System.Drawing.Size(202, 52);
            // 
            // CreateTemplatetoolStripMenuItem
            // 
            this.CreateTemplatetoolStripMenuItem.Name = "CreateTemplatetoolStripMenuItem";
            this.CreateTemplatetoolStripMenuItem.Size = new System.Drawing.Size(201, 24);
            this.CreateTemplatetoolStripMenuItem.Text = "Create Template";
            this.CreateTemplatetoolStripMenuItem.Click += new System.EventHandler(this.CreateTemplatetoolStripMenuItem_Click);
            // 
            // CompiletoolStripMenuItem
            // 
            this.CompiletoolStripMenuItem.Name = "CompiletoolStripMenuItem";
            this.CompiletoolStripMenuItem.Size = new System.Drawing.Size(201, 24);
            this.CompiletoolStripMenuItem.Text = "Compile/Compare";
            this.CompiletoolStripMenuItem.Click += new System.EventHandler(this.CompiletoolStripMenuItem_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(702, 460);
            this.Controls.Add(this.FilesdataGridView);
            this.Controls.Add(this.CTbutton);
            this.Controls.Add(this.Initbutton);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.SampletextBox);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.SafePLCbutton);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SafePLC 2 Tester";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.FilesdataGridView)).EndInit();
            this.TestcontextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button Initbutton;
        private System.Windows.Forms.Button CTbutton;
        private System.Windows.Forms.Button SafePLCbutton;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox SampletextBox;
        private System.Windows.Forms.DataGridView FilesdataGridView;
        private System.Windows.Forms.ContextMenuStrip TestcontextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem CreateTemplatetoolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem CompiletoolStripMenuItem;
        private System.Windows.Forms.DataGridViewTextBoxColumn Filename;
        private System.Windows.Forms.DataGridViewTextBoxColumn Result;
    }
}
