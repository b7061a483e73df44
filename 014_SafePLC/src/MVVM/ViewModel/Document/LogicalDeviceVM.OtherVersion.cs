using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Data;
using SafePLC.Core;
using SafePLC.Core.Commands;
using SafePLC.Core.Configuration;
using SafePLC.Core.Diag;
using SafePLC.Core.Interfaces;
using SafePLC.Core.Observers;
using SafePLC.Core.UndoFw;
using SafePLC.Core.Utilities;
using SafePLC.Core.Utilities.UserRights;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.Model.Document.Base;
using SafePLC.MVVM.Model.ResourceChecker;
using SafePLC.MVVM.ViewModel.Browser;
using SafePLC.MVVM.ViewModel.ContextMenu;
using SafePLC.MVVM.ViewModel.DeviceDescription;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.MVVM.ViewModel.Export;

namespace SafePLC.MVVM.ViewModel.Document
{
    /// <summary>
    /// View model of a logical device: master, slave, complex or the dummy master. It keeps the
    /// browser folders, a master's signal table, locking, network children, slave module addresses
    /// and the resource checker's free connector and encoder combination entries in step with the
    /// model.
    /// </summary>
    internal class LogicalDeviceVM : LogicalElementVM, ISheetOwnerVM, ILockableObjectVM, IHasResourceCheckerVM, ILogicalDeviceVM
    {
        #region Properties

        /// <summary>
        /// Null unless the device is a non-dummy master; only then does either constructor create
        /// it.
        /// </summary>
        public SignalTableVM SignalTable
        {
            get { return _signalTable; }
        }

        public UndoObservableCollection<IBrowserItemVM> BrowserChildren
        {
            get { return _browserChildren; }
        }

        /// <summary>
        /// Top-level browser folders only, not the subfolders inside the peripherals and slaves
        /// folders.
        /// </summary>
        public IEnumerable<SimpleBrowserFolderVM> BrowserFoldersReadOnly
        {
            get { return BrowserChildren.OfType<SimpleBrowserFolderVM>(); }
        }

        /// <summary>
        /// A new view over BrowserChildren on every read, so sorting or filtering set on one view
        /// is not kept.
        /// </summary>
        public override ICollectionView ChildrenForBrowser
        {
            get
            {
                ICollectionView iView = new CollectionViewSource { Source = BrowserChildren }.View;
                return iView;
            }
        }

        public string OldPassword
        {
            get
            {
                return this._oldPassword;
            }
            private set
            {
                if (_oldPassword == value)
                    return;
                // Undo records the change by field name, so this string must match the field's
                // name.
                Undo.OnChangingField(this, "_oldPassword", _oldPassword, value);
                _oldPassword = value;
                RaisePropertyChanged("OldPassword");
            }
        }

        /// <summary>
        /// The dummy device shares MainVM's interface view model. Every other device creates its
        /// own on first read and keeps it.
        /// </summary>
        public DeviceInterfaceVM DeviceInterfaceVM
        {
            get
            {
                if (IsDummyDevice)
                {
                    return MainVM.Singleton.DummyDeviceInterfaceVM;
                }
                if (_deviceInterfaceVM == null)
                {
                    DeviceInterfaceVM = new DeviceInterfaceVM(this);
                }
                return _deviceInterfaceVM;
            }
            private set
            {
                _deviceInterfaceVM = value;
            }
        }

        public IEnumerable<string> SupportedChildrenLogTypesForLibrary
        {
            get
            {
                return _supportedChildrenLogTypesForLibrary;
            }
            private set
            {
                if (_supportedChildrenLogTypesForLibrary == value)
                    return;
                // Recorded under the field's name, so the string must match the field.
                Undo.OnChangingField(this, "_supportedChildrenLogTypesForLibrary", _supportedChildrenLogTypesForLibrary, value);
                _supportedChildrenLogTypesForLibrary = value;
                RaisePropertyChanged("SupportedChildrenLogTypesForLibrary");
                // refresh Library, nie je tu moc elegantne to refreshovat ale nenasiel m lepsie miesto
                DocumentVM doc = RootDocument;
                if (doc != null
                    && (doc.ActiveMasterDevice == this || doc.ActiveComplexDevice == this))
                    doc.UpdateLibraryView();
                    
            }
        }

        public string LockedBy
        {
            get 
            {
                return ModelAsLogicalDeviceM.LockedBy;
            }
        }

        public override double IconSize { get { return 32; } }

        public ResourceCheckerM ResourceChecker
        {
            get
            {
                return ModelAsLogicalDeviceM.ResourceChecker;
            }
        }

        public LogicalDeviceTypeM DevType
        {
            get
            {
                return ModelAsLogicalDeviceM.DevType;
            }
        }

        public bool IsMaster
        {
            get
            {
                return ModelAsLogicalDeviceM.IsMaster;
            }
        }

        public bool IsSlave
        {
            get
            {
                return ModelAsLogicalDeviceM.IsSlave;
            }
        }

        public bool IsComplex
        {
            get
            {
                return ModelAsLogicalDeviceM.IsComplex;
            }
        }

        public bool IsDecentralSlave
        {
            get
            {
                return ModelAsLogicalDeviceM.IsDecentralSlave;
            }
        }

        /// <summary>
        /// The library name is the default name. Name and PropertyGridName fall back to it while
        /// HasDefaultName is set.
        /// </summary>
        public override string DefaultNameIDS
        {
            get { return LibraryName; }
        }

        /// <summary>
        /// Encoder combination items owned by this device and the wiring sheets owned by its master
        /// or complex show this device's name, so their names are raised too. Without a master or
        /// complex, only the base names are raised.
        /// </summary>
        public override void RaiseAllNamesProperties()
        {
            base.RaiseAllNamesProperties();
            LogicalDeviceVM rootDev = GetParentMasterOrComplexDevice();
            if (rootDev != null)
            {
                foreach (var comb in rootDev.GetAllDescendantsAs<LogicalEncoderCombItemVM>().Where(comb => comb.GetAxisOwnerDevice() == this))
                {
                    comb.RaiseAllNamesProperties();
                }
            }
            DocumentVM doc = RootDocument;
            if (rootDev != null && doc != null)
            {
                var scheme = doc.GetSchemeChildByType(SchemeTypeM.Wiring);
                if (scheme != null)
                {
                    foreach (var sheet in scheme.SheetsVM.Where(sheet => sheet.Owner == rootDev))
                    {
                        sheet.RaiseAllNamesProperties();
                    }
                }
            }
        }

        public override string Name
        {
            get
            {
                if (IsDummyDevice)
                    return LocalizationMgr.GetString("IDS_Master_Device");
                // The dummy device always shows its fixed localized name. Otherwise the result is
                // name + " (" + postfix + ")", and an empty postfix adds no parentheses. Example:
                // a slave named Drive at address 3 shows "Drive (<slave word> 3)".
                string name = HasDefaultName ? DefaultNameIDS : UserName;
                string namePostfix = GetNamePostfix();
                return name + (String.IsNullOrEmpty(namePostfix) ? "" : " (" + namePostfix + ")");
            }
        }

        /// <summary>
        /// Unlike Name, this adds no type postfix and no special name for the dummy device.
        /// </summary>
        public override string PropertyGridName
        {
            get
            {
                if (HasDefaultName)
                    return DefaultNameIDS;
                else
                    return UserName;
            }
        }

        /// <summary>
        /// A new array on every read.
        /// </summary>
        public override Type[] SupportedChildTypes
        {
            get { return new Type[] { typeof(LogicalElementVM), typeof(NetworkVM), typeof(LogicalConnectorVM), typeof(ExportTreeVM) }; }
        }

        public DocumentVM ParentDocumentVM
        {
            get
            {
                return this.RootDocument;
            }
        }

        public LogicalDeviceM ModelAsLogicalDeviceM
        {
            get
            {
                return this.Model as LogicalDeviceM;
            }
        }

        public bool IsDummyDevice
        {
            get
            {
                return ModelAsLogicalDeviceM.IsDummyDevice;
            }
        }

        public IEnumerable<LogicalDeviceVM> ComplexChildren
        {
            get
            {
                return ChildrenVMReadOnly.OfType<LogicalDeviceVM>().Where(dev => dev.DevType == LogicalDeviceTypeM.Complex);
            }
        }

        /// <summary>
        /// Direct children in child order. For slaves this order follows their addresses, which
        /// OnDynamicPropertyChanged keeps in line.
        /// </summary>
        public IEnumerable<LogicalDeviceVM> SlaveChildren
        {
            get
            {
                return ChildrenVMReadOnly.OfType<LogicalDeviceVM>().Where(dev => dev.DevType == LogicalDeviceTypeM.Slave);
            }
        }

        public IEnumerable<LogicalDeviceVM> DecentralSlaveChildren
        {
            get
            {
                return ChildrenVMReadOnly.OfType<LogicalDeviceVM>().Where(dev => dev.IsDecentralSlave);
            }
        }

        public IEnumerable<NetworkVM> NetworkChildren
        {
            get
            {
                return ChildrenVMReadOnly.OfType<NetworkVM>();
            }
        }

        /// <summary>
        /// Only the first export tree child counts; SetExportTreeVM replaces it.
        /// </summary>
        public ExportTreeVM ExportTreeVM
        {
            get
            {
                return ChildrenVM.OfType<ExportTreeVM>().FirstOrDefault();
            }
        }

        /// <summary>
        /// Locked exactly while the model holds a hashed password. Lock sets it and UnLock clears
        /// it.
        /// </summary>
        public bool IsLocked
        {
            get
            {
                return ModelAsLogicalDeviceM.HashedPassword != null;
            }
        }

        public bool IsHide
        {
            get
            {
                return ModelAsLogicalDeviceM.IsHide();
            }
        }

        /// <summary>
        /// Per-instance locking is offered only for complex devices.
        /// </summary>
        public bool IsSupportedLockingForInstance
        {
            get
            {
                return this.DevType == LogicalDeviceTypeM.Complex;
            }
        }

        public IDictionary<string, string> ConnectorMap
        {
            get
            {
                // The cast throws InvalidCastException when the definition is not a
                // LibraryLogicalDevice.
                return ((LibraryLogicalDevice)ModelAsElementObjectM.GetDefinition()).ConnectorMap;
            }
        }

        public bool IsCompact
        {
            get
            {
                // Matched by substring, so any logical type containing "Compact" counts. IsModular
                // matches the same way.
                return this.InstanceLogicalType.Contains("Compact");
            }
        }

        public bool IsModular
        {
            get
            {
                return this.InstanceLogicalType.Contains("Modular");
            }
        }

        public bool IsModular200
        {
            get
            {
                // Expects IDP_Device_Series to hold a non-null value; ToString on null throws.
                return this["IDP_Device_Series"].ToString().Contains("Modular200");
            }
        }

        public bool SupportsExProcessImage
        {
            get
            {
                // False when the property is missing. A value that is not a bool throws on the
                // cast.
                return HasDynamicProperty("IDP_Supports_Extended_Process_Image") && (bool)this["IDP_Supports_Extended_Process_Image"];
            }
        }

        public string DeviceAddress
        {
            get
            {
                if (HasDynamicProperty("IDP_Connection_DeviceAddress"))
                    return (string)this["IDP_Connection_DeviceAddress"];
                return null;
            }
        }

        public int MXAdressesCount
        {
            get
            {
                // Checked in this order, so a type containing both "Compact" and "Modular" gets
                // 368. IsModular200 is read only when neither matches. Example counts: compact
                // 368, modular 1024, Modular200 series 2048, anything else 1024.
                if (this.IsCompact)
                    return 368;
                else if (this.IsModular)
                    return 1024;
                else if (this.IsModular200)
                    return 2048;
                return 1024; // pre istotu mu dame 1024
            }
        }

        public int OpCodeInstructionCount
        {
            get
            {
                // Any device that is not compact gets 3000, whatever its series.
                if (this.IsCompact)
                    return 800;
                else if (this.IsModular || this.IsModular200)
                    return 3000;
                return 3000; // pre istotu mu dame 3000
            }
        }

        public DeviceDescriptionVM DescriptionVM
        {
            get
            {
                // Null for the dummy device. Otherwise it is built once from the definition's
                // description grid categories and cached.
                if (IsDummyDevice)
                    return null;

                if (_descriptionVM == null)
                {
                    var cats = ((LibraryElement)ModelAsElementObjectM.GetDefinition()).LibraryElementData.Categories.Where(pair => pair.Value is DescriptionGridCategory).Select(pair => pair.Value).OfType<DescriptionGridCategory>();
                    _descriptionVM = new DeviceDescriptionVM(this, cats);
                }
                return _descriptionVM;
            }
        }

        public IDeviceInterfaceVM DeviceInterface
        {
            get { return DeviceInterfaceVM; }
        }

        #endregion

        #region Constructors

        
        public LogicalDeviceVM(LogicalDeviceM model, Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap, bool isPreview) : 
            base(model, modelToViewModelMap, isPreview)
        {
            // Loading constructor. A master's signal table starts with the slaves already in the
            // model.
            IsRenamingAllowed = true;
            IsExpanded = true;
            if (DevType == LogicalDeviceTypeM.Master && !IsDummyDevice)
            {
                _signalTable = new SignalTableVM(this);
                // pridame vsetkych slavov do SignalTable
                foreach (var slave in SlaveChildren)
                {
                    SignalTable.AddSlaveDevice(slave);
                }
            }

            // Removes enum values whose library object no longer exists. It also resets a network
            // property to "None" when no network child of that kind exists.
            LoadNetworkProperties();

            if (ResourceChecker != null)
            {
                // Subscribed last, so resource changes made during construction reach no handler
                // on this device.
                ResourceChecker.ResourceCheckerChangedEvent += ResourceCheckerWasModifiedEvent;
            }
        }

        /// <summary>
        /// Kontruktor pouzity pre copy/paste
        /// </summary>
        public LogicalDeviceVM(DocumentVM parentDocVM, LogicalDeviceM model, Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap, bool addNewSheets, bool isPreview)
            : base(model, modelToViewModelMap, isPreview)
        {
            // Unlike the loading constructor, this one registers the device's resources, adds or
            // attaches sheets and forces a master's address to 0. The signal table of a pasted
            // master starts empty.
            IsRenamingAllowed = true;
            IsExpanded = true;
            if (DevType == LogicalDeviceTypeM.Master && !IsDummyDevice)
            {
                _signalTable = new SignalTableVM(this);
            }
            // Only masters and complexes fill the resource checker. AddNewResource is called here
            // without a null check, so these devices are expected to have one.
            if (DevType == LogicalDeviceTypeM.Master || DevType == LogicalDeviceTypeM.Complex)
            {
                UpdateFreeConnectorsForResourceChecker();

                // Pridame resourcy
                foreach (var res in ModelAsLogicalDeviceM.Resources.Where(res => res.IsAvailableFor(InstanceLogicalType)))
                {
                    // Only resources available for this instance's logical type are added.
                    ResourceChecker.AddNewResource(this.Model, res.Name, res.Type, res.Number, res.ConditionPropertyId, res.IsMultiUser,
                        res.SlotCanHaveOneUserPerDevice, res.DefragmentingAllowed, res.CustomSlotNames, true);
                }

                UpdateFreeEncoderCombinationsForResourceChecker();
            }
            // A cached complex profile brings its own terminal, wiring and functional sheets. They
            // are attached to the matching schemes of the target document instead of new empty
            // sheets. A scheme missing from the document skips its sheets. OnDropped clears the
            // cache afterwards.
            if (model.ComplexProfileCache != null)
            {
                var prCache = model.ComplexProfileCache;
                var sheetsToFill = new Dictionary<SchemeTypeM, IEnumerable<SheetM>>(3) {{SchemeTypeM.Terminal, prCache.TerminalSheets}, {SchemeTypeM.Wiring, prCache.WiringSheets}, {SchemeTypeM.Functional, prCache.FunctionalSheets}};
                foreach (var sTF in sheetsToFill)
                {
                    SchemeVM sVM = parentDocVM.GetSchemeChildByType(sTF.Key);
                    if (sVM != null)
                    {
                        foreach (var sheetM in sTF.Value)
                        {
                            sVM.AttachChild(new SheetVM(sheetM, modelToViewModelMap), false);
                        }
                    }
                }
            }
            else
            {
                // Without a cache, sheets are added only on request. A master gets one in every
                // scheme; a complex gets one in every scheme except Network.
                if (addNewSheets)
                {
                    if (DevType == LogicalDeviceTypeM.Master)
                    {
                        AddOneSheetToEachScheme(parentDocVM);
                    }
                    else if (DevType == LogicalDeviceTypeM.Complex)
                    {
                        AddOneSheetToEachScheme(parentDocVM, SchemeTypeM.Network);
                    }
                }
            }

            LoadNetworkProperties();

            // A pasted master always takes address 0, matching the rule in OnPropertyChanging.
            if (DevType == LogicalDeviceTypeM.Master && HasDynamicProperty("IDP_LogDevAddr"))
                this["IDP_LogDevAddr"] = 0;

            if (ResourceChecker != null)
            {
                ResourceChecker.ResourceCheckerChangedEvent += ResourceCheckerWasModifiedEvent;
            }
        }

        #endregion

        #region PublicMethods

        /// <summary>
        /// Type word followed by an address. An SMMC master (global network mode) shows
        /// IDP_LogSMMCMasterAddr, slaves and complexes show IDP_LogDevAddr, and a regular master
        /// shows none. Example: a slave at address 2 gives "&lt;slave word&gt; 2". For a type
        /// outside the three cases, the postfix starts with a space when an address is added.
        /// </summary>
        public string GetNamePostfix()
        {
            string postFix = "";
            switch (DevType)
            {
                case LogicalDeviceTypeM.Master:
                    postFix = LocalizationMgr.GetString("IDS_Master");
                    break;
                case LogicalDeviceTypeM.Slave:
                    postFix = LocalizationMgr.GetString("IDS_Slave");
                    break;
                case LogicalDeviceTypeM.Complex:
                    postFix = LocalizationMgr.GetString("IDS_Complex");
                    break;
                default:
                    break;
            }

            DocumentVM doc = this.RootDocument;
            // Without a document, a master always counts as regular.
            bool isRegularDevice = DevType == LogicalDeviceTypeM.Master && (doc == null || doc.IsGlobalNetworkMode == false);
            bool isSMMCDevice = DevType == LogicalDeviceTypeM.Master && doc != null && doc.IsGlobalNetworkMode == true;

            if (isSMMCDevice && HasDynamicProperty("IDP_LogSMMCMasterAddr"))
            {
                postFix += " " + this["IDP_LogSMMCMasterAddr"];
            }
            else if (!isRegularDevice && HasDynamicProperty("IDP_LogDevAddr"))
            {
                postFix += " " + this["IDP_LogDevAddr"];
            }

            return postFix;
        }

        public override bool GetCanWrite(User user)
        {
            // A locked device is never writable, whatever the user's rights.
            return base.GetCanWrite(user) && IsLocked == false;
        }

        public override void OnLoaded()
        {
            base.OnLoaded();

            // The browser folders are built here rather than in the constructor. The functional
            // folder reaches the document through ParentDocumentVM.
            CreateBrowserStructure();
            RefreshSupportedChildrenLogTypesForLibrary();

            // The dummy master gets no resource refresh.
            if ((DevType == LogicalDeviceTypeM.Master && !IsDummyDevice) || DevType == LogicalDeviceTypeM.Complex)
            {
                UpdateFreeConnectorsForResourceChecker();
                UpdateFreeEncoderCombinationsForResourceChecker();
            }
        }

        public IEnumerable<LogicalConnectorVM> GetDeviceConnectors(bool goThroughSlaves = true)
        {
            // Own connectors first, then each slave's, recursively. The sequence is concatenated
            // lazily, so it reflects the state at enumeration time.
            IEnumerable<LogicalConnectorVM> connectors = LogicalConnectorsVM;
            if (goThroughSlaves)
            {
                foreach (var slave in SlaveChildren)
                {
                    var slaveConnectors = slave.GetDeviceConnectors(goThroughSlaves);
                    connectors = connectors.Concat(slaveConnectors);
                }
            }
            return connectors;
        }

        public IEnumerable<LogicalConnectorVM> GetFreeDeviceConnectors(LogicalConnectorVM forConnector = null, bool goThroughSlaves = true)
        {
            // Without forConnector, the result is enabled, unoccupied connectors. With it, the
            // result is the connectors forConnector can connect with. Slaves are searched
            // recursively in the same way.
            IEnumerable<LogicalConnectorVM> connectors = forConnector == null ?
                LogicalConnectorsVM.Where(con => !con.IsOccupied && con.IsEnabled) :
                LogicalConnectorsVM.Where(con => forConnector.CanConnectWith(con, true));
            if (goThroughSlaves)
            {
                foreach (var slave in SlaveChildren)
                {
                    var slaveConnectors = slave.GetFreeDeviceConnectors(forConnector, goThroughSlaves);
                    connectors = connectors.Concat(slaveConnectors);
                }
            }
            return connectors;
        }

        public IEnumerable<LogicalConnectorVM> GetFreeDeviceConnectors2(LogicalConnectorVM forConnector = null, bool goThroughSlaves = true)
        {
            IEnumerable<LogicalConnectorVM> connectors = forConnector == null ?
                LogicalConnectorsVM.Where(con => !con.IsOccupied && con.IsEnabled) :
                LogicalConnectorsVM.Where(con => forConnector.CanConnectWith(con, true));
            if (goThroughSlaves)
            {
                foreach (var slave in SlaveChildren)
                {
                    var slaveConnectors = slave.GetFreeDeviceConnectors(forConnector, goThroughSlaves);
                    connectors = connectors.Concat(slaveConnectors);
                }
            }
            return connectors;
        }

        public IEnumerable<LogicalConnectorVM> GetOccupiedConnectorsOfType(string signalType, bool goThroughSlaves = true)
        {
            // Enabled connectors of signalType that are linked. The recursive call uses the
            // default, so deeper slaves are always searched.
            IEnumerable<LogicalConnectorVM> connectors = LogicalConnectorsVM.Where(con => con.IsEnabled && con.SignalType == signalType && con.LinkedConnectorVM != null);
            if (goThroughSlaves)
            {
                foreach (var slave in SlaveChildren)
                {
                    var slaveConnectors = slave.GetOccupiedConnectorsOfType(signalType);
                    connectors = connectors.Concat(slaveConnectors);
                }
            }
            return connectors;
        }

        public LogicalConnectorVM GetConnectorByGuid(Guid id)
        {
            // Own connectors first, then slaves depth first. Null when no connector has the id.
            var connector = LogicalConnectorsVM.FirstOrDefault(con => con.Id == id);
            if (connector == null)
            {
                foreach (var child in SlaveChildren)
                {
                    connector = child.GetConnectorByGuid(id);
                    if (connector != null)
                        return connector;
                }
            }
            return connector;
        }

        public override void OnLogicalLinkedConnectorChanged(LogicalConnectorVM changedConnector, LogicalConnectorVM oldLinkedConnector)
        {
            // reload enumov selectedItems
            IEnumerable<LogicalItemVM> changedItems = this.ChildrenVMReadOnly.OfType<LogicalItemVM>().Where(child => child.IsSelected);
            // changedItems is a lazy query over the selected direct logical items. It is evaluated
            // again at Any() below, against the selection at that moment.
            foreach (var child in changedItems)
            {
                child.ReloadSignalEnumsProperties();
                
            }
            // An EMU change reloads the EMU enums of every descendant on a master or complex. This
            // is skipped while a document is opening.
            if (changedConnector.SignalType == "EMU" && (DevType == LogicalDeviceTypeM.Master || DevType == LogicalDeviceTypeM.Complex) && !DocumentVM.IsOpening)
            {
                var allLogicalItems = this.GetAllDescendantsAs<LogicalItemVM>();
                foreach (var logItem in allLogicalItems)
                {
                    logItem.ReloadEMUSignalEnumsProperties(false, changedConnector);
                }
            }
            // refresh PropertyGrid
            DocumentVM doc = RootDocument;
            if (changedItems.Any() && doc != null)
            {
                doc.UpdatePropertyGrid();
            }
            UpdateFreeConnectorsForResourceChecker();

            // A slave passes the change to its master, so the master refreshes its own items and
            // free connector counts as well.
            LogicalDeviceVM masterDev = RootAsMasterDevice;
            if (DevType == LogicalDeviceTypeM.Slave && masterDev != null)
            {
                masterDev.OnLogicalLinkedConnectorChanged(changedConnector, oldLinkedConnector);
            }
        }

        public bool IsLocalNetworkSchemeEnabled()
        {
            // False when the property is missing; a non-bool value throws on the cast.
            return HasDynamicProperty("IDP_Local_Network_Enabled") && (bool)this["IDP_Local_Network_Enabled"];
        }

        public bool IsNetworkEnabled(string networkKind)
        {
            // A network property is either a bool switch or an enum in which "None" means off. Any
            // other value type, or no property, counts as off.
            string name = NetworkVM.GetNetworkPropertyName(networkKind);
            if (HasDynamicProperty(name))
            {
                if (this[name] is bool)
                {
                    return (bool)this[name];
                }
                else
                {
                    string valueToDispValue;
                    if ((valueToDispValue = this[name] as string) != null)
                    {
                        return valueToDispValue != "None";
                    }
                }
            }
            return false;
        }

        public bool IsNetworkSupported(string networkKind)
        {
            return ModelAsLogicalDeviceM.IsNetworkSupported(networkKind);
        }

        public void SetNetworkEnabled(string networkKind, bool enabled)
        {
            string name = NetworkVM.GetNetworkPropertyName(networkKind);
            // Only bool switches are written; enum-type network properties are left as they are.
            if (HasDynamicProperty(name) && this[name] is bool)
            {
                this[name] = enabled;
            }
        }

        public void AddOneSheetToEachScheme(DocumentVM parentDocVM, params SchemeTypeM[] exceptionTypes)
        {
            // exceptionTypes lists the schemes that get no sheet. Schemes missing from the
            // document are skipped. The order is terminal, wiring, functional, network.
            if (!exceptionTypes.Contains(SchemeTypeM.Terminal))
            {
                var scheme = parentDocVM.GetSchemeChildByType(SchemeTypeM.Terminal);
                if (scheme != null)
                {
                    scheme.AddSheet(this);
                }
            }
            if (!exceptionTypes.Contains(SchemeTypeM.Wiring))
            {
                var scheme = parentDocVM.GetSchemeChildByType(SchemeTypeM.Wiring);
                if (scheme != null)
                {
                    scheme.AddSheet(this);
                }
            }
            if (!exceptionTypes.Contains(SchemeTypeM.Functional))
            {
                var scheme = parentDocVM.GetSchemeChildByType(SchemeTypeM.Functional);
                if (scheme != null)
                {
                    scheme.AddSheet(this);
                }
            }
            if (!exceptionTypes.Contains(SchemeTypeM.Network))
            {
                var scheme = parentDocVM.GetSchemeChildByType(SchemeTypeM.Network);
                if (scheme != null)
                {
                    scheme.AddSheet(this);
                }
            }
        }

        public IEnumerable<SheetVM> GetMySheets()
        {
            DocumentVM doc = RootDocument;
            // Null without a document, whereas GetAllMySheets returns an empty list.
            if (doc == null)
                return null;

            return doc.VisualTreeVM.GetAllDescendantsShallow(elem => elem is SheetVM && ((SheetVM)elem).Owner == this).Cast<SheetVM>();
        }

        public IEnumerable<SheetVM> GetAllMySheets()
        {
            // Only sheets that are direct children of a scheme are found.
            List<SheetVM> sheets = new List<SheetVM>();
            DocumentVM doc = RootDocument;
            if (doc == null)
                return sheets;

            foreach (var scheme in doc.VisualTreeVM.ChildrenVMReadOnly.OfType<SchemeVM>())
            {
                sheets.AddRange(scheme.ChildrenVMReadOnly.OfType<SheetVM>().Where(sheet => sheet.Owner == this));
            }
            return sheets;
        }

        public override bool OnDropped(IDictionary<string, object> customParams, bool autoConnectLogConnectors = true)
        {
            // Browser folders, free connectors and preferred connector links are set up before the
            // base drop handling runs.
            CreateBrowserStructure();
            UpdateFreeConnectorsForResourceChecker();
            AutoConnectAllPreferredConnectors();

            bool result = base.OnDropped(customParams, autoConnectLogConnectors);

            // The profile cache is used once. After the drop it is cleared, and the sheets
            // attached from it by the paste constructor are loaded.
            if (ModelAsLogicalDeviceM.ComplexProfileCache != null)
            {
                ModelAsLogicalDeviceM.ComplexProfileCache = null;

                foreach (var sceme in RootDocument.VisualTreeVM.ChildrenVMReadOnly.OfType<SchemeVM>())
                {
                    foreach (var sheetVM in sceme.SheetsVM.Where(sheet => sheet.Owner == this))
                    {
                        sheetVM.OnLoaded();
                    }
                }
            }

            // Refreshed last, after the base drop and the sheet loading.
            RefreshSupportedChildrenLogTypesForLibrary();

            return result;
        }

        /// <summary> For the dummy device the terminal scheme is brought into view, unless a terminal or wiring scheme is already active </summary>
        public override void BringToView()
        {
            if (this.IsDummyDevice == true)
            {
                // doc is used without a null check, so the dummy device is expected to belong to a
                // document.
                var doc = this.RootDocument;
                bool isScemeToGo = doc.ActiveSchemeVM == null || (doc.ActiveSchemeVM != null && doc.ActiveSchemeVM.SchemeType != SchemeTypeM.Terminal && doc.ActiveSchemeVM.SchemeType != SchemeTypeM.Wiring);
                if (isScemeToGo == true)
                {
                    var toSceme = doc.GetSchemeChildByType(SchemeTypeM.Terminal);
                    if (toSceme != null && toSceme.IsVisible == true)
                    {
                        toSceme.BringToView();
                    }
                }
            }
            else
                base.BringToView();
        }

        // emitovat OnChildMoved...()
        protected override void OnChildrenMoved(IEnumerable<ObjectVM> newItems)
        {
            base.OnChildrenMoved(newItems);

            if (newItems != null)
            {
                // Only the first SD-Bus group among the moved items is told that it moved.
                var sdBusGroup = newItems.OfType<LogicalSDBusGroupVM>().FirstOrDefault();
                if (sdBusGroup != null)
                {
                    sdBusGroup.OnMovedInParentChildren();
                }
            }
        }

        public override void OnLanguageChanged()
        {
            base.OnLanguageChanged();
            foreach (var browserFolder in BrowserFoldersReadOnly)
            {
                browserFolder.OnLanguageChanged();
            }
        }

        /// <summary>
        /// Prida adresu symbolu do connektorov,
        /// </summary>
        public void AssignSymbolAddressForConnectors()
        {
            List<VisualConnectorVM> connectors = GetAllConnectorVMsAccordingScheme(SchemeTypeM.Wiring);
            foreach (var conn in connectors)
            {
                // Only connectors with an empty symbol address are filled, so addresses already
                // set are kept. When the linked connector has a wiring visual, it gets the same
                // name.
                if (conn.LogicalConnectorVM != null && string.IsNullOrEmpty(conn["IDP_Symbol_Address"] as string))
                {
                    string symtoolName = conn.LogicalConnectorVM.Name;
                    conn["IDP_Symbol_Address"] = symtoolName;
                    if (conn.LogicalConnectorVM.LinkedConnectorVM != null && conn.LogicalConnectorVM.LinkedConnectorVM.VisualWiringConnectorVM != null)//ak je napojena vlastnost na druhy pripoj tak aj tam
                        conn.LogicalConnectorVM.LinkedConnectorVM.VisualWiringConnectorVM["IDP_Symbol_Address"] = symtoolName;
                }
            }
        }

        public bool CanAttachChildTyType(LogicalElementVM childLogE)
        {
            // Checked by substring in this order. A master never takes a master. Slave, complex
            // and peripheral types must be in the supported lists. Everything else, including
            // functional blocks and networks, is allowed.
            var logType = childLogE.InstanceLogicalType;
            if (logType.Contains("MasterDevice"))
            {
                return false;
            }
            else if (logType.Contains("SlaveDevice"))
            {
                return GetSupportedSlaveChildren().Contains(logType);
            }
            else if (logType.Contains("ComplexDevice"))
            {
                return GetSupportedComplexChildren().Contains(logType);
            }
            else if (childLogE.IsPeripheral)
            {
                return GetSupportedPeripheralChildren().Contains(logType);
            }
            else if (Constants.IsFunctionalBlock(logType))
            {
                return true;
            }
            else if (logType.Contains("Network"))
            {
                return true;
            }

            return true;
        }

        public void OnGlobalNetworkModeChanged()
        {
            // updatnut kontext menu devu
            this.UpdateContextMenu();
            // updatnut kontext menu connektorov
            foreach (VisualElementVM child in VisualElementsVM)
            {
                child.UpdateContextMenu();
            }
        }

        public void Lock(string password, string lockedBy)
        {
            // OldPassword goes through Undo, so undoing the lock restores the previous value.
            // IsLocked follows the model's HashedPassword.
            OldPassword = password;
            this.ModelAsLogicalDeviceM.SetPassword(password, lockedBy);
            // IsLocked reaches OnPropertyChanged, which raises CanWrite and notifies every scheme.
            RaisePropertyChanged("IsLocked");
            RaisePropertyChanged("LockedBy");
            foreach (var visItem in VisualItemsVM)
            {
                visItem.OnLockedChanged();
            }
        }

        public bool UnLock(string password)
        {
            // A wrong password changes nothing and returns false.
            if (!this.ModelAsLogicalDeviceM.ValidatePassword(password))
            {
                return false;
            }
            this.ModelAsLogicalDeviceM.ResetPassword();
            RaisePropertyChanged("IsLocked");
            RaisePropertyChanged("LockedBy");
            foreach (var visItem in VisualItemsVM)
            {
                visItem.OnLockedChanged();
            }
            return true;
        }

        public void setHide(bool val)
        {
            // Raising IsHide makes OnPropertyChanged raise CanWrite too.
            this.ModelAsLogicalDeviceM.SetHide(val);
            RaisePropertyChanged("IsHide");
        }

        public bool ValidatePassword(string password)
        {
            return ModelAsLogicalDeviceM.ValidatePassword(password);
        }

        public IEnumerable<EncoderCombinationM> GetValidEncoderCombinations()
        {
            if (ModelAsLogicalDeviceM.EncoderCombinations == null)
                return Enumerable.Empty<EncoderCombinationM>();
            // A combination is valid when its true-condition property, if named, exists and is
            // true, and its false-condition property, if named, exists and is false. A named
            // property that is missing makes the combination invalid. A non-bool value throws on
            // the cast.
            return ModelAsLogicalDeviceM.EncoderCombinations.Where(comb => 
                (String.IsNullOrEmpty(comb.PropertyValueIsTrueId) || (HasProperty(comb.PropertyValueIsTrueId) && (bool)this[comb.PropertyValueIsTrueId])) && 
                (String.IsNullOrEmpty(comb.PropertyValueIsFalseId) || (HasProperty(comb.PropertyValueIsFalseId) && ((bool)this[comb.PropertyValueIsFalseId]) == false)));
        }

        public IEnumerable<EncoderCombinationM> GetValidEncoderCombinationsWithFreeDevConnectors(LogicalItemVM ignoreEncoderCobConnectors = null)
        {
            // Lazy iterator over this device's own connectors only. A combination is dropped when
            // any of its device connectors is linked into an encoder combination item other than
            // ignoreEncoderCobConnectors. A connector that is not found on this device does not
            // block the combination.
            var combs = GetValidEncoderCombinations();
            foreach (var comb in combs)
            {
                bool allConnectorsAreOK = true;
                foreach (var con in comb.Connections)
                {
                    // Item3 of a connection is the device connector's library id.
                    string devConnectorId = con.Item3;
                    LogicalConnectorVM connector = LogicalConnectorsVM.FirstOrDefault(c => c.LibraryId == devConnectorId);
                    if (connector != null && connector.LinkedConnectorVM != null)
                    {
                        LogicalEncoderCombItemVM occupyingEncCombItem = connector.LinkedConnectorVM.GetFirstAncestorAs<LogicalEncoderCombItemVM>();
                        if (occupyingEncCombItem != null && (ignoreEncoderCobConnectors == null || ignoreEncoderCobConnectors != occupyingEncCombItem))
                        {
                            allConnectorsAreOK = false;
                            break;
                        }
                    }
                }
                if (allConnectorsAreOK)
                    yield return comb;
            }
        }

        public IEnumerable<EncoderCombinationM> GetAllEncoderCombinations()
        {
            if (ModelAsLogicalDeviceM.EncoderCombinations == null)
                return Enumerable.Empty<EncoderCombinationM>();
            return ModelAsLogicalDeviceM.EncoderCombinations;
        }

        public uint GetStartMXAddressIndex()
        {
            // Returns 193 only when Fieldbus is enabled, exactly one Fieldbus network child
            // exists, its IDP_Usage is "Safe" or "Both", and IDP_DoNotShiftMX is not true. Every
            // other case returns 1.
            if (IsNetworkEnabled("Fieldbus")== false)
                return 1;
            var fieldBus = this.ChildrenVM.OfType<NetworkVM>().Where(network => network.NetworkKind == "Fieldbus");
            if (fieldBus.Count() != 1)
                return 1;
            NetworkVM oFieldBus = fieldBus.FirstOrDefault();
            if (oFieldBus == null)
                return 1;
            if (oFieldBus.HasDynamicProperty("IDP_Usage") == false)
                return 1;
            string usage = oFieldBus["IDP_Usage"] as string;
            bool noShifting = false;
            if (oFieldBus.HasDynamicProperty("IDP_DoNotShiftMX"))
                noShifting = (bool)oFieldBus["IDP_DoNotShiftMX"];
            if (String.IsNullOrEmpty(usage))
                return 1;
            if (noShifting == true)
                return 1;// FBusy ktore maju zakazane iterovat necaj zacinaju na F00, ine sysfbus typu safe, alebo both alebo vubec FB zacinaju uz na F30
            if (usage != "Safe" && usage != "Both")
                return 1;
            return 193;
        }

        public uint GetTimeMonitoredCount()
        {
            // 0 when the device has no such resource. The resource checker is used without a null
            // check. GetTimeMonitoredFCount follows the same rule.
            var timeMonitoredResource = this.ResourceChecker.GetResource("TimeMonitored");
            if (timeMonitoredResource == null)
                return 0;

            return (uint)timeMonitoredResource.GetNumberOfAllSlots();
        }

        public uint GetTimeMonitoredFCount()
        {
            var timeMonitoredFResource = this.ResourceChecker.GetResource("TimeMonitoredF");
            if (timeMonitoredFResource == null)
                return 0;

            return (uint)timeMonitoredFResource.GetNumberOfAllSlots();
        }

        public uint GetMEACount()
        {
            // Falls back to 2, not 0 as the time-monitored counts do, when there is no MEA
            // resource.
            var meaResource = this.ResourceChecker.GetResource("MEA");
            if (meaResource == null)
                return 2;

            return (uint)meaResource.GetNumberOfAllSlots();
        }
        #endregion

        #region ProtectedMethods

        internal override string GetValidationResults(bool iterateOverChildren = true)
        {
            // The result is the base result for this device alone, then '*', then the names of
            // descendants with results, one per line. Example: an empty base and one child In1
            // with results give "*In1" plus a newline.
            var sb = new StringBuilder(base.GetValidationResults(false));

            sb.Append('*');

            var descendants = GetAllDescendantsAs<ElementObjectVM>().Where(t => !String.IsNullOrWhiteSpace(t.GetValidationResults()));

            string childrenValidationMessage =
                string.Join(
                    Environment.NewLine,
                    descendants.Select(t => t.Name));
            if (!String.IsNullOrWhiteSpace(childrenValidationMessage))
                sb.AppendLine(childrenValidationMessage);

            // A lone '*' means nothing was found and gives an empty string.
            if (sb.ToString() == '*'.ToString())
                return string.Empty;

            return sb.ToString();
        }

        public override void UpdateLocalProperties()
        {
            foreach (var child in VisualElementsVM)
            {
                child.UpdateProperties(false);
            }
            this.UpdatePropertyDependences();
            this.EvaluateProperties();
            this.UpdatePropertyOverrides();
        }

        #endregion

        #region PrivateMethods

        private void ResourceCheckerWasModifiedEvent(object sender, ResourceCheckerM.ResourceEventArgs e)
        {
            // Added or removed resources, a condition turning true, or a disconnected user make
            // every direct logical child auto connect its requirements for the changed resources.
            // The library view and OnResourcesChanged are updated on every change.
            if (e.ContainsChange(ResourceCheckerM.ResourceCheckerChangeType.AddedResources)
                || e.ContainsChange(ResourceCheckerM.ResourceCheckerChangeType.ConditionChangedToTrue)
                || e.ContainsChange(ResourceCheckerM.ResourceCheckerChangeType.RemovedResources)
                || e.ContainsChange(ResourceCheckerM.ResourceCheckerChangeType.DisconnectedUser))
            {
                foreach (var child in ChildrenVMReadOnly.OfType<LogicalElementVM>())
                {
                    child.AutoConnectRequirements(true, e.ChangedResourcesNames, false, true, true);
                }
            }
            DocumentVM doc = RootDocument;
            if (doc != null
                && (doc.ActiveMasterDevice == this || doc.ActiveComplexDevice == this))
                doc.UpdateLibraryView();
            OnResourcesChanged(e.ChangedResourcesNames);
        }

        public bool IsPRFUsed()
        {
            var children = new List<ObjectVM>();
            // PRF counts as used when either a position reference or a safe matrix element exists;
            // matching is by LibraryId prefix. IsSMFUsed matches only the safe matrix.
            GetAllDescendants(children, (obj => ((obj is LogicalElementVM) && (((LogicalElementVM)obj).LibraryId.StartsWith("IDE_Position_Reference") || ((LogicalElementVM)obj).LibraryId.StartsWith("IDE_Safe_Matrix")))));
            return children.Any();
        }

        public bool IsSMFUsed()
        {
            var children = new List<ObjectVM>();
            GetAllDescendants(children, (obj => ((obj is LogicalElementVM) && (((LogicalElementVM)obj).LibraryId.StartsWith("IDE_Safe_Matrix")))));
            return children.Any();
        }

        public void SetExportTreeVM(ExportTreeVM exportTreeVM)
        {
            // At most one export tree child is kept. The old one is detached before the new one is
            // attached, and then the browser entry is rebuilt.
            if (ExportTreeVM != null)
                DetachChild(ExportTreeVM);
            AttachChild(exportTreeVM);
            RefreshExportTreeFolder();
        }

        protected override void OnPropertyChanging(string propertyName, object originalValue, ref object newValue)
        {
            // Assigning originalValue to newValue cancels the change; every refusal below works
            // this way.
            base.OnPropertyChanging(propertyName, originalValue, ref newValue);

            if (propertyName.StartsWith("NETWORK_"))
            {
                if (propertyName == NetworkVM.GetNetworkPropertyName("Complex"))
                {
                    // The complex switch is an enum whose value "None" means off. Turning it off
                    // while complex devices exist asks first. Yes deletes every complex device and
                    // complex network (lists are copied with ToList because DoDelete changes the
                    // children). Anything else keeps the old value.
                    bool isOn = ((string)newValue) != "None";
                    if (!isOn && ComplexChildren.Any())
                        {
                            MessageBoxResult result = SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Delete_Complex_Devices", "IDS_Warning",
                                MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                            if (result == MessageBoxResult.Yes)
                            {
                                // zmazat vsetky komplexy
                                foreach (var cpxDev in ComplexChildren.ToList())
                                {
                                    cpxDev.DoDelete();
                                }
                                // zmazat complex siete
                                foreach (var networkVM in ChildrenVMReadOnly.OfType<NetworkVM>().Where(net => net.NetworkKind == "Complex").ToList())
                                {
                                    networkVM.DoDelete();
                                }
                            }
                            else
                            {
                                newValue = originalValue;
                            }
                        }
                }
                else if (propertyName == NetworkVM.GetNetworkPropertyName("Decentral"))
                {
                    // The decentral and SD-Bus switches are bools and follow the same
                    // confirm-or-revert rule. The SD-Bus confirmation deletes only the SD-Bus
                    // groups.
                    bool isEnabled = (bool)newValue;
                    if (!isEnabled && DecentralSlaveChildren.Any())
                    {
                        MessageBoxResult result = SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Delete_Decentral_Devices", "IDS_Warning", 
                            MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                        if (result == MessageBoxResult.Yes)
                        {
                            // zmazat desetral slaves
                            foreach (var descentralDev in DecentralSlaveChildren.ToList())
                            {
                                descentralDev.DoDelete();
                            }
                            // zmazat decentral siete
                            foreach (var networkVM in ChildrenVMReadOnly.OfType<NetworkVM>().Where(net => net.NetworkKind == "Decentral").ToList())
                            {
                                networkVM.DoDelete();
                            }
                        }
                        else
                        {
                            newValue = originalValue;
                        }
                    }
                }
                else if (propertyName == NetworkVM.GetNetworkPropertyName("SD-Bus"))
                {
                    bool isEnabled = (bool)newValue;
                    if (!isEnabled && ChildrenVM.OfType<LogicalSDBusGroupVM>().Any())
                    {
                        MessageBoxResult result = SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Delete_SDBus_Groups", "IDS_Warning", 
                            MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                        if (result == MessageBoxResult.Yes)
                        {
                            // zmazat SDBusGroups
                            foreach (var sdGroup in ChildrenVM.OfType<LogicalSDBusGroupVM>().ToList())
                            {
                                sdGroup.DoDelete();
                            }
                        }
                        else
                        {
                            newValue = originalValue;
                        }
                    }
                }
            }
            else if (propertyName == "IDP_Axis_Count")
            {
                // Setting the first value, from an empty original, never warns. Later changes warn
                // only when this device owns an encoder combination on its master or complex, and
                // any answer but Yes reverts. The parent master or complex is used without a null
                // check.
                string orgValue = (string)originalValue;
                // Warning dialog, pri hocicom zmenene Axis count
                if (string.IsNullOrEmpty(orgValue) == false)
                {
                    LogicalDeviceVM masterDevice = this.GetParentMasterOrComplexDevice();
                    var acs = masterDevice.ChildrenVMReadOnly.OfType<LogicalEncoderCombItemVM>();
                    var logicalEncoderComb = acs.Where(encoderCombItem => encoderCombItem.GetAxisOwnerDevice() == this);
                    if (logicalEncoderComb.Any())
                    {
                        MessageBoxResult result = SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Axis_Count_Changing_Warning", "IDS_Warning",
                            MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                        if (result != MessageBoxResult.Yes)
                        {
                            newValue = originalValue;
                        }
                    }   
                }
            }
            else if (propertyName == "IDP_LogDevAddr")
            {
                // A master is always forced to 0. A slave with a parent must stay in 1..the
                // parent's slave count, otherwise the old value is kept. Example: with 3 slaves, 0
                // and 4 are refused. Values that are not int pass unchanged.
                if (newValue is int)
                {
                    int addr = (int)newValue;
                    if (IsMaster)
                    {
                        if (addr != 0)
                        {
                            newValue = 0;// master je vzdy na nule
                        }
                    }
                    else if (IsSlave)
                    {
                        LogicalDeviceVM parentDevice = this.ParentDeviceVM;
                        if (parentDevice != null)
                        {
                            if (addr < 1)
                            {
                                newValue = originalValue;
                            }
                            else if (addr > parentDevice.SlaveChildren.Count())
                            {
                                newValue = originalValue;
                            }
                        }
                    }
                }
            }
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            // When the device becomes selected, the encoder combination enums are reloaded before
            // the base handling runs, but never during undo or redo.
            if (propertyName == "IsSelected")
            {
                if (IsSelected == true)
                {
                    if (UndoRoot.Current.IsUndoingOrRedoing == false) // Toto tu musi byt !!!!
                    {
                        ReloadEncoderCombinationsProperties();
                    }
                }
            }

            base.OnPropertyChanged(propertyName);

            // During undo or redo none of the follow-up updates below run; undo restores those
            // states itself.
            if (UndoRoot.Current.IsUndoingOrRedoing)
                return;

            switch (propertyName)
            {
                case "IsSelected":
                    if (!IsSelected)
                    {
                        foreach (var child in BrowserFoldersReadOnly)
                        {
                            child.IsSelected = false;
                            child.DeselectSubFolders();
                        }
                    }
                    break;
                case "Name":
                    foreach (var sheet in GetAllMySheets())
                    {
                        sheet.OnOwnerNameChanged();
                    }
                    break;
                case "IsLocked":
                    RaisePropertyChanged("CanWrite");
                    break;
                case "IsHide":
                    RaisePropertyChanged("CanWrite");
                    break;
            }

            if (propertyName == "CanRead" || propertyName == "CanWrite" || propertyName == "CanLink")
            {
                // tato vizualna zmena sa hlasi vsetkym, a to kvoli jej vplyvu na ine vizualy
                foreach (var schemeItem in SafePlcApi.Current.MainVM.DocVM.Schemes)
                {
                    schemeItem.RaisePropertyChangedPublic(propertyName);
                }
            }
        }

        protected override void OnDynamicPropertyChanged(string propertyName)
        {
            base.OnDynamicPropertyChanged(propertyName);
            // Preview instances never react to property changes.
            if (IsPreview == true)
                return;
            LogicalDeviceM logDevM = ModelAsLogicalDeviceM;
            // Properties listed by the model reload the combination enums and refresh the free
            // combinations of the owning master or complex.
            if (logDevM.PropertiesForReloadEncoderCombs != null && logDevM.PropertiesForReloadEncoderCombs.Contains(propertyName))
            {
                ReloadEncoderCombinationsProperties();
                LogicalDeviceVM masterDevice = GetParentMasterOrComplexDevice();
                if (masterDevice != null)
                    masterDevice.UpdateFreeEncoderCombinationsForResourceChecker();
            }
            if (propertyName.StartsWith("NETWORK_"))
            {
                var propEnum = logDevM.Property(propertyName) as PropertyEnum;
                if (propEnum != null)
                {
                    string newValue = propEnum.ValueEnum;
                    // A network property holds the library id of its network. If a child already
                    // has that id, nothing changes. Otherwise every network of that kind is
                    // deleted and, unless the value is "None", the new one is dropped onto the
                    // active sheet at (0,0) with this device as target. Without an active sheet
                    // nothing is dropped.
                    bool deviceAlreadyPlaced = (newValue != "None") && NetworkChildren.Any(net => net.LibraryId == newValue);
                    if (deviceAlreadyPlaced == false)
                    {
                        // Example: "NETWORK_SD-Bus" gives the kind "SD-Bus".
                        string networkKind = propertyName.Substring("NETWORK_".Length);
                        // remove all network asociated with this property
                        var networkVMsToRemove = NetworkChildren.ToList().Where(networkVM => networkVM.NetworkKind == networkKind);
                        foreach (var networkVM in networkVMsToRemove)
                        {
                            networkVM.DoDelete();
                        }
                        // drop new network
                        if (newValue != "None")
                        {
                            string qualifierFound = null;
                            var foundObj = SafePlcApi.Current.LibraryProvider.GetParsedLibraryObject(newValue, ref qualifierFound);
                            if (foundObj != null)
                            {
                                DocumentVM doc = RootDocument;
                                if (doc != null && doc.ActiveSheetVM != null)
                                {
                                    doc.ActiveSheetVM.DoLibraryDrop(foundObj.Id, new Point(), false, null, this);
                                }
                            }
                        }
                    }
                }

                // dynamicke tu aktualizuj browser
                if (propertyName == NetworkVM.GetNetworkPropertyName("Complex"))
                {
                    bool isEnabled = IsNetworkEnabled("Complex");
                    var cFolder = GetComplexFolder();
                    if (cFolder != null)
                        cFolder.IsVisibleInBrowser = isEnabled;
                }
                else if (propertyName == NetworkVM.GetNetworkPropertyName("Decentral"))
                {
                    RefreshSlavesFolder(false);
                }
                else if (propertyName == NetworkVM.GetNetworkPropertyName("SD-Bus"))
                {
                    RefreshPeripheralFolder(false);
                }
                else if (propertyName == NetworkVM.GetNetworkPropertyName("MasterToMaster"))
                {
                    UpdateContextMenu();
                    DocumentVM doc = RootDocument;
                    if (doc != null)
                        doc.UpdateSMMCAddresses();
                }
            }
            else if (propertyName.StartsWith("ENCODER_COMBINATIONS_AXIS_"))
            {
                var propEnum = logDevM.Property(propertyName) as PropertyEnum;
                if (propEnum != null)
                {
                    string axisNumberStr = propertyName.Substring("ENCODER_COMBINATIONS_AXIS_".Length);
                    int axisNumber;
                    
                    // The axis suffix is read as a decimal or hex number, and an unreadable suffix
                    // is ignored. Example: "ENCODER_COMBINATIONS_AXIS_2" gives axis 2.
                    if (MathUtils.TryParseIntegerOrHexNumber(axisNumberStr, out axisNumber) == false)
                        return;
                    string newValue = propEnum.ValueEnum;
                    LogicalEncoderCombItemVM encoderCombItemVM = GetCurrentEncoderCombinationForAxis(axisNumber);
                    // Choosing the combination that is already placed does nothing.
                    if (encoderCombItemVM != null && encoderCombItemVM.LibraryId == newValue)
                    {
                        return;
                    }
                    // Without a wiring visual of this device nothing is replaced. The new
                    // combination is placed where the old one was drawn, or else at (0,0) on this
                    // device's wiring sheet.
                    Point encoderItemTopLeftLoc = new Point();
                    VisualElementVM visualParentElementVM = GetVisualElementForSchemeType(SchemeTypeM.Wiring);
                    if (visualParentElementVM == null)
                    {
                        return;
                    }
                    SheetVM visualParentElementSheetVM = visualParentElementVM.ParentSheetVM;

                    if (encoderCombItemVM != null)
                    {
                        VisualElementVM visualose = encoderCombItemVM.GetVisualElementForSchemeType(SchemeTypeM.Wiring);
                        if (visualose != null)
                        {
                            encoderItemTopLeftLoc = visualose.AbsPos;
                            visualParentElementSheetVM = visualose.ParentSheetVM;
                        }
                        // The old combination item is deleted before the new one is dropped.
                        encoderCombItemVM.DoDelete();
                    }
                    if (newValue != "None")
                    {
                        var combObjCust = new Dictionary<string, object>(2) { { "DeviceToConnect", this }, { "Axis", axisNumber } };
                        visualParentElementSheetVM.DoLibraryDrop(newValue, encoderItemTopLeftLoc, false, combObjCust);
                    }

                    // reload enumov
                    this.ReloadEncoderCombinationsProperties();
                }
            }
            else if (propertyName == "IDP_Local_Network_Enabled")
            {
                DocumentVM doc = RootDocument;
                if (doc != null)
                    doc.LogicalTreeVM.RefreshNetworkSchemeVisibility();
            }
            else if (propertyName == "IDP_LogDevAddr")
            {
                // Names include the address, so they are raised again.
                RaiseAllNamesProperties();
                if (IsSlave)
                {
                    LogicalDeviceVM masterDevice = ParentDeviceVM;
                    if (masterDevice != null)
                    {
                        object val = this["IDP_LogDevAddr"];
                        if (val is Int32)
                        {
                            int newAddress = (Int32)val;
                            var slaves = masterDevice.SlaveChildren.ToList();
                            // A slave's address is its 1-based place among its master's slaves,
                            // and the browser order is moved to match. Example: with slaves A, B,
                            // C, setting B to 3 moves it after C, and setting it to 1 moves it
                            // before A. Addresses outside 1..count leave the order alone.
                            int oldIndex = slaves.IndexOf(this);
                            if (oldIndex >= 0 && newAddress != oldIndex + 1)
                            {
                                // Move the slave in the browser tree in front of, or after, the slave that currently holds the address.
                                int destinationIndex = newAddress - 1;
                                if (destinationIndex >= 0 && destinationIndex < slaves.Count)
                                {
                                    var destinationSlave = slaves[destinationIndex];
                                    if (destinationIndex > oldIndex)
                                        masterDevice.MoveChildAfterChild(this, destinationSlave);
                                    else
                                        masterDevice.MoveChildBeforeChild(this, destinationSlave);
                                    VisualUpdateDispatcher.Singleton.RaiseEvent(null, VisualUpdateDispatcher.EventSkipLogicalUpdate);
                                }
                            }
                        }
                    }
                }
            }
        }

        public override bool CanBeDeletedByUser
        {
            get
            {
                // The dummy device can never be deleted.
                return (IsDummyDevice == false && base.CanBeDeletedByUser);
            }
        }

        protected override void OnAttachedToParent()
        {
            base.OnAttachedToParent();
            var doc = RootDocument;

            // SMMC adress
            if(doc != null)
            {
                // A device that supports master-to-master communication follows the document's
                // global network mode when attached, and the SMMC addresses are recomputed.
                if(IsNetworkSupported("MasterToMaster"))
                {
                    SetNetworkEnabled("MasterToMaster", doc.IsGlobalNetworkMode);
                    doc.UpdateSMMCAddresses();
                }
            }

            // LogDevAdress
            if (IsSlave)
            {
                // An attached slave makes its parent reassign slave addresses (see
                // UpdateLogDevAdressesOfSlaves) and re-evaluate its properties.
                LogicalDeviceVM parentDev = ParentDeviceVM;
                if (parentDev != null)
                {
                    parentDev.UpdateLogDevAdressesOfSlaves();
                    parentDev.UpdateLocalProperties();
                }
            }
        }

        protected override void OnDetached(ObjectVM oldParent)
        {
            // The document and the parent are taken from oldParent. Remaining slaves are
            // renumbered, and a dialog is shown if any address changed.
            base.OnDetached(oldParent);

            // SMMC adresses
            DocumentVM doc = oldParent.RootDocument;
            if (doc != null)
            {
                doc.UpdateSMMCAddresses();
            }
            // LogDevAdress
            if (IsSlave)
            {
                LogicalDeviceVM parentDev = oldParent as LogicalDeviceVM;
                if (parentDev != null)
                {
                    parentDev.UpdateLogDevAdressesOfSlavesDet(true);
                    parentDev.UpdateLocalProperties();
                }
            }
        }

        protected override void OnDetachedWithoutComment(ObjectVM oldParent)
        {
            // Same as OnDetached, except that the renumbering never shows the dialog.
            base.OnDetached(oldParent);

            // SMMC adresses
            DocumentVM doc = oldParent.RootDocument;
            if (doc != null)
            {
                doc.UpdateSMMCAddresses();
            }
            // LogDevAdress
            if (IsSlave)
            {
                LogicalDeviceVM parentDev = oldParent as LogicalDeviceVM;
                if (parentDev != null)
                {
                    parentDev.UpdateLogDevAdressesOfSlavesDet(false);
                    parentDev.UpdateLocalProperties();
                }
            }
        }

        protected override void BeforeDelete()
        {
            base.BeforeDelete();

            DocumentVM doc = RootDocument;
            if (doc != null)
            {
                // An active master leaves no active device, and an active complex hands activity
                // back to its master. After that, every sheet this device owns is deleted.
                if (doc.ActiveMasterDevice == this)
                    doc.SetActiveDevices(null);
                else if (doc.ActiveComplexDevice == this)
                    doc.SetActiveDevices(RootAsMasterDevice);
            }

            foreach (SchemeVM scheme in RootDocument.VisualTreeVM.ChildrenVMReadOnly.OfType<SchemeVM>())
            {
                foreach (SheetVM sheet in scheme.SheetsVM.ToArray()) // !!!davame tam dávame ToArray() lebo odstraňujeme zo zoznamu
                {
                    if (sheet.Owner == this)
                    {
                        sheet.DoDelete();
                    }
                }
            }
        }

        public override string CheckChildForAttach(ObjectVM childVM)
        {
            // Returns null when the child may be attached, otherwise a localized reason. Only a
            // master can take networks or devices.
            string cantComment = base.CheckChildForAttach(childVM);
            if (cantComment != null)
                return cantComment;

            var childVMAsLogicalElementVM = childVM as LogicalElementVM;
            if (childVMAsLogicalElementVM != null && !CanAttachChildTyType(childVMAsLogicalElementVM))
                return LocalizationMgr.GetStringFormat("IDS_Error_Not_Possible_To_Attach_Child_With_Flag", childVMAsLogicalElementVM.InstanceLogicalType, Name);
            if (DevType != LogicalDeviceTypeM.Master)
            {
                if (childVM is NetworkVM || childVM is LogicalDeviceVM) // LogDev = Slave, Complex 
                {
                    return LocalizationMgr.GetStringFormat("IDS_Error_Slave_Or_Complex_Cannot_Have", childVM.Name);
                }
            }
            // Children the model already contains skip the network-enabled checks below.
            if (!Model.ChildrenM.Contains(childVM.Model)) // ak nieje child vo vnutri DevModelu
            {
                var devChild = childVM as LogicalDeviceVM;
                if (devChild != null)
                {
                    if (devChild.DevType == LogicalDeviceTypeM.Complex)
                    {
                        if (DevType != LogicalDeviceTypeM.Master)
                            return LocalizationMgr.GetString("IDS_Error_Complex_Can_Be_Only_On_Master");
                        if (IsNetworkEnabled("Complex") == false)
                            return LocalizationMgr.GetStringFormat("IDS_Error_Attach_Object_Network_Disabled", childVM.Name, "Complex");
                    }
                    if (devChild.IsDecentralSlave == true)
                    {
                        if (DevType != LogicalDeviceTypeM.Master)
                            return LocalizationMgr.GetString("IDS_Error_Decentral_Can_Be_Only_On_Master");
                        if (IsNetworkEnabled("Decentral") == false)
                            return LocalizationMgr.GetStringFormat("IDS_Error_Attach_Object_Network_Disabled", childVM.Name, "Decentral");
                    }
                }
                if (childVM is LogicalSDBusGroupVM && IsNetworkEnabled("SD-Bus") == false)
                    return LocalizationMgr.GetStringFormat("IDS_Error_Attach_Object_Network_Disabled", childVM.Name, "SD-Bus");
                var netChild = childVM as NetworkVM;
                if (netChild != null && IsNetworkEnabled(netChild.NetworkKind) == false)
                    return LocalizationMgr.GetStringFormat("IDS_Error_Attach_Object_Network_Disabled", netChild.Name, netChild.NetworkKind);
            }
            return null; // all is OK
        }

        protected override void OnChildAttached(ObjectVM attachedChild)
        {
            base.OnChildAttached(attachedChild);
            // Slaves attached while a document opens are skipped. Otherwise a new slave refreshes
            // the peripheral folder, because peripheral types include the slaves' own, and then
            // the signal table, free resources and library types.
            if (!DocumentVM.IsOpening && attachedChild is LogicalDeviceVM)
            {
                var slaveDev = attachedChild as LogicalDeviceVM;
                if (slaveDev.DevType == LogicalDeviceTypeM.Slave)
                {
                    RefreshPeripheralFolder();
                    if (SignalTable != null)
                    {
                        SignalTable.AddSlaveDevice(slaveDev);
                    }
                    UpdateFreeConnectorsForResourceChecker();
                    UpdateFreeEncoderCombinationsForResourceChecker();
                    RefreshSupportedChildrenLogTypesForLibrary();
                }
            }
        }

        protected override void OnChildDetached(ObjectVM deletedChild)
        {
            base.OnChildDetached(deletedChild);

            // Unlike attaching, detaching also runs while a document is opening.
            if (deletedChild is LogicalDeviceVM)
            {
                var slaveDev = deletedChild as LogicalDeviceVM;
                if (slaveDev.DevType == LogicalDeviceTypeM.Slave)
                {
                    RefreshPeripheralFolder();
                    if (SignalTable != null)
                    {
                        SignalTable.RemoveSlaveDevice(slaveDev);
                    }
                    UpdateFreeConnectorsForResourceChecker();
                    UpdateFreeEncoderCombinationsForResourceChecker();
                    RefreshSupportedChildrenLogTypesForLibrary();
                }
            }
        }

        protected override void OnChildrenChanged()
        {
            base.OnChildrenChanged();
            // The network folder shows only while there are network children.
            var browserNetworkFolder = GetNetworkFolder();
            if (browserNetworkFolder != null)
                browserNetworkFolder.IsVisibleInBrowser = NetworkChildren.Any();
        }

        // Updates the module addresses (LogDevAddress) of all slaves after a slave was added (OnAttachedToParent)
        private void UpdateLogDevAdressesOfSlaves()
        {
            const string addressProperty = "IDP_LogDevAddr";
            string[] rioModules = { "PSC1-E-37-14DI-4DO-2RO-RIO", "PSC1-E-38-14DI-4DO-10DIO-2RO-RIO" };
            string[] sdmModules = { "PSC1-E-21-SDM1", "PSC1-E-22-SDM1-2", "PSC1-E-23-SDM2", "PSC1-E-24-SDM2-2", "PSCBR-E-121-SDM1", "PSCBR-E-122-SDM1-2", "PSCBR-E-123-SDM2", "PSCBR-E-124-SDM2-2" };
            string[] inputModules = { "PSC1-E-31-12DI-10DIO", "PSC1-E-33-12DI-6DIO-4RO", "PSC1-E-131-12DI-10DIO", "PSC1-E-133-12DI-6DIO-4RO", "PSCBR-E-31-12DI-10DIO", "PSCBR-E-33-12DI-6DIO-8RO", "PSCBR-E-131-12DI-10DIO", "PSCBR-E-133-12DI-6DIO-8RO" };

            // firZero: some slave has address 0. twoSame: two slaves share an address. three:
            // index, in child order, of the slave to be addressed.
            bool firZero = false;
            bool twoSame = false;
            int three = 0;

            var SlavesChildrenS = SlaveChildren.ToArray();
            int slaveCount = SlavesChildrenS.Length;

            // three ends at the last slave with address 0. The duplicate search below runs
            // afterwards and overwrites it when a duplicate exists.
            for (var i = 0; i < slaveCount; i++)
            {
                if (SlavesChildrenS[i].HasDynamicProperty(addressProperty) && (int)SlavesChildrenS[i][addressProperty] == 0)
                {
                    firZero = true;
                    three = i;
                }
            }
            for (var i = 0; i < slaveCount; i++)
            {
                if (SlavesChildrenS[i].HasDynamicProperty(addressProperty))
                {
                    for (var j = 0; j < slaveCount; j++)
                    {
                        // The first duplicate pair found ends both loops. three becomes the later
                        // slave of that pair.
                        if ((int)SlavesChildrenS[i][addressProperty] == (int)SlavesChildrenS[j][addressProperty] && i != j)
                        {
                            twoSame = true;
                            three = j;
                            i = slaveCount;
                            j = i;
                        }
                    }
                }
            }

            // RIO modules which already have an address
            int aktivIndexcounter = 0;
            // aktivIndexcounter counts RIO slaves that already hold a non-zero address;
            // aktivCountS counts the same for SDM slaves.
            for (var i = 0; i < slaveCount; i++)
            {
                if (rioModules.Contains(SlavesChildrenS[i].DefaultNameIDS) && (int)SlavesChildrenS[i][addressProperty] != 0)
                    aktivIndexcounter++;
            }
            // SDM modules which already have an address
            int aktivCountS = 0;
            for (var i = 0; i < slaveCount; i++)
            {
                if (SlavesChildrenS[i].HasDynamicProperty(addressProperty) && (int)SlavesChildrenS[i][addressProperty] != 0
                    && sdmModules.Contains(SlavesChildrenS[i].DefaultNameIDS))
                    aktivCountS++;
            }

            // test is a lazy query that is sorted again by the current addresses each time it is
            // enumerated, so every write below can change its order.
            var test = SlaveChildren.Where(o => o.HasDynamicProperty(addressProperty)).OrderBy(o => (int)o[addressProperty]);

            // list_result is set when the first zero-address slave in child order is followed by a
            // slave of the same group: the same RIO module, another SDM or another input module.
            // The last slave never sets it.
            bool list_result = false;
            for (var i = 0; i < test.Count(); i++)
            {
                if (SlavesChildrenS[i].HasDynamicProperty(addressProperty) && (int)SlavesChildrenS[i][addressProperty] == 0)
                {
                    if (i != slaveCount - 1)
                    {
                        string name = SlavesChildrenS[i].DefaultNameIDS;
                        string nextName = SlavesChildrenS[i + 1].DefaultNameIDS;
                        if (rioModules.Contains(name) && name == nextName)
                            list_result = true;
                        if (sdmModules.Contains(name) && sdmModules.Contains(nextName))
                            list_result = true;
                        if (inputModules.Contains(name) && inputModules.Contains(nextName))
                            list_result = true;
                    }
                    i = test.Count();
                }
            }

            // True when the address sum exceeds 1 + 2 + ... + the highest address. Example:
            // addresses 1, 2, 2, 3 sum to 8 against 6.
            Func<bool> addressesOverlap = () =>
            {
                int maxAddress = 0;
                int addressSum = 0;
                int expectedSum = 0;
                foreach (var slave in SlaveChildren)
                {
                    if ((int)slave[addressProperty] > maxAddress)
                        maxAddress = (int)slave[addressProperty];
                }
                for (var i = 1; i <= maxAddress; i++)
                {
                    expectedSum += i;
                }
                foreach (var slave in SlaveChildren)
                {
                    addressSum += (int)slave[addressProperty];
                }
                return addressSum > expectedSum;
            };
            // Walks the slaves sorted by address. Each slave that is not excluded gets the address
            // at the same position in test plus one. Both queries re-sort on every ElementAt, so
            // each write can move the positions seen by later steps.
            Action<Func<string, bool>> shiftAddresses = isExcluded =>
            {
                var ordered = SlaveChildren.OrderBy(o => (int)o[addressProperty]);
                for (var i = 0; i < ordered.Count(); i++)
                {
                    if (!isExcluded(ordered.ElementAt(i).DefaultNameIDS))
                        ordered.ElementAt(i)[addressProperty] = (int)test.ElementAt(i)[addressProperty] + 1;
                }
            };
            // The first zero-address slave in address order gets address.
            Action<int> assignFirstZeroAddress = address =>
            {
                for (var i = 0; i < test.Count(); i++)
                {
                    if ((int)test.ElementAt(i)[addressProperty] == 0)
                    {
                        test.ElementAt(i)[addressProperty] = address;
                        i = test.Count();
                    }
                }
            };
            // Address of the last slave in child order, which is not necessarily the highest
            // address.
            Func<int> lastSlaveAddress = () => (int)SlaveChildren.ElementAt(SlaveChildren.Count() - 1)[addressProperty];
            Action<string> showAddressWarning = ids => SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(LocalizationMgr.GetStringFormat(ids), "IDS_Moduladdress_Changing", MessageBoxButton.OK, MessageBoxImage.Exclamation);

            // Null only when there are no slaves.
            string threeName = SlavesChildrenS.Length > 0 ? SlavesChildrenS[three].DefaultNameIDS : null;

            if (firZero == true)
            {
                // The zero-address slave and its same-group neighbour: the zero one gets its
                // position plus one, then the neighbour gets one more than the highest address
                // after that write.
                if (list_result == true)
                {
                    for (var i = 0; i < test.Count(); i++)
                    {
                        if ((int)SlaveChildren.ElementAt(i)[addressProperty] == 0)
                        {
                            SlaveChildren.ElementAt(i)[addressProperty] = i + 1;
                            SlaveChildren.ElementAt(i + 1)[addressProperty] = (int)test.ElementAt(test.Count() - 1)[addressProperty] + 1;
                            i = slaveCount;
                        }
                    }
                    return;
                }

                // Other modules take the lowest free address from 1 upward. Example: with
                // addresses 0, 1, 2, 4, the new slave gets 3.
                if (!rioModules.Contains(threeName) && !sdmModules.Contains(threeName))
                {
                    int aktivE = 1;
                    for (var i = 0; i < test.Count(); i++)
                    {
                        if ((int)test.ElementAt(i)[addressProperty] == aktivE)
                        {
                            aktivE++;
                            i = 0;
                        }
                    }
                    assignFirstZeroAddress(aktivE);
                }
                else if (rioModules.Contains(threeName))
                {
                    // A RIO module goes right after the RIO modules that already have an address.
                    // Non-RIO slaves are shifted up if addresses then collide, and a warning
                    // appears unless the new address equals the last slave's.
                    assignFirstZeroAddress(aktivIndexcounter + 1);
                    if (addressesOverlap())
                        shiftAddresses(name => rioModules.Contains(name));
                    if (aktivIndexcounter + 1 != lastSlaveAddress())
                        showAddressWarning("IDS_Warning_Moduladdress_Changing_RIO_Adding_with_Slaves");
                }
                else
                {
                    // An SDM module goes after the RIO and SDM modules that already have an
                    // address. RIO and SDM modules are not shifted, and the warning text depends
                    // on whether RIOs are present.
                    assignFirstZeroAddress(aktivIndexcounter + aktivCountS + 1);
                    if (addressesOverlap())
                        shiftAddresses(name => rioModules.Contains(name) || sdmModules.Contains(name));
                    if (aktivIndexcounter + aktivCountS + 1 != lastSlaveAddress())
                    {
                        if (aktivIndexcounter > 0)
                            showAddressWarning("IDS_Warning_Moduladdress_Changing_Axis_Adding_with_RiosAndSlaves");
                        else
                            showAddressWarning("IDS_Warning_Moduladdress_Changing_Axis_Adding_with_Slaves");
                    }
                }
            }
            else if (twoSame == true)
            {
                // A duplicate address with no zero: a plain module moves to the slave count.
                // Example: 4 slaves, so it gets 4. A RIO or SDM module follows the same placement,
                // shift and warning as above, without the +1.
                if (!rioModules.Contains(threeName) && !sdmModules.Contains(threeName))
                {
                    SlaveChildren.ElementAt(three)[addressProperty] = slaveCount;
                }
                else if (rioModules.Contains(threeName))
                {
                    SlaveChildren.ElementAt(three)[addressProperty] = aktivIndexcounter;
                    if (addressesOverlap())
                        shiftAddresses(name => rioModules.Contains(name));
                    if (aktivIndexcounter != lastSlaveAddress())
                        showAddressWarning("IDS_Warning_Moduladdress_Changing_RIO_Adding_with_Slaves");
                }
                else
                {
                    SlaveChildren.ElementAt(three)[addressProperty] = aktivIndexcounter + aktivCountS;
                    if (addressesOverlap())
                        shiftAddresses(name => rioModules.Contains(name) || sdmModules.Contains(name));
                    if (aktivIndexcounter + aktivCountS != lastSlaveAddress())
                    {
                        if (aktivIndexcounter > 0)
                            showAddressWarning("IDS_Warning_Moduladdress_Changing_Axis_Adding_with_RiosAndSlaves");
                        else
                            showAddressWarning("IDS_Warning_Moduladdress_Changing_Axis_Adding_with_Slaves");
                    }
                }
            }
            else
            {
                // No zero and no duplicate: addresses are renumbered 1, 2, 3 ... in child order,
                // skipping slaves without the property.
                int staticHackAddress = 1;
                foreach (var slave in SlaveChildren.ToArray())
                {
                    if (slave.HasDynamicProperty(addressProperty))
                    {
                        if (slave[addressProperty] is int && (int)slave[addressProperty] != staticHackAddress)
                        {
                            slave[addressProperty] = staticHackAddress;
                        }
                        staticHackAddress++;
                    }
                }
            }
        }

        private void UpdateLogDevAdressesOfSlavesDet(bool comment)
        {
            // After a detach, slaves are renumbered 1, 2, 3 ... in order of their current
            // addresses, closing gaps. Example: 1, 3, 4 become 1, 2, 3. comment decides whether a
            // change is reported in a dialog.
            var test = SlaveChildren.Where(o => o.HasDynamicProperty("IDP_LogDevAddr")).OrderBy(o => (int)o["IDP_LogDevAddr"]);
            int staticHackAddress = 1;
            bool hackWasPerformed = false;
            // ToArray fixes the order before any address is written, because test sorts by the
            // very property being changed.
            foreach (var slave in test.ToArray())
            {
                if (slave.HasDynamicProperty("IDP_LogDevAddr"))
                {
                    if (slave["IDP_LogDevAddr"] is int && (int)slave["IDP_LogDevAddr"] != staticHackAddress)
                    {
                        slave["IDP_LogDevAddr"] = staticHackAddress;
                        hackWasPerformed = true;
                    }
                    staticHackAddress++;
                }
            }
            if (comment && hackWasPerformed)
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(LocalizationMgr.GetStringFormat("IDS_Warning_Moduladdress_Changing"), "IDS_Moduladdress_Changing", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        protected override IEnumerable<IContextMenuItemVM> GetContextMenu(bool isForBrowser, bool deleteAllSelected)
        {
            DocumentVM doc = RootDocument;

            if (!IsDummyDevice)
            {
                yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Replace_Device")) { Command = Commands.ReplaceDeviceCommand, CommandParameter = this };
            }
            bool addSeparator = false;

            // Order: replace (not for the dummy), SMMC master entry, device interface, export to
            // library, then a separator only after the SMMC entry, then the base items.
            if (DevType == LogicalDeviceTypeM.Master)
            {
                if (doc != null && doc.IsGlobalNetworkMode && IsNetworkEnabled("MasterToMaster"))
                {
                    yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Set_As_SMMC_Master"))
                    {
                        Command = Commands.SetAsSMMCMasterCommand,
                        CommandParameter = this
                    };
                    addSeparator = true;
                }

                yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Device_Interface")) { Command = Commands.DeviceInterfaceOpenForDeviceCommand, CommandParameter = this };
            }

            if (DevType == LogicalDeviceTypeM.Complex)
            {
                yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Export_To_Library")) { Command = Commands.ExportToLibraryCommand, CommandParameter = this.ModelAsLogicalDeviceM };
            }

            if (addSeparator)
                yield return new ContextMenuItemVM();

            foreach (var item in base.GetContextMenu(isForBrowser, deleteAllSelected))
            {
                yield return item;
            }
        }

        private void CreateBrowserStructure()
        {
            // Folders are added in this order: local network, peripherals, slaves, complex,
            // functional sheets, export tree. Each folder's name is the user's name saved by
            // OnFolderNameChanged, or null.
            LogicalDeviceM modelLDev = ModelAsLogicalDeviceM;
            LibraryObject definition = modelLDev.GetDefinition();
            // Pevns slasti browseru ktor sa nikdy nemenia
            if (DevType == LogicalDeviceTypeM.Master && !IsDummyDevice)
            {
                var networkSchemeType = new[] { SchemeTypeM.Network };

                string folderName = modelLDev.FoldersNames.ContainsKey("IDS_Local_Network") ? modelLDev.FoldersNames["IDS_Local_Network"] : null;
                BrowserChildren.Add(new SimpleBrowserFolderVM(this, "IDS_Local_Network", folderName, Branding.Icon_Network_32, 24, null, ChildrenVM, new[] { "Network" }, networkSchemeType) { IsVisibleInBrowser = NetworkChildren.Any() } );
            }
            if (definition.CanHavePeripheralChildren())
            {
                if (DevType == LogicalDeviceTypeM.Master || DevType == LogicalDeviceTypeM.Complex)
                {
                    RefreshPeripheralFolder(true);
                }
            }
            if (definition.CanHaveSlaveChildren() && DevType == LogicalDeviceTypeM.Master)
            {
                RefreshSlavesFolder(true);
            }
            if (definition.CanHaveComplexChildren() && DevType == LogicalDeviceTypeM.Master)
            {
                var complexFilters = GetSupportedComplexChildren();
                var sTypes = new[] { SchemeTypeM.Network, SchemeTypeM.Terminal, SchemeTypeM.Wiring };
                string folderName = modelLDev.FoldersNames.ContainsKey("IDS_Complex") ? modelLDev.FoldersNames["IDS_Complex"] : null;
                BrowserChildren.Add(new SimpleBrowserFolderVM(this, "IDS_Complex", folderName, Branding.Icon_Complex_32, 24, null, ChildrenVM, complexFilters.ToArray(), sTypes) { IsVisibleInBrowser = IsNetworkEnabled("Complex") });
            }
            if (!IsDummyDevice) // DUMMY NEMOZE OBSAHOVAT SHEETY !!!
            {
                if (DevType == LogicalDeviceTypeM.Master || DevType == LogicalDeviceTypeM.Complex)
                {
                    // The functional scheme must exist; it is used below without a null check.
                    SchemeVM functionalScheme = ParentDocumentVM.GetSchemeChildByType(SchemeTypeM.Functional);
                    string folderName = modelLDev.FoldersNames.ContainsKey("IDS_Functional_Sheets") ? modelLDev.FoldersNames["IDS_Functional_Sheets"] : null;
                    var addSheetMenuItem = new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Add_New_Sheet"), Commands.AddNewSheetCommand, Branding.Icon_AddNewSheet_16, null) { 
                        CommandParameter = new AddNewSheetCommand.NewSheetCommandParams(functionalScheme, this) 
                    };
                    BrowserChildren.Add(new SimpleBrowserFolderVM(this, "IDS_Functional_Sheets", folderName, Branding.Icon_Sheet_32, 24, null, ParentDocumentVM.GetSchemeChildByType(SchemeTypeM.Functional).ChildrenVM, null, new[] { SchemeTypeM.Functional }, new[] { addSheetMenuItem }));
                }
            }
            RefreshExportTreeFolder();
        }

        private void RefreshExportTreeFolder()
        {
            // Removing and re-adding keeps at most one export tree entry, always at the end.
            BrowserChildren.Remove(item => item is ExportTreeVM);
            if (ExportTreeVM != null)
                BrowserChildren.Add(ExportTreeVM);
        }

        private void RefreshPeripheralFolder(bool createIfNotExist = false)
        {
            // The peripherals folder is created only when createIfNotExist is set. Its Input,
            // Output, Encoder and SD-Bus subfolders are then added or removed to match the
            // supported types, and the folder's own filter is the union of theirs.
            LogicalDeviceM modelLDev = ModelAsLogicalDeviceM;
            var peripheralChildrenTypes = GetSupportedPeripheralChildren();
            
            var itemPeripheral = BrowserChildren.OfType<SimpleBrowserFolderVM>().FirstOrDefault(folder => folder.IDSName == "IDS_Peripherals");
            if (createIfNotExist == true && itemPeripheral == null)
            {
                var allowedSchemes = new[] { SchemeTypeM.Terminal, SchemeTypeM.Wiring, SchemeTypeM.Network };
                string folderName = modelLDev.FoldersNames.ContainsKey("IDS_Peripherals") ? modelLDev.FoldersNames["IDS_Peripherals"] : null;
                itemPeripheral = new SimpleBrowserFolderVM(this, "IDS_Peripherals", folderName, Branding.Icon_Peripherals_16, 24, new UndoObservableCollection<SimpleBrowserFolderVM>(), null, null, allowedSchemes);
                BrowserChildren.Add(itemPeripheral);
            }
            if (itemPeripheral == null)
                return;
            var browserFolders = itemPeripheral.FoldersChildren;
            var inputEncOutFolderFilter = new List<string>(6);
            // Peripherals
            bool hasInputFolderFilters = peripheralChildrenTypes.Any(logType => logType.Contains("InputPeripheral"));
            bool hasOutputFolderFilter = peripheralChildrenTypes.Any(logType => logType.Contains("OutputPeripheral"));
            bool hasEncoderFolderFilter = peripheralChildrenTypes.Any(logType => logType.Contains("EncoderPeripheral") || logType.Contains("EncoderCombination") || logType.Contains("ProfileBlock"));
            // The SD-Bus subfolder also needs the SD-Bus network switched on.
            bool hasSdBusFolderFilter = IsNetworkEnabled("SD-Bus") && peripheralChildrenTypes.Any(logType => logType.Contains("SDBusGroupPeripheral"));
            var inputFolder = browserFolders.FirstOrDefault(folder => folder.IDSName == "IDS_Input");
            var outputFolder = browserFolders.FirstOrDefault(folder => folder.IDSName == "IDS_Output");
            var encoderFolder = browserFolders.FirstOrDefault(folder => folder.IDSName == "IDS_Encoder");
            var sdBusFolder = browserFolders.FirstOrDefault(folder => folder.IDSName == "IDS_SD_Bus");
            // IDS_Input
            if (hasInputFolderFilters)
            {
                var inputFolderFilter = peripheralChildrenTypes.Where(logType => logType.Contains("InputPeripheral"));
                inputEncOutFolderFilter.AddRange(inputFolderFilter);
                if (inputFolder == null)
                {
                    var allowedSchemes = new[] { SchemeTypeM.Terminal, SchemeTypeM.Wiring };
                    string folderName = modelLDev.FoldersNames.ContainsKey("IDS_Input") ? modelLDev.FoldersNames["IDS_Input"] : null;
                    browserFolders.Add(new SimpleBrowserFolderVM(this, "IDS_Input", folderName, null, null, null, ChildrenVM, inputFolderFilter, allowedSchemes));
                }
            }
            else
            {
                if (inputFolder != null)
                    browserFolders.Remove(inputFolder);
            }
            // IDS_Output
            if (hasOutputFolderFilter)
            {
                var outputFolderFilter = peripheralChildrenTypes.Where(logType => logType.Contains("OutputPeripheral"));
                inputEncOutFolderFilter.AddRange(outputFolderFilter);
                if (outputFolder == null)
                {
                    var allowedSchemes = new[] { SchemeTypeM.Terminal, SchemeTypeM.Wiring };
                    string folderName = modelLDev.FoldersNames.ContainsKey("IDS_Output") ? modelLDev.FoldersNames["IDS_Output"] : null;
                    browserFolders.Add(new SimpleBrowserFolderVM(this, "IDS_Output", folderName, null, null, null, ChildrenVM, outputFolderFilter, allowedSchemes));
                }
            }
            else
            {
                if (outputFolder != null)
                    browserFolders.Remove(outputFolder);
            }
            // IDS_Encoder
            if (hasEncoderFolderFilter)
            {
                var encoderFolderFilter = peripheralChildrenTypes.Where(logType => logType.Contains("EncoderPeripheral") || logType.Contains("EncoderCombination") || logType.Contains("ProfileBlock"));
                inputEncOutFolderFilter.AddRange(encoderFolderFilter);
                if (encoderFolder == null)
                {
                    var allowedSchemes = new[] { SchemeTypeM.Terminal, SchemeTypeM.Wiring };
                    string folderName = modelLDev.FoldersNames.ContainsKey("IDS_Encoder") ? modelLDev.FoldersNames["IDS_Encoder"] : null;
                    encoderFolder = new SimpleBrowserFolderVM(this, "IDS_Encoder", folderName, null, null, null, ChildrenVM, encoderFolderFilter, allowedSchemes);
                    if (sdBusFolder != null) // dodrzovat poradie Input, Output, Encoder, SD BUS
                    {
                        int sdBusIndex = browserFolders.IndexOf(sdBusFolder);
                        if (sdBusIndex >= 0)
                        {
                            browserFolders.Insert(sdBusIndex, encoderFolder);
                        }
                    }
                    else
                    {
                        browserFolders.Add(encoderFolder);
                    }
                }
            }
            else
            {
                if (encoderFolder != null)
                    browserFolders.Remove(encoderFolder);
            }
            // IDS_SDBUS
            if (hasSdBusFolderFilter)
            {
                var sdBusFolderFilter = peripheralChildrenTypes.Where(logType => logType.Contains("SDBusGroupPeripheral"));
                inputEncOutFolderFilter.AddRange(sdBusFolderFilter);
                if (sdBusFolder == null)
                {
                    var allowedSchemes = new[] { SchemeTypeM.Network, SchemeTypeM.Terminal, SchemeTypeM.Wiring };
                    string folderName = modelLDev.FoldersNames.ContainsKey("IDS_SD_Bus") ? modelLDev.FoldersNames["IDS_SD_Bus"] : null;
                    browserFolders.Add(new SimpleBrowserFolderVM(this, "IDS_SD_Bus", folderName, null, null, null, ChildrenVM, sdBusFolderFilter, allowedSchemes));
                }
            }
            else
            {
                if (sdBusFolder != null)
                    browserFolders.Remove(sdBusFolder);
            }
            // Rebuilt from the subfolders still present on every call, so removed types drop out
            // of the filter.
            itemPeripheral.ChildrenFilterLogicalTypes = inputEncOutFolderFilter.ToArray();
        }

        private void RefreshSlavesFolder(bool createIfNotExist = false)
        {
            // Like RefreshPeripheralFolder, but for slave subfolders; only masters have slave
            // types. The final sort by Index fixes the subfolder order, whatever order they were
            // added in.
            LogicalDeviceM modelLDev = ModelAsLogicalDeviceM;
            var slaveChildrenTypes = GetSupportedSlaveChildren();

            var itemSlaves = BrowserChildren.OfType<SimpleBrowserFolderVM>().FirstOrDefault(folder => folder.IDSName == "IDS_Slaves_Folder");
            if (createIfNotExist == true && itemSlaves == null)
            {
                var allowedSchemes = new[] { SchemeTypeM.Network, SchemeTypeM.Terminal, SchemeTypeM.Wiring };
                string folderName = modelLDev.FoldersNames.ContainsKey("IDS_Slaves_Folder") ? modelLDev.FoldersNames["IDS_Slaves_Folder"] : null;
                itemSlaves = new SimpleBrowserFolderVM(this, "IDS_Slaves_Folder", folderName, Branding.Icon_Slave_32, 24, new UndoObservableCollection<SimpleBrowserFolderVM>(), null, null, allowedSchemes);
                BrowserChildren.Add(itemSlaves);
            }
            if (itemSlaves == null)
                return;
            var browserFolders = itemSlaves.FoldersChildren;
            var slavesFolderFilter = new List<string>();
            // Safe + NonSafe Slaves
            bool hasSlaveFolderIOFilter = slaveChildrenTypes.Any(logType => logType.Contains("SlaveDeviceIO"));
            bool hasSlaveFolderAxisFilter = slaveChildrenTypes.Any(logType => logType.Contains("SlaveDeviceAxis"));
            // Decentral subfolders also need the decentral network switched on.
            bool hasSlaveFolderDecentralAxisFilter = this.IsNetworkEnabled("Decentral") && slaveChildrenTypes.Any(logType => logType.Contains("SlaveDeviceDecentralAxis"));
            bool hasSlaveFolderDecentralIOFilter = this.IsNetworkEnabled("Decentral") && slaveChildrenTypes.Any(logType => logType.Contains("SlaveDeviceDecentralIO"));
            bool hasSlaveFolderNetworkInterfaceFilter = slaveChildrenTypes.Any(logType => logType.Contains("SlaveDeviceNetworkInterface"));
            // existujuce podadresare
            var slaveIOFolder = browserFolders.FirstOrDefault(folder => folder.IDSName == "IDS_IO_Folder");
            var slaveAxisFolder = browserFolders.FirstOrDefault(folder => folder.IDSName == "IDS_Axis_Folder");
            var slaveDecentralAxisFolder = browserFolders.FirstOrDefault(folder => folder.IDSName == "IDS_Decentral_Axis_Folder");
            var slaveDecentralIOFolder = browserFolders.FirstOrDefault(folder => folder.IDSName == "IDS_Decentral_IO_Folder");
            var slaveNetworkIfaceFolder = browserFolders.FirstOrDefault(folder => folder.IDSName == "IDS_NetworkInterface_Slave_Device");
            // IDS_IO_Folder
            if (hasSlaveFolderIOFilter)
            {
                var slaveFolderIOFilter = slaveChildrenTypes.Where(logType => logType.Contains("SlaveDeviceIO"));
                slavesFolderFilter.AddRange(slaveFolderIOFilter);
                if (slaveIOFolder == null)
                {
                    var allowedSchemes = new[] { SchemeTypeM.Network, SchemeTypeM.Terminal, SchemeTypeM.Wiring };
                    string folderName = modelLDev.FoldersNames.ContainsKey("IDS_IO_Folder") ? modelLDev.FoldersNames["IDS_IO_Folder"] : null;
                    browserFolders.Add(new SimpleBrowserFolderVM(this, "IDS_IO_Folder", folderName, null, null, null, ChildrenVM, slaveFolderIOFilter, allowedSchemes, null, 0));
                }
            }
            else
            {
                if (slaveIOFolder != null)
                    browserFolders.Remove(slaveIOFolder);
            }
            // IDS_Axis_Folder
            if (hasSlaveFolderAxisFilter)
            {
                var slaveFolderAxisFilter = slaveChildrenTypes.Where(logType => logType.Contains("SlaveDeviceAxis"));
                slavesFolderFilter.AddRange(slaveFolderAxisFilter);
                if (slaveAxisFolder == null)
                {
                    var allowedSchemes = new[] { SchemeTypeM.Network, SchemeTypeM.Terminal, SchemeTypeM.Wiring };
                    string folderName = modelLDev.FoldersNames.ContainsKey("IDS_Axis_Folder") ? modelLDev.FoldersNames["IDS_Axis_Folder"] : null;
                    browserFolders.Add(new SimpleBrowserFolderVM(this, "IDS_Axis_Folder", folderName, null, null, null, ChildrenVM, slaveFolderAxisFilter, allowedSchemes, null, 2));
                }
            }
            else
            {
                if (slaveAxisFolder != null)
                    browserFolders.Remove(slaveAxisFolder);
            }
            // IDS_Decentral_Axis_Folder
            if (hasSlaveFolderDecentralAxisFilter)
            {
                var slaveFolderDecentralAxisFilter = slaveChildrenTypes.Where(logType => logType.Contains("SlaveDeviceDecentralAxis"));
                slavesFolderFilter.AddRange(slaveFolderDecentralAxisFilter);
                if (slaveDecentralAxisFolder == null)
                {
                    var allowedSchemes = new[] { SchemeTypeM.Network, SchemeTypeM.Terminal, SchemeTypeM.Wiring };
                    string folderName = modelLDev.FoldersNames.ContainsKey("IDS_Decentral_Axis_Folder") ? modelLDev.FoldersNames["IDS_Decentral_Axis_Folder"] : null;
                    browserFolders.Add(new SimpleBrowserFolderVM(this, "IDS_Decentral_Axis_Folder", folderName, null, null, null, ChildrenVM, slaveFolderDecentralAxisFilter, allowedSchemes, null, 3));
                }
            }
            else
            {
                if (slaveDecentralAxisFolder != null)
                    browserFolders.Remove(slaveDecentralAxisFolder);
            }
            // IDS_Decentral_IO_Folder
            if (hasSlaveFolderDecentralIOFilter)
            {
                var slaveFolderDecentralIOFilter = slaveChildrenTypes.Where(logType => logType.Contains("SlaveDeviceDecentralIO"));
                slavesFolderFilter.AddRange(slaveFolderDecentralIOFilter);
                if (slaveDecentralIOFolder == null)
                {
                    var allowedSchemes = new[] { SchemeTypeM.Network, SchemeTypeM.Terminal, SchemeTypeM.Wiring };
                    string folderName = modelLDev.FoldersNames.ContainsKey("IDS_Decentral_IO_Folder") ? modelLDev.FoldersNames["IDS_Decentral_IO_Folder"] : null;
                    browserFolders.Add(new SimpleBrowserFolderVM(this, "IDS_Decentral_IO_Folder", folderName, null, null, null, ChildrenVM, slaveFolderDecentralIOFilter, allowedSchemes, null, 1));
                }
            }
            else
            {
                if (slaveDecentralIOFolder != null)
                    browserFolders.Remove(slaveDecentralIOFolder);
            }
            // IDS_NetworkInterface_Slave_Device
            if (hasSlaveFolderNetworkInterfaceFilter)
            {
                var slaveFolderNetworkInterfaceFilter = slaveChildrenTypes.Where(logType => logType.Contains("SlaveDeviceNetworkInterface"));
                slavesFolderFilter.AddRange(slaveFolderNetworkInterfaceFilter);
                if (slaveNetworkIfaceFolder == null)
                {
                    var allowedSchemes = new[] { SchemeTypeM.Network, SchemeTypeM.Terminal };
                    string folderName = modelLDev.FoldersNames.ContainsKey("IDS_NetworkInterface_Slave_Device") ? modelLDev.FoldersNames["IDS_NetworkInterface_Slave_Device"] : null;
                    browserFolders.Add(new SimpleBrowserFolderVM(this, "IDS_NetworkInterface_Slave_Device", folderName, null, null, null, ChildrenVM, slaveFolderNetworkInterfaceFilter, allowedSchemes, null, 4));
                }
            }
            else
            {
                if (slaveNetworkIfaceFolder != null)
                    browserFolders.Remove(slaveNetworkIfaceFolder);
            }
            itemSlaves.ChildrenFilterLogicalTypes = slavesFolderFilter.ToArray();
            // zoradit podadrsene foldre slavesFoldra
            browserFolders.Sort(fol => fol.Index);
        }

        public IEnumerable<string> GetSupportedPeripheralChildren()
        {
            LogicalDeviceM modelLDev = ModelAsLogicalDeviceM;
            LibraryObject definition = modelLDev.GetDefinition();
            // Empty unless the device is a master or complex with a definition listing allowed
            // child types. Peripheral types allowed under the slaves are included, without
            // duplicates.
            if (definition == null || definition.AllowedChildrenLogTypes == null || (this.DevType != LogicalDeviceTypeM.Master && this.DevType != LogicalDeviceTypeM.Complex))
                return Enumerable.Empty<string>();

            List<string> result = new List<string>();
            result.AddRange(definition.GetPossibleChildrenPeripheralLogicalTypes());

            var slaves = SlaveChildren;
            foreach (var slave in slaves) // prehadzeme aj " aj podradene perifria pod slave.
            {
                LibraryObject slaveDef = slave.ModelAsLogicalDeviceM.GetDefinition();
                result.AddRange(slaveDef.GetPossibleChildrenPeripheralLogicalTypes());
            }
            return result.Distinct();
        }

        public IEnumerable<string> GetSupportedSlaveChildren()
        {
            // Only masters take slaves; GetSupportedComplexChildren has the same rule for
            // complexes.
            if (DevType != LogicalDeviceTypeM.Master)
            {
                return Enumerable.Empty<string>();
            }
            else
            {
                var definition = ModelAsLogicalDeviceM.GetDefinition();
                if (definition != null)
                {
                    return definition.GetPossibleChildrenSlaveDevLogicalTypes();
                }
            }
            return Enumerable.Empty<string>();
        }

        public IEnumerable<string> GetSupportedComplexChildren()
        {
            if (DevType != LogicalDeviceTypeM.Master)
            {
                return Enumerable.Empty<string>();
            }
            else
            {
                var definition = ModelAsLogicalDeviceM.GetDefinition();
                if (definition != null)
                {
                    return definition.GetPossibleChildrenComplexDevLogicalTypes();
                }
            }
            return Enumerable.Empty<string>();
        }

        private SimpleBrowserFolderVM GetComplexFolder()
        {
            return BrowserFoldersReadOnly.FirstOrDefault(folder => folder.IDSName == "IDS_Complex");
        }

        private SimpleBrowserFolderVM GetNetworkFolder()
        {
            return BrowserFoldersReadOnly.FirstOrDefault(folder => folder.IDSName == "IDS_Local_Network");
        }

        private void AutoConnectAllPreferredConnectors()
        {
            // A slave delegates to its master, so the connectors of the master and all its direct
            // slaves are handled together. A slave without a master does nothing.
            if (DevType == LogicalDeviceTypeM.Slave)
            {
                LogicalDeviceVM masterDev = ParentVM as LogicalDeviceVM;
                if (masterDev != null)
                {
                    masterDev.AutoConnectAllPreferredConnectors();
                }
                else
                {
                    return;
                }
            }
            else
            {
                List<LogicalConnectorVM> allConnectors = new List<LogicalConnectorVM>();
                allConnectors.AddRange(LogicalConnectorsVM);
                foreach (var slaves in SlaveChildren)
                {
                    allConnectors.AddRange(slaves.LogicalConnectorsVM);
                }
                foreach (LogicalConnectorVM con in allConnectors)
                {
                    if (con.PreferredConnectorToAutoConnect != null)
                    {
                        LogicalConnectorVM targetConnector = con.PreferredConnectorToAutoConnect;
                        // Connects only when the target is still attached, this connector is free
                        // and the target accepts the link.
                        if (targetConnector.ParentVM != null && con.LinkedConnectorVM == null && targetConnector.CanConnectWith(con, false))
                        {
                            targetConnector.ConnectToDeviceConnector(con, false);
                        }
                        // The preferred-connector hint is used once and cleared, whether or not
                        // the link was made.
                        con.PreferredConnectorToAutoConnect = null;
                    }
                }
            }
        }

        private void ReloadEncoderCombinationsProperties()
        {
            // Rebuilds each ENCODER_COMBINATIONS_AXIS_n enum as "None" plus the valid library
            // combinations for axis n whose connectors are free or held by the current
            // combination. The current combination stays selected; otherwise the value is "None".
            foreach (KeyValuePair<string, BaseProperty> pair in ModelAsLogicalElementM.ElementData.Properties)
            {
                if (pair.Key.StartsWith("ENCODER_COMBINATIONS_AXIS_") && pair.Value is PropertyEnumDynamic)
                {
                    string axisNumberStr = pair.Key.Substring("ENCODER_COMBINATIONS_AXIS_".Length);
                    int axisNumber;

                    if (MathUtils.TryParseIntegerOrHexNumber(axisNumberStr, out axisNumber) == false)
                        continue;
                    LogicalEncoderCombItemVM currEncComb = GetCurrentEncoderCombinationForAxis(axisNumber);
                    IEnumerable<EncoderCombinationM> combs = GetValidEncoderCombinationsWithFreeDevConnectors(currEncComb);
                    // potrebujem v comb vybrat tie co maju AxisNumber == axisNumber, ale poznat aj axis numbre combo
                    IEnumerable<EncoderCombinationM> combsWithCorrectAxis = combs.Where(comb => comb.AxisNumber == axisNumber);
                    if (axisNumber == 2)// Ak hladam Axis 2 a Existuje Axis 1 s Proxy 2 Encoder, tak nesmie existovat v 2
                    {
                        var encComB1 = GetCurrentEncoderCombinationForAxis(1);
                        var encComB2 = GetCurrentEncoderCombinationForAxis(2);
                        if (encComB1 != null)
                        {
                            var proxy2Enc = encComB1.EncoderChildren.Where(o => o.LibraryName == "Proxy 2 Counter");
                            // When axis 1 holds two "Proxy 2 Counter" encoders, axis 2 is offered
                            // only combinations with AxisNumber -1. An info box appears if axis 2
                            // already has encoders.
                            if (proxy2Enc.Count() == 2)
                            {
                                if (encComB2 != null && encComB2.EncoderChildren != null && encComB2.EncoderChildren.Count() > 0)
                                {
                                    SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(LocalizationMgr.GetString("IDS_Warning_AxisTwo_2xProxy2Cnt_on_AxisOne"), "IDS_Info", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                }
                                combsWithCorrectAxis = combs.Where(comb => comb.AxisNumber == -1);
                            }
                        }
                    }
                    PropertyEnumDynamic prop = (PropertyEnumDynamic)pair.Value;
                    // The enum is cleared and refilled, so values that are no longer valid
                    // disappear.
                    prop.Clear(false);
                    string propDefValue = "None";
                    prop.AddEnum("None", "IDS_None");
                    foreach (var combination in combsWithCorrectAxis)
                    {
                        var sMgr = SafePlcApi.Current.LibraryProvider;
                        if (sMgr.ContainsLibraryObjectId(combination.Id))
                        {
                            LibraryObject libraryObject = sMgr.GetLibraryObject(combination.Id);
                            prop.AddEnum(combination.Id, libraryObject.DisplayName);
                            if (currEncComb != null && currEncComb.LibraryId == combination.Id)
                            {
                                propDefValue = combination.Id;
                            }
                        }
                    }
                    // ak to tu nedaj nebude to fungovat ak nezavolas moznost tejto enumeratone k linked connectoru (nezakliknyt a znova zaklikniut 1. item)
                    if (prop.HasValue(propDefValue))
                    {
                        // Written only when the value exists in the rebuilt enum.
                        this[pair.Key] = propDefValue;
                    }
                    DocumentVM doc = RootDocument;
                    if (doc != null)
                        doc.UpdatePropertyGrid();
                }
            }
        }

        public LogicalEncoderCombItemVM GetCurrentEncoderCombinationForAxis(int axisNumber)
        {
            // First combination item on the owning master or complex with this axis number whose
            // axis owner is this device. Null when there is no such parent or item.
            var masterDevice = GetParentMasterOrComplexDevice();
            if (masterDevice != null)
            {
                var logSenCombColl = masterDevice.ChildrenVMReadOnly.OfType<LogicalEncoderCombItemVM>().Where(logSenComb => logSenComb.AxisNumber == axisNumber && logSenComb.GetAxisOwnerDevice() == this).ToArray();
                if (logSenCombColl.Length > 0)
                    return logSenCombColl[0];
            }
            return null;
        }

        private void RefreshSupportedChildrenLogTypesForLibrary()
        {
            // Slave, complex and peripheral types together. Setting the property refreshes the
            // library view when this device is active.
            List<string> types = new List<string>();
            types.AddRange(GetSupportedSlaveChildren());
            types.AddRange(GetSupportedComplexChildren());
            types.AddRange(GetSupportedPeripheralChildren());
            SupportedChildrenLogTypesForLibrary = types;
        }

        public void OnFolderNameChanged(SimpleBrowserFolderVM folder)
        {
            LogicalDeviceM modelLogDev = ModelAsLogicalDeviceM;
            // Stored under the folder's IDS key; CreateBrowserStructure and the Refresh methods
            // read it back.
            modelLogDev.FoldersNames[folder.IDSName] = folder.OwnName;
        }

        public void OnFolderIsSelected(SimpleBrowserFolderVM folder)
        {
            DocumentVM doc = RootDocument;
            if (doc != null)
                doc.SetActiveDevices(this);
        }

        public void UpdateFreeConnectorsForResourceChecker()
        {
            if (ResourceChecker == null)
                return;

            // The two connector resources are rebuilt from scratch: one entry per signal key with
            // its free count, slaves included. A single change event is then raised for both.
            this.ResourceChecker.DeleteAllResourcesWithName("InputDeviceConnectors", false);
            this.ResourceChecker.DeleteAllResourcesWithName("OutputDeviceConnectors", false);
            IDictionary<string, int> freeInputDeviceConnectors;
            IDictionary<string, int> freeOutputDeviceConnectors;
            GetFreeDevConnectorsDictionaries(true, out freeInputDeviceConnectors, out freeOutputDeviceConnectors);
            foreach (KeyValuePair<String, int> pair in freeInputDeviceConnectors)
            {
                ResourceChecker.AddNewResource(null, "InputDeviceConnectors", pair.Key, pair.Value);
            }
            foreach (KeyValuePair<String, int> pair in freeOutputDeviceConnectors)
            {
                ResourceChecker.AddNewResource(null, "OutputDeviceConnectors", pair.Key, pair.Value);
            }
            ResourceChecker.OnChanged(new[] { ResourceCheckerM.ResourceCheckerChangeType.FreeConnectorsUpdated }, new[] { "InputDeviceConnectors", "OutputDeviceConnectors" });
        }

        public void UpdateFreeEncoderCombinationsForResourceChecker()
        {
            if (ResourceChecker == null)
                return;
            // All free-combination resources are removed first. A device being deleted adds none
            // back but still raises the event, with an empty list.
            this.ResourceChecker.DeleteAll(res => res.Name.StartsWith("ENCODER_COMBINATIONS_AXIS_"));

            List<string> freeEncCombResNames = new List<string>();
            if (this.IsDeletingMe == false)
            {
                HashSet<string> combNames = new HashSet<string>();
                GetFreeEncoderCombinationsNames(combNames, Constants.AllowEncoderCombReplace);
                foreach (string combName in combNames)
                {
                    string resName = "ENCODER_COMBINATIONS_AXIS_" + combName;
                    freeEncCombResNames.Add(resName);
                    // One slot per combination id.
                    this.ResourceChecker.AddNewResource(null, resName, null, 1);
                }
            }
            ResourceChecker.OnChanged(new[] { ResourceCheckerM.ResourceCheckerChangeType.FreeSensorCombinationsUpdated }, freeEncCombResNames);
        }

        private void GetFreeEncoderCombinationsNames(HashSet<string> outNames, bool allowReplace = false)
        {
            // With allowReplace every valid combination counts. Otherwise only combinations with
            // free connectors count, and only for axes that have no combination yet. Slaves add
            // theirs recursively, and the set drops duplicate ids.
            IEnumerable<EncoderCombinationM> combs = allowReplace ? GetValidEncoderCombinations() : GetValidEncoderCombinationsWithFreeDevConnectors();
            var containedAxis = combs.Select(comb => comb.AxisNumber);
            foreach (int axisNumber in containedAxis)
            {
                if (allowReplace || GetCurrentEncoderCombinationForAxis(axisNumber) == null)
                {
                    foreach (var comb in combs.Where(comb => comb.AxisNumber == axisNumber))
                    {
                        outNames.Add(comb.Id);
                    }
                }
            }
            foreach (LogicalDeviceVM child in SlaveChildren)
            {
                child.GetFreeEncoderCombinationsNames(outNames, allowReplace);
            }
        }

        public void GetFreeDevConnectorsDictionaries(bool goThroughSlaves, out IDictionary<string, int> freeInputDeviceConnectors, out IDictionary<string, int> freeOutputDeviceConnectors)
        {
            freeInputDeviceConnectors = new Dictionary<string, int>();
            freeOutputDeviceConnectors = new Dictionary<string, int>();
            foreach (var devCon in GetDeviceConnectors(goThroughSlaves))
            {
                string restrictedElementType = devCon.RestrictedElementTypeToConnect;
                // The key is the signal type, plus "{type}" when the connector is restricted to
                // one element type.
                string keyStr = devCon.SignalType + (restrictedElementType != null ? "{" + restrictedElementType + "}" : "");
                bool isFree = !devCon.IsOccupied && devCon.IsEnabled;
                var dict = devCon.IsInput ? freeInputDeviceConnectors : freeOutputDeviceConnectors;
                if (!dict.ContainsKey(keyStr))
                {
                    // A key whose connectors are all taken still appears, with 0. Example: three
                    // connectors with one key, one of them occupied, give 2.
                    dict.Add(keyStr, isFree ? 1 : 0);
                }
                else if (isFree)
                {
                    dict[keyStr]++;
                }
            }
        }

        private void LoadNetworkProperties()
        {
            // Each NETWORK_ enum loses values whose library object no longer exists and always
            // keeps "None". A value is reset to "None" when no network child of its kind exists.
            foreach (KeyValuePair<string, BaseProperty> pair in ModelAsLogicalElementM.ElementData.Properties)
            {
                if (pair.Key.StartsWith("NETWORK_") && pair.Value is PropertyEnumDynamic)
                {
                    PropertyEnumDynamic prop = pair.Value as PropertyEnumDynamic;
                    string networkKind = pair.Key.Substring("NETWORK_".Length);
                    foreach (KeyValuePair<string, string> displayEnum in prop.ValueToDisplayValue.Where(valuePair => valuePair.Key != "None").ToList())
                    {
                        // The values are copied with ToList first because entries are removed
                        // while looping.
                        if (SafePlcApi.Current.LibraryProvider.ContainsLibraryObjectId(displayEnum.Key) == false)
                        {
                            prop.ValueToDisplayValue.Remove(displayEnum.Key);
                        }
                    }
                    if (prop.HasValue("None") == false)
                    {
                        prop.AddEnum("None", "IDS_None");
                    }
                    if (prop.ValueEnum != "None" && NetworkChildren.All(net => net.NetworkKind != networkKind))
                    {
                        this[pair.Key] = "None";
                    }
                }
            }
            DocumentVM doc = RootDocument;
            if (doc != null)
            {
                doc.UpdatePropertyGrid();
            }
        }

        #endregion

        #region privateData

        private readonly SignalTableVM _signalTable;
        private string _oldPassword;
        private DeviceInterfaceVM _deviceInterfaceVM;
        private readonly UndoObservableCollection<IBrowserItemVM> _browserChildren = new UndoObservableCollection<IBrowserItemVM>();
        private IEnumerable<string> _supportedChildrenLogTypesForLibrary;
        private DeviceDescriptionVM _descriptionVM;

        public override void WriteToConfiguration(LogicalDeviceVM masterDevice, ConfigurationMgr configurations, bool callConfigurationCRCFunction, bool usePresetValues, ref string error)
        {
            LogicalItemVM.WriteToConfigurationUtil(masterDevice, this, this.ModelAsLogicalElementM.GetDefinition() as LibraryLogicalElement, configurations, callConfigurationCRCFunction, usePresetValues, ref error);            
        }

        #endregion
    }
}
