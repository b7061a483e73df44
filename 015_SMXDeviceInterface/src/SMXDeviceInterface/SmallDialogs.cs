using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace SMXDeviceInterface
{
    /// <summary>
    /// A modal prompt with one text box (PasstextBox) and OK / Cancel.
    /// </summary>
    public class TextPromptForm : Form
    {
        public TextBox PasstextBox = new TextBox();
        protected Label Promptlabel = new Label();

        public TextPromptForm(string title, string prompt, int languageID, bool masked)
        {
            Text = FastTranslate.Translate(title, languageID);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ClientSize = new Size(320, 110);
            Promptlabel.Text = FastTranslate.Translate(prompt, languageID);
            Promptlabel.SetBounds(12, 12, 296, 20);
            PasstextBox.SetBounds(12, 36, 296, 22);
            PasstextBox.UseSystemPasswordChar = masked;
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = FastTranslate.Translate("Cancel", languageID), DialogResult = DialogResult.Cancel };
            ok.SetBounds(152, 72, 75, 26);
            cancel.SetBounds(233, 72, 75, 26);
            Controls.AddRange(new Control[] { Promptlabel, PasstextBox, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }
    }

    /// <summary>Asks for the password of a project, or of the value lock.</summary>
    public class PasswordForm : TextPromptForm
    {
        public PasswordForm(int languageID) : base("Password", "Password:", languageID, true) { }
    }

    /// <summary>Asks for the name of a profile to generate.</summary>
    public class ProfilenNameForm : TextPromptForm
    {
        public ProfilenNameForm(int languageID) : base("Profile Name", "Profile name:", languageID, false) { }
    }

    /// <summary>Asks for the serial number of the device to connect to.</summary>
    public class SCXSerialDialogForm : TextPromptForm
    {
        public SCXSerialDialogForm(int languageID) : base("Serial Number", "Serial number of the device:", languageID, false) { }
    }

    /// <summary>Edits one SMF cell (a byte) bit by bit.</summary>
    public class ByteEditorForm : Form
    {
        private readonly CheckBox[] bits = new CheckBox[8];

        public byte Value
        {
            get
            {
                byte v = 0;
                for (int i = 0; i < 8; i++)
                    if (bits[i].Checked) v |= (byte)(1 << i);
                return v;
            }
        }

        public ByteEditorForm(byte value, int languageID)
        {
            Text = FastTranslate.Translate("Edit Value", languageID);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ClientSize = new Size(300, 110);
            for (int i = 0; i < 8; i++)
            {
                bits[i] = new CheckBox { Text = "Bit " + i, Checked = (value & (1 << i)) != 0, AutoSize = true };
                bits[i].Location = new Point(12 + (i % 4) * 70, 12 + (i / 4) * 26);
                Controls.Add(bits[i]);
            }
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(132, 74) };
            Button cancel = new Button { Text = FastTranslate.Translate("Cancel", languageID), DialogResult = DialogResult.Cancel, Location = new Point(213, 74) };
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }
    }

    /// <summary>
    /// A form with numeric inputs and OK / Cancel; OK is accepted only when every input is a number.
    /// </summary>
    public class CalculatorForm : Form
    {
        private readonly TextBox[] inputs;

        protected CalculatorForm(string title, string[] prompts, double[] values)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            inputs = new TextBox[prompts.Length];
            for (int i = 0; i < prompts.Length; i++)
            {
                Controls.Add(new Label { Text = prompts[i], Location = new Point(12, 15 + i * 30), Size = new Size(200, 20) });
                inputs[i] = new TextBox { Text = values[i].ToString(CultureInfo.CurrentCulture), Location = new Point(216, 12 + i * 30), Size = new Size(100, 22) };
                Controls.Add(inputs[i]);
            }
            Button ok = new Button { Text = "OK", Location = new Point(160, 20 + prompts.Length * 30) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(241, 20 + prompts.Length * 30) };
            ok.Click += (s, e) =>
            {
                double[] v = new double[inputs.Length];
                for (int i = 0; i < inputs.Length; i++)
                    if (!double.TryParse(inputs[i].Text, NumberStyles.Float, CultureInfo.CurrentCulture, out v[i])) return;
                if (Calculate(v)) DialogResult = DialogResult.OK;
            };
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new Size(328, 60 + prompts.Length * 30);
        }

        /// <summary>Computes the result from the inputs; false keeps the form open.</summary>
        protected virtual bool Calculate(double[] values) { return true; }
    }

    /// <summary>
    /// Resolution of an encoder: increments per revolution (pulses times the evaluation) divided
    /// by the distance one revolution moves, in the axis unit.
    /// </summary>
    public class ResolutionCalculator : CalculatorForm
    {
        public double solution;

        public ResolutionCalculator(int einheit)
            : base("Resolution", new[] { "Pulses per revolution", "Evaluation (1, 2, 4)", einheit == 0 ? "Distance per revolution [mm]" : "Angle per revolution [deg]" }, new double[] { 1024, 4, einheit == 0 ? 1 : 360 })
        {
        }

        protected override bool Calculate(double[] v)
        {
            if (v[2] == 0) return false;
            solution = v[0] * v[1] / v[2];
            return true;
        }
    }

    /// <summary>
    /// Offset of an encoder: the position the axis should show at the reference point minus the
    /// position it shows there now.
    /// </summary>
    public class OffsetCalculator : CalculatorForm
    {
        public double Offset;

        public OffsetCalculator(smx_cfg.SMXConfigPeripherie_TYP peripherie, int axisID, int functionID)
            : base("Offset", new[] { "Actual position", "Position wanted" }, new double[] { 0, 0 })
        {
        }

        protected override bool Calculate(double[] v)
        {
            Offset = v[1] - v[0];
            return true;
        }
    }
}
