/*
 * Dialog whose OK button stores the combo box's SelectedIndex in SelectedOutput and closes; -1
 * means no pick, 0 means "None".
 */
using System;
using System.Windows.Forms;

namespace Scope
{
    public partial class SelectOutputForm : Form
    {
        public int SelectedOutput;
        public SelectOutputForm()
        {
            InitializeComponent();
        }

        private void ComfirmButton_Click(object sender, EventArgs e)
        {
            SelectedOutput = OutputCombo.SelectedIndex;
            Close();
        }
    }
}
