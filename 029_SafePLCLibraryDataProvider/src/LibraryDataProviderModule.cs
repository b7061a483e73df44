/*
 * Registers the cache and the library provider as container singletons, so the one provider the
 * container builds shares the one cache with every other resolver.
 */
using SafePLC.Common.Modularity;
using SafePLC.LibraryDataProvider.Shared;
using Prism.Ioc;

namespace SafePLC.LibraryDataProvider
{
    public class LibraryDataProviderModule : IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<ILibraryDataProviderCache, LibraryDataProviderCache>();
            containerRegistry.RegisterSingleton<ILibraryDataProvider, LibraryDataProvider>();
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
