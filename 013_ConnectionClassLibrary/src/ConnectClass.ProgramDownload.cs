/*
 * Pulls data off a connected device over the ConnectClass command channel: it selects and verifies
 * flash sectors, reads CRC and offset tables into marshalled structures, and downloads PRF, PDF
 * and SMF images with their CRCs. Every command code, state and device type is looked up with
 * DynEnums.ValueOf keyed by DeviceId, and every request goes out through SendCommand. Each public
 * image download runs a private handler on a worker thread held in UploadDownload, and that field
 * also stops a second transfer from starting while one runs. The handlers walk the image block by
 * block with a packet counter, recover with E_SEND_LAST_PACKET, update CurrentProcessPercent, and
 * end by sending SYSTEM_IDLE and setting Transmit_State to Idle.
 */
using System;
using System.IO.Ports;
using System.Threading;
using System.Management;
using System.Runtime.InteropServices;

using ConnectionClassLibrary;
using static ConnectionClassLibrary.ConnectionConfig;
using AlneZo;


namespace ConnectionClassLibrary
{
    public partial class ConnectClass : IDisposable, Connection, IConnectClass
    {
       /// <summary>
       /// Selects a flash sector and returns whether the device accepted it; any false result also
       /// sets ErrorMessage.
       /// </summary>
       public Boolean SetFlashSector(int FlashSector)
        {
            // Nothing is sent while IdleRequest is false, and ErrorMessage is left as it was.
            if (!IdleRequest) return false;

            Boolean ret = false;
            // Passing the NONE code falls back to sector 1.
            if (FlashSector == DynEnums.ValueOf("Command_Code.NONE", DeviceId))
                FlashSector = DynEnums.ValueOf("Command_Code.DS_SETFLASHSECTOR1", DeviceId);
            // Compact and DCS devices count as success without any command being sent.
            if (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId)) ret = true;
            if (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.DCS", DeviceId)) ret = true;
            // Only the Modular family, SCP and EncoderBox send the sector code, and they succeed
            // only on a Success reply; any other device type keeps ret false and reports an error.
            if ((ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId)) || (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId)) || (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId)) || (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.EncoderBox", DeviceId)))
                ret = SendCommand(FlashSector,3, CurrentSendMode).State == DynEnums.ValueOf("Command_State.Success", DeviceId);

            if (!ret)
                ErrorMessage = "Set Flash Sector Error!";

            return ret;
        }


        public Boolean SetConfig_Verified
        {
            get
            {
                // Modular, Modular200 and SCP must switch to sector 1 before verifying, and a
                // failed switch returns false without sending SYSTEM_VERIFY; other device types go
                // straight to the verify step.
                if ((ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId)) || (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId)) || (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId)))
                {
                    if (!SetFlashSector(DynEnums.ValueOf("Command_Code.DS_SETFLASHSECTOR1", DeviceId))) return false;
                }
                Transmit_State = DynEnums.ValueOf("Transmit_State.Verify", DeviceId);
                Command Cmd = SendCommand(DynEnums.ValueOf("Command_Code.SYSTEM_VERIFY", DeviceId),1,0);
                // Success alone is not enough: the first reply byte must also be 0.
                if (Cmd.State == DynEnums.ValueOf("Command_State.Success", DeviceId) && Cmd.RecievePacket.Data[0] == 0) return true;

                return false;
            }
        }

        public Boolean SetProgram_Verified
        {
            get
            {
                // Only Modular, Modular200 and SCP can pass this check, so any other device type
                // always reads false. It uses sector 2, and the same verify rule as
                // SetConfig_Verified.
                if ((ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId)) || (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId)) || (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId)))
                {
                    if (SetFlashSector(DynEnums.ValueOf("Command_Code.DS_SETFLASHSECTOR2", DeviceId)))
                    {
                        Transmit_State = DynEnums.ValueOf("Transmit_State.Verify", DeviceId);
                        Command Cmd = SendCommand(DynEnums.ValueOf("Command_Code.SYSTEM_VERIFY", DeviceId),1,0);
                        if (Cmd.State == DynEnums.ValueOf("Command_State.Success", DeviceId) && Cmd.RecievePacket.Data[0] == 0) return true;
                    }
                }
                return false;
            }
        }


        /// <summary>
        /// Fetches the CRC block through Download and maps its bytes onto PMT_CRC_Compact; returns
        /// null when Download yields nothing. Unlike the offset-table readers, it does not check
        /// Connection_State first.
        /// </summary>
        public PMT_CRC_Compact Download_CRC_TABLE_Compact()
        {
            byte[] databuffer = null;
           databuffer= Download(DynEnums.ValueOf("Command_Code.DS_DNLDATABLOCK_CRC", DeviceId),0);

            PMT_CRC_Compact PMT_CRC;
            if (databuffer == null) return null;

            // The bytes are copied into unmanaged memory so that Marshal.PtrToStructure can lay
            // them out by the structure's declared layout; the memory is freed straight after.
            IntPtr buf = Marshal.AllocHGlobal(databuffer.Length);
            Marshal.Copy(databuffer,0,buf,databuffer.Length); 
            PMT_CRC = (PMT_CRC_Compact)Marshal.PtrToStructure(buf, typeof(PMT_CRC_Compact));
            Marshal.FreeHGlobal(buf);
            return PMT_CRC;

        }

        /// <summary>
        /// Reads the CRC table in one DS_PMT_CRC command and maps the start of the reply data onto
        /// PMT_CRC_Modular.
        /// </summary>
        public PMT_CRC_Modular Download_CRC_TABLE_Modular()
        {
            PMT_CRC_Modular PMT_CRC= new PMT_CRC_Modular();
            PMT_CRC.Send_Mode = 1;
            ConnectionConfig.Command Command = new ConnectionConfig.Command(ConnectedDeviceType, DynEnums.ValueOf("Command_Code.DS_PMT_CRC", DeviceId), 0, CurrentSendMode, DeviceId, false);


            // The returned state is not checked here; only a missing reply packet below leads to
            // null.
            SendCommand(ref Command);
            // Marshal.SizeOf of the structure sets how many reply bytes are copied;
            // Buffer.BlockCopy throws if Data holds fewer.
            byte[] TempBuf = new byte[Marshal.SizeOf(PMT_CRC)];

            if (Command.RecievePacket == null) return null;
            Buffer.BlockCopy(Command.RecievePacket.Data, 0, TempBuf, 0, Marshal.SizeOf(PMT_CRC));
            // The copy is pinned so its address stays fixed while PtrToStructure reads it, and the
            // handle is released straight after.
            GCHandle handle=GCHandle.Alloc(TempBuf,GCHandleType.Pinned);
            PMT_CRC = (PMT_CRC_Modular)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(PMT_CRC_Modular)); ;
            handle.Free();

          
            

            return PMT_CRC;

        }

        /// <summary>
        /// Returns null when not connected or when Download returns nothing; otherwise the bytes
        /// map onto PMT_OFFSET_TYPE as in Download_CRC_TABLE_Compact.
        /// </summary>
        public PMT_OFFSET_TYPE Download_TEST_OFFSET_TABLE()
        {
            byte[] databuffer = null;

            if (Connection_State != DynEnums.ValueOf("Connect_State.Connected", DeviceId)) return null;
            databuffer = Download(DynEnums.ValueOf("Command_Code.DS_DNLDATABLOCK_TEST_OFFSET", DeviceId), 0);  

            PMT_OFFSET_TYPE PMT_OFFSET = new PMT_OFFSET_TYPE();
            if (databuffer == null) return null;
            IntPtr buf = Marshal.AllocHGlobal(databuffer.Length);
            Marshal.Copy(databuffer, 0, buf, databuffer.Length); 
            PMT_OFFSET= (PMT_OFFSET_TYPE)Marshal.PtrToStructure(buf, typeof(PMT_OFFSET_TYPE));
            Marshal.FreeHGlobal(buf);
            return PMT_OFFSET;
        }

        public PMT_OFFSET_TYPE Download_OFFSET_TABLE()
        {

            byte[] databuffer = null;
            if (Connection_State != DynEnums.ValueOf("Connect_State.Connected", DeviceId)) return null;
            // Compact devices use their own download code, while the Modular family and SCP
            // request a config block with DS_PMT_OFFSETS as the second argument. Any other device
            // type leaves databuffer null, so the method returns null.
            if (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
                databuffer = Download(DynEnums.ValueOf("Command_Code.DS_DNLDATABLOCK_OFFSET", DeviceId), 0);
            else if((ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))||(ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId))||(ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId)))
                databuffer = Download(DynEnums.ValueOf("Command_Code.DL_REQDATABLOCK_CFG", DeviceId), DynEnums.ValueOf("Command_Code.DS_PMT_OFFSETS", DeviceId));

            PMT_OFFSET_TYPE PMT_OFFSET = new PMT_OFFSET_TYPE();
            if (databuffer == null) return null;

            IntPtr buf = Marshal.AllocHGlobal(databuffer.Length);
            Marshal.Copy(databuffer, 0, buf, databuffer.Length); 
            PMT_OFFSET = (PMT_OFFSET_TYPE)Marshal.PtrToStructure(buf, typeof(PMT_OFFSET_TYPE));
            Marshal.FreeHGlobal(buf);
            return PMT_OFFSET;
        }



        /// <summary>
        /// Worker body shared by Download_PDF and Download_PRF: it downloads Len bytes in blocks,
        /// returning them in buffer and the device CRC in CRC. buffer ends up null on any failure
        /// or when fewer than Len bytes arrived.
        /// </summary>
        private void Download_PRFPDFCommandHandler(out Byte[] buffer,out int CRC, int Len)
        {
            CRC = 0;
       
            // The frame length is fixed to Len here and never changes during the transfer.
            buffer = new byte[Len];

            // The four-byte pre-command (the same one Set100Firmware sends) goes out only when
            // CurrentFirmware is set and compaire(2, 0, 2, 100) returns zero or less. Its result
            // is not checked.
            if (CurrentFirmware != null && CurrentFirmware.compaire(2, 0, 2, 100) <= 0)
            {
                Command Command1 = new ConnectionConfig.Command(ConnectedDeviceType, DynEnums.ValueOf("Command_Code.DL_REQDATABLOCK_CFG", DeviceId), 0, CurrentSendMode, DeviceId, false);
                Command1.StopModeSendPacket.Data[0] = 10;
                Command1.StopModeSendPacket.Data[1] = 0;
                Command1.StopModeSendPacket.Data[2] = 1;
                Command1.StopModeSendPacket.Data[3] = 0xfd;
                this.SendCommand(ref Command1);

            }

            int startblock = 0;
            short packetID = 1;

            Datenblock_Typ Datenblock_Parameter = new Datenblock_Typ();
            Datenblock_Parameter.Framelen = buffer.Length;
            Datenblock_Parameter.blocklen = (ushort)buffer.Length;
            Datenblock_Parameter.blockoffset = 0;


            // Opening request with sub-code 1 and packet counter 1; its reply carries the CRC in
            // the first four data bytes.
            Command Command = new ConnectionConfig.Command(ConnectedDeviceType, DynEnums.ValueOf("Command_Code.DL_REQDATABLOCK_CFG", DeviceId), 0, CurrentSendMode, DeviceId, false);

           

            Datenblock_Parameter.blockoffset = (ushort)startblock;
            Datenblock_Parameter.blocklen = (ushort)(Datenblock_Parameter.Framelen - Datenblock_Parameter.blockoffset);
            if (Datenblock_Parameter.blocklen > MAX_DOWNLOADDATA) Datenblock_Parameter.blocklen = MAX_DOWNLOADDATA;
            Command.SendCounter = packetID;
            Command.StopModeSendPacket.Data[0] = 1;

            // If the opening request fails, buffer becomes null, so the block loop is skipped, but
            // SYSTEM_IDLE is still sent at the end.
            if (SendCommand(ref Command) == DynEnums.ValueOf("Command_State.Success", DeviceId))
                CRC = BitConverter.ToInt32(Command.RecievePacket.Data, 0);
            else
                buffer = null;

           
            if (buffer != null)
            {
                // The loop ends when every byte has arrived, when Transmit_State becomes Abort, or
                // when a failed recovery nulls buffer.
                while ((startblock < buffer.Length) && (Transmit_State != DynEnums.ValueOf("Transmit_State.Abort", DeviceId)) && (buffer != null))
                {
                    Command = new ConnectionConfig.Command(ConnectedDeviceType, DynEnums.ValueOf("Command_Code.DL_REQDATABLOCK_CFG", DeviceId), 0, CurrentSendMode, DeviceId, false);

                    // Each block asks for the bytes still missing, capped at MAX_DOWNLOADDATA. For
                    // example, with a 1000-byte frame, a cap of 256 and startblock 768, blocklen
                    // is 232.
                    Datenblock_Parameter.blockoffset = (ushort)startblock;
                    Datenblock_Parameter.blocklen = (ushort)(Datenblock_Parameter.Framelen - Datenblock_Parameter.blockoffset);
                    if (Datenblock_Parameter.blocklen > MAX_DOWNLOADDATA) Datenblock_Parameter.blocklen = MAX_DOWNLOADDATA;


                    // Datenblock_Parameter is marshalled into the head of the send data. Data[0]
                    // is overwritten with sub-code 2 afterwards, so this order of steps must be
                    // kept.
                    IntPtr buff = Marshal.AllocHGlobal(Marshal.SizeOf(Datenblock_Parameter));
                    Marshal.StructureToPtr(Datenblock_Parameter, buff, false);
                    Marshal.Copy(buff, Command.StopModeSendPacket.Data, 0, Marshal.SizeOf(Datenblock_Parameter));
                    Marshal.FreeHGlobal(buff);

                    // TotalBlocks is the ceiling of Framelen / MAX_DOWNLOADDATA: with 1000 bytes
                    // and a cap of 256, 3 whole blocks plus one for the 232-byte rest give 4.
                    Command.TotalBlocks = (ushort)(Datenblock_Parameter.Framelen / MAX_DOWNLOADDATA);
                    if (Datenblock_Parameter.Framelen % MAX_DOWNLOADDATA != 0) Command.TotalBlocks++;
                    Command.SendCounter = packetID;
                    Command.StopModeSendPacket.Data[0] = 2;
                    // Progress follows the packet counter; packet 2 of 4 gives 50. A single-block
                    // frame leaves CurrentProcessPercent as it was.
                    if ((Command.TotalBlocks > 1) && (Command.SendCounter != 0))
                        CurrentProcessPercent = (Command.SendCounter * 100) / Command.TotalBlocks;

                    Boolean err = false;
                    // A pending LastPacket forces one recovery pass and is cleared, but the
                    // request below is still sent; a matching reply clears err again.
                    if (LastPacket)
                    {
                        err = true;
                        LastPacket = false;
                    }
                    if (SendCommand(ref Command) == DynEnums.ValueOf("Command_State.Success", DeviceId))
                    {
                        // Only a reply with the expected counter is copied, at startblock, and the
                        // counter then advances. A lower counter leaves err false, so the same
                        // block is requested again; a higher counter goes to recovery.
                        if (Command.RecievePacket.Packet_Counter == packetID)
                        {
                            System.Buffer.BlockCopy(Command.RecievePacket.Data, 0, buffer, startblock, (int)Datenblock_Parameter.blocklen);
                            startblock += Datenblock_Parameter.blocklen; packetID++;
                            err = false;
                        }
                        else if (Command.RecievePacket.Packet_Counter > packetID)
                            err = true;

                    }
                    else
                        err = true;

                    if (err == true)
                    {
                        // Recovery re-sends with E_SEND_LAST_PACKET and the same packet counter,
                        // acknowledging DL_REQDATABLOCK_CFG, and accepts the reply by the same
                        // counter rules.
                        Command = new ConnectionConfig.Command(ConnectedDeviceType, DynEnums.ValueOf("Command_Code.E_SEND_LAST_PACKET", DeviceId), 3, CurrentSendMode, DeviceId, false);
                        Command.TotalBlocks = (ushort)(Datenblock_Parameter.Framelen / MAX_DOWNLOADDATA);
                        if (Datenblock_Parameter.Framelen % MAX_DOWNLOADDATA != 0) Command.TotalBlocks++;
                        Command.SendCounter = packetID;
                        Command.StopModeSendPacket.Data[0] = 2;

                        Command.Act = ConnectionConfig.Command_Ack(DynEnums.ValueOf("Command_Code.DL_REQDATABLOCK_CFG", DeviceId), ConnectedDeviceType, DeviceId);
                        err = false;
                        if (SendCommand(ref Command) == DynEnums.ValueOf("Command_State.Success", DeviceId))
                        {
                            if (Command.RecievePacket.Packet_Counter == packetID)
                            {
                                System.Buffer.BlockCopy(Command.RecievePacket.Data, 0, buffer, startblock, (int)Datenblock_Parameter.blocklen);
                                startblock += Datenblock_Parameter.blocklen; packetID++;
                                err = false;
                            }
                            else if (Command.RecievePacket.Packet_Counter > packetID)
                                err = true;

                        }
                        else
                            err = true;

                        // A single failed recovery ends the whole download with a null buffer.
                        if (err == true)
                        {
                            buffer = null;
                            break;
                        }
                    }

                }

            }

            // SYSTEM_IDLE and the Idle state are set on every path out of the handler, including
            // failures and aborts.
            SendCommand(DynEnums.ValueOf("Command_Code.SYSTEM_IDLE", DeviceId), 0, CurrentSendMode);
            Transmit_State = DynEnums.ValueOf("Transmit_State.Idle", DeviceId);
            // An aborted or short transfer leaves startblock below the frame length, so the
            // partial data is discarded.
            if (buffer!=null)
                if (startblock!=buffer.Length)
                buffer=null;


        }

        #region "PRF/PDF Handling"
        /// <summary>
        /// Downloads Device_PDFLen bytes on a worker thread and blocks until it finishes, polling
        /// IsAlive with Wait(40) between checks. Returns null at once if another transfer holds
        /// UploadDownload.
        /// </summary>
        public Byte[] Download_PDF(out int PDFCRC)
        {
            PDFCRC = 0;
            if (UploadDownload != null) return null;
            int CRC = 0;
            Byte[] PDF = null;

            // C# lambdas cannot capture out parameters, so the thread writes into the locals PDF
            // and CRC, which are copied out once it has ended.
            UploadDownload = new Thread (() =>
            {
                Download_PRFPDFCommandHandler(out PDF, out CRC, Device_PDFLen); return;
            }); 
            UploadDownload.Start();
            while (UploadDownload.IsAlive) Wait(40);
            // Clearing UploadDownload is what lets the next transfer start.
            UploadDownload = null;
            PDFCRC = CRC;

            return PDF;

        }
        #endregion


        #region "PRF/PDF Handling"
        /// <summary>
        /// Same flow as Download_PDF, sized by Device_PRFLen.
        /// </summary>
        public Byte[] Download_PRF(out int PRFCRC)
        {
            PRFCRC = 0;

            if (UploadDownload != null) return null;
            int CRC = 0;
            Byte[] PRF = null;

            UploadDownload = new Thread(() =>
            {
                Download_PRFPDFCommandHandler(out PRF, out CRC, Device_PRFLen); return;
            }); 
            UploadDownload.Start();
            while (UploadDownload.IsAlive) Wait(40);
            UploadDownload = null;
            PRFCRC = CRC;
            return PRF;

        }
        #endregion



        /// <summary>
        /// Worker body for Download_SMF. The buffer first has Device_SMFLen bytes, is resized from
        /// the header in packet 1, and is then filled block by block; afterwards the device CRC is
        /// requested.
        /// </summary>
        private void Download_SMFCommandHandler( out Byte[] buffer, out int SMFCRC)
        {

            SMFCRC = 0;
           
            buffer = new byte[Device_SMFLen];

            // Same firmware-gated pre-command as in the PRF/PDF handler.
            if (CurrentFirmware!=null && CurrentFirmware.compaire(2, 0, 2, 100) <= 0)
            {
                Command Command1 = new ConnectionConfig.Command(ConnectedDeviceType, DynEnums.ValueOf("Command_Code.DL_REQDATABLOCK_CFG", DeviceId), 0, CurrentSendMode, DeviceId, false);
                Command1.StopModeSendPacket.Data[0] = 10;
                Command1.StopModeSendPacket.Data[1] = 0;
                Command1.StopModeSendPacket.Data[2] = 1;
                Command1.StopModeSendPacket.Data[3] = 0xfd;
                this.SendCommand(ref Command1);
                
            }

            int startblock = 0;
            short packetID = 1;

            Datenblock_Typ Datenblock_Parameter = new Datenblock_Typ();


            // Opening request with sub-code 3 and counter 0; a failed reply nulls buffer, which
            // skips the loop and the CRC request.
            ConnectionConfig.Command Command = new ConnectionConfig.Command(ConnectedDeviceType, DynEnums.ValueOf("Command_Code.DL_REQDATABLOCK_CFG", DeviceId), 0, CurrentSendMode, DeviceId, false);
            Command.SendCounter = 0;
            Command.StopModeSendPacket.Data[0] = 3;
            if (SendCommand(ref Command) != DynEnums.ValueOf("Command_State.Success", DeviceId))
                buffer = null;
            short Anzahl_X = 0;
            short Anzahl_Y = 0;
            short Retrys = 0;

           
            while ((buffer != null) && (startblock < buffer.Length) && (Transmit_State != DynEnums.ValueOf("Transmit_State.Abort", DeviceId)))
            {
                Command = new ConnectionConfig.Command(ConnectedDeviceType, DynEnums.ValueOf("Command_Code.DL_REQDATABLOCK_CFG", DeviceId), 0, CurrentSendMode, DeviceId, false);
                // Framelen is reset every pass because buffer is replaced after packet 1, so the
                // block sizes and TotalBlocks follow the new length.
                Datenblock_Parameter.Framelen = buffer.Length;
                Datenblock_Parameter.blockoffset = (ushort)startblock;
                Datenblock_Parameter.blocklen = (ushort)(Datenblock_Parameter.Framelen - Datenblock_Parameter.blockoffset);
                if (Datenblock_Parameter.blocklen > MAX_DOWNLOADDATA) Datenblock_Parameter.blocklen = MAX_DOWNLOADDATA;

                IntPtr buff = Marshal.AllocHGlobal(Marshal.SizeOf(Datenblock_Parameter));
                Marshal.StructureToPtr(Datenblock_Parameter, buff, false);
                Marshal.Copy(buff, Command.StopModeSendPacket.Data, 0, Marshal.SizeOf(Datenblock_Parameter));
                Marshal.FreeHGlobal(buff);

                Command.TotalBlocks = (ushort)(Datenblock_Parameter.Framelen / MAX_DOWNLOADDATA);
                if (Datenblock_Parameter.Framelen % MAX_DOWNLOADDATA != 0) Command.TotalBlocks++;
                Command.SendCounter = packetID;
                Command.StopModeSendPacket.Data[0] = 4;
                if ((Command.TotalBlocks > 1) && (Command.SendCounter != 0))
                    CurrentProcessPercent = (Command.SendCounter * 100) / Command.TotalBlocks;


                Boolean err = false;
                // Here a pending LastPacket skips the normal request entirely, because of the
                // short-circuit on !err, and goes straight to recovery.
                if (LastPacket)
                {
                    err = true;
                    LastPacket = false;
                }
                
                if (!err && SendCommand(ref Command) == DynEnums.ValueOf("Command_State.Success", DeviceId))
                {
                    // A reply only counts when its Reserved field is 4; any other value leaves err
                    // false, and the same block is asked for again without counting a retry.
                    if (Command.RecievePacket.Reserved == 4)
                    {
                        if (Command.RecievePacket.Packet_Counter == packetID)
                        {
                            // Packet 1 starts with an SMF_Transfer_Typ header whose Anzahl_X and
                            // Anzahl_Y set the real size: for 10 and 20 the buffer becomes 208 +
                            // 200 = 408 bytes. Negative values end the download with null.
                            if (packetID == 1)
                            {
                                GCHandle handle = GCHandle.Alloc(Command.RecievePacket.Data, GCHandleType.Pinned);
                                SMF_Transfer_Typ SMF_Transfer = (SMF_Transfer_Typ)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(SMF_Transfer_Typ));
                                handle.Free();
                                Anzahl_X = SMF_Transfer.Anzahl_X;
                                Anzahl_Y = SMF_Transfer.Anzahl_Y;
                                if (Anzahl_X < 0 || Anzahl_Y < 0)
                                {
                                    buffer = null;
                                    break;
                                }
                                // Replacing the buffer loses nothing, since packet 1 is always
                                // copied at startblock 0.
                                buffer = new byte[208 + (Anzahl_X * Anzahl_Y)];
                            }
                            // The block must fit both the buffer and the reply data. packet 1's
                            // blocklen was sized from Device_SMFLen, so a resized buffer smaller
                            // than that block ends the download.
                            if (startblock + Datenblock_Parameter.blocklen > buffer.Length || Datenblock_Parameter.blocklen > Command.RecievePacket.Data.Length)
                            {
                                buffer = null;
                                break;
                            }
                            err = false;
                            Retrys = 0;
                            System.Buffer.BlockCopy(Command.RecievePacket.Data, 0, buffer, startblock, (int)Datenblock_Parameter.blocklen);
                            startblock += Datenblock_Parameter.blocklen; packetID++;
                        }
                        else if (Command.RecievePacket.Packet_Counter > packetID)
                        {
                            // A counter ahead of the expected one sets Retrys to 10, so if the
                            // recovery below also fails, the download ends at once.
                            Retrys = 10;
                            err = true;
                        }
                    }
                }
                else
                    err = true;

                if (err == true)
                {
                    // Recovery resends the current block with E_SEND_LAST_PACKET; a successful
                    // copy resets Retrys to 0.
                    Command = new ConnectionConfig.Command(ConnectedDeviceType, DynEnums.ValueOf("Command_Code.E_SEND_LAST_PACKET", DeviceId), 3, CurrentSendMode, DeviceId, false);
                    Command.TotalBlocks = (ushort)(Datenblock_Parameter.Framelen / MAX_DOWNLOADDATA);
                    if (Datenblock_Parameter.Framelen % MAX_DOWNLOADDATA != 0) Command.TotalBlocks++;
                    Command.SendCounter = packetID;
                    Command.StopModeSendPacket.Data[0] = 4;

                    Command.Act = ConnectionConfig.Command_Ack(DynEnums.ValueOf("Command_Code.DL_REQDATABLOCK_CFG", DeviceId), ConnectedDeviceType, DeviceId);
                    err = false;
                    if (SendCommand(ref Command) == DynEnums.ValueOf("Command_State.Success", DeviceId))
                    {
                        // Recovery needs both the expected counter and Reserved 4. A matching
                        // counter with another Reserved value leaves err false, so no retry is
                        // counted.
                        if (Command.RecievePacket.Packet_Counter == packetID && Command.RecievePacket.Reserved == 4)
                        {
                            if (packetID == 1)
                            {
                                GCHandle handle = GCHandle.Alloc(Command.RecievePacket.Data, GCHandleType.Pinned);
                                SMF_Transfer_Typ SMF_Transfer = (SMF_Transfer_Typ)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(SMF_Transfer_Typ));
                                handle.Free();
                                Anzahl_X = SMF_Transfer.Anzahl_X;
                                Anzahl_Y = SMF_Transfer.Anzahl_Y;
                                if (Anzahl_X < 0 || Anzahl_Y < 0)
                                {
                                    buffer = null;
                                    break;
                                }
                                buffer = new byte[208 + (Anzahl_X * Anzahl_Y)];
                            }
                            if (startblock + Datenblock_Parameter.blocklen > buffer.Length || Datenblock_Parameter.blocklen > Command.RecievePacket.Data.Length)
                            {
                                buffer = null;
                                break;
                            }
                            err = false;
                            Retrys = 0;
                            System.Buffer.BlockCopy(Command.RecievePacket.Data, 0, buffer, startblock, (int)Datenblock_Parameter.blocklen);
                            startblock += Datenblock_Parameter.blocklen; packetID++;
                        }
                        else if (Command.RecievePacket.Packet_Counter > packetID)
                        {
                            Retrys = 10;
                            err = true;
                        }
                    }
                    else
                        err = true;

                    // Retrys counts failed recoveries in a row: ten failures take it from 0 to 10,
                    // and the eleventh ends the download with a null buffer.
                    if (err == true && Retrys >= 10)
                    {
                        buffer = null;
                        break;
                    }
                    if (err == true)
                        Retrys++;

                }
            }

            // After a full transfer, sub-code 5 fetches the CRC from the first four reply bytes.
            // If that request fails, SMFCRC stays 0 but the data is kept.
            if (buffer != null)
            {
                Command = new ConnectionConfig.Command(ConnectedDeviceType, DynEnums.ValueOf("Command_Code.DL_REQDATABLOCK_CFG", DeviceId), 3, CurrentSendMode, DeviceId, false);

                Command.StopModeSendPacket.Data[0] = 5;
                if (SendCommand(ref Command) == DynEnums.ValueOf("Command_State.Success", DeviceId))
                    SMFCRC = BitConverter.ToInt32(Command.RecievePacket.Data, 0);

            }

            SendCommand(DynEnums.ValueOf("Command_Code.SYSTEM_IDLE", DeviceId), 0, CurrentSendMode);         
            Transmit_State = DynEnums.ValueOf("Transmit_State.Idle", DeviceId);
            // A transfer cut short by Abort leaves startblock below the buffer length, so the data
            // is discarded.
            if (buffer!=null)
                if (startblock != buffer.Length)
                    buffer = null;
        }





        #region "SMF Handling"
        /// <summary>
        /// Runs the SMF handler on a worker thread in the same way as Download_PDF, returning null
        /// when another transfer is active.
        /// </summary>
        public Byte[] Download_SMF(out int SMFCRC)
        {
            SMFCRC = 0;
            if (UploadDownload != null) return null;

            Byte[] SMF=null;
            int SMF_CRC = 0;
            UploadDownload = new Thread(() =>
            {
                Download_SMFCommandHandler(out SMF, out SMF_CRC); return;
            }); 
            UploadDownload.Start();
            while (UploadDownload.IsAlive) Wait(40);
            UploadDownload = null;
            SMFCRC = SMF_CRC;
            return SMF;
        }
        #endregion

        /// <summary>
        /// Polls the device for the SMF and PRF CRCs together, returning true only when a reply
        /// with Reserved 7 arrives before CRCRetriveTimeout milliseconds have passed since the call
        /// began.
        /// </summary>
        public Boolean Download_PRFSMF_CRC(out int SMFCRC, out int PRFCRC)
        {
            PRFCRC = 0; SMFCRC = 0;

            DateTime time = DateTime.Now;
            Boolean ret = false;

            // Firmware for which compaire(2, 0, 2, 100) is positive is refused before anything is
            // sent, with no SYSTEM_IDLE either; a null CurrentFirmware still goes ahead.
            if (CurrentFirmware != null && CurrentFirmware.compaire(2, 0, 2, 100) > 0)
                return false;

            Command Command = new ConnectionConfig.Command(ConnectedDeviceType, DynEnums.ValueOf("Command_Code.DL_REQDATABLOCK_CFG", DeviceId), 0, CurrentSendMode, DeviceId, false);
            Command.StopModeSendPacket.Data[0] = 10;
            Command.StopModeSendPacket.Data[1] = 0;
            Command.StopModeSendPacket.Data[2] = 1;
            Command.StopModeSendPacket.Data[3] = 0xfd;
            int cnt = 0;

            DateTime AlltimeBefore = DateTime.Now;

            // In DebugMode the debug list is cleared and then gets the time of each poll with
            // Reserved 8, plus the total time.
            if (DebugMode)
                if (FMain != null)
                    FMain.DebuglistBox.Items.Clear();
            
            // The polls run only if the pre-command succeeds; otherwise the method just sends
            // SYSTEM_IDLE and returns false.
            if (SendCommand(ref Command) == DynEnums.ValueOf("Command_State.Success", DeviceId))
            {
                do
                {
                    Command = new ConnectionConfig.Command(ConnectedDeviceType, DynEnums.ValueOf("Command_Code.DL_REQDATABLOCK_CFG", DeviceId), 0, CurrentSendMode, DeviceId, false);
                    // Each poll is a fresh request with sub-code 7; a reply with any Reserved
                    // value other than 7 waits 8 ms and polls again.
                    Command.StopModeSendPacket.Data[0] = 7;
                    DateTime timeBefore = DateTime.Now; cnt++;
                    if (SendCommand(ref Command) == DynEnums.ValueOf("Command_State.Success", DeviceId))
                    {

                        if ( DebugMode && (Command.RecievePacket.Reserved == 8))
                        {
                            if (FMain != null)
                            {
                                FMain.DebuglistBox.Items.Add(cnt.ToString() + " : " + DateTime.Now.Subtract(timeBefore).TotalMilliseconds.ToString());
                                FMain.DebuglistBox.SelectedIndex = FMain.DebuglistBox.Items.Count - 1;
                            }
                        }


                        if (Command.RecievePacket.Reserved == 7)
                        {
                            // The SMF CRC is read from data bytes 0 to 3 and the PRF CRC from
                            // bytes 4 to 7, using BitConverter and so the host byte order.
                            SMFCRC = BitConverter.ToInt32(Command.RecievePacket.Data, 0);
                            PRFCRC = BitConverter.ToInt32(Command.RecievePacket.Data, 4);
                            ret = true;
                            break;
                        }
                        Thread.Sleep(8);
                    }
                    else
                    {
                        // A failed poll is retried once with E_SEND_LAST_PACKET; if that also
                        // fails, polling stops with ret false.
                        Command = new ConnectionConfig.Command(ConnectedDeviceType, DynEnums.ValueOf("Command_Code.E_SEND_LAST_PACKET", DeviceId), 3, CurrentSendMode, DeviceId, false);
                        Command.Act = ConnectionConfig.Command_Ack(DynEnums.ValueOf("Command_Code.DL_REQDATABLOCK_CFG", DeviceId), ConnectedDeviceType, DeviceId);
                        Command.StopModeSendPacket.Data[0] = 7;
                        if (SendCommand(ref Command) != DynEnums.ValueOf("Command_State.Success", DeviceId))
                            break;

                        if (Command.RecievePacket.Reserved == 7)
                        {
                            SMFCRC = BitConverter.ToInt32(Command.RecievePacket.Data, 0);
                            PRFCRC = BitConverter.ToInt32(Command.RecievePacket.Data, 4);
                            ret = true;
                            break;
                        }
                    }
                    // The timeout is measured from time, taken at entry, so it includes the
                    // pre-command.
                    if (System.DateTime.Now.Subtract(time).TotalMilliseconds > ConnectionConfig.CRCRetriveTimeout)
                        break;
                } while (true);

            }
            if (DebugMode)
                if (FMain != null)
                    FMain.DebuglistBox.Items.Add("Total Time : " + DateTime.Now.Subtract(AlltimeBefore).TotalMilliseconds.ToString());

            SendCommand(DynEnums.ValueOf("Command_Code.SYSTEM_IDLE", DeviceId), 0, CurrentSendMode);
            Transmit_State = DynEnums.ValueOf("Transmit_State.Idle", DeviceId);

            return ret;
        }

        /// <summary>
        /// Sends the four-byte config request also used before downloads, and reports only whether
        /// the device answered with Success.
        /// </summary>
        public Boolean Set100Firmware()
        {

            Command Command = new ConnectionConfig.Command(ConnectedDeviceType, DynEnums.ValueOf("Command_Code.DL_REQDATABLOCK_CFG", DeviceId), 0, CurrentSendMode, DeviceId, false);
            Command.StopModeSendPacket.Data[0] = 10;
            Command.StopModeSendPacket.Data[1] = 0;
            Command.StopModeSendPacket.Data[2] = 1;
            Command.StopModeSendPacket.Data[3] = 0xfd;
            if (SendCommand(ref Command) == DynEnums.ValueOf("Command_State.Success", DeviceId))
                return true;

            return false;
        }
    }
}
