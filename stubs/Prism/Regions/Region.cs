// Stand-in for Prism (Prism.Regions): a region keeps its views, which of them are active, and
// navigates to views registered by name.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using Prism.Ioc;

namespace Prism.Regions
{
    public interface IViewsCollection : IEnumerable<object>, INotifyCollectionChanged
    {
        bool Contains(object value);
    }

    public interface IRegion
    {
        string Name { get; set; }

        IViewsCollection Views { get; }

        IViewsCollection ActiveViews { get; }

        void Add(object view);

        void Remove(object view);

        void Activate(object view);

        void RequestNavigate(Uri source, NavigationParameters navigationParameters);
    }

    internal class ViewsCollection : ObservableCollection<object>, IViewsCollection
    {
    }

    /// <summary>A region where one view at a time is active.</summary>
    public class Region : IRegion
    {
        private readonly ViewsCollection _views = new ViewsCollection();
        private readonly ViewsCollection _activeViews = new ViewsCollection();

        public string Name { get; set; }

        public IViewsCollection Views => _views;

        public IViewsCollection ActiveViews => _activeViews;

        public virtual void Add(object view)
        {
            if (_views.Contains(view))
                throw new InvalidOperationException("The view is already in region " + Name);
            _views.Add(view);
        }

        public void Remove(object view)
        {
            // A view that is not in the region is ignored here; Prism throws ArgumentException.
            _activeViews.Remove(view);
            _views.Remove(view);
        }

        public virtual void Activate(object view)
        {
            foreach (var active in _activeViews.Where(v => v != view).ToList())
                _activeViews.Remove(active);
            AddActive(view);
        }

        protected void AddActive(object view)
        {
            if (!_activeViews.Contains(view))
                _activeViews.Add(view);
        }

        public void RequestNavigate(Uri source, NavigationParameters navigationParameters)
        {
            var context = new NavigationContext(source, navigationParameters);
            var container = ContainerLocator.Container;
            var registration = (ViewRegistration)container.Resolve(typeof(ViewRegistration), source.OriginalString);

            var view = _views.FirstOrDefault(v => registration.ViewType.IsInstanceOfType(v)
                && (NavigationAware(v)?.IsNavigationTarget(context) ?? true));
            if (view == null)
            {
                view = container.Resolve(registration.ViewType);
                AutowireViewModel(view, registration, container);
                Add(view);
            }

            // Deactivated views stay in Views; IRegionMemberLifetime.KeepAlive is not honoured,
            // unlike Prism.
            foreach (var active in _activeViews.Where(v => v != view).ToList())
                NavigationAware(active)?.OnNavigatedFrom(context);
            Activate(view);
            NavigationAware(view)?.OnNavigatedTo(context);
        }

        private static INavigationAware NavigationAware(object view)
        {
            return view as INavigationAware ?? (view as FrameworkElement)?.DataContext as INavigationAware;
        }

        /// <summary>
        /// Gives a new view without a DataContext its view model: the registered one, or the class
        /// named like the view with "Model" added, beside it.
        /// </summary>
        internal static void AutowireViewModel(object view, ViewRegistration registration, IContainerProvider container)
        {
            if (!(view is FrameworkElement element) || element.DataContext != null)
                return;
            var viewType = view.GetType();
            // Looks in the view's own namespace; Prism's default moves .Views. to .ViewModels.
            // first.
            var viewModelType = registration?.ViewModelType ?? viewType.Assembly.GetType(viewType.FullName + "Model");
            if (viewModelType != null)
                element.DataContext = container.Resolve(viewModelType);
        }
    }

    /// <summary>A region where every view is active, such as a document group.</summary>
    public class AllActiveRegion : Region
    {
        public override void Add(object view)
        {
            base.Add(view);
            AddActive(view);
        }

        public override void Activate(object view)
        {
            AddActive(view);
        }
    }
}
