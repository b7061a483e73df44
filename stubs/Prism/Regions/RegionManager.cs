// Stand-in for Prism (Prism.Regions): the region manager, its attached RegionName property and the
// adapters that turn a control into a region.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Prism.Ioc;

namespace Prism.Regions
{
    public interface IRegionCollection : IEnumerable<IRegion>
    {
        IRegion this[string regionName] { get; }

        void Add(IRegion region);

        bool ContainsRegionWithName(string regionName);
    }

    public interface IRegionManager
    {
        IRegionCollection Regions { get; }

        void RequestNavigate(string regionName, Uri source, NavigationParameters navigationParameters);

        IRegionManager RegisterViewWithRegion(string regionName, Type viewType);
    }

    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
            "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, OnRegionNameChanged));

        public static void SetRegionName(DependencyObject regionTarget, string regionName) => regionTarget.SetValue(RegionNameProperty, regionName);

        public static string GetRegionName(DependencyObject regionTarget) => (string)regionTarget.GetValue(RegionNameProperty);

        private readonly List<(string RegionName, Type ViewType)> _pendingViews = new List<(string, Type)>();

        public RegionManager()
        {
            Regions = new RegionCollection(this);
        }

        public IRegionCollection Regions { get; }

        /// <summary>The view is put into the region now, or as soon as the region is created.</summary>
        public IRegionManager RegisterViewWithRegion(string regionName, Type viewType)
        {
            if (Regions.ContainsRegionWithName(regionName))
                AddView(Regions[regionName], viewType);
            else
                _pendingViews.Add((regionName, viewType));
            return this;
        }

        private void OnRegionAdded(IRegion region)
        {
            foreach (var pending in _pendingViews.Where(p => p.RegionName == region.Name).ToList())
            {
                _pendingViews.Remove(pending);
                AddView(region, pending.ViewType);
            }
        }

        private static void AddView(IRegion region, Type viewType)
        {
            var container = ContainerLocator.Container;
            var view = container.Resolve(viewType);
            Region.AutowireViewModel(view, null, container);
            region.Add(view);
            region.Activate(view);
        }

        public void RequestNavigate(string regionName, Uri source, NavigationParameters navigationParameters)
        {
            Regions[regionName].RequestNavigate(source, navigationParameters);
        }

        /// <summary>
        /// A control named as a region becomes one of the application's region manager, through
        /// the adapter mapped to its type.
        /// </summary>
        private static void OnRegionNameChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            var container = ContainerLocator.Container;
            if (container == null || e.NewValue == null)
                return;
            var adapter = container.Resolve<RegionAdapterMappings>().GetMapping(target.GetType());
            var region = adapter.Initialize(target, (string)e.NewValue);
            container.Resolve<IRegionManager>().Regions.Add(region);
        }

        private class RegionCollection : IRegionCollection
        {
            private readonly List<IRegion> _regions = new List<IRegion>();
            private readonly RegionManager _owner;

            public RegionCollection(RegionManager owner)
            {
                _owner = owner;
            }

            public IRegion this[string regionName] => _regions.FirstOrDefault(r => r.Name == regionName)
                ?? throw new KeyNotFoundException("The region manager has no region named " + regionName);

            public void Add(IRegion region)
            {
                if (ContainsRegionWithName(region.Name))
                    throw new ArgumentException("A region named " + region.Name + " is already registered");
                _regions.Add(region);
                _owner.OnRegionAdded(region);
            }

            public bool ContainsRegionWithName(string regionName) => _regions.Any(r => r.Name == regionName);

            public IEnumerator<IRegion> GetEnumerator() => _regions.GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }
    }

    public interface IRegionAdapter
    {
        IRegion Initialize(object regionTarget, string regionName);
    }

    /// <summary>Handed to region adapters; this stand-in attaches no extra region behaviours.</summary>
    public interface IRegionBehaviorFactory
    {
    }

    public class RegionBehaviorFactory : IRegionBehaviorFactory
    {
    }

    public abstract class RegionAdapterBase<T> : IRegionAdapter where T : class
    {
        /// <summary>
        /// The factory is ignored here, so regions get no behaviours; Prism's adapter base uses it
        /// to attach its default region behaviours.
        /// </summary>
        protected RegionAdapterBase(IRegionBehaviorFactory regionBehaviorFactory)
        {
        }

        public IRegion Initialize(T regionTarget, string regionName)
        {
            var region = CreateRegion();
            region.Name = regionName;
            Adapt(region, regionTarget);
            return region;
        }

        IRegion IRegionAdapter.Initialize(object regionTarget, string regionName) => Initialize((T)regionTarget, regionName);

        protected abstract void Adapt(IRegion region, T regionTarget);

        protected abstract IRegion CreateRegion();
    }

    /// <summary>Which adapter serves which control type; a type's base types are looked up too.</summary>
    public class RegionAdapterMappings
    {
        private readonly Dictionary<Type, IRegionAdapter> _mappings = new Dictionary<Type, IRegionAdapter>();

        public void RegisterMapping(Type controlType, IRegionAdapter adapter) => _mappings[controlType] = adapter;

        public IRegionAdapter GetMapping(Type controlType)
        {
            for (var type = controlType; type != null; type = type.BaseType)
                if (_mappings.TryGetValue(type, out var adapter))
                    return adapter;
            throw new KeyNotFoundException("No region adapter is mapped to " + controlType);
        }
    }

    /// <summary>Shows the one active view as the control's content.</summary>
    public class ContentControlRegionAdapter : RegionAdapterBase<ContentControl>
    {
        public ContentControlRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory) : base(regionBehaviorFactory)
        {
        }

        /// <summary>
        /// Content the control already has is replaced here; Prism's adapter throws when the
        /// control's Content is already set or bound.
        /// </summary>
        protected override void Adapt(IRegion region, ContentControl regionTarget)
        {
            region.ActiveViews.CollectionChanged += (s, e) => regionTarget.Content = region.ActiveViews.FirstOrDefault();
        }

        protected override IRegion CreateRegion() => new Region();
    }

    /// <summary>Shows every view of the region as an item of the control.</summary>
    public class ItemsControlRegionAdapter : RegionAdapterBase<ItemsControl>
    {
        public ItemsControlRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory) : base(regionBehaviorFactory)
        {
        }

        /// <summary>
        /// An ItemsSource already set is replaced here; Prism's adapter throws when the control
        /// already has an ItemsSource.
        /// </summary>
        protected override void Adapt(IRegion region, ItemsControl regionTarget)
        {
            regionTarget.ItemsSource = region.Views;
        }

        protected override IRegion CreateRegion() => new AllActiveRegion();
    }
}
