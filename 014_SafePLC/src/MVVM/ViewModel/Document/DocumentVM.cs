/*
 * Acts as the view model for one open document. It keeps the list of scheme tabs, the active
 * scheme and sheet, the active master and complex devices, the selection set, the lock state and
 * the global network mode, and forwards selection to the property grid and the library view. The
 * constructor fills the tabs from the visual tree (child 0) and restores the saved active scheme.
 * The logical tree (child 1) supplies devices. SelectedSchemeIndex and ActiveSchemeVM each update
 * the other. Field changes are recorded through Undo.OnChangingField, and an active-scheme change
 * refreshes the property grid and the library view.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using CommonServiceLocator;
using SafePLC.Core;
using SafePLC.Core.Diag;
using SafePLC.Core.Interfaces;
using SafePLC.Core.Migration;
using SafePLC.Core.Observers;
using SafePLC.Core.UndoFw;
using SafePLC.Core.Utilities;
using SafePLC.Core.Utilities.UserRights;
using SafePLC.Core.Settings;
using SafePLC.MVVM.Messages;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.Model.ResourceChecker;
using SafePLC.MVVM.ViewModel.Browser;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.MVVM.ViewModel.Document.Export;
using SafePLC.MVVM.ViewModel.Library;
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;
using Point = System.Windows.Point;

namespace SafePLC.MVVM.ViewModel.Document
{
    /// <summary>
    /// Child order matters: VisualTreeVM and LogicalTreeVM are found by position in ChildrenVM
    /// (first and second), and at most one LogicalTitleVM may be attached.
    /// </summary>
    class DocumentVM : ObjectVM, IDocumentVM, ILockableObjectVM
    {
        #region Commands

        /// <summary>
        /// Creates a scheme of the given type, attaches it as a child and makes it the active tab.
        /// </summary>
        public RelayCommand<SchemeTypeM> AddNewSchemeCommand { get; private set; }
        /// <summary>
        /// Replaces the document's title block with the chosen library title after asking the user
        /// to confirm.
        /// </summary>
        public RelayCommand<LibraryElement> AddTitleItemCommand { get; private set; }

        #endregion Commands

        #region Constructors

        /// <summary>
        /// Builds a new, empty document. Branding and version come from the loaded library system,
        /// or are empty strings when none is loaded. No model-to-view-model map is passed, and the
        /// new-document flag is set so a dummy master device gets created.
        /// </summary>
        public DocumentVM(LibraryVM libraryVM)
            : this(libraryVM, new DocumentM(libraryVM.LibraryProvider.LibrarySystem != null ? libraryVM.LibraryProvider.LibrarySystem.Branding : "",
                                            libraryVM.LibraryProvider.LibrarySystem != null ? libraryVM.LibraryProvider.LibrarySystem.Version : "",
                                            PropertiesProvider.DeviceGroupSetting), null, true)
        {
        }

        /// <summary>
        /// Wraps an existing model, using the caller's model-to-view-model map. The new-document
        /// flag is false, so no dummy master device is added.
        /// </summary>
        public DocumentVM(LibraryVM libraryVM, DocumentM documentModel, Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap)
            : this(libraryVM, documentModel, modelToViewModelMap, false)
        {
        }

        /// <summary>
        /// Open scheme tabs in display order. _selectedSchemeIndex indexes into this collection.
        /// </summary>
        readonly UndoObservableCollection<ObjectVM> _schemes = new UndoObservableCollection<ObjectVM>();
        /// <summary>
        /// -1 means no tab is selected; the SelectedSchemeIndex setter turns any negative value
        /// into a null ActiveSchemeVM.
        /// </summary>
        int _selectedSchemeIndex = -1;
        /// <summary>
        /// Current selection, newest first, because AddToSelSet inserts at index 0. Outside code
        /// sees only copies through SelectionSet, and changes go through AddToSelSet,
        /// RemoveFromSelSet and ClearSelSet.
        /// </summary>
        readonly UndoObservableCollection<ISelectionObj> _selectionSet = new UndoObservableCollection<ISelectionObj>(false, false);

        DocumentVM(LibraryVM libraryVM, DocumentM documentModel, Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap, bool bNewDoc)
            : base(documentModel, modelToViewModelMap, false)
        {
            // Opens a named undo command, so the field changes recorded during construction (such
            // as the ActiveSchemeVM assignment) belong to it.
            Undo.NewUndoCommand("DocumentVM constructor");
            // Created before any visual item can register with it; RegisterToVisualItemObserver
            // and Close both check it for null.
            _propertyObserver = new VisualItemUpdaterObserver(this);
            _libraryVM = libraryVM;

            // Subscribed before any selection can be added, so connector clickability is kept in
            // step from the first selection on.
            _selectionSet.CollectionChanged += SelectionSetOnCollectionChanged;
            AddNewSchemeCommand = new RelayCommand<SchemeTypeM>(AddNewScheme);
            AddTitleItemCommand = new RelayCommand<LibraryElement>(AddTitleItemExecute);

            // Scheme visibility is refreshed before the tabs are collected, because the fallback
            // choice of active scheme below filters on IsVisible.
            LogicalTreeVM.RefreshNetworkSchemeVisibility();
            LogicalTreeVM.RefreshFastChannelSchemeVisibility();
            // Tabs take the order of the SchemeVM children in the visual tree.
            foreach (var scheme in this.VisualTreeVM.ChildrenVMReadOnly.OfType<SchemeVM>())
            {
                Schemes.Add(scheme);
            }

            SchemeVM activeScheme = null;
            // Restores the tab that was active when the document was saved; ActiveSchemeVM's
            // setter writes this id.
            if (ModelAsDocumentM.ActiveSchemeId != null)
            {
                activeScheme = Schemes.OfType<SchemeVM>().FirstOrDefault(sch => ModelAsDocumentM.ActiveSchemeId == sch.Id);
            }

            // If the saved id is missing or matches no tab, the first visible scheme is used. If
            // none is visible, ActiveSchemeVM stays null and the index stays -1.
            if (activeScheme == null)
            {
                activeScheme = Schemes.OfType<SchemeVM>().FirstOrDefault(sch => sch.IsVisible);
            }

            if (activeScheme != null)
            {
                ActiveSchemeVM = activeScheme;
            }

            // A new document starts with a placeholder master device. SetGlobalNetworkMode deletes
            // it when global network mode is turned on.
            if (bNewDoc)
            {
                LogicalTreeVM.AddDummyMasterDevice();
            }

        }

        /// <summary>
        /// Keeps connectors clickable only while at most one logical or visual element is selected.
        /// With two elements selected the count is 2, so every connector of both gets CanBeClicked
        /// false. When one is deselected, the count drops to 1 and the remaining element's
        /// connectors are enabled again.
        /// </summary>
        private void SelectionSetOnCollectionChanged(object o, NotifyCollectionChangedEventArgs e)
        {
            // Only these two kinds own connectors; any other selection objects are left out of the
            // count.
            var selectionList = SelectionSet.Where(i => i is LogicalElementVM || i is VisualCanvasItemVM).ToList();
            var newEnabled = selectionList.Count <= 1;

            var allConnectorsInSelectedVisuals = new List<VisualCanvasItemVM>();
            foreach (var selection in selectionList)
            {
                // A logical element counts through all of its visual items; a visual canvas item
                // counts as itself.
                if (selection is LogicalElementVM)
                    allConnectorsInSelectedVisuals.AddRange((selection as LogicalElementVM).VisualItemsVM);
                else
                    allConnectorsInSelectedVisuals.Add(selection as VisualCanvasItemVM);
            }

            foreach (var conn in allConnectorsInSelectedVisuals.SelectMany(i => i.GetAllConnectors()))
            {
                conn.CanBeClicked = newEnabled;
            }

            // Removed items are no longer in the current selection, so the loop above did not
            // reach them. Connectors of removed logical elements are set back to clickable here.
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (var removedSelection in e.OldItems)
                {
                    if (removedSelection is LogicalElementVM)
                    {
                        foreach (var visItem in (removedSelection as LogicalElementVM).VisualItemsVM)
                        {
                            foreach (var conn in visItem.GetAllConnectors())
                            {
                                conn.CanBeClicked = true;
                            }
                        }
                    }
                }
            }
        }

        #endregion Constructors

        #region Public exposed members

        public LibraryVM Library
        {
            get { return _libraryVM; }
        }

        public UndoObservableCollection<ObjectVM> Schemes
        {
            get
            {
                return _schemes;
            }
        }

        /// <summary>
        /// The index of the active tab. It stays in step with ActiveSchemeVM: each setter calls the
        /// other only when the values differ, so the calls stop after one round.
        /// </summary>
        public int SelectedSchemeIndex
        {
            get
            {
                return _selectedSchemeIndex;
            }

            set
            {
                // Indexes at or past the end are ignored; negative values are accepted and clear
                // the active scheme.
                if (value >= Schemes.Count)
                    return;

                if (_selectedSchemeIndex == value)
                    return;

                // Switching tabs several times in a row adds to one undo command. For example,
                // clicking three tabs gives one undo step, because a new command opens only when
                // the top entry is not already a scheme change.
                if (UndoRoot.Current.UndoStackTop == null ||
                    (UndoRoot.Current.UndoStackTop != null &&
                     UndoRoot.Current.UndoStackTop.Description != "IDS_Undo_Change_Active_Scheme"))
                {
                    Undo.NewUndoCommand("IDS_Undo_Change_Active_Scheme");
                }

                // Recorded by field name, so undo restores _selectedSchemeIndex directly instead
                // of running this setter again.
                Undo.OnChangingField(this, "_selectedSchemeIndex", _selectedSchemeIndex, value);
                _selectedSchemeIndex = value;
                RaisePropertyChanged("SelectedSchemeIndex");

                if (_selectedSchemeIndex < 0)
                    ActiveSchemeVM = null;
                else
                {
                    if (ActiveSchemeVM != Schemes[_selectedSchemeIndex] as SchemeVM)
                        ActiveSchemeVM = Schemes[_selectedSchemeIndex] as SchemeVM;
                }
            }
        }

        /// <summary>
        /// The active scheme tab. Setting it also syncs the index, tells the property grid and
        /// other listeners, stores the id in the model, and refreshes the grid and library view.
        /// </summary>
        public SchemeVM ActiveSchemeVM
        {
            get
            {
                return _activeSchemeVM;
            }
            private set
            {
                // Runs on every set, even when the value is unchanged. Any action mode other than
                // pan is reset to None while the current scheme has an active sheet.
                if (_activeSchemeVM != null && _activeSchemeVM.ActiveSheetVM != null && new ViewModelLocator().MainVM.ActionMode != ActionModes.PanMode)
                {
                    new ViewModelLocator().MainVM.ActionMode = ActionModes.None;
                }

                // Undo recording and change notifications happen only when the scheme really
                // changes; the steps after this block run either way.
                if (_activeSchemeVM != value)
                {
                    Undo.OnChangingField(this, "_activeSchemeVM", _activeSchemeVM, value);
                    _activeSchemeVM = value;

                    RaisePropertyChanged("ActiveSchemeVM");
                    RaisePropertyChanged("ActiveScheme");
                }

                // Brings SelectedSchemeIndex in line with the new scheme. A scheme that is not in
                // Schemes leaves the index as it is.
                if (Schemes.Contains(_activeSchemeVM))
                {
                    int idex = Schemes.IndexOf(_activeSchemeVM);
                    if (SelectedSchemeIndex != idex)
                        SelectedSchemeIndex = idex;
                }

                if (_activeSchemeVM != null && _activeSchemeVM.ActiveSheetVM != null)
                {
                    // The property grid gets the first selected visual element of the new active
                    // sheet, or null when nothing is selected there.
                    Messenger.Default.Send(new ShowInPropertyGridMessage(_activeSchemeVM.ActiveSheetVM.SelectedVisualElements.FirstOrDefault()) { Identifier = "showComponentInPropertyGrid" });
                    Messenger.Default.Send(new NotificationMessage("ActiveSheetChanged"));
                }

                // Stores the id that the constructor reads to restore the tab when the document is
                // reopened; a null value leaves the stored id unchanged.
                if (value != null)
                {
                    ModelAsDocumentM.ActiveSchemeId = value.Id;
                }

                // Called on every set, so the property grid and library view refresh even when the
                // same scheme is assigned again.
                OnActiveSchemeChanged(_activeSchemeVM);
            }
        }

        /// <summary>
        /// Interface view of ActiveSchemeVM; the ActiveSchemeVM setter raises its change
        /// notification as well.
        /// </summary>
        public ISchemeVM ActiveScheme
        {
            get
            {
                return ActiveSchemeVM;
            }
        }

        public SheetVM ActiveSheetVM
        {
            get
            {
                if (ActiveSchemeVM == null)
                    return null;
                return ActiveSchemeVM.ActiveSheetVM;
            }
        }

        /// <summary>
        /// OnPropertyChanged raises this property and IsActiveSchemeFastChannel whenever
        /// ActiveSchemeVM changes, except during undo or redo.
        /// </summary>
        public bool IsActiveSchemeFunctionalOrGroup
        {
            get
            {
                if (ActiveSchemeVM == null)
                    return false;

                return (ActiveSchemeVM.SchemeType == SchemeTypeM.Functional || (ActiveSchemeVM.SchemeType == SchemeTypeM.Groups));

            }
        }

        public bool IsActiveSchemeFastChannel
        {
            get
            {
                if (ActiveSchemeVM == null)
                    return false;

                return (ActiveSchemeVM.SchemeType == SchemeTypeM.FastChannel);

            }
        }

        /// <summary>
        /// The master device whose sheets and library content are in use. Only masters or null are
        /// accepted; a non-master value is dropped silently, with no undo entry and no
        /// notification.
        /// </summary>
        public LogicalDeviceVM ActiveMasterDevice
        {
            get
            {
                return _activeMasterDevice;
            }
            private set
            {
                if (_activeMasterDevice == value)
                    return;

                if ((value != null) && (!value.IsMaster))
                    return;

                Undo.OnChangingField(this, "_activeMasterDevice", _activeMasterDevice, value);
                _activeMasterDevice = value;
                var mainVM = new ViewModelLocator().MainVmOrDefault;
                if (_activeMasterDevice != null && mainVM != null)
                {
                    // In device interface mode, the newly chosen master's device interface is
                    // activated at once.
                    if (mainVM.IsDeviceInterfaceMode)
                    {
                        if (_activeMasterDevice.DeviceInterfaceVM != null)
                        {
                            _activeMasterDevice.DeviceInterfaceVM.OnActivated();
                        }
                    }
                }
                // The interface properties below depend on the active master, so they are raised
                // together with it.
                RaisePropertyChanged("ActiveMasterDevice");
                RaisePropertyChanged("ActiveRealDeviceInterfaceVM");
                RaisePropertyChanged("ActiveDeviceInterface");
                RaisePropertyChangedPublic("ActiveDeviceInterfaceVM");
            }
        }

        /// <summary>
        /// Active complex device. Values whose IsComplex is false are ignored, like non-masters in
        /// ActiveMasterDevice.
        /// </summary>
        public LogicalDeviceVM ActiveComplexDevice
        {
            get
            {
                return _activeComplexDevice;
            }
            private set
            {
                if (_activeComplexDevice == value)
                    return;

                if ((value != null) && (!value.IsComplex))
                    return;

                Undo.OnChangingField(this, "_activeComplexDevice", _activeComplexDevice, value);
                _activeComplexDevice = value;
                RaisePropertyChanged("ActiveComplexDevice");
            }
        }

        /// <summary>
        /// Null when there is no active master or when the active master is the dummy placeholder.
        /// </summary>
        public DeviceInterfaceVM ActiveRealDeviceInterfaceVM
        {
            get
            {
                return ActiveMasterDevice == null || ActiveMasterDevice.IsDummyDevice ? null : ActiveMasterDevice.DeviceInterfaceVM;
            }
        }

        public bool IsDeveloperHardlock
        {
            get
            {
                return SafePlcApi.Current.Hardlock.IsDeveloper();
            }
        }

        /// <summary>
        /// Falls back to the main view model's dummy interface when there is no real one.
        /// </summary>
        public DeviceInterfaceVM ActiveDeviceInterfaceVM
        {
            get
            {
                return ActiveRealDeviceInterfaceVM ?? MainVM.Singleton.DummyDeviceInterfaceVM;
            }
        }

        /// <summary>
        /// True when the local flag is set or the model reports a password lock. The setter changes
        /// only the local flag, so it cannot clear a password lock; UnLock does that.
        /// </summary>
        public bool IsLocked
        {
            get
            {
                return _isLocked || ModelAsDocumentM.IsLocked();
            }
            set
            {
                if (value == _isLocked)
                    return;

                _isLocked = value;
                OnLockedChanged();
            }
        }

        /// <summary>
        /// Reads the same model lock state that IsLocked also checks.
        /// </summary>
        public bool HasPassword
        {
            get
            {
                return ModelAsDocumentM.IsLocked();
            }
        }

        #endregion Public exposed members

        #region Public computed instance members

        /// <summary>
        /// First title child. CheckChildForAttach refuses a second one, so there is at most one.
        /// </summary>
        public LogicalTitleVM LogicalTitleVM
        {
            get
            {
                return ChildrenVMReadOnly.OfType<LogicalTitleVM>().FirstOrDefault();
            }
        }

        /// <summary>
        /// Static, so the value is shared by every DocumentVM instance; the class itself only
        /// stores it.
        /// </summary>
        public static bool IsOpening
        {
            get { return opening; }
            set { opening = value; }
        }

        /// <summary>
        /// Static and shared across instances like IsOpening; this class only stores the value.
        /// </summary>
        public static bool HasEncodersChildrenRequirements
        {
            get { return hasEncoder; }
            set { hasEncoder = value; }
        }

        /// <summary>
        /// Static and shared across instances; this class only stores the value.
        /// </summary>
        public static bool EncoderChecked
        {
            get { return encoderChecked; }
            set { encoderChecked = value; }
        }

        /// <summary>
        /// Depends on the visual tree being the first child. The cast gives null if another type is
        /// there, and ElementAt throws if there are no children.
        /// </summary>
        public VisualTreeVM VisualTreeVM
        {
            get { return ChildrenVM.ElementAt(0) as VisualTreeVM; }
        }

        public System.Collections.Specialized.INotifyCollectionChanged ChangeableSchemes
        {
            get { return Schemes; }
        }

        /// <summary>
        /// Whether the browser shows the PMT export structure (see LogicalTreeVM).
        /// </summary>
        public bool IsInPmtStructureMode
        {
            get { return LogicalTreeVM != null && LogicalTreeVM.IsInPmtStructureMode; }
        }

        /// <summary>
        /// Depends on the logical tree being the second child, with the same cast and ElementAt
        /// behaviour as VisualTreeVM.
        /// </summary>
        public LogicalTreeVM LogicalTreeVM
        {
            get { return ChildrenVM.ElementAt(1) as LogicalTreeVM; }
        }

        #endregion Public computed instance members

        #region Overridden public members

        /// <summary>
        /// The child types a document accepts; CheckChildForAttach adds the one-title rule on top.
        /// </summary>
        public override Type[] SupportedChildTypes
        {
            get
            {
                return new[] { typeof(LogicalTreeVM), typeof(VisualTreeVM), typeof(LogicalTitleVM) };
            }
        }

        /// <summary>
        /// Window title text. An unnamed document shows only the application title. With a
        /// logged-in user whose name and group are set, the result is "Name - user(group) -
        /// application title", for example "Cell3 - op1(Service) - " followed by the application
        /// title.
        /// </summary>
        public string Title
        {
            get
            {
                if (string.IsNullOrWhiteSpace(Name))
                    return LocalizationMgr.GetString("IDS_Application_Title");

                if (MainVM.CurrentUser != null && !string.IsNullOrWhiteSpace(MainVM.CurrentUser.Name) && !string.IsNullOrWhiteSpace(MainVM.CurrentUser.Group.Name))
                {
                    return string.Format("{0} - {2}({3}) - {1}", Name, LocalizationMgr.GetString("IDS_Application_Title"), MainVM.CurrentUser.Name, MainVM.CurrentUser.Group.Name);
                }

                return string.Format("{0} - {1}", Name, LocalizationMgr.GetString("IDS_Application_Title"));
            }
        }

        public override ImageSource Icon
        {
            get
            {
                return Branding.Icon_Document_16;
            }
        }

        /// <summary>
        /// The project name in the title block is kept equal to the document name.
        /// </summary>
        public override string Name
        {
            get
            {
                return base.Name;
            }
            set
            {
                base.Name = value;
                if (LogicalTitleVM != null)
                {
                    LogicalTitleVM.ProjectName = value;
                }
            }
        }

        #endregion Overridden public members

        /// <summary>
        /// Save time, kept in the model as round-trip ("O") text in the invariant culture. Empty or
        /// unparseable text reads back as null. Setting null stores an empty string. The value is
        /// also copied to the title block.
        /// </summary>
        public DateTime? SavedOnDate
        {
            get
            {
                DateTime parsedResult;
                if (!string.IsNullOrEmpty(ModelAsDocumentM.SavedOnDateAsString) &&
                    DateTime.TryParseExact(ModelAsDocumentM.SavedOnDateAsString, "O", CultureInfo.InvariantCulture, DateTimeStyles.None, out parsedResult))
                {
                    return parsedResult;
                }
                return null;
            }
            set
            {
                ModelAsDocumentM.SavedOnDateAsString = value.HasValue ? value.Value.ToString("O") : string.Empty;
                if (LogicalTitleVM != null)
                {
                    LogicalTitleVM.Date = value;
                }

            }
        }

        /// <summary>
        /// Copied into the title block's file path, so the printed title shows where the document
        /// was saved.
        /// </summary>
        public string SavedToFileFullPath
        {
            get
            {
                return ModelAsDocumentM.SavedToFileFullPath;
            }
            set
            {
                ModelAsDocumentM.SavedToFileFullPath = value;
                if (LogicalTitleVM != null)
                {
                    LogicalTitleVM.FilePath = value;
                }
            }
        }

        public string TempFileFullPath
        {
            get
            {
                return ModelAsDocumentM.TempFileFullPath;
            }
            set
            {
                ModelAsDocumentM.TempFileFullPath = value;
            }
        }

        public IEnumerable<LibraryElement> AvailableTitles
        {
            get { return Library.GetAllTitles(); }
        }

        /// <summary>
        /// Every model-backed property reads through here. When _documentMForDafePMT is set it
        /// replaces Model, and setting it back to null returns to Model.
        /// </summary>
        public DocumentM ModelAsDocumentM
        {
            get
            {
                if (_documentMForDafePMT == null)
                    return this.Model as DocumentM;
                return _documentMForDafePMT;
            }
            set
            {
                _documentMForDafePMT = value;
            }
        }

        #region SelectionSet

        /// <summary>
        /// Returns a new list on each call, so changing the returned list does not change the
        /// selection.
        /// </summary>
        public List<ISelectionObj> SelectionSet
        {
            get
            {
                return _selectionSet.ToList();
            }
        }

        #endregion SelectionSet

        #region Dirty

        /// <summary>
        /// While isExecutingDeviceInterfaceOpenCommand is true, a request to set dirty stores false
        /// instead. The notification and the auto-recovery timer toggle still run with the stored
        /// value.
        /// </summary>
        public bool IsDocumentDirty
        {
            get { return _isDocumentDirty; }
            set
            {
                if (value == _isDocumentDirty)
                    return;

                if (value && isExecutingDeviceInterfaceOpenCommand == true)
                    _isDocumentDirty = false;
                else
                    _isDocumentDirty = value;
                RaisePropertyChanged("IsDocumentDirty");

                MainVM.Singleton.ToggleAutoRecoveryTimer(_isDocumentDirty);
            }
        }

        /// <summary>
        /// Stored in the model, so it is saved with the document; a notification is raised only on
        /// a real change.
        /// </summary>
        public bool IsCompilationDirty
        {
            get { return ModelAsDocumentM.IsCompilationDirty; }
            set
            {
                if (value == ModelAsDocumentM.IsCompilationDirty)
                    return;

                ModelAsDocumentM.IsCompilationDirty = value;
                RaisePropertyChanged("IsCompilationDirty");
            }
        }

        #endregion Dirty

        #region Global network

        /// <summary>
        /// The model flag is written first, because the masters, schemes and logical tree that are
        /// notified next, and UpdateSMMCAddresses at the end, all read IsGlobalNetworkMode.
        /// </summary>
        public bool IsGlobalNetworkMode
        {
            get { return ModelAsDocumentM.IsGlobalNetworkMode; }
            private set
            {
                if (value == IsGlobalNetworkMode)
                    return;

                ModelAsDocumentM.IsGlobalNetworkMode = value;

                foreach (var master in LogicalTreeVM.RealMasterDevicesVM)
                {
                    master.OnGlobalNetworkModeChanged();
                }

                foreach (var scheme in this.VisualTreeVM.ChildrenVMReadOnly.OfType<SchemeVM>())
                {
                    scheme.OnGlobalNetworkModeChanged();
                }

                LogicalTreeVM.OnGlobalNetworkModeChanged();

                RaiseGlobalNetworkMode();

                UpdateSMMCAddresses();
            }
        }



        #endregion Global network

        #region Various instance properties

        public string LibraryBranding
        {
            get { return ModelAsDocumentM.LibraryBranding; }
        }

        public string LibraryVersion
        {
            get { return ModelAsDocumentM.LibraryVersion; }
        }

        /// <summary>
        /// Ignored while the document is locked. Recorded as a property change, so undo goes back
        /// through this setter.
        /// </summary>
        public string DeveloperName
        {
            get { return ModelAsDocumentM.DeveloperName; }
            set
            {
                if (IsLocked)
                    return;

                Undo.OnChangingProperty(this, "DeveloperName", ModelAsDocumentM.DeveloperName, value);
                ModelAsDocumentM.DeveloperName = value;
                RaisePropertyChanged("DeveloperName");
            }
        }

        /// <summary>
        /// Same rules as DeveloperName: ignored while locked, and undone through the property.
        /// </summary>
        public string Comment
        {
            get { return ModelAsDocumentM.Comment; }
            set
            {
                if (IsLocked)
                    return;

                Undo.OnChangingProperty(this, "Comment", ModelAsDocumentM.Comment, value);
                ModelAsDocumentM.Comment = value;
                RaisePropertyChanged("Comment");
            }
        }

        public IDeviceInterfaceVM ActiveDeviceInterface
        {
            get
            {
                return this.ActiveRealDeviceInterfaceVM;
            }
        }

        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public DocumentPropertiesVM DocumentPropertiesVM
        {
            get { return _documentProperties ?? (_documentProperties = new DocumentPropertiesVM()); }
        }

        public IDocumentProperties DocumentProperties
        {
            get { return DocumentPropertiesVM; }
        }

        public ILogicalTree LogicalTree
        {
            get
            {
                return LogicalTreeVM;
            }
        }

        /// <summary>
        /// The API is told about the new group before the model changes. The notification that
        /// follows makes OnPropertyChanged reload the library for the group.
        /// </summary>
        public string DeviceGroupId
        {
            get
            {
                return ModelAsDocumentM.DeviceGroupId;
            }
            set
            {
                if (ModelAsDocumentM.DeviceGroupId == value)
                    return;

                SafePlcApi.Current.setDeviceGroup(value);
                ModelAsDocumentM.DeviceGroupId = value;
                RaisePropertyChanged("DeviceGroupId");
            }
        }

        public string LockedBy
        {
            get { return ModelAsDocumentM.LockedBy; }
        }

        /// <summary>
        /// Stored in the model without undo recording.
        /// </summary>
        public bool IsBrowserFiltered
        {
            get { return ModelAsDocumentM.IsBrowserFiltered; }
            set
            {
                if (value == ModelAsDocumentM.IsBrowserFiltered)
                    return;
                ModelAsDocumentM.IsBrowserFiltered = value;
                RaisePropertyChanged("IsBrowserFiltered");
            }
        }
        #endregion Various instance properties

        #region Overridden public methods

        /// <summary>
        /// A locked document refuses writing for every user, whatever the base rights say.
        /// </summary>
        public override bool GetCanWrite(User user)
        {
            return base.GetCanWrite(user) && !IsLocked;
        }

        /// Called after the vm and its children are de-serialized, and visual children are added to their schemes.

        public override void OnLoaded()
        {
            // The language for the document's device group is reloaded before the base loading
            // step runs.
            SafePlcApi.Current.LocalizationMgr.ReloadLanguage(ModelAsDocumentM.DeviceGroupId);
            base.OnLoaded();

            // Makes the master or complex device that owns the active sheet active, which updates
            // the device selector and library view.
            if (ActiveSchemeVM != null && ActiveSchemeVM.ActiveSheetVM != null && ActiveSchemeVM.ActiveSheetVM.Owner != null)
            {
                SetActiveDevices(ActiveSchemeVM.ActiveSheetVM.Owner.RootAsMasterDevice); // to update the device selector and make master/complex active
            }

            // Migration runs whenever the loaded library's version differs from the saved one, in
            // either direction.
            var librarySystem = SafePlcApi.Current.LibraryProvider.LibrarySystem;
            if (librarySystem != null)
            {
                var newLibVersion = librarySystem.Version;
                var savedLibVersion = LibraryVersion;
                if (newLibVersion != savedLibVersion)
                    new Migrator().MigrateDocumentByLibrary(this);
            }

            // View settings saved with the document replace the global instance and are applied at
            // once.
            if (ModelAsDocumentM.LibraryViewSettings != null)
            {
                LibraryViewSettings.Instance = ModelAsDocumentM.LibraryViewSettings;
                LibraryViewSettings.Instance.Apply();
            }
        }

        #endregion Overridden public methods

        #region Public methods

        /// <summary>
        /// Null is ignored, and so is the tab that is already selected. A scheme not yet among the
        /// tabs is appended. Selection goes through the index, which then sets ActiveSchemeVM.
        /// </summary>
        public void SetActiveScheme(SchemeVM schVM)
        {
            if (schVM == null)
                return;

            if (Schemes.Contains(schVM) && (Schemes.IndexOf(schVM) == SelectedSchemeIndex))
                return;

            if (!Schemes.Contains(schVM))
            {
                Schemes.Add(schVM);
            }

            var schemeIndex = Schemes.IndexOf(schVM);
            SelectedSchemeIndex = schemeIndex;
        }

        /// <summary>
        /// Activates the first visible tab of the given type, in tab order; returns false and
        /// changes nothing when there is none.
        /// </summary>
        public bool SetActiveScheme(SchemeTypeM schemeType)
        {
            var schList = Schemes.OfType<SchemeVM>().Where(s => s.SchemeType == schemeType && s.IsVisible).ToList();
            if (schList.Any())
            {
                SetActiveScheme(schList.First());
                return true;
            }

            return false;
        }

        public override void OnChildRequestClose(ObjectVM child)
        {
            // Moves the selection to a neighbour before removing: the previous tab when closing
            // the last one, otherwise the next one. After Remove, the tabs after it move down by
            // one, so the stored index is brought back in step with the active scheme.
            if (child == _activeSchemeVM)
            {
                // Example with three tabs: closing the active one at index 2 selects index 1.
                // Closing the one at index 0 selects index 1, which becomes index 0 after removal.
                if (SelectedSchemeIndex == Schemes.Count - 1)
                    SelectedSchemeIndex--;
                else
                    SelectedSchemeIndex++;
            }
            Schemes.Remove(child);
            if (Schemes.Contains(_activeSchemeVM))
                SelectedSchemeIndex = Schemes.IndexOf(_activeSchemeVM);
        }

        /// <summary>
        /// Unregisters every observed visual item, then runs each scheme's close command. The loop
        /// works on a snapshot, so schemes leaving Schemes during closing do not disturb it.
        /// </summary>
        public void Close()
        {
            // Unregister property observer
            if (_propertyObserver != null)
                _propertyObserver.UnregisterAll();

            foreach (var obj in Schemes.ToList())
            {
                (obj as SchemeVM).CloseCommand.Execute(null);
            }
        }

        /// <summary>
        /// Refreshes the property grid and the library view for the current state; it works from
        /// document state, not from the passed scheme.
        /// </summary>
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
        /// Places a visual child on a suitable sheet and returns the attach result. It returns
        /// false when no sheet is active, no scheme of the target type exists, or no rule below
        /// matches.
        /// </summary>
        public bool InsertVisualChildTo(ObjectVM child, SchemeTypeM target, SheetVM preferredTargetSheetVM = null, bool addPeriferalAlsoToFunctional = false, bool showErrorDialog = false)
        {
            var activeScheme = ActiveSchemeVM;

            if (activeScheme == null || activeScheme.ActiveSheetVM == null)
                return false;
            // NotDefined resolves to the active scheme; other types give the first scheme of that
            // type in the visual tree.
            SchemeVM targetSchemeVM = GetSchemeChildByType(target);

            if (targetSchemeVM != null)
            {
                #region Library element

                if (child is VisualItemVM && (child as VisualItemVM).LogicalElementVM != null)
                {
                    var visElem = (VisualItemVM)child;
                    var logElem = visElem.LogicalElementVM;

                    // Peripherals are skipped for functional and fast channel schemes unless asked
                    // for. The call counts as handled and returns true.
                    if (target == SchemeTypeM.Functional || target == SchemeTypeM.FastChannel)
                    {
                        if (!addPeriferalAlsoToFunctional &&
                             visElem.IsPeripheral)
                            return true;
                    }

                    #region Network

                    if (target == SchemeTypeM.GlobalNetwork)
                    {
                        // if the visual is default network connector (from library network button)
                        if (visElem.LogicalElementVM == null)
                        {
                            // one of two options:
                            // 1. Global Network exists. (Count >0). Just drop into first sheet visual canvas.
                            // 2. No global network. (Count == 0). Drop into first sheet visual canvas.
                            var sheet = targetSchemeVM.ActiveSheetVM ?? targetSchemeVM.SheetsVM.FirstOrDefault();
                            if (sheet != null)
                            {
                                return sheet.AttachChild(child, showErrorDialog);
                            }
                        }
                    }

                    // A device goes to the global network's active sheet, or its first sheet. In
                    // other schemes it goes to a sheet that the device itself owns.
                    if (logElem is LogicalDeviceVM)
                    {
                        var device = (LogicalDeviceVM)visElem.LogicalElementVM;

                        if (targetSchemeVM.SchemeType == SchemeTypeM.GlobalNetwork)
                        {
                            if (targetSchemeVM.ActiveSheetVM != null)
                            {
                                return targetSchemeVM.ActiveSheetVM.AttachChild(child, showErrorDialog);
                            }
                            var sheet = targetSchemeVM.SheetsVM.FirstOrDefault();
                            if (sheet != null)
                            {
                                return sheet.AttachChild(child, showErrorDialog);
                            }
                        }
                        else
                        {
                            // The preferred sheet is used only if it belongs to the target scheme
                            // and is owned by this device.
                            if (preferredTargetSheetVM != null && targetSchemeVM.ChildrenVMReadOnly.Contains(preferredTargetSheetVM) && preferredTargetSheetVM.Owner == device)
                            {
                                return preferredTargetSheetVM.AttachChild(child, showErrorDialog);
                            }

                            foreach (var sheet in targetSchemeVM.ChildrenVMReadOnly.OfType<SheetVM>())
                            {
                                if (sheet.Owner == device)
                                {
                                    // A child already on its owner's sheet is reported as placed,
                                    // without being attached a second time.
                                    if (sheet.ChildrenVMReadOnly.Contains(child))
                                        return true;
                                    return sheet.AttachChild(child, showErrorDialog);
                                }
                            }
                        }
                    }

                    // Elements inside a device must land on a sheet owned by ParentSheetOwner. The
                    // active scheme is tried first, then the target scheme.
                    if (logElem != null && logElem.ParentDeviceVM != null)
                    {
                        var visibleElem = (VisualItemVM)child;
                        var targetSchemes = visibleElem.LibraryDropSchemes; // the schemes this library element can be dropped into
                        var owner = logElem.ParentSheetOwner;
                        // A null or empty LibraryDropSchemes means the element may go into any
                        // scheme.
                        if (targetSchemes == null || !targetSchemes.Any() || targetSchemes.Contains(activeScheme.SchemeType))
                        {
                            if (preferredTargetSheetVM != null && activeScheme.ChildrenVMReadOnly.Contains(preferredTargetSheetVM) && preferredTargetSheetVM.Owner == owner)
                            {
                                // TargetScheme is set only on the path through the active scheme;
                                // the target-scheme path below leaves it unchanged.
                                visibleElem.TargetScheme = activeScheme.SchemeType;
                                return preferredTargetSheetVM.AttachChild(child, showErrorDialog);

                            }
                            if (activeScheme.ActiveSheetVM.Owner == owner)
                            {
                                visibleElem.TargetScheme = activeScheme.SchemeType;
                                return activeScheme.ActiveSheetVM.AttachChild(child, showErrorDialog);
                            }

                            var sheet = activeScheme.ChildrenVMReadOnly.OfType<SheetVM>().FirstOrDefault(s => s.Owner == owner);
                            if (sheet != null)
                            {
                                visibleElem.TargetScheme = activeScheme.SchemeType;
                                return sheet.AttachChild(child, showErrorDialog);
                            }

                            // Last resort for global network targets: the global network's active
                            // sheet, whatever its owner.
                            if (target == SchemeTypeM.GlobalNetwork && targetSchemeVM.ActiveSheetVM != null)
                            {
                                return targetSchemeVM.ActiveSheetVM.AttachChild(child, showErrorDialog);
                            }
                        }
                        else if ((!targetSchemes.Any()) || (targetSchemes.Contains(targetSchemeVM.SchemeType)))
                        {
                            if (preferredTargetSheetVM != null && targetSchemeVM.ChildrenVMReadOnly.Contains(preferredTargetSheetVM) && preferredTargetSheetVM.Owner == owner)
                            {
                                return preferredTargetSheetVM.AttachChild(child, showErrorDialog);
                            }

                            if (targetSchemeVM.ActiveSheetVM != null && targetSchemeVM.ActiveSheetVM.Owner == owner)
                            {
                                return targetSchemeVM.ActiveSheetVM.AttachChild(child, showErrorDialog);
                            }

                            var sheet = targetSchemeVM.ChildrenVMReadOnly.OfType<SheetVM>().FirstOrDefault(s => s.Owner == owner);
                            if (sheet != null)
                            {
                                return sheet.AttachChild(child, showErrorDialog);
                            }

                            if (target == SchemeTypeM.GlobalNetwork && targetSchemeVM.ActiveSheetVM != null)
                            {
                                return targetSchemeVM.ActiveSheetVM.AttachChild(child, showErrorDialog);
                            }
                        }
                    }

                    #endregion Network
                }

                #endregion Library element

                #region Visual element

                else if (child is VisualCanvasItemVM)
                {
                    // Canvas items that are not library elements need no owner match. They go to
                    // the preferred sheet, then the active sheet, then the target scheme's active
                    // sheet.
                    var visibleElem = (VisualCanvasItemVM)child;
                    var targetSchemes = visibleElem.LibraryDropSchemes; // the schemes this library element can be dropped into
                    if (targetSchemes == null || !targetSchemes.Any() || targetSchemes.Contains(activeScheme.SchemeType))
                    {
                        if (preferredTargetSheetVM != null)
                        {
                            visibleElem.TargetScheme = preferredTargetSheetVM.SchemeType;
                            return preferredTargetSheetVM.AttachChild(child, showErrorDialog);
                        }
                        visibleElem.TargetScheme = activeScheme.SchemeType;
                        return activeScheme.ActiveSheetVM.AttachChild(child, showErrorDialog);
                    }
                    // This is reached only when the list is non-null and non-empty, so only the
                    // Contains check decides.
                    if ((!targetSchemes.Any()) || (targetSchemes.Contains(targetSchemeVM.SchemeType)))
                    {
                        if (targetSchemeVM.ActiveSheetVM != null)
                        {
                            return targetSchemeVM.ActiveSheetVM.AttachChild(child, showErrorDialog);
                        }
                    }
                }

                #endregion Visual element
            }
            return false;
        }


        /// <summary>
        /// NotDefined returns the active scheme when there is one; otherwise returns the first
        /// visual-tree scheme of that type, or null.
        /// </summary>
        public SchemeVM GetSchemeChildByType(SchemeTypeM type)
        {
            if (type == SchemeTypeM.NotDefined && ActiveSchemeVM != null)
                return ActiveSchemeVM;

            return this.VisualTreeVM.ChildrenVMReadOnly.OfType<SchemeVM>().FirstOrDefault(sch => sch.SchemeType == type);
        }

        /// <summary>
        /// Tells the library which device the user is working on so it can filter its elements.
        /// Nothing happens when the library is missing or updating is disabled.
        /// </summary>
        public void UpdateLibraryView()
        {
            if (Library == null || !Library.EnabledUpdating)
                return;

            LogicalDeviceVM activeDevice = null;

            if (ActiveSchemeVM != null)
            {
                // Network and global network schemes work on the master. Other schemes prefer the
                // active complex device and fall back to the master.
                switch (ActiveSchemeVM.SchemeType)
                {
                    case SchemeTypeM.GlobalNetwork:
                    case SchemeTypeM.Network:
                        {
                            activeDevice = ActiveMasterDevice;
                        }
                        break;
                    default:
                        {
                            activeDevice = ActiveComplexDevice ?? ActiveMasterDevice;
                        }
                        break;
                }
            }

            // With no active device, null resource checker, instance type and child list are
            // passed; the logical tree's checker is always passed.
            var resCheckM = activeDevice != null ? activeDevice.ResourceChecker : null;
            var instanceType = activeDevice != null ? activeDevice.InstanceLogicalType : null;
            var supportedChildren = activeDevice != null ? activeDevice.SupportedChildrenLogTypesForLibrary : null;

            Library.UpdateView(resCheckM,
                               LogicalTreeVM.ResourceChecker,
                               instanceType, supportedChildren);
        }

        /// <summary>
        /// Scrolls every sheet that shows the element to it, then switches tabs only if needed. If
        /// the current sheet shows the element, and matches the preferred scheme type when one is
        /// given, the tab stays. Otherwise a sheet of the preferred type is chosen, or else the one
        /// with the lowest SchemeType value.
        /// </summary>
        public void NavigateToLogElement(LogicalElementVM logElementVM, bool scrollToCenter = false, SchemeTypeM? preferedSchemeType = null)
        {
            if (logElementVM == null)
                return;

            var schemesBeSelected = new List<SheetVM>();
            foreach (var visItem in logElementVM.VisualItemsVM.Where(i => i.ParentSheetVM != null && i.ParentSchemeVM != null))
            {
                var sheet = visItem.ParentSheetVM;
                sheet.NavigateToVisualCanvasItem(visItem, scrollToCenter);
                // Sheets in hidden schemes are still scrolled but are never chosen for activation.
                if (sheet.ParentAsScheme.IsVisible)
                    schemesBeSelected.Add(sheet);
            }

            var currentSheet = ActiveSchemeVM.ActiveSheetVM;

            if (!(schemesBeSelected.Contains(currentSheet) &&
                  (!preferedSchemeType.HasValue || (currentSheet.SchemeType == preferedSchemeType.GetValueOrDefault() && preferedSchemeType.HasValue))))
            {
                var newScheme = preferedSchemeType.HasValue && schemesBeSelected.Any(s => s.SchemeType == preferedSchemeType.Value) ? schemesBeSelected.First(s => s.SchemeType == preferedSchemeType.Value) : schemesBeSelected.OrderBy(s => s.SchemeType).FirstOrDefault();
                if (newScheme != null)
                {
                    SetActiveScheme(newScheme.ParentAsScheme);
                    newScheme.IsActive = true;
                }
            }
        }

        public bool IsAnyActiveSheet()
        {
            if (ActiveSchemeVM != null && ActiveSchemeVM.ActiveSheetVM != null)
                return true;
            return false;
        }

        public override void OnLanguageChanged()
        {
            base.OnLanguageChanged();
            RaisePropertyChanged("Title");
        }

        /// <summary>
        /// Nested counter: UpdatePropertyGrid calls made while it is above zero are only noted. For
        /// example, Begin, Begin, five updates, End, End runs a single update at the second End.
        /// </summary>
        public void BeginUpdatePropertyGridBatchMode()
        {
            _updatePropertyGridBatchModeCounter++;
        }

        public void EndUpdatePropertyGridBatchMode()
        {
            _updatePropertyGridBatchModeCounter--;
            // An extra End still runs a pending update and sets the counter back to zero.
            if (_updatePropertyGridBatchModeCounter <= 0)
            {
                if (_updatePropertyGridCaptured)
                    UpdatePropertyGrid();

                _updatePropertyGridCaptured = false;
                _updatePropertyGridBatchModeCounter = 0;
            }
        }

        /// <summary>
        /// Shows exactly one object in the property grid, or clears it. In batch mode the request
        /// is only noted for EndUpdatePropertyGridBatchMode.
        /// </summary>
        public void UpdatePropertyGrid()
        {
            if (_updatePropertyGridBatchModeCounter > 0)
            {
                _updatePropertyGridCaptured = true;
                return;
            }

            var selObjects = new HashSet<IBrowserItemVM>();

            if (ActiveSchemeVM != null && ActiveSchemeVM.ActiveSheetVM != null)
            {
                foreach (var selEle in ActiveSchemeVM.ActiveSheetVM.SelectedVisualElements)
                {
                    selObjects.Add(selEle);
                }
            }

            // Several selected visual elements on the active sheet clear the grid; browser
            // selections are not checked.
            if (selObjects.Count > 1)
            {
                Messenger.Default.Send(new ShowInPropertyGridMessage(null) { Identifier = "showComponentInPropertyGrid" });
                return;
            }

            var finalSelections = new List<IBrowserItemVM>();

            BrowserRoot.GetSelectedBrowserDescendants(finalSelections);
            foreach (var sel in finalSelections)
            {
                if (sel is VisualElementVM)
                    continue;
                else if (sel is ExportElementVM)
                    selObjects.Add(sel);
                else
                {
                    // A logical element is skipped when one of its visual elements is already in
                    // the set, so one item is not counted twice.
                    var logElement = sel as LogicalElementVM;
                    if (logElement != null)
                    {
                        var isChild = selObjects.Any(ele => ele is VisualElementVM && logElement.VisualElementsVM.Contains(ele));
                        if (!isChild)
                            selObjects.Add(sel);
                    }
                }
            }

            if (selObjects.Count == 1)
            {
                var selectedVM = selObjects.FirstOrDefault();
                if (selectedVM is ElementObjectVM)
                {
                    // Slave visual items update their object-tree properties before being shown.
                    if (selectedVM is VisualItemVM && ((VisualItemVM)selectedVM).IsSlave)
                    {
                        (selectedVM as ElementObjectVM).UpdatePropertiesInObjectTree();
                    }
                    // Null is sent first to reset the grid, then the selected object is sent.
                    Messenger.Default.Send(new ShowInPropertyGridMessage(null) { Identifier = "showComponentInPropertyGrid" });
                    Messenger.Default.Send(new ShowInPropertyGridMessage(selectedVM as ElementObjectVM) { Identifier = "showComponentInPropertyGrid" });
                    return;
                }
            }
            Messenger.Default.Send(new ShowInPropertyGridMessage(null) { Identifier = "showComponentInPropertyGrid" });
        }

        /// <summary>
        /// Sets the flag first, which notifies listeners and renumbers addresses, then changes the
        /// device structure. Turning on deletes the dummy master and drops a master-to-master
        /// network into the global scheme's first sheet. Turning off deletes every real master
        /// except masterToStayAtDisabling. A false result means a delete or drop failed after the
        /// flag was already set.
        /// </summary>
        public bool SetGlobalNetworkMode(bool enable, LogicalDeviceVM masterToStayAtDisabling = null)
        {
            IsGlobalNetworkMode = enable;
            SchemeVM schGlobalNetworkVM = this.VisualTreeVM.GetChildSchemeByType(SchemeTypeM.GlobalNetwork);

            if (IsGlobalNetworkMode)
            {
                LogicalDeviceVM dummyDeviceVM = LogicalTreeVM.GetDummyDevice();
                if (dummyDeviceVM != null)
                    if (!dummyDeviceVM.DoDelete())
                        return false;

                if (schGlobalNetworkVM != null)
                {
                    var sheetVM = schGlobalNetworkVM.SheetsVM.FirstOrDefault();
                    if (sheetVM != null)
                    {
                        if (!sheetVM.DoLibraryDrop("ID_Network_Master_To_Master", new Point(), false, null, LogicalTreeVM).Any())
                            return false;
                    }
                }
            }
            else
            {
                // Copied with ToArray because deleting devices changes RealMasterDevicesVM during
                // the loop.
                foreach (var dev in LogicalTreeVM.RealMasterDevicesVM.Where(dev => dev != masterToStayAtDisabling).ToArray())
                {
                    dev.DoDelete();
                }


                if (masterToStayAtDisabling != null)
                {
                    masterToStayAtDisabling.MakeSingleSelected();
                }
                // If no real master is left, a dummy master is added back.
                if (LogicalTreeVM.GetDummyDevice() == null && !LogicalTreeVM.RealMasterDevicesVM.Any())
                {
                    LogicalTreeVM.AddDummyMasterDevice();
                }

                var masterToMasterNetwork = LogicalTreeVM.MasterToMasterNetwork;
                if (masterToMasterNetwork != null)
                {
                    masterToMasterNetwork.DoDelete();
                }
            }

            // Every remaining real master gets its MasterToMaster network enabled or disabled to
            // match the mode.
            foreach (var dev in LogicalTreeVM.RealMasterDevicesVM)
            {
                dev.SetNetworkEnabled("MasterToMaster", IsGlobalNetworkMode);
            }

            if (IsGlobalNetworkMode && schGlobalNetworkVM != null)
            {
                SetActiveScheme(schGlobalNetworkVM);
            }

            return true;
        }

        /// <summary>
        /// BrowserRoot is raised with the mode, so the browser rebuilds for the new structure.
        /// </summary>
        public void RaiseGlobalNetworkMode()
        {
            RaisePropertyChanged("IsGlobalNetworkMode");
            RaisePropertyChanged("BrowserRoot");
        }

        /// <summary>
        /// Numbers the masters in RealMasterDevicesVM order. For masters A (enabled), B (disabled)
        /// and C (enabled) in global mode, the addresses are 0, -1, 1. Masters without the property
        /// are skipped, and outside global mode every address is -1.
        /// </summary>
        public void UpdateSMMCAddresses()
        {
            int counter = 0;
            bool isGlobalNetworkMode = this.IsGlobalNetworkMode;

            foreach (var dev in LogicalTreeVM.RealMasterDevicesVM)
            {
                if (dev.HasDynamicProperty("IDP_LogSMMCMasterAddr"))
                {
                    if (isGlobalNetworkMode && dev.IsNetworkEnabled("MasterToMaster"))
                        dev["IDP_LogSMMCMasterAddr"] = counter++;
                    else
                        dev["IDP_LogSMMCMasterAddr"] = -1;

                    dev.RaiseAllNamesProperties();
                }
            }

            if (isGlobalNetworkMode && LogicalTreeVM.MasterToMasterNetwork != null)
            {
                // The network element refreshes after the masters have their new addresses.
                LogicalTreeVM.MasterToMasterNetwork.UpdateLocalProperties();
            }
        }

        /// <summary>
        /// A complex device activates itself and its root master. A master activates itself and
        /// clears the complex device. Null or any other device clears both.
        /// </summary>
        public void SetActiveDevices(LogicalDeviceVM masterOrComplexDev)
        {
            LogicalDeviceVM newActiveMaster = null;
            LogicalDeviceVM newActiveComplex = null;

            if (masterOrComplexDev != null)
            {
                if (masterOrComplexDev.IsComplex)
                {
                    newActiveComplex = masterOrComplexDev;
                    newActiveMaster = newActiveComplex.RootAsMasterDevice;
                }
                else if (masterOrComplexDev.IsMaster)
                {
                    newActiveMaster = masterOrComplexDev;
                    newActiveComplex = null;
                }
            }

            // Without a change, no notification, scheme update or library refresh takes place.
            if (ActiveMasterDevice == newActiveMaster && ActiveComplexDevice == newActiveComplex)
                return;


            // The master is set before the complex device, and cleared after it.
            if (newActiveMaster != null)
            {
                ActiveMasterDevice = newActiveMaster;
                ActiveComplexDevice = newActiveComplex;
            }
            else
            {
                ActiveComplexDevice = null;
                ActiveMasterDevice = null;
            }

            // Every scheme is told about the new pair so its sheets can follow the active device.
            foreach (var sch in this.VisualTreeVM.ChildrenVMReadOnly.OfType<SchemeVM>())
            {
                sch.OnActiveDeviceForSheetsChanged(ActiveMasterDevice, ActiveComplexDevice);
            }

            UpdateLibraryView();
        }

        public bool IsSupportedLockingForInstance
        {
            get { return true; }
        }

        public string OldPassword { get { return null; } }

        public ExportUsersRepositoryVM ExportUsersRepositoryVM
        {
            get { return _exportUsersRepository; }
            private set { _exportUsersRepository = value; RaisePropertyChanged("ExportUsersRepositoryVM"); }
        }

        /// <summary>
        /// The model stores the password and lockedBy; IsLocked, HasPassword and CanWrite listeners
        /// are then told.
        /// </summary>
        public void Lock(string password, string lockedBy)
        {
            ModelAsDocumentM.SetPassword(password, lockedBy);
            OnLockedChanged();
        }

        public bool ValidatePassword(string password)
        {
            return ModelAsDocumentM.ValidatePassword(password);
        }

        /// <summary>
        /// A wrong password returns false and leaves the lock in place. A right one resets the
        /// model password and notifies.
        /// </summary>
        public bool UnLock(string password)
        {
            if (!ModelAsDocumentM.ValidatePassword(password))
            {
                return false;
            }

            ModelAsDocumentM.ResetPassword();
            OnLockedChanged();

            return true;
        }

        public Dictionary<string, List<IBaseProperty>> GetDictionaryOfProperties()
        {
            return null;
        }

        public List<string> AddProperties(Dictionary<string, List<IBaseProperty>> props)
        {
            return null;
        }

        public void ResetProperties()
        {
        }

        /// <summary>
        /// A document with no parent gets the fixed path "Document".
        /// </summary>
        public override string GetObjectPath()
        {
            if (ParentVM == null)
                return "Document";

            return base.GetObjectPath();
        }


        #region SelSet

        /// <summary>
        /// Adds an object at the front of the selection and returns whether it was added. Objects
        /// with a logical selection are replaced by it first. Duplicates are refused.
        /// </summary>
        public bool AddToSelSet(ISelectionObj selObj)
        {
            if (selObj.LogicalSelection != null)
                selObj = selObj.LogicalSelection;

            if (_selectionSet.Contains(selObj))
                return false;

            var visElement = selObj as VisualElementVM;
            if (visElement != null)
            {
                // Already in parents subtree
                if (_selectionSet.OfType<ObjectVM>().Any(iter => visElement.IsDescendantOf(iter)))
                {
                    selObj.IsSelected = false;
                    return false;
                }

                // Deselect children in subtree
                _selectionSet.OfType<ObjectVM>().Where(iter => iter.IsDescendantOf(visElement)).ToList().ForEach(iter => iter.IsSelected = false);
            }


            _selectionSet.Insert(0, selObj);
            selObj.IsSelected = true;

            // Any change to the selection clears the library's description panel.
            SafePlcApi.Current.MainVM.LibraryVM.SetDescriptionContent(null);

            return true;
        }

        /// <summary>
        /// Mirrors AddToSelSet: the logical selection is used when there is one, and objects not in
        /// the set are ignored.
        /// </summary>
        public void RemoveFromSelSet(ISelectionObj selObj)
        {
            if (selObj.LogicalSelection != null)
                selObj = selObj.LogicalSelection;

            if (!_selectionSet.Contains(selObj))
                return;
            _selectionSet.Remove(selObj);

            selObj.IsSelected = false;
            SafePlcApi.Current.MainVM.LibraryVM.SetDescriptionContent(null);
        }

        /// <summary>
        /// Iterates a snapshot, because RemoveFromSelSet changes the collection. Items for which
        /// the predicate returns true stay selected; with no predicate, everything is removed.
        /// </summary>
        public void ClearSelSet(Predicate<ISelectionObj> keepSelected = null)
        {
            if (!_selectionSet.Any())
                return;

            foreach (var iter in _selectionSet.ToList())
            {
                if (!(keepSelected != null && keepSelected(iter)))
                    RemoveFromSelSet(iter);
            }
        }

        /// <summary>
        /// Keeps items that are in the list, or that are the logical selection of a listed item, to
        /// match the substitution in AddToSelSet.
        /// </summary>
        public void ClearSelSet(List<ISelectionObj> keepSelected)
        {
            if (!_selectionSet.Any())
                return;

            foreach (var iter in _selectionSet.ToList())
            {
                if (!(keepSelected.Contains(iter) || keepSelected.Any(obj => obj.LogicalSelection == iter)))
                    RemoveFromSelSet(iter);
            }
        }

        #endregion SelSet

        #region Observers

        /// <summary>
        /// Registers the element and every VisualChildItemVM below it.
        /// UnregisterFromVisualItemObserver reverses this for the same element.
        /// </summary>
        public void RegisterToVisualItemObserver(VisualElementVM itemVM)
        {
            if (_propertyObserver != null)
            {
                _propertyObserver.RegisterObject(itemVM);
                foreach (var obj in itemVM.GetAllDescendantsAs<VisualChildItemVM>())
                {
                    _propertyObserver.RegisterObject(obj);
                }
            }
        }

        public void UnregisterFromVisualItemObserver(VisualElementVM itemVM)
        {
            if (_propertyObserver != null)
            {
                _propertyObserver.UnregisterObject(itemVM);
                foreach (var obj in itemVM.GetAllDescendantsAs<VisualChildItemVM>())
                {
                    _propertyObserver.UnregisterObject(obj);
                }
            }
        }

        #endregion Observers

        #endregion Public methods

        #region Private static data memebers

        /// <summary>
        /// Back the static properties above and are shared by every instance.
        /// </summary>
        static bool opening;
        static bool hasEncoder;
        static bool encoderChecked;

        #endregion Private static data memebers

        #region Private instance data memebers

        readonly LibraryVM _libraryVM;
        SchemeVM _activeSchemeVM;
        LogicalDeviceVM _activeMasterDevice;
        LogicalDeviceVM _activeComplexDevice;
        /// <summary>
        /// When null, ModelAsDocumentM falls back to Model.
        /// </summary>
        DocumentM _documentMForDafePMT = null;
        bool _isDocumentDirty;

        readonly VisualItemUpdaterObserver _propertyObserver;
        bool _isLocked;

        /// <summary>
        /// Batch depth and whether an update was requested during the batch; both are reset when
        /// the batch ends.
        /// </summary>
        int _updatePropertyGridBatchModeCounter;
        bool _updatePropertyGridCaptured;

        DocumentPropertiesVM _documentProperties ;
        ExportUsersRepositoryVM _exportUsersRepository;

        string _tempFileName;
        internal bool isExecutingDeviceInterfaceOpenCommand = false; //for not set dirty if user open configuration

        #endregion Private instance data memebers

        #region Private instance methods

        public override string DefaultNameIDS
        {
            get { return "IDS_New_Document"; }
        }

        /// <summary>
        /// Built on first read from the local time down to ten-thousandths of a second, as "temp_"
        /// followed by 18 digits, then kept for the life of the instance.
        /// </summary>
        public string TempFileName
        {
            get
            {
                if (_tempFileName == null)
                {
                    _tempFileName = "temp_" + DateTime.Now.ToString("yyyyMMddHHmmssffff");
                }
                return _tempFileName;
            }
        }

        /// <summary>
        /// Base rules are checked first. A second LogicalTitleVM is refused with a localized
        /// message naming the document and the type.
        /// </summary>
        public override string CheckChildForAttach(ObjectVM childVM)
        {
            string res = base.CheckChildForAttach(childVM);
            if (res != null)
                return res;

            if (childVM != null && childVM is LogicalTitleVM)
            {
                if (ChildrenVMReadOnly.OfType<LogicalTitleVM>().Any())
                {
                    return LocalizationMgr.GetStringFormat("IDS_Error_Object_Can_Have_One_Instance_Child_Type", Name, childVM.GetType().ToString());
                }
            }

            return null;
        }

        /// <summary>
        /// Uses the same neighbour rule as OnChildRequestClose, but removes the child only if it is
        /// among the tabs, and then syncs the index again.
        /// </summary>
        protected override void OnChildDetached(ObjectVM detachedChild)
        {
            if (ActiveSchemeVM == detachedChild)
            {
                if (SelectedSchemeIndex == Schemes.Count - 1)
                {
                    SelectedSchemeIndex -= 1;
                }
                else
                {
                    SelectedSchemeIndex += 1;
                }
            }
            if (Schemes.Contains(detachedChild))
            {
                Schemes.Remove(detachedChild);
            }
            if (Schemes.Contains(_activeSchemeVM))
                SelectedSchemeIndex = Schemes.IndexOf(_activeSchemeVM);
        }

        /// <summary>
        /// The device group handling runs even during undo or redo and passes that state on. The
        /// other derived notifications are skipped during undo or redo.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == "DeviceGroupId")
            {
                Library.OnDeviceGroupChanged(this.DeviceGroupId);
                UpdateLibraryView();
                DocumentPropertiesVM.SetCurrentDevGroup(this.DeviceGroupId, UndoRoot.Current.IsUndoingOrRedoing);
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
                RaisePropertyChanged("IsActiveSchemeFastChannel");
            }
        }

        /// <summary>
        /// Each pass runs over every logical descendant before the next one starts. All resources
        /// are migrated, then all requirements, then local properties are updated, then states are
        /// refreshed. It always reports success.
        /// </summary>
        protected override bool DoMigrate()
        {
            var all = GetAllDescendantsAs<LogicalElementVM>().ToArray();
            all.ForEach(logE => logE.MigrateResourcesByLibrary());
            all.ForEach(logE => logE.MigrateRequirementsByLibrary());

            all.ForEach(logE => logE.UpdateLocalProperties());
            all.ForEach(logE => logE.RefreshState(false));

            return true;
        }

        void AddNewScheme(SchemeTypeM type)
        {
            AddScheme(type, true);
        }

        /// <summary>
        /// The scheme is attached as a child before it is activated.
        /// </summary>
        void AddScheme(SchemeTypeM type, bool bActivate)
        {
            var scheme = new SchemeVM(type);

            AttachChild(scheme);
            if (bActivate)
                SetActiveScheme(scheme);
        }

        /// <summary>
        /// If a title exists and the user does not answer Yes, nothing changes and no undo command
        /// is opened.
        /// </summary>
        void AddTitleItemExecute(LibraryElement chosenTitle)
        {
            string id = chosenTitle.Id;

            if (this.LogicalTitleVM != null)
            {
                string msg = LocalizationMgr.GetString("IDS_Sure_About_Replace")
                           + "\n\n" + this.LogicalTitleVM.Name;
                if (SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(msg, "IDS_Replace",
                        MessageBoxButton.YesNo, MessageBoxImage.Exclamation) != MessageBoxResult.Yes)
                    return;
            }

            // The old title's deletion and the new title's creation are grouped under one undo
            // command.
            Undo.NewUndoCommand("IDS_Undo_Add_Title");

            if (this.LogicalTitleVM != null)
                this.LogicalTitleVM.DoDelete();

            var visItems = VisualElementVM.CreateItemViewModel(id, new Point(1980, 1440.0), SchemeTypeM.NotDefined, this).ToList();
            // Continues only when exactly one VisualTitleItemVM is created.
            if (visItems.Count() != 1 || !(visItems.FirstOrDefault() is VisualTitleItemVM))
                return;

            var visTitleVM = (VisualTitleItemVM)visItems.First();
            var logTitleVM = visTitleVM.LogicalElementVM as LogicalTitleVM;
            if (logTitleVM == null)
                return;

            // Properties are set first, then the visual pattern; the visuals are then placed into
            // the document's sheets.
            logTitleVM.UpdateProperties();
            logTitleVM.SetVisualChildPattern(visTitleVM);
            logTitleVM.InsertVisualsIntoSheets(this);

            RaisePropertyChanged("LogicalTitleVM");
        }

        /// <summary>
        /// The property grid is refreshed because write rights follow the lock; the lock-related
        /// properties are then raised.
        /// </summary>
        private void OnLockedChanged()
        {
            UpdatePropertyGrid();
            RaisePropertyChanged("IsLocked");
            RaisePropertyChanged("CanWrite");
            RaisePropertyChanged("HasPassword");
            RaisePropertyChanged("LockedBy");
        }

        #endregion Private instance methods

        /// <summary>
        /// Passes the flag to the model and raises the same notifications as a lock change.
        /// </summary>
        public void setHide(bool val)
        {
            ModelAsDocumentM.SetHide(val);
            OnLockedChanged();
        }
    }
}
