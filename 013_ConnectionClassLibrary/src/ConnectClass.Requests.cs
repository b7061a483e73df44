/*
 * Handles receiving and requesting data from a connected device over TCP, a serial port, an RPC
 * channel or an emulator. Three receive loops or handlers read fixed-size packets into
 * Receive_Packet. The packet size depends on the connected device type: 32 or 140 bytes, or
 * whatever is buffered when the type is Unknown. The request methods build a
 * ConnectionConfig.Command and send it with SendCommand, then accept or reject the reply. The
 * Scope_* helpers call GetScopeData and marshal the returned bytes into a typed struct. Every
 * enum-like value is resolved through DynEnums.ValueOf for this DeviceId, so comparisons depend on
 * that lookup being consistent per device.
 */
using System;
using System.Collections.Concurrent;
using System.Drawing.Imaging;
using System.IO.Ports;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using AlneZo;
using Timer = System.Timers.Timer;

namespace ConnectionClassLibrary
{
    public partial class ConnectClass : Connection, IConnectClass, IDisposable
    {
        /// <summary>
        /// Polling loop for the RPC receive thread, run until that thread is asked to abort.
        /// </summary>
        void RPC_DataReceived()
        {
            do
            {
                // With no native module loaded and the C# RPC path off, there is nothing to poll
                // yet, so it sleeps 100 ms and checks again.
                if (hDllModule == IntPtr.Zero && Is_CSharp_RPC == false)
                    Wait(100);
                else
                {
                    RPC_DataReceivedProc();
                    // Only the native path sleeps between polls. On the C# path
                    // RPC_DataReceivedProc is called back to back, so its own blocking sets the
                    // loop rate.
                    if (Is_CSharp_RPC == false)
                        Wait(100);
                }
            }
            while (RecieveThread.ThreadState != System.Threading.ThreadState.AbortRequested);
        }

        /// <summary>
        /// Receive loop for the TCP thread. It exits only when RecieveThread reports
        /// AbortRequested, so a thread stopped in any other way leaves the loop spinning.
        /// </summary>
        void TCP_DataReceived()
        {
            do
            {
                // Backs off 100 ms while unconnected and 8 ms while fewer than RecievePacketLength
                // bytes are buffered, so a read is only tried once a full packet can be present.
                if (TCPSocket == null || !TCPSocket.Connected)
                    Wait(100);
                else if (TCPSocket.Available < RecievePacketLength)
                    Wait(8);
                else
                {
                    // The packet size comes from the device type. Unknown drains everything
                    // buffered, Compact and EncoderBox use 32, and Modular, SCP and Modular200 use
                    // 140. Any other type leaves 0, so nothing is read and the loop only waits 1
                    // ms.
                    int Length = 0;
                    if (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Unknown", DeviceId))
                        Length = TCPSocket.Available;
                    else if (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId) || ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.EncoderBox", DeviceId))
                        Length = 32;
                    else if (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId) || ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId) || ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId))
                        Length = 140;

                    if (Length > 0)
                    {
                        byte[] BytesIn = new byte[Length];

                        try
                        {
                            // Reads through the NS stream, not the socket directly. A read or
                            // packet-handling exception is kept in ErrorMessage and the loop
                            // continues.
                            NS.Read(BytesIn, 0, Length);
                            Receive_Packet(BytesIn);
                        }
                        catch (Exception ex)
                        {
                            ErrorMessage = "TCP_DataReceived : " + ex.Message;
                        }
                    }
                    Wait(1);
                }
            }
            while (RecieveThread.ThreadState != System.Threading.ThreadState.AbortRequested);
        }

        /// <summary>
        /// Serial DataReceived handler. It reads at most one packet per event and leaves any bytes
        /// beyond that in the port buffer for the next event.
        /// </summary>
        private void SP_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            int Length = 0;

            // A zero expected length means no packet size is known yet. It waits 100 ms and bails
            // out if the port has meanwhile closed.
            if (RecievePacketLength == 0)
            {
                Wait(100);
                if (!IsPortConnected)
                {
                    return;
                }
            }

            try
            {
                if (SP == null)
                {
                    return;
                }

                // Returns without reading until a whole packet of RecievePacketLength bytes is
                // buffered. The event fires again when more bytes arrive.
                if (SP.BytesToRead < RecievePacketLength)
                {
                    return;
                }

                // With dcs_Check set, one 32-byte packet is read and dispatched here. The length
                // selection below still runs, but the final read is skipped because of the
                // !dcs_Check guard.
                if (dcs_Check)
                {
                    Length = 32;
                    if (Length > 0)
                    {
                        byte[] BytesIn = new byte[Length];
                        SP.Read(BytesIn, 0, Length);

                        Receive_Packet(BytesIn);
                    }

                }
            }
            catch (Exception ex)
            {
                // Any failure in the early checks or the dcs read ends the handler after recording
                // the message.
                ErrorMessage = "SP_DataReceived : " + ex.Message;
                return;
            }


            // For an Unknown device it waits 100 ms and pumps the UI message loop so more bytes
            // can arrive, then takes the whole buffered count. Errors here leave Length at 0.
            if (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Unknown", DeviceId))
            {
                Wait(100);
                try
                {
                    Application.DoEvents();
                    Length = SP.BytesToRead;
                }
                catch (Exception)
                {
                }
            }
            else if (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
            {
                Length = 32;
            }
            // 2019-01-30   DCS-Connection
            else if (dcs_Check)
            {
                Length = 32;
            }
            else if (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId) || ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId) || ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId))
            {
                Length = 140;   // Modular 
            }

            // Normalises the length. 140 or more is capped at 140, exactly 32 stays, and anything
            // else becomes 0 and nothing is read. For example, an Unknown device with 200 bytes
            // buffered reads 140, but with 75 bytes it reads nothing.
            try
            {
                if (Length >= 140)
                {
                    Length = 140;
                }
                else if (Length == 32)
                {
                    Length = 32;
                }
                else
                {
                    Length = 0;
                    try
                    {
                        Application.DoEvents();
                    }
                    catch (Exception)
                    {
                    }
                }
                // This read is the only one for non-dcs connections. The dcs case was already
                // consumed above.
                if ((Length > 0) & !dcs_Check)
                {
                    byte[] BytesIn = new byte[Length];
                    SP.Read(BytesIn, 0, Length);

                    Receive_Packet(BytesIn);
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = "SP_DataReceived : " + ex.Message;
            }
        }


        // full connection
        public bool IsPortConnected
        {
            // True only for a live link on the active medium. A TCP or serial medium whose socket
            // or port object is null falls through to false.
            get
            {

                // The emulator check comes before the medium check. An emulator link counts as
                // connected while the receive thread exists and has not reached Aborted.
                if (isEmulatorConnected())
                {
                    return !(RecieveThread == null) && !(RecieveThread.ThreadState == System.Threading.ThreadState.Aborted);
                }

                if (Connection_Media == DynEnums.ValueOf("Connect_Media.TCP", DeviceId) && !(TCPSocket == null))
                {
                    return TCPSocket.Connected;
                }
                else if (Connection_Media == DynEnums.ValueOf("Connect_Media.Serial", DeviceId) && !(SP == null))
                {
                    return SP.IsOpen;
                }
                else if (Connection_Media == DynEnums.ValueOf("Connect_Media.RPC", DeviceId))
                {
                    // For RPC, the connection is taken to exist when the C# RPC object is present
                    // or the native module handle is non-zero. No call is made to check the link.
                    if (Is_CSharp_RPC)
                        return !(RPC_CSharp == null);
                    else
                        return hDllModule != IntPtr.Zero;
                }

                return false;
            }
        }

        /// <summary>
        /// Reports whether a command with this code is already in Commands. Null entries are
        /// skipped, and an empty list returns false without scanning.
        /// </summary>
        public bool IsCommandQeued(int Command)
        {
            if (Commands.Count == 0)
            {
                return false;
            }
            return Commands.Exists((ConnectionConfig.Command item) => {
                return !(item == null) && item.Cmd == Command;
            });
        }
        /// <summary>
        /// The alarm muting (GAM) block, read like any other diagnostic block.
        /// </summary>
        public byte[] GetGAMDiagData()
        {
            // The length requested is the unmanaged size of GAMDiagnosis_Typ, so the returned
            // buffer matches that struct's layout byte for byte.
            return GetDiagData(DynEnums.ValueOf("Command_Code.FL_EX_GAM", DeviceId), Marshal.SizeOf(typeof(ConnectionConfig.GAMDiagnosis_Typ)));
        }

        /// <summary>
        /// Reads Length bytes of diagnostic data by sending the same CmdCode repeatedly, one packet
        /// per request. Returns null when not connected, when the command is already queued, when
        /// an idle request is pending, or when any packet fails or is rejected. Partial data is
        /// never returned.
        /// </summary>
        public byte[] GetDiagData(int CmdCode, int Length)
        {
            if (!(AlneZo.DynEnums.ValueOf("Connect_State.Connected", DeviceId) == Connection_State))
            {
                return null;
            }

            // Refuses to start a second transfer of a code that is still queued. This keeps two
            // packet sequences from interleaving.
            if (IsCommandQeued(CmdCode))
            {
                return null;
            }
            var DiagData = new byte[Length];
            int Index = 0;
            int Count = (UInt16)DiagData.Length;
            short PacketCounter = 1;
            if (!IdleRequestState)
            {
                // Marks the link as busy with a diagnosis transfer until the final reset to Idle.
                Transmit_State = DynEnums.ValueOf("Transmit_State.Diagnosis", DeviceId);

                var ReplyAccepted = true;
                // The emulator answers in one read with the command's decimal text as the request.
                // It returns straight away, without the SYSTEM_IDLE command the device path sends.
                if (isEmulatorConnected())
                {
                    byte[] byteCommand;
                    // For this code the emulator read always asks for 820 bytes, whatever Length
                    // the caller passed. The command text "54" is 0x36 written in decimal.
                    if (CmdCode == 0x36)//DIAG_CYCLE_CONF
                    {
                        byteCommand = Encoding.ASCII.GetBytes("54");
                        Length = 220;
                        Length = 820;

                        DiagData = EmulatorClient._ReadData(Length, byteCommand);
                    }
                    else
                    {
                        byteCommand = Encoding.ASCII.GetBytes(CmdCode.ToString());
                        DiagData = EmulatorClient._ReadData(Length, byteCommand);
                    }
                    Transmit_State = DynEnums.ValueOf("Transmit_State.Idle", DeviceId);
                    return DiagData;
                }
                // Each pass copies up to MAX_DOWNLOADDATA bytes at offset Index. With a limit of
                // 128, a 300-byte request takes three packets, copying 128, 128 and 44 bytes.
                while (Index < Length)
                {
                    ConnectionConfig.Command Command = new ConnectionConfig.Command(ConnectedDeviceType, CmdCode, 0, CurrentSendMode, DeviceId, false);
                    Count = DiagData.Length - Index;
                    if (Count > MAX_DOWNLOADDATA)
                    {
                        Count = MAX_DOWNLOADDATA;
                    }

                    if (SendCommand(ref Command) == DynEnums.ValueOf("Command_State.Success", DeviceId))
                    {
                        // Outside dcs mode, the reply's Packet_Counter must equal the local count
                        // 1, 2, 3… in order. A repeated or skipped packet aborts the transfer.
                        // ReplyAccepted is never reset to true, but any rejection ends the loop at
                        // once.
                        if (dcs_Check)
                            ReplyAccepted = true;
                        else if (PacketCounter != Command.RecievePacket.Packet_Counter)
                        {
                            ReplyAccepted = false;
                        }

                        // On serial links, the transfer is also dropped if an idle request arrived
                        // mid-transfer, or if the first reply does not start with 0xC3.
                        if (Connection_Media == DynEnums.ValueOf("Connect_Media.Serial", DeviceId))
                        {
                            if (IdleRequestState || (PacketCounter == 1 && Command.RecievePacket.StartSign != 0xC3))
                            {
                                ReplyAccepted = false;
                            }
                        }

                        if (ReplyAccepted)
                        {
                            Buffer.BlockCopy(Command.RecievePacket.Data, 0, DiagData, Index, Count);
                            Index += Count;
                            PacketCounter++;
                        }
                        else
                        {
                            // Any rejected or failed packet discards everything collected so far
                            // and returns null.
                            DiagData = null;
                            Command = null;
                            break;
                        }
                    }
                    else
                    {
                        DiagData = null;
                        Command = null;
                        break;
                    }

                    Command = null;
                }
            }
            else
            {
                //Handle Idle mode protocoll 
                DiagData = null;
            }

            // Sends SYSTEM_IDLE and resets Transmit_State after success, after failure and in the
            // idle-request case alike. Its result is not checked.
            SendCommand(DynEnums.ValueOf("Command_Code.SYSTEM_IDLE", DeviceId), 0, CurrentSendMode);
            Transmit_State = DynEnums.ValueOf("Transmit_State.Idle", DeviceId);

            return DiagData;
        }
        /// <summary>
        /// Reads one scope packet for CmdCode and returns MAX_DOWNLOADDATA bytes of its data, or
        /// null. Unlike GetDiagData it sends no SYSTEM_IDLE and leaves Transmit_State at Scope.
        /// </summary>
        public byte[] GetScopeData(int CmdCode)
        {

            if (!(AlneZo.DynEnums.ValueOf("Connect_State.Connected", DeviceId) == Connection_State))
            {
                return null;
            }

            if (IsCommandQeued(CmdCode))
            {
                return null;
            }
            byte[] ScopeData = null;

            ConnectionConfig.Command Command = new ConnectionConfig.Command(ConnectedDeviceType, CmdCode, 0, CurrentSendMode, DeviceId, false);
            // 2019-05-14 hat bei Scope funktionert
            Command.Act = ConnectionConfig.Command_Ack(CmdCode, ConnectedDeviceType, DeviceId);
            // A pending idle request skips sending entirely, and the method returns null.
            if (!IdleRequestState)
            {
                Transmit_State = DynEnums.ValueOf("Transmit_State.Scope", DeviceId);

                // Only codes 74, 76 and 96 are read from the emulator, at a fixed 220 bytes. Other
                // codes still go through SendCommand while an emulator is connected.
                if (isEmulatorConnected() && (CmdCode == 74 || CmdCode == 76 || CmdCode == 96))
                {
                    // It's done like this to Emulator does not get error
                    byte[] byteCommand = Encoding.ASCII.GetBytes(CmdCode.ToString() ?? "");
                    ScopeData = EmulatorClient._ReadData(220, byteCommand);
                }
                else if (SendCommand(ref Command) == DynEnums.ValueOf("Command_State.Success", DeviceId))
                {
                    var ReplyAccepted = true;

                    // On serial links, a reply must start with 0xC3 to be used.
                    if (Connection_Media == DynEnums.ValueOf("Connect_Media.Serial", DeviceId) && Command.RecievePacket.StartSign != 0xC3)
                    {
                        ReplyAccepted = false;
                    }

                    if (ReplyAccepted)
                    {
                        if (Command.RecievePacket != null)
                        {
                            // Always copies exactly MAX_DOWNLOADDATA bytes from the reply data, so
                            // the reply's Data array must be at least that long.
                            ScopeData = new byte[(int)MAX_DOWNLOADDATA];
                            Buffer.BlockCopy(Command.RecievePacket.Data, 0, ScopeData, 0, (int)MAX_DOWNLOADDATA);
                        }
                    }
                }
            }
            Command = null;

            return ScopeData;
        }
        /// <summary>
        /// Same single-packet read as GetScopeData, but the command and its expected ack are built
        /// for the SCP device type whatever device is connected. There is no emulator branch and no
        /// null check on the received packet.
        /// </summary>
        public byte[] GetScopeDataSCP(int CmdCode)
        {

            if (!(AlneZo.DynEnums.ValueOf("Connect_State.Connected", DeviceId) == Connection_State))
            {
                return null;
            }

            if (IsCommandQeued(CmdCode))
            {
                return null;
            }
            byte[] ScopeData = null;

            ConnectionConfig.Command Command = new ConnectionConfig.Command(DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId), CmdCode, 0, CurrentSendMode, DeviceId, false);
            Command.Act = ConnectionConfig.Command_Ack(CmdCode, DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId), DeviceId);

            if (!IdleRequestState)
            {
                Transmit_State = DynEnums.ValueOf("Transmit_State.Scope", DeviceId);

                if (SendCommand(ref Command) == DynEnums.ValueOf("Command_State.Success", DeviceId))
                {
                    var ReplyAccepted = true;

                    if (Connection_Media == DynEnums.ValueOf("Connect_Media.Serial", DeviceId) && Command.RecievePacket.StartSign != 0xC3)
                    {
                        ReplyAccepted = false;
                    }

                    if (ReplyAccepted)
                    {
                        ScopeData = new byte[(int)MAX_DOWNLOADDATA];
                        Buffer.BlockCopy(Command.RecievePacket.Data, 0, ScopeData, 0, (int)MAX_DOWNLOADDATA);
                    }
                }
            }
            Command = null;

            return ScopeData;
        }

        /// <summary>
        /// Selects an access index by command code: code = DS_SET_ZUGRIFFSINDEX_01 + AccessID - 1.
        /// An ID whose code would land beyond DS_SET_ZUGRIFFSINDEX_64 returns false without
        /// sending.
        /// </summary>
        public bool SetAccessID(byte AccessID)
        {
            if (DynEnums.ValueOf("Command_Code.DS_SET_ZUGRIFFSINDEX_01", DeviceId) + AccessID - 1 > DynEnums.ValueOf("Command_Code.DS_SET_ZUGRIFFSINDEX_64", DeviceId))
            {
                return false;
            }

            int CmdCode = DynEnums.ValueOf("Command_Code.DS_SET_ZUGRIFFSINDEX_01", DeviceId) + AccessID - 1;
            ConnectionConfig.Command Command = new ConnectionConfig.Command(ConnectedDeviceType, CmdCode, 0, CurrentSendMode, DeviceId, false);
            Command.Act = DynEnums.ValueOf("Command_Code.DS_SET_ZUGRIFFSINDEX_ACK", DeviceId);

            bool returnValue = false;
            // Only after a successful ack does it send SYSTEM_IDLE, whose result is ignored. A
            // failed send returns false with no idle command.
            if (SendCommand(ref Command) == DynEnums.ValueOf("Command_State.Success", DeviceId))
            {
                SendCommand(DynEnums.ValueOf("Command_Code.SYSTEM_IDLE", DeviceId), 0, this.CurrentSendMode);
                returnValue = true;
            }
            Command = null;
            return returnValue;
        }
        /// <summary>
        /// Uses one fixed command and carries the index as a 0-based byte in the stop-mode packet,
        /// so AccessID 1 is sent as 0. Zero is rejected because it has no 0-based form.
        /// </summary>
        public bool SetEBAccessID(byte AccessID)
        {
            if (AccessID == 0)
            {
                return false;
            }
            AccessID--;
            int CmdCode = DynEnums.ValueOf("Command_Code.DS_SET_ZUGRIFFSINDEX", DeviceId);
            ConnectionConfig.Command Command = new ConnectionConfig.Command(ConnectedDeviceType, CmdCode, 0, CurrentSendMode, DeviceId, false);
            Command.StopModeSendPacket.Data[0] = AccessID;
            Command.Act = DynEnums.ValueOf("Command_Code.DS_SET_ZUGRIFFSINDEX_ACK", DeviceId);

            bool returnValue = false;
            if (SendCommand(ref Command) == DynEnums.ValueOf("Command_State.Success", DeviceId))
            {
                returnValue = true;
            }
            Command = null;
            return returnValue;
        }
        /// <summary>
        /// Sends the acknowledge-button command once. True means only that SendCommand reported
        /// Success.
        /// </summary>
        public bool RequestSafeMode()
        {
            int CmdCode = DynEnums.ValueOf("Command_Code.DS_SET_ACKN_BUTTON", DeviceId);
            ConnectionConfig.Command Command = new ConnectionConfig.Command(ConnectedDeviceType, CmdCode, 0, CurrentSendMode, DeviceId, false);


            bool returnValue = false;
            if (SendCommand(ref Command) == DynEnums.ValueOf("Command_State.Success", DeviceId))
            {
                returnValue = true;
            }
            Command = null;
            return returnValue;
        }

        /// <summary>
        /// Sends the safe-communication reset once. True means only that SendCommand reported
        /// Success.
        /// </summary>
        public bool ExitSafeMode()
        {
            int CmdCode = DynEnums.ValueOf("Command_Code.DS_RESET_SAFECOMM", DeviceId);
            ConnectionConfig.Command Command = new ConnectionConfig.Command(ConnectedDeviceType, CmdCode, 0, CurrentSendMode, DeviceId, false);


            bool returnValue = false;
            if (SendCommand(ref Command) == DynEnums.ValueOf("Command_State.Success", DeviceId))
            {
                returnValue = true;
            }
            Command = null;
            return returnValue;
        }
        /// <summary>
        /// Two-step selection: an access-index command, then a device diagnosis command. DeviceID
        /// here is the parameter, separate from the DeviceId field used in every lookup.
        /// </summary>
        public bool SetAccessIDGuard(byte AccessID, byte DeviceID)
        {
            int CmdCode = 0;
            int Index = 0;

            // IDs above 61 swap roles. AccessID 70 with DeviceID 1 gives access code 63 and index
            // 8. AccessID 5 with DeviceID 3 gives access code 5 and index 3.
            if (AccessID > 61)
            {
                CmdCode = 62 + DeviceID;
                Index = AccessID - 62;
            }
            else
            {
                CmdCode = AccessID;
                Index = DeviceID;
            }

            bool returnValue = false;
            if (DynEnums.ValueOf("Command_Code.DS_SET_ZUGRIFFSINDEX_01", DeviceId) + CmdCode - 1 > DynEnums.ValueOf("Command_Code.DS_SET_ZUGRIFFSINDEX_64", DeviceId))
            {
                return false;
            }

            int g_index = DynEnums.ValueOf("Command_Code.DS_SET_ZUGRIFFSINDEX_01", DeviceId) + CmdCode - 1;
            ConnectionConfig.Command g_Command = new ConnectionConfig.Command(ConnectedDeviceType, g_index, 0, CurrentSendMode, DeviceId, false);
            g_Command.Act = DynEnums.ValueOf("Command_Code.DS_SET_ZUGRIFFSINDEX_ACK", DeviceId);

            if (SendCommand(ref g_Command) == DynEnums.ValueOf("Command_State.Success", DeviceId))
            {
                // The diagnosis code steps by two per index from FL_DIAGDEVICE0 and must not pass
                // FL_DIAGDEVICE8. This bound is checked only after the first command has already
                // been sent.
                if (DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE0", DeviceId) + Index * 2 > DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE8", DeviceId))
                {
                    return false;
                }

                int i_index = DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE0", DeviceId) + Index * 2;
                ConnectionConfig.Command i_Command = new ConnectionConfig.Command(ConnectedDeviceType, i_index, 0, CurrentSendMode, DeviceId, false);
                // The diagnosis command uses the connected device type, but its expected ack is
                // looked up for the SCP type.
                i_Command.Act = ConnectionConfig.Command_Ack(i_index, DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId), DeviceId);

                if (SendCommand(ref i_Command) == DynEnums.ValueOf("Command_State.Success", DeviceId))
                {
                    returnValue = true;
                }
            }

            g_Command = null;
            return returnValue;
        }
        /// <summary>
        /// Same code arithmetic and upper bound as SetAccessID, but zero is rejected, the command
        /// is built for the SCP device type, and no SYSTEM_IDLE follows.
        /// </summary>
        public bool SetAccessIDSCP(byte AccessID)
        {
            if (AccessID == 0)
            {
                return false;
            }

            if (DynEnums.ValueOf("Command_Code.DS_SET_ZUGRIFFSINDEX_01", DeviceId) + AccessID - 1 > DynEnums.ValueOf("Command_Code.DS_SET_ZUGRIFFSINDEX_64", DeviceId))
            {
                return false;
            }

            int CmdCode = DynEnums.ValueOf("Command_Code.DS_SET_ZUGRIFFSINDEX_01", DeviceId) + AccessID - 1;
            ConnectionConfig.Command Command = new ConnectionConfig.Command(DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId), CmdCode, 0, CurrentSendMode, DeviceId, false);
            Command.Act = DynEnums.ValueOf("Command_Code.DS_SET_ZUGRIFFSINDEX_ACK", DeviceId);

            bool returnValue = false;
            if (SendCommand(ref Command) == DynEnums.ValueOf("Command_State.Success", DeviceId))
            {
                returnValue = true;
            }
            Command = null;
            return returnValue;
        }
        /// <summary>
        /// Uses the axis-2 code only for a Compact device with AchsNo 2. Every other case reads
        /// axis 1.
        /// </summary>
        public bool Scope_SpeedEncoder(ref ConnectionConfig.Scope_SpeedEncoder_Typ SpeedEncoder, byte AchsNo = 1)
        {
            int CmdCode = DynEnums.ValueOf("Command_Code.FL_SPEED_ENCODER_ACHSE1", DeviceId);
            if (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId) && AchsNo == 2)
            {
                CmdCode = DynEnums.ValueOf("Command_Code.FL_SPEED_ENCODER_ACHSE2", DeviceId);
            }

            // The bytes are copied into temporary unmanaged memory so PtrToStructure can lay them
            // over the struct's declared layout, and the memory is freed right after. On null the
            // ref argument is left unchanged and false is returned.
            byte[] ScopeData = GetScopeData(CmdCode);
            if (ScopeData != null)
            {
                IntPtr ptr = Marshal.AllocHGlobal(ScopeData.Length);
                Marshal.Copy(ScopeData, 0, ptr, ScopeData.Length);
                SpeedEncoder = (ConnectionConfig.Scope_SpeedEncoder_Typ)Marshal.PtrToStructure(ptr, typeof(ConnectionConfig.Scope_SpeedEncoder_Typ));
                Marshal.FreeHGlobal(ptr);
                return true;
            }
            return false;
        }

        /// <summary>
        /// ExtendedPI switches to the GEN2 code. The reply is decoded the same way as in
        /// Scope_SpeedEncoder.
        /// </summary>
        public bool Scope_SLA(ref ConnectionConfig.Scope_SLA_Typ SLA, byte AccessID = 1, bool ExtendedPI = false)
        {
            int CmdCode = DynEnums.ValueOf("Command_Code.FL_SCSLA", DeviceId);
            if (ExtendedPI)
            {
                CmdCode = DynEnums.ValueOf("Command_Code.FL_SCSLAGEN2", DeviceId);
            }

            byte[] ScopeData = GetScopeData(CmdCode);
            if (ScopeData != null)
            {
                IntPtr ptr = Marshal.AllocHGlobal(ScopeData.Length);
                Marshal.Copy(ScopeData, 0, ptr, ScopeData.Length);
                SLA = (ConnectionConfig.Scope_SLA_Typ)Marshal.PtrToStructure(ptr, typeof(ConnectionConfig.Scope_SLA_Typ));
                Marshal.FreeHGlobal(ptr);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads the code selected below (the ACK variant when ExtendedPI is set) and decodes it as
        /// Scope_SBT_Typ.
        /// </summary>
        public bool Scope_SBT(ref ConnectionConfig.Scope_SBT_Typ SBT, byte AccessID = 1, bool ExtendedPI = false)
        {
            int CmdCode = DynEnums.ValueOf("Command_Code.FL_SPEED_ENCODER_ACHSE2", DeviceId);
            if (ExtendedPI)
            {
                CmdCode = DynEnums.ValueOf("Command_Code.FL_SPEED_ENCODER_ACHSE2_ACK", DeviceId);
            }

            byte[] ScopeData = GetScopeData(CmdCode);
            if (ScopeData != null)
            {
                IntPtr ptr = Marshal.AllocHGlobal(ScopeData.Length);
                Marshal.Copy(ScopeData, 0, ptr, ScopeData.Length);
                SBT = (ConnectionConfig.Scope_SBT_Typ)Marshal.PtrToStructure(ptr, typeof(ConnectionConfig.Scope_SBT_Typ));
                Marshal.FreeHGlobal(ptr);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Always reads axis 1 and decodes into the SCP-specific struct layout, using the connected
        /// device type rather than GetScopeDataSCP.
        /// </summary>
        public bool Scope_SpeedEncoderSCP(ref ConnectionConfig.Scope_SpeedEncoderSCP_Typ SpeedEncoder, byte AchsNo = 1)
        {
            int CmdCode = DynEnums.ValueOf("Command_Code.FL_SPEED_ENCODER_ACHSE1", DeviceId);

            byte[] ScopeData = GetScopeData(CmdCode);
            if (ScopeData != null)
            {
                IntPtr ptr = Marshal.AllocHGlobal(ScopeData.Length);
                Marshal.Copy(ScopeData, 0, ptr, ScopeData.Length);
                SpeedEncoder = (ConnectionConfig.Scope_SpeedEncoderSCP_Typ)Marshal.PtrToStructure(ptr, typeof(ConnectionConfig.Scope_SpeedEncoderSCP_Typ));
                Marshal.FreeHGlobal(ptr);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Decodes the SDI scope packet into the SCP layout.
        /// </summary>
        public bool Scope_SDI_SCP(ref ConnectionConfig.Scope_SDI_SCP_Typ Data, byte AccessID = 1)
        {
            int CmdCode = DynEnums.ValueOf("Command_Code.FL_SCOPE_SDI_SCP", DeviceId);

            byte[] ScopeData = GetScopeData(CmdCode);
            if (ScopeData != null)
            {
                IntPtr ptr = Marshal.AllocHGlobal(ScopeData.Length);
                Marshal.Copy(ScopeData, 0, ptr, ScopeData.Length);
                Data = (ConnectionConfig.Scope_SDI_SCP_Typ)Marshal.PtrToStructure(ptr, typeof(ConnectionConfig.Scope_SDI_SCP_Typ));
                Marshal.FreeHGlobal(ptr);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Requests the same code as Scope_SDI_SCP and differs only in the struct the bytes are
        /// decoded into.
        /// </summary>
        public bool Scope_SDI_DSMD(ref ConnectionConfig.Scope_SDI_DSMD_Typ Data, byte AccessID = 1)
        {
            int CmdCode = DynEnums.ValueOf("Command_Code.FL_SCOPE_SDI_SCP", DeviceId);

            byte[] ScopeData = GetScopeData(CmdCode);
            if (ScopeData != null)
            {
                IntPtr ptr = Marshal.AllocHGlobal(ScopeData.Length);
                Marshal.Copy(ScopeData, 0, ptr, ScopeData.Length);
                Data = (ConnectionConfig.Scope_SDI_DSMD_Typ)Marshal.PtrToStructure(ptr, typeof(ConnectionConfig.Scope_SDI_DSMD_Typ));
                Marshal.FreeHGlobal(ptr);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Decodes the SLI scope packet into the SCP layout.
        /// </summary>
        public bool Scope_SLI_SCP(ref ConnectionConfig.Scope_SLI_SCP_Typ Data, byte AccessID = 1)
        {
            int CmdCode = DynEnums.ValueOf("Command_Code.FL_SCOPE_SLI_SCP", DeviceId);

            byte[] ScopeData = GetScopeData(CmdCode);
            if (ScopeData != null)
            {
                IntPtr ptr = Marshal.AllocHGlobal(ScopeData.Length);
                Marshal.Copy(ScopeData, 0, ptr, ScopeData.Length);
                Data = (ConnectionConfig.Scope_SLI_SCP_Typ)Marshal.PtrToStructure(ptr, typeof(ConnectionConfig.Scope_SLI_SCP_Typ));
                Marshal.FreeHGlobal(ptr);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Same request as Scope_SLI_SCP, decoded into the DSMD layout instead.
        /// </summary>
        public bool Scope_SLI_DSMD(ref ConnectionConfig.Scope_SLI_DSMD_Typ Data, byte AccessID = 1)
        {
            int CmdCode = DynEnums.ValueOf("Command_Code.FL_SCOPE_SLI_SCP", DeviceId);

            byte[] ScopeData = GetScopeData(CmdCode);
            if (ScopeData != null)
            {
                IntPtr ptr = Marshal.AllocHGlobal(ScopeData.Length);
                Marshal.Copy(ScopeData, 0, ptr, ScopeData.Length);
                Data = (ConnectionConfig.Scope_SLI_DSMD_Typ)Marshal.PtrToStructure(ptr, typeof(ConnectionConfig.Scope_SLI_DSMD_Typ));
                Marshal.FreeHGlobal(ptr);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Decodes the SEL scope packet into the SCP layout.
        /// </summary>
        public bool Scope_SEL_SCP(ref ConnectionConfig.Scope_SEL_SCP_Typ Data, byte AccessID = 1)
        {
            int CmdCode = DynEnums.ValueOf("Command_Code.FL_SCOPE_SEL_SCP", DeviceId);

            byte[] ScopeData = GetScopeData(CmdCode);
            if (ScopeData != null)
            {
                IntPtr ptr = Marshal.AllocHGlobal(ScopeData.Length);
                Marshal.Copy(ScopeData, 0, ptr, ScopeData.Length);
                Data = (ConnectionConfig.Scope_SEL_SCP_Typ)Marshal.PtrToStructure(ptr, typeof(ConnectionConfig.Scope_SEL_SCP_Typ));
                Marshal.FreeHGlobal(ptr);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Same request as Scope_SEL_SCP, decoded into the DSMD layout instead.
        /// </summary>
        public bool Scope_SEL_DSMD(ref ConnectionConfig.Scope_SEL_DSMD_Typ Data, byte AccessID = 1)
        {
            int CmdCode = DynEnums.ValueOf("Command_Code.FL_SCOPE_SEL_SCP", DeviceId);

            byte[] ScopeData = GetScopeData(CmdCode);
            if (ScopeData != null)
            {
                IntPtr ptr = Marshal.AllocHGlobal(ScopeData.Length);
                Marshal.Copy(ScopeData, 0, ptr, ScopeData.Length);
                Data = (ConnectionConfig.Scope_SEL_DSMD_Typ)Marshal.PtrToStructure(ptr, typeof(ConnectionConfig.Scope_SEL_DSMD_Typ));
                Marshal.FreeHGlobal(ptr);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Decodes the SSX scope packet into the SCP layout.
        /// </summary>
        public bool Scope_SSX_SCP(ref ConnectionConfig.Scope_SSX_SCP_Typ Data, byte AccessID = 1)
        {
            int CmdCode = DynEnums.ValueOf("Command_Code.FL_SCOPE_SSX_SCP", DeviceId);

            byte[] ScopeData = GetScopeData(CmdCode);
            if (ScopeData != null)
            {
                IntPtr ptr = Marshal.AllocHGlobal(ScopeData.Length);
                Marshal.Copy(ScopeData, 0, ptr, ScopeData.Length);
                Data = (ConnectionConfig.Scope_SSX_SCP_Typ)Marshal.PtrToStructure(ptr, typeof(ConnectionConfig.Scope_SSX_SCP_Typ));
                Marshal.FreeHGlobal(ptr);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Same request as Scope_SSX_SCP, decoded into the DSMD layout instead.
        /// </summary>
        public bool Scope_SSX_DSMD(ref ConnectionConfig.Scope_SSX_DSMD_Typ Data, byte AccessID = 1)
        {
            int CmdCode = DynEnums.ValueOf("Command_Code.FL_SCOPE_SSX_SCP", DeviceId);

            byte[] ScopeData = GetScopeData(CmdCode);
            if (ScopeData != null)
            {
                IntPtr ptr = Marshal.AllocHGlobal(ScopeData.Length);
                Marshal.Copy(ScopeData, 0, ptr, ScopeData.Length);
                Data = (ConnectionConfig.Scope_SSX_DSMD_Typ)Marshal.PtrToStructure(ptr, typeof(ConnectionConfig.Scope_SSX_DSMD_Typ));
                Marshal.FreeHGlobal(ptr);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Decodes the SLP scope packet into the SCP layout.
        /// </summary>
        public bool Scope_SLP_SCP(ref ConnectionConfig.Scope_SLP_SCP_Typ Data, byte AccessID = 1)
        {
            int CmdCode = DynEnums.ValueOf("Command_Code.FL_SCOPE_SLP_SCP", DeviceId);

            byte[] ScopeData = GetScopeData(CmdCode);
            if (ScopeData != null)
            {
                IntPtr ptr = Marshal.AllocHGlobal(ScopeData.Length);
                Marshal.Copy(ScopeData, 0, ptr, ScopeData.Length);
                Data = (ConnectionConfig.Scope_SLP_SCP_Typ)Marshal.PtrToStructure(ptr, typeof(ConnectionConfig.Scope_SLP_SCP_Typ));
                Marshal.FreeHGlobal(ptr);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Same request as Scope_SLP_SCP, decoded into the DSMD layout instead.
        /// </summary>
        public bool Scope_SLP_DSMD(ref ConnectionConfig.Scope_SLP_DSMD_Typ Data, byte AccessID = 1)
        {
            int CmdCode = DynEnums.ValueOf("Command_Code.FL_SCOPE_SLP_SCP", DeviceId);

            byte[] ScopeData = GetScopeData(CmdCode);
            if (ScopeData != null)
            {
                IntPtr ptr = Marshal.AllocHGlobal(ScopeData.Length);
                Marshal.Copy(ScopeData, 0, ptr, ScopeData.Length);
                Data = (ConnectionConfig.Scope_SLP_DSMD_Typ)Marshal.PtrToStructure(ptr, typeof(ConnectionConfig.Scope_SLP_DSMD_Typ));
                Marshal.FreeHGlobal(ptr);
                return true;
            }
            return false;
        }
        /// <summary>
        /// The caller supplies the command code, so one struct layout serves every code passed in
        /// here.
        /// </summary>
        public bool Scope_SLS_SCA_SCP(ref ConnectionConfig.Scope_SLS_SCA_SCP_Typ Data, int CmdCode, byte AccessID = 1)
        {
            byte[] ScopeData = GetScopeData(CmdCode);
            if (ScopeData != null)
            {
                IntPtr ptr = Marshal.AllocHGlobal(ScopeData.Length);
                Marshal.Copy(ScopeData, 0, ptr, ScopeData.Length);
                Data = (ConnectionConfig.Scope_SLS_SCA_SCP_Typ)Marshal.PtrToStructure(ptr, typeof(ConnectionConfig.Scope_SLS_SCA_SCP_Typ));
                Marshal.FreeHGlobal(ptr);
                return true;
            }
            return false;
        }
    }
}
