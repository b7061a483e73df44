/*
 * Implements the form's file, edit and device commands: resetting or undoing the parameters
 * selected in the grid, locking and unlocking values behind a password hash, opening, saving and
 * exporting projects, and connecting, running, stopping and sending configurations through
 * ConnectClass. Almost every action branches on Config.FormCase (PMT, Export, Device, SafePMT), so
 * the same menu item can do different work in each case. Device commands come as public Exe_*
 * methods paired with CanExe_* properties that mirror the toolbar buttons' Enabled state, and the
 * menu click handlers call them. Commands that change the device state are wrapped in HoldAll()
 * and HoldAll(false), which pause and then release the diagnosis and scope views. Connecting
 * records its progress in the Authenticate_state field, which doConnect moves from Check to Allow
 * or Deny and which Exe_Stop reads.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Resources;

using System.Threading;
using static SMXDeviceInterface.DataClass;
using TocExtractor;
using Diagnosis;

using LibSMXReport;
using AlneZo;
using SMXDeviceInterface.Properties;
using ConnectionClassLibrary;

namespace SMXDeviceInterface
{
    public partial class DialogForm : IDisposable
    {

        /// <summary>
        /// Total defaults to true here, unlike Undo. A total reset asks for confirmation, then
        /// calls DataDoc.ResetTotalToOrigin and reloads the form with InitLoad(false). A partial
        /// reset only touches the parameters behind the selected grid rows. Afterwards the method
        /// tries to restore the grid selection the user had before.
        /// </summary>
        private void ResetToOrigin(bool Total = true)
        {
            // Nothing can be reset until a configuration is loaded, so the call returns before any
            // prompt.
            if (!MyParentClass.IsConfigLoaded) return;
            List<int> Vis = new List<int>();
            List<Parameter> Vp = new List<Parameter>();
            foreach (DataGridViewCell dgc in ParametersdataGridView.SelectedCells)
            {
                // A row with several selected cells must be collected only once. For example,
                // cells in columns 0 and 1 of row 3 plus column 1 of row 5 give Vis = [3, 5], and
                // Vp holds the two matching parameters in the same order.
                if (!Vp.Exists(item => item.RowID == dgc.RowIndex)) 
                {
                    Vp.Add(ActiveParams.Find(item => item.RowID == dgc.RowIndex));
                    Vis.Add(dgc.RowIndex); 
                }
            }
            if (Config.FormCase ==  Config.ShowingCase.PMT)
            {
                if (Total)
                {
                    string m = FastTranslate.Translate("All parameters will be reset to the default values. Do you want to discard all changes and continue?", MyParentClass.languageID);
                    string c = FastTranslate.Translate("User Confirmation", MyParentClass.languageID);
                    // In PMT a total reset needs the original configuration. When Device.OrgCfg is
                    // null the method returns before prompting, and the selection restore below is
                    // skipped as well.
                    if (Device.OrgCfg == null) return;
                    if (AlneZo.DiMessageHelper.ShowMessage(m, c, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        DataDoc.ResetTotalToOrigin();
                        InitLoad(false);
                    }
                }
                else
                {
                    foreach (Parameter p in Vp)
                    {
                        // Each selected parameter is reloaded from the original configuration
                        // buffer, Device.OrgCfg, and then saved. In Export a parameter is instead
                        // reset against the current Device.Cfg.
                        p.Reload(Device.OrgCfg, true, false);
                        p.Save();
                    }
                    // Runs the tree selection handler again with null arguments so the shown
                    // parameters reflect the new values. Only the partial branches do this,
                    // because the total branches already reload through InitLoad.
                    ElementstreeView_AfterSelect(null, null);
                }
            }
            if (Config.FormCase == Config.ShowingCase.Export)
            {
                if (Total)
                {
                    string m = FastTranslate.Translate("All parameters will be reset to the default values. Do you want to discard all changes and continue?", MyParentClass.languageID);
                    string c = FastTranslate.Translate("User Confirmation", MyParentClass.languageID);
                    if (AlneZo.DiMessageHelper.ShowMessage(m, c, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        DataDoc.ResetTotalToOrigin();
                        InitLoad(false);
                    }
                }
                else
                {
                    foreach (Parameter p in Vp) p.Reset(Device.Cfg); 
                    ElementstreeView_AfterSelect(null, null);
                }
            }
            // Restores the selection by row index, which assumes the rows are still at the same
            // positions. Setting CurrentCell puts focus on the first originally selected row, in
            // column 0 for Export and column 1 otherwise, and the loop then selects every
            // collected row again.
            if (ParametersdataGridView.RowCount > 0 && Vis.Count > 0)
            {
                if (Config.FormCase == Config.ShowingCase.Export) ParametersdataGridView.CurrentCell = ParametersdataGridView.Rows[Vis[0]].Cells[0];
                else ParametersdataGridView.CurrentCell = ParametersdataGridView.Rows[Vis[0]].Cells[1];  
                foreach (int i in Vis) ParametersdataGridView.Rows[i].Selected = true; 
            }
        }

        /// <summary>
        /// Mirrors ResetToOrigin, but Total defaults to false and the target differs. Total undo
        /// calls DataDoc.UndoTotal after a confirmation. In PMT a partial undo writes each
        /// parameter's DefVal back into Val; in Export it resets each parameter against Device.Cfg.
        /// </summary>
        private void Undo(bool Total = false)
        {
            if (!MyParentClass.IsConfigLoaded) return;
            List<int> Vis = new List<int>();
            List<Parameter> Vp = new List<Parameter>();
            foreach (DataGridViewCell dgc in ParametersdataGridView.SelectedCells)
            {
                if (!Vp.Exists(item => item.RowID == dgc.RowIndex)) 
                {
                    Vp.Add(ActiveParams.Find(item => item.RowID == dgc.RowIndex));
                    Vis.Add(dgc.RowIndex); 
                }
            }
            
            if (Config.FormCase == Config.ShowingCase.PMT)
            {
                if (Total)
                {
                    string m = FastTranslate.Translate("All parameter values will be reset to the last saved version. Do you want to continue?", MyParentClass.languageID);
                    string c = FastTranslate.Translate("User Confirmation", MyParentClass.languageID);
                    if (AlneZo.DiMessageHelper.ShowMessage(m, c, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) DataDoc.UndoTotal(); ;
                }
                else
                {
                    foreach (Parameter p in Vp)
                    {
                        // The order matters: DefVal is copied into Val, saved, and only then
                        // reloaded from Device.Cfg, so the reload sees the value that was just
                        // saved.
                        p.Val = p.DefVal;
                        p.Save();
                        p.Reload(Device.Cfg, true, false); 
                    }
                }
            }
            if (Config.FormCase == Config.ShowingCase.Export)
            {
                if (Total)
                {
                    string m = FastTranslate.Translate("All parameter name and Min/Max values will be reset to the default values! Do you want to continue?", MyParentClass.languageID);
                    string c = FastTranslate.Translate("User Confirmation", MyParentClass.languageID);
                    if (AlneZo.DiMessageHelper.ShowMessage(m, c, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) DataDoc.UndoTotal();
                }
                else
                {
                    foreach (Parameter p in Vp) p.Reset(Device.Cfg);
                }
            }
            // Unlike ResetToOrigin, the view is refreshed on every path, including after a total
            // undo and after a declined confirmation.
            ElementstreeView_AfterSelect(null, null);
            if (ParametersdataGridView.RowCount > 0 && Vis.Count > 0)
            {
                if (Config.FormCase == Config.ShowingCase.Export) ParametersdataGridView.CurrentCell = ParametersdataGridView.Rows[Vis[0]].Cells[0];
                else ParametersdataGridView.CurrentCell = ParametersdataGridView.Rows[Vis[0]].Cells[1];
                foreach (int i in Vis) ParametersdataGridView.Rows[i].Selected = true;
            }
        }

        
        /// <summary>
        /// ShouldClose chooses the mode. With null the method decides by asking the user; with true
        /// it closes without asking; with false it stores settings but does not close.
        /// </summary>
        public void Exit(bool? ShouldClose = null)
        {
            // Runs the control tab's leave handler first, so its leave logic has run before the
            // form is torn down.
            ControltabPage_Leave(null, EventArgs.Empty);

            // The diagnosis axis and the scope schema and splitter position are written to
            // Settings.Default before any prompt. They are therefore kept even when the user later
            // cancels the exit.
            if(DiagnosisControl != null) Settings.Default.bDiagAxis = DiagnosisControl.CurrentAxis;
            if(ScopeControl != null)
            {
                Settings.Default.bScopeSchema = (byte)ScopeControl.CurrentSchema;
                Settings.Default.iScopeSplitterDistance = ScopeControl.SplitterDistance;
            }
            
            string message = FastTranslate.Translate("Do you want to Exit ?", MyParentClass.languageID);
            string title = FastTranslate.Translate("Exit", MyParentClass.languageID);
            
            if (ShouldClose == null)
            {
                // Changes count as unsaved when ByteArrayCompare(Device.Cfg, Device.BakCfg)
                // returns false or DataIsDirty is set. The Device case never gets the save prompt
                // and falls through to the plain exit path.
                if (((!ByteArrayCompare(Device.Cfg, Device.BakCfg) || MyParentClass.DataIsDirty) && !(Config.FormCase == Config.ShowingCase.Device)))
                {
                    
                    DialogResult result = AlneZo.DiMessageHelper.ShowMessage(FastTranslate.Translate("Do you want to save the changes?", MyParentClass.languageID),
                        FastTranslate.Translate("Save", MyParentClass.languageID), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);

                    // Yes saves and closes, and No closes without saving. Cancel keeps the form
                    // open unless ForceClose is set, in which case the form closes anyway.
                    ShouldClose = true;
                    if (result == DialogResult.Yes)
                    {
                        string s;
                        DataDoc.SaveProject(out s);
                    }
                    if(result == DialogResult.Cancel && !MyParentClass.ForceClose) ShouldClose = false;
                }
                else
                {
                    // Device and SafePMT set ForceClose, so in those cases the form closes with no
                    // exit confirmation at all.
                    if (Config.FormCase == Config.ShowingCase.Device || Config.FormCase == Config.ShowingCase.SafePMT) MyParentClass.ForceClose = true;
                    if(!MyParentClass.ForceClose) ShouldClose = (AlneZo.DiMessageHelper.ShowMessage(FastTranslate.Translate(message, MyParentClass.languageID), 
                        title, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes);
                    else ShouldClose = true;
                }
            }
            // Teardown order: closingPending is set first, then the scope and diagnosis controls
            // are disposed. The diagnosis control is removed from the parent's DiagControls before
            // disposal. ConnectClass is disposed last, and only then are Finilized and
            // FinalizeRequest used to hand off to the parent.
            if (ShouldClose.Value)
            {
                closingPending = true;
                if (ScopeControl != null) ScopeControl.Dispose();
                if (DiagnosisControl != null)
                {
                    MyParentClass.DiagControls.Remove(DiagnosisControl);
                    DiagnosisControl.Dispose();
                }
                ConnectClass.Dispose();
                Finilized = true;
                MyParentClass.FinalizeRequest();
            }
        }


        /// <summary>
        /// An OK with a password that is empty after trimming clears the hash and unlocks. Any
        /// other text is MD5-hashed untrimmed, so leading or trailing spaces become part of the
        /// password. It then locks the values and marks the data dirty. Cancel changes nothing.
        /// </summary>
        private void LockValues()
        {
            PasswordForm passwordForm = new PasswordForm(MyParentClass.languageID);
            passwordForm.ShowDialog();
            if (passwordForm.DialogResult == DialogResult.OK)
            {
                if (passwordForm.PasstextBox.Text.Trim().Length == 0)
                {
                    MyParentClass.PasswordHash = "";
                    MyParentClass.IsValuesLocked = false;
                }
                else
                {
                    // Only the hash is kept on MyParentClass. UnLockValues compares against it by
                    // hashing the entered text the same way.
                    MyParentClass.PasswordHash = SimplePackage.CryptoProvider.CalculateHashMD5(passwordForm.PasstextBox.Text);
                    MyParentClass.IsValuesLocked = true;
                    MyParentClass.DataIsDirty = true;
                }
            }
        }

        /// <summary>
        /// In PMT, unlocking needs the password and clears only this form's Locked flag, leaving
        /// MyParentClass.IsValuesLocked as it is. In Export, a Yes to the warning clears
        /// IsValuesLocked itself and relabels the lock menu item.
        /// </summary>
        private void UnLockValues()
        {
            if (Config.FormCase == Config.ShowingCase.PMT)
            {
                PasswordForm passwordForm = new PasswordForm(MyParentClass.languageID);

                passwordForm.ShowDialog();
                if (passwordForm.DialogResult == DialogResult.OK)
                {
                    // A matching MD5 hash passes, and so does CHardlock.IsDevelooper() returning
                    // true, whatever the entered text is.
                    if (MyParentClass.PasswordHash == SimplePackage.CryptoProvider.CalculateHashMD5(passwordForm.PasstextBox.Text) || CHardlock.IsDevelooper())
                    {

                        Locked = false;
                        lockValuesToolStripMenuItem.Visible = true;
                        // Swaps the menus so that lock is offered and both unlock items are
                        // hidden. The refresh and the enabling of every undo and reset item, in
                        // both menu and context menu, then let the now-unlocked values be edited.
                        unlockValuesToolStripMenuItem.Visible = toolStripMenuItem9.Visible = false;
                        ElementstreeView_AfterSelect(null, null);

                        undoSelectedToolStripMenuItem.Enabled = UndoselectedtoolStripMenuItemContext.Enabled = undoGlobalToolStripMenuItem.Enabled = undoGlobalToolStripMenuItemContext.Enabled
                            = resetToOriginalSelectedToolStripMenuItem.Enabled = resetToOriginalSelectedToolStripMenuItemContext.Enabled = resetToOriginalGlobalToolStripMenuItem.Enabled = resetToOriginalGlobalToolStripMenuItemContext.Enabled = true;
                    }
                    else AlneZo.DiMessageHelper.ShowMessage(FastTranslate.Translate("Wrong password!", MyParentClass.languageID), Name, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                
            }
            if (Config.FormCase == Config.ShowingCase.Export)
            {
                string s = string.Format(FastTranslate.Translate(@"This will unlock values for editing in PMT. Are you sure?", MyParentClass.languageID));
                if (AlneZo.DiMessageHelper.ShowMessage(s, FastTranslate.Translate("Warning", MyParentClass.languageID), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                {
                    MyParentClass.IsValuesLocked = false;
                    lockValuesToolStripMenuItem.Text = FastTranslate.Translate("Lock Values", MyParentClass.languageID);
                }
            }

        }

        #region Toolbar Buttons
        /// <summary>
        /// The chosen file becomes both the input and the output filename, so a later Save writes
        /// back to the opened file. The form is reloaded only if MyParentClass.Init() succeeds, but
        /// the tree view is refreshed either way.
        /// </summary>
        private void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog openfileDialog = new OpenFileDialog();
            openfileDialog.Filter = "All supported files|*.pmt;*.cfd;*.pexml|PMT Package|*.pmt|Binary Files|*.cfd|PeXml Files|*.pexml|All files (*.*)|*.*";
            if (openfileDialog.ShowDialog() == DialogResult.Cancel) return;
            MyParentClass.outputFilename = MyParentClass.inputFilename = openfileDialog.FileName;
            if (MyParentClass.Init()) InitLoad(true);
            ElementstreeView_AfterSelect(sender, null);
        }

        private void saveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The project tab's leave handler runs before saving, so whatever it applies on
            // leaving is included in the saved project. The message returned by SaveProject is
            // discarded.
            ProjecttabPage_Leave(sender, e);
            string s;
            DataDoc.SaveProject(out s);
        }

        private void saveAsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ProjecttabPage_Leave(sender, e);
            string s;
            // Differs from Save only in the extra SaveProject arguments. The project tab's leave
            // handler runs first here too.
            DataDoc.SaveProject(out s, true, true, false);
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Exit();
        }

        private void exportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string msg;
            // Both calls write into msg, so the export message is overwritten by the report
            // message, and neither one is shown to the user.
            DataDoc.PMTExport(out msg); 

            DataDoc.ExportReport(ReportGenerator.ReportType.STANDARD, out msg);

        }

        #endregion

        #region Toolbar Edit
        private void selectAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ParametersdataGridView.SelectAll();

        }

        private void undoSelectedToolStripMenuItem_Click(object sender, EventArgs e)
        {

            // Undoes only the selected rows. The global handler below passes true for a total
            // undo.
            Undo();
        }

        private void undoGlobalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Undo(true); 
        }
 
        #endregion

        #region Toolbar Device

        /// <summary>
        /// Mirrors the settings toolbar button, so outside callers see the same availability as the
        /// toolbar.
        /// </summary>
        public bool CanExe_Settings { get { return SettingtoolStripButton.Enabled; } }
        public void Exe_Settings()
        {
            // The language is pushed to ConnectClass before the settings dialog opens, so the
            // dialog uses the form's current language.
            ConnectClass.LanguageID = MyParentClass.languageID;
            ConnectClass.ShowSetting();
        }

        private void settingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Exe_Settings();
            // Gives focus back to the form after the modal dialog. The other device menu handlers
            // do the same.
            this.Focus();
        }

        #endregion

        #region Toolbar Projection
        /// <summary>
        /// Holding always pauses both views. Releasing only resumes a view whose tab is active
        /// (IsInDiag, IsInScope), so a hidden view stays held.
        /// </summary>
        public void HoldAll(bool value = true)
        {
            if (value)
            {
                if (DiagnosisControl != null) DiagnosisControl.Hold = true;
                if (ScopeControl != null) ScopeControl.Hold = true;
            }
            else
            {
                if (IsInDiag && DiagnosisControl != null) DiagnosisControl.Hold = false;
                if (IsInScope && ScopeControl != null) ScopeControl.Hold = false;
            }
            // With the emulator checked, the scope is released even when its tab is not active.
            if (!value && ConnectClass.IsEmulatorChecked)
            {
                ScopeControl.Hold = false;
            }
        }

        public bool CanExe_Run { get { return RuntoolStripButton.Enabled; } }
        /// <summary>
        /// Shows a message only when Exe_Run reports failure. Success is silent.
        /// </summary>
        public void Exe_Run()
        {
            string message;
            if (Exe_Run(out message)) return;
            AlneZo.DiMessageHelper.ShowMessage(message);
        }
        /// <summary>
        /// Returns false, with a translated message, only when ConnectClass.GotoRun reports
        /// failure. The waits below end after their time limit without changing the result, so true
        /// does not guarantee the target state was reached. The views are held for the whole
        /// sequence.
        /// </summary>
        public bool Exe_Run(out string message)
        {
            message = "";
            bool result = true;

            HoldAll();

            if (ConnectClass.GotoRun)
            {
                // Over TCP without Config_Verify, Compact and Modular devices go through three
                // steps: wait for BusInit, send the serial, then wait for BusInit to end. Other
                // device types skip the waits and the serial.
                if (ConnectClass.Connection_Media == DynEnums.ValueOf("Connect_Media.TCP", DeviceId))
                {
                    if (!ConnectClass.Config_Verify)
                    {
                        DateTime presentTime = DateTime.Now;
                        // WaitForBusInit
                        if ((ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId)) ||
                            (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId)))
                        {
                            // The elapsed time is checked before each 1000 ms wait against a limit
                            // of 10000 ms. That allows about ten waits, for example a check at 0,
                            // 1000, ..., 9000 ms, before the loop gives up.
                            while ((ConnectClass.Device_State != DynEnums.ValueOf("Device_State.BusInit", DeviceId)) &&
                                (DateTime.Now.Subtract(presentTime).TotalMilliseconds < 10000))
                            {
                                ConnectionClassLibrary.ConnectClass.Wait(1000);
                            }
                        }

                        // Send SCXSerial
                        uint u = 0;
                        // Settings.Default.TrySerial holds the last serial tried in Authenticate.
                        // It only replaces an unknown device serial (0), and text that does not
                        // parse leaves u at 0, so then no fallback is used.
                        uint.TryParse(Settings.Default.TrySerial, out u);
                        if (DataDoc.DeviceSerialNumber == 0 && u != 0)
                            DataDoc.DeviceSerialNumber = u;
                        if ((ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId)) ||
                                        ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
                        {
                            ConnectClass.Request_SendSerial(DataDoc.DeviceSerialNumber);
                        }

                        // WaitForSCXInit
                        presentTime = DateTime.Now;
                        if ((ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId)) ||
                            (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId)))
                        {
                            // Waits while the device is still in BusInit after the serial is sent,
                            // with the same 10-second limit.
                            while ((ConnectClass.Device_State == DynEnums.ValueOf("Device_State.BusInit", DeviceId)) &&
                                (DateTime.Now.Subtract(presentTime).TotalMilliseconds < 10000))
                            {
                                ConnectionClassLibrary.ConnectClass.Wait(1000);
                            }
                        }
                    }
                }
                else if (ConnectClass.Connection_Media == DynEnums.ValueOf("Connect_Media.EmulatorDLL", DeviceId))
                {
                    DateTime presentTime = DateTime.Now;
                    // For the emulator DLL, the method polls every 500 ms for up to 10 seconds
                    // until the device reports Run.
                    while ((ConnectClass.Device_State != DynEnums.ValueOf("Device_State.Run", DeviceId)) &&
                        (DateTime.Now.Subtract(presentTime).TotalMilliseconds < 10000))
                    {
                        ConnectionClassLibrary.ConnectClass.Wait(500);
                    }
    
                }

            }
            else
            {
                message = FastTranslate.Translate("Cannot goto Run mode!", MyParentClass.languageID);
                result = false;
            }
            HoldAll(false);
            return result;
        }


        /// <summary>
        /// checks if the device is connected
        /// </summary>
        /// <returns>connect state</returns>
        public bool IsConnected
        {
            // Each state property returns false rather than throwing when ConnectClass is null.
            // The compared enum value is looked up by name for DeviceId through DynEnums on every
            // read.
            get { return ConnectClass != null && ConnectClass.Connection_State == DynEnums.ValueOf("Connect_State.Connected", DeviceId); }
        }

        /// <summary>
        /// checks if the device is started
        /// </summary>
        /// <returns>running state</returns>
        public bool IsRunning
        {
            get { return ConnectClass != null && ConnectClass.Device_State == DynEnums.ValueOf("Device_State.Run", DeviceId); }
        }

        /// <summary>
        /// checks if the device is stopped
        /// </summary>
        /// <returns>stopped state</returns>
        public bool IsStopped
        {
            get { return ConnectClass != null && ConnectClass.Device_State == DynEnums.ValueOf("Device_State.Stop", DeviceId); }
        }

        private void runToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Exe_Run();
            this.Focus();
        }


        public bool CanExe_Stop { get { return StoptoolStripButton.Enabled; } }
        public void Exe_Stop()
        {
            // Stop is ignored while a connect attempt still has Authenticate_state at Check.
            if (Authenticate_state == Authenticate_States.Check) return;
            
            HoldAll(); 
            if (!ConnectClass.GotoStop) AlneZo.DiMessageHelper.ShowMessage(FastTranslate.Translate("Cannot goto Stop mode !", MyParentClass.languageID));
            HoldAll(false);
            
        }

        private void stopToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Exe_Stop();
            
            this.Focus();
        }
        
        /// <summary>
        /// SCXSerialDialog selects the serial prompt; otherwise the password form is used,
        /// prefilled with currentPassword, where null becomes empty. Only Cancel returns false, and
        /// any other dialog result counts as accepted, with text holding the entered string.
        /// </summary>
        private bool GetPassword(string currentPassword, bool SCXSerialDialog, out string text)
        {
            if (currentPassword == null) currentPassword = "";
            text = "";
            if (SCXSerialDialog)
            {
                SCXSerialDialogForm xpasswordForm = new SCXSerialDialogForm(MyParentClass.languageID);
                xpasswordForm.ShowDialog();
                if (xpasswordForm.DialogResult == DialogResult.Cancel)
                {
                    return false;
                }
                text = xpasswordForm.PasstextBox.Text;
            }
            else
            {
                PasswordForm passwordForm = new PasswordForm(MyParentClass.languageID);
                passwordForm.PasstextBox.Text = currentPassword;

                passwordForm.ShowDialog();

                if (passwordForm.DialogResult == DialogResult.Cancel)
                {
                    return false;
                }
                text = passwordForm.PasstextBox.Text;
            }

            return true;
        }

        /// <summary>
        /// Works like GetPassword for a profile name. Only Cancel returns false, and text stays
        /// empty in that case.
        /// </summary>
        private bool GetProfileName(out string text)
        {
            text = "";
            ProfilenNameForm profileNameForm = new ProfilenNameForm(MyParentClass.languageID);
            profileNameForm.ShowDialog();

            if (profileNameForm.DialogResult == DialogResult.Cancel)
            {
                return false;
            }
            text = profileNameForm.PasstextBox.Text;
            return true;
        }

        /// <summary>
        /// A device serial of 0 means unknown, and authentication then fails without recording
        /// anything. Otherwise the attempted serial is stored in Settings.Default.TrySerial, where
        /// Exe_Run reads it back, before the decimal strings are compared.
        /// </summary>
        private bool Authenticate(uint serialnumber)
        {
            if (DataDoc.DeviceSerialNumber == 0) return false;

            Settings.Default.TrySerial = serialnumber.ToString();

            return serialnumber.ToString() == DataDoc.DeviceSerialNumber.ToString();
        }

        /// <summary>
        /// Password prefills the connect prompt. SCXSerialDialog forces the serial prompt and the
        /// serial check in Exe_Connect and doConnect, whatever the connection media.
        /// </summary>
        public string Password { get; set; }
        public bool SCXSerialDialog { get; set; }

        public bool CanExe_Connect { get { return ConnecttoolStripButton.Enabled; } }
        public void Exe_Connect()
        {
            // Returns at once when the connect button is disabled, so outside calls follow the
            // toolbar state.
            if (!ConnecttoolStripButton.Enabled) return;
            // Clears the firmware version before connecting, so it does not survive from an
            // earlier connection.
            DataDoc.DeviceFirmware = new ConnectionConfig.Firmware(0, 0, 0, 0);
            HoldAll();
            // A non-zero device serial from the startup parameters overrides
            // DataDoc.DeviceSerialNumber before authentication.
            if (MyParentClass.StartupParameter_Ex != null && MyParentClass.StartupParameter_Ex.DeviceSerial != 0)
                DataDoc.DeviceSerialNumber = MyParentClass.StartupParameter_Ex.DeviceSerial;
            uint SerialNumber = 0;
            // Check stays set for the whole attempt, which blocks Exe_Stop until doConnect returns
            // Allow or Deny.
            Authenticate_state = Authenticate_States.Check;
            if(MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.EncoderBox", DeviceId)) ConnectClass.SupposedDeviceType = DynEnums.ValueOf("Connected_Device_Type.EncoderBox", DeviceId);
            // TCP, RPC or the forced serial dialog require the user to enter the device serial.
            // Other media connect with SerialNumber left at 0.
            if ((ConnectClass.Connection_Media == DynEnums.ValueOf("Connect_Media.TCP", DeviceId)
                || ConnectClass.Connection_Media == DynEnums.ValueOf("Connect_Media.RPC", DeviceId))
                || SCXSerialDialog )
            {
                string value = Password;
                uint _SCXSerialNumber = 0;
                uint.TryParse(value, out _SCXSerialNumber);
                if (GetPassword(value, SCXSerialDialog, out value))
                {
                    // The entered text must parse as a uint. Text like "abc" is denied with a
                    // message, and a cancelled dialog returns silently.
                    if (!uint.TryParse(value, out _SCXSerialNumber))
                    {
                        Authenticate_state = Authenticate_States.Deny;
                        AlneZo.DiMessageHelper.ShowMessage(FastTranslate.Translate("Wrong password!", MyParentClass.languageID),
                            FastTranslate.Translate("Wrong password!", MyParentClass.languageID), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }

                }
                else return;
                // A parsed 0 is also denied, because 0 stands for an unknown serial in
                // Authenticate and Exe_Run.
                if (_SCXSerialNumber == 0)
                {
                    Authenticate_state = Authenticate_States.Deny;
                    AlneZo.DiMessageHelper.ShowMessage(FastTranslate.Translate("Wrong password!", MyParentClass.languageID),
                        FastTranslate.Translate("Wrong password!", MyParentClass.languageID), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                SerialNumber = _SCXSerialNumber;
            }
            Authenticate_state = doConnect(Authenticate_state, SerialNumber);

            if (ConnectClass.Connection_Media == DynEnums.ValueOf("Connect_Media.TCP", DeviceId)
                && ConnectClass.Connection_Media == DynEnums.ValueOf("Connect_Media.RPC", DeviceId))
            {
                if (Authenticate_state == Authenticate_States.Deny)
                {
                    bool quit = false;
                    while (!quit)
                    {
                        if (MessageBox.Show("Do you want to try again?", "Connecting", MessageBoxButtons.RetryCancel) ==
                       DialogResult.Retry)
                        {
                            Authenticate_state = Authenticate_States.Check;
                            Authenticate_state = doConnect(Authenticate_state, SerialNumber);
                            quit = !(Authenticate_state == Authenticate_States.Deny);
                        }
                        else
                        {
                            quit = true;
                        }
                    }
                }
            }
            // The entered serial is stored on the parent and as ConnectClass.DefaultSerial
            // whatever the outcome. A Deny then disconnects, after which the open diagnosis or
            // scope view is refreshed and the views are released.
            MyParentClass.DeviceSerialNumber = SerialNumber;
            ConnectClass.DefaultSerial = SerialNumber;
            if (Authenticate_state == Authenticate_States.Deny) ConnectClass.Disconnect();
            Device_DU_Locked = true;
            if (IsInDiag) Refresh_Diagnosis();
            if (IsInScope) Refresh_Scope();
            HoldAll(false);
        }

        /// <summary>
        /// Connects with the parent's COM port and address, each cast to ushort. If Connect fails,
        /// the method returns the Authenticate_state field unchanged, which is Check when called
        /// from Exe_Connect. The parameter is copied into the field only after a successful
        /// connect.
        /// </summary>
        private Authenticate_States doConnect(Authenticate_States authenticate_state, uint SerialNumber)
        {
            if (ConnectClass.Connect((ushort)MyParentClass.m_OemComIfArg.m_ComPort, (ushort)MyParentClass.m_OemComIfArg.m_Address))
            {
                Authenticate_state = authenticate_state;
                ConnectClass.SupposedDeviceType = MyParentClass.Device_Type;
                bool emulating_mode = false;

                // First connection!
                if (!DataDoc.GetDeviceInfo(false, true))
                {
                    // When the first device-info read fails and the device is in Stop, the later
                    // read needs a state change. The user is asked first, and No turns a Check
                    // into Deny.
                    emulating_mode = (ConnectClass.Device_State == DynEnums.ValueOf("Device_State.Stop", DeviceId));

                    if (emulating_mode)
                    {
                        string m = FastTranslate.Translate("The device is in stop mode and the authentication needs to change device state. are you sure you want to continue?", MyParentClass.languageID);
                        string c = FastTranslate.Translate("Confirm", MyParentClass.languageID);
                        if (AlneZo.DiMessageHelper.ShowMessage(FastTranslate.Translate(m, MyParentClass.languageID), c, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                            if (Authenticate_state == Authenticate_States.Check) Authenticate_state = Authenticate_States.Deny;
                    }

                    // A connected emulator is allowed without any serial check, even after a No
                    // above.
                    if (ConnectClass.isEmulatorConnected()) Authenticate_state = Authenticate_States.Allow;

                    if (Authenticate_state == Authenticate_States.Check)
                    {
                        // Second attempt at device info. Failure while still in Check shows a
                        // message and denies. If the device had been in Stop, GotoStop is then
                        // read to return it there.
                        if (!DataDoc.GetDeviceInfo(false, false))
                            if (Authenticate_state == Authenticate_States.Check)
                            {
                                AlneZo.DiMessageHelper.ShowMessage(FastTranslate.Translate("Device information cannot be retrived!", MyParentClass.languageID));
                                Authenticate_state = Authenticate_States.Deny;
                            }
                        if (emulating_mode) emulating_mode = ConnectClass.GotoStop; // Back to stop mode if in emulating
                    }
                }


                if (Authenticate_state == Authenticate_States.Check)
                {

                    if (ConnectClass.Connection_Media == DynEnums.ValueOf("Connect_Media.TCP", DeviceId)
                        || ConnectClass.Connection_Media == DynEnums.ValueOf("Connect_Media.RPC", DeviceId)
                        || SCXSerialDialog)
                    {
                        if (Authenticate_state == Authenticate_States.Check)
                        {

                            // If the device serial is still unknown, the entered serial is sent to
                            // the device and device info is read again. If the serial is still 0
                            // afterwards, Authenticate returns false and the state ends in Deny.
                            if (DataDoc.DeviceSerialNumber == 0)
                            {
                                ConnectClass.Request_SendSerial(SerialNumber);
                                if (!DataDoc.GetDeviceInfo(true, false))
                                    if (Authenticate_state == Authenticate_States.Check)
                                    {
                                        AlneZo.DiMessageHelper.ShowMessage(FastTranslate.Translate("Device information cannot be retrived!", MyParentClass.languageID));
                                        Authenticate_state = Authenticate_States.Deny;
                                    }

                            }
                            // Allow requires the entered serial to equal
                            // DataDoc.DeviceSerialNumber. Other media skip this check and are
                            // allowed once the device info reads succeed.
                            if (Authenticate(SerialNumber)) Authenticate_state = Authenticate_States.Allow;
                            else
                            {
                                AlneZo.DiMessageHelper.ShowMessage(FastTranslate.Translate("Wrong password!", MyParentClass.languageID),
                                    FastTranslate.Translate("Wrong password!", MyParentClass.languageID), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                Authenticate_state = Authenticate_States.Deny;
                            }
                        }
                    }
                    else Authenticate_state = Authenticate_States.Allow;
                }
            }
            return Authenticate_state;
        }

        private void connectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Exe_Connect();
    
            this.Focus();
        }
        
        
        public bool CanExe_Disconnect { get { return DisconnecttoolStripButton.Enabled; } }
        public void Exe_Disconnect()
        {
            if (!DisconnecttoolStripButton.Enabled) return;
            // Resets Authenticate_state to None before disconnecting, and clears the firmware
            // version the same way Exe_Connect does.
            Authenticate_state = Authenticate_States.None;
            ConnectClass.Disconnect();
            DataDoc.DeviceFirmware = new ConnectionConfig.Firmware(0, 0, 0, 0); 
        }

        private void disconnectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Exe_Disconnect();
            this.Focus();
        }


        public bool CanExe_SendConfig { get { return SendConfigtoolStripButton.Enabled; } }
        /// <summary>
        /// Export writes the PMT export and a standard report using useDynamicDesc and fileType.
        /// PMT sends the configuration only when SetIdleCase returns true. The Device branch below
        /// is a separate check, so it also runs in other cases when Device.UnknownStruct is set.
        /// </summary>
        public void Exe_SendConfig(bool useDynamicDesc=false, AlneZo.SharedEnums.ReportFileType? fileType=null, bool isExport=false)
        {
            string ex;
            switch (Config.FormCase)
            {
                case Config.ShowingCase.Export:
                    DataDoc.PMTExport(out ex);
                    DataDoc.ExportReport(ReportGenerator.ReportType.STANDARD, out ex, true, false, useDynamicDesc, fileType);
                    break;
               case Config.ShowingCase.PMT:
                    // Calls the cell end-edit handler for the current cell, so an edit still in
                    // progress is applied before the configuration is sent.
                    if (ParametersdataGridView.CurrentCell != null) ParametersdataGridView_CellEndEdit(this, new DataGridViewCellEventArgs(ParametersdataGridView.CurrentCell.ColumnIndex, ParametersdataGridView.CurrentCell.RowIndex));
                    if (SetIdleCase())
                    {
                        DataDoc.PMTSendConfig(out ex);
                       
                    }
                    break;
            }
            // Needs SetIdleCase to succeed and a Device_event; without either, nothing is sent.
            // After the compile request, InitLoad(true) reloads the form, and DeviceSendConfig
            // runs only if a configuration loaded. Otherwise the user is told to fix the diagram.
            if ((Config.FormCase == Config.ShowingCase.Device) || Device.UnknownStruct)
                if (SetIdleCase())
                {
                    if (MyParentClass.Device_event != null)
                    {
                        MyParentClass.Device_event.OnCompileRequest();

                        InitLoad(true);
                        if (MyParentClass.IsConfigLoaded)
                        {
                            DataDoc.DeviceSendConfig(true, true, isExport);
                        }
                        else AlneZo.DiMessageHelper.ShowMessage(
                            FastTranslate.Translate("Cannot compile diagram.\nPlease correct error(s) in function plan and compile again", MyParentClass.languageID),
                            "",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Information);
                    }
                }
        }

        /// <summary>
        /// Same compile-then-send sequence as the Device branch of Exe_SendConfig, but it ends in
        /// DeviceSendExportConfig. It does nothing in other form cases unless Device.UnknownStruct
        /// is set.
        /// </summary>
        public void Exe_SendExportConfig(bool useDynamicDesc = false, AlneZo.SharedEnums.ReportFileType? fileType = null, bool isExport = false)
        {
            if ((Config.FormCase == Config.ShowingCase.Device) || Device.UnknownStruct)
                if (SetIdleCase())
                {
                    if (MyParentClass.Device_event != null)
                    {
                        MyParentClass.Device_event.OnCompileRequest();

                        InitLoad(true);
                        if (MyParentClass.IsConfigLoaded)
                        {
                            DataDoc.DeviceSendExportConfig(true, true, isExport);
                        }
                        else AlneZo.DiMessageHelper.ShowMessage(
                            FastTranslate.Translate("Cannot compile diagram.\nPlease correct error(s) in function plan and compile again", MyParentClass.languageID),
                            "",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Information);
                    }
                }
        }
        
        /// <summary>
        /// Passes the caller's buffer straight to DataDoc.DeviceSendPMTConfig, with no form-case
        /// check and no SetIdleCase call.
        /// </summary>
        public void Exe_SendPMTConfig(byte[] buffer)
        {
            DataDoc.DeviceSendPMTConfig(buffer);

        }
 
        #endregion

        #region Toolbar Help

        #endregion
    }
}
