/*
 * Menu handlers for a WinForms dialog that move binary blocks between a connected device and
 * files, start report, validation and export runs, and copy the project tab's fields into a
 * description object. Most device handlers follow one path: check the device type or send mode,
 * switch the link to stop mode with ConnectClass.GotoStop, then either send a Command or call
 * Upload/Download. Their bytes come from DataDoc.LoadfileRequest or go to DataDoc.SavefileRequest.
 * Structures are turned into bytes, and back, by marshalling exactly Marshal.SizeOf bytes. The
 * handlers share ConnectClass's send mode and device type, the DataDoc.Boarding status text and
 * fields on MyParentClass; some are also reachable through public Exe_ methods.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;
using ConnectionClassLibrary;
using static ConnectionClassLibrary.ConnectionConfig;
using LibSMXReport;
using AlneZo;
using smx_cfg;
using SMXDeviceInterface.Properties;

namespace SMXDeviceInterface
{
    public partial class DialogForm : Form
    {
        /// <summary>
        /// Sends a PMT_CRC_Modular with only Send_Mode set as the payload of a DL_PMT_CRC command.
        /// The device must be in stop mode first.
        /// </summary>
        private void emptyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            PMT_CRC_Modular Value = new PMT_CRC_Modular();
            Value.Send_Mode = 1;
            // The nested if tries GotoStop only when the link is not already in Serial_InStop, and
            // the handler gives up when GotoStop returns false.
            if (ConnectClass.CurrentSendMode != DynEnums.ValueOf("Send_Mode.Serial_InStop",DeviceId))
                if (!ConnectClass.GotoStop) return;
            Command newinstruct = new Command(ConnectClass.ConnectedDeviceType, DynEnums.ValueOf("Command_Code.DL_PMT_CRC",DeviceId), 0, ConnectClass.CurrentSendMode, DeviceId);
            // The struct is marshalled into a temporary unmanaged block and copied into the
            // packet. Only Marshal.SizeOf(Value) bytes are written, so StopModeSendPacket.Data
            // must be at least that long or Marshal.Copy throws.
            IntPtr arg = Marshal.AllocHGlobal(Marshal.SizeOf(Value));
            Marshal.StructureToPtr(Value, arg, true);
            Marshal.Copy(arg, newinstruct.StopModeSendPacket.Data, 0, Marshal.SizeOf(Value));
            // The unmanaged block is freed right after the copy, because the packet already holds
            // its own copy of the bytes.
            Marshal.FreeHGlobal(arg);
            ConnectClass.SendCommand(ref newinstruct);
        }

        /// <summary>
        /// Reads the PMT CRC block with DS_PMT_CRC and offers to save it as a .pcm file. Unlike the
        /// two DL handlers, it does not switch to stop mode before sending.
        /// </summary>
        private void readToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            PMT_CRC_Modular Value = new PMT_CRC_Modular(); 
            Value.Send_Mode = 1;
            
            Command newinstruct = new Command(ConnectClass.ConnectedDeviceType, DynEnums.ValueOf("Command_Code.DS_PMT_CRC",DeviceId), 0, ConnectClass.CurrentSendMode, DeviceId);
            ConnectClass.SendCommand(ref newinstruct);

            byte[] appbytes = new byte[Marshal.SizeOf(Value)];
            // Only the first Marshal.SizeOf(PMT_CRC_Modular) bytes of the reply are kept. A reply
            // buffer shorter than that makes BlockCopy throw.
            Buffer.BlockCopy(newinstruct.RecievePacket.Data, 0, appbytes, 0, Marshal.SizeOf(Value));
            // The array is pinned so that its address stays fixed while PtrToStructure reads it,
            // and it is unpinned at once afterwards.
            GCHandle hh = GCHandle.Alloc(appbytes, GCHandleType.Pinned);
            Value = (PMT_CRC_Modular)Marshal.PtrToStructure(hh.AddrOfPinnedObject(), typeof(PMT_CRC_Modular));
            hh.Free();
            // The file receives the raw reply bytes, not a re-serialized struct.
            DataDoc.SavefileRequest(appbytes, "PMT CRC Modlar Files|*.pcm",0,"Untitled.pcm");
        }

        /// <summary>
        /// Sends the start of a .pcm file to the device with DL_PMT_CRC, the counterpart of the
        /// read handler above.
        /// </summary>
        private void binaryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            PMT_CRC_Modular Value = new PMT_CRC_Modular();
            Value.Send_Mode = 1;
            if (ConnectClass.CurrentSendMode != DynEnums.ValueOf("Send_Mode.Serial_InStop",DeviceId))
                if (!ConnectClass.GotoStop) return;
            Command newinstruct = new Command(ConnectClass.ConnectedDeviceType, DynEnums.ValueOf("Command_Code.DL_PMT_CRC",DeviceId), 0, ConnectClass.CurrentSendMode,DeviceId);
            // The file dialog opens only after stop mode is reached. If the user cancels, the
            // handler returns and the device stays in stop mode.
            byte[] LoadingFileArray = DataDoc.LoadfileRequest("PMT CRC Modlar Files|*.pcm");
            if (LoadingFileArray == null) return;
            // Exactly Marshal.SizeOf(Value) bytes are copied. A file shorter than the struct makes
            // BlockCopy throw, and any bytes past that size are ignored.
            Buffer.BlockCopy(LoadingFileArray, 0, newinstruct.StopModeSendPacket.Data, 0, Marshal.SizeOf(Value));
            ConnectClass.SendCommand(ref newinstruct);
        }

        /// <summary>
        /// Shows the PRF/SMF editor tab directly after the project tab. The Contains check keeps
        /// repeated clicks from inserting it twice. If the project tab is missing, IndexOf returns
        /// -1, so the tab goes in at index 0.
        /// </summary>
        private void pRFSMFEditorToolStripMenuItem_Click(object sender, EventArgs e)
        {
            
            if (!MaintabControl.TabPages.Contains(this.PrfSmftabPage))
                MaintabControl.TabPages.Insert(MaintabControl.TabPages.IndexOf(this.ProjecttabPage)+1, this.PrfSmftabPage);
        }

        /// <summary>
        /// Downloads the DL_REQDATABLOCK_FW block and offers to save it as a .CFG file whose name
        /// follows the current output file name.
        /// </summary>
        private void readFileToolStripMenuItem_Click(object sender, EventArgs e)
        { 
            // UnknownStruct is set to true for every connected type except Unknown, and it is set
            // before StartDevice runs.
            Device.UnknownStruct = (ConnectClass.ConnectedDeviceType != DynEnums.ValueOf("Connected_Device_Type.Unknown",DeviceId));
            if (!DataDoc.StartDevice(true,true)) return;
            string FileExt = ".CFG";

            // An empty output name is replaced with "Untitled" in MyParentClass itself, so later
            // handlers see that name too. For example, an output name of "plant.abc" gives a
            // suggested file name of "plant.CFG", prefixed by GetDirectoryNameX.
            if (MyParentClass.outputFilename == "")
                MyParentClass.outputFilename = "Untitled";
            {                
                if (ConnectClass.GotoStop)
                {
                    // Each device handler waits 500 ms after GotoStop succeeds and before it
                    // starts the transfer.
                    ConnectClass.Wait(500);
                    // The status text set here is not cleared by this handler.
                    DataDoc.Boarding = FastTranslate.Translate("Reading Firmware", MyParentClass.languageID);
                    DataDoc.SavefileRequest(ConnectClass.Download(DynEnums.ValueOf("Command_Code.DL_REQDATABLOCK_FW",DeviceId), 0),"Firmware Files|*.cfg",0, MyParentClass.GetDirectoryNameX(MyParentClass.outputFilename) + System.IO.Path.GetFileNameWithoutExtension(MyParentClass.outputFilename) + FileExt);
                }
            }
        }

        /// <summary>
        /// Uploads a firmware file unchanged with UploadCommand.Firmware. The loaded bytes go
        /// straight to Upload with no null or size check. Any state other than Success is shown to
        /// the user as its number.
        /// </summary>
        private void sendFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Device.UnknownStruct = (ConnectClass.ConnectedDeviceType != DynEnums.ValueOf("Connected_Device_Type.Unknown",DeviceId));
            if (!DataDoc.StartDevice(true, true)) return;
            {
                if (ConnectClass.GotoStop)
                {
                    ConnectClass.Wait(500);
                    DataDoc.Boarding = FastTranslate.Translate("Sending Firmware", MyParentClass.languageID);
                    int send_state = ConnectClass.Upload(DataDoc.LoadfileRequest("Firmware Files|*.cfg"), DynEnums.ValueOf("UploadCommand.Firmware",DeviceId), false);
                    if (send_state != DynEnums.ValueOf("Upload_State.Success",DeviceId)) DiMessageHelper.ShowMessage(FastTranslate.Translate("Firmware Data send state : ", MyParentClass.languageID) + send_state.ToString());
                }
            }
        }

        /// <summary>
        /// Like the plain firmware send, but it first rebuilds the CRC field of the file's
        /// Firmware_TYP header and uploads the re-serialized struct.
        /// </summary>
        private void sendWithCRCToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Device.UnknownStruct = (ConnectClass.ConnectedDeviceType != DynEnums.ValueOf("Connected_Device_Type.Unknown",DeviceId));
            if (!DataDoc.StartDevice(true, true)) return;
            {
                if (ConnectClass.GotoStop)
                {
                    ConnectClass.Wait(500);
                    DataDoc.Boarding = FastTranslate.Translate("Sending Firmware", MyParentClass.languageID);
                    byte[] ByteBuffer = DataDoc.LoadfileRequest("Firmware Files|*.cfg");
                    // Returns when the dialog is cancelled or the file is shorter than
                    // Firmware_TYP, which keeps PtrToStructure from reading past the array.
                    if (ByteBuffer == null || ByteBuffer.Length < Marshal.SizeOf(typeof(ConnectClass.Firmware_TYP))) return;

                    // Create the handle.
                    GCHandle handle = GCHandle.Alloc(ByteBuffer, GCHandleType.Pinned);
                    // Only the first Marshal.SizeOf(ConnectClass.Firmware_TYP) bytes of the file are read. The
                    // upload below sends the re-serialized struct, so any bytes past that size are
                    // not sent.
                    ConnectClass.Firmware_TYP temp = (ConnectClass.Firmware_TYP)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(ConnectClass.Firmware_TYP));
                    handle.Free();

                    // The CRC field is zeroed before the struct is serialized, so the new value is
                    // computed over bytes that hold 0 and not the old CRC. The result is then cast
                    // to short.
                    temp.CRC = (short)0;
                    temp.CRC = (short)MyParentClass.CreateCRC(Device.StructureToByteArray(temp, 0), 0);


                    // The struct is serialized a second time here so that the upload carries the
                    // new CRC value.
                    int send_state = ConnectClass.Upload(Device.StructureToByteArray(temp, 0), DynEnums.ValueOf("UploadCommand.Firmware",DeviceId), false);
                    if (send_state != DynEnums.ValueOf("Upload_State.Success",DeviceId)) DiMessageHelper.ShowMessage(FastTranslate.Translate("Firmware Data send state : ", MyParentClass.languageID) + send_state.ToString());
                }
            }
        }

        /// <summary>
        /// Downloads the DS_DNLDATABLOCK_OFFSET block with no stop-mode step and no device type
        /// check. It suggests no file name, and it clears the status text once saving returns.
        /// </summary>
        private void readCompactToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DataDoc.Boarding = FastTranslate.Translate("Downloading Offset Table", MyParentClass.languageID);
            DataDoc.SavefileRequest(ConnectClass.Download(DynEnums.ValueOf("Command_Code.DS_DNLDATABLOCK_OFFSET",DeviceId), 0), "Offset Table Files|*.ot", 0, "");
            DataDoc.Boarding = "";
        }



        /// <summary>
        /// Modular devices only. The handler selects the DS_PMT_OFFSETS flash sector and, if that
        /// succeeds, uploads a .ot file as Config. The upload result is not reported to the user in
        /// either case.
        /// </summary>
        private void sendModularToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular",DeviceId))
            {
                if (ConnectClass.SetFlashSector(DynEnums.ValueOf("Command_Code.DS_PMT_OFFSETS",DeviceId)))
                    if (ConnectClass.Upload(DataDoc.LoadfileRequest("Offset Table Files|*.ot"), DynEnums.ValueOf("UploadCommand.Config",DeviceId), false) == DynEnums.ValueOf("Upload_State.Success",DeviceId))
                    {
                    }
            }
        }

        /// <summary>
        /// Modular devices only. The handler downloads the configuration block, passing
        /// DS_PMT_OFFSETS as the second argument (the code the send handler gives to
        /// SetFlashSector), and saves it as .ot.
        /// </summary>
        private void readModularToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular",DeviceId))
            {
                DataDoc.SavefileRequest(ConnectClass.Download(DynEnums.ValueOf("Command_Code.DL_REQDATABLOCK_CFG",DeviceId), DynEnums.ValueOf("Command_Code.DS_PMT_OFFSETS",DeviceId)), "Offset Table Files|*.ot",0,"Untitled.ot");
            }
        }

        /// <summary>
        /// Public entry that runs DataDoc.Validation with a Signed report type. The failure reason
        /// it returns is not used, and both optional arguments are passed through unchanged.
        /// </summary>
        public void Exe_DirectReportDevice(bool useDynamicDesc = false, SharedEnums.ReportFileType? fileType = null)
        {
            string Reason;
            DataDoc.Validation(ReportGenerator.ReportType.Signed, out Reason, true, true, useDynamicDesc, fileType);
        }

        private void deviceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Exe_DirectReportDevice();
        }

        /// <summary>
        /// BuildPEXML runs before ExportReport. This handler and the "Old" one below differ only in
        /// the last flag, true here and false there. Focus then returns to the form.
        /// </summary>
        private void exportToolStripMenuItem_Click_1(object sender, EventArgs e)
        {
            DataDoc.BuildPEXML();
            string Reason;
            DataDoc.ExportReport(ReportGenerator.ReportType.Signed, out Reason, true, true);

            this.Focus();
        }

        private void exportToolStripMenuItemOld_Click(object sender, EventArgs e)
        {
            DataDoc.BuildPEXML();
            string Reason;
            DataDoc.ExportReport(ReportGenerator.ReportType.Signed, out Reason, true, false);

            this.Focus();
        }

        /// <summary>
        /// Runs PMTValidation for a Signed report. The "Old" variant below differs only in passing
        /// false as the third argument.
        /// </summary>
        private void pMTToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string Reason;
            DataDoc.PMTValidation(ReportGenerator.ReportType.Signed, out Reason, true, true);
            this.Focus();
        }

        private void pMTToolStripMenuItemOld_Click(object sender, EventArgs e)
        {
            string Reason;
            DataDoc.PMTValidation(ReportGenerator.ReportType.Signed, out Reason, false, true);

            this.Focus();

        }

        /// <summary>
        /// Sets the form case before calling InitLoad(true). The PMT, Export and Device handlers
        /// differ only in which ShowingCase they set.
        /// </summary>
        private void pMTToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            Config.FormCase = Config.ShowingCase.PMT;
            InitLoad(true);
        }

        private void exportToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            Config.FormCase = Config.ShowingCase.Export;
            InitLoad(true);

        }

        private void deviceToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            Config.FormCase = Config.ShowingCase.Device;
            InitLoad(true);
        }

        /// <summary>
        /// Clears the stored TrySerial setting and resets the document's serial number to 0.
        /// </summary>
        private void oKToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Properties.Settings.Default.TrySerial = "";
            DataDoc.DeviceSerialNumber = 0;
        }

        /// <summary>
        /// Public entry that reuses the click handler, with this form as the sender.
        /// </summary>
        public void Exe_ResetPassword()
        {
            oKToolStripMenuItem_Click(this, EventArgs.Empty);
        }

        /// <summary>
        /// The Deny and Allow items below only set Authenticate_state.
        /// </summary>
        private void denyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Authenticate_state = Authenticate_States.Deny;
        }

        private void allowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Authenticate_state = Authenticate_States.Allow;
        }

        /// <summary>
        /// Saves the cached configuration to a file. It drops the header from Device.Cfg, adds a
        /// CRC for Compact devices, and picks the file type from the device type.
        /// </summary>
        public void Exe_SaveCachedConfiguration()
        {
            // Device.Cfg must be at least HeaderLen bytes long, or the array size is negative and
            // the allocation throws. For example, 100 cached bytes with an 8-byte header give a
            // 92-byte SubPacket copied from index 8.
            byte[] SubPacket = new byte[Device.Cfg.Length - ConnectionConfig.HeaderLen];
            Buffer.BlockCopy(Device.Cfg, ConnectionConfig.HeaderLen, SubPacket, 0, SubPacket.Length);

            int size = Marshal.SizeOf(typeof(smx_cfg.SMXTransfer_TYP_NoHeader));
            IntPtr tempBuffer = Marshal.AllocHGlobal(size);


            // SubPacket must hold at least Marshal.SizeOf(smx_cfg.SMXTransfer_TYP_NoHeader) bytes, or
            // Marshal.Copy throws.
            Marshal.Copy(SubPacket, 0, tempBuffer, size);
            smx_cfg.SMXTransfer_TYP_NoHeader temp = (smx_cfg.SMXTransfer_TYP_NoHeader)Marshal.PtrToStructure(tempBuffer,
                typeof(smx_cfg.SMXTransfer_TYP_NoHeader));
            Marshal.FreeHGlobal(tempBuffer);

            // Only Compact devices have SubPacket replaced, by the struct that SetCRC_Compact
            // returns, serialized again. The Modular branch leaves the bytes unchanged.
            if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Compact",DeviceId))
            {
                SubPacket = Device.StructureToByteArray(MyParentClass.SetCRC_Compact(SubPacket), 0);
            }
            else if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular",DeviceId))
            {
            }

            // Unknown devices save as .bin, Compact as .CFG2 and Modular as .CFD100CONF2. For any
            // other device type nothing is saved.
            if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Unknown",DeviceId))
            {
                DataDoc.SavefileRequest(SubPacket, "Binary Files|*.bin",ConnectionConfig.HeaderLen);
            }
            else if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Compact",DeviceId))
            {
                DataDoc.SavefileRequest(SubPacket, "Binary Files|*.CFG2",ConnectionConfig.HeaderLen);
            }
            else if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular",DeviceId))
            {
                DataDoc.SavefileRequest(SubPacket, "Binary Files|*.CFD100CONF2",ConnectionConfig.HeaderLen);
            }
        }

        private void configurationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Exe_SaveCachedConfiguration();
             
        }

        /// <summary>
        /// Saves the cached PDF bytes. Nothing happens while MyParentClass.PDF is null, and the PRF
        /// and SMF handlers below follow the same rule.
        /// </summary>
        private void cachePRFToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (MyParentClass.PDF != null)
            {
                {
                    DataDoc.SavefileRequest(MyParentClass.PDF, "PDF Files|*..PDFbin");
                }
            }
        }

        private void prfToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // PRF File
            if (MyParentClass.PRF != null)
            {
                {
                    DataDoc.SavefileRequest(MyParentClass.PRF, "PRF Files|*..PRF");
                }
            }
        }

        private void sMFToolStripMenuItem_Click(object sender, EventArgs e)
        {


            if (MyParentClass.SMF != null)
            {
                {
                    DataDoc.SavefileRequest(MyParentClass.SMF, "SMF Files|*..SMF");
                }

            }
        }
        /// <summary>
        /// A Lock value of true disables the diagnosis and scope buttons and menu items and
        /// switches both tab icons to their "_Dis" keys; false reverses this. ImageKey is written
        /// only when it differs from the wanted key.
        /// </summary>
        private void SetDiagMode(bool Lock)
        {
            this.DiagnosistoolStripButton.Enabled = diagnosisToolStripMenuItem.Enabled = this.ScopetoolStripButton.Enabled = scopeToolStripMenuItem.Enabled = !Lock;
            if (Lock)
            {
                if (this.DiagtabPage.ImageKey != "Diagnosis_Dis")
                    this.DiagtabPage.ImageKey = "Diagnosis_Dis";
                if (this.ScopetabPage.ImageKey != "Scope_Dis")
                    this.ScopetabPage.ImageKey = "Scope_Dis";

            }
            else
            {
                if (this.DiagtabPage.ImageKey != "Diagnosis")
                    this.DiagtabPage.ImageKey = "Diagnosis";
                if (this.ScopetabPage.ImageKey != "Scope")
                    this.ScopetabPage.ImageKey = "Scope";
            }
        }

        /// <summary>
        /// Reads the test offset table from a Modular device after StartDevice and stop mode both
        /// succeed. Other device types do nothing.
        /// </summary>
        private void readTestModularToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!DataDoc.StartDevice(true, true)) return;

            if (ConnectClass.GotoStop)
            {
                if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular",DeviceId))
                {
                    PMT_OFFSET_TYPE temp = ConnectClass.Download_TEST_OFFSET_TABLE();
                    // A null table means the read-back failed. The user is warned and no save
                    // dialog opens.
                    if (temp == null)
                    {
                        DiMessageHelper.ShowMessage(FastTranslate.Translate("Cannot read back device Offset Table!", MyParentClass.languageID), "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return;
                    }

                    DataDoc.SavefileRequest(Device.StructureToByteArray(temp, 0), "Test Offset Table Files|*.tot", 0, "Untitled.tot");
                }
            }
        }



        /// <summary>
        /// Runs a validation sequence on the device: VALINIT, then the optional original
        /// configuration and offset table, then VALFIN, then a return to idle.
        /// </summary>
        private void modularToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Both files are chosen before stop mode is requested. Either dialog may be cancelled;
            // the skipped part is left out, but the init, fin and idle commands are still sent.
            byte[] Cfg2File = DataDoc.LoadfileRequest("Binary Files|*.cfd100Conf1",ConnectionConfig.HeaderLen);
            byte[] LoadingFileArray = DataDoc.LoadfileRequest("Offset Table Files|*.ot");

            if (ConnectClass.GotoStop)
            {
                ConnectClass.Wait(500);

                Command newinstruct = new Command(ConnectClass.ConnectedDeviceType, DynEnums.ValueOf("Command_Code.DS_PMT_VALINIT",DeviceId), 0, ConnectClass.CurrentSendMode, DeviceId);
                ConnectClass.SendCommand(ref newinstruct);

                // Send Cfg2File
                if (Cfg2File != null)
                {
                    DataDoc.Boarding = FastTranslate.Translate("Sending Original Configuration", MyParentClass.languageID);
                    // The device type is checked for each upload, so on a non-Modular device only
                    // the init, fin and idle commands are sent.
                    if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular",DeviceId)) ConnectClass.UploadRaw(Cfg2File, DynEnums.ValueOf("Command_Code.DS_PMT_VALCFGORI",DeviceId));
                }
                // Send Offset
                if (LoadingFileArray != null)
                {
                    DataDoc.Boarding = FastTranslate.Translate("Sending Offset Table", MyParentClass.languageID);
                    if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular",DeviceId)) ConnectClass.UploadRaw(LoadingFileArray, DynEnums.ValueOf("Command_Code.DS_PMT_VALOT",DeviceId));
                }

                // There is a 100 ms pause between the last upload and the VALFIN command.
                ConnectClass.Wait(100);

                newinstruct = new Command(ConnectClass.ConnectedDeviceType, DynEnums.ValueOf("Command_Code.DS_PMT_VALFIN",DeviceId), 0, ConnectClass.CurrentSendMode, DeviceId);
                ConnectClass.SendCommand(ref newinstruct);

                //Send idle
                ConnectClass.SendCommand(DynEnums.ValueOf("Command_Code.SYSTEM_IDLE",DeviceId), (byte)0, ConnectClass.CurrentSendMode);
                ConnectClass.Transmit_State = DynEnums.ValueOf("Transmit_State.Idle",DeviceId);
            }
        }

        /// <summary>
        /// Uploads a .cfd file as Config_Ori after StartDevice and stop mode. The HeaderLen
        /// argument is passed to the loader, and there is no device type check.
        /// </summary>
        private void compactToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!DataDoc.StartDevice(true, true)) return;
            {
                if (ConnectClass.GotoStop)
                {
                    ConnectClass.Wait(500);
                    DataDoc.Boarding = FastTranslate.Translate("Sending Original Configuration", MyParentClass.languageID);
                    int send_state = ConnectClass.Upload(DataDoc.LoadfileRequest("Binary Files|*.cfd",ConnectionConfig.HeaderLen), DynEnums.ValueOf("UploadCommand.Config_Ori",DeviceId), false);
                    if (send_state != DynEnums.ValueOf("Upload_State.Success",DeviceId)) DiMessageHelper.ShowMessage(FastTranslate.Translate("Original Configuration Data send state : ", MyParentClass.languageID) + send_state.ToString());
                }
            }
        }

        /// <summary>
        /// Needs no device. The handler reads a firmware file's Firmware_TYP header and shows the
        /// CRC value stored in it, without recomputing it.
        /// </summary>
        private void showCRCToolStripMenuItem_Click(object sender, EventArgs e)
        {
            {
                byte[] ByteBuffer = DataDoc.LoadfileRequest("Firmware Files|*.cfg");
                if (ByteBuffer == null || ByteBuffer.Length < Marshal.SizeOf(typeof(ConnectClass.Firmware_TYP))) return;

                // Create the handle.
                GCHandle handle = GCHandle.Alloc(ByteBuffer, GCHandleType.Pinned);
                ConnectClass.Firmware_TYP temp = (ConnectClass.Firmware_TYP)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(ConnectClass.Firmware_TYP));
                handle.Free();

                DiMessageHelper.ShowMessage("FW CRC:" + temp.CRC.ToString());
            }
        }

        private void versionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The device's reported version and the document's XDVersion are passed to the version
            // dialog before it is shown modally.
            Device.Ver.Setting(MyParentClass, ConnectClass.GetVersion(), DataDoc.XDVersion);
            Device.Ver.ShowDialog();
        }

        /// <summary>
        /// When the project tab loses focus, every text box and check box is copied into
        /// MyParentClass.Description. The copy goes only in that direction, so later edits to
        /// Description do not show up in the controls from here.
        /// </summary>
        private void ProjecttabPage_Leave(object sender, EventArgs e)
        {
           MyParentClass.Description.Installation = InstallationtextBox.Text;
           MyParentClass.Description.Customer = CustomertextBox.Text;
           MyParentClass.Description.Supplier = SuppliertextBox.Text;
           MyParentClass.Description.Installer = InstallertextBox.Text;
           MyParentClass.Description.Version = VersiontextBox.Text;
           MyParentClass.Description.Phone1 = PhonetextBox1.Text;
           MyParentClass.Description.Phone2 = PhonetextBox2.Text;
           MyParentClass.Description.Phone3 = PhonetextBox3.Text;
           MyParentClass.Description.Phone4 = PhonetextBox4.Text;
           MyParentClass.Description.AKZ = AKZtextBox.Text;
           MyParentClass.Description.Fax1 = FaxtextBox1.Text;
           MyParentClass.Description.Fax2 = FaxtextBox2.Text;
           MyParentClass.Description.Fax3 = FaxtextBox3.Text;
           MyParentClass.Description.Fax4 = FaxtextBox4.Text;
           MyParentClass.Description.FunctionalCharacteristic = FunctionalcharacteristictextBox.Text;
           MyParentClass.Description.Desc = DesctextBox.Text;
           MyParentClass.Description.EndCustomer = EndCustomertextBox.Text;
           MyParentClass.Description.Labelling = LabellingtextBox.Text;
           MyParentClass.Description.Location = LocationtextBox.Text;
           MyParentClass.Description.InstallerDesc = InstallertextBox_Des.Text;
           MyParentClass.Description.Configuration = ConfigurationtextBox.Text;
           MyParentClass.Description.Date = DatetextBox.Text;
           MyParentClass.Description.Hardware = HardwaretextBox.Text;

           // Each Lock flag takes the state of its field's check box.
           MyParentClass.Description.InstallerLock          =  InstallercheckBox.Checked       ;
           MyParentClass.Description.CustomerLock           =  CustomercheckBox  .Checked      ;
           MyParentClass.Description.SupplierLock           =  SuppliercheckBox  .Checked      ;
           MyParentClass.Description.InstallationLock       =  InstallationcheckBox.Checked    ;
           MyParentClass.Description.VersionLock            =  VersioncheckBox .Checked        ;
           MyParentClass.Description.PhoneLock1             =  PhonecheckBox1   .Checked       ;
           MyParentClass.Description.PhoneLock2             =  PhonecheckBox2   .Checked       ;
           MyParentClass.Description.PhoneLock3             =  PhonecheckBox3   .Checked       ;
           MyParentClass.Description.PhoneLock4             =  PhonecheckBox4   .Checked       ;
           MyParentClass.Description.AKZLock                =  AKZcheckBox      .Checked       ;              
           MyParentClass.Description.FaxLock1               =  FaxcheckBox1      .Checked      ;
           MyParentClass.Description.FaxLock2               =  FaxcheckBox2      .Checked      ;
           MyParentClass.Description.FaxLock3               =  FaxcheckBox3      .Checked      ;
           MyParentClass.Description.FaxLock4               =  FaxcheckBox4      .Checked      ;
           MyParentClass.Description.FunctionalCharacteristicLock = FunctionalcharacteristiccheckBox.Checked ;
           MyParentClass.Description.DescLock               =  DesccheckBox .Checked           ;
           MyParentClass.Description.EndCustomerLock        =  EndCustomercheckBox.Checked     ;
           MyParentClass.Description.LabellingLock          =  LabellingcheckBox.Checked       ;
           MyParentClass.Description.LocationLock           =  LocationcheckBox.Checked        ;
           MyParentClass.Description.InstallerDescLock      =  InstallercheckBox_Des.Checked   ;
           MyParentClass.Description.ConfigurationLock      =  ConfigurationcheckBox.Checked   ;
           MyParentClass.Description.DateLock               =  DatecheckBox .Checked           ;
           MyParentClass.Description.HardwareLock           =  HardwarecheckBox.Checked        ;

           // These check boxes set the PMT step options stored in the description.
           MyParentClass.Description.PMTSaveProject               = PMTSaveProjectcheckBox.Checked   ;
           MyParentClass.Description.PMTSendConfiguration         = PMTSendConfigurationcheckBox.Checked   ;
           MyParentClass.Description.PMTSendPRF                    = PMTSendPRFcheckBox.Checked   ;
           MyParentClass.Description.PMTSendPDF                    = PMTSendPDFcheckBox.Checked   ;
           MyParentClass.Description.PMTSendSMF                    = PMTSendSMFcheckBox.Checked   ;
           MyParentClass.Description.PMTGeneratePMTReport          = PMTGeneratePMTReportcheckBox.Checked   ;
           MyParentClass.Description.PMTGenerateCompleteReport     = PMTGenerateCompleteReportcheckBox.Checked   ;
           MyParentClass.Description.PMTLockConfiguration         = PMTLockConfigurationcheckBox.Checked  ;
           MyParentClass.Description.PMTAllowCP                    = PMTCPcheckBox.Checked  ;

           // The report type changes only when the combo box has a selection; otherwise the
           // previous PMTGeneratePMTReportType is kept.
           if (PMTGeneratePMTReportcomboBox.SelectedItem != null)   MyParentClass.Description.PMTGeneratePMTReportType = PMTGeneratePMTReportcomboBox.SelectedItem.ToString();   
        }
    }
}
