using System;
using System.Drawing;
using System.IO.Ports;
using System.Net;
using System.Windows.Forms;
using AlneZo;

namespace ConnectionClassLibrary
{
    /// <summary>
    /// Connection setup dialog opened by ConnectClass.ShowSetting: the medium (serial, TCP, RPC
    /// or the emulator), the COM port, IP address and port, RPC DLL and RPC IP address, and the
    /// command timeout. OK writes the values into the ConnectClass, which saves them on Dispose.
    /// </summary>
    public class SetupForm : Form
    {
        /// <summary>
        /// Every setting is written straight into this ConnectClass on OK. Cancel writes nothing,
        /// but the state changes made on load and on close still apply.
        /// </summary>
        private readonly ConnectClass _connect;
        private RadioButton Serialradio, TCPradio, RPCradio, Emulatorradio;
        private ComboBox ComPortcomboBox;
        private TextBox IPtextBox, PorttextBox, RPCDlltextBox, RPCIPtextBox, TimeouttextBox;
        private Button Browsebutton, OKbutton, Cancelbutton;
        private Label ComPortlabel, IPlabel, Portlabel, RPCDlllabel, RPCIPlabel, Timeoutlabel;
        private GroupBox Mediagroupbox;

        public int LanguageID { get; set; }

        private string DeviceId
        {
            get { return _connect.DeviceId; }
        }

        public SetupForm(ConnectClass connect)
        {
            _connect = connect;
            InitializeComponent();
        }

        /// <summary>
        /// Labels and inputs are placed by a shared row index, 28 pixels apart, so the i-th label
        /// belongs to the i-th input. The Browse button sits at y 149 beside the fourth row (66 + 3
        /// × 28 = 150). The DLL box is narrowed to 224 so it ends at 352, just before the button at
        /// 356.
        /// </summary>
        private void InitializeComponent()
        {
            this.Mediagroupbox = new GroupBox();
            this.Serialradio = new RadioButton();
            this.TCPradio = new RadioButton();
            this.RPCradio = new RadioButton();
            this.Emulatorradio = new RadioButton();
            this.ComPortlabel = new Label();
            this.ComPortcomboBox = new ComboBox();
            this.IPlabel = new Label();
            this.IPtextBox = new TextBox();
            this.Portlabel = new Label();
            this.PorttextBox = new TextBox();
            this.RPCDlllabel = new Label();
            this.RPCDlltextBox = new TextBox();
            this.Browsebutton = new Button();
            this.RPCIPlabel = new Label();
            this.RPCIPtextBox = new TextBox();
            this.Timeoutlabel = new Label();
            this.TimeouttextBox = new TextBox();
            this.OKbutton = new Button();
            this.Cancelbutton = new Button();
            this.SuspendLayout();

            this.Mediagroupbox.Location = new Point(12, 8);
            this.Mediagroupbox.Size = new Size(376, 48);
            this.Mediagroupbox.Text = "Connection";
            this.Serialradio.Text = "Serial";
            this.TCPradio.Text = "TCP/IP";
            this.RPCradio.Text = "RPC";
            this.Emulatorradio.Text = "Emulator";
            RadioButton[] radios = { this.Serialradio, this.TCPradio, this.RPCradio, this.Emulatorradio };
            for (int i = 0; i < radios.Length; i++)
            {
                radios[i].Location = new Point(10 + i * 90, 18);
                radios[i].Size = new Size(86, 22);
                radios[i].CheckedChanged += new EventHandler(this.Media_CheckedChanged);
                this.Mediagroupbox.Controls.Add(radios[i]);
            }

            Label[] labels = { this.ComPortlabel, this.IPlabel, this.Portlabel, this.RPCDlllabel, this.RPCIPlabel, this.Timeoutlabel };
            string[] texts = { "COM Port:", "IP Address:", "Port:", "RPC DLL:", "RPC IP Address:", "Timeout (ms):" };
            for (int i = 0; i < labels.Length; i++)
            {
                labels[i].Location = new Point(12, 68 + i * 28);
                labels[i].Size = new Size(110, 20);
                labels[i].Text = texts[i];
            }
            Control[] inputs = { this.ComPortcomboBox, this.IPtextBox, this.PorttextBox, this.RPCDlltextBox, this.RPCIPtextBox, this.TimeouttextBox };
            for (int i = 0; i < inputs.Length; i++)
            {
                inputs[i].Location = new Point(128, 66 + i * 28);
                inputs[i].Size = new Size(260, 20);
            }
            this.ComPortcomboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.RPCDlltextBox.Size = new Size(224, 20);
            this.Browsebutton.Location = new Point(356, 149);
            this.Browsebutton.Size = new Size(32, 22);
            this.Browsebutton.Text = "...";
            this.Browsebutton.Click += new EventHandler(this.Browsebutton_Click);

            this.OKbutton.Location = new Point(232, 236);
            this.OKbutton.Size = new Size(75, 24);
            this.OKbutton.Text = "OK";
            this.OKbutton.Click += new EventHandler(this.OKbutton_Click);
            this.Cancelbutton.Location = new Point(313, 236);
            this.Cancelbutton.Size = new Size(75, 24);
            this.Cancelbutton.Text = "Cancel";
            this.Cancelbutton.DialogResult = DialogResult.Cancel;

            this.AcceptButton = this.OKbutton;
            this.CancelButton = this.Cancelbutton;
            this.ClientSize = new Size(400, 272);
            this.Controls.Add(this.Mediagroupbox);
            this.Controls.AddRange(labels);
            this.Controls.AddRange(inputs);
            this.Controls.AddRange(new Control[] { this.Browsebutton, this.OKbutton, this.Cancelbutton });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Settings";
            this.Load += new EventHandler(this.SetupForm_Load);
            this.FormClosed += new FormClosedEventHandler(this.SetupForm_FormClosed);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Fills the dialog from the ConnectClass. Media None is shown as Serial, so one medium is
        /// always chosen. While the dialog is open the link is in the Configure state.
        /// </summary>
        private void SetupForm_Load(object sender, EventArgs e)
        {
            // Only direct children of the form are translated here, so the radio buttons inside
            // Mediagroupbox keep their text.
            foreach (Control c in this.Controls)
            {
                c.Text = FastTranslate.Translate(c.Text, LanguageID);
            }
            this.Text = FastTranslate.Translate(this.Text, LanguageID);

            // A stored port that is not present now is added to the list. A DropDownList combo box
            // ignores a SelectedItem that is not among its items.
            this.ComPortcomboBox.Items.AddRange(SerialPort.GetPortNames());
            if (_connect.SerialComPort != null && !this.ComPortcomboBox.Items.Contains(_connect.SerialComPort))
            {
                this.ComPortcomboBox.Items.Add(_connect.SerialComPort);
            }
            this.ComPortcomboBox.SelectedItem = _connect.SerialComPort;
            this.IPtextBox.Text = _connect.IP;
            this.PorttextBox.Text = _connect.EthernetPortName;
            this.RPCDlltextBox.Text = _connect.RPCDLL;
            this.RPCIPtextBox.Text = _connect.RPCIP;
            this.TimeouttextBox.Text = _connect.Timeout_Interval.ToString();

            int media = _connect.Connection_Media;
            this.TCPradio.Checked = media == DynEnums.ValueOf("Connect_Media.TCP", DeviceId);
            this.RPCradio.Checked = media == DynEnums.ValueOf("Connect_Media.RPC", DeviceId);
            this.Emulatorradio.Checked = media == DynEnums.ValueOf("Connect_Media.EmulatorDLL", DeviceId);
            this.Serialradio.Checked = !(this.TCPradio.Checked || this.RPCradio.Checked || this.Emulatorradio.Checked);
            // Called directly because setting Checked raises CheckedChanged only when the value
            // changes. The handler ignores its arguments, so null is enough.
            Media_CheckedChanged(null, null);

            _connect.Connection_State = DynEnums.ValueOf("Connect_State.Configure", DeviceId);
        }

        private void SetupForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Runs on OK and on Cancel alike, so the link always leaves the Configure state when
            // the dialog closes.
            _connect.Connection_State = DynEnums.ValueOf("Connect_State.Disconnected", DeviceId);
        }

        /// <summary>
        /// Choosing the emulator disables every medium-specific input. Timeout stays editable for
        /// all media.
        /// </summary>
        private void Media_CheckedChanged(object sender, EventArgs e)
        {
            this.ComPortcomboBox.Enabled = this.Serialradio.Checked;
            this.IPtextBox.Enabled = this.PorttextBox.Enabled = this.TCPradio.Checked;
            this.RPCDlltextBox.Enabled = this.Browsebutton.Enabled = this.RPCIPtextBox.Enabled = this.RPCradio.Checked;
        }

        private void Browsebutton_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "RPC DLL (*.dll)|*.dll";
            if (ofd.ShowDialog(this) == DialogResult.OK)
            {
                this.RPCDlltextBox.Text = ofd.FileName;
            }
        }

        /// <summary>
        /// Writes the dialog into the ConnectClass. An address that does not parse, or a port
        /// that the ConnectClass rejects, shows the error and keeps the dialog open with nothing
        /// changed but what was already accepted. For RPC, a DLL without the standard functions
        /// only warns, and RPC is stored either way.
        /// </summary>
        private void OKbutton_Click(object sender, EventArgs e)
        {
            IPAddress address;
            string ip = this.IPtextBox.Text.Replace(" ", "").Replace(",", ".");
            if (ip.Length > 0 && !IPAddress.TryParse(ip, out address))
            {
                DiMessageHelper.ShowMessage(FastTranslate.Translate("IP address is not valid.", LanguageID));
                return;
            }
            string rpcip = this.RPCIPtextBox.Text.Replace(" ", "").Replace(",", ".");
            if (rpcip.Length > 0 && !IPAddress.TryParse(rpcip, out address))
            {
                DiMessageHelper.ShowMessage(FastTranslate.Translate("RPC IP address is not valid.", LanguageID));
                return;
            }

            // The setters below report a rejected value through ErrorMessage, so it is cleared
            // first. Only a message set by them stops the dialog.
            _connect.ErrorMessage = "";
            if (this.ComPortcomboBox.SelectedItem != null)
            {
                // With no selection, the stored COM port stays as it was.
                _connect.SerialComPort = (string)this.ComPortcomboBox.SelectedItem;
            }
            if (this.TCPradio.Checked)
            {
                // The port text is written only for TCP, so an invalid port field never blocks the
                // other media.
                _connect.EthernetPortName = this.PorttextBox.Text;
            }
            if (_connect.ErrorMessage != "")
            {
                DiMessageHelper.ShowMessage(_connect.ErrorMessage);
                return;
            }
            _connect.IP = ip;
            _connect.RPCIP = rpcip;
            _connect.RPCDLL = this.RPCDlltextBox.Text;

            if (this.Serialradio.Checked) { _connect.Connection_Media = DynEnums.ValueOf("Connect_Media.Serial", DeviceId); }
            if (this.TCPradio.Checked) { _connect.Connection_Media = DynEnums.ValueOf("Connect_Media.TCP", DeviceId); }
            if (this.RPCradio.Checked)
            {
                _connect.Connection_Media = DynEnums.ValueOf("Connect_Media.RPC", DeviceId);
                if (!_connect.CheckDllInterface(_connect.RPCDLL))
                {
                    DiMessageHelper.ShowMessage(FastTranslate.Translate("DLL Standard functions cannot be found.", LanguageID));
                }
            }
            if (this.Emulatorradio.Checked) { _connect.Connection_Media = DynEnums.ValueOf("Connect_Media.EmulatorDLL", DeviceId); }
            _connect.IsEmulatorChecked = this.Emulatorradio.Checked;

            int timeout;
            // A timeout that does not parse keeps the previous value and shows no message.
            if (Int32.TryParse(this.TimeouttextBox.Text, out timeout))
            {
                _connect.Timeout_Interval = timeout;
            }
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
