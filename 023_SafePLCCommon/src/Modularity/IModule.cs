using Prism.Ioc;

namespace SafePLC.Common.Modularity
{
    /// <summary>
    /// A module that the ModuleHandler loads: it registers its types, then starts.
    /// </summary>
    public interface IModule
    {
        void RegisterTypes(IContainerRegistry containerRegistry);

        void OnInitialized(IContainerProvider containerProvider);
    }
}
