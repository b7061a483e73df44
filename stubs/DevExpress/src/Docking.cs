// Stand-in for DevExpress.Xpf.Docking: a layout of captioned panels in nested groups (side by side,
// tabbed, documents), auto-hidden and floating groups, closed panels, the controller that moves them
// and the layout that is saved to and restored from XML.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml.Linq;
using DevExpress.Xpf.Core.Native;
using DevExpress.Xpf.Core.Serialization;

namespace DevExpress.Xpf.Docking
{
    using Grid = System.Windows.Controls.Grid;

    public enum AutoHideType
    {
        Default,
        Left,
        Right,
        Top,
        Bottom
    }

    public enum ClosingBehavior
    {
        Default,
        HideToClosedPanelsCollection
    }

    /// <summary>Anything that takes part in the dock layout.</summary>
    public abstract class BaseLayoutItem : ContentControl
    {
        public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register(
            nameof(Caption), typeof(object), typeof(BaseLayoutItem), new PropertyMetadata(null));

        public static readonly DependencyProperty ClosedProperty = DependencyProperty.Register(
            nameof(Closed), typeof(bool), typeof(BaseLayoutItem),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnClosedChanged));

        public static readonly DependencyProperty ShowCloseButtonProperty = DependencyProperty.Register(
            nameof(ShowCloseButton), typeof(bool), typeof(BaseLayoutItem), new PropertyMetadata(true));

        public static readonly DependencyProperty CloseCommandProperty = DependencyProperty.Register(
            nameof(CloseCommand), typeof(ICommand), typeof(BaseLayoutItem), new PropertyMetadata(null));

        public static readonly DependencyProperty AllowCloseProperty = DependencyProperty.Register(
            nameof(AllowClose), typeof(bool), typeof(BaseLayoutItem), new PropertyMetadata(true));

        public static readonly DependencyProperty ItemWidthProperty = DependencyProperty.Register(
            nameof(ItemWidth), typeof(GridLength), typeof(BaseLayoutItem), new PropertyMetadata(new GridLength(1, GridUnitType.Star), OnSizeChanged));

        public static readonly DependencyProperty ItemHeightProperty = DependencyProperty.Register(
            nameof(ItemHeight), typeof(GridLength), typeof(BaseLayoutItem), new PropertyMetadata(new GridLength(1, GridUnitType.Star), OnSizeChanged));

        public static readonly DependencyProperty ClosingBehaviorProperty = DependencyProperty.Register(
            nameof(ClosingBehavior), typeof(ClosingBehavior), typeof(BaseLayoutItem), new PropertyMetadata(ClosingBehavior.Default));

        internal DockLayoutManager OwnerManager;

        /// <summary>What closing does: hide in place, move to the manager's closed panels, or remove.</summary>
        public ClosingBehavior ClosingBehavior { get { return (ClosingBehavior)GetValue(ClosingBehaviorProperty); } set { SetValue(ClosingBehaviorProperty, value); } }

        public object Caption { get { return GetValue(CaptionProperty); } set { SetValue(CaptionProperty, value); } }

        public bool Closed { get { return (bool)GetValue(ClosedProperty); } set { SetValue(ClosedProperty, value); } }

        public bool ShowCloseButton { get { return (bool)GetValue(ShowCloseButtonProperty); } set { SetValue(ShowCloseButtonProperty, value); } }

        public ICommand CloseCommand { get { return (ICommand)GetValue(CloseCommandProperty); } set { SetValue(CloseCommandProperty, value); } }

        public bool AllowClose { get { return (bool)GetValue(AllowCloseProperty); } set { SetValue(AllowCloseProperty, value); } }

        public GridLength ItemWidth { get { return (GridLength)GetValue(ItemWidthProperty); } set { SetValue(ItemWidthProperty, value); } }

        public GridLength ItemHeight { get { return (GridLength)GetValue(ItemHeightProperty); } set { SetValue(ItemHeightProperty, value); } }

        public bool AllowDockToDocumentGroup { get; set; } = true;

        public bool AllowContextMenu { get; set; } = true;

        public bool FocusContentOnActivating { get; set; } = true;

        /// <summary>The group that holds the item, null for a root or a detached item.</summary>
        public new LayoutGroup Parent { get; internal set; }

        internal DockLayoutManager Manager => Parent != null ? Parent.Manager : OwnerManager;

        /// <summary>Runs CloseCommand when there is one, else closes the item if that is allowed.</summary>
        internal void RequestClose()
        {
            if (CloseCommand != null)
            {
                if (CloseCommand.CanExecute(null))
                    CloseCommand.Execute(null);
            }
            else if (AllowClose)
            {
                Closed = true;
            }
        }

        private static void OnClosedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = (BaseLayoutItem)d;
            var closed = (bool)e.NewValue;
            var manager = item.Manager;
            item.Visibility = closed ? Visibility.Collapsed : Visibility.Visible;
            if (closed && item.Parent != null && manager != null && item is LayoutPanel panel
                     && item.ClosingBehavior == ClosingBehavior.HideToClosedPanelsCollection)
            {
                manager.Remember(item);
                item.Parent.Remove(item);
                manager.ClosedPanels.Add(panel);
            }
            else if (!closed && manager != null && item is LayoutPanel closedPanel && manager.ClosedPanels.Remove(closedPanel))
            {
                manager.PutBack(item);
            }
            else
            {
                item.Parent?.Rebuild();
            }
        }

        private static void OnSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => ((BaseLayoutItem)d).Parent?.Rebuild();

        /// <summary>Takes an element out of whatever hosts it, so it can be placed again.</summary>
        internal static void Detach(FrameworkElement element)
        {
            var host = LogicalTreeHelper.GetParent(element) ?? VisualTreeHelper.GetParent(element);
            switch (host)
            {
                case Panel panel: panel.Children.Remove(element); break;
                case ContentControl control: if (control.Content == element) control.Content = null; break;
                case Decorator decorator: decorator.Child = null; break;
                case Popup popup: popup.Child = null; break;
            }
        }
    }

    public class ContentItem : BaseLayoutItem
    {
    }

    public class LayoutPanel : ContentItem
    {
    }

    public class DocumentPanel : LayoutPanel
    {
    }

    public class LayoutItemCollection : ObservableCollection<BaseLayoutItem>
    {
        private readonly LayoutGroup _owner;

        internal LayoutItemCollection(LayoutGroup owner)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, BaseLayoutItem item)
        {
            if (item.Parent != null && item.Parent != _owner)
                item.Parent.Items.Remove(item);
            item.Parent = _owner;
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Parent = null;
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var item in this)
                item.Parent = null;
            base.ClearItems();
        }

        protected override void SetItem(int index, BaseLayoutItem item)
        {
            this[index].Parent = null;
            item.Parent = _owner;
            base.SetItem(index, item);
        }
    }

    /// <summary>Items side by side (Orientation), with splitters between them.</summary>
    [ContentProperty(nameof(Items))]
    public class LayoutGroup : BaseLayoutItem
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(
            nameof(Orientation), typeof(Orientation), typeof(LayoutGroup), new PropertyMetadata(Orientation.Horizontal, (d, e) => ((LayoutGroup)d).Rebuild()));

        public LayoutGroup()
        {
            Items = new LayoutItemCollection(this);
            Items.CollectionChanged += (s, e) => Rebuild();
        }

        public LayoutItemCollection Items { get; }

        public Orientation Orientation { get { return (Orientation)GetValue(OrientationProperty); } set { SetValue(OrientationProperty, value); } }

        public void Add(BaseLayoutItem item) => Items.Add(item);

        public void Insert(int index, BaseLayoutItem item) => Items.Insert(Math.Max(0, Math.Min(index, Items.Count)), item);

        public bool Remove(BaseLayoutItem item) => Items.Remove(item);

        internal IEnumerable<BaseLayoutItem> VisibleItems => Items.Where(i => !i.Closed);

        internal virtual void Rebuild()
        {
            var grid = new Grid();
            var horizontal = Orientation == Orientation.Horizontal;
            var index = 0;
            foreach (var item in VisibleItems)
            {
                if (index > 0)
                {
                    var splitter = new GridSplitter { ResizeBehavior = GridResizeBehavior.PreviousAndNext, Background = Brushes.LightGray };
                    if (horizontal) { splitter.Width = 4; splitter.HorizontalAlignment = HorizontalAlignment.Stretch; }
                    else { splitter.Height = 4; splitter.VerticalAlignment = VerticalAlignment.Stretch; }
                    AddCell(grid, splitter, index++, horizontal, GridLength.Auto);
                }
                AddCell(grid, Frame(item), index++, horizontal, horizontal ? item.ItemWidth : item.ItemHeight);
            }
            Content = grid;
        }

        private static void AddCell(Grid grid, UIElement element, int index, bool horizontal, GridLength length)
        {
            if (horizontal)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = length });
                Grid.SetColumn(element, index);
            }
            else
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = length });
                Grid.SetRow(element, index);
            }
            grid.Children.Add(element);
        }

        /// <summary>A content item under its caption bar; a group as it is.</summary>
        internal static FrameworkElement Frame(BaseLayoutItem item)
        {
            Detach(item);
            if (item is LayoutGroup)
                return item;
            var bar = new DockPanel { Background = SystemColors.ActiveCaptionBrush };
            bar.Children.Add(CloseButton(item, Dock.Right));
            var caption = new ContentPresenter { Margin = new Thickness(4, 1, 4, 1) };
            caption.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(Caption)) { Source = item });
            bar.Children.Add(caption);
            var frame = new DockPanel();
            DockPanel.SetDock(bar, Dock.Top);
            frame.Children.Add(bar);
            frame.Children.Add(item);
            return frame;
        }

        internal static Button CloseButton(BaseLayoutItem item, Dock dock)
        {
            var close = new Button { Content = "\u00D7", Padding = new Thickness(3, 0, 3, 0), Margin = new Thickness(4, 0, 0, 0) };
            close.SetBinding(VisibilityProperty, new Binding(nameof(ShowCloseButton)) { Source = item, Converter = new BooleanToVisibilityConverter() });
            close.Click += (s, e) => item.RequestClose();
            DockPanel.SetDock(close, dock);
            return close;
        }

        internal virtual void Show(BaseLayoutItem item)
        {
        }
    }

    /// <summary>Items as tabs, one shown at a time.</summary>
    public class TabbedGroup : LayoutGroup
    {
        private TabControl _tabs;

        internal override void Rebuild()
        {
            var selected = (_tabs?.SelectedItem as TabItem)?.Content;
            _tabs = new TabControl();
            foreach (var item in VisibleItems)
            {
                Detach(item);
                var header = new DockPanel();
                header.Children.Add(CloseButton(item, Dock.Right));
                var caption = new ContentPresenter();
                caption.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(Caption)) { Source = item });
                header.Children.Add(caption);
                var tab = new TabItem { Header = header, Content = item };
                _tabs.Items.Add(tab);
                if (item == selected)
                    _tabs.SelectedItem = tab;
            }
            Content = _tabs;
        }

        internal override void Show(BaseLayoutItem item)
        {
            if (_tabs != null)
                _tabs.SelectedItem = _tabs.Items.Cast<TabItem>().FirstOrDefault(t => t.Content == item);
        }
    }

    public class DocumentGroup : TabbedGroup
    {
    }

    /// <summary>Items kept at an edge of the manager as buttons; one slides out in a popup when chosen.</summary>
    public class AutoHideGroup : LayoutGroup
    {
        public static readonly DependencyProperty AutoHideTypeProperty = DependencyProperty.RegisterAttached(
            "AutoHideType", typeof(AutoHideType), typeof(AutoHideGroup), new PropertyMetadata(AutoHideType.Default));

        private readonly Popup _popup = new Popup { StaysOpen = false };

        public static void SetAutoHideType(DependencyObject element, AutoHideType value) => element.SetValue(AutoHideTypeProperty, value);

        public static AutoHideType GetAutoHideType(DependencyObject element) => (AutoHideType)element.GetValue(AutoHideTypeProperty);

        internal AutoHideType Side => GetAutoHideType(this) == AutoHideType.Default ? AutoHideType.Left : GetAutoHideType(this);

        internal override void Rebuild()
        {
            var vertical = Side == AutoHideType.Left || Side == AutoHideType.Right;
            var strip = new StackPanel { Orientation = vertical ? Orientation.Vertical : Orientation.Horizontal };
            foreach (var item in VisibleItems)
            {
                var button = new Button { Margin = new Thickness(1) };
                button.SetBinding(ContentProperty, new Binding(nameof(Caption)) { Source = item });
                var shown = item;
                button.Click += (s, e) => Show(shown);
                strip.Children.Add(button);
            }
            _popup.Placement = Side == AutoHideType.Right ? PlacementMode.Left : Side == AutoHideType.Bottom ? PlacementMode.Top : Side == AutoHideType.Top ? PlacementMode.Bottom : PlacementMode.Right;
            _popup.PlacementTarget = strip;
            _popup.Child = null;
            (_popup.Parent as Panel)?.Children.Remove(_popup);
            strip.Children.Add(_popup);
            Content = strip;
        }

        internal override void Show(BaseLayoutItem item)
        {
            _popup.Child = null;
            var frame = Frame(item);
            _popup.Child = new Border { Width = 300, Height = 300, Background = SystemColors.WindowBrush, BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1), Child = frame };
            _popup.IsOpen = true;
        }
    }

    /// <summary>A group shown in a window of its own.</summary>
    public class FloatGroup : LayoutGroup
    {
    }

    /// <summary>Moves, shows and hides the items of one manager.</summary>
    public class DockController
    {
        private readonly DockLayoutManager _manager;

        internal DockController(DockLayoutManager manager)
        {
            _manager = manager;
        }

        public bool Insert(LayoutGroup group, BaseLayoutItem item, int index)
        {
            if (group == null || item == null)
                return false;
            _manager.ClosedPanels.Remove(item as LayoutPanel);
            item.Parent?.Remove(item);
            group.Insert(index, item);
            return true;
        }

        public bool RemovePanel(LayoutPanel panel)
        {
            if (panel == null)
                return false;
            _manager.Forget(panel);
            if (_manager.ClosedPanels.Remove(panel))
                return true;
            return panel.Parent != null && panel.Parent.Remove(panel);
        }

        public DocumentPanel AddDocumentPanel(DocumentGroup group)
        {
            var panel = new DocumentPanel();
            group.Add(panel);
            return panel;
        }

        /// <summary>Brings a closed item back, where it was before it was closed.</summary>
        public bool Restore(BaseLayoutItem item)
        {
            if (item == null)
                return false;
            if (item is LayoutPanel panel && !item.Closed && _manager.ClosedPanels.Remove(panel))
                _manager.PutBack(item);
            item.Closed = false;
            return true;
        }

        /// <summary>Moves the item to the auto-hide group of its AutoHideType side.</summary>
        public bool Hide(BaseLayoutItem item)
        {
            if (item == null || item.Parent is AutoHideGroup)
                return false;
            _manager.Remember(item);
            item.Parent?.Remove(item);
            var side = AutoHideGroup.GetAutoHideType(item);
            var group = _manager.AutoHideGroups.FirstOrDefault(g => g.Side == (side == AutoHideType.Default ? AutoHideType.Left : side));
            if (group == null)
            {
                group = new AutoHideGroup();
                AutoHideGroup.SetAutoHideType(group, side);
                _manager.AutoHideGroups.Add(group);
            }
            group.Add(item);
            return true;
        }

        /// <summary>Shows the item: selects its tab or slides it out, and focuses it.</summary>
        public void Activate(BaseLayoutItem item)
        {
            if (item == null)
                return;
            item.Parent?.Show(item);
            if (item.FocusContentOnActivating)
                item.Focus();
        }

        public bool Close(BaseLayoutItem item)
        {
            if (item == null)
                return false;
            item.Closed = true;
            return true;
        }
    }

    /// <summary>Hosts the layout: the root group in the middle, auto-hide groups at the edges, float groups in windows.</summary>
    [ContentProperty(nameof(LayoutRoot))]
    public class DockLayoutManager : RootedControl
    {
        public static readonly DependencyProperty DockLayoutManagerProperty = DependencyProperty.RegisterAttached(
            "DockLayoutManager", typeof(DockLayoutManager), typeof(DockLayoutManager), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        private readonly Dictionary<BaseLayoutItem, Tuple<LayoutGroup, int>> _places = new Dictionary<BaseLayoutItem, Tuple<LayoutGroup, int>>();
        private readonly DockPanel _root = new DockPanel();
        private readonly Border _center = new Border();
        private readonly List<Window> _floatWindows = new List<Window>();
        private LayoutGroup _layoutRoot;

        public DockLayoutManager()
        {
            SetValue(DockLayoutManagerProperty, this);
            DockController = new DockController(this);
            AutoHideGroups = new ObservableCollection<AutoHideGroup>();
            FloatGroups = new ObservableCollection<FloatGroup>();
            ClosedPanels = new ObservableCollection<LayoutPanel>();
            AutoHideGroups.CollectionChanged += (s, e) => Update();
            FloatGroups.CollectionChanged += (s, e) => { if (IsLoaded) ShowFloatGroups(); };
            ClosedPanels.CollectionChanged += (s, e) => { foreach (var panel in ClosedPanels) panel.OwnerManager = this; };
            Loaded += (s, e) => ShowFloatGroups();
            Root = _root;
            Update();
        }

        public DockController DockController { get; }

        public ObservableCollection<AutoHideGroup> AutoHideGroups { get; }

        public ObservableCollection<FloatGroup> FloatGroups { get; }

        public ObservableCollection<LayoutPanel> ClosedPanels { get; }

        public LayoutGroup LayoutRoot
        {
            get { return _layoutRoot; }
            set
            {
                if (_layoutRoot != null)
                    _layoutRoot.OwnerManager = null;
                _layoutRoot = value;
                if (_layoutRoot != null)
                    _layoutRoot.OwnerManager = this;
                Update();
            }
        }

        /// <summary>Every item of the layout: the root tree, auto-hide and float groups, closed panels.</summary>
        public BaseLayoutItem[] GetItems()
        {
            var items = new List<BaseLayoutItem>();
            void Walk(BaseLayoutItem item)
            {
                items.Add(item);
                if (item is LayoutGroup group)
                    foreach (var child in group.Items)
                        Walk(child);
            }
            if (_layoutRoot != null)
                Walk(_layoutRoot);
            foreach (var group in AutoHideGroups)
                Walk(group);
            foreach (var group in FloatGroups)
                Walk(group);
            items.AddRange(ClosedPanels);
            return items.ToArray();
        }

        internal void Update()
        {
            _root.Children.Clear();
            foreach (var group in AutoHideGroups)
            {
                group.OwnerManager = this;
                group.Rebuild();
                BaseLayoutItem.Detach(group);
                DockPanel.SetDock(group, group.Side == AutoHideType.Right ? Dock.Right : group.Side == AutoHideType.Top ? Dock.Top : group.Side == AutoHideType.Bottom ? Dock.Bottom : Dock.Left);
                _root.Children.Add(group);
            }
            _center.Child = null;
            if (_layoutRoot != null)
            {
                BaseLayoutItem.Detach(_layoutRoot);
                _center.Child = _layoutRoot;
                foreach (var group in GetItems().OfType<LayoutGroup>())
                    group.Rebuild();
            }
            _root.Children.Add(_center);
        }

        private void ShowFloatGroups()
        {
            foreach (var window in _floatWindows)
                window.Content = null;
            foreach (var window in _floatWindows)
                window.Close();
            _floatWindows.Clear();
            foreach (var group in FloatGroups)
            {
                group.OwnerManager = this;
                BaseLayoutItem.Detach(group);
                var window = new Window { Content = group, Width = 300, Height = 300, Owner = Window.GetWindow(this), ShowInTaskbar = false, DataContext = DataContext };
                window.SetBinding(Window.TitleProperty, new Binding(nameof(BaseLayoutItem.Caption)) { Source = group });
                _floatWindows.Add(window);
                window.Show();
            }
        }

        internal void Remember(BaseLayoutItem item)
        {
            if (item.Parent != null)
                _places[item] = Tuple.Create(item.Parent, item.Parent.Items.IndexOf(item));
        }

        internal void Forget(BaseLayoutItem item) => _places.Remove(item);

        internal void PutBack(BaseLayoutItem item)
        {
            if (_places.TryGetValue(item, out var place) && place.Item1.Manager == this)
                place.Item1.Insert(place.Item2, item);
            else
                _layoutRoot?.Add(item);
            _places.Remove(item);
        }

        #region layout file

        public void SaveLayoutToStream(Stream stream) => WriteLayout().Save(stream);

        public void SaveLayoutToXml(string path) => WriteLayout().Save(path);

        public void RestoreLayoutFromStream(Stream stream) => ReadLayout(XDocument.Load(stream));

        public void RestoreLayoutFromXml(string path) => ReadLayout(XDocument.Load(path));

        /// <summary>Keys items by name; unnamed ones by their place among the unnamed ones.</summary>
        private Dictionary<BaseLayoutItem, string> KeyItems()
        {
            var keys = new Dictionary<BaseLayoutItem, string>();
            var unnamed = 0;
            foreach (var item in GetItems())
                keys[item] = string.IsNullOrEmpty(item.Name) ? "#" + unnamed++ : item.Name;
            return keys;
        }

        private IEnumerable<Tuple<DependencyProperty, Func<BaseLayoutItem, bool>>> LayoutProperties()
        {
            yield return Tuple.Create(BaseLayoutItem.CaptionProperty, (Func<BaseLayoutItem, bool>)(i => i.Caption is string));
            yield return Tuple.Create(BaseLayoutItem.ItemWidthProperty, (Func<BaseLayoutItem, bool>)(i => true));
            yield return Tuple.Create(BaseLayoutItem.ItemHeightProperty, (Func<BaseLayoutItem, bool>)(i => true));
            yield return Tuple.Create(BaseLayoutItem.ClosedProperty, (Func<BaseLayoutItem, bool>)(i => true));
            yield return Tuple.Create(LayoutGroup.OrientationProperty, (Func<BaseLayoutItem, bool>)(i => i is LayoutGroup));
            yield return Tuple.Create(AutoHideGroup.AutoHideTypeProperty, (Func<BaseLayoutItem, bool>)(i => true));
        }

        private bool Allow(BaseLayoutItem item, DependencyProperty property)
        {
            var args = new AllowPropertyEventArgs(DXSerializer.AllowPropertyEvent, item, property);
            RaiseEvent(args);
            return args.Allow;
        }

        private XDocument WriteLayout()
        {
            var keys = KeyItems();
            XElement Write(BaseLayoutItem item)
            {
                var element = new XElement("Item", new XAttribute("Type", item.GetType().Name), new XAttribute("Key", keys[item]));
                foreach (var property in LayoutProperties())
                {
                    if (!property.Item2(item) || !Allow(item, property.Item1))
                        continue;
                    var value = item.GetValue(property.Item1);
                    var text = value is GridLength length
                        ? new GridLengthConverter().ConvertToInvariantString(length)
                        : Convert.ToString(value, CultureInfo.InvariantCulture);
                    if (text == null)
                        continue;
                    element.Add(new XElement("Property", new XAttribute("Name", property.Item1.Name), new XAttribute("Value", text)));
                }
                if (item is LayoutGroup group)
                    foreach (var child in group.Items)
                        element.Add(Write(child));
                return element;
            }
            return new XDocument(new XElement("DockLayout",
                new XElement("Root", _layoutRoot == null ? null : Write(_layoutRoot)),
                new XElement("AutoHide", AutoHideGroups.Select(Write)),
                new XElement("Float", FloatGroups.Select(Write)),
                new XElement("Closed", ClosedPanels.Select(Write))));
        }

        /// <summary>
        /// Rebuilds the layout: items found by their key are moved into place, groups the current
        /// layout lacks are created; panels the file does not place end up closed.
        /// </summary>
        private void ReadLayout(XDocument document)
        {
            var layout = document.Root;
            if (layout == null || layout.Name != "DockLayout")
                throw new InvalidDataException("Not a dock layout.");
            var existing = KeyItems().ToDictionary(p => p.Value, p => p.Key);
            var placed = new HashSet<BaseLayoutItem>();

            BaseLayoutItem Read(XElement element)
            {
                var type = (string)element.Attribute("Type");
                var key = (string)element.Attribute("Key") ?? "";
                if (!existing.TryGetValue(key, out var item) || item.GetType().Name != type || placed.Contains(item))
                {
                    item = CreateGroup(type);
                    if (item == null)
                        return null;
                    if (!key.StartsWith("#"))
                        item.Name = key;
                }
                placed.Add(item);
                foreach (var property in element.Elements("Property"))
                {
                    var dp = LayoutProperties().Select(p => p.Item1).FirstOrDefault(p => p.Name == (string)property.Attribute("Name"));
                    if (dp == null || !Allow(item, dp))
                        continue;
                    var text = (string)property.Attribute("Value");
                    object value = dp.PropertyType == typeof(GridLength) ? new GridLengthConverter().ConvertFromInvariantString(text)
                        : dp.PropertyType.IsEnum ? Enum.Parse(dp.PropertyType, text)
                        : dp.PropertyType == typeof(bool) ? (object)bool.Parse(text)
                        : text;
                    item.SetValue(dp, value);
                }
                if (item is LayoutGroup group)
                {
                    group.Items.Clear();
                    foreach (var child in element.Elements("Item").Select(Read).Where(c => c != null).ToList())
                        group.Add(child);
                }
                return item;
            }

            foreach (var item in existing.Values)
                if (item.Parent != null)
                    item.Parent.Remove(item);
            AutoHideGroups.Clear();
            FloatGroups.Clear();
            ClosedPanels.Clear();

            var root = layout.Element("Root")?.Elements("Item").Select(Read).FirstOrDefault() as LayoutGroup;
            var autoHide = layout.Element("AutoHide")?.Elements("Item").Select(Read).OfType<AutoHideGroup>().ToList() ?? new List<AutoHideGroup>();
            var floating = layout.Element("Float")?.Elements("Item").Select(Read).OfType<FloatGroup>().ToList() ?? new List<FloatGroup>();
            var closed = layout.Element("Closed")?.Elements("Item").Select(Read).OfType<LayoutPanel>().ToList() ?? new List<LayoutPanel>();
            foreach (var group in autoHide)
                AutoHideGroups.Add(group);
            foreach (var group in floating)
                FloatGroups.Add(group);
            foreach (var panel in closed.Concat(existing.Values.OfType<LayoutPanel>().Where(p => !placed.Contains(p))))
                ClosedPanels.Add(panel);
            LayoutRoot = root ?? new LayoutGroup();
        }

        private static BaseLayoutItem CreateGroup(string type)
        {
            switch (type)
            {
                case nameof(LayoutGroup): return new LayoutGroup();
                case nameof(TabbedGroup): return new TabbedGroup();
                case nameof(DocumentGroup): return new DocumentGroup();
                case nameof(AutoHideGroup): return new AutoHideGroup();
                case nameof(FloatGroup): return new FloatGroup();
                default: return null;
            }
        }

        #endregion
    }

    public static class DockLayoutManagerExtension
    {
        /// <summary>Redraws the manager after its items were moved.</summary>
        public static void Update(DockLayoutManager manager) => manager?.Update();
    }

    public static class LayoutItemsHelper
    {
        public static DockLayoutManager GetDockLayoutManager(DependencyObject element)
        {
            if (element is BaseLayoutItem item && item.Manager != null)
                return item.Manager;
            return element == null ? null : (DockLayoutManager)element.GetValue(DockLayoutManager.DockLayoutManagerProperty);
        }
    }
}

namespace DevExpress.Xpf.Docking.VisualElements
{
    // Imported by a caller that uses none of its types; keeps the namespace present.
    internal static class NamespaceMarker { }
}
