/*
 * Edits one device's connection settings held in a ConnectClass: the medium (serial, TCP, RPC or
 * emulator DLL), the serial and Ethernet port, the IP addresses, the RPC DLL path and the timeout.
 * The constructor and FetchData copy the device's current values into backing fields and pick
 * defaults. StoreData then validates the edited values and writes them back. Every property change
 * that goes through SetProperty calls StoreData at once, so edits reach the ConnectClass as they
 * are made rather than on a final confirm. OnLoadedExecute moves the device into the Configure
 * state, and StoreData returns it to Disconnected.
 */
#region using

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows;
using ConnectionClassLibrary;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using SafePLC.Core;
using SafePLC.Core.Utilities;
using AlneZo;
using Constants = SafePLC.Core.Constants;
using Application = System.Windows.Forms.Application;
using DialogResult = System.Windows.Forms.DialogResult;
using MessageBox = System.Windows.MessageBox;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
using ProgressBar = System.Windows.Controls.ProgressBar;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;

#endregion

namespace SafePLC.MVVM.ViewModel
{
    internal class ConnectClassVM : ViewModelBase
    {
        /// <summary>
        /// The device whose settings are shown; FetchData reads it, StoreData writes it, and it is
        /// never replaced after construction.
        /// </summary>
        private readonly ConnectClass _connect;
        private string _timeout;
        private bool _isRsChecked;
        private bool _isEthernetChecked;
        private bool _isRpcChecked;
        private bool _isDllChecked;
        /// <summary>
        /// Filled by FetchData from the serial ports found on the machine and from _listOfPorts;
        /// the constructor hooks CollectionChanged so each add or clear is reported as a ComPorts
        /// or EthernetPorts change.
        /// </summary>
        private ObservableCollection<string> _comPorts;
        private ObservableCollection<string> _ethernetPorts;
        /// <summary>
        /// Copied from the main settings in FetchData; they only drive the visibility properties
        /// IsRpcActivate and IsSelectEthernetPortActive.
        /// </summary>
        private bool _isRPCActivate;
        private bool _selectEthernetPort;

        public RelayCommand OnLoadedCommand { get; private set; }
        public RelayCommand ChooseRpcDllPathCommand { get; private set; }
        public RelayCommand ChooseDllPathCommand { get; private set; }

        /// <summary>
        /// Raises its change notification on every set, even when the value is unchanged, and
        /// unlike the SetProperty-backed properties it does not trigger StoreData.
        /// </summary>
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
            set { SetProperty(ref _isVisible, value, "IsVisible"); }
        }

        /// <summary>
        /// Kept as text; StoreData parses it as an integer and leaves the device's Timeout_Interval
        /// untouched when parsing fails, for example for "abc" or an empty string.
        /// </summary>
        public string Timeout
        {
            get { return _timeout; }
            set { SetProperty(ref _timeout, value, "Timeout"); }
        }

        /// <summary>
        /// The four medium flags form a radio group: setting one to true sets the other three to
        /// false through their setters, while setting one to false clears nothing else. Each
        /// changed flag calls StoreData. Switching from serial to Ethernet therefore first stores
        /// with both flags true, where TCP wins because StoreData applies it later. It then stores
        /// again once the serial flag is cleared.
        /// </summary>
        public bool IsRsChecked
        {
            get { return _isRsChecked; }
            set
            {
                SetProperty(ref _isRsChecked, value, "IsRsChecked");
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
            get { return _isEthernetChecked; }
            set
            {
                SetProperty(ref _isEthernetChecked, value, "IsEthernetChecked");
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
            get { return _isRpcChecked; }
            set
            {
                SetProperty(ref _isRpcChecked, value, "IsRpcChecked");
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
            get { return _isDllChecked; }
            set
            {
                SetProperty(ref _isDllChecked, value, "IsDllChecked");
                if (value)
                {
                    IsRsChecked = false;
                    IsEthernetChecked = false;
                    IsRpcChecked = false;
                }
            }
        }

        /// <summary>
        /// Hidden rather than Collapsed, so the RPC controls keep their place in the layout while
        /// invisible; the flag comes from the main settings through FetchData.
        /// </summary>
        public Visibility IsRpcActivate
        {
            get
            {
                if (_isRPCActivate)
                {
                    return Visibility.Visible;
                }

                return Visibility.Hidden;
            }
        }

        /// <summary>
        /// Same pattern as IsRpcActivate, driven by the SelectEthernetPort main setting.
        /// </summary>
        public Visibility IsSelectEthernetPortActive
        {
            get
            {
                if (_selectEthernetPort)
                {
                    return Visibility.Visible;
                }

                return Visibility.Hidden;
            }
        }

        public ObservableCollection<string> ComPorts
        {
            get { return _comPorts; }
            private set { SetProperty(ref _comPorts, value, "ComPorts"); }
        }

        /// <summary>
        /// Index into ComPorts; -1 means nothing is chosen yet, which lets FetchData pick a
        /// default. StoreData writes the port only if the index points at an existing, non-empty
        /// entry.
        /// </summary>
        public int SelectedComPortIdx
        {
            get { return _selectedComPortIdx; }
            set { SetProperty(ref _selectedComPortIdx, value, "SelectedComPortIdx"); }
        }

        public ObservableCollection<string> EthernetPorts
        {
            get { return _ethernetPorts; }
            private set { SetProperty(ref _ethernetPorts, value, "EthernetPorts"); }
        }

        public int SelectedEthernetPortIdx
        {
            get { return _selectedEthernetPortIdx; }
            set { SetProperty(ref _selectedEthernetPortIdx, value, "SelectedEthernetPortIdx"); }
        }

        /// <summary>
        /// Free text; StoreData strips spaces and turns commas into dots before validating, so
        /// "192,168,0,10" is accepted as 192.168.0.10. An empty value is allowed and stored as
        /// empty.
        /// </summary>
        public string EthrIpAddress
        {
            get { return _ethrIpAddress; }
            set { SetProperty(ref _ethrIpAddress, value, "EthrIpAddress"); }
        }

        /// <summary>
        /// Changing this while RPC is selected takes a special path in SetProperty so that the new
        /// DLL gets checked.
        /// </summary>
        public string RpcDllPath
        {
            get { return _rpcDllPath; }
            set { SetProperty(ref _rpcDllPath, value, "RpcDllPath"); }
        }

        public string DllPath
        {
            get { return _dllPath; }
            set { SetProperty(ref _dllPath, value, "DllPath"); }
        }

        public string RpcIpAddress
        {
            get { return _rpcIpAddress; }
            set { SetProperty(ref _rpcIpAddress, value, "RpcIpAddress"); }
        }

        /// <summary>
        /// Start values: -1 indices mean no port chosen, and the empty IP strings pass StoreData's
        /// validation.
        /// </summary>
        private bool _canConfigure = true;
        private bool _isVisible = true;
        private int _selectedComPortIdx = -1;
        private int _selectedEthernetPortIdx = -1;
        private string _ethrIpAddress = string.Empty;
        private string _rpcIpAddress = string.Empty;
        private string _rpcDllPath = string.Empty;
        private string _dllPath = string.Empty;

        /// <summary>
        /// Fixed port numbers offered in the Ethernet port list; FetchData appends them to
        /// EthernetPorts.
        /// </summary>
        private List<string> _listOfPorts = new List<string>
        {
            "50000", "30100", "32000", "35000", "39000", "41000", "42000",
            "45000"
        };

        /// <summary>
        /// Throws on a null ConnectClass. The RPC DLL path is set on the backing field directly, so
        /// no StoreData runs for it. A command-line IP goes through the EthrIpAddress setter, which
        /// calls StoreData and writes it into the device. That happens before FetchData reads the
        /// device IP back, so the argument survives the reload if it parses.
        /// </summary>
        public ConnectClassVM(ConnectClass connectClassInstance)
        {
            if (connectClassInstance == null)
            {
                throw new ArgumentNullException("connectClassInstance");
            }

            _connect = connectClassInstance;

            _comPorts = new ObservableCollection<string>();
            _comPorts.CollectionChanged += (s, e) => { RaisePropertyChanged("ComPorts"); };

            _ethernetPorts = new ObservableCollection<string>();
            _ethernetPorts.CollectionChanged += (s, e) => { RaisePropertyChanged("EthernetPorts"); };

            // create commands
            OnLoadedCommand = new RelayCommand(OnLoadedExecute);
            ChooseRpcDllPathCommand = new RelayCommand(ChooseRpcDllPathExecute);
            ChooseDllPathCommand = new RelayCommand(ChooseDllPathExecute);

            _rpcDllPath = Path.GetDirectoryName(Application.ExecutablePath) + "\\dllCom.dll";

            var ipAddress = SafePlcApi.Current.getCommandLineArg(Constants.CommandLineArgIp);
            if (string.IsNullOrEmpty(EthrIpAddress) && !String.IsNullOrEmpty(ipAddress))
            {
                EthrIpAddress = ipAddress;
            }

            // Points the device at dllCom.dll beside the executable, replacing any earlier RPCDLL.
            // FetchData then copies this into RpcDllPath, where the equal string makes SetProperty
            // return without storing.
            connectClassInstance.RPCDLL = Path.GetDirectoryName(Application.ExecutablePath) + "\\dllCom.dll";
            // true makes FetchData end with StoreData, so defaults it picked, such as the first
            // COM port, reach the device at once.
            FetchData(true);
        }

        /// <summary>
        /// Reloads the view from the device and the machine. Backing fields are set directly, so
        /// the radio-group cascades and per-change StoreData calls do not run here; StoreData runs
        /// once at the end when storeData is true.
        /// </summary>
        private void FetchData(bool storeData)
        {
            _comPorts.Clear();
            SerialPort.GetPortNames().ToList().ForEach(p => _comPorts.Add(p));

            // A port is chosen only when none is selected: the device's stored port if present,
            // otherwise the first. With COM1 and COM3 and a stored COM3 the index becomes 1; with
            // a stored COM7 it becomes 0. No ports leaves it at -1.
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

            _listOfPorts.ForEach(p => _ethernetPorts.Add(p));

            // Same default rule as for the COM ports, matched against the device's
            // EthernetPortName.
            if (_ethernetPorts.Count > 0 && _selectedEthernetPortIdx == -1)
            {
                if (_ethernetPorts.IndexOf(_connect.EthernetPortName) != -1)
                {
                    _selectedEthernetPortIdx = _ethernetPorts.IndexOf(_connect.EthernetPortName);
                }
                else
                {
                    _selectedEthernetPortIdx = 0;
                }
            }

            // A device with no medium is switched to serial before the flags are derived, so it
            // shows serial selected.
            if (_connect.Connection_Media == DynEnums.ValueOf("Connect_Media.None", _connect.DeviceId))
            {
                _connect.Connection_Media = DynEnums.ValueOf("Connect_Media.Serial", _connect.DeviceId);
            }

            // Each known medium value maps to one flag with the other three cleared.
            if (_connect.Connection_Media == DynEnums.ValueOf("Connect_Media.EmulatorDLL", _connect.DeviceId))
            {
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

            _isRPCActivate = SafePLC.Core.Settings.MainSettings.RPCActivate;
            _selectEthernetPort = SafePLC.Core.Settings.MainSettings.SelectEthernetPort;

            // Keeps the device's emulator flag in line with the derived selection.
            _connect.IsEmulatorChecked = _isDllChecked;

            IPAddress ipaddress;

            // Stored IPs are copied only if they parse, in the form IPAddress.ToString produces;
            // an unparsable value leaves the field as it was.
            if (IPAddress.TryParse(_connect.IP, out ipaddress))
            {
                _ethrIpAddress = ipaddress.ToString();
            }

            if (IPAddress.TryParse(_connect.RPCIP, out ipaddress))
            {
                _rpcIpAddress = ipaddress.ToString();
            }

            // The timeout text comes from the global ConnectionConfig command timeout rather than
            // from the device. RpcDllPath is set through the property, so a differing path runs
            // SetProperty and StoreData.
            _timeout = ConnectionConfig.Command_Timeout_Interval.ToString();
            RpcDllPath = _connect.RPCDLL;

            if (storeData)
            {
                StoreData();
            }
        }
        /// <summary>
        /// Runs when the view loads. Only a Disconnected device can be configured; otherwise a
        /// message is shown and the view is hidden. On success the device enters Configure, which
        /// any later StoreData call sets back to Disconnected.
        /// </summary>
        private void OnLoadedExecute()
        {
            // check, if device can be configured
            if (_connect.Connection_State != DynEnums.ValueOf("Connect_State.Disconnected", _connect.DeviceId))
            {
                DiMessageHelper.ShowMessage(LocalizationMgr.GetString("IDS_Cannot_Configure", true));
                IsVisible = false;
                return;
            }

            _connect.Connection_State = DynEnums.ValueOf("Connect_State.Configure", _connect.DeviceId);
        }

        /// <summary>
        /// Opens a file dialog in the executable's folder; cancelling keeps the current path. A
        /// chosen file goes through RpcDllPath and so through SetProperty's RPC handling.
        /// </summary>
        private void ChooseRpcDllPathExecute()
        {
            var ofDialog = new OpenFileDialog();
            ofDialog.InitialDirectory = Path.GetDirectoryName(Application.ExecutablePath);
            ofDialog.Filter = SafePLC.Core.LocalizationMgr.GetString("IDS_RPC_Dll_Filter", true);

            if (ofDialog.ShowDialog() == DialogResult.Cancel)
            {
                return;
            }

            RpcDllPath = ofDialog.FileName;
        }

        /// <summary>
        /// Like ChooseRpcDllPathExecute but with no start folder, and the result goes to DllPath.
        /// </summary>
        private void ChooseDllPathExecute()
        {
            var ofDialog = new OpenFileDialog();
            ofDialog.Filter = SafePLC.Core.LocalizationMgr.GetString("IDS_RPC_Dll_Filter", true);

            if (ofDialog.ShowDialog() == DialogResult.Cancel)
            {
                return;
            }

            DllPath = ofDialog.FileName;
        }

        /// <summary>
        /// Writes the edited values into the device. Both IPs are normalized and validated first;
        /// if either is non-empty and invalid, a message is shown and nothing at all is written.
        /// </summary>
        private void StoreData()
        {
            IPAddress validator;
            // check until it is empty or valid
            string ip = EthrIpAddress.Replace(" ", "").Replace(",", ".");
            if (ip.Length != 0 && !IPAddress.TryParse(ip, out validator))
            {
                DiMessageHelper.ShowMessage("IP address is not valid.");
                return;
            }

            ip = RpcIpAddress.Replace(" ", "").Replace(",", ".");
            if (ip.Length != 0 && !IPAddress.TryParse(ip, out validator))
            {
                DiMessageHelper.ShowMessage("RPC IP address is not valid.");
                return;
            }

            var selectedComPort = ComPorts.ElementAtOrDefault(SelectedComPortIdx);
            if (!String.IsNullOrEmpty(selectedComPort))
            {
                _connect.SerialComPort = selectedComPort;
            }

            var selectedEthernetPort = EthernetPorts.ElementAtOrDefault(SelectedEthernetPortIdx);
            if (!String.IsNullOrEmpty(selectedEthernetPort))
            {
                _connect.EthernetPortName = selectedEthernetPort;
            }

            // Normalized the same way as in the checks above, so the stored text is exactly what
            // was validated.
            _connect.IP = EthrIpAddress.Replace(" ", "").Replace(",", ".");
            _connect.RPCIP = RpcIpAddress.Replace(" ", "").Replace(",", ".");
            _connect.RPCDLL = RpcDllPath;

            // The medium checks run in a fixed order, so if several flags are true, as happens
            // midway through a radio-group switch, the later one wins: EmulatorDLL over RPC over
            // TCP over Serial.
            if (IsRsChecked)
            {
                _connect.Connection_Media = DynEnums.ValueOf("Connect_Media.Serial", _connect.DeviceId);
            }

            if (IsEthernetChecked)
            {
                _connect.Connection_Media = DynEnums.ValueOf("Connect_Media.TCP", _connect.DeviceId);
            }

            // Selecting RPC also checks the DLL at RPCDLL. A false result or any exception only
            // shows a message, and the medium stays RPC.
            if (IsRpcChecked)
            {
                _connect.Connection_Media = DynEnums.ValueOf("Connect_Media.RPC", _connect.DeviceId);
                try
                {
                    if (!_connect.CheckDllInterface(_connect.RPCDLL))
                    {
                        DiMessageHelper.ShowMessage("DLL Standard functions cannot be found.");
                    }
                }
                catch (Exception)
                {
                    DiMessageHelper.ShowMessage("DLL Standard functions cannot be found.");
                }
            }

            if (IsDllChecked)
            {
                _connect.Connection_Media = DynEnums.ValueOf("Connect_Media.EmulatorDLL", _connect.DeviceId);
            }

            _connect.IsEmulatorChecked = IsDllChecked;

            int timeout;
            if (int.TryParse(Timeout, out timeout))
            {
                _connect.Timeout_Interval = timeout;
            }

            // Ends a configuration session begun by OnLoadedExecute; any other state is left as it
            // is.
            if (_connect.Connection_State == DynEnums.ValueOf("Connect_State.Configure", _connect.DeviceId))
            {
                _connect.Connection_State = DynEnums.ValueOf("Connect_State.Disconnected", _connect.DeviceId);
            }
        }

        /// <summary>
        /// Returns the device to Disconnected without writing any edited value.
        /// </summary>
        private void DiscardData()
        {
            _connect.Connection_State = DynEnums.ValueOf("Connect_State.Disconnected", _connect.DeviceId);
        }

        /// <summary>
        /// Assigns and notifies only on a real change; an unchanged value returns before the name
        /// check and before StoreData. Every real change then calls StoreData.
        /// </summary>
        protected void SetProperty<T>(ref T storage, T value, string propertyName)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return;
            }

            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentNullException("propertyName");
            }

            if (!Equals(storage, value))
            {
                storage = value;
                RaisePropertyChanged(propertyName);
            }

            // When the RPC DLL path changes while RPC is selected, DLL is selected first, which
            // clears the RPC flag, so this store uses the emulator medium. RPC is then selected
            // again, which runs SetProperty and StoreData once more. The last store therefore has
            // RPC alone selected and checks the new DLL through CheckDllInterface.
            bool restoreRpcBool = false;
            if (propertyName.Equals("RpcDllPath") && IsRpcChecked)
            {
                IsDllChecked = true;
                restoreRpcBool = true;
            }

            StoreData();

            if (restoreRpcBool)
            {
                IsRpcChecked = true;
            }
        }
    }
}
