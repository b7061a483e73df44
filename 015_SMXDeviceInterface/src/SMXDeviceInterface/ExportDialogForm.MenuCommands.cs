/*
 * Carries out the menu, toolbar and context-menu commands of the parameter export form. Click
 * handlers mostly forward to Exe_ methods or private helpers, which read and write state held on
 * MyParentClass (language, password hash, lock and dirty flags, PRF and SMF buffers) and on Device
 * (configuration bytes and their backup). After a change, many handlers call
 * ElementstreeView_AfterSelect(null, null) to refresh the parameter view. A status timer sets menu
 * enabled and visible flags on each tick and updates the status texts. DeviceLock and
 * Device_DU_Lock switch overlapping sets of device menu items on or off and raise change events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using ConnectionClassLibrary;
using SimplePackage;
using static SMXDeviceInterface.DataClass;
using TocExtractor;
using Diagnosis;
using Scope;
using static ConnectionClassLibrary.ConnectionConfig;
using System.Runtime.InteropServices;
using AlneZo;

namespace SMXDeviceInterface
{
    public partial class ExportDialogForm : Form
    {
        #region My own methods

        /// <summary>
        /// Closes the form after asking the user, unless the caller passes true or false to decide
        /// directly. With null, a save prompt appears when the configuration bytes differ from
        /// their backup or the data is marked dirty, except in the Device form case; otherwise a
        /// plain exit confirmation appears. If closing goes ahead, the compilation helper is
        /// cleared, the closing flags are set and, except in the SafePMT case, the parent is asked
        /// to finalize.
        /// </summary>
        public void Exit(bool? ShouldClose = null)
        {

            string Str;
            string StrLocalized;
            string StrCaption;

            Str = "Do you want to Exit ?";
            StrLocalized = FastTranslate.Translate(Str, MyParentClass.languageID);

            StrCaption = "Exit";
            StrCaption = FastTranslate.Translate(StrCaption, MyParentClass.languageID);

            // Only a null argument leads to a prompt; both branches below assign ShouldClose, so
            // it always has a value by the time it is cast further down.
            if (ShouldClose == null)
                if ((!DataClass.ByteArrayCompare(Device.Cfg, Device.BakCfg)
                    || MyParentClass.DataIsDirty) && Config.FormCase != Config.ShowingCase.Device)
                {
                    DialogResult result;
                    string StrSave;


                    StrSave = "Do you want to save the changes?";
                    StrSave = FastTranslate.Translate(StrSave, MyParentClass.languageID);

                    StrCaption = "Save";
                    StrCaption = FastTranslate.Translate(StrCaption, MyParentClass.languageID);

                    // The answer only decides whether to close. Yes and No both set ShouldClose to
                    // true, and no saving happens in this method; Cancel keeps the form open
                    // unless ForceClose is already set on the parent.
                    result = DiMessageHelper.ShowMessage(StrSave, StrCaption
                        , MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                    ShouldClose = true;
                    if (result == DialogResult.Cancel 
                        && !MyParentClass.ForceClose)
                        ShouldClose = false;
                }
                else
                {

                    // In the Device case ForceClose is set here, so the exit confirmation below is
                    // skipped and the form closes without asking.
                    if (Config.FormCase == Config.ShowingCase.Device)
                        MyParentClass.ForceClose = true;
                    if (!MyParentClass.ForceClose)
                        ShouldClose = DiMessageHelper.ShowMessage(FastTranslate.Translate(StrLocalized, MyParentClass.languageID)
                        , StrCaption
                        , MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
                    else ShouldClose = true;
                }
            if ((bool)ShouldClose)
            {
                MyParentClass.CompilationHelper.Clear();

                // Both flags are set before FinalizeRequest, so they are already in place while
                // the parent finalizes.
                closingPending = true;
                Finilized = true;
                if (Config.FormCase != Config.ShowingCase.SafePMT)
                MyParentClass.FinalizeRequest();
            }
        }

        /// <summary>
        /// Sets or clears the value lock from a password dialog, and changes nothing when the
        /// dialog is not confirmed with OK. Only the stored MD5 hash is kept, never the password
        /// itself.
        /// </summary>
        void LockValues()
        {
            PasswordForm form;
            form = new PasswordForm(MyParentClass.languageID);
            form.ShowDialog();
            if (form.DialogResult == DialogResult.OK)
            {
                // Trim is used only to test for emptiness, so a password of spaces alone counts as
                // empty. A password such as " ab " is hashed as typed, spaces included.
                if (form.PasstextBox.Text.Trim().Length == 0)
                {
                    // An empty password removes the lock and the stored hash. Unlike the branch
                    // below, this branch does not set DataIsDirty.
                    MyParentClass.PasswordHash = "";
                    MyParentClass.IsValuesLocked = false;
                }
                else
                {
                    MyParentClass.PasswordHash = CryptoProvider.CalculateHashMD5(form.PasstextBox.Text);
                    MyParentClass.IsValuesLocked = true;
                    MyParentClass.DataIsDirty = true;
                }

            }
        }
        /// <summary>
        /// Behaves differently for each form case. In PMT it checks a typed password against the
        /// stored hash and then unlocks editing in this form. In Export it asks for confirmation
        /// and then clears the parent's IsValuesLocked flag. No other form case does anything here.
        /// </summary>
        void UnLockValues()
        {
            string Str;
            if (Config.FormCase == Config.ShowingCase.PMT)
            {
                PasswordForm form;
                form = new PasswordForm(MyParentClass.languageID);
                form.ShowDialog();

                if (form.DialogResult == DialogResult.OK)
                    if (MyParentClass.PasswordHash == CryptoProvider.CalculateHashMD5(form.PasstextBox.Text) || CHardlock.IsDevelooper())
                    {
                        // The PMT branch clears only this form's Locked flag, leaving
                        // MyParentClass.IsValuesLocked unchanged. The status timer reads Locked in
                        // the PMT case to enable the lock item.
                        Locked = false;
                        toolStripMenuItem9.Visible = unlockValuesToolStripMenuItem.Visible = false;
                        lockValuesToolStripMenuItem.Visible = true;
                        // Runs the tree's AfterSelect handler with null arguments, the same
                        // refresh step used after the other edits in this class, so the view is
                        // rebuilt with Locked cleared.
                        ElementstreeView_AfterSelect(null, null);
                        // Enables every undo and reset-to-original item, in both the main menu and
                        // the context menu, once values are unlocked.
                        undoSelectedToolStripMenuItem.Enabled = UndoselectedtoolStripMenuItemContext.Enabled
                            = undoGlobalToolStripMenuItem.Enabled = undoGlobalToolStripMenuItemContext.Enabled
                                = resetToOriginalSelectedToolStripMenuItem.Enabled
                                = resetToOriginalSelectedToolStripMenuItemContext.Enabled
                                = resetToOriginalGlobalToolStripMenuItem.Enabled
                                = resetToOriginalGlobalToolStripMenuItemContext.Enabled = true;
                    }
                    else DiMessageHelper.ShowMessage(FastTranslate.Translate(
                        "Wrong password!", MyParentClass.languageID), this.Name
                        , MessageBoxButtons.OK, MessageBoxIcon.Warning);

            }
            if (Config.FormCase == Config.ShowingCase.Export)
            {
                string StrErr;

                StrErr = "This will unlock values for editing in PMT. Are you sure?";
                Str = string.Format(FastTranslate.Translate(StrErr, MyParentClass.languageID));
                if (DiMessageHelper.ShowMessage(Str, FastTranslate.Translate("Warning", MyParentClass.languageID)
                    , MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                {
                    MyParentClass.IsValuesLocked = false;
                    lockValuesToolStripMenuItem.Text = FastTranslate.Translate("Lock Values", MyParentClass.languageID);
                }
            }
        }
        #endregion
        #region menuStrip1 events

        #region File
        /// <summary>
        /// Lets the user pick a PMT package, binary or PeXml file, then loads it through the
        /// parent. Cancelling returns before any filename is changed.
        /// </summary>
        private void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg;
            dlg = new OpenFileDialog();
            dlg.Filter = "All supported files|*.pmt;*.cfd;*.pexml|PMT Package|*.pmt|Binary Files|*.cfd|PeXml Files|*.pexml|All files (*.*)|*.*";
            if (dlg.ShowDialog() == DialogResult.Cancel)
                return;
            // The chosen path becomes both the input and the output filename.
            MyParentClass.outputFilename = MyParentClass.inputFilename = dlg.FileName;
            // InitLoad(true) runs only when Init reports success. The tree refresh below runs
            // either way, including after a failed load.
            if (MyParentClass.Init())
                InitLoad(true);
            ElementstreeView_AfterSelect(sender,null);
        }

        private void saveToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void saveAsToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Exit();
        }

        #endregion

        #region Edit

        private void selectAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ParametersdataGridView.SelectAll();
        }

        #region Undo
        private void undoSelectedToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Undo(false);
        }

        private void undoGlobalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Undo(true);
        }
        #endregion
        #endregion

        #region Tools

        #region Settings

        public bool CanExe_Settings
        {
            get
            {
                return false;
            }
        }

        public void Exe_Settings()
        {
        }

        private void settingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Exe_Settings();
            this.Focus();
        }

        #endregion

        #region Run
        /// <summary>
        /// Pauses or resumes the diagnosis and scope controls, skipping whichever is null. Pausing
        /// always holds both. Resuming releases a control only while its mode flag (IsInDiag or
        /// IsInScope) is true, so a control that is not in use stays held.
        /// </summary>
        public void HoldAll(bool value=true)
        {
            if (value)
            {
                if (DiagnosisControl != null) DiagnosisControl.Hold = true;
                if (ScopeControl != null) ScopeControl.Hold = true;
            }
            else
            {
                if (IsInDiag)
                    if (DiagnosisControl != null) DiagnosisControl.Hold = false;
                if (IsInScope)
                    if (ScopeControl != null) ScopeControl.Hold = false;
            }
        }

        public bool CanExe_Run
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Shows the message from the out overload only when that overload reports failure.
        /// </summary>
        public void Exe_Run()
        {
            string Message;
            if (!Exe_Run(out Message))
                DiMessageHelper.ShowMessage(Message);
        }
        /// <summary>
        /// Holds the live controls on entry and releases them before returning, so any run step
        /// between the two calls happens with both displays paused. The result starts as success
        /// with an empty message.
        /// </summary>
        public bool Exe_Run(out string message)
        {
            message = "";
            bool ans = true;

            HoldAll(true);


            HoldAll(false);
            return ans;
        }

        private void runToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Exe_Run();
            this.Focus();
        }
        #endregion

        #region Stop

        private void stopToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Focus();
        }
        #endregion

        #region Connect

        /// <summary>
        /// Reports true, unlike the other CanExe_ properties in this class, which all return false.
        /// </summary>
        public bool CanExe_Connect
        {
            get
            {
                return true;
            }
        }
        public string Password
        {
            get;
            set;
        }
        public bool SCXSerialDialog
        {
            get;
            set;
        }

        private void connectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Focus();
        }
        #endregion

        #region Disconntect
        public bool CanExe_Disconnect
        {
            get
            {
                return false;
            }
        }
        public void Exe_Disconnect()
        {
        }

        private void disconnectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Exe_Disconnect();
            this.Focus();
        }
        #endregion

        #region SendConfig
        public bool CanExe_SendConfig
        {
            get
            {
                return false;
            }
        }
        public void Exe_SendConfig(bool useDynamicDesc=false,AlneZo.SharedEnums.ReportFileType? fileType=null)
        {
            string Str;
        }

        private void sendConfigToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Exe_SendConfig();
            this.Focus();
        }

        #endregion

        #endregion

        #region Tools
        #region Reset to Original
        private void resetToOriginalSelectedToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ResetToOrigin(false);
        }

        private void resetToOroginalGlobalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ResetToOrigin(true);
        }

        #endregion

        #region Lock/Uunlock
        private void lockValuesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            LockValues();
        }

        private void unlockValuesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            UnLockValues();
        }
        #endregion

        #region Diagnosis
        public void Exe_Diagnosis()
        {
        }
        private void diagnosisToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Exe_Diagnosis();
            this.Focus();
        }
        #endregion

        #region Scope
        public bool CanExe_Scope
        {
            get
            {
                return false;
            }
        }
        public void Exe_Scope()
        {
            this.Focus();
        }

        private void scopeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Exe_Scope();
        }
        #endregion

        #region GeneratePMTReport
        public bool CanExe_GeneratePMTReport
        {
            get
            {
                return false;
            }
        }
        public bool IsVisible_GeneratePMTReport
        {
            get
            {
                return false;
            }
        }
        public void Exe_GeneratePMTReport(bool useDynamicDesc = false, AlneZo.SharedEnums.ReportFileType? fileType = null)
        {
            string Str;
        }
        private void generatePMTReportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Exe_GeneratePMTReport();
            this.Focus();
        }
        #endregion

        #region GenerateReport
        public bool CanExe_GenerateReport
        {
            get
            {
                return false;
            }
        }
        public bool IsVisible_GenerateReport
        {
            get
            {
                return false;
            }
        }
        public void Exe_GenerateReportOld (AlneZo.SharedEnums.ReportFileType? fileType=null)
        {
            string Str;
        }
        private void generateReportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Exe_GenerateReportOld();
            this.Focus();
        }
        #endregion

        #region SendPRFTable
        public bool CanExe_SendPRFTable
        {
            get
            {
                return false;
            }
        }
        public bool IsVisible_SendPRFTable
        {
            get
            {
                return false;
            }
        }
        public void Exe_SendPRFTable()
        {
        }
        private void sendPRFTableToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Exe_SendPRFTable();
            this.Focus();
        }
        #endregion

        #region SendPDFTable
        public bool CanExe_SendPDFTable
        {
            get
            {
                return false;
            }
        }
        public bool IsVisible_SendPDFTable
        {
            get
            {
                return false;
            }
        }
        public void Exe_SendPDFTable()
        {
        }
        private void sendPDFTableToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Exe_SendPDFTable();
            this.Focus();
        }
        #endregion

        #region SendSMFTable
        public bool CanExe_SendSMFTable
        {
            get
            {
                return false;
            }
        }
        public bool IsVisible_SendSMFTable
        {
            get
            {
                return false;
            }
        }
        public void Exe_SendSMFMartix()
        {
        }
        private void sendSMFMartixToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Exe_SendSMFMartix();
            this.Focus();
        }

        #endregion

        #region LockConfig
        public bool CanExe_LockConfig
        {
            get
            {
                return false;
            }
        }
        public bool IsVisible_LockConfig
        {
            get
            {
                return false;
            }
        }
        public void Exe_LockConfig()
        {
            string Str;
        }
        private void lockConfigToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Exe_LockConfig();
            this.Focus();
        }
        #endregion

        private void recoverFromDeviceToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }
        #region Supporing Events


        /// <summary>
        /// Stores the device lock flag and turns the listed device menu items off when Lock is true
        /// and back on when it is false. Afterwards it raises Device_LockChanged if any handler is
        /// attached.
        /// </summary>
        public void DeviceLock(bool Lock = true)
        {
            DeviceLocked = Lock;

            // The list overlaps with the one in Device_DU_Lock but also holds run, stop and
            // disconnect, and leaves out sendSerial. Because the shared items are assigned
            // directly, whichever of the two methods runs last decides their state;
            // DeviceLock(false) re-enables them even while the DU lock is set.
            runToolStripMenuItem.Enabled
                = stopToolStripMenuItem.Enabled
                = disconnectToolStripMenuItem.Enabled
                = UL_configurationToolStripMenuItem.Enabled
                = UL_pRFTableToolStripMenuItem.Enabled
                = UL_pDFTableToolStripMenuItem.Enabled
                = UL_sMFMatrixToolStripMenuItem.Enabled
                = DL_configurationToolStripMenuItem.Enabled
                = DL_pRFTableToolStripMenuItem.Enabled
                = DL_pDFTableToolStripMenuItem.Enabled
                = DL_sMFMatrixToolStripMenuItem.Enabled
                = generateExportToolStripMenuItem.Enabled
                = validateAndSaveToolStripMenuItem.Enabled
                = generatePMTReportToolStripMenuItem.Enabled
                = generateReportToolStripMenuItem.Enabled
                = lockConfigToolStripMenuItem.Enabled
                = sendConfigToolStripMenuItem.Enabled
                = recoverFromDeviceToolStripMenuItem.Enabled
                = sendToolStripMenuItem.Enabled
                = readToolStripMenuItem.Enabled
                = sendPRFTableToolStripMenuItem.Enabled
                = sendPDFTableToolStripMenuItem.Enabled
                = sendSMFMartixToolStripMenuItem.Enabled 
                = prfSmfCRCToolStripMenuItem.Enabled = !Lock;
            if (Device_LockChanged != null)
                Device_LockChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Stores the DU lock flag and switches its item list in the same way as DeviceLock, then
        /// raises Device_DU_LockChanged if handled. Run, stop and disconnect are left as they are,
        /// and sendSerial is included.
        /// </summary>
        public void Device_DU_Lock(bool Lock=true)
        {
            Device_DU_Locked = Lock;
            UL_configurationToolStripMenuItem.Enabled
                = UL_pRFTableToolStripMenuItem.Enabled
                = UL_pDFTableToolStripMenuItem.Enabled
                = UL_sMFMatrixToolStripMenuItem.Enabled
                = DL_configurationToolStripMenuItem.Enabled
                = DL_pRFTableToolStripMenuItem.Enabled
                = DL_pDFTableToolStripMenuItem.Enabled
                = DL_sMFMatrixToolStripMenuItem.Enabled
                = generateExportToolStripMenuItem.Enabled
                = validateAndSaveToolStripMenuItem.Enabled
                = generatePMTReportToolStripMenuItem.Enabled
                = generateReportToolStripMenuItem.Enabled
                = lockConfigToolStripMenuItem.Enabled
                = sendConfigToolStripMenuItem.Enabled
                = sendSerialToolStripMenuItem.Enabled
                = recoverFromDeviceToolStripMenuItem.Enabled
                = sendToolStripMenuItem.Enabled 
                = readToolStripMenuItem.Enabled
                = sendPRFTableToolStripMenuItem.Enabled
                = sendPDFTableToolStripMenuItem.Enabled
                = sendSMFMartixToolStripMenuItem.Enabled 
                = prfSmfCRCToolStripMenuItem.Enabled = !Lock;

            if (Device_DU_LockChanged != null)
                Device_DU_LockChanged(this, EventArgs.Empty);
        }
        #region ReadConfigSubmenu
        /// <summary>
        /// Derived from the enabled state of two menu items, so it follows whatever DeviceLock or
        /// Device_DU_Lock last set rather than keeping a flag of its own.
        /// </summary>
        public bool CanExe_ReadConfigSubmenu
        {
            get
            {
                return readToolStripMenuItem.Enabled && DL_configurationToolStripMenuItem.Enabled;
            }
        }
        public void Exe_ReadConfigSubmenu()
        {
        }
        private void DL_configurationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Exe_ReadConfigSubmenu();
        }
        private void DL_pRFTableToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void DL_sMFMatrixToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }
        #endregion

        #region SendConfigSubmenu
        /// <summary>
        /// Like CanExe_ReadConfigSubmenu, this reads the current Enabled state of the send menu and
        /// its configuration item.
        /// </summary>
        public bool CanExe_SendConfigSubmenu
        {
            get
            {
                return sendToolStripMenuItem.Enabled && UL_configurationToolStripMenuItem.Enabled;
            }
        }
        public void Exe_SendConfigSubmenu()
        {
        }
        private void UL_configurationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Exe_SendConfigSubmenu();
        }

        private void UL_pRFTableToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }

        private void UL_sMFMatrixToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }
        #endregion
        #endregion
        #endregion

        #region Timer


        /// <summary>
        /// Returns the value last assigned, if any. Before any assignment it returns false whether
        /// or not DiagnosisControl exists. The setter takes a plain bool, so once set the backing
        /// field can't return to unset through this property.
        /// </summary>
        public bool IsInDiag
        {
            get
            {
                if (_isInDiag.HasValue)
                    return _isInDiag.Value;
                else if (DiagnosisControl == null )
                    return false;
                return false;
            }
            set
            {
                _isInDiag = value;
            }
        }
        /// <summary>
        /// Works the same way as IsInDiag: an assigned value wins, and otherwise the result is
        /// false whether or not ScopeControl exists.
        /// </summary>
        public bool IsInScope
        {
            get
            {
                if (_isInScope.HasValue)
                    return _isInScope.Value;
                else if (ScopeControl == null)
                    return false;
                return false;
            }
            set
            {
                _isInScope = value;
            }
        }

        /// <summary>
        /// Sets menu state and status texts again on every tick, so anything these lines assign
        /// elsewhere is overwritten at the next tick.
        /// </summary>
        private void Statustimer_Tick(object sender, EventArgs e)
        {
            string  NewStatus;

            // Change Value is available only when there is a current cell that is not read-only;
            // with no current cell both the menu and context items are disabled.
            if(ParametersdataGridView.CurrentCell!= null)
            {
                    changeValueToolStripMenuItem.Enabled 
                        = changeValueToolStripMenuItemContext.Enabled = !ParametersdataGridView.CurrentCell.ReadOnly;
            }
            else
            {
                changeValueToolStripMenuItem.Enabled = changeValueToolStripMenuItemContext.Enabled = false;
            }

            connectToolStripMenuItem.Enabled= SettingToolStripMenuItem.Enabled = true;

            // The lock item follows a different flag in each case: this form's Locked in PMT and
            // the parent's IsValuesLocked in Export. The unlock item always follows
            // IsValuesLocked, for every form case.
            if (Config.FormCase == Config.ShowingCase.PMT)
                lockValuesToolStripMenuItem.Enabled = !Locked;
            if (Config.FormCase == Config.ShowingCase.Export)
                lockValuesToolStripMenuItem.Enabled = !MyParentClass.IsValuesLocked;
            unlockValuesToolStripMenuItem.Enabled = MyParentClass.IsValuesLocked;

            // Visibility follows which tables are loaded. The PRF send item is also shown when
            // only an SMF table is present.
            sendPDFTableToolStripMenuItem.Visible = MyParentClass.PDF != null;
            sendPRFTableToolStripMenuItem.Visible = MyParentClass.PRF != null || MyParentClass.SMF != null;
            sendSMFMartixToolStripMenuItem.Visible = MyParentClass.SMF != null;

            // Diagnosis takes precedence over scope. In debug mode the active control's
            // Chronometer value is appended to the translated mode name before it goes to the
            // transmission status.
            if (IsInDiag)
            {
                string StrLocalized;
                StrLocalized = "Diagnosis";
                StrLocalized = FastTranslate.Translate(StrLocalized, MyParentClass.languageID);
                if (Device.DebugMode)
                    StrLocalized += " " + DiagnosisControl.Chronometer.ToString();
                ChangeTransmissionStatus(StrLocalized);            }
            else if (IsInScope)
            {
                string StrLocalized;
                StrLocalized = "Scope";
                StrLocalized = FastTranslate.Translate(StrLocalized, MyParentClass.languageID);

                if (Device.DebugMode)
                    StrLocalized += " " + ScopeControl.Chronometer.ToString();
                ChangeTransmissionStatus(StrLocalized);
            }

            StatustoolStripStatusLabel.ToolTipText = "Working Status";

            // The description status is set to an empty string on every tick.
            NewStatus = "";
            ChangeDescStatus(NewStatus);
        }


        /// <summary>
        /// Sets the Active flag in ActiveParamsExp for every row that has a selected cell, then
        /// refreshes the view and restores the current cell and row selection. It does nothing when
        /// no cell is selected.
        /// </summary>
        public void ExportActivation(bool State=true)
        {
            List<int> activeParams;
            List<Parameter> Activatableparamils;
 
            if (ParametersdataGridView.SelectedCells.Count == 0)
                return;
            activeParams = new List<int>();
            Activatableparamils = new List<Parameter>();
            // Each selected row is switched once, however many of its cells are selected.
            foreach (DataGridViewCell dgc in ParametersdataGridView.SelectedCells)
                if (!activeParams.Contains(dgc.RowIndex))
                {
                    activeParams.Add(dgc.RowIndex);
                    // ActiveParamsExp must be non-null here and must hold an entry whose RowID
                    // equals each selected row index, because Find's result is dereferenced
                    // directly.
                    ActiveParamsExp.Find(item => item.RowID == dgc.RowIndex).Active = State;
                }
            // The list is set to null once the update is done. The activate-all and deactivate-all
            // handlers return early while it is null, until something assigns it again.
            ActiveParamsExp = null;

            ElementstreeView_AfterSelect(null, null);
            if (activeParams.Count == 0)
                return;
            // Row indexes collected before the refresh are reused after it, so this relies on the
            // refreshed grid keeping the same row order. The current cell goes to column 0 in
            // Export and column 1 otherwise. For example, with cells selected in rows 3 and 5, row
            // 3 gets the current cell and both rows are selected again.
            if (Config.FormCase == Config.ShowingCase.Export)
                ParametersdataGridView.CurrentCell = ParametersdataGridView.Rows[activeParams[0]].Cells[0];
            else
                ParametersdataGridView.CurrentCell = ParametersdataGridView.Rows[activeParams[0]].Cells[1];
            foreach (int i in activeParams)
                ParametersdataGridView.Rows[i].Selected = true;
        }

        private void changeValueToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Enters edit mode on the current cell without selecting its contents; nothing happens
            // without a current cell.
            if (ParametersdataGridView.CurrentCell != null)
            ParametersdataGridView.BeginEdit(false);
        }

        private void activateSelectedToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            ExportActivation();
        }

        private void deactivateSelectedToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            ExportActivation(false);
        }

        private void activateAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Returns early while ActiveParamsExp is null, which is the case right after
            // ExportActivation; otherwise it only refreshes the view.
            if (ActiveParamsExp == null)
                return;
            ElementstreeView_AfterSelect(null, null);
        }

        private void deactivateAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (ActiveParamsExp == null)
                return;
            ElementstreeView_AfterSelect(null, null);
        }

        private void activateGlobalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ElementstreeView_AfterSelect(null, null);
        }

        private void deactivateGlobalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ElementstreeView_AfterSelect(null, null);
        }


        #endregion

        /// <summary>
        /// Blocks switching tabs while the parent's Freez flag is set.
        /// </summary>
        private void MaintabControl_Selecting(object sender, TabControlCancelEventArgs e)
        {
            if (MyParentClass.Freez)
            {
                e.Cancel = true;
            }
        }

        #region LockValues
        /// <summary>
        /// Despite its name, this runs the unlock flow, the same one used by the Unlock Values menu
        /// item.
        /// </summary>
        public void Exe_LockValues()
        {
            UnLockValues();
        }
        private void LockValuestoolStripButton_Click(object sender, EventArgs e)
        {
            Exe_LockValues();
            this.Focus();
        }
        #endregion

        #region ValidateAndSave
        public bool CanExe_ValidateAndSave
        {
            get
            {
                return false;
            }
        }
        public bool IsVisible_ValidateAndSave
        {
            get
            {
                return false;
            }
        }
        public void Exe_ValidateAndSave()
        {
            string Str;
        }
        private void validateAndSaveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Exe_ValidateAndSave();
            this.Focus();
        }
        #endregion


        #region Languages
        private void deutschToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Language IDs are passed to FastTranslate.Translate: 1 is chosen from the Deutsch
            // item and 2 from the English item. RefreshLables then redraws the texts in the new
            // language.
            MyParentClass.languageID = 1;
            RefreshLables();
        }

        private void englishToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MyParentClass.languageID = 2;
            RefreshLables();
        }
        #endregion

        /// <summary>
        /// Updates the always-on-top check mark, then applies OnTop to the window unless isLibrary
        /// is true. A standalone form uses TopMost. Otherwise the form is hidden and shown again,
        /// owned by the parent's main window when OnTop is set and unowned when it is not.
        /// </summary>
        public void RefreshWindowsOwner(bool isLibrary=false )
        {
            alwaysOnTopToolStripMenuItem.Checked = OnTop;
            if (isLibrary)
                return;
            if (MyParentClass.Standalone)
                TopMost = OnTop;
            else
            {
                // The form is hidden first so that it can be shown again with a different owner.
                Hide();
                if (OnTop)
                {
                    Show(MyParentClass.MainWindow());
                }
                else
                {
                    Show();
                }

            }

        }
 
        private void alwaysOnTopToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Flips the flag first, so RefreshWindowsOwner applies the new value.
            OnTop = !OnTop;
            RefreshWindowsOwner();
        }
#region development

        #region Device Monitor
        public void Exe_DeviceMonitor()
        {
        }
        private void deviceMonitorToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Exe_DeviceMonitor();
        }
        #endregion

        private void uploadCurrentConfigurationToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Waits with ConnectClass.Wait(400) only when diagnosis mode is active and WaitAfter is
        /// true. The result is true in every case.
        /// </summary>
        bool SetIdleCase(bool WaitAfter = false)
        {
            if (IsInDiag)
            {

                if (WaitAfter)
                    ConnectClass.Wait(400);
            }
            return true;
        }


        /// <summary>
        /// Writes through its ref parameters: SMF is set to null and PRF is left as passed.
        /// </summary>
        private void StoreGUItoSMFPRF(ref byte[] PRF, ref byte[] SMF)
        {
            SMF = null;
        }
        /// <summary>
        /// Runs StoreGUItoSMFPRF on copies of the given buffers and compares what comes back with
        /// the originals, so the caller's arrays are never changed. A null argument stays null in
        /// its copy, and the outcome for nulls depends on how ByteArrayCompare treats them.
        /// </summary>
        public bool CompaireGUItoSMFPRF(byte[] PRFbuff, byte[] SMFbuff)
        {
            byte[] prf = null;
            byte[] smf = null;
            if (PRFbuff != null)
            {
                prf = new byte[PRFbuff.Length];
                PRFbuff.CopyTo(prf, 0);
            }
            if (SMFbuff != null)
            {
                smf = new byte[SMFbuff.Length];
                SMFbuff.CopyTo(smf, 0);
            }

            StoreGUItoSMFPRF(ref prf, ref smf);

            return DataClass.ByteArrayCompare(prf, PRFbuff) && DataClass.ByteArrayCompare(smf, SMFbuff);

        }

        private void PrfSmftabPage_Leave(object sender, EventArgs e)
        {
            // Leaving the PRF/SMF tab starts the apply confirmation only when the comparison
            // reports a difference.
            if (!CompaireGUItoSMFPRF(MyParentClass.PRF, MyParentClass.SMF))
                ApplyApplyGUItoSMFPRFbuttonbutton_Click(sender, e);
        }

        /// <summary>
        /// After a Yes, writes straight into the parent's PRF and SMF buffers and then updates the
        /// CRC data linking the device configuration to PRF. Passing MyParentClass.PRF and SMF by
        /// ref requires them to be fields, and any array the store step assigns replaces the
        /// parent's buffer.
        /// </summary>
        private void ApplyApplyGUItoSMFPRFbuttonbutton_Click(object sender, EventArgs e)
        {
            DialogResult dresult;
            string Str;
            string StrCaption;

            Str = "All PRF and SMF data going to be changed. Do you want to discard all old data and continue?";
            Str = FastTranslate.Translate(Str, MyParentClass.languageID);

            StrCaption = "User Confirmation";
            StrCaption = FastTranslate.Translate(StrCaption, MyParentClass.languageID);

            dresult = DiMessageHelper.ShowMessage(Str, StrCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);

            if (dresult == DialogResult.Yes)
            {
                StoreGUItoSMFPRF(ref MyParentClass.PRF, ref MyParentClass.SMF);

                MyParentClass.SetCRC_PRF_Config(ref Device.Cfg, ref MyParentClass.PRF);
                // The CRC label is shown only after the buffers and CRC have been updated; on No
                // nothing changes.
                E_PRFMessageCRClabel.Visible = true;
            }
        }

        #endregion

        #region SendSerial
        public bool CanExe_SendSerial
        {
            get
            {
                return false;
            }
        }
        public bool IsVisible_SendSerial
        {
            get
            {
                return false;
            }
        }
        public void Exe_SendSerial()
        {
        }
        private void sendSerialToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }
        #endregion

        private void prfSmfCRCToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            int PrfAttribute, SmfAttribute;
        }

        #region DU
        private void UL_pDFTableToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void DL_pDFTableToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }
        #endregion

        #region PRF\SMF Send\Read

        private void emptyToolStripMenuItem_Click(object sender, EventArgs e)
        {

            PMT_CRC_Modular Stru;

            Stru = new PMT_CRC_Modular();
        }

        private void readToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            PMT_CRC_Modular Stru;
            byte[] Buffer;
            GCHandle Handle;

            Stru = new PMT_CRC_Modular();
            Stru.Send_Mode = 1;
            // The buffer is sized with Marshal.SizeOf, so it exactly matches the unmanaged layout
            // of PMT_CRC_Modular.
            Buffer = new byte[Marshal.SizeOf(Stru)];
            // Pinning keeps the buffer at a fixed address while PtrToStructure reads from it.
            // Every Alloc must be paired with Free, as on the next lines, or the array stays
            // pinned.
            Handle = GCHandle.Alloc(Buffer, GCHandleType.Pinned);
            // PtrToStructure builds a new PMT_CRC_Modular from the buffer bytes and assigns it to
            // Stru, replacing the instance created above.
            Stru = (PMT_CRC_Modular)Marshal.PtrToStructure(Handle.AddrOfPinnedObject(), typeof(PMT_CRC_Modular));
            Handle.Free();
        }

        private void binaryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            PMT_CRC_Modular Stru;

            Stru = new PMT_CRC_Modular();



        }

        #endregion


        #region prademodrootmenuitem void events

        private void pRFSMFEditorToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void readFileToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }

        private void sendFileToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }

        private void sendWithCRCToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }

        private void readCompactToolStripMenuItem_Click(object sender, EventArgs e)
        {


        }

        private void sendModularToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }
        #endregion

        private void readModularToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        #region Direct legacy Report Device
        public void Exe_DirectReportDevice(bool useDynamicDesc = false, AlneZo.SharedEnums.ReportFileType? fileType = null)
        {
            string Str;
        }
        #endregion

        private void deviceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Exe_DirectReportDevice();
        }

        private void exportToolStripMenuItemOld_Click(object sender, EventArgs e)
        {
            this.Focus();
            string Str;
        }

        #endregion

    }
}
