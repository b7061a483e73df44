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
using SafePLC.Core.UndoFw;
using SafePLC.Core.Utilities;
using SafePLC.Core.Diag;
using SafePLC.Core.Interfaces;
using SafePLC.Core.Observers;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.Model.ResourceChecker;
using SafePLC.MVVM.Model.Document.Base;
using SafePLC.MVVM.ViewModel.Browser;
using SafePLC.MVVM.ViewModel.ContextMenu;
using SafePLC.MVVM.ViewModel.DeviceDescription;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.Core.Utilities.UserRights;

namespace SafePLC.MVVM.ViewModel.Document
{
    /// <summary>
    /// View model of a logical device.
    /// </summary>
    internal class LogicalDeviceVM : LogicalElementVM, ISheetOwnerVM, ILockableObjectVM, IHasResourceCheckerVM, ILogicalDeviceVM
    {
        #region Fields

        #region private

        /// <summary>
        /// The sheets children-folders that are used in the browser.
        /// </summary>
        private readonly UndoObservableCollection<IBrowserItemVM> _browserChildren = new UndoObservableCollection<IBrowserItemVM>();

        /// <summary>
        /// The signal table of this device.
        /// </summary>
        private readonly SignalTableVM _signalTable;

        /// <summary>
        /// The password the user entered before unlocking this device.
        /// </summary>
        private string _oldPassword;

        /// <summary>
        /// The VM for the device interface.
        /// </summary>
        private DeviceInterfaceVM _deviceInterfaceVM;

        /// <summary>
        /// The logical types of the logical children that should be supported at different points in the library.
        /// It is necessary to chache this, otherwise the library would recalculate them (very slow) multiple times.
        /// </summary>
        private IEnumerable<string> _supportedChildrenLogTypesForLibrary;

        /// <summary>
        /// The <see cref="DeviceDescriptionVM"/> object records power consumption.
        /// </summary>
        private DeviceDescriptionVM _descriptionVM;

        /// <summary>
        /// The configuration of a device.
        /// </summary>
        private byte[] ExportConfig;

        #endregion

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LogicalDeviceVM"/> class.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="modelToViewModelMap">The map of models to view models.</param>
        /// <param name="isPreview">Whether this is a preview item.</param>
        public LogicalDeviceVM(LogicalDeviceM model, Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap, bool isPreview)
            : base(model, modelToViewModelMap, isPreview)
        {
            // This constructor does not register library resources or add sheets. The device's
            // resource data is used as it is.
            IsRenamingAllowed = true;
            IsExpanded = true;
            IsCompilationDirty = true;

            // When loading, the signal table is filled from the slaves already present. The other
            // constructor starts it empty, and slaves are added as they are attached.
            if (DevType == LogicalDeviceTypeM.Master && !IsDummyDevice)
            {
                _signalTable = new SignalTableVM(this);
                // Slaves are added in child order, the same order the signal table would get them
                // one by one at attach time.
                foreach (LogicalDeviceVM slave in SlaveChildren)
                {
                    SignalTable.AddSlaveDevice(slave);
                }
            }

            // Network choices are checked against the library and the existing networks only after
            // the signal table exists.
            LoadNetworkProperties();

            if (ResourceChecker != null)
            {
                // The handler is subscribed last, so the setup above does not trigger auto-connect
                // or library updates.
                ResourceChecker.ResourceCheckerChangedEvent += ResourceCheckerWasModifiedEvent;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LogicalDeviceVM"/> class.
        /// </summary>
        /// <param name="parentDocVM">The parent document.</param>
        /// <param name="model">The model.</param>
        /// <param name="modelToViewModelMap">The map of models to view models.</param>
        /// <param name="addNewSheets">Whether new sheets should be added for this device.</param>
        /// <param name="isPreview">Whether this is a preview item.</param>
        public LogicalDeviceVM(DocumentVM parentDocVM, LogicalDeviceM model, Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap, bool addNewSheets, bool isPreview = false)
            : base(model, modelToViewModelMap, isPreview)
        {
            IsRenamingAllowed = true;
            IsExpanded = true;
            IsCompilationDirty = true;

            if (DevType == LogicalDeviceTypeM.Master && !IsDummyDevice)
            {
                _signalTable = new SignalTableVM(this);
            }

            // Only master and complex devices own resource pools. Free connectors are registered
            // before the library resources, and free encoder combinations after them.
            if (DevType == LogicalDeviceTypeM.Master || DevType == LogicalDeviceTypeM.Complex)
            {
                UpdateFreeConnectorsForResourceChecker();

                // Only library resources available for this instance's logical type are
                // registered.
                foreach (LibraryResource res in ModelAsLogicalDeviceM.Resources.Where(r => r.IsAvailableFor(InstanceLogicalType)))
                {
                    // The resource is registered with this device's model as owner. The arguments
                    // are passed straight through from the library definition.
                    ResourceChecker.AddNewResource(this.Model, res.Name, res.Type, res.Number, res.ConditionPropertyId, res.IsMultiUser, res.SlotCanHaveOneUserPerDevice, res.DefragmentingAllowed, res.DefragSlot, res.CustomSlotNames, res.TiedToLogDevAddr, true, res.InformUnpromptedRearrangement, res.OwnerDefrag);
                }

                // Encoder combinations are counted after the library resources, so combination
                // resources are added last.
                UpdateFreeEncoderCombinationsForResourceChecker();
            }

            // A device that comes from a complex profile brings its own sheets, which are attached
            // to the matching schemes instead of new empty sheets. Schemes missing from the
            // document skip their sheets.
            if (model.ComplexProfileCache != null)
            {
                ComplexProfileM profile = model.ComplexProfileCache;
                // The capacity 4 matches the four schemes that a complex profile carries sheets
                // for.
                Dictionary<SchemeTypeM, IEnumerable<SheetM>> sheetsByScheme = new Dictionary<SchemeTypeM, IEnumerable<SheetM>>(4);
                sheetsByScheme.Add(SchemeTypeM.Terminal, profile.TerminalSheets);
                sheetsByScheme.Add(SchemeTypeM.Wiring, profile.WiringSheets);
                sheetsByScheme.Add(SchemeTypeM.Functional, profile.FunctionalSheets);
                sheetsByScheme.Add(SchemeTypeM.FastChannel, profile.FastChannelSheets);

                foreach (KeyValuePair<SchemeTypeM, IEnumerable<SheetM>> pair in sheetsByScheme)
                {
                    SchemeVM scheme = parentDocVM.GetSchemeChildByType(pair.Key);
                    if (scheme != null)
                    {
                        foreach (SheetM sheetM in pair.Value)
                        {
                            // Profile sheets are wrapped with the shared model-to-view-model map,
                            // so they join the objects built for this document.
                            scheme.AttachChild(new SheetVM(sheetM, modelToViewModelMap), false);
                        }
                    }
                }
            }
            else if (addNewSheets)
            {
                if (DevType == LogicalDeviceTypeM.Master)
                {
                    // A master gets one sheet in every scheme, including Network.
                    AddOneSheetToEachScheme(parentDocVM);
                }
                else if (DevType == LogicalDeviceTypeM.Complex)
                {
                    // Complex devices get sheets in every scheme except Network.
                    AddOneSheetToEachScheme(parentDocVM, SchemeTypeM.Network);
                }
            }

            // Network properties are checked after the sheets exist and before the address is set.
            LoadNetworkProperties();

            // A new master starts at address 0, the only address a master accepts.
            if (DevType == LogicalDeviceTypeM.Master && HasDynamicProperty("IDP_LogDevAddr"))
            {
                this["IDP_LogDevAddr"] = 0;
            }

            if (ResourceChecker != null)
            {
                ResourceChecker.ResourceCheckerChangedEvent += ResourceCheckerWasModifiedEvent;
            }
        }

        #endregion

        /// <summary>
        /// Called when the resource checker of this device was modified.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private void ResourceCheckerWasModifiedEvent(object sender, ResourceCheckerM.ResourceEventArgs e)
        {
            // Only changes that can make a requirement connectable or unconnected trigger a new
            // auto-connect of the direct logical children for the changed resources.
            if (e.ContainsChange(ResourceCheckerM.ResourceCheckerChangeType.AddedResources)
                || e.ContainsChange(ResourceCheckerM.ResourceCheckerChangeType.ConditionChangedToTrue)
                || e.ContainsChange(ResourceCheckerM.ResourceCheckerChangeType.RemovedResources)
                || e.ContainsChange(ResourceCheckerM.ResourceCheckerChangeType.DisconnectedUser))
            {
                foreach (LogicalElementVM child in this.ChildrenVMReadOnly.OfType<LogicalElementVM>())
                {
                    // Only direct logical children are auto-connected. Deeper elements are reached
                    // only if those children handle them.
                    child.AutoConnectRequirements(true, e.ChangedResourcesNames, false, true, true);
                }
            }

            // Only the device that is active in the document drives the library view.
            DocumentVM doc = this.RootDocument;
            if (doc != null
                && (doc.ActiveMasterDevice == this
                || doc.ActiveComplexDevice == this))
            {
                doc.UpdateLibraryView();
            }

            // The change is passed on even when no auto-connect or library update was needed.
            OnResourcesChanged(e.ChangedResourcesNames);
        }

        #region Properties

        #region public

        #region Corresponding to Fields

        /// <summary>
        /// Gets or sets the IsCompilationDirty
        /// </summary>
        public bool IsCompilationDirty { get; set; }

        /// <summary>
        /// Gets or sets the signal table of this device.
        /// </summary>
        public SignalTableVM SignalTable
        {
            get
            {
                return _signalTable;
            }
        }

        /// <summary>
        /// Gets the browser children.
        /// </summary>
        public UndoObservableCollection<IBrowserItemVM> BrowserChildren
        {
            get
            {
                return _browserChildren;
            }
        }

        /// <summary>
        /// Gets the readonly browser folders children.
        /// </summary>
        public IEnumerable<SimpleBrowserFolderVM> BrowserFoldersReadOnly
        {
            get
            {
                return _browserChildren.OfType<SimpleBrowserFolderVM>();
            }
        }

        #endregion

        #region Implementation of the abstract base classes

        /// <summary>
        /// Gets the items that are used in the browser.
        /// </summary>
        public override ICollectionView ChildrenForBrowser
        {
            get
            {
                // A new view is built on every read, so each binding gets its own filter and sort
                // state over the shared collection.
                return new CollectionViewSource { Source = _browserChildren }.View;
            }
        }

        #endregion

        /// <summary>
        /// Gets or sets the password the user entered before unlocking this device.
        /// </summary>
        public string OldPassword
        {
            get
            {
                return _oldPassword;
            }

            private set
            {
				// Setting the same value returns without recording undo or raising events.
				if (_oldPassword == value)
				{
				    return;
				}

                // The old value is recorded on the undo stack before the field changes, so undo
                // can restore it.
                Undo.OnChangingField(this, "_oldPassword", _oldPassword, value);
                _oldPassword = value;
                RaisePropertyChanged("OldPassword");
            }
        }

        /// <summary>
        /// Gets or sets the configuration of a device.
        /// </summary>
        public byte[] ExportCfg
        {
            get
            {
                return this.ExportConfig;
            }

            set
            {
                // The setter records no undo entry and raises no property change, unlike
                // OldPassword.
                this.ExportConfig = value;
            }
        }

        private readonly List<SheetVM> _treeViewSheets = new List<SheetVM>();
        private SafePmt.Model.Interfaces.IPmtData _pmtData;

        /// <summary>
        /// The elements of this device (itself included) with their properties that can be
        /// exported to the PMT.
        /// </summary>
        public IDictionary<ElementObjectVM, IEnumerable<BaseProperty>> GetExportablePmtProperties()
        {
            var result = new Dictionary<ElementObjectVM, IEnumerable<BaseProperty>>();
            // The device comes first, then its descendants. The ContainsKey check keeps an element
            // that appears twice from being added again.
            foreach (ElementObjectVM element in new ElementObjectVM[] { this }.Concat(GetAllDescendantsAs<ElementObjectVM>()))
            {
                var elementData = element.ModelAsElementObjectM.ElementData;
                // Elements without element data are left out rather than listed with no
                // properties.
                if (elementData == null || result.ContainsKey(element))
                    continue;
                var exportable = elementData.Properties.Values.Where(p => p.IsExportable).ToList();
                // Only elements with at least one exportable property appear. With none, the
                // result is an empty dictionary, not null.
                if (exportable.Any())
                    result.Add(element, exportable);
            }
            return result;
        }

        /// <summary>
        /// Keeps the PMT data of this device (as read from a PMT file); GetPmtDataString returns it.
        /// </summary>
        public void SetPmtData(SafePmt.Model.Interfaces.IPmtData pmtData)
        {
            // Passing null makes GetPmtDataString fall back to the registered property tree
            // sheets.
            _pmtData = pmtData;
        }

        /// <summary>
        /// The PMT data of the device as XML: the data set with SetPmtData, else the exportable
        /// properties chosen on the device's property tree sheets. Null when there is none.
        /// </summary>
        public string GetPmtDataString()
        {
            if (_pmtData != null)
                return SafePmt.Model.Helpers.PmtExportExtensions.PmtToString(_pmtData);
            // Of the registered sheets, only property tree sheets contribute. Other sheet types
            // are ignored.
            var sheets = _treeViewSheets.OfType<SafePLC.MVVM.ViewModel.TreeViewScheme.TreeViewPropertiesSheetVM>().Select(s => s.GetPmtData()).ToList();
            return sheets.Any() ? SafePmt.Model.Helpers.PmtExportExtensions.PmtToString(new SafePmt.Model.PmtData(sheets)) : null;
        }

        /// <summary>
        /// The PMT export definition (tree view) of the device's library definition; null without one.
        /// </summary>
        public string GetExportTreeView()
        {
            var definition = ModelAsLogicalDeviceM.GetDefinition() as LibraryLogicalDevice;
            // Null is returned when the definition is not a LibraryLogicalDevice or has no export
            // descriptor.
            return definition?.PmtExportDescriptor?.GetPmtExportDescriptor();
        }

        /// <summary>
        /// Registers a property tree sheet opened for this device (or its elements); GetPmtDataString reads them.
        /// </summary>
        public void AddTreeViewSheet(SheetVM sheet)
        {
            // Null and already registered sheets are ignored, so each sheet is listed once.
            if (sheet != null && !_treeViewSheets.Contains(sheet))
                _treeViewSheets.Add(sheet);
        }

        public void RemoveTreeViewSheet(SheetVM sheet)
        {
            // Removing a sheet that was never registered does nothing.
            _treeViewSheets.Remove(sheet);
        }

        /// <summary>
        /// Gets the <see cref="DeviceInterfaceVM"/> object connected to this <see cref="LogicalDeviceVM"/>.
        /// </summary>
        public DeviceInterfaceVM DeviceInterfaceVM
        {
            get
            {
                // All dummy devices share one interface view model. Real devices create their own
                // lazily on first access.
                if (IsDummyDevice)
                {
                    return MainVM.Singleton.DummyDeviceInterfaceVM;
                }

                if (_deviceInterfaceVM == null)
                {
                    // The instance is created once and then reused for every later read.
                    this.DeviceInterfaceVM = new DeviceInterfaceVM(this);
                }

                return _deviceInterfaceVM;
            }

            private set
            {
                _deviceInterfaceVM = value;
            }
        }

        /// <summary>
        /// Gets the <see cref="DeviceDescriptionVM"/> that records power consumption.
        /// </summary>
        public DeviceDescriptionVM DescriptionVM
        {
            get
            {
                // Dummy devices have no description. For the others it is built once from the
                // description grid categories of the library definition.
                if (this.IsDummyDevice)
                {
                    return null;
                }

                if (this._descriptionVM == null)
                {
                    // Only DescriptionGridCategory values of the definition's categories are
                    // passed.
                    IEnumerable<DescriptionGridCategory> categories = ((LibraryElement)this.ModelAsElementObjectM.GetDefinition()).LibraryElementData.Categories.Where(pair => pair.Value is DescriptionGridCategory).Select(pair => pair.Value).OfType<DescriptionGridCategory>();

                    // The description is built once. Later changes to the definition's categories
                    // are not picked up.
                    this._descriptionVM = new DeviceDescriptionVM(this, categories);
                }

                return this._descriptionVM;
            }
        }

        /// <summary>
        /// Gets or sets the logical types of the logical children that should be supported at different points in the library.
        /// It is necessary to chache this, otherwise the library would recalculate them (very slow) multiple times.
        /// </summary>
        public IEnumerable<string> SupportedChildrenLogTypesForLibrary
        {
            get
            {
                return _supportedChildrenLogTypesForLibrary;
            }

            private set
            {
                // The comparison is by reference. The refresh always assigns a new list, so every
                // refresh raises the change and updates the library view.
                if (_supportedChildrenLogTypesForLibrary == value)
                {
                    return;
                }

                Undo.OnChangingField(this, "_supportedChildrenLogTypesForLibrary", _supportedChildrenLogTypesForLibrary, value);
                _supportedChildrenLogTypesForLibrary = value;
                RaisePropertyChanged("SupportedChildrenLogTypesForLibrary");

                // Only the device that is active in the document drives the library view, so only
                // then is the view refreshed.
                DocumentVM doc = this.RootDocument;
                if (doc != null
                    && (doc.ActiveMasterDevice == this
                    || doc.ActiveComplexDevice == this))
                {
                    doc.UpdateLibraryView();
                }
            }
        }

        #region Properties from ILogicalDeviceD

        /// <summary>
        /// Gets the name of the user locking the device.
        /// </summary>
        public string LockedBy
        {
            get
            {
                return this.ModelAsLogicalDeviceM.LockedBy;
            }
        }

        #endregion

        #endregion

        #region overriding Corresponding to Fields

        /// <summary>
        /// Gets the icon size.
        /// </summary>
        public override double IconSize
        {
            get
            {
                return 32;
            }
        }

        #endregion

        #endregion

        #region From ILogicalDeviceVM
        /// <summary>
        /// Gets the project <see cref="ResourceCheckerM"/>.
        /// </summary>
        public ResourceCheckerM ResourceChecker
        {
            get
            {
                return this.ModelAsLogicalDeviceM.ResourceChecker;
            }
        }

        /// <summary>
        /// Gets the <see cref="LogicalDeviceTypeM"/>.
        /// </summary>
        public LogicalDeviceTypeM DevType
        {
            get
            {
                return this.ModelAsLogicalDeviceM.DevType;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the device is a master device, or not.
        /// </summary>
        public bool IsMaster
        {
            get
            {
                return this.ModelAsLogicalDeviceM.IsMaster;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the device is a slave device, or not.
        /// </summary>
        public bool IsSlave
        {
            get
            {
                return this.ModelAsLogicalDeviceM.IsSlave;
            }
        }

        /// <summary>
        /// Get a value indicating whether the device is a complex device, or not.
        /// </summary>
        public bool IsComplex
        {
            get
            {
                return this.ModelAsLogicalDeviceM.IsComplex;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the device is part of the decentral network.
        /// </summary>
        public bool IsDecentralSlave
        {
            get
            {
                return this.ModelAsLogicalDeviceM.IsDecentralSlave;
            }
        }

        /// <summary>
        /// Gets the default name, which is used in the properties grid.
        /// </summary>
        public override string DefaultNameIDS
        {
            get
            {
                return this.LibraryName;
            }
        }

        /// <summary>
        /// Raises all name properties.
        /// </summary>
        public override void RaiseAllNamesProperties()
        {
            base.RaiseAllNamesProperties();

            // The result is null for a device with no master or complex parent, and then only the
            // base names are refreshed.
            LogicalDeviceVM rootDev = GetParentMasterOrComplexDevice();
            if (rootDev != null)
            {
                // Encoder combinations owned by this device show its name, so they are refreshed
                // through the root device that holds them.
                foreach (LogicalEncoderCombItemVM encoderComb in rootDev.GetAllDescendantsAs<LogicalEncoderCombItemVM>().Where(comb => comb.GetAxisOwnerDevice() == this))
                {
                    // Only combinations whose axis owner is this device are refreshed. Those of
                    // sibling slaves keep their names.
                    encoderComb.RaiseAllNamesProperties();
                }
            }

            DocumentVM doc = this.RootDocument;
            if (rootDev != null && doc != null)
            {
                SchemeVM wiringScheme = doc.GetSchemeChildByType(SchemeTypeM.Wiring);
                if (wiringScheme != null)
                {
                    // Wiring sheets of the root device show this device's name, so they are
                    // refreshed as well.
                    foreach (SheetVM wiringSheet in wiringScheme.SheetsVM.Where(s => s.Owner == rootDev))
                    {
                        // Only wiring sheets owned by the root device are refreshed, not sheets of
                        // this device in other schemes.
                        wiringSheet.RaiseAllNamesProperties();
                    }
                }
            }
        }

        /// <summary>
        /// Gets the name that is used in the explorer view.
        /// </summary>
        public override string Name
        {
            get
            {
                if (this.IsDummyDevice)
                {
                    // A dummy device always shows the same localized name, without a postfix.
                    return LocalizationMgr.GetString("IDS_Master_Device", true);
                }

                // The default name comes from the library name and the user name from the model.
                // The postfix is added to either.
                string nameWithoutPostfix = this.HasDefaultName ? DefaultNameIDS : UserName;

                string postfix = GetNamePostfix();
                // The postfix is appended in parentheses only when there is one, for example "Name
                // (Slave 2)".
                string nameToReturn = nameWithoutPostfix + (string.IsNullOrEmpty(postfix) ? string.Empty : " (" + postfix + ")");

                return nameToReturn;
            }
        }

        /// <summary>
        /// Gets the name that is used in the properties grid only.
        /// </summary>
        public override string PropertyGridName
        {
            get
            {
                if (!HasDefaultName)
                {
                    // A user-given name is shown without the type and address postfix that Name
                    // adds.
                    return base.UserName;
                }

                return DefaultNameIDS;
            }
        }

        /// <summary>
        /// Gets the type of the children allowed to have.
        /// <see cref="LogicalElementVM"/> and in certain situations <see cref="NetworkVM"/> can both be children of a <see cref="LogicalDeviceVM"/>.
        /// This has implications on the browser.
        /// </summary>
        public override Type[] SupportedChildTypes
        {
            get
            {
                // Networks, connectors and the export tree can be children in addition to logical
                // elements. The browser groups these types into separate folders.
                return new Type[] { typeof(LogicalElementVM), typeof(NetworkVM), typeof(LogicalConnectorVM), typeof(ExportTreeVM) };
            }
        }

        /// <summary>
        /// Gets the parent DocumentVM, parent of this device.
        /// </summary>
        public DocumentVM ParentDocumentVM
        {
            get
            {
                return this.RootDocument;
            }
        }

        /// <summary>
        /// Gets the model as LogicalDeviceM.
        /// </summary>
        public LogicalDeviceM ModelAsLogicalDeviceM
        {
            get
            {
                // The as-cast gives null for a model that is not a LogicalDeviceM, and the members
                // that use it then throw.
                return this.Model as LogicalDeviceM;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this masterdevice is a dummy device, or not.
        /// A dummy device is located at the top of the plc and contains only terminal and wiring diagrams.
        /// </summary>
        public bool IsDummyDevice
        {
            get
            {
                return this.ModelAsLogicalDeviceM.IsDummyDevice;
            }
        }

        /// <summary>
        /// Gets the complex children.
        /// </summary>
        public IEnumerable<LogicalDeviceVM> ComplexChildren
        {
            get
            {
                // The query is lazy, so it reflects the children at the time it is enumerated.
                return this.ChildrenVMReadOnly.OfType<LogicalDeviceVM>().Where(dev => dev.DevType == LogicalDeviceTypeM.Complex);
            }
        }

        /// <summary>
        /// Gets the slave children.
        /// </summary>
        public IEnumerable<LogicalDeviceVM> SlaveChildren
        {
            get
            {
                return this.ChildrenVMReadOnly.OfType<LogicalDeviceVM>().Where(dev => dev.DevType == LogicalDeviceTypeM.Slave);
            }
        }

        /// <summary>
        /// Gets the decentral slave children.
        /// </summary>
        public IEnumerable<LogicalDeviceVM> DecentralSlaveChildren
        {
            get
            {
                return this.ChildrenVMReadOnly.OfType<LogicalDeviceVM>().Where(dev => dev.IsDecentralSlave);
            }
        }

        /// <summary>
        /// Gets the network children.
        /// </summary>
        public IEnumerable<NetworkVM> NetworkChildren
        {
            get
            {
                return this.ChildrenVMReadOnly.OfType<NetworkVM>();
            }
        }

        /// <summary>
        /// Gets the export tree child of this device.
        /// </summary>
        public ExportTreeVM ExportTreeVM
        {
            get
            {
                // This reads ChildrenVM, not the read-only view. With more than one export tree
                // the first is returned.
                return this.ChildrenVM.OfType<ExportTreeVM>().FirstOrDefault();
            }
        }

        /// <summary>
        /// Gets a value indicating whether an encoder combination child has requirements while a profile block is connected to a child device.
        /// </summary>
        /// <returns>True if such requirements exist, false otherwise.</returns>
        internal bool HasEncodersChildrenRequirements()
        {
            bool hasProfileBlk = false;

            foreach (ObjectVM obj in this.ChildrenVM)
            {
                if (obj is LogicalDeviceVM)
                {
                    // The profile flag stays set once found. An encoder combination counts only if
                    // it comes after a child device with a "Profile" element in child order.
                    foreach (LogicalElementVM child in ((LogicalDeviceVM)obj).ConnectedElementsVM)
                    {
                        if (child.Name == "Profile")
                        {
                            hasProfileBlk = true;
                        }
                    }
                }
                if (hasProfileBlk && obj is LogicalEncoderCombItemVM)
                {
                    foreach (ObjectVM encoderCmbChild in obj.ChildrenVM)
                    {
                        // Only LogicalItemVM children of the combination are checked for
                        // requirements.
                        if (encoderCmbChild is LogicalItemVM && ((LogicalItemVM)encoderCmbChild).ModelAsLogicalItemM.Requirements.Count() > 0)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        #endregion

        #region From ILockableObjectVM

        /// <summary>
        /// Gets a value indicating whether this device is locked, or not.
        /// </summary>
        public bool IsLocked
        {
            get
            {
                // A device counts as locked exactly when its model holds a password hash. There is
                // no separate flag.
                return this.ModelAsLogicalDeviceM.HashedPassword != null;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the instance locking is supported, or not.
        /// </summary>
        public bool IsSupportedLockingForInstance
        {
            get
            {
                // Only complex devices offer instance locking. IsLocked is still evaluated for
                // every device type.
                return this.DevType == LogicalDeviceTypeM.Complex;
            }
        }

        #endregion

        #region from ILogicalDeviceM
        /// <summary>
        /// Gets an <see cref="IDictionary{TKey,TValue}"/> with the connector map. The connector map is hardcoded in the database.
        /// </summary>
        public IDictionary<string, string> ConnectorMap
        {
            get
            {
                // The hard cast assumes this device's definition is a LibraryLogicalDevice.
                return ((LibraryLogicalDevice)this.ModelAsElementObjectM.GetDefinition()).ConnectorMap;
            }
        }

        #endregion

        public bool IsCompact
        {
            get
            {
                // The match is a case-sensitive substring search on the logical type.
                return InstanceLogicalType.Contains("Compact");
            }
        }
        public bool IsModular
        {
            get
            {
                return InstanceLogicalType.Contains("Modular");
            }
        }
        public bool IsModular200
        {
            get
            {
                // The series test is a substring search, so any series containing "Modular200"
                // matches.
                string series = this["IDP_Device_Series"].ToString();
                return series.Contains("Modular200");
            }
        }
        public bool IsDCS
        {
            get
            {
                string series = this["IDP_Device_Series"].ToString();
                return series.Contains("DCS");
            }
        }

        public string ProjectSeries
        {
            get
            {
                if (this.HasDynamicProperty("IDP_Project_Series"))
                {
                    // Without the property the series is null. Callers must handle that.
                    return (string)this["IDP_Project_Series"];
                }
                return null;
            }
        }

        public bool SupportsExProcessImage
        {
            get
            {
                // A device without the property counts as not supporting it.
                return this.HasDynamicProperty("IDP_Supports_Extended_Process_Image") && (bool)this["IDP_Supports_Extended_Process_Image"];
            }
        }
        public bool SupportsExSCA
        {
            get
            {
                return this.HasDynamicProperty("IDP_Supports_Extended_SCA") && (bool)this["IDP_Supports_Extended_SCA"];
            }
        }

        public string DeviceAddress
        {
            get
            {
                if (this.HasDynamicProperty("IDP_Connection_DeviceAddress"))
                {
                    return (string)this["IDP_Connection_DeviceAddress"];
                }
                // Without the property the address is an empty string, not null, unlike
                // ProjectSeries.
                return "";
            }
        }

        /// <summary>
        /// The device property wins. Otherwise the limit follows the logical type or series: 368
        /// for Compact, 1024 for Modular, 2048 for Modular200, and 1024 for anything else. The
        /// Compact and Modular checks come first, so a Modular200 whose logical type also contains
        /// "Modular" gets 1024.
        /// </summary>
        public int MXAdressesCount
        {
            get
            {
                if (this.HasDynamicProperty("IDP_MXAddressesCount"))
                {
                    return (int)this["IDP_MXAddressesCount"];
                }
                else
                {
                    if (this.IsCompact)
                    {
                        return (368);
                    }
                    else if (this.IsModular)
                    {
                        return (1024);
                    }
                    else if (this.IsModular200)
                    {
                        return (1024 * 2);
                    }
                    else
                    {
                        return 1024;
                    }
                }
            }
        }

        /// <summary>
        /// The device property wins. Otherwise Compact gets 800 instructions and every other type
        /// 3000.
        /// </summary>
        public int OpCodeInstructionCount
        {
            get
            {
                if (this.HasDynamicProperty("IDP_OpCodeInstructionCount"))
                {
                    return (int)this["IDP_OpCodeInstructionCount"];
                }
                else
                {
                    if (this.IsCompact)
                    {
                        return 800;
                    }
                    else if (this.IsModular)
                    {
                        return (1000 * 3);
                    }
                    else if (this.IsModular200)
                    {
                        return (1000 * 3);
                    }
                    else
                    {
                        return 3000;
                    }
                }
            }
        }

        #region IDeviceVM
        /// <summary>
        /// Gets the DeviceInterfaceVM connected to this device.
        /// </summary>
        public IDeviceInterfaceVM DeviceInterface
        {
            get
            {
                return this.DeviceInterfaceVM;
            }
        }
        #endregion

        /// <summary>
        /// Gets the name postfix, which is used together with the name frame work 2.0.
        /// </summary>
        /// <returns>The name postfix.</returns>
        public string GetNamePostfix()
        {
            string devicePostfix = string.Empty;
            switch (this.DevType)
            {
                case LogicalDeviceTypeM.Master:
                    // A device type outside these three gets an empty postfix before any address
                    // is added.
                    devicePostfix = LocalizationMgr.GetString("IDS_Master", true);
                    break;
                case LogicalDeviceTypeM.Slave:
                    devicePostfix = LocalizationMgr.GetString("IDS_Slave", true);
                    break;
                case LogicalDeviceTypeM.Complex:
                    devicePostfix = LocalizationMgr.GetString("IDS_Complex", true);
                    break;
            }

            DocumentVM rootDoc = this.RootDocument;

            // A master normally hides its address, because it is always 0. In global network mode
            // the master shows its SMMC master address instead, when it has one. Slaves and
            // complex devices show their device address when they have the property.
            bool usingGlobalDeviceAddresses = this.DevType == LogicalDeviceTypeM.Master && (rootDoc == null || !rootDoc.IsGlobalNetworkMode);

            if (this.DevType == LogicalDeviceTypeM.Master && rootDoc != null && rootDoc.IsGlobalNetworkMode && this.HasDynamicProperty("IDP_LogSMMCMasterAddr"))
            {
                devicePostfix += " " + this["IDP_LogSMMCMasterAddr"];
            }
            else
            {
                if (!usingGlobalDeviceAddresses && this.HasDynamicProperty("IDP_LogDevAddr"))
                {
                    // The address is added after a space, for example "Slave" and address 3 give
                    // "Slave 3".
                    devicePostfix += " " + this["IDP_LogDevAddr"];
                }
            }

            return devicePostfix;
        }

        /// <summary>
        /// Gets a value indicating whether the properties can be shown in the properties grid.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <returns>Whether the properties can be shown in the properties grid.</returns>
        public override bool GetCanWrite(User user)
        {
            // A locked device cannot be written, whatever rights the user has.
            return base.GetCanWrite(user) && !this.IsLocked;
        }

        /// <summary>
        /// Called when the device is loaded.
        /// </summary>
        public override void OnLoaded()
        {
            base.OnLoaded();

            // The browser folders are built before the supported types are refreshed. The refresh
            // can update the library view of the active device.
            CreateBrowserStructure();
            RefreshSupportedChildrenLogTypesForLibrary();

            // Dummy masters do not take part in resource checking.
            if ((this.DevType == LogicalDeviceTypeM.Master && !this.IsDummyDevice) || this.DevType == LogicalDeviceTypeM.Complex)
            {
                // Connectors are counted before encoder combinations, matching the order used in
                // the constructor.
                UpdateFreeConnectorsForResourceChecker();
                UpdateFreeEncoderCombinationsForResourceChecker();
            }

            // Connector names are reloaded after loading, since they may depend on data resolved
            // only now.
            foreach (LogicalConnectorVM logicalConnector in this.LogicalConnectorsVM)
            {
                logicalConnector.ReloadName();
            }
        }

        /// <summary>
        /// Gets all <see cref="LogicalConnectorVM"/> of this device.
        /// This calls recursive if desired.
        /// </summary>
        /// <param name="goThroughSlaves">If slaves will also be included.</param>
        /// <returns>The <see cref="IEnumerable{T}"/> of type <see cref="LogicalConnectorVM"/> with all connectors.</returns>
        public IEnumerable<LogicalConnectorVM> GetDeviceConnectors(bool goThroughSlaves = true)
        {
            // Slave connectors are appended recursively after this device's own, so the order is
            // depth-first by child order.
            var connectors = this.LogicalConnectorsVM;
            if (goThroughSlaves)
            {
                foreach (var child in this.SlaveChildren)
                {
                    // The recursive call uses the default, so nested slaves are always included
                    // whatever flag this level got.
                    var grandchildrenCons = child.GetDeviceConnectors();
                    connectors = connectors.Concat(grandchildrenCons);
                }
            }

            return connectors;
        }

        /// <summary>
        /// Gets all device connectors that might be used for logical connectors by going through the whole instance tree.
        /// </summary>
        /// <param name="forConnector">The logical connector to check, or null to only check for 'occupation' and 'isEnabled' Properties instead of Guid.</param>
        /// <returns>The enumeration of connectors to use.</returns>
        public IEnumerable<LogicalConnectorVM> GetFreeDeviceConnectors(LogicalConnectorVM forConnector = null)
        {
            // The explicit null second argument makes this call resolve to the three-parameter
            // overload, not to this method again. That overload's defaults make the search cover
            // the slaves.
            return GetFreeDeviceConnectors(forConnector, null);
        }

        /// <summary>
        /// All device connectors for the given logical in the instance tree of this device.
        /// </summary>
        /// <param name="forConnector">The logical connector to check, or null to only check for 'occupation' and 'isEnabled' Properties instead of Guid.</param>
        /// <param name="allConnectors">Location for connectors, can be null.</param>
        /// <param name="goThroughSlaves">Don't set to false.</param>
        /// <returns>The enumeration of connectors to use.</returns>
        public IEnumerable<LogicalConnectorVM> GetFreeDeviceConnectors(LogicalConnectorVM forConnector = null, UndoObservableCollection<ObjectVM> allConnectors = null, bool goThroughSlaves = true)
        {
            // Without a reference connector, "free" means unoccupied and enabled. With one, it
            // means compatible with that connector according to its own check.
            var connectors = forConnector == null ? this.LogicalConnectorsVM.Where(con => con.IsOccupied == false && con.IsEnabled) : this.LogicalConnectorsVM.Where(con => forConnector.CanConnectWith(con, allConnectors));
            if (goThroughSlaves)
            {
                foreach (var child in this.SlaveChildren)
                {
                    // Only the first two arguments are passed, so every nested level searches its
                    // slaves again.
                    var grandchildrenCons = child.GetFreeDeviceConnectors(forConnector, allConnectors);
                    connectors = connectors.Concat(grandchildrenCons);
                }
            }

            return connectors;
        }

        /// <summary>
        /// The connectors of the instance tree which are enabled, occupied and of the given type.
        /// </summary>
        /// <param name="signalType">The type to search for.</param>
        /// <param name="goThroughSlaves">If slaves will also be included.</param>
        /// <returns>The connectors in the instance tree that match the criteria.</returns>
        public IEnumerable<LogicalConnectorVM> GetOccupiedConnectorsOfType(string signalType, bool goThroughSlaves = true)
        {
            var connectors = this.LogicalConnectorsVM.Where(con => con.IsEnabled && con.SignalType == signalType && con.LinkedConnectorVM != null);
            if (goThroughSlaves)
            {
                foreach (var child in this.SlaveChildren)
                {
                    // The recursive call uses the default for goThroughSlaves, so slaves of slaves
                    // are searched as well.
                    var grandchildrenCons = child.GetOccupiedConnectorsOfType(signalType);
                    connectors = connectors.Concat(grandchildrenCons);
                }
            }

            return connectors;
        }

        /// <summary>
        /// Gets the logical connector by <see cref="Guid"/>.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns>The logical connector.</returns>
        public LogicalConnectorVM GetConnectorByGuid(Guid id)
        {
            // This device is searched first, then each slave recursively. The first match wins.
            var connector = this.LogicalConnectorsVM.FirstOrDefault(con => con.Id == id);
            if (connector == null)
            {
                foreach (var child in this.SlaveChildren)
                {
                    connector = child.GetConnectorByGuid(id);
                    if (connector != null)
                    {
                        return connector;
                    }
                }
            }

            return connector;
        }

        /// <summary>
        /// Called when a linked logical connector of this device was changed.
        /// </summary>
        /// <param name="changedConnector">The changed connector.</param>
        /// <param name="oldLinkedConnector">The old linked connector.</param>
        public override void OnLogicalLinkedConnectorChanged(LogicalConnectorVM changedConnector, LogicalConnectorVM oldLinkedConnector)
        {
            // Selected children can show signal enums in the grid, so only those are reloaded.
            var selectedChildren = this.ChildrenVMReadOnly.OfType<LogicalItemVM>().Where(child => child.IsSelected);

            foreach (var li in selectedChildren)
            {
                li.ReloadSignalEnumsProperties();
            }

            if (changedConnector.SignalType == "EMU")
            {
                // An EMU link change affects every logical item under a master or complex device.
                // It is skipped while the document is opening.
                if (this.DevType == LogicalDeviceTypeM.Master || this.DevType == LogicalDeviceTypeM.Complex)
                {
                    if (!DocumentVM.IsOpening)
                    {
                        foreach (var elem in this.GetAllDescendantsAs<LogicalItemVM>())
                        {
                            // All logical items below the device are reloaded, not only the
                            // selected children handled above.
                            elem.ReloadEMUSignalEnumsProperties(false, changedConnector);
                        }
                    }
                }
            }

            DocumentVM doc = this.RootDocument;
            // selectedChildren is a lazy query, so this evaluates the selection again at this
            // point.
            if (selectedChildren.Any() && doc != null)
            {
                doc.UpdatePropertyGrid();
            }

            UpdateFreeConnectorsForResourceChecker();

            // A slave's connector change is reported to its master as well, so the master updates
            // its signal enums and resource counts.
            var parent = this.RootAsMasterDevice;
            if (this.DevType == LogicalDeviceTypeM.Slave && parent != null)
            {
                // The master is not a slave, so this forwarding stops after one level.
                parent.OnLogicalLinkedConnectorChanged(changedConnector, oldLinkedConnector);
            }
        }

        /// <summary>
        /// Get whether the local network scheme is enabled, or not.
        /// </summary>
        /// <returns>True if the local network scheme should be enabled, false otherwise.</returns>
        public bool IsLocalNetworkSchemeEnabled()
        {
            return this.HasDynamicProperty("IDP_Local_Network_Enabled") && (bool)this["IDP_Local_Network_Enabled"];
        }

        /// <summary>
        /// Get whether the fast-channel network scheme is enabled, or not.
        /// </summary>
        /// <returns>True if the fastchannel is enabled, false otherwise.</returns>
        public bool IsFastChannelSchemeEnabled()
        {
            return this.HasDynamicProperty("IDP_FastChannel_Enabled") && (bool)this["IDP_FastChannel_Enabled"];
        }

        /// <summary>
        /// Gets a value indicating whether the given network kind is enabled, or not.
        /// </summary>
        /// <param name="networkKind">The network kind.</param>
        /// <returns>Whether the network is enabled, or not.</returns>
        public bool IsNetworkEnabled(string networkKind)
        {
            string propertyName = NetworkVM.GetNetworkPropertyName(networkKind);
            if (this.HasDynamicProperty(propertyName))
            {
                // Network properties are either bool flags or enums where "None" means off. Any
                // other type counts as disabled.
                if (this[propertyName] is bool)
                {
                    return (bool)this[propertyName];
                }

                string value = this[propertyName] as string;
                if (value != null)
                {
                    return value != "None";
                }
            }

            return false;
        }

        /// <summary>
        /// Gets a value indicating whether the given network kind is supported, or not.
        /// </summary>
        /// <param name="networkKind">The network kind.</param>
        /// <returns>True if the given network kind is supported, or not.</returns>
        public bool IsNetworkSupported(string networkKind)
        {
            return this.ModelAsLogicalDeviceM.IsNetworkSupported(networkKind);
        }

        /// <summary>
        /// Enables or disables the given network kind.
        /// </summary>
        /// <param name="networkKind">The network kind.</param>
        /// <param name="enabled">Whether the network kind should be eneabled, or not.</param>
        public void SetNetworkEnabled(string networkKind, bool enabled)
        {
            string propertyName = NetworkVM.GetNetworkPropertyName(networkKind);
            // Only bool network properties can be set here. Enum properties are left unchanged.
            if (this.HasDynamicProperty(propertyName) && this[propertyName] is bool)
            {
                this[propertyName] = enabled;
            }
        }

        /// <summary>
        /// Call this function to assure that every device that can link to this device has at least one sheet in the sheet-scheme.
        /// </summary>
        /// <param name="parentDocVM">The parent document.</param>
        /// <param name="exceptionTypes">The schemetypes for which no new sheet should be addded.</param>
        public void AddOneSheetToEachScheme(DocumentVM parentDocVM, params SchemeTypeM[] exceptionTypes)
        {
            // Each scheme that exists and is not excluded gets exactly one new sheet owned by this
            // device.
            if (!exceptionTypes.Contains(SchemeTypeM.Terminal))
            {
                var terminalScheme = parentDocVM.GetSchemeChildByType(SchemeTypeM.Terminal);
                if (terminalScheme != null)
                {
                    // The new sheet is owned by this device, so GetMySheets and GetAllMySheets
                    // find it.
                    terminalScheme.AddSheet(this);
                }
            }

            if (!exceptionTypes.Contains(SchemeTypeM.Wiring))
            {
                var wiringScheme = parentDocVM.GetSchemeChildByType(SchemeTypeM.Wiring);
                if (wiringScheme != null)
                {
                    wiringScheme.AddSheet(this);
                }
            }

            if (!exceptionTypes.Contains(SchemeTypeM.Functional))
            {
                var functionalScheme = parentDocVM.GetSchemeChildByType(SchemeTypeM.Functional);
                if (functionalScheme != null)
                {
                    functionalScheme.AddSheet(this);
                }
            }

            if (!exceptionTypes.Contains(SchemeTypeM.Network))
            {
                var networkScheme = parentDocVM.GetSchemeChildByType(SchemeTypeM.Network);
                if (networkScheme != null)
                {
                    networkScheme.AddSheet(this);
                }
            }

            if (!exceptionTypes.Contains(SchemeTypeM.FastChannel))
            {
                var fastChannelNetworkScheme = parentDocVM.GetSchemeChildByType(SchemeTypeM.FastChannel);
                if (fastChannelNetworkScheme != null)
                {
                    fastChannelNetworkScheme.AddSheet(this);
                }
            }
        }
        
        /// <summary>
        /// Gets the all sheets that belong to this device and are located in the current document.
        /// </summary>
        /// <returns>All sheets.</returns>
        public IEnumerable<SheetVM> GetMySheets()
        {
            DocumentVM doc = this.RootDocument;
            if (doc != null)
            {
                // Without a document the result is null, unlike GetAllMySheets, which returns an
                // empty list.
                return doc.VisualTreeVM.GetAllDescendantsShallow(d => d is SheetVM && ((SheetVM)d).Owner == this).Cast<SheetVM>();
            }

            return null;
        }

        /// <summary>
        /// Called when this item was dropped.
        /// </summary>
        /// <param name="customParams">Custom params used while dropping.</param>
        /// <param name="autoConnectLogConnectors">true if logical connectors should be auto-connected. False otherwise.</param>
        /// <returns>True should be returned if the drop should be canceled.</returns>
        public override bool OnDropped(IDictionary<string, object> customParams, bool autoConnectLogConnectors = true)
        {
            // The browser folders and free connectors must exist before the preferred connectors
            // are auto-connected.
            CreateBrowserStructure();
            UpdateFreeConnectorsForResourceChecker();
            AutoConnectAllPreferredConnectors();
            bool retVal = base.OnDropped(customParams, autoConnectLogConnectors);
            // The profile cache is used only once. After the first drop it is cleared, and the
            // sheets it brought are loaded now that the device sits in the tree.
            if (ModelAsLogicalDeviceM.ComplexProfileCache != null)
            {
                // The cache is cleared before the sheets are loaded, so a later drop does not load
                // them again.
                ModelAsLogicalDeviceM.ComplexProfileCache = null;
                foreach (SchemeVM scheme in RootDocument.VisualTreeVM.ChildrenVMReadOnly.OfType<SchemeVM>())
                {
                    foreach (SheetVM sheet in scheme.SheetsVM.Where(sheet => sheet.Owner == this))
                    {
                        // Only sheets owned by this device are loaded. Sheets of other devices in
                        // the same scheme are left alone.
                        sheet.OnLoaded();
                    }
                }
            }

            // Attached slaves can add supported types, so the library cache is refreshed after the
            // drop.
            RefreshSupportedChildrenLogTypesForLibrary();

            return retVal;
        }

        /// <summary>
        /// Brings this item to view.
        /// </summary>
        public override void BringToView()
        {
            // A dummy device has no element view of its own. It shows the terminal scheme unless a
            // terminal or wiring scheme is already active.
            if (this.IsDummyDevice)
            {
                DocumentVM doc = this.RootDocument;
                if (doc.ActiveSchemeVM == null
                    || (doc.ActiveSchemeVM != null && doc.ActiveSchemeVM.SchemeType != SchemeTypeM.Terminal && doc.ActiveSchemeVM.SchemeType != SchemeTypeM.Wiring))
                {
                    SchemeVM scheme = doc.GetSchemeChildByType(SchemeTypeM.Terminal);
                    // If the terminal scheme is missing or hidden, nothing is brought into view.
                    if (scheme != null && scheme.IsVisible)
                    {
                        scheme.BringToView();
                        return;
                    }
                }
            }
            else
            {
                base.BringToView();
            }
        }

        /// <summary>
        /// Called when children have moved in the parent-childs tree.
        /// </summary>
        /// <param name="newItems">The items which changed their position.</param>
        protected override void OnChildrenMoved(IEnumerable<ObjectVM> newItems)
        {
            base.OnChildrenMoved(newItems);

            if (this.IsMaster)
            {
                // Moving slaves changes their positions, and the addresses follow the position.
                this.UpdateLogDevAdressesOfSlaves();
            }

            if (newItems != null)
            {
                // Only the first moved SD-Bus group is notified.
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

            foreach (SimpleBrowserFolderVM folder in this.BrowserFoldersReadOnly)
            {
                folder.OnLanguageChanged();
            }
        }

        /// <summary>
        /// Assign symbol address for connectors, if they don't already have one.
        /// </summary>
        public void AssignSymbolAddressForConnectors()
        {
            foreach (VisualConnectorVM wiringConnectorVM in this.GetAllConnectorVMsAccordingScheme(SchemeTypeM.Wiring))
            {
                if (wiringConnectorVM.LogicalConnectorVM != null)
                {
                    // Generate symbol address for connectors that still don't have one.
                    if (string.IsNullOrEmpty(wiringConnectorVM["IDP_Symbol_Address"] as string))
                    {
                        // The logical connector's name becomes the symbol address.
                        string symAddress = wiringConnectorVM.LogicalConnectorVM.Name;
                        wiringConnectorVM["IDP_Symbol_Address"] = symAddress;

                        if (wiringConnectorVM.LogicalConnectorVM.LinkedConnectorVM != null
                            && wiringConnectorVM.LogicalConnectorVM.LinkedConnectorVM.VisualWiringConnectorVM != null)
                        {
                            // The linked end gets the same address. This runs only when this end
                            // had none.
                            wiringConnectorVM.LogicalConnectorVM.LinkedConnectorVM.VisualWiringConnectorVM["IDP_Symbol_Address"] = symAddress;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns <code>true</code> if the logical element can be attached to the device according to its <code>LogType</code> and the type of the device.
        /// </summary>
        /// <param name="childLogE">The logical element <see cref="LogicalElementVM"/> to check if can be attached.</param>
        /// <returns><code>true</code> if the logical element can be attached to the device according to its <code>LogType</code> and the type of the device.</returns>
        public bool CanAttachChildTyType(LogicalElementVM childLogE)
        {
            string logType = childLogE.InstanceLogicalType;

            // Master devices are never children. Slave and complex types must be listed by the
            // definition. Peripherals must appear among the supported peripheral types. Functional
            // blocks, networks and everything else are accepted.
            if (logType.Contains("MasterDevice"))
            {
                // "MasterDevice" is tested first, so such a type is rejected even if it also
                // contains another marker.
                return false;
            }
            else if (logType.Contains("SlaveDevice"))
            {
                // Slave types are checked against the definition list, which is empty for devices
                // other than masters.
                return GetSupportedSlaveChildren().Contains(logType);
            }
            else if (logType.Contains("ComplexDevice"))
            {
                return GetSupportedComplexChildren().Contains(logType);
            }
            else if (childLogE.IsPeripheral)
            {
                // The supported peripheral list also contains the peripheral types of all slaves.
                return GetSupportedPeripheralChildren().Contains(logType);
            }
            else if (Constants.IsFunctionalBlock(logType))
            {
                return true;
            }
            else if (logType.Contains("Network"))
            {
                switch (DevType)
                {
                    case LogicalDeviceTypeM.Master:
                        return true;
                    case LogicalDeviceTypeM.Slave:
                        return true;
                    case LogicalDeviceTypeM.Complex:
                        return true;
                }
            }

            return true;
        }

        /// <summary>
        /// Executed when the GlobalNetworkMode of the top <see cref="DocumentVM"/> has been changed.
        /// To update the context menu and the <see cref="VisualElementVM"/>s.
        /// </summary>
        public void OnGlobalNetworkModeChanged()
        {
            // The device's own context menu is rebuilt first, then that of each of its visual
            // elements.
            UpdateContextMenu();
            foreach (VisualElementVM visEl in this.VisualElementsVM)
            {
                visEl.UpdateContextMenu();
            }
        }

        /// <summary>
        /// Locks the instance with the given password.
        /// </summary>
        /// <param name="password">The password.</param>
        /// <param name="lockedBy">Information about the user.</param>
        public void Lock(string password, string lockedBy)
        {
            // The entered password is stored through the undoable setter before the model is
            // locked, so undo restores it together with the lock.
            this.OldPassword = password;
            // The plain password is kept in OldPassword, while the model receives it through
            // SetPassword.
            this.ModelAsLogicalDeviceM.SetPassword(password, lockedBy);
            this.RaisePropertyChanged("IsLocked");
            this.RaisePropertyChanged("LockedBy");

            // Visual items cache their editability, so each one is told about the lock change.
            foreach (VisualItemVM visualItem in this.VisualItemsVM)
            {
                visualItem.OnLockedChanged();
            }
        }

        /// <summary>
        /// Unlocks the instance with the given password.
        /// </summary>
        /// <param name="password">The password to validate and use to unlock.</param>
        /// <returns>True if successful, false otherwise.</returns>
        public bool UnLock(string password)
        {
            // A wrong password leaves the lock and all state untouched.
            if (this.ModelAsLogicalDeviceM.ValidatePassword(password) == false)
            {
                return false;
            }

            // A valid password removes the lock completely. OldPassword is not cleared.
            this.ModelAsLogicalDeviceM.ResetPassword();
            this.RaisePropertyChanged("IsLocked");
            this.RaisePropertyChanged("LockedBy");

            foreach (VisualItemVM visualItem in this.VisualItemsVM)
            {
                visualItem.OnLockedChanged();
            }

            return true;
        }

        /// <summary>
        /// Get a dictionary with all properties.
        /// </summary>
        /// <returns>
        /// Dictionary with all properties.
        /// </returns>
        public Dictionary<string, List<IBaseProperty>> GetDictionaryOfProperties()
        {
            return null;
        }

        /// <summary>
        /// Add properties to this object.
        /// </summary>
        /// <param name="props">properties.</param>
        /// <returns>
        /// List with error messages.
        /// </returns>
        public List<string> AddProperties(Dictionary<string, List<IBaseProperty>> props)
        {
            return null;
        }

        /// <summary>
        /// Resets all properties.
        /// </summary>
        public void ResetProperties()
        {
        }

        /// <summary>
        /// Validates the instance password.
        /// </summary>
        /// <param name="password">The password to validate.</param>
        /// <returns>Whether the password was valid, or not.</returns>
        public bool ValidatePassword(string password)
        {
            return this.ModelAsLogicalDeviceM.ValidatePassword(password);
        }

        /// <summary>
        /// Gets all valid encoder combinations. A valid encoder combination can for example that the DualChannelEncoder
        /// is available. The combination also should have entries with two connections each, one for
        /// the encoder channel one and one for the other channel. Note that this function doesn't check the
        /// last rule and leaves it up to the user of the function to enforce it. Also see the
        /// other GetValidEncoderCombinations function to see how the list should look like. This function
        /// does not have a parameter for the space left over on the backplane of a Modular device, and it
        /// assumes that this has already been taken care of.
        /// </summary>
        /// <returns>Returns all EncoderCombinationItems that are not disabled.</returns>
        public IEnumerable<EncoderCombinationM> GetValidEncoderCombinations()
        {
            if (this.ModelAsLogicalDeviceM.EncoderCombinations == null)
            {
                // A device without combinations gives an empty sequence rather than null, so
                // callers can enumerate it directly.
                return Enumerable.Empty<EncoderCombinationM>();
            }
            else
            {
                // A combination passes only if both conditions hold. If it names a "true"
                // property, that property must exist and be true. If it names a "false" property,
                // that property must exist and be false. A named property that the device lacks
                // excludes the combination, and an empty or null id leaves that side
                // unconstrained.
                return this.ModelAsLogicalDeviceM.EncoderCombinations.Where(comb => (string.IsNullOrEmpty(comb.PropertyValueIsTrueId) || (HasProperty(comb.PropertyValueIsTrueId) && (bool)this[comb.PropertyValueIsTrueId])) && (string.IsNullOrEmpty(comb.PropertyValueIsFalseId) || (HasProperty(comb.PropertyValueIsFalseId) && !(bool)this[comb.PropertyValueIsFalseId])));
            }
        }

        /// <summary>
        /// Gets all valid encoder combinations that have connected or unconnected connectors with the project.
        /// A valid encoder combination can for example that the DualChannelEncoder is available.
        /// </summary>
        /// <param name="ignoreEncoderCobConnectors">Optional parameter that if set will NOT consider encoder combs with connected connectors to own ignoreEncoderCobConnectors owner.
        /// (For example, if changing the axis of own encoder comb owner, want to include the currently selected encoder comb axis as available).
        /// </param>
        /// <returns>Returns all EncoderCombinationItems that are valid not disabled and have free connectors.</returns>
        public IEnumerable<EncoderCombinationM> GetValidEncoderCombinationsWithFreeDevConnectors(LogicalItemVM ignoreEncoderCobConnectors = null)
        {
            foreach (var encoderCombinationM in this.GetValidEncoderCombinations())
            {
                bool hasFreeConnectors = true;
                foreach (var connection in encoderCombinationM.Connections)
                {
                    // The third item of a connection is the library id of the device connector
                    // that it uses.
                    var devConnector = LogicalConnectorsVM.FirstOrDefault(con => con.LibraryId == connection.Item3);
                    // A combination connector id that matches no device connector here does not
                    // block the combination.
                    if (devConnector?.LinkedConnectorVM != null)
                    {
                        LogicalEncoderCombItemVM owner = devConnector.LinkedConnectorVM.GetFirstAncestorAs<LogicalEncoderCombItemVM>();
                        // Only connectors taken by an encoder combination block the combination.
                        // Connectors linked to anything else are ignored here.
                        if (owner != null) //if occupied by EncoderCombItem ...
                        {
                            //.. and not occupied by own owner
                            if (ignoreEncoderCobConnectors == null || ignoreEncoderCobConnectors != owner)
                            {
                                // One blocked connector is enough, so the remaining connections
                                // are not checked.
                                hasFreeConnectors = false;
                                break;
                            }
                        }
                    }
                }

                if (hasFreeConnectors)
                {
                    // The method is an iterator. Connector occupation is read when the result is
                    // enumerated.
                    yield return encoderCombinationM;
                }
            }
        }

        /// <summary>
        /// Gets all encoder combinations.
        /// </summary>
        /// <returns>Returns all encoder combinations of this device, or an empty enumeration if there are none.</returns>
        public IEnumerable<EncoderCombinationM> GetAllEncoderCombinations()
        {
            if (this.ModelAsLogicalDeviceM.EncoderCombinations == null)
            {
                return Enumerable.Empty<EncoderCombinationM>();
            }
            else
            {
                return this.ModelAsLogicalDeviceM.EncoderCombinations;
            }
        }

        /// <summary>
        /// Gets the start of the address index for the MXs as it is defined in the technical specification.
        /// This mostly depends on if a fieldbus is present or not.
        /// </summary>
        /// <returns>Gets the startaddress shift, otherwise 1.</returns>
        public uint GetStartMXAddressIndex()
        {
            // The MX start index is 1 unless exactly one fieldbus network is enabled whose usage
            // is "Safe" or "Both" and which does not set IDP_DoNotShiftMX. In that case it is the
            // fieldbus shift property, or 193 when the fieldbus has no such property.
            if (!IsNetworkEnabled("Fieldbus"))
            {
                return 1;
            }

            var children = ChildrenVM.OfType<NetworkVM>().Where(network => network.NetworkKind == "Fieldbus");

            // Zero fieldbus children, or more than one, both fall back to 1.
            if (children.Count() != 1)
            {
                // Count() enumerates the filter once here. FirstOrDefault below enumerates it
                // again.
                return 1;
            }

            // Exactly one fieldbus exists at this point. The null check covers a child removed
            // between the two enumerations.
            NetworkVM firstFieldbusVM = children.FirstOrDefault();
            if (firstFieldbusVM == null
                || !firstFieldbusVM.HasDynamicProperty("IDP_Usage"))
            {
                return 1;
            }

            string usage = firstFieldbusVM["IDP_Usage"] as string;

            bool doNotShiftMX = false;
            if (firstFieldbusVM.HasDynamicProperty("IDP_DoNotShiftMX"))
            {
                doNotShiftMX = (bool)firstFieldbusVM["IDP_DoNotShiftMX"];
            }


            if (string.IsNullOrEmpty(usage))
            {
                return 1;
            }

            if (doNotShiftMX)
            {
                return 1;
            }

            if (usage != "Safe" && usage != "Both")
            {
                return 1;
            }

            if (!firstFieldbusVM.HasDynamicProperty("IDP_FieldbusMXShift"))
            {
                // With a shifting fieldbus that has no shift property, the fixed start index 193
                // is used.
                return 193;
            }

            object val = null;
            firstFieldbusVM.GetPropertyValue("IDP_FieldbusMXShift", ref val);
            uint retVal = 0;
            // A value that does not parse as an unsigned integer gives 0, because TryParse leaves
            // its out value at 0.
            uint.TryParse(val.ToString(), out retVal);
            return retVal;
        }

        /// <summary>
        /// Gets the number of the available time monitored resources for this device.
        /// </summary>
        /// <returns>The number of the available time monitored resources.</returns>
        public uint GetTimeMonitoredCount()
        {
            ResourceCheckerM.Resource timeMonitoredRes = this.ResourceChecker.GetResource("TimeMonitored");
            if (timeMonitoredRes == null)
            {
                // Without the resource the count is 0, so a device without time monitoring offers
                // none.
                return 0;
            }
            else
            {
                return (uint)timeMonitoredRes.GetNumberOfAllSlots();
            }
        }

        /// <summary>
        /// Gets the number of the available time monitored F resources for this device.
        /// </summary>
        /// <returns>The number of the available time monitored F resources.</returns>
        public uint GetTimeMonitoredFCount()
        {
            ResourceCheckerM.Resource timeMonitoredFRes = this.ResourceChecker.GetResource("TimeMonitoredF");
            if (timeMonitoredFRes == null)
            {
                // Without the resource the count is 0.
                return 0;
            }
            else
            {
                return (uint)timeMonitoredFRes.GetNumberOfAllSlots();
            }
        }

        /// <summary>
        /// Gets the number of MEAs that this instance can use.
        /// </summary>
        /// <returns>The number of MEAs that are allowed for this instance.</returns>
        public uint GetMEACount()
        {
            ResourceCheckerM.Resource meaRes = this.ResourceChecker.GetResource("MEA");
            if (meaRes == null)
            {
                // Without an MEA resource the device allows 2 MEAs. For the time monitored
                // resources the default is 0.
                return 2;
            }
            else
            {
                return (uint)meaRes.GetNumberOfAllSlots();
            }
        }

        /// <summary>
        /// Gets the validation results of this device and its children.
        /// </summary>
        /// <param name="iterateOverChildren">Not used.</param>
        /// <returns>The validation results.</returns>
        internal override string GetValidationResults(bool iterateOverChildren = true)
        {
            // The base is asked without children, so only this device's own text comes first.
            // Descendants are listed by name after the separator.
            StringBuilder stringBuider = new StringBuilder(base.GetValidationResults(false));
            stringBuider.Append('*');
            // The descendants' validation text is not included. Only the names of descendants with
            // errors are listed, one per line, after a '*' separator.
            var objsWithFrstErr = this.GetAllDescendantsAs<ElementObjectVM>().Where(t => !string.IsNullOrWhiteSpace(t.GetValidationResults()));
            // The result is lazy. Each descendant is validated when string.Join enumerates it.
            var joinedObjsErr = string.Join(Environment.NewLine, objsWithFrstErr.Select(t => t.Name));
            if (!string.IsNullOrWhiteSpace(joinedObjsErr))
            {
                // AppendLine adds a trailing newline after the list of names.
                stringBuider.AppendLine(joinedObjsErr);
            }
            // Only the separator means there are no errors, so the result is empty.
            if (stringBuider.ToString() == '*'.ToString())
            {
                return string.Empty;
            }
            return stringBuider.ToString();
        }

        public override void UpdateLocalProperties()
        {
            // Visual elements are updated first, then dependencies, evaluation and overrides, in
            // this order.
            foreach (VisualElementVM vis in this.VisualElementsVM)
            {
                // The visual elements are updated with false before the device's own properties
                // are recalculated.
                vis.UpdateProperties(false);
            }
            this.UpdatePropertyDependences();
            this.EvaluateProperties();
            this.UpdatePropertyOverrides();
        }

        /// <summary>
        /// Gets a value indicating whether used PRF logical blocks. 
        /// </summary>
        /// <returns>True if such blocks are used, false otherwise.</returns>
        public bool IsPRFUsed()
        {
            var prfList = new List<ObjectVM>();
            // PRF counts position reference and safe matrix blocks, so a safe matrix also sets SMF
            // below.
            this.GetAllDescendants(prfList, (obj) => (obj is LogicalElementVM && (((LogicalElementVM)obj).LibraryId.StartsWith("IDE_Position_Reference") || ((LogicalElementVM)obj).LibraryId.StartsWith("IDE_Safe_Matrix"))));
            // The list is only tested for entries. Blocks are matched by library id prefix.
            return prfList.Any();
        }

        public bool IsSPMUsed()
        {
            var spmList = new List<ObjectVM>();
            // DSI communication and SPB blocks, matched by library id prefix, both count.
            this.GetAllDescendants(spmList, (obj) => (obj is LogicalElementVM && (((LogicalElementVM)obj).LibraryId.StartsWith("IDE_DSI_Communication") || ((LogicalElementVM)obj).LibraryId.StartsWith("IDE_SPB"))));
            return spmList.Any();
        }

        public bool IsSMFUsed()
        {
            var smfList = new List<ObjectVM>();
            // Safe matrix blocks are matched by library id prefix.
            this.GetAllDescendants(smfList, (obj) => (obj is LogicalElementVM && (((LogicalElementVM)obj).LibraryId.StartsWith("IDE_Safe_Matrix"))));
            return smfList.Any();
        }

        public void SetExportTreeVM(ExportTreeVM exportTreeVM)
        {
            // Only one export tree is kept. The old one is detached before the new one is
            // attached, and the browser folder is rebuilt.
            if (this.ExportTreeVM != null) DetachChild(this.ExportTreeVM);
            // After the attach, the browser folder is rebuilt so it shows the new tree.
            this.AttachChild(exportTreeVM, false);
            this.RefreshExportTreeFolder();
        }

        #region Protected Methods (not overriding)

        #region Overriding Property Methods - Undo

        /// <summary>
        /// Allows to change a property before it is actually changed.
        /// </summary>
        /// <param name="propertyName">The name of the property to change.</param>
        /// <param name="originalValue">The original value.</param>
        /// <param name="newValue">The new value.</param>
        protected override void OnPropertyChanging(string propertyName, object originalValue, ref object newValue)
        {
            base.OnPropertyChanging(propertyName, originalValue, ref newValue);

            if (propertyName.StartsWith("NETWORK_"))
            {
                if (propertyName == NetworkVM.GetNetworkPropertyName("Complex"))
                {
                    // The Complex network property is an enum whose "off" value is "None".
                    // Decentral and SD-Bus below are bool properties.
                    if ((string)newValue == "None" && this.ComplexChildren.Any())
                    {
                        // The prompt is shown before the value changes. Answering yes deletes the
                        // dependent devices and networks inside the changing callback, and the new
                        // value is then applied.
                        if (SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Delete_Complex_Devices", "IDS_Warning", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                        {
                            // Delete all complex devices
                            foreach (LogicalDeviceVM complex in this.ComplexChildren.ToList())
                            {
                                // ToList takes a snapshot because deleting children may change the
                                // collection being enumerated.
                                complex.DoDelete();
                            }

                            // And delete all networks, that are associated with this network property
                            foreach (var network in this.ChildrenVMReadOnly.OfType<NetworkVM>().Where(net => net.NetworkKind == "Complex").ToList())
                            {
                                network.DoDelete();
                            }
                        }
                        else
                        {
                            // Declining the prompt keeps the original value, and nothing has been
                            // deleted at that point.
                            newValue = originalValue;
                            return;
                        }
                    }
                }
                else if (propertyName == NetworkVM.GetNetworkPropertyName("Decentral"))
                {
                    // The cast assumes the Decentral network property is a bool, as the comment
                    // above states.
                    if ((bool)newValue == false && this.DecentralSlaveChildren.Any())
                    {
                        if (SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Delete_Decentral_Devices", "IDS_Warning", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                        {
                            // Delete all decentral slave devices.
                            foreach (LogicalDeviceVM decentralDev in this.DecentralSlaveChildren.ToList())
                            {
                                decentralDev.DoDelete();
                            }

                            // And delete all networks, that are associated with this network property
                            foreach (var network in this.ChildrenVMReadOnly.OfType<NetworkVM>().Where(net => net.NetworkKind == "Decentral").ToList())
                            {
                                network.DoDelete();
                            }
                        }
                        else
                        {
                            newValue = originalValue;
                            return;
                        }
                    }
                }
                else if (propertyName == NetworkVM.GetNetworkPropertyName("SD-Bus"))
                {
                    if ((bool)newValue == false && this.ChildrenVM.OfType<LogicalSDBusGroupVM>().Any())
                    {
                        if (SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Delete_SDBus_Groups", "IDS_Warning", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                        {
                            // Delete all SD-Bus groups.
                            foreach (LogicalSDBusGroupVM sdBusGroup in this.ChildrenVM.OfType<LogicalSDBusGroupVM>().ToList())
                            {
                                sdBusGroup.DoDelete();
                            }
                        }
                        else
                        {
                            newValue = originalValue;
                            return;
                        }
                    }
                }
            }
            else
            {
                switch (propertyName)
                {
                    case "IDP_Axis_Count":
                        // The warning is shown only when an axis count was already set and an
                        // encoder combination of the parent is owned by this device. Declining it
                        // restores the old value.
                        if (!string.IsNullOrEmpty((string)originalValue) &&
                            GetParentMasterOrComplexDevice().ChildrenVMReadOnly.OfType<LogicalEncoderCombItemVM>().Any(encoderCombItem => encoderCombItem.GetAxisOwnerDevice() == this) &&
                            (SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Axis_Count_Changing_Warning", "IDS_Warning", MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
                            )
                        {
                            newValue = originalValue;
                            return;
                        }
                        break;
                    case "IDP_LogDevAddr":
                        // Non-integer values pass through unchecked.
                        if (newValue is int)
                        {
                            int devAddr = (int)newValue;
                            if (this.IsMaster)
                            {
                                // A master's address is forced to 0 whatever value was requested.
                                if (devAddr != 0)
                                {
                                    // Master device can only have device address 0.
                                    newValue = 0;
                                    return;
                                }
                            }
                            else if (this.IsSlave)
                            {
                                LogicalDeviceVM masterDev = this.ParentDeviceVM;

                                if (masterDev != null)
                                {
                                    // A slave address must lie between 1 and the number of slaves
                                    // of the master. With 3 slaves, only 1, 2 or 3 are accepted.
                                    // Any other value silently restores the original.
                                    if (devAddr < 1 || devAddr > masterDev.SlaveChildren.Count())
                                    {
                                        // The range check is skipped when the slave has no parent
                                        // device. Any integer is then accepted.
                                        newValue = originalValue;
                                        return;
                                    }
                                }
                            }
                        }

                        break;
                }
            }
        }

        #region Overriding OnPropertyChanged

        /// <summary>
        /// Called after a property has changed.
        /// </summary>
        /// <param name="propertyName">The name of the property that has changed.</param>
        /// <remarks>
        /// Overriding this method allows to do special work when a property has changed.
        /// For example, when the IsSelected property has changed it's sometimes necessary
        /// to do special work depending on the property's new value.
        /// </remarks>
        protected override void OnPropertyChanged(string propertyName)
        {
            // The encoder combination enums are rebuilt before the base raises the change, so the
            // property grid that reacts to the selection sees current choices. This is skipped
            // during undo or redo so that no new property writes are recorded then.
            if (propertyName == "IsSelected" && this.IsSelected && !UndoRoot.Current.IsUndoingOrRedoing)
            {
                ReloadEncoderCombinationsProperties();
            }

            base.OnPropertyChanged(propertyName);

            // During undo or redo the follow-up work below is not repeated. The undo stack
            // restores those effects itself.
            if (UndoRoot.Current.IsUndoingOrRedoing)
            {
                return;
            }

            switch (propertyName)
            {
                case "IsSelected":
                    if (!this.IsSelected)
                    {
                        // This is necessary to reset the selection in the browser.
                        foreach (SimpleBrowserFolderVM child in this.BrowserFoldersReadOnly)
                        {
                            // DeselectSubFolders clears the nested folders, so no folder stays
                            // highlighted after the device loses selection.
                            child.IsSelected = false;
                            child.DeselectSubFolders();
                        }
                    }
                    break;
                case "Name":
                    // GetAllMySheets returns only sheets directly under a scheme. Sheets nested
                    // deeper are not told about the rename.
                    foreach (var sheetVM in this.GetAllMySheets())
                    {
                        sheetVM.OnOwnerNameChanged();
                    }
                    break;
                case "IsLocked":
                    // GetCanWrite depends on IsLocked, so bindings to CanWrite are told to update
                    // as well.
                    this.RaisePropertyChanged("CanWrite");
                    break;
            }

            // Every scheme re-raises the access flags so that views bound to the schemes refresh
            // together with this device.
            if (propertyName == "CanRead" || propertyName == "CanWrite" || propertyName == "CanLink")
            {
                foreach (var obj in SafePlcApi.Current.MainVM.DocVM.Schemes)
                {
                    obj.RaisePropertyChangedPublic(propertyName);
                }
            }
        }

        #endregion

        #endregion

        #region Logical Dynamic Property Value Methods

        /// <summary>
        /// Protected method that communicates the Changed event.
        /// </summary>
        /// <param name="propertyName">Name of property value that has changed.</param>
        protected override void OnDynamicPropertyChanged(string propertyName)
        {
            base.OnDynamicPropertyChanged(propertyName);

            if (IsPreview)
            {
                // Preview devices stop here and skip network, encoder and address side effects on
                // the document.
                return; // At this point this is a preview device and we abort before all the document stuff is done, because it is not needed for preview items
            }

            LogicalDeviceM model = this.ModelAsLogicalDeviceM;

            // Code that calculates the other properties for the settings.
            if (model.PropertiesForReloadEncoderCombs != null && model.PropertiesForReloadEncoderCombs.Contains(propertyName))
            {
                // The enums are rebuilt first, so the free combinations counted next for the
                // parent follow the new settings.
                ReloadEncoderCombinationsProperties();
                LogicalDeviceVM masterDevice = GetParentMasterOrComplexDevice();

                if (masterDevice != null)
                {
                    // Free combinations are counted on the parent master or complex device, since
                    // its resource checker holds them.
                    masterDevice.UpdateFreeEncoderCombinationsForResourceChecker();
                }
            }

            if (propertyName.StartsWith("NETWORK_"))
            {
                PropertyEnum changedProp = model.Property(propertyName) as PropertyEnum;
                if (changedProp != null)
                {
                    // Get the "NETWORK_" prefix skipped name.
                    string networkKind = propertyName.Substring("NETWORK_".Length);

                    string newValue = changedProp.ValueEnum;
                    // The network objects are rebuilt when the value is switched off or when no
                    // child network with the selected library id exists yet. Selecting a network
                    // that is already present does nothing.
                    if (newValue == "None" || !NetworkChildren.Any(net => net.LibraryId == newValue))
                    {
                        // First, remove the old network object.
                        IEnumerable<NetworkVM> existingNetworks = NetworkChildren.ToList().Where(networkVM => networkVM.NetworkKind == networkKind);
                        // All networks of this kind are deleted before the new one is created, so
                        // there is never more than one network per kind.
                        foreach (NetworkVM networkToRemove in existingNetworks)
                        {
                            networkToRemove.DoDelete();
                        }

                        // Then, create the new one.
                        if (newValue != "None")
                        {
                            string version = null;
                            // The version is filled in by the provider and not used here.
                            LibraryObject network = SafePlcApi.Current.LibraryProvider.GetParsedLibraryObject(newValue, ref version);

                            DocumentVM doc = this.RootDocument;
                            // The new network is created by a library drop on the active sheet
                            // with this device as target. Without an active sheet, or if the
                            // library object cannot be found, the old network is removed but no
                            // new one is added.
                            if (network != null && doc != null && doc.ActiveSheetVM != null)
                            {
                                // The drop goes to the active sheet at the origin, with this
                                // device as the drop target.
                                doc.ActiveSheetVM.DoLibraryDrop(network.Id, new Point(), false, null, this);
                            }
                        }
                    }
                }

                // Browser folder visibility is updated even when the property is not an enum. In
                // that case the network rebuild above is skipped.
                if (propertyName == NetworkVM.GetNetworkPropertyName("Complex"))
                {
                    bool complexNetEnabled = this.IsNetworkEnabled("Complex");
                    SimpleBrowserFolderVM complexBrowserFolder = GetComplexFolder();
                    if (complexBrowserFolder != null)
                    {
                        // The complex folder stays in the browser but is hidden while the Complex
                        // network is off.
                        complexBrowserFolder.IsVisibleInBrowser = complexNetEnabled;
                    }
                }
                else if (propertyName == NetworkVM.GetNetworkPropertyName("Decentral"))
                {
                    // Passing false only adjusts the decentral subfolders of an existing slaves
                    // folder. It never creates the folder.
                    RefreshSlavesFolder(false);
                }
                else if (propertyName == NetworkVM.GetNetworkPropertyName("SD-Bus"))
                {
                    RefreshPeripheralFolder(false);
                }
                else if (propertyName == NetworkVM.GetNetworkPropertyName("MasterToMaster"))
                {
                    // The context menu offers the SMMC master entry only while MasterToMaster is
                    // enabled, so it is rebuilt on every change.
                    this.UpdateContextMenu();

                    DocumentVM doc = this.RootDocument;
                    if (doc != null)
                    {
                        doc.UpdateSMMCAddresses();
                    }
                }
            }
            else if (propertyName.StartsWith("ENCODER_COMBINATIONS_AXIS_"))
            {
                PropertyEnum changedProp = model.Property(propertyName) as PropertyEnum;
                if (changedProp != null)
                {
                    int axisNumber;
                    // The axis number is the suffix after the prefix and may be decimal or hex. A
                    // property whose suffix does not parse is ignored.
                    if (!MathUtils.TryParseIntegerOrHexNumber(propertyName.Substring("ENCODER_COMBINATIONS_AXIS_".Length), out axisNumber))
                    {
                        return;
                    }

                    string newValue = changedProp.ValueEnum;
                    // Only combinations owned by this device on this axis count as the current
                    // one.
                    LogicalEncoderCombItemVM currentlyAvailableEncoderCombination = GetCurrentEncoderCombinationForAxis(axisNumber);
                    // Reselecting the combination that already exists for this axis changes
                    // nothing.
                    if (currentlyAvailableEncoderCombination != null && currentlyAvailableEncoderCombination.LibraryId == newValue)
                    {
                        return;
                    }

                    Point referencePos = new Point();
                    VisualElementVM wiringVis = this.GetVisualElementForSchemeType(SchemeTypeM.Wiring);
                    // Without a wiring representation of this device there is no sheet to place a
                    // combination on, so the change is dropped.
                    if (wiringVis == null)
                    {
                        return;
                    }
                    SheetVM wiringSheet = wiringVis.ParentSheetVM;

                    // The replaced combination's wiring position and sheet are kept, so that the
                    // new one is dropped at the same place. Otherwise it goes to the origin of
                    // this device's wiring sheet.
                    if (currentlyAvailableEncoderCombination != null)
                    {
                        // Save the position of the currently available encoder combination.
                        VisualElementVM wiringPos = currentlyAvailableEncoderCombination.GetVisualElementForSchemeType(SchemeTypeM.Wiring);

                        if (wiringPos != null)
                        {
                            referencePos = wiringPos.AbsPos;
                            wiringSheet = wiringPos.ParentSheetVM;
                        }

                        // The old combination is deleted before the new one is dropped, so its
                        // device connectors are free again when the new one connects.
                        currentlyAvailableEncoderCombination.DoDelete();
                    }

                    if (newValue != "None" && wiringSheet != null)
                    {
                        // Add a new Connector Combination element, on the sheetvm, of the the type evaluated from the new value enumid (encoderCombId),
                        // and connect item with this device.
                        Dictionary<string, object> customParams = new Dictionary<string, object>(2);
                        // The drop handler uses these parameters to connect the new combination to
                        // this device on the given axis.
                        customParams.Add("DeviceToConnect", this);
                        // The axis passed here is the one parsed from the property name. Decimal
                        // and hex suffixes give the same number.
                        customParams.Add("Axis", axisNumber);

                        IEnumerable<ObjectVM> addedObjs = wiringSheet.DoLibraryDrop(newValue, referencePos, false, customParams);

                        // Lock encoder items, not to be delete from UserInterface.
                        if(addedObjs.Count() > 0)
                        {
                            // Only the first object of the drop is checked for an encoder
                            // combination. It is marked as not deletable only when the property
                            // asks for locking on import.
                            ObjectVM[] addedObjsArr = addedObjs.ToArray();
                            ObjectVM addedObjVM = addedObjsArr[0];
                            if (addedObjVM != null && ((VisualItemVM) addedObjVM).LogicalElementVM is LogicalEncoderCombItemVM && changedProp.LockWhenImported)
                            {
                                ((LogicalEncoderCombItemVM) ((VisualItemVM) addedObjVM).LogicalElementVM).SetCanBeDeleted(false);
                            }

                            int count = 0;
                            foreach (var addedObj in addedObjs)
                            {
                                count++;
                                if (count == 1)
                                    break;
                                var visObj = addedObj as VisualItemVM;
                                if (visObj.ToString().Equals(addedObjVM.ToString()))
                                    visObj.DoDelete();
                            }
                        }
                    }

                    // The enums are rebuilt after the swap because the old combination's
                    // connectors are now free and the new one's are taken.
                    ReloadEncoderCombinationsProperties();
                }
            }
            else
            {
                switch (propertyName)
                {
                    case "IDP_Local_Network_Enabled":
                        DocumentVM doc = this.RootDocument;
                        if (doc != null)
                        {
                            // Local network visibility is a document-wide setting, so the logical
                            // tree decides it rather than this device.
                            doc.LogicalTreeVM.RefreshNetworkSchemeVisibility();
                        }
                        break;
                    case "IDP_FastChannel_Enabled":
                        DocumentVM docfast = this.RootDocument;
                        if (docfast != null)
                        {
                            // The scheme visibility is refreshed for the whole document before
                            // this device's own folder is updated.
                            docfast.LogicalTreeVM.RefreshFastChannelSchemeVisibility();
                        }
                        // The fast-channel sheet folder follows the enable flag directly, in
                        // addition to the document-wide scheme visibility.
                        setFastChannelVisibility(this.IsFastChannelSchemeEnabled());
                        break;
                    case "IDP_LogDevAddr":
                        // The address is part of the displayed name postfix, so all names are
                        // refreshed first.
                        RaiseAllNamesProperties();

                        if (this.IsSlave)
                        {
                            LogicalDeviceVM masterDevice = this.ParentDeviceVM;
                            if (masterDevice != null)
                            {
                                // Reconnect resources.
                                masterDevice.ReorganizeResourcesOfSlaves(masterDevice.GetResourcesTiedToLogDevAddr());
                            }

                            // Update the device order in master's children list.
                            if (masterDevice != null && this["IDP_LogDevAddr"] is int)
                            {
                                // The address is read back from the property rather than from the
                                // event, and the move is skipped if it is not an int.
                                int devAddr = (int)this["IDP_LogDevAddr"];

                                // The child order is taken as a snapshot before any move, so the
                                // indices below refer to the order before this change.
                                List<LogicalDeviceVM> savedOrder = masterDevice.SlaveChildren.ToList();

                                int index = savedOrder.IndexOf(this);
                                if (index >= 0)
                                {
                                    // The address is 1-based and the index is 0-based. A slave at
                                    // index 1 (address 2) that is given address 4 is moved after
                                    // the slave at index 3. If it is given address 1, it is moved
                                    // before the slave at index 0.
                                    if (devAddr != index + 1)
                                    {
                                        int otherIndex = devAddr - 1;
                                        // An address that does not correspond to an existing slave
                                        // position leaves the order unchanged.
                                        if (otherIndex >= 0 && otherIndex < savedOrder.Count)
                                        {
                                            var otherDeviceVM = savedOrder[otherIndex];

                                            if (otherIndex > index)
                                            {
                                                // When moving down, the device goes after the slave
                                                // it replaces. When moving up, it goes before it, so
                                                // it ends up at index devAddr - 1.
                                                masterDevice.MoveChildAfterChild(this, otherDeviceVM);
                                            }
                                            else
                                            {
                                                masterDevice.MoveChildBeforeChild(this, otherDeviceVM);
                                            }

                                            // The children were reordered in place; this event
                                            // tells the visual update not to redo the logical
                                            // update for the move.
                                            VisualUpdateDispatcher.Singleton.RaiseEvent(null, VisualUpdateDispatcher.EventSkipLogicalUpdate);
                                        }
                                    }

                                    foreach (LogicalElementVM child in this.ConnectedElementsVM)
                                    {
                                        // Encoder combinations show the owning slave's address in
                                        // their names, so their names are refreshed as well.
                                        if (child.InstanceLogicalType.Equals("EncoderPeripheral") && child.ParentVM is LogicalEncoderCombItemVM)
                                        {
                                            child.ParentVM.RaiseAllNamesProperties();
                                        }
                                    }
                                }
                            }

                            // Properties are evaluated again only for slaves, after the new
                            // address and any reordering are in place.
                            this.EvaluateProperties();
                        }
                        break;
                }
            }
        } 
        #endregion

        #region Object Deletion Methods
        /// <summary>
        /// Gets a value indicating whether this item can be deleted.
        /// </summary>
        public override bool CanBeDeleted
        {
            get
            {
                // Nothing can be deleted while a topology is loaded through the API.
                return !SafePlcApi.isJALSANORTopologyLoaded;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this item can be deleted by the user.
        /// A user can delete this item if it is not a dummy device and if the item can be deleted, otherwise not.
        /// </summary>
        public override bool CanBeDeletedByUser
        {
            get
            {
                // Dummy devices cannot be deleted by the user, while CanBeDeleted allows them.
                return !this.IsDummyDevice && base.CanBeDeletedByUser && !SafePlcApi.isJALSANORTopologyLoaded;
            }
        }
        #endregion

        #region Parent-Children Business Methods

        /// <summary>
        /// Called when this item was attached to a new parent.
        /// </summary>
        protected override void OnAttachedToParent()
        {
            base.OnAttachedToParent();

            DocumentVM doc = this.RootDocument;
            // Update the local network mode enable state and the link of "smmc" address.
            if (doc != null && this.IsNetworkSupported("MasterToMaster"))
            {
                // On attach, MasterToMaster is enabled exactly when the document is in global
                // network mode. SetNetworkEnabled changes it only if the property is a bool.
                this.SetNetworkEnabled("MasterToMaster", doc.IsGlobalNetworkMode);
                doc.UpdateSMMCAddresses();
            }

            if (this.IsSlave)
            {
                LogicalDeviceVM otherDev = this.ParentDeviceVM;
                if (otherDev != null)
                {
                    // Addresses are renumbered in child order first, so that UpdateLocalProperties
                    // already sees the new addresses.
                    otherDev.UpdateLogDevAdressesOfSlaves();
                    otherDev.UpdateLocalProperties();
                }
            }
        }

        /// <summary>
        /// Called after removed from parent.
        /// </summary>
        /// <param name="oldParent">The parent from which this item was removed.</param>
        protected override void OnDetached(ObjectVM oldParent)
        {
            // A detach without a previous parent has no effects to undo.
            if (oldParent == null)
            {
                return;
            }

            // The base runs only after the null check, so a detach without a previous parent skips
            // base handling too.
            base.OnDetached(oldParent);

            // The document is taken from the old parent, since this device may no longer be in a
            // document.
            DocumentVM doc = oldParent.RootDocument;
            if (doc != null)
            {
                doc.UpdateSMMCAddresses();
            }

            if (this.IsSlave)
            {
                // oldParent is used because ParentDeviceVM no longer leads to the former master
                // after the detach.
                LogicalDeviceVM otherDev = oldParent as LogicalDeviceVM;
                if (otherDev != null)
                {
                    otherDev.UpdateLogDevAdressesOfSlaves();
                    otherDev.UpdateLocalProperties();
                }
            }
        }

        /// <summary>
        /// Called before deletion of this item.
        /// </summary>
        protected override void BeforeDelete()
        {
            base.BeforeDelete();
            DocumentVM doc = this.RootDocument;

            if (doc != null)
            {
                // Deleting the active master clears the active devices. Deleting the active
                // complex device makes its master active.
                if (doc.ActiveMasterDevice == this)
                {
                    // SetActiveDevices(null) leaves the document with no active master or complex
                    // device.
                    doc.SetActiveDevices(null);
                }
                else if (doc.ActiveComplexDevice == this)
                {
                    doc.SetActiveDevices(this.RootAsMasterDevice);
                }
            }

            // Without a document there are no sheets to delete.
            if (doc == null)
            {
                return;
            }

            // Also delete all my sheets.
            foreach (SchemeVM sheetsScheme in doc.VisualTreeVM.ChildrenVMReadOnly.OfType<SchemeVM>())
            {
                // The sheets are copied to an array because deleting a sheet removes it from the
                // scheme being enumerated.
                foreach (SheetVM sheetVM in sheetsScheme.SheetsVM.ToArray().Where(sheet => sheet.Owner == this))
                {
                    sheetVM.DoDelete();
                }
            }
        }

        /// <summary>
        /// Can attach child at the moment?
        /// </summary>
        /// <param name="childVM">Child to check.</param>
        /// <returns>
        /// Returns null if the child can be attached; an error message otherwise.
        /// </returns>
        public override string CheckChildForAttach(ObjectVM childVM)
        {
            // Base errors take precedence over the type checks here.
            var errString = base.CheckChildForAttach(childVM);
            if (errString != null)
            {
                return errString;
            }

            LogicalElementVM childLE = childVM as LogicalElementVM;
            if (childLE != null)
            {
                // This type check applies to every logical element, including children already in
                // the model.
                if (!CanAttachChildTyType(childLE))
                {
                    return LocalizationMgr.GetStringFormat("IDS_Error_Not_Possible_To_Attach_Child_With_Flag", childLE.InstanceLogicalType, this.Name);
                }
            }

            NetworkVM networkVM = childVM as NetworkVM;
            // Only masters can hold networks or other devices.
            if (this.DevType != LogicalDeviceTypeM.Master)
            {
                if (networkVM != null || childVM is LogicalDeviceVM)
                {
                    return LocalizationMgr.GetStringFormat("IDS_Error_Slave_Or_Complex_Cannot_Have", childVM.Name);
                }
            }

            // The network checks apply only to children that are not in the model yet, so
            // reattaching an existing child is allowed even if its network has since been
            // disabled.
            if (!this.Model.ChildrenM.Contains(childVM.Model))
            {
                LogicalDeviceVM childDeviceVM = childVM as LogicalDeviceVM;
                if (childDeviceVM != null)
                {
                    if (childDeviceVM.DevType == LogicalDeviceTypeM.Complex)
                    {
                        if (this.DevType != LogicalDeviceTypeM.Master)
                        {
                            // Complex can be only inside master.
                            return LocalizationMgr.GetString("IDS_Error_Complex_Can_Be_Only_On_Master", true);
                        }

                        if (!this.IsNetworkEnabled("Complex"))
                        {
                            return LocalizationMgr.GetStringFormat("IDS_Error_Attach_Object_Network_Disabled", childVM.Name, "Complex");
                        }
                    }

                    if (childDeviceVM.IsDecentralSlave)
                    {
                        if (this.DevType != LogicalDeviceTypeM.Master)
                        {
                            // Decentral slave can be only inside master.
                            return LocalizationMgr.GetString("IDS_Error_Decentral_Can_Be_Only_On_Master", true);
                        }

                        if (!this.IsNetworkEnabled("Decentral"))
                        {
                            return LocalizationMgr.GetStringFormat("IDS_Error_Attach_Object_Network_Disabled", childVM.Name, "Decentral");
                        }
                    }
                }

                if (childVM is LogicalSDBusGroupVM && !this.IsNetworkEnabled("SD-Bus"))
                {
                    return LocalizationMgr.GetStringFormat("IDS_Error_Attach_Object_Network_Disabled", childVM.Name, "SD-Bus");
                }

                if (networkVM != null && !this.IsNetworkEnabled(networkVM.NetworkKind))
                {
                    return LocalizationMgr.GetStringFormat("IDS_Error_Attach_Object_Network_Disabled", networkVM.Name, networkVM.NetworkKind);
                }
            }

            return null;
        }

        /// <summary>
        /// Called when a new child was attached to this parent.
        /// </summary>
        /// <param name="attachedChild">The child that was attached.</param>
        protected override void OnChildAttached(ObjectVM attachedChild)
        {
            if (attachedChild == null)
            {
                return;
            }

            // The base runs first. The slave bookkeeping below sees the child already attached.
            base.OnChildAttached(attachedChild);

            // While the document is opening, slave bookkeeping is skipped. On detach it is always
            // done.
            if (!DocumentVM.IsOpening)
            {
                if (attachedChild is LogicalDeviceVM)
                {
                    LogicalDeviceVM childLogDev = attachedChild as LogicalDeviceVM;
                    if (childLogDev.DevType == LogicalDeviceTypeM.Slave)
                    {
                        // The peripheral folder is refreshed because the supported peripheral
                        // types include those of every slave.
                        RefreshPeripheralFolder(false);
                        if (SignalTable != null)
                        {
                            // SignalTable is null for devices other than real masters, so only
                            // those track slaves.
                            SignalTable.AddSlaveDevice(childLogDev);
                        }
                        UpdateFreeConnectorsForResourceChecker();
                        UpdateFreeEncoderCombinationsForResourceChecker();
                        // Refreshing assigns a new list, which raises the change and updates the
                        // library view when this device is active.
                        RefreshSupportedChildrenLogTypesForLibrary();
                    }
                }
            }
        }

        /// <summary>
        /// Called when a child was detached from this parent.
        /// </summary>
        /// <param name="deletedChild">The child that was detached.</param>
        protected override void OnChildDetached(ObjectVM deletedChild)
        {
            if (deletedChild == null)
            {
                return;
            }

            base.OnChildDetached(deletedChild);

            if (deletedChild is LogicalDeviceVM)
            {
                LogicalDeviceVM childLogDev = deletedChild as LogicalDeviceVM;

                if (childLogDev.DevType == LogicalDeviceTypeM.Slave)
                {
                    RefreshPeripheralFolder(false);
                    // SignalTable is null for devices other than real masters.
                    if (SignalTable != null)
                    {
                        SignalTable.RemoveSlaveDevice(childLogDev);
                    }
                    UpdateFreeConnectorsForResourceChecker();
                    UpdateFreeEncoderCombinationsForResourceChecker();
                    RefreshSupportedChildrenLogTypesForLibrary();
                }
            }
        }

        /// <summary>
        /// Tries to reconnect resources tied to logical device addresses.
        /// </summary>
        internal void TryReconnectTiedToLogDevAddrResources()
        {
            foreach (ObjectVM child in this.ChildrenVM)
            {
                if (child is LogicalDeviceVM)
                {
                    LogicalElementVM childElement = (LogicalElementVM)child;
                    foreach (string resName in this.GetResourcesTiedToLogDevAddr())
                    {
                        string connectPropName = "RESOURCE_" + resName;
                        // Only properties that read exactly "None" count as disconnected. A
                        // property holding a slot is left as it is.
                        if (childElement.HasDynamicProperty(connectPropName) && "None".Equals(childElement[connectPropName]))
                        {
                            // A disconnected resource property ("None") is reconnected to the
                            // first free slot for that child, if there is one.
                            if (ResourceChecker.GetResource(resName).GetFreeSlotsPositions(child.Model).Length != 0)
                            {
                                // The free slot positions are queried per child model, so each
                                // child gets the first slot free for it.
                                ResourceChecker.GetResource(resName).ConnectUser(child.Model, ResourceChecker.GetResource(resName).GetFreeSlotsPositions(child.Model)[0]);
                            }
                        }
                    }
                }
            }

            // After the individual reconnects, all slaves are reorganized together by position.
            ReorganizeResourcesOfSlaves(GetResourcesTiedToLogDevAddr());
        }

        /// <summary>
        /// Called when the list of children has been changed, e.g. when a new child has been added to or removed from the list.
        /// </summary>
        protected override void OnChildrenChanged()
        {
            base.OnChildrenChanged();

            // Make the network folder visible only when non-empty.
            SimpleBrowserFolderVM netFolder = GetNetworkFolder();
            if (netFolder != null)
            {
                // The network folder is visible only while at least one network child exists.
                netFolder.IsVisibleInBrowser = NetworkChildren.Any();
            }
        }
        #endregion

        /// <summary>
        /// Reorganizes the resources of slaves connected to this device.
        /// Use this function when particular slave's address changes.
        /// </summary>
        public void ReorganizeResourceOfSlaves(string resourceName)
        {
            List<string> resourcesList = new List<string>();
            resourcesList.Add(resourceName);

            this.ReorganizeResourcesOfSlaves(resourcesList);
        }

        /// <summary>
        /// Reorganizes the resources of slaves connected to this device.
        /// Use this function when particular slave's address changes.
        /// </summary>
        public void ReorganizeResourcesOfSlaves(List<string> resourcesList)
        {
            //If there are less then 2 slaves there is no need to reorganize resources and connect them again
            if (this.SlaveChildren.ToArray().Count() < 2 || resourcesList == null || resourcesList.Count == 0)
            {
                return;
            }

            // Resources are reassigned in two full passes. Every slave gives up its slots first,
            // then slots are handed out again by position. That way a slot freed by a later slave
            // is already free when an earlier slave reconnects.
            int currentSlaveDevicePosition = 1;
            Dictionary<string, int> userSlots = new Dictionary<string, int>();

            foreach (LogicalDeviceVM child in this.SlaveChildren.ToArray()) //first pass
            {
                // The dictionary returned by each call is passed into the next, so it collects
                // data from all slaves before the second pass uses it.
                userSlots = DisconnectUserResources(userSlots, resourcesList, child, currentSlaveDevicePosition);
                currentSlaveDevicePosition++;
            }

            // Positions restart at 1 so that the second pass numbers the slaves exactly as the
            // first pass did.
            currentSlaveDevicePosition = 1;
            foreach (LogicalDeviceVM child in this.SlaveChildren.ToArray()) //second pass
            {
                ConnectUserResources(userSlots, child, currentSlaveDevicePosition);
                currentSlaveDevicePosition++;

                // The slave's resource properties and state are refreshed right after its own
                // reconnect. The master's are refreshed after the loop.
                child.ReloadResourceProperties();

                child.RefreshState();
            }

            ReloadResourceProperties();

            var document = this.RootDocument;
            if (document != null)
            {
                document.UpdatePropertyGrid();
            }

            RefreshState();
        }

        /// <summary>
        /// Updates the log dev adresses of the slaves.
        /// </summary>
        private void UpdateLogDevAdressesOfSlaves()
        {
            // Slaves get consecutive addresses starting at 1 in child order. A slave without the
            // address property is skipped and does not consume a number, so three slaves of which
            // the middle one lacks the property get 1 and 2.
            int i = 1;
            foreach (LogicalDeviceVM child in this.SlaveChildren.ToArray())
            {
                if (child.HasDynamicProperty("IDP_LogDevAddr"))
                {
                    // The address is written only when it differs, so a child that is already in
                    // place raises no property change and no undo entry.
                    if (child["IDP_LogDevAddr"] is int && (int)child["IDP_LogDevAddr"] != i)
                    {
                        child["IDP_LogDevAddr"] = i;
                    }
                    i++;
                }
            }
        }

        /// <summary>
        /// Gets the items for the context menu of this device.
        /// </summary>
        /// <param name="isForBrowser">If the context menu is for the browser tree view.</param>
        /// <param name="deleteAllSelected">If all selected items should be deleted in context menu.</param>
        /// <returns>The items for the context menu of this device.</returns>
        protected override IEnumerable<IContextMenuItemVM> GetContextMenu(bool isForBrowser, bool deleteAllSelected)
        {
            // The base entries come first. Device-specific entries are added after them.
            foreach (var ctxCommand in base.GetContextMenu(isForBrowser, deleteAllSelected))
            {
                yield return ctxCommand;
            }

            DocumentVM document = this.RootDocument;

            // Only the interface of a master device can enter hardware setup for now. In the future this might change.
            if (this.DevType == LogicalDeviceTypeM.Master)
            {
                // The SMMC entry appears only in global network mode with MasterToMaster enabled.
                if (document != null && document.IsGlobalNetworkMode && this.IsNetworkEnabled("MasterToMaster"))
                {
                    yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Set_As_SMMC_Master", true), Commands.SetAsSMMCMasterCommand) { CommandParameter = this };
                }

                yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Device_Interface", true), Commands.DeviceInterfaceOpenForDeviceCommand) { CommandParameter = this };
            }

            if (this.DevType == LogicalDeviceTypeM.Complex)
            {
                // The export command receives the model, not this view model.
                yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Export_To_Library", true), Commands.ExportToLibraryCommand) { CommandParameter = this.ModelAsLogicalDeviceM };
            }

            if (!this.IsDummyDevice)
            {
                yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Replace_Device", true), Commands.ReplaceDeviceCommand) { CommandParameter = this };
                yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Show_Device_Properties", true), Commands.ShowDevicePropertiesCommand) { CommandParameter = this };
            }
        }

        #endregion

        #region Private Methods (not overriding)

        /// <summary>
        /// Creates the browser structure.
        /// </summary>
        private void CreateBrowserStructure()
        {
            LogicalDeviceM model = this.ModelAsLogicalDeviceM;
            LibraryObject definition = model.GetDefinition();

            if (this.DevType == LogicalDeviceTypeM.Master && !this.IsDummyDevice)
            {
                SchemeTypeM[] networkOnly = new SchemeTypeM[] { SchemeTypeM.Network };
                // A user-renamed folder keeps its name in the model. Otherwise it shows the
                // localized default.
                string networkName = model.FoldersNames.ContainsKey("IDS_Local_Network") ? model.FoldersNames["IDS_Local_Network"] : null;
                // The network folder starts visible only when networks exist. OnChildrenChanged
                // keeps that up to date.
                this.BrowserChildren.Add(new SimpleBrowserFolderVM(this, "IDS_Local_Network", networkName, Branding.Icon_Network_32, 24, null, this.ChildrenVM, new string[] { "Network" }, networkOnly) { IsVisibleInBrowser = NetworkChildren.Any() });
            }

            if (definition.CanHavePeripheralChildren())
            {
                if (this.DevType == LogicalDeviceTypeM.Master || this.DevType == LogicalDeviceTypeM.Complex)
                {
                    // Only here is the peripheral folder created. Later refreshes pass false and
                    // only adjust it.
                    RefreshPeripheralFolder(true);
                }

            }

            if (definition.CanHaveSlaveChildren())
            {
                if (this.DevType == LogicalDeviceTypeM.Master)
                {
                    RefreshSlavesFolder(true);
                }
            }

            if (definition.CanHaveComplexChildren())
            {
                if (this.DevType == LogicalDeviceTypeM.Master)
                {
                    IEnumerable<string> logTypes = GetSupportedComplexChildren();
                    SchemeTypeM[] schemes = new SchemeTypeM[] { SchemeTypeM.Network, SchemeTypeM.Terminal, SchemeTypeM.Wiring };
                    string complexName = model.FoldersNames.ContainsKey("IDS_Complex") ? model.FoldersNames["IDS_Complex"] : null;
                    // The complex folder is created even while the Complex network is off, but is
                    // then hidden.
                    this.BrowserChildren.Add(new SimpleBrowserFolderVM(this, "IDS_Complex", complexName, Branding.Icon_Complex_32, 24, null, this.ChildrenVM, logTypes.ToArray(), schemes) { IsVisibleInBrowser = IsNetworkEnabled("Complex") });
                }
            }

            if (!this.IsDummyDevice)
            {
                if (this.DevType == LogicalDeviceTypeM.Master || this.DevType == LogicalDeviceTypeM.Complex)
                {
                    SchemeVM functionalScheme = this.ParentDocumentVM.GetSchemeChildByType(SchemeTypeM.Functional);

                    string funcSheetsOwnName = model.FoldersNames.ContainsKey("IDS_Functional_Sheets") ? model.FoldersNames["IDS_Functional_Sheets"] : null;

                    ContextMenuItemVM addFunctionalSheet = new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Add_New_Sheet", true), Commands.AddNewSheetCommand, Branding.Icon_AddNewSheet_16) { CommandParameter = new AddNewSheetCommand.NewSheetCommandParams(functionalScheme, this) };

                    // The functional folder lists the children of the Functional scheme, not this
                    // device's children.
                    this.BrowserChildren.Add(new SimpleBrowserFolderVM(this, "IDS_Functional_Sheets", funcSheetsOwnName, Branding.Icon_Sheet_32, 24, null, this.ParentDocumentVM.GetSchemeChildByType(SchemeTypeM.Functional).ChildrenVM, null, new SchemeTypeM[] { SchemeTypeM.Functional }, new ContextMenuItemVM[] { addFunctionalSheet }));
                }
            }

            if (!this.IsDummyDevice)
            {
                if (this.DevType == LogicalDeviceTypeM.Master || this.DevType == LogicalDeviceTypeM.Complex)
                {
                    SchemeVM fastChannelNetworkScheme = this.ParentDocumentVM.GetSchemeChildByType(SchemeTypeM.FastChannel);
                    if (fastChannelNetworkScheme != null)
                    {
                        string fastChannelSheetsOwnName = model.FoldersNames.ContainsKey("IDS_FastChannel_Sheets") ? model.FoldersNames["IDS_FastChannel_Sheets"] : null;
                        ContextMenuItemVM addFastChannelSheet = new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Add_New_Sheet", true), Commands.AddNewSheetCommand, Branding.Icon_AddNewSheet_16) { CommandParameter = new AddNewSheetCommand.NewSheetCommandParams(fastChannelNetworkScheme, this) };
                        var fastChannelSheetFolderVM = new SimpleBrowserFolderVM(this, "IDS_FastChannel_Sheets", fastChannelSheetsOwnName, Branding.Icon_Sheet_32, 24, null, this.ParentDocumentVM.GetSchemeChildByType(SchemeTypeM.FastChannel).ChildrenVM, null, new SchemeTypeM[] { SchemeTypeM.FastChannel }, new ContextMenuItemVM[] { addFastChannelSheet });
                        // The fast-channel folder starts with the visibility of the fast-channel
                        // scheme.
                        fastChannelSheetFolderVM.IsVisibleInBrowser = fastChannelNetworkScheme.IsVisible;
                        this.BrowserChildren.Add(fastChannelSheetFolderVM);
                    }
                }
            }

            // The export tree folder is added last, after all other folders.
            RefreshExportTreeFolder();
        }

        /// <summary>
        /// Re-crates the EXPORT-Tree folder in the BrowserView.
        /// </summary>
        private void RefreshExportTreeFolder()
        {
            // Any export tree entry is removed first, so at most one is ever listed.
            this.BrowserChildren.Remove(d => d is ExportTreeVM);
            if (this.ExportTreeVM != null)
            {
                this.BrowserChildren.Add(this.ExportTreeVM);
            }
        }

        /// <summary>
        /// Refreshes the peripheral folder. Creates a folder that contains all peripheral items recursively if neccessary.
        /// </summary>
        /// <param name="createIfNotExist">If the folder should be created, if it doesn't exist already.</param>
        private void RefreshPeripheralFolder(bool createIfNotExist = false)
        {
            LogicalDeviceM model = this.ModelAsLogicalDeviceM;
            LibraryObject definition = model.GetDefinition();
            var deviceTypesToSupport = GetSupportedPeripheralChildren();

            // Folders are identified by their resource key, not their display name, so renaming
            // does not break the lookup.
            var peripheralFolder = this.BrowserFoldersReadOnly.FirstOrDefault(folde => folde.IDSName == "IDS_Peripherals");
            if (createIfNotExist && peripheralFolder == null)
            {
                var schemesToIterate = new SchemeTypeM[] { SchemeTypeM.Terminal, SchemeTypeM.Wiring, SchemeTypeM.Network };
                string peripheralName = model.FoldersNames.ContainsKey("IDS_Peripherals") ? model.FoldersNames["IDS_Peripherals"] : null;
                peripheralFolder = new SimpleBrowserFolderVM(this, "IDS_Peripherals", peripheralName, Branding.Icon_Peripherals_16, 24, new UndoObservableCollection<SimpleBrowserFolderVM>(), null, null, schemesToIterate);
                this.BrowserChildren.Add(peripheralFolder);
            }

            if (peripheralFolder == null)
            {
                return;
            }

            var subFolders = peripheralFolder.FoldersChildren;
            // The initial capacity of 6 is only a hint. More entries are allowed.
            var logicalTypeFilter = new List<string>(6);

            bool supportingInput = deviceTypesToSupport.Any(logType => logType.Contains("InputPeripheral"));
            bool supportingOutput = deviceTypesToSupport.Any(logType => logType.Contains("OutputPeripheral"));
            bool supportingEncoder = deviceTypesToSupport.Any(logType => logType.Contains("EncoderPeripheral") || logType.Contains("EncoderCombination"));
            // SD-Bus also requires the network to be enabled.
            bool supportingSDBus = this.IsNetworkEnabled("SD-Bus") && deviceTypesToSupport.Any(logType => logType.Contains("SDBusGroupPeripheral"));
            bool supportingProfile = deviceTypesToSupport.Any(logType => logType.Contains("ProfileBlock"));

            SimpleBrowserFolderVM inputFolder = subFolders.FirstOrDefault(folder => folder.IDSName == "IDS_Input");
            SimpleBrowserFolderVM outputFolder = subFolders.FirstOrDefault(folder => folder.IDSName == "IDS_Output");
            SimpleBrowserFolderVM encoderFolder = subFolders.FirstOrDefault(folder => folder.IDSName == "IDS_Encoder");
            SimpleBrowserFolderVM sdBusFolder = subFolders.FirstOrDefault(folder => folder.IDSName == "IDS_SD_Bus");
            SimpleBrowserFolderVM profileFolder = subFolders.FirstOrDefault(folder => folder.IDSName == "IDS_Profile");

            // Each subfolder is created when its type becomes supported and removed when it no
            // longer is. The filter of the parent folder collects all supported types.
            if (supportingInput)
            {
                var supported = deviceTypesToSupport.Where(logType => logType.Contains("InputPeripheral"));
                logicalTypeFilter.AddRange(supported);

                if (inputFolder == null)
                {
                    var schemesToIterate = new SchemeTypeM[] { SchemeTypeM.Terminal, SchemeTypeM.Wiring };
                    string inputName = model.FoldersNames.ContainsKey("IDS_Input") ? model.FoldersNames["IDS_Input"] : null;
                    subFolders.Add(new SimpleBrowserFolderVM(this, "IDS_Input", inputName, null, null, null, this.ChildrenVM, supported, schemesToIterate));
                }
            }
            else if (inputFolder != null)
            {
                subFolders.Remove(inputFolder);
            }

            if (supportingOutput)
            {
                var supported = deviceTypesToSupport.Where(logType => logType.Contains("OutputPeripheral"));
                logicalTypeFilter.AddRange(supported);

                if (outputFolder == null)
                {
                    var schemesToIterate = new SchemeTypeM[] { SchemeTypeM.Terminal, SchemeTypeM.Wiring };
                    string outputName = model.FoldersNames.ContainsKey("IDS_Output") ? model.FoldersNames["IDS_Output"] : null;
                    subFolders.Add(new SimpleBrowserFolderVM(this, "IDS_Output", outputName, null, null, null, this.ChildrenVM, supported, schemesToIterate));
                }
            }
            else if (outputFolder != null)
            {
                subFolders.Remove(outputFolder);
            }

            if (supportingEncoder)
            {
                var supported = deviceTypesToSupport.Where(logType => logType.Contains("EncoderPeripheral") || logType.Contains("EncoderCombination"));
                logicalTypeFilter.AddRange(supported);

                if (encoderFolder == null)
                {
                    var schemesToIterate = new SchemeTypeM[] { SchemeTypeM.Terminal, SchemeTypeM.Wiring };
                    string encoderName = model.FoldersNames.ContainsKey("IDS_Encoder") ? model.FoldersNames["IDS_Encoder"] : null;
                    encoderFolder = new SimpleBrowserFolderVM(this, "IDS_Encoder", encoderName, null, null, null, this.ChildrenVM, supported, schemesToIterate);

                    // Insert the encoder folder before the SD-Bus folder, if there is one.
                    if (sdBusFolder != null)
                    {
                        int posInCollection = subFolders.IndexOf(sdBusFolder);
                        if (posInCollection >= 0)
                        {
                            subFolders.Insert(posInCollection, encoderFolder);
                        }
                    }
                    else
                    {
                        subFolders.Add(encoderFolder);
                    }

                }
            }
            else if (encoderFolder != null)
            {
                subFolders.Remove(encoderFolder);
            }

            if (supportingProfile)
            {
                var supported = deviceTypesToSupport.Where(logType => logType.Contains("ProfileBlock"));
                logicalTypeFilter.AddRange(supported);

                if (profileFolder == null)
                {
                    var schemesToIterate = new SchemeTypeM[] { SchemeTypeM.Functional };
                    string profileName = model.FoldersNames.ContainsKey("IDS_Profile") ? model.FoldersNames["IDS_Profile"] : null;
                    profileFolder = new SimpleBrowserFolderVM(this, "IDS_Profile", profileName, null, null, null, this.ChildrenVM, supported, schemesToIterate);
                    
                    // Profile is inserted before SD-Bus as well. It lands after an encoder folder
                    // already inserted there.
                    if (sdBusFolder != null)
                    {
                        int posInCollection = subFolders.IndexOf(sdBusFolder);
                        if (posInCollection >= 0)
                        {
                            subFolders.Insert(posInCollection, profileFolder);
                        }
                    }
                    else
                    {
                        subFolders.Add(profileFolder);
                    }
                }
            }
            else if (profileFolder != null)
            {
                subFolders.Remove(profileFolder);
            }

            // SD-Bus is handled last, so its folder stays behind the encoder and profile folders.
            if (supportingSDBus)
            {
                var supported = deviceTypesToSupport.Where(logType => logType.Contains("SDBusGroupPeripheral"));
                logicalTypeFilter.AddRange(supported);

                if (sdBusFolder == null)
                {
                    var schemesToIterate = new SchemeTypeM[] { SchemeTypeM.Network, SchemeTypeM.Terminal, SchemeTypeM.Wiring };
                    string sdBusName = model.FoldersNames.ContainsKey("IDS_SD_Bus") ? model.FoldersNames["IDS_SD_Bus"] : null;
                    subFolders.Add(new SimpleBrowserFolderVM(this, "IDS_SD_Bus", sdBusName, null, null, null, this.ChildrenVM, supported, schemesToIterate));
                }
            }
            else if (sdBusFolder != null)
            {
                subFolders.Remove(sdBusFolder);
            }

            // The peripheral folder filters on exactly the types collected above, so unsupported
            // types stay hidden.
            peripheralFolder.ChildrenFilterLogicalTypes = logicalTypeFilter.ToArray();
        }

        /// <summary>
        /// Refreshes the slaves folder. Creates a folder that contains all slave items recursively if neccessary.
        /// </summary>
        /// <param name="createIfNotExist">If the folder should be created, if it doesn't exist already.</param>
        private void RefreshSlavesFolder(bool createIfNotExist = false)
        {
            LogicalDeviceM model = this.ModelAsLogicalDeviceM;
            var deviceTypesToSupport = GetSupportedSlaveChildren();

            var slavesFolder = this.BrowserFoldersReadOnly.FirstOrDefault(folder => folder.IDSName == "IDS_Slaves_Folder");
            if (createIfNotExist && slavesFolder == null)
            {
                var schemesToIterate = new SchemeTypeM[] { SchemeTypeM.Network, SchemeTypeM.Terminal, SchemeTypeM.Wiring };
                string slavesName = model.FoldersNames.ContainsKey("IDS_Slaves_Folder") ? model.FoldersNames["IDS_Slaves_Folder"] : null;
                slavesFolder = new SimpleBrowserFolderVM(this, "IDS_Slaves_Folder", slavesName, Branding.Icon_Slave_32, 24, new UndoObservableCollection<SimpleBrowserFolderVM>(), null, null, schemesToIterate);
                this.BrowserChildren.Add(slavesFolder); 
            }

            if (slavesFolder == null)
            {
                return;
            }

            var subFolders = slavesFolder.FoldersChildren;
            var logicalTypeFilter = new List<string>();

            bool supportingIO = deviceTypesToSupport.Any(logType => logType.Contains("SlaveDeviceIO"));
            bool supportingAxis = deviceTypesToSupport.Any(logType => logType.Contains("SlaveDeviceAxis"));
            // Decentral folders also require the decentral network to be enabled.
            bool supportingAxisDecentral = this.IsNetworkEnabled("Decentral") && deviceTypesToSupport.Any(logType => logType.Contains("SlaveDeviceDecentralAxis"));
            bool supportingIODecentral = this.IsNetworkEnabled("Decentral") && deviceTypesToSupport.Any(logType => logType.Contains("SlaveDeviceDecentralIO"));
            bool supportingNetworkInterface = deviceTypesToSupport.Any(logType => logType.Contains("SlaveDeviceNetworkInterface"));

            SimpleBrowserFolderVM ioFolder = subFolders.FirstOrDefault(folder => folder.IDSName == "IDS_IO_Folder");
            SimpleBrowserFolderVM axisFolder = subFolders.FirstOrDefault(folder => folder.IDSName == "IDS_Axis_Folder");
            SimpleBrowserFolderVM axisDecentralFolder = subFolders.FirstOrDefault(folder => folder.IDSName == "IDS_Decentral_Axis_Folder");
            SimpleBrowserFolderVM ioDecentralFolder = subFolders.FirstOrDefault(folder => folder.IDSName == "IDS_Decentral_IO_Folder");
            SimpleBrowserFolderVM networkInterfaceFolder = subFolders.FirstOrDefault(folder => folder.IDSName == "IDS_NetworkInterface_Slave_Device");

            // These values set the display order: IO 0, decentral IO 1, axis 2, decentral axis 3,
            // network interface 4. The sort at the end applies it regardless of creation order.
            int vertPos = 0;
            if (supportingIO)
            {
                var supported = deviceTypesToSupport.Where(logType => logType.Contains("SlaveDeviceIO"));
                logicalTypeFilter.AddRange(supported);

                if (ioFolder == null)
                {
                    var schemesToIterate = new SchemeTypeM[] { SchemeTypeM.Network, SchemeTypeM.Terminal, SchemeTypeM.Wiring };
                    string ioName = model.FoldersNames.ContainsKey("IDS_IO_Folder") ? model.FoldersNames["IDS_IO_Folder"] : null;
                    subFolders.Add(new SimpleBrowserFolderVM(this, "IDS_IO_Folder", ioName, null, null, null, this.ChildrenVM, supported, schemesToIterate, null, vertPos));
                }
            }
            else if (ioFolder != null)
            {
                subFolders.Remove(ioFolder);
            }

            vertPos = 2;
            if (supportingAxis)
            {
                var supported = deviceTypesToSupport.Where(logType => logType.Contains("SlaveDeviceAxis"));
                logicalTypeFilter.AddRange(supported);

                if (axisFolder == null)
                {
                    var schemesToIterate = new SchemeTypeM[] { SchemeTypeM.Network, SchemeTypeM.Terminal, SchemeTypeM.Wiring };
                    string axisName = model.FoldersNames.ContainsKey("IDS_Axis_Folder") ? model.FoldersNames["IDS_Axis_Folder"] : null;
                    subFolders.Add(new SimpleBrowserFolderVM(this, "IDS_Axis_Folder", axisName, null, null, null, this.ChildrenVM, supported, schemesToIterate, null, vertPos));
                }
            }
            else if (axisFolder != null)
            {
                subFolders.Remove(axisFolder);
            }

            vertPos = 3;
            if (supportingAxisDecentral)
            {
                var supported = deviceTypesToSupport.Where(logType => logType.Contains("SlaveDeviceDecentralAxis"));
                logicalTypeFilter.AddRange(supported);

                if (axisDecentralFolder == null)
                {
                    var schemesToIterate = new SchemeTypeM[] { SchemeTypeM.Network, SchemeTypeM.Terminal, SchemeTypeM.Wiring };
                    string axisDecentralName = model.FoldersNames.ContainsKey("IDS_Decentral_Axis_Folder") ? model.FoldersNames["IDS_Decentral_Axis_Folder"] : null;
                    subFolders.Add(new SimpleBrowserFolderVM(this, "IDS_Decentral_Axis_Folder", axisDecentralName, null, null, null, this.ChildrenVM, supported, schemesToIterate, null, vertPos));
                }
            }
            else if (axisDecentralFolder != null)
            {
                subFolders.Remove(axisDecentralFolder);
            }

            vertPos = 1;
            if (supportingIODecentral)
            {
                var supported = deviceTypesToSupport.Where(logType => logType.Contains("SlaveDeviceDecentralIO"));
                logicalTypeFilter.AddRange(supported);

                if (ioDecentralFolder == null)
                {
                    var schemesToIterate = new SchemeTypeM[] { SchemeTypeM.Network, SchemeTypeM.Terminal, SchemeTypeM.Wiring };
                    string ioDecentralName = model.FoldersNames.ContainsKey("IDS_Decentral_IO_Folder") ? model.FoldersNames["IDS_Decentral_IO_Folder"] : null;
                    subFolders.Add(new SimpleBrowserFolderVM(this, "IDS_Decentral_IO_Folder", ioDecentralName, null, null, null, this.ChildrenVM, supported, schemesToIterate, null, vertPos));
                }
            }
            else if (ioDecentralFolder != null)
            {
                subFolders.Remove(ioDecentralFolder);
            }

            vertPos = 4;
            if (supportingNetworkInterface)
            {
                var supported = deviceTypesToSupport.Where(logType => logType.Contains("SlaveDeviceNetworkInterface"));
                logicalTypeFilter.AddRange(supported);

                if (networkInterfaceFolder == null)
                {
                    var schemesToIterate = new SchemeTypeM[] { SchemeTypeM.Network, SchemeTypeM.Terminal};
                    string networkInterfaceName = model.FoldersNames.ContainsKey("IDS_NetworkInterface_Slave_Device") ? model.FoldersNames["IDS_NetworkInterface_Slave_Device"] : null;
                    subFolders.Add(new SimpleBrowserFolderVM(this, "IDS_NetworkInterface_Slave_Device", networkInterfaceName, null, null, null, this.ChildrenVM, supported, schemesToIterate, null, vertPos));
                }

            }
            else if (networkInterfaceFolder != null)
            {
                subFolders.Remove(networkInterfaceFolder);
            }

            slavesFolder.ChildrenFilterLogicalTypes = logicalTypeFilter.ToArray();

            // Folders are sorted by the position given at creation, whatever order they were added
            // in.
            subFolders.Sort(fol => fol.Index);
        }

        /// <summary>
        /// Handle fast channel network browser folder visibility depending of the enable setting.
        /// </summary>
        public void setFastChannelVisibility()
        {
            setFastChannelVisibility(this.IsFastChannelSchemeEnabled());
        }

        /// <summary>
        /// Handle fast channel network browser folder visibility.
        /// </summary>
        private void setFastChannelVisibility(bool visible)
        {
            // The folder is looked up by its resource key. If it is missing, nothing changes.
            SimpleBrowserFolderVM fastChannelSheetFolder = this.BrowserChildren.ToList().Find(item => item is SimpleBrowserFolderVM && ((SimpleBrowserFolderVM)item).IDSName.Equals("IDS_FastChannel_Sheets")) as SimpleBrowserFolderVM;
            if (fastChannelSheetFolder != null)
            {
                fastChannelSheetFolder.IsVisibleInBrowser = visible;
            }
        }

        /// <summary>
        /// Gets all device types that might be attached to this device from the /LOGICAL/PERIPHERALS/ folder.
        /// This goes through all Slaves if the provided type is Master.
        /// </summary>
        /// <returns>The supported device types.</returns>
        public IEnumerable<string> GetSupportedPeripheralChildren()
        {
            LibraryObject logicDefinition = this.ModelAsLogicalDeviceM.GetDefinition();
            // Only masters and complex devices list peripheral types. A missing definition or
            // allowed-type list gives an empty result.
            if (logicDefinition == null || logicDefinition.AllowedChildrenLogTypes == null || (this.DevType != LogicalDeviceTypeM.Master && this.DevType != LogicalDeviceTypeM.Complex))
            {
                return Enumerable.Empty<string>();
            }

            List<string> typesToSupport = new List<string>();
            // The master's own types come first, then each slave's. Distinct below removes
            // repeats.
            typesToSupport.AddRange(logicDefinition.GetPossibleChildrenPeripheralLogicalTypes());

            // Also go through all slaves, since a Master is always also a Slave and might use all posibilities of a slave.
            foreach (var dev in this.SlaveChildren)
            {
                var slaveDef = dev.ModelAsLogicalDeviceM.GetDefinition();
                typesToSupport.AddRange(slaveDef.GetPossibleChildrenPeripheralLogicalTypes());
            }

            return typesToSupport.Distinct();
        }

        /// <summary>
        /// Gets all device types that might be attached to this device from the /LOGICAL/SLAVEDEVICES/ folder.
        /// </summary>
        /// <returns>The supported device types.</returns>
        public IEnumerable<string> GetSupportedSlaveChildren()
        {
            
            // Only masters accept slaves. Other device types get an empty list.
            if (this.DevType != LogicalDeviceTypeM.Master)
            {
                return Enumerable.Empty<string>();
            }

            LibraryObject masterDefinition = this.ModelAsLogicalDeviceM.GetDefinition();
            if (masterDefinition != null)
            {
                return masterDefinition.GetPossibleChildrenSlaveDevLogicalTypes();
            }
            else
            {
                return Enumerable.Empty<string>();
            }
        }

        /// <summary>
        /// Gets all device types that might be attached to this device from the /LOGICAL/COMPLEXDEVICES/ folder.
        /// </summary>
        /// <returns>The supported device types.</returns>
        public IEnumerable<string> GetSupportedComplexChildren()
        {
            // Only masters accept complex devices.
            if (this.DevType != LogicalDeviceTypeM.Master)
            {
                return Enumerable.Empty<string>();
            }

            LibraryObject logicDefinition = this.ModelAsLogicalDeviceM.GetDefinition();
            if (logicDefinition != null)
            {
                return logicDefinition.GetPossibleChildrenComplexDevLogicalTypes();
            }
            else
            {
                return Enumerable.Empty<string>();
            }
        }

        /// <summary>
        /// Gets the complex folder in the browser.
        /// </summary>
        /// <returns>The complex folder in the browser.</returns>
        private SimpleBrowserFolderVM GetComplexFolder()
        {
            return this.BrowserFoldersReadOnly.FirstOrDefault(folder => folder.IDSName == "IDS_Complex");
        }

        /// <summary>
        /// Gets the network folder in the browser.
        /// </summary>
        /// <returns>The network folder in the browser.</returns>
        private SimpleBrowserFolderVM GetNetworkFolder()
        {
            return this.BrowserFoldersReadOnly.FirstOrDefault(folder => folder.IDSName == "IDS_Local_Network");
        }

        /// <summary>
        /// Automatically connects all the logical connectors that have preferred connectors to connect.
        /// </summary>
        private void AutoConnectAllPreferredConnectors()
        {
            // Slaves delegate to their parent, so the whole master tree is handled in one pass
            // from the master.
            if (this.DevType == LogicalDeviceTypeM.Slave)
            {
                var parentDev = this.ParentVM as LogicalDeviceVM;
                if (parentDev != null)
                {
                    parentDev.AutoConnectAllPreferredConnectors();
                }

                return;
            }

            List<LogicalConnectorVM> connectors = new List<LogicalConnectorVM>();
            connectors.AddRange(this.LogicalConnectorsVM);
            foreach (var child in this.SlaveChildren)
            {
                connectors.AddRange(child.LogicalConnectorsVM);
            }

            foreach (LogicalConnectorVM thisCon in connectors)
            {
                if (thisCon.PreferredConnectorToAutoConnect != null)
                {
                    LogicalConnectorVM targetConnVM = thisCon.PreferredConnectorToAutoConnect;

                    // A connection is made only if the target is still attached, this connector is
                    // free and the target accepts it.
                    if (targetConnVM.ParentVM != null
                        && thisCon.LinkedConnectorVM == null
                        && targetConnVM.CanConnectWith(thisCon, false))
                    {
                        // The connection starts from the preferred target side.
                        targetConnVM.ConnectToDeviceConnector(thisCon, false);
                    }

                    // The preferred target is cleared even when no connection was made, so each
                    // preference is tried only once.
                    thisCon.PreferredConnectorToAutoConnect = null;
                }
            }
        }

        /// <summary>
        /// Reloads the selectable encoder combination items values in the properties grid
        /// that correspond to the available/occupied axes of this device.
        /// </summary>
        private void ReloadEncoderCombinationsProperties()
        {
            // Go through all selectable encoder combination properties.
            foreach (var kvp in this.ModelAsLogicalElementM.ElementData.Properties)
            {
                if (kvp.Key.StartsWith("ENCODER_COMBINATIONS_AXIS_") && kvp.Value is PropertyEnumDynamic)
                {
                    int axisNumber;
                    // A property whose suffix is not a decimal or hex number is skipped.
                    if (!MathUtils.TryParseIntegerOrHexNumber(kvp.Key.Substring("ENCODER_COMBINATIONS_AXIS_".Length), out axisNumber))
                    {
                        continue;
                    }

                    LogicalEncoderCombItemVM currentAvailableEncoderComb = this.GetCurrentEncoderCombinationForAxis(axisNumber);

                    // The current combination is passed as the owner to ignore, so its own
                    // occupied connectors do not hide it from the list.
                    var validEncoderCombinationsWithFreeConnectors = this.GetValidEncoderCombinationsWithFreeDevConnectors(currentAvailableEncoderComb).Where(comb => comb.AxisNumber == axisNumber);

                    var enumDynamic = (PropertyEnumDynamic)kvp.Value;
                    // The enum is rebuilt from scratch with "None" first, so "None" is always a
                    // valid choice.
                    enumDynamic.Clear(false);
                    // This stays "None" unless the existing combination on this axis is among the
                    // valid choices just added.
                    string currentValue = "None";
                    enumDynamic.AddEnum("None", "IDS_None");

                    foreach (var validEncoderComb in validEncoderCombinationsWithFreeConnectors)
                    {
                        MVVM.Model.LibraryProvider libProvider = SafePlcApi.Current.LibraryProvider;
                        // Combinations whose id is unknown to the library are left out of the
                        // enum. If the current combination is among them, the property falls back
                        // to "None".
                        if (libProvider.ContainsLibraryObjectId(validEncoderComb.Id))
                        {
                            LibraryObject validEncoderCombLibObj = libProvider.GetLibraryObject(validEncoderComb.Id);
                            enumDynamic.AddEnum(validEncoderComb.Id, validEncoderCombLibObj.DisplayName);

                            if (currentAvailableEncoderComb != null && currentAvailableEncoderComb.LibraryId == validEncoderComb.Id)
                            {
                                currentValue = validEncoderComb.Id;
                            }
                        }
                    }

                    // The properties of the combination are applied only when the selection
                    // actually changes to a real combination. Reapplying the same value leaves
                    // user edits alone.
                    if (enumDynamic.HasValue(currentValue))
                    {
                        // The comparison is made before the assignment, because afterwards the two
                        // values are always equal.
                        bool valueChanged = !this[kvp.Key].Equals(currentValue);
                        this[kvp.Key] = currentValue;

                        if (valueChanged && !currentValue.Equals("None"))
                        {
                            var availableEncoderProperties = this.GetAllEncoderCombinations();
                            if (availableEncoderProperties.Count() > 0)
                            {
                                // currentValue is a real id here only when it came from
                                // GetValidEncoderCombinations. That filters the same list
                                // GetAllEncoderCombinations returns, so First finds a match.
                                var encoderCombConfig = availableEncoderProperties.First(encoder => encoder.Id.Equals(currentValue));
                                if (encoderCombConfig.Properties != null)
                                {
                                    foreach (var propAndValue in encoderCombConfig.Properties)
                                    {
                                        // Each write goes through the indexer. That can trigger
                                        // this device's own property-change handling for the
                                        // written properties.
                                        this[propAndValue.Item1] = propAndValue.Item2;
                                    }
                                }
                            }
                        }
                    }

                    var document = this.RootDocument;
                    if (document != null)
                    {
                        // The property grid is updated after each axis property is rebuilt.
                        document.UpdatePropertyGrid();
                    }
                }
            }
        }

        /// <summary>
        /// Gets the encoder combination of the given the axis of this device or null if no encoder combination is available.
        /// </summary>
        /// <param name="axisNumber">The axis number.</param>
        /// <returns>The encoder combination of the given the axis of this device or null if no encoder combination is available.</returns>
        public LogicalEncoderCombItemVM GetCurrentEncoderCombinationForAxis(int axisNumber)
        {
            LogicalDeviceVM parent = this.GetParentMasterOrComplexDevice();
            if (parent != null)
            {
                // Several matches are possible. The first in child order is used.
                LogicalEncoderCombItemVM[] foundEncoderCombItems = parent.ChildrenVMReadOnly.OfType<LogicalEncoderCombItemVM>().Where(logSenComb => logSenComb.AxisNumber == axisNumber && logSenComb.GetAxisOwnerDevice() == this).ToArray();
                if (foundEncoderCombItems.Length > 0)
                {
                    // The first match in child order is returned.
                    return foundEncoderCombItems[0];
                }
            }

            return null;
        }

        /// <summary>
        /// Refreshes a cache where all logical types are stored that might be added in different folders.
        /// </summary>
        private void RefreshSupportedChildrenLogTypesForLibrary()
        {
            List<string> logTypesToCheck = new List<string>();
            logTypesToCheck.AddRange(GetSupportedSlaveChildren());
            logTypesToCheck.AddRange(GetSupportedComplexChildren());
            logTypesToCheck.AddRange(GetSupportedPeripheralChildren());

            // A new list is assigned each time, so the setter never takes the early return.
            this.SupportedChildrenLogTypesForLibrary = logTypesToCheck;
        }

        /// <summary>
        /// Called after a folder name changed.
        /// </summary>
        /// <param name="folder">The folder which name changed.</param>
        public void OnFolderNameChanged(SimpleBrowserFolderVM folder)
        {
            // The name is stored under the folder's resource key, where folder creation looks it
            // up.
            this.ModelAsLogicalDeviceM.FoldersNames[folder.IDSName] = folder.OwnName;
        }

        /// <summary>
        /// Called when a folder was selected.
        /// </summary>
        /// <param name="folder">The folder that was selected.</param>
        public void OnFolderIsSelected(SimpleBrowserFolderVM folder)
        {
            DocumentVM doc = this.RootDocument;
            if (doc != null)
            {
                // Selecting any of this device's folders makes this device active in the document.
                doc.SetActiveDevices(this);
            }
        }

        /// <summary>
        /// Calculates the amout of free connectors and updates these on the <see cref="ResourceCheckerM"/>.
        /// </summary>
        public void UpdateFreeConnectorsForResourceChecker()
        {
            if (this.ResourceChecker == null)
            {
                return;
            }

            // The connector resources are deleted and rebuilt from scratch, not adjusted. The
            // counts then always match the current connectors.
            this.ResourceChecker.DeleteAllResourcesWithName("InputDeviceConnectors", false);
            this.ResourceChecker.DeleteAllResourcesWithName("OutputDeviceConnectors", false);

            IDictionary<string, int> freeInputDeviceConnectors;
            IDictionary<string, int> freeOutputDeviceConnectors;
            // Slaves are included, so the master's resources count the free connectors of the
            // whole tree.
            GetFreeDevConnectorsDictionaries(true, out freeInputDeviceConnectors, out freeOutputDeviceConnectors);

            foreach (var inCon in freeInputDeviceConnectors)
            {
                // The free connector resources have no owner model, unlike library resources.
                this.ResourceChecker.AddNewResource(null, "InputDeviceConnectors", inCon.Key, inCon.Value, null, false);
            }

            foreach (var outCon in freeOutputDeviceConnectors)
            {
                this.ResourceChecker.AddNewResource(null, "OutputDeviceConnectors", outCon.Key, outCon.Value, null, false);
            }

            // The change names both resources, even if one of them has no entries.
            this.ResourceChecker.OnChanged(new[] { ResourceCheckerM.ResourceCheckerChangeType.FreeConnectorsUpdated }, new[] { "InputDeviceConnectors", "OutputDeviceConnectors" });
        }

        /// <summary>
        /// Updates the number of free encoder combinations in the <see cref="ResourceCheckerM"/>.
        /// </summary>
        public void UpdateFreeEncoderCombinationsForResourceChecker()
        {
            if (this.ResourceChecker == null)
            {
                return;
            }

            // The combination resources are rebuilt from scratch as well. A device being deleted
            // leaves none, and the change is still reported.
            this.ResourceChecker.DeleteAll(res => res.Name.StartsWith("ENCODER_COMBINATIONS_AXIS_"), false);

            List<string> changedResourceNames = new List<string>();
            // A device being deleted registers no combinations, but the change is still reported
            // below.
            if (IsDeletingMe == false)
            {
                HashSet<string> encoderCombNames = new HashSet<string>();
                // Whether replacing counts comes from a global constant, not from this device.
                GetFreeEncoderCombinationsNames(encoderCombNames, Constants.AllowEncoderCombReplace);

                foreach (string encoderCombName in encoderCombNames)
                {
                    var resName = "ENCODER_COMBINATIONS_AXIS_" + encoderCombName;
                    changedResourceNames.Add(resName);
                    // Each free combination is a resource with exactly one slot.
                    this.ResourceChecker.AddNewResource(null, resName, null, 1, null, false);
                }
            }

            this.ResourceChecker.OnChanged(new[] { ResourceCheckerM.ResourceCheckerChangeType.FreeSensorCombinationsUpdated }, changedResourceNames);
        }

        /// <summary>
        /// Gets the names of all the free encoder combinations.
        /// An encoder combination is free if every device connector is free.
        /// </summary>
        /// <param name="outNames">The names that will be stored into a list.</param>
        /// <param name="allowReplace">If encoder combs with free connectors or net props line of encoder combs apply also for those of given axis.</param>
        private void GetFreeEncoderCombinationsNames(HashSet<string> outNames, bool allowReplace = false)
        {
            // When replacing is allowed, every valid combination counts even if its connectors or
            // axis are taken. Otherwise only combinations with free connectors on axes without a
            // current combination count.
            IEnumerable<EncoderCombinationM> encoderCombs = allowReplace ? this.GetValidEncoderCombinations() : this.GetValidEncoderCombinationsWithFreeDevConnectors(); 
            // ToList fixes the list of axes. An axis that occurs several times adds the same ids
            // again, and the HashSet keeps one copy.
            foreach (int axisNumber in encoderCombs.ToList().Select(comb => comb.AxisNumber))
            {
                if (allowReplace || (GetCurrentEncoderCombinationForAxis(axisNumber) == null))
                {
                    foreach (var encoderComb in encoderCombs.Where(comb => comb.AxisNumber == axisNumber))
                    {
                        outNames.Add(encoderComb.Id);
                    }
                }
            }

            // Slave combinations go into the same set, so duplicate ids appear once.
            foreach (LogicalDeviceVM child in this.SlaveChildren)
            {
                child.GetFreeEncoderCombinationsNames(outNames, allowReplace);
            }
        }

        /// <inheritdoc />
        public void GetFreeDevConnectorsDictionaries(bool goThroughSlaves, out IDictionary<string, int> freeInputDeviceConnectors, out IDictionary<string, int> freeOutputDeviceConnectors)
        {
            freeInputDeviceConnectors = new Dictionary<string, int>();
            freeOutputDeviceConnectors = new Dictionary<string, int>();

            // The connector list is lazy and is read here, once, while the counts are built.
            var allDevConnectors = this.GetDeviceConnectors(goThroughSlaves);

            foreach (var con in allDevConnectors)
            {
                string restrictedElemTypeToConnect = con.RestrictedElementTypeToConnect;
                // The key is the signal type, plus the restricted element type in braces when
                // there is one. A connector of signal type "DI" restricted to "Encoder" is counted
                // under "DI{Encoder}", and an unrestricted one under plain "DI", so the two are
                // never pooled.
                string key = con.SignalType + (restrictedElemTypeToConnect == null ? string.Empty : "{" + restrictedElemTypeToConnect + "}");

                bool isConnectorFree = !con.IsOccupied && con.IsEnabled;
                IDictionary<string, int> dict = con.IsInput ? freeInputDeviceConnectors : freeOutputDeviceConnectors;

                // The first connector of a key always creates the entry, even when it is occupied
                // or disabled. A key whose connectors are all taken therefore still shows up with
                // a count of 0 instead of being absent.
                if (!dict.ContainsKey(key))
                {
                    dict.Add(key, isConnectorFree ? 1 : 0);
                }
                else if (isConnectorFree)
                {
                    dict[key]++;
                }
            }
        }

        /// <summary>
        /// Loads all properties (and the possible values) that either activate or deactivate a network.
        /// </summary>
        private void LoadNetworkProperties()
        {
            // Without element data there are no network properties and the property grid is not
            // updated.
            if (ModelAsLogicalElementM.ElementData == null)
            {
                return;
            }
            
            foreach (var kvp in ModelAsLogicalElementM.ElementData.Properties)
            {
                if (kvp.Key.StartsWith("NETWORK_") && kvp.Value is PropertyEnumDynamic)
                {
                    PropertyEnumDynamic enumDynamic = kvp.Value as PropertyEnumDynamic;

                    // Get the "NETWORK_" prefix skipped name.
                    string networkKind = kvp.Key.Substring("NETWORK_".Length);

                    // The list is copied because entries are removed during the loop. Library ids
                    // that are unknown are dropped as choices.
                    foreach (var idToValue in enumDynamic.ValueToDisplayValue.Where(pair => pair.Key != "None").ToList())
                    {
                        if (!SafePlcApi.Current.LibraryProvider.ContainsLibraryObjectId(idToValue.Key))
                        {
                            enumDynamic.ValueToDisplayValue.Remove(idToValue.Key);
                        }
                    }

                    // "None" is always present, so it can be selected below.
                    if (!enumDynamic.HasValue("None"))
                    {
                        enumDynamic.AddEnum("None", "IDS_None");
                    }

                    // A selected network with no matching child network is reset to "None", so the
                    // property never claims a network that does not exist.
                    if (enumDynamic.ValueEnum != "None" && NetworkChildren.All(net => net.NetworkKind != networkKind))
                    {
                        // The reset goes through the indexer, so it triggers the normal property
                        // change handling.
                        this[kvp.Key] = "None";
                    }
                }
            }

            // Update the property grid.
            DocumentVM doc = this.RootDocument;
            if (doc != null)
            {
                doc.UpdatePropertyGrid();
            }
        }

        /// <summary>
        /// Gets the all sheets that belong to this device.
        /// </summary>
        /// <returns>The sheets that belong to this device.</returns>
        public IEnumerable<SheetVM> GetAllMySheets()
        {
            List<SheetVM> allMySheets = new List<SheetVM>();
            DocumentVM doc = this.RootDocument;
            if (doc == null)
            {
                return allMySheets;
            }

            foreach (SchemeVM scheme in doc.VisualTreeVM.ChildrenVMReadOnly.OfType<SchemeVM>())
            {
                // Direct sheets of every scheme that are owned by this device. Without a document,
                // the result is an empty list.
                allMySheets.AddRange(scheme.ChildrenVMReadOnly.OfType<SheetVM>().Where(sheet => sheet.Owner == this));
            }

            return allMySheets;
        }

        /// <inheritdoc />
        public override void WriteToConfiguration(LogicalDeviceVM masterDevice, ConfigurationMgr configurations, bool callConfigurationCRCFunction, bool usePresetValues, ref string error)
        {
            // The master device is passed through unchanged. Only this device's definition is
            // looked up here.
            LogicalItemVM.WriteToConfigurationUtil(masterDevice, this, this.ModelAsLogicalElementM.GetDefinition() as LibraryLogicalElement, configurations, callConfigurationCRCFunction, usePresetValues, ref error);
        }
        #endregion

		public bool IsHide
		{
			get
			{
				// The hidden state lives in the model and is not cached here.
				return ModelAsLogicalDeviceM.IsHide();
			}
		}

		public void setHide(bool val)
		{
			this.ModelAsLogicalDeviceM.SetHide(val);
			// Changing it raises IsHide only. No undo entry is recorded here.
			RaisePropertyChanged("IsHide");
		}

		/// <summary>
		/// Here the former parent renumbers its slaves with UpdateLogDevAdressesOfSlavesDet(false),
		/// so no message box is shown. OnDetached renumbers in child order instead.
		/// </summary>
		protected override void OnDetachedWithoutComment(ObjectVM oldParent)
		{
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
					// This runs on the old parent, because this device is no longer among its
					// children when the detach callback runs.
					parentDev.UpdateLogDevAdressesOfSlavesDet(false);
					parentDev.UpdateLocalProperties();
				}
			}
		}

		private void UpdateLogDevAdressesOfSlavesDet(bool comment)
		{
			// Unlike UpdateLogDevAdressesOfSlaves, which numbers slaves in child order, this
			// renumbers them in the order of their current addresses. Gaps close and the relative
			// order is kept. Slaves at 1, 3 and 4 after a detach become 1, 2 and 3, whatever their
			// position in the children list.
			var test = SlaveChildren.Where(o => o.HasDynamicProperty("IDP_LogDevAddr")).OrderBy(o => (int)o["IDP_LogDevAddr"]);
			// Counting starts at 1 because slave addresses are 1-based. A slave whose address
			// already equals its new number is not written, so it records no undo entry and raises
			// no change.
			int staticHackAddress = 1;
			bool hackWasPerformed = false;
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
			// The warning is shown only when asked for and only when at least one address really
			// changed. Renumbering that changes nothing stays silent.
			if (comment && hackWasPerformed)
			{
				SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(LocalizationMgr.GetStringFormat("IDS_Warning_Moduladdress_Changing"), "IDS_Moduladdress_Changing", MessageBoxButton.OK, MessageBoxImage.Exclamation);
			}
		}
    }
}
