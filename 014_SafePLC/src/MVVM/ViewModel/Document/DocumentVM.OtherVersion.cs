using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using DFL;
using Device.DeviceData;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Browser;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.MVVM.ViewModel.Library;
using SafePLC.MVVM.ViewModel.Document.Export;
using SafePLC.Core;
using SafePLC.Core.Diag;
using SafePLC.Core.Interfaces;
using SafePLC.Core.Libraries;
using SafePLC.Core.Observers;
using SafePLC.Core.Settings;
using SafePLC.Core.UndoFw;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.Messages;
using SafePLC.MVVM.Model.ResourceChecker;
using System.Windows.Forms;

namespace SafePLC.MVVM.ViewModel.Document
{
    /// <summary>
    /// View model for an open project. It owns the scheme tabs, the active scheme, master and
    /// complex devices, the selection set, the property-grid refresh, the library filter, global
    /// network mode and the password lock. The visual and logical trees are its first two children.
    /// </summary>
    internal class DocumentVM : ObjectVM, IDocumentVM, ILockableObjectVM
    {
        #region Cons

        private readonly LibraryVM _libraryVM;

        public RelayCommand<SchemeTypeM> AddNewSchemeCommand { get; private set; }
        public RelayCommand<LibraryElement> AddTitleItemCommand { get; private set; }

        #endregion

        #region Public

        /// <summary>
        /// A new document takes branding and version from the loaded library system. Both are empty
        /// strings when no library system is loaded.
        /// </summary>
        public DocumentVM(LibraryVM libraryVM)
            : this(libraryVM, new DocumentM(libraryVM.LibraryProvider.LibrarySystem != null ? libraryVM.LibraryProvider.LibrarySystem.Branding : "", libraryVM.LibraryProvider.LibrarySystem != null ? libraryVM.LibraryProvider.LibrarySystem.Version : "", PropertiesProvider.DeviceGroupSetting), null, true)
        {
        }

        public DocumentVM(LibraryVM libraryVM, DocumentM documentModel, Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap)
            : this(libraryVM, documentModel, modelToViewModelMap, false)
        {
        }

        #endregion

        #region Othetrs
        #region Vars

        private readonly UndoObservableCollection<ObjectVM> _schemes = new UndoObservableCollection<ObjectVM>();

        /// <summary>
        /// -1 means no scheme is selected.
        /// </summary>
        private int _selectedSchemeIndex = -1; 
   
        private SchemeVM _activeSchemeVM;
        private LogicalDeviceVM _activeMasterDevice;
        private LogicalDeviceVM _activeComplexDevice;

        private readonly UndoObservableCollection<ISelectionObj> _selectionSet = new UndoObservableCollection<ISelectionObj>(false, false);

        private bool _isDocumentDirty;
        private readonly VisualItemUpdaterObserver _propertyObserver;

        #endregion

        private DocumentVM(LibraryVM libraryVM, DocumentM documentModel, Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap, bool bNewDoc)
            : base(documentModel, modelToViewModelMap, false)
        {
            // Field changes recorded while the document is built, such as the active scheme, are
            // grouped under this undo command.
            Undo.NewUndoCommand("DocumentVM constructor");
            _propertyObserver = new VisualItemUpdaterObserver(this);

            _libraryVM = libraryVM;
            _selectionSet.CollectionChanged += SelectionSetOnCollectionChanged;

            AddNewSchemeCommand = new RelayCommand<SchemeTypeM>(AddNewScheme);
            AddTitleItemCommand = new RelayCommand<LibraryElement>(AddTitleItemExecute);

            LogicalTreeVM.RefreshNetworkSchemeVisibility();

            foreach (var sch in VisualTreeVM.ChildrenVMReadOnly.OfType<SchemeVM>())
            {
                Schemes.Add(sch);
            }
            SchemeVM activeScheme = null;
            // The active scheme is restored from the saved id first. Failing that, the first
            // visible scheme is used. If neither exists, no scheme is active.
            if (ModelAsDocumentM.ActiveSchemeId.HasValue)
                activeScheme = Schemes.OfType<SchemeVM>().FirstOrDefault(sch => ModelAsDocumentM.ActiveSchemeId == sch.Id);

            if (activeScheme == null)
            {
                activeScheme = Schemes.OfType<SchemeVM>().FirstOrDefault(sch => sch.IsVisible == true);
            }

            if (activeScheme != null)
                ActiveSchemeVM = activeScheme;

            if (bNewDoc)
            {
                // Only a brand-new document gets the placeholder master. Loaded documents keep the
                // devices they were saved with.
                LogicalTreeVM.AddDummyMasterDevice();
            }

        }

        private void SelectionSetOnCollectionChanged(object o, NotifyCollectionChangedEventArgs e)
        {
            var selectionItems = SelectionSet.Where(i => i is LogicalElementVM || i is VisualCanvasItemVM).ToList();
            // Connectors stay clickable only while at most one canvas or logical element is
            // selected. Otherwise, clicking a connector would change a multi-selection.
            bool bExecInCanvasAloneMode = selectionItems.Count <= 1;
            var visCanvasItemVMs = new List<VisualCanvasItemVM>();
            foreach (var item in selectionItems)
            {
                if (item is LogicalElementVM)
                    visCanvasItemVMs.AddRange((item as LogicalElementVM).VisualItemsVM);
                else
                    visCanvasItemVMs.Add(item as VisualCanvasItemVM);
            }
            foreach (var conn in visCanvasItemVMs.SelectMany(i => i.GetAllConnectors()))
            {
                conn.CanBeClicked = bExecInCanvasAloneMode;
            }

            // The loop above only visits items still in the set. So connectors of a removed
            // logical element are re-enabled here; otherwise they would stay unclickable after
            // deselection.
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (var pair in e.OldItems)
                {
                    if (pair is LogicalElementVM)
                    {
                        var items = (pair as LogicalElementVM).VisualItemsVM;
                        foreach (var item in items)
                        {
                            foreach (var conn in item.GetAllConnectors())
                            {
                                conn.CanBeClicked = true;
                            }
                        }
                    }
                }
            }
        }

        #region Public accessors

        public LibraryVM Library
        {
            get { return _libraryVM; }
        }

        public UndoObservableCollection<ObjectVM> Schemes
        {
            get { return _schemes; }
        }

        public int SelectedSchemeIndex
        {
            get { return _selectedSchemeIndex; }
            set
            {
                // Indexes past the end are ignored. Negative values clear the active scheme.
                if (value >= Schemes.Count) return;
                if (_selectedSchemeIndex == value) return;

                // A new undo command is opened only when the top of the stack is not already an
                // active-scheme change. A run of scheme switches therefore undoes as one step.
                if (UndoRoot.Current.UndoStackTop == null || UndoRoot.Current.UndoStackTop != null && UndoRoot.Current.UndoStackTop.Description != "IDS_Undo_Change_Active_Scheme")
                {
                    Undo.NewUndoCommand("IDS_Undo_Change_Active_Scheme");
                }
                Undo.OnChangingField(this, "_selectedSchemeIndex", _selectedSchemeIndex, value);
                _selectedSchemeIndex = value;
                RaisePropertyChanged("SelectedSchemeIndex");

                if (_selectedSchemeIndex < 0)
                {
                    ActiveSchemeVM = null;
                    return;
                }
                // The ActiveSchemeVM setter writes SelectedSchemeIndex back. The equality checks
                // here and in that setter stop the two from calling each other forever.
                if (ActiveSchemeVM != Schemes[_selectedSchemeIndex] as SchemeVM)
                    ActiveSchemeVM = Schemes[_selectedSchemeIndex] as SchemeVM;
            }
        }

        public SchemeVM ActiveSchemeVM
        {
            get { return _activeSchemeVM; }
            private set
            {
                // This runs even when the same scheme is set again. Any action mode other than
                // panning is reset whenever a scheme with an active sheet is left or re-entered.
                if (_activeSchemeVM != null && _activeSchemeVM.ActiveSheetVM != null && new ViewModelLocator().MainVM.ActionMode != ActionModes.PanMode)
                    new ViewModelLocator().MainVM.ActionMode = ActionModes.None;

                if (_activeSchemeVM != value)
                {
                    Undo.OnChangingField(this, "_activeSchemeVM", _activeSchemeVM, value);
                    _activeSchemeVM = value;
                    RaisePropertyChanged("ActiveSchemeVM");
                    RaisePropertyChanged("ActiveScheme");
                }

                // A scheme that is not in Schemes, including null, leaves SelectedSchemeIndex
                // unchanged.
                if (Schemes.Contains(_activeSchemeVM))
                {
                    int newIndex = Schemes.IndexOf(_activeSchemeVM);
                    if (SelectedSchemeIndex != newIndex)
                        SelectedSchemeIndex = newIndex;
                }
                if (_activeSchemeVM != null && _activeSchemeVM.ActiveSheetVM != null)
                {
                    Messenger.Default.Send(new ShowInPropertyGridMessage(_activeSchemeVM.ActiveSheetVM.SelectedVisualElements.FirstOrDefault()) { Identifier = "showComponentInPropertyGrid"});
                    Messenger.Default.Send(new NotificationMessage("ActiveSheetChanged"));
                }

                // Setting null keeps the last ActiveSchemeId in the model, so a reload falls back
                // to that scheme.
                if (value != null)
                    ModelAsDocumentM.ActiveSchemeId = value.Id;

                // The property grid and library view refresh on every assignment, not only when
                // the scheme changes.
                OnActiveSchemeChanged(_activeSchemeVM);
            }
        }

        public ISchemeVM ActiveScheme
        {
            get { return ActiveSchemeVM; }
        }
        
        public SheetVM ActiveSheetVM
        {
            get
            {
                if (ActiveSchemeVM == null) return null;
                return ActiveSchemeVM.ActiveSheetVM;
            }
        }

        public bool IsActiveSchemeFunctionalOrGroup
        {
            get
            {
                if (ActiveSchemeVM == null) return false;
                return ActiveSchemeVM.SchemeType == SchemeTypeM.Functional || ActiveSchemeVM.SchemeType == SchemeTypeM.Groups;
            }
        }

        public LogicalDeviceVM ActiveMasterDevice
        {
            get { return _activeMasterDevice; }
            private set
            {
                if (_activeMasterDevice == value) return;
                // Values that are not master devices are ignored without notice.
                if (value != null && !value.IsMaster) return;
                 
                Undo.OnChangingField(this, "_activeMasterDevice", _activeMasterDevice, value);
                _activeMasterDevice = value;

                MainVM mainVM = new ViewModelLocator().MainVmOrDefault;
                // The device interface is activated only while the main view is in
                // device-interface mode.
                if (_activeMasterDevice != null && mainVM != null && mainVM.IsDeviceInterfaceMode)
                {
                    if (_activeMasterDevice.DeviceInterfaceVM != null)
                    {
                        _activeMasterDevice.DeviceInterfaceVM.OnActivated();
                    }
                }

                RaisePropertyChanged("ActiveMasterDevice");
                RaisePropertyChanged("ActiveRealDeviceInterfaceVM");
                RaisePropertyChanged("ActiveDeviceInterface");
                RaisePropertyChangedPublic("ActiveDeviceInterfaceVM");
            }
        }

        public LogicalDeviceVM ActiveComplexDevice
        {
            get { return _activeComplexDevice; }
            private set
            {
                if (_activeComplexDevice == value) return;
                // Values that are not complex devices are ignored without notice.
                if (value != null && !value.IsComplex) return;

                Undo.OnChangingField(this, "_activeComplexDevice", _activeComplexDevice, value);
                _activeComplexDevice = value;
                RaisePropertyChanged("ActiveComplexDevice");
            }
        }

        public DeviceInterfaceVM ActiveRealDeviceInterfaceVM
        {
            get
            {
                // A dummy master counts as having no real device interface.
                if (ActiveMasterDevice == null || ActiveMasterDevice.IsDummyDevice) return null;
                return ActiveMasterDevice.DeviceInterfaceVM;
            }
        }

        public DeviceInterfaceVM ActiveDeviceInterfaceVM
        {
            get
            {
                // Falls back to the shared dummy interface, so bindings always get an object when
                // no real master is active.
                return ActiveRealDeviceInterfaceVM ?? MainVM.Singleton.DummyDeviceInterfaceVM;
            }
        }

        #region IDocument members

        bool _isLocked;
        public bool IsLocked
        {
            // The document counts as locked if either the session flag is set or the model holds a
            // password.
            get { return _isLocked || ModelAsDocumentM.IsLocked(); }
            set
            {
                if (value == _isLocked) return;
                _isLocked = value;
                OnLockedChanged();
            }
        }

        public bool IsHide
        {
            get { return false; }
        }

        public bool HasPassword
        {
            get { return ModelAsDocumentM.IsLocked(); }
        }

        #endregion // IDocument members

        public LogicalTitleVM LogicalTitleVM
        {
            get
            {
                return ChildrenVMReadOnly.OfType<LogicalTitleVM>().FirstOrDefault();
            }
        }

        #endregion

        #region Public Methods

        public static bool IsOpening { get; set; }
        #region Overrides

        public override Type[] SupportedChildTypes
        {
            get
            {
                return new[]
                       {
                           typeof (LogicalTreeVM),
                           typeof(VisualTreeVM),
                           typeof(LogicalTitleVM)
                       };
            }
        }


        public string Title
        {
            get
            {
                // An unnamed document shows only the application title.
                if (string.IsNullOrWhiteSpace(Name))
                {
                    return LocalizationMgr.GetString("IDS_Application_Title");
                }
                // User name and group are shown only when both are non-blank, as "Name -
                // User(Group) - Application".
                if (MainVM.CurrentUser != null && !string.IsNullOrWhiteSpace(MainVM.CurrentUser.Name) && !string.IsNullOrWhiteSpace(MainVM.CurrentUser.Group.Name))
                {
                    return string.Format("{0} - {2}({3}) - {1}", Name, LocalizationMgr.GetString("IDS_Application_Title"), MainVM.CurrentUser.Name, MainVM.CurrentUser.Group.Name);
                }
                else
                {
                    return string.Format("{0} - {1}", Name, LocalizationMgr.GetString("IDS_Application_Title"));
                }
            }
        }

        public VisualTreeVM VisualTreeVM
        {
            // This relies on the child order: the visual tree is at index 0 and the logical tree
            // at index 1.
            get { return ChildrenVM.ElementAt(0)  as VisualTreeVM;}
        }

        public LogicalTreeVM LogicalTreeVM
        {
            get { return ChildrenVM.ElementAt(1) as LogicalTreeVM; }
        }

        #endregion

        #region IIconItem Members

        public override ImageSource Icon
        {
            get { return Branding.Icon_Document_16; }
        }

        #region Document Properties
        public override string Name
        {
            get { return base.Name; }
            set 
            {
                base.Name = value;
                // The project name is mirrored into the title block, if there is one.
                if (LogicalTitleVM != null)
                    LogicalTitleVM.ProjectName = value;

            }
        }
        public DateTime? SavedOnDate
        {
            get
            {
                DateTime date;
                // Only round-trip ("O") strings in the invariant culture parse. An empty or
                // malformed value reads as null.
                if (!String.IsNullOrEmpty(ModelAsDocumentM.SavedOnDateAsString) && DateTime.TryParseExact(ModelAsDocumentM.SavedOnDateAsString, "O", CultureInfo.InvariantCulture, DateTimeStyles.None, out date)) return date;
                return null;
            }
            set
            {
                // Null is stored as an empty string, which the getter maps back to null.
                ModelAsDocumentM.SavedOnDateAsString = value.HasValue ? value.Value.ToString("O") : string.Empty;
                if (LogicalTitleVM != null)
                    LogicalTitleVM.Date = value;
            }
        }

        public DateTime? CreationDate
        {
            get
            {
                DateTime date;
                if (!String.IsNullOrEmpty(ModelAsDocumentM.CreationDateAsString) && DateTime.TryParseExact(ModelAsDocumentM.CreationDateAsString, "O", CultureInfo.InvariantCulture, DateTimeStyles.None, out date)) return date;
                return null;
            }
            set
            {
                // This writes the same title-block Date as SavedOnDate, so the title block shows
                // whichever of the two was set last.
                ModelAsDocumentM.CreationDateAsString = value.HasValue ? value.Value.ToString("O") : string.Empty;
                if (LogicalTitleVM != null)
                    LogicalTitleVM.Date = value;
            }
        }

        public string LicenceID
        {
            get { return ModelAsDocumentM.LicenceID; }
            set { ModelAsDocumentM.LicenceID = value; }
        }

        public string SavedToFileFullPath
        {
            get { return ModelAsDocumentM.SavedToFileFullPath; }
            set
            {
                ModelAsDocumentM.SavedToFileFullPath = value;
                if (LogicalTitleVM != null)
                    LogicalTitleVM.FilePath = value;
            }
        }

        public IEnumerable<LibraryElement> AvailableTitles
        {
            get { return Library.GetAllTitles(); }
        }

        public DocumentM ModelAsDocumentM
        {
            get { return Model as DocumentM; }
        }
        #endregion // Document Properties
        #endregion // IIconItem Members

        #region Selection Set
        public List<ISelectionObj> SelectionSet
        {
            // Returns a copy. Changing the list does not change the selection; use AddToSelSet or
            // RemoveFromSelSet.
            get { return _selectionSet.ToList(); }
        }
        #endregion // Selection Set

        public bool IsDocumentDirty
        {
            get { return _isDocumentDirty; }
            set
            {
                if (value == _isDocumentDirty) return;
                _isDocumentDirty = value;
                RaisePropertyChanged("IsDocumentDirty");
                // The auto-recovery timer runs only while there are unsaved changes.
                MainVM.Singleton.ToggleAutoRecoveryTimer(_isDocumentDirty);
            }
        }
        
        public bool IsCompilationDirty
        {
            get { return ModelAsDocumentM.IsCompilationDirty; }
            set
            {
                if (value == ModelAsDocumentM.IsCompilationDirty) return;
                ModelAsDocumentM.IsCompilationDirty = value;
                RaisePropertyChanged("IsCompilationDirty");
            }
        }

        public bool IsGlobalNetworkMode
        {
            get { return ModelAsDocumentM.IsGlobalNetworkMode; }
            private set
            {
                if (value == IsGlobalNetworkMode) return;
                // The model flag is written first, so masters, schemes and the logical tree read
                // the new mode in their change handlers.
                ModelAsDocumentM.IsGlobalNetworkMode = value;
                
                foreach (var masterDev in LogicalTreeVM.RealMasterDevicesVM) 
                    masterDev.OnGlobalNetworkModeChanged();
                foreach (var currSch in VisualTreeVM.ChildrenVMReadOnly.OfType<SchemeVM>())
                    currSch.OnGlobalNetworkModeChanged();
                LogicalTreeVM.OnGlobalNetworkModeChanged();
                RaiseGlobalNetworkMode();

                //TI-13710 updateSMMCAddresses whenever the Global network mode properties change
                UpdateSMMCAddresses();
            }
        }

        public string LibraryBranding
        {
            get { return ModelAsDocumentM.LibraryBranding; }
        }

        public string LibraryVersion
        {
            get { return ModelAsDocumentM.LibraryVersion; }
            set { ModelAsDocumentM.LibraryVersion = value; }
        }

        public bool IsAutoArrangeActivated
        {
            get { return ModelAsDocumentM.IsAutoArrangeActivated; }
            set { ModelAsDocumentM.IsAutoArrangeActivated = value; }
        }

        public string DeveloperName
        {
            get { return ModelAsDocumentM.DeveloperName; }
            set
            {
                // Edits are dropped without an undo entry while the document is locked.
                if (IsLocked) return;
                Undo.OnChangingProperty(this, "DeveloperName", ModelAsDocumentM.DeveloperName, value);
                ModelAsDocumentM.DeveloperName = value;
                RaisePropertyChanged("DeveloperName");
            }
        }

        public string Comment
        {
            get { return ModelAsDocumentM.Comment; }
            set
            {
                if (IsLocked) return;
                // Edits are dropped without an undo entry while the document is locked.
                Undo.OnChangingProperty(this, "Comment", ModelAsDocumentM.Comment, value);
                ModelAsDocumentM.Comment = value;
                RaisePropertyChanged("Comment");
            }
        }

        public IDeviceInterfaceVM ActiveDeviceInterface
        {
            get { return ActiveRealDeviceInterfaceVM; }
        }

        DocumentPropertiesVM _documentProperties;
        public DocumentPropertiesVM DocumentPropertiesVM
        {
            // Created on first use.
            get { return _documentProperties ?? (_documentProperties = new DocumentPropertiesVM()); }
        }

        public IDocumentProperties DocumentProperties
        {
            get { return DocumentPropertiesVM; }
        }

        public ILogicalTree LogicalTree
        {
            get { return LogicalTreeVM; }
        }

        public string DeviceGroupId
        {
            get { return ModelAsDocumentM.DeviceGroupId; }
            set
            {
                if (ModelAsDocumentM.DeviceGroupId == value) return;
                ModelAsDocumentM.DeviceGroupId = value;
                RaisePropertyChanged("DeviceGroupId");
            }
        }

        public string LockedBy
        {
            get { return ModelAsDocumentM.LockedBy; }
        }

        public bool IsBrowserFiltered
        {
            get { return ModelAsDocumentM.IsBrowserFiltered; }
            set
            {
                if (value == ModelAsDocumentM.IsBrowserFiltered) return;
                ModelAsDocumentM.IsBrowserFiltered = value;
                RaisePropertyChanged("IsBrowserFiltered");
            }
        }        
#endregion //Overrides

        public override bool GetCanWrite(Core.Utilities.UserRights.User user)
        {
            // A locked document is read-only for every user.
            return base.GetCanWrite(user) && !IsLocked;
        }

        public override void OnLoaded()
        {
            // The device group's language is loaded before the base load, so strings looked up
            // during loading come from that language.
            SafePlcApi.Current.LocalizationMgr.ReloadLanguage(ModelAsDocumentM.DeviceGroupId);
            
            base.OnLoaded();

            if (ActiveSchemeVM != null && ActiveSchemeVM.ActiveSheetVM != null && ActiveSchemeVM.ActiveSheetVM.Owner != null)
            {
                // The active master and complex device follow the owner of the sheet that is
                // active on load.
                SetActiveDevices(ActiveSchemeVM.ActiveSheetVM.Owner.RootAsMasterDevice);
            }
            var librarySys = SafePlcApi.Current.LibraryProvider.LibrarySystem;
            if (librarySys != null)
            {
                string latestLibVersion = librarySys.Version;
                string libVersion = LibraryVersion;
                var descendants = CollectAllDirectAndIndirectDescendants();
                var doc = descendants.OfType<LogicalDeviceVM>().ToList();
                // A single warning is shown if any master has an EAE or IQI signal whose linked
                // connector enables the loop-back circuit property, however many such signals
                // exist.
                bool loopbackEAE = false;
                for (int k = 0; k < doc.Count(); k++)
                {

                    if (doc.ElementAt(k).IsMaster)
                    {
                        List<SignalTableRow> preadtable = new List<SignalTableRow>();
                        preadtable = doc.ElementAt(k).SignalTable.SignalList.Where(o => (o.DeviceConnectorVM.InterfaceType == "EAE" || o.DeviceConnectorVM.InterfaceType == "IQI") && o.DeviceConnectorVM.LinkedConnectorVM != null).ToList();
                        foreach (var c in preadtable)
                        {
                            if (c.DeviceConnectorVM.LinkedConnectorVM.EnabledPropertyId == "IDP_Loop_Back_Circuit")
                            {
                                loopbackEAE = true;
                            }
                        }
                    }
                }
                if (loopbackEAE)
                {
                    SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(LocalizationMgr.GetString("IDS_Warning_Emu_Connection"), "IDS_New_Library_Version", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                // Auto-arrange is restored from the document only when a library system is loaded.
                MainVM.Singleton.IsAutoArrange = RootDocument.IsAutoArrangeActivated;
            }
            // collect all terminal and sort (similar as in WriteDocument) in order to not change the order with which the terminals appear in the browser!
            if (this.RootDocument != null && this.RootDocument.Schemes.Count > 0)
            {
                // A scheme whose browser name equals the localized functional-scheme name must
                // exist here; ElementAt(0) needs at least one.
                foreach (var child in this.RootDocument.Schemes.Where(o => o.BrowserName == LocalizationMgr.GetString("IDS_Functional_Scheme")).ElementAt(0).ChildrenVM)
                {
                    var cList = new List<VisualTerminalInVM>();
                    List<string> sortList = new List<string>();
                    //get all the terminals in scheme
                    var scList = child.ChildrenVM.OfType<VisualTerminalInVM>();
                    cList.AddRange(scList);
                    for (int i = 0; i < cList.Count; i++)
                    {
                        sortList.Add(cList.ElementAt(i).LogicalTerminalInVM.BrowserName);
                    }
                    // Names are compared with the current culture, matching the order the
                    // terminals had when written.
                    sortList.Sort((x, y) => string.Compare(x, y));
                    //rearrange
                    for (int i = 0; i < cList.Count; i++)
                    {
                        // Removing and re-adding moves the terminals behind the other children, in
                        // sorted name order.
                        child.ChildrenVM.Remove(cList.ElementAt(i));
                    }
                    for (int i = 0; i < sortList.Count; i++)
                    {
                        var terminal = cList.First(o => o.LogicalTerminalInVM.BrowserName == sortList.ElementAt(i));
                        cList.Remove(terminal);
                        child.ChildrenVM.Add(terminal);
                    }
                }
                // A scheme whose browser name equals the localized groups name must exist here.
                foreach (var child in this.RootDocument.Schemes.Where(o => o.BrowserName == LocalizationMgr.GetString("IDS_Groups")).ElementAt(0).ChildrenVM)
                {
                    var cList = new List<VisualTerminalInVM>();
                    List<string> sortList = new List<string>();
                    //get all the terminals in scheme
                    var scList = child.ChildrenVM.OfType<VisualTerminalInVM>();
                    cList.AddRange(scList);
                    for (int i = 0; i < cList.Count; i++)
                    {
                        sortList.Add(cList.ElementAt(i).LogicalTerminalInVM.BrowserName);
                    }
                    sortList.Sort((x, y) => string.Compare(x, y));
                    //rearrange
                    for (int i = 0; i < cList.Count; i++)
                    {
                        child.ChildrenVM.Remove(cList.ElementAt(i));
                    }
                    for (int i = 0; i < sortList.Count; i++)
                    {
                        var terminal = cList.First(o => o.LogicalTerminalInVM.BrowserName == sortList.ElementAt(i));
                        cList.Remove(terminal);
                        child.ChildrenVM.Add(terminal);
                    }
                }
            }

            //TI-13670 Added if statement
            if (ModelAsDocumentM.LibraryViewSettings != null)
            {
                // Library view settings saved with the document replace the global instance.
                // Without saved settings, the current view is kept.
                LibraryViewSettings.Instance = ModelAsDocumentM.LibraryViewSettings;
                LibraryViewSettings.Instance.Apply();
            }
        }
        #endregion
        #region Schemes
        public void SetActiveScheme(SchemeVM schVM)
        {
            if (schVM == null) return;
            // Activating the already selected scheme does nothing. A scheme not yet in Schemes is
            // appended and then selected.
            if (Schemes.Contains(schVM) && Schemes.IndexOf(schVM) == SelectedSchemeIndex)
            {
                return;
            }

            if (!Schemes.Contains(schVM))
            {
                Schemes.Add(schVM);
            }
            int newIndex = Schemes.IndexOf(schVM);
            SelectedSchemeIndex = newIndex;
        }

        public bool SetActiveScheme(SchemeTypeM schemeType)
        {
            // Only visible schemes of the type count. Returns false and changes nothing when none
            // exists.
            var sch = Schemes.OfType<SchemeVM>().Where(s => s.SchemeType == schemeType && s.IsVisible).ToList();
            if (sch.Any())
            {
                SetActiveScheme(sch.First());
                return true;
            }

            return false;
        }

        public override void OnChildRequestClose(ObjectVM child)
        {
            if (child == _activeSchemeVM)
            {
                // Closing the active scheme selects a neighbour: the previous one if it was last,
                // otherwise the next one. With one scheme the index becomes -1 and no scheme is
                // active.
                if (SelectedSchemeIndex == Schemes.Count - 1)
                {
                    SelectedSchemeIndex -= 1;
                }
                else
                {
                    SelectedSchemeIndex += 1;
                }
            }
            Schemes.Remove(child);
            if (_activeSchemeVM != null && Schemes.Contains(_activeSchemeVM))
                SelectedSchemeIndex = Schemes.IndexOf(_activeSchemeVM);
        }

        public void Close()
        {
            if (_propertyObserver != null)
            {
                _propertyObserver.UnregisterAll();
            }
            // Iterates a copy, so schemes can leave Schemes while they are being closed.
            var schemesToClose = Schemes.ToList();

            foreach (var scheme in schemesToClose)
            {
                (scheme as SchemeVM).CloseCommand.Execute(null);
            }
        }

        public void OnActiveSchemeChanged(SchemeVM newActiveScheme)
        {
            
            UpdatePropertyGrid();
            UpdateLibraryView();
        }

        public void OnActiveSheetChanged()
        {
            UpdatePropertyGrid();
        }
        
        /// <summary>
        /// Places a new visual item on a sheet. Returns false when there is no active sheet or no
        /// sheet fits. Sheets are tried in this order: the preferred sheet, the sheet owned by the
        /// element's device, then the active or first sheet of the target scheme.
        /// </summary>
        public bool InsertVisualChildTo(ObjectVM child, SchemeTypeM target, SheetVM preferredTargetSheetVM = null, bool addPeriferalAlsoToFunctional = false, bool showErrorDialog=false)
        {
            var activeSchemeVM = this.ActiveSchemeVM;
            // An active scheme with an active sheet is a precondition, because parts may fall back
            // onto the active sheet.
            if (activeSchemeVM == null || activeSchemeVM.ActiveSheetVM == null) 
                return false;

            var targetSchemeVM = GetSchemeChildByType(target);

            if (targetSchemeVM != null)
            {
                if (child is VisualItemVM && (child as VisualItemVM).LogicalElementVM != null)
                {
                    VisualItemVM vi = (VisualItemVM)child;
                    LogicalElementVM logElementVM = vi.LogicalElementVM;

                    // Peripheral items are left out of the functional scheme unless asked for.
                    // Skipping them still reports success.
                    if ((target == SchemeTypeM.Functional) && !addPeriferalAlsoToFunctional && vi.IsPeripheral)
                    {
                        return true;
                    }
                    if (target == SchemeTypeM.GlobalNetwork && vi.LogicalElementVM == null)
                    {
                        var globalNwSheet = targetSchemeVM.ActiveSheetVM ?? targetSchemeVM.SheetsVM.FirstOrDefault();
                        if (globalNwSheet != null)
                            return globalNwSheet.AttachChild(child, showErrorDialog);
                    }

                    if (logElementVM is LogicalDeviceVM)
                    {
                        var logDev = (LogicalDeviceVM)vi.LogicalElementVM;
                        if (targetSchemeVM.SchemeType == SchemeTypeM.GlobalNetwork)
                        {
                            if (targetSchemeVM.ActiveSheetVM != null)
                                return targetSchemeVM.ActiveSheetVM.AttachChild(child, showErrorDialog);
                            else
                            {
                                var globalNwSheet = targetSchemeVM.SheetsVM.FirstOrDefault();
                                if (globalNwSheet != null) 
                                    return globalNwSheet.AttachChild(child, showErrorDialog);
                            }
                        }
                        else
                        {
                            if (preferredTargetSheetVM != null && targetSchemeVM.ChildrenVMReadOnly.Contains(preferredTargetSheetVM) && preferredTargetSheetVM.Owner == logDev)
                            {
                                return preferredTargetSheetVM.AttachChild(child, showErrorDialog);
                            }
                            foreach (var sheet in targetSchemeVM.ChildrenVMReadOnly.OfType<SheetVM>())
                            {
                                if (sheet.Owner == logDev)
                                {
                                    // An item already on its device's sheet counts as placed.
                                    if (sheet.ChildrenVMReadOnly.Contains(child))
                                    {
                                        return true;
                                    }
                                    return sheet.AttachChild(child, showErrorDialog);
                                }
                            }
                        }
                    }

                    if (logElementVM != null)
                    {
                        if (logElementVM.ParentDeviceVM != null)
                        {
                            /* there are cases, where the object VMs were already created and the target scheme selection is not updated.
                             * Or also: some parts have no connection to other parts, so such things are dropped in the active scheme.
                             * In case it is not possible to drop them in the target scheme, they should then be dropped on the active scheme.
                             * Then in next tick, any available part or device will change the active scheme so that the plc parts also
                             * get moved there
                             */

                            var targetSchemes = vi.LibraryDropSchemes;
                            var parOwner = logElementVM.ParentSheetOwner;
                            // Parts of a device go to the active scheme if their drop schemes
                            // allow it or list none. Otherwise they go to the target scheme.
                            // TargetScheme is set only when the active scheme takes them.
                            if ((targetSchemes == null || targetSchemes.Length == 0 || targetSchemes.Contains(activeSchemeVM.SchemeType)))
                            {
                                if (preferredTargetSheetVM != null && activeSchemeVM.ChildrenVMReadOnly.Contains(preferredTargetSheetVM) && preferredTargetSheetVM.Owner == parOwner)
                                {
                                    vi.TargetScheme = activeSchemeVM.SchemeType;
                                    return preferredTargetSheetVM.AttachChild(child, showErrorDialog);
                                }
                                if (activeSchemeVM.ActiveSheetVM.Owner == parOwner)
                                {
                                    vi.TargetScheme = activeSchemeVM.SchemeType;
                                    return activeSchemeVM.ActiveSheetVM.AttachChild(child, showErrorDialog);
                                }
                                var targetSheetVM = activeSchemeVM.ChildrenVMReadOnly.OfType<SheetVM>().FirstOrDefault(sheet => sheet.Owner == parOwner);
                                if (targetSheetVM != null)
                                {
                                    vi.TargetScheme = activeSchemeVM.SchemeType;
                                    return targetSheetVM.AttachChild(child, showErrorDialog);
                                }

                                if (target == SchemeTypeM.GlobalNetwork)
                                {
                                    if (targetSchemeVM.ActiveSheetVM != null) 
                                        return targetSchemeVM.ActiveSheetVM.AttachChild(child, showErrorDialog);
                                }
                            }
                            else if (((targetSchemes == null || targetSchemes.Length == 0) || targetSchemes.Contains(targetSchemeVM.SchemeType)))
                            {
                                if (preferredTargetSheetVM != null && targetSchemeVM.ChildrenVMReadOnly.Contains(preferredTargetSheetVM) && preferredTargetSheetVM.Owner == parOwner)
                                {
                                    return preferredTargetSheetVM.AttachChild(child, showErrorDialog);
                                }
                                if (targetSchemeVM.ActiveSheetVM != null && targetSchemeVM.ActiveSheetVM.Owner == parOwner)
                                {
                                    return targetSchemeVM.ActiveSheetVM.AttachChild(child, showErrorDialog);
                                }
                                var targetSheetVM = targetSchemeVM.ChildrenVMReadOnly.OfType<SheetVM>().FirstOrDefault(sheet => sheet.Owner == parOwner);
                                if (targetSheetVM != null)
                                {
                                    return targetSheetVM.AttachChild(child, showErrorDialog);
                                }

                                if (target == SchemeTypeM.GlobalNetwork)
                                {
                                    if (targetSchemeVM.ActiveSheetVM != null) 
                                        return targetSchemeVM.ActiveSheetVM.AttachChild(child, showErrorDialog);
                                }
                            }
                        }
                    }
                }
                else if (child is VisualCanvasItemVM)
                {
                    var vi = (VisualCanvasItemVM)child;
                    var targetSchemes = vi.LibraryDropSchemes;
                    // Canvas items without a logical element prefer the given sheet, then the
                    // active sheet, and only then the target scheme's active sheet.
                    if ((targetSchemes == null || targetSchemes.Length == 0 || targetSchemes.Contains(activeSchemeVM.SchemeType)))
                    {
                        if (preferredTargetSheetVM != null)
                        {
                            vi.TargetScheme = preferredTargetSheetVM.SchemeType;
                            return preferredTargetSheetVM.AttachChild(child, showErrorDialog);
                        }
                        vi.TargetScheme = activeSchemeVM.SchemeType;
                        return activeSchemeVM.ActiveSheetVM.AttachChild(child, showErrorDialog);
                    }
                    else if (((targetSchemes == null || targetSchemes.Length == 0) || targetSchemes.Contains(targetSchemeVM.SchemeType)))
                    {
                        if (targetSchemeVM.ActiveSheetVM != null) 
                            return targetSchemeVM.ActiveSheetVM.AttachChild(child, showErrorDialog);
                    }
                }
            }
            return false;
        }

        public SchemeVM GetSchemeChildByType(SchemeTypeM type)
        {
            // NotDefined means the active scheme, when there is one.
            if (type == SchemeTypeM.NotDefined && ActiveSchemeVM != null) return ActiveSchemeVM;
            return VisualTreeVM.ChildrenVMReadOnly.OfType<SchemeVM>().FirstOrDefault(sch => sch.SchemeType == type);
        }
        #endregion

        #region Library
        public void UpdateLibraryView()
        {
            // Does nothing while library updating is disabled.
            if (Library == null || !Library.EnabledUpdating) return;

            LogicalDeviceVM updatingDevice = null;
            if (ActiveSchemeVM != null)
            {
                // Network schemes filter the library by the master. Other schemes filter by the
                // active complex device, falling back to the master. With no active scheme, only
                // the document-wide checker applies.
                switch (ActiveSchemeVM.SchemeType)
                {
                    case SchemeTypeM.GlobalNetwork:
                    case SchemeTypeM.Network:
                        updatingDevice = ActiveMasterDevice;
                        break;
                    default:
                        updatingDevice = ActiveComplexDevice ?? ActiveMasterDevice;
                        break;
                }
            }
            var targetResourceChecker = updatingDevice != null ? updatingDevice.ResourceChecker : null;
            var instanceLogicalType = updatingDevice != null ? updatingDevice.InstanceLogicalType : null;
            var supportedChildrenLogTypesForLibrary = updatingDevice != null ? updatingDevice.SupportedChildrenLogTypesForLibrary : null;
            Library.UpdateView(targetResourceChecker, LogicalTreeVM.ResourceChecker, instanceLogicalType, supportedChildrenLogTypesForLibrary);
        }
        #endregion

        #region navigation
        public void NavigateToLogElement(LogicalElementVM logElementVM, bool scrollToCenter, SchemeTypeM? preferedSchemeType = null)
        {
            if (logElementVM == null) return;

            List<SheetVM> sheetsFound = new List<SheetVM>();
            // Every sheet showing the element scrolls to it. Only sheets of visible schemes can
            // become the active one.
            foreach (var item in logElementVM.VisualItemsVM.Where(i => i.ParentSheetVM != null && i.ParentSchemeVM != null))
            {
                SheetVM sheetVM = item.ParentSheetVM; 
                sheetVM.NavigateToVisualCanvasItem(item, scrollToCenter);

                if (sheetVM.ParentAsScheme.IsVisible) sheetsFound.Add(sheetVM);
            }


            // An active scheme is required here.
            var activeSheetVM = ActiveSchemeVM.ActiveSheetVM;
            if (!sheetsFound.Contains(activeSheetVM) || 
                (preferedSchemeType != null && activeSheetVM.SchemeType != preferedSchemeType))
            {
                // A sheet of the preferred scheme type wins if the element appears there.
                // Otherwise the sheet whose scheme type has the lowest enum value wins. The active
                // sheet is kept when it already shows the element and matches any preferred type.
                var nSheets = preferedSchemeType == null || !sheetsFound.Any(s => s.SchemeType == preferedSchemeType.Value) ?
                        sheetsFound.OrderBy(s => (int)s.SchemeType).FirstOrDefault() : 
                        sheetsFound.First(s => s.SchemeType == preferedSchemeType.Value);
                if (nSheets != null)
                {
                    SetActiveScheme(nSheets.ParentAsScheme);
                    nSheets.IsActive = true;
                }
            } 
        }

        public bool IsAnyActiveSheet()
        {
            if (ActiveSchemeVM != null && ActiveSchemeVM.ActiveSheetVM != null)
            {
                return true;
            }
            return false;
        }
        #endregion

        public override void OnLanguageChanged()
        {
            base.OnLanguageChanged();
            // The title includes the localized application name.
            RaisePropertyChanged("Title");
        }


        #region Update PropertyGrid in Batch Mode
        /// <summary>
        /// Nesting depth of batch mode. While it is above zero, grid refreshes are only recorded.
        /// </summary>
        private int _updatePropertyGridBatchModeCounter = 0;
        private bool _updatePropertyGridCaptured = false;

        public void BeginUpdatePropertyGridBatchMode()
        {
            _updatePropertyGridBatchModeCounter++;
        }

        public void EndUpdatePropertyGridBatchMode( )
        {
            _updatePropertyGridBatchModeCounter--;
            // The counter is clamped at zero, so an extra End call cannot leave batch mode stuck.
            // A recorded refresh runs once, when the outermost End is reached.
            if (_updatePropertyGridBatchModeCounter <= 0)
            {
                if (_updatePropertyGridCaptured)
                    UpdatePropertyGrid();
                _updatePropertyGridCaptured = false;
                _updatePropertyGridBatchModeCounter = 0;
            }
        }

        public void UpdatePropertyGrid()
        {
            // if in Batch mode "cache" an UpdatePropertyGrid request and do nothing.
            if (_updatePropertyGridBatchModeCounter > 0)
            {
                _updatePropertyGridCaptured = true;
                return;
            }

            var itemsUnfiltered = new HashSet<IBrowserItemVM>();

            //TI - 14944 Create a Hashset
            if (ActiveSchemeVM != null && ActiveSchemeVM.ActiveSheetVM != null)
            {
                foreach (var ele in ActiveSchemeVM.ActiveSheetVM.SelectedVisualElements)
                {
                    itemsUnfiltered.Add(ele);
                }
            }

            // More than one object selected on the canvas clears the grid.
            if (itemsUnfiltered.Count > 1)
            {
                Messenger.Default.Send(new ShowInPropertyGridMessage(null) { Identifier = "showComponentInPropertyGrid" });
                return;
            }
            var items = new List<IBrowserItemVM>();
            // Browser selection adds to the canvas selection. Visual elements from the browser are
            // skipped. A logical element is skipped when one of its visuals is already selected,
            // so one object is not counted twice.
            BrowserRoot.GetSelectedBrowserDescendants(items);

            foreach (var item in items)
            {
                if (item is VisualElementVM)
                {
                    continue;
                }
                if (item is ExportElementVM)
                {
                    itemsUnfiltered.Add(item);
                    
                }
                else
                {
                    var logV = item as LogicalElementVM;
                    if (logV != null)
                    {
                        if (!itemsUnfiltered.Any(ele => ele is VisualElementVM && logV.VisualElementsVM.Contains(ele)))
                        {
                            itemsUnfiltered.Add(item);
                        }
                    }
                }
            }
            if (itemsUnfiltered.Count == 1)
            {
                var item = itemsUnfiltered.FirstOrDefault();
                if (item is ElementObjectVM)
                {
                    // The grid is cleared before the single item is shown.
                    Messenger.Default.Send(new ShowInPropertyGridMessage(null) { Identifier = "showComponentInPropertyGrid" });
                    Messenger.Default.Send(new ShowInPropertyGridMessage(item as ElementObjectVM) { Identifier = "showComponentInPropertyGrid" });
                    return;
                }
            }
            // An empty selection, or more than one object, leaves the grid empty.
            Messenger.Default.Send(new ShowInPropertyGridMessage(null) { Identifier = "showComponentInPropertyGrid" });
        }
        #endregion

        public bool SetGlobalNetworkMode(bool enable, LogicalDeviceVM masterToStayAtDisabling = null)
        {
            // The mode flag and its SMMC renumbering are applied before any device is added or
            // removed. A false return leaves the mode already switched.
            IsGlobalNetworkMode = enable;
            var globalNetSchemeVm = VisualTreeVM.GetChildSchemeByType(SchemeTypeM.GlobalNetwork);

            //TI-14733 Do not reverse the if statement, this will result in bugs.
            if (IsGlobalNetworkMode)
            {
                var dummyDevice = LogicalTreeVM.GetDummyDevice();
                if (dummyDevice != null && !dummyDevice.DoDelete())
                    return false;
               
                if (globalNetSchemeVm != null)
                {
                    var sheetVM = globalNetSchemeVm.SheetsVM.FirstOrDefault();
                    if (sheetVM != null)
                    {
                        //TI-14733
                        var nds = sheetVM.DoLibraryDrop("ID_Network_Master_To_Master", default(Point), false, lTree: LogicalTreeVM);
                        if (!nds.Any()) return false;
                    }
                }


            }
            else
            {
                // Disabling deletes every real master except the one to keep. A placeholder master
                // is added if no master remains, and the master-to-master network is removed.
                foreach (var dev in LogicalTreeVM.RealMasterDevicesVM.Where(dev => dev != masterToStayAtDisabling).ToArray())
                    dev.DoDelete();

                if (masterToStayAtDisabling != null)
                    masterToStayAtDisabling.MakeSingleSelected();

                var dummyDevice = LogicalTreeVM.GetDummyDevice();
                if (dummyDevice == null && !LogicalTreeVM.RealMasterDevicesVM.Any())
                    LogicalTreeVM.AddDummyMasterDevice();
                var nwVm = LogicalTreeVM.MasterToMasterNetwork;
                if (nwVm != null)
                    nwVm.DoDelete();
            }
            // Every remaining master's MasterToMaster network flag follows the mode.
            foreach (var dev in LogicalTreeVM.RealMasterDevicesVM)
                dev.SetNetworkEnabled("MasterToMaster", IsGlobalNetworkMode);

            //TI-14733 must be Global Network and not Wiring
            if (IsGlobalNetworkMode && globalNetSchemeVm != null)
            {
                // Enabling switches the view to the global network scheme.
                SetActiveScheme(globalNetSchemeVm);
            }
            return true;
        }

        #region Network Mode
        public void RaiseGlobalNetworkMode()
        {
            RaisePropertyChanged("IsGlobalNetworkMode");
            RaisePropertyChanged("BrowserRoot");
        }
        #endregion

        /// <summary>
        /// Masters with an SMMC address property are numbered from 0 in tree order. Only
        /// network-enabled masters in global mode take a number; the rest get -1. For example, with
        /// three masters where only the first and third are enabled, the addresses are 0, -1 and 1.
        /// With the mode off, all of them get -1.
        /// </summary>
        public void UpdateSMMCAddresses()
        {
            var nextAddr = 0;
            var addInNetwork = IsGlobalNetworkMode;
            foreach (var dev in LogicalTreeVM.RealMasterDevicesVM)
            {
                if (dev.HasDynamicProperty("IDP_LogSMMCMasterAddr"))
                {
                    if (addInNetwork && dev.IsNetworkEnabled("MasterToMaster"))
                        dev["IDP_LogSMMCMasterAddr"] = nextAddr++;
                    else dev["IDP_LogSMMCMasterAddr"] = -1;
                    dev.RaiseAllNamesProperties();
                }
            }
            if (addInNetwork && LogicalTreeVM.MasterToMasterNetwork != null)
                LogicalTreeVM.MasterToMasterNetwork.UpdateLocalProperties();
        }
        /// <summary>
        /// A complex device also makes its root master active. A device that is neither complex nor
        /// master clears both. Every scheme and the library filter are updated only when something
        /// changed.
        /// </summary>
        public void SetActiveDevices(LogicalDeviceVM masterOrComplexDev)
        {
            LogicalDeviceVM newMaster = null;
            LogicalDeviceVM newComplex = null;
            if (masterOrComplexDev != null)
            {
                if (masterOrComplexDev.IsComplex)
                {
                    newComplex = masterOrComplexDev;
                    newMaster = newComplex.RootAsMasterDevice;
                }
                else if (masterOrComplexDev.IsMaster)
                {
                    newMaster = masterOrComplexDev;
                    newComplex = null;
                }
            }

            if (ActiveMasterDevice == newMaster && ActiveComplexDevice == newComplex) //nothing changed
                return;

            if (newMaster != null) //set new active devices
            {
                ActiveMasterDevice = newMaster;
                ActiveComplexDevice = newComplex;
            }
            else //no device selected, reset active devices
            {
                ActiveComplexDevice = null;
                ActiveMasterDevice = null;
            }


            foreach (var sch in VisualTreeVM.ChildrenVMReadOnly.OfType<SchemeVM>())
            {
                sch.OnActiveDeviceForSheetsChanged(ActiveMasterDevice, ActiveComplexDevice);
            }
            UpdateLibraryView();
        }

        #region password
        public bool IsSupportedLockingForInstance
        {
            get { return true; }
        }

        public string OldPassword
        {
            get { return null; }
        }

        public void Lock(string password,string lockedBy)
        {
            ModelAsDocumentM.SetPassword(password, lockedBy);
            OnLockedChanged();
        }

        public void setHide(bool val)
        {
            ModelAsDocumentM.SetHide(val);
            OnLockedChanged();
        }

        public bool ValidatePassword(string password)
        {
            return ModelAsDocumentM.ValidatePassword(password);
        }

        public bool UnLock(string password)
        {
            // A wrong password returns false and leaves the lock in place.
            if (!ModelAsDocumentM.ValidatePassword(password)) return false;

            ModelAsDocumentM.ResetPassword();
            OnLockedChanged();
            return true;
        }
        //TI-13689 Path to show in library on non saved loaded File
        public override string GetObjectPath()
        {
            //TI-14280
            if (ParentVM == null)
            {
                // A document without a parent reports the fixed path "Document", as an unsaved
                // document has no other path.
                return "Document";
            }
            return base.GetObjectPath();
        }

        #endregion

        /******************* 
        * Migration tool 
        * Dependencies and Relations between Component...
        * */
        public void replaceOldDevices(object myObject, EventArgs myEventArgs)
        {
            // The timer is stopped first, so the migration runs once per start.
            replaceDeviceTimer.Stop();
            var descendants = CollectAllDirectAndIndirectDescendants();
            var doc = descendants.OfType<LogicalDeviceVM>();
            var sheets = descendants.OfType<SheetVM>();

            var wiring = sheets.Where(o => o.SchemeType == SchemeTypeM.Wiring);
            // The count is re-read every pass and the tree is collected again. Each drop adds
            // devices, so earlier snapshots would go stale.
            for (int i = 0; i < doc.Count(); i++)
            {
                descendants = CollectAllDirectAndIndirectDescendants();
                doc = descendants.OfType<LogicalDeviceVM>();
                sheets = descendants.OfType<SheetVM>();
                wiring = sheets.Where(o => o.SchemeType == SchemeTypeM.Wiring);
                var parentSheetNameOfDevice = doc.ElementAt(i).VisualElementsVM.Where(o => o.TargetScheme == SchemeTypeM.Wiring);
                // Each device needs a visual item targeted at the wiring scheme and a wiring sheet
                // with that item's sheet name. ElementAt(0) requires both.
                var findSameSheet = wiring.Where(o => o.Name == parentSheetNameOfDevice.ElementAt(0).ParentSheetVM.Name);

                var logDevice = doc.ElementAt(i);
                var logName = logDevice.PropertyGridName;
                if (logDevice.ParentSheetOwner != null)
                {
                    var findDevice = findSameSheet.Where(o => o.Owner.RootAsMasterDevice.Name == logDevice.ParentSheetOwner.Name);
                    // The wiring sheet owned by the device's master is activated, so the drop
                    // below lands on it.
                    SetActiveScheme(findDevice.ElementAt(0).ParentAsScheme);
                    findDevice.ElementAt(0).IsActive = true;
                    if(logDevice.DefaultNameIDS == "PSC1-E-31-12DI-10DIO")
                    {
                        // The replace flag is set only around the drop and is cleared again
                        // afterwards.
                        ActiveSheetVM.setReplaceDeviceOnLibUpdate(true);
                        VisualItemVM parentSheets = logDevice.GetVisualChildForSchemeType(this.ActiveSchemeVM.SchemeType);
                        // The replacement is dropped at the old device's position in the active
                        // scheme.
                        var newDev = ActiveSheetVM.DoLibraryDrop("ID_Dev_PSC1-E-31-12DI-10DIO", new Point(parentSheets.AbsLeft, parentSheets.AbsTop),true);
                        // The third dropped element takes the old device's name.
                        if(newDev.ElementAt(2).PropertyGridName != logName)
                        {
                            newDev.ElementAt(2).PropertyGridName = logName;
                        }

                        newDev.Any();
                        ActiveSheetVM.setReplaceDeviceOnLibUpdate(false);
                    }
                    else if (logDevice.DefaultNameIDS == "PSC1-E-33-12DI-6DIO-4RO")
                    {
                        ActiveSheetVM.setReplaceDeviceOnLibUpdate(true);
                        VisualItemVM parentSheets = logDevice.GetVisualChildForSchemeType(this.ActiveSchemeVM.SchemeType);
                        var newDev = ActiveSheetVM.DoLibraryDrop("ID_Dev_PSC1-E-33-12DI-6DIO-4RO", new Point(parentSheets.AbsLeft, parentSheets.AbsTop), true);
                        if (newDev.ElementAt(2).PropertyGridName != logName)
                        {
                            newDev.ElementAt(2).PropertyGridName = logName;
                        }

                        newDev.Any();
                        ActiveSheetVM.setReplaceDeviceOnLibUpdate(false);
                    }
                    else if (logDevice.DefaultNameIDS == "PSC1-E-131-12DI-10DIO")
                    {
                        ActiveSheetVM.setReplaceDeviceOnLibUpdate(true);
                        VisualItemVM parentSheets = logDevice.GetVisualChildForSchemeType(this.ActiveSchemeVM.SchemeType);
                        var newDev = ActiveSheetVM.DoLibraryDrop("ID_Dev_PSC1-E-131-12DI-10DIO", new Point(parentSheets.AbsLeft, parentSheets.AbsTop), true);
                        if (newDev.ElementAt(2).PropertyGridName != logName)
                        {
                            newDev.ElementAt(2).PropertyGridName = logName;
                        }

                        newDev.Any();
                        ActiveSheetVM.setReplaceDeviceOnLibUpdate(false);
                    }
                    else if (logDevice.DefaultNameIDS == "PSC1-E-133-12DI-6DIO-4RO")
                    {
                        ActiveSheetVM.setReplaceDeviceOnLibUpdate(true);
                        VisualItemVM parentSheets = logDevice.GetVisualChildForSchemeType(this.ActiveSchemeVM.SchemeType);
                        var newDev = ActiveSheetVM.DoLibraryDrop("ID_Dev_PSC1-E-133-12DI-6DIO-4RO", new Point(parentSheets.AbsLeft, parentSheets.AbsTop), true);
                        if (newDev.ElementAt(2).PropertyGridName != logName)
                        {
                            newDev.ElementAt(2).PropertyGridName = logName;
                        }

                        newDev.Any();
                        ActiveSheetVM.setReplaceDeviceOnLibUpdate(false);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true if any device placed under a sheet owner has one of the model IDs that
        /// replaceOldDevices migrates. Both methods must list the same IDs.
        /// </summary>
        public bool oldPinConnectionCheck()
        {
            var descendants = CollectAllDirectAndIndirectDescendants();
            var doc = descendants.OfType<LogicalDeviceVM>();
            for (int i = 0; i < doc.Count(); i++)
            {
                LogicalDeviceVM logDevice = doc.ElementAt(i);
                if (logDevice.ParentSheetOwner != null)
                {
                    if (logDevice.DefaultNameIDS == "PSC1-E-31-12DI-10DIO")
                    {
                        return true;
                    }
                    else if (logDevice.DefaultNameIDS == "PSC1-E-33-12DI-6DIO-4RO")
                    {
                        return true;
                    }
                    else if (logDevice.DefaultNameIDS == "PSC1-E-131-12DI-10DIO")
                    {
                        return true;
                    }
                    else if (logDevice.DefaultNameIDS == "PSC1-E-133-12DI-6DIO-4RO")
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        #region Selection

        public bool AddToSelSet(ISelectionObj selObj)
        {
            // Selection is held at the logical level whenever an object has one.
            if (selObj.LogicalSelection != null)
                selObj = selObj.LogicalSelection;

            if (_selectionSet.Contains(selObj)) return false;

            // check if there is some parent in the selection set - in this case only the parents should be selected
            var visElement = selObj as VisualElementVM;
            // An element whose ancestor is already selected is not added, and its own flag is
            // cleared.
            if (visElement != null)
                if (_selectionSet.OfType<ObjectVM>().Any(iter => visElement.IsDescendantOf(iter)))
                {    
                    selObj.IsSelected = false;
                    
                    return false;
                }

            if (visElement != null)
            {
                var children = _selectionSet.OfType<ObjectVM>().Where(iter => iter.IsDescendantOf(visElement)).ToList();
                // Clearing IsSelected on selected descendants takes them out of the set, so only
                // the outermost element stays selected.
                children.ForEach((iter) => iter.IsSelected = false); //TI-13789: this should remove the children from the selection set
            }

            // The newest selection is placed first.
            _selectionSet.Insert(0, selObj);
            selObj.IsSelected = true;

            SafePlcApi.Current.MainVM.LibraryVM.SetDescriptionContent(null);
            return true;
        }

        public void RemoveFromSelSet(ISelectionObj selObj)
        {
            if (selObj.LogicalSelection != null)
                selObj = selObj.LogicalSelection;

            if (!_selectionSet.Contains(selObj)) return;

            _selectionSet.Remove(selObj);
            selObj.IsSelected = false;

            SafePlcApi.Current.MainVM.LibraryVM.SetDescriptionContent(null);
        }

        public void ClearSelSet(Predicate<ISelectionObj> keepSelected = null)
        {
            if (!_selectionSet.Any()) return;
            List<ISelectionObj> copyOfSelection = _selectionSet.ToList();
            foreach (var iter in copyOfSelection)
            {
                if (keepSelected == null || !keepSelected(iter))
                    RemoveFromSelSet(iter);
            }
        }


        public void ClearSelSet(List<ISelectionObj> keepSelected)
        {
            if (!_selectionSet.Any()) return;
            List<ISelectionObj> copyOfSelection = _selectionSet.ToList();
            foreach (var iter in copyOfSelection)
            {
                // An entry is kept if it is in the list, or if a listed object resolves to it as
                // its logical selection, as AddToSelSet does.
                if (!keepSelected.Contains(iter) && !keepSelected.Any(obj => obj.LogicalSelection == iter))
                    RemoveFromSelSet(iter);
            }
        }
        #endregion // Selection

        #region Property Observer

        public void RegisterToVisualItemObserver(VisualElementVM itemVM)
        {
            if (_propertyObserver != null)
            {
                // The element and all its visual child items are registered. Unregistering mirrors
                // this one for one.
                _propertyObserver.RegisterObject(itemVM);
                    foreach (var child in itemVM.GetAllDescendantsAs<VisualChildItemVM>())
                    {
                        _propertyObserver.RegisterObject(child);
                    }
            }
        }

        public void UnregisterFromVisualItemObserver(VisualElementVM itemVM)
        {
            if (_propertyObserver != null)
            {
                _propertyObserver.UnregisterObject(itemVM);
                    foreach (var child in itemVM.GetAllDescendantsAs<VisualChildItemVM>())
                    {
                        _propertyObserver.UnregisterObject(child);
                    }
            }
        }
        #endregion

        public override string DefaultNameIDS
        {
            get { return "IDS_New_Document"; }
        }

        public override string CheckChildForAttach(ObjectVM childVM)
        {
            string res = base.CheckChildForAttach(childVM);
            if (res != null) return res;

            // A document can hold only one title block.
            if (childVM is LogicalTitleVM && ChildrenVMReadOnly.OfType<LogicalTitleVM>().Any())
            {
                return LocalizationMgr.GetStringFormat("IDS_Error_Object_Can_Have_One_Instance_Child_Type", Name, childVM.GetType().ToString());
            }

            return null;
        }

        protected override void OnChildDetached(ObjectVM detachedChild)
        {
            if (this.ActiveSchemeVM == detachedChild)
            {
                // Same neighbour rule as in OnChildRequestClose: the previous scheme if the
                // detached one was last, otherwise the next one.
                if (SelectedSchemeIndex == Schemes.Count - 1)
                    SelectedSchemeIndex -= 1;
                else
                    SelectedSchemeIndex += 1;
            }
            
            if (Schemes.Contains(detachedChild))
                Schemes.Remove(detachedChild);
            if (_activeSchemeVM != null && Schemes.Contains(_activeSchemeVM))
                SelectedSchemeIndex = Schemes.IndexOf(_activeSchemeVM);
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            // Device group changes update the library and properties even during undo or redo. The
            // notifications below are skipped then.
            if (propertyName == "DeviceGroupId")
            {
                Library.OnDeviceGroupChanged(DeviceGroupId);
                UpdateLibraryView();
                DocumentPropertiesVM.SetCurrentDevGroup(DeviceGroupId, UndoRoot.Current.IsUndoingOrRedoing);
            }
            if (UndoRoot.Current.IsUndoingOrRedoing)
                return;

            if (propertyName == "Name")
            {
                RaisePropertyChanged("Title");
            }

            if (propertyName == "ActiveSchemeVM")
            {
                RaisePropertyChanged("IsActiveSchemeFunctionalOrGroup");
            }
        }

        protected override bool DoMigrate()
        {
            // call migrations of all children

            LogicalElementVM[] allLogElVMs = GetAllDescendantsAs<LogicalElementVM>().ToArray();
            allLogElVMs.ForEach(logE => logE.MigrateResourcesByLibrary());
            allLogElVMs.ForEach(logE => logE.MigrateRequirementsByLibrary());
            allLogElVMs.ForEach(logE => logE.UpdateLocalProperties());
            allLogElVMs.ForEach(logE => logE.RefreshState(false));
            return true;
        }

        private void AddNewScheme(SchemeTypeM type)
        {
            AddScheme(type, true);
        }

        private void AddScheme(SchemeTypeM type, bool bActivate)
        {
            var scheme = new SchemeVM(type);
            AttachChild(scheme);

            if (bActivate)
                SetActiveScheme(scheme);
        }

        private void AddTitleItemExecute(LibraryElement chosenTitle)
        {
            string id = chosenTitle.Id;


            if (LogicalTitleVM != null)
            {
                // Replacing an existing title block asks for confirmation. Any answer other than
                // Yes cancels without an undo entry.
                string message = LocalizationMgr.GetString("IDS_Sure_About_Replace") + "\n\n" + LogicalTitleVM.Name;
                MessageBoxResult res = SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(message, "IDS_Replace", MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                if (res != MessageBoxResult.Yes)
                    return;
            }

            // The undo command is opened before the delete, so removing the old title and adding
            // the new one undo together.
            Undo.NewUndoCommand("IDS_Undo_Add_Title");

            if (LogicalTitleVM != null)
                LogicalTitleVM.DoDelete(); // replace the title

            // New title blocks are placed at a fixed point.
            var createdViewModels = VisualElementVM.CreateItemViewModel(id, new Point(1980, 1440), SchemeTypeM.NotDefined, this).ToList();
            // The result is used only when exactly one title item is created. Otherwise nothing is
            // inserted.
            if (createdViewModels.Count == 1 && createdViewModels.FirstOrDefault() is VisualTitleItemVM)
            {
                VisualTitleItemVM titleItemVM = (VisualTitleItemVM)createdViewModels.First();
                LogicalTitleVM logTileVM = titleItemVM.LogicalElementVM as LogicalTitleVM;
                if (logTileVM == null) return;

                logTileVM.UpdateProperties(false);
                logTileVM.SetVisualChildPattern(titleItemVM);
                logTileVM.InsertVisualsIntoSheets(this);
                RaisePropertyChanged("LogicalTitleVM");
            }
        }
        private void OnLockedChanged()
        {
            // The grid is refreshed so its editors reflect the new lock state.
            UpdatePropertyGrid();
            RaisePropertyChanged("IsLocked");
            RaisePropertyChanged("CanWrite");
            RaisePropertyChanged("HasPassword");
            RaisePropertyChanged("LockedBy");
            RaisePropertyChanged("IsHide");
        }
        /// <summary>
        /// Static, so one timer is shared by all open documents.
        /// </summary>
        private static System.Windows.Forms.Timer replaceDeviceTimer;
    }
}
