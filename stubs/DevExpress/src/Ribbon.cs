// Stand-in for DevExpress.Xpf.Ribbon: ribbon window, ribbon with categories, pages and groups, the
// application menu, the status bar and the backstage view, drawn with plain WPF tab controls, buttons
// and panels.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Core.Native;

namespace DevExpress.Xpf.Ribbon
{
    public class DXRibbonWindow : DXWindow
    {
        /// <summary>The first ribbon found in the window's content.</summary>
        public RibbonControl ActualRibbon => Find(this);

        private static RibbonControl Find(object node)
        {
            if (node is RibbonControl ribbon)
                return ribbon;
            if (!(node is DependencyObject d))
                return null;
            foreach (var child in LogicalTreeHelper.GetChildren(d))
            {
                var found = Find(child);
                if (found != null)
                    return found;
            }
            return null;
        }
    }

    /// <summary>The ribbon: one tab per visible page of its visible categories, and the application menu.</summary>
    [ContentProperty(nameof(Categories))]
    public class RibbonControl : RootedControl
    {
        public static readonly DependencyProperty ApplicationMenuProperty = DependencyProperty.Register(
            nameof(ApplicationMenu), typeof(object), typeof(RibbonControl), new PropertyMetadata(null, (d, e) => ((RibbonControl)d).Rebuild()));

        public static readonly DependencyProperty SelectedPageProperty = DependencyProperty.Register(
            nameof(SelectedPage), typeof(RibbonPage), typeof(RibbonControl),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((RibbonControl)d).OnSelectedPageChanged()));

        private readonly TabControl _tabs = new TabControl();
        private readonly Popup _menuPopup = new Popup { StaysOpen = false, Placement = PlacementMode.Bottom };
        private readonly DockPanel _header = new DockPanel();
        private readonly RoutedEventHandler _closeMenu;
        private bool _updating;

        public RibbonControl()
        {
            _closeMenu = (s, e) => _menuPopup.IsOpen = false;
            Categories = new ObservableCollection<RibbonPageCategoryBase>();
            Categories.CollectionChanged += OnCategoriesChanged;
            ToolbarItemLinks = new BarItemLinkCollection();
            ToolbarItemLinks.CollectionChanged += (s, e) => Rebuild();
            _tabs.SelectionChanged += (s, e) =>
            {
                if (e.OriginalSource == _tabs && !_updating)
                    SelectedPage = (_tabs.SelectedItem as TabItem)?.Content as RibbonPage;
            };
            var root = new DockPanel();
            DockPanel.SetDock(_header, Dock.Top);
            root.Children.Add(_header);
            root.Children.Add(_tabs);
            root.Children.Add(_menuPopup);
            Root = root;
            Rebuild();
        }

        public ObservableCollection<RibbonPageCategoryBase> Categories { get; }

        public BarItemLinkCollection ToolbarItemLinks { get; }

        public object ApplicationMenu { get { return GetValue(ApplicationMenuProperty); } set { SetValue(ApplicationMenuProperty, value); } }

        public RibbonPage SelectedPage { get { return (RibbonPage)GetValue(SelectedPageProperty); } set { SetValue(SelectedPageProperty, value); } }

        private void OnCategoriesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (RibbonPageCategoryBase category in e.OldItems)
                    category.Changed -= Rebuild;
            if (e.NewItems != null)
                foreach (RibbonPageCategoryBase category in e.NewItems)
                    category.Changed += Rebuild;
            Rebuild();
        }

        internal void Rebuild()
        {
            _updating = true;
            try
            {
                foreach (TabItem old in _tabs.Items)
                    old.Content = null;
                _tabs.Items.Clear();
                foreach (var category in Categories.Where(c => c.IsVisible))
                {
                    foreach (var page in category.Pages)
                    {
                        page.Ribbon = this;
                        var tab = new TabItem { Content = page };
                        tab.SetBinding(HeaderedContentControl.HeaderProperty, new Binding(nameof(RibbonPage.Caption)) { Source = page });
                        tab.SetBinding(VisibilityProperty, new Binding { Path = new PropertyPath(RibbonPage.IsVisibleProperty), Source = page, Converter = new BooleanToVisibilityConverter() });
                        _tabs.Items.Add(tab);
                    }
                }
                _header.Children.Clear();
                _menuPopup.Child = null;
                if (ApplicationMenu is UIElement menu)
                {
                    var button = new ToggleButton { Content = "File", Padding = new Thickness(8, 2, 8, 2) };
                    button.SetBinding(ToggleButton.IsCheckedProperty, new Binding(nameof(Popup.IsOpen)) { Source = _menuPopup, Mode = BindingMode.TwoWay });
                    _menuPopup.PlacementTarget = button;
                    _menuPopup.Child = menu;
                    // A click on a menu entry closes the menu.
                    menu.RemoveHandler(ButtonBase.ClickEvent, _closeMenu);
                    menu.AddHandler(ButtonBase.ClickEvent, _closeMenu);
                    DockPanel.SetDock(button, Dock.Left);
                    _header.Children.Add(button);
                }
                var toolbar = new StackPanel { Orientation = Orientation.Horizontal };
                foreach (var link in ToolbarItemLinks)
                    toolbar.Children.Add(new BarItemLinkControl(link));
                _header.Children.Add(toolbar);
            }
            finally
            {
                _updating = false;
            }
            OnSelectedPageChanged();
        }

        private void OnSelectedPageChanged()
        {
            var selected = SelectedPage;
            foreach (var page in Categories.SelectMany(c => c.Pages))
                page.SetCurrentValue(RibbonPage.IsSelectedProperty, page == selected);
            _updating = true;
            _tabs.SelectedItem = _tabs.Items.Cast<TabItem>().FirstOrDefault(t => t.Content == selected);
            _updating = false;
            if (selected == null && _tabs.Items.Count > 0)
                SelectedPage = (RibbonPage)((TabItem)_tabs.Items[0]).Content;
        }
    }

    /// <summary>A set of pages; PagesSource with PageTemplate generates one page per item.</summary>
    [ContentProperty(nameof(Pages))]
    public class RibbonPageCategoryBase : FrameworkContentElement
    {
        public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register(
            nameof(Caption), typeof(object), typeof(RibbonPageCategoryBase), new PropertyMetadata(null));

        public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.Register(
            nameof(IsVisible), typeof(bool), typeof(RibbonPageCategoryBase), new PropertyMetadata(true, (d, e) => ((RibbonPageCategoryBase)d).Changed?.Invoke()));

        private readonly List<RibbonPage> _generated = new List<RibbonPage>();
        private IEnumerable _pagesSource;
        private DataTemplate _pageTemplate;

        public RibbonPageCategoryBase()
        {
            Pages = new ObservableCollection<RibbonPage>();
            Pages.CollectionChanged += (s, e) => Changed?.Invoke();
        }

        internal event System.Action Changed;

        public ObservableCollection<RibbonPage> Pages { get; }

        public object Caption { get { return GetValue(CaptionProperty); } set { SetValue(CaptionProperty, value); } }

        public bool IsVisible { get { return (bool)GetValue(IsVisibleProperty); } set { SetValue(IsVisibleProperty, value); } }

        public IEnumerable PagesSource
        {
            get { return _pagesSource; }
            set
            {
                if (_pagesSource is INotifyCollectionChanged oldSource)
                    oldSource.CollectionChanged -= OnPagesSourceChanged;
                _pagesSource = value;
                if (_pagesSource is INotifyCollectionChanged newSource)
                    newSource.CollectionChanged += OnPagesSourceChanged;
                GeneratePages();
            }
        }

        public DataTemplate PageTemplate
        {
            get { return _pageTemplate; }
            set { _pageTemplate = value; GeneratePages(); }
        }

        private void OnPagesSourceChanged(object sender, NotifyCollectionChangedEventArgs e) => GeneratePages();

        private void GeneratePages()
        {
            foreach (var page in _generated)
                Pages.Remove(page);
            _generated.Clear();
            if (_pagesSource == null)
                return;
            foreach (var item in _pagesSource.Cast<object>().ToList())
            {
                var page = _pageTemplate?.LoadContent() as RibbonPage ?? new RibbonPage { Caption = item };
                page.DataContext = item;
                _generated.Add(page);
                Pages.Add(page);
            }
        }
    }

    public class RibbonPageCategory : RibbonPageCategoryBase
    {
    }

    public class RibbonDefaultPageCategory : RibbonPageCategoryBase
    {
    }

    /// <summary>A ribbon tab: its groups side by side.</summary>
    [ContentProperty(nameof(Groups))]
    public class RibbonPage : RootedControl
    {
        public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register(
            nameof(Caption), typeof(object), typeof(RibbonPage), new PropertyMetadata(null));

        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
            nameof(IsSelected), typeof(bool), typeof(RibbonPage), new PropertyMetadata(false, OnIsSelectedChanged));

        public new static readonly DependencyProperty IsVisibleProperty = DependencyProperty.Register(
            nameof(IsVisible), typeof(bool), typeof(RibbonPage), new PropertyMetadata(true));

        private readonly StackPanel _panel = new StackPanel { Orientation = Orientation.Horizontal };

        public RibbonPage()
        {
            Groups = new ObservableCollection<RibbonPageGroup>();
            Groups.CollectionChanged += (s, e) =>
            {
                _panel.Children.Clear();
                foreach (var group in Groups)
                    _panel.Children.Add(group);
            };
            Root = _panel;
        }

        internal RibbonControl Ribbon { get; set; }

        public ObservableCollection<RibbonPageGroup> Groups { get; }

        public object Caption { get { return GetValue(CaptionProperty); } set { SetValue(CaptionProperty, value); } }

        public bool IsSelected { get { return (bool)GetValue(IsSelectedProperty); } set { SetValue(IsSelectedProperty, value); } }

        public new bool IsVisible { get { return (bool)GetValue(IsVisibleProperty); } set { SetValue(IsVisibleProperty, value); } }

        private static void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var page = (RibbonPage)d;
            if ((bool)e.NewValue && page.Ribbon != null && page.Ribbon.SelectedPage != page)
                page.Ribbon.SelectedPage = page;
        }
    }

    /// <summary>A captioned group of bar items on a page: items given directly, then the linked ones.</summary>
    [ContentProperty(nameof(ItemLinks))]
    public class RibbonPageGroup : RootedControl
    {
        public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register(
            nameof(Caption), typeof(object), typeof(RibbonPageGroup), new PropertyMetadata(null));

        private readonly WrapPanel _items = new WrapPanel { Orientation = Orientation.Vertical, MaxHeight = 80 };

        public RibbonPageGroup()
        {
            Items = new BarItemCollection();
            ItemLinks = new BarItemLinkCollection();
            Items.CollectionChanged += (s, e) => Fill();
            ItemLinks.CollectionChanged += (s, e) => Fill();
            var caption = new ContentPresenter { HorizontalAlignment = HorizontalAlignment.Center };
            caption.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(Caption)) { Source = this });
            var panel = new DockPanel { Margin = new Thickness(2, 0, 2, 0) };
            DockPanel.SetDock(caption, Dock.Bottom);
            panel.Children.Add(caption);
            panel.Children.Add(_items);
            Root = new Border { BorderBrush = Brushes.LightGray, BorderThickness = new Thickness(0, 0, 1, 0), Child = panel };
        }

        public BarItemCollection Items { get; }

        public BarItemLinkCollection ItemLinks { get; }

        public object Caption { get { return GetValue(CaptionProperty); } set { SetValue(CaptionProperty, value); } }

        private void Fill()
        {
            _items.Children.Clear();
            foreach (var item in Items)
                _items.Children.Add(new BarItemLinkControl(item));
            foreach (var link in ItemLinks)
                _items.Children.Add(new BarItemLinkControl(link));
        }
    }

    /// <summary>The menu behind the ribbon's File button: its items, and a right pane.</summary>
    [ContentProperty(nameof(ItemLinks))]
    public class ApplicationMenu : RootedControl
    {
        public static readonly DependencyProperty RightPaneProperty = DependencyProperty.Register(
            nameof(RightPane), typeof(object), typeof(ApplicationMenu), new PropertyMetadata(null));

        public static readonly DependencyProperty RightPaneWidthProperty = DependencyProperty.Register(
            nameof(RightPaneWidth), typeof(double), typeof(ApplicationMenu), new PropertyMetadata(double.NaN));

        public static readonly DependencyProperty ShowRightPaneProperty = DependencyProperty.Register(
            nameof(ShowRightPane), typeof(bool), typeof(ApplicationMenu), new PropertyMetadata(false));

        private readonly StackPanel _items = new StackPanel { MinWidth = 150 };

        public ApplicationMenu()
        {
            Items = new BarItemCollection();
            ItemLinks = new BarItemLinkCollection();
            Items.CollectionChanged += (s, e) => Fill();
            ItemLinks.CollectionChanged += (s, e) => Fill();
            var right = new ContentPresenter();
            right.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(RightPane)) { Source = this });
            right.SetBinding(WidthProperty, new Binding(nameof(RightPaneWidth)) { Source = this });
            right.SetBinding(VisibilityProperty, new Binding(nameof(ShowRightPane)) { Source = this, Converter = new BooleanToVisibilityConverter() });
            var panel = new DockPanel { Background = SystemColors.MenuBrush };
            DockPanel.SetDock(right, Dock.Right);
            panel.Children.Add(right);
            panel.Children.Add(_items);
            Root = new Border { BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1), Child = panel };
        }

        public BarItemCollection Items { get; }

        public BarItemLinkCollection ItemLinks { get; }

        public object RightPane { get { return GetValue(RightPaneProperty); } set { SetValue(RightPaneProperty, value); } }

        public object RightPaneContent { get { return RightPane; } set { RightPane = value; } }

        public double RightPaneWidth { get { return (double)GetValue(RightPaneWidthProperty); } set { SetValue(RightPaneWidthProperty, value); } }

        public bool ShowRightPane { get { return (bool)GetValue(ShowRightPaneProperty); } set { SetValue(ShowRightPaneProperty, value); } }

        private void Fill()
        {
            _items.Children.Clear();
            foreach (var item in Items)
                _items.Children.Add(new BarItemLinkControl(item) { HorizontalContentAlignment = HorizontalAlignment.Stretch });
            foreach (var link in ItemLinks)
                _items.Children.Add(new BarItemLinkControl(link) { HorizontalContentAlignment = HorizontalAlignment.Stretch });
        }
    }

    /// <summary>A status bar with linked items on its left and on its right.</summary>
    public class RibbonStatusBarControl : RootedControl
    {
        private readonly StackPanel _left = new StackPanel { Orientation = Orientation.Horizontal };
        private readonly StackPanel _right = new StackPanel { Orientation = Orientation.Horizontal };

        public RibbonStatusBarControl()
        {
            LeftItemLinks = new BarItemLinkCollection();
            RightItemLinks = new BarItemLinkCollection();
            LeftItemLinks.CollectionChanged += (s, e) => Fill(_left, LeftItemLinks);
            RightItemLinks.CollectionChanged += (s, e) => Fill(_right, RightItemLinks);
            var panel = new DockPanel();
            DockPanel.SetDock(_right, Dock.Right);
            panel.Children.Add(_right);
            panel.Children.Add(_left);
            var bar = new StatusBar();
            bar.Items.Add(new StatusBarItem { Content = panel, HorizontalContentAlignment = HorizontalAlignment.Stretch });
            Root = bar;
        }

        public BarItemLinkCollection LeftItemLinks { get; }

        public BarItemLinkCollection RightItemLinks { get; }

        private static void Fill(Panel panel, IEnumerable<BarItemLinkBase> links)
        {
            panel.Children.Clear();
            foreach (var link in links)
                panel.Children.Add(new BarItemLinkControl(link));
        }
    }

    /// <summary>A full-window view with its tabs on the left.</summary>
    public class BackstageViewControl : TabControl
    {
        public BackstageViewControl()
        {
            TabStripPlacement = Dock.Left;
        }
    }

    /// <summary>A backstage tab: Content is its caption, ControlPane what it shows when selected.</summary>
    public class BackstageTabItem : TabItem
    {
        public static readonly DependencyProperty ControlPaneProperty = DependencyProperty.Register(
            nameof(ControlPane), typeof(object), typeof(BackstageTabItem), new PropertyMetadata(null, OnControlPaneChanged));

        private bool _syncing;

        public object ControlPane { get { return GetValue(ControlPaneProperty); } set { SetValue(ControlPaneProperty, value); } }

        /// <summary>
        /// Content ends up holding ControlPane, and the caption moves to Header, so reading Content
        /// back gives the pane. In DevExpress, Content stays the tab's caption.
        /// </summary>
        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            if (_syncing || ReferenceEquals(newContent, ControlPane))
                return;
            Header = newContent;
            Sync(ControlPane);
        }

        private static void OnControlPaneChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => ((BackstageTabItem)d).Sync(e.NewValue);

        private void Sync(object pane)
        {
            _syncing = true;
            Content = pane;
            _syncing = false;
        }
    }

    public class BackstageSeparatorItem : TabItem
    {
        public BackstageSeparatorItem()
        {
            IsEnabled = false;
            Focusable = false;
            Header = new Separator { Width = 100 };
        }
    }
}

namespace DevExpress.Xpf.Ribbon.Customization
{
    // Imported by a caller that uses none of its types; keeps the namespace present.
    internal static class NamespaceMarker { }
}
