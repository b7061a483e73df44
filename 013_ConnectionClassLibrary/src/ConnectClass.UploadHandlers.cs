/*
 * Uploads a byte buffer to the connected device over the current send mode in three phases: an
 * erase handshake that polls an Initialize command, a packet loop that copies slices of the buffer
 * into Upload commands, and a closing step that sets the final upload state. The three handlers
 * differ mainly in how the upload sequence is chosen and in small recovery details. They share the
 * instance fields Transmit_State, Device_State, LastPacket, CurrentProcessPercent and UploadState.
 * An Abort in Transmit_State is checked before each loop pass. Past the two early returns, each
 * handler sends SYSTEM_IDLE, sets Transmit_State to Idle and then publishes the result held in a
 * local.
 */
using AlneZo;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO.Ports;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Security.AccessControl;
using System.Reflection.Emit;

namespace ConnectionClassLibrary
{
    public partial class ConnectClass: IDisposable, Connection, IConnectClass
    {
        /// <summary>
        /// Runs an upload whose command codes come from the Upload_Sequence table entry for
        /// UploadCmd. For SMF uploads the number of bytes sent comes from a header read out of the
        /// buffer. If the device echoes a counter ahead of the expected one, the whole transfer can
        /// restart from byte zero up to three times.
        /// </summary>
        private void UploadCommandHandler(byte[] buffer, int UploadCmd)
        {
            // Progress starts at 0 so a caller polling CurrentProcessPercent does not see the
            // value left by an earlier upload.
            CurrentProcessPercent = 0;
            DateTime BeginTime = DateTime.Now;
            // A null buffer returns at once with None. Nothing is sent and Transmit_State is left
            // untouched, unlike the normal exit at the end of the method.
            if (buffer == null)
            {
                this.UploadState = DynEnums.ValueOf($"Upload_State.None", DeviceId);
                return;
            }

            // This local hides the UploadState member. Every phase writes only the local, so a
            // caller reading the member sees the result only after the final SYSTEM_IDLE.
            int UploadState = DynEnums.ValueOf($"Upload_State.None", DeviceId);
            // Any other device state also returns None, the same value as a null buffer, so
            // UploadState alone does not tell these two early exits apart.
            if (Device_State != DynEnums.ValueOf($"Device_State.Stop", DeviceId))//Device must be in Bootstrap Mode for Upload
            {
                this.UploadState = DynEnums.ValueOf($"Upload_State.None", DeviceId);
                return;
            }
            //Initialize Upload---------------------
            DateTime EraseBeginTime = DateTime.Now;//Create a time stamp before sending initialize command so that erase flash timeout begins before device times out

            // Preset to EraseFlashError so that an Abort before or during the erase loop leaves
            // this value, and the packet phase below is skipped.
            UploadState = DynEnums.ValueOf($"Upload_State.EraseFlashError", DeviceId);

            // False until the first Initialize request has gone out. The first pass asks to start
            // the erase and later passes only poll for its completion.
            bool Erase_Flash = false;

            // The emulator, too, takes the erase and the packets over its link.
            {

                // The loop ends when the device reports the erase done, when the Upload_Erase_Wait
                // entry is false, when the timeout passes, or on Abort. With a 1000 ms timeout and
                // 20 ms waits there are at most about 50 polls, and fewer because each send also
                // takes time.
                while (Transmit_State != DynEnums.ValueOf($"Transmit_State.Abort", DeviceId))
                {
                    // A new command is built on each pass, so byte 0 of its data is set fresh for
                    // either the start request or the poll request.
                    ConnectionConfig.Command InitializeCommand = new ConnectionConfig.Command(ConnectedDeviceType, DynDicts.ValueOf(DeviceId, "Upload_Sequence", UploadCmd, DynEnums.ValueOf($"Upload_Sequence_Definition.Initialize", DeviceId)), 0, CurrentSendMode, DeviceId, false);


                    if (Erase_Flash == false)
                    {

                        InitializeCommand.StopModeSendPacket.Data[0] = 1;//Byte 0 - 1 = Start Erase Flash :: 2 = Check Erase Flash
                        Erase_Flash = true;
                    }
                    else
                    {
                        InitializeCommand.StopModeSendPacket.Data[0] = 2;
                    }
                    // Both a Success state and reply byte 0 equal to 2 are needed. A successful
                    // reply with any other byte keeps the loop polling.
                    if (SendCommand(ref InitializeCommand) == DynEnums.ValueOf($"Command_State.Success", DeviceId) && InitializeCommand.RecievePacket.Data[0] == 2)//Erase flash is done
                    {
                        UploadState = (int)DynEnums.ValueOf($"Upload_State.None", DeviceId);
                        break;
                    }
                    // This test comes after the completion test. When Upload_Erase_Wait for this
                    // upload command is false, the loop stops after the first request and the
                    // upload goes on with None even though the device never reported 2.
                    if (DynDicts.IntToBool(DynDicts.ValueOf(DeviceId, "Upload_Erase_Wait", UploadCmd, 0)) == false)
                    {
                        UploadState = (int)DynEnums.ValueOf($"Upload_State.None", DeviceId);
                        break;
                    }
                    // The elapsed time is measured from EraseBeginTime, which was taken before the
                    // first request, so the time spent sending counts against EraseFlash_Timeout.
                    if (DateTime.Now.Subtract(EraseBeginTime).TotalMilliseconds > ConnectionConfig.EraseFlash_Timeout)//Time To Erase Flash Expired
                    {
                        UploadState = DynEnums.ValueOf($"Upload_State.EraseFlashTimeout", DeviceId);
                        break;
                    }
                    CurrentProcessPercent = 0;
                    // Progress is held at 0 while erasing, and polls are spaced by Wait(20).
                    Wait(20);
                }
            }

            // BufferLength is the number of bytes the packet loop must get confirmed, and it
            // decides both the loop end and the final success test.
            int BufferLength = buffer.Length;
            // For SMF uploads the start of the buffer is read as an SMF_Transfer_Typ header.
            if (UploadCmd == DynEnums.ValueOf($"UploadCommand.SMF", DeviceId))
            {
                // The whole buffer is copied into unmanaged memory so that PtrToStructure can lay
                // the struct over its first bytes. The block is freed right after the read.
                IntPtr ptr = Marshal.AllocHGlobal(buffer.Length);
                Marshal.Copy(buffer, 0, ptr, buffer.Length);
                SMF_Transfer_Typ SMF_Transfer = (SMF_Transfer_Typ)Marshal.PtrToStructure(ptr, typeof(SMF_Transfer_Typ));
                Marshal.FreeHGlobal(ptr);

                // The length is a fixed 208 bytes plus Anzahl_X times Anzahl_Y. For example, 10
                // and 20 give 408 bytes sent, and any bytes after that are not sent. The buffer
                // must hold at least this many bytes, because Buffer.BlockCopy below reads up to
                // BufferLength.
                BufferLength = 200 + 8 + (SMF_Transfer.Anzahl_X * SMF_Transfer.Anzahl_Y);
            }

            //Erase Flash is complete. Device is ready for packet data ------------
            if (UploadState == DynEnums.ValueOf($"Upload_State.None", DeviceId) && Transmit_State != DynEnums.ValueOf($"Transmit_State.Abort", DeviceId))
            {

                // CurrentBytesIndex is the offset of the next unconfirmed byte. It only moves
                // forward when the device echoes the expected packet counter.
                int CurrentBytesIndex = 0;
                // The counter that the device must echo back starts at 1 and goes up by one per
                // confirmed packet.
                short Packet_Counter = 1;
                // Failures are counted here. Once the count reaches 10 and a resend also fails,
                // the upload stops with PacketSendError.
                short PacketSendErrorCounter = 0;
                bool Command_Failed = false;
                // Caps the number of restarts from byte zero at three.
                int Consequative_Timeouts = 0;
                ConnectionConfig.Command CMD_UploadPacket = new ConnectionConfig.Command(ConnectedDeviceType, DynDicts.ValueOf(DeviceId, "Upload_Sequence", UploadCmd, DynEnums.ValueOf($"Upload_Sequence_Definition.Upload", DeviceId)), 0, CurrentSendMode, DeviceId, false);
                // Passes continue until all BufferLength bytes are confirmed, until Abort, or
                // until one of the breaks below.
                while (CurrentBytesIndex < BufferLength && Transmit_State != DynEnums.ValueOf($"Transmit_State.Abort", DeviceId))
                {
                    // A fresh Upload-step command for this device type and send mode is built on
                    // each pass, and its two buffer lengths are checked before use.
                    CMD_UploadPacket = new ConnectionConfig.Command(ConnectedDeviceType, DynDicts.ValueOf(DeviceId, "Upload_Sequence", UploadCmd, DynEnums.ValueOf($"Upload_Sequence_Definition.Upload", DeviceId)), 0, CurrentSendMode, DeviceId, false);
                    // A zero DataBufferLength ends the upload with PacketSendError.
                    if (CMD_UploadPacket.DataBufferLength == 0)
                    {
                        UploadState = DynEnums.ValueOf($"Upload_State.PacketSendError", DeviceId);
                        break;
                    }
                    // A zero UploadDataBufferLength stops the loop before the divisions below.
                    // UploadState stays None, so the closing step sees an incomplete transfer:
                    // Compact gets FinilizeError and the other device types stay None.
                    if (CMD_UploadPacket.UploadDataBufferLength == 0)
                    {
                        Command_Failed = true;
                        break;
                    }

                    // TotalBlocks is BufferLength divided by the packet payload, rounded up. For
                    // example, 1000 bytes at 256 per packet gives 3 with a remainder of 232, so 4
                    // blocks.
                    CMD_UploadPacket.TotalBlocks = (ushort)(BufferLength / CMD_UploadPacket.UploadDataBufferLength);
                    if (BufferLength % CMD_UploadPacket.UploadDataBufferLength != 0)
                    {
                        CMD_UploadPacket.TotalBlocks += 1;
                    }
                    // SendCounter carries the counter the device is expected to echo for this
                    // packet.
                    CMD_UploadPacket.SendCounter = Packet_Counter;

                    //-------------Copy file data minus bytes already sent
                    int BytesRemaining = CMD_UploadPacket.UploadDataBufferLength;
                    // The last slice is shortened to what is left. At index 768 of 1000 bytes, 256
                    // becomes 232.
                    if ((BufferLength < CurrentBytesIndex + BytesRemaining))
                    {
                        BytesRemaining = BufferLength - CurrentBytesIndex;

                    }
                    Buffer.BlockCopy(buffer, CurrentBytesIndex, CMD_UploadPacket.StopModeSendPacket.Data, 0, BytesRemaining);// buffer -->offset is current bytes index, since that marks where to copy from. Buffer will overflow if using offset = 0


                    //-------------Process Percent is totalblocks and SendCount
                    if (CMD_UploadPacket.TotalBlocks > 1 && CMD_UploadPacket.SendCounter != 0)
                    {
                        // Integer percent of blocks, counted by the packet about to be sent.
                        // Packet 2 of 4 shows 50, so 100 shows while the last packet is still
                        // unconfirmed. A single-block upload leaves progress at 0.
                        CurrentProcessPercent = CMD_UploadPacket.SendCounter * 100 / CMD_UploadPacket.TotalBlocks;
                    }



                    // A true LastPacket is used up here. It sends this pass into the resend path
                    // below instead of the normal send, and it is reset so it acts on one pass
                    // only.
                    if (LastPacket == true)//Host has determined that the last packet has been sent and the total bytes transferred are the buffersize Send Finilize Command.
                    {
                        Command_Failed = true;
                        LastPacket = false;
                    }
                    //Send Packet Data...........
                    if (Command_Failed == false && SendCommand(ref CMD_UploadPacket) == DynEnums.ValueOf($"Command_State.Success", DeviceId))
                    {
                        // A matching echo confirms the packet, so the byte index and the counter
                        // advance together and the failure count is cleared.
                        if (CMD_UploadPacket.RecievePacket.Packet_Counter == Packet_Counter) //Check the recieved Data packet counter and verify that it is the correct upload packet
                        {
                            Command_Failed = false;
                            PacketSendErrorCounter = 0;
                            Packet_Counter++;
                            CurrentBytesIndex += BytesRemaining;
                        }
                        else if ((CMD_UploadPacket.RecievePacket.Packet_Counter > Packet_Counter) && Consequative_Timeouts < 3)//Transported Packet mismatch with Recieved Data packet counter.
                        {
                            // The echo is ahead of the expected counter. The device is sent
                            // SYSTEM_IDLE and the transfer restarts from byte 0 and counter 1
                            // without a new erase. A fourth mismatch falls to the else branch.
                            SendCommand(DynEnums.ValueOf($"Command_Code.SYSTEM_IDLE", DeviceId), 0, CurrentSendMode);
                            Packet_Counter = 1;
                            CurrentBytesIndex = 0;
                            Consequative_Timeouts++;
                        }
                        else
                        {
                            // Setting the count to 10 allows one resend. The resend path raises it
                            // to 11, so unless that resend is confirmed or echoed below the
                            // expected counter, the test for 10 or more ends the upload.
                            PacketSendErrorCounter = 10;
                            Command_Failed = true;
                        }
                    }
                    else
                    {
                        // A failed send, or a pass forced by LastPacket or by a failure carried
                        // over, goes to the resend path.
                        Command_Failed = true;
                    }
                    //---------------------
                    if (Command_Failed == true)//Error occured (usually USB packet loss) or Last packet. Resend Last Command detail so that target board can recieve last packet sent and validate Recieved Packet counter.
                    {
                        Command_Failed = false;
                        PacketSendErrorCounter++;
                        // Recovery uses E_SEND_LAST_PACKET instead of the Upload step. It carries
                        // the same slice and the not yet advanced Packet_Counter, so a
                        // confirmation moves the transfer on exactly as a normal send would.
                        CMD_UploadPacket = new ConnectionConfig.Command(ConnectedDeviceType, DynEnums.ValueOf($"Command_Code.E_SEND_LAST_PACKET", DeviceId), 0x03, CurrentSendMode, DeviceId, false);
                        // A zero payload length on the recovery command stops the loop, and the
                        // closing step then sees an incomplete transfer.
                        if (CMD_UploadPacket.UploadDataBufferLength == 0)
                        {
                            Command_Failed = true;
                            break;
                        }

                        CMD_UploadPacket.SendCounter = Packet_Counter;
                        CMD_UploadPacket.TotalBlocks = (ushort)(buffer.Length / CMD_UploadPacket.UploadDataBufferLength);
                        if (BufferLength % CMD_UploadPacket.UploadDataBufferLength != 0)
                        {
                            CMD_UploadPacket.TotalBlocks += 1;
                        }

                        // The copy length is clamped to the end of BufferLength. At index 768 with
                        // 232 remaining of 1000 bytes, 768 + 232 is not greater than 1000, so 232
                        // bytes are copied.
                        Buffer.BlockCopy(buffer, CurrentBytesIndex, CMD_UploadPacket.StopModeSendPacket.Data, 0, (CurrentBytesIndex + BytesRemaining > BufferLength) ? (BufferLength - CurrentBytesIndex) : BytesRemaining);// buffer -->offset is current bytes index, since that marks where to copy from. Buffer will overflow if using offset = 0
                        //--------------

                        CMD_UploadPacket.Act = ConnectionConfig.Command_Ack(DynDicts.ValueOf(DeviceId, "Upload_Sequence", UploadCmd, DynEnums.ValueOf($"Upload_Sequence_Definition.Upload", DeviceId)), ConnectedDeviceType, DeviceId);//De-Activate resend for Last Command. Wait for verify command if needed.

                        //-------------
                        if (SendCommand(ref CMD_UploadPacket) == DynEnums.ValueOf($"Command_State.Success", DeviceId))
                        {
                            // A confirmed resend advances the index and the counter and clears the
                            // failure count, as on the normal path.
                            if (CMD_UploadPacket.RecievePacket.Packet_Counter == Packet_Counter)
                            {
                                Command_Failed = false;
                                PacketSendErrorCounter = 0;
                                Packet_Counter++;
                                CurrentBytesIndex += BytesRemaining;
                            }
                            // These are separate tests, and Packet_Counter may already have gone
                            // up just above. After a confirmation the echo equals the old value,
                            // so this branch only catches an echo ahead of the counter.
                            if (CMD_UploadPacket.RecievePacket.Packet_Counter > Packet_Counter)
                            {
                                PacketSendErrorCounter = 10;
                                Command_Failed = true;
                            }
                        }
                        else
                        {
                            Command_Failed = true;
                        }
                        // A failed resend stops the upload only once the count has reached 10.
                        // Below that the loop goes on with Command_Failed still set.
                        if (Command_Failed == true && PacketSendErrorCounter >= 10)
                        {
                            UploadState = DynEnums.ValueOf($"Upload_State.PacketSendError", DeviceId);
                            break;
                        }


                    }
                    // Command_Failed is still true here only after a failed resend that did not
                    // end the loop. On the next pass it skips the normal send and goes straight to
                    // resending.
                    if (Command_Failed == true)
                    {
                        // Each fully failed pass adds 2, one here and one in the resend path.
                        // Starting from 0, five failed passes leave 10, and the sixth pass reaches
                        // 11 and breaks with PacketSendError.
                        PacketSendErrorCounter++;
                    }
                }
                //Data is sent so host send sfinilize command------------------------

                if (UploadState == DynEnums.ValueOf($"Upload_State.None", DeviceId) && Transmit_State != DynEnums.ValueOf($"Transmit_State.Abort", DeviceId))
                {
                    // Only Compact devices get a Finilize command. Its success is required on top
                    // of every byte being confirmed.
                    if (ConnectedDeviceType == DynEnums.ValueOf($"Connected_Device_Type.Compact", DeviceId))
                    {
                        // Because of the short-circuit, the Finilize command is sent only when
                        // CurrentBytesIndex has reached BufferLength. A short transfer goes
                        // straight to FinilizeError.
                        if (CurrentBytesIndex == BufferLength && SendCommand(DynDicts.ValueOf(DeviceId, "Upload_Sequence", UploadCmd, DynEnums.ValueOf($"Upload_Sequence_Definition.Finilize", DeviceId)), 1, 0).State == DynEnums.ValueOf($"Command_State.Success", DeviceId))
                        {
                            UploadState = (int)DynEnums.ValueOf($"Upload_State.Success", DeviceId);
                        }
                        else
                        {
                            UploadState = DynEnums.ValueOf($"Upload_State.FinilizeError", DeviceId);
                        }
                    }
                    else if (ConnectedDeviceType == DynEnums.ValueOf($"Connected_Device_Type.Modular", DeviceId) || ConnectedDeviceType == DynEnums.ValueOf($"Connected_Device_Type.SCP", DeviceId)
                        || ConnectedDeviceType == DynEnums.ValueOf($"Connected_Device_Type.Modular200", DeviceId))
                    {
                        // Modular, Modular200 and SCP devices send no finalize command. Success
                        // means every byte was confirmed; otherwise the state stays None. This
                        // compares against BufferLength, which is SMF-derived for SMF uploads.
                        if (CurrentBytesIndex == BufferLength)
                        {
                            UploadState = DynEnums.ValueOf($"Upload_State.Success", DeviceId);
                        }
                    }
                }
            }

            // This runs on every path past the early returns, including erase timeout, Abort and
            // packet errors. Setting Idle also replaces a pending Abort, so it cannot stop the
            // next upload.
            SendCommand(DynEnums.ValueOf($"Command_Code.SYSTEM_IDLE", DeviceId), 0, CurrentSendMode);
            Transmit_State = DynEnums.ValueOf($"Transmit_State.Idle", DeviceId);
            // The result is published only now, after the device has been sent SYSTEM_IDLE.
            this.UploadState = UploadState;
        }
        /// <summary>
        /// Same three phases as UploadCommandHandler for the sequence chosen by UploadCmd, but the
        /// full buffer is sent with no header-derived length. An echo ahead of the expected counter
        /// never restarts the transfer from zero and goes straight to the failure path.
        /// </summary>
        private void UploadBlockCommandHandler(byte[] buffer, int UploadCmd)
        {
            // Progress is cleared first, so polling callers see 0 through the whole erase phase.
            CurrentProcessPercent = 0;
            DateTime BeginTime = DateTime.Now;
            // A null buffer exits with None before anything is sent, and Transmit_State is left
            // unchanged.
            if (buffer == null)
            {
                this.UploadState = DynEnums.ValueOf($"Upload_State.None", DeviceId);
                return;
            }

            // The local collects the result. The member is written once at the end or in the early
            // exits.
            int UploadState = DynEnums.ValueOf($"Upload_State.None", DeviceId);
            if (Device_State != DynEnums.ValueOf($"Device_State.Stop", DeviceId))//Device must be in Bootstrap Mode for Upload
            {
                this.UploadState = DynEnums.ValueOf($"Upload_State.None", DeviceId);
                return;
            }
            //Initialize Upload---------------------
            DateTime EraseBeginTime = DateTime.Now;//Create a time stamp before sending initialize command so that erase flash timeout begins before device times out

            // If Abort is already set, or arrives while erasing, this value survives and the
            // packet loop is skipped.
            UploadState = DynEnums.ValueOf($"Upload_State.EraseFlashError", DeviceId);

            bool Erase_Flash = false;

            // Same erase handshake: request 1 on the first pass, poll with 2 on later passes,
            // every 20 ms until done, not waiting, timeout or Abort.
            while (Transmit_State != DynEnums.ValueOf($"Transmit_State.Abort", DeviceId))
            {
                ConnectionConfig.Command InitializeCommand = new ConnectionConfig.Command(ConnectedDeviceType, DynDicts.ValueOf(DeviceId, "Upload_Sequence", UploadCmd, DynEnums.ValueOf($"Upload_Sequence_Definition.Initialize", DeviceId)), 0, CurrentSendMode, DeviceId, false);


                if (Erase_Flash == false)
                {

                    InitializeCommand.StopModeSendPacket.Data[0] = 1;//Byte 0 - 1 = Start Erase Flash :: 2 = Check Erase Flash
                    Erase_Flash = true;
                }
                else
                {
                    InitializeCommand.StopModeSendPacket.Data[0] = 2;
                }
                if (SendCommand(ref InitializeCommand) == DynEnums.ValueOf($"Command_State.Success", DeviceId) && InitializeCommand.RecievePacket.Data[0] == 2)//Erase flash is done
                {
                    UploadState = (int)DynEnums.ValueOf($"Upload_State.None", DeviceId);
                    break;
                }
                // With Upload_Erase_Wait false for this upload command, one request is enough and
                // the upload proceeds whatever the reply said.
                if (DynDicts.IntToBool(DynDicts.ValueOf(DeviceId, "Upload_Erase_Wait", UploadCmd, 0)) == false)
                {
                    UploadState = (int)DynEnums.ValueOf($"Upload_State.None", DeviceId);
                    break;
                }
                // The timeout counts from before the first request, so the slow start of a send is
                // included.
                if (DateTime.Now.Subtract(EraseBeginTime).TotalMilliseconds > ConnectionConfig.EraseFlash_Timeout)//Time To Erase Flash Expired
                {
                    UploadState = DynEnums.ValueOf($"Upload_State.EraseFlashTimeout", DeviceId);
                    break;
                }
                CurrentProcessPercent = 0;
                Wait(20);
            }

            //Erase Flash is complete. Device is ready for packet data ------------
            int BufferLength = buffer.Length;
            // Packets are sent only when the erase phase ended with None and no Abort is pending.
            if (UploadState == DynEnums.ValueOf($"Upload_State.None", DeviceId) && Transmit_State != DynEnums.ValueOf($"Transmit_State.Abort", DeviceId))
            {

                // The byte index advances only on a confirmed echo, and Packet_Counter starts at
                // 1.
                int CurrentBytesIndex = 0;
                short Packet_Counter = 1;
                short PacketSendErrorCounter = 0;
                bool Command_Failed = false;
                // Ends once every byte of the buffer is confirmed, on Abort, or at a break.
                while (CurrentBytesIndex < BufferLength && Transmit_State != DynEnums.ValueOf($"Transmit_State.Abort", DeviceId))
                {
                    ConnectionConfig.Command CMD_UploadPacket = new ConnectionConfig.Command(ConnectedDeviceType, DynDicts.ValueOf(DeviceId, "Upload_Sequence", UploadCmd, DynEnums.ValueOf($"Upload_Sequence_Definition.Upload", DeviceId)), 0, CurrentSendMode, DeviceId, false);
                    if (CMD_UploadPacket.DataBufferLength == 0)
                    {
                        UploadState = DynEnums.ValueOf($"Upload_State.PacketSendError", DeviceId);
                        break;
                    }
                    // A zero payload length breaks out before the divisions. The closing step then
                    // reports FinilizeError for Compact and leaves None for the others.
                    if (CMD_UploadPacket.UploadDataBufferLength == 0)
                    {
                        Command_Failed = true;
                        break;
                    }

                    // Rounded-up block count. For example, 513 bytes at 64 per packet gives 8
                    // remainder 1, so 9 blocks.
                    CMD_UploadPacket.TotalBlocks = (ushort)(BufferLength / CMD_UploadPacket.UploadDataBufferLength);
                    if (BufferLength % CMD_UploadPacket.UploadDataBufferLength != 0)
                    {
                        CMD_UploadPacket.TotalBlocks += 1;
                    }
                    CMD_UploadPacket.SendCounter = Packet_Counter;

                    //-------------Copy file data minus bytes already sent
                    int BytesRemaining = CMD_UploadPacket.UploadDataBufferLength;
                    // The last slice holds only what is left. At index 512 of 513 bytes it is 1
                    // byte.
                    if ((BufferLength < CurrentBytesIndex + BytesRemaining))
                    {
                        BytesRemaining = BufferLength - CurrentBytesIndex;

                    }
                    Buffer.BlockCopy(buffer, CurrentBytesIndex, CMD_UploadPacket.StopModeSendPacket.Data, 0, BytesRemaining);// buffer -->offset is current bytes index, since that marks where to copy from. Buffer will overflow if using offset = 0


                    //-------------Process Percent is totalblocks and SendCount
                    if (CMD_UploadPacket.TotalBlocks > 1 && CMD_UploadPacket.SendCounter != 0)
                    {
                        // Percent by packet number. Packet 3 of 9 gives 300 / 9 = 33 in integer
                        // division.
                        CurrentProcessPercent = CMD_UploadPacket.SendCounter * 100 / CMD_UploadPacket.TotalBlocks;
                    }



                    // LastPacket forces one pass through the resend path and is then cleared.
                    if (LastPacket == true)//Host has determined that the last packet has been sent and the total bytes transferred are the buffersize Send Finilize Command.
                    {
                        Command_Failed = true;
                        LastPacket = false;
                    }
                    //Send Packet Data...........
                    if (Command_Failed == false && SendCommand(ref CMD_UploadPacket) == DynEnums.ValueOf($"Command_State.Success", DeviceId))
                    {
                        // A matching echo confirms the slice and moves the index and the counter
                        // forward.
                        if (CMD_UploadPacket.RecievePacket.Packet_Counter == Packet_Counter) //Check the recieved Data packet counter and verify that it is the correct upload packet
                        {
                            Command_Failed = false;
                            PacketSendErrorCounter = 0;
                            Packet_Counter++;
                            CurrentBytesIndex += BytesRemaining;
                        }
                        // Separate from the test above, so it compares against the counter after
                        // any increment. An echo ahead sets the count to 10 and allows one resend
                        // before the upload stops.
                        if (CMD_UploadPacket.RecievePacket.Packet_Counter > Packet_Counter)//Transported Packet mismatch with Recieved Data packet counter.
                        {
                            PacketSendErrorCounter = 10;
                            Command_Failed = true;
                        }
                    }
                    else
                    {
                        Command_Failed = true;
                    }
                    //---------------------
                    if (Command_Failed == true)//Error occured (usually USB packet loss) or Last packet. Resend Last Command detail so that target board can recieve last packet sent and validate Recieved Packet counter.
                    {
                        Command_Failed = false;
                        PacketSendErrorCounter++;
                        // The recovery command keeps Packet_Counter unchanged, so a confirmed
                        // resend counts as the confirmation of this slice.
                        CMD_UploadPacket = new ConnectionConfig.Command(ConnectedDeviceType, DynEnums.ValueOf($"Command_Code.E_SEND_LAST_PACKET", DeviceId), 0x03, CurrentSendMode, DeviceId, false);
                        if (CMD_UploadPacket.UploadDataBufferLength == 0)
                        {
                            Command_Failed = true;
                            break;
                        }

                        CMD_UploadPacket.SendCounter = Packet_Counter;
                        // The block count is rebuilt for the recovery command in the same way,
                        // rounding up for a partial last block.
                        CMD_UploadPacket.TotalBlocks = (ushort)(buffer.Length / CMD_UploadPacket.UploadDataBufferLength);
                        if (BufferLength % CMD_UploadPacket.UploadDataBufferLength != 0)
                        {
                            CMD_UploadPacket.TotalBlocks += 1;
                        }

                        // BytesRemaining was already clamped for the last slice of this pass, so
                        // the same bytes are copied again.
                        Buffer.BlockCopy(buffer, CurrentBytesIndex, CMD_UploadPacket.StopModeSendPacket.Data, 0, BytesRemaining);// buffer -->offset is current bytes index, since that marks where to copy from. Buffer will overflow if using offset = 0
                        //--------------

                        CMD_UploadPacket.Act = ConnectionConfig.Command_Ack(DynDicts.ValueOf(DeviceId, "Upload_Sequence", UploadCmd, DynEnums.ValueOf($"Upload_Sequence_Definition.Upload", DeviceId)), ConnectedDeviceType, DeviceId);//De-Activate resend for Last Command. Wait for verify command if needed.

                        //-------------
                        if (SendCommand(ref CMD_UploadPacket) == DynEnums.ValueOf($"Command_State.Success", DeviceId))
                        {
                            // A resend echoed with the expected counter advances the transfer and
                            // clears the failure count.
                            if (CMD_UploadPacket.RecievePacket.Packet_Counter == Packet_Counter)
                            {
                                Command_Failed = false;
                                PacketSendErrorCounter = 0;
                                Packet_Counter++;
                                CurrentBytesIndex += BytesRemaining;
                            }
                            // An echo ahead of the updated counter marks the resend as failed at
                            // count 10.
                            if (CMD_UploadPacket.RecievePacket.Packet_Counter > Packet_Counter)
                            {
                                PacketSendErrorCounter = 10;
                                Command_Failed = true;
                            }
                        }
                        else
                        {
                            Command_Failed = true;
                        }
                        // Stops with PacketSendError only when the resend failed and the count has
                        // reached 10.
                        if (Command_Failed == true && PacketSendErrorCounter >= 10)
                        {
                            UploadState = DynEnums.ValueOf($"Upload_State.PacketSendError", DeviceId);
                            break;
                        }


                    }
                    // A failure left over from the resend adds one more, so each failed pass costs
                    // 2 in total.
                    if (Command_Failed == true)
                    {
                        PacketSendErrorCounter++;
                    }
                }
                //Data is sent so host send sfinilize command------------------------

                if (UploadState == DynEnums.ValueOf($"Upload_State.None", DeviceId) && Transmit_State != DynEnums.ValueOf($"Transmit_State.Abort", DeviceId))
                {
                    // Compact needs all bytes confirmed and a successful Finilize command,
                    // otherwise FinilizeError.
                    if (ConnectedDeviceType == DynEnums.ValueOf($"Connected_Device_Type.Compact", DeviceId))
                    {
                        if (CurrentBytesIndex == BufferLength && SendCommand(DynDicts.ValueOf(DeviceId, "Upload_Sequence", UploadCmd, DynEnums.ValueOf($"Upload_Sequence_Definition.Finilize", DeviceId)), 1, 0).State == DynEnums.ValueOf($"Command_State.Success", DeviceId))
                        {
                            UploadState = (int)DynEnums.ValueOf($"Upload_State.Success", DeviceId);
                        }
                        else
                        {
                            UploadState = DynEnums.ValueOf($"Upload_State.FinilizeError", DeviceId);
                        }
                    }
                    else if (ConnectedDeviceType == DynEnums.ValueOf($"Connected_Device_Type.Modular", DeviceId) || ConnectedDeviceType == DynEnums.ValueOf($"Connected_Device_Type.SCP", DeviceId)
                        || ConnectedDeviceType == DynEnums.ValueOf($"Connected_Device_Type.Modular200", DeviceId))
                    {
                        // Here BufferLength is buffer.Length, so this is the same all-bytes test
                        // used for Compact.
                        if (CurrentBytesIndex == buffer.Length)
                        {
                            UploadState = DynEnums.ValueOf($"Upload_State.Success", DeviceId);
                        }
                    }
                }
            }

            // SYSTEM_IDLE and Idle are sent and set on every path past the early returns. Idle
            // also replaces a pending Abort.
            SendCommand(DynEnums.ValueOf($"Command_Code.SYSTEM_IDLE", DeviceId), 0, CurrentSendMode);
            Transmit_State = DynEnums.ValueOf($"Transmit_State.Idle", DeviceId);
            // The caller sees the outcome in UploadState only from this point.
            this.UploadState = UploadState;
        }

        /// <summary>
        /// Firmware upload: every command code comes from the Upload_Sequence entry for
        /// UploadCommand.FW rather than from a parameter, and HeaderData is carried in byte 1 of
        /// the Initialize command. Packet and closing logic match UploadBlockCommandHandler.
        /// </summary>
        private void UploadFWCommandHandler(byte[] buffer, byte HeaderData)
        {
            DateTime BeginTime = DateTime.Now;
            // A null buffer returns None without sending anything or touching Transmit_State.
            if (buffer == null)
            {
                this.UploadState = DynEnums.ValueOf($"Upload_State.None", DeviceId);
                return;
            }

            int UploadState = DynEnums.ValueOf($"Upload_State.None", DeviceId);
            // The device must be in the Stop state, otherwise the call returns None with no
            // traffic.
            if (Device_State != DynEnums.ValueOf($"Device_State.Stop", DeviceId))//Device must be in Bootstrap Mode for Upload
            {
                this.UploadState = DynEnums.ValueOf($"Upload_State.None", DeviceId);
                return;
            }
            //Initialize Upload---------------------
            DateTime EraseBeginTime = DateTime.Now;//Create a time stamp before sending initialize command so that erase flash timeout begins before device times out

            // Stays EraseFlashError if Abort ends or prevents the erase loop.
            UploadState = DynEnums.ValueOf($"Upload_State.EraseFlashError", DeviceId);

            bool Erase_Flash = false;

            // The erase handshake polls until done, until Upload_Erase_Wait for FW is false, until
            // the timeout, or until Abort.
            while (Transmit_State != DynEnums.ValueOf($"Transmit_State.Abort", DeviceId))
            {
                ConnectionConfig.Command InitializeCommand = new ConnectionConfig.Command(ConnectedDeviceType, DynDicts.ValueOf(DeviceId, "Upload_Sequence", DynEnums.ValueOf($"UploadCommand.FW", DeviceId), DynEnums.ValueOf($"Upload_Sequence_Definition.Initialize", DeviceId)), 0, CurrentSendMode, DeviceId, false);
                // The header byte is written on every pass, including the polling requests, so
                // each Initialize command carries it next to the start or poll byte.
                InitializeCommand.StopModeSendPacket.Data[1] = HeaderData;
                if (Erase_Flash == false)
                {

                    InitializeCommand.StopModeSendPacket.Data[0] = 1;//Byte 0 - 1 = Start Erase Flash :: 2 = Check Erase Flash
                    Erase_Flash = true;
                }
                else
                {
                    InitializeCommand.StopModeSendPacket.Data[0] = 2;
                }
                // Completion needs a Success state and reply byte 0 equal to 2.
                if (SendCommand(ref InitializeCommand) == DynEnums.ValueOf($"Command_State.Success", DeviceId) && InitializeCommand.RecievePacket.Data[0] == 2)//Erase flash is done
                {
                    UploadState = (int)DynEnums.ValueOf($"Upload_State.None", DeviceId);
                    break;
                }
                // The wait setting is looked up under the FW upload command, so it cannot differ
                // between calls.
                if (DynDicts.IntToBool(DynDicts.ValueOf(DeviceId, "Upload_Erase_Wait", DynEnums.ValueOf($"UploadCommand.FW", DeviceId), 0)) == false)
                {
                    UploadState = (int)DynEnums.ValueOf($"Upload_State.None", DeviceId);
                    break;
                }
                // The timeout runs from the stamp taken before the first request.
                if (DateTime.Now.Subtract(EraseBeginTime).TotalMilliseconds > ConnectionConfig.EraseFlash_Timeout)//Time To Erase Flash Expired
                {
                    UploadState = DynEnums.ValueOf($"Upload_State.EraseFlashTimeout", DeviceId);
                    break;
                }
                // Unlike the other two handlers, this loop does not touch CurrentProcessPercent
                // between polls.
                Wait(20);
            }

            //Erase Flash is complete. Device is ready for packet data ------------
            int BufferLength = buffer.Length;
            // Without a clean erase result, or with Abort pending, no packets are sent.
            if (UploadState == DynEnums.ValueOf($"Upload_State.None", DeviceId) && Transmit_State != DynEnums.ValueOf($"Transmit_State.Abort", DeviceId))
            {

                int CurrentBytesIndex = 0;
                short Packet_Counter = 1;
                short PacketSendErrorCounter = 0;
                bool Command_Failed = false;
                // Loops until the whole buffer is confirmed, on Abort, or at a break.
                while (CurrentBytesIndex < BufferLength && Transmit_State != DynEnums.ValueOf($"Transmit_State.Abort", DeviceId))
                {
                    // A fresh FW Upload-step command is built for each packet.
                    ConnectionConfig.Command CMD_UploadPacket = new ConnectionConfig.Command(ConnectedDeviceType, DynDicts.ValueOf(DeviceId, "Upload_Sequence", DynEnums.ValueOf($"UploadCommand.FW", DeviceId), DynEnums.ValueOf($"Upload_Sequence_Definition.Upload", DeviceId)), 0, CurrentSendMode, DeviceId, false);
                    if (CMD_UploadPacket.DataBufferLength == 0)
                    {
                        UploadState = DynEnums.ValueOf($"Upload_State.PacketSendError", DeviceId);
                        break;
                    }
                    // A zero payload length breaks out before the block count division.
                    if (CMD_UploadPacket.UploadDataBufferLength == 0)
                    {
                        Command_Failed = true;
                        break;
                    }

                    // Rounded-up block count for progress. For example, 300 bytes at 128 per
                    // packet gives 2 remainder 44, so 3 blocks.
                    CMD_UploadPacket.TotalBlocks = (ushort)(BufferLength / CMD_UploadPacket.UploadDataBufferLength);
                    if (BufferLength % CMD_UploadPacket.UploadDataBufferLength != 0)
                    {
                        CMD_UploadPacket.TotalBlocks += 1;
                    }
                    CMD_UploadPacket.SendCounter = Packet_Counter;

                    //-------------Copy file data minus bytes already sent
                    int BytesRemaining = CMD_UploadPacket.UploadDataBufferLength;
                    // The final slice is cut to the bytes left. At index 256 of 300 bytes it is
                    // 44.
                    if ((BufferLength < CurrentBytesIndex + BytesRemaining))
                    {
                        BytesRemaining = BufferLength - CurrentBytesIndex;

                    }
                    Buffer.BlockCopy(buffer, CurrentBytesIndex, CMD_UploadPacket.StopModeSendPacket.Data, 0, BytesRemaining);// buffer -->offset is current bytes index, since that marks where to copy from. Buffer will overflow if using offset = 0


                    //-------------Process Percent is totalblocks and SendCount
                    if (CMD_UploadPacket.TotalBlocks > 1 && CMD_UploadPacket.SendCounter != 0)
                    {
                        // Packet 2 of 3 shows 200 / 3 = 66 in integer division.
                        CurrentProcessPercent = CMD_UploadPacket.SendCounter * 100 / CMD_UploadPacket.TotalBlocks;
                    }



                    // A set LastPacket sends this pass to the resend path once and is cleared.
                    if (LastPacket == true)//Host has determined that the last packet has been sent and the total bytes transferred are the buffersize Send Finilize Command.
                    {
                        Command_Failed = true;
                        LastPacket = false;
                    }
                    //Send Packet Data...........
                    if (Command_Failed == false && SendCommand(ref CMD_UploadPacket) == DynEnums.ValueOf($"Command_State.Success", DeviceId))
                    {
                        // The expected echo moves the byte index and the counter forward and
                        // clears the failure count.
                        if (CMD_UploadPacket.RecievePacket.Packet_Counter == Packet_Counter) //Check the recieved Data packet counter and verify that it is the correct upload packet
                        {
                            Command_Failed = false;
                            PacketSendErrorCounter = 0;
                            Packet_Counter++;
                            CurrentBytesIndex += BytesRemaining;
                        }

                        // An echo ahead of the possibly incremented counter allows one resend
                        // before the count of 10 stops the upload.
                        if (CMD_UploadPacket.RecievePacket.Packet_Counter > Packet_Counter)//Transported Packet mismatch with Recieved Data packet counter.
                        {
                            PacketSendErrorCounter = 10;
                            Command_Failed = true;
                        }
                    }
                    else
                    {
                        Command_Failed = true;
                    }
                    //---------------------
                    if (Command_Failed == true)//Error occured (usually USB packet loss) or Last packet. Resend Last Command detail so that target board can recieve last packet sent and validate Recieved Packet counter.
                    {
                        Command_Failed = false;
                        PacketSendErrorCounter++;
                        // Recovery resends the current slice with E_SEND_LAST_PACKET and the same
                        // Packet_Counter.
                        CMD_UploadPacket = new ConnectionConfig.Command(ConnectedDeviceType, DynEnums.ValueOf($"Command_Code.E_SEND_LAST_PACKET", DeviceId), 0x03, CurrentSendMode, DeviceId, false);
                        if (CMD_UploadPacket.UploadDataBufferLength == 0)
                        {
                            Command_Failed = true;
                            break;
                        }

                        CMD_UploadPacket.SendCounter = Packet_Counter;
                        // Same rounded-up block count for the recovery command.
                        CMD_UploadPacket.TotalBlocks = (ushort)(buffer.Length / CMD_UploadPacket.UploadDataBufferLength);
                        if (BufferLength % CMD_UploadPacket.UploadDataBufferLength != 0)
                        {
                            CMD_UploadPacket.TotalBlocks += 1;
                        }

                        // Same bytes as this pass's slice, already clamped at the end of the
                        // buffer.
                        Buffer.BlockCopy(buffer, CurrentBytesIndex, CMD_UploadPacket.StopModeSendPacket.Data, 0, BytesRemaining);// buffer -->offset is current bytes index, since that marks where to copy from. Buffer will overflow if using offset = 0
                        //--------------

                        CMD_UploadPacket.Act = ConnectionConfig.Command_Ack(DynDicts.ValueOf(DeviceId, "Upload_Sequence", DynEnums.ValueOf($"UploadCommand.FW", DeviceId), DynEnums.ValueOf($"Upload_Sequence_Definition.Upload", DeviceId)), ConnectedDeviceType, DeviceId);//De-Activate resend for Last Command. Wait for verify command if needed.

                        //-------------
                        if (SendCommand(ref CMD_UploadPacket) == DynEnums.ValueOf($"Command_State.Success", DeviceId))
                        {
                            // A confirmed resend advances exactly as a normal confirmation does.
                            if (CMD_UploadPacket.RecievePacket.Packet_Counter == Packet_Counter)
                            {
                                Command_Failed = false;
                                PacketSendErrorCounter = 0;
                                Packet_Counter++;
                                CurrentBytesIndex += BytesRemaining;
                            }
                            // An echo beyond the expected counter fails the resend at count 10.
                            if (CMD_UploadPacket.RecievePacket.Packet_Counter > Packet_Counter)
                            {
                                PacketSendErrorCounter = 10;
                                Command_Failed = true;
                            }
                        }
                        else
                        {
                            Command_Failed = true;
                        }
                        // A failed resend at a count of 10 or more ends the upload with
                        // PacketSendError.
                        if (Command_Failed == true && PacketSendErrorCounter >= 10)
                        {
                            UploadState = DynEnums.ValueOf($"Upload_State.PacketSendError", DeviceId);
                            break;
                        }


                    }
                    // A failed resend costs one more here, so five fully failed passes reach 10
                    // and the sixth breaks.
                    if (Command_Failed == true)
                    {
                        PacketSendErrorCounter++;
                    }
                }
                //Data is sent so host send sfinilize command------------------------

                if (UploadState == DynEnums.ValueOf($"Upload_State.None", DeviceId) && Transmit_State != DynEnums.ValueOf($"Transmit_State.Abort", DeviceId))
                {
                    // Only Compact devices send the FW Finilize command, and only once every byte
                    // has been confirmed.
                    if (ConnectedDeviceType == DynEnums.ValueOf($"Connected_Device_Type.Compact", DeviceId))
                    {
                        if (CurrentBytesIndex == BufferLength && SendCommand(DynDicts.ValueOf(DeviceId, "Upload_Sequence", DynEnums.ValueOf($"UploadCommand.FW", DeviceId), DynEnums.ValueOf($"Upload_Sequence_Definition.Finilize", DeviceId)), 1, 0).State == DynEnums.ValueOf($"Command_State.Success", DeviceId))
                        {
                            UploadState = (int)DynEnums.ValueOf($"Upload_State.Success", DeviceId);
                        }
                        else
                        {
                            UploadState = DynEnums.ValueOf($"Upload_State.FinilizeError", DeviceId);
                        }
                    }
                    else if (ConnectedDeviceType == DynEnums.ValueOf($"Connected_Device_Type.Modular", DeviceId) || ConnectedDeviceType == DynEnums.ValueOf($"Connected_Device_Type.Modular200", DeviceId)
                        || ConnectedDeviceType == DynEnums.ValueOf($"Connected_Device_Type.SCP", DeviceId))
                    {
                        // The other device types succeed on a full buffer confirmation alone.
                        // Otherwise the state stays None.
                        if (CurrentBytesIndex == buffer.Length)
                        {
                            UploadState = DynEnums.ValueOf($"Upload_State.Success", DeviceId);
                        }
                    }
                }
            }

            // Returns the device to idle and clears Transmit_State, including any Abort, before
            // the result is published.
            SendCommand(DynEnums.ValueOf($"Command_Code.SYSTEM_IDLE", DeviceId), 0, CurrentSendMode);
            Transmit_State = DynEnums.ValueOf($"Transmit_State.Idle", DeviceId);
            this.UploadState = UploadState;
        }
    }
}
