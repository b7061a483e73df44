/*
 * Reads diagnostic scope snapshots from the connected device and turns each raw byte reply into a
 * typed ConnectionConfig struct. Every request first resolves a symbolic command name into an
 * Int32 code through AlneZo.DynEnums.ValueOf with this.DeviceId. It then fetches the reply bytes
 * with GetScopeData, or with GetScopeDataSCP for the KRS robot requests, and returns false when
 * the fetch yields null. A non-null reply is copied into a temporary unmanaged buffer, read back
 * with Marshal.PtrToStructure into the caller's ref parameter, and the buffer is freed before true
 * is returned. Three requests choose their command from ConnectedDeviceType and an axis number,
 * and the ESS request also keeps LastAccessID_ESS so that SetAccessID is sent only when the
 * addressed ID changes.
 */
using System;
using System.Windows.Forms;

using System.Runtime.InteropServices;


namespace ConnectionClassLibrary
{
    public partial class ConnectClass
    {


        #region Scope Requests



        /// <summary>
        /// Fills Data with the SLS scope in the DSMD struct layout, using the FL_SCOPE_SLS_SCP
        /// command. The return value tells the caller whether Data was written at all.
        /// </summary>
        public bool Scope_SLS_DSMD(
            ref ConnectionConfig.Scope_SLS_DSMD_Typ Data,
            byte AccessID = 1)
        {
            // The code is resolved against this.DeviceId rather than written as a literal, so the
            // number that is sent depends on the device the lookup is keyed to.
            Int32 Offset = AlneZo.DynEnums.ValueOf("Command_Code.FL_SCOPE_SLS_SCP", this.DeviceId);

            // GetScopeData performs the actual request, and a null result is the only failure this
            // method checks for.
            byte[] TempArray = GetScopeData(Offset);
            if (TempArray != null)
            {
                // PtrToStructure reads from unmanaged memory, so the managed reply is staged in a
                // buffer of exactly TempArray.Length bytes. The marshalling layout of the target
                // struct then decides which bytes land in which field.
                System.IntPtr ptr = Marshal.AllocHGlobal(TempArray.Length);
                Marshal.Copy(TempArray, 0, ptr, TempArray.Length);

                // Replaces the caller's struct as a whole, so no field keeps its earlier value.
                Data = (ConnectionConfig.Scope_SLS_DSMD_Typ)Marshal.PtrToStructure(ptr, typeof(ConnectionConfig.Scope_SLS_DSMD_Typ));

                // The struct returned by PtrToStructure no longer depends on ptr, so the buffer
                // can be released before returning.
                Marshal.FreeHGlobal(ptr);
                return true;
            }

            // On a null reply Data is left exactly as the caller passed it in, so callers must
            // test the result before reading Data.
            return false;
        }

        /// <summary>
        /// Follows the same fetch, stage, marshal and free sequence as Scope_SLS_DSMD, but sends
        /// FL_SCOPE_SCA_SCP and reads into the Scope_SCA_DSMD_Typ layout.
        /// </summary>
        public bool Scope_SCA_DSMD(
            ref ConnectionConfig.Scope_SCA_DSMD_Typ Data,
            byte AccessID = 1)
        {
            Int32 Offset = AlneZo.DynEnums.ValueOf("Command_Code.FL_SCOPE_SCA_SCP", this.DeviceId);

            // A null reply skips the marshalling block and ends in return false, leaving Data
            // untouched.
            byte[] TempArray = GetScopeData(Offset);
            if (TempArray != null)
            {
                System.IntPtr ptr = Marshal.AllocHGlobal(TempArray.Length);
                Marshal.Copy(TempArray, 0, ptr, TempArray.Length);

                Data = (ConnectionConfig.Scope_SCA_DSMD_Typ)Marshal.PtrToStructure(ptr, typeof(ConnectionConfig.Scope_SCA_DSMD_Typ));

                Marshal.FreeHGlobal(ptr);
                return true;
            }

            return false;
        }


        /// <summary>
        /// SCP-Data: Scope_SLS_SCA
        /// This function retrieves SLS or SCA diagnostics data
        /// </summary>
        /// <param name="Data">Returns a populated struct of the type Scope_SLS_SCA_SCP_Typ</param>
        /// <param name="AccessID">As ModularSMX-Devices could have more than one SMX_Compact device connected, the AccessID addresses the respective SMX_Compact device.
        ///                        The call will be executed by the selected ModularSMX with the selected communication port number (= AccessID)</param>
        public bool Scope_SLS_SCP(
            ref ConnectionConfig.Scope_SLS_SCA_SCP_Typ Data,
            byte AccessID = 1)
        {
            // Resolves the SLS command here and passes it, together with AccessID, to the shared
            // Scope_SLS_SCA_SCP routine, which fills the common Scope_SLS_SCA_SCP_Typ struct and
            // supplies the return value.
            return Scope_SLS_SCA_SCP(ref Data, AlneZo.DynEnums.ValueOf("Command_Code.FL_SCOPE_SLS_SCP", this.DeviceId), AccessID);
        }
        /// <summary>
        /// SCP-Data: Scope_SLS_SCA
        /// This function retrieves SLS or SCA diagnostics data
        /// </summary>
        /// <param name="Data">Returns a populated struct of the type Scope_SLS_SCA_SCP_Typ</param>
        /// <param name="AccessID">As ModularSMX-Devices could have more than one SMX_Compact device connected, the AccessID addresses the respective SMX_Compact device.
        ///                        The call will be executed by the selected ModularSMX with the selected communication port number (= AccessID)</param>
        public bool Scope_SCA_SCP(
            ref ConnectionConfig.Scope_SLS_SCA_SCP_Typ Data,
            byte AccessID = 1)
        {
            // Identical to Scope_SLS_SCP except for the command passed on, so the same struct type
            // receives the SCA reply instead of the SLS reply.
            return Scope_SLS_SCA_SCP(ref Data, AlneZo.DynEnums.ValueOf("Command_Code.FL_SCOPE_SCA_SCP", this.DeviceId), AccessID);
        }
        /// <summary>
        /// SCP-Data: Scope_SCA_Position
        /// This function retrieves SCA Position diagnostics data
        /// </summary>
        /// <param name="Data">Returns a populated struct of the type Scope_SCAPos_SCP_Typ</param>
        public bool Scope_SCA_Position_SCP(
            ref ConnectionConfig.Scope_SCAPos_SCP_Typ Data,
            byte AccessID = 1)
        {
            // Sends FL_SCOPE_SCA_Pos_SCP and reads the reply as Scope_SCAPos_SCP_Typ.
            Int32 Offset = AlneZo.DynEnums.ValueOf("Command_Code.FL_SCOPE_SCA_Pos_SCP", this.DeviceId);

            // The fetch goes through GetScopeData, so this request follows the same path as the
            // SLS and SCA requests above.
            byte[] TempArray = GetScopeData(Offset);
            if (TempArray != null)
            {
                System.IntPtr ptr = Marshal.AllocHGlobal(TempArray.Length);
                Marshal.Copy(TempArray, 0, ptr, TempArray.Length);

                Data = (ConnectionConfig.Scope_SCAPos_SCP_Typ)Marshal.PtrToStructure(ptr, typeof(ConnectionConfig.Scope_SCAPos_SCP_Typ));

                Marshal.FreeHGlobal(ptr);
                return true;
            }
            return false;
        }

        /// <summary>
        /// SCP-Data: Scope_SCA_Position
        /// This function retrieves SCA Position diagnostics data
        /// </summary>
        /// <param name="Data">Returns a populated struct of the type Scope_SCAPos_DSMD_Typ</param>
        public bool Scope_SCA_Position_DSMD(
           ref ConnectionConfig.Scope_SCAPos_DSMD_Typ Data,
           byte AccessID = 1)
        {
            // Sends the same FL_SCOPE_SCA_Pos_SCP command as Scope_SCA_Position_SCP. The two
            // methods differ only in the struct layout the reply bytes are read into.
            Int32 Offset = AlneZo.DynEnums.ValueOf("Command_Code.FL_SCOPE_SCA_Pos_SCP", this.DeviceId);

            byte[] TempArray = GetScopeData(Offset);
            if (TempArray != null)
            {
                System.IntPtr ptr = Marshal.AllocHGlobal(TempArray.Length);
                Marshal.Copy(TempArray, 0, ptr, TempArray.Length);

                // The DSMD layout is applied to the reply bytes. Any difference from the SCP
                // variant comes from the struct definition alone.
                Data = (ConnectionConfig.Scope_SCAPos_DSMD_Typ)Marshal.PtrToStructure(ptr, typeof(ConnectionConfig.Scope_SCAPos_DSMD_Typ));

                Marshal.FreeHGlobal(ptr);
                return true;
            }

            return false;
        }


        /// <summary>
        /// SCP-Data: Scope_SCA_SOS_Data
        /// This function retrieves SCA SOS diagnostics data
        /// </summary>
        /// <param name="Data">Returns a populated struct of the type Scope_SOS_SCP_Typ</param>
        public bool Scope_SOS_SCP(
            ref ConnectionConfig.Scope_SOS_SCP_Typ Data,
            byte AccessID = 1)
        {
            // Sends FL_SCOPE_SOS_SCP and reads the reply as Scope_SOS_SCP_Typ, with a false return
            // when no reply arrives.
            Int32 Offset = AlneZo.DynEnums.ValueOf("Command_Code.FL_SCOPE_SOS_SCP", this.DeviceId);

            byte[] TempArray = GetScopeData(Offset);
            if (TempArray != null)
            {
                System.IntPtr ptr = Marshal.AllocHGlobal(TempArray.Length);
                Marshal.Copy(TempArray, 0, ptr, TempArray.Length);

                Data = (ConnectionConfig.Scope_SOS_SCP_Typ)Marshal.PtrToStructure(ptr, typeof(ConnectionConfig.Scope_SOS_SCP_Typ));

                Marshal.FreeHGlobal(ptr);
                return true;
            }

            return false;
        }

        /// <summary>
        /// SCP-Data: Scope_SCA_SOS_Data
        /// This function retrieves SCA SOS diagnostics data
        /// </summary>
        /// <param name="Data">Returns a populated struct of the type Scope_SOS_DSMD_Typ</param>
        public bool Scope_SOS_DSMD(
           ref ConnectionConfig.Scope_SOS_DSMD_Typ Data,
           byte AccessID = 1)
        {
            // Uses the same FL_SCOPE_SOS_SCP command as Scope_SOS_SCP but marshals into
            // Scope_SOS_DSMD_Typ, so the request sent is identical and only the field mapping
            // differs.
            Int32 Offset = AlneZo.DynEnums.ValueOf("Command_Code.FL_SCOPE_SOS_SCP", this.DeviceId);

            byte[] TempArray = GetScopeData(Offset);
            if (TempArray != null)
            {
                System.IntPtr ptr = Marshal.AllocHGlobal(TempArray.Length);
                Marshal.Copy(TempArray, 0, ptr, TempArray.Length);

                Data = (ConnectionConfig.Scope_SOS_DSMD_Typ)Marshal.PtrToStructure(ptr, typeof(ConnectionConfig.Scope_SOS_DSMD_Typ));

                Marshal.FreeHGlobal(ptr);
                return true;
            }

            return false;
        }













        /// <summary>
        /// SCP-Data: Scope_Robot_Axis
        ///This function retrieves Robot angles [°] ​on robot axes
        /// </summary>
        /// <param name="Data">Returns a populated struct of the type Scope_RobotAxis_Typ</param>
        public bool Scope_RobotAxis_SCP(
            ref ConnectionConfig.Scope_RobotAxis_Typ Data)
        {
        // The KRS robot requests from here on take no AccessID parameter and fetch through
        // GetScopeDataSCP instead of GetScopeData. The null check and the marshalling steps are
        // unchanged.
        Int32 Offset = AlneZo.DynEnums.ValueOf("Command_Code.FL_SCOPE_KRS_ROBOTAXIS", this.DeviceId);

        // GetScopeDataSCP plays the same role as GetScopeData: its null result is the failure
        // signal, and a non-null array is taken as the raw struct bytes.
        byte[] TempArray = GetScopeDataSCP(Offset);
           if (TempArray != null)
            {
                System.IntPtr ptr = Marshal.AllocHGlobal(TempArray.Length);
                Marshal.Copy(TempArray, 0, ptr, TempArray.Length);

                // The reply is read in the Scope_RobotAxis_Typ layout, which holds the robot axis
                // angles.
                Data = (ConnectionConfig.Scope_RobotAxis_Typ)Marshal.PtrToStructure(ptr, typeof(ConnectionConfig.Scope_RobotAxis_Typ));

                Marshal.FreeHGlobal(ptr);
                return true;
            }
            return false;
        }
        /// <summary>
        /// SCP-Data: Scope_TCPPosition
        ///This function retrieves Tcp Position across x,y,z axes
        /// </summary>
        /// <param name="Data">Returns a populated struct of the type Scope_TcpPosition_Typ</param>
        public bool Scope_TcpPosition_SCP(
            ref ConnectionConfig.Scope_TcpPosition_Typ Data)
        {
           // Sends FL_SCOPE_KRS_TCPPOS through GetScopeDataSCP and reads the reply as
           // Scope_TcpPosition_Typ.
           Int32 Offset = AlneZo.DynEnums.ValueOf("Command_Code.FL_SCOPE_KRS_TCPPOS", this.DeviceId);

        byte[] TempArray = GetScopeDataSCP(Offset);
            if (TempArray != null)
            {
                System.IntPtr ptr = Marshal.AllocHGlobal(TempArray.Length);
                Marshal.Copy(TempArray, 0, ptr, TempArray.Length);

                Data = (ConnectionConfig.Scope_TcpPosition_Typ)Marshal.PtrToStructure(ptr, typeof(ConnectionConfig.Scope_TcpPosition_Typ));

                Marshal.FreeHGlobal(ptr);
                return true;
            }
            return false;
        }
        /// <summary>
        /// SCP-Data: Scope_TCPOrientation
        ///This function retrieves Tcp Orientaion across a,b,c axis
        /// </summary>
        /// <param name="Data">Returns a populated struct of the type Scope_TcpOrientation_Typ</param>
        public bool Scope_TcpOrientation_SCP(
            ref ConnectionConfig.Scope_TcpOrientation_Typ Data)
        {
            // Sends FL_SCOPE_KRS_TCPORIENT and reads the reply as Scope_TcpOrientation_Typ,
            // following the same sequence as the TCP position request.
            Int32 Offset = AlneZo.DynEnums.ValueOf("Command_Code.FL_SCOPE_KRS_TCPORIENT", this.DeviceId);

        byte[] TempArray = GetScopeDataSCP(Offset);
            if (TempArray != null)
            {
                System.IntPtr ptr = Marshal.AllocHGlobal(TempArray.Length);
                Marshal.Copy(TempArray, 0, ptr, TempArray.Length);

                Data = (ConnectionConfig.Scope_TcpOrientation_Typ)Marshal.PtrToStructure(ptr, typeof(ConnectionConfig.Scope_TcpOrientation_Typ));

                Marshal.FreeHGlobal(ptr);
                return true;
            }
            return false;
        }
        /// <summary>
        /// SCP-Data: Scope_Guard
        ///This function retrieves guard for ScopeGuard
        /// </summary>
        /// <param name="Data">Returns a populated struct of the type Scope_Guard_Typ</param>
        public bool Scope_Guard_SCP(
            ref ConnectionConfig.Scope_Guard_Typ Data)
        {
            // Sends FL_SCOPE_KRS_SCOPEGUARD and reads the reply as Scope_Guard_Typ.
            Int32 Offset = AlneZo.DynEnums.ValueOf("Command_Code.FL_SCOPE_KRS_SCOPEGUARD", this.DeviceId);

        byte[] TempArray = GetScopeDataSCP(Offset);
            if (TempArray != null)
            {
                System.IntPtr ptr = Marshal.AllocHGlobal(TempArray.Length);
                Marshal.Copy(TempArray, 0, ptr, TempArray.Length);

                Data = (ConnectionConfig.Scope_Guard_Typ)Marshal.PtrToStructure(ptr, typeof(ConnectionConfig.Scope_Guard_Typ));

                Marshal.FreeHGlobal(ptr);
                return true;
            }
            return false;
        }
        /// <summary>
        /// SCP-Data: Scope_SLSc
        ///This function retrieves speed monitoring speed in context of MSC3 on axis1
        /// </summary>
        /// <param name="Data">Returns a populated struct of the type Scope_SLSc_Typ</param>
        public bool Scope_SLSc_SCP(
            ref ConnectionConfig.Scope_SLSc_Typ Data)
        {
        // Sends FL_SCOPE_KRS_SLSC through GetScopeDataSCP and reads the reply as Scope_SLSc_Typ.
        Int32 Offset = AlneZo.DynEnums.ValueOf("Command_Code.FL_SCOPE_KRS_SLSC", this.DeviceId);

        byte[] TempArray = GetScopeDataSCP(Offset);
            if (TempArray != null)
            {
                System.IntPtr ptr = Marshal.AllocHGlobal(TempArray.Length);
                Marshal.Copy(TempArray, 0, ptr, TempArray.Length);

                Data = (ConnectionConfig.Scope_SLSc_Typ)Marshal.PtrToStructure(ptr, typeof(ConnectionConfig.Scope_SLSc_Typ));

                Marshal.FreeHGlobal(ptr);
                return true;
            }
            return false;
        }
        /// <summary>
        /// SCP-Data: Scope_SZMc
        ///This function retrieves safe zones monitoring  in context of MSC3 
        /// </summary>
        /// <param name="Data">Returns a populated struct of the type Scope_SZMc_Typ</param>
        public bool Scope_SZMc_SCP(
            ref ConnectionConfig.Scope_SZMc_Typ Data)
        {
            // Sends FL_SCOPE_KRS_SZMC and reads the reply as Scope_SZMc_Typ.
            Int32 Offset = AlneZo.DynEnums.ValueOf("Command_Code.FL_SCOPE_KRS_SZMC", this.DeviceId);

        byte[] TempArray = GetScopeDataSCP(Offset);
            if (TempArray != null)
            {
                System.IntPtr ptr = Marshal.AllocHGlobal(TempArray.Length);
                Marshal.Copy(TempArray, 0, ptr, TempArray.Length);

                Data = (ConnectionConfig.Scope_SZMc_Typ)Marshal.PtrToStructure(ptr, typeof(ConnectionConfig.Scope_SZMc_Typ));

                Marshal.FreeHGlobal(ptr);
                return true;
            }
            return false;
        }
        /// <summary>
        /// SCP-Data: Scope_SOMc
        ///This function retrieves safe orientation monitoring in context of MSC3
        /// </summary>
        /// <param name="Data">Returns a populated struct of the type Scope_SOMc_Typ</param>
        public bool Scope_SOMc_SCP(
            ref ConnectionConfig.Scope_SOMc_Typ Data)
        {
            // Sends FL_SCOPE_KRS_SOMC and reads the reply as Scope_SOMc_Typ.
            Int32 Offset = AlneZo.DynEnums.ValueOf("Command_Code.FL_SCOPE_KRS_SOMC", this.DeviceId);

        byte[] TempArray = GetScopeDataSCP(Offset);
            if (TempArray != null)
            {
                System.IntPtr ptr = Marshal.AllocHGlobal(TempArray.Length);
                Marshal.Copy(TempArray, 0, ptr, TempArray.Length);

                Data = (ConnectionConfig.Scope_SOMc_Typ)Marshal.PtrToStructure(ptr, typeof(ConnectionConfig.Scope_SOMc_Typ));

                Marshal.FreeHGlobal(ptr);
                return true;
            }
            return false;
        }
        /// <summary>
        /// SCP-Data: Scope_SCUc
        ///This function retrieves safe cartesian monitoring in world context for a TCP. 
        /// </summary>
        /// <param name="Data">Returns a populated struct of the type Scope_SCUc_Typ</param>
        public bool Scope_SCUc_SCP(
            ref ConnectionConfig.Scope_SCUc_Typ Data)
        {
            // Sends FL_SCOPE_KRS_SCUC, the last of the KRS requests, and reads the reply as
            // Scope_SCUc_Typ.
            Int32 Offset = AlneZo.DynEnums.ValueOf("Command_Code.FL_SCOPE_KRS_SCUC", this.DeviceId);

        byte[] TempArray = GetScopeDataSCP(Offset);
            if (TempArray != null)
            {
                System.IntPtr ptr = Marshal.AllocHGlobal(TempArray.Length);
                Marshal.Copy(TempArray, 0, ptr, TempArray.Length);

                Data = (ConnectionConfig.Scope_SCUc_Typ)Marshal.PtrToStructure(ptr, typeof(ConnectionConfig.Scope_SCUc_Typ));

                Marshal.FreeHGlobal(ptr);
                return true;
            }
            return false;
        }

        // *******************************************************************************
        // Encoder Scope
        public bool Scope_ScopeEncoder(
            ref ConnectionConfig.Scope_Encoder_Typ ScopeEncoder,
            byte AchsNo)
        {
            // The axis 1 encoder command is the default, and it is used for every case except a
            // Compact device asked for axis 2.
            Int32 Offset = AlneZo.DynEnums.ValueOf("Command_Code.FL_SCOPEENCODER_ACHSE1", this.DeviceId);

            // Both conditions must hold before the command changes. For example, Compact with
            // AchsNo 2 sends FL_SCOPEENCODER_ACHSE2, while Compact with AchsNo 1, or a Modular
            // device with AchsNo 2, keeps ACHSE1.
            if ((this.ConnectedDeviceType == AlneZo.DynEnums.ValueOf("Connected_Device_Type.Compact", this.DeviceId)) && (AchsNo == 2))
            {
                Offset = AlneZo.DynEnums.ValueOf("Command_Code.FL_SCOPEENCODER_ACHSE2", this.DeviceId);
            }

            // The axis decision is final at this point, and GetScopeData is called once with the
            // chosen code.
            byte[] TempArray = GetScopeData(Offset);

            if (TempArray != null)
            {
                System.IntPtr ptr = Marshal.AllocHGlobal(TempArray.Length);
                Marshal.Copy(TempArray, 0, ptr, TempArray.Length);

                // Both axis variants are read into the same Scope_Encoder_Typ layout.
                ScopeEncoder = (ConnectionConfig.Scope_Encoder_Typ)Marshal.PtrToStructure(ptr, typeof(ConnectionConfig.Scope_Encoder_Typ));

                Marshal.FreeHGlobal(ptr);
                return true;
            }
            return false;
        }


        /// <summary>
        /// This overload of Scope_ScopeEncoderDCS is chosen when the caller passes a Scope_DCS_Typ.
        /// It always sends the axis 1 encoder command, whatever AchsNo is.
        /// </summary>
        public bool Scope_ScopeEncoderDCS(
    ref ConnectionConfig.Scope_DCS_Typ ScopeEncoder,
    byte AchsNo)
        {
            Int32 Offset = AlneZo.DynEnums.ValueOf("Command_Code.FL_SCOPEENCODER_ACHSE1", this.DeviceId);


            byte[] TempArray = GetScopeData(Offset);

            if (TempArray != null)
            {
                System.IntPtr ptr = Marshal.AllocHGlobal(TempArray.Length);
                Marshal.Copy(TempArray, 0, ptr, TempArray.Length);

                // The reply is read into the Scope_DCS_Typ layout. The other Scope_ScopeEncoderDCS
                // overload sends the same command but uses a different struct.
                ScopeEncoder = (ConnectionConfig.Scope_DCS_Typ)Marshal.PtrToStructure(ptr, typeof(ConnectionConfig.Scope_DCS_Typ));

                Marshal.FreeHGlobal(ptr);
                return true;
            }
            return false;
        }




        /// <summary>
        /// Sends FL_SCESS1_ACHSE1 and reads the reply as Scope_ESS_1_DCS_Typ. Unlike
        /// Scope_ScopeESS, no access ID is set and no device type is checked here.
        /// </summary>
        public bool Scope_ESS_1_Data_DCS(
ref ConnectionConfig.Scope_ESS_1_DCS_Typ ScopeEncoder,
byte AchsNo)
        {
            Int32 Offset = AlneZo.DynEnums.ValueOf("Command_Code.FL_SCESS1_ACHSE1", this.DeviceId);


            byte[] TempArray = GetScopeData(Offset);

            if (TempArray != null)
            {
                System.IntPtr ptr = Marshal.AllocHGlobal(TempArray.Length);
                Marshal.Copy(TempArray, 0, ptr, TempArray.Length);

                ScopeEncoder = (ConnectionConfig.Scope_ESS_1_DCS_Typ)Marshal.PtrToStructure(ptr, typeof(ConnectionConfig.Scope_ESS_1_DCS_Typ));

                Marshal.FreeHGlobal(ptr);
                return true;
            }
            return false;
        }





        /// <summary>
        /// Sends the axis 1 encoder command and reads the reply as Scope_EncoderSCP_Typ. The device
        /// type is not consulted, so a Compact device gets axis 1 data even for AchsNo 2.
        /// </summary>
        public bool Scope_ScopeEncoderSCP(
    ref ConnectionConfig.Scope_EncoderSCP_Typ ScopeEncoder,
    byte AchsNo)
        {
            Int32 Offset = AlneZo.DynEnums.ValueOf("Command_Code.FL_SCOPEENCODER_ACHSE1", this.DeviceId);


            byte[] TempArray = GetScopeData(Offset);

            if (TempArray != null)
            {
                System.IntPtr ptr = Marshal.AllocHGlobal(TempArray.Length);
                Marshal.Copy(TempArray, 0, ptr, TempArray.Length);

                ScopeEncoder = (ConnectionConfig.Scope_EncoderSCP_Typ)Marshal.PtrToStructure(ptr, typeof(ConnectionConfig.Scope_EncoderSCP_Typ));

                Marshal.FreeHGlobal(ptr);
                return true;
            }
            return false;
        }


        /// <summary>
        /// This overload of Scope_ScopeEncoderDCS is selected by a Scope_EncoderDCS_Typ argument.
        /// It sends the same axis 1 encoder command as the Scope_DCS_Typ overload.
        /// </summary>
        public bool Scope_ScopeEncoderDCS(
ref ConnectionConfig.Scope_EncoderDCS_Typ ScopeEncoder,
byte AchsNo)
        {
            Int32 Offset = AlneZo.DynEnums.ValueOf("Command_Code.FL_SCOPEENCODER_ACHSE1", this.DeviceId);


            byte[] TempArray = GetScopeData(Offset);

            if (TempArray != null)
            {
                System.IntPtr ptr = Marshal.AllocHGlobal(TempArray.Length);
                Marshal.Copy(TempArray, 0, ptr, TempArray.Length);

                // Reading into Scope_EncoderDCS_Typ is the only thing that distinguishes this
                // overload's result from the other one.
                ScopeEncoder = (ConnectionConfig.Scope_EncoderDCS_Typ)Marshal.PtrToStructure(ptr, typeof(ConnectionConfig.Scope_EncoderDCS_Typ));

                Marshal.FreeHGlobal(ptr);
                return true;
            }

            return false;
        }







        // *******************************************************************************
        // ESS 1 Scope

        public bool Scope_ScopeESS_1_DCS(
            ref ConnectionConfig.Scope_EncoderDCS_Typ ScopeEncoder,
        byte AchsNo)
        {
            // Sends the ESS 1 axis 1 command, but reads the reply into the encoder DCS layout
            // Scope_EncoderDCS_Typ rather than an ESS struct.
            Int32 Offset = AlneZo.DynEnums.ValueOf("Command_Code.FL_SCESS1_ACHSE1", this.DeviceId);


            // No SetAccessID step comes before this fetch, so on a Modular device the reply comes
            // from whatever access ID was last set.
            byte[] TempArray = GetScopeData(Offset);

            if (TempArray != null)
            {
                System.IntPtr ptr = Marshal.AllocHGlobal(TempArray.Length);
                Marshal.Copy(TempArray, 0, ptr, TempArray.Length);

                ScopeEncoder = (ConnectionConfig.Scope_EncoderDCS_Typ)Marshal.PtrToStructure(ptr, typeof(ConnectionConfig.Scope_EncoderDCS_Typ));

                Marshal.FreeHGlobal(ptr);
                return true;
            }
            return false;
        }



        // *******************************************************************************
        // Encoder Speed Scope
        public bool Scope_Speed_Encoder_DCS(
                ref ConnectionConfig.Scope_Speed_EncoderDCS_Typ ScopeEncoder, byte AchsNo)
        {
            // Sends FL_SPEED_ENCODER_ACHSE1 and reads the reply as Scope_Speed_EncoderDCS_Typ.
            Int32 Offset = AlneZo.DynEnums.ValueOf("Command_Code.FL_SPEED_ENCODER_ACHSE1", this.DeviceId);



            // The axis 1 speed command is sent for every AchsNo value.
            byte[] TempArray = GetScopeData(Offset);

            if (TempArray != null)
            {
                System.IntPtr ptr = Marshal.AllocHGlobal(TempArray.Length);
                Marshal.Copy(TempArray, 0, ptr, TempArray.Length);

                ScopeEncoder = (ConnectionConfig.Scope_Speed_EncoderDCS_Typ)Marshal.PtrToStructure(ptr, typeof(ConnectionConfig.Scope_Speed_EncoderDCS_Typ));

                Marshal.FreeHGlobal(ptr);
                return true;
            }

            return false;
        }

        // *******************************************************************************
        // ELC Scope

        public bool Scope_ELC_1_DCS(
            ref ConnectionConfig.Scope_ELC_1_DCS_Typ ScopeEncoder,
        byte AchsNo)
        {
            // Sends the axis 1 ELC command and reads the reply as Scope_ELC_1_DCS_Typ.
            // Scope_ScopeELC below sends the same command for its default case but uses another
            // struct.
            Int32 Offset = AlneZo.DynEnums.ValueOf("Command_Code.FL_SCOPE_ELC_ACHSE1", this.DeviceId);



            byte[] TempArray = GetScopeData(Offset);

            if (TempArray != null)
            {

                System.IntPtr ptr = Marshal.AllocHGlobal(TempArray.Length);
                Marshal.Copy(TempArray, 0, ptr, TempArray.Length);

                ScopeEncoder = (ConnectionConfig.Scope_ELC_1_DCS_Typ)Marshal.PtrToStructure(ptr, typeof(ConnectionConfig.Scope_ELC_1_DCS_Typ));
                Marshal.FreeHGlobal(ptr);

                return true;
            }

            return false;
        }


        /// <summary>
        /// Scope_MSC_1_DCS through Scope_MSC_4_DCS share the Scope_MSC_1_DCS_Typ layout and differ
        /// only in the command they send. This one sends FL_MSC1_ACHSE1FILTER.
        /// </summary>
        public bool Scope_MSC_1_DCS(
            ref ConnectionConfig.Scope_MSC_1_DCS_Typ ScopeEncoder,
            byte AchsNo)
        {
            Int32 Offset = AlneZo.DynEnums.ValueOf("Command_Code.FL_MSC1_ACHSE1FILTER", this.DeviceId);



            byte[] TempArray = GetScopeData(Offset);

            if (TempArray != null)
            {

                System.IntPtr ptr = Marshal.AllocHGlobal(TempArray.Length);
                Marshal.Copy(TempArray, 0, ptr, TempArray.Length);

                ScopeEncoder = (ConnectionConfig.Scope_MSC_1_DCS_Typ)Marshal.PtrToStructure(ptr, typeof(ConnectionConfig.Scope_MSC_1_DCS_Typ));
                Marshal.FreeHGlobal(ptr);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Sends FL_MSC1_ACHSE2FILTER. The struct is the same as in Scope_MSC_1_DCS.
        /// </summary>
        public bool Scope_MSC_2_DCS(
        ref ConnectionConfig.Scope_MSC_1_DCS_Typ ScopeEncoder,
        byte AchsNo)
        {
            Int32 Offset = AlneZo.DynEnums.ValueOf("Command_Code.FL_MSC1_ACHSE2FILTER", this.DeviceId);



            byte[] TempArray = GetScopeData(Offset);

            if (TempArray != null)
            {

                System.IntPtr ptr = Marshal.AllocHGlobal(TempArray.Length);
                Marshal.Copy(TempArray, 0, ptr, TempArray.Length);

                ScopeEncoder = (ConnectionConfig.Scope_MSC_1_DCS_Typ)Marshal.PtrToStructure(ptr, typeof(ConnectionConfig.Scope_MSC_1_DCS_Typ));
                Marshal.FreeHGlobal(ptr);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Sends FL_PSC1_ACHSE1FILTER and still reads the reply into Scope_MSC_1_DCS_Typ.
        /// </summary>
        public bool Scope_MSC_3_DCS(
            ref ConnectionConfig.Scope_MSC_1_DCS_Typ ScopeEncoder,
            byte AchsNo)
        {
            Int32 Offset = AlneZo.DynEnums.ValueOf("Command_Code.FL_PSC1_ACHSE1FILTER", this.DeviceId);



            byte[] TempArray = GetScopeData(Offset);

            if (TempArray != null)
            {

                System.IntPtr ptr = Marshal.AllocHGlobal(TempArray.Length);
                Marshal.Copy(TempArray, 0, ptr, TempArray.Length);

                ScopeEncoder = (ConnectionConfig.Scope_MSC_1_DCS_Typ)Marshal.PtrToStructure(ptr, typeof(ConnectionConfig.Scope_MSC_1_DCS_Typ));
                Marshal.FreeHGlobal(ptr);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Sends FL_PSC1_ACHSE2FILTER, completing the four filter requests that all share one
        /// struct layout.
        /// </summary>
        public bool Scope_MSC_4_DCS(
ref ConnectionConfig.Scope_MSC_1_DCS_Typ ScopeEncoder,
byte AchsNo)
        {
            Int32 Offset = AlneZo.DynEnums.ValueOf("Command_Code.FL_PSC1_ACHSE2FILTER", this.DeviceId);



            byte[] TempArray = GetScopeData(Offset);

            if (TempArray != null)
            {

                System.IntPtr ptr = Marshal.AllocHGlobal(TempArray.Length);
                Marshal.Copy(TempArray, 0, ptr, TempArray.Length);

                ScopeEncoder = (ConnectionConfig.Scope_MSC_1_DCS_Typ)Marshal.PtrToStructure(ptr, typeof(ConnectionConfig.Scope_MSC_1_DCS_Typ));
                Marshal.FreeHGlobal(ptr);

                return true;
            }

            return false;
        }



        /// <summary>
        /// Scope_SAL_1_DCS through Scope_SAL_4_DCS all read into Scope_SLA_1_DCS_Typ. This one
        /// sends FL_SCSLA.
        /// </summary>
        public bool Scope_SAL_1_DCS(
            ref ConnectionConfig.Scope_SLA_1_DCS_Typ ScopeEncoder,
byte AchsNo)
        {
            Int32 Offset = AlneZo.DynEnums.ValueOf("Command_Code.FL_SCSLA", this.DeviceId);



            byte[] TempArray = GetScopeData(Offset);

            if (TempArray != null)
            {
                System.IntPtr ptr = Marshal.AllocHGlobal(TempArray.Length);
                Marshal.Copy(TempArray, 0, ptr, TempArray.Length);

                ScopeEncoder = (ConnectionConfig.Scope_SLA_1_DCS_Typ)Marshal.PtrToStructure(ptr, typeof(ConnectionConfig.Scope_SLA_1_DCS_Typ));
                Marshal.FreeHGlobal(ptr);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Sends FL_SCSLAGEN2 into the shared Scope_SLA_1_DCS_Typ layout.
        /// </summary>
        public bool Scope_SAL_2_DCS(
ref ConnectionConfig.Scope_SLA_1_DCS_Typ ScopeEncoder,
byte AchsNo)
        {
            Int32 Offset = AlneZo.DynEnums.ValueOf("Command_Code.FL_SCSLAGEN2", this.DeviceId);



            byte[] TempArray = GetScopeData(Offset);

            if (TempArray != null)
            {
                System.IntPtr ptr = Marshal.AllocHGlobal(TempArray.Length);
                Marshal.Copy(TempArray, 0, ptr, TempArray.Length);

                ScopeEncoder = (ConnectionConfig.Scope_SLA_1_DCS_Typ)Marshal.PtrToStructure(ptr, typeof(ConnectionConfig.Scope_SLA_1_DCS_Typ));
                Marshal.FreeHGlobal(ptr);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Sends FL_SCSLA3 into the shared Scope_SLA_1_DCS_Typ layout.
        /// </summary>
        public bool Scope_SAL_3_DCS(ref ConnectionConfig.Scope_SLA_1_DCS_Typ ScopeEncoder, byte AchsNo)
        {
            Int32 Offset = AlneZo.DynEnums.ValueOf("Command_Code.FL_SCSLA3", this.DeviceId);



            byte[] TempArray = GetScopeData(Offset);

            if (TempArray != null)
            {
                System.IntPtr ptr = Marshal.AllocHGlobal(TempArray.Length);
                Marshal.Copy(TempArray, 0, ptr, TempArray.Length);

                ScopeEncoder = (ConnectionConfig.Scope_SLA_1_DCS_Typ)Marshal.PtrToStructure(ptr, typeof(ConnectionConfig.Scope_SLA_1_DCS_Typ));
                Marshal.FreeHGlobal(ptr);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Sends FL_SCSLA4, the last of the four SLA variants, into the same layout.
        /// </summary>
        public bool Scope_SAL_4_DCS(ref ConnectionConfig.Scope_SLA_1_DCS_Typ ScopeEncoder, byte AchsNo)
        {
            Int32 Offset = AlneZo.DynEnums.ValueOf("Command_Code.FL_SCSLA4", this.DeviceId);



            byte[] TempArray = GetScopeData(Offset);

            if (TempArray != null)
            {

                System.IntPtr ptr = Marshal.AllocHGlobal(TempArray.Length);
                Marshal.Copy(TempArray, 0, ptr, TempArray.Length);

                ScopeEncoder = (ConnectionConfig.Scope_SLA_1_DCS_Typ)Marshal.PtrToStructure(ptr, typeof(ConnectionConfig.Scope_SLA_1_DCS_Typ));
                Marshal.FreeHGlobal(ptr);

                return true;
            }

            return false;
        }





        /// <summary>
        /// Chooses the ELC command by the same rule as Scope_ScopeEncoder and reads the reply as
        /// Scope_ELC_Typ.
        /// </summary>
        public bool Scope_ScopeELC(ref ConnectionConfig.Scope_ELC_Typ ScopeELC, byte AchsNo)
        {
            Int32 Offset = AlneZo.DynEnums.ValueOf("Command_Code.FL_SCOPE_ELC_ACHSE1", this.DeviceId);

            // Only a Compact device asked for axis 2 switches to FL_SCOPE_ELC_ACHSE2. A Modular
            // device gets ACHSE1 whatever AchsNo is.
            if ((this.ConnectedDeviceType == AlneZo.DynEnums.ValueOf("Connected_Device_Type.Compact", this.DeviceId)) && (AchsNo == 2))
            {
                Offset = AlneZo.DynEnums.ValueOf("Command_Code.FL_SCOPE_ELC_ACHSE2", this.DeviceId);
            }

            byte[] TempArray = GetScopeData(Offset);


            if (TempArray != null)
            {
                System.IntPtr ptr = Marshal.AllocHGlobal(TempArray.Length);
                Marshal.Copy(TempArray, 0, ptr, TempArray.Length);

                // Both axis variants are read into Scope_ELC_Typ.
                ScopeELC = (ConnectionConfig.Scope_ELC_Typ)Marshal.PtrToStructure(ptr, typeof(ConnectionConfig.Scope_ELC_Typ));
                Marshal.FreeHGlobal(ptr);

                return true;
            }

            return false;
        }

        // *******************************************************************************
        // ESS Scope
        public bool Scope_ScopeESS(ref ConnectionConfig.Scope_ESS_Typ ScopeESS, byte ESSNo, byte AchsNo)
        {
            // Offset starts as the NONE code, which acts as a sentinel. It stays NONE only when
            // ESSNo falls outside 1 to 4.
            Int32 Offset = AlneZo.DynEnums.ValueOf("Command_Code.NONE", this.DeviceId);

            // Each case picks an axis 1 command and switches to axis 2 for a Compact device with
            // AchsNo 2. For a Modular device, cases 1 and 2 instead use AchsNo as the access ID.
            switch (ESSNo)
            {
                case 1:
                    // ESS 1 defaults to the axis 1 command.
                    Offset = AlneZo.DynEnums.ValueOf("Command_Code.FL_SCESS1_ACHSE1", this.DeviceId);
                    // For example, Compact with AchsNo 2 replaces the default with
                    // FL_SCESS1_ACHSE2.
                    if ((this.ConnectedDeviceType == AlneZo.DynEnums.ValueOf("Connected_Device_Type.Compact", this.DeviceId)) && (AchsNo == 2))
                    {
                        Offset = AlneZo.DynEnums.ValueOf("Command_Code.FL_SCESS1_ACHSE2", this.DeviceId);
                    }
                    // On a Modular device AchsNo is sent as the access ID, but only when it
                    // differs from the cached LastAccessID_ESS. Repeated reads for the same ID
                    // therefore cost no extra SetAccessID call.
                    if ((this.ConnectedDeviceType == AlneZo.DynEnums.ValueOf("Connected_Device_Type.Modular", this.DeviceId)) && (LastAccessID_ESS != AchsNo))
                    {
                        SetAccessID(AchsNo);
                        // The cache is updated after SetAccessID, so the next call with the same
                        // AchsNo skips the switch. No result from SetAccessID is checked before
                        // the cache is updated.
                        LastAccessID_ESS = AchsNo;
                    }
                    break;
                case 2:
                    // ESS 2 follows the same default and Compact axis 2 rule as ESS 1.
                    Offset = AlneZo.DynEnums.ValueOf("Command_Code.FL_SCESS2_ACHSE1", this.DeviceId);
                    if ((this.ConnectedDeviceType == AlneZo.DynEnums.ValueOf("Connected_Device_Type.Compact", this.DeviceId)) && (AchsNo == 2))
                    {
                        Offset = AlneZo.DynEnums.ValueOf("Command_Code.FL_SCESS2_ACHSE2", this.DeviceId);
                    }
                    // For a Modular device the ESS 2 request always ends up as FL_SCESS1_ACHSE1,
                    // and the device is selected only through the access ID.
                    if (this.ConnectedDeviceType == AlneZo.DynEnums.ValueOf("Connected_Device_Type.Modular", this.DeviceId))
                    {
                        // Only use the SCESS1 command. This seems complicated but
                        // it is neccessary for the old Firmware (eArt)
                        Offset = AlneZo.DynEnums.ValueOf("Command_Code.FL_SCESS1_ACHSE1", this.DeviceId);
                        // Shares LastAccessID_ESS with case 1. For example, reading ESS 1 with
                        // AchsNo 3 and then ESS 2 with AchsNo 3 sends SetAccessID(3) only once.
                        if (LastAccessID_ESS != AchsNo)
                        {
                            SetAccessID(AchsNo);
                            LastAccessID_ESS = AchsNo;
                        }
                    }
                    break;
                case 3:
                    // ESS 3 only chooses between its two axis commands. On a Modular device it
                    // neither checks nor changes the access ID, so it reads from whichever ID was
                    // last set.
                    Offset = AlneZo.DynEnums.ValueOf("Command_Code.FL_SCESS3_ACHSE1", this.DeviceId);
                    if ((this.ConnectedDeviceType == AlneZo.DynEnums.ValueOf("Connected_Device_Type.Compact", this.DeviceId)) && (AchsNo == 2))
                    {
                        Offset = AlneZo.DynEnums.ValueOf("Command_Code.FL_SCESS3_ACHSE2", this.DeviceId);
                    }
                    break;
                case 4:
                    // ESS 4 follows the same rule as ESS 3: axis 2 is used only for a Compact
                    // device, and the access ID is left unchanged.
                    Offset = AlneZo.DynEnums.ValueOf("Command_Code.FL_SCESS4_ACHSE1", this.DeviceId);
                    if ((this.ConnectedDeviceType == AlneZo.DynEnums.ValueOf("Connected_Device_Type.Compact", this.DeviceId)) && (AchsNo == 2))
                    {
                        Offset = AlneZo.DynEnums.ValueOf("Command_Code.FL_SCESS4_ACHSE2", this.DeviceId);
                    }
                    break;
            }

            // Catches an unsupported ESSNo, for example 0 or 5, and returns false before any
            // request is sent, leaving ScopeESS unchanged.
            if (Offset == AlneZo.DynEnums.ValueOf("Command_Code.NONE", this.DeviceId))
            {
                return false;
            }

            // Exactly one fetch is made, with whichever command the switch settled on.
            byte[] TempArray = GetScopeData(Offset);

            if (TempArray != null)
            {
                System.IntPtr ptr = Marshal.AllocHGlobal(TempArray.Length);
                Marshal.Copy(TempArray, 0, ptr, TempArray.Length);

                // All four ESS numbers and both axes are read into the same Scope_ESS_Typ layout.
                ScopeESS = (ConnectionConfig.Scope_ESS_Typ)Marshal.PtrToStructure(ptr, typeof(ConnectionConfig.Scope_ESS_Typ));

                Marshal.FreeHGlobal(ptr);
                return true;
            }
            // A null reply returns false, but any SetAccessID call and cache update made above
            // still stand.
            return false;
        }



        #endregion Scope Requests
    }
}
