using System.Windows;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using static SafePmt.Application.Core.ApplicationCoreModuleEvents;
using SafePmt.Application.Core.Plugins;
using SafePmt.Application.Core.ShellInterfaces;
using SafePmt.Application.SafePlcAdapter.Log;
using SafePmt.Application.SafePlcAdapter.ServiceMocks;
using SafePmt.Application.SafePlcAdapter.ViewAdapters.DeviceInterface;
using SafePmt.Application.SafePlcAdapter.ViewAdapters.Services;
using SafePLC.Common.Gui.Dialogs.Views;
using SafePLC.Common.Logger.Interfaces;
using SafePLC.Common.ServiceFactory;
using SafePLC.LibraryDataProvider.Shared;

namespace SafePmt.Application.SafePlcAdapter.ViewAdapters
{
    /// <summary>
    /// Registers the adapter's plugin, services, icons, log transport and views, and starts the
    /// SafePLC engine once the container is built.
    /// </summary>
    public class ApplicationSafePlcAdapterModule : IModule
    {
        private readonly IContainerProvider _containerProvider;
        private IContainerRegistry _containerRegistry;

        public ApplicationSafePlcAdapterModule(IContainerProvider containerProvider)
        {
            _containerProvider = containerProvider;
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            _containerRegistry = containerRegistry;

            containerRegistry.RegisterSingleton<IPlugin, ApplicationSafePlcAdapterPlugin>("ApplicationSafePlcAdapterPlugin")
                .RegisterSingleton<ISafePlcService, SafePlcService>()
                .RegisterSingleton<DeviceInterfaceCommandsService>()
                .RegisterSingleton<DeviceInterfaceCommandsProvider>()
                .RegisterSingleton<IIconProvider, IconProvider>()
                .RegisterSingleton<ILoggerTransport, LoggerPubSubTransport>()
                // The library data the core's library provider reads: the archive built into this part.
                .RegisterSingleton<ILibraryDataProvider, DummyLibraryDataProvider>()
                .RegisterSingleton<ILibraryDataProviderCache, DummyLibraryDataProviderCache>()
                // The licence activation shows its dialog through this service.
                .RegisterSingleton(typeof(DevExpress.Mvvm.IDialogService), () => new DevExpress.Xpf.Core.DialogService
                {
                    ViewTemplate = new DataTemplate { VisualTree = new FrameworkElementFactory(typeof(LicenseDialogView)) }
                })
                .RegisterDialog<ConnectionSettingsViewAdapter, ConnectionSettingsViewAdapterViewModel>("ConnectionSettingsViewAdapter");
        }

        /// <summary>
        /// The engine starts, and the services that take over an opened file subscribe, before the
        /// plugins start and the start file opens.
        /// </summary>
        public void OnInitialized(IContainerProvider containerProvider)
        {
            containerProvider.Resolve<ISafePlcService>().Initialize(_containerRegistry, containerProvider);
            containerProvider.Resolve<DeviceInterfaceCommandsProvider>();
            containerProvider.Resolve<IRegionManager>().RegisterViewWithRegion("MessagesRegion", typeof(MessagesViewAdapter));
        }
    }
}
