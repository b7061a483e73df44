using System.Windows;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using SafePmt.Application.Core.ApplicationCoreModuleEvents;
using SafePmt.Application.Core.Plugins;
using SafePmt.Application.SafePlcAdapter.ViewAdapters.Services;
using SafePLC.Common.ServiceFactory;

namespace SafePmt.Application.SafePlcAdapter.ViewAdapters
{
    /// <summary>
    /// Registers nothing and does nothing on initialization; the container provider is only stored.
    /// </summary>
    public class ApplicationSafePlcAdapterModule : IModule
    {
        private readonly IContainerProvider _containerProvider;

        public ApplicationSafePlcAdapterModule(IContainerProvider containerProvider)
        {
            _containerProvider = containerProvider;
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
