using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using ConnectionClassLibrary;
using CyclicDataDefinitions;
using DeviceInterface;
using DeviceInterface.DataStructures;
using GalaSoft.MvvmLight.Ioc;
using SafePLC.Core;
using SafePLC.Core.Interfaces;
using SafePLC.Core.Log;
using SafePLC.Core.Utilities.UserRights;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Document.Export;
using SafePLCBase.Core.Utilities;
using SafePLCBase.Interfaces;
using SMXDeviceInterface;
using AlneZo;
using AlneZo.Utilities;
using Application = System.Windows.Application;
using SafePLC.Core.Settings;
using SafePLC.Core.Commands;
using SafePLC.MVVM.View.Diagram;
using Utilities = SafePLCBase.Core.Utilities.Utils;
using System.IO;
using Brushes = System.Windows.Media.Brushes;
using SafePLCBase.Core.Editor;
using System.ComponentModel;
using SafePLC.MVVM.ViewModel.Document;
using System.Dynamic;
using SafePLCBase.Controls;


namespace SafePLC
{
    /// <summary>
    /// API for opening and working on SafePLC documents from an other application
    /// </summary>
    public class SafePlcApi
    {
        #region Fields

        private Application _app;
        /// <summary>
        /// Static, so these flags are shared by every user of the API.
        /// </summary>
        public static bool isLayoutLoaded = false;
        public static bool isXmlLoaded = false;
        public static bool isJALSANORTopologyLoaded = false;

        #endregion

        #region Constructor

        private static SafePlcApi _current;
        /// <summary>
        /// Starts true so that only the first Activated event runs AppOnLaunched.
        /// </summary>
        private bool _isLaunched = true;
        /// <summary>
        /// Empty means no override, and LibraryVersion then reports the loaded library system's
        /// version.
        /// </summary>
        private string LibraryVersionStr = "";

        public static SafePlcApi Current
        {
            // Single instance created on first access. The constructor is private, so all callers
            // share it.
            get { return _current ?? (_current = new SafePlcApi()); }
        }

        private SafePlcApi()
        {
        }

        #endregion

        #region Properties

        
        /// <summary>
        /// Returns the library provider for controlling the library
        /// </summary>
        internal LibraryProvider LibraryProvider { get; private set; }

        public Dictionary<String, String> DeviceGroupDefinitions
        {
            get
            {
                // Null rather than an empty dictionary while no library provider or no group list
                // exists.
                if (LibraryProvider == null || LibraryProvider.DeviceGroupDefinitions == null) return null;

                // Builds a new dictionary on every read. ToDictionary throws if two groups share
                // an id.
                return LibraryProvider.DeviceGroupDefinitions.ToDictionary(dg => dg.Id, dg => dg.DisplayName);
            }
        }
        /// <summary>
        /// Static, so the last group chosen applies to the whole process.
        /// </summary>
        internal static bool DongleNotRequired = false;

        /// <summary>
        /// Uses a case-sensitive comparison. An unknown id leaves the previous value, and if ids
        /// repeat the last match wins. Throws if LibraryProvider or its group list is null.
        /// </summary>
        public void setDeviceGroup(String id)
        {
         
            foreach (DeviceGroup deviceGroup in LibraryProvider.DeviceGroupDefinitions)
            {
                if(deviceGroup.Id.Equals(id))
                {
                    DongleNotRequired = deviceGroup.DongleNotRequired;
                }
            }
        }


        /// <summary>
        /// Returns the localization mgr for localizing glocbals strings
        /// </summary>
        public LocalizationMgr LocalizationMgr { get; private set; }

        /// <summary>
        /// Returns the property grid with all included objects
        /// </summary>
        internal PropertyGridVM PropertyGridVM { get; private set; }

        public IPropertyGridVM PropertyGrid => PropertyGridVM;

        public string LibraryVersion
        {
            get
            {
                if (String.IsNullOrEmpty(LibraryVersionStr))
                {
                    // Falls back to the loaded library's version on each read. Throws if
                    // LibraryProvider has not been set by Initialize.
                    return SafePlcApi.Current.LibraryProvider.LibrarySystem.Version;
                }
                return LibraryVersionStr;
            }
            set { LibraryVersionStr = value; }
        }

        public string docLibVersion
        {
            // Read from the open document's view model, unlike LibraryVersion, which reflects the
            // loaded library or an override.
            get { return SafePlcApi.Current.MainVM.DocVM.LibraryVersion; }

        }

        /// <summary>
        /// Returns or sets the provider for create pop-up windows
        /// </summary>
        public ISimpleDialog SimpleDialogProvider { get; set; }

        /// <summary>
        /// Returns or sets the provider for creating windows
        /// </summary>
        public SafePLCBase.Interfaces.IWindowProvider WindowProvider { get; set; }

        /// <summary>
        /// Returns the UserRightsManager for handling the control over the ui
        /// </summary>
        internal UserRightsManager UserRightsManager { get; private set; }

        /// <summary>
        /// Returns the Hardlock for handling the validation of the dongle
        /// </summary>
        internal Core.Utilities.Licensing.Hardlock Hardlock { get; private set; }

        /// <summary>
        /// Returns the log for logging of different levels
        /// </summary>
        internal BaseLog Log { get; private set; }

        /// <summary>
        /// With this options one can say that after start the current log should be shown
        /// </summary>
        public bool ShowAppOutputAfterStart { get; private set; }
        #region Enhancements
        /// <summary>
        /// Returns the export settings
        /// </summary>
        internal ExportVM ExportVM { get; private set; }

        public IExportVM Export => ExportVM;

        /// <summary>
        /// Returns the access to the main view model - this is the model that drives the main view
        /// </summary>
        public IMainVM Main => new ViewModelLocator().MainVM;

        public bool IsMainConstructed => new ViewModelLocator().IsMainConstructed;
        
        /// <summary>
        /// The main view model, exposed through the narrower settings interface.
        /// </summary>
        public IUserSettings UserSettings => this.Main;

        internal MainVM MainVM => new ViewModelLocator().MainVM;

        /// <summary>
        /// Returns the current WPF application which is needed for initialization
        /// </summary>
        public Application App => this._app;
        #endregion
        #endregion


        #region Methods

        /// <summary>
        /// Initializes SafePLC_object class
        /// </summary>
        public void Initialize(Application app, ISimpleDialog simpleDialog = null, SafePLCBase.Interfaces.IWindowProvider windowProvider = null)
        {
            // Assigns and checks in one step. WaitForRender and the launch hook both rely on _app
            // being set.
            if ((_app = app) == null)
            {
                throw new NotSupportedException("Given application must not be null!");
            }

            // Create log at first, due to dependencys to log
            Log = new BaseLog();

            // Reading the property creates the setting file here, before LoadLocalization reads
            // the current culture from it.
            var settings = AppInfo.SettingFile;

            // Defaults are used when the host passes none, so both providers are non-null from
            // here on.
            SimpleDialogProvider = simpleDialog ?? new SimpleDialog();

            WindowProvider = windowProvider ?? new WpfWindowProvider();

            // Resources need to load first, because of dependencies to other resources
            LoadResources(app);

            // Localization needs to be loaded before creating LibraryProvider, Messages in Library have to be localized
            LoadLocalization(app);

            // Help provider
            LoadHelp();

            UserRightsManager = new UserRightsManager();

            // Load the dongle
            this.Hardlock = new Core.Utilities.Licensing.Hardlock();
            this.Hardlock.Init();

            // Load the Library
            string errorOutput = "";
            LibraryProvider = new LibraryProvider();
            // Either way startup continues. A failed load only shows a message, and later steps
            // run with whatever the provider holds.
            if (!LibraryProvider.LoadLibrary(ref errorOutput, null))
            {
                // Show error with message to the user
                string headerMsg = LocalizationMgr.GetString("IDS_Error_Loading_Library_Failed", true) + Environment.NewLine + Environment.NewLine;
                // Falls back to a generic reason when the loader reported none.
                string footerMsg = String.IsNullOrEmpty(errorOutput) ? LocalizationMgr.GetString("IDS_Error_Unknown_Reason", true) : errorOutput;

                Current.SimpleDialogProvider.ShowMessageBox(headerMsg + footerMsg, "IDS_Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            //if an exception occurs when loading the lib, display the message in appoutput window
            else if (!string.IsNullOrEmpty(errorOutput))
            {
                // Loaded with errors: the details go to the application output, which is marked to
                // open after start, and a short warning is shown.
                this.Main.MessageWindow.AddApplicationLine(errorOutput, AlneZo.SharedEnums.MessageKind.Failure);
                this.ShowAppOutputAfterStart = true;

                Current.SimpleDialogProvider.ShowMessageBox("IDS_Error_Library_Loaded_But_Errors", "IDS_Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            // Only when no device group was saved: the language is reloaded for the first defined
            // group.
            if (string.IsNullOrEmpty(PropertiesProvider.DeviceGroupSetting))
            {
                if (DeviceGroupDefinitions != null && DeviceGroupDefinitions.Count > 0)
                {
                    
                    // Only the first key the dictionary enumerates is used.
                    System.Collections.IEnumerator enumerator = DeviceGroupDefinitions.Keys.GetEnumerator();
                    if(enumerator.MoveNext())
                    {
                        //reload the language for the first entry of the device group list
                        LocalizationMgr.ReloadLanguage(enumerator.Current as string);
                    }
                }
                
            }

            LibraryViewSettings.Instance.Apply();

            // Initialize PropertyGrid
            PropertyGridVM = new PropertyGridVM();

            // Launch work waits for the first Activated event, when the main window can be hooked
            // for Closing.
            app.Activated += AppOnActivated;

            // Initialisieren der SafePLCBase Resources
            SafePlcBaseResources.Initialize(LocalizationMgr, (ISimpleDialogPublic)SimpleDialogProvider);
        }

        /// <summary>
        /// Waits for render from launch until finish
        /// </summary>
        public void WaitForRender()
        {
            if (_app == null)
            {
                throw new NullReferenceException(
                    "Initialize was not called or called with null Application argument");
            }

            // Queues an empty action at ApplicationIdle and blocks until it has run. By then, all
            // queued work of higher priority, such as layout and rendering, is done.
            _app.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() => { })).Wait();
        }

        /// <summary>
        /// Retrieves command line arguments, if they exist. Otherwise, null is returned
        /// </summary>
        /// <param name="var">Name of wished argument</param>
        /// <returns>Value of the argument</returns>
        public string getCommandLineArg(string var)
        {                       
            // Per argument, "name=value", "--name=value" and "--name value" are tried in that
            // order, and the first matching argument wins. For example, for var "mode",
            // "--mode=sim" returns "sim" and "mode=" returns an empty string. Matching is
            // case-sensitive. Replace removes every occurrence of the prefix, not just the leading
            // one.
            foreach (string arg in Environment.GetCommandLineArgs())
            {
                if (arg.StartsWith(var + "="))
                {
                    return arg.Replace(var + "=", "");
                }
                else if (arg.StartsWith("--" + var + "="))
                {
                    return arg.Replace("--" + var + "=", "");
                }
                else if (arg.StartsWith("--" + var + " "))
                {
                    // Matches only when name and value arrive as one argument, such as a quoted
                    // "--mode sim". Separate arguments are not joined.
                    return arg.Replace("--" + var + " ", "");
                }
            }

            // Nothing found
            return null;
        }

        /// <summary>
        /// Loads the styles dictionaries from file
        /// </summary>
        private void LoadResources(Application app)
        {
            // Styles of the active branding
            // Those "Constant" styles are needed in the SplcResources, hence, the need to be loaded in the order before all
            string stylesConstantsUrl = Path.Combine(Branding.CurrentBrandingPathAbsolute(), "Styles", "StylesConstants.xaml");
            // Each branding file falls back to the default branding when the current branding
            // lacks it.
            if (!File.Exists(stylesConstantsUrl))
            {
                stylesConstantsUrl = Path.Combine(Branding.DefaultBrandingPathAbsolute(), "Styles", "StylesConstants.xaml");
            }

            string colorsUrl = Path.Combine(Branding.CurrentBrandingPathAbsolute(), "Styles", "Colors.xaml");
            if (!File.Exists(colorsUrl))
            {
                colorsUrl = Path.Combine(Branding.DefaultBrandingPathAbsolute(), "Styles", "Colors.xaml");
            }

            string brandingUrl = Path.Combine(Branding.CurrentBrandingPathAbsolute(), "Styles", "Styles.xaml");
            if (!File.Exists(brandingUrl))
            {
                brandingUrl = Path.Combine(Branding.DefaultBrandingPathAbsolute(), "Styles", "Styles.xaml");
            }

            // Order matters. Static lookups resolve only against dictionaries merged earlier, and
            // for duplicate keys the later dictionary wins. So the constants and colours come
            // first, and the branding styles override the common styles.
            var mergedDictionaries = new List<string>
            {
                stylesConstantsUrl,
                colorsUrl,
                @"/SafePLC;component/Resources/SplcResources.xaml",
                @"/SafePLC;component/Resources/Styles/Common/CommonStyles.xaml",
                brandingUrl,
                @"/SafePLC;component/Resources/Styles/Canvas/ConnectorStyle.xaml",
                @"/SafePLC;component/Resources/Styles/Canvas/ItemViewStyle.xaml",
                @"/SafePLC;component/Resources/Styles/Canvas/CanvasControl.xaml",
                @"/SafePLC;component/Resources/Styles/Canvas/Connection.xaml",
                @"/SafePLC;component/Resources/Styles/Canvas/ConnectionManager.xaml",
                @"/SafePLC;component/Resources/Styles/Canvas/ConSegment.xaml",
                @"/SafePLC;component/Resources/Styles/Canvas/ConJunction.xaml"
            };

            foreach (var dict in mergedDictionaries)
            {
                try
                {
                    var resource = new ResourceDictionary() { Source = new Uri(dict, UriKind.RelativeOrAbsolute) };
                    app.Resources.MergedDictionaries.Add(resource);
                }
                catch(Exception ex)
                {
                    // A dictionary that fails to load is skipped without any message, and startup
                    // continues without its styles.
                    continue;
                }
            }
        }

        private void LoadLocalization(Application app)
        {
            LocalizationMgr = new LocalizationMgr(app, AppInfo.SettingFile.MainSettings.CurrentCulture, @"en-US");
        }

        private void LoadHelp()
        {
            HelpProvider.Init();
        }


        private void AppOnActivated(object sender, EventArgs eventArgs)
        {
            // Activated fires on every focus gain, and the flag limits launch work to the first
            // one.
            if (_isLaunched)
            {
                _isLaunched = false;
                AppOnLaunched();
            }
        }

        /// <summary>
        /// Executed after the app was launched
        /// </summary>
        private void AppOnLaunched()
        {
            // If there is no main window at the first activation, Closing is never hooked and
            // nothing is saved on close.
            if (_app?.MainWindow != null)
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
            // The steps below run whether or not the close is cancelled.
            args.Cancel = !Commands.CloseWindowCommand.TryExecute();

            MainVM.DestroyDeviceInterfaces();
            PropertiesProvider.SaveSettings();
            LibraryViewSettings.Instance.SaveForApp();
        }

        #endregion
        #region internal methods
        /// <summary>
        /// Static, so these recording and remote-call options are shared process-wide.
        /// </summary>
        internal static bool Recording;
        internal static string schema;
        internal static string device;
        internal static string axis;
        internal static string recordingPath;
        internal static string RPCcom;
        internal static string RPCaddr;
        #endregion
    }
}
