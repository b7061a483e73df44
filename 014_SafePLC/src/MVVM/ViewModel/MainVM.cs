/*
 * Acts as the root view model of the main window. It owns the document view model and the browser,
 * message, search, library, log, functional-output and user-rights view models, and sets them up
 * once in the constructor. It relays user, language and sheet-change events to the document. It
 * also maps many printing and user options straight onto the persisted settings file.
 * Auto-recovery is driven by a dispatcher timer that runs only while the document is dirty and can
 * be held back by the action mode. Several lazily created dictionaries cache slave and profile
 * data between saves; AfterSave empties part of them.
 */
using DevExpress.Xpf.Core;
using GalaSoft.MvvmLight.Command;
using SafePLC.Core;
using SafePLC.Core.Commands;
using SafePLC.Core.Diag;
using SafePLC.Core.Interfaces;
using SafePLC.Core.Utilities.ScriptCompiler;
using SafePLC.MVVM.Messages;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.Model.Document;
using SafePLC.MVVM.Model.Document.Jalsanor;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.MVVM.ViewModel.Library;
using SafePLC.MVVM.View;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Printing;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using SafePLC.Core.Utilities;
using SafePLC.Core.Utilities.UserRights;
using UndoFramework = SafePLC.Core.UndoFw;
using AppCommands = SafePLC.Core.Commands.Commands;
using System.Windows.Threading;
using System.IO;

namespace SafePLC.MVVM.ViewModel
{
    /// <summary>
    /// Undo-aware main view model; IsAutoArrange and ObjectToDropByClick record their old values
    /// through the undo framework so they can be reverted.
    /// </summary>
    internal class MainVM : ViewModelUndo, IMainVM, IUserSettings
    {
        #region Private fields

        /// <summary>
        /// The active document; it is replaced only through DocVM, which closes the previous one.
        /// </summary>
        private DocumentVM _docVM;

        /// <summary>
        /// The child view models are created in the constructor and never replaced, so their
        /// getters can hand out the same instances for the life of this object.
        /// </summary>
        private readonly BrowserVM _browserVM;
        private readonly MessageWindowVM _messageWindowVM;
        private readonly GlobalSearchVM _globalSearchVM;
        private readonly UserRightsDialogVM _userRightsDialogVM;

        /// <summary>
        /// Current interaction mode; changing it through ActionMode also drives
        /// IsAutoRecoveryBlocked.
        /// </summary>
        private ActionModes _actionMode;
        private ActionSubModes _actionSubMode;

        private readonly LibraryVM _library;

        /// <summary>
        /// Library item chosen to be placed by a click; changes are recorded for undo.
        /// </summary>
        private IDraggable _objectToDropByClick;

        private FilterSettings _filterSettings;

        /// <summary>
        /// Paths from the settings file that still exist on disk when the constructor runs.
        /// </summary>
        private ObservableCollection<string> _recentFiles = new ObservableCollection<string>();

        // Kept here to enable macro commands
        private bool _isAutoArrange = true;

        /// <summary>
        /// Null is rejected by the setter, so once a path is set it can only be replaced, not
        /// cleared.
        /// </summary>
        private string _currentFilePath;

        private bool _isPrintPreviewVisible;

        // Model of print preview.
        private FixedDocumentSequence _printPreviewDocument;

        private readonly FunctionalOutputTableVM _functionalOutputTableVM;

        /// <summary>
        /// Starts true and is forced to the opposite of IsDeviceInterfaceMode whenever that mode is
        /// set.
        /// </summary>
        private bool _canManipulateDocument = true;

        /// <summary>
        /// Static, so the logged-in user is shared by every MainVM instance and read without one.
        /// </summary>
        private static User _currentUser;

        private readonly LogVM _logVM;

        /// <summary>
        /// Created on first read of DummyDeviceInterfaceVM, with a null argument.
        /// </summary>
        private DeviceInterfaceVM _dummyDeviceInterfaceVM;
        private bool _isDeviceInterfaceMode;
        private bool _isDocPropertiesVisible;

        /// <summary>
        /// Set while a recovery file is being written; each change also sends a show or hide label
        /// message.
        /// </summary>
        private bool _isCreatingAutoRecovery;
        /// <summary>
        /// Created on the first dirty notification and reused afterwards; only its running state
        /// and interval change.
        /// </summary>
        private DispatcherTimer _autoRecoveryTimer;
        /// <summary>
        /// While true, a recovery that falls due is left pending instead of written.
        /// </summary>
        private bool _isAutoRecoveryBlocked;
        private bool _isTestingMode = false;
        /// <summary>
        /// Key to value caches filled while loading; each Add method keeps the first value for a
        /// key and ignores later ones.
        /// </summary>
        private Dictionary<string, string> _profilesLibrary;
        /// <summary>
        /// Maps a definition path to a functional path; AfterSave does not clear it.
        /// </summary>
        private Dictionary<string, string> _mapToLoadProfiles;
        private Dictionary<string, string> _slavesLibrary;
        
        /// <summary>
        /// Cache of profiles per slave; it is exposed only through ProfilesInSlavesLibrary and
        /// cleared by AfterSave.
        /// </summary>
        private Dictionary<string, List<string>> _profilesInSlavesLibrary;
        /// <summary>
        /// Reverse index from profile id to slave path, filled by AddProfileToDictionary and read
        /// by GetSlavePathByProfileId.
        /// </summary>
        private Dictionary<string, string> _profilesDictionary;
        /// <summary>
        /// Properties per profile; unlike the other caches AfterSave leaves it untouched.
        /// </summary>
        private Dictionary<string, IEnumerable<Tuple<string, string>>> _profilesProperties; 

        #endregion Private fields

        /// <summary>
        /// Undo recording is turned off for the whole setup, then restored to its earlier state and
        /// the history cleared. As a result, setting IsAutoArrange and creating the first document
        /// cannot be undone by the user.
        /// </summary>
        public MainVM()
        {
            // Starts script compiler initialisation as the very first step so it can proceed while
            // the rest of the setup runs.
            ScriptCompiler.InitializeAsync();

            bool undoState = UndoFramework.UndoRoot.Current.IsUndoEnabled;
            UndoFramework.UndoRoot.Current.IsUndoEnabled = false;

            // Goes through the property setter, but undo is disabled at this point so no undo
            // entry is left behind.
            IsAutoArrange = AppInfo.SettingFile.UserSettings.IsAutoArrange;
            SafePlcApi.Current.LocalizationMgr.LanguageChangedEvent += EventLanguageChanged;
            
            _library = new LibraryVM();
            
            // A fresh empty document is created against the library, and the new-document command
            // is written to the script right after it.
            DocVM = new DocumentVM(LibraryVM);
            ((NewDocumentCommand)AppCommands.NewDocumentCommand).WriteNewDocumentCommandToScript();

            // The browser receives the document directly because BrowserVM is still null while
            // DocVM is assigned above, so the setter's browser update is skipped.
            _browserVM = new BrowserVM(DocVM);

            _messageWindowVM = new MessageWindowVM();
            _globalSearchVM = new GlobalSearchVM();

            _functionalOutputTableVM = new FunctionalOutputTableVM();
            _userRightsDialogVM= new UserRightsDialogVM();
            
            // Recent files are stored as one string joined by '|'. Each part is kept only if the
            // file still exists, so empty parts and deleted files are dropped. For example,
            // "a.spl||b.spl" where only b.spl exists yields one entry.
            foreach (var path in AppInfo.SettingFile.RecentFilesSettings.RecentFilesString.Split('|'))
            {
                if (System.IO.File.Exists(path))
                {
                    RecentFiles.Add(path);
                }
            }

            // The default document folder falls back first to the user's Personal (My Documents)
            // folder. If that lookup returns an empty string, it falls back to the process's
            // current directory.
            if (string.IsNullOrEmpty(AppInfo.SettingFile.RecentFilesSettings.DefaultDocumentPath)
                || !System.IO.Directory.Exists(AppInfo.SettingFile.RecentFilesSettings.DefaultDocumentPath))
            {
                AppInfo.SettingFile.RecentFilesSettings.DefaultDocumentPath = // My documents
                    Environment.GetFolderPath(Environment.SpecialFolder.Personal);

                if (AppInfo.SettingFile.RecentFilesSettings.DefaultDocumentPath.Length == 0)
                {
                    // Current directory
                    AppInfo.SettingFile.RecentFilesSettings.DefaultDocumentPath = 
                        System.IO.Directory.GetCurrentDirectory();
                }
            }

            _logVM = LogVM.Current;

            UndoFramework.UndoRoot.Current.IsUndoEnabled = undoState;

            // Clearing after restoring the flag removes anything recorded during construction, so
            // undo starts from an empty history.
            UndoFramework.UndoRoot.Current.Clear();

            // UserChanged is static, so this instance stays subscribed to every later login change
            // made through CurrentUser.
            UserChanged += OnUserChanged;

            // Notifications arrive through the shared default messenger; this instance handles the
            // messages named in NotificationMessageReceived.
            Messenger.Default.Register<NotificationMessage>(this, NotificationMessageReceived);
        }

        /// <summary>
        /// Handles two named notifications. "WindowContentRendered" runs the startup hardlock check
        /// and login once the window has been drawn. "ActiveSheetChanged" forwards the new sheet to
        /// the device interface. Any other notification is ignored.
        /// </summary>
        private void NotificationMessageReceived(NotificationMessage msg)
        {
            // A hardlock result of zero or less only shows a warning; startup continues either
            // way.
            if (msg.Notification == "WindowContentRendered")
            {
                //Hardlock check
                if (SafePlcApi.Current.Hardlock.CheckLock() <= 0)
                {
                    SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(LocalizationMgr.GetString("IDS_Hardlock_Not_Found"), LocalizationMgr.GetString("IDS_Warning"));
                }

                // When users can be changed manually, the last user is loaded first and the login
                // dialog follows only if that left no user. As a last resort, the user is taken
                // from the database service. Otherwise the service's current user is used, or an
                // empty user in a group with all three flags false.
                if (SafePlcApi.Current.UserRightsManager.UserDatabaseService.CanChangeUserManually)
                {
                    AppCommands.LoadLastLoggedInUserCommand.Execute(null);

                    // Login dialog is shown if last logged in user wasn't found or automatic login was disabled.
                    if (CurrentUser == null)
                    {
                        AppCommands.ShowUserLoginDialogCommand.Execute(null);
                    }

                    if (CurrentUser == null && SafePlcApi.Current.UserRightsManager.UserDatabaseService.CurrentUser != null)
                    {
                        CurrentUser = SafePlcApi.Current.UserRightsManager.GetCurrentUser();
                    }
                }
                else if (SafePlcApi.Current.UserRightsManager.UserDatabaseService.CurrentUser != null)
                {
                    CurrentUser = SafePlcApi.Current.UserRightsManager.GetCurrentUser();
                }
                else
                {
                    CurrentUser = new User(string.Empty, new UserGroup(string.Empty, false, false, false));
                }
            }

            if (msg.Notification == "ActiveSheetChanged")
            {
                // Only forwarded while device interface mode is on and the document has an active
                // device interface.
                if (IsDeviceInterfaceMode && DocVM.ActiveDeviceInterfaceVM != null)
                    DeviceInterfaceVM.OnActiveSheetChanged(DocVM.ActiveSheetVM);
            }
        }

        /// <summary>
        /// Static event raised with a null sender on every CurrentUser assignment, even when the
        /// same user is set again.
        /// </summary>
        public static event EventHandler UserChanged;

        /// <summary>
        /// Starts with an empty handler so it is never null and can be raised without a check.
        /// </summary>
        public event EventHandler<KeyPressedEventArgs> KeyPressed = (s, e) => { } ;

        /// <summary>
        /// Path of the current document file; assigning null is ignored and raises no change
        /// notification.
        /// </summary>
        public string CurrentFilePath
        {
            get
            {
                return _currentFilePath;
            }
            set
            {
                if (value != null)
                {
                    _currentFilePath = value;
                    RaisePropertyChanged("CurrentFilePath");
                }
            }
        }

        public string LastExportedLibraryPath { get; set; }

        public IBrowserVM Browser
        {
            get { return BrowserVM; }
        }

        public IGlobalSearchVM GlobalSearch
        {
            get { return GlobalSearchVM; }
        }

        public ILibraryVM Library
        {
            get { return LibraryVM; }
        }

        public IMessageWindowVM MessageWindow
        {
            get { return MessageWindowVM; }
        }

        /// <summary>
        /// Replacing the document closes the old one, restores or chooses the active scheme, points
        /// the library and browser at the new document, clears the compilation output, and restarts
        /// or stops the recovery timer. Assigning the same instance does nothing.
        /// </summary>
        public DocumentVM DocVM
        {
            get { return _docVM; }
            internal set
            {
                if (_docVM == value)
                {
                    return;
                }

                if (_docVM != null)
                {
                    _docVM.Close();
                }

                _docVM = value;

                // The index is read before the notifications and written back afterwards. A
                // negative index means no scheme is selected, so the first visible scheme is made
                // active instead, or null if none is visible.
                var schemeIndex = _docVM.SelectedSchemeIndex;
                RaisePropertyChanged("DocVM");
                RaisePropertyChanged("Document");

                if (schemeIndex >= 0)
                {
                    _docVM.SelectedSchemeIndex = schemeIndex;
                }
                else
                {
                    _docVM.SetActiveScheme(_docVM.Schemes.OfType<SchemeVM>().FirstOrDefault(sch => sch.IsVisible));
                }

                // The library is refiltered to the new document's device group before the library
                // view is updated.
                LibraryVM.OnDeviceGroupChanged(_docVM.ModelAsDocumentM.DeviceGroupId);
                _docVM.UpdateLibraryView();

                // These null checks matter only during construction, when the first document is
                // assigned before the browser and message window exist.
                if (BrowserVM != null)
                {
                    BrowserVM.DocumentVM = _docVM;
                }

                if (MessageWindowVM != null)
                {
                    MessageWindowVM.SetCompilationContent(null);
                }

                // Stop recovery timer if documentVM is set to null
                ToggleAutoRecoveryTimer(_docVM != null && _docVM.IsDocumentDirty);
            }
        }

        public IDocumentVM Document
        {
            get { return DocVM; }
        }

        public BrowserVM BrowserVM
        {
            get { return _browserVM; }
        }

        public MessageWindowVM MessageWindowVM
        {
            get { return _messageWindowVM; }
        }

        public GlobalSearchVM GlobalSearchVM
        {
            get { return _globalSearchVM; }
        }

        public UserRightsDialogVM UserRightsDialogVM
        {
            get { return _userRightsDialogVM; }
        }

        public FunctionalOutputTableVM FunctionalOutputTableVM
        {
            get { return _functionalOutputTableVM; }
        }

        public ObservableCollection<string> RecentFiles
        {
            get { return _recentFiles; }
            set { _recentFiles = value; }
        }

        public ActionModes ActionMode
        {
            get
            {
                return _actionMode;
            }
            set
            {
                if (_actionMode == value)
                {
                    return;
                }

                _actionMode = value;
                RaisePropertyChanged("ActionMode");
                // Auto-recovery is held back while a connection is being drawn, and released only
                // on return to the normal mode (None). Other modes leave the blocked state as it was.
                // Releasing it may immediately write a pending recovery file; see
                // IsAutoRecoveryBlocked.
                if (_actionMode == ActionModes.DrawingConnectionMode)
                {
                    IsAutoRecoveryBlocked = true;
                }
                else if (_actionMode == ActionModes.None)
                {
                    IsAutoRecoveryBlocked = false;
                }
            }
        }

        public ActionSubModes ActionSubMode
        {
            get
            {
                return _actionSubMode;
            }
            set
            {
                if (_actionSubMode == value)
                {
                    return;
                }

                _actionSubMode = value;
                RaisePropertyChanged("ActionSubMode");
            }
        }


        /// <summary>
        /// Besides the field, the value is written to the persisted user settings and recorded for
        /// undo; when it is unchanged, no undo entry is made.
        /// </summary>
        public bool IsAutoArrange
        {
            get
            {
                return _isAutoArrange;
            }
            set
            {
                if (_isAutoArrange == value)
                {
                    return;
                }

                UndoFramework.Undo.OnChangingField(this, "_isAutoArrange", _isAutoArrange, value, true, true);

                _isAutoArrange = value;
                AppInfo.SettingFile.UserSettings.IsAutoArrange = _isAutoArrange;

                RaisePropertyChanged("IsAutoArrange");
            }
        }

        /// <summary>
        /// Stored only in the settings file; there is no backing field, and every assignment raises
        /// a change notification.
        /// </summary>
        public bool IsGenerateTocStructureFile
        {
            get { return AppInfo.SettingFile.UserSettings.IsGenerateTocStructureFile; }
            set
            {
                AppInfo.SettingFile.UserSettings.IsGenerateTocStructureFile = value;
                RaisePropertyChanged("IsGenerateTocStructureFile");
            }
        }

        /// <summary>
        /// Recomputed from the keyboard on each read, so it raises no change notifications.
        /// </summary>
        public SelectionModes SelectionMode
        {
            get
            {
                return GetSelectionMode();
            }
        }

        public IDraggable ObjectToDropByClick
        {
            get
            {
                return _objectToDropByClick;
            }
            set
            {
                if (value == _objectToDropByClick)
                {
                    return;
                }

                UndoFramework.Undo.OnChangingField(this, "_objectToDropByClick", _objectToDropByClick, value, true, true);

                _objectToDropByClick = value;
                RaisePropertyChanged("ObjectToDropByClick");
            }
        }

        /// <summary>
        /// Created on first read and kept afterwards.
        /// </summary>
        public FilterSettings FilterSettings
        {
            get
            {
                return _filterSettings ?? (_filterSettings = new FilterSettings());
            }
        }

        public LibraryVM LibraryVM
        {
            get { return _library; }
        }

        /// <summary>
        /// True only for a group named exactly "Administrator"; the comparison is case-sensitive.
        /// </summary>
        public bool IsAdminLoggedIn
        {
            get { return CurrentUser != null
                && CurrentUser.Group.Name == "Administrator"; }
        }

        /// <summary>
        /// Reads MainVM from a new ViewModelLocator on every access; whether the same instance
        /// comes back depends on that locator.
        /// </summary>
        public static MainVM Singleton
        {
            get { return new ViewModelLocator().MainVM; }
        }

        /// <summary>
        /// Setting the user always raises UserChanged; each MainVM then refreshes its document's
        /// rights through OnUserChanged.
        /// </summary>
        public static User CurrentUser
        {
            get { return _currentUser; }
            set
            {
                _currentUser = value;

                if (UserChanged != null)
                {
                    UserChanged(null, EventArgs.Empty);
                }
            }

        }

        /// <summary>
        /// Toggling the preview also changes GridThickness and marks every sheet of every scheme
        /// for a visual refresh. This requires DocVM to be set.
        /// </summary>
        public bool IsPrintPreviewVisible
        {
            get
            {
                return _isPrintPreviewVisible;
            }
            set
            {
                _isPrintPreviewVisible = value;
                RaisePropertyChanged("IsPrintPreviewVisible");
                RaisePropertyChanged("GridThickness");

                foreach (var item in DocVM.Schemes.Cast<SchemeVM>().SelectMany(scheme => scheme.SheetsVM))
                {
                    item.NeedsRefreshingOfVisualItems = true;
                }
            }
        }

        public FixedDocumentSequence PrintPreviewDocument
        {
            get { return _printPreviewDocument; }
            set
            {
                _printPreviewDocument = value;
                RaisePropertyChanged("PrintPreviewDocument");
            }
        }

        /// <summary>
        /// The PrintPreview... properties read and write the printing settings directly. Only
        /// orientation, zoom and unit raise change notifications.
        /// </summary>
        public int PrintPreviewCopyCount
        {
            get
            {
                return AppInfo.SettingFile.PrintingSettings.CopyCount;
            }
            set
            {
                AppInfo.SettingFile.PrintingSettings.CopyCount = value;
            }
        }
        
        public PageOrientation PrintPreviewPageOrientation
        {
            get
            {
                return AppInfo.SettingFile.PrintingSettings.PageOrientation;
            }
            set
            {
                AppInfo.SettingFile.PrintingSettings.PageOrientation = value;
                RaisePropertyChanged("PrintPreviewPageOrientation");
            }
        }

        public PageMediaSizeName PrintPreviewPageMediaSizeName
        {
            get
            {
                return AppInfo.SettingFile.PrintingSettings.PageMediaSizeName;
            }
            set
            {
                AppInfo.SettingFile.PrintingSettings.PageMediaSizeName = value;
            }
        }
        public double PrintPreviewPageMediaSizeWidth
        {
            get
            {
                return AppInfo.SettingFile.PrintingSettings.PageMediaSizeWidth;
            }
            set
            {
                AppInfo.SettingFile.PrintingSettings.PageMediaSizeWidth = value;
            }
        }

        public double PrintPreviewPageMediaSizeHeight
        {
            get
            {
                return AppInfo.SettingFile.PrintingSettings.PageMediaSizeHeight;
            }
            set
            {
                AppInfo.SettingFile.PrintingSettings.PageMediaSizeHeight = value;
            }
        }

        public string PrintPreviewPageRange
        {
            get
            {
                return AppInfo.SettingFile.PrintingSettings.PageRange;
            }
            set
            {
                AppInfo.SettingFile.PrintingSettings.PageRange = value;
            }
        }

        public double PrintPreviewLeftMargin
        {
            get
            {
                return AppInfo.SettingFile.PrintingSettings.LeftMargin;
            }
            set
            {
                AppInfo.SettingFile.PrintingSettings.LeftMargin = value;
            }
        }

        public double PrintPreviewRightMargin
        {
            get
            {
                return AppInfo.SettingFile.PrintingSettings.RightMargin;
            }
            set
            {
                AppInfo.SettingFile.PrintingSettings.RightMargin = value;
            }
        }

        public double PrintPreviewTopMargin
        {
            get
            {
                return AppInfo.SettingFile.PrintingSettings.TopMargin;
            }
            set
            {
                AppInfo.SettingFile.PrintingSettings.TopMargin = value;
            }
        }

        public double PrintPreviewBottomMargin
        {
            get
            {
                return AppInfo.SettingFile.PrintingSettings.BottomMargin;
            }
            set
            {
                AppInfo.SettingFile.PrintingSettings.BottomMargin = value;
            }
        }

        public double PrintPreviewZoom
        {
            get
            {
                return AppInfo.SettingFile.PrintingSettings.Zoom;
            }
            set
            {
                AppInfo.SettingFile.PrintingSettings.Zoom = value;
                RaisePropertyChanged("PrintPreviewZoom");
            }
        }

        public string PrintPreviewUnit
        {
            get
            {
                return AppInfo.SettingFile.PrintingSettings.Unit;
            }
            set
            {
                AppInfo.SettingFile.PrintingSettings.Unit = value;
                RaisePropertyChanged("PrintPreviewUnit");
            }
        }

        public bool IsPrintPreviewGridVisible
        {
            get
            {
                return AppInfo.SettingFile.PrintingSettings.IsGridVisible;
            }
            set
            {
                AppInfo.SettingFile.PrintingSettings.IsGridVisible = value;
                RaisePropertyChanged("IsPrintPreviewGridVisible");
                RaisePropertyChanged("GridThickness");
            }
        }

        /// <summary>
        /// The grid disappears only when the print preview is shown with its grid hidden. For
        /// example, with the preview visible and IsPrintPreviewGridVisible false the result is 0.0;
        /// in every other case it is the canvas grid thickness from the settings.
        /// </summary>
        public double GridThickness
        {
            get
            {
                if (IsPrintPreviewVisible && !IsPrintPreviewGridVisible)
                {
                    return 0.0;
                }
                return AppInfo.SettingFile.CanvasSettings.GridThickness;
            }
        }

        public bool UseLargeLibraryIcons
        {
            get
            {
                return AppInfo.SettingFile.UserSettings.UseLargeLibraryIcons;
            }
            set
            {
                AppInfo.SettingFile.UserSettings.UseLargeLibraryIcons = value;
                RaisePropertyChanged("UseLargeLibraryIcons");
            }
        }

        /// <summary>
        /// After changing the setting, each LogicalElementVM in the document refreshes its state so
        /// that error markers appear or disappear.
        /// </summary>
        public bool IsValidationEnabled
        {
            get
            {
                return AppInfo.SettingFile.UserSettings.IsValidationEnabled;
            }
            set
            {
                AppInfo.SettingFile.UserSettings.IsValidationEnabled = value;
                RaisePropertyChanged("IsValidationEnabled");

                // Need to invalidate error images on all displayed LogicalElements
                var objectVms = new List<ObjectVM>();
                DocVM.GetAllDescendants(objectVms, child => child is LogicalElementVM);
                objectVms.ForEach(child => child.RefreshState());
            }
        }

        /// <summary>
        /// Dialog service of the host window (set by the host), for dialogs shown from view models.
        /// </summary>
        public DevExpress.Mvvm.IDialogService DialogService { get; set; }

        public LogVM LogVM
        {
            get { return _logVM; }
        }

        public ILogVM Log
        {
            get { return _logVM; }
        }

        public bool CanManipulateDocument
        {
            get { return _canManipulateDocument; }
            set
            {
                _canManipulateDocument = value;
                RaisePropertyChanged("CanManipulateDocument");
            }
        }

        /// <summary>
        /// Created on first read with a null argument and kept afterwards, so this getter never
        /// returns null.
        /// </summary>
        public DeviceInterfaceVM DummyDeviceInterfaceVM
        {
            get
            {
                return _dummyDeviceInterfaceVM ?? (_dummyDeviceInterfaceVM = new DeviceInterfaceVM(null));
            }
        }

        /// <summary>
        /// Entering device interface mode locks the document and disables document manipulation;
        /// leaving it undoes both. This requires DocVM to be set.
        /// </summary>
        public bool IsDeviceInterfaceMode
        {
            get
            {
                return _isDeviceInterfaceMode;
            }
            set
            {
                _isDeviceInterfaceMode = value;

                CanManipulateDocument = !value;
                DocVM.IsLocked = value;
                RaisePropertyChanged("IsDeviceInterfaceMode");
            }
        }

        /// <summary>
        /// Unblocking writes a recovery file at once if one fell due while blocked and the command
        /// can run. Blocking, or setting the same value, writes nothing.
        /// </summary>
        public bool IsAutoRecoveryBlocked
        {
            get
            {
                return _isAutoRecoveryBlocked;
            }
            set
            {
                if (value == _isAutoRecoveryBlocked)
                {
                    return;
                }

                _isAutoRecoveryBlocked = value;

                if (!_isAutoRecoveryBlocked && IsAutoRecoveryPending && AppCommands.CreateAutoRecoveryFileCommand.CanExecute(null))
                {
                    AppCommands.CreateAutoRecoveryFileCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// Set outside this class; it is read when auto-recovery is unblocked to decide whether a
        /// write was held back.
        /// </summary>
        public bool IsAutoRecoveryPending { get; internal set; }

        public bool IsDocPropertiesVisible
        {
            get
            {
                return _isDocPropertiesVisible;
            }
            set
            {
                _isDocPropertiesVisible = value;
                RaisePropertyChanged("IsDocPropertiesVisible");
            }
        }

        /// <summary>
        /// Each assignment also broadcasts a notification so the view can show or hide the
        /// auto-recovery label.
        /// </summary>
        public bool IsCreatingAutoRecovery
        {
            get
            {
                return _isCreatingAutoRecovery;
            }
            set
            {
                _isCreatingAutoRecovery = value;
                RaisePropertyChanged("IsCreatingAutoRecovery");

                Messenger.Default.Send(new NotificationMessage(value ? "ShowAutoRecoveryLabel" : "HideAutoRecoveryLabel"));
            }
        }

        /// <summary>
        /// Plain flag with no change notification.
        /// </summary>
        public bool IsTestingMode
        {
            get
            {
                return _isTestingMode;
            }

            set
            {
                _isTestingMode = value;
            }
        }

        /// <summary>
        /// Created on first read; returns the same dictionary that AddToSlavesLibrary fills.
        /// </summary>
        internal Dictionary<string, string> SlavesLibrary
        {
            get
            {
                if (_slavesLibrary == null)
                {
                    _slavesLibrary = new Dictionary<string, string>();
                }

                return _slavesLibrary;
            }
        }

        /// <summary>
        /// Adds a key only once; a repeated key keeps its first value without throwing. A null key
        /// throws in ContainsKey.
        /// </summary>
        internal void AddToSlavesLibrary(string key, string value)
        {
            if (_slavesLibrary == null)
            {
                _slavesLibrary = new Dictionary<string, string>();
            }

            if (!_slavesLibrary.ContainsKey(key))
            {
                _slavesLibrary.Add(key, value);
            }
        }

        internal Dictionary<string, string> ProfilesLibrary
        {
            get
            {
                if (_profilesLibrary == null)
                {
                    _profilesLibrary = new Dictionary<string, string>();
                }

                return _profilesLibrary;
            }
        }

        /// <summary>
        /// First value for a key wins; later calls with the same key are ignored.
        /// </summary>
        internal void AddToProfilesLibrary(string key, string value)
        {
            if (_profilesLibrary == null)
            {
                _profilesLibrary = new Dictionary<string, string>();
            }

            if (!_profilesLibrary.ContainsKey(key))
            {
                _profilesLibrary.Add(key, value);
            }
        }

        internal Dictionary<string, IEnumerable<Tuple<string, string>>> ProfilesProperties
        {
            get
            {
                if (_profilesProperties == null)
                {
                    _profilesProperties = new Dictionary<string, IEnumerable<Tuple<string, string>>>();
                }

                return _profilesProperties;
            }
        }

        /// <summary>
        /// Keeps the first sequence stored for a key; the sequence is stored as given and is not
        /// enumerated here.
        /// </summary>
        internal void AddToProfilesProperties(string key, IEnumerable<Tuple<string, string>> value)
        {
            if (_profilesProperties == null)
            {
                _profilesProperties = new Dictionary<string, IEnumerable<Tuple<string, string>>>();
            }

            if (!_profilesProperties.ContainsKey(key))
            {
                _profilesProperties.Add(key, value);
            }
        }

        internal Dictionary<string, string> MapToLoadProfiles
        {
            get
            {
                if (_mapToLoadProfiles == null)
                {
                    _mapToLoadProfiles = new Dictionary<string, string>();
                }

                return _mapToLoadProfiles;
            }
        }

        /// <summary>
        /// The map is keyed by the definition path, and a second functional path for the same
        /// definition is ignored.
        /// </summary>
        internal void AddProfileAndFunctional(string defPath, string functionalPath)
        {
            if (_mapToLoadProfiles == null)
            {
                _mapToLoadProfiles = new Dictionary<string, string>();
            }

            if (!_mapToLoadProfiles.ContainsKey(defPath))
            {
                _mapToLoadProfiles.Add(defPath, functionalPath);
            }
        }

        /// <summary>
        /// True only when a document, its active scheme and that scheme's active sheet all exist.
        /// </summary>
        public bool IsAnyActiveSheet()
        {
            if (DocVM != null && DocVM.ActiveSchemeVM != null
                && DocVM.ActiveSchemeVM.ActiveSheetVM != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True when the document has a logical tree with at least one real master device.
        /// </summary>
        public bool IsAnyRealMaster()
        {
            if (DocVM != null && DocVM.LogicalTreeVM != null
                && DocVM.LogicalTreeVM.RealMasterDevicesVM.Any())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Subscribers see every key first; Escape then also cancels the current action mode.
        /// </summary>
        public void InvokeKeyPressedEvent(Key key)
        {
            KeyPressed(this, new KeyPressedEventArgs() { KeyPressed = key });

            if (key == Key.Escape)
            {
                AppCommands.CancelActionModeCommand.Execute(null);
            }
        }

        /// <summary>
        /// Reading DummyDeviceInterfaceVM creates the dummy if it does not exist yet, so the check
        /// passes. After it, each real master's device interface is destroyed, which requires a
        /// document with a logical tree.
        /// </summary>
        public void DestroyDeviceInterfaces()
        {
            if (DummyDeviceInterfaceVM != null)
            {
                DummyDeviceInterfaceVM.Destroy();
            }

            foreach (var device in DocVM.LogicalTreeVM.RealMasterDevicesVM)
            {
                device.DeviceInterfaceVM.Destroy();
            }
        }

        /// <summary>
        /// Ctrl is checked before Shift, so holding both gives Reverse. Shift alone gives Add, and
        /// neither gives Normal.
        /// </summary>
        private SelectionModes GetSelectionMode()
        {
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                return SelectionModes.Reverse;
            }
            else if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                return SelectionModes.Add;
            }

            return SelectionModes.Normal;
        }

        /// <summary>
        /// Forwards a language change to the document and the library so both can refresh their
        /// localized texts.
        /// </summary>
        private void EventLanguageChanged(object sender, EventArgs e)
        {
            if (DocVM != null)
            {
                DocVM.OnLanguageChanged();
            }

            if (LibraryVM != null)
            {
                LibraryVM.OnLanguageChanged();
            }
        }

        /// <summary>
        /// Runs for every CurrentUser assignment. It refreshes the document's rights-related
        /// bindings and IsAdminLoggedIn, then passes the new user, possibly null, to the document.
        /// </summary>
        private void OnUserChanged(object sender, EventArgs eventArgs)
        {
            DocVM.RaisePropertyChangedPublic("CanRead");
            DocVM.RaisePropertyChangedPublic("CanWrite");
            DocVM.RaisePropertyChangedPublic("CanLink");
            DocVM.RaisePropertyChangedPublic("Title");

            RaisePropertyChanged("IsAdminLoggedIn");

            DocVM.OnCurrentUserChanged(CurrentUser);
        }

        /// <summary>
        /// A dirty document starts the timer, creating it on first use; a clean one stops it if it
        /// is running. Once created, the timer keeps its own interval, so later changes to
        /// PropertiesProvider.AutoRecoveryInterval do not reach it; only ChangeAutoRecoveryInterval
        /// does.
        /// </summary>
        public void ToggleAutoRecoveryTimer(bool isDocumentDirty)
        {
            if (isDocumentDirty)
            {
                if (_autoRecoveryTimer == null)
                {
                    // The interval is read in minutes, and ticks run at background priority on the
                    // application's dispatcher, so they are handled on the UI thread.
                    _autoRecoveryTimer = new DispatcherTimer(new TimeSpan(0, 0,
                        PropertiesProvider.AutoRecoveryInterval, 0), DispatcherPriority.Background,
                        AutoRecoveryTimer_OnTick, Application.Current.Dispatcher);
                }

                if (!_autoRecoveryTimer.IsEnabled)
                {
                    _autoRecoveryTimer.Start();
                }
            }
            else if (_autoRecoveryTimer != null && _autoRecoveryTimer.IsEnabled)
            {
                _autoRecoveryTimer.Stop();
            }
        }
        /// <summary>
        /// Each tick writes a recovery file only if auto-recovery is switched on and the command
        /// allows it at that moment; otherwise the tick passes without effect.
        /// </summary>
        private static void AutoRecoveryTimer_OnTick(object sender, EventArgs eventArgs)
        {
            if (!PropertiesProvider.IsAutoRecovery)
            {
                // Do nothing
                return;
            }

            if (AppCommands.CreateAutoRecoveryFileCommand.CanExecute(null))
            {
                AppCommands.CreateAutoRecoveryFileCommand.Execute(null);
            }
        }

        /// <summary>
        /// Values below one minute are raised to one, so 0 or -5 both give a 1-minute interval. If
        /// no timer exists yet, nothing changes here.
        /// </summary>
        public void ChangeAutoRecoveryInterval(int minutes)
        {
            if (minutes < 1)
            {
                // Minimal allowed value is 1 minute
                minutes = 1;
            }

            if (_autoRecoveryTimer != null)
            {
                _autoRecoveryTimer.Interval = new TimeSpan(0, 0, minutes, 0);
            }
        }

        /// <summary>
        /// Created on first read; AfterSave empties it but keeps the instance.
        /// </summary>
        public Dictionary<string, List<string>> ProfilesInSlavesLibrary
        {
            get
            {
                if (_profilesInSlavesLibrary == null)
                {
                    _profilesInSlavesLibrary = new Dictionary<string, List<string>>();
                }

                return _profilesInSlavesLibrary;
            }
        }

        public JalsanorTopologyM JalsanorTopologyM { get; internal set; }

        /// <summary>
        /// The index is keyed by profile id, the reverse of the parameter order, and the first
        /// slave path stored for an id is kept.
        /// </summary>
        internal void AddProfileToDictionary(string slavePath, string prfileId)
        {
            if (_profilesDictionary == null)
            {
                _profilesDictionary = new Dictionary<string, string>();
            }

            if (!_profilesDictionary.ContainsKey(prfileId))
            {
                _profilesDictionary.Add(prfileId, slavePath);
            }
        }

        /// <summary>
        /// Returns null when nothing has been indexed yet or the id is unknown.
        /// </summary>
        internal string GetSlavePathByProfileId(string profileId)
        {
            if (_profilesDictionary == null || !_profilesDictionary.ContainsKey(profileId))
            {
                return null;
            }

            return _profilesDictionary[profileId];
        }

        /// <summary>
        /// Empties the profile index, the profiles-in-slaves cache and the slave and profile
        /// libraries. The load map and the profile properties are left as they are, and the
        /// dictionaries stay allocated for reuse.
        /// </summary>
        public void AfterSave()
        {
            if (_profilesDictionary != null)
            {
                _profilesDictionary.Clear();
            }

            if (_profilesInSlavesLibrary != null)
            {
                _profilesInSlavesLibrary.Clear();
            }

            if (_slavesLibrary != null)
            {
                _slavesLibrary.Clear();
            }

            if (_profilesLibrary != null)
            {
                _profilesLibrary.Clear();
            }
        }
    }
}
