/*
 * Reads diagnostic, firmware and system-information blocks from the connected device, and gives
 * the page, block and firmware sizes that belong to each connected device type. Each read property
 * checks that Connection_State equals the connected state, and often that ConnectedDeviceType
 * matches. It then sends one command code through SendCommand, GetDiagData or Download and, on a
 * usable reply, lays the received bytes over a marshalled layout type for the caller. Otherwise it
 * returns null, a sentinel number or an unfilled block. The two system-information reads also
 * write the four firmware version parts into the shared CurrentFirmware object. Every command
 * code, state, device type and length is looked up by name through DynEnums.ValueOf with the
 * instance's DeviceId, so none is a fixed number in this code.
 */
using System;
using System.Runtime.InteropServices;
using static ConnectionClassLibrary.ConnectionConfig;
using AlneZo;

namespace ConnectionClassLibrary
{
    /// <summary>
    /// ConnectClass : Provides all communication logic between the device and the software
    /// </summary>    
    public partial class ConnectClass : Connection, IDisposable, IConnectClass
    {
        /// <summary>
        /// Sends the command to the osd to pass diagnosis data to the software
        /// </summary>
        public SystemInfo_SCP_Typ Diag_SystemInfo_SCP
        {
            // Returns null when the link is not in the connected state, when an FL_SYSTEM_INFO
            // command is already queued, or when the reply state is not Success. Only a successful
            // reply yields an object and updates CurrentFirmware.
            get
            {
                SystemInfo_SCP_Typ _Value = null;

                // The connected value is looked up by name for this DeviceId on every get and
                // compared with Connection_State. Any other state skips the whole exchange and the
                // initial null is returned.
                if (DynEnums.ValueOf("Connect_State.Connected", DeviceId) == Connection_State)   
                {
                    // If a command with the same code is still waiting in the queue, no second one
                    // is sent, and the caller gets null just as for a failed read.
                    if (!IsCommandQeued(DynEnums.ValueOf("Command_Code.FL_SYSTEM_INFO", DeviceId)))
                    {
                        // The returned Command carries both the result State checked next and the
                        // RecievePacket whose Data holds the reply bytes.
                        Command actCommand = SendCommand(DynEnums.ValueOf("Command_Code.FL_SYSTEM_INFO", DeviceId), 6, 0);

                        if (actCommand.State == DynEnums.ValueOf("Command_State.Success", DeviceId))
                        {
                            // The reply bytes are copied into an unmanaged buffer of exactly their
                            // length, because Marshal.PtrToStructure reads from a pointer and not
                            // from a managed array. The buffer is released straight after the
                            // structure is built.
                            IntPtr ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(actCommand.RecievePacket.Data.Length);
                            System.Runtime.InteropServices.Marshal.Copy(actCommand.RecievePacket.Data, 0, ptr, actCommand.RecievePacket.Data.Length);
                            // PtrToStructure fills the fields in the order and sizes declared on
                            // SystemInfo_SCP_Typ, so that declaration has to match the device's
                            // reply layout byte for byte.
                            _Value = (SystemInfo_SCP_Typ)System.Runtime.InteropServices.Marshal.PtrToStructure(ptr, typeof(SystemInfo_SCP_Typ));
                            System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);
                            // The 40 pause runs only on the success path, so failed or skipped
                            // reads return without it.
                            Wait(40);

                            // The four version parts overwrite CurrentFirmware. After this,
                            // CurrentFirmware holds the values of the most recent successful
                            // system-information read, whether it came from this getter or from
                            // Diag_SystemInfo_EncoderBox.
                            CurrentFirmware.Firm_V1 = _Value.Firm_V1;
                            CurrentFirmware.Firm_V2 = _Value.Firm_V2;
                            CurrentFirmware.Firm_V3 = _Value.Firm_V3;
                            CurrentFirmware.Firm_V4 = _Value.Firm_V4;
                        }

                        actCommand = null;
                    }

                }

                return _Value;
            }
        }



        /// <summary>
        /// returns the id of the connected device on the other side, the id is provided in the drag firmware.
        /// </summary>
        public int ConnectedDeviceID
        {
            // There are three outcomes. It returns -1 when not connected or when the reply is not
            // Success. It returns 0 when a DL_REQDATABLOCK_FW command is already queued, since
            // result keeps its start value then. It returns the DeviceTyp field of the parsed
            // firmware block on success. For example, a Success reply whose block has DeviceTyp 3
            // returns 3.
            get
            {
                int result = 0;

                if (DynEnums.ValueOf("Connect_State.Connected", DeviceId) == Connection_State)   
                {
                    if (!IsCommandQeued(DynEnums.ValueOf("Command_Code.DL_REQDATABLOCK_FW", DeviceId)))
                    {
                        // This sends the same code that ConnectedDeviceFWData requests through
                        // Download, but as a single command, and it reads only the one reply
                        // packet.
                        Command actCommand = SendCommand(DynEnums.ValueOf("Command_Code.DL_REQDATABLOCK_FW", DeviceId), 6, 0);

                        if (actCommand.State == DynEnums.ValueOf("Command_State.Success", DeviceId))
                        {
                            IntPtr ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(actCommand.RecievePacket.Data.Length);
                            System.Runtime.InteropServices.Marshal.Copy(actCommand.RecievePacket.Data, 0, ptr, actCommand.RecievePacket.Data.Length);
                            // Of the parsed Firmware_TYP, only DeviceTyp is used. The rest of the
                            // block is thrown away once the getter returns.
                            Firmware_TYP firmware = (Firmware_TYP)System.Runtime.InteropServices.Marshal.PtrToStructure(ptr, typeof(Firmware_TYP));
                            System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);
                            Wait(40);

                            result = firmware.DeviceTyp;
                        }
                        else
                        {
                            // A failed reply returns -1 at once, the same value as the
                            // not-connected case, so callers cannot tell these two apart.
                            return -1;
                        }

                        actCommand = null;
                    }
                }
                else
                {
                    return -1;
                }

                // Reaching this return with 0 means the request was skipped because the command
                // code was already queued.
                return result;
            }
        }

        /// <summary>
        /// Get firnware block from device
        /// </summary>
        public Firmware_TYP ConnectedDeviceFWData
        {
            // Never returns null; problems are reported through DeviceVar on a fresh Firmware_TYP.
            // DeviceVar is -1 when Device_State is Stop and -2 when the link is not connected. The
            // Stop check comes first, so a stopped and disconnected device reports -1.
            get
            {
                Firmware_TYP returnValue = new Firmware_TYP();

                if (Device_State == DynEnums.ValueOf("Device_State.Stop", DeviceId))
                {
                    returnValue.DeviceVar = -1;
                    return returnValue;
                }

                if (DynEnums.ValueOf("Connect_State.Connected", DeviceId) != Connection_State)   
                {
                    returnValue.DeviceVar = -2;
                    return returnValue;
                }

                byte[] HexBytes = null;

                // This 500 pause comes before every download that passes both checks, so each get
                // of this property takes at least that long.
                Wait(500);

                // Download is asked for the DL_REQDATABLOCK_FW block with 0 as its second
                // argument. A null result skips parsing and leaves returnValue as the freshly
                // built Firmware_TYP, whose DeviceVar is neither sentinel.
                HexBytes = Download(DynEnums.ValueOf("Command_Code.DL_REQDATABLOCK_FW", DeviceId), 0);

                if (HexBytes != null)
                {
                    // Here the array is pinned in place instead of copied to unmanaged memory, so
                    // the garbage collector cannot move it while PtrToStructure reads from its
                    // address. Freeing the handle afterwards unpins the array.
                    System.Runtime.InteropServices.GCHandle h = System.Runtime.InteropServices.GCHandle.Alloc(HexBytes, System.Runtime.InteropServices.GCHandleType.Pinned);
                    returnValue = (Firmware_TYP)System.Runtime.InteropServices.Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof(Firmware_TYP));
                    h.Free();
                }

                return returnValue;

            }
        }


        /// <summary>
        /// Sends the command to the osd to pass diagnosis data to the software
        /// </summary>
        public SystemInfo_EncoderBox_Typ Diag_SystemInfo_EncoderBox
        {
            // Sends the same FL_SYSTEM_INFO code as Diag_SystemInfo_SCP but reads the reply as
            // SystemInfo_EncoderBox_Typ. There is no device-type check, so it is up to the caller
            // to choose the getter whose layout fits the connected device. Like the SCP variant, a
            // successful read overwrites CurrentFirmware.
            get
            {
                SystemInfo_EncoderBox_Typ _Value = null;

                if (DynEnums.ValueOf("Connect_State.Connected", DeviceId) == Connection_State)   
                {
                    // The queue check is by command code alone, so a pending FL_SYSTEM_INFO from
                    // either system-information getter makes this one return null.
                    if (!IsCommandQeued(DynEnums.ValueOf("Command_Code.FL_SYSTEM_INFO", DeviceId)))
                    {
                        Command actCommand = SendCommand(DynEnums.ValueOf("Command_Code.FL_SYSTEM_INFO", DeviceId), 6, 0);

                        if (actCommand.State == DynEnums.ValueOf("Command_State.Success", DeviceId))
                        {
                            IntPtr ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(actCommand.RecievePacket.Data.Length);
                            System.Runtime.InteropServices.Marshal.Copy(actCommand.RecievePacket.Data, 0, ptr, actCommand.RecievePacket.Data.Length);
                            // Only the layout type differs from the SCP read. Reply bytes that
                            // belong to the other layout are still parsed, into this type.
                            _Value = (SystemInfo_EncoderBox_Typ)System.Runtime.InteropServices.Marshal.PtrToStructure(ptr, typeof(SystemInfo_EncoderBox_Typ));
                            System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);
                            Wait(40);

                            // The version parts are copied the same way as in the SCP getter, so
                            // both getters share CurrentFirmware.
                            CurrentFirmware.Firm_V1 = _Value.Firm_V1;
                            CurrentFirmware.Firm_V2 = _Value.Firm_V2;
                            CurrentFirmware.Firm_V3 = _Value.Firm_V3;
                            CurrentFirmware.Firm_V4 = _Value.Firm_V4;
                        }

                        actCommand = null;
                    }
                }

                return _Value;
            }
        }

        /// <summary>
        /// Sends the command to the osd to pass diagnosis data to the software
        /// </summary>
        public FirmwareInfo_Modular_Typ Diag_HiddenFirmwareParam_Modular
        {
            // Sends only when ConnectedDeviceType is Modular, EncoderBox, Modular200 or SCP; for
            // any other type it returns null without sending. Because SCP passes this check, an
            // SCP device can be read through this layout as well as through
            // Diag_HiddenFirmwareParam_SCP.
            get
            {
                FirmwareInfo_Modular_Typ _Value = null;

                if (DynEnums.ValueOf("Connect_State.Connected", DeviceId) == Connection_State)   
                {
                    if (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId) || ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.EncoderBox", DeviceId) || ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId) || ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId))
                    {
                        // A pending FL_HIDDEN_FIRMWARE_PARAMS from any of the three
                        // hidden-parameter getters blocks this one, since only the code is
                        // checked.
                        if (!IsCommandQeued(DynEnums.ValueOf("Command_Code.FL_HIDDEN_FIRMWARE_PARAMS", DeviceId)))
                        {
                            Command actCommand = SendCommand(DynEnums.ValueOf("Command_Code.FL_HIDDEN_FIRMWARE_PARAMS", DeviceId), 6, 0);

                            if (actCommand.State == DynEnums.ValueOf("Command_State.Success", DeviceId))
                            {
                                IntPtr ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(actCommand.RecievePacket.Data.Length);
                                System.Runtime.InteropServices.Marshal.Copy(actCommand.RecievePacket.Data, 0, ptr, actCommand.RecievePacket.Data.Length);
                                // The reply becomes a FirmwareInfo_Modular_Typ. Unlike the
                                // system-information reads, this one leaves CurrentFirmware
                                // unchanged.
                                _Value = (FirmwareInfo_Modular_Typ)System.Runtime.InteropServices.Marshal.PtrToStructure(ptr, typeof(FirmwareInfo_Modular_Typ));
                                System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);
                                Wait(40);
                            }

                            actCommand = null;
                        }
                    }
                }

                return _Value;
            }
        }

        /// <summary>
        /// Sends the command to the osd to pass diagnosis data to the software
        /// </summary>
        public FirmwareInfo_SCP_Typ Diag_HiddenFirmwareParam_SCP
        {
            // Same command code as the Modular variant, but limited to SCP devices and parsed as
            // FirmwareInfo_SCP_Typ. It returns null when not connected, when another type is
            // connected, when the command is queued, or when the reply fails.
            get
            {
                FirmwareInfo_SCP_Typ _Value = null;

                if (DynEnums.ValueOf("Connect_State.Connected", DeviceId) == Connection_State)   
                {
                    if (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId))
                    {
                        if (!IsCommandQeued(DynEnums.ValueOf("Command_Code.FL_HIDDEN_FIRMWARE_PARAMS", DeviceId)))
                        {
                            Command actCommand = SendCommand(DynEnums.ValueOf("Command_Code.FL_HIDDEN_FIRMWARE_PARAMS", DeviceId), 6, 0);

                            if (actCommand.State == DynEnums.ValueOf("Command_State.Success", DeviceId))
                            {
                                IntPtr ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(actCommand.RecievePacket.Data.Length);
                                System.Runtime.InteropServices.Marshal.Copy(actCommand.RecievePacket.Data, 0, ptr, actCommand.RecievePacket.Data.Length);
                                // The SCP layout is applied to the whole reply packet. As with the
                                // other reads, its declared size decides how many of the copied
                                // bytes are read.
                                _Value = (FirmwareInfo_SCP_Typ)System.Runtime.InteropServices.Marshal.PtrToStructure(ptr, typeof(FirmwareInfo_SCP_Typ));
                                System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);
                                Wait(40);
                            }
                            actCommand = null;
                        }
                    }
                }


                return _Value;
            }
        }      

       
        /// <summary>
        /// Sends the command to the osd to pass diagnosis data to the software
        /// </summary>
        public FirmwareInfo_SCP_Typ Diag_HiddenFirmwareParam_DCS
        {
            get
            {
                FirmwareInfo_SCP_Typ _Value = null;

                if (DynEnums.ValueOf("Connect_State.Connected", DeviceId) == Connection_State)   
                {
                    // The command is the same as in Diag_HiddenFirmwareParam_SCP, but it is sent
                    // only when a DCS device is connected, and the reply is read as FirmwareInfo_SCP_Typ.
                    if (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.DCS", DeviceId))
                    {
                        // As in the other hidden-parameter getters, only the command code is
                        // checked against the queue.
                        if (!IsCommandQeued(DynEnums.ValueOf("Command_Code.FL_HIDDEN_FIRMWARE_PARAMS", DeviceId)))
                        {
                            Command actCommand = SendCommand(DynEnums.ValueOf("Command_Code.FL_HIDDEN_FIRMWARE_PARAMS", DeviceId), 6, 0);

                            if (actCommand.State == DynEnums.ValueOf("Command_State.Success", DeviceId))
                            {
                                IntPtr ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(actCommand.RecievePacket.Data.Length);
                                System.Runtime.InteropServices.Marshal.Copy(actCommand.RecievePacket.Data, 0, ptr, actCommand.RecievePacket.Data.Length);
                                _Value = (FirmwareInfo_SCP_Typ)System.Runtime.InteropServices.Marshal.PtrToStructure(ptr, typeof(FirmwareInfo_SCP_Typ));
                                System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);
                                Wait(40);
                            }
                            actCommand = null;
                        }
                    }
                }


                return _Value;
            }
        }  

       

        /// <summary>
        /// Sends the command to the osd to pass diagnosis data to the software
        /// </summary>
        public FSoE_EncoderBox_Typ Diag_FSoE_EncoderBox
        {
            // EncoderBox only: sends FL_DIAG_FBUS and parses the reply as FSoE_EncoderBox_Typ. For
            // every other device type, and on any failed step, it returns null.
            get
            {
                FSoE_EncoderBox_Typ _Value = null;

                if (DynEnums.ValueOf("Connect_State.Connected", DeviceId) == Connection_State)   
                {
                    if (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.EncoderBox", DeviceId))
                    {
                        if (!IsCommandQeued(DynEnums.ValueOf("Command_Code.FL_DIAG_FBUS", DeviceId)))
                        {
                            Command actCommand = SendCommand(DynEnums.ValueOf("Command_Code.FL_DIAG_FBUS", DeviceId), 6, 0);

                            if (actCommand.State == DynEnums.ValueOf("Command_State.Success", DeviceId))
                            {
                                IntPtr ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(actCommand.RecievePacket.Data.Length);
                                System.Runtime.InteropServices.Marshal.Copy(actCommand.RecievePacket.Data, 0, ptr, actCommand.RecievePacket.Data.Length);
                                // The unmanaged copy, parse and free steps follow the same pattern
                                // as the other SendCommand-based reads in this class.
                                _Value = (FSoE_EncoderBox_Typ)System.Runtime.InteropServices.Marshal.PtrToStructure(ptr, typeof(FSoE_EncoderBox_Typ));
                                System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);
                                Wait(40);
                            }
                            actCommand = null;
                        }
                    }
                }

                return _Value;
            }
        }

        /// <summary>
        /// Sends the command to the osd to pass diagnosis data to the software
        /// </summary>
        public Diag_EncoderBox_Typ Diag_Diag_EncoderBox
        {
            // EncoderBox only, and read through GetDiagData instead of SendCommand. So there is no
            // queue check, no reply State to test and no 40 pause here. A null byte array is the
            // only failure signal, and it leads to a null result. The 60 is passed to GetDiagData
            // as it stands.
            get
            {
                Diag_EncoderBox_Typ _Value = null;

                if (DynEnums.ValueOf("Connect_State.Connected", DeviceId) == Connection_State)   
                {
                    if (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.EncoderBox", DeviceId))
                    {
                        // FL_PASS1_PICENCODER is also the code that Diag_FC_SCU sends through
                        // SendCommand, without a type check, and reads as FC_SCU_Typ.
                        byte[] HexBytes = GetDiagData(DynEnums.ValueOf("Command_Code.FL_PASS1_PICENCODER", DeviceId), 60);
                        if (HexBytes != null)
                        {
                            // The buffer is sized from the returned array itself, not from any
                            // packet, because GetDiagData hands back plain bytes.
                            IntPtr ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(HexBytes.Length);
                            System.Runtime.InteropServices.Marshal.Copy(HexBytes, 0, ptr, HexBytes.Length);
                            _Value = (Diag_EncoderBox_Typ)System.Runtime.InteropServices.Marshal.PtrToStructure(ptr, typeof(Diag_EncoderBox_Typ));
                            System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);
                        }
                    }
                }

                return _Value;
            }
        }
   
        /// <summary>
        /// Sends the command to the osd to pass diagnosis data to the software
        /// </summary>
        public Analog_EncoderBox_Typ Diag_Analog_EncoderBox
        {
            // Same GetDiagData pattern as Diag_Diag_EncoderBox, with FL_PASS1_ANALOG and the
            // Analog_EncoderBox_Typ layout. It is limited to EncoderBox and returns null on any
            // failure.
            get
            {
                Analog_EncoderBox_Typ _Value = null;

                if (DynEnums.ValueOf("Connect_State.Connected", DeviceId) == Connection_State)   
                {
                    if (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.EncoderBox", DeviceId))
                    {
                        byte[] HexBytes = GetDiagData(DynEnums.ValueOf("Command_Code.FL_PASS1_ANALOG", DeviceId), 60);
                        if (HexBytes != null)
                        {
                            IntPtr ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(HexBytes.Length);
                            System.Runtime.InteropServices.Marshal.Copy(HexBytes, 0, ptr, HexBytes.Length);
                            _Value = (Analog_EncoderBox_Typ)System.Runtime.InteropServices.Marshal.PtrToStructure(ptr, typeof(Analog_EncoderBox_Typ));
                            System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);
                        }
                    }
                }

                return _Value;
            }
        }

        /// <summary>
        /// Sends the command to the osd to pass diagnosis data to the software
        /// </summary>
        public PerformanceTrace_EncoderBox_Typ Diag_PerformanceTrace
        {
            // EncoderBox only: sends FL_PASS1_PT through SendCommand, with a queue check, and
            // parses the reply as PerformanceTrace_EncoderBox_Typ. It returns null otherwise.
            get
            {
                PerformanceTrace_EncoderBox_Typ _Value = null;

                if (DynEnums.ValueOf("Connect_State.Connected", DeviceId) == Connection_State)   
                {
                    if (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.EncoderBox", DeviceId))
                    {
                        if (!IsCommandQeued(DynEnums.ValueOf("Command_Code.FL_PASS1_PT", DeviceId)))
                        {
                            Command actCommand = SendCommand(DynEnums.ValueOf("Command_Code.FL_PASS1_PT", DeviceId), 6, 0);

                            if (actCommand.State == DynEnums.ValueOf("Command_State.Success", DeviceId))
                            {
                                IntPtr ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(actCommand.RecievePacket.Data.Length);
                                System.Runtime.InteropServices.Marshal.Copy(actCommand.RecievePacket.Data, 0, ptr, actCommand.RecievePacket.Data.Length);
                                _Value = (PerformanceTrace_EncoderBox_Typ)System.Runtime.InteropServices.Marshal.PtrToStructure(ptr, typeof(PerformanceTrace_EncoderBox_Typ));
                                System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);
                                Wait(40);
                            }

                            actCommand = null;
                        }
                    }
                }

                return _Value;
            }
        }

        /// <summary>
        /// Sends the command to the osd to pass diagnosis data to the software
        /// </summary>
        public FC_SCU_Typ Diag_FC_SCU
        {
            // Needs only the connected state and an empty queue slot for FL_PASS1_PICENCODER; no
            // device type is checked. It sends the same code that Diag_Diag_EncoderBox fetches
            // through GetDiagData, but reads the reply as FC_SCU_Typ.
            get
            {
                FC_SCU_Typ _Value = null;

                if (DynEnums.ValueOf("Connect_State.Connected", DeviceId) == Connection_State)   
                {
                    if (!IsCommandQeued(DynEnums.ValueOf("Command_Code.FL_PASS1_PICENCODER", DeviceId)))
                    {
                        Command actCommand = SendCommand(DynEnums.ValueOf("Command_Code.FL_PASS1_PICENCODER", DeviceId), 6, 0);

                        if (actCommand.State == DynEnums.ValueOf("Command_State.Success", DeviceId))
                        {
                            IntPtr ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(actCommand.RecievePacket.Data.Length);
                            System.Runtime.InteropServices.Marshal.Copy(actCommand.RecievePacket.Data, 0, ptr, actCommand.RecievePacket.Data.Length);
                            // Any connected device's reply to this code is parsed into FC_SCU_Typ.
                            _Value = (FC_SCU_Typ)System.Runtime.InteropServices.Marshal.PtrToStructure(ptr, typeof(FC_SCU_Typ));
                            System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);
                            Wait(40);
                        }

                        actCommand = null;
                    }
                }

                return _Value;
            }
        }

        /// <summary>
        /// returns the length of the configuration page
        /// </summary>
        public int Device_ConfigLen
        {
            // Like the other length getters, this one ignores Connection_State and relies only on
            // ConnectedDeviceType. Unknown gets UnknownDevice_Length, a value not looked up
            // through DynEnums. Compact gets its own length, and Modular, Modular200 and SCP share
            // the Modular length. EncoderBox and DCS fall to 0.
            get
            {
                if (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Unknown", DeviceId))
                {
                    return UnknownDevice_Length;
                }
                else if (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
                {
                    return DynEnums.ValueOf("Device_Config_Len.Compact", DeviceId);
                }
                else if ((((ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId) || ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId)) || ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId))))
                {
                    return DynEnums.ValueOf("Device_Config_Len.Modular", DeviceId);
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// returns the length of the profile page
        /// </summary>
        public int Device_PRFLen
        {
            // Only Compact and Modular have a profile page length here. Modular200, SCP,
            // EncoderBox, DCS and Unknown all get 0, unlike Device_ConfigLen, which gives SCP and
            // Modular200 the Modular length.
            get
            {
                if (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
                {
                    return DynEnums.ValueOf("Device_PRF_Len.Compact", DeviceId);
                }
                else if (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
                {
                    return DynEnums.ValueOf("Device_PRF_Len.Modular", DeviceId);
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// returns the length of the overload page
        /// </summary>
        public int Device_PDFLen
        {
            // Follows the same two-type rule as Device_PRFLen: Compact and Modular get their own
            // lengths, and every other type gets 0.
            get
            {
                if (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
                {
                    return DynEnums.ValueOf("Device_PDF_Len.Compact", DeviceId);
                }
                else if (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
                {
                    return DynEnums.ValueOf("Device_PDF_Len.Modular", DeviceId);
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// returns the length of the spm calculation parameter page
        /// </summary>
        public int Device_SMFLen
        {
            // Again only Compact and Modular have a length; SCP and Modular200 get 0 here.
            get
            {
                if (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
                {
                    return DynEnums.ValueOf("Device_SMF_Len.Compact", DeviceId);
                }
                else if (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
                {
                    return DynEnums.ValueOf("Device_SMF_Len.Modular", DeviceId);
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// returns the length of the programming page
        /// </summary>
        public int Device_ProgLen
        {
            // The programming page follows the same Compact-or-Modular rule, with 0 for all other
            // types.
            get
            {
                if (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
                {
                    return DynEnums.ValueOf("Device_Prog_Len.Compact", DeviceId);
                }
                else if (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
                {
                    return DynEnums.ValueOf("Device_Prog_Len.Modular", DeviceId);
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// returns the length of the PMT crc curve page
        /// </summary>
        public int Device_PMT_CRCLen
        {
            // Compact gets its own length, and Modular, Modular200 and SCP share the Modular one.
            // EncoderBox, DCS and Unknown get 0.
            get
            {
                if (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
                {
                    return DynEnums.ValueOf("Device_PMT_CRC_Len.Compact", DeviceId);
                }
                else if ((ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId) || ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId)) || ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId))
                {
                    return DynEnums.ValueOf("Device_PMT_CRC_Len.Modular", DeviceId);
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// returns the length of the PMT offset curve page
        /// </summary>
        public int Device_PMT_OFFSETLen
        {
            // Follows the same device grouping as Device_PMT_CRCLen.
            get
            {
                if (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
                {
                    return DynEnums.ValueOf("Device_PMT_OFFSET_Len.Compact", DeviceId);
                }
                else if ((ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId) || ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId)) || ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId))
                {
                    return DynEnums.ValueOf("Device_PMT_OFFSET_Len.Modular", DeviceId);
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// returns the length of the fram page
        /// </summary>
        public int Device_FRAMLen
        {
            // Uses the same grouping as the PMT lengths; the order of the three Modular-family
            // checks has no effect on the result.
            get
            {
                if (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
                {
                    return DynEnums.ValueOf("Device_FRAM_Len.Compact", DeviceId);
                }
                else if (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId) || ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId) || ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId))
                {
                    return DynEnums.ValueOf("Device_FRAM_Len.Modular", DeviceId);
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// returns the maximum packetsize of a send block
        /// </summary>
        public ushort MAX_DOWNLOADDATA
        {
            // Compact, EncoderBox and DCS share the Compact block size, and Modular, SCP and
            // Modular200 share the Modular one. Any other type, including Unknown, gets 0. The
            // looked-up int is cast down to ushort.
            get
            {
                if (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId) || ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.EncoderBox", DeviceId) || ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.DCS", DeviceId))
                {
                    return (ushort)DynEnums.ValueOf("MAX_DOWNLOADDATA.Compact", DeviceId);
                }
                else if (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId) || ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId) || ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId))
                {
                    return (ushort)DynEnums.ValueOf("MAX_DOWNLOADDATA.Modular", DeviceId);
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// returns the length of the firmware
        /// </summary>
        public int Device_FirmwareLen
        {
            // Compact and EncoderBox share the Compact firmware length, and DCS has its own.
            // Modular has a branch of its own, and SCP and Modular200 have a separate branch, but
            // both return the Modular length. Any other type gets 0.
            get
            {
                if (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId) || ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.EncoderBox", DeviceId))
                {
                    return DynEnums.ValueOf("Device_Firmware_Len.Compact", DeviceId);
                }
                else if (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
                {
                    return DynEnums.ValueOf("Device_Firmware_Len.Modular", DeviceId);
                }
                else if (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId) || ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId))
                {
                    // Looks up the same key as the Modular branch, so SCP and Modular200 report
                    // the same firmware length as Modular.
                    return DynEnums.ValueOf("Device_Firmware_Len.Modular", DeviceId);
                }
                else if (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.DCS", DeviceId))
                {
                    return DynEnums.ValueOf("Device_Firmware_Len.DCS", DeviceId);
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// sets the Diagnosis Device to
        /// </summary>
        public bool SetActiveDevice(int Device)
        {
            // Only Modular, SCP and EncoderBox get past this check. For Modular200, DCS, Compact
            // or Unknown it returns false without sending anything.
            if (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId) ||
                ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId) ||
                ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.EncoderBox", DeviceId)
                )
            {
                // FL_DIAGDEVICE0 is the starting value, so a Device outside 0 to 8, for example 9
                // or -1, is not rejected and selects device 0.
                Int32 actCommand = DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE0", DeviceId);

                switch (Device)
                {
                    case 0:
                        actCommand = DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE0", DeviceId);
                        break;
                    case 1:
                        actCommand = DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE1", DeviceId);
                        break;
                    case 2:
                        actCommand = DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE2", DeviceId);
                        break;
                    case 3:
                        actCommand = DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE3", DeviceId);
                        break;
                    case 4:
                        actCommand = DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE4", DeviceId);
                        break;
                    case 5:
                        actCommand = DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE5", DeviceId);
                        break;
                    case 6:
                        actCommand = DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE6", DeviceId);
                        break;
                    case 7:
                        actCommand = DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE7", DeviceId);
                        break;
                    case 8:
                        actCommand = DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE8", DeviceId);
                        break;
                }

                // SYSTEM_IDLE has to report Success before the selection is sent; otherwise false
                // is returned and no selection command goes out. Both commands pass 0 and
                // CurrentSendMode, not the 6 and 0 that the diagnostic reads pass.
                if (SendCommand(DynEnums.ValueOf("Command_Code.SYSTEM_IDLE", DeviceId), 0, CurrentSendMode).State == DynEnums.ValueOf("Command_State.Success", DeviceId))
                {
                    // The result reflects only the selection command, so it can be false even
                    // though SYSTEM_IDLE has already been sent successfully.
                    return SendCommand(actCommand, 0, CurrentSendMode).State == DynEnums.ValueOf("Command_State.Success", DeviceId);
                }
            }

            return false;
        }

        /// <summary>
        /// sets the Diagnosis Device to
        /// </summary>
        public bool SetActiveDeviceSCP(int Device)
        {

            // Unlike SetActiveDevice, this has no ConnectedDeviceType check and always addresses
            // the SCP device type. Device maps to a code the same way, and values outside 0 to 8
            // keep FL_DIAGDEVICE0.
            Int32 actCommand = DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE0", DeviceId);

            switch (Device)
            {
                case 0:
                    actCommand = DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE0", DeviceId);
                    break;
                case 1:
                    actCommand = DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE1", DeviceId);
                    break;
                case 2:
                    actCommand = DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE2", DeviceId);
                    break;
                case 3:
                    actCommand = DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE3", DeviceId);
                    break;
                case 4:
                    actCommand = DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE4", DeviceId);
                    break;
                case 5:
                    actCommand = DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE5", DeviceId);
                    break;
                case 6:
                    actCommand = DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE6", DeviceId);
                    break;
                case 7:
                    actCommand = DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE7", DeviceId);
                    break;
                case 8:
                    actCommand = DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE8", DeviceId);
                    break;
            }

            // The same idle-first rule applies: if SYSTEM_IDLE does not report Success, nothing
            // else is sent and the method returns false.
            if (SendCommand(DynEnums.ValueOf("Command_Code.SYSTEM_IDLE", DeviceId), 0, CurrentSendMode).State == DynEnums.ValueOf("Command_State.Success", DeviceId))
            {
                // The Command is built here, with the SCP device type and the chosen code, rather
                // than by SendCommand from a code. The 0, CurrentSendMode, DeviceId and false
                // arguments are passed in as they stand.
                Command act = new Command(DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId), actCommand, 0, CurrentSendMode, DeviceId, false);
                // Act is set from Command_Ack for this code and the SCP type before sending, so
                // the command carries that value when it goes out.
                act.Act = Command_Ack(actCommand, DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId), DeviceId);
                // Because the command is passed by reference, the State checked next is read from
                // the same object after SendCommand has handled it.
                SendCommand(ref act);
                return act.State == DynEnums.ValueOf("Command_State.Success", DeviceId);
            }


            return false;
        }



    }
}
