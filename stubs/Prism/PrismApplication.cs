// Stand-in for Prism (PrismApplication): the application base that builds the container, the
// shell with its regions, and the modules.
using System.Windows;
using System.Windows.Controls;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using Prism.Services.Dialogs;
using Prism.Unity;

namespace Prism
{
    public abstract class PrismApplication : Application
    {
        public IContainerProvider Container => ContainerLocator.Container;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            ContainerLocator.SetContainerExtension(() => new UnityContainerExtension());
            var container = ContainerLocator.Current;

            var moduleCatalog = new ModuleCatalog();
            var regionAdapterMappings = new RegionAdapterMappings();
            container.RegisterInstance(typeof(IModuleCatalog), moduleCatalog)
                .RegisterInstance(typeof(RegionAdapterMappings), regionAdapterMappings)
                .RegisterSingleton(typeof(IEventAggregator), typeof(EventAggregator))
                .RegisterSingleton(typeof(IRegionManager), typeof(RegionManager))
                .RegisterSingleton(typeof(IRegionBehaviorFactory), typeof(RegionBehaviorFactory))
                .RegisterSingleton(typeof(IDialogService), typeof(DialogService));
            RegisterTypes(container);
            ConfigureModuleCatalog(moduleCatalog);
            ConfigureRegionAdapterMappings(regionAdapterMappings);

            // Unlike Prism, the shell gets no view model autowiring and no region manager here.
            var shell = CreateShell();
            moduleCatalog.InitializeModules(container);
            // MainWindow is still unset here; Prism sets it before OnInitialized.
            OnInitialized();
            if (shell is Window window)
            {
                MainWindow = window;
                window.Show();
            }
        }

        protected abstract Window CreateShell();

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected virtual void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
        {
        }

        protected virtual void ConfigureRegionAdapterMappings(RegionAdapterMappings regionAdapterMappings)
        {
            var behaviorFactory = Container.Resolve<IRegionBehaviorFactory>();
            regionAdapterMappings.RegisterMapping(typeof(ContentControl), new ContentControlRegionAdapter(behaviorFactory));
            regionAdapterMappings.RegisterMapping(typeof(ItemsControl), new ItemsControlRegionAdapter(behaviorFactory));
        }

        protected virtual void OnInitialized()
        {
        }
    }
}
