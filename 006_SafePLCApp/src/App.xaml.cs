using DevExpress.Xpf.Core;
using Prism.Events;
using SafePLC;
using SafePLC.ApplicationServices;
using SafePLC.Common.Gui.Interactions.Ribbon;
using SafePLC.Common.Modularity;
using SafePLC.Common.ServiceFactory;
using SafePLC.Core;
using SafePLC.Core.Interfaces;
using SafePLC.Core.Settings;
using SafePLCApp.Core;
using SafePLCApp.Core.Settings;
using SafePLCApp.MVVM.View;
using SafePLCLogger;
using System;
using System.Printing;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;

namespace SafePLCApp
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {

        public App()
        {
            NBug.Settings.UIMode = NBug.Enums.UIMode.Full;
            NBug.Settings.UIProvider = NBug.Enums.UIProvider.WPF;
            NBug.Settings.MiniDumpType = NBug.Enums.MiniDumpType.Tiny;
            NBug.Settings.SleepBeforeSend = 10;
            NBug.Settings.MaxQueuedReports = 5;
            NBug.Settings.StopReportingAfter = 1825;
            NBug.Settings.StoragePath = NBug.Enums.StoragePath.CurrentDirectory;
            NBug.Settings.WriteLogToDisk = false;
            NBug.Settings.ExitApplicationImmediately = true;
            NBug.Settings.Destination1 = "Type=FTP;Url=ftp://ftp.crashreports.example/;Username=USERNAME;Password=PASSWORD;";
            NBug.Settings.ReleaseMode = true;

            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            Application.Current.DispatcherUnhandledException += CurrentDomain_UnhandledException2;

            InitializeComponent();

            // this will initialize the branding assemblies
            RuntimeHelpers.RunClassConstructor(typeof(Branding).TypeHandle);

            // The splash screen is shown before API and settings initialization so it stays
            // visible while they run.
            DXSplashScreen.Show<MVVM.View.SplashScreen>(WindowStartupLocation.CenterScreen);

            // The core and the plug-ins resolve their services (library provider, ribbon manager) through
            // this factory, so it is set before the API initializes.
            SafePlcApi.Current.ServiceFactory = CreateServiceFactory();

            // initialize Api
            SafePlcApi.Current.Initialize(this, new SimpleDXDialog(), new DXWindowProvider());

            AppDomain.CurrentDomain.FirstChanceException += (sender, eventArgs) =>
            {
                if (eventArgs.Exception.Source == "DevExpress.Xpf.Core.v15.1")
                {
                    return;
                }
            };

            // load settings
            var _ = AppSettingFile.Current;

            Logger.Info("App branding: " + AppInfo.BrandingNameOrDefault, true);
            Logger.Info("App version: " + AppInfo.AppVersionAsString, true);

            this.Activated += (s, e) =>
            {
                // Activated fires every time the application regains focus, so the theme is
                // reapplied and any change to CurrentTheme is picked up then.
                LoadTheme();
            };
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // The command-line arguments (a project file, /opentest, recording) are handled by the
            // core's ApplicationLoadedCommand once the window has been rendered.
            MainWindow mainWind = new MainWindow();
            mainWind.Show();
        }

        /// Plug-ins loaded by assembly name, in this order: a module may resolve what an earlier one
        /// registered (the slave device editor dialog needs the ribbon manager, the interaction
        /// handler and the library provider).
        private static readonly string[] ModuleNames =
        {
            "SafePLC.Common", "SafePlc.Common.Localization", "SafePLC.Common.Gui",
            "SafePLC.LibraryDataProvider", "SafePLC.LibraryProvider", "SafePLC.LORRITOR.Import",
            "SafePLC.LibrarySlaveDeviceEditor", "SafePLC.LibrarySlaveDeviceEditor.Dialog"
        };

        /// Builds the program's service factory: the services the modules expect from their host,
        /// then the modules.
        private static ServiceFactory CreateServiceFactory()
        {
            var serviceFactory = new ServiceFactory();
            serviceFactory.RegisterSingletonService<IEventAggregator, EventAggregator>();
            serviceFactory.RegisterSingletonService<IRibbonManager, RibbonManager>();

            var moduleHandler = new ModuleHandler();
            foreach (string moduleName in ModuleNames)
            {
                moduleHandler.RegisterModule(serviceFactory, moduleName);
            }
            return serviceFactory;
        }

        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // PrintQueueException and ArithmeticException are never passed to NBug, so neither
            // produces a crash report from this handler.
            if (e.ExceptionObject is PrintQueueException || e.ExceptionObject is ArithmeticException)
            {
                return;
            }

            NBug.Handler.UnhandledException(sender, e);
        }

        void CurrentDomain_UnhandledException2(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Same filter as the AppDomain handler, applied to exceptions raised on the UI
            // dispatcher.
            if (e.Exception is PrintQueueException || e.Exception is ArithmeticException)
            {
                return;
            }
            NBug.Handler.DispatcherUnhandledException(sender, e);
        }


        void ApplicationExit(object sender, ExitEventArgs e)
        {
        }

        private void LoadTheme()
        {
            // An empty saved theme name, or one no longer found, falls back to
            // MainSettings.DefaultTheme. The setting is rewritten only when that default exists;
            // otherwise the current theme stays as it is.
            if (string.IsNullOrWhiteSpace(AppInfo.SettingFile.MainSettings.CurrentTheme) ||
                Theme.FindTheme(AppInfo.SettingFile.MainSettings.CurrentTheme) == null)
            {
                Theme theme = Theme.FindTheme(MainSettings.DefaultTheme);
                if (theme != null)
                {
                    ThemeManager.ApplicationThemeName = theme.Name;
                    AppInfo.SettingFile.MainSettings.CurrentTheme = MainSettings.DefaultTheme;
                }
            }
            else
                ThemeManager.ApplicationThemeName = Theme.FindTheme(AppInfo.SettingFile.MainSettings.CurrentTheme).Name;
        }
    }

}
