using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Threading;
using SafePLC.Core;
using SafePLC.Core.Commands;
using SafePLC.Core.Interfaces;
using SafePLC.Core.Log;
using SafePLC.Core.Settings;
using SafePLC.Core.Utilities.Licensing;
using SafePLC.Core.Utilities.UserRights;
using SafePLC.Core.Utilities.UserRights.Permissions;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel;
using SafePLCBase;
using AlneZo.SharedEnums;
using System.Security.Cryptography.X509Certificates;
using System.Net;
using System.Net.Security;
using System.Net.NetworkInformation;

namespace SafePLC
{
    /// <summary>
    /// Process-wide entry point for startup and shared services. Most members depend on state that
    /// Initialize sets up, so Initialize has to run first.
    /// </summary>
    public class SafePlcApi
    {
        #region Singleton

        private Application _app;
        private static SafePlcApi _current;
        /// <summary>
        /// Created lazily on first access. The creation takes no lock.
        /// </summary>
        public static SafePlcApi Current => _current ?? (_current = new SafePlcApi());
        string LibraryVersionStr = "";

        private SafePlcApi() { }
       
        
        #endregion Singleton


        #region Class Members

        #region Initialization

        #region Private Variables

        private bool _isLaunched = true;

        #endregion Private Variables

        #region Properties

        internal LibraryProvider LibraryProvider { get; private set; }
        public Dictionary<string, string> DeviceGroupDefinitions
        {
            get
            {
                // Returns null while no library is loaded, for example after a failed LoadLibrary
                // in Initialize.
                if (LibraryProvider == null || LibraryProvider.DeviceGroupDefinitions == null)
                    return null;

                // Builds a new dictionary on every call. A duplicate Id in the definitions makes
                // ToDictionary throw.
                return LibraryProvider.DeviceGroupDefinitions.ToDictionary(dg => dg.Id, dg => dg.DisplayName);
            }
        }
        public LocalizationMgr LocalizationMgr { get; private set; }
        internal PropertyGridVM PropertyGridVM { get; private set; }
        public IPropertyGridVM PropertyGrid
        {
            get { return PropertyGridVM; }
        }
        public string LibraryVersion
        {
            // With no override set, this reads the loaded library's version. Before the library is
            // loaded, LibraryProvider is null and this throws.
            get { if(string.IsNullOrEmpty(this.LibraryVersionStr)) { return SafePlcApi.Current.LibraryProvider.LibrarySystem.Version; } else return this.LibraryVersionStr; }
            set { this.LibraryVersionStr = value; }
        }

        public string docLibVersion
        {
            get { return MainVM.DocVM.LibraryVersion; }
        }

        public ISimpleDialog SimpleDialogProvider { get; set; }

        public SafePLCBase.Interfaces.IWindowProvider WindowProvider { get; set; }

        internal UserRightsManager UserRightsManager { get; private set; }

        internal Hardlock Hardlock { get; private set; }

        internal BaseLog Log { get; private set; }

        public bool ShowAppOutputAfterStart { get; private set; }

        #endregion Properties

        #region Public Methods

        public IMainVM Main
        {
            // A new locator is constructed on every access, and MainVM is read from it.
            get { return new ViewModelLocator().MainVM; }
        }

        public bool IsMainConstructed
        {
            get { return new ViewModelLocator().IsMainConstructed; }
        }

        public IUserSettings UserSettings
        {
            get { return Main; }
        }

        internal MainVM MainVM
        {
            get { return new ViewModelLocator().MainVM; }
        }

        public Application App
        {
            get { return _app; }
        }

        /// <summary>
        /// The order of steps matters. Styles and localization come first because the later dialogs
        /// and LocalizationMgr.GetString rely on them. The library must be loaded before
        /// DeviceGroupDefinitions is read further down. A second call would merge the dictionaries
        /// again and add a second Activated handler.
        /// </summary>
        public void Initialize(Application app, ISimpleDialog simpleDialog = null, SafePLCBase.Interfaces.IWindowProvider windowProvider = null)
        {
            // _app is assigned before the null check. A null argument therefore leaves _app null,
            // and WaitForRender will throw afterwards.
            if ((_app = app) == null)
                throw new NotSupportedException("Given application must not be null!");

            Log = new BaseLog();

            SettingFile settingFile = AppInfo.SettingFile;

            SimpleDialogProvider = simpleDialog ?? new SimpleDialog();
            WindowProvider = windowProvider ?? new WpfWindowProvider();

            LoadResources(app);
            LoadLocalization(app);
            LoadHelp();

            UserRightsManager = new UserRightsManager();
            Hardlock = new Hardlock();
            Hardlock.Init();

            try
            {
                
                // The presence of the marker file next to the executable selects the small display
                // layout. Any failure during the check falls back to the normal display.
                if (System.IO.File.Exists(AppInfo.Paths.ExecutingDir+ @"\issmalldisplay.txt"))
                {
                    AppInfo.SettingFile.UserSettings.IsNormalDisplay = false;
                }
                else { AppInfo.SettingFile.UserSettings.IsNormalDisplay = true; }
            }
            catch (Exception e) { AppInfo.SettingFile.UserSettings.IsNormalDisplay = true; }



            //Update Checker
            AppInfo.AppRevision = "_rev81";

            AppInfo.SettingFile.UserSettings.CurrentUpdateVersion = 13;

            if (AppInfo.SettingFile.UserSettings.CheckForUpdates)
            {
                //UpdateChecker asynchron starten, soll nicht auf Programmstart warten
                System.Threading.Thread UpdateCheckerThread = new System.Threading.Thread(this.UpdateCheckerThread);
                // This is a foreground thread. It keeps the process alive until the request
                // completes or hits its 3000 ms timeout.
                UpdateCheckerThread.Start();
            }
            else
            {
                // With checking disabled, both flags are cleared so that neither an update nor an
                // error is reported.
                AppInfo.SettingFile.UserSettings.IsUpdateAvailable = false;
                AppInfo.SettingFile.UserSettings.IsUpdateCheckerError = false;
            }


            // The list must be reset before searching, because DirSearch only appends to it.
            lstFilesFound = new List<string>();
            DirSearch(AppInfo.Paths.DefaultUserGroupsDir);
            // The default group is copied only when no definition file exists anywhere below the
            // user groups folder. Files placed directly in that folder are not searched.
            if(lstFilesFound.Count == 0) { 
           
                DirectoryCopy(AppInfo.Paths.ExecutingDir + @"\Resources\Branding\Alleza\Universal_Input_Element", AppInfo.Paths.DefaultUserGroupsDir + @"\Universal_Input_Element", true);
            }
            
            // Each example group is copied only when its destination folder is missing. Edits in
            // an existing folder are kept, but a partially copied folder is never completed.
            if(!System.IO.Directory.Exists(AppInfo.Paths.DefaultExampleGroupsDir + @"\EDMv1_"))
            {
                DirectoryCopy(AppInfo.Paths.ExecutingDir + @"\Resources\Branding\Alleza\EDMv1_", AppInfo.Paths.DefaultExampleGroupsDir + @"\EDMv1_", true);
            }
            if(!System.IO.Directory.Exists(AppInfo.Paths.DefaultExampleGroupsDir + @"\Reset_"))
            {
                DirectoryCopy(AppInfo.Paths.ExecutingDir + @"\Resources\Branding\Alleza\Reset_", AppInfo.Paths.DefaultExampleGroupsDir + @"\Reset_", true);
            }
            string libraryLoadErrors = "";
            LibraryProvider = new LibraryProvider();
            // LoadLibrary can succeed and still return error text. Both outcomes are handled
            // below.
            bool isSuccess = LibraryProvider.LoadLibrary(ref libraryLoadErrors);

            if (isSuccess)
            {
                // On partial success the text goes to the message window, and the output is
                // flagged to be shown after start.
                if (!string.IsNullOrEmpty(libraryLoadErrors))
                {
                    SafePlcApi.Current.Main.MessageWindow.AddApplicationLine(libraryLoadErrors, MessageKind.Error);
                    ShowAppOutputAfterStart = true;
                    SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Error_Library_Loaded_But_Errors", "IDS_Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            else
            {
                // On failure Initialize still continues. DeviceGroupDefinitions then stays null
                // and the device group step below is skipped.
                string msgStartText = LocalizationMgr.GetString("IDS_Error_Loading_Library_Failed") + Environment.NewLine + Environment.NewLine;
                string msgDescription = string.IsNullOrEmpty(libraryLoadErrors) ? LocalizationMgr.GetString("IDS_Error_Unknown_Reason") : libraryLoadErrors;
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(msgStartText + msgDescription, "IDS_Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            string currentLanguage = SafePlcApi.Current.LocalizationMgr.CurrentCultureName;
            {
                // Only one branch runs. Cultures not listed fall through to English. FirstStart is
                // a user setting that defaults to true, so the notes appear once and are then
                // saved as false.
                if (currentLanguage == "de-DE")
                {
                    if (Properties.Settings.Default.FirstStart)
                    {
                        List<string> isNew = new List<string>();
                        isNew.Add("Änderungen seit 1.7.1.7889_rev74:");
                        isNew.Add("•	Kleinere Fehler Behebungen");
                        
                        string message = "";
                        for (int i = 0; i < isNew.Count; i++)
                        {
                            // Each note line is followed by a blank line.
                            message += (isNew.ElementAt(i)) + "\n\n";
                        }
                        message += "\n                                                     Alle Release Notes im Programm Ordner";
                        Current.SimpleDialogProvider.ShowMessageBox(message, "Was ist neu in Version " + AppInfo.AppVersion?.ToString() + AppInfo.AppRevision, MessageBoxButton.OK, MessageBoxImage.Information);

                        Properties.Settings.Default.FirstStart = false;
                        Properties.Settings.Default.Save();
                    }
                }
                else if (currentLanguage == "es-ES")
                {
                    if (Properties.Settings.Default.FirstStart)
                    {
                        List<string> isNew = new List<string>();
                        isNew.Add("Cambios desde 1.7.1.7889_rev74:");
                        isNew.Add("•	Mejoras menores");
                        
                        string message = "";
                        for (int i = 0; i < isNew.Count; i++)
                        {
                            message += (isNew.ElementAt(i)) + "\n\n";
                        }
                        message += "\n                     Todas las notas de la versión en la carpeta del programa.";
                        Current.SimpleDialogProvider.ShowMessageBox(message, "¿Qué hay de nuevo en la versión ? " + AppInfo.AppVersion?.ToString() + AppInfo.AppRevision, MessageBoxButton.OK, MessageBoxImage.Information);

                        Properties.Settings.Default.FirstStart = false;
                        Properties.Settings.Default.Save();
                    }
                }
                else if (currentLanguage == "zh-CN")
                {
                    if (Properties.Settings.Default.FirstStart)
                    {
                        List<string> isNew = new List<string>();
                        isNew.Add("变化以来 1.7.1.7889_rev74:");
                        isNew.Add("•	小规模改进");
                        
                        string message = "";
                        for (int i = 0; i < isNew.Count; i++)
                        {
                            message += (isNew.ElementAt(i)) + "\n\n";
                        }
                        message += "\n                     方案文件夹中的所有发布说明.";
                        Current.SimpleDialogProvider.ShowMessageBox(message, "版本中的新内容 " + AppInfo.AppVersion?.ToString() + AppInfo.AppRevision, MessageBoxButton.OK, MessageBoxImage.Information);

                        Properties.Settings.Default.FirstStart = false;
                        Properties.Settings.Default.Save();
                    }
                }
                else if (currentLanguage == "ja-JP")
                {
                    if (Properties.Settings.Default.FirstStart)
                    {
                        List<string> isNew = new List<string>();
                        isNew.Add("以降の変更点 1.7.1.7889_rev74:");
                        isNew.Add("•	マイナーチェンジ");
                        
                        string message = "";
                        for (int i = 0; i < isNew.Count; i++)
                        {
                            message += (isNew.ElementAt(i)) + "\n\n";
                        }
                        message += "\n                     すべてのリリースノートがプログラムフォルダに.";
                        Current.SimpleDialogProvider.ShowMessageBox(message, "バージョンアップでの新機能 " + AppInfo.AppVersion?.ToString() + AppInfo.AppRevision, MessageBoxButton.OK, MessageBoxImage.Information);

                        Properties.Settings.Default.FirstStart = false;
                        Properties.Settings.Default.Save();
                    }
                }
                else if (currentLanguage == "pt-BR")
                {

                    if (Properties.Settings.Default.FirstStart)
                    {
                        List<string> isNew = new List<string>();
                        isNew.Add("Mudanças desde que 1.7.1.7889_rev74:");
                        isNew.Add("•	Pequenas melhorias");
                       
                        string message = "";
                        for (int i = 0; i < isNew.Count; i++)
                        {
                            message += (isNew.ElementAt(i)) + "\n\n";
                        }
                        message += "\n                     Todas as notas de lançamento na pasta do programa.";
                        Current.SimpleDialogProvider.ShowMessageBox(message, "O que há de novo na versão " + AppInfo.AppVersion?.ToString() + AppInfo.AppRevision, MessageBoxButton.OK, MessageBoxImage.Information);

                        Properties.Settings.Default.FirstStart = false;
                        Properties.Settings.Default.Save();
                    }
                }
                else
                {
                    if (Properties.Settings.Default.FirstStart)
                    {
                        List<string> isNew = new List<string>();
                        isNew.Add("Changes since 1.7.1.7889_rev74:");
                        isNew.Add("•	 Minor improvements");
                        
                        string message = "";
                        for (int i = 0; i < isNew.Count; i++)
                        {
                            message += (isNew.ElementAt(i)) + "\n\n";
                        }
                        message += "\n                                                     All release notes in the application folder";
                        Current.SimpleDialogProvider.ShowMessageBox(message, "What's new in version " + AppInfo.AppVersion?.ToString() + AppInfo.AppRevision, MessageBoxButton.OK, MessageBoxImage.Information);

                        Properties.Settings.Default.FirstStart = false;
                        Properties.Settings.Default.Save();
                    }
                }
            }




            // With no saved device group, ReloadLanguage receives the first key of the definitions
            // dictionary.
            if (string.IsNullOrEmpty(PropertiesProvider.DeviceGroupSetting) && DeviceGroupDefinitions != null && DeviceGroupDefinitions.Count > 0)
            {

                var enumerator = DeviceGroupDefinitions.Keys.GetEnumerator();
                if (enumerator.MoveNext())
                {
                    LocalizationMgr.ReloadLanguage(enumerator.Current as string);
                }

            }


            // Applying library view settings from .sets file:
            LibraryViewSettings.Instance.Apply();
            PropertyGridVM = new PropertyGridVM();
            // Activated fires on every activation. AppOnActivated reduces this to a single launch
            // step.
            app.Activated += AppOnActivated;

            // Runs last so that it receives the LocalizationMgr and dialog provider configured
            // above.
            SafePlcBaseResources.Initialize(LocalizationMgr, SimpleDialogProvider);
        }
        public void WaitForRender()
        {
            if (_app == null)
                throw new NullReferenceException("Initialize was not called or called with null Application argument");

            // Blocks until the dispatcher has processed all work queued above ApplicationIdle
            // priority, including layout and rendering.
            _app.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() => { })).Wait();
        }

        private void LoadResources(Application app)
        {

            // Each style file falls back to the default branding on its own, so a branding may
            // override any subset of the three.
            var brandingStylesConstants = System.IO.Path.Combine(Branding.CurrentBrandingPathAbsolute(), "Styles", "StylesConstants.xaml");
            if (!System.IO.File.Exists(brandingStylesConstants))
            {
                brandingStylesConstants = System.IO.Path.Combine(Branding.DefaultBrandingPathAbsolute(), "Styles", "StylesConstants.xaml");
            }
            var brandingStylesColors = System.IO.Path.Combine(Branding.CurrentBrandingPathAbsolute(), "Styles", "Colors.xaml");
            if (!System.IO.File.Exists(brandingStylesColors))
            {
                brandingStylesColors = System.IO.Path.Combine(Branding.DefaultBrandingPathAbsolute(), "Styles", "Colors.xaml");
            }
            var brandingStyles = System.IO.Path.Combine(Branding.CurrentBrandingPathAbsolute(), "Styles", "Styles.xaml");
            if (!System.IO.File.Exists(brandingStyles))
            {
                brandingStyles = System.IO.Path.Combine(Branding.DefaultBrandingPathAbsolute(), "Styles", "Styles.xaml");
            }

            string[] uris = {
                brandingStylesConstants,
                brandingStylesColors, 
                "/SafePLC;component/Resources/SplcResources.xaml",
                "/SafePLC;component/Resources/Styles/Common/CommonStyles.xaml",
                brandingStyles,
                "/SafePLC;component/Resources/Styles/Canvas/ConnectorStyle.xaml",
                "/SafePLC;component/Resources/Styles/Canvas/ItemViewStyle.xaml",
                "/SafePLC;component/Resources/Styles/Canvas/CanvasControl.xaml",
                "/SafePLC;component/Resources/Styles/Canvas/Connection.xaml",
                "/SafePLC;component/Resources/Styles/Canvas/ConnectionManager.xaml",
                "/SafePLC;component/Resources/Styles/Canvas/ConSegment.xaml",
                "/SafePLC;component/Resources/Styles/Canvas/ConJunction.xaml"
                };

            // For duplicate keys, WPF looks in the last merged dictionary first. The order of the
            // list therefore decides which style wins.
            foreach (string uri in uris)
            {
                var dictionary = new ResourceDictionary
                {
                    Source = new Uri(uri, UriKind.RelativeOrAbsolute)
                };

                app.Resources.MergedDictionaries.Add(dictionary);
            }
        }
        private void LoadLocalization(Application app)
        {
            //just one time
            LocalizationMgr = new LocalizationMgr(app, AppInfo.SettingFile.MainSettings.CurrentCulture, "en-US");
        }
        private void LoadHelp()
        {
            HelpProvider.Init();
        }

        #endregion

        #region Event Handlers

        private void AppOnActivated(object sender, EventArgs eventArgs)
        {
            // Runs on the first activation only, when MainWindow is expected to exist.
            if (_isLaunched)
            {
                _isLaunched = false;
                AppOnLaunched();
            }
        }

        private void AppOnLaunched()
        {
            if (_app != null && _app.MainWindow != null)
            {
                _app.MainWindow.Closing += MainWindowOnClosing;
            }
            
            if (SimpleDialogProvider != null)
            {
                SimpleDialogProvider.OnAppLaunched();
            }
        }

        private void MainWindowOnClosing(object sender, System.ComponentModel.CancelEventArgs args)
        {
            // Closing is cancelled when the close command cannot execute.
            args.Cancel = !Commands.CloseWindowCommand.TryExecute(null);
            if (args.Cancel)
                return;
            MainVM.DestroyDeviceInterfaces();
            PropertiesProvider.SaveSettings();
            LibraryViewSettings.Instance.SaveForApp();
        }

        #endregion Event Handlers

        #endregion Initialization

        #endregion Class Members


    }
}
