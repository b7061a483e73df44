/*
 * Uploads byte buffers to a device block by block on a worker thread, funnels each command through
 * the shared Commands list, writes frames over TCP, serial port or RPC, and parses DCS reply
 * packets. Each public Upload method starts one handler thread in UploadDownload and pumps Windows
 * messages through Wait until the thread ends. It then returns UploadState, which the handler
 * writes as its last step. The upload handlers send each block through SendCommand(ref), which
 * queues the command and polls its State until it leaves Wait, Execute or Retry. The handlers
 * compare the Packet_Counter echoed in each reply with their own block counter and resend through
 * E_SEND_LAST_PACKET when a block fails. RetryHandle and TimeoutHandle update Device_State and
 * Transmit_State according to the command code that retried or timed out.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Windows.Forms;
using System.IO.Ports;
using System.Threading;
using AlneZo;

namespace ConnectionClassLibrary
{
    public partial class ConnectClass : IDisposable, Connection, IConnectClass
    {
        #region "Upload Commands"

        /// <summary>
        /// Runs on the thread started by UploadFRAM. After the early returns below, it selects
        /// flash sector 1 and sends the buffer in blocks of DS_UPLDATABLOCK_FRAM, or
        /// DS_UPLOAD_NETCONFIG when SCI is true. It ends by sending SYSTEM_IDLE, setting
        /// Transmit_State to Idle and publishing the result in UploadState.
        /// </summary>
        private void UploadFRAMCommandHandler(byte[] buffer, bool SCI = false)
        {
            // A null buffer publishes Upload_State.None and sends nothing, so the caller sees None
            // rather than Success or an error.
            if (buffer == null)
            {
                UploadState = DynEnums.ValueOf("Upload_State.None", DeviceId);
                return;
            }

            // _state stays None while no error occurs. It is turned into Success only at the end,
            // so any error code set on the way is kept.
            int _state = DynEnums.ValueOf("Upload_State.None", DeviceId);

            // Uploads run only with the device in stop mode. Otherwise UploadState becomes None
            // and nothing is sent, not even SYSTEM_IDLE.
            if (this.Device_State != DynEnums.ValueOf("Device_State.Stop", DeviceId))
            {
                UploadState = DynEnums.ValueOf("Upload_State.None", DeviceId);
                return;
            }

            int Len = buffer.Length;



            // If selecting the sector fails, _state becomes PacketSendError and the block loop is
            // skipped, but SYSTEM_IDLE is still sent at the end.
            if (!SetFlashSector(DynEnums.ValueOf("Command_Code.DS_SETFLASHSECTOR1", DeviceId)))
            {
                _state = DynEnums.ValueOf("Upload_State.PacketSendError", DeviceId);
            }


            if ((_state == DynEnums.ValueOf("Upload_State.None", DeviceId)) && (this.Transmit_State != DynEnums.ValueOf("Transmit_State.Abort", DeviceId)))
            {
                // count is the byte offset of the next unacknowledged block. _counter is the
                // 1-based block number the device must echo in Packet_Counter. _error_counter ends
                // the upload once it reaches 10 in the resend path.
                int count = 0;
                short _counter = 1, _error_counter = 0;
                bool IsErrorHappened = false;

                // The loop ends when every byte is acknowledged, when another thread sets
                // Transmit_State to Abort, or at a break on error. An abort leaves _state at None,
                // which becomes Success below.
                while ((count < Len) && (this.Transmit_State != DynEnums.ValueOf("Transmit_State.Abort", DeviceId)))
                {
                    string CmdCode = "Command_Code.DS_UPLDATABLOCK_FRAM";
                    if (SCI) CmdCode = "Command_Code.DS_UPLOAD_NETCONFIG";

                    // A new command is built on every pass. A zero DataBufferLength is treated as
                    // a send error and ends the upload.
                    ConnectionConfig.Command Cmd = new ConnectionConfig.Command(ConnectedDeviceType, DynEnums.ValueOf(CmdCode, DeviceId), 0, CurrentSendMode, DeviceId, false);
                    if (Cmd.DataBufferLength == 0)
                    {
                        _state = DynEnums.ValueOf("Upload_State.PacketSendError", DeviceId);
                        break;
                    }

                    // A zero upload length would make the block arithmetic divide by zero. Here
                    // the loop ends with _state set to PacketSendError.
                    if(Cmd.UploadDataBufferLength == 0)
                    {
                        _state = DynEnums.ValueOf("Upload_State.PacketSendError", DeviceId);
                        IsErrorHappened = true;
                        break;
                    }

                    // Block count with an example: Len 1000 and UploadDataBufferLength 256 give
                    // 1000 / 256 = 3. The remainder of 232 adds one more, so there are 4 blocks.
                    Cmd.TotalBlocks = (ushort)(Len / Cmd.UploadDataBufferLength);
                    if (Len % Cmd.UploadDataBufferLength != 0)
                        Cmd.TotalBlocks++;
                    Cmd.SendCounter = _counter;
                    // Only the final block is shortened. In the example above, at count 768
                    // CopyLen becomes 1000 - 768 = 232.
                    int CopyLen = Cmd.UploadDataBufferLength;
                    if (Len < (count + CopyLen))
                        CopyLen = Len - count;

                    // The block is copied to the start of StopModeSendPacket.Data, taken from
                    // offset count of the caller's buffer.
                    System.Buffer.BlockCopy(buffer, count, Cmd.StopModeSendPacket.Data, 0, CopyLen);

                    // The percentage comes from the block number before sending, so block 2 of 4
                    // shows 50. A single-block upload leaves CurrentProcessPercent unchanged.
                    if ((Cmd.TotalBlocks > 1) && (Cmd.SendCounter != 0))
                    {
                        CurrentProcessPercent = (Cmd.SendCounter * 100) / Cmd.TotalBlocks;
                    }

                    // When LastPacket is set, this pass skips the normal send and goes straight to
                    // the resend path. The flag is cleared so it acts only once.
                    if (LastPacket)
                    {
                        IsErrorHappened = true;
                        LastPacket = false;
                    }

                    if (!IsErrorHappened)
                    {
                        // Only a Success result is read further. When SCI is set, the first data
                        // byte is not checked and only the echoed counter decides.
                        if (SendCommand(ref Cmd) == DynEnums.ValueOf("Command_State.Success", DeviceId))
                        {
                            //Device answer
                            if (Cmd.RecievePacket.Data[0] != 10 && !SCI) //data[0] = 10 for ok ans
                            {
                                IsErrorHappened = true;
                            }
                            else
                            {
                                // A matching echo moves to the next block. An echo lower than
                                // _counter neither advances nor flags an error, so the same block
                                // is sent again on the next pass.
                                if (Cmd.RecievePacket.Packet_Counter == _counter)
                                {
                                    IsErrorHappened = false;
                                    _error_counter = 0;
                                    _counter++;
                                    count += CopyLen;
                                }
                                // This check runs after _counter may already have been
                                // incremented, so a normal match never triggers it. An echo ahead
                                // of the expected block sets _error_counter to 10, so one failed
                                // resend below ends the upload.
                                if (Cmd.RecievePacket.Packet_Counter > _counter)
                                {
                                    _error_counter = 10;
                                    IsErrorHappened = true;
                                }
                            }
                        }
                        else
                        {
                            IsErrorHappened = true;
                        }
                    }

                    // Resend path: an E_SEND_LAST_PACKET command with MaxRetry 3 carries the same
                    // counter and block. Its Act comes from Command_Ack for the original upload
                    // code.
                    if (IsErrorHappened)
                    {
                        IsErrorHappened = false;
                        _error_counter++;
                        Cmd = new ConnectionConfig.Command(ConnectedDeviceType, DynEnums.ValueOf("Command_Code.E_SEND_LAST_PACKET", DeviceId), 3, CurrentSendMode, DeviceId, false);
                        if (Cmd.UploadDataBufferLength == 0)
                        {
                            IsErrorHappened = true;
                            break;
                        }
                        Cmd.SendCounter = _counter;
                        Cmd.TotalBlocks = (ushort)(buffer.Length / Cmd.UploadDataBufferLength);
                        if (Len % Cmd.UploadDataBufferLength != 0)
                            Cmd.TotalBlocks++;
                        // CopyLen is the length worked out earlier in this pass, so the resend
                        // carries exactly the bytes the normal send would have.
                        System.Buffer.BlockCopy(buffer, count, Cmd.StopModeSendPacket.Data, 0, CopyLen);
                        Cmd.Act = ConnectionConfig.Command_Ack(DynEnums.ValueOf(CmdCode, DeviceId), ConnectedDeviceType, DeviceId);

                        if (SendCommand(ref Cmd) == DynEnums.ValueOf("Command_State.Success", DeviceId))
                        {
                            //Device answer
                            if (Cmd.RecievePacket.Data[0] != 10)
                            {
                                _state = DynEnums.ValueOf("Upload_State.EraseFlashError", DeviceId);
                                IsErrorHappened = true;
                                break;
                            }

                            // As in the normal path, a matching echo clears the error count and
                            // advances to the next block.
                            if (Cmd.RecievePacket.Packet_Counter == _counter)
                            {
                                IsErrorHappened = false;
                                _error_counter = 0;
                                _counter++;
                                count += CopyLen;
                            }

                            if (Cmd.RecievePacket.Packet_Counter > _counter)
                            {
                                _error_counter = 10;
                                IsErrorHappened = true;
                            }
                        }
                        else
                        {
                            IsErrorHappened = true;
                        }
                        // The upload stops with PacketSendError only once the count reaches 10.
                        // Below that, the loop tries the same block again.
                        if ((IsErrorHappened) && (_error_counter >= 10))
                        {
                            _state = DynEnums.ValueOf("Upload_State.PacketSendError", DeviceId);
                            break;
                        }
                    }

                    // A failed resend leaves IsErrorHappened true into the next pass, which skips
                    // the normal send and resends at once. Each failed pass also counts twice.
                    // Starting at 0 with every attempt failing, the count goes 1 and 2, 3 and 4, 5
                    // and 6, 7 and 8, 9 and 10, then 11 on the sixth resend, which breaks.
                    if (IsErrorHappened)
                        _error_counter++;
                }
            }

            // Success is reported only when no error code was set along the way.
            if (_state == DynEnums.ValueOf("Upload_State.None", DeviceId))
                _state = DynEnums.ValueOf("Upload_State.Success", DeviceId);
            // SYSTEM_IDLE is sent with MaxRetry 0 and its result ignored, after success, error or
            // abort alike.
            SendCommand(DynEnums.ValueOf("Command_Code.SYSTEM_IDLE", DeviceId), 0, CurrentSendMode);


            // Returning Transmit_State to Idle clears an Abort for the next transfer. UploadState
            // is written last because the waiting caller reads it as soon as the thread ends.
            this.Transmit_State = DynEnums.ValueOf("Transmit_State.Idle", DeviceId);
            UploadState = _state;
        }

        /// <summary>
        /// Runs on the thread started by UploadRaw. It uses the same block, counter and resend
        /// scheme as the FRAM handler, but sends the caller's command code. There is no flash
        /// sector step and no check of the first reply byte.
        /// </summary>
        private void UploadRawCommandHandler(byte[] buffer, int UploadCmd)
        {
            if (buffer == null)
            {
                UploadState = DynEnums.ValueOf("Upload_State.None", DeviceId);
                return;
            }

            // _state starts at Success and only PacketSendError replaces it, so an upload ended by
            // Abort reports Success.
            int _state = DynEnums.ValueOf("Upload_State.Success", DeviceId);
            if (this.Device_State != DynEnums.ValueOf("Device_State.Stop", DeviceId))
            {
                UploadState = DynEnums.ValueOf("Upload_State.None", DeviceId);
                return;
            }

            int Len = buffer.Length;


            if (this.Transmit_State != DynEnums.ValueOf("Transmit_State.Abort", DeviceId))
            {
                int count = 0;
                // The percentage is reset here because the per-block update below is skipped for
                // single-block uploads.
                CurrentProcessPercent = 0;
                short _counter = 1, _error_counter = 0;
                bool IsErrorHappened = false;
                while ((count < Len) && (this.Transmit_State != DynEnums.ValueOf("Transmit_State.Abort", DeviceId)))
                {
                    ConnectionConfig.Command Cmd = new ConnectionConfig.Command(ConnectedDeviceType, UploadCmd, 0, CurrentSendMode, DeviceId, false);

                    // As in the FRAM handler, UploadDataBufferLength is checked for zero
                    // before the divisions below.
                    if (Cmd.DataBufferLength == 0 || Cmd.UploadDataBufferLength == 0)
                    {
                        _state = DynEnums.ValueOf("Upload_State.PacketSendError", DeviceId);
                        break;
                    }

                    Cmd.TotalBlocks = (ushort)(Len / Cmd.UploadDataBufferLength);
                    if (Len % Cmd.UploadDataBufferLength != 0)
                        Cmd.TotalBlocks++;
                    Cmd.SendCounter = _counter;
                    int CopyLen = Cmd.UploadDataBufferLength;
                    if (Len < (count + CopyLen))
                        CopyLen = Len - count;

                    System.Buffer.BlockCopy(buffer, count, Cmd.StopModeSendPacket.Data, 0, CopyLen);

                    if ((Cmd.TotalBlocks > 1) && (Cmd.SendCounter != 0))
                    {
                        // Example: block 3 of 8 gives 300 / 8 = 37 by integer division.
                        CurrentProcessPercent = (Cmd.SendCounter * 100) / Cmd.TotalBlocks;
                    }

                    if (LastPacket)
                    {
                        IsErrorHappened = true;
                        LastPacket = false;
                    }

                    if (!IsErrorHappened)
                    {
                        if (SendCommand(ref Cmd) == DynEnums.ValueOf("Command_State.Success", DeviceId))
                        {
                            //Device answer
                            if (Cmd.RecievePacket.Packet_Counter == _counter)
                            {
                                IsErrorHappened = false;
                                _error_counter = 0;
                                _counter++;
                                count += CopyLen;
                            }
                            // An echo ahead of _counter forces _error_counter to 10, so the resend
                            // that follows must succeed or the upload stops.
                            if (Cmd.RecievePacket.Packet_Counter > _counter)
                            {
                                _error_counter = 10;
                                IsErrorHappened = true;
                            }
                        }
                        else
                        {
                            IsErrorHappened = true;
                        }
                    }

                    if (IsErrorHappened)
                    {
                        IsErrorHappened = false;
                        _error_counter++;
                        // The resend reuses _counter and CopyLen from this pass, so the same block
                        // goes out again under E_SEND_LAST_PACKET.
                        Cmd = new ConnectionConfig.Command(ConnectedDeviceType, DynEnums.ValueOf("Command_Code.E_SEND_LAST_PACKET", DeviceId), 3, CurrentSendMode, DeviceId, false);

                        Cmd.SendCounter = _counter;
                        Cmd.TotalBlocks = (ushort)(buffer.Length / Cmd.UploadDataBufferLength);
                        if (Len % Cmd.UploadDataBufferLength != 0)
                            Cmd.TotalBlocks++;
                        System.Buffer.BlockCopy(buffer, count, Cmd.StopModeSendPacket.Data, 0, CopyLen);
                        // Act is taken from Command_Ack for the caller's UploadCmd.
                        Cmd.Act = ConnectionConfig.Command_Ack(UploadCmd, ConnectedDeviceType, DeviceId);


                        if (SendCommand(ref Cmd) == DynEnums.ValueOf("Command_State.Success", DeviceId))
                        {
                            //Device answer
                            if (Cmd.RecievePacket.Packet_Counter == _counter)
                            {
                                IsErrorHappened = false;
                                _error_counter = 0;
                                _counter++;
                                count += CopyLen;
                            }
                            if (Cmd.RecievePacket.Packet_Counter > _counter)
                            {
                                _error_counter = 10;
                                IsErrorHappened = true;
                            }
                        }
                        else
                        {
                            IsErrorHappened = true;
                        }
                        // Because of the double increment and IsErrorHappened carried into the
                        // next pass, repeated failures stop the upload on the sixth resend.
                        if ((IsErrorHappened) && (_error_counter >= 10))
                        {
                            _state = DynEnums.ValueOf("Upload_State.PacketSendError", DeviceId);
                            break;
                        }
                    }

                    if (IsErrorHappened)
                        _error_counter++;
                }
            }
            // SYSTEM_IDLE is sent whether the upload succeeded, failed or was aborted. Its result
            // is not checked.
            SendCommand(DynEnums.ValueOf("Command_Code.SYSTEM_IDLE", DeviceId), 0, CurrentSendMode);

            this.Transmit_State = DynEnums.ValueOf("Transmit_State.Idle", DeviceId);
            UploadState = _state;
        }

        /// <summary>
        /// A non-null UploadDownload means a transfer is already running, so None is returned at
        /// once without starting another. p_DCS selects UploadData, polled every 20 ms, instead of
        /// UploadCommandHandler, polled every 40 ms. The caller blocks, but Wait keeps processing
        /// Windows messages while it does.
        /// </summary>
        public int Upload(byte[] buffer, int UploadCmd, bool p_DCS = false)
        {
            if (UploadDownload != null)
                return DynEnums.ValueOf("Upload_State.None", DeviceId);

            if (p_DCS)
            {
                // The thread start parameter is ignored. buffer and UploadCmd are captured by the
                // lambda.
                UploadDownload = new Thread(unused => UploadData(buffer, UploadCmd));
                UploadDownload.Start();

                while (UploadDownload.IsAlive)
                {
                    Wait(20);
                }
            }
            else
            {
                UploadDownload = new Thread(unused => UploadCommandHandler(buffer, UploadCmd));
                UploadDownload.Start();

                while (UploadDownload.IsAlive)
                {
                    Wait(40);
                }
            }


            // Clearing the field lets the next upload start. UploadState holds whatever the
            // handler wrote last.
            UploadDownload = null;
            return UploadState;
        }

        /// <summary>
        /// Same start, wait and return pattern as Upload, running UploadBlockCommandHandler.
        /// </summary>
        public int UploadBlock(byte[] buffer, int UploadCmd)
        {
            if (UploadDownload != null)
                return DynEnums.ValueOf("Upload_State.None", DeviceId);

            UploadDownload = new Thread(unused => UploadBlockCommandHandler(buffer, UploadCmd));
            UploadDownload.Start();

            while (UploadDownload.IsAlive)
            {
                Wait(40);
            }

            UploadDownload = null;
            return UploadState;
        }

        /// <summary>
        /// Same pattern, running UploadFWCommandHandler with the caller's header byte.
        /// </summary>
        public int UploadFW(byte[] buffer, byte HeaderData)
        {
            if (UploadDownload != null)
                return DynEnums.ValueOf("Upload_State.None", DeviceId);

            UploadDownload = new Thread(unused => UploadFWCommandHandler(buffer, HeaderData));
            UploadDownload.Start();

            while (UploadDownload.IsAlive)
            {
                Wait(40);
            }

            UploadDownload = null;
            return UploadState;
        }

        /// <summary>
        /// Same pattern, running UploadFRAMCommandHandler. Its result is None, Success,
        /// PacketSendError or EraseFlashError.
        /// </summary>
        public int UploadFRAM(byte[] buffer, bool SCI = false)
        {
            if (UploadDownload != null)
                return DynEnums.ValueOf("Upload_State.None", DeviceId);

            UploadDownload = new Thread(unused => UploadFRAMCommandHandler(buffer, SCI));
            UploadDownload.Start();

            while (UploadDownload.IsAlive)
            {
                Wait(40);
            }

            UploadDownload = null;
            return UploadState;
        }

        /// <summary>
        /// Same pattern, running UploadRawCommandHandler with the caller's command code.
        /// </summary>
        public int UploadRaw(byte[] buffer, int UploadCmd)
        {
            if (UploadDownload != null)
                return DynEnums.ValueOf("Upload_State.None", DeviceId);

            UploadDownload = new Thread(unused => UploadRawCommandHandler(buffer, UploadCmd));
            UploadDownload.Start();

            while (UploadDownload.IsAlive)
            {
                Wait(40);
            }

            UploadDownload = null;
            return UploadState;
        }


        /// <summary>
        /// Busy-waits for at least milisec milliseconds, calling Application.DoEvents and sleeping
        /// 1 ms per turn so queued messages keep being processed. Exceptions from DoEvents are
        /// swallowed. Zero or a negative value returns at once without pumping.
        /// </summary>
        public static void Wait(int milisec)
        {
            DateTime Wait_Start = DateTime.Now;
            while (DateTime.Now.Subtract(Wait_Start).TotalMilliseconds < milisec)
            {
                try
                {
                    Application.DoEvents();
                }
                catch (Exception)
                { }

                Thread.Sleep(1);
            }
        }
        #endregion
        #region "Send Handle"
        /// <summary>
        /// Queues Cmd in the shared Commands list and blocks until its State leaves Wait, Execute
        /// or Retry. Within this method, the state changes only for an empty list, a retry or a
        /// BlockSend command. The method records the elapsed time in Chronometer, disposes Cmd, and
        /// returns the state read before disposal.
        /// </summary>
        public int SendCommand(ref ConnectionConfig.Command Cmd)
        {
            // This timestamp marks the start of the call. It bounds the emulator's wait for a
            // device type and gives Chronometer its value.
            DateTime End_Timer = DateTime.Now;

            // With the emulator connected, the whole queue is dropped, including other callers'
            // commands, and the command goes over the emulator link at once, in the frame the
            // device receives in stop mode ("cmd:" + frame). The emulator's reply frame is taken
            // as the device's answer. The frame needs the device type, which the emulator's first
            // status packet gives (right after "connect"); without it the command times out.
            if (isEmulatorConnected())
            {
                // This waits at most Command_Timeout_Interval for ConnectedDeviceType to become
                // known, checking every 20 ms.
                while (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Unknown", DeviceId) && DateTime.Now.Subtract(End_Timer).TotalMilliseconds < ConnectionConfig.Command_Timeout_Interval)
                    Wait(20);
                byte[] frame;
                lock (Commands)
                {
                    Commands.Clear();
                    if (Cmd.Device == DynEnums.ValueOf("Connected_Device_Type.Unknown", DeviceId))
                        Cmd.Device = ConnectedDeviceType;
                    Cmd.Mode = RelatedStopMode;
                    // A null frame marks the command Timeout without sending anything.
                    frame = Cmd.Data;
                    if (frame != null)
                    {
                        // The command is in Commands only while the emulator reply is handled by
                        // Receive_Packet, and it is removed right after.
                        Cmd.Execute();
                        Commands.Add(Cmd);
                    }
                    else
                        Cmd.State = DynEnums.ValueOf("Command_State.Timeout", DeviceId);
                }
                if (frame != null)
                {
                    // The request is "cmd:" followed by the frame, so a 20-byte frame gives a
                    // 24-byte request.
                    byte[] request = new byte[4 + frame.Length];
                    Encoding.ASCII.GetBytes("cmd:").CopyTo(request, 0);
                    frame.CopyTo(request, 4);
                    Receive_Packet(EmulatorClient._ReadData(frame.Length, request));
                    lock (Commands)
                    {
                        Commands.Remove(Cmd);
                        // After the reply is handled, any state other than Success becomes
                        // Timeout.
                        if (Cmd.State != DynEnums.ValueOf("Command_State.Success", DeviceId))
                            Cmd.State = DynEnums.ValueOf("Command_State.Timeout", DeviceId);
                    }
                }
                int EmulatorState = Cmd.State;
                Cmd.Dispose();
                return EmulatorState;
            }



            // While not connected, every command except SYSTEM_CONNECT is marked Finilize, so the
            // wait loop below is skipped. The two DCS device ids are exempt.
            if (Connection_State != DynEnums.ValueOf("Connect_State.Connected", DeviceId))
            {
                if (Cmd.Cmd != DynEnums.ValueOf("Command_Code.SYSTEM_CONNECT", DeviceId))
                {
                    if ((DeviceId != "ID_Dev_DCS31B32B") && (DeviceId != "ID_Dev_DCS21B22B"))
                        Cmd.State = DynEnums.ValueOf("Command_State.Finilize", DeviceId);
                }
            }

            // An unknown device type on the command is filled in with EncoderBox when that is the
            // supposed device type.
            if (Cmd.Device == DynEnums.ValueOf("Connected_Device_Type.Unknown", DeviceId) &&
                    SupposedDeviceType == DynEnums.ValueOf("Connected_Device_Type.EncoderBox", DeviceId)
                    )
                Cmd.Device = DynEnums.ValueOf("Connected_Device_Type.EncoderBox", DeviceId);


            // Commands is locked on every access because other threads read and change it too.
            lock (Commands)
            {
                Commands.Add(Cmd);
            }

            while ((Cmd.State == DynEnums.ValueOf("Command_State.Wait", DeviceId)) || (Cmd.State == DynEnums.ValueOf("Command_State.Execute", DeviceId)) || (Cmd.State == DynEnums.ValueOf("Command_State.Retry", DeviceId)))
            {

                lock (Commands)
                {
                    // If the list has been emptied, the command is finalised instead of being
                    // waited on indefinitely.
                    if (Commands.Count == 0)
                    {
                        Cmd.State = DynEnums.ValueOf("Command_State.Finilize", DeviceId);
                    }
                }


                // On Retry, RetryHandle adjusts Device_State and FlushBuffer discards pending port
                // data. The state is then set back to Wait.
                if (Cmd.State == DynEnums.ValueOf("Command_State.Retry", DeviceId))
                {
                    RetryHandle(Cmd);
                    FlushBuffer();

                    lock (Cmd)
                    {
                        Cmd.State = DynEnums.ValueOf("Command_State.Wait", DeviceId);
                    }
                }

                // Except for command code 115, each poll processes messages for about 8 ms before
                // checking the state again.
                if (Cmd.Cmd != 115)
                {
                    DateTime Wait_Start = DateTime.Now;
                    while (DateTime.Now.Subtract(Wait_Start).TotalMilliseconds < 8)
                    {
                        try
                        {
                            Application.DoEvents();
                            Thread.Sleep(1);
                        }
                        catch (Exception)
                        { }

                    }
                }

                // A BlockSend command is marked Success on its first poll without waiting for a
                // reply.
                if (Cmd.BlockSend)
                {
                    Cmd.State = DynEnums.ValueOf("Command_State.Success", DeviceId);
                }

            }

            lock (Commands)
            {
                Commands.Remove(Cmd);
            }

            // Timeouts go to TimeoutHandle, which may change device state or disconnect. This is
            // skipped while the emulator is connected.
            if (Cmd.State == DynEnums.ValueOf("Command_State.Timeout", DeviceId) && !isEmulatorConnected())
            {
                TimeoutHandle(Cmd);
            }

            Chronometer = (int)DateTime.Now.Subtract(End_Timer).TotalMilliseconds;

            // The state is read before Dispose, so the return value does not depend on the
            // disposed command.
            int State = Cmd.State;

            Cmd.Dispose();
            return State;
        }

        /// <summary>
        /// Builds a command for the current device type, sends it through SendCommand(ref) and
        /// returns the same object.
        /// </summary>
        public ConnectionConfig.Command SendCommand(int Command, byte MaxRetry, int ForceMode = 0)
        {
            ConnectionConfig.Command Cmd = new ConnectionConfig.Command(ConnectedDeviceType, Command, MaxRetry, ForceMode, DeviceId, false);
            SendCommand(ref Cmd);
            return Cmd;
        }

        /// <summary>
        /// Appends a command without waiting for it. AutoRemove is set on it. Inserting at Count is
        /// the same as adding to the end.
        /// </summary>
        public void QeueCommand(int Command, byte MaxRetry, int ForceMode = 0)
        {
            ConnectionConfig.Command Cmd = new ConnectionConfig.Command(ConnectedDeviceType, Command, MaxRetry, ForceMode, DeviceId, false);
            Cmd.AutoRemove = true;
            // As in SendCommand, any command except SYSTEM_CONNECT is marked Finilize while not
            // connected, but it is still added to the list.
            if ((Connection_State != DynEnums.ValueOf("Connect_State.Connected", DeviceId)) && (Cmd.Cmd != DynEnums.ValueOf("Command_Code.SYSTEM_CONNECT", DeviceId)))
                Cmd.State = DynEnums.ValueOf("Command_State.Finilize", DeviceId);

            lock (Commands)
            {
                Commands.Insert(Commands.Count, Cmd);
            }
        }

        /// <summary>
        /// Does nothing while the port is not connected. Any exception is recorded in ErrorMessage
        /// and ends the connection through FinlizeDisconnect.
        /// </summary>
        private void FlushBuffer()
        {
            if (!IsPortConnected) return;

            try
            {
                if (Connection_Media == DynEnums.ValueOf("Connect_Media.TCP", DeviceId))
                {
                    NS.Flush();
                }

                else if (Connection_Media == DynEnums.ValueOf("Connect_Media.Serial", DeviceId))
                {
                    // Both directions are discarded so stale bytes from a retried exchange are not
                    // read as the next reply.
                    SP.DiscardOutBuffer();
                    SP.DiscardInBuffer();
                }

            }
            catch (Exception ex)
            {
                ErrorMessage = "Flush Buffer: " + ex.Message;
                FinlizeDisconnect();
            }
        }

        /// <summary>
        /// Writes one command frame like SendPacket. On serial it also waits 200 ms after writing
        /// and, in stop mode, sets the state of the first entry in Commands. SYSTEM_IDLE marks that
        /// entry Success. DS_DATAUPLOAD_FIN_ACK_CFG or FL_WRITE_RUNNING_CFG mark it Execute.
        /// </summary>
        public void SendPacketDCS_InStop(ConnectionConfig.Command CurrentCommand)
        {


            // SYSTEM_CONNECT is always sent in RelatedRunMode. Any other command needs an
            // established connection, otherwise it is marked Finilize and nothing is written.
            if (CurrentCommand.Cmd == DynEnums.ValueOf("Command_Code.SYSTEM_CONNECT", DeviceId))
            {
                CurrentCommand.Mode = RelatedRunMode;
            }
            else
            {
                if (Connection_State != DynEnums.ValueOf("Connect_State.Connected", DeviceId))
                {
                    CurrentCommand.State = DynEnums.ValueOf("Command_State.Finilize", DeviceId);
                    return;
                }
            }

            // A command without a mode falls back to CurrentSendMode.
            if (CurrentCommand.Mode == DynEnums.ValueOf("Send_Mode.None", DeviceId))
                CurrentCommand.Mode = CurrentSendMode;


            // Execute is called before anything is written and before the emulator check, so the
            // state changes even when no bytes go out here.
            CurrentCommand.Execute();

            try
            {
                // This holds the milliseconds since RecieveTime. It falls back to 0 if the
                // subtraction throws.
                SendDelayChronometer = (int)DateTime.Now.Subtract(RecieveTime).TotalMilliseconds;
            }
            catch (Exception)
            {
                SendDelayChronometer = 0;
            }

            try
            {

                // With the emulator connected nothing is written here, because SendCommand(ref)
                // carries the emulator traffic itself.
                if (isEmulatorConnected()) return;


                if (Connection_Media == DynEnums.ValueOf("Connect_Media.TCP", DeviceId))
                {
                    // The communication id is assigned before Data is read for the write.
                    CurrentCommand.KommunikationsID = KommunikationsID;
                    NS.Write(CurrentCommand.Data, 0, CurrentCommand.DataLength);
                }
                //Sent via Serial Port
                else if (Connection_Media == DynEnums.ValueOf("Connect_Media.Serial", DeviceId))
                {
                    SP.Write(CurrentCommand.Data, 0, CurrentCommand.DataLength);

                    // The 200 ms wait processes messages before the state of the first queued
                    // command is adjusted.
                    Wait(200);
                    if (Device_State == DynEnums.ValueOf("Device_State.Stop", DeviceId) && CurrentCommand.Cmd == DynEnums.ValueOf("Command_Code.SYSTEM_IDLE", DeviceId))
                    {
                        Commands[0].State = DynEnums.ValueOf("Command_State.Success", DeviceId);
                    }
                    else if (Device_State == DynEnums.ValueOf("Device_State.Stop", DeviceId) &&
                        (
                        CurrentCommand.Cmd == DynEnums.ValueOf("Command_Code.DS_DATAUPLOAD_FIN_ACK_CFG", DeviceId) ||
                        CurrentCommand.Cmd == DynEnums.ValueOf("Command_Code.FL_WRITE_RUNNING_CFG", DeviceId)
                            ))
                    {
                        Commands[0].State = DynEnums.ValueOf("Command_State.Execute", DeviceId);
                    }
                }
                else if (Connection_Media == DynEnums.ValueOf("Connect_Media.RPC", DeviceId))
                {
                    CurrentCommand.KommunikationsID = KommunikationsID;
                    // For RPC, Data is copied into a new array and passed with its length as
                    // ushort. The reflection path invokes methods on RPCClassObj, and the other
                    // path uses delegates. A nonzero return means success. A failed write only
                    // sets ErrorMessage and does not disconnect.
                    byte[] RPC_Data = new byte[CurrentCommand.Data.Length];
                    CurrentCommand.Data.CopyTo(RPC_Data, 0);
                    bool is_success = false;
                    if (Is_CSharp_RPC)
                    {
                        if(ExtendedReadWriteRPC)
                        {
                            is_success = (int)CSharp_WriteDataEx.Invoke(RPCClassObj, new object[] { RPCAddress, (ushort)RPC_Data.Length, RPC_Data }) != 0;
                        }
                        else
                        { 
                            is_success = (int)CSharp_WriteData.Invoke(RPCClassObj, new object[] { (ushort)RPC_Data.Length, RPC_Data }) != 0;
                        }
                    }
                    else
                    {
                        if (ExtendedReadWriteRPC)
                            is_success = (writedataEx != null) && ((int)writedataEx(RPCAddress, (ushort)RPC_Data.Length, RPC_Data)) != 0;
                        else
                            is_success = (writedata != null) && ((int)writedata((ushort)RPC_Data.Length, RPC_Data)) != 0;
                    }
                    if (!is_success)
                        ErrorMessage = "RPC Write Error ";
                }
            }
            catch (Exception exp)
            {
                // Any exception during the write ends the connection and records the message.
                FinlizeDisconnect();
                ErrorMessage = "Send : " + exp.Message;
            }
        }

        /// <summary>
        /// Writes one command frame over the current medium, as SendPacketDCS_InStop does, but
        /// without the serial wait or queue state changes.
        /// </summary>
        private void SendPacket(ConnectionConfig.Command CurrentCommand)
        {


            if (CurrentCommand.Cmd == DynEnums.ValueOf("Command_Code.SYSTEM_CONNECT", DeviceId))
            {
                CurrentCommand.Mode = RelatedRunMode;
            }
            else
            {
                if (Connection_State != DynEnums.ValueOf("Connect_State.Connected", DeviceId))
                {
                    CurrentCommand.State = DynEnums.ValueOf("Command_State.Finilize", DeviceId);
                    return;
                }
            }

            if (CurrentCommand.Mode == DynEnums.ValueOf("Send_Mode.None", DeviceId))
                CurrentCommand.Mode = CurrentSendMode;

            CurrentCommand.Execute();

            try
            {
                SendDelayChronometer = (int)DateTime.Now.Subtract(RecieveTime).TotalMilliseconds;
            }
            catch (Exception)
            {
                SendDelayChronometer = 0;
            }

            try
            {

                // With the emulator connected, only Execute and the delay measurement above take
                // effect.
                if (isEmulatorConnected()) return;


                if (Connection_Media == DynEnums.ValueOf("Connect_Media.TCP", DeviceId))
                {
                    CurrentCommand.KommunikationsID = KommunikationsID;
                    NS.Write(CurrentCommand.Data, 0, CurrentCommand.DataLength);
                }
                //Sent via Serial Port
                else if (Connection_Media == DynEnums.ValueOf("Connect_Media.Serial", DeviceId))
                {
                    SP.Write(CurrentCommand.Data, 0, CurrentCommand.DataLength);
                }
                else if (Connection_Media == DynEnums.ValueOf("Connect_Media.RPC", DeviceId))
                {
                    // For RPC, a failed write is recorded in ErrorMessage, while an exception
                    // disconnects.
                    CurrentCommand.KommunikationsID = KommunikationsID;
                    byte[] RPC_Data = new byte[CurrentCommand.Data.Length];
                    CurrentCommand.Data.CopyTo(RPC_Data, 0);
                    bool is_success = false;
                    if (Is_CSharp_RPC)
                    {
                        if(ExtendedReadWriteRPC)
                        {
                            is_success = (int)CSharp_WriteDataEx.Invoke(RPCClassObj, new object[] { RPCAddress, (ushort)RPC_Data.Length, RPC_Data }) != 0;
                        }
                        else
                        { 
                            is_success = (int)CSharp_WriteData.Invoke(RPCClassObj, new object[] { (ushort)RPC_Data.Length, RPC_Data }) != 0;
                        }
                    }
                    else
                    {
                        if (ExtendedReadWriteRPC)
                            is_success = (writedataEx != null) && ((int)writedataEx(RPCAddress, (ushort)RPC_Data.Length, RPC_Data)) != 0;
                        else
                            is_success = (writedata != null) && ((int)writedata((ushort)RPC_Data.Length, RPC_Data)) != 0;
                    }
                    if (!is_success)
                        ErrorMessage = "RPC Write Error ";
                }
            }
            catch (Exception exp)
            {
                FinlizeDisconnect();
                ErrorMessage = "Send : " + exp.Message;
            }
        }

        #endregion
        #region "Recieve Handle"

        /// <summary>
        /// Called from SendCommand before a retried command is set back to Wait. Command code 0,
        /// SYSTEM_CONNECT and SYSTEM_DISCONNECT are ignored. SYSTEM_IDLE and FL_SYSTEM_INFO reset
        /// Device_State and count a retry. GOTORUN and GOTOSTOP set the target state. The upload
        /// block codes and SYSTEM_VERIFY leave the state alone. Every other code takes the state
        /// from the last received Packet.
        /// </summary>
        private void RetryHandle(ConnectionConfig.Command Cmd)
        {
            if ((Cmd.Cmd != 0) &&
                (Cmd.Cmd != DynEnums.ValueOf("Command_Code.SYSTEM_CONNECT", DeviceId)) &&
                (Cmd.Cmd != DynEnums.ValueOf("Command_Code.SYSTEM_DISCONNECT", DeviceId)))
            {

                if ((Cmd.Cmd == DynEnums.ValueOf("Command_Code.SYSTEM_IDLE", DeviceId)) ||
                    (Cmd.Cmd == DynEnums.ValueOf("Command_Code.FL_SYSTEM_INFO", DeviceId))
                    )
                {
                    Device_State = DynEnums.ValueOf("Send_Mode.None", DeviceId);
                    RetryCounter++;
                }
                else if (Cmd.Cmd == DynEnums.ValueOf("Command_Code.SYSTEM_GOTORUN", DeviceId))
                {
                    Device_State = DynEnums.ValueOf("Device_State.Run", DeviceId);
                }
                else if (Cmd.Cmd == DynEnums.ValueOf("Command_Code.SYSTEM_GOTOSTOP", DeviceId))
                {
                    Device_State = DynEnums.ValueOf("Device_State.Stop", DeviceId);
                }
                // handle last packet correctly
                else if (Cmd.Cmd == DynEnums.ValueOf("Command_Code.DS_UPLDATABLOCK_INIT_CFG", DeviceId) ||
                         Cmd.Cmd == DynEnums.ValueOf("Command_Code.DS_UPLDATABLOCK_CFG", DeviceId) ||
                         Cmd.Cmd == DynEnums.ValueOf("Command_Code.DS_UPLDATABLOCK_FIN_CFG", DeviceId) ||
                         Cmd.Cmd == DynEnums.ValueOf("Command_Code.SYSTEM_VERIFY", DeviceId)
                    )
                {

                }
                else
                    Device_State = Packet.Device_State;
            }
        }

        /// <summary>
        /// Called when a command ends in Timeout without the emulator connected. Command code 0 is
        /// ignored. A CONNECT or DISCONNECT timeout drops the connection. A GOTORUN or GOTOSTOP
        /// timeout keeps the previous device state and idles the transfer.
        /// </summary>
        private void TimeoutHandle(ConnectionConfig.Command Cmd)
        {

            if (Cmd.Cmd != 0)
            {

                if ((Cmd.Cmd == DynEnums.ValueOf("Command_Code.SYSTEM_CONNECT", DeviceId))
                    || (Cmd.Cmd == DynEnums.ValueOf("Command_Code.SYSTEM_DISCONNECT", DeviceId))
                    )
                {
                    FinlizeDisconnect();
                }
                else if (Cmd.Cmd == DynEnums.ValueOf("Command_Code.SYSTEM_IDLE", DeviceId))
                {
                    Device_State = DynEnums.ValueOf("Send_Mode.None", DeviceId);
                    // RetryCounter is also raised by RetryHandle. A SYSTEM_IDLE timeout that finds
                    // it at 6 or more disconnects, and a lower count just increments it.
                    if (RetryCounter >= 6)
                    {
                        FinlizeDisconnect();
                    }
                    else
                        RetryCounter++;
                }
                else if (Cmd.Cmd == DynEnums.ValueOf("Command_Code.SYSTEM_GOTORUN", DeviceId))
                {
                    Device_State = DynEnums.ValueOf("Device_State.Stop", DeviceId);
                    Transmit_State = DynEnums.ValueOf("Transmit_State.Idle", DeviceId);
                }
                else if (Cmd.Cmd == DynEnums.ValueOf("Command_Code.SYSTEM_GOTOSTOP", DeviceId))
                {
                    Device_State = DynEnums.ValueOf("Device_State.Run", DeviceId);
                    Transmit_State = DynEnums.ValueOf("Transmit_State.Idle", DeviceId);
                }
                // handle last packet correctly
                else if ((Cmd.Cmd == DynEnums.ValueOf("Command_Code.DS_UPLDATABLOCK_INIT_CFG", DeviceId)) ||
                         (Cmd.Cmd == DynEnums.ValueOf("Command_Code.DS_UPLDATABLOCK_CFG", DeviceId)) ||
                         (Cmd.Cmd == DynEnums.ValueOf("Command_Code.DS_UPLDATABLOCK_FIN_CFG", DeviceId))
                         )
                {

                }
                else if (Cmd.Cmd == DynEnums.ValueOf("Command_Code.SYSTEM_VERIFY", DeviceId))
                {
                    // A SYSTEM_VERIFY timeout only returns Transmit_State to Idle, leaving
                    // Device_State unchanged.
                    Transmit_State = DynEnums.ValueOf("Transmit_State.Idle", DeviceId);
                }
                else
                    Device_State = Packet.Device_State;
            }
        }

        /// <summary>
        /// Holds the CommandAck byte of the last packet parsed by ConvertReceive_DCS_Packet.
        /// </summary>
        public byte ReceivedAckProp { get; set; }

        /// <summary>
        /// Parses a DCS reply into Response and returns false only for a null or empty buffer. A
        /// non-empty buffer shorter than 11 bytes throws when indexed. Byte 11 is skipped. Anything
        /// from byte 12 on becomes Data, and with 12 bytes or fewer Data is left as it was.
        /// </summary>
        public bool ConvertReceive_DCS_Packet(byte[] buf, ref ConnectionConfig.RecievePacket Response)
        {

            if ((buf == null) || (buf.Length == 0)) return false;

            Response.StartSign = (byte)buf[0];
            // The packet counter is byte 1 alone, as the DCS request sends only the low byte of
            // its counter; CommandAck follows at byte 2. The multi-byte fields are read big-endian.
            Response.Packet_Counter = (UInt16)buf[1];
            Response.CommandAck = (byte)(buf[2]);
            Response.Betriebsart = (byte)(buf[3]);
            // Big-endian example: bytes 0x01 and 0x02 give 256 + 2 = 258.
            Response.AlarmCode = (ushort)(buf[4] << 8);
            Response.AlarmCode += buf[5];
            Response.FehlerCode = (ushort)(buf[6] << 8);
            Response.FehlerCode += buf[7];
            Response.Systemticker = (ushort)(buf[8] << 8);
            Response.Systemticker += buf[9];
            Response.Reserved = (byte)buf[10];
            if (buf.Length > 12)
            {
                // Example: a 16-byte buffer gives a 4-byte Data holding buf[12] to buf[15].
                Response.Data = new byte[buf.Length - 12];
                for (int i = 0; i < buf.Length - 12; i++)
                    Response.Data[i] = buf[i + 12];
            }
            ReceivedAckProp = buf[2];

            return true;
        }
        #endregion
    }
}
