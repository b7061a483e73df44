/*
 * Keeps the dialog in step with the device connection and handles the main tab switching,
 * parameter activation commands and a few menu actions. Statustimer_Tick polls ConnectClass
 * (connection, device and transmit state, packet codes) and DataDoc on every tick. From that it
 * enables menu items, applies device locks and fills the status bar labels and progress bar.
 * During a transfer it sets MyParentClass.Freez, and the tab Enter handlers and
 * MaintabControl_Selecting check that flag to block switching to Diagnosis or Scope. Entering
 * those tabs sizes the control for the connected device and restores saved settings; leaving
 * pauses the control and stores settings back. Most state values are resolved per DeviceId through
 * DynEnums.ValueOf, so every comparison depends on that mapping.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using static SMXDeviceInterface.DataClass;
using ConnectionClassLibrary;
using SimplePackage;
using SMXDeviceInterface.Tools;
using Scope;
using AlneZo;


namespace SMXDeviceInterface
{
    /// <summary>
    /// Form to show an Dialog with an Simple DI Device
    /// </summary>
    public partial class DialogForm : Form
    {
        #region SMF
        /// <summary>
        /// Does nothing unless DataDoc.StartDevice(true) succeeds and ConnectClass.GotoStop is
        /// true. It then uploads the SMF file the user picks and reports any result other than
        /// Upload_State.Success as its raw number.
        /// </summary>
        private void UL_sMFMatrixToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!DataDoc.StartDevice(true))
                return;

            if (ConnectClass.GotoStop)
            {
                ConnectionClassLibrary.ConnectClass.Wait(1000);
                // The status timer shows Boarding as the progress caption, with the percentage,
                // while Transmit_State is one of the transfer states.
                DataDoc.Boarding = FastTranslate.Translate("Sending SMF", MyParentClass.languageID);
                // The upload command value is looked up per device, so the same menu item drives
                // different command codes on different device types.
                int result = ConnectClass.Upload(DataDoc.LoadfileRequest("SMF Files|*.smf"), DynEnums.ValueOf("UploadCommand.SMF",DeviceId));
                if (result != DynEnums.ValueOf("Upload_State.Success",DeviceId))
                    DiMessageHelper.ShowMessage(FastTranslate.Translate("SMF Data send state : ", MyParentClass.languageID) + result.ToString());
            }
        }
        #endregion


        #region Maintab control

        /// <summary>
        /// A value assigned through the setter takes priority over the tab check. Because the
        /// setter takes a plain bool, this property cannot set it back to null. With no override
        /// and no DiagnosisControl, the result is false.
        /// </summary>
        public bool IsInDiag
        {
            get {
                if (_isInDiag.HasValue)
                    return _isInDiag.Value;
                else if(DiagnosisControl == null)
                    return false;
                else
                    return MaintabControl.SelectedTab == DiagtabPage;
            }
            set { _isInDiag = value; }
        }

        /// <summary>
        /// Works the same way as IsInDiag: the override wins, otherwise it compares the selected
        /// tab with ScopetabPage, and it is false while ScopeControl is null.
        /// </summary>
        public bool IsInScope
        {
            get
            {
                if (_isInScope.HasValue)
                    return _isInScope.Value;
                else if (ScopeControl == null)
                    return false;
                else
                    return MaintabControl.SelectedTab == ScopetabPage;
            }
            set { _isInScope = value; }
        }
        #endregion

        #region TimerRefresh
        /// <summary>
        /// Runs on each timer tick. It recomputes all UI state from the current ConnectClass values
        /// instead of reacting to events, so any state change shows up at the next tick. The steps
        /// are: menu enablement, locking, lock and send button visibility, the connection,
        /// transmission and device status labels, alarm text, media label, and finally the progress
        /// bar.
        /// </summary>
        private void Statustimer_Tick(object sender, EventArgs e)
        {
            //Set Device Interface Logo if not already set
            if (!LogopictureBox.Visible && LogopictureBox.Image != null)
                LogopictureBox.Visible = true;

            // Change Value is enabled only when a current cell exists and is not read-only. The
            // menu item and the context menu entry are always kept equal.
            if (ParametersdataGridView.CurrentCell != null)
                changeValueToolStripMenuItemContext.Enabled =
                changeValueToolStripMenuItem.Enabled = ( !ParametersdataGridView.CurrentCell.ReadOnly);
            else
            changeValueToolStripMenuItemContext.Enabled =
            changeValueToolStripMenuItem.Enabled = false;

            // Connect and settings are available only in the Disconnected state. While connecting
            // or connected, the user cannot change connection settings.
            connectToolStripMenuItem.Enabled = ConnecttoolStripButton.Enabled = SettingToolStripMenuItem.Enabled = SettingtoolStripButton.Enabled =
                                               ConnectClass.Connection_State == DynEnums.ValueOf("Connect_State.Disconnected",DeviceId);

            // While connected, locks depend on authentication and on whether ConnectClass is idle.
            // Any other connection state fully locks the device in the else branch.
            if (ConnectClass.Connection_State == DynEnums.ValueOf("Connect_State.Connected",DeviceId))
            {

                ChangeLockStatus(ConnectClass.Config_Verify);

                // Anything short of Allow, including Check, keeps the DU lock on.
                if (Authenticate_state != Authenticate_States.Allow)
                    Device_DU_Lock(true);

                // The idle branch is skipped while authentication is still in Check, so nothing is
                // unlocked before the result is known.
                if (ConnectClass.IsIdle && Authenticate_state != Authenticate_States.Check)
                {
                    // Releases the freeze that the transfer branch further down sets, and so
                    // re-enables tab switching once the device is idle again.
                    if (MyParentClass.Freez)
                    {
                        MyParentClass.Freez = false;
                        SetDiagMode(MyParentClass.Freez);
                    }

                    if (DeviceLocked)
                        DeviceLock(false);

                    // The DU lock is lifted only outside the Scope and Diagnosis tabs, because
                    // those tabs keep it on while busy.
                    if (!IsInScope && !IsInDiag && Device_DU_Locked)
                        Device_DU_Lock(false);


                    if (!MyParentClass.IsConfigLoaded)
                    {
                        //Disable generating PMT report if not config is loaded
                        generatePMTReportToolStripMenuItem.Enabled = false;
                    }

                    // Example: with Device_State Stop and Allow, Run is enabled and Stop is
                    // disabled. In any other device state the reverse holds. Without Allow, both
                    // are disabled.
                    runToolStripMenuItem.Enabled = RuntoolStripButton.Enabled = (ConnectClass.Device_State == DynEnums.ValueOf("Device_State.Stop",DeviceId) && Authenticate_state == Authenticate_States.Allow);
                    stopToolStripMenuItem.Enabled = StoptoolStripButton.Enabled = (ConnectClass.Device_State != DynEnums.ValueOf("Device_State.Stop",DeviceId) && Authenticate_state == Authenticate_States.Allow);
                }
                else
                {
                    // When the device is busy, a Scope or Diagnosis view only takes the DU lock,
                    // while the normal view locks the whole device.
                    if (IsInScope || IsInDiag)
                        Device_DU_Lock(true);
                    else
                        DeviceLock(true);
                }
            }
            else
            {
                // When not connected, the device is always locked and the lock status is set to
                // false.
                DeviceLock(true);
                ChangeLockStatus(false);
            }

            //Refresh visibility of Lock Values button
            if (Config.FormCase == Config.ShowingCase.PMT)
                lockValuesToolStripMenuItem.Enabled = !Locked;

            // In Export mode, the lock button follows the parent's values-locked flag instead of
            // the form's own Locked field used in PMT mode.
            if (Config.FormCase == Config.ShowingCase.Export)
                lockValuesToolStripMenuItem.Enabled = !MyParentClass.IsValuesLocked;

            unlockValuesToolStripMenuItem.Enabled = MyParentClass.IsValuesLocked;

            // The send buttons appear only for tables that are loaded. The PRF button is shown
            // when either PRF or SMF is present.
            sendPDFTableToolStripMenuItem.Visible = SendPDFtoolStripButton.Visible = (MyParentClass.PDF != null);
            sendPRFTableToolStripMenuItem.Visible = 
                SendPRFtoolStripButton.Visible = (MyParentClass.PRF != null || MyParentClass.SMF != null);
            sendSMFMartixToolStripMenuItem.Visible = SendSMFtoolStripButton.Visible = (MyParentClass.SMF != null);

            if (Config.FormCase == Config.ShowingCase.Export)
                LockValuestoolStripButton.Visible = MyParentClass.IsValuesLocked;
            
            if (Config.FormCase == Config.ShowingCase.PMT)
                LockValuestoolStripButton.Visible = Locked;

            //Refresh Status
            if (Authenticate_state == Authenticate_States.Check)
            {
                // During authentication the text "Authenticating" replaces the connection state
                // name. Otherwise the state's key name is translated.
                ChangeConnectionStatus(FastTranslate.Translate("Authenticating", MyParentClass.languageID));
            }
            else
                ChangeConnectionStatus(FastTranslate.Translate(DynEnums.KeyOf("Connect_State", ConnectClass.Connection_State, DeviceId), MyParentClass.languageID));

            if (Device.DebugMode)
            {
                // In debug mode the label is rewritten with both ConnectClass chronometers
                // appended for timing.
                var ConnectionStatus = ConnectiontoolStripStatusLabel?.ToString() + " " + ConnectClass.Chronometer + " " + ConnectClass.SendDelayChronometer;
                ChangeConnectionStatus(ConnectionStatus);
            }

            // Diagnosis and Scope views show their own name, with that control's chronometer in
            // debug mode. Only the normal view shows the transmit state.
            if (IsInDiag)
            {
                var Transmission = FastTranslate.Translate("Diagnosis", MyParentClass.languageID);
                if (Device.DebugMode)
                    Transmission += " " + DiagnosisControl.Chronometer;

                ChangeTransmissionStatus(Transmission);
            }
            else if (IsInScope)
            {
                var Transmission = FastTranslate.Translate("Scope", MyParentClass.languageID);
                if (Device.DebugMode)
                    Transmission += " " + ScopeControl.Chronometer;
                ChangeTransmissionStatus(Transmission);

            }
            else
                ChangeTransmissionStatus(FastTranslate.Translate(DynEnums.KeyOf("Transmit_State", ConnectClass.Transmit_State, DeviceId), MyParentClass.languageID));

            // Resets the tooltip and the description on every tick, so alarm text from an earlier
            // tick is gone unless a matching entry is found again below.
            StatustoolStripStatusLabel.ToolTipText = "Working Status";
            ChangeDescStatus("");
            // FailureCode becomes the lookup key into NodeAlarm.ListOfAlarms: "f" plus the code
            // for a failure, "a" plus the code for an alarm. No prefix is added in the other
            // states.
            var FailureCode = "";
            var State = FastTranslate.Translate(DynEnums.KeyOf("Device_State", ConnectClass.Device_State, DeviceId), MyParentClass.languageID);
            // A failure code of five or more characters is shown as its first character, a dash,
            // then the rest. Example: FehlerCode 12345 shows "State 1-2345" with key "f2345",
            // while 123 shows "State 123" with key "f123".
            if (ConnectClass.Device_State == DynEnums.ValueOf("Device_State.Failure", DeviceId))
            {
                FailureCode = ConnectClass.Packet.FehlerCode.ToString();
                if (ConnectClass.Packet.FehlerCode.ToString().Length < 5)
                    ChangeStatus(State + " " + ConnectClass.Packet.FehlerCode);
                else
                {
                    FailureCode = ConnectClass.Packet.FehlerCode.ToString().Substring(1, ConnectClass.Packet.FehlerCode.ToString().Length - 1);
                    ChangeStatus(State + " " + ConnectClass.Packet.FehlerCode.ToString().Substring(0, 1) + "-" + FailureCode);
                }
                FailureCode = "f" + FailureCode;
            }
            else if ((ConnectClass.Device_State == DynEnums.ValueOf("Device_State.Run", DeviceId) || ConnectClass.Device_State == DynEnums.ValueOf("Device_State.RunIntern", DeviceId)) && ConnectClass.Packet.AlarmCode != 0)
            {
                FailureCode = ConnectClass.Packet.AlarmCode.ToString();
                ChangeStatus(State + " (E" + ConnectClass.Packet.AlarmCode + ")");
                FailureCode = "a" + FailureCode;
            }
            else if (ConnectClass.Device_State == DynEnums.ValueOf("Device_State.Alarm", DeviceId))
            {
                FailureCode = ConnectClass.Packet.AlarmCode.ToString();
                if (ConnectClass.Packet.AlarmCode.ToString().Length < 5)
                    ChangeStatus(State + " " + ConnectClass.Packet.AlarmCode);
                else
                {
                    FailureCode = ConnectClass.Packet.AlarmCode.ToString().Substring(1, ConnectClass.Packet.AlarmCode.ToString().Length - 1);
                    ChangeStatus(State + " " + ConnectClass.Packet.AlarmCode.ToString().Substring(0, 1) + "-" + FailureCode);
                }
                FailureCode = "a" + FailureCode;
            }
            else
            {
                ChangeStatus(State);
            }
            // Language ID 1 selects the DEU text and every other ID selects ENG. The text goes to
            // both the description label and the status tooltip.
            if (NodeAlarm.ListOfAlarms.ContainsKey(FailureCode))
            {
                StructOfAlarms output;
                if (MyParentClass.languageID == 1)
                {
                    NodeAlarm.ListOfAlarms.TryGetValue(FailureCode, out output);
                    ChangeDescStatus(output.DEU);
                    StatustoolStripStatusLabel.ToolTipText = output.DEU;
                }
                else
                {
                    global::SMXDeviceInterface.Tools.NodeAlarm.ListOfAlarms.TryGetValue(FailureCode, out output);
                    ChangeDescStatus(output.ENG);
                    StatustoolStripStatusLabel.ToolTipText = output.ENG;
                }
            }

            // The media label shows the COM port, the IP address or the RPC DLL file name without
            // its directory. Any other medium shows "None".
            if (ConnectClass.Connection_Media == DynEnums.ValueOf("Connect_Media.Serial",DeviceId))
            {
                ChangeMediaStatus(ConnectClass.SerialComPort);
            }
            else if (ConnectClass.Connection_Media == DynEnums.ValueOf("Connect_Media.TCP",DeviceId))
            {
                ChangeMediaStatus(ConnectClass.IP);
            }
            else if (ConnectClass.Connection_Media == DynEnums.ValueOf("Connect_Media.RPC",DeviceId))
            {
                ChangeMediaStatus(Path.GetFileName(ConnectClass.RPCDLL));
            }
            else
            {
                ChangeMediaStatus("None");
            }
            // Transfer progress is shown only outside the Diagnosis and Scope tabs. Any of these
            // seven transmit states counts as a transfer.
            if (!IsInDiag && !IsInScope)
			if (ConnectClass.Transmit_State == DynEnums.ValueOf("Transmit_State.Upload", DeviceId) ||
                 ConnectClass.Transmit_State == DynEnums.ValueOf("Transmit_State.DownloadBinary", DeviceId) ||
                 ConnectClass.Transmit_State == DynEnums.ValueOf("Transmit_State.Download", DeviceId) ||
                 ConnectClass.Transmit_State == DynEnums.ValueOf("Transmit_State.CheckValid", DeviceId) ||
                 ConnectClass.Transmit_State == DynEnums.ValueOf("Transmit_State.UploadPrf", DeviceId) ||
                 ConnectClass.Transmit_State == DynEnums.ValueOf("Transmit_State.UploadSmf", DeviceId) ||
                 ConnectClass.Transmit_State == DynEnums.ValueOf("Transmit_State.FRam", DeviceId))
            {
                ChangeDuStatus(DataDoc.Boarding + " (" + ConnectClass.CurrentProcessPercent + "%)");

                // Sets Freez only on the first tick of a transfer. While it is set,
                // MaintabControl_Selecting cancels every tab change and the tab Enter handlers
                // return early.
                if (MyParentClass.Freez == false)
                {
                    MyParentClass.Freez = true;
                    SetDiagMode(MyParentClass.Freez);
                }

                // The bar is written only when the percentage has changed, which avoids repainting
                // it on every tick.
                if (DeviceProgressBar.Value != ConnectClass.CurrentProcessPercent)
                    ChangeProgressValue(ConnectClass.CurrentProcessPercent); 
            }
            else
            {
                // With no transfer running, report generation progress is shown. If no report is
                // being generated either, the bar goes to 0 and the caption is cleared.
                if (DataDoc != null && DataDoc.ReportGeneration)
                {
                    ChangeProgressValue(DataDoc.ReportGen.ProgressPercentage);
                    ChangeDuStatus(FastTranslate.Translate("Generating Report",MyParentClass.languageID));
                }
                else
                {
                    ChangeProgressValue(0);
                    ChangeDuStatus("");
                }

            }
        }

        #endregion
        /// <summary>
        /// Sets Active to State for the parameter of each selected row, then rebuilds the view and
        /// restores the selection. The current cell goes to the first row collected in
        /// SelectedCells order: column 0 in Export mode, column 1 otherwise. Returns at once when
        /// nothing is selected.
        /// </summary>
        public void ExportActivation(bool State = true)
        {


            if (ParametersdataGridView.SelectedCells.Count == 0)
                return;

            var Rows = new List<int>();
            var AlreadyParam = new List<Parameter>();

            foreach (DataGridViewCell dgc in ParametersdataGridView.SelectedCells)
            {
                //add it only once
                if (!AlreadyParam.Exists(item => item.RowID == dgc.RowIndex))
                {
                    AlreadyParam.Add(ActiveParams.Find(item => item.RowID == dgc.RowIndex));
                    Rows.Add(dgc.RowIndex);

                    ActiveParams.Find(item => item.RowID == dgc.RowIndex).Active = State;
                }
            }

            // Every activation handler here clears ActiveParams and then calls the tree's
            // AfterSelect handler directly with null arguments to refresh the parameter view after
            // Active flags change.
            ActiveParams = null;

            ElementstreeView_AfterSelect(null, null);

            if (Config.FormCase == Config.ShowingCase.Export)
                ParametersdataGridView.CurrentCell = ParametersdataGridView.Rows[Rows[0]].Cells[0];
            else
                ParametersdataGridView.CurrentCell = ParametersdataGridView.Rows[Rows[0]].Cells[1];

            // Reselection uses the row indices collected before the refresh, so it relies on the
            // rebuilt grid keeping the same row order.
            foreach (var r in Rows)
                ParametersdataGridView.Rows[r].Selected = true;
        }
        /// <summary>
        /// BeginEdit(false) opens the current cell for editing without selecting its existing text.
        /// </summary>
        private void changeValueToolStripMenuItem_Click(object sender, EventArgs e)
        {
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

        /// <summary>
        /// Affects only the parameters currently listed in ActiveParams, and does nothing when that
        /// list is null.
        /// </summary>
        private void activateAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (ActiveParams == null)
                return;

            //passer tout en active
            foreach (var param in ActiveParams)
                param.Active = true;

            ActiveParams = null;

            ElementstreeView_AfterSelect(null, null);
        }

        private void deactivateAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (ActiveParams == null)
                return;

            foreach (var param in ActiveParams)
                param.Active = false;

            ActiveParams = null;

            ElementstreeView_AfterSelect(null, null);
        }

        /// <summary>
        /// Unlike "activate all", this reaches beyond the current list into three DataDoc parameter
        /// collections. It touches only parameters that are both Visible and Editable.
        /// </summary>
        private void activateGlobalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            //passer tout en active
            foreach (Parameter param in DataDoc.Supervision.TotalParameters)
                if (param.Visible && param.Editable)
                    param.Active = true;

            foreach (Parameter param in DataDoc.AchsBG.TotalActiveParameters)
                if (param.Visible && param.Editable)
                    param.Active = true;

            foreach (Parameter param in DataDoc.Timer.TotalParameters)
                if (param.Visible && param.Editable)
                    param.Active = true;

            ActiveParams = null;

            ElementstreeView_AfterSelect(null, null);
        }

        /// <summary>
        /// Clears Active on the Visible and Editable parameters of the Supervision, AchsBG and
        /// Timer collections, then refreshes the view the same way.
        /// </summary>
        private void deactivateGlobalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            foreach (Parameter param in DataDoc.Supervision.TotalParameters)
                if (param.Visible && param.Editable)
                    param.Active = false;

            foreach (Parameter param in DataDoc.AchsBG.TotalParameters)
                if (param.Visible && param.Editable)
                    param.Active = false;

            foreach (Parameter param in DataDoc.Timer.TotalParameters)
                if (param.Visible && param.Editable)
                    param.Active = false;

            ActiveParams = null;

            ElementstreeView_AfterSelect(null, null);
        }

        /// <summary>
        /// Sets the diagnosis limits by device type, then, when PMT info is enabled, may overwrite
        /// them by DeviceId. Later assignments win. Example: "ID_Dev_SDC_2A" with PMTInfoActivate
        /// ends with MaxDevice 1 and MaxAxis 2 whatever the first block set. The first check reads
        /// MyParentClass.Device_Type, while the others read ConnectClass.ConnectedDeviceType.
        /// </summary>
        private void Refresh_Diagnosis()
        {
            if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.SCP",DeviceId))
            {
                DiagnosisControl.MaxDevice = 2;
                DiagnosisControl.MaxAxis = 6;
            }
            else if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
            {
                DiagnosisControl.MaxDevice = 1;
                DiagnosisControl.MaxAxis = 2;
            }
            else if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
            {
                DiagnosisControl.MaxDevice = 9;
                DiagnosisControl.MaxAxis = 2;
            }

            if(MyParentClass.StartupParameter_Ex != null)
                DiagnosisControl.ExtendedPI = MyParentClass.StartupParameter_Ex.ExtendedPI;
            
           // Called after the limits and ExtendedPI have been assigned.
           DiagnosisControl.init_Compact_Text();

            // With PMT info switched off in Config, the info is deactivated and none of the
            // DeviceId-specific limits below apply.
            if (!Config.PMTInfoActivate)
            {
                DiagnosisControl.ActivatePMTInfo(false);
            }
            else
            {
                if (MyParentClass.DeviceId == "ID_Dev_LTI" || MyParentClass.DeviceId == "ID_Dev_SDC_HDSL_3A" || MyParentClass.DeviceId == "ID_Dev_SDC_SinCos_3A" ||
                    MyParentClass.DeviceId == "ID_Dev_SDC_RHDSL_3A" || MyParentClass.DeviceId == "ID_Dev_SDC_Resolver_HDSL_3A" || MyParentClass.DeviceId == "ID_Dev_SDC_Resolver_3A")
                {
                    DiagnosisControl.MaxDevice = 1;
                    DiagnosisControl.MaxAxis = 3;
                }
                else if (MyParentClass.DeviceId == "ID_Dev_SDC_2A" || MyParentClass.DeviceId == "ID_Dev_SDC_HDSL_2A" || MyParentClass.DeviceId == "ID_Dev_SDC_SinCos_2A" ||
                    MyParentClass.DeviceId == "ID_Dev_SDC_RHDSL_2A" || MyParentClass.DeviceId == "ID_Dev_SDC_Resolver_HDSL_2A" || MyParentClass.DeviceId == "ID_Dev_SDC_Resolver_2A") 
                {
                    DiagnosisControl.MaxDevice = 1;
                    DiagnosisControl.MaxAxis = 2;
                }
                else if (MyParentClass.DeviceId == "ID_Dev_SDC_1A" || MyParentClass.DeviceId == "ID_Dev_SDC_HDSL_1A" || MyParentClass.DeviceId == "ID_Dev_SDC_SinCos_1A" ||
                    MyParentClass.DeviceId == "ID_Dev_SDC_RHDSL_1A" || MyParentClass.DeviceId == "ID_Dev_SDC_Resolver_HDSL_1A" || MyParentClass.DeviceId == "ID_Dev_SDC_Resolver_1A")
                {
                    DiagnosisControl.MaxDevice = 1;
                    DiagnosisControl.MaxAxis = 1;
                }
                else if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact",DeviceId))
                {
                    DiagnosisControl.MaxDevice = 1;
                    // PMT info is activated only when IsSupportVersion returns exactly 1 for the
                    // minimum version. Any other result leaves the current activation unchanged.
                    if (DataDoc.IsSupportVersion(Config.MinPMTInfoVersion_Compact) == 1)
                        DiagnosisControl.ActivatePMTInfo(true);
                }
                else if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular",DeviceId))
                {
                    DiagnosisControl.MaxDevice = 9;
                    if (DataDoc.IsSupportVersion(Config.MinPMTInfoVersion_Modular) == 1)
                        DiagnosisControl.ActivatePMTInfo(true);
                }
                else if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular200",DeviceId))
                {
                    DiagnosisControl.MaxDevice = 9;
                    if (DataDoc.IsSupportVersion(Config.MinPMTInfoVersion_Modular) == 1)
                        DiagnosisControl.ActivatePMTInfo(true);
                }
            }
            // Only ever enables PRF/SMF info. When the version check fails, an earlier activation
            // stays in place.
            if (DataDoc.IsSupportVersion(Config.MinPRFSMFVersion) == 1)
                DiagnosisControl.ActivatePrfSmfInfo(true);


            if (Device.DebugMode)
                DiagnosisControl.ActivateFirmwareInfo(true);
            else
                DiagnosisControl.ActivateFirmwareInfo(false);

            // The encoder interface info is shown for Compact only. A device type that matches
            // none of these branches leaves the setting unchanged.
            if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact",DeviceId))
            {
                DiagnosisControl.ActivateEncoderInterfaceInfo(true);
            }
            else if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId) ||
                     ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId))
            {
                DiagnosisControl.ActivateEncoderInterfaceInfo(false);
            }
            else if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.EncoderBox", DeviceId))
            {
                DiagnosisControl.ActivateEncoderInterfaceInfo(false);
            }
        }

        /// <summary>
        /// Skipped while Freez is set by a transfer or while the control is missing. Limits are
        /// refreshed and the view unpaused only when the control has a connection and
        /// ConnectClass.IdleRequest is true, and then the saved axis is restored.
        /// </summary>
        private void DiagtabPage_Enter(object sender, EventArgs e)
        {
            if (DiagnosisControl == null || MyParentClass.Freez)
                return;

            if (DiagnosisControl.HasConnection && ConnectClass.IdleRequest)
            {
                Refresh_Diagnosis();
                DiagnosisControl.Hold = false;
                DiagnosisControl.CurrentAxis = Properties.Settings.Default.bDiagAxis;
            }
        }

        /// <summary>
        /// Pauses the diagnosis control and stores its axis so the next Enter can restore it.
        /// </summary>
        private void DiagtabPage_Leave(object sender, EventArgs e)
        {
            if (DiagnosisControl != null)
            {
                DiagnosisControl.Hold = true;
                Properties.Settings.Default.bDiagAxis = DiagnosisControl.CurrentAxis;
            }
        }

        /// <summary>
        /// Resolves the sync state lazily via GetSyncState only while it is None. If it is still
        /// None afterwards, no case matches and the description keeps its previous text.
        /// </summary>
        private void Refresh_Scope()
        {
            if (CurrentSyncState == Config.SyncState.None)
                GetSyncState();

            switch (CurrentSyncState)
            {
                case Config.SyncState.Disconnected:
                    ScopeControl.Description = FastTranslate.Translate("Not connected", MyParentClass.languageID);
                    break;
                case Config.SyncState.NoConfig:
                    ScopeControl.Description = FastTranslate.Translate("Not initialized", MyParentClass.languageID);
                    break;
                case Config.SyncState.ConfigNotSync:
                    ScopeControl.Description = FastTranslate.Translate("Device out of sync", MyParentClass.languageID);
                    break;
                case Config.SyncState.ProgramNotSync:
                    ScopeControl.Description = FastTranslate.Translate("Program out of sync", MyParentClass.languageID);
                    break;
                case Config.SyncState.Synced:
                    ScopeControl.Description = FastTranslate.Translate("Device synced", MyParentClass.languageID);
                    break;
            }

            // SCP and EncoderBox are checked first and get the largest limits. A
            // ConnectedDeviceSubType of 6 matches the first DeviceId branch below, so it always
            // gets three axes.
            if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.SCP",DeviceId)
                || MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.EncoderBox",DeviceId))
            {
                ScopeControl.MaxDevice = 2;
                ScopeControl.MaxAccessID = 64;
                ScopeControl.MaxAxis = 6;
                ScopeControl.MaxRobotAxis = 11;
            }
            else if (MyParentClass.DeviceId == "ID_Dev_LTI" || MyParentClass.DeviceId == "ID_Dev_SDC_HDSL_3A" || MyParentClass.DeviceId == "ID_Dev_SDC_SinCos_3A" ||
                MyParentClass.DeviceId == "ID_Dev_SDC_RHDSL_3A" || MyParentClass.DeviceId == "ID_Dev_SDC_Resolver_HDSL_3A" || MyParentClass.DeviceId == "ID_Dev_SDC_Resolver_3A" ||
                ConnectClass.ConnectedDeviceSubType == 6)
            {
                ScopeControl.MaxDevice = 1;
                ScopeControl.MaxAccessID = 64;
                ScopeControl.MaxAxis = 3;
            }
            else if (MyParentClass.DeviceId == "ID_Dev_SDC_2A" || MyParentClass.DeviceId == "ID_Dev_SDC_HDSL_2A" || MyParentClass.DeviceId == "ID_Dev_SDC_SinCos_2A" ||
                MyParentClass.DeviceId == "ID_Dev_SDC_RHDSL_2A" || MyParentClass.DeviceId == "ID_Dev_SDC_Resolver_HDSL_2A" || MyParentClass.DeviceId == "ID_Dev_SDC_Resolver_2A" ||
                ConnectClass.ConnectedDeviceSubType == 6)
            {
                ScopeControl.MaxDevice = 1;
                ScopeControl.MaxAccessID = 64;
                ScopeControl.MaxAxis = 2;
            }
            else if (MyParentClass.DeviceId == "ID_Dev_SDC_1A" || MyParentClass.DeviceId == "ID_Dev_SDC_HDSL_1A" || MyParentClass.DeviceId == "ID_Dev_SDC_SinCos_1A" ||
                MyParentClass.DeviceId == "ID_Dev_SDC_RHDSL_1A" || MyParentClass.DeviceId == "ID_Dev_SDC_Resolver_HDSL_1A" || MyParentClass.DeviceId == "ID_Dev_SDC_Resolver_1A" ||
                ConnectClass.ConnectedDeviceSubType == 6)
            {
                ScopeControl.MaxDevice = 1;
                ScopeControl.MaxAccessID = 64;
                ScopeControl.MaxAxis = 1;
            }
            else if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact",DeviceId))
            {
                // Compact devices get only 16 access IDs instead of 64 and also take ExtendedPI
                // from the startup parameters when present.
                ScopeControl.MaxDevice = 1;
                ScopeControl.MaxAccessID = 16;
                ScopeControl.MaxAxis = 2;
                if (MyParentClass.StartupParameter_Ex != null)
                    ScopeControl.ExtendedPI = MyParentClass.StartupParameter_Ex.ExtendedPI;
            }
            else if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular",DeviceId))
            {
                ScopeControl.MaxDevice = 9;
                ScopeControl.MaxAccessID = 64;
                ScopeControl.MaxAxis = 2;
            }
            else if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular200",DeviceId))
            {
                ScopeControl.MaxDevice = 9;
                ScopeControl.MaxAccessID = 64;
                ScopeControl.MaxAxis = 2;
            }
        }

        /// <summary>
        /// Mirrors DiagtabPage_Enter, then restores the saved scope schema, access ID, axis and
        /// splitter distance. Access ID and axis are written only when they differ, and a saved
        /// distance of 0 is treated as not stored.
        /// </summary>
        private void ScopetabPage_Enter(object sender, EventArgs e)
        {
            if (ScopeControl == null || MyParentClass.Freez)
                return;

            if (ScopeControl.HasConnection && ConnectClass.IdleRequest)
            {
                Refresh_Scope();
                ScopeControl.Hold = false;

                // The setting is stored as a byte, so it is widened to int and then cast to the
                // scope enum.
                ScopeControl.CurrentSchema = (Scope.ScopeControl.ScopeType)((int)Properties.Settings.Default.bScopeSchema);
                if (ScopeControl.CurrentAccessID != Properties.Settings.Default.bScopeAccessID)
                    ScopeControl.CurrentAccessID = Properties.Settings.Default.bScopeAccessID;
                if (ScopeControl.CurrentAxis != Properties.Settings.Default.bScopeAxis)
                    ScopeControl.CurrentAxis = Properties.Settings.Default.bScopeAxis;
                if (Properties.Settings.Default.iScopeSplitterDistance != 0)
                    ScopeControl.SplitterDistance = Properties.Settings.Default.iScopeSplitterDistance;
            }
        }

        /// <summary>
        /// Pauses the scope and stores its schema, narrowed to a byte, and its splitter distance
        /// for the next Enter.
        /// </summary>
        private void ScopetabPage_Leave(object sender, EventArgs e)
        {
            if (ScopeControl != null)
            {
                ScopeControl.Hold = true;
                Properties.Settings.Default.bScopeSchema = (byte)ScopeControl.CurrentSchema;
                Properties.Settings.Default.iScopeSplitterDistance = ScopeControl.SplitterDistance;
            }
        }

        /// <summary>
        /// Cancels any tab change while authentication is in Check or a transfer has frozen the
        /// form. Selecting Scope or Diagnosis is also cancelled while the matching control is null.
        /// </summary>
        private void MaintabControl_Selecting(object sender, TabControlCancelEventArgs e)
        {
            if (Authenticate_state == Authenticate_States.Check)
                e.Cancel = true;

            if (((e.TabPage == ScopetabPage && ScopeControl == null) || (e.TabPage == DiagtabPage && DiagnosisControl == null)) || MyParentClass.Freez)
            {
                e.Cancel = true;
            }
        }


        /// <summary>
        /// Mirrors the toolbar button's Enabled state for callers outside the form.
        /// IsVisible_LockValues mirrors its Visible state.
        /// </summary>
        public bool CanExe_LockValues
        {
            get { return LockValuestoolStripButton.Enabled; }
        }

        public bool IsVisible_LockValues
        {
            get { return LockValuestoolStripButton.Visible; }
        }

        /// <summary>
        /// Runs UnLockValues. The toolbar button reaches it through this method, and so can
        /// external callers.
        /// </summary>
        public void Exe_LockValues()
        {
            UnLockValues();
        }

        /// <summary>
        /// Focus is returned to the form after the action.
        /// </summary>
        private void LockValuestoolStripButton_Click(object sender, EventArgs e)
        {
            Exe_LockValues();
            this.Focus();
        }

        public bool CanExe_ValidateAndSave
        {
            get { return ValidateAndSavetoolStripButton.Enabled; }
        }

        public bool IsVisible_ValidateAndSave
        {
            get { return ValidateAndSavetoolStripButton.Visible; }
        }

        /// <summary>
        /// Runs PMTValidateExport with true. The output path it returns is not used here.
        /// </summary>
        public void Exe_ValidateAndSave()
        {
            string Path;
            DataDoc.PMTValidateExport(out Path, true);
        }

        private void validateAndSaveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Exe_ValidateAndSave();
            this.Focus();
        }

        /// <summary>
        /// Language ID 1 is the one for which the status timer shows the DEU alarm texts. Labels
        /// are refreshed at once.
        /// </summary>
        private void deutschToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MyParentClass.languageID = 1;
            RefreshLables();

        }

        /// <summary>
        /// Any language ID other than 1 makes the status timer show the ENG alarm texts.
        /// </summary>
        private void englishToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MyParentClass.languageID = 2;
            RefreshLables();

        }

        /// <summary>
        /// Syncs the menu check with OnTop. When used as a library, it changes nothing else. In
        /// standalone mode OnTop maps directly to TopMost. Otherwise the form is hidden and shown
        /// again, owned by the main window when OnTop is set, or without an owner through
        /// base.Show.
        /// </summary>
        public void RefreshWindowsOwner(bool isLibrary = false)
        {
            alwaysOnTopToolStripMenuItem.Checked = OnTop;

            if (isLibrary)
                return;

            if (MyParentClass.Standalone)
                TopMost = OnTop;
            else
            {
                Hide();
                //Show OnTop
                if (OnTop)
                {
                    Show(MyParentClass.MainWindow());
                }
                else
                {
                    base.Show();//show the main form normally
                }
            }
        }

        /// <summary>
        /// Toggles OnTop and applies it right away through RefreshWindowsOwner.
        /// </summary>
        private void alwaysOnTopToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OnTop = !OnTop;
            RefreshWindowsOwner();
        }

        /// <summary>
        /// Passes the current language ID to ConnectClass before opening its dialog, so the monitor
        /// opens in the selected language.
        /// </summary>
        public void Exe_DeviceMonitor()
        {
            ConnectClass.LanguageID = MyParentClass.languageID;
            ConnectClass.StartDialog();
        }

        private void deviceMonitorToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Exe_DeviceMonitor();
        }


    }

}
