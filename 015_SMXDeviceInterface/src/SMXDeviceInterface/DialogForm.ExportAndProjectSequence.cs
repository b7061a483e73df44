/*
 * Runs the multi-step send sequences started by the dialog's Apply button, and provides the
 * handlers that open generated reports and upload program or network binaries to a device.
 * Applybutton_Click disables its controls, runs the project tab's leave handler for the Export and
 * PMT cases, lets SendSeqStart decide whether to go on, waits 500 ms, and then dispatches on
 * Config.FormCase to D_SendSeq, E_SendSeq or P_SendSeq. Each sequence walks its checked steps in a
 * fixed order and logs translated progress lines to LogtextBox. It moves a shared status/error
 * icon beside the active step's checkbox and stops at the first step that fails, showing the error
 * icon there. The report-open handlers take report bytes held on MyParentClass. They reuse an
 * identical file next to the input file if one exists, or else write the bytes to a path from
 * DataClass.GetSaveAsPath, and then open the file with the shell.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using ConnectionClassLibrary;
using Diagnosis;
using AlneZo;
using Scope;
using SimplePackage;
using TocExtractor;

using System.Drawing.Printing;
using LibSMXReport;
using SMXDeviceInterface.Properties;

namespace SMXDeviceInterface
{
    public partial class DialogForm : Form
    {
        #region E_SendSeq
        /// <summary>
        /// Runs the Export sequence in this order: generate export, send PRF, send PDF, send SMF,
        /// export report, validation report, validate-and-save. Each step runs only if its checkbox
        /// is checked, and an unchecked step counts as passed.
        /// </summary>
        private void E_SendSeq()
        {
            // Per-step success flag: cleared to false after each step's check, set true when the
            // step succeeds or its checkbox is unchecked, and tested right after each step to
            // decide whether to abort.
            bool ret = false;
            string FilenameOut = "";
            try
            {
                // The status icon stays visible while the sequence runs. Both report-open buttons
                // are hidden up front, so a button only reappears when its report is regenerated
                // successfully in this run.
                StatuspictureBox.Visible = true;
                E_ExportReportOpen.Visible = false;
                E_ValidationReportOpen.Visible = false;
                //Generating export
                if (E_GenerateExportcheckBox.Checked)
                {
                    // Jetz is put in front of every log line written by both sequences.
                    LogtextBox.AppendText(Jetz + FastTranslate.Translate("Generating Export", MyParentClass.languageID) + Environment.NewLine);
                    // Both icons are placed 5 pixels above the current step's checkbox, so
                    // whichever one ends up visible marks the step that was running.
                    ErrorpictureBox.Top = StatuspictureBox.Top = E_GenerateExportcheckBox.Top - 5;
                    // On failure PMTExport returns false and leaves a message in FilenameOut,
                    // which the else branch writes to the log as the error text.
                    if (DataDoc.PMTExport(out FilenameOut))
                    {
                        LogtextBox.AppendText(Jetz + FastTranslate.Translate("Generating Export done", MyParentClass.languageID) + Environment.NewLine);
                        ret = true;
                    }
                    else
                    {
                        LogtextBox.AppendText(Jetz + FilenameOut + Environment.NewLine);
                    }
                }
                else
                {
                    // An unchecked step is treated as passed so the sequence continues to the next
                    // step.
                    ret = true;
                }
                // Abort pattern repeated after every step: swap the running icon for the error
                // icon at the step's position and leave the method, skipping all later steps.
                if (!ret)
                {
                    ErrorpictureBox.Visible = true;
                    StatuspictureBox.Visible = false;
                    return;
                }
                ret = false;

                //Sending PRF
                if (E_SendPRFcheckBox.Checked)
                {
                    LogtextBox.AppendText(Jetz + FastTranslate.Translate("Sending PRF Data", MyParentClass.languageID) + Environment.NewLine);
                    ErrorpictureBox.Top = StatuspictureBox.Top = E_SendPRFcheckBox.Top - 5;
                    // The PRF send is not attempted when no PRF table is loaded on the parent; the
                    // method logs this and returns at that point.
                    if (MyParentClass.PRF == null)
                    {
                        LogtextBox.AppendText(Jetz + FastTranslate.Translate("No PRF Table loaded !", MyParentClass.languageID) + Environment.NewLine);
                        return;
                    }
                    // Only UploadState.Success counts as success; any other upload state is logged
                    // as a failed send.
                    if (DataDoc.SendPRF() == DataClass.UploadState.Success)
                    {
                        LogtextBox.AppendText(Jetz + FastTranslate.Translate("Sending PRF done", MyParentClass.languageID) + Environment.NewLine);
                        ret = true;
                    }
                    else
                    {
                        LogtextBox.AppendText(Jetz + FastTranslate.Translate("Sending PRF failed !", MyParentClass.languageID) + Environment.NewLine);
                    }
                }
                else ret = true;
                if (!ret)
                {
                    ErrorpictureBox.Visible = true;
                    StatuspictureBox.Visible = false;
                    return;
                }
                ret = false;

                //Sending PDF
                if (E_SendPDFcheckBox.Checked)
                {
                    LogtextBox.AppendText(Jetz + FastTranslate.Translate("Sending PDF Data", MyParentClass.languageID) + Environment.NewLine);
                    ErrorpictureBox.Top = StatuspictureBox.Top = E_SendPDFcheckBox.Top - 5;
                    // Same guard as for PRF, applied to the PDF table before DataDoc.SendPDF is
                    // called.
                    if (MyParentClass.PDF == null)
                    {
                        LogtextBox.AppendText(Jetz + FastTranslate.Translate("No PDF Table loaded !", MyParentClass.languageID) + Environment.NewLine);
                        return;
                    }
                    if (DataDoc.SendPDF() == DataClass.UploadState.Success)
                    {
                        LogtextBox.AppendText(Jetz + FastTranslate.Translate("Sending PDF done", MyParentClass.languageID) + Environment.NewLine);
                        ret = true;
                    }
                    else
                    {
                        LogtextBox.AppendText(Jetz + FastTranslate.Translate("Sending PDF failed !", MyParentClass.languageID) + Environment.NewLine);
                    }
                }
                else ret = true;
                if (!ret)
                {
                    ErrorpictureBox.Visible = true;
                    StatuspictureBox.Visible = false;
                    return;
                }
                ret = false;

                //Sending SMF
                if (E_SendSMFcheckBox.Checked)
                {
                    LogtextBox.AppendText(Jetz + FastTranslate.Translate("Sending SMF Matrix", MyParentClass.languageID) + Environment.NewLine);
                    ErrorpictureBox.Top = StatuspictureBox.Top = E_SendSMFcheckBox.Top - 5;
                    // Same guard for the SMF matrix. The log text is passed to the translator
                    // exactly as written, so the lookup key must match that spelling.
                    if (MyParentClass.SMF == null)
                    {
                        LogtextBox.AppendText(Jetz + FastTranslate.Translate("No SMF Martix loaded !", MyParentClass.languageID) + Environment.NewLine);
                        return;
                    }
                    if (DataDoc.SendSMF() == DataClass.UploadState.Success)
                    {
                        LogtextBox.AppendText(Jetz + FastTranslate.Translate("Sending SMF done", MyParentClass.languageID) + Environment.NewLine);
                        ret = true;
                    }
                    else
                    {
                        LogtextBox.AppendText(Jetz + FastTranslate.Translate("Sending SMF failed !", MyParentClass.languageID) + Environment.NewLine);
                    }
                }
                else ret = true;
                if (!ret)
                {
                    ErrorpictureBox.Visible = true;
                    StatuspictureBox.Visible = false;
                    return;
                }
                ret = false;

                //Generate Export Report
                FilenameOut = "";
                // FilenameOut is cleared before this step, so text left over from an earlier step
                // cannot be logged as this step's error.
                if (E_GenerateExportReportcheckBox.Checked)
                {
                    LogtextBox.AppendText(Jetz + FastTranslate.Translate("Generating Export Report", MyParentClass.languageID) + Environment.NewLine);
                    ErrorpictureBox.Top = StatuspictureBox.Top = E_GenerateExportReportcheckBox.Top - 5;
                    // The report format defaults to PDF. Excel is used only when the combo box has
                    // a selection whose text is exactly "Excel"; no selection or any other text
                    // gives PDF.
                    ReportGenerator.ReportType reType = ReportGenerator.ReportType.PDF;
                    if (E_ExportReportTypecomboBox.SelectedItem != null && E_ExportReportTypecomboBox.SelectedItem.ToString() == "Excel") reType = ReportGenerator.ReportType.Excel;
                    // On success the matching open button is shown so the user can open the export
                    // report; on failure FilenameOut holds the message that gets logged.
                    if (DataDoc.ExportReport(reType, out FilenameOut))
                    {
                        E_ExportReportOpen.Visible = true;
                        LogtextBox.AppendText(Jetz + FastTranslate.Translate("Generating Export Report done", MyParentClass.languageID) + Environment.NewLine);
                        ret = true;
                    }
                    else
                    {
                        LogtextBox.AppendText(Jetz + FilenameOut + Environment.NewLine);
                    }
                }
                else
                {
                    ret = true;
                }
                if (!ret)
                {
                    ErrorpictureBox.Visible = true;
                    StatuspictureBox.Visible = false;
                    return;
                }
                ret = false;

                //Generate Validation Report
                FilenameOut = "";
                // Validation report step; uses its own combo box for the format, and on success
                // reveals E_ValidationReportOpen.
                if (E_GenerateReportcheckBox.Checked)
                {
                    LogtextBox.AppendText(Jetz + FastTranslate.Translate("Generating Report", MyParentClass.languageID) + Environment.NewLine);
                    ErrorpictureBox.Top = StatuspictureBox.Top = E_GenerateReportcheckBox.Top - 5;
                    ReportGenerator.ReportType reType = ReportGenerator.ReportType.PDF;
                    if (E_ReportTypecomboBox.SelectedItem != null && E_ReportTypecomboBox.SelectedItem.ToString() == "Excel") reType = ReportGenerator.ReportType.Excel;
                    if (DataDoc.Validation(reType, out FilenameOut))
                    {
                        E_ValidationReportOpen.Visible = true;
                        LogtextBox.AppendText(Jetz + FastTranslate.Translate("Generating Report done", MyParentClass.languageID) + Environment.NewLine);
                        ret = true;
                    }
                    else
                    {
                        LogtextBox.AppendText(Jetz + FilenameOut + Environment.NewLine);
                    }
                }
                else
                {
                    ret = true;
                }
                if (!ret)
                {
                    ErrorpictureBox.Visible = true;
                    StatuspictureBox.Visible = false;
                    return;
                }
                ret = false;

                //Validate and save
                FilenameOut = "";
                // Last step of the Export sequence, after all uploads and reports.
                // PMTValidateExport reports failure text through FilenameOut in the same way as
                // the other steps.
                if (E_ValidateSavecheckBox.Checked)
                {
                    ErrorpictureBox.Top = StatuspictureBox.Top = E_ValidateSavecheckBox.Top - 5;
                    LogtextBox.AppendText(Jetz + FastTranslate.Translate("Validate and Save Export", MyParentClass.languageID) + Environment.NewLine);
                    if (DataDoc.PMTValidateExport(out FilenameOut))
                    {
                        LogtextBox.AppendText(Jetz + FastTranslate.Translate("Validate and Save done", MyParentClass.languageID) + Environment.NewLine);
                        ret = true;
                    }
                    else
                    {
                        LogtextBox.AppendText(Jetz + FilenameOut + Environment.NewLine);
                    }
                }
                else
                {
                    ret = true;
                }
                if (!ret)
                {
                    ErrorpictureBox.Visible = true;
                    StatuspictureBox.Visible = false;
                    return;
                }

                // Reached only when every checked step has passed; both icons are hidden and a
                // success line is logged.
                ErrorpictureBox.Visible = false;
                StatuspictureBox.Visible = false;
                LogtextBox.AppendText(Jetz + FastTranslate.Translate("Sequence ended Successfully", MyParentClass.languageID) + Environment.NewLine);
            }
            catch (Exception ex)
            {
                // Any exception thrown by any step ends the sequence here. Its message is logged
                // and the error icon is shown at the position of the last step that moved it.
                LogtextBox.AppendText(Jetz + ex.Message + Environment.NewLine);
                ErrorpictureBox.Visible = true;
                StatuspictureBox.Visible = false;
            }
        }
        #endregion


        #region P_SendSeq
        /// <summary>
        /// Runs the PMT/project sequence in this order: save project, send PMT configuration, send
        /// PRF, send PDF, send SMF, PMT report, validation report, complete report, lock device. It
        /// uses the same skip-if-unchecked and abort-on-first-failure rules as E_SendSeq.
        /// </summary>
        private void P_SendSeq()
        {
            bool ret = false;
            string FilenameOut = "";
            try
            {
                StatuspictureBox.Visible = true;
                // All three report-open buttons are hidden at the start, so only the reports
                // produced in this run are offered.
                P_PMTReportOpen.Visible = P_ValidationReportOpen.Visible = P_CompleteReportOpen.Visible = false;
                //Saving Project
                if (P_SavecheckBox.Checked)
                {
                    ErrorpictureBox.Top = StatuspictureBox.Top = P_SavecheckBox.Top - 5;
                    LogtextBox.AppendText(Jetz + FastTranslate.Translate("Saving Project", MyParentClass.languageID) + Environment.NewLine);
                    // The three boolean arguments are passed to SaveProject as they stand. On
                    // failure FilenameOut carries the message that is logged.
                    if (DataDoc.SaveProject(out FilenameOut, false, false, true))
                    {
                        LogtextBox.AppendText(Jetz + FastTranslate.Translate("Saving Project done", MyParentClass.languageID) + Environment.NewLine);
                        ret = true;
                    }
                    else
                    {
                        LogtextBox.AppendText(Jetz + FilenameOut + Environment.NewLine);
                    }
                }
                else
                {
                    ret = true;
                }
                if (!ret)
                {
                    ErrorpictureBox.Visible = true;
                    StatuspictureBox.Visible = false;
                    return;
                }
                ret = false;

                //Send Configuration
                if (P_ConfigcheckBox.Checked)
                {
                    ErrorpictureBox.Top = StatuspictureBox.Top = P_ConfigcheckBox.Top - 5;
                    LogtextBox.AppendText(Jetz + FastTranslate.Translate("Sending PMT Configuration", MyParentClass.languageID) + Environment.NewLine);
                    // PMTSendConfig reports success through its return value and failure text
                    // through FilenameOut, like the other steps that log FilenameOut.
                    if (DataDoc.PMTSendConfig(out FilenameOut))
                    {
                        LogtextBox.AppendText(Jetz + FastTranslate.Translate("Sending PMT Configuration done", MyParentClass.languageID) + Environment.NewLine);
                        ret = true;
                    }
                    else
                    {
                        LogtextBox.AppendText(Jetz + FilenameOut + Environment.NewLine);
                    }
                }
                else
                {
                    ret = true;
                }
                if (!ret)
                {
                    ErrorpictureBox.Visible = true;
                    StatuspictureBox.Visible = false;
                    return;
                }
                ret = false;

                //Sending PRF Data
                if (P_SendPRFcheckBox.Checked)
                {
                    LogtextBox.AppendText(Jetz + FastTranslate.Translate("Sending PRF data", MyParentClass.languageID) + Environment.NewLine);
                    ErrorpictureBox.Top = StatuspictureBox.Top = P_SendPRFcheckBox.Top - 5;
                    // The upload is not attempted when the PRF table is missing; the method logs
                    // this and returns right away.
                    if (MyParentClass.PRF == null)
                    {
                        LogtextBox.AppendText(Jetz + FastTranslate.Translate("No PRF Table loaded !", MyParentClass.languageID) + Environment.NewLine);
                        return;
                    }
                    if (DataDoc.SendPRF() == DataClass.UploadState.Success)
                    {
                        LogtextBox.AppendText(Jetz + FastTranslate.Translate("Sending PRF done", MyParentClass.languageID) + Environment.NewLine);
                        ret = true;
                    }
                    else
                    {
                        LogtextBox.AppendText(Jetz + FastTranslate.Translate("Sending PRF failed !", MyParentClass.languageID) + Environment.NewLine);
                    }
                }
                else ret = true;
                if (!ret)
                {
                    ErrorpictureBox.Visible = true;
                    StatuspictureBox.Visible = false;
                    return;
                }
                ret = false;

                //Sending PDF Data
                if (P_SendPDFcheckBox.Checked)
                {
                    LogtextBox.AppendText(Jetz + FastTranslate.Translate("Sending PDF data", MyParentClass.languageID) + Environment.NewLine);
                    ErrorpictureBox.Top = StatuspictureBox.Top = P_SendPDFcheckBox.Top - 5;
                    if (MyParentClass.PDF == null)
                    {
                        LogtextBox.AppendText(Jetz + FastTranslate.Translate("No PDF Table loaded !", MyParentClass.languageID) + Environment.NewLine);
                        return;
                    }
                    if (DataDoc.SendPDF() == DataClass.UploadState.Success)
                    {
                        LogtextBox.AppendText(Jetz + FastTranslate.Translate("Sending PDF done", MyParentClass.languageID) + Environment.NewLine);
                        ret = true;
                    }
                    else
                    {
                        LogtextBox.AppendText(Jetz + FastTranslate.Translate("Sending PDF failed !", MyParentClass.languageID) + Environment.NewLine);
                    }
                }
                else ret = true;
                if (!ret)
                {
                    ErrorpictureBox.Visible = true;
                    StatuspictureBox.Visible = false;
                    return;
                }
                ret = false;

                //Sending SMF
                if (P_SendSMFcheckBox.Checked)
                {
                    LogtextBox.AppendText(Jetz + FastTranslate.Translate("Sending SMF Matrix", MyParentClass.languageID) + Environment.NewLine);
                    ErrorpictureBox.Top = StatuspictureBox.Top = P_SendSMFcheckBox.Top - 5;
                    if (MyParentClass.SMF == null)
                    {
                        LogtextBox.AppendText(Jetz + FastTranslate.Translate("No SMF Martix loaded !", MyParentClass.languageID) + Environment.NewLine);
                        return;
                    }
                    if (DataDoc.SendSMF() == DataClass.UploadState.Success)
                    {
                        LogtextBox.AppendText(Jetz + FastTranslate.Translate("Sending SMF done", MyParentClass.languageID) + Environment.NewLine);
                        ret = true;
                    }
                    else
                    {
                        LogtextBox.AppendText(Jetz + FastTranslate.Translate("Sending SMF failed !", MyParentClass.languageID) + Environment.NewLine);
                    }
                }
                else ret = true;
                if (!ret)
                {
                    ErrorpictureBox.Visible = true;
                    StatuspictureBox.Visible = false;
                    return;
                }
                ret = false;

                //Generate PMT Validation Report
                FilenameOut = "";
                // The PMT validation report uses P_PMTReportTypecomboBox, with the same rule: PDF
                // unless the selected item text is exactly "Excel".
                if (P_GeneratePMTReportcheckBox.Checked)
                {
                    LogtextBox.AppendText(Jetz + FastTranslate.Translate("Generating PMT Report", MyParentClass.languageID) + Environment.NewLine);
                    ErrorpictureBox.Top = StatuspictureBox.Top = P_GeneratePMTReportcheckBox.Top - 5;
                    ReportGenerator.ReportType reType = ReportGenerator.ReportType.PDF;
                    if (P_PMTReportTypecomboBox.SelectedItem != null && P_PMTReportTypecomboBox.SelectedItem.ToString() == "Excel") reType = ReportGenerator.ReportType.Excel;
                    if (DataDoc.PMTValidation(reType, out FilenameOut))
                    {
                        P_PMTReportOpen.Visible = true;
                        // The PMT report is opened at once only when the complete-report step is
                        // unchecked. When that step is checked, the automatic open is left to it,
                        // and it opens the complete report only if it succeeds. The click handler
                        // is called directly with a null sender, which it does not use.
                        if (!P_GenerateCompleteReportcheckBox.Checked) P_PMTReportOpen_Click(null, EventArgs.Empty);
                        LogtextBox.AppendText(Jetz + FastTranslate.Translate("Generating PMT Report done", MyParentClass.languageID) + Environment.NewLine);
                        ret = true;
                    }
                    else
                    {
                        LogtextBox.AppendText(Jetz + FilenameOut + Environment.NewLine);
                    }
                }
                else
                {
                    ret = true;
                }
                if (!ret)
                {
                    ErrorpictureBox.Visible = true;
                    StatuspictureBox.Visible = false;
                    return;
                }
                ret = false;

                //Generate Validation Report
                FilenameOut = "";
                if (P_GenerateReportcheckBox.Checked)
                {
                    LogtextBox.AppendText(Jetz + FastTranslate.Translate("Generating Report", MyParentClass.languageID) + Environment.NewLine);
                    ErrorpictureBox.Top = StatuspictureBox.Top = P_GenerateReportcheckBox.Top - 5;
                    ReportGenerator.ReportType reType = ReportGenerator.ReportType.PDF;
                    if (P_ReportTypecomboBox.SelectedItem != null && P_ReportTypecomboBox.SelectedItem.ToString() == "Excel") reType = ReportGenerator.ReportType.Excel;
                    // Same DataDoc.Validation call as in the Export sequence, but the format comes
                    // from this tab's combo box and the result is shown through
                    // P_ValidationReportOpen.
                    if (DataDoc.Validation(reType, out FilenameOut))
                    {
                        P_ValidationReportOpen.Visible = true;
                        LogtextBox.AppendText(Jetz + FastTranslate.Translate("Generating Report done", MyParentClass.languageID) + Environment.NewLine);
                        ret = true;
                    }
                    else
                    {
                        LogtextBox.AppendText(Jetz + FilenameOut + Environment.NewLine);
                    }
                }
                else
                {
                    ret = true;
                }
                if (!ret)
                {
                    ErrorpictureBox.Visible = true;
                    StatuspictureBox.Visible = false;
                    return;
                }
                ret = false;

                //Generate Complete Report
                FilenameOut = "";
                if (P_GenerateCompleteReportcheckBox.Checked)
                {
                    LogtextBox.AppendText(Jetz + FastTranslate.Translate("Generating Complete Report", MyParentClass.languageID) + Environment.NewLine);
                    ErrorpictureBox.Top = StatuspictureBox.Top = P_GenerateCompleteReportcheckBox.Top - 5;
                    // On success the complete report is always opened right away through its click
                    // handler, in addition to making its button visible.
                    if (DataDoc.GenerateCompleteReport(out FilenameOut))
                    {
                        P_CompleteReportOpen.Visible = true;
                        P_CompleteReportOpen_Click(null, EventArgs.Empty);
                        LogtextBox.AppendText(Jetz + FastTranslate.Translate("Generating Complete Report done", MyParentClass.languageID) + Environment.NewLine);
                        ret = true;
                    }
                    else
                    {
                        LogtextBox.AppendText(Jetz + FilenameOut + Environment.NewLine);
                    }
                }
                else
                {
                    ret = true;
                }
                if (!ret)
                {
                    ErrorpictureBox.Visible = true;
                    StatuspictureBox.Visible = false;
                    return;
                }
                ret = false;

                //Lock Device
                if (P_LockcheckBox.Checked)
                {
                    ErrorpictureBox.Top = StatuspictureBox.Top = P_LockcheckBox.Top - 5;
                    LogtextBox.AppendText(Jetz + FastTranslate.Translate("Locking device", MyParentClass.languageID) + Environment.NewLine);
                    // The lock path depends on IsConfigLoaded: with a loaded configuration the PMT
                    // lock call is used, otherwise the plain lock call. Both paths log the same
                    // success and failure messages.
                    if (MyParentClass.IsConfigLoaded)
                    {
                        // Any text PMTLockConfigbutton puts in FilenameOut is not logged; a
                        // failure logs only the generic cannot-lock message.
                        if (DataDoc.PMTLockConfigbutton(out FilenameOut))
                        {
                            LogtextBox.AppendText(Jetz + FastTranslate.Translate("Config checked and locked", MyParentClass.languageID) + Environment.NewLine);
                            ret = true;
                        }
                        else
                        {
                            LogtextBox.AppendText(Jetz + FastTranslate.Translate("Cannot lock the device !", MyParentClass.languageID) + Environment.NewLine);
                        }
                    }
                    else
                    {
                        if (DataDoc.LockConfigbutton())
                        {
                            LogtextBox.AppendText(Jetz + FastTranslate.Translate("Config checked and locked", MyParentClass.languageID) + Environment.NewLine);
                            ret = true;
                        }
                        else
                        {
                            LogtextBox.AppendText(Jetz + FastTranslate.Translate("Cannot lock the device !", MyParentClass.languageID) + Environment.NewLine);
                        }
                    }
                }
                else
                {
                    ret = true;
                }
                if (!ret)
                {
                    ErrorpictureBox.Visible = true;
                    StatuspictureBox.Visible = false;
                    return;
                }

                // Success is reached only when every checked step, including the lock, has passed.
                ErrorpictureBox.Visible = false;
                StatuspictureBox.Visible = false;
                LogtextBox.AppendText(Jetz + FastTranslate.Translate("Sequence ended Successfully", MyParentClass.languageID) + Environment.NewLine);
            }
            catch (Exception ex)
            {
                // An exception in any step is logged by message and marks the sequence as failed
                // at the current icon position.
                LogtextBox.AppendText(Jetz + ex.Message + Environment.NewLine);
                ErrorpictureBox.Visible = true;
                StatuspictureBox.Visible = false;
            }
        }
        #endregion


        /// <summary>
        /// Apply handler. The whole sequence runs synchronously inside this click, so the window's
        /// message loop is busy until the chosen sequence returns.
        /// </summary>
        private void Applybutton_Click(object sender, EventArgs e)
        {
            // Both controls are disabled for the whole run and enabled again at the end whatever
            // the outcome, so a second run cannot be started from them while one is in progress.
            AgreementcheckBox.Enabled = Applybutton.Enabled = false;

            // Only the Export and PMT cases run the project tab's leave handler before the
            // sequence; the Device case goes straight to SendSeqStart.
            switch (Config.FormCase)
            {
                case Config.ShowingCase.Export:
                case Config.ShowingCase.PMT:
                    ProjecttabPage_Leave(sender, e);
                    break;
            }

            // SendSeqStart receives the log box and the agreement checkbox, and the sequence runs
            // only when it returns true. When it returns false, the controls are simply
            // re-enabled.
            if(SendSeqStart(LogtextBox, AgreementcheckBox))
            {
                // Pause of 500 ms through ConnectClass.Wait between the start check and the first
                // step of the sequence.
                ConnectClass.Wait(500);
                switch (Config.FormCase)
                {
                    case Config.ShowingCase.Device:
                        D_SendSeq();
                        break;
                    case Config.ShowingCase.Export:
                        E_SendSeq();
                        break;
                    case Config.ShowingCase.PMT:
                        P_SendSeq();
                        break;
                }
            }

            AgreementcheckBox.Enabled = Applybutton.Enabled = true;
            // The PRF CRC message label is hidden after every Apply, whether or not a sequence
            // ran.
            E_PRFMessageCRClabel.Visible = false;
        }

        /// <summary>
        /// When the parameters tab is left, the current cell's end-edit handler is invoked with
        /// that cell's column and row, so the handler also runs on tab switches. Nothing happens
        /// when the grid has no current cell.
        /// </summary>
        private void ParameterstabPage_Leave(object sender, EventArgs e)
        {
            if (ParametersdataGridView.CurrentCell != null) ParametersdataGridView_CellEndEdit(sender, new DataGridViewCellEventArgs(ParametersdataGridView.CurrentCell.ColumnIndex, ParametersdataGridView.CurrentCell.RowIndex));
        }

        /// <summary>
        /// Apply is usable only while the agreement box is checked. Applybutton_Click temporarily
        /// overrides this by disabling both controls during a run.
        /// </summary>
        private void AgreementcheckBox_CheckedChanged(object sender, EventArgs e)
        {
            Applybutton.Enabled = AgreementcheckBox.Checked;
        }

        /// <summary>
        /// True only when both the Send menu and the program upload item are enabled.
        /// </summary>
        public bool CanExe_SendProgramSubmenu
        {
            get { return sendToolStripMenuItem.Enabled && UL_programToolStripMenuItem.Enabled; }
        }

        /// <summary>
        /// Uploads a program binary to the device. Compact devices return at once. Otherwise
        /// DataDoc.StartDevice(true) must succeed, ConnectClass.GotoStop must be true and the flash
        /// sector must be set, in that order, before the file is chosen and uploaded.
        /// </summary>
        public void Exe_SendProgramSubmenu()
        {
            // DynEnums.ValueOf looks up named values per DeviceId, so the Compact type number is
            // resolved for the current device rather than being fixed.
            if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId)) return;

            if (!DataDoc.StartDevice(true))
            {
                return;
            }

            if (ConnectClass.GotoStop)
            {
                // Waits 1000 ms after GotoStop is seen as true and before the flash sector is set.
                ConnectClass.Wait(1000);
                // The two parts join into a single filter entry, "Binary Files", that lists both
                // program extensions.
                string filter = "Binary Files|*";
                filter += ".CFD100PROG2;*.CFD100PROG1";
                if (ConnectClass.SetFlashSector(DynEnums.ValueOf("Command_Code.DS_SETFLASHSECTOR2", DeviceId)))
                {
                    DataDoc.Boarding = FastTranslate.Translate("Sending Program", MyParentClass.languageID);
                    // The chosen file from LoadfileRequest is uploaded with the Config upload
                    // command for this device, and the returned integer is the upload state.
                    int st = ConnectClass.Upload(DataDoc.LoadfileRequest(filter, 500), DynEnums.ValueOf("UploadCommand.Config", DeviceId));
                    // Any state other than the device's Upload_State.Success value is shown to the
                    // user as its raw number after the translated prefix.
                    if (st != DynEnums.ValueOf("Upload_State.Success", DeviceId)) DiMessageHelper.ShowMessage(FastTranslate.Translate("Program Data send state : ", MyParentClass.languageID) + st.ToString());
                }
            }
        }

        /// <summary>
        /// Network-file variant of the program upload. It has no Compact-device check, uses the
        /// .cfdNetwork filter, and sends the file through ConnectClass.UploadFRAM instead of Upload
        /// with a command code.
        /// </summary>
        public void Exe_SendNetworkSubmenu()
        {
            if (!DataDoc.StartDevice(true))
            {
                return;
            }

            if (ConnectClass.GotoStop)
            {
                ConnectClass.Wait(1000);
                string filter = "Binary Files|*";
                filter += ".cfdNetwork";
                // Sets the same flash sector command as the program upload before the network file
                // is sent.
                if (ConnectClass.SetFlashSector(DynEnums.ValueOf("Command_Code.DS_SETFLASHSECTOR2", DeviceId)))
                {
                    // The progress text is the same "Sending Program" text used by the program
                    // upload.
                    DataDoc.Boarding = FastTranslate.Translate("Sending Program", MyParentClass.languageID);
                    int st = ConnectClass.UploadFRAM(DataDoc.LoadfileRequest(filter, 0));
                    if (st != DynEnums.ValueOf("Upload_State.Success", DeviceId)) DiMessageHelper.ShowMessage(FastTranslate.Translate("Program Data send state : ", MyParentClass.languageID) + st.ToString());
                }
            }
        }

        /// <summary>
        /// Menu click goes straight to Exe_SendProgramSubmenu, which applies its own device-type
        /// and stop checks.
        /// </summary>
        private void programToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Exe_SendProgramSubmenu();
        }

        /// <summary>
        /// Keeps the checkbox image in step with its state: "Lock" when checked, "Unlock"
        /// otherwise. The handler assumes the sender is a CheckBox.
        /// </summary>
        private void LockUnlockcheckBox_CheckStateChanged(object sender, EventArgs e)
        {
            if (((CheckBox)sender).Checked) ((CheckBox)sender).ImageKey = "Lock"; else ((CheckBox)sender).ImageKey = "Unlock";
        }

        /// <summary>
        /// Opens the validation report held in memory on MyParentClass. Nothing happens when no
        /// report bytes exist or the array is empty.
        /// </summary>
        private void ValidationReportOpen_Click(object sender, EventArgs e)
        {
            if (MyParentClass.ValidationReport != null && MyParentClass.ValidationReport.Length > 0)
            {
                try
                {
                    // Candidate path: the input file's directory, as returned by
                    // GetDirectoryNameX, joined directly with the report file name.
                    string Destfilename = MyParentClass.GetDirectoryNameX(MyParentClass.inputFilename) + MyParentClass.ValidationReportFileName;
                    // With no file at the candidate path, the in-memory bytes are written to the
                    // path that GetSaveAsPath returns for this report name and type, and that file
                    // is opened.
                    if (!File.Exists(Destfilename))
                    {
                        Destfilename = DataClass.GetSaveAsPath(MyParentClass.ValidationReportFileName, MyParentClass.ValidationReportFileName, DataClass.GetReoprtType(MyParentClass.ValidationReportFileName));
                        FileStream filestream = new FileStream(Destfilename, FileMode.Create, FileAccess.Write, FileShare.None);
                        filestream.Write(MyParentClass.ValidationReport, 0, MyParentClass.ValidationReport.Length);
                        filestream.Close();
                    }
                    else
                    {
                        // When a file already exists at the candidate path, its full contents are
                        // read and compared with the in-memory report. If they match, that
                        // existing file is opened as is.
                        FileStream filestream = new FileStream(Destfilename, FileMode.Open, FileAccess.Read);
                        byte[] bb = new byte[filestream.Length];
                        filestream.Read(bb, 0, bb.Length);
                        filestream.Close();
                        if (!DataClass.ByteArrayCompare(MyParentClass.ValidationReport, bb))
                        {
                            // When the contents differ, the existing file is left untouched and
                            // the in-memory report is written to a path from GetSaveAsPath, which
                            // is then opened instead.
                            Destfilename = DataClass.GetSaveAsPath(MyParentClass.ValidationReportFileName, MyParentClass.ValidationReportFileName, DataClass.GetReoprtType(MyParentClass.ValidationReportFileName));
                            filestream = new FileStream(Destfilename, FileMode.Create, FileAccess.Write, FileShare.None);
                            filestream.Write(MyParentClass.ValidationReport, 0, MyParentClass.ValidationReport.Length);
                            filestream.Close();
                        }
                    }
                    // Process.Start opens the file with the program the shell associates with its
                    // extension.
                    System.Diagnostics.Process.Start(Destfilename);
                }
                catch (Exception ex)
                {
                    // File or shell errors are shown in an exclamation message box rather than
                    // passed to the caller.
                    DiMessageHelper.ShowMessage(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
        }

        /// <summary>
        /// Same reuse-or-write-then-open logic as the validation report handler, applied to
        /// MyParentClass.ExportReport and ExportReportFileName.
        /// </summary>
        private void E_ExportReportOpen_Click(object sender, EventArgs e)
        {
            if (MyParentClass.ExportReport != null && MyParentClass.ExportReport.Length > 0)
            {
                try
                {
                    string Destfilename = MyParentClass.GetDirectoryNameX(MyParentClass.inputFilename) + MyParentClass.ExportReportFileName;
                    if (!File.Exists(Destfilename))
                    {
                        Destfilename = DataClass.GetSaveAsPath(MyParentClass.ExportReportFileName, MyParentClass.ExportReportFileName, DataClass.GetReoprtType(MyParentClass.ExportReportFileName));
                        FileStream filestream = new FileStream(Destfilename, FileMode.Create, FileAccess.Write, FileShare.None);
                        filestream.Write(MyParentClass.ExportReport, 0, MyParentClass.ExportReport.Length);
                        filestream.Close();
                    }
                    else
                    {
                        FileStream filestream = new FileStream(Destfilename, FileMode.Open, FileAccess.Read);
                        byte[] bb = new byte[filestream.Length];
                        filestream.Read(bb, 0, bb.Length);
                        filestream.Close();
                        if (!DataClass.ByteArrayCompare(MyParentClass.ExportReport, bb))
                        {
                            Destfilename = DataClass.GetSaveAsPath(MyParentClass.ExportReportFileName, MyParentClass.ExportReportFileName, DataClass.GetReoprtType(MyParentClass.ExportReportFileName));
                            filestream = new FileStream(Destfilename, FileMode.Create, FileAccess.Write, FileShare.None);
                            filestream.Write(MyParentClass.ExportReport, 0, MyParentClass.ExportReport.Length);
                            filestream.Close();
                        }
                    }
                    System.Diagnostics.Process.Start(Destfilename);
                }
                catch (Exception ex)
                {
                    DiMessageHelper.ShowMessage(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
        }

        /// <summary>
        /// Same reuse-or-write-then-open logic for the PMT validation report. It is also called
        /// directly from P_SendSeq with a null sender, which it never reads.
        /// </summary>
        private void P_PMTReportOpen_Click(object sender, EventArgs e)
        {
            if (MyParentClass.PMTValidationReport != null && MyParentClass.PMTValidationReport.Length > 0)
            {
                try
                {
                    string Destfilename = MyParentClass.GetDirectoryNameX(MyParentClass.inputFilename) + MyParentClass.PMTValidationReportFileName;
                    if (!File.Exists(Destfilename))
                    {
                        Destfilename = DataClass.GetSaveAsPath(MyParentClass.PMTValidationReportFileName, MyParentClass.PMTValidationReportFileName, DataClass.GetReoprtType(MyParentClass.PMTValidationReportFileName));
                        FileStream filestream = new FileStream(Destfilename, FileMode.Create, FileAccess.Write, FileShare.None);
                        filestream.Write(MyParentClass.PMTValidationReport, 0, MyParentClass.PMTValidationReport.Length);
                        filestream.Close();
                    }
                    else
                    {
                        FileStream filestream = new FileStream(Destfilename, FileMode.Open, FileAccess.Read);
                        byte[] bb = new byte[filestream.Length];
                        filestream.Read(bb, 0, bb.Length);
                        filestream.Close();
                        if (!DataClass.ByteArrayCompare(MyParentClass.PMTValidationReport, bb))
                        {
                            Destfilename = DataClass.GetSaveAsPath(MyParentClass.PMTValidationReportFileName, MyParentClass.PMTValidationReportFileName, DataClass.GetReoprtType(MyParentClass.PMTValidationReportFileName));
                            filestream = new FileStream(Destfilename, FileMode.Create, FileAccess.Write, FileShare.None);
                            filestream.Write(MyParentClass.PMTValidationReport, 0, MyParentClass.PMTValidationReport.Length);
                            filestream.Close();
                        }
                    }
                    System.Diagnostics.Process.Start(Destfilename);
                }
                catch (Exception ex)
                {
                    DiMessageHelper.ShowMessage(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
        }

        /// <summary>
        /// Pressing Return in the parameters grid runs the dirty-state handler directly with empty
        /// event arguments.
        /// </summary>
        private void ParametersdataGridView_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == Keys.Return) ParametersdataGridView_CurrentCellDirtyStateChanged(sender, EventArgs.Empty);
        }

        private void DialogForm_Shown(object sender, EventArgs e)
        {
            // The form is hidden and shown again with the main window as owner, so it stays tied
            // to that window. Shown is handled once, as Windows raises it (Mono raises it on
            // every Show).
            Shown -= DialogForm_Shown;
            Hide();
            Show(MyParentClass.MainWindow());
            RefreshWindowsOwner(false);
        }
    }
}
