using System.Windows;
using CustomPresentation.Core.Implementations;
using CustomPresentation.Core.Interfaces;
using DevExpress.Xpf.Docking;
using Prism;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using SafePlc.Common.Localization;
using SafePlc.Common.Localization.Manager;
using SafePLC.Common;
using SafePLC.Common.Gui;
using SafePLC.LibraryProvider;
using SafePmt.Application.Application;
using SafePmt.Application.Core;
using SafePmt.Application.Core.Plugins;
using SafePmt.Application.Core.Pmt.Model;
using SafePmt.Application.Core.ShellInterfaces;
using SafePmt.Application.Regions;
using SafePmt.Application.SafePlcAdapter.ViewAdapters;
using SafePmt.Application.Views;
using SafePmt.Application.Views.Browser;
using SafePmt.Application.Views.Document;
using SafePmt.Application.Views.Pdf;
using SafePmt.Application.Views.Ribbon;
using SafePmt.Application.Views.Settings;

namespace SafePmt.Application
{
    /// <summary>
    /// The start of the program: the shell with its regions, the shell services, and the modules of
    /// the common parts, the PMT core and the SafePLC adapter.
    /// </summary>
    public partial class App : PrismApplication
    {
        private Window _shell;

        protected override Window CreateShell()
        {
            return _shell = Container.Resolve<MainWindow>();
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<RibbonView>()
                .RegisterSingleton<ApplicationInfoViewModel>()
                .RegisterSingleton<IRibbonService, RibbonService>()
                .RegisterSingleton<IBrowserService, BrowserService>()
                .RegisterSingleton<ICustomPresentationService, CustomPresentationService>()
                .RegisterSingleton<ApplicationCommandsService>()
                .RegisterForNavigation<DocumentView>(NavigationUris.Document.OriginalString)
                .RegisterForNavigation<Views.CustomDataView.CustomDataView>(NavigationUris.CustomView.OriginalString)
                .RegisterForNavigation<PdfView>(NavigationUris.PdfView.OriginalString)
                .RegisterDialog<SettingsView, SettingsViewModel>("SettingsView");
        }

        protected override void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
        {
            moduleCatalog.AddModule<CommonModule>()
                .AddModule<CommonGuiModule>()
                .AddModule<CommonLocalizationModule>()
                .AddModule<LibraryProviderModule>()
                .AddModule<ApplicationCoreModule>()
                .AddModule<ApplicationSafePlcAdapterModule>();
        }

        protected override void ConfigureRegionAdapterMappings(RegionAdapterMappings regionAdapterMappings)
        {
            base.ConfigureRegionAdapterMappings(regionAdapterMappings);
            regionAdapterMappings.RegisterMapping(typeof(DocumentGroup), Container.Resolve<DocumentGroupAdapter>());
        }

        /// <summary>
        /// The file named on the command line opens when the file service is first built, by the
        /// plugins: the shell's view model and the texts of an opened file are subscribed before.
        /// </summary>
        protected override void OnInitialized()
        {
            // The texts of an opened file join the program's own before its views are built.
            var localizationManager = Container.Resolve<ILocalizationManager>();
            Container.Resolve<IEventAggregator>().GetEvent<ApplicationCoreModuleEvents.PmtModelChanged>()
                .Subscribe(pmt => localizationManager.RegisterLocalizationGroup("Pmt", pmt.GetLocalizationResources()), true);

            // The shell's view model uses the modules' services, which exist only now.
            _shell.DataContext = Container.Resolve<ApplicationInfoViewModel>();

            Container.Resolve<IPluginsService>().InitializePlugins();
            Container.Resolve<ApplicationCommandsService>().Initialize();

            Container.Resolve<IRegionManager>()
                .RegisterViewWithRegion(ViewRegions.RibbonRegion, typeof(RibbonView))
                .RegisterViewWithRegion(ViewRegions.BrowserRegion, typeof(BrowserView));
        }

        protected override void OnExit(ExitEventArgs e)
        {
            Container?.Resolve<IPluginsService>().DestroyPlugins();
            base.OnExit(e);
        }
    }
}
