using System;
using System.Drawing;
using System.Windows.Forms;

namespace ConnectionClassLibrary
{
    /// <summary>
    /// The "please wait" window shown while the program tables are read from the device. Its
    /// handle is created by ConnectClass on the constructing thread; Show and Hide called from a
    /// worker thread are carried over to that thread.
    /// </summary>
    public class MessageForm : Form
    {
        private Label Messagelabel;

        public MessageForm()
        {
            this.Messagelabel = new Label();
            this.SuspendLayout();
            this.Messagelabel.Dock = DockStyle.Fill;
            this.Messagelabel.TextAlign = ContentAlignment.MiddleCenter;
            this.Messagelabel.Text = "Reading data from the device, please wait ...";
            this.ClientSize = new Size(320, 80);
            this.Controls.Add(this.Messagelabel);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.ControlBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.Text = "Please wait";
            this.ResumeLayout(false);
        }

        public new void Show()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(this.Show));
                return;
            }
            base.Show();
            this.Refresh();
        }

        public new void Hide()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(this.Hide));
                return;
            }
            base.Hide();
        }
    }
}
