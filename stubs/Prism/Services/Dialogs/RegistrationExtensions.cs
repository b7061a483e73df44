// Stand-in for Prism: how an application names its navigation views, dialogs and dialog window.
using System;
using Prism.Ioc;
using Prism.Regions;
using Prism.Services.Dialogs;

namespace Prism.Ioc
{
    public static class ViewRegistrationExtensions
    {
        public static IContainerRegistry RegisterForNavigation<TView>(this IContainerRegistry registry, string name = null)
        {
            return RegisterView(registry, typeof(TView), null, name);
        }

        public static IContainerRegistry RegisterDialog<TView, TViewModel>(this IContainerRegistry registry, string name = null) where TViewModel : IDialogAware
        {
            return RegisterView(registry, typeof(TView), typeof(TViewModel), name);
        }

        public static IContainerRegistry RegisterDialogWindow<TWindow>(this IContainerRegistry registry) where TWindow : IDialogWindow
        {
            return registry.Register(typeof(IDialogWindow), typeof(TWindow));
        }

        private static IContainerRegistry RegisterView(IContainerRegistry registry, Type viewType, Type viewModelType, string name)
        {
            return registry.RegisterInstance(typeof(ViewRegistration), new ViewRegistration(viewType, viewModelType), name ?? viewType.Name);
        }
    }
}
