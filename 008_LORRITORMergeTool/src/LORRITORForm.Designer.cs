namespace LORRITORMergeTool
{
    partial class LORRITORForm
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
            this.loadLORRITORButton = new System.Windows.Forms.Button();
            this.loadLORRITORModules = new System.Windows.Forms.Button();
            this.allModulesTreeView = new System.Windows.Forms.TreeView();
            this.addButton = new System.Windows.Forms.Button();
            this.deleteButton = new System.Windows.Forms.Button();
            this.selectedModulesTreeView = new System.Windows.Forms.TreeView();
            this.saveESIbutton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // loadLORRITORButton
            // 
            this.loadLORRITORButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.loadLORRITORButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.loadLORRITORButton.Location = new System.Drawing.Point(36, 17);
            this.loadLORRITORButton.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.loadLORRITORButton.Name = "loadLORRITORButton";
            this.loadLORRITORButton.Size = new System.Drawing.Size(340, 32);
            this.loadLORRITORButton.TabIndex = 0;
            this.loadLORRITORButton.Text = "Load LORRITOR";
            this.loadLORRITORButton.UseVisualStyleBackColor = true;
            this.loadLORRITORButton.Click += new System.EventHandler(this.loadLORRITORButton_Click);
            // 
            // loadLORRITORModules
            // 
            this.loadLORRITORModules.Cursor = System.Windows.Forms.Cursors.Hand;
            this.loadLORRITORModules.Enabled = false;
            this.loadLORRITORModules.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.loadLORRITORModules.Location = new System.Drawing.Point(36, 57);
            this.loadLORRITORModules.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.loadLORRITORModules.Name = "loadLORRITORModules";
            this.loadLORRITORModules.Size = new System.Drawing.Size(340, 32);
            this.loadLORRITORModules.TabIndex = 1;
            this.loadLORRITORModules.Text = "Load Modules";
            this.loadLORRITORModules.UseVisualStyleBackColor = true;
            this.loadLORRITORModules.Click += new System.EventHandler(this.loadLORRITORModules_Click);
            // 
            // allModulesTreeView
            // 
            this.allModulesTreeView.BackColor = System.Drawing.SystemColors.Window;
            this.allModulesTreeView.Cursor = System.Windows.Forms.Cursors.Hand;
            this.allModulesTreeView.Font = new System.Drawing.Font("Narkisim", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.allModulesTreeView.Location = new System.Drawing.Point(12, 141);
            this.allModulesTreeView.Margin = new System.Windows.Forms.Padding(2);
            this.allModulesTreeView.Name = "allModulesTreeView";
            this.allModulesTreeView.ShowPlusMinus = false;
            this.allModulesTreeView.Size = new System.Drawing.Size(383, 378);
            this.allModulesTreeView.TabIndex = 2;
            // 
            // addButton
            // 
            this.addButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.addButton.Enabled = false;
            this.addButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.addButton.Location = new System.Drawing.Point(401, 297);
            this.addButton.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.addButton.Name = "addButton";
            this.addButton.Size = new System.Drawing.Size(75, 62);
            this.addButton.TabIndex = 3;
            this.addButton.Text = "Add";
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new System.EventHandler(this.addButton_Click);
            // 
            // deleteButton
            // 
            this.deleteButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.deleteButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.deleteButton.Location = new System.Drawing.Point(401, 298);
            this.deleteButton.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.deleteButton.Name = "deleteButton";
            this.deleteButton.Size = new System.Drawing.Size(75, 62);
            this.deleteButton.TabIndex = 4;
            this.deleteButton.Text = "Delete";
            this.deleteButton.UseVisualStyleBackColor = true;
            this.deleteButton.Visible = false;
            this.deleteButton.Click += new System.EventHandler(this.deleteButton_Click);
            // 
            // selectedModulesTreeView
            // 
            this.selectedModulesTreeView.Cursor = System.Windows.Forms.Cursors.Hand;
            this.selectedModulesTreeView.Location = new System.Drawing.Point(483, 141);
            this.selectedModulesTreeView.Margin = new System.Windows.Forms.Padding(2);
            this.selectedModulesTreeView.Name = "selectedModulesTreeView";
            this.selectedModulesTreeView.Size = new System.Drawing.Size(343, 378);
            this.selectedModulesTreeView.TabIndex = 5;
            // 
            // saveESIbutton
            // 
            this.saveESIbutton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.saveESIbutton.Enabled = false;
            this.saveESIbutton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.saveESIbutton.Location = new System.Drawing.Point(507, 17);
            this.saveESIbutton.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.saveESIbutton.Name = "saveESIbutton";
            this.saveESIbutton.Size = new System.Drawing.Size(293, 39);
            this.saveESIbutton.TabIndex = 6;
            this.saveESIbutton.Text = "Save LORRITOR";
            this.saveESIbutton.UseVisualStyleBackColor = true;
            this.saveESIbutton.Click += new System.EventHandler(this.saveESIbutton_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(137, 109);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(131, 22);
            this.label1.TabIndex = 7;
            this.label1.Text = "All loaded modules";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(601, 109);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(118, 22);
            this.label2.TabIndex = 8;
            this.label2.Text = "Chosen modules";
            // 
            // LORRITORForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 22F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.ClientSize = new System.Drawing.Size(839, 537);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.saveESIbutton);
            this.Controls.Add(this.selectedModulesTreeView);
            this.Controls.Add(this.deleteButton);
            this.Controls.Add(this.addButton);
            this.Controls.Add(this.allModulesTreeView);
            this.Controls.Add(this.loadLORRITORModules);
            this.Controls.Add(this.loadLORRITORButton);
            this.Font = new System.Drawing.Font("Arial Narrow", 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Name = "LORRITORForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "LORRITOR merge tool";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button loadLORRITORButton;
        private System.Windows.Forms.Button loadLORRITORModules;
        private System.Windows.Forms.TreeView allModulesTreeView;
        private System.Windows.Forms.Button addButton;
        private System.Windows.Forms.Button deleteButton;
        private System.Windows.Forms.TreeView selectedModulesTreeView;
        private System.Windows.Forms.Button saveESIbutton;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
    }
}
