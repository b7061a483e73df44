/*
 * Handles the form's keyboard shortcuts and the menu, button and checkbox events that drive device
 * transfers: reading and saving the program, sending the offset table, reading FRAM, and sending
 * or reading the network config. It also covers the PMT parameter calculators, the status-bar text
 * and progress properties, and the safe-mode and CRC-export actions. Most handlers share
 * ConnectClass for device traffic, DataDoc for file dialogs and the DataDoc.Boarding status text,
 * and MyParentClass for filenames and buffers. Transfers usually set Boarding before talking to
 * the device and clear it afterwards. Each Change* status method writes its label first and then
 * raises its matching event, so listeners reading the property see the new text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ConnectionClassLibrary;
using SafePLC.Core.Commands;
using static ConnectionClassLibrary.ConnectionConfig;
using AlneZo;
using SimplePackage;
using TocExtractor;
using Application = System.Windows.Forms.Application;
using Diagnosis;
using Scope;

namespace SMXDeviceInterface
{
    public partial class DialogForm : Form
    {
        #region Events
        /// <summary>
        /// Keyboard commands handler
        /// </summary>
        /// <param name="sender">object sent the message</param>
        /// <param name="e">event identification</param>
        private void DialogForm_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyData carries the modifiers, so each test matches one exact combination: Shift+F5
            // reaches only the stop branch below, not this F5 run branch. The tests are separate
            // ifs, not else-ifs.
            if (e.KeyData == (Keys.F9))
            {
                settingsToolStripMenuItem_Click(sender, e);
                // SuppressKeyPress also sets Handled, so the focused control does not process the
                // key after the menu action has run.
                e.SuppressKeyPress = true;  // Stops other controls on the form receiving event.
            }
            if (e.KeyData == (Keys.F10))
            {
                connectToolStripMenuItem_Click(sender, e);
                e.SuppressKeyPress = true;  // Stops other controls on the form receiving event.
            }
            if (e.KeyData == (Keys.F11))
            {
                disconnectToolStripMenuItem_Click(sender, e);
                e.SuppressKeyPress = true;  // Stops other controls on the form receiving event.
            }
            if (e.KeyData == (Keys.F5))
            {
                runToolStripMenuItem_Click(sender, e);
                e.SuppressKeyPress = true;  // Stops other controls on the form receiving event.
            }
            if (e.KeyData == (Keys.F5 | Keys.Shift))
            {
                stopToolStripMenuItem_Click(sender, e);
                e.SuppressKeyPress = true;  // Stops other controls on the form receiving event.
            }
            if (e.KeyData == (Keys.F4))
            {
                diagnosisToolStripMenuItem_Click(sender, e);
                e.SuppressKeyPress = true;  // Stops other controls on the form receiving event.
            }
            if (e.KeyData == (Keys.F3))
            {
                scopeToolStripMenuItem_Click(sender, e);
                e.SuppressKeyPress = true;  // Stops other controls on the form receiving event.
            }
            if (e.KeyData == (Keys.X | Keys.Alt))
            {
                exitToolStripMenuItem_Click(sender, e);
                e.SuppressKeyPress = true;  // Stops other controls on the form receiving event.
            }
            // The save, save-as, undo, change-value and select-all shortcuts work only in the two
            // PMT form cases. Ctrl+Shift+S gives S|Shift|Control, which fails the Ctrl+S test and
            // matches only save-as.
            switch (Config.FormCase)
            {
                case Config.ShowingCase.PMT:
                case Config.ShowingCase.PMT_Modular:
                    if (e.KeyData == (Keys.S | Keys.Control))
                    {
                        saveToolStripMenuItem_Click(sender, e);
                        e.SuppressKeyPress = true;  // Stops other controls on the form receiving event.
                    }
                    if (e.KeyData == (Keys.S | Keys.Shift | Keys.Control))
                    {
                        saveAsToolStripMenuItem_Click(sender, e);
                        e.SuppressKeyPress = true;  // Stops other controls on the form receiving event.
                    }
                    if (e.KeyData == (Keys.Z | Keys.Control))
                    {
                        undoSelectedToolStripMenuItem_Click(sender, e);
                        e.SuppressKeyPress = true;  // Stops other controls on the form receiving event.
                    }
                    if (e.KeyData == (Keys.F2))
                    {
                        changeValueToolStripMenuItem_Click(sender, e);
                        e.SuppressKeyPress = true;  // Stops other controls on the form receiving event.
                    }
                    if (e.KeyData == (Keys.A | Keys.Control))
                    {
                        selectAllToolStripMenuItem_Click(sender, e);
                        e.SuppressKeyPress = true;  // Stops other controls on the form receiving event.
                    }
                    break;
            }
            // Ctrl+O is narrower still: it opens a file only in plain PMT, not in PMT_Modular.
            switch (Config.FormCase)
            {
                case Config.ShowingCase.PMT:
                    if (e.KeyData == (Keys.O | Keys.Control))
                    {
                        openToolStripMenuItem_Click(sender, e);
                        e.SuppressKeyPress = true;  // Stops other controls on the form receiving event.
                    }
                    break;
            }
        }
        #endregion

        #region read program 

        /// <summary>
        /// True only when both the Read menu and its program sub-item are enabled, which lets
        /// outside callers follow the menu's availability.
        /// </summary>
        public bool CanExe_ReadPogramSubmenu
        {
            get
            {

                return readToolStripMenuItem.Enabled && DL_programToolStripMenuItem.Enabled;
            }
        }
        public void Exe_ReadProgramSubmenu()
        {
            // Compact devices are skipped outright, and nothing is read or saved for them.
            if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
            {
                return;
            }
                
            // If StartDevice refuses, the method stops before the output filename or device state
            // is touched.
            if (!DataDoc.StartDevice(true, false)) return;
            string fileExt = ".CFD100PROG2";
            // After concatenation the save filter reads "Program Files|*.CFD100PROG2|Binary
            // Files|*.CFD100PROG1", which offers two choices while the suggested name uses the
            // first extension.
            string filter = ".CFD100PROG2|Binary Files|*.CFD100PROG1";

            // An empty output filename becomes "Untitled", so the suggested save name is never
            // blank.
            if (MyParentClass.outputFilename == "")
                MyParentClass.outputFilename = "Untitled";
            // Reading GotoStop gates the download; when it yields false, no read is attempted.
            if (!ConnectClass.GotoStop) return;
            ConnectClass.Wait(1000);
            // Boarding is set here but not cleared by this method.
            DataDoc.Boarding = FastTranslate.Translate("Reading Program", MyParentClass.languageID);

            // The downloaded block goes straight into the save dialog. The suggested path is
            // GetDirectoryNameX of the output file, plus its base name, plus ".CFD100PROG2"; for
            // example, "Untitled" gives the directory result followed by "Untitled.CFD100PROG2".
            DataDoc.SavefileRequest(ConnectClass.Download(
            DynEnums.ValueOf("Command_Code.DL_REQDATABLOCK_CFG", DeviceId)
            , DynEnums.ValueOf("Command_Code.DS_SETFLASHSECTOR2", DeviceId)), "Program Files|*" + filter, 500, MyParentClass.GetDirectoryNameX(MyParentClass.outputFilename) + Path.GetFileNameWithoutExtension(MyParentClass.outputFilename) + fileExt);
        }
        private void DL_programToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Exe_ReadProgramSubmenu();
        }

        #endregion


        #region PMT Settings
        private void E_ValidateSavecheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // The PMT settings group is shown only while save validation is checked.
            PMTSettingsgroupBox.Visible = E_ValidateSavecheckBox.Checked;
        }
        private void completeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string s;
            // The report text returned through s is not used here; the handler then returns focus
            // to this form.
            DataDoc.GenerateCompleteReport(out s, true);
            Focus();
        }

        private void P_CompleteReportOpen_Click(object sender, EventArgs e)
        {
            try
            {
                // Process.Start opens the report file with its associated program. Any exception,
                // such as a missing file, is swallowed, so a failure shows nothing.
                System.Diagnostics.Process.Start(MyParentClass.PMTCompleteReportFileName);
            }
            catch
            {
            }
        }

        private void PMTGeneratePMTReportcheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // The complete report depends on the PMT report. Unchecking the PMT report disables
            // the complete-report box and also clears it, so a hidden true value cannot stay
            // behind.
            PMTGenerateCompleteReportcheckBox.Enabled = PMTGeneratePMTReportcheckBox.Checked;
            if (!PMTGeneratePMTReportcheckBox.Checked)
                PMTGenerateCompleteReportcheckBox.Checked = false;
        }
        #endregion


        #region Offset table
        private void writeCompactToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The offset table is sent only to Compact devices; for other types the handler just
            // clears Boarding.
            if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
            {
                DataDoc.Boarding = FastTranslate.Translate("Sending Offset Table", MyParentClass.languageID);
                // The file chosen in the load dialog is uploaded as the offset table, and any
                // Upload_State other than Success shows a warning.
                if (ConnectClass.Upload(DataDoc.LoadfileRequest("Offset Table Files|*.ot", 0),
                                      DynEnums.ValueOf("UploadCommand.Offset_Table", DeviceId),
                                      false) !=
                    DynEnums.ValueOf("Upload_State.Success", DeviceId))
                    DiMessageHelper.ShowMessage(
                        FastTranslate.Translate("cannot Send Offset Table !", MyParentClass.languageID), "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            // Boarding is cleared on every path, whether the upload succeeded, failed or never
            // ran.
            DataDoc.Boarding = "";
        }
        #endregion

        #region EDTOR
        public String Exe_FirmwareEditor()
        {
            // The firmware editor opens modeless over the shared connection and document, so this
            // method returns at once. Its empty-string result is what Exe_TriggerSafeMode passes
            // on for that case.
            FwEditor xfr = new FwEditor(ConnectClass, DataDoc);
            xfr.Show();
            return "";
        }

        public String Exe_CIPSafetyEditor()
        {
            // The CIP Safety dialog is also modeless and shares the same ConnectClass and DataDoc,
            // and the method returns "" without waiting.
            CIPSafetyDialog cip = new CIPSafetyDialog(ConnectClass, DataDoc);
            cip.Show();
            return "";
        }

        public void Exe_FirmwareUpdate()
        {
            // This form is passed along with the connection and document, so the update form can
            // reach back to it while it runs modeless.
            FirmwareUpdateForm frm = new FirmwareUpdateForm(ConnectClass, DataDoc, this);
            frm.Show();
        }

        public void Exe_FirmwareMerge()
        {
            MergeFileForm frm = new MergeFileForm();
            // Unlike the editors, the merge form is modal: the call blocks until it closes.
            frm.ShowDialog();
        }
        #endregion
        private void edtorToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Exe_FirmwareEditor();
        }
        /// <summary>
        /// Builds a throwaway modal prompt and returns whatever is in its text box. Closing by the
        /// title bar instead of Ok returns the typed text as well, and an untouched box returns an
        /// empty string.
        /// </summary>
        public static string ShowDialog(string text, string caption)
        {
            Form prompt = new Form() { Width = 500, Height = 150, Text = caption, StartPosition = FormStartPosition.CenterScreen };
            Label textLabel = new Label() { Left = 50, Top = 20, Text = text };
            TextBox textBox = new TextBox() { Left = 50, Top = 50, Width = 400 };
            Button confirmation = new Button() { Text = "Ok", Left = 350, Width = 100, Top = 70 };
            confirmation.Click += (sender, e) => { prompt.Close(); };
            prompt.Controls.Add(textBox);
            prompt.Controls.Add(confirmation);
            prompt.Controls.Add(textLabel);
            // AcceptButton makes Enter close the prompt as Ok does.
            prompt.AcceptButton = confirmation;

            prompt.ShowDialog();
            return textBox.Text;
        }


        private void readFRAMToolStripMenuItem_Click(object sender, EventArgs e)
        {
            int x = 8200;
            var downloadBlockSize = 20;
            // The entered length replaces the starting value of x. If parsing fails, an error is
            // shown and nothing is read.
            if (!int.TryParse(ShowDialog("length to read", "FRam"), out x))
            {
                DiMessageHelper.ShowMessage("Invalid Value!");
                return;
            }
            byte[] buffer = new byte[x];
            byte[] pd = new byte[20];
            var timestamp = DateTime.Now;
            // Reads in blocks of 20 bytes at device offset i, and the last block copies only the
            // bytes left. For x = 45, i takes 0, 20 and 40, and the copies are 20, 20 and 5 bytes.
            for (short i = 0; i < x; i = (short)(i + downloadBlockSize))
            {
                // The out parameter replaces pd on each call, so the array allocated above is
                // never used for data.
                ConnectClass.DownloadFRamBlock(out pd, i);
                if (pd.Length != 0)
                {
                    Buffer.BlockCopy(pd, 0, buffer, i, Math.Min(downloadBlockSize, x - i));
                }
                else
                {
                    // An empty block aborts the whole read without saving, and the reported sector
                    // number is i / 20.
                    DiMessageHelper.ShowMessage("Sector " + (i / 20) + " Cannot be read!");
                    return;
                }
            }
            DataDoc.Boarding = "";
            // Shows the buffer length and the elapsed milliseconds measured from the timestamp
            // taken before the loop.
            DiMessageHelper.ShowMessage("BL " + buffer.Length + " - Time " + DateTime.Now.Subtract(timestamp).TotalMilliseconds);
            // An empty default name is passed, so the save dialog suggests no file name.
            DataDoc.SavefileRequest(buffer, "FRam Files|*.FRam", 0, "");
        }

        #region selected parameters
        private void ParametersdataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Clicks on headers (index -1) or outside the grid's rows and columns are ignored.
            if (e.RowIndex < 0 || e.RowIndex > ParametersdataGridView.Rows.Count - 1 || e.ColumnIndex < 0 || e.ColumnIndex > ParametersdataGridView.Columns.Count - 1)
                return;
            if (ParametersdataGridView.Rows[e.RowIndex].ReadOnly == true)
                return;
            // Only the first four columns (0–3) react to a double-click.
            if (e.ColumnIndex > 3)
                return;
            if (ActiveParams == null)
                return;
            // A grid row is matched to its parameter by RowID. Rows without an ActiveParams entry
            // are ignored, and Find returns the first match.
            if(!ActiveParams.Exists(item => item.RowID == e.RowIndex))
                    return;
            var par = ActiveParams.Find(item => item.RowID == e.RowIndex);
            // The calculators are offered only in PMT mode and only for parameters whose Function
            // is "Sensor".
            if (Config.FormCase == Config.ShowingCase.PMT && par.Function == "Sensor")
            {
                var cell = ParametersdataGridView.Rows[e.RowIndex].Cells["ValColumn"];
                if (par.DefParamName == "Resolution")
                {
                    // The calculator receives the parent's Einheit cast to int. On OK its solution
                    // is written to ValColumn, and CellEndEdit is called so the value goes through
                    // the same path as a typed edit.
                    ResolutionCalculator frm = new ResolutionCalculator((int)par.Parent.Einheit);
                    frm.ShowDialog();
                    if (frm.DialogResult == DialogResult.OK)
                    {
                        cell.Value = frm.solution;
                        ParametersdataGridView_CellEndEdit(sender,e);
                    }
                }
                if (par.DefParamName == "Offset")
                {
                    smx_cfg.SMXConfigPeripherie_TYP sp1 = new smx_cfg.SMXConfigPeripherie_TYP();
                    // The buffer is sized to the peripheral struct. If neither CompactCase nor
                    // ModularCase holds, it stays all zeros and a zeroed struct reaches the
                    // calculator.
                    byte[] buffer = new byte[Marshal.SizeOf(typeof(smx_cfg.SMXConfigPeripherie_TYP))];
                    if (DataDoc.CompactCase)
                        par.Parent.MyAchsBG.Achs_PeripherieStruct(Device.Cfg).CopyTo(buffer, 0);
                    // Modular configuration is first converted to the Compact layout, so both
                    // cases yield bytes in the same struct format.
                    if (DataDoc.ModularCase)
                        par.Parent.MyAchsBG.ModularToCompact_Cfg(
                            par.Parent.MyAchsBG.Achs_PeripherieStruct(Device.Cfg))
                            .CopyTo(buffer, 0);
                    // The buffer is pinned so its address stays fixed while PtrToStructure reads
                    // it, and the handle is freed straight afterwards.
                    GCHandle h = GCHandle.Alloc(buffer, GCHandleType.Pinned);
                    sp1 = (smx_cfg.SMXConfigPeripherie_TYP)Marshal.PtrToStructure(
                        h.AddrOfPinnedObject(), typeof(smx_cfg.SMXConfigPeripherie_TYP));
                    h.Free();
                    // The offset calculator gets the unpacked peripheral settings together with
                    // the parameter's axis and function IDs. On OK its Offset is written back
                    // through the CellEndEdit path, as for Resolution.
                    OffsetCalculator frm = new OffsetCalculator(sp1, par.AxisID, par.FunctionID);
                    frm.ShowDialog();
                    if (frm.DialogResult == DialogResult.OK)
                    {
                        cell.Value = frm.Offset;
                        ParametersdataGridView_CellEndEdit(sender, e);
                    }
                    
                }
            }
        }
        #endregion
        private void programToolStripMenuItem_Click_1(object sender, EventArgs e)
        {
            // Saves a copy of ProgBuffer, so later changes to the parent buffer do not touch the
            // saved bytes. The copy is made even when the device type is not Modular, in which
            // case nothing is saved.
            byte[] bf = new byte[MyParentClass.ProgBuffer.Length];
            Buffer.BlockCopy(MyParentClass.ProgBuffer, 0, bf, 0, MyParentClass.ProgBuffer.Length);
            if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
            {
                DataDoc.SavefileRequest(bf, "Program Files|*.CFD100PROG2", 0, "");
            }
        }

        private void fRamDiagToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!DataDoc.StartDevice(true, false)) return;

            if (MyParentClass.outputFilename == "")
                MyParentClass.outputFilename = "Untitled";
            // As with program reading, StartDevice and a true GotoStop are both required before
            // any FRAM access.
            if (!ConnectClass.GotoStop) return;
            int limit = 4120;
            byte[] buffer = new byte[limit];
            byte[] pd = new byte[20];
            // Each block is requested at address i + offset, so the file holds limit bytes
            // starting at that offset; limit is a multiple of 20, so every block copy is a full 20
            // bytes.
            const short offset = 4076;
            ConnectClass.CurrentProcessPercent = 0;
            ConnectClass.Transmit_State = DynEnums.ValueOf("Transmit_State.FRam", DeviceId);
            // 4120 / 20 gives 206 blocks, with i running from 0 to 4100.
            for (short i = 0; i < limit; i = (short)(i + 20))
            {
                // Integer percent after this block: at i = 0 it is 2000 / 4120 = 0, and at the
                // last block, i = 4100, it is 412000 / 4120 = 100.
                ConnectClass.CurrentProcessPercent =
                (((i + 20) * 100) / limit);
                try
                {
                    // DoEvents lets the UI repaint the progress between blocking reads, and any
                    // exception it throws is ignored so the read goes on.
                    Application.DoEvents();
                }
                catch (Exception)
                {
                }
                ConnectClass.DownloadFRamBlock(out pd, (short)(i + offset));
                if (pd.Length != 0)
                {
                    Buffer.BlockCopy(pd, 0, buffer, i, 20);
                }
                else
                {
                    // On a failed block, Transmit_State and progress are reset before the message
                    // appears, so the status bar does not stay in FRAM mode. At i = 0 the reported
                    // sector is (0 + 4076) / 20 = 203.
                    ConnectClass.Transmit_State = DynEnums.ValueOf("Transmit_State.Idle", DeviceId);
                    ConnectClass.CurrentProcessPercent = 0;

                    DiMessageHelper.ShowMessage("Sector " + ((i + offset) / 20) + " Cannot be read!");
                    return;
                }
            }
            ConnectClass.Transmit_State = DynEnums.ValueOf("Transmit_State.Idle", DeviceId);
            ConnectClass.CurrentProcessPercent = 0;

            // The suggested name follows the output filename with the extension ".FRam", built the
            // same way as the program file name.
            DataDoc.SavefileRequest(buffer, "FRam Files|*.FRam", 0, MyParentClass.GetDirectoryNameX(MyParentClass.outputFilename) + Path.GetFileNameWithoutExtension(MyParentClass.outputFilename) + ".FRam");
        }

        private void E_SendPRFcheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // The two checkboxes are coupled only while the CRC label is visible: checking one
            // checks the other and hides the label. Setting an already checked box raises no
            // CheckedChanged event, and the hidden label ends the coupling, so the two handlers do
            // not loop.
            if (E_PRFMessageCRClabel.Visible && E_SendPRFcheckBox.Checked)
            {
                E_GenerateExportcheckBox.Checked = true;
                E_PRFMessageCRClabel.Visible = false;
            }
        }

        private void E_GenerateExportcheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (E_PRFMessageCRClabel.Visible && E_GenerateExportcheckBox.Checked)
            {
                E_SendPRFcheckBox.Checked = true;
                E_PRFMessageCRClabel.Visible = false;
            }
        }

        private void sendToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            DataDoc.Boarding = FastTranslate.Translate("Sending Network Config", MyParentClass.languageID);
            // The file from the load dialog is written through UploadFRAM, and any result other
            // than Success shows a warning.
            if (ConnectClass.UploadFRAM(DataDoc.LoadfileRequest("Network Config Files|*.cfdNetwork", 0), false) !=
                     DynEnums.ValueOf("Upload_State.Success", DeviceId))
                DiMessageHelper.ShowMessage(
                    FastTranslate.Translate("cannot Send Network Config !", MyParentClass.languageID), "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            DataDoc.Boarding = "";
        }

        private void readToolStripMenuItem2_Click(object sender, EventArgs e)
        {
            DataDoc.Boarding = FastTranslate.Translate("Reading Network Config", MyParentClass.languageID);
            // The network config is read with the FRAM block download command and passed straight
            // to the save dialog with no suggested name.
            DataDoc.SavefileRequest(ConnectClass.Download(
                DynEnums.ValueOf("Command_Code.DL_REQDATABLOCK_FRAM", DeviceId)
                , 0), "Network Config Files|*.cfdNetwork", 0, "");
            DataDoc.Boarding = "";
        }

        private void SafeModetoolStripButton_Click(object sender, EventArgs e)
        {
            // Nothing happens unless a device is connected.
            if (ConnectClass.Connection_State == DynEnums.ValueOf("Connect_State.Connected", DeviceId))
            {
                if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.EncoderBox", DeviceId))
                {
                    DiMessageHelper.ShowMessage(
                        FastTranslate.Translate("This function is not avaliable by connected device type!", MyParentClass.languageID), "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                }
                else
                {
                    // The button toggles: when safe mode is off it sends a request and tells the
                    // user to confirm at the device within 15 seconds, and when it is on it exits
                    // safe mode.
                    if (!ConnectClass.Safe_Mode)
                    {
                        ConnectClass.RequestSafeMode();
                        DiMessageHelper.ShowMessage(FastTranslate.Translate("Please press the <SCP ACK> pushbutton within 15 seconds to activate safe mode", MyParentClass.languageID), "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                    else
                        ConnectClass.ExitSafeMode();
                }
            }
        }
        #region main group
        #region ProgressBar
        /// <summary>
        /// Change progress value of progress bar.
        /// </summary>
        private void ChangeProgressValue(int value)
        {
            // Fires ProgressValueChanged even when there is no progress bar. Values above Maximum
            // are capped: 120 with Maximum 100 becomes 100.
            try
            {
                if (DeviceProgressBar != null)
                {
                    // do not allow exceeding the limit
                    if (value > DeviceProgressBar.Maximum)
                        value = DeviceProgressBar.Maximum;
                    DeviceProgressBar.Value = value;
                }
                ProgressValueChanged?.Invoke(this, EventArgs.Empty);
            }
            catch (NullReferenceException)
            {
            }
        }

        /// <summary>
        /// Status bar progressbar property (progress from 0% to 100% represented as 0-100)
        /// </summary>
        public int ProgressValue
        {
            get
            {
                try
                {
                    // Returns 0 when there is no progress bar, so callers always get a number.
                    return (DeviceProgressBar != null) ? DeviceProgressBar.Value : 0;
                }
                catch (NullReferenceException)
                {
                    return 0;
                }
            }
        }
        #endregion

        #region Status bar

        #region Connection status

        private void ChangeConnectionStatus(string status)
        {
            // The label text changes only if the label exists, but the event fires either way.
            if (ConnectiontoolStripStatusLabel != null)
                ConnectiontoolStripStatusLabel.Text = status;
            ConnectionStatusChanged?.Invoke(this, EventArgs.Empty);
        }
        public string ConnectionStatus
        {
            get
            {
                // Gives "" when the label is absent, which avoids a null reference for readers of
                // the status.
                return (ConnectiontoolStripStatusLabel != null) ?
                    ConnectiontoolStripStatusLabel.Text : "";
            }
        }


        #endregion

        #region Transmission status
        private void ChangeTransmissionStatus(string status)
        {
            // Follows the same pattern as the connection label: an optional label update, then an
            // unconditional event.
            if (TransmittoolStripStatusLabel != null)
                TransmittoolStripStatusLabel.Text = status;
            TransmissionStatusChanged?.Invoke(this, EventArgs.Empty);
        }
        public string TransmissionStatus
        {
            get
            {
                return (TransmittoolStripStatusLabel != null) ?
                    TransmittoolStripStatusLabel.Text : "";
            }
        }
        #endregion

        #region Online Device status

        /// <summary>
        /// Indicate the state of the connected online device (sensor, module, ...)
        /// </summary>
        private void ChangeStatus(string status)
        {
            // Unlike the connection and transmission setters, this one does not check the label
            // for null.
            StatustoolStripStatusLabel.Text = status;
            StatusChanged?.Invoke(this, EventArgs.Empty);
        }
        public string Status
        {
            get
            {
                return (StatustoolStripStatusLabel != null) ?
                    StatustoolStripStatusLabel.Text : "";
            }
        }

        #endregion

        #region Description status

        /// <summary>
        /// Desc status hold the description parameter string if an parameter was focused.
        /// </summary>
        private void ChangeDescStatus(string status)
        {
            // Text is compared by character count against the label Width. Longer text is shown as
            // a window that moves one character per call, using the stringCnt1 and stringCnt2
            // fields kept between calls.
            DescStripStatusLabel.Text = status;

            if (status.Length > DescStripStatusLabel.Width)
            {
                // Add blank start for attendance gag
                status = "     " + status;

                // Once the start index passes the padded end, both counters reset and scrolling
                // begins again from the start.
                if (stringCnt1 >= status.Length)
                {
                    stringCnt1 = 0;
                    stringCnt2 = 0;
                }
                // Example with Width 50 and 60 characters of text (65 after padding): calls with
                // stringCnt1 from 0 to 14 show Substring(stringCnt1, 50).
                if (stringCnt1 + DescStripStatusLabel.Width < status.Length)
                {
                    DescStripStatusLabel.Text = status.Substring(stringCnt1, DescStripStatusLabel.Width);
                }
                else
                {
                    // From stringCnt1 = 15 on, the tail is shown, followed by the first stringCnt2
                    // characters. At 16 this gives 49 + 1 = 50 characters, and at 64 it gives 1 +
                    // 49. The next call reaches 65 and resets.
                    DescStripStatusLabel.Text = status.Substring(stringCnt1, (status.Length - stringCnt1)) +
                                                status.Substring(0, stringCnt2);
                    stringCnt2++;
                }
                // The label Width is fixed at 50 after the first long text, so later calls compare
                // against 50.
                DescStripStatusLabel.Width = 50;
                stringCnt1++;
            }
            else
            {
                DescStripStatusLabel.Text = status;
            }
            DescStatusChanged?.Invoke(this, EventArgs.Empty);
        }

        public string DescStatus
        {
            get
            {
                return (DescStripStatusLabel != null) ?
                    DescStripStatusLabel.Text : "";
            }
        }

        #endregion

        #region DU Status
        public void ChangeDuStatus(string status)
        {
            // Does not check for a null label; the event follows the text update.
            DUStatustoolStripStatusLabel.Text = status;
            DuStatusChanged?.Invoke(this, EventArgs.Empty);
        }

        public string DuStatus
        {
            get
            {
                return (DUStatustoolStripStatusLabel != null) ?
                    DUStatustoolStripStatusLabel.Text : "";
            }
        }
        #endregion

        #region Media Status
        public void ChangeMediaStatus(string status)
        {
            // Updates the media label, then raises MediaStatusChanged.
            MediatoolStripStatusLabel.Text = status;
            MediaStatusChanged?.Invoke(this, EventArgs.Empty);
        }

        public string MediaStatus
        {
            get
            {
                return (MediatoolStripStatusLabel != null) ?
                    MediatoolStripStatusLabel.Text : "";
            }
        }
        #endregion

        #region Lock Status
        public void ChangeLockStatus(bool status)
        {
            // The lock state is shown only through the label's visibility; its text is left
            // unchanged.
            DLocktoolStripStatusLabel.Visible = status;
            LockStatusChanged?.Invoke(this, EventArgs.Empty);
        }

        public string LockStatus
        {
            get
            {
                // The label text is reported only while the configuration or program verify flag
                // is set; otherwise the result is "".
                return (DLocktoolStripStatusLabel != null && (ConnectClass.Config_Verify || ConnectClass.Program_Verify)) ?
                    DLocktoolStripStatusLabel.Text : "";
            }
        }
        #endregion
        #endregion



        #endregion

        #region teaching
        public void Exe_SendNetworkConfig(bool SCI = false)
        {
            // The network config is sent only when SetIdleCase(true) succeeds.
            if (SetIdleCase(true))
            {
                DataDoc.SendNetworkConfig(SCI);
            }
        }
        #endregion

        public static bool IsVendor(Config.VENDOR vendor)
        {
            // Compares the vendor number from the hardlock with the enum value cast to int.
            return CHardlock.GetVendor() == (int) vendor;
        }



        /// <summary>
        /// For Modular200 this sends a CRC request, reads back the CRC table, shows it and keeps
        /// its bytes. For every caller it then builds a profile export and returns the export path,
        /// or "" when there is no configuration or a CRC step fails.
        /// </summary>
        string PMTCRC()
        {
            // The device state is recorded before the GotoStop below may change it. The later
            // branch then evaluates GotoStop or GotoRun according to this earlier state.
            int lastDeviceStatus = ConnectClass.Device_State;
            PMT_CRC_Modular crc = new PMT_CRC_Modular();
            byte[] buffer = new byte[Marshal.SizeOf(crc)];
            if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId))
            {
                if (ConnectClass.GotoStop)
                {
                    // Even after GotoStop, the exchange goes ahead only when the current send mode
                    // is one of the two in-stop modes (serial or TCP).
                    if (ConnectClass.CurrentSendMode != DynEnums.ValueOf("Send_Mode.Serial_InStop", DeviceId) && ConnectClass.CurrentSendMode != DynEnums.ValueOf("Send_Mode.TCP_InStop", DeviceId))
                    {
                        DiMessageHelper.ShowMessage(
                        FastTranslate.Translate("Please go to stop mode first!", MyParentClass.languageID), "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return "";
                    }
                    DiMessageHelper.ShowMessage(
                    FastTranslate.Translate("Sending CRC table!", MyParentClass.languageID), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    Command cmd = new Command(ConnectClass.ConnectedDeviceType, DynEnums.ValueOf("Command_Code.DL_PMT_CRC", DeviceId), (byte)0, ConnectClass.CurrentSendMode, DeviceId, false);
                    // Send_Mode is set on the new struct before it is marshalled into the
                    // command's data.
                    crc.Send_Mode = 1;
                    // send command of sending PMT CRC to PMT 200
                    IntPtr intPtrCM = Marshal.AllocHGlobal(Marshal.SizeOf(crc));
                    Marshal.StructureToPtr(crc, intPtrCM, true);
                    Marshal.Copy(intPtrCM, cmd.StopModeSendPacket.Data, 0, Marshal.SizeOf(crc));
                    Marshal.FreeHGlobal(intPtrCM);

                    DataClass.UploadState linkResult = DataClass.UploadState.None;
                    if (ConnectClass.SendCommand(ref cmd) == DynEnums.ValueOf("Command_State.Success", DeviceId))
                        linkResult = DataClass.UploadState.Success;
                    else
                        linkResult = DataClass.UploadState.Error;

                    if (linkResult != DataClass.UploadState.Success)
                    {
                        string msg = FastTranslate.Translate("Cannot send CRC table !", MyParentClass.languageID);
                        DiMessageHelper.ShowMessage(msg, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return "";
                    }
                    // The downloaded table replaces crc and is also stored as the parent's
                    // OriCRC_Table_Modular. A null result counts as a read failure.
                    crc = MyParentClass.OriCRC_Table_Modular = ConnectClass.Download_CRC_TABLE_Modular();
                    if (crc != null)
                        linkResult = DataClass.UploadState.Success;
                    else
                        linkResult = DataClass.UploadState.Error;
                    if (linkResult != DataClass.UploadState.Success)
                    {
                        string msg = FastTranslate.Translate("Cannot read CRC table !", MyParentClass.languageID);
                        DiMessageHelper.ShowMessage(msg, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return "";
                    }
                    // Each CRC value is shown in decimal and in hex through {n} and {n:X}.
                    string sMessage = string.Format(
                        FastTranslate.Translate("\nCRC for the PLC Code LDV:\t\t{0}\t(0x{0:X})\nCRC for the parameter data PDV:\t{1}\t(0x{1:X})\nCRC for the Offset Table PEV:\t{2}\t(0x{2:X})\n\n", MyParentClass.languageID)
                        , crc.CRC_LDV, crc.CRC_PDV, crc.CRC_PEV);
                    DiMessageHelper.ShowMessage(sMessage,
                        FastTranslate.Translate("Information", MyParentClass.languageID), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    // The table's bytes are written both to the local buffer used for the export
                    // and to a new ConnectClass.Crcdata array of the same size.
                    IntPtr intPtrCrc = Marshal.AllocHGlobal(Marshal.SizeOf(crc));
                    Marshal.StructureToPtr(crc, intPtrCrc, true);
                    Marshal.Copy(intPtrCrc, buffer, 0, Marshal.SizeOf(crc));
                    ConnectClass.Crcdata = new byte[Marshal.SizeOf(crc)];
                    Marshal.Copy(intPtrCrc, ConnectClass.Crcdata, 0, Marshal.SizeOf(crc));
                    Marshal.FreeHGlobal(intPtrCrc);
                }
            }
            if (lastDeviceStatus == DynEnums.ValueOf("Device_State.Stop", DeviceId))
            {
                if(ConnectClass.GotoStop)
                {
                }
            }
            else
            {
                if (ConnectClass.GotoRun)
                {
                    
                }
            }

            //Generate file
            ProfileGeneratorClass pg = new ProfileGeneratorClass();
            // The profile generator must be initialised and given the language before its profiles
            // are loaded.
            pg.Init();
            pg.languageID = MyParentClass.languageID;
            pg.LoadProfiles();
            if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId))
                pg.GetCRCData(buffer);
            string filePath = "";
            // Without a device configuration nothing is exported and the result is "".
            if(Device.Cfg!=null)
            {
                string systemName = Path.GetFileNameWithoutExtension(MyParentClass.inputFilename);
                pg.GetExportData(MyParentClass.ExportBuffer);
                pg.Export(systemName);
                // The returned path is ProfilesFolder plus the input file's base name, trimmed and
                // with spaces replaced by underscores; for example, " My Plant.x" gives
                // "My_Plant".
                filePath = pg.ProfilesFolder + systemName.Trim().Replace(' ', '_');
            }
            return filePath;
        }

        public string Exe_TriggerSafeMode()
        {
            string res = "";
            // The vendor check comes before any device type test, so for that vendor this always
            // opens the firmware editor and returns "".
            if (DialogForm.IsVendor(Config.VENDOR.ZALLEVIA))
            {
                res = Exe_FirmwareEditor();
            }
            else if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId))
                res = DataDoc.TriggerSafeMode();

            else if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId))
                res = PMTCRC();
            else if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId) || MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
                res = PMTCRC();
            return res;
        }

    }

}
