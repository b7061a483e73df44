/*
 * Serves as the window for one ConnectClass connection: it forwards button and menu clicks to that
 * object and mirrors its state back onto the controls. Nearly all display logic runs in
 * Statustimer_Tick, which the designer fires every 500 ms. On each tick it reads Connection_State,
 * Device_State, Transmit_State and the last Packet, then enables, hides, relabels or blinks
 * controls to match. Click handlers only start an action on the parent (connect, transfer, run or
 * stop) and leave the visual follow-up to the next tick. Transfers go through the parent's
 * Download and Upload methods; the handlers here only handle the file dialogs and the file bytes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using AlneZo;
using System.IO;

namespace ConnectionClassLibrary
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Button captions that the LanguageID setter replaces with translated text. The English
        /// defaults apply until a language is set.
        /// </summary>
        private string Txt_SettingButton = "Settings", 
            Txt_Connect = "Connect", Txt_DisConnect = "Disconnect";
        /// <summary>
        /// Backing field for LanguageID. It is also passed to every FastTranslate call made while
        /// the status tick fills the device info labels.
        /// </summary>
        private int CLanguageID;
        public int LanguageID
        {
            get
            {
                return CLanguageID;
            }
            // Retranslates the cached captions and applies them to the Settings button and the
            // Device Info group at once. The Connect button only picks up the new Txt_Connect or
            // Txt_DisConnect on the next status tick in the Connected or Disconnected state,
            // because that tick reassigns its text.
            set
            {
                CLanguageID = value;
                this.Txt_SettingButton = FastTranslate.Translate("Settings", CLanguageID);
                this.Txt_Connect = FastTranslate.Translate("Connect", CLanguageID);
                this.Txt_DisConnect = FastTranslate.Translate("Disconnect", CLanguageID);
                Settingsbutton.Text = Txt_SettingButton;
                this.DIgroupBox.Text = FastTranslate.Translate("Device Info", CLanguageID);
            }
        }


        /// <summary>
        /// The connection object this window displays and controls. Almost every method reads it
        /// without a null check, so the form is only usable when it was built with a non-null
        /// parent.
        /// </summary>
        private ConnectClass MyParentClass;
        /// <summary>
        /// The key passed to every DynEnums lookup in this class, so that enum values resolve for
        /// the connected device. It is null when there is no parent.
        /// </summary>
        private string DeviceId
        {
            get
            {
                if (MyParentClass == null)
                {
                    return null;
                }
                return MyParentClass.DeviceId;
            }
        }

        /// <summary>
        /// Both the parent assignment and InitializeComponent are skipped when P is null, so
        /// controls are only created for a real parent.
        /// </summary>
        public MainForm(ConnectClass P)
        {
            if (P == null)
            {
                return;
            }

            this.MyParentClass = P;

            InitializeComponent();

            // Sets the caption from the cached string, because the designer's literal would
            // otherwise stay until the first status tick.
            this.Connectbutton.Text = this.Txt_Connect;





        }

        /// <summary>
        /// One-time setup before the form is first shown: window behaviour for monitoring mode, the
        /// connection target in the status strip, and the debug or compact layout.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {

            // In monitoring mode the window stays above others and keeps out of the taskbar. The
            // Data button is hidden further down, so uploads and downloads cannot be started from
            // here.
            if (MyParentClass.Monitoring)
            {
                this.TopMost = true;
                this.ShowInTaskbar = false;
                
            }

            // These media lookups pass a null device key, unlike the lookups elsewhere, which use
            // DeviceId. The status label shows the COM port for serial, the IP for TCP, and the
            // text "None" otherwise.
            if(MyParentClass.Connection_Media==DynEnums.ValueOf("Connect_Media.Serial", (string)null))//Serial
            {
                  ConnStatusLabel.Text = MyParentClass.SerialComPort;
            }
            else if (MyParentClass.Connection_Media == DynEnums.ValueOf("Connect_Media.TCP", (string)null))//TCP
            {
                ConnStatusLabel.Text = MyParentClass.IP;
            }
            else if (MyParentClass.Connection_Media == DynEnums.ValueOf("Connect_Media.None", (string)null))
            {
                ConnStatusLabel.Text = "None";
            }

            if (MyParentClass.Monitoring)
            {
                this.Databutton.Visible = false;
            }

            // Debug mode shows the send/receive counter, starts the 1 ms debug timer and reveals
            // the two verify test buttons.
            if (ConnectClass.DebugMode)
            {
                PacketsStatusLabel.Visible = true;
                this.Debugtimer.Enabled = true;
                this.Debugbutton2.Visible = this.Debugbutton1.Visible = true;
            }
            else
            {
                // Without debug mode the form is narrowed to the right edge of the Device Info
                // group plus 20 px. With the designer values, 108 + 139 + 20 gives a width of 267
                // px. That cuts off the controls placed further right, such as Infolabel at x 388
                // and the Send button at x 466.
                this.Width = DIgroupBox.Left + DIgroupBox.Width + 20;
            }
        }


        /// <summary>
        /// Puts the text into the alarm status label. Whether the label is shown is still decided
        /// by the status tick, from the packet's AlarmCode.
        /// </summary>
        public void ShowErr(string Err)
        {
            AlarmStatusLabel.Text = Err;
        }

        /// <summary>
        /// The button is disabled straight away so a second click cannot fire during the change. It
        /// is re-enabled only by the status tick once the state reaches Connected or Disconnected.
        /// In any other state the click does nothing except leave the button disabled.
        /// </summary>
        private void Connectbutton_Click(object sender, EventArgs e)
        {
            Connectbutton.Enabled = false;
            if (MyParentClass.Connection_State == DynEnums.ValueOf("Connect_State.Connected", DeviceId))
            {
                // Clears Boarding before disconnecting, so the status tick stops blinking the
                // title and restores the plain caption.
                MyParentClass.Boarding = "";
                MyParentClass.Disconnect();
                ConfigVerifypictureBox.Visible = false;
            }
            else if (MyParentClass.Connection_State == DynEnums.ValueOf("Connect_State.Disconnected", DeviceId))
            {
                // Clears any earlier error text so that the debug panel shows only errors from
                // this connect attempt.
                MyParentClass.ErrorMessage = "";
                MyParentClass.Connect(0, 0);
            }
        }

        /// <summary>
        /// Opens the parent's settings dialog, then refreshes the status strip in case the COM port
        /// or IP address changed. This version has no branch for media None, so the label keeps its
        /// previous text in that case.
        /// </summary>
        private void Settingsbutton_Click(object sender, EventArgs e)
        {
            MyParentClass.ShowSetting();
            if (MyParentClass.Connection_Media == DynEnums.ValueOf("Connect_Media.Serial", DeviceId))
            {
                ConnStatusLabel.Text = MyParentClass.SerialComPort;
            }
            else if (MyParentClass.Connection_Media == DynEnums.ValueOf("Connect_Media.TCP", DeviceId))
            {
                ConnStatusLabel.Text = MyParentClass.IP;
            }
        }

        /// <summary>
        /// Runs every 1 ms while debug mode is on and rebuilds the info panel. It shows queue
        /// length, error text, system ticker and transmit state, and adds details of the head
        /// command when the queue has one.
        /// </summary>
        private void Debugtimer_Tick(object sender, EventArgs e)
        {
            if (ConnectClass.DebugMode)
            {
                string buffer = "Commands Qeue: " + MyParentClass.Commands.Count.ToString();
                buffer += "\n" + MyParentClass.ErrorMessage;
                buffer += "\nSystem ticker : " + MyParentClass.Packet.Systemticker.ToString();
                buffer += "\nTRS: " + MyParentClass.Transmit_State.ToString();
                // Locks the command list so the head entry cannot be removed between the Count
                // check and the Commands[0] reads below.
                lock (MyParentClass.Commands)
                {
                    if (MyParentClass.Commands.Count > 0)
                    {
                        buffer += "\n" + MyParentClass.Commands[0].Cmd.ToString().ToLower();
                        if (MyParentClass.Packet != null)
                        {
                            buffer += "\n" + MyParentClass.Packet.CommandAck.ToString().ToLower();
                        }
                        // Shows the retry limit as MaxRetry + 1, so MaxRetry 2 appears as "RTL:3".
                        buffer += "\nRTL:" + (MyParentClass.Commands[0].MaxRetry + 1).ToString();
                        buffer += "\nTimeout:" + MyParentClass.Commands[0].TimeOutInterval.ToString() + " (ms)";
                        buffer += "\nSM:" + MyParentClass.CurrentSendMode.ToString();


                        // Block progress is shown only during the transfer states: upload, PRF and
                        // SMF upload, download, binary download and validity check.
                        if (MyParentClass.Transmit_State == DynEnums.ValueOf("Transmit_State.Upload", DeviceId) ||
                          MyParentClass.Transmit_State == DynEnums.ValueOf("Transmit_State.DownloadBinary", DeviceId) ||
                          MyParentClass.Transmit_State == DynEnums.ValueOf("Transmit_State.Download", DeviceId) || MyParentClass.Transmit_State == DynEnums.ValueOf("Transmit_State.CheckValid", DeviceId)||MyParentClass.Transmit_State==DynEnums.ValueOf("Transmit_State.UploadPrf", DeviceId)||MyParentClass.Transmit_State==DynEnums.ValueOf("Transmit_State.UploadSmf", DeviceId))
                        {
                            buffer += " \nBlk:" + MyParentClass.Commands[0].SendCounter.ToString() + " / " + MyParentClass.Commands[0].TotalBlocks.ToString();

                            if (MyParentClass.Commands[0].RecievePacket != null)
                            {
                                buffer += "\nPCounter:" + MyParentClass.Commands[0].RecievePacket.Packet_Counter.ToString();
                                buffer += "\nReserver:" + MyParentClass.Commands[0].RecievePacket.Reserved.ToString();
                            }
                        }
                    }
                }

                Infolabel.Text = buffer;
            }
        }

        /// <summary>
        /// Runs every 500 ms and is the only place where control states follow the connection. Each
        /// section below reads the parent's state afresh. Later sections may override an Enabled
        /// value that an earlier section set on the same tick, so the order of the sections decides
        /// the final state.
        /// </summary>
        private void Statustimer_Tick(object sender, EventArgs e)
        {
            // The Program upload and download entries are shown only for DCS and Modular devices.
            // The other known types get Configuration only, Unknown hides all four entries, and
            // any type not listed keeps its last visibility.
            if (MyParentClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
            {
                UL_ProgramToolStripMenuItem.Visible = false;
                DL_ProgramToolStripMenuItem.Visible = false;
                UL_ConfigToolStripMenuItem.Visible = true;
                DL_ConfigToolStripMenuItem.Visible = true;
            }
            else if (MyParentClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.DCS", DeviceId))
            {
                UL_ProgramToolStripMenuItem.Visible = true;
                DL_ProgramToolStripMenuItem.Visible = true;
                UL_ConfigToolStripMenuItem.Visible = true;
                DL_ConfigToolStripMenuItem.Visible = true;
            }
            else if (MyParentClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
            {
                UL_ProgramToolStripMenuItem.Visible = true;
                DL_ProgramToolStripMenuItem.Visible = true;
                UL_ConfigToolStripMenuItem.Visible = true;
                DL_ConfigToolStripMenuItem.Visible = true;
            }
            else if (MyParentClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId))
            {
                UL_ProgramToolStripMenuItem.Visible = false;
                DL_ProgramToolStripMenuItem.Visible = false;
                UL_ConfigToolStripMenuItem.Visible = true;
                DL_ConfigToolStripMenuItem.Visible = true;
            }
            else if (MyParentClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId))
            {
                UL_ProgramToolStripMenuItem.Visible = false;
                DL_ProgramToolStripMenuItem.Visible = false;
                UL_ConfigToolStripMenuItem.Visible = true;
                DL_ConfigToolStripMenuItem.Visible = true;
            }
            else if (MyParentClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.EncoderBox", DeviceId))
            {
                UL_ProgramToolStripMenuItem.Visible = false;
                DL_ProgramToolStripMenuItem.Visible = false;
                UL_ConfigToolStripMenuItem.Visible = true;
                DL_ConfigToolStripMenuItem.Visible = true;
            }
            else if (MyParentClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Unknown", DeviceId))
            {
                UL_ProgramToolStripMenuItem.Visible = false;
                DL_ProgramToolStripMenuItem.Visible = false;
                UL_ConfigToolStripMenuItem.Visible = false;
                DL_ConfigToolStripMenuItem.Visible = false;
            }


            if (MyParentClass.Connection_State == DynEnums.ValueOf("Connect_State.Configure", DeviceId))
            {
                // Configure and Connecting lock both buttons, so that neither a connect click nor
                // a settings change can arrive during the change.
                Connectbutton.Enabled = Settingsbutton.Enabled = false;
            }
            else if (MyParentClass.Connection_State == DynEnums.ValueOf("Connect_State.Connecting", DeviceId))
            {
                Connectbutton.Enabled = Settingsbutton.Enabled = false;
            }
            else if (MyParentClass.Connection_State == DynEnums.ValueOf("Connect_State.Connected", DeviceId))
            {
                // Caption and image key are set together, so the Connect button turns into the
                // Disconnect button.
                Connectbutton.ImageKey = Connectbutton.Text = this.Txt_DisConnect;
                Settingsbutton.Enabled = false;
                Connectbutton.Enabled = true;

                // The device type label is filled once per connection, while it is empty. It is
                // cleared again in the Disconnected branch.
                if (this.DI_Devicelabel.Text == "")
                {
                    DI_Devicelabel.Text = FastTranslate.Translate("Device Type: ", CLanguageID) + "\t" + DynEnums.KeyOf("Connected_Device_Type", MyParentClass.ConnectedDeviceType, DeviceId);
                }

                // The device info group is filled only while it is hidden, so once it is shown
                // later ticks skip this block. It waits until the device reports a state other
                // than None or Stop and no upload is running. It is hidden again on upload and on
                // disconnect, which causes a refill.
                if (this.DIgroupBox.Visible == false && MyParentClass.Device_State != DynEnums.ValueOf("Device_State.None", DeviceId)
                    && MyParentClass.Device_State != DynEnums.ValueOf("Device_State.Stop", DeviceId)
                    && MyParentClass.Transmit_State != DynEnums.ValueOf("Transmit_State.Upload", DeviceId))
                {
                    // Each device family has its own system info structure. The group is shown
                    // only when the parent returns a non-null structure, so the fill is retried on
                    // later ticks until the data arrives.
                    if (MyParentClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
                    {
                        ConnectionConfig.SystemInfo_Compact_Typ systemInfoCompact = MyParentClass.Diag_SystemInfo_Compact;
                        if (systemInfoCompact != null)
                        {
                            DIgroupBox.Visible = true;

                            DI_CRC_Gesammtlabel.Text = FastTranslate.Translate("CRC Total: ", CLanguageID) + "\t" + systemInfoCompact.CRC_Gesammt.ToString();
                            DI_CRC_Configlabel.Text = FastTranslate.Translate("CRC Config: ", CLanguageID) + "\t" + systemInfoCompact.CRC_Config.ToString();
                            DI_CRC_PLClabel.Text = FastTranslate.Translate("CRC PLC: ", CLanguageID) + "\t" + systemInfoCompact.CRC_PLC.ToString();
                            DI_UploadCountlabel.Text = FastTranslate.Translate("Transfer Count: ", CLanguageID) + "\t" + systemInfoCompact.UploadCount.ToString();
                            DI_SeriellNbrlabel.Text = FastTranslate.Translate("Serial No.: ", CLanguageID) + "\t" + systemInfoCompact.SeriellNbr.ToString();
                            DI_Versionsnummerlabel.Text = FastTranslate.Translate("Firmware: ", CLanguageID) + "\t" + systemInfoCompact.Firm_V1.ToString()
                                + "." + systemInfoCompact.Firm_V2.ToString() + "." + systemInfoCompact.Firm_V3.ToString() + "." + systemInfoCompact.Firm_V4.ToString();

                        }


                    }
                    else if (MyParentClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
                    {
                        ConnectionConfig.SystemInfo_Modular_Typ systemInfoModular = MyParentClass.Diag_SystemInfo_Modular;
                        if (systemInfoModular != null)
                        {
                            DIgroupBox.Visible = true;

                            // The Modular info has no total CRC, so that line is blanked. The
                            // config and PLC lines use the CRC_Config2 and CRC_PLC2 fields.
                            DI_CRC_Gesammtlabel.Text = "";
                            DI_CRC_Configlabel.Text = FastTranslate.Translate("CRC Config: ", CLanguageID) + "\t" + systemInfoModular.CRC_Config2.ToString();
                            DI_CRC_PLClabel.Text = FastTranslate.Translate("CRC PLC: ", CLanguageID) + "\t" + systemInfoModular.CRC_PLC2.ToString();
                            DI_UploadCountlabel.Text = FastTranslate.Translate("Transfer Count: ", CLanguageID) + "\t" + systemInfoModular.UploadCount.ToString();
                            DI_SeriellNbrlabel.Text = FastTranslate.Translate("Serial No.:", CLanguageID) + "\t" + systemInfoModular.SeriellNbr.ToString();
                            DI_Versionsnummerlabel.Text = FastTranslate.Translate("Firmware: ", CLanguageID) + "\t" + systemInfoModular.Firm_V1.ToString()
                                + "." + systemInfoModular.Firm_V2.ToString() + "." + systemInfoModular.Firm_V3.ToString() + "." + systemInfoModular.Firm_V4.ToString();
                        }

                    }
                    else if (MyParentClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId) ||
                        MyParentClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId))
                    {
                        ConnectionConfig.SystemInfo_SCP_Typ systemInfoSCP = MyParentClass.Diag_SystemInfo_SCP;
                        if (systemInfoSCP != null)
                        {
                            DIgroupBox.Visible = true;

                            DI_CRC_Gesammtlabel.Text = "";
                            DI_CRC_Configlabel.Text = FastTranslate.Translate("CRC Config: ", CLanguageID) + "\t" + systemInfoSCP.CRC_Config.ToString();
                            // For Modular200 and SCP the PLC CRC line shows the CRC_AWL field, and
                            // the firmware text has five parts.
                            DI_CRC_PLClabel.Text = FastTranslate.Translate("CRC PLC: ", CLanguageID) + "\t" + systemInfoSCP.CRC_AWL.ToString();
                            DI_UploadCountlabel.Text = FastTranslate.Translate("Transfer Count: ", CLanguageID) + "\t" + systemInfoSCP.UploadCount.ToString();
                            DI_SeriellNbrlabel.Text = FastTranslate.Translate("Serial No.:", CLanguageID) + "\t" + systemInfoSCP.SeriellNbr.ToString();
                            DI_Versionsnummerlabel.Text = FastTranslate.Translate("Firmware: ", CLanguageID) + "\t" + systemInfoSCP.Firm_V1.ToString()
                                + "." + systemInfoSCP.Firm_V2.ToString() + "." + systemInfoSCP.Firm_V3.ToString() + "."
                                + systemInfoSCP.Firm_V4.ToString() + "." + systemInfoSCP.Firm_V5.ToString();
                        }

                    }




                }

            }
            else if (MyParentClass.Connection_State == DynEnums.ValueOf("Connect_State.Disconnecting", DeviceId))
            {
                Connectbutton.Enabled = Settingsbutton.Enabled = false;
                this.Databutton.Enabled = false; this.Runbutton.Enabled = false;
                // Device_State is set to 0 here, but the check after this chain replaces it with
                // Device_State.None on the same tick whenever the state is not Connected.
                MyParentClass.Device_State = 0;
            }
            else if (MyParentClass.Connection_State == DynEnums.ValueOf("Connect_State.Disconnected", DeviceId))
            {

                // Resets the display for a new connection: the device type label is cleared for
                // refilling, the button shows Connect again, and the info group and progress bar
                // are reset.
                DI_Devicelabel.Text = "";
                Connectbutton.ImageKey = Connectbutton.Text = this.Txt_Connect;
                Connectbutton.Enabled = Settingsbutton.Enabled = true;
                this.Databutton.Enabled = false; this.Runbutton.Enabled = false;
                DIgroupBox.Visible = false;
                MyParentClass.Device_State = 0;
                UDStripProgressBar.Value = 0;
            }


            // Without a connection medium nothing can connect. This runs after the state chain, so
            // it overrides any enabling done above.
            if (MyParentClass.Connection_Media== DynEnums.ValueOf("Connect_Media.None", DeviceId))
            {
                Connectbutton.Enabled = false;
            }

            // Outside Connected the device state is forced to None. The Run button and Data button
            // logic below then treats the device as absent.
            if (!(MyParentClass.Connection_State == DynEnums.ValueOf("Connect_State.Connected", DeviceId)))
            {
                MyParentClass.Device_State = DynEnums.ValueOf("Device_State.None", DeviceId);
            }
            // The packet counter text, for example 12 sent and 10 received, reads "S12-R10". The
            // label itself is only visible in debug mode.
            PacketsStatusLabel.Text = "S" + MyParentClass.SendCounter.ToString()
                + "-R" + MyParentClass.ReceiveCounter.ToString();

            //Alarm
            AlarmStatusLabel.Visible = ( MyParentClass.Packet.AlarmCode != 0);
            // An alarm or failure code of zero hides the label. A non-zero code is shown as its
            // number.
            if (MyParentClass.Packet.AlarmCode != 0) 
                this.AlarmStatusLabel.Text = MyParentClass.Packet.AlarmCode.ToString();


            // Failure
            FailureStatusLabel.Visible = (MyParentClass.Packet.FehlerCode != 0 );
            if (MyParentClass.Packet.FehlerCode != 0)
                FailureStatusLabel.Text = MyParentClass.Packet.FehlerCode.ToString();


            // The Run button can be clicked only when the device reports some state, and the hand
            // cursor follows the same condition.
            Runbutton.Enabled = (MyParentClass.Device_State != DynEnums.ValueOf("Device_State.None", DeviceId));
            if (MyParentClass.Device_State != DynEnums.ValueOf("Device_State.None", DeviceId))
            {
                Runbutton.Cursor = Cursors.Hand;
            }
            else
            {
                Runbutton.Cursor = Cursors.Default;
            }

            // The verify icons follow the parent's flags on every tick, including the hiding done
            // when the Disconnect button is clicked.
            ConfigVerifypictureBox.Visible = MyParentClass.Config_Verify;
            ProgramVerifypictureBox.Visible = MyParentClass.Program_Verify;



            // The Data button can only become enabled while no transfer is in progress. Any
            // non-idle transmit state disables it in the else branch.
            if (MyParentClass.Transmit_State == DynEnums.ValueOf("Transmit_State.Idle", DeviceId))
            {

                if (MyParentClass.Device_State == DynEnums.ValueOf("Device_State.None", DeviceId))
                {
                    Databutton.Enabled = Runbutton.Enabled = false;
                }
                else if (MyParentClass.Device_State == DynEnums.ValueOf("Device_State.Init", DeviceId) ||
                    MyParentClass.Device_State == DynEnums.ValueOf("Device_State.SelfCheck", DeviceId) ||
                   MyParentClass.Device_State == DynEnums.ValueOf("Device_State.BusInit", DeviceId)
                    )
                {
                    // Alternating between the two Init images on each 500 ms tick makes the Run
                    // button blink while the device initialises, self-checks or initialises its
                    // bus.
                    if (this.Runbutton.ImageKey == "Init")
                    {
                        Runbutton.ImageKey = "InitD";
                    }
                    else
                    {
                        Runbutton.ImageKey = "Init";
                    }

                    Databutton.Enabled = false;
                }
                else if (MyParentClass.Device_State == DynEnums.ValueOf("Device_State.Alarm", DeviceId) ||
                    MyParentClass.Device_State == DynEnums.ValueOf("Device_State.Failure", DeviceId) ||
                    MyParentClass.Device_State == DynEnums.ValueOf("Device_State.Run", DeviceId) ||
                    MyParentClass.Device_State == DynEnums.ValueOf("Device_State.RunIntern", DeviceId)
                    )
                {
                    // Alarm, failure and both run states show the Stop image, since a click on the
                    // Run button then asks the device to stop.
                    if (this.Runbutton.ImageKey != "STOP")
                    {
                        Runbutton.ImageKey = "STOP";
                    }
                    Databutton.Enabled = false;
                }
                else if (MyParentClass.Device_State == DynEnums.ValueOf("Device_State.Stop", DeviceId))
                {
                    // A stopped device shows the Run image, and only a stopped and connected
                    // device allows uploads and downloads through the Data button.
                    if (Runbutton.ImageKey != "RUN")
                    {
                        this.Runbutton.ImageKey = "RUN";
                    }
                    if (MyParentClass.Connection_State == DynEnums.ValueOf("Connect_State.Connected", DeviceId))
                    {
                        Databutton.Enabled = true;
                    }
                }



            }
            else
            {
                Databutton.Enabled = false;
            }


            // While Boarding is set, the title swaps between that text and empty on each tick, so
            // it blinks at 500 ms. With Boarding empty the title is fixed to "Connection", which
            // replaces the designer's title after the first tick.
            if (MyParentClass.Boarding != "")
            {
                if (Text != MyParentClass.Boarding)
                {
                    Text = MyParentClass.Boarding;
                }
                else
                {
                    Text = "";
                }
            }
            else
            {
                Text = "Connection";
            }



            // Uploads lock the Run button and the Connect button and show the Upload image. These
            // assignments run after the earlier sections of this tick, so they take precedence.
            if (MyParentClass.Transmit_State == DynEnums.ValueOf("Transmit_State.Upload", DeviceId)||MyParentClass.Transmit_State == DynEnums.ValueOf("Transmit_State.UploadPrf", DeviceId)||
                MyParentClass.Transmit_State == DynEnums.ValueOf("Transmit_State.UploadSmf", DeviceId))
            {
               Runbutton.Enabled = false;
                Connectbutton.Enabled = false;
                Runbutton.ImageKey = "Upload";

            }
            else if (MyParentClass.Transmit_State == DynEnums.ValueOf("Transmit_State.CheckValid", DeviceId))
            {
                // With ButtonLock set, the Check image is shown steadily and the buttons are
                // locked. Otherwise the image alternates on each tick and the Run button stays
                // usable, for example for Runbutton_Click to abort.
                if (MyParentClass.ButtonLock)
                {
                    Runbutton.Enabled = false;
                    Connectbutton.Enabled = false;
                    Runbutton.ImageKey = "Check";
                }
                else
                {
                    if (Runbutton.ImageKey == "Check")
                    {
                        Runbutton.ImageKey = "Stop"; //Show Stop button while Upload/Download is progressing.
                    }
                    else
                    {
                        Runbutton.ImageKey = "Check";
                    }
                }
                
            }
            else if (MyParentClass.Transmit_State == DynEnums.ValueOf("Transmit_State.DownloadBinary", DeviceId)||
                MyParentClass.Transmit_State == DynEnums.ValueOf("Transmit_State.Download", DeviceId))
            {
                // Downloads follow the same pattern as the validity check: a steady Download image
                // under ButtonLock, and a blinking image otherwise.
                if (MyParentClass.ButtonLock)
                {
                    Runbutton.Enabled = false;
                    Connectbutton.Enabled = false;
                    Runbutton.ImageKey = "Download";
                }
                else
                {
                    if (Runbutton.ImageKey == "Download")
                    {
                        Runbutton.ImageKey = "Stop"; //Show Stop button while Upload/Download is progressing.
                    }
                    else
                    {
                        Runbutton.ImageKey = "Download"; //Show Download button while Upload/Download is progressing.
                    }
                }
            }



            // Over TCP the Serial button appears only while the device is in bus init. Over other
            // media its visibility is left as it was.
            if (MyParentClass.Connection_Media == DynEnums.ValueOf("Connect_Media.TCP", DeviceId))
            {
                Serialbutton.Visible = (MyParentClass.Device_State == DynEnums.ValueOf("Device_State.BusInit", DeviceId));
            }
            

            if (MyParentClass.Transmit_State == DynEnums.ValueOf("Transmit_State.Upload", DeviceId))
            {
                DIgroupBox.Visible = false;
            }

            // Setting Value outside the progress bar's Minimum to Maximum range (0 to 100 by
            // default) throws. The catch leaves the bar unchanged in that case.
            try
            {
                if (MyParentClass.Transmit_State == DynEnums.ValueOf("Transmit_State.Upload", DeviceId) ||
                 MyParentClass.Transmit_State == DynEnums.ValueOf("Transmit_State.DownloadBinary", DeviceId) ||
                 MyParentClass.Transmit_State == DynEnums.ValueOf("Transmit_State.Download", DeviceId) || MyParentClass.Transmit_State == DynEnums.ValueOf("Transmit_State.CheckValid", DeviceId) ||
                    MyParentClass.Transmit_State == DynEnums.ValueOf("Transmit_State.UploadPrf", DeviceId) || MyParentClass.Transmit_State == DynEnums.ValueOf("Transmit_State.UploadSmf", DeviceId))
                {
                    UDStripProgressBar.Value = MyParentClass.CurrentProcessPercent; 
                }
                else
                {
                    UDStripProgressBar.Value = 0;
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Does nothing while the parent holds ButtonLock. During a download or validity check a
        /// click aborts the transfer. When idle, the click goes to the run/stop logic.
        /// </summary>
        private void Runbutton_Click(object sender, EventArgs e)
        {
           
            if (MyParentClass.ButtonLock)
            {
                return;
            }



            if (MyParentClass.Transmit_State == DynEnums.ValueOf("Transmit_State.Download", DeviceId)
                ||MyParentClass.Transmit_State==DynEnums.ValueOf("Transmit_State.DownloadBinary", DeviceId)||MyParentClass.Transmit_State==DynEnums.ValueOf("Transmit_State.CheckValid", DeviceId))
            {
                // Only the transmit state is changed here. Ending the transfer is left to whoever
                // reads Transmit_State.Abort, and the bar is reset at once for feedback.
                MyParentClass.Transmit_State = DynEnums.ValueOf("Transmit_State.Abort", DeviceId);
                UDStripProgressBar.Value = 0;
            }
            else if (MyParentClass.Transmit_State == DynEnums.ValueOf("Transmit_State.Idle", DeviceId))
            {
                // A stopped device reads GotoRun, any other state reads GotoStop. When the
                // property returns false, the transmit state is set back to Idle.
                if (MyParentClass.Device_State == DynEnums.ValueOf("Device_State.Stop", DeviceId))
                {
                    if (MyParentClass.GotoRun)
                    {
                      
                    }
                    else
                    {
                        MyParentClass.Transmit_State = DynEnums.ValueOf("Transmit_State.Idle", DeviceId);
                    }
                }
                else
                {
                    if (MyParentClass.GotoStop)
                    {
                    }
                    else
                    {
                        MyParentClass.Transmit_State = DynEnums.ValueOf("Transmit_State.Idle", DeviceId);
                    }
                }
            }
        }

        /// <summary>
        /// Opens the upload/download menu with its top-left corner at the Data button's top-left
        /// corner.
        /// </summary>
        private void Databutton_Click(object sender, EventArgs e)
        {
            DatacontextMenuStrip.Show(this.Databutton, Point.Empty);

        }

        /// <summary>
        /// Handles both the Configuration and the Program download entries and tells them apart by
        /// sender. The Program entry calls Download with the config data-block command plus the
        /// second flash sector code.
        /// </summary>
        private void DL_ConfigToolStripMenuItem_Click(object sender, EventArgs e)
        {

            byte[] data = null;
            if (sender == DL_ConfigToolStripMenuItem)
            {
                data = MyParentClass.Download(DynEnums.ValueOf("Command_Code.DL_REQDATABLOCK_CFG", DeviceId), 0);
            }

            if (sender == DL_ProgramToolStripMenuItem)
            {
                data = MyParentClass.Download(DynEnums.ValueOf("Command_Code.DL_REQDATABLOCK_CFG", DeviceId),
                    DynEnums.ValueOf("Command_Code.DS_SETFLASHSECTOR2", DeviceId));
            }

            UDStripProgressBar.Value = 0;
            // A null result from the device ends here with no dialog shown. The progress bar is
            // reset before that check, so it is reset in both cases.
            if (data == null) return;

            SaveFileDialog saveFileDlg = new SaveFileDialog();
            saveFileDlg.Filter = "Compact Binary Files|*.cfd|Modular Binary Files|*.cfd100Conf1|" +
                "Modular Program Files|*.cfd100Prog1";
            if (saveFileDlg.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
                return;

            // The file gets ConnectionConfig.HeaderLen leading bytes before the data. The new
            // array is zero-filled, so these header bytes stay zero, and 1000 downloaded bytes
            // give a file of HeaderLen + 1000 bytes.
            byte[] cfd = new byte[data.Length + ConnectionConfig.HeaderLen];
            data.CopyTo(cfd, ConnectionConfig.HeaderLen);

            FileStream stream = null;
            // FileMode.Create overwrites an existing file, and CreateNew creates a file that does
            // not exist yet.
            if (File.Exists(saveFileDlg.FileName))
                stream = new FileStream(saveFileDlg.FileName, FileMode.Create);
            else
                stream = new FileStream(saveFileDlg.FileName, FileMode.CreateNew);

            stream.Write(cfd, 0, cfd.Length);

            stream.Close();

        }

        /// <summary>
        /// Loads a configuration file in the saved layout and uploads it. It skips the header and
        /// reads exactly Device_ConfigLen bytes.
        /// </summary>
        private void UL_ConfigToolStripMenuItem_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.OpenFileDialog loadFileDlg = new OpenFileDialog();

            loadFileDlg.Filter = "Compact Binary Files|*.cfd|Modular Binary Files|*.cfd100Conf1";
            if (loadFileDlg.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
            {
                return;
            }

            FileStream stream = new FileStream(loadFileDlg.FileName, FileMode.Open);
            byte[] data = new byte[MyParentClass.Device_ConfigLen];
            stream.Position = ConnectionConfig.HeaderLen;
            // If the file is shorter than HeaderLen + Device_ConfigLen, Read returns fewer bytes
            // and the rest of the buffer stays zero.
            stream.Read(data, 0, data.Length);
            stream.Close();


            // Modular devices first need the first flash sector selected. If SetFlashSector fails,
            // nothing is uploaded.
            if (MyParentClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
            {
                if (!MyParentClass.SetFlashSector(DynEnums.ValueOf("Command_Code.DS_SETFLASHSECTOR1", DeviceId))) return;
            }


            // Upload runs while this handler waits, and its returned state is shown in a message
            // box. The progress bar is reset afterwards.
            DiMessageHelper.ShowMessage("Data upload state : " + MyParentClass.Upload(data, DynEnums.ValueOf("UploadCommand.Config", DeviceId), false).ToString());
            UDStripProgressBar.Value = 0;

        }

        /// <summary>
        /// Debug-only button. It reads SetConfig_Verified on the parent and reports "Done" when
        /// that returns true.
        /// </summary>
        private void Debugbutton_Click(object sender, EventArgs e)
        {
            if (MyParentClass.SetConfig_Verified)
            {
                DiMessageHelper.ShowMessage("Done");
            }
        }

        private void Debugbutton2_Click(object sender, EventArgs e)
        {
            if (MyParentClass.SetProgram_Verified)
            {
                DiMessageHelper.ShowMessage("Done");
            }
        }

        /// <summary>
        /// Uploads a Modular program file. It skips the first 500 bytes, reads Device_ProgLen
        /// bytes, and selects flash sector 2 first on Modular devices.
        /// </summary>
        private void UL_ProgramToolStripMenuItem_Click(object sender, EventArgs e)
        {

            System.Windows.Forms.OpenFileDialog loadFileDlg = new OpenFileDialog();


            loadFileDlg.Filter = "Modular Program Files|*.cfd100Prog1";

            if (loadFileDlg.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
            {
                return;
            }

            FileStream stream = new FileStream(loadFileDlg.FileName, FileMode.Open);
            byte[] data = new byte[MyParentClass.Device_ProgLen];
            stream.Position = 500;
            stream.Read(data, 0, data.Length);
            stream.Close();

            if (MyParentClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
            {
                if (!MyParentClass.SetFlashSector(DynEnums.ValueOf("Command_Code.DS_SETFLASHSECTOR2", DeviceId))) return;
            }
            

            // The program data is sent with the UploadCommand.Config code, the same code the
            // configuration upload uses. The sector chosen above decides the target.
            DiMessageHelper.ShowMessage("Data upload state : " + MyParentClass.Upload(data, DynEnums.ValueOf("UploadCommand.Config", DeviceId), false).ToString());
            UDStripProgressBar.Value = 0;


        }

        private void Serialbutton_Click(object sender, EventArgs e)
        {
            // Asks for the serial number and sends it to the device.
            MyParentClass.Request_SendSerial();
        }

        /// <summary>
        /// Downloads the PRF block. The returned CRC is shown before the null check, so the message
        /// appears even when no data came back.
        /// </summary>
        private void pRFToolStripMenuItem_Click(object sender, EventArgs e)
        {
            byte[] data = null;
            UDStripProgressBar.Value = 0;
            int PRFCRC = 0;
            data = MyParentClass.Download_PRF(out PRFCRC);
            DiMessageHelper.ShowMessage("PRF CRC : " + PRFCRC.ToString());

            if (data == null) return;

            SaveFileDialog saveFileDlg = new SaveFileDialog();

            saveFileDlg.Filter = "PRF Binary Files|*.prf";


            if (saveFileDlg.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
                return;


            FileStream stream = null;
            if (File.Exists(saveFileDlg.FileName))
                stream = new FileStream(saveFileDlg.FileName, FileMode.Create);
            else
                stream = new FileStream(saveFileDlg.FileName, FileMode.CreateNew);

            // PRF files are written raw, without the header that configuration downloads get.
            stream.Write(data, 0, data.Length);

            stream.Close();
        }

        /// <summary>
        /// Uploads a PRF file. It reads Device_PRFLen bytes from offset 0, because PRF files have
        /// no header.
        /// </summary>
        private void pRFToolStripMenuItem1_Click(object sender, EventArgs e)
        {

            System.Windows.Forms.OpenFileDialog loadFileDlg = new OpenFileDialog();


            loadFileDlg.Filter = "PRF Binary Files|*.prf";

            if (loadFileDlg.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
            {
                return;
            }

            FileStream stream = new FileStream(loadFileDlg.FileName, FileMode.Open);
            byte[] data = new byte[MyParentClass.Device_PRFLen];
            stream.Read(data, 0, data.Length);
            stream.Close();


            DiMessageHelper.ShowMessage("Data upload state : " + MyParentClass.Upload(data, DynEnums.ValueOf("UploadCommand.PRF", DeviceId), false).ToString());
            UDStripProgressBar.Value = 0;

        }

        /// <summary>
        /// Same flow as the PRF download: the CRC message, then a save dialog only when data came
        /// back, then a raw write.
        /// </summary>
        private void sMFToolStripMenuItem_Click(object sender, EventArgs e)
        {

            byte[] data = null;
            UDStripProgressBar.Value = 0;
            int SMFCRC = 0;
            data = MyParentClass.Download_SMF(out SMFCRC);
            DiMessageHelper.ShowMessage("SMF CRC : " + SMFCRC.ToString());

            if (data == null) return;

            SaveFileDialog saveFileDlg = new SaveFileDialog();

            saveFileDlg.Filter = "SMF Binary Files|*.smf";


            if (saveFileDlg.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
                return;


            FileStream stream = null;
            if (File.Exists(saveFileDlg.FileName))
                stream = new FileStream(saveFileDlg.FileName, FileMode.Create);
            else
                stream = new FileStream(saveFileDlg.FileName, FileMode.CreateNew);

            stream.Write(data, 0, data.Length);

            stream.Close();

        }

        /// <summary>
        /// Copies a marshalable object's unmanaged layout into a byte array. Marshal.SizeOf gives
        /// the length, StructureToPtr writes the object into temporary global memory, the bytes are
        /// copied out, and the memory is freed.
        /// </summary>
        public static byte[] StructureToByteArray(object obj)
        {
            int len = System.Runtime.InteropServices.Marshal.SizeOf(obj);

            byte[] arr = new byte[len];

            IntPtr ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(len);

            // fDeleteOld is false because the freshly allocated block holds no earlier structure
            // to release.
            System.Runtime.InteropServices.Marshal.StructureToPtr(obj, ptr, false);

            System.Runtime.InteropServices.Marshal.Copy(ptr, arr, 0, len);

            System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);

            return arr;
        } 


        /// <summary>
        /// Uploads a whole SMF file whatever its length. The file is first read and written back in
        /// full with Truncate, and then the same bytes are sent.
        /// </summary>
        private void sMFToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.OpenFileDialog loadFileDlg = new OpenFileDialog();


            loadFileDlg.Filter = "SMF Binary Files|*.smf";

            if (loadFileDlg.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
            {
                return;
            }

            FileStream stream = new FileStream(loadFileDlg.FileName, FileMode.Open);
            byte[] data = new byte[stream.Length ];
            stream.Read(data, 0, data.Length);
            stream.Close();

            FileStream streamWRITE = new FileStream(loadFileDlg.FileName, FileMode.Truncate);
            streamWRITE.Write(data, 0, data.Length); 
            streamWRITE.Close();

            DiMessageHelper.ShowMessage("Data upload state : " + MyParentClass.Upload(data, DynEnums.ValueOf("UploadCommand.SMF", DeviceId), false).ToString());
            UDStripProgressBar.Value = 0;
        }

        /// <summary>
        /// Asks the device for both CRCs in one call. Note that the out arguments come in SMF, PRF
        /// order.
        /// </summary>
        private void pRFSMFCRCToolStripMenuItem_Click(object sender, EventArgs e)
        {
            int SMFCRC = 0;
            int PRFCRC = 0;

            if (MyParentClass.Download_PRFSMF_CRC(out SMFCRC, out PRFCRC))
            {
                DiMessageHelper.ShowMessage("SMF CRC : " + SMFCRC.ToString() + "\nPRF CRC : " + PRFCRC.ToString());
            }
            else
            {
                DiMessageHelper.ShowMessage("Cannot Retrive SMF and PRF CRCs");
            }
        }

        /// <summary>
        /// Debug send: parses the command number from the text box (the designer default is 5) and
        /// sends it as a single command. Non-numeric text sends nothing.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            int cmd = 5;
            if (int.TryParse(CommandtextBox.Text, out cmd))
            {
                ConnectionConfig.Command comd = new ConnectionConfig.Command(MyParentClass.ConnectedDeviceType,
                    cmd, 0, MyParentClass.CurrentSendMode, DeviceId, false);
                
                // The command is passed by ref, so its State and RecievePacket are read after
                // SendCommand returns.
                MyParentClass.SendCommand(ref comd);
                Responcelabel.Text = "";

                // The acknowledgement is shown only on success. Any other result leaves the
                // response label empty.
                if (comd.State == DynEnums.ValueOf("Command_State.Success", DeviceId))
                {
                    Responcelabel.Text = comd.RecievePacket.CommandAck.ToString();
                }
            }

        }

    }
}
