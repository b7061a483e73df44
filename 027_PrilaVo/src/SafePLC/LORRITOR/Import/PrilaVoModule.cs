/*
 * Prism module registering the import service, the view model, the view factory and the data
 * collector. Only the collector is registered as a singleton, so the view model and anything else
 * resolving IESIDataCollector share one instance and its import state.
 */
using PrilaVo.View;
using PrilaVo.View.Services;
using PrilaVo.View.Services.Collector;
using PrilaVo.View.Services.Collector.Interfaces;
using PrilaVo.View.ViewModels;
using Prism.Ioc;
using SafePLC.Common.Modularity;

namespace SafePLC.LORRITOR.Import
{
    public class PrilaVoModule : IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.Register<IESIService, LORRITORService>();

            containerRegistry.Register<PrilaVoViewModel>();
            containerRegistry.Register<PrilaVoViewFactory>();

            containerRegistry.RegisterSingleton<IESIDataCollector, LORRITORDataCollector>();
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
