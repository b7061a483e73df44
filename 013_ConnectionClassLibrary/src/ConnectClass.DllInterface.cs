/*
 * Binds the link to its transport library and drives the command queue. initDllInterface and
 * CheckDllInterface first try the library as a .NET assembly, binding RPCClassLibrary.RPCClass
 * methods by reflection. Failing that, they load it as a native DLL and bind its exports to
 * delegates, choosing plain, SEW or extended read/write variants from the SEW_RPC and
 * ExtendedReadWriteRPC flags; Is_CSharp_RPC records which path won. CommandHandler loops, paces
 * itself by device state, drops expired or finished commands and sends the head of the shared
 * Commands list under its lock. Emulator helpers send short ASCII requests through EmulatorClient,
 * and every enum value is looked up by name through DynEnums, which LoadDynDefinitions must fill
 * first.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using static ConnectionClassLibrary.ConnectionConfig;
using AlneZo;
using System.Net.Sockets;

namespace ConnectionClassLibrary
{
    public partial class ConnectClass : IDisposable, Connection, IConnectClass
    {
        #region Initial_DLL_INTERFACE

        /// <summary>
        /// Header laid out in declared field order; only _dataOffset and _dataLen are readable from
        /// outside, and the remaining fields stay private.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class TocHead
        {
            ushort _classId;
            ushort _pmtInfo;
            uint _timestamp;
            uint _compilerId;
            uint _crc;
            public ushort _dataOffset;
            public ushort _dataLen;
            ushort _entryCount;
            /// <summary>
            /// Allocated with five entries each time a TocHead is created.
            /// </summary>
            ushort[] _free = new ushort[5];
        }

        /// <summary>
        /// Firmware record in declared field order, with the three nested structs embedded inline.
        /// With CharSet.Ansi each char of Device, UserName and Password marshals as one byte. Every
        /// ByValArray must be allocated with exactly its SizeConst length before the struct is
        /// marshalled, or marshalling fails.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct Firmware_TYP
        {
            public short ID;
            public short len;
            public short CRC;
            public short DeviceVar;
            public short PosActiv;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 18)]
            public char[] Device;
            public short DeviceTyp;
            public short HW_Version;
            public Int32 SerialNr;
            public short ConfigID;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public Byte[] MACAdr;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
            public char[] UserName;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public char[] Password;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
            public short[] ProductData;

            /// <summary>
            /// Embedded by value, so their full sizes, arrays included, lie between ProductData and
            /// the version bytes.
            /// </summary>
            public SMX_System_Typ SmxSystem;
            public ProfiBus_Typ ProfiBus;
            public Analog_Typ Analog;

            public byte V_Firm_x1;
            public byte V_Firm_x2;
            public short V_Firm_x3;
            public byte V_Firm_x4;
            public byte free2;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
            public short[] free;
        }

        /// <summary>
        /// System block embedded in Firmware_TYP: two UInt32 CRCs first, then eight shorts and 64
        /// reserved shorts.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct SMX_System_Typ
        {
            public UInt32 CRC_A;
            public UInt32 CRC_B;
            public short fparam1;
            public short fparam2;
            public short fparam3;
            public short fparam4;
            public short fparam5;
            public short fparam6;
            public short fparam7;
            public short fparam8;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public short[] free;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct ProfiBus_Typ
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public short[] PAE;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public short[] PAA;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public short[] free;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct Analog_Typ
        {
            public short UT_Gain;
            public short UT_Offset;
            public short param1;
            public short param2;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public short[] Analog_K0;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public short[] Analog_K1;
            public short Analog_free1;
            public short Analog_free2;
            public short Analog_free3;
            public short Analog_free4;
        }

        /// <summary>
        /// Standalone sequential header with UInt32 CRC fields placed between shorts; it is not
        /// nested in Firmware_TYP.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct SMF_Transfer_Typ
        {
            public short ID;
            public short Speicher_Kennung;
            public UInt32 CRC_Frame;
            public short KlassenID;
            public short General_flags;
            public UInt32 CRC_Cellvalue;
            public short Anzahl_X;
            public short Anzahl_Y;
        }

        public delegate void GotoStopEventHandler();
        public delegate void GotorunEventHandler();

        /// <summary>
        /// Binds the transport from the path in RPCDLL. The managed attempt comes first: if
        /// LoadFrom and the reflection lookups succeed, Is_CSharp_RPC is set and true returns at
        /// once, and any exception falls through to the native path. Unlike CheckDllInterface it
        /// never sets SEW_RPC; it reads whatever value is already there.
        /// </summary>
        public bool initDllInterface()
        {
            bool ret = false;

            try
            {
                // LoadFrom throws BadImageFormatException for a native file, which the catch below
                // turns into the native path.
                RPC_CSharp = System.Reflection.Assembly.LoadFrom(RPCDLL);

                if (RPC_CSharp != null)
                {
                    RPCClass = RPC_CSharp.GetType("RPCClassLibrary.RPCClass");
                    // If the type name is not found, RPCClass is null and CreateInstance throws
                    // ArgumentNullException, which also leads to the native path.
                    RPCClassObj = Activator.CreateInstance(RPCClass);
                    // GetMethod returns null for a name it cannot find without throwing, so these
                    // fields can be null while Is_CSharp_RPC is still set true.
                    CSharp_OpenConnection_IP = RPCClass.GetMethod("_OpenConnection_IP");
                    CSharp_OpenConnection = RPCClass.GetMethod("_OpenConnection");
                    CSharp_CloseConnection = RPCClass.GetMethod("_CloseConnection");
                    // Both modes bind the same method names; the flag only decides which fields
                    // receive them.
                    if (ExtendedReadWriteRPC)
                    {
                        CSharp_ReadDataEx = RPCClass.GetMethod("_ReadData");
                        CSharp_WriteDataEx = RPCClass.GetMethod("_WriteData");
                    }
                    else
                    {
                        CSharp_ReadData = RPCClass.GetMethod("_ReadData");
                        CSharp_WriteData = RPCClass.GetMethod("_WriteData");
                    }
                    Is_CSharp_RPC = true;
                }
                else
                    Is_CSharp_RPC = false;
            }
            catch (System.Exception)
            {
                Is_CSharp_RPC = false;
            }

            if (Is_CSharp_RPC)
                return true;

            // A module already held in hDllModule makes the call return false without loading
            // again.
            if (hDllModule != IntPtr.Zero)
                return ret;

            hDllModule = LoadLibrary(RPCDLL);
            // ret becomes true once the library loads. Each missing entry point then sets it false
            // for good, and no later delegate is bound, though the remaining lookups still run.
            if (hDllModule == IntPtr.Zero) return ret;

            ret = true;

            //Init_OpenConnection
            IntPtr proc = GetProcAddress(hDllModule, "_OpenConnection");
            // Each entry point is looked up first by its plain name and then by its "_SEW_" name.
            if (proc == IntPtr.Zero)
            {
                proc = GetProcAddress(hDllModule, "_SEW_OpenConnection");
                if (proc == IntPtr.Zero)
                {
                    ret = false;
                }
            }

            if (ret)
            {
                // Here SEW_RPC picks the delegate type for open and close; read and write further
                // down choose only by ExtendedReadWriteRPC.
                if (SEW_RPC)
                {
                    SEW_openconnection = (SEW_OpenConnection)Marshal.GetDelegateForFunctionPointer(
                    proc, typeof(SEW_OpenConnection));
                }
                else
                {
                    openconnection = (_OpenConnection)Marshal.GetDelegateForFunctionPointer(
                    proc, typeof(_OpenConnection));
                }
            }

            //Init_CloseConnection
            proc = GetProcAddress(hDllModule, "_CloseConnection");
            if (proc == IntPtr.Zero)
            {
                proc = GetProcAddress(hDllModule, "_SEW_CloseConnection");
                if (proc == IntPtr.Zero)
                {
                    ret = false;
                }
            }

            if (ret)
            {
                if (SEW_RPC)
                {
                    SEW_closeconnection = (SEW_CloseConnection)Marshal.GetDelegateForFunctionPointer(
                    proc, typeof(SEW_CloseConnection));
                }
                else
                {
                    closeconnection = (_CloseConnection)Marshal.GetDelegateForFunctionPointer(
                    proc, typeof(_CloseConnection));
                }
            }

            //Init_ReadData
            proc = GetProcAddress(hDllModule, "_ReadData");
            if (proc == IntPtr.Zero)
            {
                proc = GetProcAddress(hDllModule, "_SEW_ReadData");
                if (proc == IntPtr.Zero)
                {
                    ret = false;
                }
            }

            if (ret)
            {
                if (ExtendedReadWriteRPC)
                {
                    readdataEx = (_ReadDataEX)Marshal.GetDelegateForFunctionPointer(
                    proc, typeof(_ReadDataEX));
                }
                else
                {
                    readdata = (_ReadData)Marshal.GetDelegateForFunctionPointer(
                    proc, typeof(_ReadData));
                }

            }

            //Init_WriteData
            proc = GetProcAddress(hDllModule, "_WriteData");
            if (proc == IntPtr.Zero)
            {
                proc = GetProcAddress(hDllModule, "_SEW_WriteData");
                if (proc == IntPtr.Zero)
                {
                    ret = false;
                }
            }

            if (ret)
            {
                if (ExtendedReadWriteRPC)
                {
                    writedataEx = (_WriteDataEX)Marshal.GetDelegateForFunctionPointer(
                    proc, typeof(_WriteDataEX));
                }
                else
                {
                    writedata = (_WriteData)Marshal.GetDelegateForFunctionPointer(
                    proc, typeof(_WriteData));
                }
            }

            return ret;
        }

        /// <summary>
        /// Drops the assembly reference, frees the native module and zeroes the handle so that
        /// initDllInterface can load again. Clearing the reference does not unload an assembly that
        /// has already been loaded.
        /// </summary>
        public void CloseDllInterface()
        {
            RPC_CSharp = null;
            FreeLibrary(hDllModule);
            hDllModule = IntPtr.Zero;
        }

        /// <summary>
        /// Returns true only when dllfile names an existing managed assembly; GetAssemblyName
        /// throws BadImageFormatException for a native file, which maps to false. Other exceptions
        /// it throws are not caught. The result is also kept in Is_CSharp_Dll.
        /// </summary>
        public bool CheckEmulatorDllInterface(string dllfile)
        {
            if (String.IsNullOrEmpty(dllfile)) return false;
            if (!File.Exists(dllfile)) return false;

            Is_CSharp_Dll = false;
            try
            {
                AssemblyName.GetAssemblyName(dllfile);
                Is_CSharp_Dll = true;
            }
            catch (BadImageFormatException)
            {
                Is_CSharp_Dll = false;
            }

            return Is_CSharp_Dll;
        }

        private bool ConnectedEmulator()
        {
            return ConnectedEmulator(null);
        }

        /// <summary>
        /// The Activator argument is not used; the result of EmulatorClient._CheckConnection is
        /// cached in emulatorConnected and returned.
        /// </summary>
        private bool ConnectedEmulator(Object Activator)
        {
            emulatorConnected = this.EmulatorClient._CheckConnection();
            return emulatorConnected;
        }

        /// <summary>
        /// Sends "connect" as ASCII bytes with its length, 7, passed as UInt16. True means only
        /// that the connection check passed, since no result of the send is examined. StartEmulator
        /// and StopEmulator do the same with "start" and "stop".
        /// </summary>
        private bool ConnectEmulator()
        {
            if (ConnectedEmulator())
            {
                var packet = System.Text.Encoding.ASCII.GetBytes("connect");
                EmulatorClient._SendRequest((UInt16)packet.Length, packet);
                return true;
            }
            return false;
        }

        private bool StartEmulator()
        {
            if (ConnectedEmulator())
            {
                var packet = System.Text.Encoding.ASCII.GetBytes("start");
                EmulatorClient._SendRequest((UInt16)packet.Length, packet);
                return true;
            }
            return false;
        }

        private bool StopEmulator()
        {
            if (ConnectedEmulator())
            {
                var packet = System.Text.Encoding.ASCII.GetBytes("stop");
                EmulatorClient._SendRequest((UInt16)packet.Length, packet);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks and binds the given file. A managed assembly gets the same reflection binding as
        /// initDllInterface. For a native file this method decides SEW_RPC itself: false when
        /// "_OpenConnection" exists, true when only "_SEW_OpenConnection" does. SEW_RPC then picks
        /// the SEW read and write delegates ahead of ExtendedReadWriteRPC. Example: a DLL exporting
        /// only _SEW_ names yields SEW_RPC true and binds SEW_openconnection, SEW_readdata and
        /// SEW_writedata.
        /// </summary>
        public bool CheckDllInterface(string dllfile)
        {
            bool ret = false;

            if (String.IsNullOrEmpty(dllfile)) return false;
            if (!File.Exists(dllfile)) return false;

            Is_CSharp_RPC = false;
            try
            {
                AssemblyName.GetAssemblyName(dllfile);
                Is_CSharp_RPC = true;
            }
            catch (BadImageFormatException)
            {
                Is_CSharp_RPC = false;
            }

            if (Is_CSharp_RPC)
            {
                try
                {
                    RPC_CSharp = System.Reflection.Assembly.LoadFrom(dllfile);

                    if (RPC_CSharp != null)
                    {
                        RPCClass = RPC_CSharp.GetType("RPCClassLibrary.RPCClass");
                        RPCClassObj = Activator.CreateInstance(RPCClass);
                        CSharp_OpenConnection_IP = RPCClass.GetMethod("_OpenConnection_IP");
                        CSharp_OpenConnection = RPCClass.GetMethod("_OpenConnection");
                        CSharp_CloseConnection = RPCClass.GetMethod("_CloseConnection");
                        if (ExtendedReadWriteRPC)
                        {
                            CSharp_ReadDataEx = RPCClass.GetMethod("_ReadData");
                            CSharp_WriteDataEx = RPCClass.GetMethod("_WriteData");
                        }
                        else
                        {
                            CSharp_ReadData = RPCClass.GetMethod("_ReadData");
                            CSharp_WriteData = RPCClass.GetMethod("_WriteData");
                        }

                        Is_CSharp_RPC = true;
                    }
                    else
                        Is_CSharp_RPC = false;
                }
                catch (Exception Ex)
                {
                    // Only these two exception types are shown in debug mode. Any failure resets
                    // Is_CSharp_RPC, so the native loader is tried next.
                    if (Ex is TargetInvocationException || Ex is BadImageFormatException)
                    {
                        if (DebugMode)
                            DiMessageHelper.ShowMessage((Ex.InnerException ?? Ex).Message);
                    }
                    Is_CSharp_RPC = false;
                }
            }

            if (Is_CSharp_RPC)
                return true;

            //Load DLL
            IntPtr hModule = LoadLibrary(dllfile);
            if (hModule == IntPtr.Zero) return ret;

            ret = true;

            //Init_OpenConnection
            SEW_RPC = false;
            IntPtr proc = GetProcAddress(hModule, "_OpenConnection");
            if (proc == IntPtr.Zero)
            {
                proc = GetProcAddress(hModule, "_SEW_OpenConnection");
                if (proc == IntPtr.Zero)
                {
                    ret = false;
                }
                else
                    SEW_RPC = true;
            }

            if (ret)
            {
                if (SEW_RPC)
                {
                    SEW_openconnection = (SEW_OpenConnection)Marshal.GetDelegateForFunctionPointer(
                   proc, typeof(SEW_OpenConnection));
                }
                else
                {
                    openconnection = (_OpenConnection)Marshal.GetDelegateForFunctionPointer(
                   proc, typeof(_OpenConnection));
                }
            }

            //Init_CloseConnection
            proc = GetProcAddress(hModule, "_CloseConnection");
            if (proc == IntPtr.Zero)
            {
                proc = GetProcAddress(hModule, "_SEW_CloseConnection");
                if (proc == IntPtr.Zero)
                {
                    ret = false;
                }
            }

            if (ret)
            {
                // Close is bound as _CloseConnection whichever of the two names was found.
                closeconnection = (_CloseConnection)Marshal.GetDelegateForFunctionPointer(
                    proc, typeof(_CloseConnection));
            }

            //Init_ReadData
            proc = GetProcAddress(hModule, "_ReadData");
            if (proc == IntPtr.Zero)
            {
                proc = GetProcAddress(hModule, "_SEW_ReadData");
                if (proc == IntPtr.Zero)
                {
                    ret = false;
                }
            }

            if (ret)
            {
                if (SEW_RPC)
                {
                    SEW_readdata = (SEW_ReadData)Marshal.GetDelegateForFunctionPointer(
                   proc, typeof(SEW_ReadData));
                }
                else if (ExtendedReadWriteRPC)
                {
                    readdataEx = (_ReadDataEX)Marshal.GetDelegateForFunctionPointer(
                   proc, typeof(_ReadDataEX));
                }
                else
                {
                    readdata = (_ReadData)Marshal.GetDelegateForFunctionPointer(
                   proc, typeof(_ReadData));
                }
            }

            //Init_WriteData
            proc = GetProcAddress(hModule, "_WriteData");
            if (proc == IntPtr.Zero)
            {
                proc = GetProcAddress(hModule, "_SEW_WriteData");
                if (proc == IntPtr.Zero)
                {
                    ret = false;
                }
            }

            if (ret)
            {
                if (SEW_RPC)
                {
                    SEW_writedata = (SEW_WriteData)Marshal.GetDelegateForFunctionPointer(
                   proc, typeof(SEW_WriteData));
                }
                else if (ExtendedReadWriteRPC)
                {
                    writedataEx = (_WriteDataEX)Marshal.GetDelegateForFunctionPointer(
                   proc, typeof(_WriteDataEX));
                }
                else
                {
                    writedata = (_WriteData)Marshal.GetDelegateForFunctionPointer(
                   proc, typeof(_WriteData));
                }
            }

            return ret;
        }
        #endregion

        #region ConnectionManagement Functions

        /// <summary>
        /// Reads and writes the static ConnectionConfig.ConstantSetting, so every ConnectClass
        /// instance shares one value.
        /// </summary>
        public bool ConstantSetting
        {
            set
            {
                ConnectionConfig.ConstantSetting = value;
            }
            get
            {
                return ConnectionConfig.ConstantSetting;
            }
        }

        /// <summary>
        /// Set SMXDataPack the "Blink" bit
        /// </summary>
        /// <param name="Device">Port0~9 or Modular device count</param>
        /// <param name="TurnOn">On or Off</param>
        /// <param name="Code">0~999999</param>
        /// <returns></returns>
        public bool SetBlinkDevice(int Device, bool TurnOn, int Code)
        {
            bool ret = false;
            // The code accepts Device from 0 to 14; Code must be 0 to 999999, which fits in the
            // three bytes sent.
            if ((Device < 0) || (Device > 14))
                return false;

            // Check value
            if (Code < 0 || Code > 999999)
                return false;

            // Only a Modular device over TCP or RPC is handled; any other type or medium returns
            // false without sending.
            if (ConnectedDeviceType == AlneZo.DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
            {
                if (Connection_Media == AlneZo.DynEnums.ValueOf("Connect_Media.TCP", DeviceId) || Connection_Media == AlneZo.DynEnums.ValueOf("Connect_Media.RPC", DeviceId))
                {
                    ConnectionConfig.Command DS_Cmd = new ConnectionConfig.Command(ConnectedDeviceType, AlneZo.DynEnums.ValueOf("Command_Code.DS_SET_BLINK", DeviceId), 0, CurrentSendMode, DeviceId, false);
                    // Bit 7 of the first byte carries on/off, and the lower bits carry the device
                    // number; Code follows low byte first in three bytes. Example: Device 3, on,
                    // Code 123456 (0x01E240) gives 0x83, 0x40, 0xE2, 0x01.
                    byte setDevice = (byte)Device;
                    if (TurnOn == true)
                        setDevice |= 0x80;  //Set Blink bit

                    DS_Cmd.StopModeSendPacket.Data[0] = setDevice;
                    DS_Cmd.StopModeSendPacket.Data[1] = (byte)Code;
                    DS_Cmd.StopModeSendPacket.Data[2] = (byte)(Code >> 8);
                    DS_Cmd.StopModeSendPacket.Data[3] = (byte)(Code >> 16);

                    // Copies the same four bytes into the run-mode TCP packet, so the payload is
                    // present whichever packet SendCommand uses.
                    for (int i = 0; i < 4; i++)
                        DS_Cmd.RunModeTCPSendPacket.Data[i] = DS_Cmd.StopModeSendPacket.Data[i];

                    if (SendCommand(ref DS_Cmd) == AlneZo.DynEnums.ValueOf("Command_State.Success", DeviceId))
                        ret = true;
                }
            }

            return ret;
        }

        #endregion

        #region public CommandHandler

        /// <summary>
        /// Send the indicated bytes to serial channel or parralel port and wait answer
        /// </summary>

        private void CommandHandler()
        {
            // Quick_Run is true after a pass that sent a packet and sets the pause before the next
            // pass. After a send the pause is 1 in DCS stop mode, 40 in non-DCS stop mode and 8
            // otherwise; with no send it is 1. The loop runs until ExecCommand has an abort
            // requested.
            bool Quick_Run = false;

            do
            {
                if (Quick_Run)
                {
                    if (dcs_Check)
                    {
                        if (Device_State == AlneZo.DynEnums.ValueOf("Device_State.Stop", DeviceId))
                            Wait(1);
                        else
                            Wait(8);	//DCS system have long delay of command reaction
                    }
                    else
                    {
                        if (Device_State == AlneZo.DynEnums.ValueOf("Device_State.Stop", DeviceId))
                        {
                            Wait(40);
                        }
                        else
                            Wait(8);
                    }
                }
                else
                {
                    Wait(1);
                }

                //Wait intilizing time while the device has been change to the run mode
                if (Connection_Media == AlneZo.DynEnums.ValueOf("Connect_Media.TCP", DeviceId) || Connection_Media == AlneZo.DynEnums.ValueOf("Connect_Media.RPC", DeviceId) || Connection_Media == AlneZo.DynEnums.ValueOf("Connect_Media.EmulatorDLL", DeviceId))
                {
                    if (Device_State == AlneZo.DynEnums.ValueOf("Device_State.Init", DeviceId) || Device_State == AlneZo.DynEnums.ValueOf("Device_State.SelfCheck", DeviceId))
                    {
                        Wait(5000);
                    }
                }

                // Once at least one timed-out auto-remove command has been counted, each pass
                // checks isEmulatorConnected. If that reports no connection, FinlizeDisconnect
                // runs, and continue jumps to the loop condition, so the abort check still
                // applies.
                if (RetryCounter >= 1)
                {
                    if (!isEmulatorConnected())
                    {
                        FinlizeDisconnect();
                        continue;
                    }
                }
                // The lock is held through the whole decision and send, so other threads that lock
                // Commands wait until the head is handled; continue inside leaves the lock.
                lock (this.Commands)
                {
                    Quick_Run = false;

                    // An empty queue gets a SYSTEM_IDLE filler only while connected and idle, with
                    // 5 as second argument in DCS mode and 0 otherwise. In any other state the
                    // pass ends.
                    if (Commands.Count == 0)
                    {
                        if (Connection_State == AlneZo.DynEnums.ValueOf("Connect_State.Connected", DeviceId) && Transmit_State == AlneZo.DynEnums.ValueOf("Transmit_State.Idle", DeviceId))
                        {
                            if (dcs_Check)
                                QeueCommand(AlneZo.DynEnums.ValueOf("Command_Code.SYSTEM_IDLE", DeviceId), 5, 0);
                            else
                                QeueCommand(AlneZo.DynEnums.ValueOf("Command_Code.SYSTEM_IDLE", DeviceId), 0, 0);
                        }
                        else
                            continue;
                    }

                    // A head that has left Wait and is older than Command_Expire, measured from
                    // StartPoint, is dropped whatever its AutoRemove flag.
                    if (Commands[0].State != AlneZo.DynEnums.ValueOf("Command_State.Wait", DeviceId))
                    {
                        if ((DateTime.Now - Commands[0].StartPoint).TotalMilliseconds > ConnectionConfig.Command_Expire)
                        {
                            RemoveCommand(0);
                            continue;
                        }
                    }

                    // Finished auto-remove commands are dropped; a Timeout also increments
                    // RetryCounter, which turns on the connection check above.
                    if (Commands[0].AutoRemove)
                    {
                        if (Commands[0].State == AlneZo.DynEnums.ValueOf("Command_State.Finilize", DeviceId) || Commands[0].State == AlneZo.DynEnums.ValueOf("Command_State.Success", DeviceId) || Commands[0].State == AlneZo.DynEnums.ValueOf("Command_State.Timeout", DeviceId))
                        {
                            if (Commands[0].State == AlneZo.DynEnums.ValueOf("Command_State.Timeout", DeviceId))
                            {
                                RetryCounter++;
                            }

                            RemoveCommand(0);
                            continue;
                        }
                    }

                    // A head still in progress, neither in Wait nor removable, blocks the queue,
                    // and nothing behind it is sent until its state changes.
                    if (Commands[0].State != AlneZo.DynEnums.ValueOf("Command_State.Wait", DeviceId))
                        continue;

                    // Counts each send attempt; the count is taken back below when
                    // Connection_Media is None.
                    SendCounter++;

                    // In DCS mode a queued FL_WRITE_STATUS_CFG is turned into SYSTEM_IDLE once
                    // IsWritingNotDone is false.
                    if (IsWritingNotDone == false && Commands[0].Cmd == AlneZo.DynEnums.ValueOf("Command_Code.FL_WRITE_STATUS_CFG", DeviceId))
                    {
                        if (dcs_Check)
                        {
                            Commands[0].Cmd = AlneZo.DynEnums.ValueOf("Command_Code.SYSTEM_IDLE", DeviceId);
                        }
                    }

                    // In DCS stop mode, SYSTEM_IDLE goes through SendPacketDCS_InStop and every
                    // other command through SendPacket; all other cases use SendPacket.
                    if (dcs_Check && Device_State == AlneZo.DynEnums.ValueOf("Device_State.Stop", DeviceId))
                    {
                        if (Commands[0].Cmd != AlneZo.DynEnums.ValueOf("Command_Code.SYSTEM_IDLE", DeviceId))
                            SendPacket(Commands[0]);
                        else
                            SendPacketDCS_InStop(Commands[0]);

                        Quick_Run = true;
                    }
                    else
                    {
                        SendPacket(Commands[0]);
                    }

                    Quick_Run = true;

                    if (Connection_Media == AlneZo.DynEnums.ValueOf("Connect_Media.None", DeviceId))
                        SendCounter--;
                }

                Wait(1);

            } while (ExecCommand.ThreadState != ThreadState.AbortRequested);
        }

        #endregion

        #region Main

        /// <summary>
        /// STAThread gives the Windows Forms dialog the single-threaded apartment it requires.
        /// Definitions load first; any error is shown and the program ends before a ConnectClass is
        /// built. The object is disposed after StartDialog returns.
        /// </summary>
        [STAThread]
        static void Main(String[] args)
        {
            string error = LoadDynDefinitions();
            if (error != "")
            {
                DiMessageHelper.ShowMessage(error);
                return;
            }
            var connect = new ConnectClass(null, true);
            connect.StartDialog();
            connect.Dispose();
        }

        /// <summary>
        /// Loads the named numbers of the link (Devices/Connection/DiDyn/di_dyn_enums.xml and
        /// di_dyn_dicts.xml beside the program) into DynEnums and DynDicts, as SafePLC does when
        /// it starts; the hosts that run without it call this first. Returns "" or the errors,
        /// a missing file included, since every lookup fails without them.
        /// </summary>
        public static string LoadDynDefinitions()
        {
            string error = "";
            // The folder is resolved from the application base directory, not from the current
            // working directory.
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Devices", "Connection", "DiDyn");
            // Both tables are reset before either file is read, even when a file later turns out
            // to be missing.
            DynEnums.Reset();
            DynDicts.Reset();
            foreach (string name in new string[] { "di_dyn_enums.xml", "di_dyn_dicts.xml" })
            {
                string file = Path.Combine(folder, name);
                if (!File.Exists(file))
                {
                    // A missing file adds a line to the error text and the other file is still
                    // tried, so two missing files give two lines.
                    error += "File not found: " + file + Environment.NewLine;
                    continue;
                }
                // XElement.Load throws on unreadable or malformed XML; that is not caught here and
                // reaches the caller. Parse appends its own messages to error by ref.
                System.Xml.Linq.XElement root = System.Xml.Linq.XElement.Load(file);
                if (name == "di_dyn_enums.xml")
                    DynEnums.Parse(root, null, ref error);
                else
                    DynDicts.Parse(root, null, ref error);
            }
            return error;
        }

        #endregion

        #region BackgroundWorker

        /// <summary>
        /// Has the Timer Elapsed signature, but one event keeps polling until RecieveThread has an
        /// abort requested. Each round sends ASCII "info" through _ReadData with 32 as the first
        /// argument, passes the returned bytes to Receive_Packet and then waits 100.
        /// </summary>
        public void SP_EmulatorDataReceived(Object sender, ElapsedEventArgs e)
        {
            do
            {
                var packet = System.Text.Encoding.ASCII.GetBytes("info");
                packet = EmulatorClient._ReadData(32, packet);
                Receive_Packet(packet);
                Wait(100);
            } while (RecieveThread.ThreadState != ThreadState.AbortRequested);
        }
        #endregion
    }
}
