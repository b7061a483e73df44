/*
 * Fills the diagnosis tabs of a WinForms control from device data held in fields of this partial
 * class. Statustimer_Tick drives it. It checks whether a connection exists and which device type
 * is attached, and rebuilds the tab texts when that type changes. It then uses the current
 * DisplayMode to pass the matching data object to one Show method, or calls the matching Hide
 * method. The tab Enter handlers set DisplayMode and fill device selectors, so the next tick
 * redraws the tab just entered. Show methods write into fixed row and cell positions, so each grid
 * must already hold enough rows.
 */
using System;

using System.Linq;
using System.Windows.Forms;

namespace Diagnosis
{
    public partial class DiagnosisControl : UserControl
    {
        /// <summary>
        /// Fills the logbook grid from the LogBook field rather than from a parameter, which is why
        /// Statustimer_Tick wraps it in a lambda that ignores its argument. The grid must already
        /// contain at least 50 rows, one per logbook entry.
        /// </summary>
        public void ShowLogBookInfo()
        {
            // Row index where output starts. Both loops advance the same counter from here, so
            // together they fill rows 0 to 49 without a gap.
            const int firstRow = 0;

            if (LogBook == null) return;

            // A row index past the end of the grid or a missing logbook entry throws here. The
            // catch then ends the fill, and rows written so far keep their new values.
            try
            {
                // The first loop covers entries logbook_ctr to 49 and the second covers entries 0
                // to logbook_ctr-1, so the 50-entry array is unwrapped as a circular buffer
                // starting at logbook_ctr. Example: logbook_ctr 48 puts entries 48 and 49 in rows
                // 1 and 2, and entries 0 to 47 in rows 3 to 50.
                int rowCount = firstRow;
                for (int i = LogBook.logbook_ctr; i < 50; i++)
                {
                    // The first column holds the 1-based display position, not the array index of
                    // the entry.
                    LogBookdataGridView.Rows[rowCount].Cells[0].Value = rowCount + 1;
                    // A zero high timestamp word marks the entry as empty, and every data column
                    // then shows "-".
                    if (LogBook.logbook[i].timestamp_hb == 0)
                    {
                        LogBookdataGridView.Rows[rowCount].Cells[1].Value = "-";
                        LogBookdataGridView.Rows[rowCount].Cells[2].Value = "-";
                        LogBookdataGridView.Rows[rowCount].Cells[3].Value = "-";
                        LogBookdataGridView.Rows[rowCount].Cells[4].Value = "-";
                    }
                    else
                    {
                        // The two 16-bit halves are joined into one value before conversion.
                        // Example: timestamp_hb 1 and timestamp_lb 2 give (1 << 16) + 2 = 65538.
                        LogBookdataGridView.Rows[rowCount].Cells[1].Value = EpochTimeToString(((uint)LogBook.logbook[i].timestamp_hb << 16) + LogBook.logbook[i].timestamp_lb);
                        LogBookdataGridView.Rows[rowCount].Cells[2].Value = LogBook.logbook[i].number;
                        LogBookdataGridView.Rows[rowCount].Cells[3].Value = LogBook.logbook[i].info;
                        LogBookdataGridView.Rows[rowCount].Cells[4].Value = LogBook.logbook[i].status;
                    }
                    rowCount++;
                }
                // Wrapped part of the buffer, from index 0 up to just before logbook_ctr. It keeps
                // the same row counter, so these entries follow the ones above. When logbook_ctr
                // is 0, this loop does nothing.
                for (int i = 0; i < LogBook.logbook_ctr; i++)
                {
                    LogBookdataGridView.Rows[rowCount].Cells[0].Value = rowCount + 1;
                    if (LogBook.logbook[i].timestamp_hb == 0)
                    {
                        LogBookdataGridView.Rows[rowCount].Cells[1].Value = "-";
                        LogBookdataGridView.Rows[rowCount].Cells[2].Value = "-";
                        LogBookdataGridView.Rows[rowCount].Cells[3].Value = "-";
                        LogBookdataGridView.Rows[rowCount].Cells[4].Value = "-";
                    }
                    else
                    {
                        LogBookdataGridView.Rows[rowCount].Cells[1].Value = EpochTimeToString(((uint)LogBook.logbook[i].timestamp_hb << 16) + LogBook.logbook[i].timestamp_lb);
                        LogBookdataGridView.Rows[rowCount].Cells[2].Value = LogBook.logbook[i].number;
                        LogBookdataGridView.Rows[rowCount].Cells[3].Value = LogBook.logbook[i].info;
                        LogBookdataGridView.Rows[rowCount].Cells[4].Value = LogBook.logbook[i].status;
                    }
                    rowCount++;
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Writes one row per slot, eight slots, into FBusdataGridView. The row number is written
        /// even when FBus.Data is null, but the status columns are then left as they were.
        /// </summary>
        public void ShowFBusInfo()
        {
            if (FBus == null) return;

            for (int i = 0; i < 8; i++)
            {

                FBusdataGridView.Rows[i].Cells[0].Value = i + 1;

                if (FBus.Data != null)
                {

                    string FSoE_statustext = "-";

                    // Known state codes get a translated text. Any other code, including 0, is
                    // shown as its number, because the default branch overwrites the initial "-".
                    switch (FBus.Data[i].FSoESA)
                    {
                        case (int)FSoE_CTL.RESET:
                            FSoE_statustext = FastTranslate.Translate("FSoE Status RESET", CLanguageID);
                            break;
                        case (int)FSoE_CTL.SESSION:
                            FSoE_statustext = FastTranslate.Translate("FSoE Status SESSION", CLanguageID);
                            break;
                        case (int)FSoE_CTL.CONNECTION:
                            FSoE_statustext = FastTranslate.Translate("FSoE Status CONNECTION", CLanguageID);
                            break;
                        case (int)FSoE_CTL.PARAMETER:
                            FSoE_statustext = FastTranslate.Translate("FSoE Status PARAMETER", CLanguageID);
                            break;
                        case (int)FSoE_CTL.DATA:
                            FSoE_statustext = FastTranslate.Translate("FSoE Status DATA with Fail-Safe data", CLanguageID);
                            break;
                        case (int)FSoE_CTL.DATA_without_SafeData:
                            FSoE_statustext = FastTranslate.Translate("FSoE Status DATA with Process data", CLanguageID);
                            break;
                        default:
                            // The raw number is kept so that an unlisted state stays readable in
                            // the grid.
                            FSoE_statustext = FBus.Data[i].FSoESA.ToString();
                            break;
                    }
                    FBusdataGridView.Rows[i].Cells[1].Value = FSoE_statustext;

                    FBusdataGridView.Rows[i].Cells[2].Value = FBus.Data[i].FSoEAdr.ToString();

                    string text = "-";
                    // Master fault codes 1 to 11 are translated. Anything else, including 0,
                    // appears as its decimal value.
                    switch (FBus.Data[i].CommFaultReasonMaster)
                    {
                        case 1:
                            text = FastTranslate.Translate("invalid command", CLanguageID);
                            break;
                        case 2:
                            text = FastTranslate.Translate("unknown command", CLanguageID);
                            break;
                        case 3:
                            text = FastTranslate.Translate("invalid ConnectionID", CLanguageID);
                            break;
                        case 4:
                            text = FastTranslate.Translate("wrong CRC", CLanguageID);
                            break;
                        case 5:
                            text = FastTranslate.Translate("Watchdog expired", CLanguageID);
                            break;
                        case 6:
                            text = FastTranslate.Translate("wrong Slave Address", CLanguageID);
                            break;
                        case 7:
                            text = FastTranslate.Translate("invalid Safe data", CLanguageID);
                            break;
                        case 8:
                            text = FastTranslate.Translate("wrong length of communication parameter", CLanguageID);
                            break;
                        case 9:
                            text = FastTranslate.Translate("invalid Watchdog time", CLanguageID);
                            break;
                        case 10:
                            text = FastTranslate.Translate("wrong length of application parameter", CLanguageID);
                            break;
                        case 11:
                            text = FastTranslate.Translate("invalid application parameter", CLanguageID);
                            break;
                        default:
                            text = FBus.Data[i].CommFaultReasonMaster.ToString();
                            break;
                    }
                    FBusdataGridView.Rows[i].Cells[3].Value = text;   //Fault Reason Master

                    text = "-";
                    // The slave table repeats codes 1 to 11 and adds 128 to 130. Any other code is
                    // again shown as a plain number.
                    switch (FBus.Data[i].CommFaultReasonSlave)
                    {
                        case 1:
                            text = FastTranslate.Translate("invalid command", CLanguageID);
                            break;
                        case 2:
                            text = FastTranslate.Translate("unknown command", CLanguageID);
                            break;
                        case 3:
                            text = FastTranslate.Translate("invalid ConnectionID", CLanguageID);
                            break;
                        case 4:
                            text = FastTranslate.Translate("wrong CRC", CLanguageID);
                            break;
                        case 5:
                            text = FastTranslate.Translate("Watchdog expired", CLanguageID);
                            break;
                        case 6:
                            text = FastTranslate.Translate("wrong Slave Address", CLanguageID);
                            break;
                        case 7:
                            text = FastTranslate.Translate("invalid Safe data", CLanguageID);
                            break;
                        case 8:
                            text = FastTranslate.Translate("wrong length of communication parameter", CLanguageID);
                            break;
                        case 9:
                            text = FastTranslate.Translate("invalid Watchdog time", CLanguageID);
                            break;
                        case 10:
                            text = FastTranslate.Translate("wrong length of application parameter", CLanguageID);
                            break;
                        case 11:
                            text = FastTranslate.Translate("invalid application parameter", CLanguageID);
                            break;

                        //0x80 == from own Device, Program code CRC has changed
                        case 128:
                            text = FastTranslate.Translate("Program data CRC has changed", CLanguageID);
                            break;
                        case 129:
                            text = FastTranslate.Translate("Configuration data CRC has changed", CLanguageID);
                            break;
                        case 130:
                            text = FastTranslate.Translate("PMT data CRC has changed", CLanguageID);
                            break;
                        default:
                            text = FBus.Data[i].CommFaultReasonSlave.ToString();
                            break;
                    }
                    FBusdataGridView.Rows[i].Cells[4].Value = text;   //Fault Reason Slave

                }
            }
        }

        /// <summary>
        /// Copies nine values of the passed object into column 1 of FSoEdataGridView, one per row
        /// from 0 to 8, each in its default ToString form.
        /// </summary>
        public void ShowFSoE_EncoderBoxInfo(ConnectionClassLibrary.ConnectionConfig.FSoE_EncoderBox_Typ FSoE_EncoderBox)
        {
            if (FSoE_EncoderBox == null) return;

            FSoEdataGridView.Rows[0].Cells[1].Value = FSoE_EncoderBox.FSoE_State.ToString();
            FSoEdataGridView.Rows[1].Cells[1].Value = FSoE_EncoderBox.Error_State.ToString();
            FSoEdataGridView.Rows[2].Cells[1].Value = FSoE_EncoderBox.Slave_Adr.ToString();
            FSoEdataGridView.Rows[3].Cells[1].Value = FSoE_EncoderBox.ConnectionID.ToString();
            FSoEdataGridView.Rows[4].Cells[1].Value = FSoE_EncoderBox.DataCommand.ToString();
            FSoEdataGridView.Rows[5].Cells[1].Value = FSoE_EncoderBox.WD_Time.ToString();
            FSoEdataGridView.Rows[6].Cells[1].Value = FSoE_EncoderBox.MasterSeqNo.ToString();
            FSoEdataGridView.Rows[7].Cells[1].Value = FSoE_EncoderBox.OldCRC0Rec.ToString();
            FSoEdataGridView.Rows[8].Cells[1].Value = FSoE_EncoderBox.OldCRC0Send.ToString();
        }

        /// <summary>
        /// Fills twelve rows of the encoder-box diagnosis grid: the position, the state, the
        /// serial, eight diagnosis numbers from Diagnosis_No[0] to Diagnosis_No[7], and the
        /// temperature.
        /// </summary>
        public void ShowDiag_EncoderBoxInfo(ConnectionClassLibrary.ConnectionConfig.Diag_EncoderBox_Typ Diag_EncoderBox)
        {
            if (Diag_EncoderBox == null) return;

            // Shows the position in decimal and hex side by side. Example: 255 becomes "255
            // (FF)".
            EncoderBoxDiagnosedataGridView.Rows[0].Cells[1].Value = String.Format("{0}  ({0:X})", Diag_EncoderBox.Row_Position);
            EncoderBoxDiagnosedataGridView.Rows[1].Cells[1].Value = Diag_EncoderBox.Safe_State.ToString();
            // The serial is printed in hex between two code values cast to characters. Example:
            // Serial_St 65, Serial 0x1A2B and Serial_en 90 give "A1A2BZ".
            EncoderBoxDiagnosedataGridView.Rows[2].Cells[1].Value = String.Format("{0}{1:X}{2}", (char)Diag_EncoderBox.Serial_St, Diag_EncoderBox.Serial, (char)Diag_EncoderBox.Serial_en);
            EncoderBoxDiagnosedataGridView.Rows[3].Cells[1].Value = Diag_EncoderBox.Diagnosis_No[0].ToString();
            EncoderBoxDiagnosedataGridView.Rows[4].Cells[1].Value = Diag_EncoderBox.Diagnosis_No[1].ToString();
            EncoderBoxDiagnosedataGridView.Rows[5].Cells[1].Value = Diag_EncoderBox.Diagnosis_No[2].ToString();
            EncoderBoxDiagnosedataGridView.Rows[6].Cells[1].Value = Diag_EncoderBox.Diagnosis_No[3].ToString();
            EncoderBoxDiagnosedataGridView.Rows[7].Cells[1].Value = Diag_EncoderBox.Diagnosis_No[4].ToString();
            EncoderBoxDiagnosedataGridView.Rows[8].Cells[1].Value = Diag_EncoderBox.Diagnosis_No[5].ToString();
            EncoderBoxDiagnosedataGridView.Rows[9].Cells[1].Value = Diag_EncoderBox.Diagnosis_No[6].ToString();
            EncoderBoxDiagnosedataGridView.Rows[10].Cells[1].Value = Diag_EncoderBox.Diagnosis_No[7].ToString();
            // The stored value is divided by 10 before display. Example: 250 is shown as 25.
            EncoderBoxDiagnosedataGridView.Rows[11].Cells[1].Value = (Diag_EncoderBox.temperatur / 10).ToString();
        }

        /// <summary>
        /// Lays out three arrays and one scalar one after another in a single column. ADC_A fills
        /// rows 0 to 9, ADC_B rows 10 to 19, Enc_temperatur rows 20 to 25, and GBox_temperatur row
        /// 26. The grid therefore needs at least 27 rows, and each array at least as many entries
        /// as its loop reads.
        /// </summary>
        public void ShowAnalog_EncoderBoxInfo(ConnectionClassLibrary.ConnectionConfig.Analog_EncoderBox_Typ Analog_EncoderBox)
        {
            if (Analog_EncoderBox == null) return;

            // One running row index is shared by all three loops, so each block starts right after
            // the previous one.
            int Row = 0;
            for (int i = 0; i < 10; i++)
            {
                AnalogEBoxdataGridView.Rows[Row].Cells[1].Value = Analog_EncoderBox.ADC_A[i];
                Row++;
            }

            for (int i = 0; i < 10; i++)
            {
                AnalogEBoxdataGridView.Rows[Row].Cells[1].Value = Analog_EncoderBox.ADC_B[i];
                Row++;
            }

            for (int i = 0; i < 6; i++)
            {
                AnalogEBoxdataGridView.Rows[Row].Cells[1].Value = Analog_EncoderBox.Enc_temperatur[i];
                Row++;
            }

            // After the three loops Row is 26, the row following the last encoder temperature.
            AnalogEBoxdataGridView.Rows[Row].Cells[1].Value = Analog_EncoderBox.GBox_temperatur;
        }

        /// <summary>
        /// Puts the two trace values into rows 0 and 1 as they are, without formatting.
        /// </summary>
        public void ShowPerformanceTrace(ConnectionClassLibrary.ConnectionConfig.PerformanceTrace_EncoderBox_Typ PerformanceTrace)
        {
            if (PerformanceTrace == null) return;

            PerformanceTracedataGridView.Rows[0].Cells[1].Value = PerformanceTrace.Max_System_runtime;
            PerformanceTracedataGridView.Rows[1].Cells[1].Value = PerformanceTrace.Working_Counter;
        }

        /// <summary>
        /// Each value is shown as uppercase hex without a prefix. Example: 255 becomes "FF" and
        /// 4096 becomes "1000".
        /// </summary>
        public void ShowFC_SCU(ConnectionClassLibrary.ConnectionConfig.FC_SCU_Typ FC_SCU)
        {
            if (FC_SCU == null) return;

            FC_SCUdataGridView.Rows[0].Cells[1].Value = String.Format("{0:X}", FC_SCU.StatusFastchannelKanal);
            FC_SCUdataGridView.Rows[1].Cells[1].Value = String.Format("{0:X}", FC_SCU.FCInfoGBox1In);
            FC_SCUdataGridView.Rows[2].Cells[1].Value = String.Format("{0:X}", FC_SCU.FCInfoGBox2In);
            FC_SCUdataGridView.Rows[3].Cells[1].Value = String.Format("{0:X}", FC_SCU.FCInfoSCPOut);
            FC_SCUdataGridView.Rows[4].Cells[1].Value = String.Format("{0:X}", FC_SCU.FCInfoGBox1Out);
            FC_SCUdataGridView.Rows[5].Cells[1].Value = String.Format("{0:X}", FC_SCU.FCInfoGBox2Out);
            FC_SCUdataGridView.Rows[6].Cells[1].Value = String.Format("{0:X}", FC_SCU.StatusFBusSlave);
            FC_SCUdataGridView.Rows[7].Cells[1].Value = String.Format("{0:X}", FC_SCU.StatusProzessdaten);
        }

        /// <summary>
        /// Fills the text boxes and the eight-row device grid of the SDDC tab from SDDC_Modular.
        /// Both the DeviceId and MacAddress arrays must be present and hold at least eight entries
        /// each.
        /// </summary>
        public void ShowSDDCInfo()
        {
            // Bus_Status values that get a translated text. Any other value is shown as its
            // number.
            const ushort BusBuildActive = 3;
            const ushort BusConfigured = 8;
            const ushort BusModeRun = 10;
            const ushort BusInternalError = 12;

            if (SDDC_Modular == null) return;
            if (SDDC_Modular.DeviceId == null) return;
            if (SDDC_Modular.MacAddress == null) return;

            #region Text formatieren

            string SDDC_Text;

            switch (SDDC_Modular.Bus_Status)
            {
                case BusBuildActive:
                    SDDC_Text = FastTranslate.Translate("Synchronization of SDDC slave devices", CLanguageID);
                    break;
                case BusConfigured:
                    SDDC_Text = FastTranslate.Translate("Configuration of SDDC slave devices", CLanguageID);
                    break;
                case BusModeRun:
                    SDDC_Text = FastTranslate.Translate("SDDC in RUN", CLanguageID);
                    break;
                case BusInternalError:
                    SDDC_Text = FastTranslate.Translate("Internal SDDC error", CLanguageID);
                    break;
                default:
                    SDDC_Text = SDDC_Modular.Bus_Status.ToString();
                    break;
            }
            SDDC_BusStatustextBox.Text = SDDC_Text;
            SDDC_DevNrErrortextBox.Text = SDDC_Modular.dev_nr_error.ToString();
            string errortext = "";
            // The slave status is compared with values that DynEnums returns for the current
            // DeviceId, so the numbers behind Failure and Alarm may differ by device. A match adds
            // a translated prefix in front of the error code. Example: an Alarm match with
            // error_code 7 shows "Alarm 7".
            if (SDDC_Modular.Slave_Status == (byte)AlneZo.DynEnums.ValueOf("Device_State.Failure", DeviceId))
            {
                errortext = FastTranslate.Translate("Failure", CLanguageID) + " ";
            }
            else if (SDDC_Modular.Slave_Status == (byte)AlneZo.DynEnums.ValueOf("Device_State.Alarm", DeviceId))
            {
                errortext = FastTranslate.Translate("Alarm", CLanguageID) + " ";
            }
            errortext += SDDC_Modular.error_code.ToString();
            SDDC_ErrorNumbertextBox.Text = errortext;

            #endregion

            #region DataGridView bef#llen

            // Each of the eight grid rows takes its values from the same index of DeviceId and
            // MacAddress.
            for (int i = 0; i < 8; i++)
            {
                SDDC_DevicedataGridView.Rows[i].Cells[0].Value = (i + 1).ToString();

                #region DeviceID + Typenname

                string typename;
                // The dictionary turns a device id into a type name. An id not in the dictionary
                // is shown as its number.
                if (!DeviceNameDictionary.TryGetValue(SDDC_Modular.DeviceId[i], out typename))
                {
                    typename = SDDC_Modular.DeviceId[i].ToString();
                }
                SDDC_DevicedataGridView.Rows[i].Cells[1].Value = typename;

                #endregion

                #region MacAddress(high) + Hersteller

                // Bits from 22 upward of the MacAddress are shifted down, and 5000 is added to
                // form a key into the same DeviceNameDictionary. Example: 0x00C00005 >> 22 is 3,
                // giving key 5003. A key with no entry is shown as that number.
                int hersteller = 5000 + (Int32)(SDDC_Modular.MacAddress[i] >> 22);
                if (!DeviceNameDictionary.TryGetValue(hersteller, out typename))
                {
                    typename = hersteller.ToString();
                }
                SDDC_DevicedataGridView.Rows[i].Cells[2].Value = typename;

                #endregion

                #region MacAddress(low) + Geraeteindex

                // The low 22 bits form the index column. Example: 0x00C00005 & 0x3FFFFF is 5.
                string geraeteindex = (SDDC_Modular.MacAddress[i] & 0x3FFFFF).ToString();
                SDDC_DevicedataGridView.Rows[i].Cells[3].Value = geraeteindex;

                #endregion

                #region Busstatus

                // dev_nr_error is 1-based, so only the row whose i + 1 equals it shows the bus
                // status text. A value of 0 or above 8 leaves every status cell empty.
                if (SDDC_Modular.dev_nr_error == (i + 1))
                {
                    SDDC_DevicedataGridView.Rows[i].Cells[4].Value = SDDC_Text;
                }
                else
                {
                    SDDC_DevicedataGridView.Rows[i].Cells[4].Value = "";
                }

                #endregion

            }

            #endregion

        }

        /// <summary>
        /// Fills the provider box and four peer rows of the SMMC grid from SMMC_DIAG.tPeer. Column
        /// 0 is not written here, and tPeer must hold at least four entries.
        /// </summary>
        public void ShowSMMCInfo()
        {
            if (SMMC_DIAG == null) return;

            #region Provider

            SMMC_ProvidertextBox.Text = SMMC_DIAG.ProviderID.ToString();

            #endregion

            #region Statustext

            #region Konvertierung + Translate f#r Status

            for (int i = 0; i < 4; i++)
            {
                //Status
                string statustext =  "";
                // Status codes are compared with the SafetyMasterMC.SMMC_STATUS values cast to
                // int. An unlisted code is shown as its number.
                switch (SMMC_DIAG.tPeer[i].bStatus)
                {
                    case (int)SafetyMasterMC.SMMC_STATUS.OFF:
                        statustext = FastTranslate.Translate("Off", CLanguageID);
                        break;
                    case (int)SafetyMasterMC.SMMC_STATUS.WAITTELEGRAM:
                        statustext = FastTranslate.Translate("Wait For Telegram", CLanguageID);
                        break;
                    case (int)SafetyMasterMC.SMMC_STATUS.UID:
                        statustext = FastTranslate.Translate("Receive UID", CLanguageID);
                        break;
                    case (int)SafetyMasterMC.SMMC_STATUS.PREPROCESS:
                        statustext = FastTranslate.Translate("Pre Process", CLanguageID);
                        break;
                    case (int)SafetyMasterMC.SMMC_STATUS.PROCESS:
                        statustext = FastTranslate.Translate("Process", CLanguageID);
                        break;
                    default:
                        //unknown
                        statustext = SMMC_DIAG.tPeer[i].bStatus.ToString();
                        break;
                }
                SMMC_DevicedataGridView.Rows[i].Cells[1].Value = statustext;
            }

            #endregion

            #endregion

            #region andere Werte

            // A second pass over the same four peers copies the delay, maximum delay, error, first
            // error and error count into columns 2 to 6.
            for (int i = 0; i < 4; i++)
            {
                //Zyklusverz#gerung
                SMMC_DevicedataGridView.Rows[i].Cells[2].Value = SMMC_DIAG.tPeer[i].bDelay.ToString();
                //maximale Zyklusverz#gerung
                SMMC_DevicedataGridView.Rows[i].Cells[3].Value = SMMC_DIAG.tPeer[i].bDelayMax.ToString();
                //Fehlercode
                SMMC_DevicedataGridView.Rows[i].Cells[4].Value = SMMC_DIAG.tPeer[i].bError.ToString();
                //erster Fehler NR.
                SMMC_DevicedataGridView.Rows[i].Cells[5].Value = SMMC_DIAG.tPeer[i].bErrorFirst.ToString();
                //Anzahl
                SMMC_DevicedataGridView.Rows[i].Cells[6].Value = SMMC_DIAG.tPeer[i].bErrorCount.ToString();
            }

            #endregion
        }

        /// <summary>
        /// Enables both blink buttons. Statustimer_Tick calls it only while a connection exists.
        /// </summary>
        public void ShowBlinkDevice()
        {
            BlinkDeviceOnbutton.Enabled = true;
            BlinkDeviceOffbutton.Enabled = true;
        }

        /// <summary>
        /// Writes five rows into FirmwareInfodataGridView: the serial number and two pairs of CRC
        /// values, one stored in Fram and one calculated.
        /// </summary>
        public void ShowFirmwareInfo_Modular(ConnectionClassLibrary.ConnectionConfig.FirmwareInfo_Modular_Typ FI)
        {
            if (FI == null) return;

            FirmwareInfodataGridView.Rows[0].Cells[1].Value = FI.Seriennummer.ToString();
            FirmwareInfodataGridView.Rows[1].Cells[1].Value = FI.crcA_Fram.ToString();
            FirmwareInfodataGridView.Rows[2].Cells[1].Value = FI.crcA_calculated.ToString();
            FirmwareInfodataGridView.Rows[3].Cells[1].Value = FI.crcB_Fram.ToString();
            FirmwareInfodataGridView.Rows[4].Cells[1].Value = FI.crcB_calculated.ToString();
        }

        /// <summary>
        /// Uses the same grid as ShowFirmwareInfo_Modular but a different row layout. It writes
        /// rows 0 to 3, and row 3 holds the validation code instead of a calculated CRC.
        /// </summary>
        public void ShowFirmwareInfo_SCP(ConnectionClassLibrary.ConnectionConfig.FirmwareInfo_SCP_Typ FI)
        {
            if (FI == null) return;

            FirmwareInfodataGridView.Rows[0].Cells[1].Value = FI.Seriennummer.ToString();
            FirmwareInfodataGridView.Rows[1].Cells[1].Value = FI.crcA_Fram.ToString();
            FirmwareInfodataGridView.Rows[2].Cells[1].Value = FI.crcB_Fram.ToString();
            FirmwareInfodataGridView.Rows[3].Cells[1].Value = FI.validierungscode.ToString();
        }

        /// <summary>
        /// Sets column 1 of every row to "-". The number of rows is taken from the grid itself.
        /// </summary>
        public void HidePMTInfo()
        {
            foreach (System.Windows.Forms.DataGridViewRow row in PMTInfodataGridView.Rows)
            {
                row.Cells[1].Value = "-";
            }
        }

        /// <summary>
        /// One of two overloads with the same three-row layout. Statustimer_Tick selects this one
        /// by passing the compact data field.
        /// </summary>
        public void ShowPMTInfo(ConnectionClassLibrary.ConnectionConfig.PMT_CRC_Compact PI)
        {
            if (PI == null) return;

            PMTInfodataGridView.Rows[0].Cells[1].Value = PI.CRC_LDV.ToString();
            PMTInfodataGridView.Rows[1].Cells[1].Value = PI.CRC_PDV.ToString();
            PMTInfodataGridView.Rows[2].Cells[1].Value = PI.CRC_PEV.ToString();
        }

        /// <summary>
        /// Counterpart for the modular data type. It writes the same three rows as the compact
        /// overload.
        /// </summary>
        public void ShowPMTInfo(ConnectionClassLibrary.ConnectionConfig.PMT_CRC_Modular PI)
        {
            if (PI == null) return;

            PMTInfodataGridView.Rows[0].Cells[1].Value = PI.CRC_LDV.ToString();
            PMTInfodataGridView.Rows[1].Cells[1].Value = PI.CRC_PDV.ToString();
            PMTInfodataGridView.Rows[2].Cells[1].Value = PI.CRC_PEV.ToString();
        }

        public void HideEncoderSpeed()
        {
            foreach (System.Windows.Forms.DataGridViewRow row in EncPositiondataGridView.Rows)
            {
                row.Cells[1].Value = "-";
            }            
        }

        /// <summary>
        /// Shows the live positions in column 1 and the stored reference positions s_positionOrgA
        /// and s_positionOrgB in column 2. When a reference is set, column 3 also shows the live
        /// position minus it.
        /// </summary>
        public void ShowEncoderSpeed(ConnectionClassLibrary.ConnectionConfig.Scope_SpeedEncoder_Typ SpeedEncoder)
        {
            if (SpeedEncoder == null) return;

            EncPositiondataGridView.Rows[0].Cells[1].Value = SpeedEncoder.positionOrgA.ToString();
            EncPositiondataGridView.Rows[1].Cells[1].Value = SpeedEncoder.positionOrgB.ToString();
            EncPositiondataGridView.Rows[0].Cells[2].Value = s_positionOrgA;
            EncPositiondataGridView.Rows[1].Cells[2].Value = s_positionOrgB;
            // A reference of 0 counts as "not set", so the difference cell is left untouched.
            // Example: position 1500 with reference 1000 shows 500.
            if (s_positionOrgA != 0)
            {
                EncPositiondataGridView.Rows[0].Cells[3].Value = SpeedEncoder.positionOrgA - s_positionOrgA;
            }
            if (s_positionOrgB != 0)
            {
                EncPositiondataGridView.Rows[1].Cells[3].Value = SpeedEncoder.positionOrgB - s_positionOrgB;
            }        
        }
        
        public void HideEncoderInterface()
        {
            foreach (System.Windows.Forms.DataGridViewRow row in EncInterfacedataGridView.Rows)
            {
                row.Cells[1].Value = "-";
            }
        }

        /// <summary>
        /// Needs both the SysA and SysB parts. Without either, nothing is written.
        /// </summary>
        public void ShowEncoderInterface(ConnectionClassLibrary.ConnectionConfig.PicEncoderPass1s_Typ PicEncoder)
        {
            if (PicEncoder == null) return;
            if (PicEncoder.PicEncoderPass1SysA == null) return;
            if (PicEncoder.PicEncoderPass1SysB == null) return;

            // Rows alternate between SysA and SysB for the paired values. Rows 4 to 6 hold values
            // read from SysA alone.
            EncInterfacedataGridView.Rows[0].Cells[1].Value = PicEncoder.PicEncoderPass1SysA.U_Diff_Treiber1.ToString();
            EncInterfacedataGridView.Rows[1].Cells[1].Value = PicEncoder.PicEncoderPass1SysB.U_Diff_Treiber1.ToString();
            EncInterfacedataGridView.Rows[2].Cells[1].Value = PicEncoder.PicEncoderPass1SysA.U_Diff_Treiber2.ToString();
            EncInterfacedataGridView.Rows[3].Cells[1].Value = PicEncoder.PicEncoderPass1SysB.U_Diff_Treiber2.ToString();
            EncInterfacedataGridView.Rows[4].Cells[1].Value = PicEncoder.PicEncoderPass1SysA.resFreqence.ToString();
            EncInterfacedataGridView.Rows[5].Cells[1].Value = PicEncoder.PicEncoderPass1SysA.Zeigerlaenge.ToString();
            // FormFactor is divided by 100 before display. Example: 250 is shown as 2.5 for a
            // floating type and as 2 for an integer type.
            EncInterfacedataGridView.Rows[6].Cells[1].Value = (PicEncoder.PicEncoderPass1SysA.FormFactor / 100).ToString();
            EncInterfacedataGridView.Rows[7].Cells[1].Value = PicEncoder.PicEncoderPass1SysA.AnalogPass1.ToString();     
            EncInterfacedataGridView.Rows[8].Cells[1].Value = PicEncoder.PicEncoderPass1SysB.AnalogPass1.ToString();
            EncInterfacedataGridView.Rows[9].Cells[1].Value = PicEncoder.PicEncoderPass1SysA.AnalogPass2.ToString();
            EncInterfacedataGridView.Rows[10].Cells[1].Value = PicEncoder.PicEncoderPass1SysB.AnalogPass2.ToString();
            EncInterfacedataGridView.Rows[11].Cells[1].Value = PicEncoder.PicEncoderPass1SysA.AnalogFilter1.ToString();
            EncInterfacedataGridView.Rows[12].Cells[1].Value = PicEncoder.PicEncoderPass1SysB.AnalogFilter1.ToString();
            EncInterfacedataGridView.Rows[13].Cells[1].Value = PicEncoder.PicEncoderPass1SysA.AnalogFilter2.ToString();
            EncInterfacedataGridView.Rows[14].Cells[1].Value = PicEncoder.PicEncoderPass1SysB.AnalogFilter2.ToString();
            EncInterfacedataGridView.Rows[15].Cells[1].Value = PicEncoder.PicEncoderPass1SysA.AnalogAddierer.ToString();
            EncInterfacedataGridView.Rows[16].Cells[1].Value = PicEncoder.PicEncoderPass1SysB.AnalogAddierer.ToString();

        }

        /// <summary>
        /// Resets the three value columns of every alarm-muting row to "-".
        /// </summary>
        public void HideAlarmMuting()
        {
            foreach (System.Windows.Forms.DataGridViewRow row in AlarmMutingdataGridView.Rows)
            {
                row.Cells[1].Value = "-";
                row.Cells[2].Value = "-";
                row.Cells[3].Value = "-";
            }
        }

        /// <summary>
        /// Splits each reset counter byte. Bit 4 (0x10) is shown as True or False in column 2, and
        /// the low four bits as a number from 0 to 15 in column 3. Example: 0x13 shows True and 3.
        /// </summary>
        public void ShowAlarmMuting(ConnectionClassLibrary.ConnectionConfig.GAMDiagnosis_Typ GAMData)
        {
            if (GAMData == null) return;

            AlarmMutingdataGridView.Rows[0].Cells[1].Value = ((GAMData.GAM1_ResetCounter & 0x10) != 0).ToString();
            AlarmMutingdataGridView.Rows[1].Cells[1].Value = ((GAMData.GAM2_ResetCounter & 0x10) != 0).ToString();
            AlarmMutingdataGridView.Rows[0].Cells[2].Value = (GAMData.GAM1_ResetCounter & 0x0F).ToString();
            AlarmMutingdataGridView.Rows[1].Cells[2].Value = (GAMData.GAM2_ResetCounter & 0x0F).ToString();
            AlarmMutingdataGridView.Rows[0].Cells[3].Value = GAMData.GAM1_Alarm.ToString();
            AlarmMutingdataGridView.Rows[1].Cells[3].Value = GAMData.GAM2_Alarm.ToString();
        }


        /// <summary>
        /// Shows on the UI thread what the refresh thread has read for the open tab. The tables are
        /// first rebuilt when a device of another type is connected; without a connection, or
        /// while a read failed, the tab shows "-".
        /// </summary>
        private void Statustimer_Tick(object sender, EventArgs e)
        {
            // The null check comes first, and every device test below is combined with online.
            // Because && short-circuits, IsDevice is never reached while ConnectClass is null.
            bool online = (ConnectClass != null) &&
                (ConnectClass.Connection_State != AlneZo.DynEnums.ValueOf("Connect_State.Disconnected", DeviceId));
            // The tables are rebuilt only when the attached type differs from InitCase, the type
            // they were last built for. InitCase is then updated even if no branch matched, so the
            // check does not repeat on every tick.
            if (online && (InitCase != ConnectClass.ConnectedDeviceType))
            {
                // Compact and DCS share one table layout, as do SCP and Modular200.
                if (IsDevice("Compact") || IsDevice("DCS")) init_Compact_Text();
                else if (IsDevice("Modular")) init_Modular_Text();
                else if (IsDevice("SCP") || IsDevice("Modular200")) init_SCP_Text();
                else if (IsDevice("EncoderBox")) init_EncoderBox_Text();
                InitCase = ConnectClass.ConnectedDeviceType;
            }
            bool compact = online && IsDevice("Compact");
            bool modular = online && IsDevice("Modular");
            bool scp = online && (IsDevice("SCP") || IsDevice("Modular200"));

            // Local helper that calls show when a connection exists and the data object is not
            // null, and otherwise calls hide. Its generic parameter lets each Show method take its
            // own data type.
            void Show<T>(T data, Action<T> show, Action hide) where T : class
            {
                if (online && data != null) show(data); else hide();
            }

            switch (DisplayMode)
            {
                case DisplayModes.ProcessImage:
                    // On compact devices the extended process image is used whenever ExtendedPI is
                    // set, and otherwise the normal one. A modular device gets the hidden view on
                    // this tab.
                    if (compact && ExtendedPI) Show(PI_Compact_EX, ShowProcessImage_Compact, HideProcessImage);
                    else if (compact) Show(PI_Compact, ShowProcessImage_Compact, HideProcessImage);
                    else if (scp) Show(PI_SCP, ShowProcessImage_SCP, HideProcessImage);
                    else HideProcessImage();
                    break;
                case DisplayModes.FunctionBlock:
                    if (compact && ExtendedPI) Show(PI_Compact_EX, ShowFunctionBlock_Compact, HideFunctionBlock);
                    else if (compact) Show(PI_Compact, ShowFunctionBlock_Compact, HideFunctionBlock);
                    else if (modular) Show(PI_Modular, ShowFunctionBlock_Modular, HideFunctionBlock);
                    else if (scp) Show(PI_SCP, ShowFunctionBlock_Modular200, HideFunctionBlock);
                    else HideFunctionBlock();
                    break;
                case DisplayModes.SystemInfo:
                    // Modular200 takes the modular system info here, while on the process image
                    // and function block tabs it follows the SCP branch.
                    if (compact) Show(SI_Compact, ShowSystemInfo_Compact, HideSystemInfo);
                    else if (online && IsDevice("DCS")) Show(SI_DCS, ShowSystemInfo_DCS, HideSystemInfo);
                    else if (modular || (online && IsDevice("Modular200"))) Show(SI_Modular, ShowSystemInfo_Modular, HideSystemInfo);
                    else if (online && IsDevice("SCP")) Show(SI_SCP, ShowSystemInfo_SCP, HideSystemInfo);
                    else if (online && IsDevice("EncoderBox")) Show(SI_EncoderBox, ShowSystemInfo_EncoderBox, HideSystemInfo);
                    else HideSystemInfo();
                    break;
                case DisplayModes.PMTInfo:
                    // Each branch passes a differently typed field, which selects the matching
                    // ShowPMTInfo overload.
                    if (compact) Show(PMT_CRC_Compact, ShowPMTInfo, HidePMTInfo);
                    else if (modular) Show(PMT_CRC_Modular, ShowPMTInfo, HidePMTInfo);
                    else HidePMTInfo();
                    break;
                case DisplayModes.EncoderPosition:
                    // This tab and the next two do not check the device type, only the connection
                    // and whether their data exists.
                    Show(SpeedEncoder, ShowEncoderSpeed, HideEncoderSpeed);
                    break;
                case DisplayModes.EncoderInterface:
                    Show(PicEncoder, ShowEncoderInterface, HideEncoderInterface);
                    break;
                case DisplayModes.AlarmMuting:
                    Show(GAMData, ShowAlarmMuting, HideAlarmMuting);
                    break;
                case DisplayModes.PrfSmfCRC:
                    // This tab has no data object to check. Only the connection decides between
                    // show and hide.
                    if (online) ShowPrfSmfCRCInfo(); else HidePrfSmfCRCInfo();
                    break;
                case DisplayModes.FirmwareInfo:
                    // EncoderBox devices share the modular firmware view and its data field.
                    if (modular || (online && IsDevice("EncoderBox"))) Show(FirmwareInfo, ShowFirmwareInfo_Modular, HideFirmwareInfo);
                    else if (scp) Show(FirmwareInfo_SCP, ShowFirmwareInfo_SCP, HideFirmwareInfo);
                    else HideFirmwareInfo();
                    break;
                case DisplayModes.LogBook:
                    // The lambda ignores its argument because ShowLogBookInfo reads LogBook
                    // itself. Show is used here only for its null and online check.
                    Show(LogBook, x => ShowLogBookInfo(), HideLogBook);
                    break;
                case DisplayModes.FBus:
                    Show(FBus, x => ShowFBusInfo(), HideFBus);
                    break;
                case DisplayModes.SDDC:
                    Show(SDDC_Modular, x => ShowSDDCInfo(), HideSDDCInfo);
                    break;
                case DisplayModes.SMMC:
                    Show(SMMC_DIAG, x => ShowSMMCInfo(), HideSMMCInfo);
                    break;
                case DisplayModes.BlinkDevice:
                    if (online) ShowBlinkDevice(); else HideBlinkDevice();
                    break;
                case DisplayModes.FSoE_EncoderBox:
                    Show(FSoE_EncoderBox, ShowFSoE_EncoderBoxInfo, HideFSoE_EncoderBox);
                    break;
                case DisplayModes.Diag_EncoderBox:
                    Show(Diag_EncoderBox, ShowDiag_EncoderBoxInfo, HideDiag_EncoderBox);
                    break;
                case DisplayModes.Analog_EncoderBox:
                    Show(Analog_EncoderBox, ShowAnalog_EncoderBoxInfo, HideAnalog_EncoderBox);
                    break;
                case DisplayModes.PerformanceTrace:
                    Show(PerformanceTrace_EncoderBox, ShowPerformanceTrace, HidePerformanceTrace);
                    break;
                case DisplayModes.FC_SCU:
                    Show(FC_SCU, ShowFC_SCU, HideFC_SCU);
                    break;
            }
        }

        /// <summary>
        /// Compares the attached type with the value DynEnums gives for "Connected_Device_Type."
        /// plus the short name under the current DeviceId. Example: "SCP" looks up
        /// "Connected_Device_Type.SCP". ConnectClass must not be null.
        /// </summary>
        private bool IsDevice(string deviceType)
        {
            return ConnectClass.ConnectedDeviceType == AlneZo.DynEnums.ValueOf("Connected_Device_Type." + deviceType, DeviceId);
        }


        /// <summary>
        /// Read off Diag- or AWL-Data, only one time
        /// </summary>
        private void Get_AWL_Data(DisplayModes DM)
        {
            // Loading happens only for SCP and Modular200 devices. For any other type the method
            // returns without changing DisplayMode.
            if((ConnectClass.ConnectedDeviceType == AlneZo.DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId)) ||
               (ConnectClass.ConnectedDeviceType == AlneZo.DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId)))
            {
                // When both parts are loaded, the method returns before DisplayMode is touched.
                if((ConnectClass.AWL_SCP != null) && (ConnectClass.AWL_Trans_SCP != null)) return;                                 //is already loaded, nothing to do   

                // DisplayModes.Wait has no case in Statustimer_Tick, so ticks during the load
                // change no tab. The final assignment restores the mode passed in.
                DisplayMode = DisplayModes.Wait;

                if (ConnectClass.AWL_SCP == null)  //Is AWL already loaded?        
                {
                    // The second argument selects which of the two data sets Diag_AWL_SCP reads. A
                    // failed read sets the field back to null, so a later call tries to load it
                    // again.
                    if (!ConnectClass.Diag_AWL_SCP(ref ConnectClass.AWL_SCP, true))  //No, load AWL
                    {
                        ConnectClass.AWL_SCP = null;
                    }
                }

                if (ConnectClass.AWL_Trans_SCP == null)  //Is AWL_Trans already loaded?        
                {
                    if (!ConnectClass.Diag_AWL_SCP(ref ConnectClass.AWL_Trans_SCP, false))  //No, load AWL_Trans
                    {
                        ConnectClass.AWL_Trans_SCP = null;
                    }
                }


                // Restores the display mode passed in, whether or not both loads succeeded.
                DisplayMode = DM;
            }
           

        }




        #region TabHandling

        /// <summary>
        /// Setting DisplayMode is enough here, because the next timer tick selects this tab's Show
        /// or Hide method.
        /// </summary>
        private void ProcessImgtabPage_Enter(object sender, EventArgs e)
        {
            DisplayMode = DisplayModes.ProcessImage;
        }

        private void SystemInfotabPage_Enter(object sender, EventArgs e)
        {
            DisplayMode = DisplayModes.SystemInfo;
        }

        /// <summary>
        /// Rebuilds the device selector with one entry per item in Devices, numbered from 0. Items
        /// are cleared first, so re-entering the tab does not duplicate them.
        /// </summary>
        private void EncoderPositiontabPage_Enter(object sender, EventArgs e)
        {
            //fill ComboBox
            EncoderPosition_DevicecomboBox.Items.Clear();
            for (int i = 0; i < Devices.Count; i++)
            {
                EncoderPosition_DevicecomboBox.Items.Add(FastTranslate.Translate("Device", CLanguageID) + " " + i.ToString());
            }
            if (EncoderPosition_DevicecomboBox.Items.Count > 0)
            {
                // CurrentDevice is preselected when it is within range, and otherwise the first
                // entry. With no devices, the selection stays unset.
                if (CurrentDevice < EncoderPosition_DevicecomboBox.Items.Count)
                {
                    EncoderPosition_DevicecomboBox.SelectedIndex = (int)CurrentDevice;
                    
                }
                else
                {
                    EncoderPosition_DevicecomboBox.SelectedIndex = 0;
                }
            }

            // The mode is set last, after the selector is filled, so the next tick draws the
            // encoder position tab.
            DisplayMode = DisplayModes.EncoderPosition;
        }

        private void EncoderInterfacetabPage_Enter(object sender, EventArgs e)
        {

            // Same selector fill as the encoder position tab, but for the encoder interface
            // selector.
            EncoderInterface_DevicecomboBox.Items.Clear();
            for (int i = 0; i < Devices.Count; i++)
            {
                EncoderInterface_DevicecomboBox.Items.Add(FastTranslate.Translate("Device", CLanguageID) + " " + i.ToString());
            }
            if (EncoderInterface_DevicecomboBox.Items.Count > 0)
            {
                if (CurrentDevice < EncoderInterface_DevicecomboBox.Items.Count)
                {
                    EncoderInterface_DevicecomboBox.SelectedIndex = (int)CurrentDevice;
                }
                else
                {
                    EncoderInterface_DevicecomboBox.SelectedIndex = 0;
                }
            }

            DisplayMode = DisplayModes.EncoderInterface;
        }

        private void PMTtabPage_Enter(object sender, EventArgs e)
        {
            DisplayMode = DisplayModes.PMTInfo;
        }

        private void FunctionBlocktabPage_Enter(object sender, EventArgs e)
        {
            DisplayMode = DisplayModes.FunctionBlock;
        }

        private void AlarmMutingtabPage_Enter(object sender, EventArgs e)
        {
            DisplayMode = DisplayModes.AlarmMuting;
        }

        private void PrfSmfCRCtabPage_Enter(object sender, EventArgs e)
        {
            DisplayMode = DisplayModes.PrfSmfCRC;
        }

        private void FirmwareInfotabPage_Enter(object sender, EventArgs e)
        {

           // Same selector fill as the encoder tabs, but for the firmware info selector.
           FirmwareInfo_DevicecomboBox.Items.Clear();
            for (int i = 0; i < Devices.Count; i++)
            {
                FirmwareInfo_DevicecomboBox.Items.Add(FastTranslate.Translate("Device", CLanguageID) + " " + i.ToString());
            }
            if (FirmwareInfo_DevicecomboBox.Items.Count > 0)
            {
                if (CurrentDevice < FirmwareInfo_DevicecomboBox.Items.Count)
                {
                    FirmwareInfo_DevicecomboBox.SelectedIndex = (int)CurrentDevice;
                }
                else
                {
                    FirmwareInfo_DevicecomboBox.SelectedIndex = 0;
                }
            }

            DisplayMode = DisplayModes.FirmwareInfo;
        }



        #endregion TabHandling


        private void AxiscomboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The combo index is 0-based and CurrentAxis is 1-based. Example: index 0 gives axis
            // 1, and no selection (-1) gives 0.
            CurrentAxis = (byte)(AxiscomboBox.SelectedIndex + 1);
        }

        private void DiagnosisControl_Load(object sender, EventArgs e)
        {
            // DiagRefresh is started only once the control has loaded.
            DiagRefresh.Start();
        }

    }
}
