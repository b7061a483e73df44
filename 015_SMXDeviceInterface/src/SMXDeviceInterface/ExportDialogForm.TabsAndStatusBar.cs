/*
 * Connects the export dialog's menu items and keyboard shortcuts to mode switches and commands,
 * checks the conditions a send sequence needs, writes stored report bytes to disk and opens them,
 * and shows status texts in the status strip. The PMT, Export and Device menu handlers set
 * Config.FormCase and then call InitLoad(true), so the mode is in place before the form reloads.
 * DialogForm_KeyDown sends keys to the same click handlers the menus use, and some shortcuts only
 * work in Device or PMT mode. Each status setter writes its label and then raises a matching
 * event, and the paired getter returns the label text to listeners.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using ConnectionClassLibrary;
using System.Threading;
using System.Xml.Linq;
using TocExtractor;
using AlneZo;
using LibSMXReport;
using SMXDeviceInterface.Properties;


namespace SMXDeviceInterface
{
    public partial class ExportDialogForm : Form
    {
        #region "PMT Tab Control"

        /// <summary>
        /// Only gives the form focus; the PMT mode itself is switched by
        /// pMTToolStripMenuItem1_Click.
        /// </summary>
        private void pMTToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Focus();
        }

        private void pMTToolStripMenuItemOld_Click(object sender, EventArgs e)
        {
            this.Focus();
        }

        private void pMTToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // The mode is set before InitLoad(true) runs, so it is already in place when the form
            // reloads; the Export and Device handlers below follow the same order.
            Config.FormCase = Config.ShowingCase.PMT;
            InitLoad(true);
        }
        #endregion

        #region "Export Tab Control"


        private void exportToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            Config.FormCase = Config.ShowingCase.Export;
            InitLoad(true);
        }
        #endregion

        #region "Device Tab Control"


        private void deviceToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            Config.FormCase = Config.ShowingCase.Device;
            InitLoad(true);
        }
        #endregion


        #region "Cache Configuration"

        private void oKToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Clears the TrySerial setting in memory only; no Settings.Default.Save call is made
            // here.
            Settings.Default.TrySerial = "";
        }

        private void denyToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void allowToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Strips the header of ConnectionConfig.HeaderLen bytes from Device.Cfg and maps the rest
        /// onto smx_cfg.SMXTransfer_TYP_NoHeader. For example, a 1000-byte Cfg with an 8-byte
        /// header gives a 992-byte FixedBuffer. Cfg must be at least HeaderLen long, or the array
        /// size is negative and the allocation throws. FixedBuffer must be at least the marshalled
        /// struct size, or Marshal.Copy throws. For a Compact device, FixedBuffer is then replaced
        /// by the CRC-set result turned back into bytes.
        /// </summary>
        public void Exe_SaveCachedConfiguration()
        {
            Byte[] FixedBuffer = new Byte[Device.Cfg.Length - ConnectionConfig.HeaderLen];
            Buffer.BlockCopy(Device.Cfg, ConnectionConfig.HeaderLen, FixedBuffer, 0, FixedBuffer.Length);

            // The struct is read through unmanaged memory: the first sz bytes are copied into an
            // HGlobal block and PtrToStructure builds a managed object from that block.
            Int32 sz = Marshal.SizeOf(typeof(smx_cfg.SMXTransfer_TYP_NoHeader));
            IntPtr buffer = Marshal.AllocHGlobal(sz);
            Marshal.Copy(FixedBuffer, 0, buffer, sz);
            smx_cfg.SMXTransfer_TYP_NoHeader variable = (smx_cfg.SMXTransfer_TYP_NoHeader)Marshal.PtrToStructure(buffer, typeof(smx_cfg.SMXTransfer_TYP_NoHeader));
            // PtrToStructure has already copied the data into the managed struct, so the unmanaged
            // block can be freed right away.
            Marshal.FreeHGlobal(buffer);

            // DynEnums.ValueOf resolves the named device type for this DeviceId, and the connected
            // device type is compared against it.
            if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
            {
                FixedBuffer = Device.StructureToByteArray(MyParentClass.SetCRC_Compact(FixedBuffer));
            }
            else if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
            {
            }
        }

        private void configurationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Exe_SaveCachedConfiguration();
        }
        #endregion

        #region "Cache PRF"

        private void cachePRFToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }
        #endregion

        #region "Restore Files"

        private void prfToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void sMFToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }
        #endregion

        #region "DIAGNSOSIS"


        private void SetDiagMode(Boolean Lock)
        {
            if (Lock)
            {
            }
            else
            {

            }


        }





        #endregion

        #region "CRC View"

        private void readTestModularToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void modularToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void compactToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }
        #endregion


        #region "Show CRC information"

        private void showCRCToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }


        private void versionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Device.Ver.ShowDialog();
        }

        #endregion

        #region "Send Program Methods"
        /// <summary>
        /// Returns the current local time in the culture's default format inside square brackets,
        /// followed by a space. SendSeqStart uses it to prefix every log line it writes.
        /// </summary>
        private string Jetz
        {
            get
            {
                string mString2 = "[";
                DateTime timeNow = System.DateTime.Now;
                timeNow = timeNow.ToLocalTime();
                return mString2 +  timeNow.ToString() + "] ";
            }
        }

        /// <summary>
        /// Checks the conditions for a send sequence in a fixed order and stops at the first one
        /// that fails, logging a translated reason and returning false. The error and status icons
        /// are hidden first, so no earlier result stays on screen. The agreement check box is
        /// tested before anything else, and "Sequence start" is only logged once it passes.
        /// SetIdleCase(true) is attempted last, so the device is only asked to go idle after every
        /// other check has passed.
        /// </summary>
        private Boolean SendSeqStart(TextBox InLogTextBox, CheckBox InAgreementcheckBox)
        {
            ErrorpictureBox.Visible = false;
            StatuspictureBox.Visible = false;
            if (!InAgreementcheckBox.Checked)
            {
                InLogTextBox.AppendText(Jetz + FastTranslate.Translate("State/CRC change not allowed",MyParentClass.languageID) + Environment.NewLine);
                return false;
            }
            InLogTextBox.AppendText(Jetz + FastTranslate.Translate("Sequence start", MyParentClass.languageID) + Environment.NewLine);
            this.Focus();
            // In Device mode the UnknownStruct compatibility check is skipped; in every other mode
            // an unrecognised structure ends the sequence.
            if ((Config.FormCase != Config.ShowingCase.Device)&&(  Device.UnknownStruct))
            {
                InLogTextBox.AppendText(Jetz + FastTranslate.Translate("Hardware is not compatible !", MyParentClass.languageID) + Environment.NewLine);
                return false;
            }

            if (!SetIdleCase(true))
            {
                InLogTextBox.AppendText(Jetz + FastTranslate.Translate("Device should be in Idle mode!", MyParentClass.languageID) + Environment.NewLine);
                return false;
            }
            return true;
        }

        #endregion

        #region "Parameters Grid View"

        /// <summary>
        /// Calls the grid's end-edit handler directly, using the coordinates of the selected cell.
        /// This makes the end-of-edit handling run when the user leaves the tab while a cell is
        /// still selected.
        /// </summary>
        private void ParameterstabPage_Leave(object sender, EventArgs e)
        {
            if (ParametersdataGridView.CurrentCell != null)
                ParametersdataGridView_CellEndEdit(sender, new DataGridViewCellEventArgs(ParametersdataGridView.CurrentCell.ColumnIndex, ParametersdataGridView.CurrentCell.RowIndex));
        }


        public void Exe_SendProgramSubmenu()
        {
        }

        private void programToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Exe_SendProgramSubmenu();
        }
        /// <summary>
        /// The image keys "Lock" and "Unlock" must exist in the check box's image list for the icon
        /// to change.
        /// </summary>
        private void LockUnlockcheckBox_CheckStateChanged(object sender, EventArgs e)
        {
            if (((CheckBox)sender).Checked)
                ((CheckBox)sender).ImageKey = "Lock";
            else
                ((CheckBox)sender).ImageKey = "Unlock";


        }

        /// <summary>
        /// Does nothing when there is no validation report or it is empty. The default path is the
        /// input file's directory name joined to the report file name by plain string
        /// concatenation, with no separator added here. If no file is there, the user picks a save
        /// path and the bytes are written, replacing any file at that path. If a file is there, it
        /// is read and compared byte by byte: an identical file is opened as it is, while a
        /// different one makes the user pick a new path and the report is written there. The chosen
        /// file is then opened with its associated program, and any exception is shown in a message
        /// box.
        /// </summary>
        private void ValidationReportOpen_Click(object sender, EventArgs e)
        {
            if ((MyParentClass.ValidationReport != null) && (MyParentClass.ValidationReport.Length != 0))
            {
                try
                {
                    string str = MyParentClass.GetDirectoryNameX(MyParentClass.inputFilename) + MyParentClass.ValidationReportFileName;
                    if (!File.Exists(str))
                    {
                        str = DataClass.GetSaveAsPath(MyParentClass.ValidationReportFileName, MyParentClass.ValidationReportFileName, DataClass.GetReoprtType(MyParentClass.ValidationReportFileName));
                        FileStream stream = new FileStream(str, FileMode.Create, FileAccess.Write, FileShare.None);
                        stream.Write(MyParentClass.ValidationReport, 0, MyParentClass.ValidationReport.Length);
                        stream.Close();
                    }
                    else
                    {
                        FileStream stream2 = new FileStream(str, FileMode.Open, FileAccess.Read);
                        byte[] buffer = new byte[stream2.Length];
                        stream2.Read(buffer, 0, buffer.Length);
                        stream2.Close();
                        if (!DataClass.ByteArrayCompare(MyParentClass.ValidationReport, buffer))
                        {
                            str = DataClass.GetSaveAsPath(MyParentClass.ValidationReportFileName, MyParentClass.ValidationReportFileName, DataClass.GetReoprtType(MyParentClass.ValidationReportFileName));
                            FileStream stream3 = new FileStream(str, FileMode.Create, FileAccess.Write, FileShare.None);
                            stream3.Write(MyParentClass.ValidationReport, 0, MyParentClass.ValidationReport.Length);
                            stream3.Close();
                        }
                    }
                    System.Diagnostics.Process.Start(str);
                }
                catch (Exception exception)
                {
                    DiMessageHelper.ShowMessage(exception.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
        }

        /// <summary>
        /// Follows the same steps as ValidationReportOpen_Click, but for the export report and its
        /// file name.
        /// </summary>
        private void E_ExportReportOpen_Click(object sender, EventArgs e)
        {
            if ((MyParentClass.ExportReport != null) && (MyParentClass.ExportReport.Length != 0))
            {
                try
                {
                    string str = MyParentClass.GetDirectoryNameX(MyParentClass.inputFilename) + MyParentClass.ExportReportFileName;
                    if (!File.Exists(str))
                    {
                        str = DataClass.GetSaveAsPath(MyParentClass.ExportReportFileName, MyParentClass.ExportReportFileName, DataClass.GetReoprtType(MyParentClass.ExportReportFileName));
                        FileStream stream = new FileStream(str, FileMode.Create, FileAccess.Write, FileShare.None);
                        stream.Write(MyParentClass.ExportReport, 0, MyParentClass.ExportReport.Length);
                        stream.Close();
                    }
                    else
                    {
                        FileStream stream2 = new FileStream(str, FileMode.Open, FileAccess.Read);
                        byte[] buffer = new byte[stream2.Length];
                        stream2.Read(buffer, 0, buffer.Length);
                        stream2.Close();
                        if (!DataClass.ByteArrayCompare(MyParentClass.ExportReport, buffer))
                        {
                            str = DataClass.GetSaveAsPath(MyParentClass.ExportReportFileName, MyParentClass.ExportReportFileName, DataClass.GetReoprtType(MyParentClass.ExportReportFileName));
                            FileStream stream3 = new FileStream(str, FileMode.Create, FileAccess.Write, FileShare.None);
                            stream3.Write(MyParentClass.ExportReport, 0, MyParentClass.ExportReport.Length);
                            stream3.Close();
                        }
                    }
                    System.Diagnostics.Process.Start(str);
                }
                catch (Exception exception)
                {
                    DiMessageHelper.ShowMessage(exception.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
        }

        /// <summary>
        /// Follows the same steps as ValidationReportOpen_Click, but for the PMT validation report
        /// and its file name.
        /// </summary>
        private void P_PMTReportOpen_Click(object sender, EventArgs e)
        {
            if ((MyParentClass.PMTValidationReport != null) &&(MyParentClass.PMTValidationReport.Length != 0))
            {
                try
                {
                    string str = MyParentClass.GetDirectoryNameX(MyParentClass.inputFilename)+ MyParentClass.PMTValidationReportFileName;
                    if (!File.Exists(str))
                    {
                        str = DataClass.GetSaveAsPath(MyParentClass.PMTValidationReportFileName, MyParentClass.PMTValidationReportFileName, DataClass.GetReoprtType(MyParentClass.PMTValidationReportFileName));
                        FileStream stream = new FileStream(str, FileMode.Create, FileAccess.Write, FileShare.None);
                        stream.Write(MyParentClass.PMTValidationReport, 0, MyParentClass.PMTValidationReport.Length);
                        stream.Close();
                    }
                    else
                    {
                        FileStream stream2 = new FileStream(str, FileMode.Open, FileAccess.Read);
                        byte[] buffer = new byte[stream2.Length];
                        stream2.Read(buffer, 0, buffer.Length);
                        stream2.Close();
                        if (!DataClass.ByteArrayCompare(MyParentClass.PMTValidationReport, buffer))
                        {
                            str = DataClass.GetSaveAsPath(MyParentClass.PMTValidationReportFileName, MyParentClass.PMTValidationReportFileName, DataClass.GetReoprtType(MyParentClass.PMTValidationReportFileName));
                            FileStream stream3 = new FileStream(str, FileMode.Create, FileAccess.Write, FileShare.None);
                            stream3.Write(MyParentClass.PMTValidationReport, 0, MyParentClass.PMTValidationReport.Length);
                            stream3.Close();
                        }
                    }
                    System.Diagnostics.Process.Start(str);
                }
                catch (Exception exception)
                {
                    DiMessageHelper.ShowMessage(exception.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
        }

        /// <summary>
        /// PreviewKeyDown fires before the grid handles Enter, so the dirty-state handler runs
        /// while the edit is still pending.
        /// </summary>
        private void ParametersdataGridView_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
                ParametersdataGridView_CurrentCellDirtyStateChanged(sender, System.EventArgs.Empty);
        }

        /// <summary>
        /// The form is hidden and shown again with the main window as owner, so it stays attached
        /// to that window. Shown is handled once, as Windows raises it (Mono raises it on every
        /// Show).
        /// </summary>
        private void DialogForm_Shown(object sender, EventArgs e)
        {
            Shown -= DialogForm_Shown;
            // The form is hidden first and then shown again with the owner window, as the summary
            // above describes.
            this.Hide();

            Show(MyParentClass.MainWindow());
            this.RefreshWindowsOwner(false);
        }

        /// <summary>
        /// Each test compares the whole KeyData value, modifiers included, so Shift+F5 does not
        /// also match F5 and Ctrl+Shift+S does not also match Ctrl+S. Since KeyData holds a single
        /// value, at most one branch runs for each key press. SuppressKeyPress keeps a handled key
        /// from reaching the focused control. The KeyEventArgs object is passed on to the click
        /// handlers as plain EventArgs.
        /// </summary>
        private void DialogForm_KeyDown(object sender, KeyEventArgs e)
        {


            if (e.KeyData == Keys.F9)
            {
                settingsToolStripMenuItem_Click(sender, e);
                e.SuppressKeyPress = true;
            }

            if (e.KeyData == Keys.F10)
            {
                connectToolStripMenuItem_Click(sender, e);
                e.SuppressKeyPress = true;
            }

            if (e.KeyData == Keys.F11)
            {
                disconnectToolStripMenuItem_Click(sender, e);
                e.SuppressKeyPress = true;
            }

            if (e.KeyData == Keys.F5)
            {
                runToolStripMenuItem_Click(sender, e);
                e.SuppressKeyPress = true;
            }

            if (e.KeyData == (Keys.Shift | Keys.F5))
            {
                stopToolStripMenuItem_Click(sender, e);
                e.SuppressKeyPress = true;
            }

            if (e.KeyData == Keys.F4)
            {
                diagnosisToolStripMenuItem_Click(sender, e);
                e.SuppressKeyPress = true;
            }
            if (e.KeyData == Keys.F3)
            {
                scopeToolStripMenuItem_Click(sender, e);
                e.SuppressKeyPress = true;
            }

            if (e.KeyData == (Keys.Alt | Keys.X))
            {
                exitToolStripMenuItem_Click(sender, e);
                e.SuppressKeyPress = true;
            }

            // Save, Save As, Undo, Change Value (F2) and Select All only work in Device and PMT
            // mode; in any other mode, Export included, only the global keys above apply.
            switch (Config.FormCase)
            {
                case Config.ShowingCase.Device:
                case Config.ShowingCase.PMT:

                    if (e.KeyData == (Keys.Control | Keys.S))
                    {
                        saveToolStripMenuItem_Click(sender, e);
                        e.SuppressKeyPress = true;
                    }

                    if (e.KeyData == (Keys.Control | Keys.Shift | Keys.S))
                    {
                        saveAsToolStripMenuItem_Click(sender, e);
                        e.SuppressKeyPress = true;
                    }

                    if (e.KeyData == (Keys.Control | Keys.Z))
                    {
                        undoSelectedToolStripMenuItem_Click(sender, e);
                        e.SuppressKeyPress = true;
                    }

                    if (e.KeyData == Keys.F2)
                    {
                        changeValueToolStripMenuItem_Click(sender, e);
                        e.SuppressKeyPress = true;
                    }

                    if (e.KeyData == (Keys.Control | Keys.A))
                    {
                        selectAllToolStripMenuItem_Click(sender, e);
                        e.SuppressKeyPress = true;
                    }
                    break;
            }
            // Ctrl+O for opening a file works only in PMT mode.
            switch (Config.FormCase)
            {
                case Config.ShowingCase.PMT:
                    if (e.KeyData == (Keys.Control | Keys.O))
                    {
                        openToolStripMenuItem_Click(sender, e);
                        e.SuppressKeyPress = true;
                    }
                    break;
            }
        }



        #region "DEVICE CONTROL"

        /// <summary>
        /// Is true only when both the Read menu and its program entry are enabled, so disabling
        /// either menu item also turns this off.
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
        }

        private void DL_programToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Exe_ReadProgramSubmenu();
        }
        #endregion



        private void E_ValidateSavecheckBox_CheckedChanged(object sender, EventArgs e)
        {

        }
        private void completeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Focus();
        }

        /// <summary>
        /// Passes the stored file name to the shell; any failure, such as a missing file, is caught
        /// and ignored without a message, unlike the other report openers.
        /// </summary>
        private void P_CompleteReportOpen_Click(object sender, EventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(MyParentClass.PMTCompleteReportFileName);
            }
            catch { }
        }

        private void writeCompactToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }



        #endregion

        #region "Other Modules Start"

        public String Exe_FirmwareEditor()
        {
            return "";
        }

        private void edtorToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Exe_FirmwareEditor();
        }

        /// <summary>
        /// Get smart String
        /// </summary>
        public static string ShowDialog(string text, string caption)
        {
            Form prompt = new Form()
            {
                Width = 500,
                Height = 150,
                Text = caption,
                StartPosition = FormStartPosition.CenterScreen
            };
            Label textLabel = new Label() { Left = 50, Top = 20, Text = text };
            TextBox textBox = new TextBox() { Left = 50, Top = 50, Width = 400 };
            Button confirmation = new Button() { Text = "Ok", Left = 350, Width = 100, Top = 70 };
            // OK only closes the prompt and sets no DialogResult, so closing the window any other
            // way also returns the typed text; the caller cannot tell the two apart.
            confirmation.Click += (sender, e) => { prompt.Close(); };
            prompt.Controls.Add(textBox);
            prompt.Controls.Add(confirmation);
            prompt.Controls.Add(textLabel);
            prompt.AcceptButton = confirmation;

            prompt.ShowDialog();
            return textBox.Text;
        }

        /// <summary>
        /// Asks for a read length. Non-numeric input shows "Invalid Value!" and returns. A parsed
        /// negative number makes the byte array allocation throw an OverflowException.
        /// </summary>
        private void readFRAMToolStripMenuItem_Click(object sender, EventArgs e)
        {
            int len = 8200;
            if (!int.TryParse(ShowDialog("length to read", "FRam"), out len))
            {
                DiMessageHelper.ShowMessage("Invalid Value!");
                return;
            }
            byte[] DummyBuffer = new byte[len];
            byte[] Response = new byte[20];

            DateTime dt = System.DateTime.Now;

        }
        #endregion


        #region "DataGridView Handlers"

        #region "Parameters Table"

        /// <summary>
        /// Stops unless every condition holds: the indices are inside the grid (header clicks give
        /// -1), the row is not read-only, the column is 0 to 3, ActiveParamsExp exists, and some
        /// layout entry has a RowID equal to the clicked row. Find returns the first entry with
        /// that RowID.
        /// </summary>
        private void ParametersdataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (!((e.RowIndex >= 0) && (e.RowIndex <= ParametersdataGridView.Rows.Count - 1) && (e.ColumnIndex >= 0) && (e.ColumnIndex <= ParametersdataGridView.Columns.Count - 1))) return;
            if (ParametersdataGridView.Rows[e.RowIndex].ReadOnly == true) return;
            if (e.ColumnIndex > 3) return;
            if (ActiveParamsExp == null)
                return;
            if (!ActiveParamsExp.Exists(item => item.RowID == e.RowIndex)) return;
            ExportLayoutObject mSelectedId = ActiveParamsExp.Find(item => item.RowID == e.RowIndex);

        }

        #endregion

        #endregion


        /// <summary>
        /// Copies ProgBuffer into a new array, so later work on DeviceProgram leaves the parent's
        /// buffer unchanged.
        /// </summary>
        private void programToolStripMenuItem_Click_1(object sender, EventArgs e)
        {
            Byte[] DeviceProgram = new Byte[MyParentClass.ProgBuffer.Length];
            Buffer.BlockCopy(MyParentClass.ProgBuffer, 0, DeviceProgram, 0, MyParentClass.ProgBuffer.Length);

            if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
            {
            }
        }

        private void fRamDiagToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }
        #region "PRF Export Control Methoden"

        /// <summary>
        /// While the CRC message is visible, checking this box also checks the export box. That
        /// triggers the export box's handler at once, and it finds this box already checked, so no
        /// further event is raised. The label is hidden either way, and after that the two boxes
        /// are independent.
        /// </summary>
        private void E_SendPRFcheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (E_PRFMessageCRClabel.Visible)
                if (E_SendPRFcheckBox.Checked)
                {
                    E_GenerateExportcheckBox.Checked = true;
                    E_PRFMessageCRClabel.Visible = false;
                }
        }

        /// <summary>
        /// Mirrors E_SendPRFcheckBox_CheckedChanged: while the CRC message is visible, checking
        /// this box also checks the PRF box and hides the message, which then unlinks the two
        /// boxes.
        /// </summary>
        private void E_GenerateExportcheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (E_PRFMessageCRClabel.Visible)
                if (E_GenerateExportcheckBox.Checked)
                {
                    E_SendPRFcheckBox.Checked = true;
                    E_PRFMessageCRClabel.Visible = false;
                }
        }
        #endregion

        #region "Export Handlers"

        private void sendToolStripMenuItem1_Click(object sender, EventArgs e)
        {

        }
        #endregion

        #region "PMT Handlers"


        private void readToolStripMenuItem2_Click(object sender, EventArgs e)
        {
        }
        #endregion

        #region "StatusStrip Methods"

        #region "Device Progress Methods"


        #region "Device Progress Bar"
        /// <summary>
        /// Sets the progress bar value and then raises ProgressValueChanged, so listeners can read
        /// ProgressValue. Only a NullReferenceException is caught here; a value outside the bar's
        /// Minimum to Maximum range still throws ArgumentOutOfRangeException to the caller.
        /// </summary>
        private void ChangeProgressValue(int value)
        {
            try
            {
                if (DeviceProgressBar != null)
                    DeviceProgressBar.Value = value;
                if (ProgressValueChanged != null)
                    ProgressValueChanged(this, System.EventArgs.Empty);
            }
            catch (NullReferenceException) { }
        }

        /// <summary>
        /// Returns 0 when the progress bar does not exist, so listeners never have to check for
        /// null.
        /// </summary>
        public int ProgressValue
        {
            get
            {
                try
                {
                    return DeviceProgressBar != null ? DeviceProgressBar.Value : 0;
                }
                catch (NullReferenceException)
                {
                    return 0;
                }
            }
        }
        #endregion

        #endregion

        #region "Device Status Bar"
        /// <summary>
        /// Writes the connection label, if it exists, and then raises ConnectionStatusChanged; the
        /// getter below returns "" when the label is missing.
        /// </summary>
        private void ChangeConnectionStatus(string status)
        {
            if (ConnectiontoolStripStatusLabel != null)
                ConnectiontoolStripStatusLabel.Text = status;
            if (ConnectionStatusChanged != null)
                ConnectionStatusChanged(this, System.EventArgs.Empty);
        }
        public string ConnectionStatus
        {
            get
            {
                return ConnectiontoolStripStatusLabel != null ? ConnectiontoolStripStatusLabel.Text : "";
            }
        }

        /// <summary>
        /// Follows the same pattern for the transmission label and TransmissionStatusChanged.
        /// </summary>
        private void ChangeTransmissionStatus(string status)
        {
            if (TransmittoolStripStatusLabel != null)
                TransmittoolStripStatusLabel.Text = status;
            if (TransmissionStatusChanged != null)
                TransmissionStatusChanged(this, System.EventArgs.Empty);
        }
        public string TransmissionStatus
        {
            get
            {
                return TransmittoolStripStatusLabel != null ? TransmittoolStripStatusLabel.Text : "";
            }
        }

        /// <summary>
        /// Unlike the two setters above, this writes StatustoolStripStatusLabel without first
        /// checking it for null.
        /// </summary>
        private void ChangeStatus(string status)
        {
            StatustoolStripStatusLabel.Text = status;
            if (StatusChanged != null)
                StatusChanged(this, System.EventArgs.Empty);
        }
        public string Status
        {
            get
            {
                return StatustoolStripStatusLabel != null ? StatustoolStripStatusLabel.Text : "";
            }
        }
        /// <summary>
        /// Scrolls a long description by one character on each call, marquee style. The fields
        /// stringCnt1 and stringCnt2 hold the scroll position between calls, and the text length in
        /// characters is compared with the label's Width value. Five spaces are put in front as a
        /// gap, and the Width is set to 50 after each pass. For example, a 60-character text padded
        /// to 65: at offsets 0 to 14 it shows 50 characters from the offset. At offset 15 it shows
        /// the last 50 characters. At offset 16 it shows 49 characters from the end plus 1 from the
        /// start, and so on up to offset 64. At offset 65 both counters reset to 0.
        /// </summary>
        private void ChangeDescStatus(string status)
        {
            DescStripStatusLabel.Text = status;
            if (status.Length > DescStripStatusLabel.Width)
            {
                status = "     " + status;
                // Resets both counters once the offset reaches the padded length, so the scroll
                // starts again from the beginning.
                if (stringCnt1 >= status.Length) { stringCnt1 = 0; stringCnt2 = 0; }

                if (stringCnt1 + (DescStripStatusLabel.Width) < status.Length)
                {
                    DescStripStatusLabel.Text = status.Substring(stringCnt1, DescStripStatusLabel.Width);
                }
                else
                {
                    // Near the end, the tail from stringCnt1 is joined to the first stringCnt2
                    // characters, so the shown text keeps wrapping around.
                    DescStripStatusLabel.Text = status.Substring(stringCnt1, status.Length - stringCnt1) + status.Substring(0, stringCnt2);
                    stringCnt2++;
                }
                DescStripStatusLabel.Width = 50;

                stringCnt1++;
            }
            else
            {
                DescStripStatusLabel.Text = status;
            }

            if (DescStatusChanged != null)
                DescStatusChanged(this, System.EventArgs.Empty);
        }
        public string DescStatus
        {
            get
            {
                return DescStripStatusLabel != null ? DescStripStatusLabel.Text : "";
            }
        }
        /// <summary>
        /// Public setter for the DU label, which also raises DuStatusChanged for listeners.
        /// </summary>
        public void ChangeDuStatus(string status)
        {
            DUStatustoolStripStatusLabel.Text = status;
            if (DuStatusChanged != null)
                DuStatusChanged(this, System.EventArgs.Empty);
        }

        public void ChangeMediaStatus(string status)
        {
            MediatoolStripStatusLabel.Text = status;
            if (MediaStatusChanged != null)
                MediaStatusChanged(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Shows or hides the lock label instead of changing its text, and then raises
        /// LockStatusChanged.
        /// </summary>
        public void ChangeLockStatus(Boolean status)
        {
            DLocktoolStripStatusLabel.Visible = status;
            if (LockStatusChanged != null)
                LockStatusChanged(this, System.EventArgs.Empty);
        }
        #endregion

        #endregion

        #region "Converters"


        /// <summary>
        /// Every DialogForm converts to null through this implicit operator, so the result of any
        /// such conversion has to be checked for null before use.
        /// </summary>
        public static implicit operator ExportDialogForm(DialogForm v)
        {
            return null;
        }

        #endregion

        /// <summary>
        /// The components container is only disposed when disposing is true, that is, during an
        /// explicit Dispose and not during finalization; the base form is disposed in both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

    }

}
