/*
 * Builds a PMT validation report, either from configuration, PRF/SMF data, offset table and CRC
 * tables downloaded from the connected device, or from local project data when Direct is set. The
 * result goes through a ReportGenerator held in the shared ReportGen field. The report bytes are
 * kept in MyParentClass.PMTValidationReport, which GenerateCompleteReport later requires, along
 * with the export and validation reports, to produce a combined PDF. Progress text is published
 * through Boarding, and the ReportGeneration flag is raised while a generator run is in progress.
 * The remaining methods lock a device after confirmation, sum chunked CRCs over a chosen file, and
 * provide small array helpers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using AlneZo;

using ConnectionClassLibrary;
using LibSMXReport;

namespace SMXDeviceInterface
{
    public partial class DataClass : IDisposable
    {
        /// <summary>
        /// Executes PMT Validation
        /// </summary>
        /// <param name="RType">Enum for report type.</param>
        /// <param name="error_message">out parameter error string.</param>
        /// <param name="warn">Show warning dialogs.</param>
        /// <param name="Direct">Use Direct values instead of loading from device.</param>
        /// <param name="useDynamicDesc">Flag for generate facility information dynamically</param>
        /// <param name="fileType">PDF/Excel</param>
        /// <returns>true on success else false</returns>
        public bool PMTValidation(ReportGenerator.ReportType RType, out string error_message, bool warn = true, bool Direct = false, bool useDynamicDesc = false, SharedEnums.ReportFileType? fileType = null)
        {
            // Every exit path either leaves this empty (success) or sets a translated message; the
            // same text is also shown in a dialog only when warn is true.
            error_message = "";
            // A fresh generator is created for each call, so settings and binaries from an earlier
            // run never carry over; it is set back to null on success and on several failure
            // exits.
            ReportGen = new ReportGenerator();
            // Stays null until one of the two branches below fills it; the table-building loop
            // after the branches depends on it being set.
            ConnectionClassLibrary.ConnectionConfig.PMT_OFFSET_TYPE PMT_OFFSET_DEF = null;

            // Without a loaded project there is nothing to validate against, so the method exits
            // before touching the device.
            if (MyParentClass.IsConfigLoaded == false)
            {
                error_message = FastTranslate.Translate("No Project loaded !", MyParentClass.languageID);
                if (warn) DiMessageHelper.ShowMessage(error_message, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            if (!Direct)
            {
                // Download Configuration from Device and store in ReportGen
                int Last_State = ConnectClass.Device_State;
                // The device state read just above is captured before StartDevice changes
                // anything, so that after the offset table download the device can be returned to
                // Stop or Run as it was.
                if (StartDevice(warn, true) == false) return false;

                // Boarding carries the status text shown during long steps and is reset to an
                // empty string on most exits.
                Boarding = FastTranslate.Translate("Checking Firmware Version ...", MyParentClass.languageID);
                int support = 0;
                // Each device type has its own minimum firmware version; for any other device type
                // support stays 0 and the method exits with the "cannot be retrieved" message.
                if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
                {
                    support = IsSupportVersion(Config.MinPMTSupportVersion_Compact);
                }
                else if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
                {
                    support = IsSupportVersion(Config.MinPMTSupportVersion_Modular);
                }

                // Only the results 2 (unsupported firmware) and 0 (no information) stop the run;
                // any other value lets it continue.
                if (support == 2)
                {
                    error_message = FastTranslate.Translate("This firmware version does not support PMT functions!", MyParentClass.languageID);
                    if (warn) DiMessageHelper.ShowMessage(error_message, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    Boarding = "";
                    return false;
                }
                if (support == 0)
                {
                    error_message = FastTranslate.Translate("Device information cannot be retrived!", MyParentClass.languageID);
                    if (warn) DiMessageHelper.ShowMessage(error_message, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    Boarding = "";
                    return false;
                }
                if (GetDeviceInfo(true, false) == false)
                {
                    error_message = FastTranslate.Translate("Device information cannot be retrived!", MyParentClass.languageID);
                    if (warn) DiMessageHelper.ShowMessage(error_message, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return false;
                }
                // Reading GotoStop reports whether the switch to Stop mode succeeded; the
                // configuration is only downloaded after it does.
                if (!ConnectClass.GotoStop)
                {
                    error_message = FastTranslate.Translate("Cannot goto Stop mode !", MyParentClass.languageID);
                    if (warn) DiMessageHelper.ShowMessage(error_message, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return false;
                }
                // Pause between entering Stop mode and requesting the configuration block.
                ConnectClass.Wait(1000);
                Boarding = FastTranslate.Translate("Reading Configuration", MyParentClass.languageID);
                byte[] buffer = null;
                buffer = ConnectClass.Download(DynEnums.ValueOf("Command_Code.DL_REQDATABLOCK_CFG", DeviceId), 0);
                if (buffer == null)
                {
                    error_message = FastTranslate.Translate("Cannot read back device configuration!", MyParentClass.languageID);
                    if (warn) DiMessageHelper.ShowMessage(error_message, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    Boarding = "";
                    return false;
                }

                bool processPRF = false;
                bool processSMF = false;
                // This branch keys on the type reported by the live connection, whereas the Direct
                // branch uses MyParentClass.Device_Type.
                if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
                {
                    // The buffer is pinned so its address can be handed to PtrToStructure, which
                    // copies the bytes into the header-less transfer structure; the handle is
                    // freed once the two flag fields are read. A non-zero PRF or SMF General_flags
                    // value decides which extra blocks are fetched.
                    GCHandle h = GCHandle.Alloc(buffer, GCHandleType.Pinned);
                    smx_cfg.SMXTransfer_TYP_NoHeader Cfg = (smx_cfg.SMXTransfer_TYP_NoHeader)Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof(smx_cfg.SMXTransfer_TYP_NoHeader));

                    // Verify Event0 table
                    if (Cfg.Config.Prf.General_flags != 0) processPRF = true;
                    if (Cfg.Config.Smf.General_flags != 0) processSMF = true;
                    h.Free();
                }
                else if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
                {
                    // For SemsorCheck PMT, Modular Device uses '.vgl' Configuration, not '.cfg' Configuration, so don't search PRF and SMF
                }
                else
                {
                    // We do not want HASH in PMT Report
                    buffer = null;
                }
                // Added for every device type; for types other than Compact and Modular the value
                // passed is null.
                ReportGen.AddBinary(buffer);

                // PRF is fetched when either flag is set, so an SMF-enabled configuration always
                // carries the PRF block too; binaries are appended in the order configuration,
                // PRF, SMF in both branches.
                if (processPRF || processSMF)
                {
                    int CRC;
                    byte[] PRFBuffer = ConnectClass.Download_PRF(out CRC);
                    if (PRFBuffer != null)
                    {
                        ReportGen.AddBinary(PRFBuffer);
                        // The CRC returned by Download_PRF is stored under the setting name the
                        // report uses for the PRF checksum.
                        ReportGen.AddSetting("CRC_PRF", CRC);
                    }
                    else
                    {
                        ReportGen = null;
                        error_message = FastTranslate.Translate("Cannot read back device PRF Data!", MyParentClass.languageID);
                        if (warn) DiMessageHelper.ShowMessage(error_message, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        Boarding = "";
                        return false;
                    }
                }

                ConnectClass.Wait(500);

                if (processSMF)
                {
                    int CRC;
                    byte[] SMFBuffer = ConnectClass.Download_SMF(out CRC);
                    if (SMFBuffer != null)
                    {
                        // Unlike PRF, the SMF block is converted by ReconstructSMF_Device2Prog
                        // before it is added to the report.
                        ReportGen.AddBinary(MyParentClass.ReconstructSMF_Device2Prog(SMFBuffer));
                        ReportGen.AddSetting("CRC_SMF", CRC);
                    }
                    else
                    {
                        error_message = FastTranslate.Translate("Cannot read back device SMF Data!", MyParentClass.languageID);
                        if (warn) DiMessageHelper.ShowMessage(error_message, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        Boarding = "";
                        ReportGen = null;
                        return false;
                    }
                }

                Boarding = FastTranslate.Translate("Downloading Offset Table", MyParentClass.languageID);
                // The offset table is required in both modes; here it comes from the device, in
                // Direct mode from Get_Offset_Table.
                PMT_OFFSET_DEF = ConnectClass.Download_OFFSET_TABLE();
                Boarding = "";
                // Returning here guarantees that the download branch never reaches the parameter
                // loop with a null table.
                if (PMT_OFFSET_DEF == null)
                {
                    error_message = FastTranslate.Translate("Cannot read back device Offset Table!", MyParentClass.languageID);
                    if (warn) DiMessageHelper.ShowMessage(error_message, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    Boarding = "";
                    return false;
                }

                // Puts the device back into the mode captured before StartDevice; the result of
                // GotoStop or GotoRun is discarded, so a failed switch does not fail the report.
                if (Last_State == DynEnums.ValueOf("Device_State.Stop", DeviceId))
                {
                    if (ConnectClass.GotoStop) { }
                }
                else
                {
                    if (ConnectClass.GotoRun) { }
                }
            }
            else
            {
                // Set Configuration
                byte[] dbody = new byte[Device.Cfg.Length - ConnectionConfig.HeaderLen];
                // The stored configuration starts with a header of ConnectionConfig.HeaderLen
                // bytes; only the body after it is used for CRC handling and the report.
                System.Buffer.BlockCopy(Device.Cfg, ConnectionConfig.HeaderLen, dbody, 0, dbody.Length);
                if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
                {
                    // SetCRC_Compact returns a structure that is serialized back to bytes and
                    // written over the body in Device.Cfg, so the stored configuration carries the
                    // updated CRC as well.
                    dbody = Device.StructureToByteArray(MyParentClass.SetCRC_Compact(dbody), 0);
                    System.Buffer.BlockCopy(dbody, 0, Device.Cfg, ConnectionConfig.HeaderLen, dbody.Length);
                }
                else if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
                {
                    // For Modular devices the CRC is set in place on both the body and
                    // MyParentClass.ProgBuffer through ref parameters; Device.Cfg itself is not
                    // rewritten here.
                    MyParentClass.SetCRC_Modular(ref dbody, ref MyParentClass.ProgBuffer);
                }
                // The body is added after the CRC update, so the report sees the same bytes that
                // are stored.
                ReportGen.AddBinary(dbody);

                bool processPRF = false;
                bool processSMF = false;
                // The PRF/SMF flags are read from the body after its CRC was set, using the same
                // pin-and-copy approach as the download branch.
                if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
                {
                    GCHandle h = GCHandle.Alloc(dbody, GCHandleType.Pinned);
                    smx_cfg.SMXTransfer_TYP_NoHeader Cfg = (smx_cfg.SMXTransfer_TYP_NoHeader)Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof(smx_cfg.SMXTransfer_TYP_NoHeader));

                    // Verify Event0 table
                    if (Cfg.Config.Prf.General_flags != 0) processPRF = true;
                    if (Cfg.Config.Smf.General_flags != 0) processSMF = true;
                    h.Free();
                }
                else if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
                {
                    // For SemsorCheck PMT, Modular Device uses '.vgl' Configuration, not '.cfg' Configuration, so don't search PRF and SMF
                }

                if (processPRF || processSMF)
                {
                    // PRF: 0xFFFF == Check cannot run
                    int CRC = 0xFFFF;
                    // In Direct mode the project's local PRF copy is used in place of a device
                    // download, with the placeholder CRC value set just above.
                    ReportGen.AddBinary(MyParentClass.PRF);
                    ReportGen.AddSetting("CRC_PRF", CRC);
                }

                ConnectClass.Wait(500);

                if (processSMF)
                {
                    // SMF: 0xFFFF == Check cannot run
                    int CRC = 0xFFFF;
                    ReportGen.AddBinary(MyParentClass.SMF);
                    ReportGen.AddSetting("CRC_SMF", CRC);
                }

                int act_crc = 0;
                // Supplies the offset table from local data because Direct is passed through.
                PMT_OFFSET_DEF = Get_Offset_Table(out act_crc, Direct);
            }

            // build event base settings/parameters table
            uint[] EventParameters = new uint[PMT_OFFSET_DEF.ModifiedVarsTable.Length];
            // Each entry packs the bit information into the upper 16 bits and the low 16 bits of
            // the byte offset into the lower half, because & binds tighter than | in C#. For
            // example, BitInfo 3 and ByteOffset 0x0120 give 0x00030120.
            for (int i = 0; i < PMT_OFFSET_DEF.ModifiedVarsTable.Length; i++)
            {
                EventParameters[i] = (uint)(PMT_OFFSET_DEF.ModifiedVarsTable[i].BitInfo << 16 | PMT_OFFSET_DEF.ModifiedVarsTable[i].ByteOffset & 0xFFFF);
            }
            // Read xml File
            XmlDocument XMLConfig = new XmlDocument();

            // The report definition XML must exist; later lookups expect nodes ReportDef/Files (or
            // ReportDef/FilesM) with child elements xlsm and xmlpmt, and no other check guards
            // them.
            if (!File.Exists(GetReportPath()))
            {
                error_message = FastTranslate.Translate("Cannot read Report Definition file!", MyParentClass.languageID);
                if (warn) DiMessageHelper.ShowMessage(error_message, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                Boarding = "";
                return false;
            }
            XMLConfig.Load(GetReportPath());
            // The vendor number is formatted with at least two digits, so vendor 7 gives "OEM07".
            ReportGen.SetCfgType("OEM" + MyParentClass.VendorID.ToString("00"));
            String FPTH = "Files";
            // Modular devices read their template and PMT XML names from the "FilesM" section; all
            // other types use "Files".
            if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId)) FPTH = FPTH + "M";
            ReportGen.SetTemplate(GetReportDirPath() + XMLConfig.SelectSingleNode(@"ReportDef/" + FPTH).SelectSingleNode("xlsm").InnerText);
            ReportGen.SetXML(GetReportDirPath() + XMLConfig.SelectSingleNode(@"ReportDef/" + FPTH).SelectSingleNode("xmlpmt").InnerText);

            // Both CRC tables are created up front so that Direct mode, which downloads neither,
            // still has objects whose default field values are written to the report.
            ConnectionConfig.PMT_CRC_Compact CRC_TBL_C = new ConnectionConfig.PMT_CRC_Compact();
            ConnectionConfig.PMT_CRC_Modular CRC_TBL_M = new ConnectionConfig.PMT_CRC_Modular();
            // For device types other than Compact and Modular no normalization setting is added at
            // all.
            if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
            {
                // For Compact devices, offset values are normalized locally
                ReportGen.AddSetting("NormilizedOffsetTable", true);
            }
            else if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
            {
                // For Modular devices, offset values are normalized inside the device itself
                ReportGen.AddSetting("NormilizedOffsetTable", false);
            }

            // CRC tables, device serial and upload counter are read from the device only in
            // download mode.
            if (!Direct)
            {
                if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
                {
                    // A null table means the read failed and the run stops before any report is
                    // generated.
                    CRC_TBL_C = ConnectClass.Download_CRC_TABLE_Compact();
                    if (CRC_TBL_C == null)
                    {
                        error_message = FastTranslate.Translate("Cannot read back device CRC !", MyParentClass.languageID);
                        if (warn) DiMessageHelper.ShowMessage(error_message, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        Boarding = "";
                        return false;
                    }
                }
                else if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
                {
                    CRC_TBL_M = ConnectClass.Download_CRC_TABLE_Modular();
                    if (CRC_TBL_M == null)
                    {
                        error_message = FastTranslate.Translate("Cannot read back device CRC !", MyParentClass.languageID);
                        if (warn) DiMessageHelper.ShowMessage(error_message, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        Boarding = "";
                        return false;
                    }
                }
                ReportGen.AddSetting("Device_Serial", DeviceSerialNumber);
                ReportGen.AddSetting("Device_Uploads", DeviceUploadCounter);
            }

            // These settings are added in both modes; the firmware values come from DataClass
            // fields, which in download mode were refreshed by GetDeviceInfo.
            ReportGen.AddSetting("pmt_mode", "validation");
            ReportGen.AddSetting("language", MyParentClass.languageID);
            ReportGen.AddSetting("FIRMWARE_SERIAL", DeviceSerialNumber);
            ReportGen.AddSetting("FIRMWARE_VERSION", DeviceFirmwareVersion);
            ReportGen.AddSetting("FIRMWARE_UPLOAD_CNT", DeviceUploadCounter);
            FillReportWithDescriptions(useDynamicDesc);
            // The choice of CRC table here follows the connection's reported type, not
            // MyParentClass.Device_Type.
            if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
            {
                ReportGen.AddSetting("CRC_LDV", CRC_TBL_C.CRC_LDV);
                ReportGen.AddSetting("CRC_PDV", CRC_TBL_C.CRC_PDV);
                ReportGen.AddSetting("CRC_PEV", CRC_TBL_C.CRC_PEV);
                ReportGen.AddSetting("SERIAL", CRC_TBL_C.Seriennummer);
                ReportGen.AddSetting("BUILD_LDV", CRC_TBL_C.BuildNr_LDV);
                ReportGen.AddSetting("BUILD_PDV", CRC_TBL_C.BuildNr_PDV);
                ReportGen.AddSetting("BUILD_PEV", CRC_TBL_C.BuildNr_PEV);
            }
            else if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
            {
                ReportGen.AddSetting("CRC_LDV", CRC_TBL_M.CRC_LDV);
                ReportGen.AddSetting("CRC_PDV", CRC_TBL_M.CRC_PDV);
                ReportGen.AddSetting("CRC_PEV", CRC_TBL_M.CRC_PEV);
                ReportGen.AddSetting("SERIAL", CRC_TBL_M.Seriennummer);
                ReportGen.AddSetting("BUILD_LDV", CRC_TBL_M.BuildNr_LDV);
                ReportGen.AddSetting("BUILD_PDV", CRC_TBL_M.BuildNr_PDV);
                ReportGen.AddSetting("BUILD_PEV", CRC_TBL_M.BuildNr_PEV);
            }
            // Only the base name of the output file is kept; the extension is appended once the
            // actual report type is known.
            MyParentClass.PMTValidationReportFileName = Path.GetFileNameWithoutExtension(MyParentClass.outputFilename) + Config.PMTReport;
            Stream s = new MemoryStream();
            // The PMT parameter description XML is serialized into memory and passed as bytes
            // together with the value 1000.
            MyParentClass.SMXDeviceInterface_pmt_xml_org.Save(s);
            ReportGen.SetParamDesc(StreamToByteArray(s), 1000);


            s = new MemoryStream();
            // The parameter export XML is passed the same way, through a new memory stream.
            MyParentClass.peXml.Save(s);
            ReportGen.LoadParamExport(StreamToByteArray(s));

            // Set PMT Parameter Table
            ReportGen.SetParamTable(EventParameters);

            // Config.PDFReport overrides the caller's RType and forces a PDF report.
            if (Config.PDFReport) RType = ReportGenerator.ReportType.pdf;
            ReportGen.SetReportType(RType);
            // Raised only for the duration of RunStandalone and cleared on both outcomes.
            ReportGeneration = true;
            // RunStandalone must return exactly 1 for success; any other value fails the run.
            if (!((1 == (ReportGen.RunStandalone(fileType)))))
            {
                ReportGeneration = false;
                error_message = FastTranslate.Translate("Cannot Execute Validation Report !", MyParentClass.languageID);
                if (warn) DiMessageHelper.ShowMessage(error_message, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                ReportGen = null;
                return false;
            }
            else
            {
                ReportGeneration = false;
                // A successful return with no output stream is still treated as a failure.
                if (ReportGen.OutStream == null)
                {
                    error_message = FastTranslate.Translate("Cannot Execute Validation Report !", MyParentClass.languageID);
                    if (warn) DiMessageHelper.ShowMessage(error_message, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    ReportGen = null;
                    return false;
                }
                else
                {
                    // Stream.Read copies from the stream's current position, so the buffer is
                    // complete only when OutStream is positioned at its start.
                    MyParentClass.PMTValidationReport = new byte[ReportGen.OutStream.Length];
                    ReportGen.OutStream.Read(MyParentClass.PMTValidationReport, 0, (int)ReportGen.OutStream.Length);

                    // Report types other than excel and pdf leave the file name without an
                    // extension.
                    switch (ReportGen.GetReportType())
                    {
                        case ReportGenerator.ReportType.excel:
                            MyParentClass.PMTValidationReportFileName += ".xlsx";
                            break;
                        case ReportGenerator.ReportType.pdf:
                            MyParentClass.PMTValidationReportFileName += ".pdf";
                            break;
                    }
                    // warn also controls saving: with warn false the report is kept only in
                    // MyParentClass.PMTValidationReport, no file is written, and the method
                    // returns true.
                    if (warn)
                    {

                        // A null path from the save dialog, or an empty report, is reported as
                        // "not saved" and fails the call.
                        string newpath = GetSaveAsPath(MyParentClass.PMTValidationReportFileName, MyParentClass.PMTValidationReportFileName, ReportGen.GetReportType());
                        if (MyParentClass.PMTValidationReport != null && MyParentClass.PMTValidationReport.Length > 0 && newpath != null)
                        {
                            FileStream Outstream = new FileStream(newpath, System.IO.FileMode.Create, FileAccess.Write,
                                                    FileShare.None);
                            Outstream.Write(MyParentClass.PMTValidationReport, 0, MyParentClass.PMTValidationReport.Length);
                            Outstream.Close();
                            // Opens the written file with the program associated with its
                            // extension.
                            Process.Start(newpath);
                        }
                        else
                        {
                            error_message = FastTranslate.Translate("Report file not saved!", MyParentClass.languageID);
                            if (warn) DiMessageHelper.ShowMessage(error_message, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            ReportGen = null;
                            return false;
                        }
                    }
                    // The report bytes remain in MyParentClass.PMTValidationReport for
                    // GenerateCompleteReport; only the generator is released.
                    ReportGen = null;
                    return true;
                }
            }
        }

        /// <summary>
        /// Executes Complete Report generation by using PMT, Validation and Export Report
        /// </summary>
        /// <param name="error_message">out parameter error string.</param>
        /// <param name="warn">Show warning dialogs.</param>
        /// <returns>true on success else false</returns>
        public bool GenerateCompleteReport(out string error_message, bool warn = true)
        {
            // Combines the three stored reports into one PDF; PMTValidation must have succeeded
            // beforehand so that PMTValidationReport is set.
            error_message = "";
            if (MyParentClass.PMTValidationReport == null)
            {
                error_message = FastTranslate.Translate("PMT Report should be generated first!", MyParentClass.languageID);
                if (warn) DiMessageHelper.ShowMessage(error_message, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            if (MyParentClass.ExportReport == null)
            {
                error_message = FastTranslate.Translate("Export Report is not avaliable!", MyParentClass.languageID);
                if (warn) DiMessageHelper.ShowMessage(error_message, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            if (MyParentClass.ValidationReport == null)
            {
                error_message = FastTranslate.Translate("Validation Report is not avaliable!", MyParentClass.languageID);
                if (warn) DiMessageHelper.ShowMessage(error_message, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            // A new generator is used, and only the language setting is passed besides the three
            // report buffers and the vendor ID.
            ReportGen = new ReportGenerator();
            ReportGen.AddSetting("language", MyParentClass.languageID);
            ReportGeneration = true;
            // As with RunStandalone, only a return value of 1 counts as success.
            if (!((1 ==
                    (ReportGen.GenerateCompleteReport(MyParentClass.ValidationReport, MyParentClass.ExportReport,
                                                      MyParentClass.PMTValidationReport, MyParentClass.VendorID)))))
            {
                ReportGeneration = false;
                error_message = FastTranslate.Translate("Cannot Execute Complete Report !", MyParentClass.languageID);
                if (warn) DiMessageHelper.ShowMessage(error_message, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                ReportGen = null;
                return false;
            }
            else
            {
                ReportGeneration = false;
                if (ReportGen.OutStream == null)
                {
                    error_message = FastTranslate.Translate("Cannot Execute Complete Report !", MyParentClass.languageID);
                    if (warn) DiMessageHelper.ShowMessage(error_message, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    ReportGen = null;
                    return false;
                }
                else
                {
                    // The whole output stream is copied into a local buffer before the save dialog
                    // is shown.
                    byte[] CompleteReport = new byte[ReportGen.OutStream.Length];
                    ReportGen.OutStream.Read(CompleteReport, 0, (int)ReportGen.OutStream.Length);
                    MyParentClass.PMTCompleteReportFileName = Path.GetFileNameWithoutExtension(MyParentClass.outputFilename) + Config.CompleteReport;
                    // The save dialog is shown even when warn is false, and the file name field is
                    // overwritten with the chosen path, or null if none is returned.
                    MyParentClass.PMTCompleteReportFileName = GetSaveAsPath(MyParentClass.PMTCompleteReportFileName, MyParentClass.PMTCompleteReportFileName,
                                                                  ReportGenerator.ReportType.pdf);
                    // A null path or empty buffer fails the call with "not saved"; otherwise the
                    // PDF is written and opened.
                    if (CompleteReport != null && CompleteReport.Length > 0 && MyParentClass.PMTCompleteReportFileName != null)
                    {
                        FileStream Outstream = new FileStream(MyParentClass.PMTCompleteReportFileName, System.IO.FileMode.Create,
                                                              FileAccess.Write, FileShare.None);
                        Outstream.Write(CompleteReport, 0, CompleteReport.Length);
                        Outstream.Close();
                        Process.Start(MyParentClass.PMTCompleteReportFileName);
                    }
                    else
                    {
                        error_message = FastTranslate.Translate("Report file not saved!", MyParentClass.languageID);
                        if (warn) DiMessageHelper.ShowMessage(error_message, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        ReportGen = null;
                        return false;
                    }
                    ReportGen = null;
                    return true;
                }
            }
        }

        /// <summary>
        /// Locks configuration in device
        /// </summary>
        /// <param name="warn">Show warning dialogs.</param>
        /// <returns>true on success else false</returns>
        public bool LockConfigbutton(bool warn = true)
        {
            // Connects first if needed and adopts the connection's device type, so later checks
            // use the live device.
            if (ConnectClass.Connection_State != DynEnums.ValueOf("Connect_State.Connected", DeviceId)) ConnectClass.Connect(0, 0);
            MyParentClass.Device_Type = ConnectClass.ConnectedDeviceType;
            // StartDevice is called with warnings off regardless of warn.
            if (StartDevice(false, true) == false) return false;
            ConnectionClassLibrary.ConnectClass.Wait(500);
            // The confirmation dialog is shown whether or not warn is set, and declining it
            // returns false.
            string st1 = string.Format(FastTranslate.Translate("By locking the device you confirm, that the configuration was validated using the Validation Report and meets all requirements and guidelines. Set the device to 'locked' now?", MyParentClass.languageID));
            string st2 = "";
            DialogResult result = DiMessageHelper.ShowMessage(st1, FastTranslate.Translate("Warning", MyParentClass.languageID), MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
            if (result == DialogResult.Yes)
            {
                bool res = true;
                // SetConfig_Verified is read first in every case; a false result is ignored only
                // when Device_Type equals 5.
                if (!ConnectClass.SetConfig_Verified && !(MyParentClass.Device_Type == 5))
                    res = false;

                // Modular devices additionally require SetProgram_Verified to succeed; for other
                // types it is not read at all.
                if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
                    if (!ConnectClass.SetProgram_Verified)
                        res = false;

                // Success is reported only when every required verification property returned
                // true.
                if (res)
                {
                    if (warn) DiMessageHelper.ShowMessage(FastTranslate.Translate("Device checked and locked Successfully.", MyParentClass.languageID), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    Boarding = "";
                }
                else
                {
                    st2 = FastTranslate.Translate("Cannot check and lock the Device!", MyParentClass.languageID);
                    if (warn) DiMessageHelper.ShowMessage(st2, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    Boarding = "";
                    return false;
                }
            }
            else
            {
                st2 = FastTranslate.Translate("Locking cancelled !", MyParentClass.languageID);
                if (warn) DiMessageHelper.ShowMessage(st2, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Calculates CRC for device SMF file
        /// </summary>
        public void CalcSMFFileCRC()
        {
            // Open the file to read from.
            OpenFileDialog openFileDialog1 = new OpenFileDialog();
            // The user picks a file, and the method sums a CRC computed over each 26-byte chunk,
            // then shows the total.
            openFileDialog1.Filter = "All Files|*.*";
            if (openFileDialog1.ShowDialog() == DialogResult.Cancel) return;

            FileStream srcStream = null;
            // The whole file is read into memory in one call.
            srcStream = new FileStream(openFileDialog1.FileName, FileMode.Open, FileAccess.Read);
            byte[] file = new byte[srcStream.Length];
            srcStream.Read(file, 0, file.Length);
            srcStream.Close();
            uint crc = 0;
            // Chunks advance by 26 bytes; a 60-byte file yields chunks at offsets 0, 26 and 52,
            // the last one 8 bytes long.
            for (int i = 0; i < file.Length; i += 26)
            {
                // Each chunk goes into a new 28-byte buffer, so the two trailing bytes, and any
                // bytes past a short final chunk, stay zero.
                byte[] localbuf = new byte[28];
                int length_to_read = 26;

                if (file.Length < (i + length_to_read)) length_to_read = file.Length - i;
                SubArray<byte>(file, i, length_to_read).CopyTo(localbuf, 0);

                // The per-chunk CRC values are added in a uint, which wraps silently on overflow
                // in the default unchecked context.
                uint a = this.MyParentClass.CreateCRC(localbuf, 0);
                crc += a;
            }
            DiMessageHelper.ShowMessage("CRC_Frame:" + crc.ToString());
        }

        /// <summary>
        /// Returns Sub-Array of data array
        /// Generic method
        /// </summary>
        /// <typeparam name="T">Generic type param</typeparam>
        /// <param name="data">array to return subarray from</param>
        /// <param name="index">start index</param>
        /// <param name="length">length of subarray</param>
        /// <returns>The subarray</returns>
        public static T[] SubArray<T>(T[] data, int index, int length)
        {
            // Array.Copy throws if index plus length runs past the end of data; for example, data
            // of length 10 with index 8 and length 4 throws.
            T[] result = new T[length];
            Array.Copy(data, index, result, 0, length);
            return result;
        }
        /// <summary>
        /// Converts a byte array from linear to m*n matrix
        /// </summary>
        /// <param name="arr">array to convert</param>
        /// <param name="m">width</param>
        /// <param name="n">height</param>
        /// <returns>new m*n matrix</returns>
        public static byte[,] ConvertMatrix(byte[] arr, int m, int n)
        {
            // The result has n rows of m columns, and source index i lands at row i / m, column i
            // % m; with m = 3 and n = 2, index 4 goes to [1, 1]. arr must hold at least m * n
            // bytes.
            byte[,] result = new byte[n, m];
            for (int i = 0; i < m * n; i++)
            {
                result[i / m, i % m] = arr[i];
            }
            return result;
        }
        /// <summary>
        /// Compares two byte arrays
        /// </summary>
        /// <param name="a1">array 1</param>
        /// <param name="a2">array 2</param>
        /// <returns>false if they are different else true (also true when either is null)</returns>
        public static bool ByteArrayCompare(byte[] a1, byte[] a2)
        {
            // Reference equality also covers two nulls.
            if (a1 == a2)
                return true;

            // A single null counts as equal, as the summary states.
            if (a1 == null || a2 == null)
                return true;

            // Arrays of different lengths differ without comparing any content; otherwise the
            // first differing byte returns false.
            if (a1.Length != a2.Length)
                return false;

            for (int i = 0; i < a1.Length; i++)
            {
                if (a1[i] != a2[i])
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Generates a CRC Header from given CRC Buffer
        /// </summary>
        /// <param name="CRCBuf">CRCBuffer to build CRC Header</param>
        /// <returns>extended buffer with crc header</returns>
        public byte[] MakeCRCHeader(byte[] CRCBuf)
        {
            // Prefixes the buffer with 500 zero bytes: a 100-byte input gives a 600-byte result
            // with the data at indexes 500 to 599.
            byte[] NewCRCBuf = new byte[CRCBuf.Length + 500];
            System.Buffer.BlockCopy(CRCBuf, 0, NewCRCBuf, 500, CRCBuf.Length);
            return NewCRCBuf;
        }
    }
}
