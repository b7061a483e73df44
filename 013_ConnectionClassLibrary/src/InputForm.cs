using System.Drawing;
using System.Windows.Forms;

namespace ConnectionClassLibrary
{
    /// <summary>
    /// A one-line input dialog: the caller sets Titlelabel.Text and reads InputtextBox.Text when
    /// DialogResult is OK.
    /// </summary>
    public class InputForm : Form
    {
        public Label Titlelabel;
        public TextBox InputtextBox;
        private Button OKbutton;
        private Button Cancelbutton;

        public InputForm()
        {
            this.Titlelabel = new Label();
            this.InputtextBox = new TextBox();
            this.OKbutton = new Button();
            this.Cancelbutton = new Button();
            this.SuspendLayout();
            this.Titlelabel.Location = new Point(12, 12);
            this.Titlelabel.Size = new Size(296, 20);
            this.InputtextBox.Location = new Point(12, 36);
            this.InputtextBox.Size = new Size(296, 20);
            this.OKbutton.Location = new Point(152, 68);
            this.OKbutton.Size = new Size(75, 24);
            this.OKbutton.Text = "OK";
            // Setting DialogResult on a button makes a click close the modal dialog with that
            // result, so no Click handler is needed.
            this.OKbutton.DialogResult = DialogResult.OK;
            // Cancel's right edge, 233 + 75 = 308, lines up with the text box's, 12 + 296, leaving
            // a 12-pixel margin in the 320-wide client area.
            this.Cancelbutton.Location = new Point(233, 68);
            this.Cancelbutton.Size = new Size(75, 24);
            this.Cancelbutton.Text = "Cancel";
            this.Cancelbutton.DialogResult = DialogResult.Cancel;
            // Enter presses OK and Esc presses Cancel.
            this.AcceptButton = this.OKbutton;
            this.CancelButton = this.Cancelbutton;
            this.ClientSize = new Size(320, 104);
            this.Controls.AddRange(new Control[] { this.Titlelabel, this.InputtextBox, this.OKbutton, this.Cancelbutton });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Input";
            this.ResumeLayout(false);
        }
    }
}
