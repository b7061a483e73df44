using SafePLC.Common.Gui.Interactions;
using SafePLC.Common.Gui.Interactions.WaitIndicator;
using Prism.Ioc;

namespace SafePLC.Common.Gui
{
    public partial class CommonGuiModule
    {
        /// <summary>
        /// The interaction services, one each for the whole program; DialogWindow also hosts the
        /// dialogs of Prism's dialog service.
        /// </summary>
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<IDialogProvider, DialogProvider>()
                .RegisterSingleton<IInteractionHandler, InteractionHandler>()
                .RegisterSingleton<IWaitIndicatorService, WaitIndicatorService>()
                .RegisterDialogWindow<DialogWindow>();
        }
    }
}
