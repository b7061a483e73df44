/*
 * Drives the control tab of the device dialog, whose panel and options depend on Config.FormCase
 * (Device, Export or PMT). On entering the tab, checkbox and combo box states are restored from
 * application settings, then send options for PDF, PRF or SMF data the parent does not hold are
 * unchecked and disabled; on leaving, the current states are written back to the same settings.
 * SendSeqStart checks whether a sequence may run and logs the reason when it may not, and
 * D_SendSeq runs the Device-mode steps in a fixed order: configuration, PRF, PDF, SMF, report, RUN
 * and lock. Every log line starts with the bracketed timestamp from Jetz. The status and error
 * picture boxes are moved beside the step being run, so they show which step is in progress or
 * which step failed.
 */
using System;
using System.Windows.Forms;
using ConnectionClassLibrary;
using AlneZo;
using LibSMXReport;

namespace SMXDeviceInterface
{
  public partial class DialogForm : Form, IDisposable
  {
    /// <summary>
    /// Hides all three panels and lines them up on DevicePanel's left edge, so the one panel shown
    /// for the current case always appears in the same place. Only that case's controls are filled.
    /// Settings are restored first and the availability checks run after them, so they win: if
    /// D_SendPDF was saved as true but MyParentClass.PDF is null, the PDF box ends up unchecked and
    /// disabled.
    /// </summary>
    private void ControltabPage_Enter(object sender, EventArgs e)
    {
      this.PMTpanel.Visible = this.Exportpanel.Visible = this.DevicePanel.Visible = false;
      this.Exportpanel.Left = this.PMTpanel.Left = this.DevicePanel.Left;
      switch (Config.FormCase)
      {
        case Config.ShowingCase.Device:
          this.D_ConfigcheckBox.Checked = Properties.Settings.Default.D_SendConfig;
          this.D_SendPRFcheckBox.Checked = Properties.Settings.Default.D_SendPRF;
          this.D_SendPDFcheckBox.Checked = Properties.Settings.Default.D_SendPDF;
          this.D_SendSMFcheckBox.Checked = Properties.Settings.Default.D_SendSMF;
          this.D_GenerateReportcheckBox.Checked = Properties.Settings.Default.D_Report;
          // A null saved type is skipped. The -1 check that follows selects the first entry
          // whenever nothing is selected, for example on first use or when the saved name matches
          // no item.
          if (Properties.Settings.Default.D_ReportType != null)
            this.D_ReportTypecomboBox.SelectedItem = Properties.Settings.Default.D_ReportType;
          if (this.D_ReportTypecomboBox.SelectedIndex == -1)
            this.D_ReportTypecomboBox.SelectedIndex = 0;
          // Only the combo box is hidden here. Its selection is kept, and D_SendSeq still reads it
          // to choose between Word and Excel.
          if (Config.PDFReport)
            this.D_ReportTypecomboBox.Visible = false;
          this.D_GotoRUNcheckBox.Checked = Properties.Settings.Default.D_GotoRUN;
          this.D_LockcheckBox.Checked = Properties.Settings.Default.D_Lock;
          // All three boxes are re-enabled before the null checks, so a box disabled on an earlier
          // visit becomes usable again once its table is loaded.
          this.D_SendSMFcheckBox.Enabled = this.D_SendPRFcheckBox.Enabled = this.D_SendPDFcheckBox.Enabled = true;
          if (this.MyParentClass.PDF == null)
          {
            this.D_SendPDFcheckBox.Enabled = false;
            this.D_SendPDFcheckBox.Checked = false;
          }
          if (this.MyParentClass.PRF == null)
          {
            this.D_SendPRFcheckBox.Enabled = false;
            this.D_SendPRFcheckBox.Checked = false;
          }
          if (this.MyParentClass.SMF == null)
          {
            this.D_SendSMFcheckBox.Enabled = false;
            this.D_SendSMFcheckBox.Checked = false;
          }
          this.DevicePanel.Visible = true;
          break;
        // Besides its own E_ controls, the Export case also sets the PMT send boxes and
        // PMTGeneratePMTReportcomboBox, applying the same availability rules to them.
        case Config.ShowingCase.Export:
          this.E_GenerateExportcheckBox.Checked = Properties.Settings.Default.E_GenerateExport;
          this.E_SendPRFcheckBox.Checked = Properties.Settings.Default.E_SendPRF;
          this.E_SendPDFcheckBox.Checked = Properties.Settings.Default.E_SendPDF;
          this.E_SendSMFcheckBox.Checked = Properties.Settings.Default.E_SendSMF;
          this.E_GenerateReportcheckBox.Checked = Properties.Settings.Default.E_Report;
          this.E_GenerateExportReportcheckBox.Checked = Properties.Settings.Default.E_ExportReport;
          if (Properties.Settings.Default.E_ExportReportType != null)
            this.E_ExportReportTypecomboBox.SelectedItem = Properties.Settings.Default.E_ExportReportType;
          if (Properties.Settings.Default.E_ReportType != null)
            this.E_ReportTypecomboBox.SelectedItem = Properties.Settings.Default.E_ReportType;
          if (Config.PDFReport)
            this.E_ReportTypecomboBox.Visible = this.E_ExportReportTypecomboBox.Visible = false;
          this.E_ValidateSavecheckBox.Checked = Properties.Settings.Default.E_ValidateSave;
          // The handler is called directly with a null sender because setting Checked raises
          // CheckedChanged only when the value actually changes. Calling it here makes whatever it
          // derives from this box match the restored value, even when the value stayed the same.
          this.E_ValidateSavecheckBox_CheckedChanged(null, EventArgs.Empty);
          if (this.E_ReportTypecomboBox.SelectedIndex == -1)
            this.E_ReportTypecomboBox.SelectedIndex = 0;
          if (this.E_ExportReportTypecomboBox.SelectedIndex == -1)
            this.E_ExportReportTypecomboBox.SelectedIndex = 0;
          if (this.PMTGeneratePMTReportcomboBox.SelectedIndex == -1)
            this.PMTGeneratePMTReportcomboBox.SelectedIndex = 0;
          // Re-enables all six send boxes before the null checks below turn off those whose table
          // is missing.
          this.PMTSendPDFcheckBox.Enabled = this.PMTSendPRFcheckBox.Enabled = this.PMTSendSMFcheckBox.Enabled = this.E_SendPDFcheckBox.Enabled = this.E_SendPRFcheckBox.Enabled = this.E_SendSMFcheckBox.Enabled = true;
          if (this.MyParentClass.PDF == null)
          {
            this.PMTSendPDFcheckBox.Enabled = this.E_SendPDFcheckBox.Enabled = false;
            this.PMTSendPDFcheckBox.Checked = this.E_SendPDFcheckBox.Checked = false;
          }
          if (this.MyParentClass.PRF == null)
          {
            this.PMTSendPRFcheckBox.Enabled = this.E_SendPRFcheckBox.Enabled = false;
            this.PMTSendPRFcheckBox.Checked = this.E_SendPRFcheckBox.Checked = false;
          }
          if (this.MyParentClass.SMF == null)
          {
            this.PMTSendSMFcheckBox.Enabled = this.E_SendSMFcheckBox.Enabled = false;
            this.PMTSendSMFcheckBox.Checked = this.E_SendSMFcheckBox.Checked = false;
          }
          this.Exportpanel.Visible = true;
          break;
        case Config.ShowingCase.PMT:
          // Settings are restored only while no configuration is loaded. Once one is loaded, the
          // P_ controls keep their current states, including any box disabled on an earlier visit.
          if (!this.MyParentClass.IsConfigLoaded)
          {
            this.P_SavecheckBox.Checked = Properties.Settings.Default.P_Save;
            this.P_ConfigcheckBox.Checked = Properties.Settings.Default.P_SendConfig;
            this.P_SendPRFcheckBox.Checked = Properties.Settings.Default.P_SendPRF;
            this.P_SendPDFcheckBox.Checked = Properties.Settings.Default.P_SendPDF;
            this.P_SendSMFcheckBox.Checked = Properties.Settings.Default.P_SendSMF;
            this.P_GeneratePMTReportcheckBox.Checked = Properties.Settings.Default.P_PMTReport;
            this.P_GenerateReportcheckBox.Checked = Properties.Settings.Default.P_Report;
            if (Properties.Settings.Default.P_PMTReportType != null)
              this.P_PMTReportTypecomboBox.SelectedItem = Properties.Settings.Default.P_PMTReportType;
            if (Properties.Settings.Default.P_ReportType != null)
              this.P_ReportTypecomboBox.SelectedItem = Properties.Settings.Default.P_ReportType;
            this.P_GenerateCompleteReportcheckBox.Checked = Properties.Settings.Default.P_Complete;
            this.P_LockcheckBox.Checked = Properties.Settings.Default.P_Lock;
            this.P_SendSMFcheckBox.Enabled = this.P_SendPRFcheckBox.Enabled = this.P_SendPDFcheckBox.Enabled = true;
          }
          // These defaults and availability checks run in both branches, so a missing PDF, PRF or
          // SMF table always leaves its P_ send box unchecked and disabled.
          if (Config.PDFReport)
            this.P_ReportTypecomboBox.Visible = this.P_PMTReportTypecomboBox.Visible = false;
          if (this.P_ReportTypecomboBox.SelectedIndex == -1)
            this.P_ReportTypecomboBox.SelectedIndex = 0;
          if (this.P_PMTReportTypecomboBox.SelectedIndex == -1)
            this.P_PMTReportTypecomboBox.SelectedIndex = 0;
          if (this.MyParentClass.PDF == null)
          {
            this.P_SendPDFcheckBox.Enabled = false;
            this.P_SendPDFcheckBox.Checked = false;
          }
          if (this.MyParentClass.PRF == null)
          {
            this.P_SendPRFcheckBox.Enabled = false;
            this.P_SendPRFcheckBox.Checked = false;
          }
          if (this.MyParentClass.SMF == null)
          {
            this.P_SendSMFcheckBox.Enabled = false;
            this.P_SendSMFcheckBox.Checked = false;
          }
          this.PMTpanel.Visible = true;
          break;
      }
    }

    /// <summary>
    /// Mirrors ControltabPage_Enter: only the current case's controls are stored in
    /// Properties.Settings.Default. A report type is stored only when an item is selected, so a
    /// null selection keeps the name saved earlier instead of overwriting it.
    /// </summary>
    private void ControltabPage_Leave(object sender, EventArgs e)
    {
      switch (Config.FormCase)
      {
        case Config.ShowingCase.Device:
          Properties.Settings.Default.D_SendConfig = this.D_ConfigcheckBox.Checked;
          Properties.Settings.Default.D_SendPRF = this.D_SendPRFcheckBox.Checked;
          Properties.Settings.Default.D_SendPDF = this.D_SendPDFcheckBox.Checked;
          Properties.Settings.Default.D_SendSMF = this.D_SendSMFcheckBox.Checked;
          Properties.Settings.Default.D_Report = this.D_GenerateReportcheckBox.Checked;
          // SelectedItem.ToString() is stored, and ControltabPage_Enter assigns that string back
          // as SelectedItem on the next visit.
          if (this.D_ReportTypecomboBox.SelectedItem != null)
            Properties.Settings.Default.D_ReportType = this.D_ReportTypecomboBox.SelectedItem.ToString();
          Properties.Settings.Default.D_GotoRUN = this.D_GotoRUNcheckBox.Checked;
          Properties.Settings.Default.D_Lock = this.D_LockcheckBox.Checked;
          break;
        case Config.ShowingCase.Export:
          Properties.Settings.Default.E_GenerateExport = this.E_GenerateExportcheckBox.Checked;
          Properties.Settings.Default.E_SendPRF = this.E_SendPRFcheckBox.Checked;
          Properties.Settings.Default.E_SendPDF = this.E_SendPDFcheckBox.Checked;
          Properties.Settings.Default.E_SendSMF = this.E_SendSMFcheckBox.Checked;
          Properties.Settings.Default.E_ExportReport = this.E_GenerateExportReportcheckBox.Checked;
          if (this.E_ExportReportTypecomboBox.SelectedItem != null)
            Properties.Settings.Default.E_ExportReportType = this.E_ExportReportTypecomboBox.SelectedItem.ToString();
          Properties.Settings.Default.E_Report = this.E_GenerateReportcheckBox.Checked;
          if (this.E_ReportTypecomboBox.SelectedItem != null)
            Properties.Settings.Default.E_ReportType = this.E_ReportTypecomboBox.SelectedItem.ToString();
          Properties.Settings.Default.E_ValidateSave = this.E_ValidateSavecheckBox.Checked;
          break;
        case Config.ShowingCase.PMT:
          Properties.Settings.Default.P_Save = this.P_SavecheckBox.Checked;
          Properties.Settings.Default.P_SendConfig = this.P_ConfigcheckBox.Checked;
          Properties.Settings.Default.P_SendPRF = this.P_SendPRFcheckBox.Checked;
          Properties.Settings.Default.P_SendPDF = this.P_SendPDFcheckBox.Checked;
          Properties.Settings.Default.P_SendSMF = this.P_SendSMFcheckBox.Checked;
          Properties.Settings.Default.P_PMTReport = this.P_GeneratePMTReportcheckBox.Checked;
          if (this.P_PMTReportTypecomboBox.SelectedItem != null)
            Properties.Settings.Default.P_PMTReportType = this.P_PMTReportTypecomboBox.SelectedItem.ToString();
          Properties.Settings.Default.P_Report = this.P_GenerateReportcheckBox.Checked;
          if (this.P_ReportTypecomboBox.SelectedItem != null)
            Properties.Settings.Default.P_ReportType = this.P_ReportTypecomboBox.SelectedItem.ToString();
          Properties.Settings.Default.P_Complete = this.P_GenerateCompleteReportcheckBox.Checked;
          Properties.Settings.Default.P_Lock = this.P_LockcheckBox.Checked;
          break;
      }
    }

    /// <summary>
    /// Builds the log-line prefix: an opening bracket, the current local time in the culture's
    /// default date-and-time text, a closing bracket and a space. DateTime.Now is already local
    /// time, so ToLocalTime leaves the value as it is.
    /// </summary>
    private string Jetz
    {
      get
      {
        string str = "[";
        DateTime now = DateTime.Now;
        now = now.ToLocalTime();
        return str + now.ToString() + "] ";
      }
    }

    /// <summary>
    /// Hides both picture boxes, then checks in order: the agreement checkbox, hardware
    /// compatibility (skipped in the Device case), connection state and idle mode. The first check
    /// that fails writes its translated message to InLogTextBox and returns false; true is returned
    /// only when every check passes.
    /// </summary>
    private bool SendSeqStart(TextBox InLogTextBox, CheckBox InAgreementcheckBox)
    {
      this.ErrorpictureBox.Visible = false;
      this.StatuspictureBox.Visible = false;
      if (!InAgreementcheckBox.Checked)
      {
        InLogTextBox.AppendText(this.Jetz + FastTranslate.Translate("State/CRC change not allowed", this.MyParentClass.languageID) + Environment.NewLine);
        return false;
      }
      else
      {
        InLogTextBox.AppendText(this.Jetz + FastTranslate.Translate("Sequence start", this.MyParentClass.languageID) + Environment.NewLine);
        this.Focus();
        // Device.UnknownStruct blocks only the Export and PMT cases; the Device case goes straight
        // to the connection check.
        if (Config.FormCase != Config.ShowingCase.Device && Device.UnknownStruct)
        {
          InLogTextBox.AppendText(this.Jetz + FastTranslate.Translate("Hardware is not compatible !", this.MyParentClass.languageID) + Environment.NewLine);
          return false;
        }
        else if (!(this.ConnectClass.Connection_State == DynEnums.ValueOf("Connect_State.Connected", this.DeviceId)))
        {
          InLogTextBox.AppendText(this.Jetz + FastTranslate.Translate("Device cannot be connected!", this.MyParentClass.languageID) + Environment.NewLine);
          return false;
        }
        else if (!this.SetIdleCase(true))
        {
          InLogTextBox.AppendText(this.Jetz + FastTranslate.Translate("Device should be in Idle mode!", this.MyParentClass.languageID) + Environment.NewLine);
          return false;
        }
        else
          return true;
      }
    }

    /// <summary>
    /// Each step sets flag to true when it succeeds or when its checkbox is unchecked. A failure
    /// leaves flag false, shows the error icon, hides the status icon, and the nesting skips every
    /// later step. flag is reset to false at the start of each stage, so one stage's result never
    /// carries over into the next.
    /// </summary>
    private void D_SendSeq()
    {
      bool flag = false;
      try
      {
        this.StatuspictureBox.Visible = true;
        this.D_ValidationReportOpen.Visible = false;
        if (this.D_ConfigcheckBox.Checked)
        {
          // The icons are placed 5 pixels above the step's checkbox so they line up with that row.
          // Every later step moves them the same way.
          this.ErrorpictureBox.Top = this.StatuspictureBox.Top = this.D_ConfigcheckBox.Top - 5;
          // With no Device_event to compile through, the step logs the compile error message and
          // fails. Otherwise it compiles, reloads through InitLoad(true), and sends the
          // configuration only if IsConfigLoaded reports a loaded file.
          if (this.MyParentClass.Device_event != null)
          {
            this.MyParentClass.Device_event.OnCompileRequest();
            this.InitLoad(true);
            if (this.MyParentClass.IsConfigLoaded)
            {
              this.LogtextBox.AppendText(this.Jetz + FastTranslate.Translate("Sending Configuration", this.MyParentClass.languageID) + Environment.NewLine);
              // The send counts as done only on UploadState.Success; any other state is logged as
              // a failure.
              if (this.DataDoc.DeviceSendConfig(false, false, false) == DataClass.UploadState.Success)
              {
                this.LogtextBox.AppendText(this.Jetz + FastTranslate.Translate("Sending Configuration done", this.MyParentClass.languageID) + Environment.NewLine);
                flag = true;
              }
              else
                this.LogtextBox.AppendText(this.Jetz + FastTranslate.Translate("Sending Configuration failed!", this.MyParentClass.languageID) + Environment.NewLine);
            }
            else
              this.LogtextBox.AppendText(this.Jetz + FastTranslate.Translate("No file loaded !", this.MyParentClass.languageID) + Environment.NewLine);
          }
          else
            this.LogtextBox.AppendText(this.Jetz + FastTranslate.Translate("Cannot compile digram.\nPlease correct error(s) in function plane and compile again", this.MyParentClass.languageID) + Environment.NewLine);
        }
        else
          flag = true;
        // Configuration stage result: false here stops the whole sequence before any data table is
        // sent.
        if (!flag)
        {
          this.ErrorpictureBox.Visible = true;
          this.StatuspictureBox.Visible = false;
        }
        else
        {
          flag = false;
          // A single local flag, always false, is passed to all three table sends (PRF, PDF and
          // SMF).
          bool IsUploadCancel = false;
          if (this.D_SendPRFcheckBox.Checked)
          {
            this.LogtextBox.AppendText(this.Jetz + FastTranslate.Translate("Sending PRF Data", this.MyParentClass.languageID) + Environment.NewLine);
            this.ErrorpictureBox.Top = this.StatuspictureBox.Top = this.D_SendPRFcheckBox.Top - 5;
            // The table must be present on MyParentClass before DataDoc is asked to send it; if it
            // is missing, the method logs that and returns at once.
            if (this.MyParentClass.PRF != null)
            {
              if (this.DataDoc.SendPRF(false, IsUploadCancel) == DataClass.UploadState.Success)
              {
                this.LogtextBox.AppendText(this.Jetz + FastTranslate.Translate("Sending PRF done", this.MyParentClass.languageID) + Environment.NewLine);
                flag = true;
              }
              else
                this.LogtextBox.AppendText(this.Jetz + FastTranslate.Translate("Sending PRF failed !", this.MyParentClass.languageID) + Environment.NewLine);
            }
            else
            {
              this.LogtextBox.AppendText(this.Jetz + FastTranslate.Translate("No PRF Table loaded !", this.MyParentClass.languageID) + Environment.NewLine);
              return;
            }
          }
          else
            flag = true;
          if (!flag)
          {
            this.ErrorpictureBox.Visible = true;
            this.StatuspictureBox.Visible = false;
          }
          else
          {
            // PDF stage: the same pattern as PRF, and it runs only after the PRF stage succeeded
            // or was skipped.
            flag = false;
            if (this.D_SendPDFcheckBox.Checked)
            {
              this.LogtextBox.AppendText(this.Jetz + FastTranslate.Translate("Sending PDF Data", this.MyParentClass.languageID) + Environment.NewLine);
              this.ErrorpictureBox.Top = this.StatuspictureBox.Top = this.D_SendPDFcheckBox.Top - 5;
              if (this.MyParentClass.PDF != null)
              {
                if (this.DataDoc.SendPDF(false, IsUploadCancel) == DataClass.UploadState.Success)
                {
                  this.LogtextBox.AppendText(this.Jetz + FastTranslate.Translate("Sending PDF done", this.MyParentClass.languageID) + Environment.NewLine);
                  flag = true;
                }
                else
                  this.LogtextBox.AppendText(this.Jetz + FastTranslate.Translate("Sending PDF failed !", this.MyParentClass.languageID) + Environment.NewLine);
              }
              else
              {
                this.LogtextBox.AppendText(this.Jetz + FastTranslate.Translate("No PDF Table loaded !", this.MyParentClass.languageID) + Environment.NewLine);
                return;
              }
            }
            else
              flag = true;
            if (!flag)
            {
              this.ErrorpictureBox.Visible = true;
              this.StatuspictureBox.Visible = false;
            }
            else
            {
              // SMF stage: the same pattern, reached only when the configuration, PRF and PDF
              // stages all passed or were skipped.
              flag = false;
              if (this.D_SendSMFcheckBox.Checked)
              {
                this.LogtextBox.AppendText(this.Jetz + FastTranslate.Translate("Sending SMF Matrix", this.MyParentClass.languageID) + Environment.NewLine);
                this.ErrorpictureBox.Top = this.StatuspictureBox.Top = this.D_SendSMFcheckBox.Top - 5;
                if (this.MyParentClass.SMF != null)
                {
                  if (this.DataDoc.SendSMF(false, IsUploadCancel) == DataClass.UploadState.Success)
                  {
                    this.LogtextBox.AppendText(this.Jetz + FastTranslate.Translate("Sending SMF done", this.MyParentClass.languageID) + Environment.NewLine);
                    flag = true;
                  }
                  else
                    this.LogtextBox.AppendText(this.Jetz + FastTranslate.Translate("Sending SMF failed !", this.MyParentClass.languageID) + Environment.NewLine);
                }
                else
                {
                  this.LogtextBox.AppendText(this.Jetz + FastTranslate.Translate("No SMF Martix loaded !", this.MyParentClass.languageID) + Environment.NewLine);
                  return;
                }
              }
              else
                flag = true;
              if (!flag)
              {
                this.ErrorpictureBox.Visible = true;
                this.StatuspictureBox.Visible = false;
              }
              else
              {
                flag = false;
                // er receives Validation's error text. On failure it is logged as returned,
                // without going through FastTranslate.
                string er = "";
                if (this.D_GenerateReportcheckBox.Checked)
                {
                  this.LogtextBox.AppendText(this.Jetz + FastTranslate.Translate("Generating Report", this.MyParentClass.languageID) + Environment.NewLine);
                  this.ErrorpictureBox.Top = this.StatuspictureBox.Top = this.D_GenerateReportcheckBox.Top - 5;
                  // Word is the default. Excel is used only when the selected item's text is
                  // exactly "Excel", so a null selection or any other entry gives Word.
                  ReportGenerator.ReportType reportType = ReportGenerator.ReportType.Word;
                  if (this.D_ReportTypecomboBox.SelectedItem != null && this.D_ReportTypecomboBox.SelectedItem.ToString() == "Excel")
                    reportType = ReportGenerator.ReportType.Excel;
                  // new SharedEnums.ReportFileType?() passes null for the optional file type. On
                  // success the button that opens the report becomes visible again after being
                  // hidden at the start of the sequence.
                  if (this.DataDoc.Validation(reportType, out er, false, false, false, new SharedEnums.ReportFileType?()))
                  {
                    this.D_ValidationReportOpen.Visible = true;
                    this.LogtextBox.AppendText(this.Jetz + FastTranslate.Translate("Generating Report done", this.MyParentClass.languageID) + Environment.NewLine);
                    flag = true;
                  }
                  else
                    this.LogtextBox.AppendText(this.Jetz + er + Environment.NewLine);
                }
                else
                  flag = true;
                if (!flag)
                {
                  this.ErrorpictureBox.Visible = true;
                  this.StatuspictureBox.Visible = false;
                }
                else
                {
                  flag = false;
                  if (this.D_GotoRUNcheckBox.Checked)
                  {
                    // RUN stage: runs only when the report stage succeeded or was skipped.
                    this.LogtextBox.AppendText(this.Jetz + FastTranslate.Translate("Setting device state to RUN", this.MyParentClass.languageID) + Environment.NewLine);
                    this.ErrorpictureBox.Top = this.StatuspictureBox.Top = this.D_GotoRUNcheckBox.Top - 5;
                    string ErrorText;
                    // Only the success result of Exe_Run decides this step; ErrorText is not
                    // logged, and a fixed message is written instead.
                    if (this.Exe_Run(out ErrorText))
                    {
                      this.LogtextBox.AppendText(this.Jetz + FastTranslate.Translate("Setting device state to RUN done", this.MyParentClass.languageID) + Environment.NewLine);
                      flag = true;
                    }
                    else
                      this.LogtextBox.AppendText(this.Jetz + FastTranslate.Translate("Cannot make device state to RUN !", this.MyParentClass.languageID) + Environment.NewLine);
                  }
                  else
                    flag = true;
                  if (!flag)
                    return;
                  // Locking runs only after the RUN step succeeded or was not requested.
                  if (this.D_LockcheckBox.Checked)
                  {
                    this.ErrorpictureBox.Top = this.StatuspictureBox.Top = this.D_LockcheckBox.Top - 5;
                    this.LogtextBox.AppendText(this.Jetz + FastTranslate.Translate("Locking device", this.MyParentClass.languageID) + Environment.NewLine);
                    // The step counts as done only when LockConfigbutton(false) returns true.
                    if (this.DataDoc.LockConfigbutton(false))
                    {
                      this.LogtextBox.AppendText(this.Jetz + FastTranslate.Translate("Config checked and locked", this.MyParentClass.languageID) + Environment.NewLine);
                      flag = true;
                    }
                    else
                      this.LogtextBox.AppendText(this.Jetz + FastTranslate.Translate("Cannot lock the device !", this.MyParentClass.languageID) + Environment.NewLine);
                  }
                  else
                    flag = true;
                  if (!flag)
                  {
                    this.ErrorpictureBox.Visible = true;
                    this.StatuspictureBox.Visible = false;
                  }
                  else
                  {
                    // After a full success both icons are hidden; the completion message appears
                    // only on this path.
                    this.ErrorpictureBox.Visible = false;
                    this.StatuspictureBox.Visible = false;
                    this.LogtextBox.AppendText(this.Jetz + FastTranslate.Translate("Sequence ended Successfully", this.MyParentClass.languageID) + Environment.NewLine);
                  }
                }
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        this.LogtextBox.AppendText(this.Jetz + ex.Message + Environment.NewLine);
        this.ErrorpictureBox.Visible = true;
        this.StatuspictureBox.Visible = false;
      }
    }
  }
}
