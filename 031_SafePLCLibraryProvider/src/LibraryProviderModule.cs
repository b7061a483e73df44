/*
 * Registers the library services as container singletons. Every consumer, including
 * LibraryProvider, therefore gets the same factory instance and so the same loaded library
 * service.
 */
using Prism.Ioc;
using Prism.Modularity;
using SafePLC.Common.Modularity;
using SafePLC.LibraryProvider.Services;

namespace SafePLC.LibraryProvider
{
    public class LibraryProviderModule : SafePLC.Common.Modularity.IModule, Prism.Modularity.IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<ILibraryServiceFactory, LibraryServiceFactory>();
            containerRegistry.RegisterSingleton<ILibraryProvider, LibraryProvider>();
            containerRegistry.RegisterSingleton<ILibraryExternalChangesHandler, LibraryExternalChangesHandler>();
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
