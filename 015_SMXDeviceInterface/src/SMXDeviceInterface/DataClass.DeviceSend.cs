/*
 * Sends a loaded configuration and PMT layout data to a connected device, and copies the parent's
 * description fields into the PEX description XML. Each send method records the device state,
 * continues only when ConnectClass.GotoStop reads true, uploads data along a path chosen by the
 * parent's Device_Type, and on its normal path reads GotoStop or GotoRun at the end according to
 * the recorded state. All PMT transfers use the same handshake: a DS_PMT_VALINIT command with
 * first data byte 0x01, then up to ten polls until a reply's first data byte is 0x02, and only
 * then a DS_PMT_VALOT raw upload. DeviceSendExportConfig stores the device's CRC table in the
 * compilation layout under "PMT CRCs", and DeviceSendPMTConfigComplete reads it back from there
 * and resends it. Progress text goes to Boarding, which each send method clears before it returns.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using AlneZo;

namespace SMXDeviceInterface
{
    public partial class DataClass: IDisposable
    {
        /// <summary>
        /// Uploads the parent's configuration and then a zero PMT layout. With isExport set, it
        /// also reads the device's CRC table, stores it in the layout and shows it. The success
        /// message appears only when warn is set, but the error message appears on every failure.
        /// The result is Error before anything is sent if no file is loaded or StartDevice fails.
        /// </summary>
        public UploadState DeviceSendExportConfig(bool ShowSuccess = true, bool warn = true, bool isExport = false)
        {
            if (!MyParentClass.IsConfigLoaded)
            {
                if (warn)
                    DiMessageHelper.ShowMessage(FastTranslate.Translate("No file loaded !", MyParentClass.languageID), "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return UploadState.Error;
            }

            // The state is read before StartDevice changes anything, so the restore step at the
            // end can compare against it.
            int OldDeviceState = ConnectClass.Device_State;
            if (!StartDevice(warn, true)) return UploadState.Error;

            UploadState State = UploadState.None;

            // Every transfer happens inside this branch. If GotoStop reads false, State stays None
            // and the caller gets the error message and None.
            if (ConnectClass.GotoStop)
            {
                ConnectionClassLibrary.ConnectClass.Wait(1000);

                Boarding = FastTranslate.Translate("Sending Configuration", MyParentClass.languageID);
                if ((Device.Cfg != null) && (Device.Cfg.Length > 0))
                {
                    // Strips the connection header from the stored configuration. For example, if
                    // Cfg is HeaderLen + 500 bytes long, tmp_Data receives the 500 bytes after the
                    // header. A Cfg shorter than HeaderLen gives a negative array size and throws
                    // OverflowException.
                    Byte[] tmp_Data = new Byte[Device.Cfg.Length - ConnectionClassLibrary.ConnectionConfig.HeaderLen];
                    tmp_Data = new Byte[Device.Cfg.Length - ConnectionClassLibrary.ConnectionConfig.HeaderLen];
                    Buffer.BlockCopy(Device.Cfg, ConnectionClassLibrary.ConnectionConfig.HeaderLen, tmp_Data, 0, tmp_Data.Length);

                    // The type check is skipped for an emulator, so any loaded type may be sent to
                    // it.
                    if (!ConnectClass.isEmulatorConnected())
                    {
                        // A loaded Device_Type that differs from the connected type is rejected
                        // unless the device structure is marked UnknownStruct.
                        if ((MyParentClass.Device_Type != ConnectClass.ConnectedDeviceType) && !Device.UnknownStruct)
                        {
                            State = UploadState.NotCompatible;
                            if (warn)
                                DiMessageHelper.ShowMessage(FastTranslate.Translate("Hardware is not compatible !", MyParentClass.languageID), "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            // This early return skips the restore block at the end, so the
                            // run-state handling for this path is done here instead.
                            if (OldDeviceState != DynEnums.ValueOf("Device_State.Stop", DeviceId))
                            {
                                if (ConnectClass.GotoRun)
                                {
                                }
                            }
                            Boarding = "";
                            return UploadState.NotCompatible;
                        }
                    }

                    if (State == UploadState.None)
                    {
                        Boarding = FastTranslate.Translate("Sending Configuration", MyParentClass.languageID);

                        // Selects the upload path by the loaded Device_Type. The first four types
                        // and Compact use the same Upload call with UploadCommand.Config and
                        // false. DCS uses DS_UPLDATABLOCK_CFG with true. A type matching no branch
                        // leaves State at None.
                        if (
                            (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Unknown", DeviceId))
                            || (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId))
                            || (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId))
                            || (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.EncoderBox", DeviceId))
                        )
                        {
                            if (ConnectClass.Upload(tmp_Data, DynEnums.ValueOf("UploadCommand.Config", DeviceId), false) == DynEnums.ValueOf("Upload_State.Success", DeviceId))
                                State = UploadState.Success;
                        }
                        else if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
                        {
                            if (ConnectClass.Upload(tmp_Data, DynEnums.ValueOf("UploadCommand.Config", DeviceId), false) == DynEnums.ValueOf("Upload_State.Success", DeviceId))
                                State = UploadState.Success;
                        }
                        else if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.DCS", DeviceId))
                        {
                            if (ConnectClass.Upload(tmp_Data, DynEnums.ValueOf("Command_Code.DS_UPLDATABLOCK_CFG", DeviceId), true) == DynEnums.ValueOf("Upload_State.Success", DeviceId))
                                State = UploadState.Success;
                        }
                        else if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
                        {
                            // For Modular, the configuration goes to flash sector 1 and the
                            // parent's ProgBuffer goes to sector 2. Success needs all four calls
                            // to succeed, in that order, and a failure stops the chain.
                            if (ConnectClass.SetFlashSector(DynEnums.ValueOf("Command_Code.DS_SETFLASHSECTOR1", DeviceId)))
                                if (ConnectClass.Upload(tmp_Data, DynEnums.ValueOf("UploadCommand.Config", DeviceId), false) == DynEnums.ValueOf("Upload_State.Success", DeviceId))
                                {
                                    Boarding = FastTranslate.Translate("Sending Program", MyParentClass.languageID);
                                    if (ConnectClass.SetFlashSector(DynEnums.ValueOf("Command_Code.DS_SETFLASHSECTOR2", DeviceId)))
                                        if (ConnectClass.Upload(MyParentClass.ProgBuffer, DynEnums.ValueOf("UploadCommand.Config", DeviceId), false) == DynEnums.ValueOf("Upload_State.Success", DeviceId))
                                            State = UploadState.Success;
                                }
                        }
                    }

                    // The serial number is sent only after a successful upload over TCP to a
                    // Modular or Compact device.
                    if ((ConnectClass.Connection_Media == DynEnums.ValueOf("Connect_Media.TCP", DeviceId)) &&
                        ((MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
                        || (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId)))
                        )
                    {
                        if (State == UploadState.Success)
                        {
                            ConnectClass.Request_SendSerial(DeviceSerialNumber);
                        }
                    }


                    /*
                     * send InitPMT command
                     */

                    ConnectionClassLibrary.ConnectionConfig.Command pmtCommand = new ConnectionClassLibrary.ConnectionConfig.Command(
                        ConnectClass.ConnectedDeviceType,
                        DynEnums.ValueOf("Command_Code.DS_PMT_VALINIT", DeviceId),
                        0,
                        ConnectClass.CurrentSendMode,
                        DeviceId,
                        false
                    );
                    // Only the first InitPMT command carries 0x01 in its first data byte. The
                    // polls below send a new command without setting that byte.
                    pmtCommand.StopModeSendPacket.Data[0] = 0x01;
                    ConnectClass.SendCommand(ref pmtCommand);

                     // check, if device is ready
                    bool okFromDevice = false;
                    // Polls up to 10 times with Wait(100) between failed attempts. The device
                    // counts as ready once a reply's first data byte is 0x02.
                    for (int i = 0; i < 10; i++)
                    {
                        // A new Command is built for each attempt, and the check reads the
                        // RecievePacket of that attempt's command.
                        pmtCommand = new ConnectionClassLibrary.ConnectionConfig.Command(
                            ConnectClass.ConnectedDeviceType,
                            DynEnums.ValueOf("Command_Code.DS_PMT_VALINIT", DeviceId),
                            0,
                            ConnectClass.CurrentSendMode,
                            DeviceId,
                            false
                        );
                        ConnectClass.SendCommand(ref pmtCommand);
                        if ((pmtCommand.RecievePacket != null) && (pmtCommand.RecievePacket.Data[0] == 0x02))
                        {
                            okFromDevice = true;
                            break;
                        }
                        ConnectionClassLibrary.ConnectClass.Wait(100);
                    }

                    // If the device never reports ready, every PMT step below is skipped and State
                    // keeps the result of the configuration upload.
                    if (okFromDevice)
                    {
                        /*
                         * send zero-PMT-layout
                         */

                        byte[] tmp = new byte[8];
                        tmp[0] = 0x04;
                        tmp[1] = 0x10;
                        tmp[2] = 0x01;
                        tmp[3] = 0x00;
                        tmp[4] = 0x00;
                        tmp[5] = 0x00;
                        tmp[6] = 0x00;
                        tmp[7] = 0x00;
                        // The CRC covers only the 8 layout bytes. It is then appended low byte
                        // first. For example, a fileCRC of 0x11223344 makes bytes 8 to 11 equal
                        // 0x44, 0x33, 0x22, 0x11.
                        UInt32 fileCRC = MyParentClass.CompilationHelper.getCRC(tmp);
                        System.Array.Resize(ref tmp, 8 + 4);
                        tmp[8] = (byte)(fileCRC & 0xff);
                        tmp[9] = (byte)((fileCRC >> 8) & 0xff);
                        tmp[10] = (byte)((fileCRC >> 16) & 0xff);
                        tmp[11] = (byte)((fileCRC >> 24) & 0xff);
                            

                        // A failed layout upload turns State into Error even after a successful
                        // configuration upload.
                        if (ConnectClass.UploadRaw(
                            tmp,
                            DynEnums.ValueOf("Command_Code.DS_PMT_VALOT", DeviceId)
                            ) != DynEnums.ValueOf("Upload_State.Success", DeviceId)
                        )
                            State = UploadState.Error;

                        // For an export, the device is put through GotoRun, a Wait(7000) and then
                        // GotoStop before the closing PMT command is sent.
                        if (isExport)
                        {
                            if (ConnectClass.GotoRun) {
                                ConnectionClassLibrary.ConnectClass.Wait(7000);
                            }
                            if (ConnectClass.GotoStop) {

                            }
                        }
                        
                        /*
                         * send "good end PMT" command
                         */
                        ConnectionClassLibrary.ConnectionConfig.PMT_CRC_Modular tmp_CrcPmt = new ConnectionClassLibrary.ConnectionConfig.PMT_CRC_Modular();
                        // The closing DL_PMT_CRC command carries a PMT_CRC_Modular with Send_Mode
                        // 1 and Identifier 169.
                        pmtCommand = new ConnectionClassLibrary.ConnectionConfig.Command(ConnectClass.ConnectedDeviceType, DynEnums.ValueOf("Command_Code.DL_PMT_CRC", DeviceId), 0, ConnectClass.CurrentSendMode, DeviceId, false);
                        tmp_CrcPmt.Send_Mode = (byte)1;

                        tmp_CrcPmt.Identifier = (byte)169;
                        
                        

                        // The checksum is the XOR of the first BigArray.Length / 4 words of the
                        // structure. For example, with 8 words it XORs words 0 and 1.
                        UInt32[] BigArray = SMXDeviceInterface.Device.StructureToUIntArray(tmp_CrcPmt, 0);
                        UInt32 xOrPValue = 0;
                        for (int i = 0; i < (BigArray.Length / 4); i++)
                            xOrPValue ^= BigArray[i];
                        tmp_CrcPmt.Checksum = xOrPValue;

                        // Marshals the structure into unmanaged memory, copies its bytes into the
                        // packet data and frees the memory. The packet data must hold at least
                        // Marshal.SizeOf(tmp_CrcPmt) bytes.
                        IntPtr structPointer2 = Marshal.AllocHGlobal(Marshal.SizeOf(tmp_CrcPmt));
                        Marshal.StructureToPtr(tmp_CrcPmt, structPointer2, true);
                        Marshal.Copy(structPointer2, pmtCommand.StopModeSendPacket.Data, 0, Marshal.SizeOf(tmp_CrcPmt));
                        Marshal.FreeHGlobal(structPointer2);

                        // Success only when the configuration and the zero layout were sent as
                        // well; a failed earlier step stays a failure.
                        if (ConnectClass.SendCommand(ref pmtCommand) == DynEnums.ValueOf("Command_State.Success", DeviceId) && State == UploadState.Success)
                            State = UploadState.Success;
                        else
                            State = UploadState.Error;

                        // An export reads the device's CRC table and stores its raw bytes under
                        // "PMT CRCs". DeviceSendPMTConfigComplete later reads that entry to
                        // rebuild the same structure.
                        if (isExport) {
                            // example read CRCs
                            // DL_PMT_CRC
                            tmp_CrcPmt = ConnectClass.Download_CRC_TABLE_Modular();

                            byte[] tmp_IDCrc = new byte[Marshal.SizeOf(tmp_CrcPmt)];

                            structPointer2 = Marshal.AllocHGlobal(Marshal.SizeOf(tmp_CrcPmt));
                            Marshal.StructureToPtr(tmp_CrcPmt, structPointer2, true);
                            Marshal.Copy(structPointer2, tmp_IDCrc, 0, Marshal.SizeOf(tmp_CrcPmt));
                            Marshal.FreeHGlobal(structPointer2);

                            MyParentClass.CompilationHelper.PackFileToLayout("PMT CRCs", tmp_IDCrc);

                            // Each CRC is shown twice, once in decimal and once in hexadecimal.
                            // For example, a CRC_LDV of 255 appears as "255 (0xFF)".
                            string message = String.Format(FastTranslate.Translate("\nCRC for the PLC Code LDV:\t\t{0}\t(0x{0:X})\nCRC for the parameter data PDV:\t{1}\t(0x{1:X})\nCRC for the Offset Table PEV:\t{2}\t(0x{2:X})\n\n", MyParentClass.languageID),
                                tmp_CrcPmt.CRC_LDV,
                                tmp_CrcPmt.CRC_PDV,
                                tmp_CrcPmt.CRC_PEV
                            );
                            DiMessageHelper.ShowMessage(
                                message,
                                FastTranslate.Translate("Information", MyParentClass.languageID),
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Information
                            );
                        }
                    }
                }
                else
                {
                    // This message appears even when warn is false. State stays None here, so the
                    // closing error message follows it.
                    DiMessageHelper.ShowMessage(FastTranslate.Translate("No configuration loaded!", MyParentClass.languageID), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }

                // Reads GotoStop or GotoRun according to the state recorded before StartDevice.
                if (OldDeviceState == DynEnums.ValueOf("Device_State.Stop", DeviceId))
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
            // The success message depends on warn, but the error message below does not.
            if (State == UploadState.Success)
            {
                if (warn)
                    DiMessageHelper.ShowMessage(FastTranslate.Translate("Sending Successfull.", MyParentClass.languageID), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
                DiMessageHelper.ShowMessage(FastTranslate.Translate("An error occured during sending the Configuration. Please try sending the Configuration again.", MyParentClass.languageID), "",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);

            return State;
        }

        /// <summary>
        /// Uploads a ready-made PMT layout from the caller with the InitPMT handshake. There is no
        /// config-loaded check and no StartDevice call, so the device must already be connected.
        /// Success and error messages are always shown.
        /// </summary>
        public UploadState DeviceSendPMTConfig(Byte[] buffer)
        {
            int OldDeviceState = ConnectClass.Device_State;

            UploadState State = UploadState.None;

            if (ConnectClass.GotoStop)
            {
                ConnectionClassLibrary.ConnectClass.Wait(1000);
                
                if (State == UploadState.None)
                {
                    Boarding = FastTranslate.Translate("Sending PMT Configuration", MyParentClass.languageID);

                    // Only Unknown, SCP, Modular200 and EncoderBox get the PMT upload. Any other
                    // type leaves State at None, which is reported as an error.
                    if ((MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Unknown", DeviceId)) 
                        || (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId))
                        || (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId)) 
                        || (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.EncoderBox", DeviceId)))
                    {
                        /*
                         * send InitPMT command
                         */

                        ConnectionClassLibrary.ConnectionConfig.Command pmtCommand = new ConnectionClassLibrary.ConnectionConfig.Command(
                            ConnectClass.ConnectedDeviceType,
                            DynEnums.ValueOf("Command_Code.DS_PMT_VALINIT", DeviceId),
                            0,
                            ConnectClass.CurrentSendMode,
                            DeviceId,
                            false
                        );
                        pmtCommand.StopModeSendPacket.Data[0] = 0x01;
                        ConnectClass.SendCommand(ref pmtCommand);

                        // check, if device is ready

                        bool okFromDevice = false;
                        // Uses the same readiness poll as DeviceSendExportConfig: up to 10
                        // attempts, accepting a reply whose first data byte is 0x02.
                        for (int i = 0; i < 10; i++)
                        {
                            pmtCommand = new ConnectionClassLibrary.ConnectionConfig.Command(
                                ConnectClass.ConnectedDeviceType,
                                DynEnums.ValueOf("Command_Code.DS_PMT_VALINIT", DeviceId),
                                0,
                                ConnectClass.CurrentSendMode,
                                DeviceId,
                                false
                            );
                            ConnectClass.SendCommand(ref pmtCommand);
                            if ((pmtCommand.RecievePacket != null) && (pmtCommand.RecievePacket.Data[0] == 0x02))
                            {
                                okFromDevice = true;
                                break;
                            }
                            ConnectionClassLibrary.ConnectClass.Wait(100);
                        }

                        if (okFromDevice)
                        {
                            /*
                             * now upload PMT_Layout
                             */

                            if (ConnectClass.UploadRaw(
                                buffer,
                                DynEnums.ValueOf("Command_Code.DS_PMT_VALOT", DeviceId)
                                ) == DynEnums.ValueOf("Upload_State.Success", DeviceId)
                            )
                                State = UploadState.Success;
                        }
                        else
                        {
                            // A missing ready reply gives Error. A failed UploadRaw leaves State
                            // at None, and both cases end with the error message.
                            State = UploadState.Error;
                        }
                    }
                }

                // Reads GotoStop or GotoRun according to the state recorded when the method
                // started.
                if (OldDeviceState == DynEnums.ValueOf("Device_State.Stop", DeviceId))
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
            if (State == UploadState.Success)
                DiMessageHelper.ShowMessage(FastTranslate.Translate("Sending Successfull.", MyParentClass.languageID), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
            else
                DiMessageHelper.ShowMessage(FastTranslate.Translate("An error occured during sending the Configuration. Please try sending the Configuration again.", MyParentClass.languageID), "", MessageBoxButtons.OK, MessageBoxIcon.Information);

            return State;
        }

        /// <summary>
        /// First sends the configuration through DeviceSendConfig. It then resends the CRC table
        /// stored by an earlier export, with Send_Mode 3, and finally uploads the caller's PMT
        /// layout. The returned State reflects only the handshake and layout upload. The results of
        /// DeviceSendConfig and the CRC command are not checked.
        /// </summary>
        public UploadState DeviceSendPMTConfigComplete(Byte[] buffer)
        {
            int OldDeviceState = ConnectClass.Device_State;

            UploadState State = UploadState.None;

            if (ConnectClass.GotoStop)
            {
                ConnectionClassLibrary.ConnectClass.Wait(1000);

                DeviceSendConfig(true, true, true);

                ConnectionClassLibrary.ConnectClass.Wait(1000);

                ConnectionClassLibrary.ConnectionConfig.Command AfterConfigPmtCommand = new ConnectionClassLibrary.ConnectionConfig.Command(
                            ConnectClass.ConnectedDeviceType,
                            DynEnums.ValueOf("Command_Code.DL_PMT_CRC", DeviceId),
                            0,
                            ConnectClass.CurrentSendMode,
                            DeviceId,
                            false
                        );

                // Reads the bytes that DeviceSendExportConfig stored under "PMT CRCs". The array
                // is pinned so that Marshal.PtrToStructure can read it in place, and it is
                // unpinned right after.
                byte[] tmp_pmt_idx = MyParentClass.CompilationHelper.GetFileFromLayout("PMT CRCs");

                ConnectionClassLibrary.ConnectionConfig.PMT_CRC_Modular tmp_pmt_idx_copy = new ConnectionClassLibrary.ConnectionConfig.PMT_CRC_Modular();
                GCHandle pinnedPacket2 = GCHandle.Alloc(tmp_pmt_idx, GCHandleType.Pinned);
                tmp_pmt_idx_copy = (ConnectionClassLibrary.ConnectionConfig.PMT_CRC_Modular)Marshal.PtrToStructure(pinnedPacket2.AddrOfPinnedObject(), typeof(ConnectionClassLibrary.ConnectionConfig.PMT_CRC_Modular));
                pinnedPacket2.Free();

                tmp_pmt_idx_copy.Send_Mode = (byte)3;
                // Checksum is cleared first so that the XOR below does not include the value
                // stored in the layout.
                tmp_pmt_idx_copy.Checksum = 0;

                // Uses the same XOR over the first quarter of the structure's words as the export
                // path.
                UInt32[] BigArray = SMXDeviceInterface.Device.StructureToUIntArray(tmp_pmt_idx_copy, 0);
                UInt32 xOrPValue = 0;
                for (int i = 0; i < (BigArray.Length / 4); i++)
                    xOrPValue ^= BigArray[i];
                tmp_pmt_idx_copy.Checksum = xOrPValue;

                IntPtr structPointer2 = Marshal.AllocHGlobal(Marshal.SizeOf(tmp_pmt_idx_copy));
                Marshal.StructureToPtr(tmp_pmt_idx_copy, structPointer2, true);
                Marshal.Copy(structPointer2, AfterConfigPmtCommand.StopModeSendPacket.Data, 0, Marshal.SizeOf(tmp_pmt_idx_copy));
                Marshal.FreeHGlobal(structPointer2);

                // This CRC command must go out before the InitPMT handshake below. It is sent
                // after the configuration and before the layout upload.
                ConnectClass.SendCommand(ref AfterConfigPmtCommand);

                ConnectionClassLibrary.ConnectClass.Wait(1000);

                if (State == UploadState.None)
                {
                    Boarding = FastTranslate.Translate("Sending PMT Configuration", MyParentClass.languageID);

                    if ((MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Unknown", DeviceId))
                        || (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId))
                        || (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId))
                        || (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.EncoderBox", DeviceId)))
                    {
                        /*
                         * send InitPMT command
                         */

                        ConnectionClassLibrary.ConnectionConfig.Command pmtCommand = new ConnectionClassLibrary.ConnectionConfig.Command(
                            ConnectClass.ConnectedDeviceType,
                            DynEnums.ValueOf("Command_Code.DS_PMT_VALINIT", DeviceId),
                            0,
                            ConnectClass.CurrentSendMode,
                            DeviceId,
                            false
                        );
                        pmtCommand.StopModeSendPacket.Data[0] = 1;
                        ConnectClass.SendCommand(ref pmtCommand);

                        // check, if device is ready

                        bool okFromDevice = false;
                        // Polls up to 10 times for a reply whose first data byte is 0x02, waiting
                        // 100 between failed attempts.
                        for (int i = 0; i < 10; i++)
                        {
                            pmtCommand = new ConnectionClassLibrary.ConnectionConfig.Command(
                                ConnectClass.ConnectedDeviceType,
                                DynEnums.ValueOf("Command_Code.DS_PMT_VALINIT", DeviceId),
                                0,
                                ConnectClass.CurrentSendMode,
                                DeviceId,
                                false
                            );
                            ConnectClass.SendCommand(ref pmtCommand);
                            if ((pmtCommand.RecievePacket != null) && (pmtCommand.RecievePacket.Data[0] == 0x02))
                            {
                                okFromDevice = true;
                                break;
                            }
                            ConnectionClassLibrary.ConnectClass.Wait(100);
                        }

                        if (okFromDevice)
                        {
                            /*
                             * now upload PMT_Layout
                             */

                            if (ConnectClass.UploadRaw(
                                buffer,
                                DynEnums.ValueOf("Command_Code.DS_PMT_VALOT", DeviceId)
                                ) == DynEnums.ValueOf("Upload_State.Success", DeviceId)
                            )
                                State = UploadState.Success;
                        }
                        else
                        {
                            // A device that never reports ready gives Error. A failed upload or an
                            // unsupported Device_Type leaves State at None.
                            State = UploadState.Error;
                        }
                    }
                }

                // Reads GotoStop or GotoRun according to the state recorded at the method's start.
                if (OldDeviceState == DynEnums.ValueOf("Device_State.Stop", DeviceId))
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
            if (State == UploadState.Success)
                DiMessageHelper.ShowMessage(FastTranslate.Translate("Sending Successfull.", MyParentClass.languageID), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
            else
                DiMessageHelper.ShowMessage(FastTranslate.Translate("An error occured during sending the Configuration. Please try sending the Configuration again.", MyParentClass.languageID), "", MessageBoxButtons.OK, MessageBoxIcon.Information);

            return State;
        }

        /// <summary>
        /// Writes the parent's description values into the child elements of PEX/Description. It
        /// does nothing when peXml or the Description element is missing, and it skips any child
        /// element that is absent.
        /// </summary>
        public void ReBuildPEXML(bool useDynamicDescriptions = false)
        {
            
            if (this.MyParentClass.peXml == null) return;
            if (this.MyParentClass.peXml["PEX"]["Description"] == null) return;
            XmlElement Descriptions = this.MyParentClass.peXml["PEX"]["Description"];
            // In dynamic mode, each entry's XmlValueKey names the element to fill, and its Value
            // becomes the element's text.
            if (useDynamicDescriptions)
            {
                foreach (var Description in this.MyParentClass.Description.DynamicDescriptions)
                {
                    if (Descriptions[Description.XmlValueKey] != null)
                        Descriptions[Description.XmlValueKey].InnerText = Description.Value;
                }
            }
            else
            {

                if (Descriptions["Installation"] != null) Descriptions["Installation"].InnerText = this.MyParentClass.Description.Installation;
                if (Descriptions["Customer"] != null) Descriptions["Customer"].InnerText = this.MyParentClass.Description.Customer;
                if (Descriptions["Supplier"] != null) Descriptions["Supplier"].InnerText = this.MyParentClass.Description.Supplier;
                if (Descriptions["Installer"] != null) Descriptions["Installer"].InnerText = this.MyParentClass.Description.Installer;
                if (Descriptions["Version"] != null) Descriptions["Version"].InnerText = this.MyParentClass.Description.Version;
                // The element named Phone takes Phone1, and the element named Fax takes Fax1
                // below. The numbered elements take the matching numbered fields.
                if (Descriptions["Phone"] != null) Descriptions["Phone"].InnerText = this.MyParentClass.Description.Phone1;
                if (Descriptions["Phone2"] != null) Descriptions["Phone2"].InnerText = this.MyParentClass.Description.Phone2;
                if (Descriptions["Phone3"] != null) Descriptions["Phone3"].InnerText = this.MyParentClass.Description.Phone3;
                if (Descriptions["Phone4"] != null) Descriptions["Phone4"].InnerText = this.MyParentClass.Description.Phone4;
                if (Descriptions["AKZ"] != null) Descriptions["AKZ"].InnerText = this.MyParentClass.Description.AKZ;
                if (Descriptions["Fax"] != null) Descriptions["Fax"].InnerText = this.MyParentClass.Description.Fax1;
                if (Descriptions["Fax2"] != null) Descriptions["Fax2"].InnerText = this.MyParentClass.Description.Fax2;
                if (Descriptions["Fax3"] != null) Descriptions["Fax3"].InnerText = this.MyParentClass.Description.Fax3;
                if (Descriptions["Fax4"] != null) Descriptions["Fax4"].InnerText = this.MyParentClass.Description.Fax4;
                if (Descriptions["FunctionalCharacteristic"] != null) Descriptions["FunctionalCharacteristic"].InnerText = this.MyParentClass.Description.FunctionalCharacteristic;
                if (Descriptions["Desc"] != null) Descriptions["Desc"].InnerText = this.MyParentClass.Description.Desc;
                if (Descriptions["EndCustomer"] != null) Descriptions["EndCustomer"].InnerText = this.MyParentClass.Description.EndCustomer;
                if (Descriptions["Labelling"] != null) Descriptions["Labelling"].InnerText = this.MyParentClass.Description.Labelling;
                if (Descriptions["Location"] != null) Descriptions["Location"].InnerText = this.MyParentClass.Description.Location;
                if (Descriptions["InstallerDesc"] != null) Descriptions["InstallerDesc"].InnerText = this.MyParentClass.Description.InstallerDesc;
                if (Descriptions["Configuration"] != null) Descriptions["Configuration"].InnerText = this.MyParentClass.Description.Configuration;
                if (Descriptions["Date"] != null) Descriptions["Date"].InnerText = this.MyParentClass.Description.Date;
                if (Descriptions["Hardware"] != null) Descriptions["Hardware"].InnerText = this.MyParentClass.Description.Hardware;
            }
        }
    }
}
