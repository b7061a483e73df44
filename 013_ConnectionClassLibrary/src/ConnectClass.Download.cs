/*
 * Moves blocks of data between the host and a connected device through the command layer of
 * ConnectClass. Download works out a length from the command code, sector and device type, then
 * runs one of three transfer handlers on a worker thread held in UploadDownload and polls until it
 * ends; that field also makes a second Download during a transfer return null. Each handler
 * requests the data in numbered chunks of at most MAX_DOWNLOADDATA bytes and stores replies whose
 * counter matches. When a reply fails or runs ahead, it sends an E_SEND_LAST_PACKET request; at
 * the end it sends SYSTEM_IDLE, sets Transmit_State to Idle and returns null unless every byte
 * arrived. UploadData sends a buffer in 26-byte chunks with a similar resend path and then runs a
 * fixed finish and write-status sequence. The remaining methods send single commands, such as a
 * serial number or a DS_DATADNLOAD_FRAM request, and a Transmit_State of Abort set elsewhere stops
 * the chunk loops between chunks.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using AlneZo;

namespace ConnectionClassLibrary
{
    /// <summary>
    /// Provides common methods for device communications.
    /// </summary>
    /// <remarks>
    /// This class provides common methods for communicating with
    /// all supported devices.
    /// </remarks>
	public partial class ConnectClass : System.IDisposable, Connection, IConnectClass
	{
        #region DLI_Class_Methods

        #region DeviceIOFunctions
        /// <summary>
        /// Requests a data block from the device, sized by
        /// the command code and sector.
        /// </summary>
        private void DownloadCommandHandler(out byte[] buffer, int Command_Code, int Sector)
        {
            // The buffer starts empty, and any command code not matched below leaves it empty. The
            // empty check further down turns that into null, so an unmatched code gets no block
            // request.
            buffer = new byte[0];
            // Block lengths come from the Device_*Len properties. For DL_REQDATABLOCK_CFG the
            // sector also decides the length, and any sector other than the three listed keeps the
            // empty buffer.
            if (Command_Code == DynEnums.ValueOf("Command_Code.DL_REQDATABLOCK_CFG", DeviceId))
            {
                if (Sector == DynEnums.ValueOf("Command_Code.DS_SETFLASHSECTOR1", DeviceId) || Sector == DynEnums.ValueOf("Command_Code.NONE", DeviceId))
                {
                    buffer = new byte[this.Device_ConfigLen];
                }
                else if (Sector == DynEnums.ValueOf("Command_Code.DS_SETFLASHSECTOR2", DeviceId))
                {
                    buffer = new byte[this.Device_ProgLen];
                }
                else if (Sector == DynEnums.ValueOf("Command_Code.DS_PMT_OFFSETS", DeviceId))
                {
                    buffer = new byte[this.Device_PMT_OFFSETLen];
                }
            }
            else if (Command_Code == DynEnums.ValueOf("Command_Code.DS_DNLDATABLOCK_CRC", DeviceId))
            {
                buffer = new byte[this.Device_PMT_CRCLen];
            }
            else if (Command_Code == DynEnums.ValueOf("Command_Code.DS_DNLDATABLOCK_OFFSET", DeviceId) || Command_Code == DynEnums.ValueOf("Command_Code.DS_DNLDATABLOCK_TEST_OFFSET", DeviceId))
            {
                buffer = new byte[this.Device_PMT_OFFSETLen];
            }
            else if (Command_Code == DynEnums.ValueOf("Command_Code.DL_REQDATABLOCK_FRAM", DeviceId))
            {
                buffer = new byte[this.Device_FRAMLen];
            }
            else if (Command_Code == DynEnums.ValueOf("Command_Code.DL_REQDATABLOCK_FW", DeviceId))
            {
                buffer = new byte[this.Device_FirmwareLen];
            }
            else if (Command_Code == DynEnums.ValueOf("Command_Code.FL_PASS1_PT", DeviceId))
            {
                // This code and SYSIF_CMD_FBUS_CMD below use fixed buffer lengths instead of a
                // device property.
                buffer = new byte[504];
            }
            else if (Command_Code == DynEnums.ValueOf("Command_Code.SYSIF_CMD_FBUS_CMD", DeviceId))
            {
                buffer = new byte[23];
            }
            else if (Command_Code == DynEnums.ValueOf("Command_Code.DS_NET_PRJ_LOAD", DeviceId))
            {
                // For DS_NET_PRJ_LOAD the length is not known in advance, so a first request with
                // SendCounter 0 returns it in the first four reply bytes. BitConverter reads those
                // bytes as a UInt32 in the machine's byte order. A failed send, a reply shorter
                // than four bytes, or a size rejected by IsTransferableLength leaves the buffer
                // empty.
                ConnectionConfig.Command Command = new ConnectionConfig.Command(this.ConnectedDeviceType, Command_Code, 0, CurrentSendMode, this.DeviceId);
                Command.SendCounter = 0;
                if (this.SendCommand(ref Command) == DynEnums.ValueOf("Command_State.Success", DeviceId))
                {
                    if (Command.RecievePacket.Data != null && Command.RecievePacket.Data.Length >= sizeof(UInt32))
                    {
                        UInt32 BufferSize = BitConverter.ToUInt32(Command.RecievePacket.Data, 0);
                        if (IsTransferableLength(BufferSize))
                        {
                            buffer = new byte[BufferSize];
                        }
                    }
                    // Transmit_State is reset to Idle only after the size query succeeds, before
                    // the block loop starts.
                    this.Transmit_State = DynEnums.ValueOf("Transmit_State.Idle", DeviceId);
                }
            }
            // For these three device types the flash sector is selected before any block request.
            // If SetFlashSector returns false the method ends with null, and neither blocks nor
            // SYSTEM_IDLE are sent.
            if (this.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId) || this.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId) || this.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId))
            {
                if (SetFlashSector(Sector) == false)
                {
                    buffer = null;
                    return;
                }
            }
            // An empty buffer means nothing to fetch, so this returns null before the loop; no
            // SYSTEM_IDLE is sent and Transmit_State is not reset on this path.
            if(buffer.Length == 0)
            {
                buffer = null;
                return;
            }
            // counter is the packet number expected in the reply; it starts at 1 and rises once
            // per accepted block. offset is the number of bytes already stored, and the end checks
            // compare it against the buffer length.
            int offset = 0;
            short counter = 1;
            ConnectionConfig.Datenblock_Typ DataBlock;
            DataBlock = new ConnectionConfig.Datenblock_Typ();
            // Framelen keeps the full length in every request, while blocklen and blockoffset are
            // rewritten each iteration to describe the next chunk.
            DataBlock.Framelen = buffer.Length;
            DataBlock.blocklen = (ushort)buffer.Length;
            DataBlock.blockoffset = 0;

            // The loop ends when all bytes are stored, when another thread sets Transmit_State to
            // Abort, or when the resend path fails and breaks.
            while (offset < buffer.Length && Transmit_State != DynEnums.ValueOf("Transmit_State.Abort", DeviceId)) //Size not tested
            {
                ConnectionConfig.Command Command = new ConnectionConfig.Command(this.ConnectedDeviceType, Command_Code, 0, CurrentSendMode, this.DeviceId);
                DataBlock.blockoffset = (ushort)offset;
                // Example: with Framelen = 2 * MAX_DOWNLOADDATA + 5 the chunks are
                // MAX_DOWNLOADDATA bytes at offset 0, MAX_DOWNLOADDATA bytes at offset
                // MAX_DOWNLOADDATA, then 5 bytes at 2 * MAX_DOWNLOADDATA.
                if (DataBlock.Framelen - offset < MAX_DOWNLOADDATA)
                    DataBlock.blocklen = (ushort)(DataBlock.Framelen - offset);
                else
                    DataBlock.blocklen = (ushort)MAX_DOWNLOADDATA;
                // The descriptor is marshalled into unmanaged memory and copied byte for byte to
                // the start of the send packet, so Data must hold at least
                // Marshal.SizeOf(DataBlock) bytes. The temporary memory is freed straight after.
                IntPtr pI = Marshal.AllocHGlobal(Marshal.SizeOf(DataBlock));
                Marshal.StructureToPtr(DataBlock, pI, false);
                Marshal.Copy(pI, Command.StopModeSendPacket.Data, 0, Marshal.SizeOf(DataBlock));
                Marshal.FreeHGlobal(pI);
                // TotalBlocks rounds up. Framelen = 2 * MAX_DOWNLOADDATA + 5 gives 2 from the
                // division plus 1 for the remainder, so 3 blocks.
                Command.TotalBlocks = (ushort)(DataBlock.Framelen / MAX_DOWNLOADDATA);
                if (DataBlock.Framelen % MAX_DOWNLOADDATA != 0) { Command.TotalBlocks += 1; }
                Command.SendCounter = counter;
                // The first data byte is cleared after the copy, overriding that byte of the
                // marshalled descriptor.
                Command.StopModeSendPacket.Data[0] = 0;
                // Example: with 4 blocks, counter 1 gives 25 and counter 4 gives 100. A
                // single-block transfer leaves CurrentProcessPercent unchanged.
                if (Command.TotalBlocks > 1 && Command.SendCounter != 0)
                {
                    CurrentProcessPercent = Command.SendCounter * 100 / Command.TotalBlocks;
                }
                bool SendLastPacket = false;
                // LastPacket is a class member. When set, it forces the resend request on this
                // iteration unless the normal reply is accepted, and it is cleared here so it acts
                // only once.
                if (LastPacket)
                {
                    SendLastPacket = true;
                    LastPacket = false;
                }

                if (this.SendCommand(ref Command) == DynEnums.ValueOf("Command_State.Success", DeviceId))
                {
                    // DCS replies are accepted without checking Packet_Counter, as long as counter
                    // has not passed TotalBlocks.
                    if (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.DCS", DeviceId))
                    {
                        if (Command.TotalBlocks >= counter)
                        {
                            // Copies blocklen bytes from the reply into place, so the reply data
                            // must hold at least that many bytes.
                            System.Buffer.BlockCopy(Command.RecievePacket.Data, 0, buffer, offset, (int)DataBlock.blocklen);
                            offset += DataBlock.blocklen;
                            counter++;
                            SendLastPacket = false;
                        }
                    }
                    else
                    {
                        // Other devices must echo the expected packet number. A lower number
                        // leaves SendLastPacket unchanged, so the same chunk is requested again
                        // next iteration; a higher number goes to the resend path.
                        if (Command.RecievePacket.Packet_Counter == counter)
                        {
                            System.Buffer.BlockCopy(Command.RecievePacket.Data, 0, buffer, offset, (int)DataBlock.blocklen);
                            offset += DataBlock.blocklen;
                            counter++;
                            SendLastPacket = false;
                        }
                        else if (Command.RecievePacket.Packet_Counter > counter)
                        {
                            SendLastPacket = true;
                        }
                    }
                }
                else
                {
                    // A failed send of the normal request always goes to the resend path.
                    SendLastPacket = true;
                }
                if (SendLastPacket)
                {
                    // The resend uses E_SEND_LAST_PACKET with the same counter and block total,
                    // and takes Act from Command_Ack for the original command code. It carries no
                    // block descriptor.
                    Command = new ConnectionConfig.Command(this.ConnectedDeviceType, DynEnums.ValueOf("Command_Code.E_SEND_LAST_PACKET", DeviceId), 0x03, CurrentSendMode, this.DeviceId);
                    Command.TotalBlocks = (ushort)(DataBlock.Framelen / MAX_DOWNLOADDATA);
                    if (DataBlock.Framelen % MAX_DOWNLOADDATA != 0) { Command.TotalBlocks += 1; }
                    Command.SendCounter = counter;
                    Command.Act = ConnectionConfig.Command_Ack(Command_Code, this.ConnectedDeviceType, this.DeviceId);
                    SendLastPacket = false;
                    // A matching counter stores the chunk and the loop goes on. A failed send or a
                    // counter ahead ends the whole download with null, while a lower counter lets
                    // the next iteration request the chunk again.
                    if (SendCommand(ref Command) == DynEnums.ValueOf("Command_State.Success", DeviceId))
                    {
                        if (Command.RecievePacket.Packet_Counter == counter)
                        {
                            System.Buffer.BlockCopy(Command.RecievePacket.Data, 0, buffer, offset, (int)DataBlock.blocklen);
                            offset += DataBlock.blocklen;
                            counter++;
                            SendLastPacket = false;
                        }
                        else if (Command.RecievePacket.Packet_Counter > counter)
                        {
                            SendLastPacket = true;
                        }
                    }
                    else
                    {
                        SendLastPacket = true;
                    }
                    if (SendLastPacket)
                    {
                        buffer = null;
                        break;
                    }
                }
            }

            // This runs after every loop exit, including abort and a failed resend, so the device
            // always gets SYSTEM_IDLE here and Transmit_State returns to Idle.
            this.SendCommand(DynEnums.ValueOf("Command_Code.SYSTEM_IDLE", DeviceId), 0x00, CurrentSendMode);
            
            Transmit_State = DynEnums.ValueOf("Transmit_State.Idle", DeviceId); 
            if (buffer != null)
            {
                // An abort stops the loop with offset short of the length, so a partly filled
                // buffer is replaced by null.
                if (offset != buffer.Length) { buffer = null; }
            }
        }
        /// <summary>
        /// Requests a data block of the given size from the device.
        /// </summary>
        private void DownloadVariableCommandHandler(out byte[] buffer, int Command_Code, int Sector, UInt32 BufferSize)
        {
            // BufferSize comes from Download. A size of 0 gives an empty array; the loop does not
            // run, and the empty array is returned rather than null.
            buffer = new byte[BufferSize];
            // These are the same four device types that Download routes here. The sector is
            // selected first, and a false result returns null without sending SYSTEM_IDLE.
            if (this.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Unknown", DeviceId) ||
            this.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId) ||
            this.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId) ||
            this.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.EncoderBox", DeviceId))
            {
                if (SetFlashSector(Sector) == false)
                {
                    buffer = null;
                    return;
                }
            }
            int offset = 0;
            short counter = 1;
            ConnectionConfig.Datenblock_Typ DataBlock;
            DataBlock = new ConnectionConfig.Datenblock_Typ();
            DataBlock.Framelen = buffer.Length;
            DataBlock.blocklen = (ushort)buffer.Length;
            DataBlock.blockoffset = 0;

            // The chunk loop follows DownloadCommandHandler, except that blocklen is computed as
            // Framelen minus blockoffset and then clamped to MAX_DOWNLOADDATA. Also, no device
            // type skips the reply counter check.
            while (offset < buffer.Length && Transmit_State != DynEnums.ValueOf("Transmit_State.Abort", DeviceId)) //Size not tested
            {
                ConnectionConfig.Command Command = new ConnectionConfig.Command(this.ConnectedDeviceType, Command_Code, 0, CurrentSendMode, this.DeviceId);
                DataBlock.blockoffset = (ushort)offset;
                DataBlock.blocklen = (ushort)(DataBlock.Framelen - DataBlock.blockoffset);
                if (DataBlock.blocklen > MAX_DOWNLOADDATA)
                    DataBlock.blocklen = (ushort)MAX_DOWNLOADDATA;
                IntPtr pI = Marshal.AllocHGlobal(Marshal.SizeOf(DataBlock));
                Marshal.StructureToPtr(DataBlock, pI, false);
                Marshal.Copy(pI, Command.StopModeSendPacket.Data, 0, Marshal.SizeOf(DataBlock));
                Marshal.FreeHGlobal(pI);
                Command.TotalBlocks = (ushort)(DataBlock.Framelen / MAX_DOWNLOADDATA);
                if (DataBlock.Framelen % MAX_DOWNLOADDATA != 0) { Command.TotalBlocks += 1; }
                Command.SendCounter = counter;
                Command.StopModeSendPacket.Data[0] = 0;
                if (Command.TotalBlocks > 1 && Command.SendCounter != 0)
                {
                    CurrentProcessPercent = Command.SendCounter * 100 / Command.TotalBlocks;
                }
                bool SendLastPacket = false;
                if (LastPacket)
                {
                    SendLastPacket = true;
                    LastPacket = false;
                }
                if (this.SendCommand(ref Command) == DynEnums.ValueOf("Command_State.Success", DeviceId))  //SEND NEXT PACKET
                {
                    if (Command.RecievePacket.Packet_Counter == counter)
                    {
                        System.Buffer.BlockCopy(Command.RecievePacket.Data, 0, buffer, offset, (int)DataBlock.blocklen);
                        offset += DataBlock.blocklen;
                        counter++;
                        SendLastPacket = false;
                    }
                    else if (Command.RecievePacket.Packet_Counter > counter)
                    {
                        SendLastPacket = true;
                    }
                }
                else
                {
                    SendLastPacket = true;
                }
                if (SendLastPacket)
                {
                    Command = new ConnectionConfig.Command(this.ConnectedDeviceType, DynEnums.ValueOf("Command_Code.E_SEND_LAST_PACKET", DeviceId), 0x03, CurrentSendMode, this.DeviceId);
                    Command.TotalBlocks = (ushort)(DataBlock.Framelen / MAX_DOWNLOADDATA);
                    if (DataBlock.Framelen % MAX_DOWNLOADDATA != 0) { Command.TotalBlocks += 1; }
                    Command.SendCounter = counter;
                    Command.Act = ConnectionConfig.Command_Ack(Command_Code, this.ConnectedDeviceType, this.DeviceId);
                    SendLastPacket = false;
                    if (SendCommand(ref Command) == DynEnums.ValueOf("Command_State.Success", DeviceId))
                    {
                        if (Command.RecievePacket.Packet_Counter == counter)
                        {
                            System.Buffer.BlockCopy(Command.RecievePacket.Data, 0, buffer, offset, (int)DataBlock.blocklen);
                            offset += DataBlock.blocklen;
                            counter++;
                            SendLastPacket = false;
                        }
                        else if (Command.RecievePacket.Packet_Counter > counter)
                        {
                            SendLastPacket = true;
                        }
                    }
                    else
                    {
                        SendLastPacket = true;
                    }
                    if (SendLastPacket)
                    {
                        buffer = null;
                        break;
                    }
                }
            }
            this.SendCommand(DynEnums.ValueOf("Command_Code.SYSTEM_IDLE", DeviceId), 0x00, CurrentSendMode);
            // As in DownloadCommandHandler, SYSTEM_IDLE and the Idle state follow every loop exit,
            // and an incomplete buffer becomes null.
            Transmit_State = DynEnums.ValueOf("Transmit_State.Idle", DeviceId); if (buffer != null)
            {
                if (offset != buffer.Length) { buffer = null; }
            }
        }

        /// <summary>
        /// Reads a TocHead structure using DL_REQDATABLOCK_CFG, with a fixed length of
        /// Marshal.SizeOf(TocHead). Download selects flash sector 1 before starting this on a
        /// worker thread. The out buffer is null if the resend path fails or an abort stops the
        /// transfer early.
        /// </summary>
        private void DownloadTocHeaderCommandHandler(out byte[] buffer)
        {
            buffer = new byte[Marshal.SizeOf(typeof(TocHead))];

            int offset = 0;
            short counter = 1;
            ConnectionConfig.Datenblock_Typ DataBlock;
            DataBlock = new ConnectionConfig.Datenblock_Typ();
            DataBlock.Framelen = buffer.Length;
            DataBlock.blocklen = (ushort)buffer.Length;
            DataBlock.blockoffset = 0;

            while (offset < buffer.Length && Transmit_State != DynEnums.ValueOf("Transmit_State.Abort", DeviceId)) //Size not tested
            {
                // The command code is fixed here, and the same code is passed to Command_Ack in
                // the resend path.
                ConnectionConfig.Command Command = new ConnectionConfig.Command(this.ConnectedDeviceType, DynEnums.ValueOf("Command_Code.DL_REQDATABLOCK_CFG", DeviceId), 0x00, CurrentSendMode, this.DeviceId);
                DataBlock.blockoffset = (ushort)offset;
                DataBlock.blocklen = (ushort)(DataBlock.Framelen - DataBlock.blockoffset);
                if (DataBlock.blocklen > MAX_DOWNLOADDATA)
                    DataBlock.blocklen = (ushort)MAX_DOWNLOADDATA;
                IntPtr pI = Marshal.AllocHGlobal(Marshal.SizeOf(DataBlock));
                Marshal.StructureToPtr(DataBlock, pI, false);
                Marshal.Copy(pI, Command.StopModeSendPacket.Data, 0, Marshal.SizeOf(DataBlock));
                Marshal.FreeHGlobal(pI);
                Command.TotalBlocks = (ushort)(DataBlock.Framelen / MAX_DOWNLOADDATA);
                if (DataBlock.Framelen % MAX_DOWNLOADDATA != 0) { Command.TotalBlocks += 1; }
                Command.SendCounter = counter;
                Command.StopModeSendPacket.Data[0] = 0;
                if (Command.TotalBlocks > 1 && Command.SendCounter != 0)
                {
                    CurrentProcessPercent = Command.SendCounter * 100 / Command.TotalBlocks;
                }
                bool SendLastPacket = false;
                if (LastPacket)
                {
                    SendLastPacket = true;
                    LastPacket = false;
                }
                if (this.SendCommand(ref Command) == DynEnums.ValueOf("Command_State.Success", DeviceId))  //SEND NEXT PACKET
                {
                    if (Command.RecievePacket.Packet_Counter == counter)
                    {
                        System.Buffer.BlockCopy(Command.RecievePacket.Data, 0, buffer, offset, (int)DataBlock.blocklen);
                        offset += DataBlock.blocklen;
                        counter++;
                        SendLastPacket = false;
                    }
                    else if (Command.RecievePacket.Packet_Counter > counter)
                    {
                        SendLastPacket = true;
                    }
                }
                else
                {
                    SendLastPacket = true;
                }
                if (SendLastPacket)
                {
                    Command = new ConnectionConfig.Command(this.ConnectedDeviceType, DynEnums.ValueOf("Command_Code.E_SEND_LAST_PACKET", DeviceId), 0x03, CurrentSendMode, this.DeviceId);
                    Command.TotalBlocks = (ushort)(DataBlock.Framelen / MAX_DOWNLOADDATA);
                    if (DataBlock.Framelen % MAX_DOWNLOADDATA != 0) { Command.TotalBlocks += 1; }
                    Command.SendCounter = counter;
                    Command.Act = ConnectionConfig.Command_Ack(DynEnums.ValueOf("Command_Code.DL_REQDATABLOCK_CFG", DeviceId), this.ConnectedDeviceType, this.DeviceId);
                    SendLastPacket = false;
                    if (SendCommand(ref Command) == DynEnums.ValueOf("Command_State.Success", DeviceId))
                    {
                        if (Command.RecievePacket.Packet_Counter == counter)
                        {
                            System.Buffer.BlockCopy(Command.RecievePacket.Data, 0, buffer, offset, (int)DataBlock.blocklen);
                            offset += DataBlock.blocklen;
                            counter++;
                            SendLastPacket = false;
                        }
                        else if (Command.RecievePacket.Packet_Counter > counter)
                        {
                            SendLastPacket = true;
                        }
                    }
                    else
                    {
                        SendLastPacket = true;
                    }
                    if (SendLastPacket)
                    {
                        buffer = null;
                        break;
                    }
                }
            }
            this.SendCommand(DynEnums.ValueOf("Command_Code.SYSTEM_IDLE", DeviceId), 0x00, CurrentSendMode);
            Transmit_State = DynEnums.ValueOf("Transmit_State.Idle", DeviceId); if (buffer != null)
            {
                if (offset != buffer.Length) { buffer = null; }
            }
        }

        /// <summary>
        /// Sends requested command to the device and returns the data it delivers.
        /// </summary>
        /// <param name="Command_Code">CommandCode to send.</param>
        /// <param name="Sector">Sector to download from.</param>
        /// <returns>Returns requested data, or null if the transfer failed or another transfer is running.</returns>
        public byte[] Download(int Command_Code, int Sector = 0)
        {
            // UploadDownload is non-null while a transfer thread runs, so a concurrent call
            // returns null at once without sending anything to the device.
            if (UploadDownload != null) { return null; }
            else
            {
                byte[] buffer = null;
                // These four types use DownloadVariableCommandHandler with a length worked out
                // here. Any other type goes to DownloadCommandHandler, which sizes the buffer
                // itself.
                if (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Unknown", DeviceId) ||
                    ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId) ||
                    ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId) ||
                    ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.EncoderBox", DeviceId))
                {
                    // datalen stays 0 for any command and sector not matched below, which makes
                    // the handler return an empty array.
                    uint datalen = 0;
                    if (Command_Code == DynEnums.ValueOf("Command_Code.DL_REQDATABLOCK_CFG", DeviceId))
                    {
                        if (Sector == DynEnums.ValueOf("Command_Code.DS_SETFLASHSECTOR1", DeviceId) || Sector == DynEnums.ValueOf("Command_Code.NONE", DeviceId))
                        {
                            byte[] TocHeader = null;
                            // Sector 1 is selected even when Sector is NONE, and the result of
                            // SetFlashSector is not checked at this point.
                            SetFlashSector(DynEnums.ValueOf("Command_Code.DS_SETFLASHSECTOR1", DeviceId));
                            // The lambda captures the local TocHeader, so the handler's out value
                            // is visible here once the thread has ended.
                            this.UploadDownload = new Thread(() => DownloadTocHeaderCommandHandler(out TocHeader));
                            this.UploadDownload.Start();
                           
                            // Polls IsAlive, calling Wait(40) between checks. UploadDownload is
                            // then cleared so later calls are allowed, including the data thread
                            // started below.
                            while (this.UploadDownload.IsAlive)
                            {
                                Wait(40);
                            }
                            this.UploadDownload = null;
                            if (TocHeader == null)
                            {
                                return null;
                            }
                            TocHead Head = new TocHead();
                            
                            // The header bytes are pinned so PtrToStructure can read them as a
                            // TocHead, then freed at once. The array holds exactly
                            // Marshal.SizeOf(TocHead) bytes, because the handler returns null for
                            // anything shorter.
                            GCHandle _gcHandle = GCHandle.Alloc(TocHeader, GCHandleType.Pinned);
                            Head = (TocHead)Marshal.PtrToStructure(_gcHandle.AddrOfPinnedObject(), typeof(TocHead));
                            _gcHandle.Free();
                            // The sum is taken in long so two large UInt32 values cannot wrap.
                            // Example: _dataLen 1000 and _dataOffset 64 request 1064 bytes.
                            long totalLength = (long)(UInt32)Head._dataLen + (UInt32)Head._dataOffset;
                            if (!IsTransferableLength(totalLength))
                            {
                                return null;
                            }
                            datalen = (UInt32)totalLength;
                        }
                        // This check is separate from the sector 1 case, so DS_PMT_OFFSETS sets
                        // its own fixed length.
                        if (Sector == DynEnums.ValueOf("Command_Code.DS_PMT_OFFSETS", DeviceId)) 
                        { 
                            datalen = (UInt32)this.Device_PMT_OFFSETLen;
                        }
                    }
                    if (Command_Code == DynEnums.ValueOf("Command_Code.DS_DNLDATABLOCK_CRC", DeviceId)) 
                    { 
                        datalen = (UInt32)this.Device_PMT_CRCLen;
                    }
                    if (Command_Code == DynEnums.ValueOf("Command_Code.DS_DNLDATABLOCK_OFFSET", DeviceId) ||
                        Command_Code == DynEnums.ValueOf("Command_Code.DS_DNLDATABLOCK_TEST_OFFSET", DeviceId))
                    {
                        datalen = (UInt32)this.Device_PMT_OFFSETLen;
                    }
                    if (Command_Code == DynEnums.ValueOf("Command_Code.DL_REQDATABLOCK_FRAM", DeviceId)) 
                    { 
                        datalen = (UInt32)this.Device_FRAMLen;
                    }
                    if (Command_Code == DynEnums.ValueOf("Command_Code.DL_REQDATABLOCK_FW", DeviceId)) 
                    { 
                        datalen = (UInt32)this.Device_FirmwareLen;
                    }
                    // The lambda captures buffer, Command_Code, Sector and datalen; buffer
                    // receives the handler's out value once the thread finishes.
                    this.UploadDownload = new Thread(() => DownloadVariableCommandHandler(out buffer, Command_Code, Sector, datalen));
                }
                else
                {
                    this.UploadDownload = new Thread(() => DownloadCommandHandler(out buffer, Command_Code, Sector));
                }
                // Both branches share this start and wait. The calling thread stays here until the
                // handler ends, and UploadDownload is cleared before the result is returned.
                this.UploadDownload.Start();
                while (this.UploadDownload.IsAlive)
                {
                    Wait(40);
                }
                this.UploadDownload = null;
                return buffer;
            }
        }
        
        /// <summary>
        /// Checks that a block of the given length can be counted in the 16-bit block total of a transfer.
        /// </summary>
        private bool IsTransferableLength(long length)
        {
            // A length up to ushort.MaxValue * MAX_DOWNLOADDATA rounds up to at most 65535 blocks,
            // which fits the ushort TotalBlocks. One more byte would need 65536 blocks and is
            // rejected, as is any negative length.
            return length >= 0 && length <= (long)ushort.MaxValue * MAX_DOWNLOADDATA;
        }

        /// <summary>
        /// Sends one DS_DATADNLOAD_FRAM request for the given sector and returns a copy of the
        /// reply data. If the send fails, the out buffer is an empty array, not null.
        /// </summary>
        public void DownloadFRamBlock(out byte[] buffer, Int16 Sector)
        {
            buffer = new byte[0];
            ConnectionConfig.Command Command = new ConnectionConfig.Command(this.ConnectedDeviceType, DynEnums.ValueOf("Command_Code.DS_DATADNLOAD_FRAM", DeviceId), 0x00, CurrentSendMode, this.DeviceId);
            // The sector is split low byte first: 0x0102 gives Data[0] = 0x02 and Data[1] = 0x01.
            // The shift binds tighter than the mask, so the high byte is masked after shifting.
            Command.StopModeSendPacket.Data[0] = (byte)(Sector & 0x00FF);
            Command.StopModeSendPacket.Data[1] = (byte)(Sector >> 8 & 0x00FF);
            if (this.SendCommand(ref Command) == DynEnums.ValueOf("Command_State.Success", DeviceId))
            {
                buffer = new byte[Command.RecievePacket.Data.Length];
                System.Buffer.BlockCopy(Command.RecievePacket.Data, 0, buffer, 0, buffer.Length);
            }
        }

        /// <summary>
        /// Sends device serial in <see cref="Send_Mode.TCP_NonStop"/>.
        /// </summary>
        public bool Request_SendSerial(UInt32 Serial)
        {
            // Sends FL_KI_SEND_CRC in TCP_NonStop mode with the serial in TCPNonStopValue. The
            // value is stored by parsing its own string form, and a failed parse returns false
            // without sending.
            ConnectionConfig.Command Command = new ConnectionConfig.Command(this.ConnectedDeviceType, DynEnums.ValueOf("Command_Code.FL_KI_SEND_CRC", DeviceId), 0x01, DynEnums.ValueOf("Send_Mode.TCP_NonStop", DeviceId), this.DeviceId);
            if (!UInt32.TryParse(Serial.ToString(), out Command.TCPNonStopValue))
            {
                return false;
            }
            bool result = this.SendCommand(ref Command) == DynEnums.ValueOf("Command_State.Success", DeviceId);
            Command = null;
            return result;
        }
        /// <summary>
        /// Sends device serial in <see cref="Send_Mode.TCP_NonStop"/>.
        /// </summary>
        /// <param name="Serial">Serial to send</param>
        /// <returns>Returns true if successful, false if unsuccessful.</returns>
        /// <remarks>
        /// Prompts for the serial when none is given.</remarks>
        public bool Request_SendSerial(string Serial = null)
        {
            bool result = false;
            // If the device is in the Stop state, the method goes on only when GotoRun is true,
            // and then calls Wait(5000) before sending; otherwise it returns false.
            if (Device_State == DynEnums.ValueOf("Device_State.Stop", DeviceId))
            {
                if (!GotoRun)
                {
                    return result;
                }
                Wait(5000);
            }
            ConnectionConfig.Command Command = new ConnectionConfig.Command(this.ConnectedDeviceType, DynEnums.ValueOf("Command_Code.FL_KI_SEND_CRC", DeviceId), 0x01, DynEnums.ValueOf("Send_Mode.TCP_NonStop", DeviceId), this.DeviceId);
            // With no serial given, an InputForm dialog asks for one, and any result other than OK
            // returns false.
            if (Serial == null)
            {
                InputForm InputBox = new InputForm();
                InputBox.Titlelabel.Text = FastTranslate.Translate("Input Device Serial No. :", this.LanguageID);
                InputBox.ShowDialog();
                InputBox.Focus();
                if (InputBox.DialogResult != System.Windows.Forms.DialogResult.OK)
                    return false;
                else Serial = InputBox.InputtextBox.Text;
            }

            // The text must parse as a UInt32. "123" is sent, while "-1", "12a" or "4294967296"
            // return false without sending.
            if (!UInt32.TryParse(Serial, out Command.TCPNonStopValue))
            {
                return false;
            }
            result = this.SendCommand(ref Command) == DynEnums.ValueOf("Command_State.Success", DeviceId);
            Command = null;
            return result;
        }
        /// <summary>
        /// Sends requested command/data to the device.
        /// </summary>
        /// <remarks>This method handles all upload communications to the device.
        /// </remarks>
        /// <param name="buffer">Contains the data to be uploaded to device.</param>
        /// <param name="UploadCmd">UploadCommand to be utilized.</param>
        /// <returns>Returns the upload state upon completion.
        /// </returns>
        private int UploadData(byte[] buffer, int UploadCmd)
        {

            // ComStateResult becomes both the return value and UploadState. It stays at None when
            // Transmit_State is already Abort on entry, in which case nothing at all is sent.
            int ComStateResult = DynEnums.ValueOf("Upload_State.None", DeviceId);  //DynEnums.ValueOf("Upload_State.None", DeviceId) - Initial State
            CurrentProcessPercent = 0;
            int DataLength = buffer == null ? 0 : buffer.Length;
            if (Transmit_State != DynEnums.ValueOf("Transmit_State.Abort", DeviceId))
            {
                ConnectionConfig.Command Command;
                int offset = 0;
                short counter = 1;
                short retry = 0;
                bool LastPacket = false;
                byte Failed = 0;
                
                Command = new ConnectionConfig.Command(this.ConnectedDeviceType, UploadCmd, 0x00, CurrentSendMode, this.DeviceId);
                // A null buffer, or a device not in the Stop state, returns 0 with UploadState set
                // to None before any command is sent.
                if (buffer == null)
                {
                    UploadState = DynEnums.ValueOf("Upload_State.None", DeviceId);  
                    return 0; 
                    //Must be null only when file contents are dynamic, otherwise a folder was not scanned prior to upload of non-existent files.
                }
                if (Device_State != DynEnums.ValueOf("Device_State.Stop", DeviceId))
                {
                    UploadState = DynEnums.ValueOf("Upload_State.None", DeviceId);  //DynEnums.ValueOf("Upload_State.None", DeviceId) - Upload failed due to system not in IDLE mode.
                    return 0;
                }
                // EraseFlashError remains the result unless some chunk is acknowledged. An empty
                // buffer skips the loop and keeps this value.
                ComStateResult = DynEnums.ValueOf("Upload_State.EraseFlashError", DeviceId); // DynEnums.ValueOf("Upload_State.EraseFlashError", DeviceId) - Used for error flagging
                // When UploadCmd is 1 and isEmulatorConnected returns true, no chunks are sent and
                // the result is 100. The finish sequence below still runs in that case.
                if (UploadCmd == 1 && isEmulatorConnected()) //Emulation mode for modular version only (for testing purposes only) DO NOT MODIFY
                {
                    ComStateResult = 100;  //Overwrites last state for emulation
                }
                else
                {
                    while (offset < DataLength && Transmit_State != DynEnums.ValueOf("Transmit_State.Abort", DeviceId))
                    {
                        // The body runs when not in the resend state, or while retry is at most
                        // 10.
                        if (!LastPacket || retry <= 10)
                        {
                            Command = new ConnectionConfig.Command(this.ConnectedDeviceType, UploadCmd, 0x00, CurrentSendMode, this.DeviceId);
                            // Example: DataLength 60 gives 60 / 26 = 2 plus 1 for the remainder,
                            // so 3 blocks of 26, 26 and 8 bytes.
                            Command.TotalBlocks = (ushort)(DataLength / 26);
                            if (DataLength % 26 != 0) { Command.TotalBlocks += 1; }
                            Command.SendCounter = counter;
                            int chunkLength = 26;
                            if (DataLength < offset + chunkLength) { chunkLength = DataLength - offset; }
                            System.Buffer.BlockCopy(buffer, offset, Command.StopModeSendPacket.Data, 0, chunkLength);
                            // Progress is updated only while SendCounter is below TotalBlocks.
                            // With 3 blocks, counter 1 gives 33, counter 2 gives 66, and the last
                            // block leaves it at 66.
                            if (Command.TotalBlocks > Command.SendCounter)
                            {
                                CurrentProcessPercent = Command.SendCounter * 100 / Command.TotalBlocks;
                            }
                            // When LastPacket is already true, the short-circuit skips the normal
                            // send and goes straight to the resend path.
                            if (LastPacket || this.SendCommand(ref Command) != DynEnums.ValueOf("Command_State.Success", DeviceId))
                            {
                                LastPacket = true;
                            }
                            else  //SEND NEXT PACKET
                            {
                                LastPacket = false;
                                retry = 0;
                                counter++;
                                offset += chunkLength;
                                ComStateResult = DynEnums.ValueOf("Upload_State.Success", DeviceId);
                                // A reply counter that runs ahead of the counter just sent, or
                                // three failures, leads straight to the resend path with retry set
                                // to 10.
                                if (Command.RecievePacket.Packet_Counter >= counter || Failed >= 3)
                                {
                                    retry = 10;
                                    LastPacket = true;
                                }
                                
                            }
                            // Resend path. Trace for a send that keeps failing: retry becomes 1
                            // here and 2 at the increment below. Later rounds skip the normal send
                            // and add 2 each, reaching 10 after five rounds. The sixth round
                            // raises it to 11, and the check below breaks with PacketSendError, so
                            // six resends are tried.
                            if (LastPacket)
                            {
                                LastPacket = false;
                                retry++;
                                Command = new ConnectionConfig.Command(this.ConnectedDeviceType, (byte)DynEnums.ValueOf("Upload_State.PacketSendError", DeviceId), (byte)DynEnums.ValueOf("Command_Code.E_SEND_LAST_PACKET", DeviceId), this.DeviceId);
                                // A zero UploadDataBufferLength ends the loop before the division
                                // below could divide by zero.
                                if (Command.UploadDataBufferLength == 0)
                                {
                                    LastPacket = true;
                                    break;
                                }
                                Command.SendCounter = counter;
                                // The block total for the resend is based on
                                // UploadDataBufferLength, not on the 26-byte chunk size used
                                // above.
                                Command.TotalBlocks = (ushort)(buffer.Length / Command.UploadDataBufferLength);
                                if (DataLength % Command.UploadDataBufferLength != 0) { Command.TotalBlocks += 1; }
                                // The resend carries chunkLength bytes from the current offset. If
                                // the normal path has already advanced offset, this is the
                                // following chunk.
                                System.Buffer.BlockCopy(buffer, offset, Command.StopModeSendPacket.Data, 0, chunkLength);
                                // Act comes from the DynDicts "Upload_Sequence" entry for
                                // UploadCmd.
                                Command.Act = ConnectionConfig.Command_Ack(AlneZo.DynDicts.ValueOf(DeviceId, "Upload_Sequence", UploadCmd, DynEnums.ValueOf("Upload_Sequence_Definition.Upload", DeviceId)), this.ConnectedDeviceType, this.DeviceId);
                                if (this.SendCommand(ref Command) == DynEnums.ValueOf("Command_State.Success", DeviceId))
                                {
                                    // A matching counter advances by one chunk and sets the result
                                    // to 100, the value the emulation branch also uses. A counter
                                    // ahead forces retry to 10 so the check below ends the upload.
                                    // A lower counter leaves the resend state cleared and the loop
                                    // continues.
                                    if (Command.RecievePacket.Packet_Counter == counter)
                                    {
                                        LastPacket = false;
                                        retry = 0;
                                        counter++;
                                        offset += chunkLength;
                                        ComStateResult = 100;
                                    }
                                    if (Command.RecievePacket.Packet_Counter > counter)
                                    {
                                        retry = 10;
                                        LastPacket = true;
                                    }
                                }
                                else
                                {
                                    LastPacket = true;
                                }
                                if (LastPacket && retry >= 10)
                                {
                                    ComStateResult = DynEnums.ValueOf("Upload_State.PacketSendError", DeviceId);
                                    break;
                                }
                            }
                            if (LastPacket)
                                retry++;
                        }

                    }
                }
                // After the loop, whether it succeeded, failed, aborted or was emulated, the
                // device gets DS_UPLDATABLOCK_FIN_CFG and then FL_WRITE_START_CFG; their results
                // are not checked.
                Command = new ConnectionConfig.Command(this.ConnectedDeviceType, DynEnums.ValueOf("Command_Code.DS_UPLDATABLOCK_FIN_CFG", DeviceId), 0x00, CurrentSendMode, this.DeviceId);
                this.SendCommand(ref Command);
                Command = new ConnectionConfig.Command(this.ConnectedDeviceType, DynEnums.ValueOf("Command_Code.FL_WRITE_START_CFG", DeviceId), 0x00, CurrentSendMode, this.DeviceId);
                this.SendCommand(ref Command);
                Command = new ConnectionConfig.Command(this.ConnectedDeviceType, DynEnums.ValueOf("Command_Code.FL_WRITE_STATUS_CFG", DeviceId), 0x00, CurrentSendMode, this.DeviceId);
                int statusRequests = 0;
                // At least ten status requests are sent, and more for as long as IsWritingNotDone
                // is true.
                do
                {
                    Command = new ConnectionConfig.Command(this.ConnectedDeviceType, DynEnums.ValueOf("Command_Code.FL_WRITE_STATUS_CFG", DeviceId), 0x00, CurrentSendMode, this.DeviceId);
                    this.SendCommand(ref Command);
                    statusRequests++;
                }
                while (this.IsWritingNotDone || statusRequests < 10); //Wait until writing is done

                this.SendCommand(DynEnums.ValueOf("Command_Code.SYSTEM_IDLE", DeviceId), 0x00, CurrentSendMode); //Restarts the modular
                Transmit_State = DynEnums.ValueOf("Transmit_State.Idle", DeviceId);
            }
            // UploadState mirrors the return value here. Only the two early returns above differ:
            // they set None and return 0.
            UploadState = ComStateResult;
            return ComStateResult;
        }

        #endregion //DeviceIOFunctions
        #endregion //DLI_Class_Methods
    }
}
