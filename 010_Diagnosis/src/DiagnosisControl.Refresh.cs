/*
 * Runs a polling loop that, on each pass, reads one kind of diagnostic data from the device behind
 * ConnectClass and stores it in a field of this control. The DisplayMode picks the kind of data,
 * and the device type reported by ConnectClass picks the read call and the target field. The loop
 * pauses instead of reading while ConnectClass is null or Hold is set, and it ends once
 * DiagRefresh reports AbortRequested or the control is disposed. The public Activate methods add
 * or remove tab pages of DiagtabControl. ShowSerialNumber only stores a flag.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using AlneZo;
using ConnectionClassLibrary;
using static ConnectionClassLibrary.ConnectionConfig;

namespace Diagnosis
{
    /// <summary>
    /// 'DiagnosisControl' wird die 'User Control' für das Diagnose-Fenster.
    /// Es besteht aus mehren Tabs:
    /// 
    /// - Process Image
    /// - System Information
    /// - PMT CRC
    /// - Encoder Position
    /// - Function Block
    /// 
    /// </summary>
    public partial class DiagnosisControl : UserControl, IDisposable
    {
        /// <summary>
        /// 'RefreshHandle' ist die Funktion die im eigentliche Tread ausgeführt wird.
        /// </summary>
        private void RefreshHandle()
        {
            // Start time of the current pass; it is taken again at the top of every iteration so
            // that Chronometer measures only one pass.
            DateTime ZeitMerker;
            // A do-while loop, so the body runs at least once before the exit condition is
            // checked.
            do
            {
                ZeitMerker = System.DateTime.Now;
                // Without a connection object, or while Hold is set, no device call is made; the
                // loop only waits 40 ms, so a held display keeps the last values read and
                // Chronometer is not updated.
                if (this.ConnectClass == null || Hold)
                {
                    ConnectionClassLibrary.ConnectClass.Wait(40); // 40ms
                } // if(...
                else
                {
                    // A single try around the whole switch means an exception in any read ends the
                    // rest of that pass; fields not yet written keep their previous values until
                    // the next pass.
                    try
                    {
                        // DIAG Mask 1 Prozessabbild
                        switch (this.DisplayMode)
                        {
                            // ProcessImage and FunctionBlock share the same reads, so switching
                            // between these two tabs needs no new data source.
                            case DisplayModes.ProcessImage:
                            case DisplayModes.FunctionBlock:
                                // Each branch compares against DynEnums.ValueOf(name, DeviceId),
                                // which is looked up again on every comparison of every pass; the
                                // checks run in order and the first match wins.
                                if (this.ConnectClass.SupposedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", this.DeviceId))
                                {
                                    // ExtendedPI chooses which of the two Compact structures is
                                    // filled; only the chosen one is refreshed, and the other
                                    // keeps whatever it last held.
                                    if (ExtendedPI)
                                    {
                                        // These reads fill the field through ref and return a
                                        // success flag; on failure the field is set to null so it
                                        // does not keep the data of an earlier pass.
                                        if (!this.ConnectClass.Diag_ProcessData_Compact_EX(ref this.PI_Compact_EX))
                                            this.PI_Compact_EX = null;
                                    }
                                    else
                                    {
                                        if (!this.ConnectClass.Diag_ProcessData_Compact(ref this.PI_Compact))
                                            this.PI_Compact = null;
                                    }
                                }
                                else if (this.ConnectClass.SupposedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", this.DeviceId))
                                {
                                    if (!this.ConnectClass.Diag_ProcessData_Modular(ref this.PI_Modular))
                                        this.PI_Modular = null;
                                }
                                else if (this.ConnectClass.SupposedDeviceType == DynEnums.ValueOf("Connected_Device_Type.DCS", this.DeviceId))
                                {
                                    if (!this.ConnectClass.Diag_ProcessData_DCS(ref this.PI_DCS))
                                        this.PI_DCS = null;
                                }
                                else if (this.ConnectClass.SupposedDeviceType == DynEnums.ValueOf("Connected_Device_Type.SCP", this.DeviceId))
                                {
                                    // For SCP, Get_AWL_Data is called with the current mode before
                                    // the process data read, so both run in every ProcessImage or
                                    // FunctionBlock pass.
                                    this.Get_AWL_Data(this.DisplayMode);
                                    if (!this.ConnectClass.Diag_ProcessData_SCP(ref this.PI_SCP))
                                        this.PI_SCP = null;
                                }
                                else if (this.ConnectClass.SupposedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular200", this.DeviceId))
                                {
                                    // Modular200 uses the same calls as SCP and fills the same
                                    // PI_SCP field, so the two device types share one process
                                    // image structure.
                                    this.Get_AWL_Data(this.DisplayMode);
                                    if (!this.ConnectClass.Diag_ProcessData_SCP(ref this.PI_SCP))
                                        this.PI_SCP = null;
                                }
                                else if (this.ConnectClass.SupposedDeviceType == DynEnums.ValueOf("Connected_Device_Type.EncoderBox", this.DeviceId))
                                {
                                    if (!this.ConnectClass.Diag_ProcessData_EncoderBox(ref this.PI_EncoderBox))
                                        this.PI_EncoderBox = null;
                                }
                                // A device type that matches no branch leaves every process image
                                // field as it was.
                                break;

                            // Systeminformation
                            case DisplayModes.SystemInfo:
                                // System info is taken from properties that give no success flag,
                                // so on a failed read the field keeps whatever value the property
                                // returned instead of being set to null.
                                if (this.ConnectClass.SupposedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", this.DeviceId))
                                {
                                    this.SI_Compact = this.ConnectClass.Diag_SystemInfo_Compact;
                                }
                                else if (this.ConnectClass.SupposedDeviceType == DynEnums.ValueOf("Connected_Device_Type.DCS", this.DeviceId))
                                {
                                    // Info was read once only 
                                }
                                else if (this.ConnectClass.SupposedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", this.DeviceId))
                                {
                                    this.SI_Modular = this.ConnectClass.Diag_SystemInfo_Modular;
                                }
                                else if (this.ConnectClass.SupposedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular200", this.DeviceId))
                                {
                                    // Modular200 fills SI_Modular, the same field as Modular,
                                    // while SCP has its own SI_SCP.
                                    this.SI_Modular = this.ConnectClass.Diag_SystemInfo_Modular;
                                }
                                else if (this.ConnectClass.SupposedDeviceType == DynEnums.ValueOf("Connected_Device_Type.SCP", this.DeviceId))
                                {
                                    this.SI_SCP = this.ConnectClass.Diag_SystemInfo_SCP;
                                }
                                else if (this.ConnectClass.SupposedDeviceType == DynEnums.ValueOf("Connected_Device_Type.EncoderBox", this.DeviceId))
                                {
                                    this.SI_EncoderBox = this.ConnectClass.Diag_SystemInfo_EncoderBox;
                                }
                                break;

                            // PMT
                            case DisplayModes.PMTInfo:
                                // From this case on, most branches test ConnectedDeviceType, while
                                // the cases above test SupposedDeviceType; LogBook and FBus below
                                // go back to SupposedDeviceType.
                                if (this.ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", this.DeviceId))
                                {
                                    // The CRC tables are downloaded again on every pass while this
                                    // tab is shown; only Compact and Modular are handled.
                                    this.PMT_CRC_Compact	= this.ConnectClass.Download_CRC_TABLE_Compact();
                                }
                                else if (this.ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", this.DeviceId))
                                {
                                    this.PMT_CRC_Modular = this.ConnectClass.Download_CRC_TABLE_Modular();
                                }
                                // For any other device type the PMT fields are left untouched.
                                break;

                            // Signal Trace Drehzahl/Position
                            case DisplayModes.EncoderPosition:
                                if (this.ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", this.DeviceId))
                                {
                                    // CurrentAxisIDValue is passed with each read; when the read
                                    // fails SpeedEncoder becomes null.
                                    if (!this.ConnectClass.Scope_SpeedEncoder(ref this.SpeedEncoder, this.CurrentAxisIDValue))
                                        this.SpeedEncoder = null;
                                }
                                else if (this.ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", this.DeviceId))
                                {
                                    if (!this.ConnectClass.Scope_SpeedEncoder(ref this.SpeedEncoder, this.CurrentAxisIDValue))
                                        this.SpeedEncoder = null;
                                }
                                else if ((this.ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular200", this.DeviceId)) ||
                                         (this.ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.SCP", this.DeviceId)))
                                {
                                    // The three branches make the same call, so in effect Compact,
                                    // Modular, Modular200 and SCP all share this read; other types
                                    // leave SpeedEncoder as it was.
                                    if (!this.ConnectClass.Scope_SpeedEncoder(ref this.SpeedEncoder, this.CurrentAxisIDValue))
                                        this.SpeedEncoder = null;
                                }
                                break;

                            // Signal Trace Encoder Pass1
                            case DisplayModes.EncoderInterface:
                                if (this.ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", this.DeviceId))
                                {
                                    // Only Compact reads encoder pass data here.
                                    if (!this.ConnectClass.Diag_PicEncoderPass1(ref this.PicEncoder))
                                        this.PicEncoder = null;
                                }
                                else if (this.ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", this.DeviceId))
                                {
                                    // For Modular the field is cleared, so no data left from a
                                    // Compact device stays visible.
                                    this.PicEncoder = null;
                                }
                                break;

                            // GAM 
                            case DisplayModes.AlarmMuting:
                                if (this.ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", this.DeviceId))
                                {
                                    // The alarm muting data follows the same pattern: Compact
                                    // reads it, and a failed read sets GAMData to null.
                                    if (!this.ConnectClass.Diag_AlarmMuting(ref this.GAMData))
                                        this.GAMData = null;
                                }
                                else if (this.ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", this.DeviceId))
                                {
                                    // Modular clears GAMData; other device types leave it
                                    // unchanged.
                                    this.GAMData = null;
                                }
                                break;

                            // SmfPrfCRC
                            case DisplayModes.PrfSmfCRC:
                                if (this.ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", this.DeviceId))
                                {
                                    // Both CRC values are written through out parameters in one
                                    // call.
                                    this.ConnectClass.Download_PRFSMF_CRC(out this.SmfCrc, out this.PrfCrc);
                                }
                                else if (this.ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", this.DeviceId))
                                {
                                    // For Modular both CRCs are set to zero instead of being read;
                                    // for other types they stay as they were.
                                    this.SmfCrc = 0;
                                    this.PrfCrc = 0;
                                }
                                break;

                            case DisplayModes.LogBook:
                                // The logbook is read only when SupposedDeviceType is SCP; on
                                // failure LogBook becomes null.
                                if (this.ConnectClass.SupposedDeviceType == DynEnums.ValueOf("Connected_Device_Type.SCP", this.DeviceId))
                                {
                                    if (!this.ConnectClass.Diag_LogBookData_SCP(ref this.LogBook))
                                        this.LogBook = null;
                                }
                                break;

                            case DisplayModes.FBus:
                                // FBus data is likewise read only for SCP, and a failed read sets
                                // FBus to null.
                                if (this.ConnectClass.SupposedDeviceType == DynEnums.ValueOf("Connected_Device_Type.SCP", this.DeviceId))
                                {
                                    if (!this.ConnectClass.Diag_FBusData_SCP(ref this.FBus))
                                        this.FBus = null;
                                }
                                break;

                            case DisplayModes.FirmwareInfo:
                                if (this.ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", this.DeviceId))
                                {
                                    // For Compact the firmware info is cleared rather than read.
                                    this.FirmwareInfo = null;
                                }
                                else if (this.ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.DCS", this.DeviceId))
                                {
                                    // Info was read once only
                                }
                                else if (this.ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", this.DeviceId) ||
                                         this.ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.EncoderBox", this.DeviceId) )
                                {
                                    // Modular and EncoderBox both read the Modular firmware
                                    // parameter property into FirmwareInfo.
                                    this.FirmwareInfo = this.ConnectClass.Diag_HiddenFirmwareParam_Modular;
                                }
                                else if ((this.ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.SCP", this.DeviceId)) ||
                                         (this.ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular200", this.DeviceId)))
                                {
                                    // SCP and Modular200 fill the separate FirmwareInfo_SCP field.
                                    this.FirmwareInfo_SCP = this.ConnectClass.Diag_HiddenFirmwareParam_SCP;
                                }
                                break;

                            case DisplayModes.SDDC:
                                if (this.ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", this.DeviceId))
                                {
                                    // SDDC data is read only for Modular; other types leave
                                    // SDDC_Modular unchanged.
                                    if (!this.ConnectClass.Diag_SDDCData_Modular(ref this.SDDC_Modular))
                                        this.SDDC_Modular = null;
                                }
                                break;

                            case DisplayModes.SMMC:
                                if ((this.ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", this.DeviceId)) ||
                                    (this.ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", this.DeviceId)))
                                {
                                    // Modular and Compact share one call and the single SMMC_DIAG
                                    // field.
                                    if (!this.ConnectClass.Diag_SMMCData(ref this.SMMC_DIAG))
                                        this.SMMC_DIAG = null;
                                }
                                break;

                            case DisplayModes.FSoE_EncoderBox:
                                // For this and the three following EncoderBox-style cases, any
                                // other device type sets the field to null, so after a device
                                // change none of them keeps the old device's data.
                                if (this.ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.EncoderBox", this.DeviceId))
                                {
                                    this.FSoE_EncoderBox = this.ConnectClass.Diag_FSoE_EncoderBox;
                                }
                                else
                                {
                                    this.FSoE_EncoderBox = null;
                                }
                                break;

                            case DisplayModes.Diag_EncoderBox:
                                if (this.ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.EncoderBox", this.DeviceId))
                                {
                                    // Diag_Diag_EncoderBox is read only when the connected type is
                                    // EncoderBox.
                                    this.Diag_EncoderBox = this.ConnectClass.Diag_Diag_EncoderBox;
                                }
                                else
                                {
                                    this.Diag_EncoderBox = null;
                                }
                                break;

                            case DisplayModes.Analog_EncoderBox:
                                if (this.ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.EncoderBox", this.DeviceId))
                                {
                                    // The analog values come from a property, so no success flag
                                    // is checked.
                                    this.Analog_EncoderBox = this.ConnectClass.Diag_Analog_EncoderBox;
                                }
                                else
                                {
                                    this.Analog_EncoderBox = null;
                                }
                                break;

                            case DisplayModes.PerformanceTrace:
                                if (this.ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.EncoderBox", this.DeviceId))
                                {
                                    // The performance trace is stored in
                                    // PerformanceTrace_EncoderBox and is null for any
                                    // non-EncoderBox device.
                                    this.PerformanceTrace_EncoderBox = this.ConnectClass.Diag_PerformanceTrace;
                                }
                                else
                                {
                                    this.PerformanceTrace_EncoderBox = null;
                                }
                                break;

                            case DisplayModes.FC_SCU:
                                if (this.ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.SCP", this.DeviceId))
                                {
                                    // FC_SCU is filled only for SCP and cleared for every other
                                    // type.
                                    this.FC_SCU = this.ConnectClass.Diag_FC_SCU;
                                }
                                else
                                {
                                    this.FC_SCU = null;
                                }
                                break;

                        } // switch
                    } // try
                    catch
                    {
                        // nix
                    }

                    // Chronometer holds the duration of this pass in whole milliseconds, swallowed
                    // exceptions included; for example, a pass that ends 25.7 ms after ZeitMerker
                    // gives 25.
                    this.Chronometer = (Int32)System.DateTime.Now.Subtract(ZeitMerker).TotalMilliseconds;
                    // Paranoia: CPU-Entlastung falls offline und nicht explizit freigegeben 

                    if (this.ConnectClass != null)
                    {
                        // ConnectClass is checked again for null because the field is read afresh
                        // here; an unknown device type or a disconnected state adds a 40 ms pause
                        // after the pass.
                        if ((this.ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Unknown", this.DeviceId)) ||
                            (this.ConnectClass.Connection_State == DynEnums.ValueOf("Connect_State.Disconnected", this.DeviceId)))
                        {
                            // Without this pause the loop would repeat its reads with no delay
                            // while the device is offline.
                            ConnectionClassLibrary.ConnectClass.Wait(40); // 40ms
                        }
                    } // if(...
                } // else if
            }
            while (this.DiagRefresh.ThreadState != System.Threading.ThreadState.AbortRequested && !this.IsDisposed);
        }

        /// <summary>
        /// Adds the function block page to the end of DiagtabControl's controls without first
        /// checking whether it is already there.
        /// </summary>
        public void ActivateFunctionBlock()
        {
            this.DiagtabControl.Controls.Add(this.FunctionBlocktabPage);
        }

        /// <summary>
        /// Only stores the flag in SerialNumberVisible; nothing else is changed here.
        /// </summary>
        public void ShowSerialNumber(
            Boolean flag
            )
        {
            this.SerialNumberVisible = flag;
        } // ShowSerialNumber(...

        /// <summary>
        /// The Contains checks make repeated calls harmless: calling with true twice leaves one PMT
        /// page, and calling with false when the page is absent does nothing.
        /// </summary>
        public void ActivatePMTInfo(bool flag)
        {
            if (flag)
            {
                // A page that is added again is appended at the end, so its position among the
                // tabs depends on the order of the calls.
                if (!this.DiagtabControl.TabPages.Contains(this.PMTInfotabPage))
                    this.DiagtabControl.TabPages.Add(this.PMTInfotabPage);
            }
            else
            {
                if (this.DiagtabControl.TabPages.Contains(this.PMTInfotabPage))
                    this.DiagtabControl.TabPages.Remove(this.PMTInfotabPage);
            }
        }

        public void ActivatePrfSmfInfo(
            bool flag
            )
        {
            if (this.DiagtabControl.TabPages.Contains(this.PRFSMFtabPage))
                this.DiagtabControl.TabPages.Remove(this.PRFSMFtabPage);
        }

        /// <summary>
        /// Shows or hides the firmware info page using the same guarded add and remove as the PMT
        /// page.
        /// </summary>
        public void ActivateFirmwareInfo(bool flag)
        {
            if (flag)
            {
                if (!this.DiagtabControl.TabPages.Contains(this.FirmwareInfotabPage))
                    this.DiagtabControl.TabPages.Add(this.FirmwareInfotabPage);
            }
            else
            {
                if (this.DiagtabControl.TabPages.Contains(this.FirmwareInfotabPage))
                    this.DiagtabControl.TabPages.Remove(this.FirmwareInfotabPage);
            }
        }

        /// <summary>
        /// FSoE EncoderBox page toggle; the page object is kept in its field while removed, so it
        /// can be added back later.
        /// </summary>
        public void ActivateFSoE_EncoderBox(bool flag)
        {
            if (flag)
            {
                if (!this.DiagtabControl.TabPages.Contains(this.FSoEEncoderBoxtabPage))
                    this.DiagtabControl.TabPages.Add(this.FSoEEncoderBoxtabPage);
            }
            else
            {
                if (this.DiagtabControl.TabPages.Contains(this.FSoEEncoderBoxtabPage))
                    this.DiagtabControl.TabPages.Remove(this.FSoEEncoderBoxtabPage);
            }
        }

        /// <summary>
        /// Toggles the EncoderBox diagnosis page with the same checks against duplicates and
        /// missing pages.
        /// </summary>
        public void ActivateDiag_EncoderBox(bool flag)
        {
            if (flag)
            {
                if (!this.DiagtabControl.TabPages.Contains(this.DiagEncoderBoxtabPage))
                    this.DiagtabControl.TabPages.Add(this.DiagEncoderBoxtabPage);
            }
            else
            {
                if (this.DiagtabControl.TabPages.Contains(this.DiagEncoderBoxtabPage))
                    this.DiagtabControl.TabPages.Remove(this.DiagEncoderBoxtabPage);
            }
        }

        /// <summary>
        /// Toggles the EncoderBox analog page; the refresh loop clears Analog_EncoderBox for other
        /// devices whether or not this page is shown.
        /// </summary>
        public void ActivateAnalog_EncoderBox(bool flag)
        {
            if (flag)
            {
                if (!this.DiagtabControl.TabPages.Contains(this.AnalogEncoderBoxtabPage))
                    this.DiagtabControl.TabPages.Add(this.AnalogEncoderBoxtabPage);
            }
            else
            {
                if (this.DiagtabControl.TabPages.Contains(this.AnalogEncoderBoxtabPage))
                    this.DiagtabControl.TabPages.Remove(this.AnalogEncoderBoxtabPage);
            }
        }

        /// <summary>
        /// Toggles the EncoderBox performance trace page in the same guarded way.
        /// </summary>
        public void ActivatePerformanceTrace_EncoderBox(bool flag)
        {
            if (flag)
            {
                if (!this.DiagtabControl.TabPages.Contains(this.PerformanceTraceEncoderBoxtabPage))
                    this.DiagtabControl.TabPages.Add(this.PerformanceTraceEncoderBoxtabPage);
            }
            else
            {
                if (this.DiagtabControl.TabPages.Contains(this.PerformanceTraceEncoderBoxtabPage))
                    this.DiagtabControl.TabPages.Remove(this.PerformanceTraceEncoderBoxtabPage);
            }
        }

        /// <summary>
        /// Toggles the FC_SCU page; its data is only filled when the connected device is SCP.
        /// </summary>
        public void ActivateFC_SCU(bool flag)
        {
            if (flag)
            {
                if (!this.DiagtabControl.TabPages.Contains(this.FC_SCUtabPage))
                    this.DiagtabControl.TabPages.Add(this.FC_SCUtabPage);
            }
            else
            {
                if (this.DiagtabControl.TabPages.Contains(this.FC_SCUtabPage))
                    this.DiagtabControl.TabPages.Remove(this.FC_SCUtabPage);
            }
        }

        /// <summary>
        /// Toggles the encoder interface page; the refresh loop reads its data only for Compact
        /// devices.
        /// </summary>
        public void ActivateEncoderInterfaceInfo(bool flag)
        {
            if (flag)
            {
                if (!this.DiagtabControl.TabPages.Contains(this.EncoderInterfacetabPage))
                    this.DiagtabControl.TabPages.Add(this.EncoderInterfacetabPage);
            }
            else
            {
                if (this.DiagtabControl.TabPages.Contains(this.EncoderInterfacetabPage))
                    this.DiagtabControl.TabPages.Remove(this.EncoderInterfacetabPage);
            }
        }

    } // public partial class DiagnosisControl : UserControl
} // namespace Diagnosis
