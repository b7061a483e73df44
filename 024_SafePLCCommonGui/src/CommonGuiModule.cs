/*
 * Prism module for the common GUI library that implements both the SafePLC and Prism IModule
 * interfaces; its OnInitialized hook takes no action once the container is built.
 */
using SafePLC.Common.Gui.Interactions;
using SafePLC.Common.Gui.Interactions.WaitIndicator;
using SafePLC.Common.Modularity;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Services;
using Prism.Services.Dialogs;

namespace SafePLC.Common.Gui
{
    public partial class CommonGuiModule : IModule, Prism.Modularity.IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
