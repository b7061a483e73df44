/*
 * Static access point that forwards resolution and registration checks to one container provider.
 * Initialize must run first, and a later call replaces the provider for every caller.
 */
using Prism.Ioc;

namespace SafePLC.Common.ServiceFactory
{
    public static class ServiceLocator
    {
        private static IContainerProvider _containerProvider;
        
        public static void Initialize(IContainerProvider containerProvider)
        {
            _containerProvider = containerProvider;
        }
        
        
        public static T GetService<T>()
        {
            return _containerProvider.Resolve<T>();
        }

        public static bool IsRegistered<T>()
        {
            return _containerProvider.IsRegistered<T>();
        }
    }
}
