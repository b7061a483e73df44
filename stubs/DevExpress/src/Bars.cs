// Stand-in for DevExpress.Xpf.Bars: bar items (buttons, check, static, sub-menu and editor items), the
// links that place them by name, bars, tool bars and the manager that holds them. Items are content
// elements; BarItemLinkControl draws one as a plain WPF button, toggle, text, menu or editor.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using DevExpress.Xpf.Editors.Settings;

namespace DevExpress.Xpf.Bars
{
    [Flags]
    public enum RibbonItemStyles
    {
        Default = 0,
        Large = 1,
        SmallWithText = 2,
        SmallWithoutText = 4,
        All = Large | SmallWithText | SmallWithoutText
    }

    public class ItemClickEventArgs : RoutedEventArgs
    {
        public ItemClickEventArgs(BarItem item, BarItemLinkBase link)
        {
            Item = item;
            Link = link;
        }

        public BarItem Item { get; }

        public BarItemLinkBase Link { get; }
    }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    /// <summary>A command-like entry of a bar, a ribbon group or a menu.</summary>
    public abstract class BarItem : FrameworkContentElement
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register(
            nameof(Content), typeof(object), typeof(BarItem), new PropertyMetadata(null));

        public static readonly DependencyProperty GlyphProperty = DependencyProperty.Register(
            nameof(Glyph), typeof(ImageSource), typeof(BarItem), new PropertyMetadata(null));

        public static readonly DependencyProperty LargeGlyphProperty = DependencyProperty.Register(
            nameof(LargeGlyph), typeof(ImageSource), typeof(BarItem), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
            nameof(Command), typeof(ICommand), typeof(BarItem), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(
            nameof(CommandParameter), typeof(object), typeof(BarItem), new PropertyMetadata(null));

        public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.Register(
            nameof(IsVisible), typeof(bool), typeof(BarItem), new PropertyMetadata(true));

        public static readonly DependencyProperty RibbonStyleProperty = DependencyProperty.Register(
            nameof(RibbonStyle), typeof(RibbonItemStyles), typeof(BarItem), new PropertyMetadata(RibbonItemStyles.Default));

        public event ItemClickEventHandler ItemClick;

        public event ItemClickEventHandler BeforeCommandExecute;

        public object Content { get { return GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }

        public ImageSource Glyph { get { return (ImageSource)GetValue(GlyphProperty); } set { SetValue(GlyphProperty, value); } }

        /// <summary>
        /// Stored but never drawn in this stub, which shows only Glyph; DevExpress shows LargeGlyph
        /// for items displayed large.
        /// </summary>
        public ImageSource LargeGlyph { get { return (ImageSource)GetValue(LargeGlyphProperty); } set { SetValue(LargeGlyphProperty, value); } }

        public ICommand Command { get { return (ICommand)GetValue(CommandProperty); } set { SetValue(CommandProperty, value); } }

        public object CommandParameter { get { return GetValue(CommandParameterProperty); } set { SetValue(CommandParameterProperty, value); } }

        public bool IsVisible { get { return (bool)GetValue(IsVisibleProperty); } set { SetValue(IsVisibleProperty, value); } }


        /// <summary>
        /// Stored and never read in this stub; in DevExpress it picks how the item is shown inside
        /// a ribbon group.
        /// </summary>
        public RibbonItemStyles RibbonStyle { get { return (RibbonItemStyles)GetValue(RibbonStyleProperty); } set { SetValue(RibbonStyleProperty, value); } }

        /// <summary>Raises BeforeCommandExecute and ItemClick, then runs the command if it can run.</summary>
        public void PerformClick(BarItemLinkBase link = null)
        {
            var args = new ItemClickEventArgs(this, link);
            BeforeCommandExecute?.Invoke(this, args);
            ItemClick?.Invoke(this, args);
            var command = Command;
            if (command != null && command.CanExecute(CommandParameter))
                command.Execute(CommandParameter);
        }
    }

    public class BarButtonItem : BarItem
    {
    }

    public class BarCheckItem : BarItem
    {
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register(
            nameof(IsChecked), typeof(bool?), typeof(BarCheckItem),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public bool? IsChecked { get { return (bool?)GetValue(IsCheckedProperty); } set { SetValue(IsCheckedProperty, value); } }
    }

    public class BarStaticItem : BarItem
    {
    }

    [ContentProperty(nameof(ItemLinks))]
    public class BarSubItem : BarItem
    {
        public BarSubItem()
        {
            ItemLinks = new BarItemLinkCollection();
        }

        public BarItemLinkCollection ItemLinks { get; }
    }

    public class BarEditItem : BarItem
    {
        public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register(
            nameof(EditValue), typeof(object), typeof(BarEditItem),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty EditSettingsProperty = DependencyProperty.Register(
            nameof(EditSettings), typeof(BaseEditSettings), typeof(BarEditItem), new PropertyMetadata(null, OnEditSettingsChanged));

        public static readonly DependencyProperty EditWidthProperty = DependencyProperty.Register(
            nameof(EditWidth), typeof(double), typeof(BarEditItem), new PropertyMetadata(double.NaN));

        public object EditValue { get { return GetValue(EditValueProperty); } set { SetValue(EditValueProperty, value); } }

        public BaseEditSettings EditSettings { get { return (BaseEditSettings)GetValue(EditSettingsProperty); } set { SetValue(EditSettingsProperty, value); } }

        public double EditWidth { get { return (double)GetValue(EditWidthProperty); } set { SetValue(EditWidthProperty, value); } }

        protected override IEnumerator LogicalChildren =>
            EditSettings == null ? Enumerable.Empty<object>().GetEnumerator() : new object[] { EditSettings }.GetEnumerator();

        private static void OnEditSettingsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = (BarEditItem)d;
            if (e.OldValue != null)
                item.RemoveLogicalChild(e.OldValue);
            if (e.NewValue != null)
                item.AddLogicalChild(e.NewValue);
        }
    }

    /// <summary>Places the bar item of the manager whose Name is BarItemName.</summary>
    public class BarItemLinkBase : FrameworkContentElement
    {
        public static readonly DependencyProperty BarItemNameProperty = DependencyProperty.Register(
            nameof(BarItemName), typeof(string), typeof(BarItemLinkBase), new PropertyMetadata(null));

        public string BarItemName { get { return (string)GetValue(BarItemNameProperty); } set { SetValue(BarItemNameProperty, value); } }

        internal BarItem Resolve(BarManager manager) =>
            manager?.Items.FirstOrDefault(i => i.Name == BarItemName);
    }

    public class BarItemLink : BarItemLinkBase { }

    public class BarButtonItemLink : BarItemLink { }

    public class BarCheckItemLink : BarItemLink { }

    public class BarStaticItemLink : BarItemLink { }

    public class BarSubItemLink : BarItemLink { }

    public class BarEditItemLink : BarItemLink { }

    public class BarItemLinkCollection : ObservableCollection<BarItemLinkBase> { }

    public class BarItemCollection : ObservableCollection<BarItem> { }

    public enum BarContainerType
    {
        None,
        Top,
        Bottom,
        Left,
        Right
    }

    public class BarDockInfo : DependencyObject
    {
        public static readonly DependencyProperty ContainerTypeProperty = DependencyProperty.Register(
            nameof(ContainerType), typeof(BarContainerType), typeof(BarDockInfo), new PropertyMetadata(BarContainerType.Top));

        public BarContainerType ContainerType { get { return (BarContainerType)GetValue(ContainerTypeProperty); } set { SetValue(ContainerTypeProperty, value); } }
    }

    /// <summary>A tool bar or status bar of the manager.</summary>
    [ContentProperty(nameof(ItemLinks))]
    public class Bar : FrameworkContentElement
    {
        public static readonly DependencyProperty IsStatusBarProperty = DependencyProperty.Register(
            nameof(IsStatusBar), typeof(bool), typeof(Bar), new PropertyMetadata(false));

        public Bar()
        {
            ItemLinks = new BarItemLinkCollection();
            DockInfo = new BarDockInfo();
        }

        public bool IsStatusBar { get { return (bool)GetValue(IsStatusBarProperty); } set { SetValue(IsStatusBarProperty, value); } }

        public BarDockInfo DockInfo { get; set; }

        public BarItemLinkCollection ItemLinks { get; }
    }

    /// <summary>
    /// Holds the bar items (found by name by the links below it) and the bars, which it docks around
    /// its content.
    /// </summary>
    public class BarManager : ContentControl
    {
        public static readonly DependencyProperty BarManagerProperty = DependencyProperty.RegisterAttached(
            "BarManager", typeof(BarManager), typeof(BarManager), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        private readonly DockPanel _root = new DockPanel();
        private readonly ContentPresenter _presenter = new ContentPresenter();

        public BarManager()
        {
            Items = new BarItemCollection();
            Bars = new ObservableCollection<Bar>();
            Items.CollectionChanged += OnLogicalCollectionChanged;
            Bars.CollectionChanged += OnLogicalCollectionChanged;
            Bars.CollectionChanged += (s, e) => ArrangeBars();
            SetBarManager(this, this);
            _presenter.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(Content)) { Source = this });
            _root.Children.Add(_presenter);
            Template = null;
            AddVisualChild(_root);
        }

        public BarItemCollection Items { get; }

        public ObservableCollection<Bar> Bars { get; }

        public static BarManager GetBarManager(DependencyObject d) => (BarManager)d.GetValue(BarManagerProperty);

        public static void SetBarManager(DependencyObject d, BarManager value) => d.SetValue(BarManagerProperty, value);

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => _root;

        protected override Size MeasureOverride(Size constraint)
        {
            _root.Measure(constraint);
            return _root.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            _root.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        protected override IEnumerator LogicalChildren =>
            Items.Cast<object>().Concat(Bars).Concat(Content == null ? new object[0] : new[] { Content }).GetEnumerator();

        private void OnLogicalCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (var item in e.OldItems)
                    RemoveLogicalChild(item);
            if (e.NewItems != null)
                foreach (var item in e.NewItems)
                    AddLogicalChild(item);
        }

        private void ArrangeBars()
        {
            _root.Children.Clear();
            foreach (var bar in Bars)
            {
                var control = new BarControl(bar);
                switch (bar.DockInfo?.ContainerType ?? BarContainerType.Top)
                {
                    case BarContainerType.Bottom: DockPanel.SetDock(control, Dock.Bottom); break;
                    case BarContainerType.Left: DockPanel.SetDock(control, Dock.Left); break;
                    case BarContainerType.Right: DockPanel.SetDock(control, Dock.Right); break;
                    default: DockPanel.SetDock(control, Dock.Top); break;
                }
                _root.Children.Add(control);
            }
            _root.Children.Add(_presenter);
        }
    }

    /// <summary>Draws a bar: a status bar or a tool bar with its links.</summary>
    internal class BarControl : ContentControl
    {
        public BarControl(Bar bar)
        {
            ItemsControl strip = bar.IsStatusBar ? (ItemsControl)new StatusBar() : new ToolBar();
            foreach (var link in bar.ItemLinks)
                strip.Items.Add(new BarItemLinkControl(link));
            bar.ItemLinks.CollectionChanged += (s, e) =>
            {
                strip.Items.Clear();
                foreach (var link in bar.ItemLinks)
                    strip.Items.Add(new BarItemLinkControl(link));
            };
            Content = strip;
        }
    }

    /// <summary>A tool bar placed in the content of the window; its links name items of the manager.</summary>
    [ContentProperty(nameof(ItemLinks))]
    public class ToolBarControl : ContentControl
    {
        public static readonly DependencyProperty AllowQuickCustomizationProperty = DependencyProperty.Register(
            nameof(AllowQuickCustomization), typeof(bool), typeof(ToolBarControl), new PropertyMetadata(true));

        private readonly ToolBar _toolBar = new ToolBar();

        public ToolBarControl()
        {
            ItemLinks = new BarItemLinkCollection();
            ItemLinks.CollectionChanged += (s, e) =>
            {
                _toolBar.Items.Clear();
                foreach (var link in ItemLinks)
                    _toolBar.Items.Add(new BarItemLinkControl(link));
            };
            Content = _toolBar;
        }

        /// <summary>
        /// Stored and ignored in this stub; in DevExpress it enables the tool bar's quick
        /// customization menu.
        /// </summary>
        public bool AllowQuickCustomization { get { return (bool)GetValue(AllowQuickCustomizationProperty); } set { SetValue(AllowQuickCustomizationProperty, value); } }

        public BarItemLinkCollection ItemLinks { get; }
    }

    /// <summary>
    /// Draws one bar item, given directly or through a link that is resolved against the manager
    /// once the control is in the tree.
    /// </summary>
    public class BarItemLinkControl : ContentControl
    {
        private readonly BarItemLinkBase _link;
        private BarItem _item;

        public BarItemLinkControl(BarItemLinkBase link)
        {
            _link = link;
            Loaded += (s, e) => Build();
        }

        public BarItemLinkControl(BarItem item)
        {
            _item = item;
            Build();
        }

        private void Build()
        {
            if (_item == null)
                _item = _link?.Resolve(BarManager.GetBarManager(this));
            if (_item == null || Content != null)
                return;
            SetBinding(VisibilityProperty, new Binding(nameof(BarItem.IsVisible)) { Source = _item, Converter = new BooleanToVisibilityConverter() });
            Content = CreateVisual(_item, _link);
        }

        internal static FrameworkElement CreateVisual(BarItem item, BarItemLinkBase link)
        {
            switch (item)
            {
                case BarCheckItem check:
                {
                    var toggle = new ToggleButton { Content = CreateCaption(item) };
                    toggle.SetBinding(ToggleButton.IsCheckedProperty, new Binding(nameof(BarCheckItem.IsChecked)) { Source = check, Mode = BindingMode.TwoWay });
                    toggle.Click += (s, e) => item.PerformClick(link);
                    return BindEnabled(toggle, item);
                }
                case BarSubItem sub:
                {
                    var menuItem = new MenuItem { Header = CreateCaption(item) };
                    menuItem.Items.Add(new MenuItem());
                    menuItem.SubmenuOpened += (s, e) =>
                    {
                        if (e.OriginalSource != menuItem)
                            return;
                        menuItem.Items.Clear();
                        var manager = BarManager.GetBarManager(menuItem);
                        foreach (var subLink in sub.ItemLinks)
                        {
                            var target = subLink.Resolve(manager);
                            if (target != null && target.IsVisible)
                                menuItem.Items.Add(CreateMenuItem(target, subLink));
                        }
                    };
                    var menu = new Menu();
                    menu.Items.Add(menuItem);
                    return menu;
                }
                case BarEditItem edit:
                {
                    var panel = new StackPanel { Orientation = Orientation.Horizontal };
                    panel.Children.Add(new ContentPresenter { Content = item.Content, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(2, 0, 4, 0) });
                    var editor = edit.EditSettings != null ? edit.EditSettings.CreateEditor() : new TextBox();
                    if (!double.IsNaN(edit.EditWidth))
                        editor.Width = edit.EditWidth;
                    var valueProperty = edit.EditSettings != null ? edit.EditSettings.GetValueProperty(editor) : TextBox.TextProperty;
                    editor.SetBinding(valueProperty, new Binding(nameof(BarEditItem.EditValue)) { Source = edit, Mode = BindingMode.TwoWay });
                    panel.Children.Add(editor);
                    return BindEnabled(panel, item);
                }
                case BarStaticItem _:
                {
                    var presenter = new ContentPresenter { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4, 0, 4, 0) };
                    presenter.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(BarItem.Content)) { Source = item });
                    return presenter;
                }
                default:
                {
                    var button = new Button { Content = CreateCaption(item) };
                    button.Click += (s, e) => item.PerformClick(link);
                    return BindEnabled(button, item);
                }
            }
        }

        internal static MenuItem CreateMenuItem(BarItem item, BarItemLinkBase link)
        {
            var menuItem = new MenuItem();
            menuItem.SetBinding(HeaderedItemsControl.HeaderProperty, new Binding(nameof(BarItem.Content)) { Source = item });
            menuItem.SetBinding(MenuItem.IconProperty, new Binding(nameof(BarItem.Glyph)) { Source = item, Converter = new GlyphConverter() });
            if (item is BarCheckItem check)
            {
                menuItem.IsCheckable = true;
                menuItem.SetBinding(MenuItem.IsCheckedProperty, new Binding(nameof(BarCheckItem.IsChecked)) { Source = check, Mode = BindingMode.TwoWay });
            }
            menuItem.Click += (s, e) => item.PerformClick(link);
            return BindEnabled(menuItem, item);
        }

        private static T BindEnabled<T>(T element, BarItem item) where T : FrameworkElement
        {
            void Update() => element.IsEnabled = item.IsEnabled && (item.Command == null || item.Command.CanExecute(item.CommandParameter));
            EventHandler handler = (s, e) => Update();
            item.IsEnabledChanged += (s, e) => Update();
            element.Loaded += (s, e) => { if (item.Command != null) item.Command.CanExecuteChanged += handler; Update(); };
            element.Unloaded += (s, e) => { if (item.Command != null) item.Command.CanExecuteChanged -= handler; };
            return element;
        }

        private static FrameworkElement CreateCaption(BarItem item)
        {
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            var image = new Image { MaxHeight = 32, Margin = new Thickness(0, 0, 2, 0) };
            image.SetBinding(Image.SourceProperty, new Binding(nameof(BarItem.Glyph)) { Source = item });
            var text = new ContentPresenter { VerticalAlignment = VerticalAlignment.Center };
            text.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(BarItem.Content)) { Source = item });
            panel.Children.Add(image);
            panel.Children.Add(text);
            return panel;
        }

        private class GlyphConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) =>
                value is ImageSource source ? new Image { Source = source, MaxHeight = 16 } : null;

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) =>
                throw new NotSupportedException();
        }
    }
}
