/*
 * Reads scope and diagnostic records from a connected device and turns each raw byte reply into a
 * typed structure for the caller. Every reader looks up a device-specific command code by name
 * through DynEnums.ValueOf with DeviceId. It then fetches the bytes through GetScopeData,
 * GetDiagData, GetGAMDiagData or SendCommand, copies them into a temporary unmanaged buffer, lets
 * Marshal.PtrToStructure lay them out as the requested type, and frees the buffer. The bool
 * readers return false and leave their ref argument untouched when no bytes arrive, while the
 * system-information properties return null or a cached value instead. The control-program table
 * readers pick a table with SetAccessIDSCP before fetching, and Get_AWL_Data and Get_AWL_FC_Data
 * keep both table variants in class fields so that a variant already held is not read again.
 */
using System;
using System.Runtime.InteropServices;
using static ConnectionClassLibrary.ConnectionConfig;
using AlneZo;

namespace ConnectionClassLibrary
{
    public partial class ConnectClass : Connection, IConnectClass
    {
        #region Scope Data

        /// <summary>
        /// Get Scope Data from device memory
        /// </summary>
        public bool Scope_ScopeMSCFilter(ref Scope_Filter_Typ ScopeFilter, Byte AchsNo)
        {
            // The axis-1 filter code is the default and is replaced only on a Compact device asked
            // for axis 2; any other device type, or any other AchsNo on a Compact (for example 1
            // or 3), keeps the axis-1 code.
            Int32 Code = DynEnums.ValueOf("Command_Code.FL_MSC1_ACHSE1FILTER", DeviceId);

            if (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
            {
                if (AchsNo == 2) Code = DynEnums.ValueOf("Command_Code.FL_MSC1_ACHSE2FILTER", DeviceId);
            }

            // A null reply means nothing usable came back; the method then returns false and
            // ScopeFilter keeps whatever value the caller passed in.
            Byte[] data = GetScopeData(Code);

            if (data != null)
            {
                // The bytes are staged in unmanaged memory because PtrToStructure reads from a
                // pointer; the buffer is sized from the reply rather than from the structure, so
                // the reply layout has to match Scope_Filter_Typ.
                IntPtr ptr = Marshal.AllocHGlobal(data.Length);
                Marshal.Copy(data, 0, ptr, data.Length);
                // PtrToStructure builds a new managed object from the buffer, so the buffer can be
                // freed on the next line without affecting ScopeFilter.
                ScopeFilter = (Scope_Filter_Typ)Marshal.PtrToStructure(ptr, typeof(Scope_Filter_Typ));
                Marshal.FreeHGlobal(ptr);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get Scope Data from device memory
        /// </summary>
        public bool Scope_ScopePSCFilter(ref Scope_Filter_Typ ScopeFilter, Byte AchsNo)
        {
            // This uses the same selection as the MSC reader, with the PSC axis-1 and axis-2
            // codes: only a Compact device with AchsNo equal to 2 reads the axis-2 record.
            Int32 Code = DynEnums.ValueOf("Command_Code.FL_PSC1_ACHSE1FILTER", DeviceId);

            if (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
            {
                if (AchsNo == 2) Code = DynEnums.ValueOf("Command_Code.FL_PSC1_ACHSE2FILTER", DeviceId);
            }

            Byte[] data = GetScopeData(Code);

            if (data != null)
            {
                IntPtr ptr = Marshal.AllocHGlobal(data.Length);
                Marshal.Copy(data, 0, ptr, data.Length);
                ScopeFilter = (Scope_Filter_Typ)Marshal.PtrToStructure(ptr, typeof(Scope_Filter_Typ));
                Marshal.FreeHGlobal(ptr);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get Scope Data from device memory
        /// </summary>
        public bool Scope_ScopeAnalog(ref Scope_Analog_Typ ScopeAnalog)
        {
            // This fixed code has no axis choice; the analog record goes through the same fetch,
            // copy, marshal and free sequence as the filter records.
            Int32 Code = DynEnums.ValueOf("Command_Code.FL_SCOPE_ANALOG", DeviceId);

            Byte[] data = GetScopeData(Code);

            if (data != null)
            {
                IntPtr ptr = Marshal.AllocHGlobal(data.Length);
                Marshal.Copy(data, 0, ptr, data.Length);
                ScopeAnalog = (Scope_Analog_Typ)Marshal.PtrToStructure(ptr, typeof(Scope_Analog_Typ));
                Marshal.FreeHGlobal(ptr);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get Scope Data from device memory
        /// </summary>
        public bool Scope_EncoderPass1SCP(ref Scope_EncoderPass1_SCP_Typ EncoderPass1, Byte AchsNo = 1)
        {
            // On success, EncoderPass1 is replaced by a new structure built from the pass-1
            // encoder reply; on a null reply it is left as passed.
            Int32 Code = DynEnums.ValueOf("Command_Code.FL_SCOPE_ENCODER_PASS1", DeviceId);

            Byte[] data = GetScopeData(Code);

            if (data != null)
            {
                IntPtr ptr = Marshal.AllocHGlobal(data.Length);
                Marshal.Copy(data, 0, ptr, data.Length);
                EncoderPass1 = (Scope_EncoderPass1_SCP_Typ)Marshal.PtrToStructure(ptr, typeof(Scope_EncoderPass1_SCP_Typ));
                Marshal.FreeHGlobal(ptr);
                return true;
            }
            return false;

        }

        /// <summary>
        /// Get Scope Data from device memory
        /// </summary>
        public bool Scope_EncoderPass1_EncoderBox(ref Scope_EncoderPass1_EncoderBox_Typ DataeEncoderPass1_EncoderBox)
        {
            // The axis-1 and axis-2 encoder box records use separate command codes and separate
            // structure types; this one pairs the ACHSE1 code with
            // Scope_EncoderPass1_EncoderBox_Typ.
            Int32 Code = AlneZo.DynEnums.ValueOf("Command_Code.FL_SCOPEENCODER_ACHSE1", DeviceId);

            Byte[] data = GetScopeData(Code);

            if (data != null)
            {
                IntPtr ptr = Marshal.AllocHGlobal(data.Length);
                Marshal.Copy(data, 0, ptr, data.Length);
                DataeEncoderPass1_EncoderBox = (Scope_EncoderPass1_EncoderBox_Typ)Marshal.PtrToStructure(ptr, typeof(Scope_EncoderPass1_EncoderBox_Typ));
                Marshal.FreeHGlobal(ptr);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get Scope Data from device memory
        /// </summary>
        public bool Scope_EncoderPass2_EncoderBox(ref Scope_EncoderPass2_EncoderBox_Typ DataeEncoderPass1_EncoderBox)
        {
            // This pairs the ACHSE2 code with Scope_EncoderPass2_EncoderBox_Typ, the second-axis
            // counterpart of the reader above.
            Int32 Code = AlneZo.DynEnums.ValueOf("Command_Code.FL_SCOPEENCODER_ACHSE2", DeviceId);

            Byte[] data = GetScopeData(Code);

            if (data != null)
            {
                IntPtr ptr = Marshal.AllocHGlobal(data.Length);
                Marshal.Copy(data, 0, ptr, data.Length);
                DataeEncoderPass1_EncoderBox = (Scope_EncoderPass2_EncoderBox_Typ)Marshal.PtrToStructure(ptr, typeof(Scope_EncoderPass2_EncoderBox_Typ));
                Marshal.FreeHGlobal(ptr);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get Scope Data from device memory
        /// </summary>
        public bool Scope_SLA_EncoderBox(ref Scope_SLA_EncoderBox_Typ DataeSLA_EncoderBox)
        {
            // The SLA encoder box record follows the same sequence and returns false with the
            // argument unchanged when GetScopeData returns null.
            Int32 Code = AlneZo.DynEnums.ValueOf("Command_Code.FL_SCSLA_EB", DeviceId);

            Byte[] data = GetScopeData(Code);

            if (data != null)
            {
                IntPtr ptr = Marshal.AllocHGlobal(data.Length);
                Marshal.Copy(data, 0, ptr, data.Length);
                DataeSLA_EncoderBox = (Scope_SLA_EncoderBox_Typ)Marshal.PtrToStructure(ptr, typeof(Scope_SLA_EncoderBox_Typ));
                Marshal.FreeHGlobal(ptr);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get Scope Data from device memory
        /// </summary>
        public bool Scope_EVCPosition(ref Scope_EVCPosition DataeEVCPosition)
        {
            // The EVC position and speed readers differ only in their command code
            // (SYSIF_CMD_SCOPE_COMMAND_POS versus SYSIF_CMD_SCOPE_COMMAND_VEL) and in the
            // structure type they fill.
            Int32 Code = DynEnums.ValueOf("Command_Code.SYSIF_CMD_SCOPE_COMMAND_POS", DeviceId);

            Byte[] data = GetScopeData(Code);

            if (data != null)
            {
                IntPtr ptr = Marshal.AllocHGlobal(data.Length);
                Marshal.Copy(data, 0, ptr, data.Length);
                DataeEVCPosition = (Scope_EVCPosition)Marshal.PtrToStructure(ptr, typeof(Scope_EVCPosition));
                Marshal.FreeHGlobal(ptr);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get Scope Data from device memory
        /// </summary>
        public bool Scope_EVCSpeed(ref Scope_EVCSpeed DataeEVCSpeed)
        {
            Int32 Code = DynEnums.ValueOf("Command_Code.SYSIF_CMD_SCOPE_COMMAND_VEL", DeviceId);

            Byte[] data = GetScopeData(Code);

            if (data != null)
            {
                IntPtr ptr = Marshal.AllocHGlobal(data.Length);
                Marshal.Copy(data, 0, ptr, data.Length);
                DataeEVCSpeed = (Scope_EVCSpeed)Marshal.PtrToStructure(ptr, typeof(Scope_EVCSpeed));
                Marshal.FreeHGlobal(ptr);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get Scope Data from device memory
        /// </summary>
        public bool Scope_SCU_MPM1(ref Scope_MPM_Typ DataeSCU_MPM, Int32 CurrentAxis)
        {
            // MPM1 and MPM2 fill the same Scope_MPM_Typ and differ only in the command code they
            // request from GetScopeData.
            Int32 Code = DynEnums.ValueOf("Command_Code.DS_DNLDATABLOCK_CRC", DeviceId);

            Byte[] data = GetScopeData(Code);

            if (data != null)
            {
                IntPtr ptr = Marshal.AllocHGlobal(data.Length);
                Marshal.Copy(data, 0, ptr, data.Length);
                DataeSCU_MPM = (Scope_MPM_Typ)Marshal.PtrToStructure(ptr, typeof(Scope_MPM_Typ));
                Marshal.FreeHGlobal(ptr);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get Scope Data from device memory
        /// </summary>
        public bool Scope_SCU_MPM2(ref Scope_MPM_Typ DataeSCU_MPM, Int32 CurrentAxis)
        {
            Int32 Code = DynEnums.ValueOf("Command_Code.DS_UPLDATABLOCK_INIT_CRC", DeviceId);

            Byte[] data = GetScopeData(Code);

            if (data != null)
            {
                IntPtr ptr = Marshal.AllocHGlobal(data.Length);
                Marshal.Copy(data, 0, ptr, data.Length);
                DataeSCU_MPM = (Scope_MPM_Typ)Marshal.PtrToStructure(ptr, typeof(Scope_MPM_Typ));
                Marshal.FreeHGlobal(ptr);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get Scope Data from device memory
        /// </summary>
        public bool Scope_SWM(ref Scope_SWM_Typ DataeSWM)
        {
            // The SWM record is fetched with FL_SCOPE_SARC_SWM and marshalled like the other scope
            // records.
            Int32 Code = DynEnums.ValueOf("Command_Code.FL_SCOPE_SARC_SWM", DeviceId);

            Byte[] data = GetScopeData(Code);

            if (data != null)
            {
                IntPtr ptr = Marshal.AllocHGlobal(data.Length);
                Marshal.Copy(data, 0, ptr, data.Length);
                DataeSWM = (Scope_SWM_Typ)Marshal.PtrToStructure(ptr, typeof(Scope_SWM_Typ));
                Marshal.FreeHGlobal(ptr);
                return true;
            }
            return false;
        }

        #endregion Scope Data

        #region Diagnostics Data

        /// <summary>
        /// Get Diagnostic Data from device memory
        /// </summary>
        public bool Diag_AlarmMuting(ref GAMDiagnosis_Typ GAMData)
        {
            // Unlike the other diagnostic readers, this one passes no command code, so the choice
            // of request is made entirely inside GetGAMDiagData.
            Byte[] data = GetGAMDiagData();

            if (data != null)
            {
                IntPtr ptr = Marshal.AllocHGlobal(data.Length);
                Marshal.Copy(data, 0, ptr, data.Length);
                GAMData = (GAMDiagnosis_Typ)Marshal.PtrToStructure(ptr, typeof(GAMDiagnosis_Typ));
                Marshal.FreeHGlobal(ptr);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get Diagnostic Data from device memory
        /// </summary>
        public bool Diag_PicEncoderPass1(ref PicEncoderPass1s_Typ PicEncoderPass1)
        {
            // The number passed with the code is a second GetDiagData argument that is fixed per
            // reader; readers that share a command code pass different values, as the process-data
            // readers below do.
            Byte[] data = GetDiagData(DynEnums.ValueOf("Command_Code.FL_PASS1_PICENCODER", DeviceId), 60);
            if (data != null)
            {
                IntPtr ptr = Marshal.AllocHGlobal(data.Length);
                Marshal.Copy(data, 0, ptr, data.Length);
                PicEncoderPass1 = (PicEncoderPass1s_Typ)Marshal.PtrToStructure(ptr, typeof(PicEncoderPass1s_Typ));
                Marshal.FreeHGlobal(ptr);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get Diagnostic Data from device memory
        /// </summary>
        public bool Diag_ProcessData_Compact(ref ProzessabbildA_Compact_Typ ProcessData_Compact)
        {
            // Several readers share FL_PROZESSDATA: this one and the EncoderBox reader pass 220,
            // Compact_EX passes 230, Modular passes 820, and SCP passes a value defined per
            // device. The caller picks the reader, and with it the structure, that fits the
            // connected device.
            Byte[] data = GetDiagData(DynEnums.ValueOf("Command_Code.FL_PROZESSDATA", DeviceId), 220);
            if (data != null)
            {
                IntPtr ptr = Marshal.AllocHGlobal(data.Length);
                Marshal.Copy(data, 0, ptr, data.Length);
                ProcessData_Compact = (ProzessabbildA_Compact_Typ)Marshal.PtrToStructure(ptr, typeof(ProzessabbildA_Compact_Typ));
                Marshal.FreeHGlobal(ptr);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get Diagnostic Data from device memory
        /// </summary>
        public bool Diag_ProcessData_DCS(ref ProzessabbildA_DCS_Typ ProcessData_DCS)
        {
            // This reader sends FL_PROG_CRC with 48, while Flash_PROG_CRC sends the same code with
            // 60 and maps the reply to SP100ProgramCRC_Typ.
            Byte[] data = GetDiagData(DynEnums.ValueOf("Command_Code.FL_PROG_CRC", DeviceId), 48);
            if (data != null)
            {
                IntPtr ptr = Marshal.AllocHGlobal(data.Length);
                Marshal.Copy(data, 0, ptr, data.Length);
                ProcessData_DCS = (ProzessabbildA_DCS_Typ)Marshal.PtrToStructure(ptr, typeof(ProzessabbildA_DCS_Typ));
                Marshal.FreeHGlobal(ptr);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get Diagnostic Data from device memory
        /// </summary>
        public bool Diag_ProcessData_Compact_EX(ref ProzessabbildA_Compact_Typ_EX ProcessData_Compact)
        {
            // This uses the same code as the Compact reader but passes 230 and lays the reply out
            // as the extended _EX structure.
            Byte[] data = GetDiagData(DynEnums.ValueOf("Command_Code.FL_PROZESSDATA", DeviceId), 230);
            if (data != null)
            {
                IntPtr ptr = Marshal.AllocHGlobal(data.Length);
                Marshal.Copy(data, 0, ptr, data.Length);
                ProcessData_Compact = (ProzessabbildA_Compact_Typ_EX)Marshal.PtrToStructure(ptr, typeof(ProzessabbildA_Compact_Typ_EX));
                Marshal.FreeHGlobal(ptr);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get Diagnostic Data from device memory
        /// </summary>
        public bool Diag_ProcessData_Modular(ref ProzessabbildA_Modular_Typ ProcessData_Modular)
        {
            // The Modular variant passes 820, the largest fixed value among the process-data
            // readers.
            Byte[] data = GetDiagData(DynEnums.ValueOf("Command_Code.FL_PROZESSDATA", DeviceId), 820);
            if (data != null)
            {
                IntPtr ptr = Marshal.AllocHGlobal(data.Length);
                Marshal.Copy(data, 0, ptr, data.Length);
                ProcessData_Modular = (ProzessabbildA_Modular_Typ)Marshal.PtrToStructure(ptr, typeof(ProzessabbildA_Modular_Typ));
                Marshal.FreeHGlobal(ptr);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Upload all AWL Data
        /// </summary>
        public void Get_AWL_Data()
        {
            // Nothing is uploaded while the device is in the Stop state; this check also keeps the
            // wait form from appearing when Diag_AWL_SCP would return false anyway.
            if (Device_State == DynEnums.ValueOf("Device_State.Stop", DeviceId)) return;

            Int32 System = ConnectedDeviceType;

            // Only the SCP and Modular200 device types reach the upload; for any other type the
            // method returns without touching the cached tables.
            if (System == DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId) || System == DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId))
            {
                // Both tables are kept in fields, and when both are already present no request is
                // sent and no wait form is shown.
                if (AWL_SCP != null && AWL_Trans_SCP != null) return;

                // The wait form stays visible across both uploads and is hidden only after the
                // second one.
                _waitForm.Show();
                // Each table is fetched only while its field is still null. The first call uses
                // the default Original=true (access ID 1) and the second uses Original=false
                // (access ID 2). A failed read leaves the field null, so the next call retries it.
                // For example, with AWL_SCP held and AWL_Trans_SCP null, only the second fetch
                // runs.
                if (AWL_SCP == null && Diag_AWL_SCP(ref AWL_SCP) == false) AWL_SCP = null;
                if (AWL_Trans_SCP == null && Diag_AWL_SCP(ref AWL_Trans_SCP, false) == false) AWL_Trans_SCP = null;
                _waitForm.Hide();
            }
        }

        /// <summary>
        /// Upload all AWL Data FC
        /// </summary>
        public void Get_AWL_FC_Data()
        {
            // This follows the same flow as Get_AWL_Data, but for the FC tables read through
            // Diag_AWL_FC_SCP.
            if (Device_State == DynEnums.ValueOf("Device_State.Stop", DeviceId)) return;

            Int32 System = ConnectedDeviceType;

            if (System == DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId) || System == DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId))
            {
                // The early return here applies only when both FC tables are already cached.
                if (AWL_SCP_FC != null && AWL_Trans_SCP_FC != null) return;

                _waitForm.Show();
                // Original=true selects access ID 3 and false selects access ID 4; a failed read
                // leaves the field null for the next call to retry.
                if (AWL_SCP_FC == null && Diag_AWL_FC_SCP(ref AWL_SCP_FC) == false) AWL_SCP_FC = null;
                if (AWL_Trans_SCP_FC == null && Diag_AWL_FC_SCP(ref AWL_Trans_SCP_FC, false) == false) AWL_Trans_SCP_FC = null;
                _waitForm.Hide();
            }
        }

        /// <summary>
        /// Get Diagnostic Data from device memory
        /// </summary>
        public bool Diag_ProcessData_SCP(ref ProzessabbildA_SCP_Typ ProcessData_SCP)
        {
            // The second argument is not fixed here: the Device_MAX_PROZESSDIAG2.Length entry is
            // looked up for DeviceId and converted with Convert.ToInt32, so it follows the device
            // definition.
            Byte[] data = GetDiagData(DynEnums.ValueOf("Command_Code.FL_PROZESSDATA", DeviceId), Convert.ToInt32(DynEnums.ValueOf("Device_MAX_PROZESSDIAG2.Length", DeviceId)));
            if (data != null)
            {
                IntPtr ptr = Marshal.AllocHGlobal(data.Length);
                Marshal.Copy(data, 0, ptr, data.Length);
                ProcessData_SCP = (ProzessabbildA_SCP_Typ)Marshal.PtrToStructure(ptr, typeof(ProzessabbildA_SCP_Typ));
                Marshal.FreeHGlobal(ptr);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get Diagnostic Data from device memory
        /// </summary>
        public bool Diag_ProcessData_EncoderBox(ref ProzessabbildA_EncoderBox_Typ PI_EncoderBox)
        {
            // This uses the same code and argument as Diag_ProcessData_Compact (FL_PROZESSDATA,
            // 220) but marshals the reply into the EncoderBox type.
            Byte[] data = GetDiagData(DynEnums.ValueOf("Command_Code.FL_PROZESSDATA", DeviceId), 220);
            if (data != null)
            {
                IntPtr ptr = Marshal.AllocHGlobal(data.Length);
                Marshal.Copy(data, 0, ptr, data.Length);
                PI_EncoderBox = (ProzessabbildA_EncoderBox_Typ)Marshal.PtrToStructure(ptr, typeof(ProzessabbildA_EncoderBox_Typ));
                Marshal.FreeHGlobal(ptr);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get Diagnostic Data from device memory
        /// </summary>
        public bool Diag_AWL_SCP(ref SMX100_PLC_TYP AWL, Boolean Original = true)
        {
            // Transmit_State is set to Diagnosis before the Stop check, so it changes even when
            // the call returns false.
            Transmit_State = DynEnums.ValueOf("Transmit_State.Diagnosis", DeviceId);
            // Wenn das Gerät im Paramtermodus ist, wird nichts gelesen
            if (Device_State == DynEnums.ValueOf("Device_State.Stop", DeviceId)) return false;

            // The access ID is the only thing that differs between the two variants, since both
            // request DL_PROZESSABBILD_TABLE with 24008. ID 1 is set for Original and 2 otherwise,
            // and it is set before the request so that it applies to that request.
            if (Original)
                SetAccessIDSCP(1);
            else
                SetAccessIDSCP(2);

            Byte[] data = GetDiagData(DynEnums.ValueOf("Command_Code.DL_PROZESSABBILD_TABLE", DeviceId), 24008);
            if (data != null)
            {
                IntPtr ptr = Marshal.AllocHGlobal(data.Length);
                Marshal.Copy(data, 0, ptr, data.Length);
                AWL = (SMX100_PLC_TYP)Marshal.PtrToStructure(ptr, typeof(SMX100_PLC_TYP));
                Marshal.FreeHGlobal(ptr);
                // Wait(40) runs only after a successful read, before true is returned; a null
                // reply returns false at once without waiting.
                Wait(40);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get Diagnostic Data from device memory
        /// </summary>
        public bool Diag_AWL_FC_SCP(ref SMX100_PLC_FC_TYP AWL, Boolean Original = true)
        {
            Transmit_State = DynEnums.ValueOf("Transmit_State.Diagnosis", DeviceId);
            // Wenn das Gerät im Paramtermodus ist, wird nichts gelesen
            if (Device_State == DynEnums.ValueOf("Device_State.Stop", DeviceId)) return false;

            // In this FC variant, access IDs 3 and 4 take the place of 1 and 2. The command code
            // and argument stay the same, and the reply is laid out as SMX100_PLC_FC_TYP.
            if (Original)
                SetAccessIDSCP(3);
            else
                SetAccessIDSCP(4);

            Byte[] data = GetDiagData(DynEnums.ValueOf("Command_Code.DL_PROZESSABBILD_TABLE", DeviceId), 24008);
            if (data != null)
            {
                IntPtr ptr = Marshal.AllocHGlobal(data.Length);
                Marshal.Copy(data, 0, ptr, data.Length);
                AWL = (SMX100_PLC_FC_TYP)Marshal.PtrToStructure(ptr, typeof(SMX100_PLC_FC_TYP));
                Marshal.FreeHGlobal(ptr);
                Wait(40);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get Diagnostic Data from device memory
        /// </summary>
        public bool Diag_LogBookData_SCP(ref LogBook_SCP_Typ LogBook_SCP)
        {
            // The logbook, field bus and SDDC readers all pass 60 but use different command codes,
            // and none of them waits after a successful read.
            Byte[] data = GetDiagData(DynEnums.ValueOf("Command_Code.FL_PASS1_PT", DeviceId), 60);
            if (data != null)
            {
                IntPtr ptr = Marshal.AllocHGlobal(data.Length);
                Marshal.Copy(data, 0, ptr, data.Length);
                LogBook_SCP = (LogBook_SCP_Typ)Marshal.PtrToStructure(ptr, typeof(LogBook_SCP_Typ));
                Marshal.FreeHGlobal(ptr);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get Diagnostic Data from device memory
        /// </summary>
        public bool Diag_FBusData_SCP(ref FBus_SCP_Typ FBus_SCP)
        {
            Byte[] data = GetDiagData(DynEnums.ValueOf("Command_Code.DS_DATADNLOAD_FRAM", DeviceId), 60);
            if (data != null)
            {
                IntPtr ptr = Marshal.AllocHGlobal(data.Length);
                Marshal.Copy(data, 0, ptr, data.Length);
                FBus_SCP = (FBus_SCP_Typ)Marshal.PtrToStructure(ptr, typeof(FBus_SCP_Typ));
                Marshal.FreeHGlobal(ptr);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get Diagnostic Data from device memory
        /// </summary>
        public bool Diag_SDDCData_Modular(ref SDDC_Modular_Typ SDDC_Modular)
        {
            Byte[] data = GetDiagData(DynEnums.ValueOf("Command_Code.FL_DIAG_SDDC", DeviceId), 60);
            if (data != null)
            {
                IntPtr ptr = Marshal.AllocHGlobal(data.Length);
                Marshal.Copy(data, 0, ptr, data.Length);
                SDDC_Modular = (SDDC_Modular_Typ)Marshal.PtrToStructure(ptr, typeof(SDDC_Modular_Typ));
                Marshal.FreeHGlobal(ptr);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get Diagnostic Data from device memory
        /// </summary>
        public bool Diag_SMMCData(ref T_SMMC_DIAG SMMC)
        {
            // This sends the same FL_DIAG_SDDC request with 60 as Diag_SDDCData_Modular, but lays
            // the reply out as T_SMMC_DIAG and, unlike that reader, calls Wait(40) after a
            // successful read.
            Byte[] data = GetDiagData(DynEnums.ValueOf("Command_Code.FL_DIAG_SDDC", DeviceId), 60);
            if (data != null)
            {
                // SDDC-Daten da
                IntPtr ptr = Marshal.AllocHGlobal(data.Length);
                Marshal.Copy(data, 0, ptr, data.Length);
                SMMC = (T_SMMC_DIAG)Marshal.PtrToStructure(ptr, typeof(T_SMMC_DIAG));
                Marshal.FreeHGlobal(ptr);
                Wait(40);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get Diagnostic Data from device memory
        /// </summary>
        public bool Flash_PROG_CRC(ref SP100ProgramCRC_Typ ProgramCRC)
        {
            // This sends the same code as Diag_ProcessData_DCS and the DCS system-info property,
            // here with 60, and maps the reply to the program CRC structure.
            Byte[] data = GetDiagData(DynEnums.ValueOf("Command_Code.FL_PROG_CRC", DeviceId), 60);
            if (data != null)
            {
                IntPtr ptr = Marshal.AllocHGlobal(data.Length);
                Marshal.Copy(data, 0, ptr, data.Length);
                ProgramCRC = (SP100ProgramCRC_Typ)Marshal.PtrToStructure(ptr, typeof(SP100ProgramCRC_Typ));
                Marshal.FreeHGlobal(ptr);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Ermittelt von der Anlage Systeminformationen des Compact-Sensors
        /// </summary>
        public SystemInfo_Compact_Typ Diag_SystemInfo_Compact
        {
            get
            {
                // The result is null on every path except a successful reply: when not connected,
                // when the request is already queued, and when the command fails.
                SystemInfo_Compact_Typ result = null;

                if (DynEnums.ValueOf("Connect_State.Connected", DeviceId) != Connection_State)
                {
                    return result;
                }

                // If an FL_SYSTEM_INFO command is already queued, no second one is sent and null
                // is returned instead of waiting for the queued one.
                if (IsCommandQeued(DynEnums.ValueOf("Command_Code.FL_SYSTEM_INFO", DeviceId)) == false)
                {
                    Command Result;
                    // The reply is accepted only when its State equals Command_State.Success, and
                    // the unmanaged buffer is sized from the received packet's data.
                    Result = SendCommand(DynEnums.ValueOf("Command_Code.FL_SYSTEM_INFO", DeviceId), 6, 0);

                    if (Result.State == DynEnums.ValueOf("Command_State.Success", DeviceId))
                    {
                        IntPtr ptr = Marshal.AllocHGlobal(Result.RecievePacket.Data.Length);
                        Marshal.Copy(Result.RecievePacket.Data, 0, ptr, Result.RecievePacket.Data.Length);
                        result = (SystemInfo_Compact_Typ)Marshal.PtrToStructure(ptr, typeof(SystemInfo_Compact_Typ));
                        Marshal.FreeHGlobal(ptr);
                        Wait(40);
                        // Reading this property has a side effect: each successful read copies the
                        // four firmware version parts into CurrentFirmware.
                        CurrentFirmware.Firm_V1 = result.Firm_V1;
                        CurrentFirmware.Firm_V2 = result.Firm_V2;
                        CurrentFirmware.Firm_V3 = result.Firm_V3;
                        CurrentFirmware.Firm_V4 = result.Firm_V4;
                    }
                    Result = null;
                }
                return result;
            }
        }

        /// <summary>
        /// Ermittelt von der Anlage Systeminformationen des SP100 DCS-Sensors
        /// </summary>
        public SystemInfo_DCS_Typ Diag_SystemInfo_DCS
        {
            get
            {
                // When an emulator is connected, the property returns null before any connection
                // or queue check, so no request is sent.
                if (isEmulatorConnected() == true) return null;

                SystemInfo_DCS_Typ result = null;

                if (DynEnums.ValueOf("Connect_State.Connected", DeviceId) != Connection_State)
                {
                    return result;
                }

                // The DCS system info is requested with FL_PROG_CRC rather than FL_SYSTEM_INFO,
                // and the queue check uses the same code.
                if (IsCommandQeued(DynEnums.ValueOf("Command_Code.FL_PROG_CRC", DeviceId)) == false)
                {
                    Command Result;
                    Result = SendCommand(DynEnums.ValueOf("Command_Code.FL_PROG_CRC", DeviceId), 6, 0);

                    if (Result.State == DynEnums.ValueOf("Command_State.Success", DeviceId))
                    {
                        IntPtr ptr = Marshal.AllocHGlobal(Result.RecievePacket.Data.Length);
                        Marshal.Copy(Result.RecievePacket.Data, 0, ptr, Result.RecievePacket.Data.Length);
                        result = (SystemInfo_DCS_Typ)Marshal.PtrToStructure(ptr, typeof(SystemInfo_DCS_Typ));
                        Marshal.FreeHGlobal(ptr);
                        Wait(40);
                        // As with the Compact property, a successful read overwrites
                        // CurrentFirmware with the four version parts from the reply.
                        CurrentFirmware.Firm_V1 = result.Firm_V1;
                        CurrentFirmware.Firm_V2 = result.Firm_V2;
                        CurrentFirmware.Firm_V3 = result.Firm_V3;
                        CurrentFirmware.Firm_V4 = result.Firm_V4;
                    }
                    Result = null;
                }
                return result;
            }
        }

        /// <summary>
        /// Ermittelt von der Anlage Systeminformationen des Modular200-Sensors
        /// </summary>
        public SystemInfo_Modular_Typ Diag_SystemInfo_Modular
        {
            get
            {
                // Unlike the Compact and DCS properties, this one stores its result in the
                // SystemInfo field. When the device is not connected, the request is already
                // queued, or the command fails, it returns whatever that field last held.
                if (DynEnums.ValueOf("Connect_State.Connected", DeviceId) != Connection_State)
                {
                    return SystemInfo;
                }

                if (IsCommandQeued(DynEnums.ValueOf("Command_Code.FL_SYSTEM_INFO", DeviceId)) == false)
                {
                    Command Result;
                    Result = SendCommand(DynEnums.ValueOf("Command_Code.FL_SYSTEM_INFO", DeviceId), 6, 0);

                    if (Result.State == DynEnums.ValueOf("Command_State.Success", DeviceId))
                    {
                        IntPtr ptr = Marshal.AllocHGlobal(Result.RecievePacket.Data.Length);
                        Marshal.Copy(Result.RecievePacket.Data, 0, ptr, Result.RecievePacket.Data.Length);
                        // A successful reply replaces the stored SystemInfo before the firmware
                        // parts are copied from it.
                        SystemInfo = (SystemInfo_Modular_Typ)Marshal.PtrToStructure(ptr, typeof(SystemInfo_Modular_Typ));
                        Marshal.FreeHGlobal(ptr);
                        Wait(40);
                        // Any exception while copying the firmware parts is swallowed, so the
                        // property still returns the freshly read SystemInfo.
                        try
                        {
                            CurrentFirmware.Firm_V1 = SystemInfo.Firm_V1;
                            CurrentFirmware.Firm_V2 = SystemInfo.Firm_V2;
                            CurrentFirmware.Firm_V3 = SystemInfo.Firm_V3;
                            CurrentFirmware.Firm_V4 = SystemInfo.Firm_V4;
                        }
                        catch { }
                    }
                    Result = null;
                }
                return SystemInfo;
            }
        }

        #endregion Diagnostics Data
    }
}
