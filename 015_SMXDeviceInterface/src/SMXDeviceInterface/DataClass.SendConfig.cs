/*
 * Sends a loaded project's configuration to the connected device through ConnectClass, either as a
 * full PMT send (configuration, offset table and CRC table) or as a configuration-only send. Both
 * methods follow the same order: capture Device_State, call StartDevice, read GotoStop to enter
 * Stop mode, upload, then read GotoStop or GotoRun to return the device to the state it had
 * before. PMTSendConfig also builds the offset table beforehand through a ReportGenerator
 * configured from the report definition XML and the project's XML documents. Device kinds are
 * compared through DynEnums.ValueOf keyed by DeviceId, and progress text is shown through
 * Boarding. The warn flag decides whether dialogs appear, and is passed on to StartDevice.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Xml;
using System.IO;

using ConnectionClassLibrary;
using LibSMXReport;
using AlneZo;

using ConnectionConfig = ConnectionClassLibrary.ConnectionConfig;
using Command = ConnectionClassLibrary.ConnectionConfig.Command;
using PmtCrcCompact = ConnectionClassLibrary.ConnectionConfig.PMT_CRC_Compact;
using PmtCrcModular = ConnectionClassLibrary.ConnectionConfig.PMT_CRC_Modular;

namespace SMXDeviceInterface
{
    public partial class DataClass : IDisposable
    {
        /// <summary>
        /// Preshot save configuration in device
        /// </summary>
        /// <returns>return true if successful</returns>
        public bool PMTSendConfig(out string error_message, bool warn = true)
        {
            // A successful run leaves error_message as "". Each failure sets a translated message
            // and returns false, so with warn false the caller learns the reason only from
            // error_message.
            error_message = "";
            if (!MyParentClass.IsConfigLoaded)
            {
                error_message = FastTranslate.Translate("No Project loaded !",MyParentClass.languageID);
                if (warn) DiMessageHelper.ShowMessage(error_message, "",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            // Only Compact and Modular get a working CRC table here. For any other Device_Type
            // this step and the later type-specific steps are skipped.
            if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
            {
                if (MyParentClass.OriCRC_Table_Compact == null)
                {
                    error_message = FastTranslate.Translate("CRC not present !", MyParentClass.languageID);
                    if (warn) DiMessageHelper.ShowMessage(error_message, "",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
                // CRC_Table_Compact is refreshed from OriCRC_Table_Compact on every call, and it
                // is the table edited and sent at the end of the method.
                MyParentClass.CRC_Table_Compact = (PmtCrcCompact)MyParentClass.OriCRC_Table_Compact.Clone();
            }
            else if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
            {
                if (MyParentClass.OriCRC_Table_Modular == null)
                {
                    error_message = FastTranslate.Translate("CRC not present !", MyParentClass.languageID);
                    if (warn) DiMessageHelper.ShowMessage(error_message, "",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
                MyParentClass.CRC_Table_Modular = (PmtCrcModular)MyParentClass.OriCRC_Table_Modular.Clone();
            }
            // Any answer other than Yes returns false before the device is contacted. In that case
            // error_message is still empty.
            if (warn)
            {
                if (DiMessageHelper.ShowMessage(
                    FastTranslate.Translate("Do you want to Send Configurations to device ?", MyParentClass.languageID),
                    FastTranslate.Translate("Warning", MyParentClass.languageID),
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Warning) !=
                DialogResult.Yes)
                    return false;
            }
            // The state is read before StartDevice and GotoStop change it, so the closing block
            // can put the device back into Stop or Run as it was.
            int state = ConnectClass.Device_State;
            // When StartDevice fails, the method returns false without setting error_message here.
            if (!StartDevice(warn, true))
                return false;
            Boarding = FastTranslate.Translate("Checking Firmware Version ...", MyParentClass.languageID);
            int result = 0;
            // IsSupportVersion returning 2 means the firmware is too old for PMT, and 0 means the
            // device information could not be read. For a type that is neither Compact nor
            // Modular, result stays 0 and the send stops with the "cannot be retrived" message.
            if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
            {
                result = IsSupportVersion(Config.MinPMTSupportVersion_Compact);
            }
            else if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
            {
                result = IsSupportVersion(Config.MinPMTSupportVersion_Modular);
            }
            if (result == 2)
            {
                error_message = FastTranslate.Translate("This firmware version does not support PMT functions!",
                    MyParentClass.languageID);
                if (warn)
                    DiMessageHelper.ShowMessage(error_message, "",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Boarding = "";
                return false;
            }
            else if (result == 0)
            {
                error_message = FastTranslate.Translate("Device information cannot be retrived!",
                    MyParentClass.languageID);
                if (warn)
                    DiMessageHelper.ShowMessage(error_message, "",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Boarding = "";
                return false;
            }

            Boarding = FastTranslate.Translate("Preparing Device ...", MyParentClass.languageID);
            ConnectClass.Wait(500);

            // The ReportGenerator is configured as a field before Get_Offset_Table is called, and
            // it is set back to null only once a table has been produced.
            this.ReportGen = new LibSMXReport.ReportGenerator();
            XmlDocument FileConfig = new XmlDocument();
            // Checking for the file first gives a translated warning, instead of letting
            // XmlDocument.Load fail on a missing path.
            if (!File.Exists(GetReportPath()))
            {
                error_message = FastTranslate.Translate("Cannot read Report Definition file!", MyParentClass.languageID);
                if (warn) DiMessageHelper.ShowMessage(error_message, "",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            FileConfig.Load(GetReportPath());
            // VendorID is padded to two digits. For example, VendorID 7 gives "OEM07".
            this.ReportGen.SetCfgType(string.Format("OEM{0:00}", MyParentClass.VendorID));
            // Modular projects read the "FilesM" element and all others read "Files". Its xlsm and
            // xmlpmt children give the template and XML names, relative to GetReportDirPath.
            string file_name = "Files";
            if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId)) file_name += "M";
            this.ReportGen.SetTemplate(GetReportDirPath() + FileConfig["ReportDef"][file_name]["xlsm"].InnerText);
            this.ReportGen.SetXML(GetReportDirPath() + FileConfig["ReportDef"][file_name]["xmlpmt"].InnerText);
            FileConfig = null;
            // Each XML document is saved into its own MemoryStream. The PMT description document
            // goes to SetParamDesc (with 1000) and peXml goes to LoadParamExport, so their bytes
            // never share a stream.
            Stream oStream = new MemoryStream();
            MyParentClass.SMXDeviceInterface_pmt_xml_org.Save(oStream);
            this.ReportGen.SetParamDesc(StreamToByteArray(oStream), 1000);
            oStream = new MemoryStream();
            MyParentClass.peXml.Save(oStream);
            // The NormilizedOffsetTable setting (true for Compact, false for Modular) is added
            // before LoadParamExport reads the export data.
            if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
            {
                this.ReportGen.AddSetting("NormilizedOffsetTable", true);
            }
            else if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
            {
                this.ReportGen.AddSetting("NormilizedOffsetTable", false);
            }
            this.ReportGen.LoadParamExport(StreamToByteArray(oStream));
            int panel_count;
            // panel_count is used later to choose the CRC table's Send_Mode. A null table stops
            // the send before the device is switched to Stop.
            ConnectionConfig.PMT_OFFSET_TYPE Offset_Table = Get_Offset_Table(out panel_count,false);
            if (Offset_Table == null)
            {
                error_message = FastTranslate.Translate("Cannot generate offset table !", MyParentClass.languageID);
                if (warn) DiMessageHelper.ShowMessage(error_message, "",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            this.ReportGen = null;

            // Reading GotoStop is the request for Stop mode. Nothing is uploaded unless it reports
            // true.
            if (!ConnectClass.GotoStop)
            {
                error_message = FastTranslate.Translate("Cannot goto Stop mode !", MyParentClass.languageID);
                if (warn) DiMessageHelper.ShowMessage(error_message, "",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            ConnectClass.Wait(1000);

            // The configuration body is Device.Cfg without its first HeaderLen bytes. A Cfg of L
            // bytes yields L − HeaderLen bytes, copied from offset HeaderLen.
            byte[] sdata = new byte[Device.Cfg.Length - ConnectionConfig.HeaderLen]; // remove 500 CRC
            Buffer.BlockCopy(Device.Cfg, ConnectionConfig.HeaderLen, sdata, 0, sdata.Length);
            // For Compact, SetCRC_Compact returns a structure that is turned back into bytes and
            // replaces sdata. For Modular, SetCRC_Modular updates sdata and ProgBuffer in place
            // through ref.
            if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
            {
                sdata = Device.StructureToByteArray(MyParentClass.SetCRC_Compact(sdata));
            }
            else if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
            {
                MyParentClass.SetCRC_Modular(ref sdata, ref MyParentClass.ProgBuffer);
            }

            // The project's device type must equal the type reported by the live connection before
            // anything is written.
            if (MyParentClass.Device_Type != ConnectClass.ConnectedDeviceType)
            {
                error_message = FastTranslate.Translate("Hardware is not compatible !", MyParentClass.languageID);
                if (warn) DiMessageHelper.ShowMessage(error_message, "",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            // result3 becomes Success only when every step of the type's upload chain succeeds,
            // and otherwise stays None.
            UploadState result3 = UploadState.None;
            Boarding = FastTranslate.Translate("Sending Configuration", MyParentClass.languageID);
            if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
            {
                if (ConnectClass.Upload(sdata, DynEnums.ValueOf("UploadCommand.Config", DeviceId)) == DynEnums.ValueOf("Upload_State.Success", DeviceId))
                    result3 = UploadState.Success;
            }
            else if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
            {
                // Modular devices take two writes. Sector 1 is selected and gets the
                // configuration, then sector 2 is selected and gets ProgBuffer, both with the
                // Config upload command. The nested ifs stop at the first failure.
                if (ConnectClass.SetFlashSector(DynEnums.ValueOf("Command_Code.DS_SETFLASHSECTOR1", DeviceId)))
                    if (ConnectClass.Upload(sdata, DynEnums.ValueOf("UploadCommand.Config", DeviceId)) == DynEnums.ValueOf("Upload_State.Success", DeviceId))
                        if (ConnectClass.SetFlashSector(DynEnums.ValueOf("Command_Code.DS_SETFLASHSECTOR2", DeviceId)))
                            if (ConnectClass.Upload(
                                MyParentClass.ProgBuffer, DynEnums.ValueOf("UploadCommand.Config", DeviceId)) ==
                                DynEnums.ValueOf("Upload_State.Success", DeviceId))
                                result3 = UploadState.Success;
            }
            if (result3 != UploadState.Success)
            {
                error_message = FastTranslate.Translate("cannot Send Configuration !", MyParentClass.languageID);
                if (warn) DiMessageHelper.ShowMessage(error_message, "",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Boarding = "";
                return false;
            }

            // The offset table is marshalled to unmanaged memory and copied back, so sdata holds
            // its native layout, exactly Marshal.SizeOf bytes long.
            Boarding = FastTranslate.Translate("Sending Offset Table", MyParentClass.languageID);
            sdata = new byte[Marshal.SizeOf(Offset_Table)];

            IntPtr iptr2 = Marshal.AllocHGlobal(Marshal.SizeOf(Offset_Table));
            Marshal.StructureToPtr(Offset_Table, iptr2, true);
            Marshal.Copy(iptr2, sdata, 0, Marshal.SizeOf(Offset_Table));
            Marshal.FreeHGlobal(iptr2);
            // Compact sends the offset table with its own Offset_Table upload command, while
            // Modular uses the sector-select-then-Config sequence below.
            if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
            {
                if (ConnectClass.Upload(sdata, DynEnums.ValueOf("UploadCommand.Offset_Table", DeviceId)) != DynEnums.ValueOf("Upload_State.Success", DeviceId))
                {
                    error_message = FastTranslate.Translate("cannot Send Offset Table !", MyParentClass.languageID);
                    if (warn) DiMessageHelper.ShowMessage(error_message, "",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    Boarding = "";
                    return false;
                }
            }
            else if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
            {
                // On a modular device, the offset table is uploaded with the Config command after
                // the DS_PMT_OFFSETS sector is selected. If selecting the sector fails, the upload
                // is skipped and the same error is reported.
                if(!ConnectClass.SetFlashSector(DynEnums.ValueOf("Command_Code.DS_PMT_OFFSETS", DeviceId)) ||
                    ConnectClass.Upload(sdata, DynEnums.ValueOf("UploadCommand.Config", DeviceId)) != DynEnums.ValueOf("Upload_State.Success", DeviceId))
                    {
                        error_message = FastTranslate.Translate("cannot Send Offset Table !", MyParentClass.languageID);
                        if (warn) DiMessageHelper.ShowMessage(error_message, "",
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        Boarding = "";
                        return false;
                    }
            }

            // With no panels, Send_Mode is 3. Otherwise Send_Mode is 2 and CRC_PDV is zeroed, so
            // its inverse becomes ~0 = 0xFFFF.
            if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
            {
                PmtCrcCompact CRC_Table = MyParentClass.CRC_Table_Compact;
                if (panel_count == 0)
                    CRC_Table.Send_Mode = 3;
                else
                {
                    CRC_Table.Send_Mode = 2;
                    CRC_Table.CRC_PDV = 0;
                    CRC_Table.INV_CRC_PDV = (UInt16)~CRC_Table.CRC_PDV;
                }
                // The CRC structure is marshalled to bytes the same way as the offset table and
                // sent with the CRC upload command.
                Boarding = FastTranslate.Translate("Sending CRC table", MyParentClass.languageID);
                sdata = new byte[Marshal.SizeOf(CRC_Table)];
                iptr2 = Marshal.AllocHGlobal(Marshal.SizeOf(CRC_Table));
                Marshal.StructureToPtr(CRC_Table, iptr2, true);
                Marshal.Copy(iptr2, sdata, 0, Marshal.SizeOf(CRC_Table));
                Marshal.FreeHGlobal(iptr2);
                if (ConnectClass.Upload(sdata, DynEnums.ValueOf("UploadCommand.CRC", DeviceId)) != DynEnums.ValueOf("Upload_State.Success", DeviceId))
                {
                    error_message = FastTranslate.Translate("cannot Send CRC table !", MyParentClass.languageID);
                    if (warn) DiMessageHelper.ShowMessage(error_message, "",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    Boarding = "";
                    return false;
                }                
            }
            else if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
            {
                PmtCrcModular CRC_Table = MyParentClass.CRC_Table_Modular;
                // The same Send_Mode rule applies as for Compact, but the Modular table has no
                // inverse field and instead carries an XOR checksum.
                if (panel_count == 0)
                    CRC_Table.Send_Mode = 3;
                else
                {
                    CRC_Table.Send_Mode = 2;
                    CRC_Table.CRC_PDV = 0;
                }
                // Checksum is zeroed before the XOR so that its old value does not feed into the
                // new one. The loop XORs the first res_check.Length / 4 words; for example, 20
                // words means words 0 to 4 are combined.
                CRC_Table.Checksum = 0;
                UInt32[] res_check = Device.StructureToUIntArray(CRC_Table);
                UInt32 Check = 0;
                for (int i = 0; i < (res_check.Length / 4); i++)
                {
                    Check ^= res_check[i];
                }
                CRC_Table.Checksum = Check;
                Boarding = FastTranslate.Translate("Sending CRC table", MyParentClass.languageID);
                sdata = new byte[Marshal.SizeOf(CRC_Table)];
                iptr2 = Marshal.AllocHGlobal(Marshal.SizeOf(CRC_Table));
                Marshal.StructureToPtr(CRC_Table, iptr2, true);
                Marshal.Copy(iptr2, sdata, 0, Marshal.SizeOf(CRC_Table));
                Marshal.FreeHGlobal(iptr2);

                // The Modular CRC table is sent as a single DL_PMT_CRC command rather than an
                // upload. Its bytes are copied to the start of the command's
                // StopModeSendPacket.Data, which must be at least the table's marshalled size.
                Command cmd =
                    new Command(
                        ConnectClass.ConnectedDeviceType,
                        DynEnums.ValueOf("Command_Code.DL_PMT_CRC", DeviceId),
                        0,
                        ConnectClass.CurrentSendMode,
                        DeviceId,
                        false);
                Buffer.BlockCopy(sdata, 0, cmd.StopModeSendPacket.Data, 0, Marshal.SizeOf(CRC_Table));
                if (ConnectClass.SendCommand(ref cmd) != DynEnums.ValueOf("Command_State.Success", DeviceId))
                {
                    error_message = FastTranslate.Translate("cannot Send CRC table !", MyParentClass.languageID);
                    if (warn) DiMessageHelper.ShowMessage(error_message, "",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    Boarding = "";
                    return false;
                }
            }
            // By this point every failed step has already returned, so result3 is Success. Over
            // TCP, the device serial number is then requested.
            if (ConnectClass.Connection_Media == DynEnums.ValueOf("Connect_Media.TCP", DeviceId) &&
                result3 == UploadState.Success)
                ConnectClass.Request_SendSerial(DeviceSerialNumber);
            // Returns the device to the state captured before the send by reading GotoStop or
            // GotoRun. The outcome of that read is not checked.
            if (state == DynEnums.ValueOf("Device_State.Stop", DeviceId))
            {
                if (ConnectClass.GotoStop)
                {
                }
            }
            else
            {
                if (ConnectClass.GotoRun)
                {
                }
            }

            Boarding = "";
            // The success dialog appears only in interactive mode. Callers with warn false see
            // only the true return value.
            if (warn)
                DiMessageHelper.ShowMessage(FastTranslate.Translate("Sending Successfull.", MyParentClass.languageID), "",
           MessageBoxButtons.OK, MessageBoxIcon.Information);
            return true;
        }
        
        /// <summary>
        /// Configuration save request
        /// </summary>
        /// <returns>upload result</returns>
        public DataClass.UploadState DeviceSendConfig(bool ShowSuccess = true, bool warn = true,bool isExport=false)
        {
            // Returns Error when no configuration is loaded or StartDevice fails, and
            // NotCompatible on a type mismatch. Otherwise it returns Success, or None when Stop
            // mode, the upload or the Cfg check fails.
            if (!MyParentClass.IsConfigLoaded)
            {
                if (warn) DiMessageHelper.ShowMessage(FastTranslate.Translate("No file loaded !", MyParentClass.languageID), "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return UploadState.Error;
            }
            // Captured before StartDevice so the device can be returned to Stop or Run afterwards.
            int state = ConnectClass.Device_State;
            if (!StartDevice(warn, true)) return UploadState.Error;
            UploadState result3 = UploadState.None;

            // Everything, including restoring the state, happens only when entering Stop mode
            // succeeds. Otherwise result3 stays None and only the closing messages run.
            if (ConnectClass.GotoStop)
            {
                ConnectClass.Wait(1000);
                Boarding = FastTranslate.Translate("Sending Configuration", MyParentClass.languageID);
                // A null or empty Cfg skips the upload. Its information dialog is shown whether or
                // not warn is set.
                if (Device.Cfg != null && Device.Cfg.Length > 0)
                {
                    byte[] sdata = new byte[Device.Cfg.Length - ConnectionConfig.HeaderLen]; // remove 500 CRC
                    sdata = new byte[Device.Cfg.Length - ConnectionConfig.HeaderLen]; // remove 500 CRC
                    Buffer.BlockCopy(Device.Cfg, ConnectionConfig.HeaderLen, sdata, 0, sdata.Length);
                    if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
                    {
                        // A Compact Cfg of exactly 8692 bytes calls SetCRC_Compact with true as a
                        // second argument. Any other length uses the one-argument call.
                        if (Device.Cfg.Length == 8692)
                        {
                            sdata = Device.StructureToByteArray(MyParentClass.SetCRC_Compact(sdata, true));
                        }
                        else
                        {
                            sdata = Device.StructureToByteArray(MyParentClass.SetCRC_Compact(sdata));
                        }
                    }
                    else if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
                    {
                        // Modular CRC processing runs only when Cfg is shorter than 16884 bytes.
                        // Longer buffers are sent exactly as copied.
                        if (Device.Cfg.Length < 16884)
                        {
                            MyParentClass.SetCRC_Modular(ref sdata, ref MyParentClass.ProgBuffer);
                        }
                    }
                    // The type check is skipped when an emulator is connected or
                    // Device.UnknownStruct is set. On a mismatch, a device that was not in Stop
                    // before is sent back to Run before NotCompatible is returned.
                    if (!ConnectClass.isEmulatorConnected() && MyParentClass.Device_Type != ConnectClass.ConnectedDeviceType &&
                        !Device.UnknownStruct)
                    {
                        result3 = DataClass.UploadState.NotCompatible;
                        if (warn)
                            AlneZo.DiMessageHelper.ShowMessage(FastTranslate.Translate("Hardware is not compatible !", MyParentClass.languageID), "",
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        if (state != DynEnums.ValueOf("Device_State.Stop", DeviceId))
                        {
                            if (ConnectClass.GotoRun)
                            {
                            }
                        }
                        Boarding = "";
                        return UploadState.NotCompatible;
                    }
                    if (result3 == UploadState.None)
                    {
                        Boarding = FastTranslate.Translate("Sending Configuration", MyParentClass.languageID);
                        // Unknown, SCP, Modular200, EncoderBox and Compact all send sdata with the
                        // Config upload command. DCS uses the DS_UPLDATABLOCK_CFG code with an
                        // extra true argument. Any type in none of these branches leaves result3
                        // as None.
                        if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Unknown", DeviceId) ||
                            MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId) ||
                            MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId) ||
                            MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.EncoderBox", DeviceId))
                        {
                            if (ConnectClass.Upload(sdata, DynEnums.ValueOf("UploadCommand.Config", DeviceId)) == DynEnums.ValueOf("Upload_State.Success", DeviceId))
                                result3 = UploadState.Success;
                        }
                        else if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
                        {
                            if (ConnectClass.Upload(sdata, DynEnums.ValueOf("UploadCommand.Config", DeviceId)) == DynEnums.ValueOf("Upload_State.Success", DeviceId))
                                result3 = UploadState.Success;
                        }
                        else if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.DCS", DeviceId))
                        {
                            if (ConnectClass.Upload(sdata, DynEnums.ValueOf("Command_Code.DS_UPLDATABLOCK_CFG", DeviceId), true) == DynEnums.ValueOf("Upload_State.Success", DeviceId))
                                result3 = UploadState.Success;
                        }
                        else if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
                        {
                            // This is the same two-sector sequence as in PMTSendConfig, with the
                            // progress text switched to "Sending Program" before ProgBuffer is
                            // written to sector 2.
                            if (ConnectClass.SetFlashSector(DynEnums.ValueOf("Command_Code.DS_SETFLASHSECTOR1", DeviceId)))
                                if (ConnectClass.Upload(sdata, DynEnums.ValueOf("UploadCommand.Config", DeviceId)) == DynEnums.ValueOf("Upload_State.Success", DeviceId))
                                {
                                    Boarding = FastTranslate.Translate("Sending Program", MyParentClass.languageID);
                                    if (ConnectClass.SetFlashSector(DynEnums.ValueOf("Command_Code.DS_SETFLASHSECTOR2", DeviceId)))
                                        if (ConnectClass.Upload(
                                            MyParentClass.ProgBuffer, DynEnums.ValueOf("UploadCommand.Config", DeviceId)) ==
                                            DynEnums.ValueOf("Upload_State.Success", DeviceId))
                                            result3 = UploadState.Success;
                                }
                        }
                    }
                    // The serial-number request follows only a successful upload over TCP, and
                    // only for Modular and Compact devices.
                    if (ConnectClass.Connection_Media == DynEnums.ValueOf("Connect_Media.TCP", DeviceId) &&
                        (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId) ||
                        MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId)) &&
                        result3 == UploadState.Success)
                        ConnectClass.Request_SendSerial(DeviceSerialNumber);
                }
                else AlneZo.DiMessageHelper.ShowMessage(FastTranslate.Translate("No configuration loaded!", MyParentClass.languageID), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                // Reading GotoStop or GotoRun returns the device to its earlier state. This runs
                // whenever Stop mode was entered, even if the upload failed.
                if (state == DynEnums.ValueOf("Device_State.Stop", DeviceId))
                {
                    if (ConnectClass.GotoStop)
                    {
                    }
                }
                else
                {
                    if (ConnectClass.GotoRun)
                    {
                    }
                }
            }
            Boarding = "";
            // With warn set, any result other than Success, including None from a failed GotoStop,
            // shows the retry message.
            if (warn)
            {
                if (result3 == UploadState.Success)
                    AlneZo.DiMessageHelper.ShowMessage(FastTranslate.Translate("Sending Successfull.", MyParentClass.languageID), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                else
                    AlneZo.DiMessageHelper.ShowMessage(FastTranslate.Translate("An error occured during sending the Configuration. Please try sending the Configuration again.", MyParentClass.languageID), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            return result3;
        }
    }
}
