/*
 * Backs a settings dialog. The constructor snapshots each current setting from PropertiesProvider,
 * SettingFile, the localization manager and ThemeManager into _old fields. It also builds
 * collection views whose selection changes for language, theme, save-document mode and device
 * group are pushed to the running application at once. Paths, proxy, update and auto-recovery
 * values are only held in properties. Ok and Cancel both send a CloseView message; ClosingWindow
 * then either writes everything back and saves, or restores the snapshots. After an Ok close,
 * ClosedWindow offers to move the open document to a changed device group.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Xml;
using DevExpress.Xpf.Core;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using SafePLC;
using static SafePLC.AppInfo;
using SafePLC.Core;
using Commands = SafePLC.Core.Commands;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.ViewModel;
using SafePLCBase.Core.Utilities;
using SafePLCBase.Interfaces;
using MessageBox = System.Windows.MessageBox;

namespace SafePLCApp.MVVM.ViewModel
{
    public class SettingsVM : ViewModelBase
    {
        #region Constructor

        public SettingsVM()
        {
            #region language

            // Captured before anything is wired, so the cancel branch of ClosingWindow can restore
            // the culture after live selection changes.
            _oldCultureName = SafePlcApi.Current.LocalizationMgr.CurrentCultureName;

            Languages = CollectionViewSource.GetDefaultView(LocalizationMgr.GetSupportedLocalizations());

            // Matching relies on CultureInfo equality with the supported items; if none matches,
            // the view has no current item.
            Languages.MoveCurrentTo(new CultureInfo(SafePlcApi.Current.LocalizationMgr.CurrentCultureName));
            // Each selection handler is attached only after the initial MoveCurrentTo, so
            // preselecting the stored value does not write it back.
            Languages.CurrentChanged += (s, e) =>
            {
                // A null current item is ignored, so the culture name is never set from an empty
                // selection.
                if (Languages.CurrentItem != null)
                    SafePlcApi.Current.LocalizationMgr.CurrentCultureName = Languages.CurrentItem.ToString();
            };

            #endregion language

            #region theme

            _oldThemeName = ThemeManager.ApplicationThemeName;

            var themesContainer = new List<Theme>(Theme.Themes.Count);
            // Two theme names are left out of the list offered to the user.
            themesContainer.AddRange(
                Theme.Themes.Where(theme => theme.Name != "Office2013" && theme.Name != "VS2010"));

            Themes = CollectionViewSource.GetDefaultView(themesContainer);

            // If the active theme is not in the filtered list, for example one of the two excluded
            // names, the selection falls back to Theme.Default.
            bool res = Themes.MoveCurrentTo(Theme.FindTheme(ThemeManager.ApplicationThemeName));
            if (!res)
            {
                Themes.MoveCurrentTo(Theme.Default);
            }

            // The theme switches application-wide as soon as it is picked; cancel restores
            // _oldThemeName.
            Themes.CurrentChanged += (s, e) => ThemeManager.ApplicationThemeName = ((Theme)Themes.CurrentItem).Name;

            #endregion theme

            #region gridSize

            _oldGridSize = PropertiesProvider.CanvasCurrentSquareSize;

            GridSizesMultipliers = CollectionViewSource.GetDefaultView(Constants.GridSizesMultipliers);

            // The multiplier chosen here reaches PropertiesProvider only in ClosingWindow after
            // Ok.
            GridSizesMultipliers.MoveCurrentTo(PropertiesProvider.CanvasCurrentGridMultiplier);
            GridSizesMultipliers.CurrentChanged += GridSizesOnCurrentChanged;

            #endregion gridSize

            _oldSaveDocumentSetting = PropertiesProvider.SaveDocumentSetting;

            // ByDocId is kept out of the choices shown.
            IEnumerable<SaveDocumentSetting> settinfValues =
                SafePLCBase.Core.Utilities.Utils.GetValuesOfEnum<SaveDocumentSetting>().
                    Where(e => e != SaveDocumentSetting.ByDocId);

            var conv = new MVVM.Converters.SaveDocumentSettingToStringConverter();
            // Each option becomes an anonymous pair of the enum Value and the converter's display
            // Name; the view holds these pairs, not bare enum values.
            var settings =
                    settinfValues.Select(
                        en =>
                        new { Value = en, Name = conv.Convert(en, null, null, null) });

            SaveDocumentSettings = CollectionViewSource.GetDefaultView(settings);
            // The query is enumerated again here, giving new anonymous objects, so finding the
            // view's item relies on anonymous types comparing by member values.
            SaveDocumentSettings.MoveCurrentTo(settings.FirstOrDefault(w=>Equals(w.Value,_oldSaveDocumentSetting)));
            SaveDocumentSettings.CurrentChanged += SaveDocumentSettingsOnCurrentChanged;

            #region devGroup

            this._oldDeviceGroupSetting = PropertiesProvider.DeviceGroupSetting;

            var devDefinitions = SafePlcApi.Current.DeviceGroupDefinitions;

            // A null or empty definitions map is replaced by one Default entry, so the view always
            // has an item to select.
            if (devDefinitions == null)
            {
                devDefinitions = new Dictionary<string, string>();
            }

            if (!devDefinitions.Any())
                devDefinitions.Add("Default", "IDS_Device_Group_Default");

            this.DeviceGroupSettings = CollectionViewSource.GetDefaultView(devDefinitions);

            // Selects the pair whose key equals the stored setting; otherwise the first pair is
            // selected, e.g. a stored key missing from the map selects the first entry.
            var currentItem = devDefinitions.Any(p => p.Key == _oldDeviceGroupSetting)
                ? devDefinitions.First(p => p.Key == _oldDeviceGroupSetting)
                : devDefinitions.FirstOrDefault();
            DeviceGroupSettings.MoveCurrentTo(currentItem);


            DeviceGroupSettings.CurrentChanged += this.DeviceGroupSettingsOnCurrentChanged;

            #endregion

            // The working path fields start from the stored values; the _old copies drive the
            // cancel restore and the library-changed notice.
            _oldPathUserGroups = PropertiesProvider.PathUserGroups;
            _oldPathUserDecProfiles = PropertiesProvider.PathUserComplexProfiles;
            _oldPathLibrary = PropertiesProvider.LibraryNewDocumentFullPath;

            _pathUserGroups = _oldPathUserGroups;
            _pathUserDecProfiles = _oldPathUserDecProfiles;
            _pathLibrary = _oldPathLibrary;

            _oldSaveCompilationOutputToLogFile = PropertiesProvider.SaveCompilationOutputToLogFile;
            SaveCompilationOutputToLogFile = _oldSaveCompilationOutputToLogFile;
            #region check for updates
            _oldCheckForUpdates = PropertiesProvider.CheckForUpdates;
            CheckForUpdates = _oldCheckForUpdates;

            _oldProxyServerAddress = PropertiesProvider.ProxyServerAddress;
            ProxyServerAddress = _oldProxyServerAddress;
            _oldProxyServerAddress = PropertiesProvider.ProxyServerAddress;
            ProxyServerAddress = _oldProxyServerAddress;

            _oldProxyServerPort = PropertiesProvider.ProxyServerPort;
            ProxyServerPort = _oldProxyServerPort;

            _oldProxyUsername = PropertiesProvider.ProxyUsername;
            ProxyUsername = _oldProxyUsername;

            // With no stored update address, a built-in default is written into the provider
            // before it is snapshotted.
            if (PropertiesProvider.UpdateAddress == "")
                PropertiesProvider.UpdateAddress = "http://updates.example/cat?lang=de&produkt=PRODUCT_ID";

            _oldUpdateAddress = PropertiesProvider.UpdateAddress;
            UpdateAddress = _oldUpdateAddress;

            // Keeps the stored proxy password so the cancel branch can write it back into
            // SettingFile.UserSettings.
            PropertiesProvider.ProxyPasswordOld = SettingFile.UserSettings.ProxyPassword;
            #endregion check for updates

            _oldSaveConfigurationToBinaryFiles = PropertiesProvider.SaveConfigurationToBinaryFiles;
            SaveConfigurationToBinaryFiles = _oldSaveConfigurationToBinaryFiles;

            // The chained assignment sets the property, raising change notification, and stores
            // the same value as the snapshot.
            _oldIsAutoRecovery = IsAutoRecovery = PropertiesProvider.IsAutoRecovery;
            _oldAutoRecoveryInterval = AutoRecoveryInterval = PropertiesProvider.AutoRecoveryInterval;

            #region Commands

            // ClosingWindow takes CancelEventArgs so it can keep the window open when a folder
            // cannot be created.
            WindowClosingCommand = new RelayCommand<CancelEventArgs>(ClosingWindow);
            WindowClosedCommand = new RelayCommand(ClosedWindow);

            CancelCommand = new RelayCommand(Cancel);
            OkCommand = new RelayCommand(Ok);

            // Both commands take the target property name as parameter; only the names handled in
            // their switch statements have any effect.
            ResetPathCommand = new RelayCommand<string>(ResetPathToDefault);
            SelectFolderDialogCommand = new RelayCommand<string>(SelectFolderDialog);
            this.SelectLibraryPathCommand = new RelayCommand(SelectLibraryPathExecute);
            #endregion Commands
        }

        #endregion Constructor

        #region Fields

        /// <summary>
        /// Snapshots taken in the constructor, used to roll back on cancel or to detect changes
        /// after Ok.
        /// </summary>
        private readonly string
            _oldCultureName;

        private readonly string _oldThemeName;
        private readonly bool _oldSaveCompilationOutputToLogFile;
        private readonly bool _oldSaveConfigurationToBinaryFiles;
        private readonly bool _oldIsAutoRecovery;
        private readonly int _oldAutoRecoveryInterval;
        private readonly double _oldGridSize;
        private readonly string _oldPathUserGroups;
        private readonly string _oldPathUserDecProfiles;
        private readonly string _oldPathLibrary;
        private readonly SaveDocumentSetting _oldSaveDocumentSetting;
        private readonly string _oldDeviceGroupSetting;

        /// <summary>
        /// Set by Ok and read while closing to choose between applying and rolling back; it is
        /// cleared again if folder creation fails.
        /// </summary>
        private bool _okClicked;
        #region check for updates
        private readonly bool _oldCheckForUpdates;
        private string _oldProxyServerAddress;
        private string _oldProxyServerPort;
        private string _oldProxyUsername;
        private string _oldProxyPassword;
        private string _oldUpdateAddress;
        #endregion check for updates

        /// <summary>
        /// Working copies behind the bound path properties; they reach PropertiesProvider only in
        /// ClosingWindow after Ok.
        /// </summary>
        private string _pathUserGroups;
        private string _pathUserDecProfiles;
        private string _pathLibrary;

        #endregion Fields

        #region Commands properties
        public RelayCommand<CancelEventArgs> WindowClosingCommand { get; private set; }
        public RelayCommand WindowClosedCommand { get; private set; }

        public RelayCommand CancelCommand { get; private set; }
        public RelayCommand OkCommand { get; private set; }

        public RelayCommand<string> ResetPathCommand { get; private set; }
        public RelayCommand<string> SelectFolderDialogCommand { get; private set; }

        public RelayCommand SelectLibraryPathCommand { get; private set; }
        #endregion Commands properties

        #region properties

        public ICollectionView Languages { get; private set; }
        public ICollectionView Themes { get; private set; }
        public ICollectionView GridSizesMultipliers { get; private set; }
        public ICollectionView SaveDocumentSettings { get; private set; }
        public ICollectionView DeviceGroupSettings { get; private set; }

        /// <summary>
        /// These plain properties raise no change notification; they are filled in the constructor
        /// and read back when closing.
        /// </summary>
        public bool SaveCompilationOutputToLogFile { get; set; }
        #region check for updates
        public bool CheckForUpdates { get; set; }
        public string ProxyServerAddress { get; set; }
        public string ProxyServerPort { get; set; }
        public string ProxyUsername { get; set; }

        public string UpdateAddress { get; set; }
        #endregion check for updates
        public bool SaveConfigurationToBinaryFiles { get; set; }

        public string PathUserGroups
        {
            get { return _pathUserGroups; }

            set
            {
                _pathUserGroups = value;
                RaisePropertyChanged("PathUserGroups");
            }
        }

        public string PathUserComplexProfiles
        {
            get { return _pathUserDecProfiles; }

            set
            {
                _pathUserDecProfiles = value;
                RaisePropertyChanged("PathUserComplexProfiles");
            }
        }

        public string PathLibrary
        {
            get { return _pathLibrary; }

            set
            {
                // A path rejected by OnLibraryPathChange leaves the old value and raises nothing;
                // an accepted one also refreshes the description.
                if (!OnLibraryPathChange(value))
                    return;

                _pathLibrary = value;
                RaisePropertyChanged("PathLibrary");
                RaisePropertyChanged("LibraryDescriptionContent");
            }
        }

        public FrameworkElement LibraryDescriptionContent
        {
            // Each read re-parses the library description and can show a message box.
            get { return GetLibraryDescriptionContent(PathLibrary); }
        }

        public int AutoRecoveryInterval { get; set; }

        public bool IsAutoRecovery
        {
            get { return _isAutoRecovery; }

            set
            {
                _isAutoRecovery = value;
                RaisePropertyChanged("IsAutoRecovery");
            }
        }

        #endregion properties

        #region private selection processes

        private void GridSizesOnCurrentChanged(object sender, EventArgs eventArgs)
        {
        }

        private void SaveDocumentSettingsOnCurrentChanged(object sender, EventArgs e)
        {
            // The cast to IEnumerable<object> works by covariance because the anonymous items are
            // reference types.
            var collection = SaveDocumentSettings.SourceCollection as IEnumerable<object>;
            var item = collection != null ? collection.FirstOrDefault(i => i.Equals(SaveDocumentSettings.CurrentItem)) : null;

            if (item!=null)
                PropertiesProvider.SaveDocumentSetting = (SaveDocumentSetting)SafePLCBase.Core.Utilities.Utils.GetValueOfProperty<object>(item, "Value");
        }

        private void DeviceGroupSettingsOnCurrentChanged(object sender, EventArgs e)
        {
            if (DeviceGroupSettings.CurrentItem != null)
                PropertiesProvider.DeviceGroupSetting = ((KeyValuePair<string, string>)DeviceGroupSettings.CurrentItem).Key;
        }

        #endregion private selection processes

        #region Command Routines

        private bool _isAutoRecovery;

        private void ClosedWindow()
        {
            // Acts only after an Ok close while a document is open.
            if (_okClicked && SafePlcApi.Current.Main.Document != null)
            {
                if (_oldDeviceGroupSetting != PropertiesProvider.DeviceGroupSetting)
                {
                    var groupId = SafePlcApi.Current.Main.Document.DeviceGroupId;

                    // If the document already uses the newly stored group, only a notice is shown;
                    // otherwise the user is asked whether to switch the document.
                    if (PropertiesProvider.DeviceGroupSetting != groupId)
                    {

                        var msg = SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Device_Group_Changed_Settings", "IDS_Attention",
                            MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (msg == MessageBoxResult.Yes)
                        {
                            // Runs ChangeDevGroupCommand with the new group key only after Yes and
                            // only when the command allows it.
                            if (Commands.Commands.ChangeDevGroupCommand.CanExecute(PropertiesProvider.DeviceGroupSetting))
                                Commands.Commands.ChangeDevGroupCommand.Execute(PropertiesProvider.DeviceGroupSetting);
                        }
                        
                    }

                    else SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Device_Group_Changed", "IDS_Attention",
                        MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    
                }
            }
        }

        private void ClosingWindow(CancelEventArgs args)
        {
            if (_okClicked)
            {
                // The culture is already live; this only tells the user about the change.
                if (_oldCultureName != SafePlcApi.Current.LocalizationMgr.CurrentCultureName)
                    SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Settings_Language_Changed", "IDS_Attention",
                        MessageBoxButton.OK, MessageBoxImage.Asterisk);

                // Folders are created before anything is saved; on failure the close is cancelled
                // and _okClicked reset, so a later close without Ok rolls back instead.
                try
                {
                    if (!string.IsNullOrEmpty(PathUserGroups) && !Directory.Exists(PathUserGroups))
                        Directory.CreateDirectory(PathUserGroups);

                    if (!string.IsNullOrEmpty(PathUserComplexProfiles) && !Directory.Exists(PathUserComplexProfiles))
                        Directory.CreateDirectory(PathUserComplexProfiles);

                    // Only the parent folder of the library path is created, e.g. C:\Lib\a.slp
                    // creates C:\Lib.
                    if (!string.IsNullOrEmpty(Path.GetDirectoryName(PathLibrary)) && !Directory.Exists(Path.GetDirectoryName(PathLibrary)))
                        Directory.CreateDirectory(Path.GetDirectoryName(PathLibrary));
                }
                catch (Exception ex)
                {
                    SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(
                        ex.Message, "IDS_Error", MessageBoxButton.OK, MessageBoxImage.Error);

                    args.Cancel = true;
                    _okClicked = false;
                    return;
                }

                if (PathLibrary != _oldPathLibrary)
                    SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Library_Path_Changed", "IDS_Attention",
                        MessageBoxButton.OK, MessageBoxImage.Asterisk);

                // Culture and theme were applied live, so they are only persisted here.
                SettingFile.MainSettings.CurrentCulture = SafePlcApi.Current.LocalizationMgr.CurrentCultureName;
                SettingFile.MainSettings.CurrentTheme = ThemeManager.ApplicationThemeName;
                PropertiesProvider.CanvasCurrentGridMultiplier = (double)GridSizesMultipliers.CurrentItem;
                PropertiesProvider.PathUserGroups = PathUserGroups;
                PropertiesProvider.PathUserComplexProfiles = PathUserComplexProfiles;
                if (PropertiesProvider.LibraryNewDocumentFullPath != PathLibrary) PropertiesProvider.LibraryNewDocumentFullPath = PathLibrary;

                PropertiesProvider.SaveCompilationOutputToLogFile = SaveCompilationOutputToLogFile;

                PropertiesProvider.SaveConfigurationToBinaryFiles = SaveConfigurationToBinaryFiles;
                PropertiesProvider.IsAutoRecovery = IsAutoRecovery;
                PropertiesProvider.AutoRecoveryInterval = AutoRecoveryInterval;

                #region check for updates
                PropertiesProvider.CheckForUpdates = CheckForUpdates;
                PropertiesProvider.ProxyServerAddress = ProxyServerAddress;
                PropertiesProvider.ProxyServerPort = ProxyServerPort;
                PropertiesProvider.ProxyUsername = ProxyUsername;
                // Takes whatever password UserSettings holds at this point as the new value.
                PropertiesProvider.ProxyPasswordNew = SettingFile.UserSettings.ProxyPassword;
                PropertiesProvider.UpdateAddress = UpdateAddress;
                #endregion check for updates

                // Persists everything written above in one step.
                PropertiesProvider.SaveSettings();
            }
            else
            {
                // Rolls back the values that were pushed live or changed during the dialog; the
                // grid multiplier and proxy fields were never written, so they need no restore.
                SafePlcApi.Current.LocalizationMgr.CurrentCultureName = _oldCultureName;
                ThemeManager.ApplicationThemeName = _oldThemeName;
                PropertiesProvider.PathUserGroups = _oldPathUserGroups;
                PropertiesProvider.PathUserComplexProfiles = _oldPathUserDecProfiles;
                if (PropertiesProvider.LibraryNewDocumentFullPath != _oldPathLibrary) PropertiesProvider.LibraryNewDocumentFullPath = _oldPathLibrary;

                PropertiesProvider.SaveDocumentSetting = _oldSaveDocumentSetting;
                PropertiesProvider.SaveCompilationOutputToLogFile = _oldSaveCompilationOutputToLogFile;
                PropertiesProvider.SaveConfigurationToBinaryFiles = _oldSaveConfigurationToBinaryFiles;
                PropertiesProvider.DeviceGroupSetting = _oldDeviceGroupSetting;

                PropertiesProvider.IsAutoRecovery = _oldIsAutoRecovery;
                PropertiesProvider.AutoRecoveryInterval = _oldAutoRecoveryInterval;

                // Puts back the password captured in the constructor.
                SettingFile.UserSettings.ProxyPassword = PropertiesProvider.ProxyPasswordOld;
            }

            // Not reached when folder creation cancels the close, because that path returns early.
            GridSizesMultipliers.CurrentChanged -= GridSizesOnCurrentChanged;
            SaveDocumentSettings.CurrentChanged -= SaveDocumentSettingsOnCurrentChanged;
        }

        /// <summary>
        /// Closing goes through the messenger; with _okClicked still false, ClosingWindow rolls
        /// back.
        /// </summary>
        private void Cancel()
        {
            Messenger.Default.Send(new NotificationMessage("CloseView"));
        }

        private void Ok()
        {
            // Must be set before the message, because closing reads it synchronously to decide
            // whether to apply.
            _okClicked = true;
            Messenger.Default.Send(new NotificationMessage("CloseView"));
        }

        private void ResetPathToDefault(string forPathProperty)
        {
            switch (forPathProperty)
            {
                case "PathUserGroups":
                    // The default is written to the provider at once and copied into the bound
                    // property; a later cancel restores the snapshot.
                    PropertiesProvider.PathUserGroups = PropertiesProvider.DefaultPathUserGroups;
                    PathUserGroups = PropertiesProvider.PathUserGroups;
                    break;

                case "PathUserComplexProfiles":
                    PropertiesProvider.PathUserComplexProfiles = PropertiesProvider.DefaultPathUserComplexProfiles;
                    PathUserComplexProfiles = PropertiesProvider.PathUserComplexProfiles;
                    break;
                case "PathLibrary":
                    // Clears the stored library path and reads the provider value back rather than
                    // assuming null; the PathLibrary setter then validates it.
                    PropertiesProvider.LibraryNewDocumentFullPath = null;
                    PathLibrary = PropertiesProvider.LibraryNewDocumentFullPath;
                    break;
            }
        }

        private void SelectFolderDialog(string forPathProperty)
        {
            string path = null;
            switch (forPathProperty)
            {
                case "PathUserGroups":
                    path = PathUserGroups;
                    break;

                case "PathUserComplexProfiles":
                    path = PathUserComplexProfiles;
                    break;
            }

            using (var folderDialod = new System.Windows.Forms.FolderBrowserDialog())
            {
                // The dialog opens at the current folder of the chosen property; any other
                // parameter opens it without a preset path and the result is not used.
                if (path != null) folderDialod.SelectedPath = path;
                folderDialod.Description = LocalizationMgr.GetString("IDS_Select_Folder", true);
                if (folderDialod.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    switch (forPathProperty)
                    {
                        case "PathUserGroups":
                            PathUserGroups = folderDialod.SelectedPath;
                            break;

                        case "PathUserComplexProfiles":
                            PathUserComplexProfiles = folderDialod.SelectedPath;
                            break;
                    }
                }
            }
        }

        private void SelectLibraryPathExecute()
        {
            string fullFilePath = ShowOpenLibraryDialog();

            if (!string.IsNullOrEmpty(fullFilePath))
            {
                // A picked .sfl file stands for its containing folder, e.g. D:\Libs\x.sfl becomes
                // D:\Libs; any other pick is used as the full path.
                if (Path.GetExtension(fullFilePath).Contains(LibraryFileExtension.sfl.ToString()))
                    PathLibrary = Path.GetDirectoryName(fullFilePath);
                else
                    PathLibrary = fullFilePath;
            }
        }

        private string ShowOpenLibraryDialog()
        {
            string defFileName = string.Empty;
            string initDir = string.Empty;

            // When PathLibrary is an existing file, the dialog opens in its folder with that file
            // preselected; otherwise no file is preselected.
            if (!string.IsNullOrEmpty(PathLibrary))
            {
                if (Directory.Exists(Path.GetDirectoryName(PathLibrary))) initDir = Path.GetDirectoryName(PathLibrary);
                if (File.Exists(PathLibrary)) defFileName = Path.GetFileName(PathLibrary);
            }

            var dialog = new OpenFileDialog
            {
                Title = LocalizationMgr.GetString("IDS_Select_Library", true),
                DefaultExt = !string.IsNullOrEmpty(defFileName) ? Path.GetExtension(defFileName) : string.Format(".{0}", LibraryFileExtension.slp),
                Filter = SafePLCBase.Core.Utilities.Utils.GetExportLibraryFilterString(true),
                InitialDirectory = initDir,
                FileName = defFileName
            };

            bool? dialogResult = dialog.ShowDialog();

            // Returns null when the dialog is cancelled or closed without a choice.
            return dialogResult != null && (bool)dialogResult ? dialog.FileName : null;
        }

        private FrameworkElement GetLibraryDescriptionContent(string fileFullPath)
        {
            if (string.IsNullOrEmpty(fileFullPath) || !(File.Exists(fileFullPath) || Directory.Exists(fileFullPath)))
                return null;

            var brandId = "";
            string descriptionText = PublicUtils.GetLibraryDescriptionXamlText(fileFullPath, ref brandId);

            // A non-empty brandId is shown as the message and no description is built.
            if (!string.IsNullOrEmpty(brandId))
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(brandId);
                return null;
            }

            #region try read XAML description

            try
            {
                // Description XAML is parsed only after passing the element and namespace filter
                // below; parse errors are written to the console and give null.
                if (!IsDescriptionXamlAllowed(descriptionText))
                    return null;

                return XamlReader.Parse(descriptionText) as FrameworkElement;
            }
            catch (XamlParseException ex)
            {
                Console.WriteLine(@"XamlParseException: {0}", ex.Message);
            }
            catch (XmlException ex)
            {
                Console.WriteLine(@"XmlException: {0}", ex.StackTrace);
            }
            catch (Exception ex)
            {
                Console.WriteLine(@"Exception: {0}", ex.StackTrace);
            }

            #endregion try read XAML description

            return null;
        }

        /// <summary>
        /// Element names refused by IsDescriptionXamlAllowed; property elements count by the part
        /// before the dot.
        /// </summary>
        private static readonly string[] DescriptionBlockedElements =
            { "ObjectDataProvider", "XmlDataProvider", "Frame", "WebBrowser", "ResourceDictionary" };

        /// <summary>
        /// Every element must be in the WPF presentation namespace and not be a blocked type, and
        /// every xmlns declaration may map only to the presentation or XAML namespace. For example,
        /// x:Code fails the namespace check, while an x:Name attribute is allowed. Malformed XML
        /// makes XmlReader throw, and the caller then returns null.
        /// </summary>
        private static bool IsDescriptionXamlAllowed(string xaml)
        {
            const string presentationNs = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
            const string xamlNs = "http://schemas.microsoft.com/winfx/2006/xaml";
            const string xmlnsNs = "http://www.w3.org/2000/xmlns/";

            using (var reader = XmlReader.Create(new StringReader(xaml)))
            {
                while (reader.Read())
                {
                    if (reader.NodeType != XmlNodeType.Element)
                        continue;
                    if (reader.NamespaceURI != presentationNs)
                        return false;
                    // Frame.Content splits to Frame, so property elements of a blocked type are
                    // refused too.
                    if (DescriptionBlockedElements.Contains(reader.LocalName.Split('.')[0]))
                        return false;

                    while (reader.MoveToNextAttribute())
                    {
                        if (reader.NamespaceURI == xmlnsNs)
                        {
                            if (reader.Value != presentationNs && reader.Value != xamlNs)
                                return false;
                        }
                    }
                    // Moves the reader back from the last attribute to its element before the next
                    // Read.
                    reader.MoveToElement();
                }
            }
            return true;
        }

        private bool OnLibraryPathChange(string newValue)
        {
            string ids = null;

            string libName;
            string libVer;
            string libCreationDate;
            bool libExported;

            // The parsed details are discarded; this call and the branding check both receive ids
            // by reference, and whatever text it holds afterwards is shown once.
            PublicUtils.ParseLibraryInfo(newValue, PropertiesProvider.LibraryInfoPath,
                out libName, out libVer, out libCreationDate, out libExported, out _, out _, out _, out _, out _, out _, out _, out _, out _, ref ids);

            bool valid = PublicUtils.ValidateLibraryBranding(newValue, ref ids);

            if (!string.IsNullOrEmpty(ids))
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(ids, "IDS_Library_Ids_Error_Title", MessageBoxButton.OK, MessageBoxImage.Error);

            // Only the branding check decides whether the new library path is accepted.
            return valid;
        }

        #endregion Command Routines
    }
}
