/*
 * Manages one device connection over a serial port, TCP, a loaded RPC library or an emulator
 * client, and is exposed as a COM-visible class. An RPC library is reached either through native
 * delegates or through a .NET class called by reflection. The constructor restores the medium and
 * addresses from saved settings, may show setup, and starts command and timeout worker threads
 * that run until Dispose or Flush aborts them. Connect opens the chosen medium and starts its
 * receive thread, then needs a successful SYSTEM_CONNECT through SendCommand; a failed handshake
 * falls into FinlizeDisconnect, the teardown that Disconnect also uses. Connection, device and
 * transmit states are integers from DynEnums lookups, which GotoRun, GotoStop and IdleRequest read
 * and change while they poll.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using System.IO.Ports;
using System.Xml.XPath;
using System.Timers;
using System.Threading;
using ConnectionClassLibrary;

using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

using SEW_emulator_project;
using AlneZo;

namespace ConnectionClassLibrary
{
    [ComVisible(true), ClassInterface(ClassInterfaceType.None), Guid("DCE54F89-388C-4105-B33A-3850385F917F")]
	public partial class ConnectClass : IDisposable, Connection, IConnectClass
    {
        #region commDLL

        /// <summary>
        /// Win32 loader entry points: LoadLibrary maps a native library by file name and returns
        /// its module handle, GetProcAddress resolves an exported function in that module by name,
        /// and FreeLibrary releases the handle. SetLastError lets the Win32 error code be read
        /// after a failing call.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "LoadLibrary", SetLastError = true)]
        static extern System.IntPtr LoadLibrary([MarshalAs(UnmanagedType.LPStr)] string lpLibFileName);

        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", SetLastError = true)]
        static extern System.IntPtr GetProcAddress(System.IntPtr hModule,
            [MarshalAs(UnmanagedType.LPStr)] string lpProcName);

        [DllImport("kernel32.dll", EntryPoint = "FreeLibrary", SetLastError = true)]
        static extern bool FreeLibrary(System.IntPtr hModule);

        /// <summary>
        /// Delegates for a native RPC library of the SEW flavour. Connect and FinlizeDisconnect
        /// call these instead of the plain set below when SEW_RPC is true, and Connect passes the
        /// com and address values as uint.
        /// </summary>
        public SEW_OpenConnection SEW_openconnection = null;
        public SEW_CloseConnection SEW_closeconnection;
        public SEW_ReadData SEW_readdata;
        public SEW_WriteData SEW_writedata;

		/// <summary>
		/// Delegates for the plain native RPC library, used when neither Is_CSharp_RPC nor SEW_RPC
		/// is set; Connect passes RPCcom and RPCaddr as ushort. The EX read variant also takes
		/// RPCAddress and is chosen by ExtendedReadWriteRPC.
		/// </summary>
		public _OpenConnection openconnection = null;
		public _CloseConnection closeconnection;
		public _ReadData readdata;
		public _WriteData writedata;
        public _ReadDataEX readdataEx;
        public _WriteDataEX writedataEx;

        /// <summary>
        /// When true, the RPC medium goes through a .NET class instance, RPCClassObj, by reflection
        /// rather than through native delegates. Connect, FinlizeDisconnect and
        /// RPC_DataReceivedProc all branch on it first.
        /// </summary>
        private bool Is_CSharp_RPC = false;
        public object RPCClassObj;
        /// <summary>
        /// Reflected methods on RPCClassObj. Each is called with Invoke, and its int result counts
        /// as success when nonzero. The read methods return the byte count through a by-ref
        /// argument, which the code reads back out of the argument array.
        /// </summary>
        public System.Reflection.MethodInfo CSharp_OpenConnection_IP = null;
        public System.Reflection.MethodInfo CSharp_OpenConnection = null;
        public System.Reflection.MethodInfo CSharp_CloseConnection = null ;
        public System.Reflection.MethodInfo CSharp_ReadData = null ;
        public System.Reflection.MethodInfo CSharp_WriteData = null ;
        public System.Reflection.MethodInfo CSharp_ReadDataEx = null ;
        public System.Reflection.MethodInfo CSharp_WriteDataEx = null;
        System.Reflection.Assembly RPC_CSharp = null;
        System.Type RPCClass = null;

        bool Is_CSharp_Dll = false;
        public object DllClassObj;
        private EmulatorClient _emulatorClient;
        #endregion

        #region fileds
        /// <summary>
        /// Connection, device, media and transmit states are ints looked up by name through
        /// DynEnums.ValueOf, so they are compared with further lookups rather than with enum
        /// members.
        /// </summary>
        public int Connection_State = DynEnums.ValueOf("Connect_State.Disconnected", null);
        public int ConnectedDeviceSubType = 0;
        public ConnectionConfig.SMX100_PLC_TYP AWL_SCP = null;
        public ConnectionConfig.SMX100_PLC_TYP AWL_Trans_SCP = null;
        public ConnectionConfig.SMX100_PLC_FC_TYP AWL_SCP_FC = null;
        public ConnectionConfig.SMX100_PLC_FC_TYP AWL_Trans_SCP_FC = null;
        public ConnectionConfig.SystemInfo_Modular_Typ SystemInfo = null;
        public int ConnectedDeviceType = DynEnums.ValueOf("Connected_Device_Type.Unknown", null);
        /// <summary>
        /// SupposedDeviceType is consulted only while ConnectedDeviceType is still Unknown, to size
        /// the first reflected RPC read.
        /// </summary>
        public int SupposedDeviceType = DynEnums.ValueOf("Connected_Device_Type.Unknown", null);
		public int Connection_Media = DynEnums.ValueOf("Connect_Media.None", null);
        public int Device_State = DynEnums.ValueOf("Device_State.None", null);
		private int _transmitState;
		public int Transmit_State
		{
            get { return _transmitState; }
            set { _transmitState = value; }
		}
        public int LanguageID = 2;
		public bool Monitoring { set; get; }
		public bool ButtonLock { set; get; }
        /// <summary>
        /// Selects the EX read calls, which also pass RPCAddress.
        /// </summary>
        public bool ExtendedReadWriteRPC = false;
        public bool SEW_RPC = false;
        public int RPCcom = 0;
        public int RPCaddr = 0;
		
        public ConnectionConfig.Firmware CurrentFirmware = new ConnectionConfig.Firmware(0,0,0,0);
        public string IP { set; get; }
        public string RPCIP { set; get; }
        public string RPCDLL { set; get; }
        public string RPCAddress { set; get; }
        /// <summary>
        /// Reads and writes the static ConnectionConfig timeout, so the value is shared by every
        /// instance. The setter recomputes the derived timeouts and mirrors the value into
        /// Timeout_Interval_Cache.
        /// </summary>
        public int Timeout_Interval
        {
            get { return ConnectionConfig.Command_Timeout_Interval; }
            set { ConnectionConfig.Command_Timeout_Interval = value; ConnectionConfig.CalcTimeouts();  Timeout_Interval_Cache = value;}
        }

        public string DeviceId
        {
            get;
            private set;
        }

        private IntPtr hDllModule = System.IntPtr.Zero;
        /// <summary>
        /// One SerialPort object serves the whole life of the instance: Connect reopens it,
        /// FinlizeDisconnect closes it, and SerialComPort reads and writes its PortName.
        /// </summary>
        private SerialPort SP = new SerialPort();
        public string ErrorMessage = "";
        public string Boarding = "";
        /// <summary>
        /// Pending commands; FinlizeDisconnect locks this list while it marks every entry Finilize.
        /// </summary>
        public List<ConnectionConfig.Command> Commands = new List<ConnectionConfig.Command>();
        public ConnectionConfig.RecievePacket Packet = new ConnectionConfig.RecievePacket();

        public static bool LastPacket = false;

        private MainForm FMain;
        private int UploadState = DynEnums.ValueOf("Upload_State.None", null);
        
        public bool Config_Verify = false;
        public bool Program_Verify = false;
        public bool Serial_Verify = false;
        public bool Safe_Mode = false;
        public bool dcs_Check = false;
        private Thread UploadDownload;
        /// <summary>
        /// ExecCommand and TimeoutHandler start in the constructor and are aborted in Dispose and
        /// Flush. Connect replaces RecieveThread for whichever medium it opens.
        /// </summary>
        private Thread ExecCommand;
        private Thread TimeoutHandler;
        private Thread RecieveThread;
        public bool IsWritingNotDone = true;
        public bool IsEmulatorChecked = false;
        public int EthernetPort;
        public uint DefaultSerial;
        public int Timeout_Interval_Cache;
        public int UnknownDevice_Length;
        public bool IsSync;
        public bool IsFCEnabled;
        public bool Recording;
        public byte[] Crcdata;
        public string SerialComPort_Cache;
        public string EthernetPort_Cache;
        private bool emulatorConnected;
        public int Chronometer;
        public int SendDelayChronometer;
        private DateTime RecieveTime;
        private bool b;
        #endregion fileds

        #region TCP_Settings
        private TcpClient TCPSocket;
        private IAsyncResult TCPresult;
        private NetworkStream NS;
        public ulong SendCounter = 0;
        public ulong ReceiveCounter = 0;
        /// <summary>
        /// Static, so shared by all instances; Connect and FinlizeDisconnect reset it to zero.
        /// </summary>
        private static ulong RetryCounter;
        public int CurrentProcessPercent = 0;
        #endregion TCP_Settings
        /// <summary>
        /// Static like RetryCounter; the TCP and RPC teardown branches set it back to zero.
        /// </summary>
        private static byte KommunikationsID = 0;

        /// <summary>
        /// Set to the byte count of each RPC read just before Receive_Packet is called, and cleared
        /// on Connect.
        /// </summary>
        private short RecievePacketLength;

        public MessageForm _waitForm;
        private static byte LastAccessID_ESS = 0;
        public static bool DebugMode = false;

        #region publicmethods

        /// <summary>
        /// Restores connection settings from the saved application settings before it starts the
        /// worker threads. The constructor returns only after any setup dialog closes, because
        /// ShowSetting uses ShowDialog.
        /// </summary>
        public ConnectClass(string deviceId, bool ShowSetup = true)
		{
			DeviceId = deviceId;
			Monitoring = false;
			ButtonLock = false;
            bool ShowDialog = false;
            // A saved timeout below 10 is treated as unset and replaced: a stored 5 becomes 10000,
            // which is then copied into ConnectionConfig before the derived timeouts are
            // recomputed.
            if (Properties.Settings.Default.CommandTimeout < 10)
            {
                Properties.Settings.Default.CommandTimeout = 10000;
            }
            ConnectionConfig.Command_Timeout_Interval = Properties.Settings.Default.CommandTimeout;
            ConnectionConfig.CalcTimeouts();
            
            Connection_Media = Properties.Settings.Default.ConnectOn;
            // A saved emulator medium reconnects to the emulator, as the setup dialog chose it.
            IsEmulatorChecked = Connection_Media == DynEnums.ValueOf("Connect_Media.EmulatorDLL", deviceId);
            // The setup dialog appears only when no medium was saved and the caller allows it;
            // with ShowSetup false the medium stays None.
            if (Connection_Media == DynEnums.ValueOf("Connect_Media.None", deviceId))
            {
                if (ShowSetup)
                {
                    ShowDialog = true;
                }
            }

            // Assigning SerialComPort sets the port name and its cache; a rejected name is
            // recorded in ErrorMessage instead of throwing.
            if (Properties.Settings.Default.ComPort != null)
            { 
                this.SerialComPort = Properties.Settings.Default.ComPort; 
            }

            this.IP = "";
            if (Properties.Settings.Default.IP != null)
	        {
                this.IP = Properties.Settings.Default.IP;
	        }

            this.RPCDLL = "";
            // RPCDLL takes the saved value only when that value is non-empty; otherwise it stays
            // empty.
            if (Properties.Settings.Default.RPC != "")
            {
                this.RPCDLL = Properties.Settings.Default.RPC;
            }

            this.RPCIP = "";
            if (Properties.Settings.Default.RPCIP != null)
            {
                this.RPCIP = Properties.Settings.Default.RPCIP;
            }

            _waitForm = new MessageForm();
            // Reading Handle forces the wait form's window handle to be created here, on the
            // constructing thread, before any worker thread starts.
            IntPtr nothing = _waitForm.Handle;
            
            if (ShowDialog)
            {
                this.ShowSetting();
            }

            // The two worker threads start last, after the settings and the optional setup dialog.
            // They run CommandHandler and TimeoutEventHandler at highest priority until Dispose or
            // Flush aborts them.
            this.ExecCommand = new Thread(this.CommandHandler);
            this.TimeoutHandler = new Thread(this.TimeoutEventHandler);
            this.ExecCommand.Priority = this.TimeoutHandler.Priority = ThreadPriority.Highest;
            this.TimeoutHandler.Start();
            this.ExecCommand.Start();
        }

		/// <summary>
		/// Stops both worker threads and waits for them, saves the settings, then disconnects if
		/// still linked. The saved ComPort comes from the live SerialPort name and ConnectOn from
		/// the current medium, so the next construction restores the same choice.
		/// </summary>
		public void Dispose()
		{
            ExecCommand.Abort();
            ExecCommand.Join();
            TimeoutHandler.Abort();
            TimeoutHandler.Join();

            Properties.Settings.Default.ComPort = SP.PortName;
            Properties.Settings.Default.IP = this.IP;
            Properties.Settings.Default.RPCIP = this.RPCIP;
            Properties.Settings.Default.RPC = this.RPCDLL;
            Properties.Settings.Default.ConnectOn = this.Connection_Media;
            Properties.Settings.Default.CommandTimeout = ConnectionConfig.Command_Timeout_Interval;
            Properties.Settings.Default.Save();

            if (Connection_State != DynEnums.ValueOf("Connect_State.Disconnected", DeviceId))
            {
                this.Disconnect();
            }
		}

        /// <summary>
        /// Works like Dispose but saves no settings: it aborts and joins both worker threads, then
        /// disconnects if the state is not already Disconnected. Neither thread is restarted here.
        /// </summary>
        public void Flush()
        {
            ExecCommand.Abort();
            ExecCommand.Join();
            TimeoutHandler.Abort();
            TimeoutHandler.Join();

            if (Connection_State != DynEnums.ValueOf("Connect_State.Disconnected", DeviceId))
            {
                this.Disconnect();
            }
        }

        /// <summary>
        /// Returns this library assembly's version as dotted text.
        /// </summary>
        public string GetVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }


        /// <summary>
        /// Maps the medium to the send mode used while the device is stopped. Serial gives
        /// Serial_InStop; TCP, RPC and EmulatorDLL give TCP_InStop; any other medium gives None.
        /// </summary>
        public int RelatedStopMode
        { 
		    get {
                if (Connection_Media == DynEnums.ValueOf("Connect_Media.Serial", DeviceId))
                {
				    return DynEnums.ValueOf("Send_Mode.Serial_InStop", DeviceId);
			    }
			    else if (Connection_Media == DynEnums.ValueOf("Connect_Media.TCP", DeviceId) || Connection_Media == DynEnums.ValueOf("Connect_Media.RPC", DeviceId) || Connection_Media == DynEnums.ValueOf("Connect_Media.EmulatorDLL", DeviceId))
                {
			        return DynEnums.ValueOf("Send_Mode.TCP_InStop", DeviceId);
			    }
                return DynEnums.ValueOf("Send_Mode.None", DeviceId);
            }
        }

        /// <summary>
        /// Created on the first read and reused after that, so every later read, including Close in
        /// FinlizeDisconnect, reaches the same instance.
        /// </summary>
        private EmulatorClient EmulatorClient
        {
            get 
            {
                if (this._emulatorClient == null)
                {
                    this._emulatorClient = new EmulatorClient();
                }
                return this._emulatorClient;
            }
        }

        /// <summary>
        /// Same mapping as RelatedStopMode, but for the running state: Serial gives Serial_NonStop,
        /// and the three network-style media give TCP_NonStop.
        /// </summary>
        public int RelatedRunMode { 
		    get {
                if (Connection_Media == DynEnums.ValueOf("Connect_Media.Serial", DeviceId))
                {
				    return DynEnums.ValueOf("Send_Mode.Serial_NonStop", DeviceId);
			    }
			    else if (Connection_Media == DynEnums.ValueOf("Connect_Media.TCP", DeviceId) || Connection_Media == DynEnums.ValueOf("Connect_Media.RPC", DeviceId) || Connection_Media == DynEnums.ValueOf("Connect_Media.EmulatorDLL", DeviceId))
                {
			        return DynEnums.ValueOf("Send_Mode.TCP_NonStop", DeviceId);
			    }
                return DynEnums.ValueOf("Send_Mode.None", DeviceId);
            }
        }

		/// <summary>
		/// Combines the medium with Device_State. Only Device_State.Stop selects the InStop mode;
		/// every other state, None included, selects NonStop. With no recognised medium the result
		/// is Send_Mode.None.
		/// </summary>
		public int CurrentSendMode
		{
            get { 
            
            if (Connection_Media == DynEnums.ValueOf("Connect_Media.Serial", DeviceId))
            {
                if (Device_State == DynEnums.ValueOf("Device_State.Stop", DeviceId))
                {
                    return DynEnums.ValueOf("Send_Mode.Serial_InStop", DeviceId);
                }
                else
                {
                    return DynEnums.ValueOf("Send_Mode.Serial_NonStop", DeviceId);
                }
			}
			else if (Connection_Media == DynEnums.ValueOf("Connect_Media.TCP", DeviceId) || Connection_Media == DynEnums.ValueOf("Connect_Media.RPC", DeviceId) || Connection_Media == DynEnums.ValueOf("Connect_Media.EmulatorDLL", DeviceId))
			{
                if (Device_State == DynEnums.ValueOf("Device_State.Stop", DeviceId))
                {
                    return DynEnums.ValueOf("Send_Mode.TCP_InStop", DeviceId);
                }
                else
                {
                    return DynEnums.ValueOf("Send_Mode.TCP_NonStop", DeviceId);
                }
			
			}
                return DynEnums.ValueOf("Send_Mode.None", DeviceId);
        }
        }

        /// <summary>
        /// Hides the main form rather than closing it and clears Boarding, so StartDialog can show
        /// the same form again without recreating it.
        /// </summary>
        public void EndDialog()
        {
            if (this.FMain != null && !this.FMain.IsDisposed)
            {
                this.Boarding = "";
                this.FMain.Hide();
            }
        }

        /// <summary>
        /// Setup runs only while the state is Disconnected; in any other state a translated message
        /// is shown and nothing changes.
        /// </summary>
        public void ShowSetting()
        {
            if (this.Connection_State == DynEnums.ValueOf("Connect_State.Disconnected", DeviceId))
            {
                SetupForm sSetup = new SetupForm(this);
                sSetup.LanguageID = LanguageID;
                sSetup.ShowDialog();
                sSetup.Dispose();
            }
            else
            {                
                DiMessageHelper.ShowMessage(FastTranslate.Translate("Setup cannot configure while device is connected.", LanguageID));
            }
        }

        /// <summary>
        /// Creates the main form when none exists or the old one was disposed, and returns true in
        /// that case. With Monitoring set the form is shown modelessly and the call returns at
        /// once; otherwise ShowDialog blocks until the form closes.
        /// </summary>
        public bool StartDialog()
        {
            bool NewApplication = false;

            if (this.FMain == null || this.FMain.IsDisposed)
            {
                this.FMain = new MainForm(this);
                NewApplication = true;
            }

            this.FMain.LanguageID = LanguageID;
            if (Monitoring)
            {
                this.FMain.Show();
            }
            else
            {
                this.FMain.ShowDialog();
            }
            return NewApplication;
        }

        /// <summary>
        /// Shared teardown for Disconnect and for a failed Connect handshake. Its final steps set
        /// Disconnected, clear cached device data and raise OnDisconnect.
        /// </summary>
        private void FinlizeDisconnect()
        {
            // The receive thread is aborted here only when the emulator is connected. The TCP and
            // RPC branches below abort it again for their own media. Once it has ended, the link
            // to the emulator is closed.
            if (emulatorConnected && RecieveThread != null)
            {
                RecieveThread.Abort();                                       
                if (RecieveThread != Thread.CurrentThread)
                {
                    RecieveThread.Join();
                }
            }
            if (emulatorConnected)
            {
                EmulatorClient.Close();
                emulatorConnected = false;
            }
            // A connection that is not yet Disconnected is marked Disconnecting while the media
            // close. Device_State returns to None and Transmit_State goes to Abort, which also
            // ends IdleRequest's wait loop.
            if (this.Connection_State != DynEnums.ValueOf("Connect_State.Disconnected", DeviceId))
            {
                this.Connection_State = DynEnums.ValueOf("Connect_State.Disconnecting", DeviceId);
            }
            this.Device_State = DynEnums.ValueOf("Device_State.None", DeviceId);
            this.Transmit_State = DynEnums.ValueOf("Transmit_State.Abort", DeviceId);
            RetryCounter = 0;
            // Every queued command is marked Finilize while the list's lock is held.
            lock (this.Commands)
            {
                foreach (ConnectionConfig.Command mCom in this.Commands)
			    {
				    mCom.State = DynEnums.ValueOf("Command_State.Finilize", DeviceId);
			    }
            }

			// The serial port is closed only if it is open, and any exception from closing is
			// swallowed so the rest of teardown still runs.
			if (Connection_Media == DynEnums.ValueOf("Connect_Media.Serial", DeviceId) && SP.IsOpen)
			{
				try
				{
                    try
                    {
                        System.Windows.Forms.Application.DoEvents();
                    }
                    catch (Exception) {
                        //because of a call back error from the serial port which occurs only at very time, we have to catch this exception.}
                    }
                    SP.Close(); 
				}
				catch { }
			}
			
			// TCP teardown aborts the receive thread. EndConnect completes the connect call only
			// when the socket connected and a pending result exists; then the socket and the
			// stream are closed.
			if (Connection_Media == DynEnums.ValueOf("Connect_Media.TCP", DeviceId))
            {
                if (RecieveThread != null)
                {
                    RecieveThread.Abort();
                }
				KommunikationsID = 0;
                if (TCPSocket != null && TCPSocket.Connected && TCPresult != null)
                {
                    TCPSocket.EndConnect(TCPresult);
                    TCPresult = null;
                    TCPSocket.Close();
                }
				// The finally clears NS even if Close throws, so a later Connect finds no stream
				// from this session.
				try
				{
					if (NS != null)
					{
                        NS.Close();
					}
				}
				finally
				{
					NS = null;
				}
			}
            #region RPC-Disconnect
            // RPC teardown calls the close function of the loaded interface flavour, but only
            // while the port reports connected. An error is shown to the user, and the receive
            // thread is aborted and the library interface released in either case.
            if (Connection_Media == DynEnums.ValueOf("Connect_Media.RPC", DeviceId))
            {
                try
                {
                    if (this.IsPortConnected)
                    {
                        if (Is_CSharp_RPC)
                        {
                            CSharp_CloseConnection.Invoke(RPCClassObj, null);
                        }
                        else if (SEW_RPC)
                        {
                            SEW_closeconnection();
                        }
                        else
                        {
                            closeconnection();
                        }
                    }
                    KommunikationsID = 0;
                }
                catch (Exception ex)
                {
                    DiMessageHelper.ShowMessage(ex.Message);
                }
                if (RecieveThread != null)
                {
                    RecieveThread.Abort();
                }
                CloseDllInterface();
            }
            #endregion RPC-Disconnect
            this.Connection_State = DynEnums.ValueOf("Connect_State.Disconnected", DeviceId);
            this.CurrentFirmware = new ConnectionConfig.Firmware(0, 0, 0, 0);
            Safe_Mode = Serial_Verify = Config_Verify = Program_Verify = false;
            AWL_Trans_SCP = null;
            AWL_SCP = null;
            SystemInfo = null;

            if (this.OnDisconnect != null)
			{
                this.OnDisconnect(this, new System.EventArgs());
			}
        }

        public event EventHandler OnConnect;
		/// <summary>
		/// Opens the medium chosen in Connection_Media, then performs the SYSTEM_CONNECT handshake
		/// through SendCommand, returning true only if that command ends in Success. A failed
		/// handshake runs FinlizeDisconnect; an exception while opening only sets Disconnected and
		/// ErrorMessage.
		/// </summary>
		public bool Connect(ushort m_ComPort = 0, ushort m_Address = 0)
		{
			// Counters, retry count, packet length and verify flags are reset before any medium is
			// touched, so a new session starts from zero.
			this.Connection_State = DynEnums.ValueOf("Connect_State.Connecting", DeviceId);
            ConnectedDeviceType = DynEnums.ValueOf("Connected_Device_Type.Unknown", DeviceId);
            this.SendCounter = this.ReceiveCounter = 0;
            RetryCounter = 0;
            RecievePacketLength = 0;
            this.Program_Verify = this.Config_Verify = this.Serial_Verify = this.Safe_Mode = false;
            Transmit_State = DynEnums.ValueOf("Transmit_State.Idle", DeviceId);
			try
			{
				#region Serial
				if (Connection_Media == DynEnums.ValueOf("Connect_Media.Serial", DeviceId))
				{
					// An already open port is closed from a helper thread as well as here, with
					// its handlers detached. The loop then polls every 100 ms until IsOpen turns
					// false.
					if (SP.IsOpen)
					{
                        Thread tr = new Thread(this.CloseSerialOnExit);
                        tr.Start();

						SP.DataReceived -= new SerialDataReceivedEventHandler(this.SP_DataReceived);
						SP.ErrorReceived -= new SerialErrorReceivedEventHandler(SP_ErrorReceived);
						SP.Close();
						while (SP.IsOpen)
						{
							Wait(100);
						}
					}
					// Removing a handler that is not attached does nothing, so removing and then
					// adding leaves exactly one subscription per event, however often Connect
					// runs.
					SP.DataReceived -= new SerialDataReceivedEventHandler(this.SP_DataReceived);
					SP.ErrorReceived -= new SerialErrorReceivedEventHandler(SP_ErrorReceived);
					SP.DataReceived += new SerialDataReceivedEventHandler(this.SP_DataReceived);
					SP.ErrorReceived += new SerialErrorReceivedEventHandler(SP_ErrorReceived);
					// Fixed line settings: 38400 baud, 8 data bits, no parity, one stop bit, no
					// handshake, and 25 ms read and write timeouts. Both buffers are discarded
					// right after opening, so bytes left over from earlier use are dropped.
					SP.BaudRate = 38400;
					SP.Parity = Parity.None;
					SP.StopBits = StopBits.One;
					SP.Handshake = Handshake.None;
					SP.DataBits = 8;
					SP.WriteTimeout = SP.ReadTimeout = 25;

					SP.Open();
					SP.DiscardInBuffer();
					SP.DiscardOutBuffer();
				}
				#endregion Seial

				#region TCPIP
				if (Connection_Media == DynEnums.ValueOf("Connect_Media.TCP", DeviceId))
                {
                    bool WasConnected = false;
                    // An address that does not parse leaves WasConnected false, so the method
                    // returns false with state Disconnected and makes no socket attempt.
                    if (IPAddress.TryParse(IP, out IPAddress tcpip))
                    {
                        // A textual address that contains "::" opens an IPv6 client; every other
                        // parsed address opens an IPv4 client.
                        if (IP.Contains("::")) //IPv6
                        {
                            TCPSocket = new TcpClient(AddressFamily.InterNetworkV6);
                        }
                        else
                        {
                            TCPSocket = new TcpClient(AddressFamily.InterNetwork);
                        }

                        TCPresult = TCPSocket.BeginConnect(tcpip, this.EthernetPort, null, null);
                        // The wait is in whole seconds because of integer division: a 10000 ms
                        // timeout waits 10 s, and 2500 ms waits 2 s. If the wait ends without a
                        // connection, WasConnected stays false.
                        if (TCPresult.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(ConnectionConfig.Command_Timeout_Interval / 1000)))
                        {                            
                            // The stream is assigned before the receive thread starts, so
                            // TCP_DataReceived never reads a null or previous stream.
                            if (NS != null)
                            {
                                NS.Close();
                                NS = null;
                            }
                            NS = TCPSocket.GetStream();
                            RecieveThread = new Thread(TCP_DataReceived);
                            RecieveThread.Start();
                            WasConnected = true;                            
                        }
                    }

                    if (!WasConnected)
                    {
                        this.Connection_State = DynEnums.ValueOf("Connect_State.Disconnected", DeviceId);
                        return false;
                    }
				}
                #endregion TCPIP
                #region RPC
                if (Connection_Media == DynEnums.ValueOf("Connect_Media.RPC", DeviceId))
                {
                    // If the library interface cannot be set up, it is closed again and no open
                    // call is made.
                    if (initDllInterface())
                    {
                        bool WasOnline = false;
                        if (Is_CSharp_RPC)
                        {
                            // For the reflected class, ConstantSetting uses the fixed IP.
                            // Otherwise RPCIP is used if it parses, else the non-IP open call with
                            // arguments 1 and 8. An unparseable IP under ConstantSetting leaves
                            // WasOnline false.
                            if (ConstantSetting)
                            {
                                if (IPAddress.TryParse(IP, out IPAddress ip))
                                {
                                    WasOnline = ((int)CSharp_OpenConnection_IP.Invoke(RPCClassObj, new object[] { ip })) != 0;
                                }                                
                            }
                            else
                            {
                                if (IPAddress.TryParse(RPCIP, out IPAddress ip))
                                {
                                    WasOnline = ((int)CSharp_OpenConnection_IP.Invoke(RPCClassObj, new object[] { ip })) != 0;
                                }                                
                                else
                                {
                                    WasOnline = ((int)CSharp_OpenConnection.Invoke(RPCClassObj, new object[] { 1, 8 })) != 0;
                                }
                            }
                        }
                        else
                        {                                                    
                            // Native libraries take the stored com and address values, as uint for
                            // the SEW flavour and as ushort for the plain one.
                            if (SEW_RPC)
                            {
                                WasOnline = SEW_openconnection((uint)RPCcom, (uint)RPCaddr) != 0;
                            }
                            else
                            {
                                WasOnline = openconnection((ushort)RPCcom, (ushort)RPCaddr) != 0;
                            }
                        }
                        // A receive thread starts only when the open succeeded, and any earlier
                        // thread is aborted first. A failed open still goes on to the handshake
                        // below.
                        if (WasOnline)
                        {
                            if (RecieveThread != null)
                            {
                                RecieveThread.Abort();
                            }
                            RecieveThread = new Thread(RPC_DataReceived);
                            RecieveThread.Start();
                        }
                    }
                    else
                    {                        
                        CloseDllInterface();
                    }
                }
                #endregion RPC
                #region Emulator
                // The emulator path depends on IsEmulatorChecked rather than on Connection_Media.
                // Once ConnectedEmulator reports success, it replaces any earlier receive thread
                // and sets Connected directly.
                if (IsEmulatorChecked)
                {
                    if (ConnectedEmulator())
                    {
                        if (RecieveThread != null)
                        {
                            RecieveThread.Abort();
                        }
                        ConnectEmulator();
                        RecieveThread = new Thread(SP_EmulatorDataReceived);
                        RecieveThread.Start();
                        this.Connection_State = DynEnums.ValueOf("Connect_State.Connected", DeviceId);
                    }
                    else
                    {
                        this.Connection_State = DynEnums.ValueOf("Connect_State.Disconnected", DeviceId);
                    }
                }
                #endregion Emulator
            }
			catch (Exception ex)
			{
                // Any exception while opening a medium ends here: the state becomes Disconnected
                // and the message is kept with a Connect prefix, but FinlizeDisconnect is not run.
                this.Connection_State = DynEnums.ValueOf("Connect_State.Disconnected", DeviceId);
				ErrorMessage = "Connect : " + ex.Message;
				return false;
			}
			
			// The handshake sends SYSTEM_CONNECT with argument 0x01 for every medium, the emulator
			// included; only a Success state counts as connected.
			if (this.SendCommand(DynEnums.ValueOf("Command_Code.SYSTEM_CONNECT", DeviceId), 0x01, 0).State == DynEnums.ValueOf("Command_State.Success", DeviceId))
			{
                return true;
			}
            FinlizeDisconnect();
            return false;
		}

        /// <summary>
        /// Thread body that Connect uses to close the serial port; any exception is ignored.
        /// </summary>
        private void CloseSerialOnExit()
        {
            try
            {
                SP.Close();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Parameterless overload that lets the two-argument receiver serve as a thread start; it
        /// passes null for both sender and arguments.
        /// </summary>
        private void SP_EmulatorDataReceived()
        {
            SP_EmulatorDataReceived(null, null);
        }
        public bool isEmulatorConnected(){ return emulatorConnected; }


        public event EventHandler OnDisconnect;
        /// <summary>
        /// Sets Disconnecting first, then runs the shared teardown.
        /// </summary>
        public void Disconnect()
		{
			this.Connection_State = DynEnums.ValueOf("Connect_State.Disconnecting", DeviceId);
            FinlizeDisconnect();
		}

        public event GotorunEventHandler OnGotoRun;
        /// <summary>
        /// Reading this property switches the device to run mode and returns the outcome. It
        /// returns false when not connected, true at once when Device_State is not Stop, and false
        /// when the transmit side does not become idle in time. Otherwise Transmit_State becomes
        /// BetriebsartChange and either the emulator is started or SYSTEM_GOTORUN is sent with
        /// 0x05; OnGotoRun is raised only on success.
        /// </summary>
        public bool GotoRun
		{
			get
			{
                if (Connection_State != DynEnums.ValueOf("Connect_State.Connected", DeviceId))
				{
					return false;
				}
				else if (Device_State != DynEnums.ValueOf("Device_State.Stop", DeviceId))
				{
					return true;
				}
				else if (!this.IdleRequest)
				{
					return false;
				}
				this.Transmit_State = DynEnums.ValueOf("Transmit_State.BetriebsartChange",DeviceId);
                // With the emulator connected, no command is sent: the emulator is started and the
                // run event is raised directly.
                if (isEmulatorConnected())
                {
                    StartEmulator();
                    // The mode switch is over, as the device's SYSTEM_GOTORUN_ACK tells.
                    this.Transmit_State = DynEnums.ValueOf("Transmit_State.Idle", DeviceId);
                    if (OnGotoRun != null)
                    {
                        OnGotoRun();
                    }
                    return true;
                }

                if(this.SendCommand(DynEnums.ValueOf("Command_Code.SYSTEM_GOTORUN", DeviceId),0x05,0).State == DynEnums.ValueOf("Command_State.Success", DeviceId))
				{
                    if (OnGotoRun != null)
					{
                        OnGotoRun();
					}
					return true;
				}
				return false;
			}
		}

        public event GotoStopEventHandler OnGotoStop;
        /// <summary>
        /// Reading this property stops the device. The emulator branch runs before the connection
        /// check: it stops the emulator, waits 200 ms, sets Stop, waits another 200 ms and raises
        /// OnGotoStop. After that, the Stop check returns true if the state is Connected, and the
        /// method returns false otherwise.
        /// </summary>
        public bool GotoStop
		{
			get
			{
                if (isEmulatorConnected())
                {
                    StopEmulator();
                    Wait(200);
                    Device_State = DynEnums.ValueOf("Device_State.Stop", DeviceId);
                    Wait(200);
                    if (OnGotoStop != null) OnGotoStop();
                }
                if (Connection_State != DynEnums.ValueOf("Connect_State.Connected", DeviceId))
                {
                    return false;
                }
				if (Device_State == DynEnums.ValueOf("Device_State.Stop",DeviceId))
				{
					return true;
				}
				// Otherwise the same idle wait gates SYSTEM_GOTOSTOP, which is sent with 0x05, and
				// OnGotoStop is raised only on Success.
				if (!this.IdleRequest)
				{
					return false;
				}
				this.Transmit_State = DynEnums.ValueOf("Transmit_State.BetriebsartChange",DeviceId);                
                if(this.SendCommand(DynEnums.ValueOf("Command_Code.SYSTEM_GOTOSTOP",DeviceId),0x05,0).State == DynEnums.ValueOf("Command_State.Success", DeviceId))
				{
                    if (OnGotoStop != null)
					{
                        OnGotoStop();
					}                    
					return true;
				}
				return false;
			}
		}

		public bool TryIdle()
		{
            return this.IdleRequest;
		}

        public bool IdleRequestState = false;

        /// <summary>
        /// Waits for the transmit side to settle. It returns true at once when already Idle;
        /// otherwise it sets IdleRequestState and polls every 100 ms until Transmit_State is Idle
        /// or Abort, or Command_Expire milliseconds pass. Only Idle yields true: if Abort is
        /// reached after 300 ms, the loop ends and the result is false.
        /// </summary>
        public bool IdleRequest
		{
			get {
                
                if (this.IsIdle)
				{
					return true;
				}
                // IdleRequestState stays true only during the polling and is cleared whichever way
                // the loop exits.
                IdleRequestState = true;
				DateTime StartTime = DateTime.Now;
                while (this.Transmit_State != DynEnums.ValueOf("Transmit_State.Abort", DeviceId) && this.Transmit_State != DynEnums.ValueOf("Transmit_State.Idle", DeviceId))
				{
					if (DateTime.Now.Subtract(StartTime).TotalMilliseconds > ConnectionConfig.Command_Expire)
					{
						break;
					}
					Wait(100);
				}
                IdleRequestState = false;
                if (this.Transmit_State == DynEnums.ValueOf("Transmit_State.Idle", DeviceId))
				{
					return true;
				}
				return false;
            
                }
        }

		public bool IsIdle
		{
			get { return this.Transmit_State == DynEnums.ValueOf("Transmit_State.Idle", DeviceId); }
		}

        /// <summary>
        /// Reads and writes the port name of the single SerialPort. A rejected name, for example
        /// one set while the port is open, is recorded in ErrorMessage instead of thrown, and the
        /// cache changes only after the name was accepted.
        /// </summary>
        public string SerialComPort
        {
            get
            {
                if (this.SP != null)
                {
                    return this.SP.PortName;
                }
                return null;
            }
            set
            {
                try
                {
                    this.SP.PortName = value;
                    this.SerialComPort_Cache = value;
                }
                catch (Exception ex)
                {
                     ErrorMessage = "SerialComPort : " + ex.Message;
                }
            }
        }

        /// <summary>
        /// Text form of the TCP port. The setter uses int.Parse: "502" sets the port to 502 and
        /// updates the cache, while "abc" leaves both unchanged and writes the parse error to
        /// ErrorMessage.
        /// </summary>
        public string EthernetPortName
        {
            get
            {
                return this.EthernetPort.ToString();
            }
            set
            {
                try
                {
                    this.EthernetPort = int.Parse(value);
                    this.EthernetPort_Cache = value;
                }
                catch (Exception ex)
                {
                    ErrorMessage = "EthernetPort : " + ex.Message;
                }
            }
        }
        #endregion publicmethods

        #region privatemethods
        /// <summary>
        /// Serial errors are only recorded as text; the connection state is not changed here.
        /// </summary>
        private void SP_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {            
            ErrorMessage = "SP_ErrorReceived : " + e.EventType.ToString();
        }

        /// <summary>
        /// Reads one RPC packet and hands it to Receive_Packet. The read length follows the device
        /// type: 32 bytes for Compact and EncoderBox, 140 for Modular, Modular200 and SCP, and none
        /// for any other known type. While the type is still Unknown, the reflected path sizes the
        /// read by SupposedDeviceType, and a native library is probed with a 32-byte read first.
        /// </summary>
        private void RPC_DataReceivedProc()
        {
            int nToRead = 0;
            byte[] r_Buffer = null;
            ushort r_BytesRead = 0;
            bool IS_CSharp_RtnValueOK = false;
            bool IsRead = false;

            if (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Unknown", DeviceId))
            {
                if (Is_CSharp_RPC)
                {
                    if (SupposedDeviceType == DynEnums.ValueOf("Connected_Device_Type.EncoderBox",DeviceId))
                    {
                        nToRead = 32;
                    }
                    else
                    {
                        nToRead = 140;
                    }
                }
                else
                {
                    nToRead = 32;
                    r_Buffer = new byte[nToRead];
                    if (ExtendedReadWriteRPC)
                    {
                        IS_CSharp_RtnValueOK = (readdataEx(RPCAddress, (ushort)nToRead, r_Buffer, ref r_BytesRead) != 0);
                    }
                    else
                    {
                        IS_CSharp_RtnValueOK = (readdata((ushort)nToRead, r_Buffer, ref r_BytesRead) != 0);
                    }
                    if (IS_CSharp_RtnValueOK)
                    {
                        if (r_BytesRead != 0)
                        {
                            IsRead = true;
                            if (nToRead < r_BytesRead)
                            {
                                nToRead = r_BytesRead;
                                byte[] OriginalBytes = new byte[32];
                                r_Buffer.CopyTo(OriginalBytes, 0);
                                r_Buffer = new byte[nToRead];
                                System.Buffer.BlockCopy(OriginalBytes, 0, r_Buffer, 0, 32);
                                OriginalBytes = new byte[nToRead - 32];
                                if (r_BytesRead > OriginalBytes.Length)
                                {
                                    System.Buffer.BlockCopy(OriginalBytes, 0, r_Buffer, 32, nToRead - 32);
                                }
                            }
                        }                        
                    }
                }
            }
            else if (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId) || ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.EncoderBox", DeviceId))
            {
                nToRead = 32;
            }
            else if (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId) || ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId) || ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId))
            {
                nToRead = 140;
            }

            // No read happens when the length stayed 0.
            if (nToRead > 0)
            {
                try
                {
                    // For the reflected class, the by-ref byte count comes back in the argument
                    // array, so it is read from args after Invoke. The EX variant holds it one
                    // slot later because RPCAddress comes first.
                    if (Is_CSharp_RPC)
                    {
                        r_Buffer = new byte[nToRead];
                        if (ExtendedReadWriteRPC)
                        {
                            object[] args = new object[] { RPCAddress, (ushort)r_Buffer.Length, r_Buffer, r_BytesRead };
                            IS_CSharp_RtnValueOK = ((int)CSharp_ReadDataEx.Invoke(RPCClassObj, args)) != 0;
                            r_BytesRead = (ushort)args[3];
                        }
                        else
                        {
                            object[] args = new object[] { (ushort)r_Buffer.Length, r_Buffer, r_BytesRead };
                            IS_CSharp_RtnValueOK = ((int)CSharp_ReadData.Invoke(RPCClassObj, args)) != 0;
                            r_BytesRead = (ushort)args[2];                            
                        }
                    }
                    else
                    {
                        // A native read already done by the Unknown-type probe is reused instead
                        // of reading again.
                        if (!IsRead)
                        {
                            r_Buffer = new byte[nToRead];
                            if (ExtendedReadWriteRPC)
                                IS_CSharp_RtnValueOK = readdataEx(RPCAddress, (ushort)nToRead, r_Buffer, ref r_BytesRead) != 0;
                            else
                                IS_CSharp_RtnValueOK = readdata((ushort)nToRead, r_Buffer, ref r_BytesRead) != 0;
                        }
                    }

                    // Only a nonzero return with a nonzero byte count yields a packet, and the
                    // count is stored in RecievePacketLength before Receive_Packet runs.
                    if (IS_CSharp_RtnValueOK)
                    {
                        if (r_BytesRead != 0)
                        {
                            RecievePacketLength = (short)r_BytesRead;
                            Receive_Packet(r_Buffer);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Read errors are recorded in ErrorMessage and the packet is dropped.
                    ErrorMessage = "RPC_DataReceived : " + ex.Message;
                }
            }
        }
        #endregion privatemethods
    }
}
