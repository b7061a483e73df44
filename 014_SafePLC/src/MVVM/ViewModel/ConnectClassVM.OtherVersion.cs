using System;
using System.Collections.ObjectModel;
using System.IO.Ports;
using System.Linq;
using System.Net;
using ConnectionClassLibrary;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using SafePLC.Core;
using AlneZo;
using Application = System.Windows.Application;


namespace SafePLC.MVVM.ViewModel
{
    /// <summary>
    /// View model for the connection dialog. Each real property change is written back into the
    /// ConnectClass through StoreData, so there is no separate apply step.
    /// </summary>
    internal class ConnectClassVM : ViewModelBase
    {
        private readonly ConnectClass _connect;
        private bool _canConfigure = true;
        private bool _isVisible = true;
        private string _timeout;
        private bool _isRsChecked;
        private bool _isEthernetChecked;
        private bool _isRpcChecked;
        private bool _isSimulatorChecked;
        private bool _isDllChecked;
        private ObservableCollection<string> _comPorts;
        private int _selectedComPortIdx = -1;
        private string _ethrIpAddress = string.Empty;
        private string _rpcIpAddress = string.Empty;
        private string _rpcDllPath = string.Empty;
        private string _dllPath = string.Empty;
        private bool _isRPCActivate = false;

        public RelayCommand OnLoadedCommand { get; private set; }

        public RelayCommand ChooseRpcDllPathCommand { get; private set; }

        public RelayCommand PSC1DevicesCommand { get; private set; }

        public RelayCommand ChooseDllPathCommand { get; private set; }


        /// <summary>
        /// Throws ArgumentNullException for a null instance. The fields are loaded and stored once
        /// here, so the dialog opens with the current settings already written back.
        /// </summary>
        public ConnectClassVM(ConnectClass connectClassInstance)
        {
            if (connectClassInstance == null)
            {
                throw new ArgumentNullException("connectClassInstance");
            }

            _connect = connectClassInstance;
            _comPorts = new ObservableCollection<string>();
            // Clear and Add on the port list are forwarded as a ComPorts change, so bindings
            // refresh the whole list.
            _comPorts.CollectionChanged += (s, e) =>
                {
                    RaisePropertyChanged("ComPorts");
                };

            OnLoadedCommand = new RelayCommand(OnLoadedExecute);
            ChooseRpcDllPathCommand = new RelayCommand(ChooseRpcDllPathExecute);
            ChooseDllPathCommand = new RelayCommand(ChooseDllPathExecute);

            FetchData(true);
        }

        #region Command Handlers

        /// <summary>
        /// Reloads the fields from the ConnectClass. Fields are set directly, not through the
        /// properties, so the mutual-exclusion setters and their StoreData calls don't run during
        /// the load.
        /// </summary>
        private void FetchData(bool storeData)
        {
            _comPorts.Clear();
            SerialPort.GetPortNames().ToList().ForEach(p => { _comPorts.Add(p); });
            // A port is picked only while nothing is selected: the configured port if it is
            // listed, else the first one. With no ports the index stays -1.
            if (_comPorts.Count > 0 && _selectedComPortIdx == -1)
            {
                if (_comPorts.IndexOf(_connect.SerialComPort) != -1)
                {
                    _selectedComPortIdx = _comPorts.IndexOf(_connect.SerialComPort);
                }
                else
                {
                    _selectedComPortIdx = 0;
                }
            }

            // A media of None is replaced by Serial before the flags are derived, so one media
            // option is always set after loading.
            if (_connect.Connection_Media == DynEnums.ValueOf("Connect_Media.None", _connect.DeviceId))
            {
                _connect.Connection_Media = DynEnums.ValueOf("Connect_Media.Serial", _connect.DeviceId);
            }
            if (_connect.Connection_Media == DynEnums.ValueOf("Connect_Media.EmulatorDLL", _connect.DeviceId))
            {
                _isSimulatorChecked = true;
                _isDllChecked = true;
                _isRpcChecked = _isRsChecked = _isEthernetChecked = false;
            }
            if (_connect.Connection_Media == DynEnums.ValueOf("Connect_Media.Serial", _connect.DeviceId))
            {
                _isRsChecked = true;
                _isDllChecked = _isEthernetChecked = _isRpcChecked = false;
            }
            if (_connect.Connection_Media == DynEnums.ValueOf("Connect_Media.TCP", _connect.DeviceId))
            {
                _isEthernetChecked = true;
                _isDllChecked = _isRsChecked = _isRpcChecked = false;
            }
            if (_connect.Connection_Media == DynEnums.ValueOf("Connect_Media.RPC", _connect.DeviceId))
            {
                _isRpcChecked = true;
                _isDllChecked = _isRsChecked = _isEthernetChecked = false;
            }

            _connect.IsEmulatorChecked = _isDllChecked;

            // An address that doesn't parse leaves the field at its previous value, which starts
            // empty.
            IPAddress outIpAddress;
            if (IPAddress.TryParse(_connect.IP, out outIpAddress))
            {
                _ethrIpAddress = outIpAddress.ToString();
            }

            if (IPAddress.TryParse(_connect.RPCIP, out outIpAddress))
            {
                _rpcIpAddress = outIpAddress.ToString();
            }

            _timeout = ConnectionConfig.Command_Timeout_Interval.ToString();

            // This goes through the property, so StoreData runs whenever the path differs from the
            // field, even when storeData is false.
            RpcDllPath = _connect.RPCDLL;

            if (storeData)
            {
                StoreData();
            }
        }

        /// <summary>
        /// Configuration is refused and the view hidden unless the link is Disconnected. Otherwise
        /// the state moves to Configure.
        /// </summary>
        private void OnLoadedExecute()
        {
            if (_connect.Connection_State != DynEnums.ValueOf("Connect_State.Disconnected", _connect.DeviceId))
            {
                DiMessageHelper.ShowMessage(LocalizationMgr.GetString("IDS_Cannot_Configure", true));
                this.IsVisible = false;
                return;
            }
            _connect.Connection_State = DynEnums.ValueOf("Connect_State.Configure", _connect.DeviceId);
        }

        private void ChooseRpcDllPathExecute()
        {
            var ofd = new System.Windows.Forms.OpenFileDialog();
            ofd.Filter = LocalizationMgr.GetString("IDS_RPC_Dll_Filter", true);
            // Cancelling leaves the current path untouched.
            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
            {
                return;
            }
            RpcDllPath = ofd.FileName;
        }

        private void ChooseDllPathExecute()
        {
            var ofd = new System.Windows.Forms.OpenFileDialog();
            ofd.Filter = LocalizationMgr.GetString("IDS_RPC_Dll_Filter", true);
            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
            {
                return;
            }
            DllPath = ofd.FileName;
        }

        #endregion Command Handlers

        #region Public Properties

        public bool CanConfigure
        {
            get { return _canConfigure; }
            set
            {
                _canConfigure = value;
                RaisePropertyChanged("CanConfigure");
            }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                SetProperty<bool>(ref _isVisible, value, "IsVisible");
            }
        }

        public string Timeout
        {
            get { return _timeout; }
            set
            {
                SetProperty<string>(ref _timeout, value, "Timeout");
            }
        }

        /// <summary>
        /// Setting any of the four media flags true clears the other three. Each cleared flag
        /// passes through SetProperty and stores again. Setting a flag false selects no other.
        /// </summary>
        public bool IsRsChecked
        {
            get
            {
                return _isRsChecked;
            }
            set
            {
                SetProperty<bool>(ref _isRsChecked, value, "IsRsChecked");
                if (value)
                {
                    IsEthernetChecked = false;
                    IsRpcChecked = false;
                    IsDllChecked = false;
                }
            }
        }

        public bool IsEthernetChecked
        {
            get
            {
                return _isEthernetChecked;
            }
            set
            {
                SetProperty<bool>(ref _isEthernetChecked, value, "IsEthernetChecked");
                if (value)
                {
                    IsRsChecked = false;
                    IsRpcChecked = false;
                    IsDllChecked = false;
                }
            }
        }

        public bool IsRpcChecked
        {
            get
            {
                return _isRpcChecked;
            }
            set
            {
                SetProperty<bool>(ref _isRpcChecked, value, "IsRpcChecked");
                if (value)
                {
                    IsRsChecked = false;
                    IsEthernetChecked = false;
                    IsDllChecked = false;
                }
            }
        }

        public bool IsDllChecked
        {
            get
            {
                return _isDllChecked;
            }
            set
            {
                // The simulator flag follows the DLL flag in both directions.
                SetProperty<bool>(ref _isDllChecked, value, "IsDllChecked");
                if (value)
                {
                    IsRsChecked = false;
                    IsEthernetChecked = false;
                    IsRpcChecked = false;
                    IsSimulatorChecked = true;
                }
                else
                {
                    IsSimulatorChecked = false;
                }
            }
        }

        public bool IsSimulatorChecked
        {
            get
            {
                return _isSimulatorChecked;
            }
            set
            {
                SetProperty<bool>(ref _isSimulatorChecked, value, "IsSimulatorChecked");
            }
        }

        /// <summary>
        /// Hidden, not Collapsed, so the controls keep their layout space.
        /// </summary>
        public System.Windows.Visibility IsRpcActivate
        {
            get
            {
                if (_isRPCActivate)
                {
                    return System.Windows.Visibility.Visible;
                }
                return System.Windows.Visibility.Hidden;
            }
        }

        public ObservableCollection<string> ComPorts
        {
            get
            {
                return _comPorts;
            }
            private set
            {
                SetProperty<ObservableCollection<string>>(ref _comPorts, value, "ComPorts");
            }
        }

        public int SelectedComPortIdx
        {
            get { return _selectedComPortIdx; }
            set { SetProperty<int>(ref _selectedComPortIdx, value, "SelectedComPortIdx"); }
        }

        public string EthrIpAddress
        {
            get { return _ethrIpAddress; }
            set
            {
                SetProperty<string>(ref _ethrIpAddress, value, "EthrIpAddress");
            }
        }

        public string RpcDllPath
        {
            get { return _rpcDllPath; }
            set
            {
                SetProperty<string>(ref _rpcDllPath, value, "RpcDllPath");
            }
        }

        public string DllPath
        {
            get { return _dllPath; }
            set
            {
                SetProperty<string>(ref _dllPath, value, "DllPath");
            }
        }

        public string RpcIpAddress
        {
            get { return _rpcIpAddress; }
            set
            {
                SetProperty<string>(ref _rpcIpAddress, value, "RpcIpAddress");
            }
        }

        #endregion Public Properties

        #region Helper methods

        /// <summary>
        /// Copies the dialog values into the ConnectClass. An invalid address shows a message and
        /// returns before anything is written.
        /// </summary>
        private void StoreData()
        {
            IPAddress outIpAddress;
            string ipAddress = EthrIpAddress.Replace(" ", "").Replace(",", ".");
            if (ipAddress.Length > 0 && !IPAddress.TryParse(ipAddress, out outIpAddress))
            {
                DiMessageHelper.ShowMessage("IP address is not valid.");
                return;
            }
            ipAddress = RpcIpAddress.Replace(" ", "").Replace(",", ".");
            if (ipAddress.Length > 0 && !IPAddress.TryParse(ipAddress, out outIpAddress))
            {
                DiMessageHelper.ShowMessage("RPC IP address is not valid.");
                return;
            }

            // ElementAtOrDefault yields null for -1 or an index past the list, and the stored port
            // is then kept.
            string selectedComPort = ComPorts.ElementAtOrDefault(SelectedComPortIdx);
            if (!string.IsNullOrEmpty(selectedComPort))
            {
                _connect.SerialComPort = selectedComPort;
            }

            _connect.IP = EthrIpAddress.Replace(" ", "").Replace(",", ".");
            _connect.RPCIP = RpcIpAddress.Replace(" ", "").Replace(",", ".");
            _connect.RPCDLL = RpcDllPath;

            // If no flag is set, the media keeps its value. For RPC, the DLL check only warns, and
            // the RPC media is stored either way.
            if (IsRsChecked) { _connect.Connection_Media = DynEnums.ValueOf("Connect_Media.Serial", _connect.DeviceId); }
            if (IsEthernetChecked) { _connect.Connection_Media = DynEnums.ValueOf("Connect_Media.TCP", _connect.DeviceId); }
            if (IsRpcChecked)
            {
                _connect.Connection_Media = DynEnums.ValueOf("Connect_Media.RPC", _connect.DeviceId);
                if (!_connect.CheckDllInterface(_connect.RPCDLL))
                {
                    DiMessageHelper.ShowMessage("DLL Standard functions cannot be found.");
                }
            }
            if (IsDllChecked) { _connect.Connection_Media = DynEnums.ValueOf("Connect_Media.EmulatorDLL", _connect.DeviceId); }
            _connect.IsEmulatorChecked = IsDllChecked;

            int timeoutInterval;
            // A non-numeric timeout leaves Timeout_Interval unchanged.
            if (Int32.TryParse(Timeout, out timeoutInterval)) { _connect.Timeout_Interval = timeoutInterval; }

            // Storing ends the Configure state set by OnLoadedExecute; a live connection keeps its state.
            if (_connect.Connection_State == DynEnums.ValueOf("Connect_State.Configure", _connect.DeviceId)) { _connect.Connection_State = DynEnums.ValueOf("Connect_State.Disconnected", _connect.DeviceId); }
        }

        private void DiscardData()
        {
            _connect.Connection_State = DynEnums.ValueOf("Connect_State.Disconnected", _connect.DeviceId);
        }

        /// <summary>
        /// Returns at once for an equal value. Otherwise it assigns, raises the change and then
        /// calls StoreData, so each real edit is persisted immediately.
        /// </summary>
        protected void SetProperty<T>(ref T storage, T value, String propertyName)
        {
            if (System.Collections.Generic.EqualityComparer<T>.Default.Equals(storage, value))
            {
                return;
            }

            if (String.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentNullException("propertyName");
            }

            if (!Object.Equals(storage, value))
            {
                storage = value;
                RaisePropertyChanged(propertyName);
            }
            StoreData();
        }

        #endregion Helper methods
    }
}
