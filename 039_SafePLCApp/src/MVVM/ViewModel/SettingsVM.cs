/*
 * Backs the settings dialog. The constructor snapshots every editable setting, then builds
 * collection views for language, theme, grid multiplier, save-document mode and device group.
 * Changes to language, theme, save-document mode and device group go straight into the live
 * settings, so the UI previews them at once. The other values stay in the view model until the
 * dialog closes. Ok sets a flag before asking the view to close. ClosingWindow then either writes
 * and saves everything or restores the snapshots, and ClosedWindow asks about device-group and
 * language follow-ups.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using DevExpress.Xpf.Core;
using Microsoft.Win32;
using NBug;
using SafePLC;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.View;
using SafePLCApp.MVVM.Converters;
using SafePLC.Core;
using SafePLC.Core.Commands;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.ViewModel;
using SafePLCBase.Core.Utilities;
using SafePLCBase.Interfaces;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System.Windows.Controls.Primitives;
using Path = System.IO.Path;

namespace SafePLCApp.MVVM.ViewModel
{
    public class SettingsVM : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Snapshots taken once in the constructor. ClosingWindow restores them when OK was not
        /// clicked, and ClosedWindow compares culture and device group against them to decide which
        /// messages to show.
        /// </summary>
        private readonly string _oldCultureName;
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
        /// Set only by Ok and read by ClosingWindow and ClosedWindow to choose save or rollback.
        /// ClosingWindow resets it to false when directory creation fails, so a later close without
        /// OK rolls back instead of saving.
        /// </summary>
        private bool _okClicked;

        /// <summary>
        /// Working copies of the paths, edited through the properties and written to
        /// PropertiesProvider only when OK is accepted.
        /// </summary>
        private string _pathUserGroups;
        private string _pathUserDecProfiles;
        private string _pathLibrary;
        private bool _isAutoRecovery;
        #endregion
            
        #region Public properties
        public RelayCommand<CancelEventArgs> WindowClosingCommand { get; private set; }
        public RelayCommand WindowClosedCommand { get; private set; }
        public RelayCommand CancelCommand { get; private set; }
        public RelayCommand OkCommand { get; private set; }
        public RelayCommand<string> ResetPathCommand { get; private set; }
        public RelayCommand<string> SelectFolderDialogCommand { get; private set; }
        public RelayCommand SelectLibraryPathCommand { get; private set; }
        #endregion
        /// <summary>
        /// Each view is positioned on the stored value before its CurrentChanged handler is
        /// attached, so the initial selection does not write anything back.
        /// </summary>
        public SettingsVM()
        {
            _oldCultureName = SafePlcApi.Current.LocalizationMgr.CurrentCultureName;
            Languages = CollectionViewSource.GetDefaultView(LocalizationMgr.GetSupportedLocalizations());
            // MoveCurrentTo relies on CultureInfo equality. If the stored culture is not in the
            // supported list, the view has no current item; checkLanguage deals with that later.
            Languages.MoveCurrentTo(new CultureInfo(SafePlcApi.Current.LocalizationMgr.CurrentCultureName));
            Languages.CurrentChanged += (s, e) =>
            {
                // Null-checked because a failed MoveCurrentTo leaves the view without a current
                // item.
                if (Languages.CurrentItem != null)
                    SafePlcApi.Current.LocalizationMgr.CurrentCultureName = Languages.CurrentItem.ToString();
            };

            _oldThemeName = ThemeManager.ApplicationThemeName;
            List<Theme> themes = new List<Theme>(Theme.Themes.Count);
            // Two themes are excluded by name; the capacity is only a size hint taken from the
            // full theme list.
            themes.AddRange(Theme.Themes.Where(theme => theme.Name != "Office2013" && theme.Name != "VS2010"));
            Themes = CollectionViewSource.GetDefaultView(themes);
            
            // Falls back to Theme.Default when the active theme is one of the excluded ones or is
            // not found.
            if (!Themes.MoveCurrentTo(Theme.FindTheme(ThemeManager.ApplicationThemeName)))
                Themes.MoveCurrentTo(Theme.Default);
            Themes.CurrentChanged += (s, e) =>
            {
                ThemeManager.ApplicationThemeName = ((Theme)Themes.CurrentItem).Name;
            };


            _oldGridSize = PropertiesProvider.CanvasCurrentSquareSize;

            // Unlike the views above, changing the multiplier is not applied live; the value is
            // read from CurrentItem only on OK.
            List<double> sizes = Constants.GridSizesMultipliers;
            GridSizesMultipliers = CollectionViewSource.GetDefaultView(sizes);
            GridSizesMultipliers.MoveCurrentTo(PropertiesProvider.CanvasCurrentGridMultiplier);
            GridSizesMultipliers.CurrentChanged += GridSizesOnCurrentChanged;

            _oldSaveDocumentSetting = PropertiesProvider.SaveDocumentSetting;
            var settings = Utils.GetValuesOfEnum<SaveDocumentSetting>()
                .Where(e => e != SaveDocumentSetting.AskEveryTime).Select( en => new
                {
                    Value = en, 
                    Text = new SaveDocumentSettingToStringConverter().Convert(en,null,null,null)
                    
                });
            SaveDocumentSettings = CollectionViewSource.GetDefaultView(settings);

            SaveDocumentSettings.MoveCurrentTo(settings.FirstOrDefault(w => w.Value == _oldSaveDocumentSetting));
            SaveDocumentSettings.CurrentChanged += SaveDocumentSettingsOnCurrentChanged;

            _oldDeviceGroupSetting = PropertiesProvider.DeviceGroupSetting;
            // A null definition map becomes an empty dictionary. An empty map gets a single
            // "Default" entry whose value is a resource id.
            var groups = SafePlcApi.Current.DeviceGroupDefinitions ?? new Dictionary<string, string>();
            if (!groups.Any())
            {
                groups.Add("Default", "IDS_Device_Group_Default");
            }
            
            DeviceGroupSettings = CollectionViewSource.GetDefaultView(groups);
            // Selects the entry whose key equals the stored group, otherwise the first entry.
            // KeyValuePair is a struct, so the boxed copy matches the view's item by value.
            DeviceGroupSettings.MoveCurrentTo(groups.Any(p => p.Key == _oldDeviceGroupSetting) ? groups.First(p => p.Key == _oldDeviceGroupSetting) : groups.FirstOrDefault());
            DeviceGroupSettings.CurrentChanged += DeviceGroupSettingsOnCurrentChanged;

            _oldPathUserGroups = PropertiesProvider.PathUserGroups;
            _oldPathUserDecProfiles = PropertiesProvider.PathUserComplexProfiles;
            _oldPathLibrary = PropertiesProvider.LibraryNewDocumentFullPath;
            _pathUserGroups = _oldPathUserGroups;
            _pathUserDecProfiles = _oldPathUserDecProfiles;
            _pathLibrary = _oldPathLibrary;


            _oldSaveCompilationOutputToLogFile = PropertiesProvider.SaveCompilationOutputToLogFile;
            SaveCompilationOutputToLogFile = _oldSaveCompilationOutputToLogFile;

            _oldSaveConfigurationToBinaryFiles = PropertiesProvider.SaveConfigurationToBinaryFiles;
            SaveConfigurationToBinaryFiles = _oldSaveConfigurationToBinaryFiles;

            // Chained assignment: the IsAutoRecovery setter runs first (raising PropertyChanged),
            // and the same value is then stored in the snapshot.
            _oldIsAutoRecovery = IsAutoRecovery = PropertiesProvider.IsAutoRecovery;
            _oldAutoRecoveryInterval = AutoRecoveryInterval = PropertiesProvider.AutoRecoveryInterval;

            WindowClosingCommand = new RelayCommand<CancelEventArgs>(ClosingWindow);
            WindowClosedCommand = new RelayCommand(ClosedWindow);
            CancelCommand = new RelayCommand(Cancel);
            OkCommand = new RelayCommand(Ok);
            ResetPathCommand = new RelayCommand<string>(ResetPathToDefault);
            SelectFolderDialogCommand = new RelayCommand<string>(SelectFolderDialog);
            SelectLibraryPathCommand = new RelayCommand(SelectLibraryPathExecute);
        }

        /// <summary>
        /// Rebuilds the Languages view after OK and makes sure a supported culture is selected. For
        /// example, a culture missing from the list leaves position -1; the method then tries
        /// "en-US", then the first entry, and writes that choice back. A fallback therefore differs
        /// from _oldCultureName and triggers the language-changed message in ClosedWindow.
        /// </summary>
        private void checkLanguage()
        {
            Languages = CollectionViewSource.GetDefaultView(LocalizationMgr.GetSupportedLocalizations());
            Languages.MoveCurrentTo(new CultureInfo(SafePlcApi.Current.LocalizationMgr.CurrentCultureName));
            if (Languages.CurrentPosition == -1)
            {
                Languages.MoveCurrentTo(new CultureInfo("en-US"));
                if (Languages.CurrentPosition == -1)
                {
                    Languages.MoveCurrentToFirst();
                }
                SafePlcApi.Current.LocalizationMgr.CurrentCultureName = Languages.CurrentItem.ToString();
            }
            Languages.CurrentChanged += (s, e) =>
            {
                if (Languages.CurrentItem != null)
                    SafePlcApi.Current.LocalizationMgr.CurrentCultureName = Languages.CurrentItem.ToString();
            };

        }

        #region Properties
        
        public ICollectionView Languages { get; private set; }
        public ICollectionView Themes { get; private set; }
        public ICollectionView GridSizesMultipliers { get; private set; }
        public ICollectionView SaveDocumentSettings { get; private set; }
        public ICollectionView DeviceGroupSettings { get; private set; }
        /// <summary>
        /// Plain auto-properties without change notification; they are assigned in the constructor,
        /// before the view reads them.
        /// </summary>
        public bool SaveCompilationOutputToLogFile { get; set; }
        public bool SaveConfigurationToBinaryFiles { get; set; }
        public string PathUserGroups
        {
            get { return _pathUserGroups; }
            set
            {
                _pathUserGroups = value;
                RaisePropertyChanged(() => PathUserGroups);
            }
        }
        public string PathUserComplexProfiles
        {
            get { return _pathUserDecProfiles; }
            set
            {
                _pathUserDecProfiles = value;
                RaisePropertyChanged(() => PathUserComplexProfiles);
            }
        }
        /// <summary>
        /// A new value is stored only when OnLibraryPathChange accepts it; a rejected value is
        /// dropped and the bound control keeps the old path. Raising LibraryDescriptionContent
        /// makes the view reload the description for the new path. The constructor sets the field
        /// directly, so the initial path skips this check.
        /// </summary>
        public string PathLibrary
        {
            get { return _pathLibrary; }
            set
            {
                if (!OnLibraryPathChange(value))
                    return;

                _pathLibrary = value;
                RaisePropertyChanged(() => PathLibrary);
                RaisePropertyChanged(() => LibraryDescriptionContent);
            }
        }

        /// <summary>
        /// Computed on every read, so each get reads the library and parses its description again.
        /// </summary>
        public FrameworkElement LibraryDescriptionContent
        {
            get { return GetLibraryDescriptionContent(PathLibrary); }
        }

        public int AutoRecoveryInterval { get; set; }

        public bool IsAutoRecovery
        {
            get { return _isAutoRecovery; }
            set
            {
                _isAutoRecovery = value;
                RaisePropertyChanged(() => IsAutoRecovery);
            }
        }

        #endregion

        /// <summary>
        /// Intentionally empty; the grid multiplier is only applied in ClosingWindow.
        /// </summary>
        private void GridSizesOnCurrentChanged(object sender, EventArgs eventArgs)
        {
        }

        /// <summary>
        /// The items are anonymous objects, so the matching source item is found by equality and
        /// its "Value" property is read by name. The cast to IEnumerable&lt;object&gt; works
        /// through covariance because anonymous types are reference types.
        /// </summary>
        private void SaveDocumentSettingsOnCurrentChanged(object sender, EventArgs e)
        {
            var sourceCollection = SaveDocumentSettings.SourceCollection as IEnumerable<object>;
            var item = sourceCollection != null ? sourceCollection.FirstOrDefault(i => Equals(i, SaveDocumentSettings.CurrentItem)) : null;
            if (item != null)
                PropertiesProvider.SaveDocumentSetting = (SaveDocumentSetting)item.GetValueOfProperty("Value");
        }

        private void DeviceGroupSettingsOnCurrentChanged(object sender, EventArgs e)
        {
            // Stores only the key of the selected pair; the value is just the display resource id.
            if (DeviceGroupSettings.CurrentItem != null)
                PropertiesProvider.DeviceGroupSetting = ((KeyValuePair<string, string>)DeviceGroupSettings.CurrentItem).Key;
        }

        /// <summary>
        /// Runs after the window has closed. It does nothing unless OK was accepted and a document
        /// is open.
        /// </summary>
        private void ClosedWindow()
        {
            if (!_okClicked || SafePlcApi.Current.Main.Document == null)
            {
                return;
            }

            // Acts only when the device group differs from the snapshot. If the open document uses
            // another group, the user is asked whether to switch it. Because of short-circuiting,
            // CanExecute is checked only after a Yes. If the document already uses the new group,
            // an information message is shown instead.
            if (_oldDeviceGroupSetting != PropertiesProvider.DeviceGroupSetting)
            {

                var docDevGroup = SafePlcApi.Current.Main.Document.DeviceGroupId;
  
                if (PropertiesProvider.DeviceGroupSetting != docDevGroup)
                {
                    if (SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Device_Group_Changed_Settings", "IDS_Attention",
                        MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes &&
                        Commands.ChangeDevGroupCommand.CanExecute(PropertiesProvider.DeviceGroupSetting))
                    {
                        Commands.ChangeDevGroupCommand.Execute(PropertiesProvider.DeviceGroupSetting);
                    }
                }
                else
                {
                    SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Device_Group_Changed", "IDS_Attention",
                        MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            
            // Must run before the comparison so a culture fallback made here is reported as a
            // change.
            checkLanguage();
            if (_oldCultureName != SafePlcApi.Current.LocalizationMgr.CurrentCultureName)
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Settings_Language_Changed", "IDS_Attention",
                    MessageBoxButton.OK, MessageBoxImage.Asterisk);                        
        }

        #region Methods
        /// <summary>
        /// On OK, missing directories are created first, before any setting is written. If creation
        /// throws, the error is shown, the close is cancelled, and nothing is saved.
        /// </summary>
        private void ClosingWindow(CancelEventArgs args)
        {
            if (_okClicked)
            {
                try
                {
                    if (!string.IsNullOrEmpty(PathUserGroups) &&
                        !Directory.Exists(PathUserGroups))
                    {
                        Directory.CreateDirectory(PathUserGroups);
                    }

                    if (!string.IsNullOrEmpty(PathUserComplexProfiles) &&
                        !Directory.Exists(PathUserComplexProfiles))
                    {
                        Directory.CreateDirectory(PathUserComplexProfiles);
                    }

                    // Only the directory part of the library path is created, because the value
                    // may name a file. A root or bare name gives an empty or null directory and is
                    // skipped.
                    if (!string.IsNullOrEmpty(Path.GetDirectoryName(PathLibrary)) &&
                        !Directory.Exists(Path.GetDirectoryName(PathLibrary)))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(PathLibrary));
                    }
                }
                catch (Exception ex)
                {
                    SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(ex.Message, "IDS_Error", MessageBoxButton.OK, MessageBoxImage.Stop);
                    args.Cancel = true;
                    _okClicked = false;
                    return;
                }

                // Only informs the user; the new path is assigned below regardless.
                if (PathLibrary != _oldPathLibrary)
                {
                    SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Library_Path_Changed", "IDS_Attention",
                        MessageBoxButton.OK, MessageBoxImage.Asterisk); 
                }

                // Culture and theme were already applied live by the view handlers; here they are
                // recorded in the settings file.
                AppInfo.SettingFile.MainSettings.CurrentCulture = SafePlcApi.Current.LocalizationMgr.CurrentCultureName;
                AppInfo.SettingFile.MainSettings.CurrentTheme = ThemeManager.ApplicationThemeName;
                // Unboxes the selected item, so the multiplier view must have a current double
                // item at this point.
                PropertiesProvider.CanvasCurrentGridMultiplier = (double)GridSizesMultipliers.CurrentItem;

                PropertiesProvider.PathUserGroups = PathUserGroups;
                PropertiesProvider.PathUserComplexProfiles = PathUserComplexProfiles;
                
                if (PropertiesProvider.LibraryNewDocumentFullPath != PathLibrary)
                    PropertiesProvider.LibraryNewDocumentFullPath = PathLibrary;

                // Save-document mode and device group are not written here; their CurrentChanged
                // handlers already pushed them to PropertiesProvider.
                PropertiesProvider.SaveCompilationOutputToLogFile = SaveCompilationOutputToLogFile;
                PropertiesProvider.SaveConfigurationToBinaryFiles = SaveConfigurationToBinaryFiles;
                PropertiesProvider.IsAutoRecovery = IsAutoRecovery;
                PropertiesProvider.AutoRecoveryInterval = AutoRecoveryInterval;
                PropertiesProvider.SaveSettings();
                
            }
            else
            {
                // Rollback covers every value changed live by the view handlers or by
                // ResetPathToDefault, which writes PropertiesProvider directly. SaveSettings is
                // not called in this branch.
                SafePlcApi.Current.LocalizationMgr.CurrentCultureName = _oldCultureName;
                ThemeManager.ApplicationThemeName = _oldThemeName;
                PropertiesProvider.PathUserGroups = _oldPathUserGroups;
                PropertiesProvider.PathUserComplexProfiles = _oldPathUserDecProfiles;
                
                if (PropertiesProvider.LibraryNewDocumentFullPath != _oldPathLibrary)
                    PropertiesProvider.LibraryNewDocumentFullPath = _oldPathLibrary;

                PropertiesProvider.SaveDocumentSetting = _oldSaveDocumentSetting;
                PropertiesProvider.SaveCompilationOutputToLogFile = _oldSaveCompilationOutputToLogFile;
                PropertiesProvider.SaveConfigurationToBinaryFiles = _oldSaveConfigurationToBinaryFiles;
                PropertiesProvider.DeviceGroupSetting = _oldDeviceGroupSetting;
                PropertiesProvider.IsAutoRecovery = _oldIsAutoRecovery;
                PropertiesProvider.AutoRecoveryInterval = _oldAutoRecoveryInterval;
            }
            // Detaches the two named handlers from their views once the dialog is closing.
            GridSizesMultipliers.CurrentChanged -= GridSizesOnCurrentChanged;
            SaveDocumentSettings.CurrentChanged -= SaveDocumentSettingsOnCurrentChanged;
        }

        private void Cancel()
        {
            // Leaves _okClicked false, so the resulting close takes the rollback branch.
            Messenger.Default.Send(new NotificationMessage("CloseView"));
        }

        private void Ok()
        {
            // The flag is set before the close request so ClosingWindow sees it as true.
            _okClicked = true;
            Messenger.Default.Send(new NotificationMessage("CloseView"));
        }

        /// <summary>
        /// Writes the default to PropertiesProvider immediately, then reads it back into the view
        /// model property; a cancel later restores the snapshot. The library case assigns null and
        /// takes whatever value the provider then returns, which still passes through the
        /// PathLibrary check. Any other argument does nothing.
        /// </summary>
        private void ResetPathToDefault(string forPathProperty)
        {
            switch (forPathProperty)
            {
                case nameof(PathUserGroups):
                    PropertiesProvider.PathUserGroups = PropertiesProvider.DefaultPathUserGroups;
                    PathUserGroups = PropertiesProvider.PathUserGroups;
                    return;
                case nameof(PathUserComplexProfiles):
                    PropertiesProvider.PathUserComplexProfiles = PropertiesProvider.DefaultPathUserComplexProfiles;
                    PathUserComplexProfiles = PropertiesProvider.PathUserComplexProfiles;
                    return;
                case nameof(PathLibrary):
                    PropertiesProvider.LibraryNewDocumentFullPath = null;
                    PathLibrary = PropertiesProvider.LibraryNewDocumentFullPath;
                    return;
            }
        }

        /// <summary>
        /// The parameter names which folder property to edit. For the two known names the dialog
        /// opens on the current path. For any other name the dialog still opens, but its result is
        /// ignored.
        /// </summary>
        private void SelectFolderDialog(string forPathProperty)
        {
            string selectedPath = null;
            switch (forPathProperty)
            {
                case nameof(PathUserGroups):
                    selectedPath = PathUserGroups;
                    break;
                case nameof(PathUserComplexProfiles):
                    selectedPath = PathUserComplexProfiles;
                    break;
            }

            // The WinForms folder dialog is disposable, hence the using block.
            using (System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                if (selectedPath != null)
                {
                    dialog.SelectedPath = selectedPath;
                }
                dialog.Description = LocalizationMgr.GetString("IDS_Select_Folder", true);
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    switch (forPathProperty)
                    {
                        case nameof(PathUserGroups):
                            PathUserGroups = dialog.SelectedPath;
                            break;
                        case nameof(PathUserComplexProfiles):
                            PathUserComplexProfiles = dialog.SelectedPath;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// A cancelled dialog returns null and changes nothing. For an .slx file (case-insensitive)
        /// the folder is stored, e.g. "C:\Lib\a.SLX" becomes "C:\Lib". Any other file keeps its
        /// full path.
        /// </summary>
        private void SelectLibraryPathExecute()
        {
            string newValue = ShowOpenLibraryDialog();
            if (!string.IsNullOrEmpty(newValue))
            {
                if (string.Equals(Path.GetExtension(newValue), "." + LibraryFileExtension.slx, StringComparison.OrdinalIgnoreCase))
                {
                    PathLibrary = Path.GetDirectoryName(newValue);
                }
                else
                {
                    PathLibrary = newValue;
                }
            }
        }

        /// <summary>
        /// Seeds the dialog from the current path. An existing parent folder becomes the initial
        /// directory, and an existing file also supplies the file name and default extension.
        /// Otherwise the extension defaults to .slxz. A folder path such as "C:\Lib" starts the
        /// dialog in "C:\".
        /// </summary>
        private string ShowOpenLibraryDialog()
        {
            string initFileName = string.Empty;
            string initDirectory = string.Empty;

            if (!string.IsNullOrEmpty(PathLibrary))
            {
                if (Directory.Exists(Path.GetDirectoryName(PathLibrary)))
                {
                    initDirectory = Path.GetDirectoryName(PathLibrary);
                }

                if (File.Exists(PathLibrary))
                {
                    initFileName = Path.GetFileName(PathLibrary);
                }
            }

            OpenFileDialog dialog = new OpenFileDialog()
            {
                Title = LocalizationMgr.GetString("IDS_Select_Library", true),
                DefaultExt = !string.IsNullOrEmpty(initFileName) ? Path.GetExtension(initFileName) : string.Format(".{0}", LibraryFileExtension.slxz),
                Filter = Utils.GetExportLibraryFilterString(true),
                InitialDirectory = initDirectory,
                FileName = initFileName
            };

            // ShowDialog returns a nullable bool; anything but true is treated as cancel and
            // yields null.
            if (!dialog.ShowDialog().Value)
                return null;

            return dialog.FileName;
        }

        /// <summary>
        /// Returns null for an empty or nonexistent path, or when reading the description reports
        /// an error, which is shown to the user. It also returns null when the XAML fails the
        /// whitelist or fails to parse; parse errors are only written to the console. A parsed root
        /// that is not a FrameworkElement also ends up as null through the final as-cast.
        /// </summary>
        private FrameworkElement GetLibraryDescriptionContent(string fileFullPath)
        {
            bool isValidPath = !string.IsNullOrEmpty(fileFullPath) &&
                               (File.Exists(fileFullPath) || Directory.Exists(fileFullPath));

            if (!isValidPath)
            {
                return null;
            }
            
            string exMessage = "";
            string content = PublicUtils.GetLibraryDescriptionXamlText(fileFullPath, ref exMessage);
            if (!string.IsNullOrEmpty(exMessage))
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(exMessage);
                return null;
            }

            object frameworkElement = null;
            try
            {
                // The whitelist check is inside the try, so malformed XML, or null text that makes
                // StringReader throw, ends up in the catches below.
                if (!IsDescriptionXamlAllowed(content))
                    return null;

                frameworkElement = XamlReader.Parse(content);
            }
            catch (XamlParseException xm)
            {
                Console.WriteLine("XamlParseException: {0}", xm.Message);
            }
            catch (XmlException xme)
            {
                Console.WriteLine("XmlException: {0}", xme.StackTrace);
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception: {0}", e.StackTrace);
            }

            return frameworkElement as FrameworkElement;
        }

        /// <summary>
        /// Compared against the part of the local name before the first dot. Property-element
        /// syntax such as "Frame.Content" is therefore caught too.
        /// </summary>
        private static readonly string[] DescriptionBlockedElements =
            { "ObjectDataProvider", "XmlDataProvider", "Frame", "WebBrowser", "ResourceDictionary" };

        /// <summary>
        /// Walks every element with XmlReader. Each element must be in the WPF presentation
        /// namespace, so x: or clr-namespace elements fail. Its name must not be blocked. Every
        /// xmlns declaration on it must map to the presentation or XAML namespace. Other
        /// attributes, including x:Name, are not checked. MoveToElement returns the reader from the
        /// attributes to the element so Read continues from there.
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
                    if (DescriptionBlockedElements.Contains(reader.LocalName.Split('.')[0]))
                        return false;

                    while (reader.MoveToNextAttribute())
                    {
                        // XmlReader reports namespace declarations, both default and prefixed,
                        // under the reserved xmlns namespace URI.
                        if (reader.NamespaceURI == xmlnsNs)
                        {
                            if (reader.Value != presentationNs && reader.Value != xamlNs)
                                return false;
                        }
                    }
                    reader.MoveToElement();
                }
            }
            return true;
        }

        /// <summary>
        /// Both library calls share exMessage by reference, so either can add an error, and any
        /// message is shown. Whether the path is accepted depends only on the branding validation
        /// result.
        /// </summary>
        private bool OnLibraryPathChange(string newValue)
        {
            string exMessage = null;
            PublicUtils.ParseLibraryInfo(newValue, PropertiesProvider.LibraryInfoPath,
                out string returnName, out string returnAuthor, out string returnDescription, out bool returnIsBranded,
                out bool returnIsValid, ref exMessage);

            bool isValidAssets = PublicUtils.ValidateLibraryBranding(newValue, ref exMessage);

            if (!string.IsNullOrEmpty(exMessage))
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(exMessage, "IDS_Library_Ids_Error_Title",
                    MessageBoxButton.OK, MessageBoxImage.Stop);
            }

            return isValidAssets;
        }

        #endregion

        
    }
}
