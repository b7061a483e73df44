/*
 * Connects the dialog's menu items and toolbar buttons to device operations carried out by DataDoc
 * and ConnectClass. Each CanExe_ or IsVisible_ property returns the Enabled or Visible state of a
 * toolbar button, so other callers see the same availability as the UI. Each Exe_ method first
 * passes a guard, either SetIdleCase(true) or DataDoc.StartDevice, and returns silently if the
 * guard fails. Device reads then check GotoStop or GotoRun, wait, set the Boarding status text,
 * download a block and pass it to SavefileRequest with a filter and a suggested file name built
 * from MyParentClass.outputFilename. Uploads load a file through LoadfileRequest, pass it to
 * ConnectClass.Upload and show the numeric state code when it is not the expected success value.
 * DeviceLock and Device_DU_Lock switch groups of commands on or off together and then raise their
 * change events.
 */
using AlneZo;
using System;
using System.IO;
using System.Windows.Forms;
namespace SMXDeviceInterface
{
    public partial class DialogForm : Form
    {
        /// <summary>
        /// Send PMT config
        /// </summary>
        /// <param name="buffer"></param>
       public void Exe_SendPMTConfigComplete(byte[] buffer)
        {
            // The buffer is passed to DataDoc unchanged; the form does no processing of its own.
            DataDoc.DeviceSendPMTConfigComplete(buffer);
        }
        /// <summary>
        /// The two reset handlers differ only in the flag they pass: false here, true in the
        /// handler below.
        /// </summary>
        private void resetToOriginalSelectedToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ResetToOrigin(false);
        }

        private void resetToOroginalGlobalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ResetToOrigin(true);
        }

        private void lockValuesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            LockValues();
        }

        private void unlockValuesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            UnLockValues();
        }
        /// <summary>
        /// Order User interface to change to diag tab
        /// </summary>
        public bool CanExe_Diagnosis
        {
            // Availability follows the toolbar button, so any code that enables or disables that
            // button also controls this property.
            get { return DiagnosistoolStripButton.Enabled; }
        }
        public void Exe_Diagnosis()
        {
            // The tab is switched only while the diagnosis page is still in the tab control's page
            // collection; otherwise the current selection stays as it is.
            if (MaintabControl.TabPages.Contains(DiagtabPage))
                MaintabControl.SelectedTab = DiagtabPage;
        }
        private void diagnosisToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Exe_Diagnosis();
            // Exe_Diagnosis does not focus the form itself, so the menu handler does it after the
            // tab switch.
            this.Focus();
        }
        public bool CanExe_Scope
        {
            get { return ScopetoolStripButton.Enabled; }
        }
        public void Exe_Scope()
        {
            if (MaintabControl.TabPages.Contains(ScopetabPage))
                MaintabControl.SelectedTab = ScopetabPage;
            // Unlike Exe_Diagnosis, this method focuses the form itself, even when the scope page
            // is not in the tab control.
            this.Focus();
        }
        private void scopeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Exe_Scope();
        }
        public bool CanExe_GeneratePMTReport
        {
            get { return GeneratePMTReporttoolStripButton.Enabled; }
        }
        public bool IsVisible_GeneratePMTReport
        {
            get { return GeneratePMTReporttoolStripButton.Visible; }
        }
        /// <summary>
        /// Generate PMT report.
        /// </summary>
        public void Exe_GeneratePMTReport(bool useDynamicDesc = false, SharedEnums.ReportFileType? fileType = null)
        {
            // Nothing is generated unless the form can be switched to the idle case first.
            if(!SetIdleCase(true)) return;
            // The PMT_content output is discarded. useDynamicDesc and fileType are passed through
            // unchanged, so a null fileType reaches DataDoc as null.
            DataDoc.PMTValidation(LibSMXReport.ReportGenerator.ReportType.Validation, out string PMT_content, true, false, useDynamicDesc, fileType);
        }
        private void generatePMTReportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Exe_GeneratePMTReport(false, null);
            this.Focus();
        }
        public bool CanExe_GenerateReport
        {
            get { return GenerateReporttoolStripButton.Enabled; }
        }
        public bool IsVisible_GenerateReport
        {
            get { return GenerateReporttoolStripButton.Visible; }
        }
        /// <summary>
        /// Generate report.
        /// </summary>
        public void Exe_GenerateReport(SharedEnums.ReportFileType? fileType = null)
        {
            if (!SetIdleCase(true)) return;
            // The only difference from Exe_GenerateReportOld is the fifth argument to
            // DataDoc.Validation: true here, false there.
            DataDoc.Validation(LibSMXReport.ReportGenerator.ReportType.Validation, out string PMT_content, true, false, true, fileType);
        }
        /// <summary>
        /// Generate old report.
        /// </summary>
        public void Exe_GenerateReportOld(SharedEnums.ReportFileType? fileType = null)
        {
            if (!SetIdleCase(true)) return;
            DataDoc.Validation(LibSMXReport.ReportGenerator.ReportType.Validation, out string PMT_content, true, false, false, fileType);
        }
        private void generateReportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The menu item runs the variant that passes false to Validation, not
            // Exe_GenerateReport.
            Exe_GenerateReportOld();
            this.Focus();
        }
        public bool CanExe_SendPRFTable
        {
            get { return SendPRFtoolStripButton.Enabled; }
        }
        public bool IsVisible_SendPRFTable
        {
            get { return SendPRFtoolStripButton.Visible; }
        }
        public void Exe_SendPRFTable()
        {
            // Pending PRF/SMF edits in the GUI are applied before sending, through the Apply
            // button handler, but only when they differ from MyParentClass.PRF/SMF and the PRF/SMF
            // tab is the selected tab. On any other tab the table is sent without them. This step
            // runs before SetIdleCase, so the edits are applied even if the idle check then aborts
            // the send.
            if (!CompaireGUItoSMFPRF(MyParentClass.PRF, MyParentClass.SMF) &&
                (MaintabControl.SelectedTab == PrfSmftabPage)) ApplyApplyGUItoSMFPRFbuttonbutton_Click(this, EventArgs.Empty);
            if (!SetIdleCase(true)) return;
            DataDoc.SendPRF(true, true);
        }
        private void sendPRFTableToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Exe_SendPRFTable();
            this.Focus();
        }
        public bool CanExe_SendPDFTable
        {
            get { return SendPDFtoolStripButton.Enabled; }
        }
        public bool IsVisible_SendPDFTable
        {
            get { return SendPDFtoolStripButton.Visible; }
        }
        public void Exe_SendPDFTable()
        {
            if (!SetIdleCase(true)) return;
            // PDF sending has no GUI comparison step; it goes straight from the idle guard to
            // DataDoc.SendPDF.
            DataDoc.SendPDF(true, true);
        }
        private void sendPDFTableToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Exe_SendPDFTable();
            this.Focus();
        }
        public bool CanExe_SendSMFTable
        {
            get { return SendSMFtoolStripButton.Enabled; }
        }
        public bool IsVisible_SendSMFTable
        {
            get { return SendSMFtoolStripButton.Visible; }
        }
        public void Exe_SendSMFMartix()
        {
            // This is the same apply-before-send step as in Exe_SendPRFTable, so pending PRF/SMF
            // edits on the selected PRF/SMF tab reach the SMF that is sent.
            if (!CompaireGUItoSMFPRF(MyParentClass.PRF, MyParentClass.SMF) &&
                (MaintabControl.SelectedTab == PrfSmftabPage)) ApplyApplyGUItoSMFPRFbuttonbutton_Click(this, EventArgs.Empty);
            if (!SetIdleCase(true)) return;
            DataDoc.SendSMF(true, true);
        }
        private void sendSMFMartixToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Exe_SendSMFMartix();
            this.Focus();
        }
        public bool CanExe_LockConfig
        {
            get { return LockConfigurationtoolStripButton.Enabled; }
        }
        public bool IsVisible_LockConfig
        {
            get { return LockConfigurationtoolStripButton.Visible; }
        }
        public void Exe_LockConfig()
        {
            if (!SetIdleCase(true)) return;
            // The Device form case always uses the plain lock. In any other case the PMT lock is
            // used only when the parent reports a loaded configuration, and its PMT_content output
            // is discarded.
            if (Config.FormCase == Config.ShowingCase.Device)
                DataDoc.LockConfigbutton(true);
            else
            {
                if (MyParentClass.IsConfigLoaded)
                    DataDoc.PMTLockConfigbutton(out string PMT_content, true);
                else
                    DataDoc.LockConfigbutton(true);
            }
        }
        private void lockConfigToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Exe_LockConfig();
            this.Focus();
        }
        private void recoverFromDeviceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The form is reloaded with InitLoad(true) only when Readback returns true; after a
            // failed readback the form is left unchanged.
            if (DataDoc.Readback()) InitLoad(true);
        }
        /// <summary>
        /// Stores the flag in DeviceLocked and sets Enabled to !Lock on the run, stop, disconnect,
        /// upload, download, report, validate, lock and send commands. Every call overwrites the
        /// earlier state of each item, so unlocking enables all of them whatever they were before.
        /// The change event is raised last, so its handlers see the final state.
        /// </summary>
        public void DeviceLock(bool Lock = true)
        {
            DeviceLocked = Lock;
            // These locals are references to the same control objects, so setting Enabled through
            // them changes the form's own controls.
            var runToolStripMenuItem1 = runToolStripMenuItem;
            var RuntoolStripButton1 = RuntoolStripButton;
            var stopToolStripMenuItem1 = stopToolStripMenuItem;
            var StoptoolStripButton1 = StoptoolStripButton;
            var DisconnecttoolStripButton1 = DisconnecttoolStripButton;
            var disconnectToolStripMenuItem1 = disconnectToolStripMenuItem;
            var UL_configurationToolStripMenuItem1 = UL_configurationToolStripMenuItem;
            var UL_pRFTableToolStripMenuItem1 = UL_pRFTableToolStripMenuItem;
            var UL_pDFTableToolStripMenuItem1 = UL_pDFTableToolStripMenuItem;
            var UL_sMFMatrixToolStripMenuItem1 = UL_sMFMatrixToolStripMenuItem;
            var DL_configurationToolStripMenuItem1 = DL_configurationToolStripMenuItem;
            var DL_pRFTableToolStripMenuItem1 = DL_pRFTableToolStripMenuItem;
            var DL_pDFTableToolStripMenuItem1 = DL_pDFTableToolStripMenuItem;
            var DL_sMFMatrixToolStripMenuItem1 = DL_sMFMatrixToolStripMenuItem;
            var generateExportToolStripMenuItem1 = generateExportToolStripMenuItem;
            var validateAndSaveToolStripMenuItem1 = validateAndSaveToolStripMenuItem;
            var ValidateAndSavetoolStripButton1 = ValidateAndSavetoolStripButton;
            var generatePMTReportToolStripMenuItem1 = generatePMTReportToolStripMenuItem;
            var GeneratePMTReporttoolStripButton1 = GeneratePMTReporttoolStripButton;
            var GenerateReporttoolStripButton1 = GenerateReporttoolStripButton;
            var generateReportToolStripMenuItem1 = generateReportToolStripMenuItem;
            var lockConfigToolStripMenuItem1 = lockConfigToolStripMenuItem;
            var LockConfigurationtoolStripButton1 = LockConfigurationtoolStripButton;
            var sendConfigToolStripMenuItem1 = sendConfigToolStripMenuItem;
            var SendConfigtoolStripButton1 = SendConfigtoolStripButton;
            var recoverFromDeviceToolStripMenuItem1 = recoverFromDeviceToolStripMenuItem;
            var sendToolStripMenuItem1 = sendToolStripMenuItem;
            var readToolStripMenuItem1 = readToolStripMenuItem;
            var sendPRFTableToolStripMenuItem1 = sendPRFTableToolStripMenuItem;
            var SendPRFtoolStripButton1 = SendPRFtoolStripButton;
            var sendPDFTableToolStripMenuItem1 = sendPDFTableToolStripMenuItem;
            var SendPDFtoolStripButton1 = SendPDFtoolStripButton;
            var sendSMFMartixToolStripMenuItem1 = sendSMFMartixToolStripMenuItem;
            // The chained assignment sets both the SMF toolbar button and the PRF/SMF CRC menu
            // item to the same value.
            SendSMFtoolStripButton.Enabled = prfSmfCRCToolStripMenuItem.Enabled = !Lock;
            sendSMFMartixToolStripMenuItem1.Enabled = !Lock;
            SendPDFtoolStripButton1.Enabled = !Lock;
            sendPDFTableToolStripMenuItem1.Enabled = !Lock;
            SendPRFtoolStripButton1.Enabled = !Lock;
            sendPRFTableToolStripMenuItem1.Enabled = !Lock;
            readToolStripMenuItem1.Enabled = !Lock;
            sendToolStripMenuItem1.Enabled = !Lock;
            recoverFromDeviceToolStripMenuItem1.Enabled = !Lock;
            SendConfigtoolStripButton1.Enabled = !Lock;
            sendConfigToolStripMenuItem1.Enabled = !Lock;
            LockConfigurationtoolStripButton1.Enabled = !Lock;
            lockConfigToolStripMenuItem1.Enabled = !Lock;
            generateReportToolStripMenuItem1.Enabled = !Lock;
            GenerateReporttoolStripButton1.Enabled = !Lock;
            GeneratePMTReporttoolStripButton1.Enabled = !Lock;
            generatePMTReportToolStripMenuItem1.Enabled = !Lock;
            ValidateAndSavetoolStripButton1.Enabled = !Lock;
            validateAndSaveToolStripMenuItem1.Enabled = !Lock;
            generateExportToolStripMenuItem1.Enabled = !Lock;
            DL_sMFMatrixToolStripMenuItem1.Enabled = !Lock;
            DL_pDFTableToolStripMenuItem1.Enabled = !Lock;
            DL_pRFTableToolStripMenuItem1.Enabled = !Lock;
            DL_configurationToolStripMenuItem1.Enabled = !Lock;
            UL_sMFMatrixToolStripMenuItem1.Enabled = !Lock;
            UL_pDFTableToolStripMenuItem1.Enabled = !Lock;
            UL_pRFTableToolStripMenuItem1.Enabled = !Lock;
            UL_configurationToolStripMenuItem1.Enabled = !Lock;
            disconnectToolStripMenuItem1.Enabled = !Lock;
            DisconnecttoolStripButton1.Enabled = !Lock;
            StoptoolStripButton1.Enabled = !Lock;
            stopToolStripMenuItem1.Enabled = !Lock;
            RuntoolStripButton1.Enabled = !Lock;
            runToolStripMenuItem1.Enabled = !Lock;
            // The null-conditional call skips the event when there are no subscribers.
            Device_LockChanged?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// Works like DeviceLock but leaves run, stop and disconnect untouched, and also toggles
        /// the send-serial button and menu item. The flag goes to Device_DU_Locked and the
        /// Device_DU_LockChanged event is raised. Both methods write most of the same items, so for
        /// shared items the most recent call decides their state.
        /// </summary>
        public void Device_DU_Lock(bool Lock = true)
        {
            Device_DU_Locked = Lock;
            var UL_configurationToolStripMenuItem1 = UL_configurationToolStripMenuItem;
            var UL_pRFTableToolStripMenuItem1 = UL_pRFTableToolStripMenuItem;
            var UL_pDFTableToolStripMenuItem1 = UL_pDFTableToolStripMenuItem;
            var UL_sMFMatrixToolStripMenuItem1 = UL_sMFMatrixToolStripMenuItem;
            var DL_configurationToolStripMenuItem1 = DL_configurationToolStripMenuItem;
            var DL_pRFTableToolStripMenuItem1 = DL_pRFTableToolStripMenuItem;
            var DL_pDFTableToolStripMenuItem1 = DL_pDFTableToolStripMenuItem;
            var DL_sMFMatrixToolStripMenuItem1 = DL_sMFMatrixToolStripMenuItem;
            var generateExportToolStripMenuItem1 = generateExportToolStripMenuItem;
            var validateAndSaveToolStripMenuItem1 = validateAndSaveToolStripMenuItem;
            var ValidateAndSavetoolStripButton1 = ValidateAndSavetoolStripButton;
            var generatePMTReportToolStripMenuItem1 = generatePMTReportToolStripMenuItem;
            var GeneratePMTReporttoolStripButton1 = GeneratePMTReporttoolStripButton;
            var GenerateReporttoolStripButton1 = GenerateReporttoolStripButton;
            var generateReportToolStripMenuItem1 = generateReportToolStripMenuItem;
            var lockConfigToolStripMenuItem1 = lockConfigToolStripMenuItem;
            var LockConfigurationtoolStripButton1 = LockConfigurationtoolStripButton;
            var sendConfigToolStripMenuItem1 = sendConfigToolStripMenuItem;
            var SendConfigtoolStripButton1 = SendConfigtoolStripButton;
            var sendSerialToolStripMenuItem1 = sendSerialToolStripMenuItem;
            var SendSerialtoolStripButton1 = SendSerialtoolStripButton;
            var recoverFromDeviceToolStripMenuItem1 = recoverFromDeviceToolStripMenuItem;
            var sendToolStripMenuItem1 = sendToolStripMenuItem;
            var readToolStripMenuItem1 = readToolStripMenuItem;
            var sendPRFTableToolStripMenuItem1 = sendPRFTableToolStripMenuItem;
            var SendPRFtoolStripButton1 = SendPRFtoolStripButton;
            var sendPDFTableToolStripMenuItem1 = sendPDFTableToolStripMenuItem;
            var SendPDFtoolStripButton1 = SendPDFtoolStripButton;
            var sendSMFMartixToolStripMenuItem1 = sendSMFMartixToolStripMenuItem;
            SendSMFtoolStripButton.Enabled = prfSmfCRCToolStripMenuItem.Enabled = !Lock;
            sendSMFMartixToolStripMenuItem1.Enabled = !Lock;
            SendPDFtoolStripButton1.Enabled = !Lock;
            sendPDFTableToolStripMenuItem1.Enabled = !Lock;
            SendPRFtoolStripButton1.Enabled = !Lock;
            sendPRFTableToolStripMenuItem1.Enabled = !Lock;
            readToolStripMenuItem1.Enabled = !Lock;
            sendToolStripMenuItem1.Enabled = !Lock;
            recoverFromDeviceToolStripMenuItem1.Enabled = !Lock;
            SendSerialtoolStripButton1.Enabled = !Lock;
            sendSerialToolStripMenuItem1.Enabled = !Lock;
            SendConfigtoolStripButton1.Enabled = !Lock;
            sendConfigToolStripMenuItem1.Enabled = !Lock;
            LockConfigurationtoolStripButton1.Enabled = !Lock;
            lockConfigToolStripMenuItem1.Enabled = !Lock;
            generateReportToolStripMenuItem1.Enabled = !Lock;
            GenerateReporttoolStripButton1.Enabled = !Lock;
            GeneratePMTReporttoolStripButton1.Enabled = !Lock;
            generatePMTReportToolStripMenuItem1.Enabled = !Lock;
            ValidateAndSavetoolStripButton1.Enabled = !Lock;
            validateAndSaveToolStripMenuItem1.Enabled = !Lock;
            generateExportToolStripMenuItem1.Enabled = !Lock;
            DL_sMFMatrixToolStripMenuItem1.Enabled = !Lock;
            DL_pDFTableToolStripMenuItem1.Enabled = !Lock;
            DL_pRFTableToolStripMenuItem1.Enabled = !Lock;
            DL_configurationToolStripMenuItem1.Enabled = !Lock;
            UL_sMFMatrixToolStripMenuItem1.Enabled = !Lock;
            UL_pDFTableToolStripMenuItem1.Enabled = !Lock;
            UL_pRFTableToolStripMenuItem1.Enabled = !Lock;
            UL_configurationToolStripMenuItem1.Enabled = !Lock;
            Device_DU_LockChanged?.Invoke(this, EventArgs.Empty);
        }
        public bool CanExe_ReadConfigSubmenu
        {
            // Both the parent read menu and the configuration download item must be enabled.
            get { return readToolStripMenuItem.Enabled && DL_configurationToolStripMenuItem.Enabled; }
        }
        public void Exe_ReadConfigSubmenu()
        {
            // The same StartDevice arguments are used by every stop-mode read and upload in this
            // form; a false result aborts without touching outputFilename.
            if (!DataDoc.StartDevice(true, false)) return;
            string extension = "";
            string extend_filter = "";
            // The extension and the extra filter text depend on the connected device type. For
            // example, Compact gives the filter "Binary Files|*.CFG2|Binary Files|*.CFD", which is
            // two entries, and ".CFG2" as the suggested extension. For Modular200, SCP and
            // EncoderBox the filter stays "Binary Files|*" with ".TOC". Any other type gets
            // "Binary Files|*" and no extension.
            if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
            {
                extension = ".CFG2";
                extend_filter = ".CFG2|Binary Files|*.CFD";
            }
            else if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
            {
                extension = ".CFD100CONF2";
                extend_filter = ".CFD100CONF2|Binary Files|*.CFD100CONF1";
            }
            else if ((ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId))
                || (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId))
                || (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.EncoderBox", DeviceId)))
            {
                extension = ".TOC";
            }
            // The "Untitled" substitute is written back to MyParentClass.outputFilename, so later
            // commands see it too.
            if (MyParentClass.outputFilename == "") MyParentClass.outputFilename = "Untitled";
            // When GotoStop is false the method ends silently, with no download and no message.
            if (ConnectClass.GotoStop)
            {
                ConnectionClassLibrary.ConnectClass.Wait(1000);
                DataDoc.Boarding = FastTranslate.Translate("Reading Configuration", MyParentClass.languageID);
                // HeaderLen is passed with the configuration block, while the other reads here
                // pass 0. The suggested name keeps only the base name of outputFilename:
                // "plant.abc" on a Compact device becomes "plant.CFG2", prefixed by
                // GetDirectoryNameX.
                DataDoc.SavefileRequest(ConnectClass.Download(DynEnums.ValueOf("Command_Code.DL_REQDATABLOCK_CFG", DeviceId), 0),
                    "Binary Files|*" + extend_filter, ConnectionClassLibrary.ConnectionConfig.HeaderLen, MyParentClass.GetDirectoryNameX(MyParentClass.outputFilename) + Path.GetFileNameWithoutExtension(MyParentClass.outputFilename) + extension);
            }
        }
        private void DL_configurationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Exe_ReadConfigSubmenu();
        }
        public void Exe_ReadNetworkSubmenu()
        {
            if (!DataDoc.StartDevice(true, false)) return;
            // This read uses a fixed ".cfdNetwork" extension for every device type and passes 0 as
            // the header length.
            string extension = ".cfdNetwork";
            if (MyParentClass.outputFilename == "") MyParentClass.outputFilename = "Untitled";
            if (ConnectClass.GotoStop)
            {
                ConnectionClassLibrary.ConnectClass.Wait(1000);
                DataDoc.Boarding = FastTranslate.Translate("Reading Configuration", MyParentClass.languageID);
                DataDoc.SavefileRequest(ConnectClass.Download(DynEnums.ValueOf("Command_Code.DL_REQDATABLOCK_FRAM", DeviceId), 0),
                    "Binary Files|*" + extension, 0, MyParentClass.GetDirectoryNameX(MyParentClass.outputFilename) + Path.GetFileNameWithoutExtension(MyParentClass.outputFilename) + extension);
            }
        }
        /// <summary>
        /// Unlike the other reads, an empty outputFilename is not replaced. The directory part is
        /// computed from the literal "Project", while the base name still comes from
        /// outputFilename, so an empty name suggests just the prefix plus ".spl2".
        /// </summary>
        public void Exe_ReadProject()
        {
            if (!DataDoc.StartDevice(true, false)) return;
            string extension = ".spl2";
            string tmp = "Project";
            if (ConnectClass.GotoStop)
            {
                ConnectionClassLibrary.ConnectClass.Wait(1000);
                DataDoc.Boarding = FastTranslate.Translate("Reading Project", MyParentClass.languageID);
                DataDoc.SavefileRequest(ConnectClass.Download(DynEnums.ValueOf("Command_Code.DS_NET_PRJ_LOAD", DeviceId), 0),
                    "Project files|*" + extension, 0, MyParentClass.GetDirectoryNameX(tmp) + Path.GetFileNameWithoutExtension(MyParentClass.outputFilename) + extension);
            }
        }
        public void Exe_ReadLogBookSubmenu() // Read log book
        {
            // The log book is read with the device running: StartDevice gets false as its first
            // argument and GotoRun is checked instead of GotoStop.
            if (!DataDoc.StartDevice(false, false)) return;
            string extension = ".txt";
            if (MyParentClass.outputFilename == "") MyParentClass.outputFilename = "Untitled";
            if (ConnectClass.GotoRun)
            {
                ConnectionClassLibrary.ConnectClass.Wait(1000);
                string alldevices = "";
                // i runs from 0 to 8 inclusive, so nine devices are read and appended to one text.
                for (int i = 0; i <= 8; i++)
                {
                    int statecode = 0;
                    // Each index selects the matching FL_DIAGDEVICEi command code; statecode stays
                    // 0 only for an index outside 0 to 8, which this loop never produces.
                    switch (i)
                    {
                        case 0:
                            statecode = DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE0", DeviceId);
                            break;
                        case 1:
                            statecode = DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE1", DeviceId);
                            break;
                        case 2:
                            statecode = DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE2", DeviceId);
                            break;
                        case 3:
                            statecode = DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE3", DeviceId);
                            break;
                        case 4:
                            statecode = DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE4", DeviceId);
                            break;
                        case 5:
                            statecode = DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE5", DeviceId);
                            break;
                        case 6:
                            statecode = DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE6", DeviceId);
                            break;
                        case 7:
                            statecode = DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE7", DeviceId);
                            break;
                        case 8:
                            statecode = DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE8", DeviceId);
                            break;
                    }
                    // The device select command is sent only when SYSTEM_IDLE reports Success;
                    // otherwise it is skipped, but the download below still runs.
                    if (ConnectClass.SendCommand(DynEnums.ValueOf("Command_Code.SYSTEM_IDLE", DeviceId), 0x0, ConnectClass.CurrentSendMode).State == DynEnums.ValueOf("Command_State.Success", DeviceId))
                    {
                        ConnectionClassLibrary.ConnectionConfig.Command command = ConnectClass.SendCommand(statecode, 0x0, ConnectClass.CurrentSendMode);
                    }
                    // The "Device i" header is appended before the download, so a device whose
                    // buffer is null still gets a header line.
                    alldevices += "Device " + i.ToString() + "\r\n";
                    DataDoc.Boarding = FastTranslate.Translate("Reading Configuration", MyParentClass.languageID);
                    byte[] buffer = ConnectClass.Download(DynEnums.ValueOf("Command_Code.FL_PASS1_PT", DeviceId), 0);
                    // For every device after the first, the block is downloaded again after
                    // Wait(200), and the second result replaces the first.
                    if (i > 0)
                    {
                        ConnectionClassLibrary.ConnectClass.Wait(200);
                        buffer = ConnectClass.Download(DynEnums.ValueOf("Command_Code.FL_PASS1_PT", DeviceId), 0);
                    }
                    // Buffer layout: bytes 0 to 1 hold the actual index, bytes 2 to 3 are skipped,
                    // and from offset 4 come 50 entries of 10 bytes each. Each entry holds an
                    // Int32 seconds value and three UInt16 fields, all read in machine byte order
                    // by BitConverter. Entry j starts at 4 + 10 * (j - 1); for example, entry 3
                    // starts at offset 24, and the last byte read is 503.
                    int startPos = 4;
                    byte[] temp = new byte[4];
                    if (buffer != null)
                    {
                        // Only two bytes are copied into the four-byte array; ToUInt16 reads just
                        // those first two.
                        Array.Copy(buffer, 0, temp, 0, 2);
                        UInt32 tempactu = BitConverter.ToUInt16(temp, 0);
                        alldevices += "Actual Index: " + tempactu.ToString() + "\r\n";
                        for (int j = 1; j <= 50; j++)
                        {
                            alldevices += j.ToString() + ". ";
                            temp = new byte[4];
                            Array.Copy(buffer, startPos, temp, 0, 4);
                            // The seconds count is shown as days.hours:minutes:seconds; for
                            // example, 90061 seconds formats as "01.01:01:01".
                            double seconds = BitConverter.ToInt32(temp, 0);
                            TimeSpan t = TimeSpan.FromSeconds(seconds);
                            alldevices += string.Format(@"{0:dd\.hh\:mm\:ss}", t);
                            startPos += 4;
                            // This two-byte array is reused for the three UInt16 fields of the
                            // entry.
                            temp = new byte[2];
                            Array.Copy(buffer, startPos, temp, 0, 2); 
                            tempactu = BitConverter.ToUInt16(temp, 0);
                            alldevices += "\t" + tempactu.ToString();
                            startPos += 2;
                            Array.Copy(buffer, startPos, temp, 0, 2);
                            tempactu = BitConverter.ToUInt16(temp, 0);
                            alldevices += "\t" + tempactu.ToString();
                            startPos += 2;
                            Array.Copy(buffer, startPos, temp, 0, 2);
                            tempactu = BitConverter.ToUInt16(temp, 0);
                            // Codes 1, 2 and 3 are written as text labels; any other value is
                            // written as its decimal number.
                            switch (tempactu)
                            {
                                case 0x01:
                                    alldevices += "\tFatal Error";
                                    break;
                                case 0x02:
                                    alldevices += "\tAlarm";
                                    break;
                                case 0x03:
                                    alldevices += "\tInfo";
                                    break;
                                default:
                                    alldevices += "\t" + tempactu.ToString();
                                    break;
                            }
                            startPos += 2;
                            alldevices += "\r\n";
                        }
                        // A blank line separates the entries of consecutive devices.
                        alldevices += "\r\n";
                    }
                }
                // The collected text is saved as ASCII bytes, with a header length of 0 passed
                // below.
                byte[] fileafterdownload = System.Text.Encoding.ASCII.GetBytes(alldevices);
                // After all nine reads, the FL_DIAGDEVICE0 code is sent once more, before the file
                // is offered for saving.
                ConnectionClassLibrary.ConnectionConfig.Command command2 = ConnectClass.SendCommand(DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE0", DeviceId), 0x0, ConnectClass.CurrentSendMode);
                DataDoc.SavefileRequest(fileafterdownload,
                    "Text Files|*" + extension, 0, MyParentClass.GetDirectoryNameX(MyParentClass.outputFilename) + Path.GetFileNameWithoutExtension(MyParentClass.outputFilename) + extension);
            }
        }
        private void DL_pRFTableToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!DataDoc.StartDevice(true, false)) return;
            if (ConnectClass.GotoStop)
            {
                ConnectionClassLibrary.ConnectClass.Wait(1000);
                int pSize;
                DataDoc.Boarding = FastTranslate.Translate("Reading PRF", MyParentClass.languageID);
                // The filter uses "*.prf" while the suggested extension is ".PRF"; the downloaded
                // size in pSize is not passed on.
                DataDoc.SavefileRequest(ConnectClass.Download_PRF(out pSize),
                    "PRF Files|*.prf", 0, MyParentClass.GetDirectoryNameX(MyParentClass.outputFilename) + Path.GetFileNameWithoutExtension(MyParentClass.outputFilename) + ".PRF");
            }
        }
        private void DL_sMFMatrixToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!DataDoc.StartDevice(true, false)) return;
            if (ConnectClass.GotoStop)
            {
                ConnectionClassLibrary.ConnectClass.Wait(1000);
                DataDoc.Boarding = FastTranslate.Translate("Reading SMF", MyParentClass.languageID);
                int mSize;
                // The same pattern as the PRF read, with the SMF download and the ".SMF" suggested
                // extension.
                DataDoc.SavefileRequest(ConnectClass.Download_SMF(out mSize),
                    "SMF Files|*.smf", 0, MyParentClass.GetDirectoryNameX(MyParentClass.outputFilename) + Path.GetFileNameWithoutExtension(MyParentClass.outputFilename) + ".SMF");
            }
        }
        private void UL_configurationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Exe_SendConfigSubmenu();
        }
        /// <summary>
        /// Loads a ".spl2" project file and uploads it with the Project upload command. Unlike the
        /// PRF and configuration uploads, the result is compared with UploadProject.Success rather
        /// than Upload_State.Success.
        /// </summary>
        public void Exe_SendProject()
        {
            if (!DataDoc.StartDevice(true, false)) return;
            if (ConnectClass.GotoStop)
            {
                ConnectionClassLibrary.ConnectClass.Wait(1000);
                DataDoc.Boarding = FastTranslate.Translate("Sending Project", MyParentClass.languageID);
                string extend_filter = "Project Files|*.spl2";
                ConnectionClassLibrary.ConnectionConfig.Command command = new ConnectionClassLibrary.ConnectionConfig.Command(ConnectClass.ConnectedDeviceType,
                DynEnums.ValueOf("Command_Code.BLOCK_MODE", DeviceId), 0, ConnectClass.CurrentSendMode, DeviceId, false);
                // The loaded file bytes go straight into Upload, with a header length of 0 passed
                // to LoadfileRequest.
                int stateCode = ConnectClass.Upload(DataDoc.LoadfileRequest(extend_filter, 0),
                           DynEnums.ValueOf("UploadCommand.Project", DeviceId), false);
                // On any result other than success, the translated prefix is shown followed by the
                // raw numeric state code.
                if (stateCode != DynEnums.ValueOf("UploadProject.Success", DeviceId))
                    DiMessageHelper.ShowMessage(FastTranslate.Translate("Project send state : ", MyParentClass.languageID) + stateCode);
            }
        }
        private void UL_pRFTableToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!DataDoc.StartDevice(true, false)) return;
            if (ConnectClass.GotoStop)
            {
                ConnectionClassLibrary.ConnectClass.Wait(1000);
                DataDoc.Boarding = FastTranslate.Translate("Sending PRF", MyParentClass.languageID);
                // The PRF file is loaded with a header length of 0 and uploaded with the PRF
                // upload command; on failure the raw state code is shown, as in the project
                // upload.
                int stateCode = ConnectClass.Upload(DataDoc.LoadfileRequest("PRF Files|*.prf", 0),
                            DynEnums.ValueOf("UploadCommand.PRF", DeviceId), false);
                if (stateCode != DynEnums.ValueOf("Upload_State.Success", DeviceId))
                    DiMessageHelper.ShowMessage(FastTranslate.Translate("PRF data send state : ", MyParentClass.languageID) + stateCode);
            }
        }
    }
}
