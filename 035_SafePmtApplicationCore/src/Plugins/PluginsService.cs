/*
 * Resolves all registered IPlugin instances from the Prism container and calls Initialize or
 * Destroy on each, in the container's order.
 */
using System.Collections.Generic;
using Prism.Ioc;

namespace SafePmt.Application.Core.Plugins
{
    public class PluginsService : IPluginsService
    {
        private readonly IContainerProvider _containerProvider;

        public PluginsService(IContainerProvider containerProvider)
        {
            _containerProvider = containerProvider;
        }

        public void InitializePlugins()
        {
            // Resolved again on each call, so Destroy reaches the initialized instances only if
            // the container reuses them.
            var plugins = _containerProvider.Resolve<IEnumerable<IPlugin>>();
            foreach (var plugin in plugins)
            {
                plugin.Initialize();
            }
        }

        public void DestroyPlugins()
        {
            var plugins = _containerProvider.Resolve<IEnumerable<IPlugin>>();
            foreach (var plugin in plugins)
            {
                plugin.Destroy();
            }
        }
    }
}
