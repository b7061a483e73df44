using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Windows.Threading;
using ConnectionClassLibrary;
using Emulator;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using SafePLC.Core.Commands;
using SafePLC.Core.Interfaces;
using SafePLC.Core.UndoFw;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.Model.DeviceInterface.Diagnosis;
using SafePLC.MVVM.Model.Library.LibraryObjects;
using SafePLC.MVVM.View;
using SafePLC.MVVM.View.DeviceInterface;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.DeviceDescription;
using SafePLC.MVVM.ViewModel.DeviceInterface.Diagnosis;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Library;
using SMXDeviceInterface;
using AlneZo;
using SafePLCBase.Core.Utilities;

namespace SafePLC.Core.Diag
{
    /// <summary>
    /// View model behind one master device's interface. It starts the device interface dialog,
    /// forwards its status events to bindings, and owns the diagnosis, scope and emulator windows
    /// and the temp files used for dispatch and reports.
    /// </summary>
    internal class DeviceInterfaceVM : GalaSoft.MvvmLight.ViewModelBase, IDeviceInterfaceVM
    {
        private readonly WindowsFormsHost _diagnosticsHost = new WindowsFormsHost();

        private bool _isInitialized;

        private DialogForm _dialogFormInst;

        private ConnectClass _connectClassInstance;

        private DiagnosisVM _diagnosisVm;

        private ConnectClassVM _connectClassVM;

        private string _cachedConnectionStatus;

        private string _cachedTransmissionStatus;

        private string _cachedStatus;

        private string _cachedDescStatus;

        private string _cachedDescStatusText;

        private string _cachedDuStatus;

        private string _cachedLockStatus;

        private string _cachedMediaStatus;

        private static Dictionary<string, List<VisualConnectorVM>> _activeSheetBlocks;

        private bool _isDeveloperHardlock;

        private bool _isDiagnosisVisible;

        private bool _isVerifiable;

        private readonly WindowsFormsHost _scopeHost = new WindowsFormsHost();

        private ScopeForm _scopeForm;

        private EmulatorForm _emulatorForm;

        /// <summary>
        /// Drives connector labelling and command state refresh while active.
        /// </summary>
        private readonly DispatcherTimer _statusTimer = new DispatcherTimer
        {
            Interval = new TimeSpan(0, 0, 0, 0, 100)
        };

        private bool _isConnectorLabelling;

        private string _reportTempDir;
        private string _dispatchTempDir;

        public DiagnosisVM DiagnosisVM
        {
            get
            {
                return _diagnosisVm;
            }
            set
            {
                _diagnosisVm = value;
                RaisePropertyChanged("DiagnosisVM");
            }
        }

        public ScopeForm ScopeForm
        {
            get
            {
                if (_scopeForm == null)
                {
                    _scopeForm = new ScopeForm { Text = SafePlcApi.Current.LocalizationMgr.GetStringInstance("IDS_Connection_Scope") };
                    _scopeForm.VisibleChanged += delegate
                    {
                        RaisePropertyChanged("IsScopeVisible");
                    };
                }
                return _scopeForm;
            }
        }

        /// <summary>
        /// Builds the emulator form on first access only. Later changes to the project are not
        /// picked up until OnDeactivated drops the form.
        /// </summary>
        public EmulatorForm _EmulatorForm
        {
            get
            {
                if (_emulatorForm == null)
                {
                    // Per-device data is keyed by the IDP_LogDevAddr value, first the master, then
                    // each slave. A repeated address makes Dictionary.Add throw and aborts
                    // building the form.
                    var logDevice = ((DeviceEvent)Device.Device_event).RealMasterVM;

                    Dictionary<string, string> device = new Dictionary<string, string>();
                    Dictionary<string, Bitmap> bitmap = new Dictionary<string, Bitmap>();
                    Dictionary<string, string> GateWayEchoConnectionName = new Dictionary<string, string>();
                    Dictionary<string, string> TransmitDeviceX1 = new Dictionary<string, string>();
                    Dictionary<string, int> DeviceID = new Dictionary<string, int>();

                    var Supports_Extended_Process_Image = false;

                    if (logDevice != null)
                    {
                        string lastAddr = logDevice["IDP_LogDevAddr"].ToString();

                        device.Add(lastAddr, logDevice.BrowserName);
                        // The large icon variant is requested by replacing "small" in the icon
                        // path; iconToBitmap falls back if that file is missing.
                        bitmap.Add(lastAddr, iconToBitmap(logDevice.GetLibraryObjectVM(), logDevice.IconFullPathUri.Replace("small", "large")));
                        // Each value is two parseChildren results joined with ';', one per
                        // interface type, in this fixed order. The emulator receives them as one
                        // string.
                        GateWayEchoConnectionName.Add(lastAddr, parseChildren(logDevice.ChildrenVM, "E") + ";" + parseChildren(logDevice.ChildrenVM, "EAE"));
                        TransmitDeviceX1.Add(lastAddr, parseChildren(logDevice.ChildrenVM, "AD") + ";" + parseChildren(logDevice.ChildrenVM, "AH") + ";" + parseChildren(logDevice.ChildrenVM, "AK") + ";" + parseChildren(logDevice.ChildrenVM, "A") + ";" + parseChildren(logDevice.ChildrenVM, "EAA"));
                        DeviceID.Add(lastAddr, int.Parse(logDevice["IDP_Device_Id"].ToString()));
                        
                        foreach (var slave in logDevice.SlaveChildren)
                        {
                            string Addr = slave["IDP_LogDevAddr"].ToString();

                            device.Add(Addr, slave.BrowserName);
                            bitmap.Add(Addr, iconToBitmap(slave.GetLibraryObjectVM(), slave.IconFullPathUri.Replace("small", "large")));
                            GateWayEchoConnectionName.Add(Addr, parseChildren(slave.ChildrenVM, "E") + ";" + parseChildren(slave.ChildrenVM, "EAE"));
                            TransmitDeviceX1.Add(Addr, parseChildren(slave.ChildrenVM, "AD") + ";" + parseChildren(slave.ChildrenVM, "AH") + ";" + parseChildren(slave.ChildrenVM, "AK") + ";" + parseChildren(slave.ChildrenVM, "A") + ";" + parseChildren(slave.ChildrenVM, "EAA"));
                            DeviceID.Add(Addr, int.Parse(slave["IDP_Device_Id"].ToString()));
                        }

                        // Extended process image stays false unless the master carries the
                        // property. If present, it must parse as a bool.
                        if (logDevice["IDP_Supports_Extended_Process_Image"] != null)
                        {
                            Supports_Extended_Process_Image = bool.Parse(logDevice["IDP_Supports_Extended_Process_Image"].ToString());
                        }
                    }

                    _emulatorForm = new EmulatorForm(device, bitmap, GateWayEchoConnectionName, TransmitDeviceX1, Supports_Extended_Process_Image, DeviceID)
                                        {
                                            Text = SafePlcApi.Current.LocalizationMgr.GetStringInstance("IDS_Connection_Emulator")
                                        };
                    // Must run after the form is assigned, because setEmulatorsCFG does nothing
                    // while _emulatorForm is null.
                    setEmulatorsCFG();

                    _emulatorForm.VisibleChanged += delegate
                    {
                        RaisePropertyChanged("IsEmulatorVisible");
                    };
                    // Set to true once the emulator form exists, since it was just assigned.
                    ConnectClassInstance.IsEmulatorChecked = _emulatorForm != null;
                }
                return _emulatorForm;
            }
        }
        
        /// <summary>
        /// Feeds the current device configuration into the emulator. The first 500 bytes of
        /// Device.Cfg are skipped, so a 1500-byte Cfg yields a 1000-byte buffer. Cfg must hold at
        /// least 500 bytes, or the array size goes negative and throws.
        /// </summary>
        private void setEmulatorsCFG()
        {
            if (_emulatorForm != null && Device.Cfg != null)
            {
                byte[] TryCfg = new byte[Device.Cfg.Length - 500];
                Buffer.BlockCopy(Device.Cfg, 500, TryCfg, 0, TryCfg.Length);
                // CRCs are applied before loading. Modular passes both buffers by ref, so the
                // emulator below must read TryCfg and ProgBuffer only after SetCRC_Modular has
                // updated them.
                if (Device.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Compact", Device.DeviceId))
                {
                    var ret = Device.SetCRC_Compact(TryCfg);
                    // Compact gets its CRC result back as a structure and is converted back to
                    // bytes, replacing the sliced buffer.
                    TryCfg = Device.StructureToByteArray(ret);
                } else if(Device.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", Device.DeviceId))
                {
                    Device.SetCRC_Modular(ref TryCfg, ref Device.ProgBuffer);
                }

                // Every type except Modular loads a single buffer. Modular loads configuration and
                // program separately.
                if (Device.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Unknown", Device.DeviceId) ||
                    Device.Device_Type == DynEnums.ValueOf("Connected_Device_Type.SCP", Device.DeviceId) ||
                    Device.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular200", Device.DeviceId) ||
                    Device.Device_Type == DynEnums.ValueOf("Connected_Device_Type.EncoderBox", Device.DeviceId) ||
                    Device.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Compact", Device.DeviceId))
                {
                    _emulatorForm.loadCfg(TryCfg);
                }
                else if (Device.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", Device.DeviceId))
                {
                    _emulatorForm.loadCfgModular1(TryCfg);
                    _emulatorForm.loadCfgModular2(Device.ProgBuffer);
                }
                _emulatorForm.configurationLoaded = true;
            }
        }

        /// <summary>
        /// Returns null when no library system is available. Otherwise it tries the given path,
        /// then the path without "_large", then the "_small" variant. For "a_large.png" that is
        /// "a_large.png", then "a.png", then "a_small.png". The last candidate is opened without an
        /// existence check.
        /// </summary>
        private Bitmap iconToBitmap(LibraryObjectVM libObjVM, string fileFullPath)
        {
            ILibrarySystem librarySystem = SafePlcApi.Current.LibraryProvider.LibrarySystem;
            if (librarySystem == null)
            {
                return null;
            }
            var newVMWithRelPath = fileFullPath;
            if (!librarySystem.FileExists(newVMWithRelPath))
            {
                newVMWithRelPath = newVMWithRelPath.Replace("_large", "");
                if (!librarySystem.FileExists(newVMWithRelPath))
                {
                    newVMWithRelPath = fileFullPath.Replace("_large", "_small");
                }
            }

            string logMsgOfCaller = "";
            return new Bitmap(librarySystem.GetStream(newVMWithRelPath, ref logMsgOfCaller));
        }

        /// <summary>
        /// Builds a connector summary for one interface type. Unconnected connectors appear by
        /// name; connectors are grouped under the element they connect to. Example: X1 unconnected,
        /// X2 and X3 both connected to S1 gives "X1;S1[X2,X3]". Entries follow Dictionary
        /// enumeration order, and an empty or unmatched collection yields "".
        /// </summary>
        private string parseChildren(UndoObservableCollection<ObjectVM> childrenVM, string type)
        {
            List<string> lineConnectors = new List<string>();
            Dictionary<string, string> _ConnectorNext = new Dictionary<string, string>();

            foreach (var children in childrenVM)
            {
                // Only enabled logical connectors of the requested interface type are counted.
                if (children is LogicalConnectorVM && ((LogicalConnectorVM)children).InterfaceType.Equals(type) && ((LogicalConnectorVM)children).IsEnabled)
                {
                    // For type "Q", connectors without a signal type, and Relay connectors without
                    // a redundant partner, are left out.
                    if (type.Equals("Q"))
                    {
                        if (((LogicalConnectorVM)children).SignalType== null || ((LogicalConnectorVM)children).SignalType.Equals(""))
                        {
                            continue;
                        }
                        if (string.IsNullOrEmpty(((LogicalConnectorVM)children).CorrespRedundantConnectorId) && ((LogicalConnectorVM)children).SignalType.Equals("Relay"))
                        {
                            continue;
                        }

                    }
                    string strConnector = ((LogicalConnectorVM)children).BrowserName;

                    if (((LogicalConnectorVM)children).ConnectedToElement == null)
                    {
                        // An unconnected connector whose name is already a key, from an earlier
                        // connector or a connected element of that name, makes Add throw.
                        _ConnectorNext.Add(strConnector, "");
                    }
                    else
                    {
                        string buff = ((LogicalConnectorVM)children).ConnectedToElement.BrowserName + " [" + ((LogicalConnectorVM)children).BrowserName + "]";

                        string _strConnect = ((LogicalConnectorVM)children).ConnectedToElement.BrowserName;

                        if (_ConnectorNext.ContainsKey(_strConnect))
                        {
                            _ConnectorNext[_strConnect] = _ConnectorNext[_strConnect] + "," + strConnector;
                        }
                        else
                        {
                            _ConnectorNext.Add(_strConnect, strConnector);
                        }
                    }
                }
            }

            foreach (string key in _ConnectorNext.Keys)
            { 
                if (_ConnectorNext[key] == "")
                {
                    lineConnectors.Add(key);
                }
                else
                {
                    lineConnectors.Add(key + "[" + _ConnectorNext[key] + "]");
                }
            }
            return string.Join(";", lineConnectors.ToArray());
        }
        #region properties

        public bool IsInitialized
        {
            get
            {
                return _isInitialized;
            }
            set
            {
                _isInitialized = value;
                RaisePropertyChanged("IsInitialized");
                RaisePropertyChanged("IsStarted");
                RaisePropertyChanged("IsDiagnosticsVisible");
            }
        }

        public DialogForm DialogFormInst
        {
            get
            {
                return _dialogFormInst;
            }

            // Handlers are detached from the old form before the swap, so a replaced form can no
            // longer raise status events into this view model. Re-assigning the same form does not
            // double-subscribe.
            set
            {
                if (_dialogFormInst != null)
                {
                    _dialogFormInst.ProgressValueChanged -= ProgressValueChanged;
                    _dialogFormInst.ConnectionStatusChanged -= OnConnectionStatusChanged;
                    _dialogFormInst.TransmissionStatusChanged -= OnTransmissionStatusChanged;
                    _dialogFormInst.StatusChanged -= OnStatusChanged;
                    _dialogFormInst.DescStatusChanged -= OnDescStatusChanged;
                    _dialogFormInst.DescStatusTextChanged -= OnDescStatusTextChanged;
                    _dialogFormInst.DuStatusChanged -= OnDuStatusChanged;
                    _dialogFormInst.MediaStatusChanged -= OnMediaStatusChanged;
                    _dialogFormInst.LockStatusChanged -= OnLockStatusChanged;
                    _dialogFormInst.Device_LockChanged -= OnDevice_LockChanged;
                    _dialogFormInst.Device_DU_LockChanged -= OnDevice_DU_LockChanged;
                }
                _dialogFormInst = value;
                if (_dialogFormInst != null)
                {
                    // Clearing these caches makes the first status event from the new form record
                    // its value without writing a "changed to" line.
                    _cachedConnectionStatus = null;
                    _cachedTransmissionStatus = null;
                    _cachedStatus = null;

                    _dialogFormInst.ProgressValueChanged += ProgressValueChanged;
                    _dialogFormInst.ConnectionStatusChanged += OnConnectionStatusChanged;
                    _dialogFormInst.TransmissionStatusChanged += OnTransmissionStatusChanged;
                    _dialogFormInst.StatusChanged += OnStatusChanged;
                    _dialogFormInst.DescStatusChanged += OnDescStatusChanged;
                    _dialogFormInst.DescStatusTextChanged += OnDescStatusTextChanged;
                    _dialogFormInst.DuStatusChanged += OnDuStatusChanged;
                    _dialogFormInst.MediaStatusChanged += OnMediaStatusChanged;
                    _dialogFormInst.LockStatusChanged += OnLockStatusChanged;
                    _dialogFormInst.Device_LockChanged += OnDevice_LockChanged;
                    _dialogFormInst.Device_DU_LockChanged += OnDevice_DU_LockChanged;

                    // Raised at once so bindings read the new form's values instead of waiting for
                    // its first events.
                    RaisePropertyChanged("ConnectionStatus");
                    RaisePropertyChanged("TransmissionStatus");
                    RaisePropertyChanged("Status");
                    RaisePropertyChanged("DescStatus");
                    RaisePropertyChanged("DescStatusText");
                    RaisePropertyChanged("DuStatus");
                    RaisePropertyChanged("MediaStatus");
                    RaisePropertyChanged("LockStatus");
                }
            }
        }

        public bool IsConnected
        {
            get
            {
                return DialogFormInst != null && DialogFormInst.IsConnected;
            }
        }

        public bool IsRunning
        {
            get
            {
                return DialogFormInst != null && DialogFormInst.IsRunning;
            }
        }

        /// <summary>
        /// Also true when there is no dialog form or when authentication has succeeded, so commands
        /// gated on it stay off in those states.
        /// </summary>
        public bool IsDeviceLocked
        {
            get
            {
                return Device.IsLocked || DialogFormInst == null || DialogFormInst.Authenticate_state == DialogForm.Authenticate_States.Authenticate_State_Succeeded;
            }
        }

        /// <summary>
        /// The field is set first, then replaced by StartUpdating's result, so it ends up
        /// reflecting whether updating actually started. With no DiagnosisVM only the flag changes.
        /// </summary>
        public bool IsDiagnosisVisible
        {
            get { return _isDiagnosisVisible; }
            set
            {
                _isDiagnosisVisible = value;
                RaisePropertyChanged("IsDiagnosisVisible");

                if (DiagnosisVM == null)
                {
                    return;
                }
                if (value)
                {
                    _isDiagnosisVisible = DiagnosisVM.StartUpdating();
                }
                else
                {
                    DiagnosisVM.StopUpdating();
                }
            }
        }

        public bool IsVerifiable
        {
            get
            {
                return _isVerifiable;
            }
            set
            {
                _isVerifiable = value;
                RaisePropertyChanged("IsVerifiable");
            }
        }

        public bool IsScopeVisible
        {
            get { return _scopeForm != null && _scopeForm.Visible; }
            // Does nothing until the scope form exists. Reading ScopeForm, as InitializeScope
            // does, creates it.
            set
            {
                if (_scopeForm == null)
                {
                    return;
                }
                if (value)
                {
                    _scopeForm.Show();
                    _scopeForm.BringToFront();
                }
                else
                {
                    _scopeForm.Hide();
                }
                RaisePropertyChanged("IsScopeVisible");
            }
        }

        public bool IsEmulatorVisible
        {
            get
            {
                return _emulatorForm != null && _emulatorForm.Visible;
            }
            // Showing goes through _EmulatorForm, which may build the form. Hiding uses the field,
            // so hiding never creates it.
            set
            {
                if (value && _EmulatorForm != null)
                {
                    _EmulatorForm.Show();
                    _EmulatorForm.BringToFront();
                }
                else if (_emulatorForm != null)
                {
                    _emulatorForm.Hide();
                }
                RaisePropertyChanged("IsEmulatorVisible");
            }
        }

        internal DiagnosisV DiagnosisV { get; set; }

        internal System.Windows.Forms.UserControl ScopeControl { get; set; }

        public System.Windows.Controls.UserControl DiagnosisControl
        {
            get
            {
                return DiagnosisV;
            }
        }

        public WindowsFormsHost DiagnosticsHost
        {
            get
            {
                return _diagnosticsHost;
            }
        }

        public WindowsFormsHost ScopeHost
        {
            get
            {
                return _scopeHost;
            }
        }

        public double ProgressValue
        {
            get
            {
                return DialogFormInst != null ? DialogFormInst.ProgressValue : 0;
            }
        }

        public string ConnectionStatus
        {
            get
            {
                if (DialogFormInst == null)
                {
                    return LocalizationMgr.GetString("IDS_Device_Interface_Unknown", true);
                }
                return DialogFormInst.ConnectionStatus;
            }
        }

        public string TransmissionStatus
        {
            get
            {
                if (DialogFormInst == null)
                {
                    return LocalizationMgr.GetString("IDS_Device_Interface_Unknown", true);
                }
                return DialogFormInst.TransmissionStatus;
            }
        }

        public string Status
        {
            get
            {
                if (DialogFormInst == null)
                {
                    return LocalizationMgr.GetString("IDS_Device_Interface_Unknown", true);
                }
                return DialogFormInst.Status;
            }
        }

        public string DescStatus
        {
            get
            {
                if (DialogFormInst == null)
                {
                    return LocalizationMgr.GetString("IDS_Device_Interface_Unknown", true);
                }
                return DialogFormInst.DescStatus;
            }
        }

        public string DescStatusText
        {
            get
            {
                if (DialogFormInst == null)
                {
                    return LocalizationMgr.GetString("IDS_Device_Interface_Unknown", true);
                }
                return DialogFormInst.DescStatusText;
            }
        }

        public string DuStatus
        {
            get
            {
                if (DialogFormInst == null)
                {
                    return LocalizationMgr.GetString("IDS_Device_Interface_Unknown", true);
                }
                return DialogFormInst.DuStatus;
            }
        }

        public string MediaStatus
        {
            get
            {
                if (DialogFormInst == null)
                {
                    return LocalizationMgr.GetString("IDS_Device_Interface_Unknown", true);
                }
                return DialogFormInst.MediaStatus;
            }
        }

        public string LockStatus
        {
            get
            {
                if (DialogFormInst == null)
                {
                    return LocalizationMgr.GetString("IDS_Device_Interface_Unknown", true);
                }
                return DialogFormInst.LockStatus;
            }
        }

        /// <summary>
        /// Set during the first Initialize and reused afterwards.
        /// </summary>
        public Device Device { get; private set; }

        /// <summary>
        /// Created lazily for the current MasterLibraryId. The setter marks the previous instance
        /// Disconnected and disposes it, then builds a matching ConnectClassVM, or null when the
        /// value is null.
        /// </summary>
        public ConnectClass ConnectClassInstance
        {
            get
            {
                return _connectClassInstance ?? (_connectClassInstance = new ConnectClass(MasterLibraryId, false));
            }
            set
            {
                if (_connectClassInstance != null)
                {
                    _connectClassInstance.Connection_State = DynEnums.ValueOf("Connect_State.Disconnected", MasterLibraryId);
                    _connectClassInstance.Dispose();
                }
                _connectClassInstance = value;

                RaisePropertyChanged("ConnectClassInstance");

                ConnectClassVM = _connectClassInstance != null
                                     ? new ConnectClassVM(_connectClassInstance)
                                     : null;
            }
        }

        public ConnectClassVM ConnectClassVM
        {
            get
            {
                return _connectClassVM ?? (ConnectClassInstance == null ? null : (_connectClassVM = new ConnectClassVM(ConnectClassInstance)));
            }
            private set
            {
                _connectClassVM = value;
                RaisePropertyChanged("ConnectClassVM");
            }
        }

        public LogicalDeviceVM MasterVM { get; private set; }

        /// <summary>
        /// Null when the view model has no master device.
        /// </summary>
        private string MasterLibraryId
        {
            get
            {
                if (MasterVM != null)
                {
                    return MasterVM.LibraryId;  
                }
                return null;
            } 
        }

        /// <summary>
        /// Static map from symbol address to diagram connectors on the active sheet. It is shared
        /// by all instances, so labels from any device interface land on the same connectors.
        /// </summary>
        public static Dictionary<string, List<VisualConnectorVM>> ActiveSheetConnectors
        {
            get
            {
                return _activeSheetBlocks ?? (_activeSheetBlocks = new Dictionary<string, List<VisualConnectorVM>>());
            }
        }

        public bool IsDeveloperHardlock
        {
            get
            {
                return _isDeveloperHardlock;
            }
            set
            {
                _isDeveloperHardlock = value;
                RaisePropertyChanged("IsDeveloperHardlock");
            }
        }
        public IEnumerable<SharedEnums.ReportFileType> ReportFileTypes
        {
            get
            {
               return SafePLCBase.Core.Utilities.Utils.GetValuesOfEnum<SharedEnums.ReportFileType>();
            }
        }

        public SharedEnums.ReportFileType SelectedReportFileType
        {
            get
            {
                return PropertiesProvider.ReportFileType;
            }
            set
            {
                PropertiesProvider.ReportFileType = value;
                RaisePropertyChanged("SelectedReportFileType");
            }
        }

        #endregion
        #region state properties

        public bool IsIdle
        {
            get
            {
                return DialogFormInst != null && DialogFormInst.ConnectClass.Transmit_State == DynEnums.ValueOf("Transmit_State.Idle", MasterLibraryId);
            }
        }

        public bool IsDevice_DU_Locked
        {
            get
            {
                return DialogFormInst != null && DialogFormInst.Device_DU_Locked;
            }
        }

        public bool IsDevice_Locked
        {
            get
            {
                // Requires an active connection as well as the form's lock flag.
                return IsConnected && DialogFormInst != null && DialogFormInst.DeviceLocked;
            }
        }

        public bool IsInDiag
        {
            get
            {
                return DialogFormInst != null && DialogFormInst.IsInDiag;
            }
        }

        public bool IsInScope
        {
            get
            {
                return DialogFormInst != null && IsScopeVisible;
            }
        }

        public bool IsScopeCapturing
        {
            get
            {
                // IsInScope already requires a visible scope form, so the ScopeForm getter here
                // never creates one.
                return DialogFormInst != null && IsInScope && ScopeForm.ScopeControl.IsCapturing;
            }
        }

        public bool IsConfigVerified
        {
            get
            {
                return DialogFormInst != null && DialogFormInst.ConnectClass.Config_Verify;
            }
        }

        /// <summary>
        /// Recomputed on each call from the document's device tree. Only interfaces whose labelling
        /// flag is set are returned.
        /// </summary>
        public static List<DeviceInterfaceVM> LabelledInstances
        {
            get
            {
                return
                    SafePLC.MVVM.ViewModel.MainVM.Singleton.DocVM.LogicalTreeVM.DummyXorMasterDevicesVM.Where(
                        d => d.DeviceInterfaceVM != null && d.DeviceInterfaceVM._isConnectorLabelling).Select(d => d.DeviceInterfaceVM).ToList();
            }
        }

        public bool IsShowingExportDialog { get; private set; }
        #endregion

        /// <summary>
        /// Runs once per AppDomain. The message helper's requests are routed to the application's
        /// dialog and message window for every instance.
        /// </summary>
        static DeviceInterfaceVM()
        {
            DiMessageHelper.Initialize(true);
            DiMessageHelper.ShowMessageBoxRequest += SharedUtilsOnShowMessageBoxRequest;
            DiMessageHelper.ShowMessageRequest += SharedUtilsOnShowMessageRequest;
        }

        public DeviceInterfaceVM(LogicalDeviceVM logDeviceVM)
        {
            MasterVM = logDeviceVM;
            _statusTimer.Tick += StatusTimerOnTick;
            SafePlcApi.Current.LocalizationMgr.LanguageChangedEvent += delegate { SwitchLanguageId(); };
        }
        #region public methods

        /// <summary>
        /// Old temp copies are deleted before new ones are made, because the generate calls
        /// overwrite the temp directory fields with fresh paths. Config.DispachXml and
        /// Config.ReportDir are set before Initialize starts the interface.
        /// </summary>
        public void OnActivated()
        {
            var docVM = MVVM.ViewModel.MainVM.Singleton.DocVM;
            if (docVM != null)
            {
                DeleteDispatchFile();
                DeleteReportFiles();
                GenerateDispatchFile(AppInfo.BrandingNameOrDefault, MVVM.ViewModel.MainVM.Singleton.DocVM.DeviceGroupId);
                GenerateReportFiles(AppInfo.BrandingNameOrDefault, MVVM.ViewModel.MainVM.Singleton.DocVM.DeviceGroupId);
            }
            
            if (!IsInitialized)
            {
                Initialize(Config.ShowingCase.Diagnostics);
            }

            // Diagnosis and scope are built after Initialize because they take DialogFormInst and
            // ConnectClassInstance, which Initialize replaces. Both are rebuilt on every
            // activation.
            InitializeDiagnosis();
            InitializeScope();
            if (docVM != null && docVM.ActiveSheetVM != null)
            {
                FillActiveSheetBlocks(MVVM.ViewModel.MainVM.Singleton.DocVM.ActiveSheetVM);
            }
            IsDeveloperHardlock = false;
            _statusTimer.Start();
        }

        private void InitializeDiagnosis()
        {
            if (MasterVM == null || !MasterVM.HasDynamicProperty("IDP_Diagnosis_Id"))
            {
                MVVM.ViewModel.MainVM.Singleton.MessageWindowVM.AddDiLine(
                    LocalizationMgr.GetStringFormat("IDS_Warning_Diagnosis_Not_Found", "IDP_Diagnosis_Id"),
                    SharedEnums.MessageKind.Warning);
                return;
            }

            string diagId = MasterVM["IDP_Diagnosis_Id"].ToString();
            string logMsgOfCaller = null;
            // The library object must be a LibraryDiagnosisWindow; the explicit cast throws
            // otherwise.
            var libDiagWin = (LibraryDiagnosisWindow)SafePlcApi.Current.LibraryProvider.GetParsedLibraryObject(diagId, ref logMsgOfCaller);
            var diagModel = libDiagWin.CreateInstance() as DiagnosisM;
            DiagnosisVM = new DiagnosisVM(diagModel, null, false, this, DialogFormInst, ConnectClassInstance);
            DiagnosisV = new DiagnosisV { DataContext = DiagnosisVM };
        }

        private void InitializeScope()
        {
            ScopeForm.Initialize(ConnectClassInstance, DialogFormInst);
            if (MasterVM != null)
            {
                ScopeForm.Text += " - " + MasterVM.Name;
            }
        }

        /// <summary>
        /// Busy-waits while pumping Windows Forms messages every millisecond, so the UI keeps
        /// responding but handlers may run during the wait.
        /// </summary>
        public static void Wait(int milisec)
        {
            DateTime before = DateTime.Now;
            while (DateTime.Now.Subtract(before).TotalMilliseconds < milisec)
            {
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Starts the device interface dialog once per activation; later calls are no-ops until
        /// IsInitialized is reset by deactivation or dialog closing.
        /// </summary>
        private void Initialize(Config.ShowingCase showingCase = Config.ShowingCase.Diagnostics)
        {
            if (IsInitialized)
            {
                return;
            }
            //doc = current document not diagnostics
            var doc = MVVM.ViewModel.MainVM.Singleton.DocVM;
            
            // The export dialog needs an up-to-date compilation. If compiling is refused or leaves
            // the document dirty, nothing is started and IsInitialized stays false.
            if (showingCase == Config.ShowingCase.ExportDialog && doc.IsCompilationDirty && !TryCompile())
            {
                return;
            }

            if (MasterVM != null)
            {
                // Dynamic enums and dicts for this library id must be parsed before the connect
                // class is replaced and before par.Device_Type is set. Both look up DynEnums
                // values by MasterLibraryId.
                InitializeDynEnums();
                InitializeDynDicts();
            }

            // Each Wait pumps Windows Forms messages for 200 ms, so timer ticks, status events and
            // other UI handlers can run re-entrantly between these setup steps.
            Wait(200);
            // The ConnectClassInstance getter creates a connect class if none exists yet. The copy
            // keeps only the connection settings, so every Initialize starts from a fresh connect
            // class with the previous media, address and timeout.
            var oldCC = CopyConnectSettings(ConnectClassInstance);

            Wait(200);
            // Assigning through the property marks the previous instance Disconnected and disposes
            // it before the copy takes its place. It also rebuilds ConnectClassVM around the copy.
            ConnectClassInstance = oldCC;

            // The Device is created once and reused across re-initialisations.
            Device = Device ?? (Device = new Device(MasterLibraryId));

            Wait(200);
            LogicalDeviceVM logDeviceVM = MasterVM ?? MVVM.ViewModel.MainVM.Singleton.DocVM.LogicalTreeVM.GetDummyDevice();
            var descriptionVM = logDeviceVM != null ? logDeviceVM.DescriptionVM : null;
            Device.Description.DynamicDescriptions = descriptionVM != null
                                                         ? descriptionVM.GetDynamicDescriptions()
                                                         : Enumerable.Empty<DynamicDescription>();

            // The closing command lets the dialog reset IsInitialized and unlock the document when
            // it closes.
            Device.SetDeviceEvent(new DeviceEvent
                                      {
                                          Device = Device,
                                          OnDialogClosingCommand = new RelayCommand<Device>(OnDialogClosing),
                                          RealMasterVM = MasterVM
                                      });

            Wait(200);
            // Existing start-up parameters are reused, so values not set below keep their previous
            // contents.
            StartupParameters_Ex par = Device.StartupParameter_Ex ?? new StartupParameters_Ex();

            par.ExtendedPI = MasterVM != null && MasterVM.SupportsExProcessImage;
            if (MasterVM != null && MasterVM.DeviceAddress != null)
            {
                par.DeviceAddress = MasterVM.DeviceAddress;
            }
            par.DeviceSerial = Device.DeviceSerialNumber;

            // A title is only set when the document has more than one real master device. With a
            // single master the parameter keeps its previous value.
            if (MVVM.ViewModel.MainVM.Singleton.DocVM.LogicalTreeVM.RealMasterDevicesVM.Count() > 1)
            {
                par.DeviceTitle = MasterVM != null ? MasterVM.Name : LocalizationMgr.GetString("IDS_Master", true);
            }

            Wait(200);
            // Sets the language of the Safe.PLC/D². project and toggles the Interface Strings with which the DI will be started
            CultureInfo ci = CultureInfo.GetCultureInfo(SafePlcApi.Current.LocalizationMgr.CurrentCultureName);
            // Maps the project language to the numeric id passed at start-up: de 1, en 2, es 3, fr
            // 4, it 5, nl 6. Any other language falls back to 2.
            switch (ci.TwoLetterISOLanguageName)
            {
                case "de":
                    par.languageID = 1;
                    break;
                case "en":
                    par.languageID = 2;
                    break;
                case "es":
                    par.languageID = 3;
                    break;
                case "fr":
                    par.languageID = 4;
                    break;
                case "it":
                    par.languageID = 5;
                    break;
                case "nl":
                    par.languageID = 6;
                    break;
                default:
                    par.languageID = 2;
                    break;
            }
            par.IsLocked = false;
            par.Device_Type = DynEnums.ValueOf("Connected_Device_Type.Unknown", MasterLibraryId);
            if (MasterVM != null)
            {
                // IsModular200 is tested before IsModular, so a device for which both flags hold
                // is typed Modular200. Without a master the type stays Unknown.
                if (MasterVM.IsModular200)
                {
                    par.Device_Type = DynEnums.ValueOf("Connected_Device_Type.Modular200", MasterLibraryId);
                }
                else if (MasterVM.IsModular)
                {
                    par.Device_Type = DynEnums.ValueOf("Connected_Device_Type.Modular", MasterLibraryId);
                }
                else
                {
                    par.Device_Type = DynEnums.ValueOf("Connected_Device_Type.Compact", MasterLibraryId);
                }
            }
            par.DocName = !string.IsNullOrEmpty(doc.SavedToFileFullPath) ? doc.SavedToFileFullPath : doc.Name;
            par.ShowCase = showingCase;

            if (showingCase == Config.ShowingCase.Diagnostics)
            {
                par.BlockEventHandler = new FunctionBlockEvent();
                par.ActFunctionBlock = true;
            }
            else if (showingCase == Config.ShowingCase.ExportDialog)
            {
                par.BlockEventHandler = null;
                par.ActFunctionBlock = false;
                // For the export dialog the configuration blobs are pushed into Device before the
                // interface starts. Diagnostics mode skips this and gets a function-block event
                // handler instead.
                SendData(Device);
            }

            Wait(200);

            // If starting throws, the exception is dropped and the setter is never reached. The
            // null check below then decides whether this counts as initialized.
            try
            {
                DialogFormInst = Device.StartDeviceInterfaceExFromSafePlc2(par, oldCC, showingCase == Config.ShowingCase.Diagnostics);
            }
            catch (Exception)
            {
            }

            // Runs after the dialog is assigned, because SwitchLanguageId only writes the id when
            // DialogFormInst is set.
            SwitchLanguageId();

            Wait(200);
            if (DialogFormInst != null)
            {
                OnInitialized();
            }
        }

        private void InitializeDynEnums()
        {
            if (MasterVM != null)
            {
                LibraryLogicalDevice lld = MasterVM.ModelAsElementObjectM.GetDefinition() as LibraryLogicalDevice;
                // Each library id is parsed at most once per process. A non-empty log message
                // after parsing is reported as an error, but the parsed set is kept.
                if (lld != null && lld.DynEnumsFilePath != null && !DynEnums.ContainsSet(MasterVM.LibraryId))
                {
                    string logMsgOfCaller = "";
                    string dynamicEnumsPath = lld.GetDynEnumsFullFilePath();
                    DynEnums.Parse(
                        XmlExtension.LoadXmlWithVersionCheck(null, dynamicEnumsPath, ref logMsgOfCaller, "Root"),
                        lld.Id, ref logMsgOfCaller);
                    if (!string.IsNullOrEmpty(logMsgOfCaller))
                    {
                        SafePlcApi.Current.SimpleDialogProvider.ShowError(
                            "Could not parse dynamic enums for device with Id " + MasterVM.LibraryId +
                            ", from library path: " + dynamicEnumsPath, true);
                    }
                }
            }
        }

        private void InitializeDynDicts()
        {
            if (MasterVM != null)
            {
                LibraryLogicalDevice lld = MasterVM.ModelAsElementObjectM.GetDefinition() as LibraryLogicalDevice;
                if (lld != null && lld.DynDictsFilePath != null && !DynDicts.ContainsSet(MasterVM.LibraryId))
                {
                    string logMsgOfCaller = "";
                    string dynamicDictsPath = lld.GetDynDictsFullFilePath();
                    DynDicts.Parse(
                        XmlExtension.LoadXmlWithVersionCheck(null, dynamicDictsPath, ref logMsgOfCaller, "Root"),
                        lld.Id, ref logMsgOfCaller);
                    if (!string.IsNullOrEmpty(logMsgOfCaller))
                    {
                        SafePlcApi.Current.SimpleDialogProvider.ShowError(
                            "Could not parse dynamic dicts for device with Id " + MasterVM.LibraryId +
                            ", from library path: " + dynamicDictsPath, true);
                    }
                }
            }
        }

        /// <summary>
        /// The timer is stopped first so ticks stop querying the device while it is disconnected
        /// and the dialog closed. Temp files go after the dialog closes.
        /// </summary>
        public void OnDeactivated()
        {
            IsInitialized = false;
            _statusTimer.Stop();
            if (DiagnosisVM != null)
            {
                DiagnosisVM.Cleanup();
            }
            if (CanDisconnect())
            {
                Disconnect();
            }
            if (_connectClassInstance != null)
            {
                _connectClassInstance.Flush();
            }
            if (DialogFormInst != null)
            {
                DialogFormInst.MainForm_FormClosing(null, null);
            }

            if (MVVM.ViewModel.MainVM.Singleton.DocVM != null)
            {
                DeleteDispatchFile();
                DeleteReportFiles();
            }

            // The emulator is closed, stopped and dropped, so the next access rebuilds it from the
            // then-current project and configuration.
            if (_emulatorForm != null)
            {
                _emulatorForm.Form_Closing(null, null);
                _emulatorForm.StopEmulator();
                _emulatorForm = null;
            }
        }

        public void Destroy()
        {
            if (DialogFormInst != null)
            {
                DialogFormInst.Exit(true);
            }
            if (_connectClassInstance != null)
            {
                _connectClassInstance.Dispose();
            }
        }

        /// <summary>
        /// Scope and diagnosis are never updated together; a visible scope takes precedence.
        /// </summary>
        private void StartDiagnosisScopeUpdating()
        {
            if (IsScopeVisible)
            {
                ScopeForm.StartUpdating();
            }
            else if (IsDiagnosisVisible && DiagnosisVM != null)
            {
                DiagnosisVM.StartUpdating();
            }
        }

        private void StopDiagnosisScopeUpdating()
        {
            if (IsScopeVisible)
            {
                ScopeForm.StopUpdating();
            }
            else if (IsDiagnosisVisible && DiagnosisVM != null)
            {
                DiagnosisVM.StopUpdating();
            }
        }

        #endregion
        #region event handlers
        /// <summary>
        /// Forwards the form's progress to bindings; ProgressValue reads 0 without a form.
        /// </summary>
        private void ProgressValueChanged(object sender, EventArgs eventArgs)
        {
            RaisePropertyChanged("ProgressValue");
        }

        /// <summary>
        /// The first event only records the status. Later events are dropped when either string
        /// contains the other: cached "Connected" and new "Connected (USB)" neither logs nor raises
        /// PropertyChanged, and the cache keeps the old value.
        /// </summary>
        private void OnConnectionStatusChanged(object sender, EventArgs eventArgs)
        {
            if (_cachedConnectionStatus != null)
            {
                if (ConnectionStatus.Contains(_cachedConnectionStatus) ||
                    _cachedConnectionStatus.Contains(ConnectionStatus))
                {
                    return;
                }
            }
            if (_cachedConnectionStatus != null)
            {
                SafePlcApi.Current.Main.MessageWindow.AddDiLine(
                    LocalizationMgr.GetStringFormat("IDS_Connection_Status_Changed_To", ConnectionStatus),
                    SharedEnums.MessageKind.Info);
            }
            _cachedConnectionStatus = ConnectionStatus;
            RaisePropertyChanged("ConnectionStatus");
        }

        /// <summary>
        /// An unchanged value is ignored. The log line is skipped for the first value after the
        /// cache was cleared.
        /// </summary>
        private void OnTransmissionStatusChanged(object sender, EventArgs eventArgs)
        {
            if (TransmissionStatus == _cachedTransmissionStatus)
            {
                return;
            }
            if (_cachedTransmissionStatus != null)
            {
                SafePlcApi.Current.Main.MessageWindow.AddDiLine(
                    LocalizationMgr.GetStringFormat("IDS_Transmission_Status_Changed_To", TransmissionStatus),
                    SharedEnums.MessageKind.Info);
            }
            _cachedTransmissionStatus = TransmissionStatus;
            RaisePropertyChanged("TransmissionStatus");
        }

        private void OnStatusChanged(object sender, EventArgs eventArgs)
        {
            if (Status == _cachedStatus)
            {
                return;
            }
            if (_cachedStatus != null)
            {
                SafePlcApi.Current.Main.MessageWindow.AddDiLine(LocalizationMgr.GetStringFormat("IDS_Status_Changed_To", Status),
                                          SharedEnums.MessageKind.Info);
            }
            _cachedStatus = Status;
            RaisePropertyChanged("Status");
        }

        /// <summary>
        /// These statuses are only cached and re-raised; changes to them are never written to the
        /// message window.
        /// </summary>
        private void OnDescStatusChanged(object sender, EventArgs eventArgs)
        {
            _cachedDescStatus = DescStatus;
            RaisePropertyChanged("DescStatus");
        }

        private void OnDescStatusTextChanged(object sender, EventArgs eventArgs)
        {
            _cachedDescStatusText = DescStatusText;
            RaisePropertyChanged("DescStatusText");
        }

        private void OnDuStatusChanged(object sender, EventArgs eventArgs)
        {
            _cachedDuStatus = DuStatus;
            RaisePropertyChanged("DuStatus");
        }

        private void OnMediaStatusChanged(object sender, EventArgs eventArgs)
        {
            _cachedMediaStatus = MediaStatus;
            RaisePropertyChanged("MediaStatus");
        }

        private void OnLockStatusChanged(object sender, EventArgs eventArgs)
        {
            _cachedLockStatus = LockStatus;
            RaisePropertyChanged("LockStatus");
        }

        private void OnDevice_DU_LockChanged(object sender, EventArgs eventArgs)
        {
            RaisePropertyChanged("IsDevice_DU_Locked");
        }

        private void OnDevice_LockChanged(object sender, EventArgs eventArgs)
        {
            RaisePropertyChanged("IsDevice_Locked");
        }
        #endregion
        #region device methods

        public void OpenFile()
        {
        }

        public void SaveFile()
        {
        }

        public void SaveAsFile()
        {
        }

        /// <summary>
        /// Allowed before any dialog exists, because Connect initializes first.
        /// </summary>
        public bool CanConnect()
        {
            return DialogFormInst == null || DialogFormInst.CanExe_Connect;
        }

        public void Connect()
        {
            SafePlcApi.Current.Main.MessageWindow.AddDiLine(LocalizationMgr.GetString("IDS_Connecting", true),
                                       SharedEnums.MessageKind.Info);

            // Uses the Diagnostics start-up case, and is a no-op if already initialized.
            Initialize();
            if (DialogFormInst != null)
            {
                DialogFormInst.Exe_Connect();
                // May show a warning when the device configuration or program does not match.
                CheckSyncState();
                if (DialogFormInst.IsConnected)
                {
                    IsVerifiable = true;
                }
                else
                {
                    IsVerifiable = false;
                }
            }
            StartDiagnosisScopeUpdating();
        }

        public bool CanDisconnect()
        {
            return DialogFormInst != null && DialogFormInst.CanExe_Disconnect;
        }

        public void Disconnect()
        {
            SafePlcApi.Current.Main.MessageWindow.AddDiLine(LocalizationMgr.GetString("IDS_Disconnecting", true),
                                       SharedEnums.MessageKind.Info);
            // Verification is disabled and updating stopped even when the disconnect below is
            // refused.
            IsVerifiable = false;
            StopDiagnosisScopeUpdating();
            if (DialogFormInst == null || !DialogFormInst.CanExe_Disconnect)
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("Cannot disconnect!");
                return;
            }

            DialogFormInst.Exe_Disconnect();
            
            // Connector labels are only removed once the connection is actually gone.
            if (!IsConnected)
            {
                StopConnectorLabels(this);
            }
        }

        /// <summary>
        /// Run and stop stay disabled while authentication has succeeded, even if the dialog allows
        /// them.
        /// </summary>
        public bool CanRunDevice()
        {
            return DialogFormInst != null && DialogFormInst.CanExe_Run &&
                DialogFormInst.Authenticate_state != DialogForm.Authenticate_States.Authenticate_State_Succeeded;
        }

        public void RunDevice(DocumentVM docVM)
        {
            SafePlcApi.Current.Main.MessageWindow.AddDiLine(LocalizationMgr.GetString("IDS_Running", true),
                                       SharedEnums.MessageKind.Info);
            StopDiagnosisScopeUpdating();
            if (IsRunning)
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("Called RunDevice() but already running!");
                return;
            }
            if (DialogFormInst == null)
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("Cannot run!");
                return;
            }

            DialogFormInst.Exe_Run();
            StartDiagnosisScopeUpdating();
        }

        public bool CanStopDevice()
        {
            return DialogFormInst != null && DialogFormInst.CanExe_Stop &&
                DialogFormInst.Authenticate_state != DialogForm.Authenticate_States.Authenticate_State_Succeeded;
        }

        public void StopDevice()
        {
            SafePlcApi.Current.Main.MessageWindow.AddDiLine(LocalizationMgr.GetString("IDS_Stopping", true),
                                       SharedEnums.MessageKind.Info);
            StopDiagnosisScopeUpdating();
            if (DialogFormInst != null)
            {
                if (DialogFormInst.IsStopped)
                {
                    SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("Called Stop() but already stopped!");
                    return;
                }

                DialogFormInst.Exe_Stop();
            }
            StartDiagnosisScopeUpdating();
        }

        public void ShowSettings()
        {
            if (MasterVM == null)
            {
                var dummyDevice = MVVM.ViewModel.MainVM.Singleton.DocVM.LogicalTreeVM.GetDummyDevice();
                if (dummyDevice != null && Commands.Commands.ShowDevicePropertiesCommand.CanExecute(dummyDevice))
                {
                    Commands.Commands.ShowDevicePropertiesCommand.Execute(dummyDevice);
                }
                return;
            }
            if (Commands.Commands.ShowDevicePropertiesCommand.CanExecute(MasterVM))
            {
                Commands.Commands.ShowDevicePropertiesCommand.Execute(MasterVM);
            }
        }

        public bool CanSendConfig()
        {
            // CanDisconnect returning true guarantees DialogFormInst is set, so the short-circuit
            // protects the Authenticate_state read.
            if (!CanDisconnect() || DialogFormInst.Authenticate_state == DialogForm.Authenticate_States.Authenticate_State_Succeeded)
            {
                return false;
            }
            if (IsIdle || IsInDiag || IsInScope)
            {
                return true;
            }
            return false;
        }

        public bool checkFW()
        {
            bool ret = true;
            string DeviceId = DialogFormInst.MyParentClass.DeviceId;
            int pos = DeviceId.IndexOf("FW");
            // A DeviceId without "FW" always passes. A suffix that does not split into exactly
            // four parts also passes, and parts that do not parse as int are skipped.
            if (pos >= 0)
            {
                Int32[] FW = new Int32[4];
                if(DialogFormInst.ConnectClass.Diag_SystemInfo_Compact != null)
                {

                    FW[0] = DialogFormInst.ConnectClass.Diag_SystemInfo_Compact.Firm_V1;
                    FW[1] = DialogFormInst.ConnectClass.Diag_SystemInfo_Compact.Firm_V2;
                    FW[2] = DialogFormInst.ConnectClass.Diag_SystemInfo_Compact.Firm_V3;
                    FW[3] = DialogFormInst.ConnectClass.Diag_SystemInfo_Compact.Firm_V4;
                }
                else if (DialogFormInst.ConnectClass.Diag_SystemInfo_Modular != null)
                {
                    FW[0] = DialogFormInst.ConnectClass.Diag_SystemInfo_Modular.Firm_V1;
                    FW[1] = DialogFormInst.ConnectClass.Diag_SystemInfo_Modular.Firm_V2;
                    FW[2] = DialogFormInst.ConnectClass.Diag_SystemInfo_Modular.Firm_V3;
                    FW[3] = DialogFormInst.ConnectClass.Diag_SystemInfo_Modular.Firm_V4;
                }
                else
                {
                    // With the FW marker present but no system info from the device, the check
                    // fails.
                    return false;
                }
                string cfgFW = DeviceId.Substring(pos + 2);
                string[] buffer = cfgFW.Split(new Char[] { '_' });
                int buff = 0;
                if (buffer.Length == 4)
                {
                    for(int i = 0;i< 4; i++)
                    {
                        if(int.TryParse(buffer[i], out buff) && buff != FW[i])
                        {
                            ret = buff < FW[i];
                            // Setting i to 4 ends the loop at the first differing part.
                            i = 4;
                        }
                    }
                }
                if (ret == false)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Refused while diagnosis or scope is open, and silently skipped while the emulator is
        /// visible.
        /// </summary>
        public void SendConfig()
        {
            if(!AskToCloseDiagnosis() || !AskToCloseScope())
            {
                return;
            }

            if (IsEmulatorVisible)
            {
                return;
            }

            SafePlcApi.Current.Main.MessageWindow.AddDiLine(LocalizationMgr.GetString("IDS_Sending_Config", true), SharedEnums.MessageKind.Info);
            DialogFormInst.compilationDirty = SafePlcApi.Current.Main.Document.IsCompilationDirty;
            if (DialogFormInst != null)
            {
                IsVerifiable = false;
                // A result of 1 is treated as failure, any other value as success.
                if (DialogFormInst.Exe_SendConfig() == 1)
                {
                    DiMessageHelper.ShowMessage(LocalizationMgr.GetString("IDS_Configuration_Transmit_Error", true), LocalizationMgr.GetString("IDS_Info", true), MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                }
                else
                {
                    System.Windows.Forms.DialogResult r = DiMessageHelper.ShowMessage(LocalizationMgr.GetString("IDS_Configuration_Transmit_Success", true), LocalizationMgr.GetString("IDS_Info", true), MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
                    // OK and Cancel both continue to the network question. Network configuration
                    // is offered only if one of the three network kinds is enabled.
                    if (r == System.Windows.Forms.DialogResult.OK || r == System.Windows.Forms.DialogResult.Cancel)
                    {
                        //询问网络配置
                        if (MasterVM.IsNetworkEnabled("Fieldbus") || MasterVM.IsNetworkEnabled("MasterToMaster") || MasterVM.IsNetworkEnabled("Decentral"))
                        {
                            System.Windows.Forms.DialogResult ResultUp = DiMessageHelper.ShowMessage(LocalizationMgr.GetString("IDS_Project_Has_Network_Configuration", true), LocalizationMgr.GetString("IDS_Info", true), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                            if (ResultUp == System.Windows.Forms.DialogResult.Yes)
                            {
                                if (DialogFormInst.Exe_SendNetworkConfig() == 1)
                                {
                                    DiMessageHelper.ShowMessage(LocalizationMgr.GetString("IDS_Network_Configuration_Transmit_Error", true), LocalizationMgr.GetString("IDS_Info", true), MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                                }
                                else
                                {
                                    DiMessageHelper.ShowMessage(LocalizationMgr.GetString("IDS_Network_Configuration_Transmit_Success", true), LocalizationMgr.GetString("IDS_Info", true), MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                                }
                            }
                        }
                    }
                }

                // A connected device is set running and then disconnected after sending.
                if (IsConnected)
                {
                    DialogFormInst.Exe_Run();
                    Disconnect();
                }
            }
        }

        public bool CanSendPRFTable()
        {
            if (MasterVM == null || !MasterVM.IsPRFUsed())
            {
                return false;
            }
            return CanSendConfig();
        }

        public void SendPRFTable()
        {
            if (!AskToCloseDiagnosis() || !AskToCloseScope())
            {
                return;
            }

            SafePlcApi.Current.Main.MessageWindow.AddDiLine(LocalizationMgr.GetString("IDS_Sending_PRF_Table", true),
                SharedEnums.MessageKind.Info);
            if (DialogFormInst != null)
            {
                DialogFormInst.Exe_SendPRFTable();
            }
        }

        public bool CanSendPDF()
        {
            return CanSendConfig();
        }

        public void SendPDF()
        {
        }

        public bool CanSendSMF()
        {
            if (MasterVM == null || !MasterVM.IsSMFUsed())
            {
                return false;
            }
            return CanSendConfig();
        }

        public void SendSMF()
        {
            if (!AskToCloseDiagnosis() || !AskToCloseScope())
            {
                return;
            }

            SafePlcApi.Current.Main.MessageWindow.AddDiLine(LocalizationMgr.GetString("IDS_Sending_SMF_Matrix", true),
                SharedEnums.MessageKind.Info);
            if (DialogFormInst != null)
            {
                DialogFormInst.Exe_SendSMFMartix();
            }
        }

        public void ValidateAndSave()
        {
        }

        public void GeneratePMTReport()
        {
        }

        public bool CanLockConfig()
        {
            if (!CanDisconnect() || DialogFormInst.Authenticate_state == DialogForm.Authenticate_States.Authenticate_State_Succeeded)
            {
                return false;
            }
            if (IsIdle || IsInDiag || IsInScope)
            {
                return true;
            }
            return false;
        }

        public void LockConfig()
        {
            if (!AskToCloseDiagnosis() || !AskToCloseScope())
            {
                return;
            }

            if (IsEmulatorVisible)
            {
                return;
            }

            SafePlcApi.Current.Main.MessageWindow.AddDiLine(LocalizationMgr.GetString("IDS_Locking_Config", true),
                SharedEnums.MessageKind.Info);
            if (DialogFormInst != null)
            {
                DialogFormInst.Exe_LockConfig();
            }
        }

        public bool CanGenerateReport()
        {
            if (!CanDisconnect() || DialogFormInst.Authenticate_state == DialogForm.Authenticate_States.Authenticate_State_Succeeded)
            {
                return false;
            }
            if (IsIdle || IsInDiag || IsInScope)
            {
                return true;
            }
            return false;
        }

        public void GenerateReport()
        {
            if (!AskToCloseDiagnosis() || !AskToCloseScope())
            {
                return;
            }

            if (IsEmulatorVisible)
            {
                return;
            }
            SafePlcApi.Current.Main.MessageWindow.AddDiLine(LocalizationMgr.GetString("IDS_Generating_Report", true),
                SharedEnums.MessageKind.Info);
            if (DialogFormInst != null)
            {
                // Nothing is generated while the connected device type is unknown.
                if (ConnectClassInstance.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Unknown", ConnectClassInstance.DeviceId))
                {
                    return;
                }
                Device.InitializeDeviceTypeXmlDescriptions(ConnectClassInstance.ConnectedDeviceType);
                // Forces PDF; the setter also stores it in PropertiesProvider as the new default.
                SelectedReportFileType = SharedEnums.ReportFileType.Pdf;
                DialogFormInst.Exe_GenerateReport(SelectedReportFileType);
            }
        }

        public void SendSerial()
        {
        }

        public void UndoSelected()
        {
        }

        public void UndoGlobal()
        {
        }

        public void ChangeValue()
        {
        }

        public void ResetToOriginalSelected()
        {
        }

        public void ResetToOriginalGlobal()
        {
        }

        public void SelectAll()
        {
        }

        public void ActivateSelected()
        {
        }

        public void ActivateAll()
        {
        }

        public void ActivateGlobal()
        {
        }

        public void DeactivateSelected()
        {
        }

        public void DeactivateAll()
        {
        }

        public void DeactivateGlobal()
        {
        }

        public void LockValues()
        {
        }

        public void UnlockValues()
        {
        }


        // Device Menu
        public void TriggerSafeMode()
        {
            if (DialogFormInst != null)
            {
                DialogFormInst.Exe_TriggerSafeMode();
            }
        }

        public void SendProfileConfig()
        {
            if (DialogFormInst != null)
            {
                DialogFormInst.Exe_SendProfileConfig();
            }
        }

        public bool CanSendNetworkConfig()
        {
            return MasterVM != null &&
                MasterVM.ModelAsLogicalDeviceM.DeviceConfiguration != null &&
                MasterVM.ModelAsLogicalDeviceM.DeviceConfiguration["Network"] != null;
        }

        public void SendNetworkConfig()
        {
            if (IsEmulatorVisible)
            {
                return;
            }
            if (DialogFormInst != null)
            {
                DialogFormInst.Exe_SendNetworkConfig();
            }
            // As in SendConfig, a connected device is left running and then disconnected.
            if (IsConnected)
            {
                DialogFormInst.Exe_Run();
                Disconnect();
            }
        }

        public void DeviceMonitor()
        {
            if (DialogFormInst != null)
            {
                DialogFormInst.Exe_DeviceMonitor();
            }
        }

        public void FirmwareEditor()
        {
            if (DialogFormInst != null)
            {
                DialogFormInst.Exe_FirmwareEditor();
            }
        }

        // Devices Menu
        public void DirectReportDevice()
        {
            if (DialogFormInst != null)
            {
                DialogFormInst.Exe_DirectReportDevice(true, SelectedReportFileType);
            }
        }

        public void SaveCachedConfiguration()
        {
            if (DialogFormInst != null)
            {
                DialogFormInst.Exe_SaveCachedConfiguration();
            }
        }

        public bool CanSendConfigSubmenu()
        {
            return DialogFormInst != null && DialogFormInst.CanExe_SendConfigSubmenu;
        }

        public void SendConfigSubmenu()
        {
            if (DialogFormInst != null)
            {
                DialogFormInst.Exe_SendConfigSubmenu();
            }
        }

        public bool CanSendProgramSubmenu()
        {
            return DialogFormInst != null && DialogFormInst.CanExe_SendProgramSubmenu;
        }

        public void SendProgramSubmenu()
        {
            if (DialogFormInst != null)
            {
                DialogFormInst.Exe_SendProgramSubmenu();
            }
        }

        public bool CanReadConfigSubmenu()
        {
            return DialogFormInst != null && DialogFormInst.CanExe_ReadConfigSubmenu;
        }

        public void ReadConfigSubmenu()
        {
            if (DialogFormInst != null)
            {
                DialogFormInst.Exe_ReadConfigSubmenu();
            }
        }

        public bool CanReadProgramSubmenu()
        {
            return DialogFormInst != null && DialogFormInst.CanExe_ReadPogramSubmenu;
        }

        public void ReadProgramSubmenu()
        {
            if (DialogFormInst != null)
            {
                DialogFormInst.Exe_ReadProgramSubmenu();
            }
        }

        public void ReadProject()
        {
        }

        public void SendProject(string path)
        {
        }

        public void VerifyConfigurations()
        {
            if (DialogFormInst != null)
            {
                CheckSyncState_Verify();
            }
        }

        /// <summary>
        /// Only offered while no device interface dialog is running for this view model.
        /// </summary>
        public bool CanShowExportDialog()
        {
            return DialogFormInst == null || !IsInitialized;
        }

        public void ShowExportDialog()
        {
            if (MVVM.ViewModel.MainVM.Singleton.DocVM != null)
            {
                GenerateDispatchFile(AppInfo.BrandingNameOrDefault, MVVM.ViewModel.MainVM.Singleton.DocVM.DeviceGroupId);
                GenerateReportFiles(AppInfo.BrandingNameOrDefault, MVVM.ViewModel.MainVM.Singleton.DocVM.DeviceGroupId);
            }
            Initialize(Config.ShowingCase.ExportDialog);
            // The document is locked only if the dialog actually started; OnDialogClosing unlocks
            // it.
            if (DialogFormInst != null)
            {
                if (MVVM.ViewModel.MainVM.Singleton.DocVM != null)
                {
                    //don't allow editing while exportinf dialog is opened
                    MVVM.ViewModel.MainVM.Singleton.DocVM.IsLocked = true;
                }

                IsShowingExportDialog = true;
            }
        }
        #endregion
        #region diagnosis info methods
        public void AddFunctionBlockConnector(VisualConnectorVM con)
        {
            Diagnosis.FunctionBlockStruct block = GetFunctionBlock(con);
            if (DiagnosisVM != null && DiagnosisVM.FunctionBlockVM != null)
            {
                DiagnosisVM.FunctionBlockVM.AddFunctionBlock(block);
            }
        }

        /// <summary>
        /// Idempotent. Refills the shared map from the active sheet, which drops entries gathered
        /// for the previous sheet.
        /// </summary>
        static void StartConnectorLabels(DeviceInterfaceVM diVM)
        {
            if (diVM._isConnectorLabelling)
            {
                return;
            }
            diVM._isConnectorLabelling = true;
            FillActiveSheetBlocks(MVVM.ViewModel.MainVM.Singleton.DocVM.ActiveSheetVM);
        }

        /// <summary>
        /// The shared map is cleared, and its labels reset, only once no instance is labelling. The
        /// flag is cleared first, so this instance is not counted.
        /// </summary>
        static void StopConnectorLabels(DeviceInterfaceVM diVM)
        {
            if (!diVM._isConnectorLabelling)
            {
                return;
            }
            diVM._isConnectorLabelling = false;
            int instCount = LabelledInstances.Count;
            if (instCount == 0)
            {
                ClearActiveSheetBlocks();
            }
        }

        /// <summary>
        /// Groups connectors by IDP_Symbol_Address. Connectors without the property or with an
        /// empty address are skipped. Existing labels are not reset here; ClearActiveSheetBlocks
        /// does that.
        /// </summary>
        private static void FillActiveSheetBlocks(MVVM.ViewModel.Document.SheetVM activeSheetVM)
        {
            if (activeSheetVM == null)
            {
                return;
            }
            ActiveSheetConnectors.Clear();
            var visItems = activeSheetVM.ChildrenVMReadOnly.OfType<VisualItemVM>();
            foreach (var visItem in visItems)
            {
                foreach (var con in visItem.GetAllConnectors())
                {
                    if (!con.HasDynamicProperty("IDP_Symbol_Address"))
                    {
                        continue;
                    }
                    string key = (string)con["IDP_Symbol_Address"];
                    if (string.IsNullOrEmpty(key))
                    {
                        continue;
                    }
                    if (ActiveSheetConnectors.ContainsKey(key))
                    {
                        ActiveSheetConnectors[key].Add(con);
                    }
                    else
                    {
                        ActiveSheetConnectors.Add(key, new List<VisualConnectorVM>() { con });
                    }
                }
            }
        }

        private static void ClearActiveSheetBlocks()
        {
            foreach (var cons in ActiveSheetConnectors.Values)
            {
                foreach (var con in cons)
                {
                    con.ClearDiagnosticValue();
                }
            }
            ActiveSheetConnectors.Clear();
        }

        /// <summary>
        /// Old labels are cleared before refilling so connectors on the previous sheet keep no
        /// stale values. Nothing happens while no instance is labelling.
        /// </summary>
        public static void OnActiveSheetChanged(MVVM.ViewModel.Document.SheetVM activeSheetVM)
        {
            if (LabelledInstances.Count == 0)
            {
                return;
            }

            ClearActiveSheetBlocks();
            FillActiveSheetBlocks(activeSheetVM);
        }

        /// <summary>
        /// Addresses not on the active sheet are ignored. Only the value 1 marks the connection as
        /// on.
        /// </summary>
        public static void OnValueChanged(string symAddr, Int16 value)
        {
            if (ActiveSheetConnectors.ContainsKey(symAddr))
            {
                foreach (var con in ActiveSheetConnectors[symAddr])
                {
                    con.DiagnosticText = GetDiagnosticText(symAddr, value);
                    if (con.ConnectionVM != null)
                    {
                        con.ConnectionVM.IsSignalOn = value == 1;
                    }
                }
            }
        }

        /// <summary>
        /// A value of -1 renders as "-", for example "A: -". Other values use invariant formatting,
        /// for example "A: 0".
        /// </summary>
        private static string GetDiagnosticText(string symbolAdress, short value)
        {
            return string.Format("{0}: {1}", symbolAdress, value == -1 ? "-" : value.ToStringInvariant());
        }
        #endregion
        #region Private Shared Methods
        private static void SharedUtilsOnShowMessageBoxRequest(object sender, DiMessageHelper.MessageData e)
        {
            DiMessageHelper.MessageData args = e;
            if (args == null)
            {
                return;
            }

            // Windows Forms enums are mapped to WPF enums by name. A name with no WPF counterpart
            // fails TryParse and leaves the default, OK for buttons and None for the image.
            System.Windows.MessageBoxButton mbb;
            System.Enum.TryParse(args.Buttons.ToString(), out mbb);

            System.Windows.MessageBoxImage mbi;
            System.Enum.TryParse(args.Icon.ToString(), out mbi);

            // Without a caption, the application title resource key is used.
            MessageBoxResult mr = SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(args.Text, string.IsNullOrEmpty(args.Caption) ? "IDS_Application_Title" : args.Caption,
                mbb, mbi);

            // The WPF result maps back by the same name, e.g. Yes to DialogResult.Yes. An
            // unmatched name leaves DialogResult.None.
            System.Windows.Forms.DialogResult dr;
            System.Enum.TryParse(mr.ToString(), out dr);
            args.Result = dr;
        }

        private static void SharedUtilsOnShowMessageRequest(object sender, DiMessageHelper.MessageData e)
        {
            DiMessageHelper.MessageData args = e;
            if (args == null)
            {
                return;
            }
            SafePlcApi.Current.Main.MessageWindow.AddDiLine(e.Text, e.Kind);
        }
        #endregion
        
        #region private methods
        private void OnInitialized()
        {
            IsInitialized = true;
        }

        /// <summary>
        /// Invoked through DeviceEvent when the dialog closes. Re-enables commands and document
        /// editing, and removes export temp files only if the export dialog was open.
        /// </summary>
        private void OnDialogClosing(Device device)
        {
            IsInitialized = false;
            Commands.Commands.DeviceInterfaceOpenCommand.RaiseCanExecuteChanged();
            Commands.Commands.DeviceInterfaceShowExportDialogCommand.RaiseCanExecuteChanged();
            //we can edit the document right now
            if (MVVM.ViewModel.MainVM.Singleton.DocVM != null)
            {
                MVVM.ViewModel.MainVM.Singleton.DocVM.IsLocked = false;
            }
            if (IsShowingExportDialog)
            {
                IsShowingExportDialog = false;

                if (MVVM.ViewModel.MainVM.Singleton.DocVM != null)
                {
                    DeleteDispatchFile();
                    DeleteReportFiles();
                }
            }
        }

        private Diagnosis.FunctionBlockStruct GetFunctionBlock(VisualConnectorVM con)
        {
            string symbAddr = (string)con["IDP_Symbol_Address"];
            // The hash is cast to uint, so a negative hash wraps: -1 becomes 4294967295.
            uint pCnctr = (uint)con.Id.GetHashCode();
            var parentCanvasItem = con.MyCanvasItemVM;
            return new Diagnosis.FunctionBlockStruct
            {
                Description = parentCanvasItem.Name,
                pCnctr = pCnctr,
                SymbolAddress = symbAddr,
                OldSymbolAddress =
                    Utilities.Utils.SymbolAddressToOldSymbolAddress(symbAddr, con.ParentVisualElementVMWithLogElement.LogicalElementVM.RootAsMasterDevice.ConnectorMap)
            };
        }

        /// <summary>
        /// Counts as success only if the document is no longer compilation-dirty after compiling.
        /// </summary>
        private bool TryCompile()
        {
            if (Commands.Commands.CompileCommand.CanExecute(null))
            {
                Commands.Commands.CompileCommand.Execute(null);
            }
            else
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Cannot_Compile");
                return false;
            }
            DocumentVM doc = SafePlcApi.Current.MainVM.DocVM;
            if (doc.IsCompilationDirty)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends configuration text to device
        /// </summary>
        private void SendData(Device device)
        {
            // Copies each configuration blob found on the master into the Device. Missing blobs
            // are skipped.
            if (MasterVM == null ||
                MasterVM.ModelAsLogicalDeviceM.DeviceConfiguration == null)
            {
                return;
            }
            byte[] configurationExport =
                MasterVM.ModelAsLogicalDeviceM.DeviceConfiguration["Export"];
            if (configurationExport != null)
            {
                device.SaveConfigExport(configurationExport);
            }
            byte[] configNetwork =
                MasterVM.ModelAsLogicalDeviceM.DeviceConfiguration["Network"];
            if (configNetwork != null)
            {
                device.SaveConfigNetwork(configNetwork);
            }
            if (MasterVM.IsSMFUsed())
            {
                byte[] configSMF =
                MasterVM.ModelAsLogicalDeviceM.DeviceConfiguration["SMF_Transfer"];
                if (configSMF != null)
                {
                    device.SaveSMF(configSMF, false);
                }
            }
            if (MasterVM.IsPRFUsed())
            {
                byte[] configPRF =
                    MasterVM.ModelAsLogicalDeviceM.DeviceConfiguration["PRF_Transfer"];
                if (configPRF != null)
                {
                    device.SavePRF(configPRF);
                }
            }
            // Compact, Modular200 and Modular are exclusive, tested in that order.
            if (MasterVM.IsCompact)
            {
                byte[] configCompact =
                    MasterVM.ModelAsLogicalDeviceM.DeviceConfiguration["Compact"];
                if (configCompact != null)
                {
                    device.SaveConfigCompact(configCompact);
                }
            }
            else if (MasterVM.IsModular200)
            {
                byte[] configMod200 =
                    MasterVM.ModelAsLogicalDeviceM.DeviceConfiguration["Modular200"];
                device.SaveConfig(configMod200);
            }
            else if (MasterVM.IsModular)
            {
                byte[] configModular =
                    MasterVM.ModelAsLogicalDeviceM.DeviceConfiguration["Modular"];
                byte[] configCode =
                    MasterVM.ModelAsLogicalDeviceM.DeviceConfiguration["Modular Code"];
                byte[] configCode2 = null;

                // Code longer than 500 bytes loses its first 500 bytes, so 1200 bytes become 700.
                // Code of 500 bytes or less is passed on whole.
                if (configCode != null && configCode.Length > 500)
                {
                    configCode2 = new byte[configCode.Length - 500];
                    int t = 0;
                    for (int j = 500; t < configCode2.Length; j++)
                    {
                        configCode2[t] = configCode[j];
                        t++;
                    }
                }
                else
                {
                    configCode2 = configCode;
                }
                
                // Modular configuration and program are stored only as a pair.
                if (configModular != null && configCode2 != null)
                {
                    device.SaveConfigModular(configModular);
                    device.SaveProg(configCode2);
                }
            }
        }

        /// <summary>
        /// Runs every 100 ms while active. Connector labels are kept only while connected,
        /// stoppable, with diagnosis visible, function blocks active and the scope hidden.
        /// </summary>
        private void StatusTimerOnTick(object sender, EventArgs eventArgs)
        {
            if (IsConnected && CanStopDevice() && IsDiagnosisVisible && DiagnosisVM != null &&
                DiagnosisVM.FunctionBlockVM != null && DiagnosisVM.FunctionBlockVM.IsActive && !IsScopeVisible)
            {
                StartConnectorLabels(this);
            }
            else
            {
                StopConnectorLabels(this);
            }


            if(_connectClassVM != null && _connectClassInstance != null)
            {
                // Connection settings can be configured only while disconnected.
                ConnectClassVM.CanConfigure = _connectClassInstance.Connection_State == DynEnums.ValueOf("Connect_State.Disconnected", _connectClassInstance.DeviceId);
            }
            else
            {
                // Reading ConnectClassVM here creates the connect class and its view model when
                // they are missing.
                ConnectClassVM.CanConfigure = false;
            }

            // Command states are re-queried on every tick because not every dialog state change
            // raises an event here.
            Commands.Commands.DeviceInterfaceConnectCommand.RaiseCanExecuteChanged();
            Commands.Commands.DeviceInterfaceRunCommand.RaiseCanExecuteChanged();
            Commands.Commands.DeviceInterfaceStopCommand.RaiseCanExecuteChanged();
            Commands.Commands.DeviceInterfaceDisconnectCommand.RaiseCanExecuteChanged();

            Commands.Commands.DeviceInterfaceSendConfigCommand.RaiseCanExecuteChanged();
            Commands.Commands.DeviceInterfaceLockConfigCommand.RaiseCanExecuteChanged();
            Commands.Commands.DeviceInterfaceGenerateReportCommand.RaiseCanExecuteChanged();
        }
        #endregion

        /// <summary>
        /// Maps the project language to a language id, as Initialize does, and pushes it to the
        /// running interface. Any other language falls back to 2. Called after start-up and on
        /// every language change.
        /// </summary>
        private void SwitchLanguageId()
        {
            int LanguageId;
            string lang = CultureInfo.GetCultureInfo(SafePlcApi.Current.LocalizationMgr.CurrentCultureName).TwoLetterISOLanguageName;
            if (lang.Equals("de"))
            {
                LanguageId = 1;
            }
            else if (lang.Equals("en"))
            {
                LanguageId = 2;
            }
            else if (lang.Equals("es"))
            {
                LanguageId = 3;
            }
            else if (lang.Equals("fr"))
            {
                LanguageId = 4;
            }
            else if (lang.Equals("it"))
            {
                LanguageId = 5;
            }
            else if (lang.Equals("nl"))
            {
                LanguageId = 6;
            }
            else
            {
                LanguageId = 2;
            }

            if(DialogFormInst!= null)
            {
                DialogFormInst.MyParentClass.languageID = LanguageId;
            }
        }

        /// <summary>
        /// Returns a new connect class carrying over media, IP and RPC settings. Cached timeout and
        /// COM port are taken only when set, non-zero or non-null.
        /// </summary>
        private ConnectClass CopyConnectSettings(ConnectClass oldConnect)
        {
            var newCc = new ConnectClass(MasterLibraryId, false);
            if (oldConnect == null)
            {
                return newCc;
            }
            if (oldConnect.Timeout_Interval_Cache != 0)
            {
                newCc.Timeout_Interval = oldConnect.Timeout_Interval_Cache;
            }
            if (oldConnect.SerialComPort_Cache != null)
            {
                newCc.SerialComPort = oldConnect.SerialComPort_Cache;
            }
            newCc.Connection_Media = oldConnect.Connection_Media;
            newCc.IP = oldConnect.IP;
            newCc.RPCIP = oldConnect.RPCIP;
            newCc.RPCDLL = oldConnect.RPCDLL;
            return newCc;
        }


        /// <summary>
        /// Blocks device actions while diagnosis is open, and tells the user to close it.
        /// </summary>
        private bool AskToCloseDiagnosis()
        {
            if (!IsInDiag)
            {
                return true;
            }
            SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Device_Interface_Msg_Close_Diagnosis", "IDS_Application_Title", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            return false;
        }

        private bool AskToCloseScope()
        {
            if (!IsInScope)
            {
                return true;
            }
            SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Device_Interface_Msg_Close_Scope", "IDS_Application_Title", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            return false;
        }


        /// <summary>
        /// Copies Dispatch.xml into a fresh GUID-named temp directory. Config.DispachXml is updated
        /// only after the copy succeeds.
        /// </summary>
        private void GenerateDispatchFile(string branding, string deviceGroup)
        {
            string pathPrefix = GetDeviceGroupInLibraryPath(branding, deviceGroup);
            //Copy Dispatch.xml to LibrarySystem - Temp
            string dispatchFilePathInLib = Path.Combine(pathPrefix, "Dispatch.xml");
            _dispatchTempDir = Path.Combine(AppInfo.Paths.DispatchTempDir, Guid.NewGuid().ToString());

            try
            {
                ILibrarySystem librarySystem = SafePlcApi.Current.LibraryProvider.LibrarySystem;
                if (librarySystem == null)
                {
                    return;
                }
                string logMsgOfCaller = null;
                SafePLCBase.Core.Utilities.Utils.CopyStreamToFile(
                    librarySystem.GetStream(dispatchFilePathInLib, ref logMsgOfCaller),
                    Path.Combine(_dispatchTempDir, "Dispatch.xml"));
                Config.DispachXml = Path.Combine(_dispatchTempDir, "Dispatch.xml");
            }
            catch (Exception e)
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowError("Cannot copy dispatch file to: " + _dispatchTempDir + Environment.NewLine + Environment.NewLine + "Message:" + Environment.NewLine + e.Message + Environment.NewLine + Environment.NewLine + "StackTrace:" + Environment.NewLine + e.StackTrace, true);
            }
        }

        /// <summary>
        /// Copies the Report folder and its direct subfolders into a fresh GUID-named temp
        /// directory; deeper levels are not copied.
        /// </summary>
        private void GenerateReportFiles(string branding, string deviceGroup)
        {
            string deviceGroupLibRelPath = GetDeviceGroupInLibraryPath(branding, deviceGroup);
            string pathPrefix = string.Format("{0}\\Report\\", deviceGroupLibRelPath);
            // Removes the doubled separator from joining a prefix that already ends in one: B\G\
            // gives B\G\Report\.
            pathPrefix = pathPrefix.Replace("\\\\", "\\");
            
            _reportTempDir = Path.Combine(AppInfo.Paths.ReportTempDir, Guid.NewGuid().ToString());

            try
            {
                ILibrarySystem librarySystem = SafePlcApi.Current.LibraryProvider.LibrarySystem;
                if (librarySystem == null)
                {
                    return;
                }
                //Copy all files in Report directory
                foreach (string filePath in librarySystem.EnumerateFiles(pathPrefix, null, "*"))
                {
                    string currentFilePathInLib = Path.Combine(pathPrefix, filePath);
                    string logMsgOfCaller = null;
                    SafePLCBase.Core.Utilities.Utils.CopyStreamToFile(
                        librarySystem.GetStream(currentFilePathInLib, ref logMsgOfCaller),
                        Path.Combine(_reportTempDir, pathPrefix, filePath));
                }

                //Copy all files in each direct subdirectory of the Report directory
                var subDirectories = librarySystem.EnumerateDirectories(pathPrefix);
                foreach (string subDir in subDirectories)
                {
                    var subDirPathInLib = Path.Combine(pathPrefix, subDir);
                    var subDirFiles = librarySystem.EnumerateFiles(subDirPathInLib, null, "*");
                    foreach (string subDirFile in subDirFiles)
                    {
                        string subDirFilePathInLib = Path.Combine(subDirPathInLib, subDirFile);

                        string logMsgOfCaller = null;
                        SafePLCBase.Core.Utilities.Utils.CopyStreamToFile(
                            librarySystem.GetStream(subDirFilePathInLib, ref logMsgOfCaller),
                            Path.Combine(_reportTempDir, subDirFilePathInLib));
                    }
                }

                // Config paths are set only after every copy has succeeded; on failure they keep
                // their previous values.
                Config.ReportDir = Path.Combine(_reportTempDir, pathPrefix);
                Config.ReportDefFile = string.Format("{0}\\{1}", Config.ReportDir, "ReportDef.xml");
            }
            catch (Exception e)
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowError("Cannot copy report definition to: " + _reportTempDir + Environment.NewLine + Environment.NewLine + "Message:" + Environment.NewLine + e.Message + Environment.NewLine + Environment.NewLine + "StackTrace:" + Environment.NewLine + e.StackTrace, true);
            }
        }

        /// <summary>
        /// Empty branding or group becomes "Default". Default branding forces the default group,
        /// with an error shown. Branding B and group G give B\G\.
        /// </summary>
        private string GetDeviceGroupInLibraryPath(string branding, string deviceGroup)
        {
            if (string.IsNullOrEmpty(branding))
            {
                branding = "Default";
            }
            if (string.IsNullOrEmpty(deviceGroup))
            {
                deviceGroup = "Default";
            }
            if (branding == "Default" && deviceGroup != "Default")
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowError("You have selected non-default device group. Note that default branding supports only default device group, hence report will use default branding.", true);
                deviceGroup = "Default";
            }
            string branding_folder = string.Format("{0}\\", branding);
            string group_folder = string.Format("{0}\\", deviceGroup);
            return Path.Combine(branding_folder, group_folder);
        }

        private void DeleteDispatchFile()
        {
            // Tolerates no directory recorded and a directory that is already gone.
            if (string.IsNullOrEmpty(_dispatchTempDir))
            {
                return;
            }
            try
            {
                if (!Directory.Exists(_dispatchTempDir))
                {
                    return;
                }
                Directory.Delete(_dispatchTempDir, true);
            }
            catch (Exception e)
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowError("Cannot delete disaptch temp directory from: " + _dispatchTempDir + ". Stacktrace: " + e.StackTrace, true);
            }
        }

        private void DeleteReportFiles()
        {
            if (string.IsNullOrEmpty(_reportTempDir))
            {
                return;
            }
            try
            {
                if (!Directory.Exists(_reportTempDir))
                {
                    return;
                }
                Directory.Delete(_reportTempDir, true);
            }
            catch (Exception e)
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowError("Cannot delete report temp directory from: " + _reportTempDir + ". Stacktrace: " + e.StackTrace, true);
            }
        }

        private void CheckSyncState()
        {
            if (DialogFormInst == null)
            {
                return;
            }

            DialogFormInst.GetSyncState();

            // Reset before the switch so only Device_Sync leaves the flag true.
            DialogFormInst.ConnectClass.IsSync = false;

            switch (DialogFormInst.CurrentSyncState)
            {
                case Config.SyncState.No_Config:
                    SafePlcApi.Current.SimpleDialogProvider.ShowWarning("IDS_Warning_No_Config", true);
                    break;
                case Config.SyncState.Config_No_Sync:
                    SafePlcApi.Current.SimpleDialogProvider.ShowWarning("IDS_Warning_Config_Not_Sync", true);
                    break;
                case Config.SyncState.Program_No_Sync:
                    SafePlcApi.Current.SimpleDialogProvider.ShowWarning("IDS_Warning_Program_Not_Sync", true);
                    break;
                case Config.SyncState.Device_Sync:
                    DialogFormInst.ConnectClass.IsSync = true;
                    break;
                case Config.SyncState.Device_No_Sync:
                    SafePlcApi.Current.SimpleDialogProvider.ShowWarning("IDS_Warning_Device_In_Stop_Mode", true);
                    break;
            }
        }

        private void CheckSyncState_Verify()
        {
            if (DialogFormInst == null)
            {
                return;
            }

            DialogFormInst.GetSyncState();

            DialogFormInst.ConnectClass.IsSync = false;

            switch (DialogFormInst.CurrentSyncState)
            {
                case Config.SyncState.No_Config:
                    SafePlcApi.Current.SimpleDialogProvider.ShowWarning("IDS_Verify_NoConfig", true);
                    break;
                case Config.SyncState.Config_No_Sync:
                    SafePlcApi.Current.SimpleDialogProvider.ShowWarning("IDS_Verify_ConfigNotSync", true);
                    break;
                case Config.SyncState.Program_No_Sync:
                    SafePlcApi.Current.SimpleDialogProvider.ShowWarning("IDS_Verify_ProgramNotSync", true);
                    break;
                case Config.SyncState.Device_Sync:
                    DialogFormInst.ConnectClass.IsSync = true;
                    // Unlike CheckSyncState, a successful verification is confirmed to the user.
                    SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Verify_ConfigSync", "IDS_Info");
                    break;
                case Config.SyncState.Device_No_Sync:
                    SafePlcApi.Current.SimpleDialogProvider.ShowWarning("IDS_Warning_Device_In_Stop_Mode", true);
                    break;
            }
        }

        private void CheckSyncState_VerifyForSendingProject()
        {
            if (DialogFormInst == null)
            {
                return;
            }

            DialogFormInst.GetSyncState();

            DialogFormInst.ConnectClass.IsSync = false;

            switch (DialogFormInst.CurrentSyncState)
            {
                case Config.SyncState.No_Config:
                    SafePlcApi.Current.SimpleDialogProvider.ShowWarning("IDS_Verify_ProjectToSD_NoConfig", true);
                    break;
                case Config.SyncState.Config_No_Sync:
                    SafePlcApi.Current.SimpleDialogProvider.ShowWarning("IDS_Verify_ProjectToSD_ConfigNotSync", true);
                    break;
                case Config.SyncState.Program_No_Sync:
                    SafePlcApi.Current.SimpleDialogProvider.ShowWarning("IDS_Verify_ProjectToSD_ProgramNotSync", true);
                    break;
                case Config.SyncState.Device_Sync:
                    DialogFormInst.ConnectClass.IsSync = true;
                    break;
                case Config.SyncState.Device_No_Sync:
                    SafePlcApi.Current.SimpleDialogProvider.ShowWarning("IDS_Warning_Device_In_Stop_Mode", true);
                    break;
            }
        }

        /// <summary>
        /// Every notification also passes through the OnPropertyChanged hook.
        /// </summary>
        protected override void RaisePropertyChanged(string propertyName)
        {
            base.RaisePropertyChanged(propertyName);
            OnPropertyChanged(propertyName);
        }

        private void OnPropertyChanged(string propertyName)
        {
        }

        public class DeviceEvent : SMXDeviceInterface.DeviceEvent
        {
            public RelayCommand<Device> OnDialogClosingCommand;
            public Device Device { get; set; }

            public LogicalDeviceVM RealMasterVM { get; set; }

            /// <summary>
            /// Data is sent only when the document compiles clean; a failed compile sends nothing.
            /// </summary>
            public void OnCompileRequest()
            {
                if (RealMasterVM == null)
                {
                    return;
                }
                if (MainVM.Singleton.DocVM.IsCompilationDirty)
                {
                    if (RealMasterVM.DeviceInterfaceVM.TryCompile())
                    {
                        RealMasterVM.DeviceInterfaceVM.SendData(Device);
                    }   
                }
                else
                {
                    RealMasterVM.DeviceInterfaceVM.SendData(Device);
                }
            }

            public void OnCloseDialog()
            {
                if (OnDialogClosingCommand != null && OnDialogClosingCommand.CanExecute(null))
                {
                    OnDialogClosingCommand.Execute(Device);
                }
            }
        }

        public class FunctionBlockEvent : Diagnosis.FunctionBlockEvent
        {
            public LogicalDeviceVM MasterVM { get; set; }
            public void OnValueReceive(Diagnosis.FunctionBlockStruct block)
            {
            }

            public void OnSelectBlock(Diagnosis.FunctionBlockStruct block)
            {
            }
        }
    }
}
