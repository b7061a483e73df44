using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using ConnectionClassLibrary;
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
using Application = System.Windows.Application;
using SafePLC.Core.Settings;
using SafePLC.Core.Commands;
using Utilities = SafePLCBase.Core.Utilities.Utils;
using System.IO;
using Brushes = System.Windows.Media.Brushes;
using System.ComponentModel;
using SafePLC.MVVM.ViewModel.Document;
using System.Dynamic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using SafePLCBase;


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
        internal MVVM.Model.LibraryProvider LibraryProvider { get; private set; }

        private Core.Library.LibraryHandler _libraryHandler;

        /// <summary>
        /// Services of the host (set by a host that has them, e.g. the SafePMT adapter); the library
        /// handler and the import take their services from it.
        /// </summary>
        public SafePLC.Common.ServiceFactory.IServiceFactory ServiceFactory { get; set; }

        /// <summary>
        /// The library system over the host's services; made on first use, with the library the
        /// library provider loaded. Null while no service factory is set.
        /// </summary>
        internal Core.Library.LibraryHandler LibraryHandler
        {
            get
            {
                if (_libraryHandler == null && ServiceFactory != null)
                {
                    var handler = new Core.Library.LibraryHandler(ServiceFactory);
                    string error = string.Empty;
                    handler.LoadLibrary(ref error, LibraryProvider?.LibrarySystem?.RootPath);
                    _libraryHandler = handler;
                }
                return _libraryHandler;
            }
        }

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

            // The import plug-in takes the import and the library's slave devices from the host.
            ServiceFactory?.RegisterSingletonService<SafePLC.Common.ServiceProvider.Interfaces.ISafePlcPrilaVoService, Core.Import.PrilaVoService>();
            ServiceFactory?.RegisterSingletonService<SafePLC.LORRITOR.Import.IESILibraryDataProvider, Core.Import.LORRITORLibraryDataProvider>();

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

            // Load the Library
            string errorOutput = "";
            LibraryProvider = new MVVM.Model.LibraryProvider();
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
            // The steps below run only when the close goes ahead.
            args.Cancel = !Commands.CloseWindowCommand.TryExecute();
            if (args.Cancel)
            {
                return;
            }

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

        private List<string> lstFilesFound;

        /// <summary>
        /// Runs on a worker thread and only writes the two user-setting flags. It begins with the
        /// flags in the error state, so any path that exits early reports an error.
        /// </summary>
        private void UpdateCheckerThread()
        {
            #region Definitions
            // This number forms the probed file name. For example, 18 gives a name ending in
            // "V18.zip".
            int historyBaseNumber = 18;
            bool stopProcess = false;
            bool foundUpdate = false;
            #endregion
            AppInfo.SettingFile.UserSettings.IsUpdateAvailable = false;
            AppInfo.SettingFile.UserSettings.IsUpdateCheckerError = true;
            //Netzwerk ist verfügbar
            if (IsNetworkAvailable())
            {
                ServicePointManager.Expect100Continue = true;
                // This setting applies to the whole process, not just this request.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                string url = "https://updates.example/media/documents/DOC_PRO_SOF_SafePLC2_SALL_ADO_V" + historyBaseNumber + ".zip";

                HttpWebRequest myReq = (HttpWebRequest)WebRequest.Create(url);

                //wenn keine Verbindung möglich, dann FULL STOP
                #region Check_Function_Blocks

                try
                {
                    myReq = (HttpWebRequest)WebRequest.Create(url);
                }
                catch (Exception ex)
                {
                    stopProcess = true;
                }

                if (!stopProcess)
                {
                    try
                    {
                        myReq.Proxy = WebRequest.DefaultWebProxy;
                        myReq.Proxy.Credentials = CredentialCache.DefaultCredentials as NetworkCredential;
                        // The timeout is in milliseconds.
                        myReq.Timeout = 3000;


                        HttpWebResponse HttpWResp = myReq.GetResponse() as HttpWebResponse;
                        // A 200 response means the file is published. Any other status that does
                        // not throw leaves the error flag set from the start.
                        if (HttpWResp.StatusCode == HttpStatusCode.OK)
                        {
                            AppInfo.SettingFile.UserSettings.IsUpdateAvailable = true;

                            AppInfo.SettingFile.UserSettings.IsUpdateCheckerError = false;
                            HttpWResp.Close();
                            return;
                        }
                    }
                    catch (WebException ex)
                    {
                        System.Console.Write(ex.Message);
                        // A 404 is recognised from the message text. It means there is no newer
                        // file, which is not a checker error.
                        if (ex.Message.Contains("404"))
                        {
                            AppInfo.SettingFile.UserSettings.IsUpdateCheckerError = false;
                            AppInfo.SettingFile.UserSettings.IsUpdateAvailable = false;
                        }
                        else
                        {
                            AppInfo.SettingFile.UserSettings.IsUpdateCheckerError = true;
                            AppInfo.SettingFile.UserSettings.IsUpdateAvailable = false;
                        }
                        return;
                    }
                    catch (Exception ex)
                    {
                        AppInfo.SettingFile.UserSettings.IsUpdateCheckerError = true;
                        AppInfo.SettingFile.UserSettings.IsUpdateAvailable = false;
                        return;
                    }

                }
                #endregion

            }
            else
            {
                // Having no usable network interface counts as a checker error.
                AppInfo.SettingFile.UserSettings.IsUpdateCheckerError = true;
                AppInfo.SettingFile.UserSettings.IsUpdateAvailable = false;
            }
        }

        /// <summary>
        /// Key size 0x100 is 256 bits, so KeyString must encode to exactly 32 UTF-8 bytes. Any
        /// failure, such as a wrong key length, invalid Base64 or a padding mismatch, returns an
        /// empty string.
        /// </summary>
        private static String Decrypt(string encryptedText, string KeyString)
        {
            try
            {
                RijndaelManaged rijndaelCipher = new RijndaelManaged();
                rijndaelCipher.KeySize = 0x100;
                rijndaelCipher.BlockSize = 0x80;
                rijndaelCipher.Mode = CipherMode.ECB;
                rijndaelCipher.Padding = PaddingMode.ISO10126;
                byte[] key = Encoding.UTF8.GetBytes(KeyString);
                rijndaelCipher.Key = key;
                var transform = rijndaelCipher.CreateDecryptor();
                byte[] plainText = Convert.FromBase64CharArray(encryptedText.ToCharArray(), 0, encryptedText.Length);
                return Encoding.UTF8.GetString(transform.TransformFinalBlock(plainText, 0, plainText.Length));
            }
            catch (Exception e)
            {
                return "";
            }
        }

        public bool AcceptAllCertifications(object sender, X509Certificate certification, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // Returns true only when the policy reports no errors.
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Deterministic: the same passphrase always yields the same key, because it serves as both
        /// the password and the salt.
        /// </summary>
        public string GenerateAPassKey(string passphrase)
        {
            var initialVector = passphrase;
            var passPhrase = passphrase; // can be any string
            var hashAlgorithm = "SHA1";
            var passwordIterations = 2; // can be any number
            var keySize = 256;

            byte[] initialVectorBytes = Encoding.ASCII.GetBytes(passPhrase);

            var password = new PasswordDeriveBytes(initialVector, initialVectorBytes, hashAlgorithm, passwordIterations);
            // 256 / 11 is 23 under integer division. The 23 derived bytes encode to a 32-character
            // Base64 string.
            byte[] keyBytes = password.GetBytes(keySize / 11);

            string key = (Convert.ToBase64String(keyBytes));
            return key;
        }

        /// <summary>
        /// Scans href attributes for links under the fixed download prefix. A link ending in
        /// "SafePLC2_1.2.3.zip" yields "1.2.3". Returns an empty string when no link matches.
        /// </summary>
        private static string FindSafePLC2Version(string input)
        {
            var regex = new Regex("href\\s*=\\s*(?:\"(?<1>[^\"]*)\"|(?<1>\\S+))", RegexOptions.IgnoreCase);

            for (var match = regex.Match(input); match.Success; match = match.NextMatch())
            {
                // Group 0 holds the whole "href=..." text, which never starts with the prefix.
                // Only the captured URL group can match.
                foreach (System.Text.RegularExpressions.Group group in match.Groups)
                {
                    if (group.ToString().StartsWith("http://downloads.example/Bilddata/software/protect_psc1/"))
                    {

                        string[] seperator = { "http://downloads.example/Bilddata/software/protect_psc1/" };
                        string[] partText = group.ToString().Split(seperator, StringSplitOptions.RemoveEmptyEntries);
                        if (partText.Length == 1)
                        {
                            string[] seperator2 = { "SafePLC2_", ".zip" };
                            string[] partText2 = partText[0].Split(seperator2, StringSplitOptions.RemoveEmptyEntries);
                            if (partText2.Length == 1)
                            {
                                return partText2[0];
                            }
                        }


                    }
                }
            }

            return "";
        }

        public static bool IsNetworkAvailable()
        {
            return IsNetworkAvailable(0);
        }

        /// <summary>
        /// Indicates whether any network connection is available
        /// Filter connections below a specified speed, as well as virtual network cards.
        /// </summary>
        /// <param name="minimumSpeed">The minimum speed required. Passing 0 will not filter connection using speed.</param>
        /// <returns>
        ///     <c>true</c> if a network connection is available; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsNetworkAvailable(long minimumSpeed)
        {
            //Da erstmal geprüft werden muss, ob überhaupt ein Netzwerk vorhanden ist. 
            if (!NetworkInterface.GetIsNetworkAvailable())
                return false;

            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                // discard because of standard reasons
                if ((ni.OperationalStatus != OperationalStatus.Up) ||
                    (ni.NetworkInterfaceType == NetworkInterfaceType.Loopback) ||
                    (ni.NetworkInterfaceType == NetworkInterfaceType.Tunnel))
                    continue;

                // this allow to filter modems, serial, etc.
                if (ni.Speed < minimumSpeed)
                    continue;

                // discard virtual cards (virtual box, virtual pc, etc.)
                if ((ni.Description.IndexOf("virtual", StringComparison.OrdinalIgnoreCase) >= 0) ||
                    (ni.Name.IndexOf("virtual", StringComparison.OrdinalIgnoreCase) >= 0))
                    continue;

                // discard "Microsoft Loopback Adapter", it will not show as NetworkInterfaceType.Loopback but as Ethernet Card.
                if (ni.Description.Equals("Microsoft Loopback Adapter", StringComparison.OrdinalIgnoreCase))
                    continue;

                // The first interface that passes every filter is enough.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Recurses into subdirectories only, so files directly in sDir are never collected. An
        /// exception at any level is only written to the console and ends the search at that level.
        /// </summary>
        private void DirSearch(string sDir)
        {
            try
            {
                foreach (string d in Directory.GetDirectories(sDir))
                {
                    foreach (string f in Directory.GetFiles(d, "def_Universal_Input_element.xml"))
                    {
                        lstFilesFound.Add(f);
                    }
                    DirSearch(d);
                }
            }
            catch (System.Exception excpt)
            {
                System.Console.WriteLine(excpt.Message);
            }
        }

        private static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            // Get information about the source directory
            var dir = new DirectoryInfo(sourceDirName);

            // A missing source is ignored silently. Nothing is created and no error is raised.
            if (!dir.Exists)
                return;


            // Cache directories before we start copying
            DirectoryInfo[] dirs = dir.GetDirectories();

            // Create the destination directory
            Directory.CreateDirectory(destDirName);

            // Get the files in the source directory and copy to the destination directory
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                string temppath = Path.Combine(destDirName, file.Name);
                // Existing files in the destination are overwritten.
                file.CopyTo(temppath, true);
            }

            // If recursive and copying subdirectories, recursively call this method
            if (copySubDirs)
            {
                foreach (DirectoryInfo subdir in dirs)
                {
                    string temppath = Path.Combine(destDirName, subdir.Name);
                    DirectoryCopy(subdir.FullName, temppath, copySubDirs);
                }
            }
        }
    }
}
