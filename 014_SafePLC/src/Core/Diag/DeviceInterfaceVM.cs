/*
 * Connects one logical master device in the editor to the external device-interface layer. It
 * builds a Device and a ConnectClass, starts either the device dialog (DialogForm) or the PMT
 * export form, and passes that dialog's status events on to WPF bindings. Initialize is reached
 * from OnActivated, Connect, InitDevice and ShowExportDialog, and it must run before diagnosis,
 * scope and emulator are set up, because those take the current DialogFormInst,
 * ConnectClassInstance and Device. A 100 ms DispatcherTimer then re-evaluates command availability
 * and switches connector labelling on or off; labelled connectors of the active sheet live in a
 * static map shared by all instances and are updated through OnValueChanged. Project data moves
 * from the master's DeviceConfiguration byte blobs into the Device through SendData, and
 * per-activation copies of the library's dispatch and report files live in GUID-named temp folders
 * that are deleted again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Windows.Threading;
using System.Xml;
using ConnectionClassLibrary;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using SafePLC.Core.Compiler;
using SafePLC.Core.Interfaces;
using SafePLC.Core.UndoFw;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.DeviceInterface.Diagnosis;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Library;
using SafePLC.MVVM.View;
using SafePLC.MVVM.View.DeviceInterface;
using SafePLCBase.Core.Utilities;
using SMXDeviceInterface;
using DiMessageHelper = AlneZo.DiMessageHelper;
using Utils = SafePLC.Core.Utilities.Utils;
using AlneZo;

namespace SafePLC.Core.Diag
{
    /// <summary>
    /// One instance serves one master. MasterVM may be null, in which case the logical tree's dummy
    /// device and the default master library id from settings are used instead. The usual sequence
    /// is OnActivated, then Connect, Run, Stop or the send commands, then OnDeactivated.
    /// OnDeactivated clears IsInitialized, so the next activation builds a fresh ConnectClass and
    /// dialog.
    /// </summary>
    internal class DeviceInterfaceVM : GalaSoft.MvvmLight.ViewModelBase, Interfaces.IDeviceInterfaceVM
    {
        #region Private Members

        /// <summary>
        /// These hosts are exposed through DiagnosticsHost and ScopeHost. They are created once
        /// with the instance and never replaced, so bindings to them stay valid across
        /// re-initializations.
        /// </summary>
        private readonly WindowsFormsHost _diagnosticsHost = new WindowsFormsHost();
        private readonly WindowsFormsHost _scopeHost = new WindowsFormsHost();

        /// <summary>
        /// Ticks every 100 ms on the UI dispatcher while the device interface is active;
        /// OnActivated starts it, OnDeactivated stops it, and each tick runs StatusTimerOnTick.
        /// </summary>
        private readonly DispatcherTimer _statusTimer = new DispatcherTimer()
        {
            Interval = new TimeSpan(0, 0, 0, 0, 100)
        };

        private bool _isInitialized;
        private DialogForm _dialogFormInst;
        private ConnectClass _connectClassInstance;
        // VMs
        private DiagnosisVM _diagnosisVm;
        private ConnectClassVM _connectClassVM;

        // Status
        private string _cachedConnectionStatus;
        private string _cachedTransmissionStatus;
        private string _cachedStatus;
        /// <summary>
        /// These four caches are only written by their change handlers. Unlike the connection,
        /// transmission and general status caches, they are never read to suppress repeated
        /// notifications.
        /// </summary>
        private string _cachedDescStatus;
        private string _cachedDuStatus;
        private string _cachedLockStatus;
        private string _cachedMediaStatus;

        /// <summary>
        /// Static, so all instances share one map from symbol address to the connectors on the
        /// active sheet. The static connector-labelling methods below fill it and clear it.
        /// </summary>
        private static Dictionary<string,List<VisualConnectorVM>> _activeSheetBlocks;
        
        private bool _isDeveloperHardlock;

        // Main Window related
        private bool _isDiagnosisVisible;
        /// <summary>
        /// True while this instance drives live labels on sheet connectors. LabelledInstances reads
        /// this flag across all master devices to decide whether the shared map may be cleared.
        /// </summary>
        private bool _isConnectorLabelling;

        // ScopeForm related
        private ScopeForm _scopeForm;
        private Emulator.EmulatorForm _emulatorForm;
        private LORRITORMergeTool.LORRITORForm _lorriTorForm;

        // Temp directories
        private string _reportTempDir;
        /// <summary>
        /// GUID-named folders created by GenerateDispatchFile and GenerateReportFiles. Each
        /// generate call overwrites the stored path, and the Delete methods remove whichever folder
        /// the field points at.
        /// </summary>
        private string _dispatchTempDir;

        /// <summary>
        /// Holds the form returned by Device.StartExportFromSafePlc2 in LoadPMExport for the PMT
        /// export case; _SafePMT reuses, closes or rebuilds it.
        /// </summary>
        private System.Windows.Forms.Form _safePMTForm;

        #endregion

        /// <summary>
        /// Only stores the master and wires the handlers; no device-layer object exists until
        /// Initialize runs. The language handler pushes the new UI language to the device dialog
        /// through SwitchLanguageId, which does nothing while no dialog exists.
        /// </summary>
        public DeviceInterfaceVM(LogicalDeviceVM logDeviceVM)
        {
            MasterVM = logDeviceVM;
            _statusTimer.Tick += StatusTimerOnTick;

            SafePlcApi.Current.LocalizationMgr.LanguageChangedEvent += (sender, args) => SwitchLanguageId();
        }
        /// <summary>
        /// Initializes in Export mode, so a dirty compilation is rebuilt first and the master's
        /// configuration blobs are passed to the Device before the dialog starts. It is a no-op
        /// once IsInitialized is true.
        /// </summary>
        public void InitDevice()
        {
            Initialize (Config.ShowingCase.Export);
        }

        #region Properties

        public DiagnosisVM DiagnosisVM
        {
            get { return _diagnosisVm; }
            set
            {
                _diagnosisVm = value;
                RaisePropertyChanged("DiagnosisVM");
            }
        }
        /// <summary>
        /// Created on first access and then kept. The VisibleChanged hook keeps the IsScopeVisible
        /// binding current when the form is shown or hidden from its own window controls.
        /// </summary>
        public ScopeForm ScopeForm
        {
            get
            {
                if (_scopeForm == null)
                {
                    _scopeForm = new ScopeForm
                    {
                        Text = SafePlcApi.Current.LocalizationMgr.GetStringInstance("IDS_Connection_Scope"),
                    };
                    _scopeForm.VisibleChanged += (sender, args) => RaisePropertyChanged("IsScopeVisible");
                }
                return _scopeForm;
            }
        }
        /// <summary>
        /// Created lazily. On closing, LORRITORClosing hides the form through IsLORRITORFormVisible
        /// and drops the field, so the next access builds a new form instead of reusing one that
        /// has been closed.
        /// </summary>
        public LORRITORMergeTool.LORRITORForm _LORRITORForm   
        {
            get
            {
                if (_lorriTorForm == null)
                {
                    _lorriTorForm = new LORRITORMergeTool.LORRITORForm(new LocalizationHelper());
                    _lorriTorForm.VisibleChanged += (sender, args) => RaisePropertyChanged("IsLORRITORFormVisible");
                    _lorriTorForm.FormClosing += LORRITORClosing;
                 
                }
                return _lorriTorForm;
            }
        }

        /// <summary>
        /// This getter has side effects. Every read asks the user for a PMT file, opens that
        /// document and rebuilds the export form, repeating the Initialize sequence with ShowCase
        /// SafePMT, a fixed document name and the existing ConnectClassInstance instead of a copied
        /// one. It returns null when the file dialog is cancelled. If the previous form is still
        /// visible, the rebuild is skipped and that form is closed, so the read returns null; a
        /// hidden previous form is closed and replaced.
        /// </summary>
        public ExportDialogForm _SafePMT
        {
            get
            {
                // A null path means the file dialog was cancelled, and nothing is opened or
                // changed.
                string pmtPath = Utils.OpenFileDialogPMT();
                if (pmtPath == null)
                    return null;

                Commands.Commands.OpenDocumentCommand.Execute(pmtPath);
                if (pmtPath == null)
                    return null;
                Device.PMTPath = pmtPath;

                bool wasVisible= false;
                if (_safePMTForm != null)
                {
                    if (_safePMTForm.Visible)
                        wasVisible = true;
                    else
                    {
                        _safePMTForm.Close();
                        _safePMTForm = null;
                    }
                }

                // The form is rebuilt only when no form survived the check above, that is, when
                // there was none or the previous one was hidden.
                if (_safePMTForm == null)
                {
                    if (MasterVM != null)
                    {
                        InitializeDynEnums();
                        InitializeDynDicts();
                    }
                    Wait(200);
                    if (MasterVM != null)
                        ConnectClassInstance.IsFCEnabled = MasterVM.IsFastChannelEnabled();
                    ConnectClassInstance.Recording = SafePlcApi.Recording;

                    Wait(200);

                     // An existing Device is kept, so data already loaded into it stays available
                     // to the export.
                     Device = Device ?? new Device(MasterLibraryId);

                    Wait(200);

                    var logDev = MasterVM ?? MainVM.Singleton.DocVM.LogicalTreeVM.GetDummyDevice();
                    Device.Description.DynamicDescriptions = logDev?.DescriptionVM?.GetDynamicDescriptions() ??   Enumerable.Empty<DynamicDescription>();
                    Device.SetDeviceEvent(new DeviceEvent
                    {
                        Device = Device,
                        OnDialogClosingCommand = new RelayCommand<Device>(OnDialogClosing),
                        RealMasterVM = MasterVM,
                    });

                    Wait(200);

                    var startupPars = Device.StartupParameter_Ex ?? new StartupParameters_Ex();

                    // Extended Process Image
                    startupPars.ExtendedPI = (MasterVM != null && MasterVM.SupportsExProcessImage);

                    if (MasterVM != null && MasterVM.DeviceAddress != null)
                        startupPars.DeviceAddress = MasterVM.DeviceAddress;

                    startupPars.DeviceSerial = Device.DeviceSerialNumber;

                    // For agregated project multiple real masters
                    if (MainVM.Singleton.DocVM.LogicalTreeVM.RealMasterDevicesVM.Count() > 1)
                        startupPars.DeviceTitle = MasterVM != null
                            ? MasterVM.Name
                            : LocalizationMgr.GetString("IDS_Master", true);

                    Wait(200);

                    // Maps the two-letter language of the localization culture to the device-layer
                    // language number. For example, culture fr-CH yields fr and languageID 4; any
                    // language not listed falls back to 2.
                    switch (System.Globalization.CultureInfo.GetCultureInfo(SafePlcApi.Current.LocalizationMgr.CurrentCultureName).TwoLetterISOLanguageName)
                    {
                        case "de":
                            startupPars.languageID = 1;    // German;
                            break;
                        case "en":
                            startupPars.languageID = 2;    // English;
                            break;
                        case "es":
                            startupPars.languageID = 3;    // Spanish;
                            break;
                        case "fr":
                            startupPars.languageID = 4;    // French;
                            break;
                        case "it":
                            startupPars.languageID = 5;    // Italian;
                            break;
                        case "nl":
                            startupPars.languageID = 6;    // Dutch;
                            break;
                        default:
                            startupPars.languageID = 2;    // English;
                            break;
                    }

                    startupPars.IsLocked = false;

                    startupPars.Device_Type = DynEnums.ValueOf(
                        "Connected_Device_Type.Unknown",
                        MasterLibraryId);

                    if (MasterVM != null)
                    {
                        if(MasterVM.IsModular200)
                        {
                            startupPars.Device_Type = DynEnums.ValueOf(
                                        "Connected_Device_Type.Modular200",
                                    MasterLibraryId);
                        }
                        else if (MasterVM.IsModular)
                        {
                            startupPars.Device_Type = DynEnums.ValueOf(
                                "Connected_Device_Type.Modular",
                                MasterLibraryId);
                        }
                        else
                        {
                            startupPars.Device_Type = DynEnums.ValueOf(
                                "Connected_Device_Type.Compact",
                                MasterLibraryId);

                        }
                    }

                        // The document name is fixed for this path. SendData pushes the master's
                        // configuration blobs into the Device so that LoadPMExport sees current
                        // project data; nothing is pushed when MasterVM is null.
                        startupPars.DocName = "Safe PMT";

                        startupPars.ShowCase = Config.ShowingCase.SafePMT;

                        startupPars.BlockEventHandler = null;
                        startupPars.ActFunctionBlock = false;
                        SendData(Device);
                    

                    Wait(200);

                    // With ShowCase SafePMT, LoadPMExport stores the export form in _safePMTForm
                    // instead of creating a DialogForm.
                    LoadPMExport(Config.ShowingCase.SafePMT, startupPars, ConnectClassInstance);

                    SwitchLanguageId();

                    Wait(200);

                    if (_dialogFormInst != null)
                    {
                        OnInitialized();
                    }
                }
                // Reached with wasVisible set only when a visible form was found above. That form
                // is closed and the property returns null.
                if (wasVisible)
                {
                    _safePMTForm.Close();
                    _safePMTForm = null;
                }
                return (ExportDialogForm)_safePMTForm;
            }
        }
        /// <summary>
        /// Hides the form through the property setter while the field is still set, then clears the
        /// field so the next _LORRITORForm access creates a new form.
        /// </summary>
        private void LORRITORClosing(object sender, FormClosingEventArgs e)
        {
            IsLORRITORFormVisible = false;
            _lorriTorForm = null;
        }

        /// <summary>
        /// Built on first access from the master stored in the DeviceEvent that Initialize or
        /// _SafePMT attached to Device, so one of those must have run. The master and each slave
        /// add one entry to every dictionary, keyed by their IDP_LogDevAddr value. A repeated
        /// address makes Dictionary.Add throw, and a non-numeric IDP_Device_Id makes int.Parse
        /// throw. With no master, the dictionaries stay empty and extended process image support is
        /// false.
        /// </summary>
        public Emulator.EmulatorForm _EmulatorForm
        {
            get
            {
                if (_emulatorForm == null)
                {
                    var md = ((DeviceEvent)Device.Device_event).RealMasterVM;

                    var names = new Dictionary<string, string>();
                    var icons = new Dictionary<string, System.Drawing.Bitmap>();
                    var tx = new Dictionary<string, string>();
                    var rx = new Dictionary<string, string>();
                    var defids = new Dictionary<string, int>();
                    bool supportsEx = false;

                    if (md != null)
                    {
                        var addr = md["IDP_LogDevAddr"].ToString();
                        names.Add(addr, md.BrowserName);
                        // The library icon path points at the small icon. Every occurrence of
                        // small in the path string is replaced by large before iconToBitmap
                        // applies its fallbacks.
                        icons.Add(addr, iconToBitmap(md.GetLibraryObjectVM(), md.IconFullPathUri.Replace("small", "large")));
                        // The transmit entry holds the enabled E connectors, a semicolon, then the
                        // enabled EAE connectors. If the first group is empty, the string starts
                        // with the semicolon.
                        tx.Add(addr, parseChildren(md.ChildrenVM, "E") + ";" + parseChildren(md.ChildrenVM, "EAE"));
                        // The receive entry joins the AD, AH, AK, A and EAA groups in this fixed
                        // order with one semicolon between groups. A group's position in the
                        // string therefore does not depend on whether earlier groups are empty.
                        rx.Add(addr, parseChildren(md.ChildrenVM, "AD") + ";" + parseChildren(md.ChildrenVM, "AH") + ";" + parseChildren(md.ChildrenVM, "AK") + ";" + parseChildren(md.ChildrenVM, "A") + ";" + parseChildren(md.ChildrenVM, "EAA"));
                        defids.Add(addr, int.Parse(md["IDP_Device_Id"].ToString()));

                        foreach (var slave in md.SlaveChildren)
                        {
                            var addrSlave = slave["IDP_LogDevAddr"].ToString();
                            names.Add(addrSlave, slave.BrowserName);
                            icons.Add(addrSlave, iconToBitmap(slave.GetLibraryObjectVM(), slave.IconFullPathUri.Replace("small", "large")));
                            tx.Add(addrSlave, parseChildren(slave.ChildrenVM, "E") + ";" + parseChildren(slave.ChildrenVM, "EAE"));
                            rx.Add(addrSlave, parseChildren(slave.ChildrenVM, "AD") + ";" + parseChildren(slave.ChildrenVM, "AH") + ";" + parseChildren(slave.ChildrenVM, "AK") + ";" + parseChildren(slave.ChildrenVM, "A") + ";" + parseChildren(slave.ChildrenVM, "EAA"));
                            defids.Add(addrSlave, int.Parse(slave["IDP_Device_Id"].ToString()));
                        }

                        if (md["IDP_Supports_Extended_Process_Image"] != null)
                        {
                            supportsEx = bool.Parse(md["IDP_Supports_Extended_Process_Image"].ToString());
                        }
                    }

                    _emulatorForm = new Emulator.EmulatorForm(names, icons, tx, rx, supportsEx, defids)
                    {
                        Text = SafePlcApi.Current.LocalizationMgr.GetStringInstance("IDS_Connection_Emulator"),
                    };
                    setEmulatorsCFG();
                    _emulatorForm.VisibleChanged += (sender, args) => RaisePropertyChanged("IsEmulatorVisible");
                    // Since _emulatorForm was assigned just above, this sets IsEmulatorChecked to
                    // true.
                    ConnectClassInstance.IsEmulatorChecked = _emulatorForm != null;
                }

                return _emulatorForm;
            }
        }

        /// <summary>
        /// Loads the device configuration into the emulator and drops the first 500 bytes of
        /// Device.Cfg. A 1500-byte Cfg gives a 1000-byte payload copied from offset 500. A Cfg
        /// shorter than 500 bytes makes the array length negative, and the allocation throws. Does
        /// nothing before the emulator form exists or while Cfg is null.
        /// </summary>
        private void setEmulatorsCFG()
        {
            if( _emulatorForm != null && Device.Cfg != null)
            {
                var data = new Byte[Device.Cfg.Length - 500];
                Buffer.BlockCopy(Device.Cfg, 500, data, 0, data.Length);

                // Recalculate CRC for emulator
                if (Device.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Compact", Device.DeviceId))
                {
                    // Compact and Modular payloads get their CRC recomputed first. Modular also
                    // updates Device.ProgBuffer by reference, which the Modular branch below loads
                    // as the second part.
                    data = Device.StructureToByteArray(Device.SetCRC_Compact(data), 0);
                }
                else if (Device.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", Device.DeviceId))
                {
                    Device.SetCRC_Modular(ref data, ref Device.ProgBuffer);
                }

                // Compact appears in both the CRC step and this single-buffer list, so it loads
                // the recalculated payload through loadCfg; Modular takes the two-part path. A
                // type in neither list, such as DCS, loads nothing, yet configurationLoaded is
                // still set below.
                if (Device.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Unknown", Device.DeviceId) ||
                    Device.Device_Type == DynEnums.ValueOf("Connected_Device_Type.SCP", Device.DeviceId) ||
                    Device.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular200", Device.DeviceId) ||
                    Device.Device_Type == DynEnums.ValueOf("Connected_Device_Type.EncoderBox", Device.DeviceId)||
                     Device.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Compact", Device.DeviceId))
                {
                    _emulatorForm.loadCfg(data);
                }
                else if (Device.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", Device.DeviceId))
                {
                    _emulatorForm.loadCfgModular1(data);
                    _emulatorForm.loadCfgModular2(Device.ProgBuffer);
                }

                _emulatorForm.configurationLoaded = true;
            }
        }


        /// <summary>
        /// Tries up to three icon paths: the given one, the same path with _large removed, and
        /// finally the given path with _large replaced by _small. For dev_large.png it checks
        /// dev_large.png, then dev.png, and otherwise opens dev_small.png without checking that it
        /// exists. Returns null only when no library system is available.
        /// </summary>
        private System.Drawing.Bitmap iconToBitmap(LibraryObjectVM libObjVM, string fileFullPath)
        {
            ILibrarySystem libSys = SafePlcApi.Current.LibraryProvider.LibrarySystem;
            if (libSys == null)
                return null;

            string iconPath = fileFullPath;

            if (!libSys.FileExists(iconPath))
            {
                iconPath = iconPath.Replace("_large", "");
            }

            if (!libSys.FileExists(iconPath))
            {
                iconPath = fileFullPath.Replace("_large", "_small");
            }
            string etag = "";
            return new System.Drawing.Bitmap(libSys.GetStream(iconPath, ref etag));
        }
        /// <summary>
        /// Builds a semicolon-separated list of the enabled logical connectors of the given
        /// interface type. An unconnected connector adds its own name. A connected one adds the
        /// connected element's name cut to 20 characters plus an ellipsis, a plus sign, and then
        /// the full element name with the connector name in brackets. For example, element
        /// Emergency_Stop_Button_Left on connector I3 gives
        /// Emergency_Stop_Butto...+Emergency_Stop_Button_Left [I3]. When nothing matches, the
        /// result is an empty string.
        /// </summary>
        private string parseChildren(UndoObservableCollection<ObjectVM> childrenVM, string type)
        {
            var txss = new List<string>();
            foreach (var child in childrenVM)
            {
                var logConVM = child as LogicalConnectorVM;
                if (logConVM != null && logConVM.InterfaceType.Equals(type))
                {
                    if (logConVM.IsEnabled == true)
                    {
                        // For type Q, a connector is kept only if it has a non-empty signal type
                        // and either a redundant partner connector id or a signal type other than
                        // Relay. Every other type passes this check unconditionally.
                        if (!type.Equals("Q") || (!string.IsNullOrEmpty(logConVM.SignalType) && (!string.IsNullOrEmpty(logConVM.CorrespRedundantConnectorId) || !logConVM.SignalType.Equals("Relay"))))
                        {
                            if (logConVM.ConnectedToElement == null || logConVM.ConnectedToElement == null)
                                txss.Add(logConVM.BrowserName);
                            else
                            {
                                var txVal1 = logConVM.ConnectedToElement.BrowserName;
                                if (txVal1.Count() > 20)
                                {
                                    txVal1 = txVal1.Substring(0, 20) + "...";
                                }
                                var txVal2 = logConVM.ConnectedToElement.BrowserName + " " + "[" + logConVM.BrowserName + "]";
                                txss.Add(txVal1 + "+" + txVal2);
                            }
                        }
                    }
                }
            }
            return string.Join(";", txss.ToArray());
        }

        #endregion
       
        #region Settable Properties With Change Notification
        /// <summary>
        /// Setting this also notifies two other dependent property names, so bindings derived from
        /// the initialization state refresh together.
        /// </summary>
        public bool IsInitialized
        {
            get { return _isInitialized; }
            set
            {
                _isInitialized = value;
                RaisePropertyChanged("IsInitialized");
                RaisePropertyChanged("IsStarted");
                RaisePropertyChanged("IsDiagnosticsVisible");
            }
        }
        /// <summary>
        /// Swaps the device dialog. Handlers are detached from the old instance so its events no
        /// longer reach this view model, then attached to the new one. Only the three caches used
        /// to suppress repeats are reset, so the next event from the new dialog only records its
        /// value without logging a change. All status names are raised at once so bindings re-read
        /// from the new dialog. Assigning null only detaches.
        /// </summary>
        public DialogForm DialogFormInst
        {
            get { return _dialogFormInst; }
            set
            {
                // Unregister events from old instance
                if (_dialogFormInst != null)
                {
                    _dialogFormInst.ProgressValueChanged -= ProgressValueChanged;
                    _dialogFormInst.ConnectionStatusChanged -= OnConnectionStatusChanged;
                    _dialogFormInst.TransmissionStatusChanged -= OnTransmissionStatusChanged;
                    _dialogFormInst.StatusChanged -= OnStatusChanged;
                    _dialogFormInst.DescStatusChanged -= OnDescStatusChanged;
                    _dialogFormInst.DuStatusChanged -= OnDuStatusChanged;
                    _dialogFormInst.MediaStatusChanged -= OnMediaStatusChanged;
                    _dialogFormInst.LockStatusChanged -= OnLockStatusChanged;
                    _dialogFormInst.Device_LockChanged -= OnDevice_LockChanged;
                    _dialogFormInst.Device_DU_LockChanged -= OnDevice_DU_LockChanged;
                }

                _dialogFormInst = value;

                // Register events of new instance
                if (_dialogFormInst != null)
                {
                    // Reset values
                    _cachedConnectionStatus = null;
                    _cachedTransmissionStatus = null;
                    _cachedStatus = null;

                    _dialogFormInst.ProgressValueChanged += ProgressValueChanged;
                    _dialogFormInst.ConnectionStatusChanged += OnConnectionStatusChanged;
                    _dialogFormInst.TransmissionStatusChanged += OnTransmissionStatusChanged;
                    _dialogFormInst.StatusChanged += OnStatusChanged;
                    _dialogFormInst.DescStatusChanged += OnDescStatusChanged;
                    _dialogFormInst.DuStatusChanged += OnDuStatusChanged;
                    _dialogFormInst.MediaStatusChanged += OnMediaStatusChanged;
                    _dialogFormInst.LockStatusChanged += OnLockStatusChanged;
                    _dialogFormInst.Device_LockChanged += OnDevice_LockChanged;
                    _dialogFormInst.Device_DU_LockChanged += OnDevice_DU_LockChanged;

                    // Notify UI about new values
                    RaisePropertyChanged("ConnectionStatus");
                    RaisePropertyChanged("TransmissionStatus");
                    RaisePropertyChanged("Status");
                    RaisePropertyChanged("DescStatus");
                    RaisePropertyChanged("DuStatus");
                    RaisePropertyChanged("MediaStatus");
                    RaisePropertyChanged("LockStatus");
                }
            }
        }
        public bool IsConnected
        {
            get { return DialogFormInst != null && DialogFormInst.IsConnected; }
        } 
        public bool IsRunning
        {
            get { return DialogFormInst != null && DialogFormInst.IsRunning; }
        }
        /// <summary>
        /// True when the device reports a lock, when no dialog exists, or when the user is not
        /// logged in. Device must already be assigned, since it is read first.
        /// </summary>
        public bool IsDeviceLocked
        {
            get { return Device.IsLocked ||
                        DialogFormInst == null ||
                        DialogFormInst.Authenticate_state == DialogForm.Authenticate_States.NotLogged; }
        }
        /// <summary>
        /// Showing or hiding the diagnosis panel starts or stops DiagnosisVM polling. Before a
        /// diagnosis is loaded, only the flag and the notification change.
        /// </summary>
        public bool IsDiagnosisVisible
        {
            get { return _isDiagnosisVisible; }
            set
            {
                _isDiagnosisVisible = value;
                RaisePropertyChanged("IsDiagnosisVisible");

                if (DiagnosisVM == null)
                    return;

                if (value)
                    DiagnosisVM.StartUpdating();
                else
                    DiagnosisVM.StopUpdating();
            }
        }
        /// <summary>
        /// The getter never creates the form. The setter works only on a form that already exists,
        /// which InitializeScope creates through the lazy ScopeForm. Before showing, it passes the
        /// emulator choice from the connection settings.
        /// </summary>
        public bool IsScopeVisible
        {
            get { return _scopeForm != null && _scopeForm.Visible; }
            set
            {
                if (_scopeForm == null)
                    return;

                if (value)
                {
                    _scopeForm.SetEmulatorMode(ConnectClassVM.IsDllChecked);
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
        /// <summary>
        /// Showing goes through the lazy _EmulatorForm, so the form is built on first use. Hiding
        /// uses the field and never creates it.
        /// </summary>
        public bool IsEmulatorVisible
        {
            get { return _emulatorForm != null && _emulatorForm.Visible; }
            set
            {
                if (value && _EmulatorForm != null)
                {
                    _EmulatorForm.Show();
                    _EmulatorForm.BringToFront();
                }
                else if (_emulatorForm != null )
                {
                    _emulatorForm.Hide();
                }

                RaisePropertyChanged("IsEmulatorVisible");
            }
        }
        public bool IsLORRITORFormVisible
        {
            // Reading this property creates the LORRITOR form as a side effect, because it uses the
            // lazy getter.
            get { return _LORRITORForm != null && _LORRITORForm.Visible; }
            set
            {

                if (value && _LORRITORForm != null)
                {
                    _LORRITORForm.Show();
                    _LORRITORForm.BringToFront();
                }
                else if (_LORRITORForm != null)
                {
                    _LORRITORForm.Hide();
                }

                RaisePropertyChanged("IsLORRITORFormVisible");
            }
        }

        private bool _isSafePMTVisible;

        /// <summary>
        /// Setting true reads _SafePMT, which asks for a file and rebuilds the form; the flag then
        /// records whether a form came back. Setting false only raises the notification; it neither
        /// changes the flag nor hides the form.
        /// </summary>
        public bool IsSafePMTVisible
        {
            get {
                    return _isSafePMTVisible;
                }
            set
            {
                if (value)
                {
                    var dlg = _SafePMT;
                    if (dlg != null)
                    {
                        dlg.Show();
                        dlg.BringToFront();
                        _isSafePMTVisible = true;
                    }
                    else
                        _isSafePMTVisible = false;
                }
                RaisePropertyChanged("IsSafePMTVisible");
            }
        }

        #endregion

        /// <summary>
        /// Set by LoadLibraryDiagnosis together with DiagnosisVM; DiagnosisControl exposes it as a
        /// WPF control.
        /// </summary>
        internal DiagnosisV DiagnosisV { get; set; }
        internal UserControl ScopeControl { get; set; }

        public System.Windows.Controls.UserControl DiagnosisControl
        {
            get { return DiagnosisV; }
        }
        public WindowsFormsHost DiagnosticsHost
        {
            get { return _diagnosticsHost; }
        }
        public WindowsFormsHost ScopeHost
        {
            get { return _scopeHost; }
        }

        // Value of progress bar [0-100]
        public double ProgressValue
        {
            get
            {
                return DialogFormInst != null ? DialogFormInst.ProgressValue : 0;
            }
        }

        #region Status Strings
        /// <summary>
        /// Each status string is read live from the dialog. Without a dialog, it is the localized
        /// unknown text.
        /// </summary>
        public string ConnectionStatus
        {
            get { return DialogFormInst != null ? DialogFormInst.ConnectionStatus : LocalizationMgr.GetString("IDS_Device_Interface_Unknown", true); }
        }
        public string TransmissionStatus
        {
            get { return DialogFormInst != null ? DialogFormInst.TransmissionStatus : LocalizationMgr.GetString("IDS_Device_Interface_Unknown", true); }
        }
        public string Status
        {
            get { return DialogFormInst != null ? DialogFormInst.Status : LocalizationMgr.GetString("IDS_Device_Interface_Unknown", true); }
        }
        public string DescStatus
        {
            get { return DialogFormInst != null ? DialogFormInst.DescStatus : LocalizationMgr.GetString("IDS_Device_Interface_Unknown", true); }
        }
        public string DuStatus
        {
            get
            {
                return DialogFormInst != null
                    ? DialogFormInst.DuStatus
                    : LocalizationMgr.GetString("IDS_Device_Interface_Unknown", true);
            }
        }
        public string MediaStatus
        {
            get
            {
                return DialogFormInst != null
                    ? DialogFormInst.MediaStatus
                    : LocalizationMgr.GetString("IDS_Device_Interface_Unknown", true);
            }
        }
        public string LockStatus
        {
            get
            {
                var val = DialogFormInst != null ? DialogFormInst.LockStatus : LocalizationMgr.GetString("IDS_Device_Interface_Unknown", true);
                return Utils.UpdateMoovingText("LockStatus", val);
            }
        }
        #endregion
        /// <summary>
        /// Assigned only in Initialize and _SafePMT, both of which keep an existing instance.
        /// Members that read it before either has run find null.
        /// </summary>
        public Device Device { get; private set; }
        
        /// <summary>
        /// Created on first read with the master library id. Assigning another instance first marks
        /// the old one Disconnected and disposes it, then builds ConnectClassVM for the new one, or
        /// clears it for null.
        /// </summary>
        public ConnectClass ConnectClassInstance
        {
            get { return _connectClassInstance ?? (_connectClassInstance = new ConnectClass(MasterLibraryId)); }
            set
            {
                if (_connectClassInstance != null)
                {
                    _connectClassInstance.Connection_State = DynEnums.ValueOf("Connect_State.Disconnected", MasterLibraryId);
                    _connectClassInstance.Dispose();
                }
                _connectClassInstance = value;
                RaisePropertyChanged("ConnectClassInstance");

                // Update also VM
                ConnectClassVM = _connectClassInstance != null ? new ConnectClassVM(_connectClassInstance) : null;
            }
        }
        /// <summary>
        /// Lazily wraps ConnectClassInstance, whose getter creates a ConnectClass when none exists,
        /// so reading this property can create both objects.
        /// </summary>
        public ConnectClassVM ConnectClassVM
        {
            get
            {
                return _connectClassVM ?? (ConnectClassInstance != null
                        ? _connectClassVM = new ConnectClassVM(ConnectClassInstance)
                        : null);
            }
            private set
            {
                _connectClassVM = value;
                RaisePropertyChanged("ConnectClassVM");
            }
        }
        public LogicalDeviceVM MasterVM { get; private set; }
        /// <summary>
        /// Returns the master's library id, else the default from the main settings, else null. The
        /// value is passed to DynEnums.ValueOf and to new ConnectClass and Device instances.
        /// </summary>
        private string MasterLibraryId
        {
            get
            {
                if (MasterVM != null)
                    return MasterVM.LibraryId;
                if (Settings.MainSettings.DefaultMasterLibID != null)
                    return Settings.MainSettings.DefaultMasterLibID;
                return null;
            }
        }
        /// <summary>
        /// Created on first access and never set back to null; ClearActiveSheetBlocks only empties
        /// it.
        /// </summary>
        public static Dictionary<string, List<VisualConnectorVM>> ActiveSheetConnectors
        {
            get { return _activeSheetBlocks ?? (_activeSheetBlocks = new Dictionary<string, List<VisualConnectorVM>>()); }
        }

        public bool IsDeveloperHardlock
        {
            get { return _isDeveloperHardlock; }
            set
            {
                _isDeveloperHardlock = value;
                RaisePropertyChanged("IsDeveloperHardlock");
            }
        }
        /// <summary>
        /// Only modular masters that are not Modular200 allow program download and upload; without
        /// a master the result is false.
        /// </summary>
        public bool IsProgramDownloadUploadAllowed
        {
            get
            {
                bool progDownloadUploadAllowed = false;
                if (MasterVM != null && MasterVM.IsModular && !MasterVM.IsModular200)
                {
                    progDownloadUploadAllowed = true;
                }
                return progDownloadUploadAllowed;
            }
        }
        /// <summary>
        /// Allowed by default, even without a master. Four library ids and the EtherCAT vendor
        /// switch it off.
        /// </summary>
        public bool IsNetworkConfigAllowed
        {
            get 
            {
                bool networkConfigAllowed = true;
				
                if(MasterVM != null)
                {
                    if (MasterVM.LibraryId == "ID_Dev_DSMD" ||
                        MasterVM.LibraryId == "ID_Dev_MDSMD" ||
                        MasterVM.LibraryId == "ID_Dev_MDSMD_1Axis" ||
                        MasterVM.LibraryId == "ID_Dev_SDUX")
                    {
                        networkConfigAllowed = false;
                    }
                }

                if (DialogForm.IsVendor(Config.VENDOR.EtherCAT))
                {
                    networkConfigAllowed = false;
                }
                return networkConfigAllowed;
			}
        }
        /// <summary>
        /// Needs a Modular200 or Compact master. The SCR_PAC or EtherNetIP vendor turns it off
        /// regardless of the master.
        /// </summary>
        public bool IsSafeModeAllowed
        {
            get
            {
                bool safeModeAllowed = false;
                if (MasterVM != null)
                {
                    if (MasterVM.IsModular200 || MasterVM.IsCompact)
                    {
                        safeModeAllowed = true;
                    }                
                }
                if (DialogForm.IsVendor(Config.VENDOR.SCR_PAC) || DialogForm.IsVendor(Config.VENDOR.EtherNetIP))
                {
                    safeModeAllowed = false;
                }
                return safeModeAllowed;
            }
        }
        /// <summary>
        /// Any master allows it unless the vendor is EtherNetIP.
        /// </summary>
        public bool IsSendProfileAllowed
        {
            get
            {
                bool sendProfileAllowed = false;
                if (MasterVM != null)
                {
                    sendProfileAllowed = true;
                }
                if (DialogForm.IsVendor(Config.VENDOR.EtherNetIP))
                {
                    sendProfileAllowed = false;
                }
                return sendProfileAllowed;
            }
        }

        public IEnumerable<SharedEnums.ReportFileType> ReportFileTypes  // For Combobox
        {
            get
            {
                return SafePLCBase.Core.Utilities.Utils.GetValuesOfEnum<SharedEnums.ReportFileType>();
            }
        }

        public SharedEnums.ReportFileType SelectedReportFileType  // For Combobox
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

        /// <summary>
        /// Compares the dialog's transmit state with this library's Idle enum value; false without
        /// a dialog.
        /// </summary>
        public bool IsIdle
        {
            get { return DialogFormInst != null && DialogFormInst.ConnectClass.Transmit_State == DynEnums.ValueOf("Transmit_State.Idle", MasterLibraryId); }
        }
        public bool IsDevice_DU_Locked
        {
            get { return DialogFormInst != null && DialogFormInst.Device_DU_Locked; }
        }
        public bool IsDevice_Locked
        {
            get { return IsConnected && DialogFormInst != null && DialogFormInst.DeviceLocked; }
        }
        public bool IsInDiag
        {
            get { return DialogFormInst != null && DialogFormInst.IsInDiag; }
        }
        /// <summary>
        /// Scope mode counts only while a dialog exists and the scope form is visible.
        /// IsScopeCapturing additionally requires the capture flag of the form's control.
        /// </summary>
        public bool IsInScope
        {
            get { return DialogFormInst != null && IsScopeVisible; }
        }
        public bool IsScopeCapturing
        {
            get
            {
                return DialogFormInst != null && IsInScope &&
                         ScopeForm.ScopeControl.IsCapturing; 
            }
        }
        public bool IsConfigVerified
        {
            get { return DialogFormInst != null && DialogFormInst.ConnectClass.Config_Verify; }
        }

        /// <summary>
        /// Collects, from every master or dummy device in the logical tree, the interface view
        /// models that are currently labelling connectors. A count of zero lets the shared
        /// connector map be cleared.
        /// </summary>
        public static List<DeviceInterfaceVM> LabelledInstances
        {
            get
            {
                return MainVM.Singleton.DocVM.LogicalTreeVM.DummyXorMasterDevicesVM
                    .Where(d => d.DeviceInterfaceVM != null && d.DeviceInterfaceVM._isConnectorLabelling)
                    .Select(d => d.DeviceInterfaceVM)
                    .ToList();
            }
        }

        #region Constructor

        /// <summary>
        /// Runs once per type, before first use. From then on, the device-layer message helper
        /// forwards its message-box and message-window requests to the application dialogs for
        /// every instance.
        /// </summary>
        static DeviceInterfaceVM()
        {
            DiMessageHelper.Initialize();
            DiMessageHelper.ShowMessageBoxRequest += SharedUtilsOnShowMessageBoxRequest;
            DiMessageHelper.ShowMessageRequest += SharedUtilsOnShowMessageRequest;
        }

        #endregion

        #region Commands Handling

        /// <summary>
        /// On each activation, the dispatch and report temp copies are deleted and regenerated for
        /// the document's device group. The device interface is then initialized if needed, the
        /// sheet connectors are indexed, and the status timer starts. Initialize must come before
        /// InitializeDiagnosis and InitializeScope, which capture DialogFormInst and
        /// ConnectClassInstance. Because OnDeactivated clears IsInitialized, a later activation
        /// initializes again.
        /// </summary>
        public void OnActivated()
        {
            var docVM = MainVM.Singleton.DocVM;
            if (docVM != null)
            {
                DeleteDispatchFile();
                DeleteReportFiles();

                GenerateDispatchFile(AppInfo.BrandingNameOrDefault, MainVM.Singleton.DocVM.DeviceGroupId);
                GenerateReportFiles(AppInfo.BrandingNameOrDefault, MainVM.Singleton.DocVM.DeviceGroupId);
            }

            // Initialize only once per application life cycle
            if (IsInitialized == false)
            {
                Initialize(Config.ShowingCase.Diag);
                InitializeDiagnosis();
                InitializeScope();
            }

            // Blocks must be filled even when not initializing the/a Device Interface
            if (docVM != null && docVM.ActiveSheetVM != null)
                FillActiveSheetBlocks(MainVM.Singleton.DocVM.ActiveSheetVM);

            IsDeveloperHardlock = SafePlcApi.Current.Hardlock.IsDeveloper();

            _statusTimer.Start();
        }

        /// <summary>
        /// Uses the master's IDP_Diagnosis_Id when present. Otherwise it loads the default
        /// diagnosis from settings if one is configured and logs a not-found warning, so the
        /// warning appears even when the default was loaded.
        /// </summary>
        private void InitializeDiagnosis( )
        {
            
            string diagnosisId;
            if (MasterVM == null || !MasterVM.HasDynamicProperty("IDP_Diagnosis_Id"))
            {
                if (Settings.MainSettings.DefaultDiagnosis != null)
                {
                    diagnosisId = Settings.MainSettings.DefaultDiagnosis;

                    LoadLibraryDiagnosis(diagnosisId);
                }
                MainVM.Singleton.MessageWindowVM.AddDiLine(LocalizationMgr.GetStringFormat("IDS_Warning_Diagnosis_Not_Found", "IDP_Diagnosis_Id"), SharedEnums.MessageKind.Warning);
                
                return;
            }

            diagnosisId = MasterVM["IDP_Diagnosis_Id"].ToString();

            LoadLibraryDiagnosis(diagnosisId);


        }

        /// <summary>
        /// Parses the library diagnosis window, creates its model, and builds DiagnosisVM and its
        /// view bound to the current dialog and connection. A null result from the library lookup
        /// throws NullReferenceException.
        /// </summary>
        void LoadLibraryDiagnosis(string diagnosisId)
        {
            string parsingError = null;
            var diagnosisM =
                (SafePlcApi.Current.LibraryProvider.GetParsedLibraryObject(diagnosisId,
                    ref parsingError) as MVVM.Model.Library.LibraryObjects.LibraryDiagnosisWindow).CreateInstance() as
                    MVVM.Model.DeviceInterface.Diagnosis.DiagnosisM;

            DiagnosisVM = new DiagnosisVM(diagnosisM, null, false, this, DialogFormInst, ConnectClassInstance);
            DiagnosisV = new DiagnosisV { DataContext = DiagnosisVM };

        }

        /// <summary>
        /// Binds the lazily created scope form to the current connection and dialog, and titles it
        /// with the master name when there is a master.
        /// </summary>
        private void InitializeScope()
        {
            ScopeForm.Initialize(ConnectClassInstance, DialogFormInst);
            if (MasterVM != null)
            {
                ScopeForm.Text = "Scope - " + MasterVM.Name;
            }

            MainVM.Singleton.MessageWindowVM.AddDiLine(LocalizationMgr.GetStringFormat("IDS_InitializeScope"), SharedEnums.MessageKind.Information);
        }

        /// <summary>
        /// Busy wait of at least milisec milliseconds that keeps the WinForms message loop running.
        /// Each round pumps pending messages, ignoring any exception they raise, then sleeps 1 ms.
        /// The Wait(200) calls between initialization steps therefore let the device-layer forms
        /// process their messages while the UI stays responsive. Other event handlers can run
        /// during a wait.
        /// </summary>
        public static void Wait(int milisec)
        {
            var initTime = DateTime.Now;
            while (DateTime.Now.Subtract(initTime).TotalMilliseconds < milisec)
            {
                try
                {
                    System.Windows.Forms.Application.DoEvents();
                }
                catch (Exception)
                {
                }

                Thread.Sleep(1);
            }
        }
        /// <summary>
        /// Builds the device-layer objects in a fixed order: an optional compile for export,
        /// dynamic enums and dicts, a new ConnectClass with copied settings, the Device and its
        /// DeviceEvent, the startup parameters, and finally the dialog through LoadPMExport.
        /// Returns at once if already initialized; IsInitialized becomes true only when a dialog
        /// was created. Dynamic enums must be parsed before the DynEnums.ValueOf lookups below can
        /// find this library's values.
        /// </summary>
        private void Initialize(Config.ShowingCase showingCase = Config.ShowingCase.Diag)
        {
            if (IsInitialized)
                return;

            var currDoc = MainVM.Singleton.DocVM;

            // Prebuilding - only for Export
            if (showingCase == Config.ShowingCase.Export && currDoc.IsCompilationDirty)
                TryCompile();

            // Setup dynamic enums
            if (MasterVM != null)
                InitializeDynEnums();

            // Setup dynamic dicts
            if (MasterVM != null)
                InitializeDynDicts();

            Wait(200);

            // Setting ConnectClass
            var newConnectClass = CopyConnectSettings(ConnectClassInstance);
            // The copy just made starts from the current ConnectClassInstance, whose getter
            // creates one on first use. Cached ports, timeout, media and addresses therefore carry
            // over between initializations.
            if (MasterVM != null)
                newConnectClass.IsFCEnabled = MasterVM.IsFastChannelEnabled();
            else
                newConnectClass.IsFCEnabled = false;

            newConnectClass.Recording = SafePlcApi.Recording;

            // The RPC port and address come from application-level strings. A value that does not
            // parse as an integer leaves the new connection's default unchanged.
            Int32 removeComma;
            if (Int32.TryParse(SafePlcApi.RPCcom, out removeComma))
                newConnectClass.RPCcom = removeComma;
            if (Int32.TryParse(SafePlcApi.RPCaddr, out removeComma))
                newConnectClass.RPCaddr = removeComma;
            Wait(200);

            // Replacing the instance marks the previous connection Disconnected, disposes it, and
            // builds a new ConnectClassVM.
            ConnectClassInstance = newConnectClass;

            // Instantiate Device
            Device = Device ?? new Device(MasterLibraryId);

            Wait(200);

            // Setting device description
            var logDev = MasterVM ?? MainVM.Singleton.DocVM.LogicalTreeVM.GetDummyDevice();
            Device.Description.DynamicDescriptions = logDev?.DescriptionVM?.GetDynamicDescriptions() ?? Enumerable.Empty<DynamicDescription>();
            Device.SetDeviceEvent(new DeviceEvent
            {
                Device = Device,
                OnDialogClosingCommand = new RelayCommand<Device>(OnDialogClosing),
                RealMasterVM = MasterVM,
            });

            Wait(200);

            // Setting Device_Startup_Parameters_Ex
            var startupPars = Device.StartupParameter_Ex ?? new StartupParameters_Ex();

            // Extended Process Image
            startupPars.ExtendedPI = (MasterVM != null && MasterVM.SupportsExProcessImage);

            if(MasterVM != null && MasterVM.DeviceAddress != null)
                startupPars.DeviceAddress = MasterVM.DeviceAddress;
            
            startupPars.DeviceSerial = Device.DeviceSerialNumber;

            // For agregated project multiple real masters
            if (MainVM.Singleton.DocVM.LogicalTreeVM.RealMasterDevicesVM.Count() > 1)
                startupPars.DeviceTitle = MasterVM != null
                    ? MasterVM.Name
                    : LocalizationMgr.GetString("IDS_Master", true);

            Wait(200);

            // Same language mapping as in _SafePMT: the two-letter code of the localization
            // culture picks the number, with 2 for anything not listed. SwitchLanguageId later
            // sets the dialog's language separately, from the thread culture.
            switch (System.Globalization.CultureInfo.GetCultureInfo(SafePlcApi.Current.LocalizationMgr.CurrentCultureName).TwoLetterISOLanguageName)
            {
                case "de":
                    startupPars.languageID = 1;    // German;
                    break;
                case "en":
                    startupPars.languageID = 2;    // English;
                    break;
                case "es":
                    startupPars.languageID = 3;    // Spanish;
                    break;
                case "fr":
                    startupPars.languageID = 4;    // French;
                    break;
                case "it":
                    startupPars.languageID = 5;    // Italian;
                    break;
                case "nl":
                    startupPars.languageID = 6;    // Dutch;
                    break;
                default:
                    startupPars.languageID = 2;    // English;
                    break;
            }

            startupPars.IsLocked = false;

            startupPars.Device_Type = DynEnums.ValueOf(
                "Connected_Device_Type.Unknown",
                MasterLibraryId);

            if (MasterVM != null)
            {
                if(MasterVM.IsModular200)
                {
                    startupPars.Device_Type = DynEnums.ValueOf(
                                        "Connected_Device_Type.Modular200",
                                    MasterLibraryId);                
                }
                else if (MasterVM.IsDCS)
                {
                    startupPars.Device_Type = DynEnums.ValueOf(
                                        "Connected_Device_Type.DCS",
                                    MasterLibraryId);
                    // DCS is checked before plain modular, and only this branch sets dcs_Check on
                    // the new connection.
                    newConnectClass.dcs_Check = true;
                }
                else if (MasterVM.IsModular)
                {
                    startupPars.Device_Type = DynEnums.ValueOf(
                        "Connected_Device_Type.Modular",
                        MasterLibraryId);
                    
                }
                else
                {
                    startupPars.Device_Type = DynEnums.ValueOf(
                        "Connected_Device_Type.Compact",
                        MasterLibraryId);

                }
            }

            // An unsaved document has no file path, so its name is passed instead.
            startupPars.DocName = string.IsNullOrEmpty(currDoc.SavedToFileFullPath) ? currDoc.Name : currDoc.SavedToFileFullPath;

            startupPars.ShowCase = showingCase;

            // Diagnosis mode gets a function-block event handler. Export mode instead pushes the
            // configuration blobs into Device before the dialog starts. Other show cases do
            // neither.
            if (showingCase == Config.ShowingCase.Diag)
            {
                startupPars.BlockEventHandler = new FunctionBlockEvent();
                startupPars.ActFunctionBlock = true;
            }
            else if (showingCase == Config.ShowingCase.Export)
            {
                startupPars.BlockEventHandler = null;
                startupPars.ActFunctionBlock = false;
                SendData(Device);
            }
            Wait(200);

            // The new ConnectClass is passed directly; it is the same object that
            // ConnectClassInstance now holds.
            LoadPMExport(showingCase, startupPars, newConnectClass);

            SwitchLanguageId();

            Wait(200);

            if (_dialogFormInst != null)
            {
                OnInitialized();
            }
        }

        /// <summary>
        /// Starts either the PMT export form or the device dialog. The export form path is taken
        /// for ShowCase SafePMT and for Export on a Modular200 master; every other case creates a
        /// DialogForm, which the DialogFormInst setter wires to the status handlers. Any exception
        /// is shown as an error and the method continues, so IsInitialized is set only if a dialog
        /// exists afterwards.
        /// </summary>
        public void LoadPMExport(Config.ShowingCase showingCase, StartupParameters_Ex par, ConnectClass connectClass)
        {
            try
            {
                if (showingCase == Config.ShowingCase.SafePMT || (showingCase == Config.ShowingCase.Export && MasterVM.IsModular200))
                {

                    if (Device.CompilationHelper == null)
                    {
                        Device.CompilationHelper = SafePLC.Core.Compiler.CompilationHelper.Instance();
                    }
                    // The export descriptions are built with whatever CompilationHelper the Device
                    // holds, or the one from CompilationHelper.Instance() if it has none. A fresh
                    // helper from NewInstance then replaces it before the layout is attached.
                    var metaInformation = Device.InitializeExportXmlDescriptions();

                    XmlDocument safePmtExportLayout = new XmlDocument();
                    Stream stream = null;
                    if (SafePlcApi.Current.MainVM.DocVM.ModelAsDocumentM.ContainsFile("_exp.pmtexp"))
                    {
                        stream = SafePlcApi.Current.MainVM.DocVM.ModelAsDocumentM.GetDocumentContentStream("_exp.pmtexp");

                    }

                    // The layout comes from the document part _exp.pmtexp when present, else from
                    // .pmtexp. If neither exists, the method returns from inside the try block,
                    // skipping the language switch and OnInitialized at its end.
                    if (stream == null)
                        stream = SafePlcApi.Current.MainVM.DocVM.ModelAsDocumentM.GetDocumentContentStream(".pmtexp");

                    if (stream == null)
                        return;

                    safePmtExportLayout.Load(stream);

                    Device.CompilationHelper = SafePLC.Core.Compiler.CompilationHelper.NewInstance();
                    Device.PMTExportTemplate = metaInformation;
                    Device.PMTExportLayout = safePmtExportLayout;

                    // ConfigBuffer and Cfg are synchronized with the document in both directions.
                    // If the Device lacks them, they are loaded from the document; if the Device
                    // has them but the document does not, they are added to the document.
                    if (Device.ConfigBuffer == null)
                        Device.ConfigBuffer = SafePlcApi.Current.MainVM.DocVM.ModelAsDocumentM.GetDocumentContent("ConfigBuffer");
                    else
                    {
                        if (!SafePlcApi.Current.MainVM.DocVM.ModelAsDocumentM.ContainsFile("ConfigBuffer"))
                            SafePlcApi.Current.MainVM.DocVM.ModelAsDocumentM.AddDocument("ConfigBuffer", Device.ConfigBuffer);
                    }

                    if (Device.Cfg == null)
                        Device.Cfg = SafePlcApi.Current.MainVM.DocVM.ModelAsDocumentM.GetDocumentContent("Cfg");
                    else
                    {
                        if (!SafePlcApi.Current.MainVM.DocVM.ModelAsDocumentM.ContainsFile("Cfg"))
                            SafePlcApi.Current.MainVM.DocVM.ModelAsDocumentM.AddDocument("Cfg", Device.Cfg);
                    }

                    byte[] tocBuffer = null;
                    if(SafePlcApi.Current.MainVM.DocVM.ModelAsDocumentM.ContainsFile("_export.toc"))
                    {
                        tocBuffer = SafePlcApi.Current.MainVM.DocVM.ModelAsDocumentM.GetDocumentContent("_export.toc");                  
                    }


                    // A stored _export.toc buffer takes precedence over ConfigBuffer, even though
                    // ConfigBuffer may already have been written to the document above. The report
                    // generator is loaded only for a non-empty buffer.
                    if (tocBuffer != null)
                    {
                        Device.ConfigBuffer = tocBuffer;
                    }


                    if (Device.ConfigBuffer != null && Device.ConfigBuffer.Length > 0)
                        Device.loadTOCReportGenerator();

                    _safePMTForm = Device.StartExportFromSafePlc2(par, connectClass);
                }
                else
                {
                    // The last argument is true only in diagnosis mode.
                    DialogFormInst = Device.StartDeviceInterfaceExFromSafePlc2(par, connectClass, showingCase == Config.ShowingCase.Diag);
                }
            }
            catch (Exception e)
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowError("Cannot start device interface." + Environment.NewLine + Environment.NewLine + "Message:" + Environment.NewLine + e.Message, true);
            }

            SwitchLanguageId();
            Wait(200);

            // On the export-form path DialogFormInst may still be null here, so IsInitialized then
            // depends on whether an earlier dialog exists.
            if (DialogFormInst != null)
            {
                OnInitialized();
            }
        }


        /// <summary>
        /// Parse device specific dynamic enums, if neccessary.
        /// </summary> 
        private void InitializeDynEnums()
        {
            // Parses the dynamic enum file of the master's library definition once per library id;
            // later calls find the set and skip parsing. A parse error is shown in a dialog, and
            // initialization continues.
            if (MasterVM != null)
            {
                MVVM.Model.LibraryLogicalDevice ld =
                    (MasterVM.ModelAsElementObjectM.GetDefinition() as MVVM.Model.LibraryLogicalDevice);
                if (ld != null)
                {
                    if (ld.DynEnumsFilePath != null)
                    {
                        if (!DynEnums.ContainsSet(MasterVM.LibraryId))
                        {
                            string parseError = "";
                            string filePath = ld.GetDynEnumsFullFilePath();
                            DynEnums.Parse(
                                XmlExtension.LoadXmlWithVersionCheck(
                                    null,
                                    filePath,
                                    ref parseError,
                                    "Root"), ld.Id, ref parseError);

                            if (!string.IsNullOrEmpty(parseError))
                            {
                                SafePlcApi.Current.SimpleDialogProvider.ShowError(
                                    "Could not parse dynamic enums for device with Id " +
                                    MasterVM.LibraryId + ", from library path: " + filePath, true);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same one-time parsing as InitializeDynEnums, applied to the dynamic dictionary file of
        /// the master's library definition.
        /// </summary>
        private void InitializeDynDicts()
        {
            if (MasterVM != null)
            {
                MVVM.Model.LibraryLogicalDevice ld =
                    (MasterVM.ModelAsElementObjectM.GetDefinition() as MVVM.Model.LibraryLogicalDevice);
                if (ld != null)
                {
                    if (ld.DynDictsFilePath != null)
                    {
                        if (!DynDicts.ContainsSet(MasterVM.LibraryId))
                        {
                            string parseError = "";
                            string filePath = ld.GetDynDictsFullFilePath();
                            DynDicts.Parse(
                                XmlExtension.LoadXmlWithVersionCheck(
                                    null,
                                    filePath,
                                    ref parseError,
                                    "Root"), ld.Id, ref parseError);

                            if (!string.IsNullOrEmpty(parseError))
                            {
                                SafePlcApi.Current.SimpleDialogProvider.ShowError(
                                    "Could not parse dynamic dicts for device with Id " +
                                    MasterVM.LibraryId + ", from library path: " + filePath, true);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tears down in this order: disconnect if the dialog allows it, clear IsInitialized and
        /// stop the timer, clean up diagnosis, flush the connection settings, close the device
        /// dialog, delete the temp copies, and shut down the emulator. The ConnectClass is flushed
        /// but kept, so the next Initialize can copy its cached settings.
        /// </summary>
        public void OnDeactivated()
        {
            // Disconnect device
            if (CanDisconnect())
                Disconnect();

            IsInitialized = false;
            _statusTimer.Stop();

            // Cleanup DiagnosisVM
            if (DiagnosisVM != null)
                DiagnosisVM.Cleanup();

            // Flush connection settings to disk
            if (_connectClassInstance != null)
                _connectClassInstance.Flush();

            // Close Device Interface
            if (_dialogFormInst != null)
                _dialogFormInst.MainForm_FormClosing(null,null);
            if (MainVM.Singleton.DocVM != null)
                DeleteDispatchFile();
            if (MainVM.Singleton.DocVM != null)
                DeleteReportFiles();

            // The emulator form is closed, stopped and dropped, so the next access to
            // _EmulatorForm rebuilds it with the current devices and configuration.
            if (_emulatorForm != null)
            {
                _emulatorForm.Form_Closing(null,null);
                _emulatorForm.StopEmulator();
                _emulatorForm = null;
            }

            // Pumps pending WinForms messages once so the closing forms can finish; exceptions
            // raised there are ignored.
            try
            {
                System.Windows.Forms.Application.DoEvents();
            }
            catch (Exception)
            {
                //Do Nothing
            }
        }
        /// <summary>
        /// Final shutdown that exits the dialog and disposes the connection, without the other
        /// steps of OnDeactivated.
        /// </summary>
        public void Destroy()
        {
            if (DialogFormInst != null)
                DialogFormInst.Exit(true);

            if (_connectClassInstance != null)
                _connectClassInstance.Dispose();
        }

        /// <summary>
        /// Scope takes precedence over diagnosis: only one of them is started or stopped, and
        /// nothing happens when neither is visible.
        /// </summary>
        private void StartDiagnosisScopeUpdating()
        {
            if (IsScopeVisible)
                ScopeForm.StartUpdating();
            else if (IsDiagnosisVisible && DiagnosisVM != null)
                DiagnosisVM.StartUpdating();
        }
        private void StopDiagnosisScopeUpdating()
        {
            if (IsScopeVisible)
                ScopeForm.StopUpdating();
            else if (IsDiagnosisVisible && DiagnosisVM != null)
                DiagnosisVM.StopUpdating();
        }

        #endregion

        #region DialogFormInst event handlers
        private void ProgressValueChanged(object sender, EventArgs eventArgs)
        {
            RaisePropertyChanged("ProgressValue");
        }
        /// <summary>
        /// The first event only caches the value and writes no message. After that, a value that
        /// contains the cached one, or is contained in it, counts as unchanged and produces neither
        /// a message nor a notification. For example, cached Connected and new Connected (USB)
        /// count as the same status. The transmission and general status handlers compare for exact
        /// equality instead.
        /// </summary>
        private void OnConnectionStatusChanged(object sender, EventArgs eventArgs)
        {
            // If value changed add information to messagewindow
            if (_cachedConnectionStatus != null &&
                (ConnectionStatus.Contains(_cachedConnectionStatus) ||
                 _cachedConnectionStatus.Contains(ConnectionStatus)))
                return;

            if (_cachedConnectionStatus != null)
                SafePlcApi.Current.Main.MessageWindow.AddDiLine(LocalizationMgr.GetStringFormat("IDS_Connection_Status_Changed_To", ConnectionStatus));
            _cachedConnectionStatus = ConnectionStatus;

            RaisePropertyChanged("ConnectionStatus");
        }
        private void OnTransmissionStatusChanged(object sender, EventArgs eventArgs)
        {
            if (TransmissionStatus == _cachedTransmissionStatus)
                return;

            if (_cachedTransmissionStatus != null)
                SafePlcApi.Current.Main.MessageWindow.AddDiLine(LocalizationMgr.GetStringFormat("IDS_Transmission_Status_Changed_To", TransmissionStatus));
            _cachedTransmissionStatus = TransmissionStatus;

            RaisePropertyChanged("TransmissionStatus");
        }
        private void OnStatusChanged(object sender, EventArgs eventArgs)
        {
            if (Status == _cachedStatus)
                return;

            if (_cachedStatus != null)
                SafePlcApi.Current.Main.MessageWindow.AddDiLine(LocalizationMgr.GetStringFormat("IDS_Status_Changed_To", Status));
            _cachedStatus = Status;

            RaisePropertyChanged("Status");
        }
        /// <summary>
        /// The description, DU, media and lock statuses are cached and always notified, and they
        /// never write to the message window.
        /// </summary>
        private void OnDescStatusChanged(object sender, EventArgs eventArgs)
        {
            _cachedDescStatus = DescStatus;
            RaisePropertyChanged("DescStatus");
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

        #region IDeviceInterface Commands

        public void OpenFile()
        {
            // Currently done in DI dll
        }
        public void SaveFile()
        {
            // Currently done in DI dll
        }
        public void SaveAsFile()
        {
            // Currently done in DI dll
        }

        /// <summary>
        /// True when no dialog exists yet, since Connect then runs Initialize to create one.
        /// </summary>
        public bool CanConnect()
        {
            return DialogFormInst == null || DialogFormInst.CanExe_Connect;
        }
        /// <summary>
        /// Initializes if needed, takes the password from the command line and the serial-dialog
        /// setting from the library system, and connects. Outside recording, project data is pushed
        /// and the sync state is checked. The device identity is then compared with the master,
        /// except with the serial dialog, with no master, or with a DCS master. While recording,
        /// the connection is simply marked synchronized. Polling of the visible scope or diagnosis
        /// starts in every case, even without a dialog.
        /// </summary>
        public void Connect()
        {
            SafePlcApi.Current.Main.MessageWindow.AddDiLine(LocalizationMgr.GetString("IDS_Connecting", true));
            Initialize();

            if (DialogFormInst != null)
            {
                DialogFormInst.Password = SafePlcApi.Current.getCommandLineArg(Constants.CommandLineArgPassword);
                DialogFormInst.SCXSerialDialog = ((LibraryBaseSystem)SafePlcApi.Current.LibraryProvider.LibrarySystem).SCXSerialDialog;
                DialogFormInst.Exe_Connect();

                if (!SafePlcApi.Recording)
                {
                    CheckSyncState();
                    if (!DialogFormInst.SCXSerialDialog && MasterVM != null && !MasterVM.IsDCS)
                    {
                        CheckDeviceID();
                    }
                }
                else
                {
                    DialogFormInst.ConnectClass.IsSync = true;
                }
                               
            }

            StartDiagnosisScopeUpdating();
        }
        public bool CanDisconnect()
        {
            return DialogFormInst != null && DialogFormInst.CanExe_Disconnect;
        }
        /// <summary>
        /// Updating is stopped before the guard, so it stays stopped even when disconnecting is not
        /// possible. Labels are removed only if the dialog actually reports disconnected
        /// afterwards.
        /// </summary>
        public void Disconnect()
        {
            SafePlcApi.Current.Main.MessageWindow.AddDiLine(LocalizationMgr.GetString("IDS_Disconnecting", true));
            StopDiagnosisScopeUpdating();

            if (DialogFormInst == null || !DialogFormInst.CanExe_Disconnect)
                return;

            DialogFormInst.Exe_Disconnect();
            if (!IsConnected)
                StopConnectorLabels(this);
        }

        public bool CanRunDevice()
        {
            return DialogFormInst != null
                && DialogFormInst.CanExe_Run
                && DialogFormInst.Authenticate_state != DialogForm.Authenticate_States.NotLogged;
        }
        /// <summary>
        /// Outside recording, the UI keeps pumping messages for about five seconds after Exe_Run
        /// before the sync state is read. The early returns leave scope and diagnosis updating
        /// stopped.
        /// </summary>
        public void RunDevice(MVVM.ViewModel.Document.DocumentVM docVM)
        {
            SafePlcApi.Current.Main.MessageWindow.AddDiLine(LocalizationMgr.GetString("IDS_Running", true));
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
            if (!SafePlcApi.Recording)
            {
                Wait(5000);
                CheckSyncState();
            }
            else
            {
                DialogFormInst.ConnectClass.IsSync = true;
            }
            StartDiagnosisScopeUpdating();
        }

        public bool CanStopDevice()
        {
            return DialogFormInst != null
                && DialogFormInst.CanExe_Stop
                && DialogFormInst.Authenticate_state != DialogForm.Authenticate_States.NotLogged;
        }
        /// <summary>
        /// If the dialog is already stopped, the method returns after the message, so the updating
        /// stopped above is not restarted. With no dialog, it only restarts updating.
        /// </summary>
        public void StopDevice()
        {
            SafePlcApi.Current.Main.MessageWindow.AddDiLine(LocalizationMgr.GetString("IDS_Stopping", true));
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

        /// <summary>
        /// Without a master, the properties of the logical tree's dummy device are shown, if the
        /// command allows it.
        /// </summary>
        public void ShowSettings()
        {
            if (MasterVM == null)
            {
                LogicalDeviceVM dummyDeviceVM = MainVM.Singleton.DocVM.LogicalTreeVM.GetDummyDevice();
                if (dummyDeviceVM != null && SafePLC.Core.Commands.Commands.ShowDevicePropertiesCommand.CanExecute(dummyDeviceVM))
                    SafePLC.Core.Commands.Commands.ShowDevicePropertiesCommand.Execute(dummyDeviceVM);
                return;
            }
            if (SafePLC.Core.Commands.Commands.ShowDevicePropertiesCommand.CanExecute(MasterVM))
                SafePLC.Core.Commands.Commands.ShowDevicePropertiesCommand.Execute(MasterVM);
        }

        /// <summary>
        /// CanDisconnect guarantees a dialog exists before Authenticate_state is read. Sending is
        /// allowed when logged in and either idle or in diagnosis or scope. In those last two cases
        /// the command stays enabled, but the send methods then show a message asking to close
        /// diagnosis or scope and send nothing.
        /// </summary>
        public bool CanSendConfig()
        {
            if (!CanDisconnect() || DialogFormInst.Authenticate_state == DialogForm.Authenticate_States.NotLogged)
                return false;
            if (IsIdle)
                return true;
            if (IsInDiag || IsInScope)
                return true;
            return false;
        }
        /// <summary>
        /// Like the other send and lock commands, this refuses while diagnosis or scope is active,
        /// then logs the action and delegates to the dialog.
        /// </summary>
        public void SendConfig(bool isExport)
        {
            if (!AskToCloseDiagnosis() || !AskToCloseScope())
                return;
            SafePlcApi.Current.Main.MessageWindow.AddDiLine(LocalizationMgr.GetString("IDS_Sending_Config", true));
            if (DialogFormInst != null)
                DialogFormInst.Exe_SendConfig(false, null, isExport);
        }
        /// <summary>
        /// Sends the export configuration; for an export, it then offers to save the PMT CRC data
        /// from the compilation layout. The save dialog opens in the default document folder when
        /// that folder exists. Cancelling skips writing, and any failure, including a missing
        /// CompilationHelper, ends in the Cannot export File message.
        /// </summary>
        public void SendExportConfig(bool isExport)
        {
            if (!AskToCloseDiagnosis() || !AskToCloseScope())
                return;
            SafePlcApi.Current.Main.MessageWindow.AddDiLine(LocalizationMgr.GetString("IDS_Sending_Config", true));
            if (DialogFormInst != null)
                DialogFormInst.Exe_SendExportConfig(false, null, isExport);

            if (isExport)
            {
                try
                {
                    string fileName = string.Format("{0}.{1}", Constants.DocumentDefaultFileName, "pmtcrc");
                    
                    var defDiFilePath = AppInfo.SettingFile.RecentFilesSettings.DefaultDocumentPath;
                    if (!Directory.Exists(defDiFilePath))
                        defDiFilePath = "";

                    // Configure save file dialog box
                    var dlg = new Microsoft.Win32.SaveFileDialog
                    {
                        Title = LocalizationMgr.GetString("IDS_Save_SafePMT", true),
                        Filter = string.Format("{0}|*.{1}","CRC file" , "pmtcrc"),
                        FilterIndex = 1,
                        InitialDirectory = defDiFilePath,
                        FileName = fileName
                    };

                    // Show save file dialog box
                    if (dlg.ShowDialog() != true)
                        return;

                    var dataFile = Device.CompilationHelper.GetFileFromLayout("PMT CRCs");
                    if (dlg.FileName != "") // Yes, save
                    {
                        File.WriteAllBytes(dlg.FileName, dataFile);
                    }
                }
                catch (Exception)
                {
                    AlneZo.DiMessageHelper.ShowMessage("Cannot export File!", "",
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Exclamation);
                }
            }
        }

        public void SendPMTConfig(byte[] buffer)
        {
            if (!AskToCloseDiagnosis() || !AskToCloseScope())
                return;
            SafePlcApi.Current.Main.MessageWindow.AddDiLine(LocalizationMgr.GetString("IDS_Sending_Config", true));
            if (DialogFormInst != null)
                DialogFormInst.Exe_SendPMTConfig(buffer);
        }

        public void SendPMTConfigComplete(byte[] buffer)
        {
            if (!AskToCloseDiagnosis() || !AskToCloseScope())
                return;
            SafePlcApi.Current.Main.MessageWindow.AddDiLine(LocalizationMgr.GetString("IDS_Sending_Config", true));
            if (DialogFormInst != null)
                DialogFormInst.Exe_SendPMTConfigComplete(buffer);
        }

        /// <summary>
        /// Offered when the master uses a PRF or an SPM and sending is currently allowed.
        /// </summary>
        public bool CanSendPRFTable => MasterVM != null &&
                                       (MasterVM.IsPRFUsed() || MasterVM.IsSPMUsed())
                                       && CanSendConfig();

        public void SendPRFTable()
        {
            if (!AskToCloseDiagnosis() || !AskToCloseScope())
                return;

            SafePlcApi.Current.Main.MessageWindow.AddDiLine(LocalizationMgr.GetString("IDS_Sending_PRF_Table", true));
            if (DialogFormInst != null)
                DialogFormInst.Exe_SendPRFTable();
        }

        public bool CanSendPDF()
        {
            return CanSendConfig();
        }
        public void SendPDF()
        {
        }

        public bool CanSendSMF => MasterVM != null
                                  && MasterVM.IsSMFUsed() && CanSendConfig();

        public void SendSMF()
        {
            if (!AskToCloseDiagnosis() || !AskToCloseScope())
                return;
            SafePlcApi.Current.Main.MessageWindow.AddDiLine(LocalizationMgr.GetString("IDS_Sending_SMF_Matrix", true));
            if (DialogFormInst != null)
                DialogFormInst.Exe_SendSMFMartix();
        }

        public void ValidateAndSave()
        {
        }
        public void GeneratePMTReport()
        {
        }

        /// <summary>
        /// Same rule as CanSendConfig; CanGenerateReport uses it as well.
        /// </summary>
        public bool CanLockConfig()
        {
            if (!CanDisconnect() || DialogFormInst.Authenticate_state == DialogForm.Authenticate_States.NotLogged)
                return false;
            if (IsIdle)
                return true;
            if (IsInDiag || IsInScope)
                return true;
            return false;
        }
        public void LockConfig()
        {
            if (!AskToCloseDiagnosis() || !AskToCloseScope())
                return;
            SafePlcApi.Current.Main.MessageWindow.AddDiLine(LocalizationMgr.GetString("IDS_Locking_Config", true));
            if (DialogFormInst != null)
                DialogFormInst.Exe_LockConfig();
        }

        public bool CanGenerateReport()
        {
            if (!CanDisconnect() || DialogFormInst.Authenticate_state == DialogForm.Authenticate_States.NotLogged)
                return false;
            if (IsIdle)
                return true;
            if (IsInDiag || IsInScope)
                return true;
            return false;
        }
        /// <summary>
        /// Stops without a report when the connected device type is still Unknown for the
        /// connection's device id. Otherwise it loads that type's XML descriptions into Device
        /// before generating the report in the selected file type.
        /// </summary>
        public void GenerateReport()
        {
            if (!AskToCloseDiagnosis() || !AskToCloseScope())
                return;
            SafePlcApi.Current.Main.MessageWindow.AddDiLine(LocalizationMgr.GetString("IDS_Generating_Report", true));
            if (DialogFormInst != null)
            {
                if (ConnectClassInstance.ConnectedDeviceType ==
                    DynEnums.ValueOf("Connected_Device_Type.Unknown", ConnectClassInstance.DeviceId))
                    return;
                Device.InitializeDeviceTypeXmlDescriptions(ConnectClassInstance.ConnectedDeviceType);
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

        /// <summary>
        /// Triggers the safe mode of the device; the patch it produces is imported, except for the
        /// PMT export, which only needs the checksum data the device delivers.
        /// </summary>
        public void TriggerSafeMode(bool forPmtExport = false)
        {
            var patchFile = "";
            if (DialogFormInst != null)
                patchFile = DialogFormInst.Exe_TriggerSafeMode();
            // An empty patch path means there is nothing to import, and for the PMT export the
            // patch is never imported.
            if (patchFile != "" && !forPmtExport)
                Commands.Commands.ImportPatchCommand.Execute(patchFile);
        }

        public void SendProfileConfig()
        {
            if (DialogFormInst != null)
                DialogFormInst.Exe_SendProfileConfig();
        }

        /// <summary>
        /// Requires a master whose device configuration holds a Network blob.
        /// </summary>
        public bool CanSendNetworkConfig()
        {
            return MasterVM != null && MasterVM.ModelAsLogicalDeviceM.DeviceConfiguration != null && MasterVM.ModelAsLogicalDeviceM.DeviceConfiguration["Network"] != null;
        }

        public void SendNetworkConfig(bool SCI = false)
        {
            if (DialogFormInst != null)
                DialogFormInst.Exe_SendNetworkConfig(SCI);
        }

        public void DeviceMonitor()
        {
            if (DialogFormInst != null)
                DialogFormInst.Exe_DeviceMonitor();
        }

        public void FirmwareEditor()
        {
            if (DialogFormInst != null)
                DialogFormInst.Exe_FirmwareEditor();
        }

        public void CIPSafetyEditor()
        {
            if (DialogFormInst != null)
                DialogFormInst.Exe_CIPSafetyEditor();
        }

        public void FirmwareUpdate()
        {
            if (DialogFormInst != null)
                DialogFormInst.Exe_FirmwareUpdate();
        }


        public void FirmwareMerge()
        {
            if (DialogFormInst != null)
                DialogFormInst.Exe_FirmwareMerge();
        }

        public void DirectReportDevice()
        {
            if (DialogFormInst != null)
                DialogFormInst.Exe_DirectReportDevice(true, SelectedReportFileType);
        }

        public void SaveCachedConfiguration()
        {
            if (DialogFormInst != null)
                DialogFormInst.Exe_SaveCachedConfiguration();
        }


        public bool CanSendConfigSubmenu()
        {
            return (DialogFormInst != null && DialogFormInst.CanExe_SendConfigSubmenu);
        }

        public void SendConfigSubmenu()
        {
            if (DialogFormInst != null)
                DialogFormInst.Exe_SendConfigSubmenu();
        }

        public void SendProject()
        {
            if (DialogFormInst != null)
                DialogFormInst.Exe_SendProject();
        }

        public bool CanSendProgramSubmenu()
        {
            return (DialogFormInst != null && DialogFormInst.CanExe_SendProgramSubmenu);
        }

        public void SendProgramSubmenu()
        {
            if (DialogFormInst != null)
                DialogFormInst.Exe_SendProgramSubmenu();
        }

        public void SendNetworkSubmenu()
        {
            if (DialogFormInst != null)
                DialogFormInst.Exe_SendNetworkSubmenu();
        }

        public bool CanReadConfigSubmenu()
        {
            return (DialogFormInst != null && DialogFormInst.CanExe_ReadConfigSubmenu);
        }

        public void ReadConfigSubmenu()
        {
            if (DialogFormInst != null)
                DialogFormInst.Exe_ReadConfigSubmenu();
        }

        public void ReadNetworkSubmenu()
        {
            if (DialogFormInst != null)
                DialogFormInst.Exe_ReadNetworkSubmenu();
        }

        public void ReadProject()
        {
            if (DialogFormInst != null)
                DialogFormInst.Exe_ReadProject();
        }

        public void ReadLogBookSubmenu()
        {
            if (DialogFormInst != null)
                DialogFormInst.Exe_ReadLogBookSubmenu();
        }

        public bool CanReadProgramSubmenu()
        {
            return (DialogFormInst != null && DialogFormInst.CanExe_ReadPogramSubmenu);
        }
        public void ReadProgramSubmenu()
        {
            if (DialogFormInst != null)
                DialogFormInst.Exe_ReadProgramSubmenu();
        }

        /// <summary>
        /// Unlike Connect, this does not call SendData before reading the sync state, and it
        /// confirms the synchronized case with an information box.
        /// </summary>
        public void VerifyConfigurations()
        {
            if ( DialogFormInst != null)
                CheckSyncState_Verify();

        }

        #endregion

        #region PMT Related

        public bool IsShowingExportDialog { get; private set; }

        public bool IsShowingPMTExportDialog { get; private set; }

        /// <summary>
        /// The export dialog is offered when no dialog exists or the interface is not initialized.
        /// </summary>
        public bool CanShowExportDialog()
        {
            return DialogFormInst == null || !IsInitialized;
        }

        /// <summary>
        /// Ignored while an export dialog is already shown. The dispatch and report temp copies are
        /// generated first, so Config points at them when Initialize starts the export. The
        /// document is locked only if a dialog now exists; OnDialogClosing unlocks it and deletes
        /// the temp copies.
        /// </summary>
        public void ShowExportDialog()
        {
            if (IsShowingExportDialog)
                return;

            // Generate dispatch file before initialization
            if (MainVM.Singleton.DocVM != null)
                GenerateDispatchFile(AppInfo.BrandingNameOrDefault, MainVM.Singleton.DocVM.DeviceGroupId);
            if (MainVM.Singleton.DocVM != null)
                GenerateReportFiles(AppInfo.BrandingNameOrDefault, MainVM.Singleton.DocVM.DeviceGroupId);

            // Initialize before showing export dialog
            Initialize(Config.ShowingCase.Export);

            if (_dialogFormInst != null)
            {
                if (MainVM.Singleton.DocVM != null)
                    MainVM.Singleton.DocVM.IsLocked = true;
                IsShowingExportDialog = true;
            }
        }

        #endregion

        /// <summary>
        /// Adds a function-block description of the connector to the diagnosis view. The struct is
        /// built even when no diagnosis is loaded, but is then discarded.
        /// </summary>
        public void AddFunctionBlockConnector(VisualConnectorVM con)
        {
            var block = GetFunctionBlock(con);
            if (DiagnosisVM != null && DiagnosisVM.FunctionBlockVM != null)
                DiagnosisVM.FunctionBlockVM.AddFunctionBlock(block);
        }

        #region Device functions without a device-layer call

        /// <summary>
        /// Value of CanSendConfig at the previous tick. It starts false, so the event fires on the
        /// first tick where sending becomes possible.
        /// </summary>
        private bool _lastCanSendConfig;

        /// <summary>
        /// Raised when CanSendConfig changes (checked on every status tick).
        /// </summary>
        public event Action CanSendConfigConditionChanged;

        /// <summary>
        /// The dispatch file of the device group, copied from the library for the device layer.
        /// </summary>
        public string CurrentDispatchFile
        {
            get { return Config.DispachXml; }
        }

        /// <summary>
        /// The folder of the report definition of the device group, copied from the library.
        /// </summary>
        public string CurrentReportDir
        {
            get { return Config.ReportDir; }
        }

        /// <summary>
        /// Selects the flash sector the device runs its configuration from (1 or 2).
        /// </summary>
        public void FlashSector()
        {
            int? selected = SafePlcApi.Current.SimpleDialogProvider.ShowSingleSelectionListBox("IDS_Flash_Sector", "IDS_Select_Flash_Sector",
                new[] { "1", "2" }, 0);
            if (!selected.HasValue || ConnectClassInstance == null)
                return;
            // The list index is zero-based, so the first entry selects sector 1 and the second
            // selects sector 2. On failure, the connection's error text is logged, or a generic
            // message when that text is null.
            if (ConnectClassInstance.SetFlashSector(selected.Value + 1))
                MainVM.Singleton.MessageWindowVM.AddDiLine(LocalizationMgr.GetStringFormat("IDS_Flash_Sector_Set", selected.Value + 1), SharedEnums.MessageKind.Information);
            else
                MainVM.Singleton.MessageWindowVM.AddDiLine(ConnectClassInstance.ErrorMessage ?? LocalizationMgr.GetString("IDS_Flash_Sector_Not_Set"), SharedEnums.MessageKind.Error);
        }

        public void ChangeSecurityPassword() { ReportNotAvailable("IDS_DI_Change_Security_Password"); }

        public void ResetPassword() { if (DialogFormInst != null) DialogFormInst.Exe_ResetPassword(); }

        public void ConfigToSD() { ReportNotAvailable("IDS_DI_Config_To_SD"); }

        public void SCXSafeMode() { if (DialogFormInst != null) DialogFormInst.DataDoc.TriggerSafeMode(); }

        public void SafePMTHelper() { ReportNotAvailable("IDS_DI_SafePMT_Helper"); }

        public void SARCLicense(ushort licenseType, ulong licenseKey) { ReportNotAvailable("IDS_DI_SARC_License"); }

        public void GeneratePMT2Report() { ReportNotAvailable("IDS_DI_Generate_PMT2_Report"); }

        /// <summary>
        /// The PMT2 validation report of several devices; the message tells why none was made.
        /// </summary>
        public (string, Stream) GeneratePMT2ReportMultiple(PmtValidationParameters parameters)
        {
            // Always returns the not-available text with no stream.
            string message = LocalizationMgr.GetString("IDS_DI_Function_Not_Available") + ": " + LocalizationMgr.GetString("IDS_DI_Generate_PMT2_Report");
            return (message, null);
        }

        /// <summary>
        /// These functions need a device-layer call (DialogForm/ConnectClass) that the device
        /// layer does not offer; the user is told instead of nothing happening.
        /// </summary>
        private void ReportNotAvailable(string functionIds)
        {
            MainVM.Singleton.MessageWindowVM.AddDiLine(LocalizationMgr.GetString("IDS_DI_Function_Not_Available") + ": " + LocalizationMgr.GetString(functionIds), SharedEnums.MessageKind.Warning);
        }

        #endregion

        #region Connector Labeling

        /// <summary>
        /// Static helpers that take the instance explicitly. Starting is idempotent: an instance
        /// that is already labelling returns at once; otherwise the shared map is rebuilt from the
        /// active sheet.
        /// </summary>
        private static void StartConnectorLabels(DeviceInterfaceVM diVM)
        {
            if (diVM == null)
                return;
            if (diVM._isConnectorLabelling)
                return;

            diVM._isConnectorLabelling = true;
            FillActiveSheetBlocks(MainVM.Singleton.DocVM.ActiveSheetVM);
        }

        /// <summary>
        /// The flag is cleared before LabelledInstances is read, so this instance no longer counts.
        /// The shared map and connector values are cleared only when no other instance is still
        /// labelling.
        /// </summary>
        private static void StopConnectorLabels(DeviceInterfaceVM diVM)
        {
            if (diVM == null)
                return;
            if (!diVM._isConnectorLabelling)
                return;

            diVM._isConnectorLabelling = false;
            if (LabelledInstances.Count == 0)
                ClearActiveSheetBlocks();
        }

        /// <summary>
        /// Rebuilds the shared map from scratch. Every connector of every visual item on the sheet
        /// that has a non-empty IDP_Symbol_Address is listed under that address. Connectors sharing
        /// an address end up in one list, so a value update reaches all of them. A null sheet
        /// leaves the map untouched.
        /// </summary>
        private static void FillActiveSheetBlocks(SheetVM activeSheetVM)
        {
            if (activeSheetVM == null)
                return;

            ActiveSheetConnectors.Clear();
            foreach (VisualItemVM vis in activeSheetVM.ChildrenVMReadOnly.OfType<VisualItemVM>())
            {
                foreach (VisualConnectorVM con in vis.GetAllConnectors())
                {
                    if (!con.HasDynamicProperty("IDP_Symbol_Address"))
                        continue;

                    var symbolAdress = (string) con["IDP_Symbol_Address"];
                    if (string.IsNullOrEmpty(symbolAdress))
                        continue;

                    if (ActiveSheetConnectors.ContainsKey(symbolAdress))
                        ActiveSheetConnectors[symbolAdress].Add(con);
                    else
                        ActiveSheetConnectors.Add(symbolAdress, new List<VisualConnectorVM> {con});
                }
            }
        }

        /// <summary>
        /// Resets each listed connector's diagnostic value before emptying the map, so no stale
        /// label remains on the sheet.
        /// </summary>
        private static void ClearActiveSheetBlocks()
        {
            if (ActiveSheetConnectors == null)
                return;

            foreach (List<VisualConnectorVM> connectors in ActiveSheetConnectors.Values)
                foreach (VisualConnectorVM con in connectors)
                    con.ClearDiagnosticValue();

            ActiveSheetConnectors.Clear();
        }

        /// <summary>
        /// Re-indexes only while some instance is labelling connectors. Otherwise the map is left
        /// as it is, and the next start fills it.
        /// </summary>
        public static void OnActiveSheetChanged(SheetVM activeSheetVM)
        {
            if (LabelledInstances.Count == 0)
                return;
            if (activeSheetVM == null)
                return;

            ClearActiveSheetBlocks();
            FillActiveSheetBlocks(activeSheetVM);
        }

        /// <summary>
        /// Writes the formatted value to every connector listed under the address. Each attached
        /// connection's signal is switched on only for a value of exactly 1; 0, 2 or -1 all mean
        /// off. Unknown or null addresses are ignored.
        /// </summary>
        public static void OnValueChanged(string symAddr, long value)
        {
            if (symAddr != null && ActiveSheetConnectors.ContainsKey(symAddr))
            {
                foreach (VisualConnectorVM con in ActiveSheetConnectors[symAddr])
                {
                    con.DiagnosticText = GetDiagnosticText(symAddr, value);
                    if (con.ConnectionVM != null)
                    {
                        con.ConnectionVM.IsSignalOn = (value == 1);
                    }
                }
            }
        }

        /// <summary>
        /// Formats a label as address: value, with -1 shown as a dash. Addresses starting with SARC
        /// carry a float in the low four bytes of value with its 16-bit halves swapped. Swapping
        /// bytes 0 and 2 and bytes 1 and 3 restores the order before the bytes are read as a
        /// single. On a little-endian machine, value 16256 (0x3F80) becomes the float bits
        /// 0x3F800000 and prints as 1.
        /// </summary>
        private static string GetDiagnosticText(string symbolAdress, long value)
        {
            if (symbolAdress.StartsWith("SARC"))
            {
                var bytes = BitConverter.GetBytes(value);
                var tmp = bytes[0];
                bytes[0] = bytes[2];
                bytes[2] = tmp;

                tmp = bytes[1];
                bytes[1] = bytes[3];
                bytes[3] = tmp;

                return String.Format("{0}: {1}", symbolAdress, value == -1 ? "-" : BitConverter.ToSingle(bytes, 0).ToStringInvariant());
            }
            else
            {
                return String.Format("{0}: {1}", symbolAdress, value == -1 ? "-" : value.ToStringInvariant());
            }
        }

        #endregion

        #region Static updates from shared instances
        /// <summary>
        /// Converts the WinForms buttons and icon to the WPF enums by name, shows the message box,
        /// and converts the result back by name into the helper's Result. A name with no WPF
        /// counterpart, such as AbortRetryIgnore, leaves the enum at its default value (OK for
        /// buttons, None for the icon). An empty caption uses the application title key.
        /// </summary>
        private static void SharedUtilsOnShowMessageBoxRequest(object sender, DiMessageHelper.MessageData e)
        {
            var args = e;
            if (args == null)
                return;

            System.Enum.TryParse(args.Buttons.ToString(), out System.Windows.MessageBoxButton btns);
            System.Enum.TryParse(args.Icon.ToString(), out System.Windows.MessageBoxImage img);
            System.Enum.TryParse(SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(args.Text, String.IsNullOrEmpty(args.Caption) ? "IDS_Application_Title" : args.Caption, btns, img).ToString(), out System.Windows.Forms.DialogResult res);
            args.Result = res;
        }

        /// <summary>
        /// Routes a device-layer message line, with its kind, to the message window.
        /// </summary>
        private static void SharedUtilsOnShowMessageRequest(object sender, DiMessageHelper.MessageData e)
        {
            var args = e;
            if (args == null)
                return;

            SafePlcApi.Current.Main.MessageWindow.AddDiLine(e.Text, e.Kind);
        }
        #endregion

        #region Diagnosis
        /// <summary>
        /// The only place that sets IsInitialized to true; it is called after a dialog was created.
        /// </summary>
        private void OnInitialized()
        {
            IsInitialized = true;
        }

        /// <summary>
        /// Runs through DeviceEvent.OnCloseDialog when the device dialog closes. It clears
        /// IsInitialized, refreshes the open and export commands, and unlocks the document; for an
        /// export dialog it also deletes the temp copies.
        /// </summary>
        private void OnDialogClosing(Device device)
        {
            IsInitialized = false;
            Commands.Commands.DeviceInterfaceOpenCommand.RaiseCanExecuteChanged();
            Commands.Commands.DeviceInterfaceShowExportDialogCommand.RaiseCanExecuteChanged();
            if (MainVM.Singleton.DocVM != null)
                MainVM.Singleton.DocVM.IsLocked = false;
            if (IsShowingExportDialog)
            {
                IsShowingExportDialog = false;
                if (MainVM.Singleton.DocVM != null)
                    DeleteDispatchFile();
                if (MainVM.Singleton.DocVM != null)
                    DeleteReportFiles();
            }
        }

        /// <summary>
        /// Describes a connector for diagnosis; a null connector yields a default struct. The hash
        /// of the connector id becomes pCnctr, reinterpreted as unsigned without overflow checking,
        /// so a hash of -1 becomes 4294967295. The old-style address is derived through the
        /// connector map of the root master device, and blocks on fast-channel schemes are flagged
        /// as such.
        /// </summary>
        private Diagnosis.FunctionBlockStruct GetFunctionBlock(VisualConnectorVM con)
        {
            if (con == null)
                return new Diagnosis.FunctionBlockStruct();

            string symbolAdress = (string)con["IDP_Symbol_Address"];
            var hashCode = con.Id.GetHashCode();
            var uintHashCode = unchecked((uint) hashCode);
            var visualCanvasItemVM = con.MyCanvasItemVM;
            return new Diagnosis.FunctionBlockStruct
            {
                Description = visualCanvasItemVM.Name,
                pCnctr = uintHashCode,
                SymbolAddress = symbolAdress,
                OldSymbolAddress = Utils.SymbolAddressToOldSymbolAddress(symbolAdress, con.ParentVisualElementVMWithLogElement.LogicalElementVM.RootAsMasterDevice.ConnectorMap),
                    isFCblock = con.ParentSchemeVM.SchemeType == MVVM.Model.SchemeTypeM.FastChannel,
            };
        }

        /// <summary>
        /// Returns false when compiling is not possible, after telling the user, or when the
        /// document is still dirty afterwards. It returns true only after a compile that cleared
        /// the dirty flag.
        /// </summary>
        private bool TryCompile()
        {
            if (Commands.Commands.CompileCommand.CanExecute(null))
                Commands.Commands.CompileCommand.Execute(null);
            else
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Cannot_Compile");
                return false;
            }

            if (SafePlcApi.Current.MainVM.DocVM.IsCompilationDirty)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Copies the master's stored configuration blobs into the Device: export and network data
        /// when present, SMF and PRF when used, and the SPM from the same PRF_Transfer blob. Then
        /// exactly one device-type branch runs, checked in the order Compact, Modular200, Modular,
        /// so a master flagged both Modular200 and Modular takes the Modular200 path. Nothing is
        /// copied without a device, a master, or its configuration.
        /// </summary>
        private void SendData(Device device)
        {
            if (device == null)
                return;

            if (MasterVM == null || MasterVM.ModelAsLogicalDeviceM.DeviceConfiguration == null)
                return;

            byte[] exportData = MasterVM.ModelAsLogicalDeviceM.DeviceConfiguration["Export"];
            if (exportData != null)
                device.SaveConfigExport(exportData);

            byte[] networkData = MasterVM.ModelAsLogicalDeviceM.DeviceConfiguration["Network"];
            if (networkData != null)
                device.SaveConfigNetwork(networkData);

            if (MasterVM.IsSMFUsed())
            {
                byte[] smfTransferData = MasterVM.ModelAsLogicalDeviceM.DeviceConfiguration["SMF_Transfer"];
                if (smfTransferData != null)
                    device.SaveSMF(smfTransferData);
            }

            if (MasterVM.IsPRFUsed())
            {
                byte[] prfData = MasterVM.ModelAsLogicalDeviceM.DeviceConfiguration["PRF_Transfer"];
                if (prfData != null)
                    device.SavePRF(prfData);
            }
			
            if (MasterVM.IsSPMUsed())
            {
                byte[] prfData = MasterVM.ModelAsLogicalDeviceM.DeviceConfiguration["PRF_Transfer"];
                if (prfData != null)
                    device.SaveSPM(prfData);
            }

            byte[] configData;
            // Compact and Modular pass the extended SCA support flag. Modular200 hands its blob
            // over even when it is null.
            if (MasterVM.IsCompact)
            {
                configData = MasterVM.ModelAsLogicalDeviceM.DeviceConfiguration["Compact"];
                if (configData != null)
                {
                    if(MasterVM.SupportsExSCA)
                    {
                        device.SaveConfigCompact(configData, true);
                    }
                    else
                    {
                        device.SaveConfigCompact(configData, false);
                    }
                }
            }
            else if (MasterVM.IsModular200) 
            {
                configData = MasterVM.ModelAsLogicalDeviceM.DeviceConfiguration["Modular200"];
                device.SaveConfig(configData);
            }
            else if (MasterVM.IsModular)
            {
                configData = MasterVM.ModelAsLogicalDeviceM.DeviceConfiguration["Modular"];
                var progBuffer = MasterVM.ModelAsLogicalDeviceM.DeviceConfiguration["Modular Code"];
                byte[] progCfg = null;
                // The modular code blob loses its first 500 bytes when it is longer than that:
                // 1200 bytes give a 700-byte program taken from offset 500. A blob of 500 bytes or
                // fewer passes through unchanged. Configuration and program are saved only
                // together, when both exist.
                if (progBuffer != null && progBuffer.Length > 500)
                {
                    progCfg = new byte[progBuffer.Length - 500];
                    int t = 0;
                    for (int d = 500; d < progBuffer.Length; d++)
                    {
                        progCfg[t] = progBuffer[d];
                        t++;
                    }
                }
                else
                {
                    progCfg = progBuffer;
                }
                    

                if (configData != null && progCfg != null)
                {
                    if (MasterVM.SupportsExSCA)
                    {
                        device.SaveConfigModular(configData, true);
                    }
                    else
                    {
                        device.SaveConfigModular(configData, false);
                    }
                    device.SaveProg(progCfg);
                }
            }
        }

        /// <summary>
        /// Runs every 100 ms. Fires CanSendConfigConditionChanged only when CanSendConfig changes.
        /// Turns connector labelling on while connected, stoppable, with active function-block
        /// diagnosis visible and the scope hidden. Updates whether connection settings may be
        /// edited, and asks the device commands to re-query their CanExecute.
        /// </summary>
        private void StatusTimerOnTick(object sender, EventArgs eventArgs)
        {
            // Commands that depend on CanSendConfig are told when it changes.
            bool canSendConfig = CanSendConfig();
            if (canSendConfig != _lastCanSendConfig)
            {
                _lastCanSendConfig = canSendConfig;
                CanSendConfigConditionChanged?.Invoke();
            }

            if (IsConnected && CanStopDevice() && IsDiagnosisVisible && DiagnosisVM != null && DiagnosisVM.FunctionBlockVM != null && DiagnosisVM.FunctionBlockVM.IsActive && !IsScopeVisible)
            {
                StartConnectorLabels(this);
            }
            else
            {
                StopConnectorLabels(this);
            }
            // Settings are editable only while the connection is Disconnected. In the else branch,
            // the ConnectClassVM getter creates the wrapper, and a ConnectClass too when none
            // exists, before CanConfigure is set to false.
            if (_connectClassVM != null && _connectClassInstance != null)
            {
                ConnectClassVM.CanConfigure = (_connectClassInstance.Connection_State == DynEnums.ValueOf("Connect_State.Disconnected", _connectClassInstance.DeviceId));
            }
            else
            {
                ConnectClassVM.CanConfigure = false;
            }

            Commands.Commands.DeviceInterfaceConnectCommand.RaiseCanExecuteChanged();
            Commands.Commands.DeviceInterfaceRunCommand.RaiseCanExecuteChanged();
            Commands.Commands.DeviceInterfaceStopCommand.RaiseCanExecuteChanged();
            Commands.Commands.DeviceInterfaceDisconnectCommand.RaiseCanExecuteChanged();
            Commands.Commands.DeviceInterfaceSendConfigCommand.RaiseCanExecuteChanged();
            Commands.Commands.DeviceInterfaceLockConfigCommand.RaiseCanExecuteChanged();
            Commands.Commands.DeviceInterfaceGenerateReportCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Uses the current thread culture name, not the localization manager. Only de-DE and ja-JP
        /// change the language, so de-AT gives English. Nothing is sent while no dialog exists;
        /// Initialize and LoadPMExport call this again after creating the dialog.
        /// </summary>
        private void SwitchLanguageId()
        {
            var langID = Config.Language.English;

            switch (System.Threading.Thread.CurrentThread.CurrentCulture.Name)
            {
                case "de-DE":
                    langID = Config.Language.German;
                    break;
                case "ja-JP":
                    langID = Config.Language.Japanese;
                    break;
                default:
                    langID = Config.Language.English;
                    break;
            }

            if (DialogFormInst != null)
                DialogFormInst.MyParentClass.languageID = (int)langID;

        }

        #endregion

        #region ConnectClass Instance Handling
        /// <summary>
        /// Starts a new connection for the master library. From the old one it carries over the
        /// cached timeout (when non-zero), the cached serial and Ethernet ports (when set), the
        /// media, IP, RPC IP and RPC DLL. Without an old connection, a fresh default one is
        /// returned.
        /// </summary>
        private ConnectClass CopyConnectSettings(ConnectClass oldConnect)
        {
            var newConnect = new ConnectClass(MasterLibraryId);
            if (oldConnect == null)
                return newConnect;

            if (oldConnect.Timeout_Interval_Cache != 0)
                newConnect.Timeout_Interval = oldConnect.Timeout_Interval_Cache;
            if(oldConnect.SerialComPort_Cache!=null)
                newConnect.SerialComPort = oldConnect.SerialComPort_Cache;
            if (oldConnect.EthernetPort_Cache != null)
                newConnect.EthernetPortName = oldConnect.EthernetPort_Cache;
            newConnect.Connection_Media = oldConnect.Connection_Media;
            newConnect.IP = oldConnect.IP;
            newConnect.RPCIP = oldConnect.RPCIP;
            newConnect.RPCDLL = oldConnect.RPCDLL;

            return newConnect;
        }

        /// <summary>
        /// Only informs the user; the caller aborts on false, and the user has to close diagnosis
        /// themselves. AskToCloseScope does the same for the scope.
        /// </summary>
        private bool AskToCloseDiagnosis()
        {
            if (IsInDiag)
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Device_Interface_Msg_Close_Diagnosis", "IDS_Application_Title",MessageBoxButton.OK, MessageBoxImage.Information);
                return false;
            }
            return true;
        }

        private bool AskToCloseScope()
        {
            if (IsInScope)
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Device_Interface_Msg_Close_Scope", "IDS_Application_Title", MessageBoxButton.OK, MessageBoxImage.Information);
                return false;
            }
            return true;
        }
        #endregion

        #region Files paths handling

        /// <summary>
        /// Copies the device group's Dispatch.xml from the library into a new GUID folder under the
        /// dispatch temp root and points Config.DispachXml at the copy. Config keeps its previous
        /// value on any failure or when no library system exists, and errors are shown with their
        /// stack trace.
        /// </summary>
        private void GenerateDispatchFile(string branding, string deviceGroup)
        {
            var dispatchFileName = System.IO.Path.Combine(GetDeviceGroupInLibraryPath(branding, deviceGroup), "Dispatch.xml");

            _dispatchTempDir = System.IO.Path.Combine(AppInfo.Paths.DispatchTempDir, System.Guid.NewGuid().ToString());

            try
            {
                var libSys = SafePlcApi.Current.LibraryProvider.LibrarySystem;
                if (libSys == null)
                    return;

                string etag = null;
                libSys.GetStream(dispatchFileName, ref etag).CopyStreamToFile(System.IO.Path.Combine(_dispatchTempDir, "Dispatch.xml"));

                Config.DispachXml = System.IO.Path.Combine(_dispatchTempDir, "Dispatch.xml");
            }
            catch (Exception e)
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowError("Cannot copy dispatch file to: " + _dispatchTempDir + Environment.NewLine + Environment.NewLine + "Message:" + Environment.NewLine + e.Message + Environment.NewLine + Environment.NewLine + "StackTrace:" + Environment.NewLine + e.StackTrace, true);
            }
        }

        private void GenerateReportFiles(string branding, string deviceGroup)
        {
            var reportDir = GetDeviceGroupInLibraryPath(branding, deviceGroup);
            // Example: empty branding and device group without a series give Default\Default\. The
            // format appends \Report\, which yields a doubled backslash, and the replacement
            // collapses it to Default\Default\Report\.
            var reportLibDir = string.Format("{0}\\Report\\", reportDir);
            reportLibDir = reportLibDir.Replace("\\\\", "\\");

            _reportTempDir = System.IO.Path.Combine(AppInfo.Paths.ReportTempDir, System.Guid.NewGuid().ToString());

            try
            {
                var libSys = SafePlcApi.Current.LibraryProvider.LibrarySystem;
                if (libSys == null)
                return;

                // Copies the report folder's files and the files of its direct subfolders, each
                // under the same relative path inside the GUID folder. Files nested deeper are not
                // copied.
                foreach (string file in libSys.EnumerateFiles(reportLibDir, null, "*"))
                {
                    string filePath = System.IO.Path.Combine(reportLibDir, file);
                    string etag = null;
                    libSys.GetStream(filePath, ref etag).CopyStreamToFile(System.IO.Path.Combine(_reportTempDir, reportLibDir, file));
                }

                foreach (string dir in libSys.EnumerateDirectories(reportLibDir))
                {
                    string dirPath = System.IO.Path.Combine(reportLibDir, dir);
                    foreach (string file in libSys.EnumerateFiles(dirPath, null, "*"))
                    {
                        string filePath = System.IO.Path.Combine(dirPath, file);
                        string etag = null;
                        libSys.GetStream(filePath, ref etag).CopyStreamToFile(System.IO.Path.Combine(_reportTempDir, filePath));
                    }
                }

                // Config points at the copied folder and its ReportDef.xml only when every copy
                // succeeded.
                Config.ReportDir = System.IO.Path.Combine(_reportTempDir, reportLibDir);
                Config.ReportDefFile = string.Format("{0}\\{1}", Config.ReportDir, "ReportDef.xml");
            }
            catch (Exception e)
            {
            SafePlcApi.Current.SimpleDialogProvider.ShowError("Cannot copy report definition to: " + _reportTempDir + Environment.NewLine + Environment.NewLine + "Message:" + Environment.NewLine + e.Message + Environment.NewLine + Environment.NewLine + "StackTrace:" + Environment.NewLine + e.StackTrace, true);
            }
        }

        /// <summary>
        /// Builds the relative library folder branding\group\, adding the master's project series
        /// as a third level when set; empty values become Default. Default branding supports only
        /// the default group, so any other group is reported and replaced. Empty branding with
        /// group G2 yields Default\Default\, and with series S1 it yields Default\Default\S1\.
        /// </summary>
        private string GetDeviceGroupInLibraryPath(string branding, string deviceGroup)
        {
            if (String.IsNullOrEmpty(branding))
                branding = "Default";
            if (String.IsNullOrEmpty(deviceGroup))
                deviceGroup = "Default";
            if (branding == "Default" && deviceGroup != "Default")
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowError("You have selected non-default device group. Note that default branding supports only default device group, hence report will use default branding.", true);
                deviceGroup = "Default";
            }

            string brandingPath = string.Format("{0}\\", branding);
            string deviceGroupPath = string.Format("{0}\\", deviceGroup);

            if (MasterVM != null && MasterVM.ProjectSeries != null)
            {
                return System.IO.Path.Combine(brandingPath, deviceGroupPath, string.Format(@"{0}\", MasterVM.ProjectSeries));
            }

            return System.IO.Path.Combine(brandingPath, deviceGroupPath);

        }

        /// <summary>
        /// Recursively deletes the folder the field names. An unset path or a missing folder is a
        /// no-op, and errors are shown. The field keeps its value afterwards.
        /// </summary>
        private void DeleteDispatchFile()
        {
            if (String.IsNullOrEmpty(_dispatchTempDir))
                return;

            try
            {
                if (!Directory.Exists(_dispatchTempDir))
                    return;
                Directory.Delete(_dispatchTempDir, true);
            }
            catch (Exception e)
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowError("Cannot delete disaptch temp directory from: " + _dispatchTempDir + ". Stacktrace: " + e.StackTrace, true);
            }
        }

        private void DeleteReportFiles()
        {
            if (String.IsNullOrEmpty(_reportTempDir))
                return;

            try
            {
                if (!Directory.Exists(_reportTempDir))
                    return;
                Directory.Delete(_reportTempDir, true);
            }
            catch (Exception e)
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowError("Cannot delete report temp directory from: " + _reportTempDir + ". Stacktrace: " + e.StackTrace, true);
            }
        }
        #endregion

        /// <summary>
        /// SendData runs first so that Device holds the current project data before the device's
        /// sync state is fetched. IsSync is cleared and set again only for the Synchronized state;
        /// each other listed state shows its own warning.
        /// </summary>
        private void CheckSyncState()
        {
            if (DialogFormInst == null)
                return;
            SendData(Device);
            DialogFormInst.GetSyncState();
            DialogFormInst.ConnectClass.IsSync = false;
            switch (DialogFormInst.CurrentSyncState)
            {
                case Config.SyncState.NoData:
                    SafePlcApi.Current.SimpleDialogProvider.ShowWarning("IDS_Warning_No_Config", true);
                    break;
                case Config.SyncState.ConfigTransfered:
                    SafePlcApi.Current.SimpleDialogProvider.ShowWarning("IDS_Warning_Config_Not_Sync", true);
                    break;
                case Config.SyncState.ProgramTransfered:
                    SafePlcApi.Current.SimpleDialogProvider.ShowWarning("IDS_Warning_Program_Not_Sync",true);
                    break;
                case Config.SyncState.Synchronized:
                    DialogFormInst.ConnectClass.IsSync = true;
                    break;
            }
        }

        /// <summary>
        /// Compares the master's device id and variant with the firmware data of the connected
        /// device. This happens only when a master exists and CRC, type and serial number are all
        /// non-zero; otherwise it warns that device information could not be read, naming stop mode
        /// when the variant is -1. The variant comes from IDP_Device_Variant, is overridden by
        /// IDP_Device_Var when that exists, and is 0 when neither exists; unparsable numbers also
        /// become 0. Example: id 12 with variant 3 matches firmware type 12, variant 3.
        /// </summary>
        private void CheckDeviceID()
        {
            int masterDeviceTyp;
            int varFw = 0;
            int varPc = 0;
            ConnectClass.Firmware_TYP deviceFWData = DialogFormInst.ConnectClass.ConnectedDeviceFWData;
            var realMaster = ((DeviceEvent)Device.Device_event).RealMasterVM;
            //Check Device
            if (realMaster != null && deviceFWData.CRC != 0 && deviceFWData.DeviceTyp != 0 && deviceFWData.SerialNr != 0)
            {

                int.TryParse(realMaster["IDP_Device_Id"].ToString(), out masterDeviceTyp);
                if (realMaster["IDP_Device_Variant"] != null)
                {
                    int.TryParse(realMaster["IDP_Device_Variant"].ToString(), out varPc);
                    varFw = varPc;
                }
                if(realMaster["IDP_Device_Var"] != null)
                {
                    int.TryParse(realMaster["IDP_Device_Var"].ToString(), out varFw);
                    varPc = varFw;
                }

                if (masterDeviceTyp != deviceFWData.DeviceTyp || deviceFWData.DeviceVar!=varPc)
                {
                    SafePlcApi.Current.SimpleDialogProvider.ShowWarning("IDS_DeviceIDs_Do_Not_Match",true);
                }

                if(deviceFWData.DeviceVar == -1)
                {
                    SafePlcApi.Current.SimpleDialogProvider.ShowWarning("IDS_Could_Not_Retrieve_Device_Information_In_Stop_Mode",true);
                }

            }
            else
            {

                if (deviceFWData.DeviceVar == -1)
                {
                    SafePlcApi.Current.SimpleDialogProvider.ShowWarning("IDS_Could_Not_Retrieve_Device_Information_In_Stop_Mode",true);
                }
                else
                {
                    SafePlcApi.Current.SimpleDialogProvider.ShowWarning("IDS_Could_Not_Retrieve_Device_Information",true);
                }
            }
        }

        /// <summary>
        /// Reads the sync state the same way as CheckSyncState, but without pushing project data
        /// first and with verification texts. The synchronized case is confirmed in an information
        /// box.
        /// </summary>
        private void CheckSyncState_Verify()
        {
            if (DialogFormInst == null)
                return;

            DialogFormInst.GetSyncState();
            DialogFormInst.ConnectClass.IsSync = false;
            switch (DialogFormInst.CurrentSyncState)
            {
                case Config.SyncState.NoData:
                    SafePlcApi.Current.SimpleDialogProvider.ShowWarning("IDS_Verify_NoConfig", true);
                    break;
                case Config.SyncState.ConfigTransfered:
                    SafePlcApi.Current.SimpleDialogProvider.ShowWarning("IDS_Verify_ConfigNotSync", true);
                    break;
                case Config.SyncState.ProgramTransfered:
                    SafePlcApi.Current.SimpleDialogProvider.ShowWarning("IDS_Verify_ProgramNotSync", true);
                    break;
                case Config.SyncState.Synchronized:
                    DialogFormInst.ConnectClass.IsSync = true;
                    SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Verify_ConfigSync", "IDS_Info", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    break;
            }
        }


        #region Additional property change notificaiton methods
        /// <summary>
        /// Every notification also passes through OnPropertyChanged, an empty hook that runs after
        /// the base notification.
        /// </summary>
        public override void RaisePropertyChanged(string propertyName)
        {
            base.RaisePropertyChanged(propertyName);
            OnPropertyChanged(propertyName);
        }

        private void OnPropertyChanged(string propertyName)
        {
        }
        #endregion

        #region Internal classes
        /// <summary>
        /// Attached to Device through SetDeviceEvent during initialization. It carries the Device,
        /// the real master, and the closing command that leads to OnDialogClosing.
        /// </summary>
        public class DeviceEvent : SMXDeviceInterface.DeviceEvent
        {
            public Device Device { get; set; }
            public RelayCommand<Device> OnDialogClosingCommand;
            public LogicalDeviceVM RealMasterVM { get; set; }
            /// <summary>
            /// Handles a compile request. Without a master it does nothing. A dirty document is
            /// compiled through the master's own interface view model, and a failed compile stops
            /// here; otherwise the master's configuration is pushed into Device.
            /// </summary>
            public void OnCompileRequest()
            {
                if (RealMasterVM == null)
                    return;

                if (MainVM.Singleton.DocVM.IsCompilationDirty)
                {
                    if (!RealMasterVM.DeviceInterfaceVM.TryCompile())
                        return;
                }
                RealMasterVM.DeviceInterfaceVM.SendData(Device);
            }
            /// <summary>
            /// Passes the Device to the closing command, which runs OnDialogClosing on the owning
            /// view model.
            /// </summary>
            public void OnCloseDialog()
            {
                if (OnDialogClosingCommand != null && OnDialogClosingCommand.CanExecute(null))
                    OnDialogClosingCommand.Execute(Device);
            }
        }

        /// <summary>
        /// Handler given to the startup parameters in diagnosis mode. Its value and selection
        /// callbacks do nothing, and Initialize creates it without setting MasterVM.
        /// </summary>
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
        #endregion
    }
}
