/*
 * Builds parameter export reports for the connected device and collects the device identity
 * (serial number, upload counter, firmware) that those reports carry. ExportReport reads a report
 * definition XML and feeds a ReportGenerator with a template, parameter descriptions, the
 * parameter export XML, the configuration binary and a packed table of modified variables. It then
 * runs the generator and either saves the result through GetSaveAsPath and opens it, or only
 * leaves the bytes in MyParentClass.ExportReport. The configuration and offset table come from the
 * device after it is put into stop, or, in Direct mode, from the in-memory Device.Cfg and
 * Get_Offset_Table. GetDeviceInfo and GetDeviceInfoEx poll the device's system info and cache it
 * in the fields read by ExportReport, PMTValidateExport and IsSupportVersion.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Diagnostics;

using LibSMXReport;
using ConnectionClassLibrary;
using AlneZo;

namespace SMXDeviceInterface
{
    // -- Report stuff ----
    public partial class DataClass
    {


        /// <summary>
        /// Shows a save dialog and returns the chosen full path, or null when the user cancels.
        /// Only PDF and XLSX get a filter and a default extension. For example, with filename null,
        /// path "C:\r\old.xlsx" and type PDF, the dialog opens in "C:\r" and proposes "old.pdf".
        /// </summary>
        public static string GetSaveAsPath(string filename, string path, ReportGenerator.ReportType CurrentReportType)
        {
            // Stays empty for report types other than PDF and XLSX, so the extension change below
            // then gets an empty extension.
            string DefaultExtension = "";
            FileDialog SA = new SaveFileDialog();

            SA.AddExtension = true;
            if (CurrentReportType == ReportGenerator.ReportType.PDF)
            {
                SA.Filter = "PDF File (*.pdf)|*.pdf|All Files (*.*)|*.*";
                SA.DefaultExt = "pdf";
                DefaultExtension = "pdf";
            }
            else if(CurrentReportType == ReportGenerator.ReportType.XLSX)
            {
                SA.Filter = "Excel File (*.xlsx)|*.xlsx|All Files (*.*)|*.*";
                SA.DefaultExt = "xlsx";
                DefaultExtension = "xlsx";
            }

            SA.FileName = filename;
            // With RestoreDirectory false, the process current directory is not put back after the
            // dialog closes. A later call without a path therefore starts in the current directory
            // read below, which can be the folder last used.
            SA.RestoreDirectory = false;
            SA.ValidateNames = true;
            if (path != null && path.Length > 0)
            {
                // if the path is pointing to a file take the path its containing
                SA.InitialDirectory = Path.GetDirectoryName(path);
                // An explicit filename takes precedence over the file name part of path.
                if (filename == null)
                {
                    // If no filename given, take the extension from the path currently set
                    SA.FileName = Path.ChangeExtension(Path.GetFileName(path), DefaultExtension);
                }
            }
            else
            {
                SA.InitialDirectory = Directory.GetCurrentDirectory();
            }
            if (SA.ShowDialog() == DialogResult.OK)
                return SA.FileName;
            else
                return null;

        }
        

        /// <summary>
        /// Returns true on success. On failure it sets error_message and, only when warn is set,
        /// shows it in a message box. Direct builds the report from the in-memory configuration
        /// instead of reading it back from the device. useDynamicDesc is passed to
        /// FillReportWithDescriptions and fileType to RunStandalone. With warn false nothing is
        /// saved to disk: the caller takes the bytes from MyParentClass.ExportReport and the name
        /// from ExportReportFileName.
        /// </summary>
        public bool ExportReport(ReportGenerator.ReportType RType, out string error_message, bool warn = true, bool Direct = false, bool useDynamicDesc = false, SharedEnums.ReportFileType? fileType = null)
        {
            // Cleared first so that a failed run leaves null here rather than the bytes of an
            // earlier report.
            MyParentClass.ExportReport = null;
            // Base name only; the extension is appended further down from the report type the
            // generator actually used.
            MyParentClass.ExportReportFileName = MyParentClass.outputFilename + Config.ExportReport;
            error_message = "";
            ReportGen = new ReportGenerator();
            ConnectionConfig.PMT_OFFSET_TYPE ModTable;
            XmlDocument XmlReportDef = new XmlDocument();
            if (!System.IO.File.Exists(GetReportPath())) // report configuration exits?
            {
                error_message = FastTranslate.Translate("Cannot read Report Definition file!", MyParentClass.languageID);
                if (warn)
                    DiMessageHelper.ShowMessage(error_message, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            XmlReportDef.Load(GetReportPath());
            // VendorID is formatted with two digits, e.g. 7 gives "OEM07".
            ReportGen.SetCfgType(string.Format("OEM{0:00}", MyParentClass.VendorID));
            string strExportType = "Files";
            // The definition must hold ReportDef/Files (or ReportDef/FilesM for modular devices)
            // with xlsm and xmlpmt children; both file names are taken relative to the report
            // directory.
            if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", this.DeviceId))
                strExportType += "M";
            ReportGen.SetTemplate(GetReportDirPath() + XmlReportDef["ReportDef"][strExportType]["xlsm"].InnerText);
            ReportGen.SetXML(GetReportDirPath() + XmlReportDef["ReportDef"][strExportType]["xmlpmt"].InnerText);
            XmlReportDef = null;
            // Each XML document is serialized into a memory stream and handed over as a byte
            // array; the variable is reused below for peXml.
            Stream StreamMe = new MemoryStream();
            MyParentClass.SMXDeviceInterface_pmt_xml_org.Save(StreamMe);
            ReportGen.SetParamDesc(StreamToByteArray(StreamMe), 1000u);
            StreamMe = new MemoryStream();
            MyParentClass.peXml.Save(StreamMe);
            // Compact devices get a normalized offset table and modular devices do not; other
            // device types add no setting. It is added before the parameter export XML is loaded.
            if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Compact", this.DeviceId))
            {
                ReportGen.AddSetting("NormilizedOffsetTable", true);
            }
            else if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", this.DeviceId))
            {
                ReportGen.AddSetting("NormilizedOffsetTable", false);
            }
            ReportGen.LoadParamExport(StreamToByteArray(StreamMe));
            // Non-direct path: everything is read back from the device, and each failed step
            // returns false with its own message.
            if (!Direct)
            {
                // The CRC table captured earlier for the connected device type must exist; device
                // types other than compact and modular skip this check.
                if (this.ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", this.DeviceId))
                {
                    if (MyParentClass.OriCRC_Table_Compact == null)
                    {
                        error_message = FastTranslate.Translate("CRC not present!", MyParentClass.languageID);
                        if (warn)
                            DiMessageHelper.ShowMessage(error_message, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return false;
                    }
                }
                else if (this.ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", this.DeviceId))
                {
                    if (MyParentClass.OriCRC_Table_Modular == null)
                    {
                        error_message = FastTranslate.Translate("CRC not present!", MyParentClass.languageID);
                        if (warn)
                            DiMessageHelper.ShowMessage(error_message, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return false;
                    }
                }
                // Forced refresh, so serial number, firmware version and upload counter are
                // current when they are written as report settings below.
                if (!GetDeviceInfo(true))
                {
                    error_message = FastTranslate.Translate("Device information cannot be retrived!", MyParentClass.languageID);
                    if (warn)
                        DiMessageHelper.ShowMessage(error_message, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
                // The device has to reach stop mode before the configuration and offset table are
                // downloaded.
                if (!ConnectClass.GotoStop)
                {
                    error_message = FastTranslate.Translate("Cannot goto Stop mode !", MyParentClass.languageID);
                    if (warn)
                        DiMessageHelper.ShowMessage(error_message, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
                // Get Parameter Table (Configuration)
                Boarding = FastTranslate.Translate("Reading Configuration", MyParentClass.languageID);
                byte[] cfgData = null;
                // Requests the configuration data block starting at offset 0; null means the read
                // failed.
                cfgData = ConnectClass.Download(DynEnums.ValueOf("Command_Code.DL_REQDATABLOCK_CFG", this.DeviceId), 0);
                if (cfgData == null)
                {
                    error_message = FastTranslate.Translate("Cannot read back device configuration!", MyParentClass.languageID);
                    if (warn)
                        DiMessageHelper.ShowMessage(error_message, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
                ReportGen.SetBinary(cfgData);

                // Get Offset Table
                Boarding = FastTranslate.Translate("Reading Offset Table", MyParentClass.languageID);
                ModTable = ConnectClass.Download_TEST_OFFSET_TABLE();
                // The progress text is cleared once both downloads have been attempted.
                Boarding = "";
                if (ModTable == null)
                {
                    error_message = FastTranslate.Translate("Cannot read back device Offset Table!", MyParentClass.languageID);
                    if (warn)
                        DiMessageHelper.ShowMessage(error_message, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
            } 
            else
            {
                int initOffset = 0;
                // Copies the configuration without its header: if Cfg holds HeaderLen + N bytes,
                // the buffer holds N bytes.
                byte[] transfBuffer = new byte[Device.Cfg.Length - ConnectionConfig.HeaderLen];
                Buffer.BlockCopy(Device.Cfg, ConnectionConfig.HeaderLen, transfBuffer, 0, transfBuffer.Length);
                if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Compact", this.DeviceId))
                {
                    // For compact devices the CRC is set into the configuration structure, which
                    // is serialized back and also written into Device.Cfg after the header. The
                    // in-memory configuration then carries the same CRC as the report.
                    transfBuffer = Device.StructureToByteArray(MyParentClass.SetCRC_Compact(transfBuffer), initOffset);
                    Buffer.BlockCopy(transfBuffer, 0, Device.Cfg, ConnectionConfig.HeaderLen, transfBuffer.Length);
                }
                else if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", this.DeviceId))
                {
                    // For modular devices the CRC is applied in place to the buffer and to
                    // ProgBuffer through the ref parameters.
                    MyParentClass.SetCRC_Modular(ref transfBuffer, ref MyParentClass.ProgBuffer);
                }
                ReportGen.SetBinary(transfBuffer);

                // Get Offset Table Direct
                ModTable = Get_Offset_Table(out initOffset);
                if (ModTable == null)
                {
                    error_message = FastTranslate.Translate("Cannot read back device Offset Table!", MyParentClass.languageID);
                    if (warn)
                        DiMessageHelper.ShowMessage(error_message, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }

                // Write Zeros since no CRC present.
                MyParentClass.OriCRC_Table_Compact = new ConnectionConfig.PMT_CRC_Compact();
                MyParentClass.OriCRC_Table_Modular = new ConnectionConfig.PMT_CRC_Modular();
            }

            // Packs each entry as BitInfo in the upper 16 bits and ByteOffset in the lower 16. For
            // example, BitInfo 3 and ByteOffset 0x0120 give 0x00030120. The mask keeps a negative
            // ByteOffset from spreading into the upper half; Get_Offset_Table does the reverse
            // split.
            uint[] ModTableDuino = new uint[ModTable.ModifiedVarsTable.Length];
            for (int i = 0; i < ModTable.ModifiedVarsTable.Length; i++)
            {
                ModTableDuino[i] = (uint)((ModTable.ModifiedVarsTable[i].BitInfo << 16) | (ModTable.ModifiedVarsTable[i].ByteOffset & 0xFFFF));
            }

            // Settings are added before FillReportWithDescriptions and before the CRC settings.
            ReportGen.AddSetting("pmt_mode", "export");
            // Define settings value
            ReportGen.AddSetting("language", MyParentClass.languageID);
            ReportGen.AddSetting("FIRMWARE_SERIAL", DeviceSerialNumber);
            ReportGen.AddSetting("FIRMWARE_VERSION", DeviceFirmwareVersion);
            ReportGen.AddSetting("FIRMWARE_UPLOAD_CNT", DeviceUploadCounter);

            FillReportWithDescriptions(useDynamicDesc);
            // Artifical create CRC
            if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", this.DeviceId))
            {
                ReportGen.AddSetting("CRC_LDV", MyParentClass.OriCRC_Table_Compact.CRC_LDV);
                ReportGen.AddSetting("CRC_PDV", MyParentClass.OriCRC_Table_Compact.CRC_PDV);
                ReportGen.AddSetting("CRC_PEV", MyParentClass.OriCRC_Table_Compact.CRC_PEV);
                ReportGen.AddSetting("SERIAL", MyParentClass.OriCRC_Table_Compact.Seriennummer);
                ReportGen.AddSetting("BUILD_LDV", MyParentClass.OriCRC_Table_Compact.BuildNr_LDV);
                ReportGen.AddSetting("BUILD_PDV", MyParentClass.OriCRC_Table_Compact.BuildNr_PDV);
                ReportGen.AddSetting("BUILD_PEV", MyParentClass.OriCRC_Table_Compact.BuildNr_PEV);
            }
            else if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", this.DeviceId))
            {
                ReportGen.AddSetting("CRC_LDV", MyParentClass.OriCRC_Table_Modular.CRC_LDV);
                ReportGen.AddSetting("CRC_PDV", MyParentClass.OriCRC_Table_Modular.CRC_PDV);
                ReportGen.AddSetting("CRC_PEV", MyParentClass.OriCRC_Table_Modular.CRC_PEV);
                ReportGen.AddSetting("SERIAL", MyParentClass.OriCRC_Table_Modular.Seriennummer);
                ReportGen.AddSetting("BUILD_LDV", MyParentClass.OriCRC_Table_Modular.BuildNr_LDV);
                ReportGen.AddSetting("BUILD_PDV", MyParentClass.OriCRC_Table_Modular.BuildNr_PDV);
                ReportGen.AddSetting("BUILD_PEV", MyParentClass.OriCRC_Table_Modular.BuildNr_PEV);
            }
            ReportGen.SetParamTable(ModTableDuino);
            // The configuration flag overrides the requested type, so the caller's RType is
            // ignored when PDF reports are configured.
            if (Config.PDFReport == true)
                RType = ReportGenerator.ReportType.PDF;

            ReportGen.SetReportType(RType);
            // The flag is true only while the external run is in progress and is reset on both
            // outcomes.
            ReportGeneration = true;
            // Only a return value of 1 counts as success.
            if (!(ReportGen.RunStandalone(fileType) == 1))
            {
                ReportGeneration = false;
                error_message = FastTranslate.Translate("Cannot Execute Export Report !", MyParentClass.languageID);
                if (warn)
                    DiMessageHelper.ShowMessage(error_message, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    ReportGen = null;
                    return false;
            }
            else
            {
                ReportGeneration = false;
                // If ReportGenerator Executable does not exits
                if (ReportGen.OutStream == null)
                {
                    error_message = FastTranslate.Translate("Cannot Execute Export Report !", MyParentClass.languageID);
                    if (warn)
                        DiMessageHelper.ShowMessage(error_message, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        ReportGen = null;
                        return false;
                }

                // Copies the generated report into a byte array sized to the output stream's
                // length.
                MyParentClass.ExportReport = new byte[ReportGen.OutStream.Length];
                ReportGen.OutStream.Read(MyParentClass.ExportReport, 0, MyParentClass.ExportReport.Length);
                // The extension follows the type the generator reports back; any other type leaves
                // the name without an extension.
                switch (ReportGen.GetReportType())
                {
                    case ReportGenerator.ReportType.XLSX:
                        MyParentClass.ExportReportFileName += ".xlsx";
                        break;
                    case ReportGenerator.ReportType.PDF:
                        MyParentClass.ExportReportFileName += ".pdf";
                        break;
                }
                // Saving and opening happen only in interactive mode.
                if (warn)
                {
                    // Path to save exported file to folder
                    string path = GetSaveAsPath(MyParentClass.ExportReportFileName, MyParentClass.ExportReportFileName, ReportGen.GetReportType());
                    if (MyParentClass.ExportReport != null && MyParentClass.ExportReport.Length > 0 && path != null)
                    {
                        // FileMode.Create overwrites an existing file, and FileShare.None keeps
                        // others from opening it while it is written.
                        FileStream pdfFile = new FileStream(path, FileMode.Create,
                        FileAccess.Write, FileShare.None);
                        pdfFile.Write(MyParentClass.ExportReport, 0, MyParentClass.ExportReport.Length);
                        pdfFile.Close();
                        // Opens the saved file with the application associated with its extension.
                        Process.Start(path);
                    }
                    else
                    {
                        // Reached when the dialog was cancelled (path null) or the report came out
                        // empty.
                        error_message = FastTranslate.Translate("Report file not saved!", MyParentClass.languageID);
                        if (warn)
                            DiMessageHelper.ShowMessage(error_message, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        ReportGen = null;
                        return false;
                    }
                }
                ReportGen = null;
                return true;
            }
        }

        /// <summary>
        /// Validates an earlier export before saving the project. The stored CRC table must exist,
        /// the device is started, and its current CRC table is downloaded and compared with the
        /// stored one. The user then confirms the serial number, transfer count and three CRCs in a
        /// Yes/No dialog, after which SaveProject runs. A CRC mismatch means the configuration
        /// changed since the export, and it returns false.
        /// </summary>
        public bool PMTValidateExport(out string error_message, bool warn = true)
        {
            error_message = "";
            ConnectionConfig.PMT_CRC_Compact DeviceCrcTable_Compact;
            ConnectionConfig.PMT_CRC_Modular DeviceCrcTable_Modular;
            // The check passes as soon as either the compact or the modular table exists.
            if (MyParentClass.CRC_Table_Compact == null && MyParentClass.CRC_Table_Modular == null)
            {
                error_message = FastTranslate.Translate("CRCs are not generated! Please generate export first.", MyParentClass.languageID);
                if (warn)
                    DiMessageHelper.ShowMessage(error_message, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            //Start Device if not in Run or Startin state.
            if (!StartDevice(warn, true))
                return false;
            // Cross check row CRCs------------------
            uint crc_ldv = 0;
            uint crc_pdv = 0;
            uint crc_pev = 0;
            if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", this.DeviceId))
            {
                DeviceCrcTable_Compact = ConnectClass.Download_CRC_TABLE_Compact();
                if (!MyParentClass.CRC_Table_Compact.Equals(DeviceCrcTable_Compact))
                {
                    error_message = FastTranslate.Translate("Device CRCs are changed! Please generate export again.", MyParentClass.languageID);
                    if (warn)
                        DiMessageHelper.ShowMessage(error_message, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
                crc_ldv = MyParentClass.CRC_Table_Compact.CRC_LDV;
                crc_pdv = MyParentClass.CRC_Table_Compact.CRC_PDV;
                crc_pev = MyParentClass.CRC_Table_Compact.CRC_PEV;
            }
            else if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", this.DeviceId))
            {
                DeviceCrcTable_Modular = ConnectClass.Download_CRC_TABLE_Modular();
                if (!MyParentClass.CRC_Table_Modular.Equals(DeviceCrcTable_Modular))
                {
                    error_message = FastTranslate.Translate("Device CRCs are changed! Please generate export again.", MyParentClass.languageID);
                    if (warn)
                        DiMessageHelper.ShowMessage(error_message, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
                crc_ldv = MyParentClass.CRC_Table_Modular.CRC_LDV;
                crc_pdv = MyParentClass.CRC_Table_Modular.CRC_PDV;
                crc_pev = MyParentClass.CRC_Table_Modular.CRC_PEV;
            }
            // Placeholders 0 to 4 are the serial number, upload counter, and LDV, PDV and PEV
            // CRCs, filled from the cached device info and the stored table.
            string tmpMsg = String.Format(FastTranslate.Translate("Please make sure that the configurations are valid and the CRCs are correct\nusing the Validation Report and meets all requirements and guidelines.\n\nSerial number:\t{0}\n\nTransfer Count:\t\t\t{1}\n\nCRC for the PLC Code LDV:\t\t{2}\nCRC for the parameter data PDV:\t{3}\nCRC for the Offset Table PEV:\t\t{4}\n\nBy clicking 'Yes' you confirm, that the displayed CRCs match with the corresponding ones in the Validation Report.\n\ncan save exported file now?\n", MyParentClass.languageID), DeviceSerialNumber, DeviceUploadCounter, crc_ldv, crc_pdv, crc_pev);
            // Any answer other than Yes cancels. The cancel message is only returned, never shown,
            // even when warn is set.
            if (DiMessageHelper.ShowMessage(tmpMsg, FastTranslate.Translate("Warning", MyParentClass.languageID), MessageBoxButtons.YesNo, MessageBoxIcon.Information) != DialogResult.Yes)
            {
                error_message = FastTranslate.Translate("Export save Canceled", MyParentClass.languageID);
                return false;
            }
            if (!SaveProject(out error_message, warn, true, false))
                return false;
            return true;
        }

        /// <summary>
        /// Polls the system info property matching the connected device type every 500 ms. Polling
        /// stops when the property is non-null, the connection is no longer in the connected state,
        /// or the timeout runs out. The timeout is four times FirmwareRetriveTimeout, or ten times
        /// for DCS; with a timeout of 2000 ms, for example, that gives 8000 ms and about 16 polls.
        /// On success it caches serial number, upload counter, firmware and a dotted version
        /// string. On timeout, or for an unlisted device type, the fields keep their old values and
        /// it returns false.
        /// </summary>
        public bool GetDeviceInfoEx()
        {
            bool Result = false;
            DateTime start = DateTime.Now;
            if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", this.DeviceId) || ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.EncoderBox", this.DeviceId))
            {
                ConnectionConfig.SystemInfo_Compact_Typ device = null;
                while ((DateTime.Now.Subtract(start)).TotalMilliseconds < (ConnectionConfig.FirmwareRetriveTimeout * 4) && ConnectClass.Connection_State == DynEnums.ValueOf("Connect_State.Connected", this.DeviceId)) // while ist necessary because in some cases we get answer to old requests ?!
                {
                    device = ConnectClass.Diag_SystemInfo_Compact;
                    if (device != null)
                    {
                        break;
                    }
                    ConnectClass.Wait(500);
                }
                if (device != null)
                {
                    DeviceSerialNumber = device.SeriellNbr;
                    DeviceUploadCounter = device.UploadCount;
                    DeviceFirmware = new ConnectionConfig.Firmware(device.Firm_V1, device.Firm_V2, device.Firm_V3, device.Firm_V4);
                    DeviceFirmwareVersion = device.Firm_V1.ToString() + "." + device.Firm_V2.ToString() + "." + device.Firm_V3.ToString() + "." + device.Firm_V4.ToString();
                    Result = true;
                }
            }
            else if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", this.DeviceId))
            {
                ConnectionConfig.SystemInfo_Modular_Typ device = null;
                while ((DateTime.Now.Subtract(start)).TotalMilliseconds < (ConnectionConfig.FirmwareRetriveTimeout * 4) && ConnectClass.Connection_State == DynEnums.ValueOf("Connect_State.Connected", this.DeviceId)) // while ist necessary because in some cases we get answer to old requests ?!
                {
                    device = ConnectClass.Diag_SystemInfo_Modular;
                    if (device != null)
                    {
                        break;
                    }
                    ConnectClass.Wait(500);
                }
                if (device != null)
                {
                    DeviceSerialNumber = device.SeriellNbr;
                    DeviceUploadCounter = device.UploadCount;
                    DeviceFirmware = new ConnectionConfig.Firmware(device.Firm_V1, device.Firm_V2, device.Firm_V3, device.Firm_V4);
                    DeviceFirmwareVersion = device.Firm_V1.ToString() + "." + device.Firm_V2.ToString() + "." + device.Firm_V3.ToString() + "." + device.Firm_V4.ToString();
                    Result = true;
                }
            }
            else if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.SCP", this.DeviceId) || ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular200", this.DeviceId))
            {
                ConnectionConfig.SystemInfo_SCP_Typ device = null;
                while ((DateTime.Now.Subtract(start)).TotalMilliseconds < (ConnectionConfig.FirmwareRetriveTimeout * 4) && ConnectClass.Connection_State == DynEnums.ValueOf("Connect_State.Connected", this.DeviceId)) // while ist necessary because in some cases we get answer to old requests ?!
                {
                    device = ConnectClass.Diag_SystemInfo_SCP;
                    if (device != null)
                    {
                        break;
                    }
                    ConnectClass.Wait(500);
                }
                if (device != null)
                {
                    DeviceSerialNumber = device.SeriellNbr;
                    DeviceUploadCounter = device.UploadCount;
                    DeviceFirmware = new ConnectionConfig.Firmware(device.Firm_V1, device.Firm_V2, device.Firm_V3, device.Firm_V4);
                    // SCP and Modular200 devices report a fifth version part, which appears in the
                    // string but not in DeviceFirmware.
                    DeviceFirmwareVersion = device.Firm_V1.ToString() + "." + device.Firm_V2.ToString() + "." + device.Firm_V3.ToString() + "." + device.Firm_V4.ToString() + "." + device.Firm_V5.ToString();
                    Result = true;
                }
            }
            else if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.DCS", this.DeviceId))
            {
                ConnectionConfig.SystemInfo_DCS_Typ device = null;
                while ((DateTime.Now.Subtract(start)).TotalMilliseconds < (ConnectionConfig.FirmwareRetriveTimeout * 10) && ConnectClass.Connection_State == DynEnums.ValueOf("Connect_State.Connected", this.DeviceId)) // while ist necessary because in some cases we get answer to old requests ?!
                {
                    device = ConnectClass.Diag_SystemInfo_DCS;
                    if (device != null)
                    {
                        break;
                    }
                    ConnectClass.Wait(500);
                }
                if (device != null)
                {
                    DeviceSerialNumber = device.SeriellNbr;
                    DeviceUploadCounter = device.UploadCount;
                    DeviceFirmware = new ConnectionConfig.Firmware(device.Firm_V1, device.Firm_V2, device.Firm_V3, device.Firm_V4);
                    DeviceFirmwareVersion = device.Firm_V1.ToString() + "." + device.Firm_V2.ToString() + "." + device.Firm_V3.ToString() + "." + device.Firm_V4.ToString() + ".";
                    Result = true;
                }
            }
            return Result;
        }

        /// <summary>
        /// Returns the cached info without any device traffic when a firmware version is already
        /// known and Force is not set. Otherwise it reads the info, and if the serial number is
        /// still 0 and SkipRun is not set, it switches the device to run, waits, and reads once
        /// more. The result of the last read is returned.
        /// </summary>
        public bool GetDeviceInfo(bool Force = false, bool SkipRun = false)
        {
            bool Result = false;
            if (DeviceFirmware.compaire(0, 0, 0, 0) == 0 || Force) // firmware version known?
            {
                // Remembers whether the device was stopped before the retry switches it to run.
                bool initExecutionMode = ConnectClass.Device_State == DynEnums.ValueOf("Device_State.Stop", this.DeviceId);   
                DateTime start = DateTime.Now;
                Result = GetDeviceInfoEx();
                // The retry is triggered by a zero serial number, not by the result of the first
                // read.
                if (!SkipRun && DeviceSerialNumber == 0) // Retrive did not succeed
                {
                    // If the switch to run fails, the result of the first read stands.
                    if (ConnectClass.GotoRun)
                    {
                        if (ConnectClass.Connection_Media != DynEnums.ValueOf("Connect_Media.Serial", this.DeviceId))
                        {
                            if (initExecutionMode)
                            {
                                // Waits up to FirmwareRetriveTimeout in 500 ms steps. Because &&
                                // binds tighter than ||, the wait ends either on connected-and-run
                                // or on RunIntern, whatever the connection state.
                                while ((DateTime.Now.Subtract(start)).TotalMilliseconds < ConnectionConfig.FirmwareRetriveTimeout && !(ConnectClass.Connection_State == DynEnums.ValueOf("Connect_State.Connected", this.DeviceId) && ConnectClass.Device_State == DynEnums.ValueOf("Device_State.Run", this.DeviceId) || ConnectClass.Device_State == DynEnums.ValueOf("Device_State.RunIntern", this.DeviceId)))
                                {
                                    ConnectClass.Wait(500);
                                } 
                            }
                            else
                            {
                                // A device that was already running gets a fixed command timeout;
                                // serial connections wait 1000 ms instead.
                                ConnectClass.Wait(ConnectionConfig.Command_Timeout_Interval);
                            }
                        }
                        else
                            ConnectClass.Wait(1000);
                        if (initExecutionMode && ConnectClass.GotoStop)
                        {
                            
                        }
                        Result = GetDeviceInfoEx();
                    }
                }
                // Extra settle time after a device read, skipped when SkipRun is set.
                if (!SkipRun)
                    ConnectClass.Wait(500);
            }
            else if (DeviceFirmware.compaire(0, 0, 0, 0) != 0)
                Result = true;
            return Result;
        }
        // 1 = supported
        // 2 = not supported
        // 0 = unknown firmware version
        public int IsSupportVersion(ConnectionConfig.Firmware Version)
        {
            int IsSupported = 0;
            // Returns 0 when the device info cannot be obtained. Otherwise it returns 1 when
            // Version compared against the device's four firmware parts gives zero or more, and 2
            // otherwise.
            if (GetDeviceInfo())
            {
                if (Version.compaire(DeviceFirmware.Firm_V1, DeviceFirmware.Firm_V2, DeviceFirmware.Firm_V3, DeviceFirmware.Firm_V4) >= 0)
                    IsSupported = 1;
                else
                    IsSupported = 2;
            }

            return IsSupported;
        }

        /// <summary>
        /// Builds a temporary ReportGenerator with the same parameter descriptions, export XML and
        /// normalization setting as ExportReport. It lets the generator find the modified variables
        /// and returns them as an offset table, with their count in ModifiedCounter. Returns null
        /// when the generator yields no table.
        /// </summary>
        public ConnectionConfig.PMT_OFFSET_TYPE Get_Offset_Table(out int ModifiedCounter, bool Direct = false)
        {
            Stream pxml = new MemoryStream();

            MyParentClass.SMXDeviceInterface_pmt_xml_org.Save(pxml);
            ReportGenerator RG = new ReportGenerator();
            RG.SetParamDesc(StreamToByteArray(pxml), 1000u);
            pxml = new MemoryStream();
            MyParentClass.peXml.Save(pxml);
            if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Compact", this.DeviceId))
            {
                RG.AddSetting("NormilizedOffsetTable", true);
            }
            else if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", this.DeviceId))
            {
                RG.AddSetting("NormilizedOffsetTable", false);
            }
            RG.LoadParamExport(StreamToByteArray(pxml));
            // In the PMT form case without Direct, the original configuration is compared with the
            // current one. Otherwise the current configuration is compared with itself.
            if ((Config.FormCase == Config.ShowingCase.PMT) && !Direct)
                ModifiedCounter = RG.LoadParamModified(Device.OrgCfg, Device.Cfg);
            else
                ModifiedCounter = RG.LoadParamModified(Device.Cfg, Device.Cfg);

            ConnectionConfig.PMT_OFFSET_TYPE RET2 = new ConnectionConfig.PMT_OFFSET_TYPE();
            uint[] ModifiedVars = RG.GetParamTable();
            if (ModifiedVars == null)
                return null;
            RET2.ModifiedVarsTable = new ConnectionConfig.PMT_VAR_TYPE[ModifiedVars.Length];
            for (int i = 0; i < ModifiedVars.Length; i++)
            {
                // Reverses the packing in ExportReport: 0x00030120 gives ByteOffset 0x0120 (288)
                // and BitInfo 3. Offsets above 0x7FFF become negative shorts and are masked back
                // when packed again.
                RET2.ModifiedVarsTable[i].ByteOffset = (short)(ModifiedVars[i] & 0xFFFF);
                RET2.ModifiedVarsTable[i].BitInfo = (short)(ModifiedVars[i] >> 16);

            }
            RG = null;
            return RET2;
        }
    }
}
