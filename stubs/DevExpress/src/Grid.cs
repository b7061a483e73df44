// Stand-in for DevExpress.Xpf.Grid: a tree list (TreeListControl with its TreeListView) that shows the
// items of ItemsSource as root nodes, in rows of cells per column, with cell selection, a focused
// row and best-fit column widths.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using DevExpress.Utils;
using DevExpress.Xpf.Grid.TreeList;

namespace DevExpress.Xpf.Grid
{
    using Grid = System.Windows.Controls.Grid;

    /// <summary>Gives the children of a node's content, or null for a leaf.</summary>
    public interface IChildNodesSelector
    {
        IEnumerable SelectChildren(object item);
    }

    public class ColumnBase : FrameworkContentElement
    {
        public static readonly DependencyProperty FieldNameProperty = DependencyProperty.Register(
            nameof(FieldName), typeof(string), typeof(ColumnBase), new PropertyMetadata(null));

        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(
            nameof(Header), typeof(object), typeof(ColumnBase), new PropertyMetadata(null));

        public static readonly DependencyProperty CellTemplateProperty = DependencyProperty.Register(
            nameof(CellTemplate), typeof(DataTemplate), typeof(ColumnBase), new PropertyMetadata(null));

        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register(
            nameof(Width), typeof(double), typeof(ColumnBase), new PropertyMetadata(100.0));

        /// <summary>
        /// Changing Width or Visible on a column that is already shown does not redraw the rows in
        /// this stub; the change shows only after the next rebuild. In DevExpress the grid updates
        /// at once.
        /// </summary>
        public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register(
            nameof(Visible), typeof(bool), typeof(ColumnBase), new PropertyMetadata(true));

        public static readonly DependencyProperty AllowBestFitProperty = DependencyProperty.Register(
            nameof(AllowBestFit), typeof(DefaultBoolean), typeof(ColumnBase), new PropertyMetadata(DefaultBoolean.Default));

        public string FieldName { get { return (string)GetValue(FieldNameProperty); } set { SetValue(FieldNameProperty, value); } }

        public object Header { get { return GetValue(HeaderProperty); } set { SetValue(HeaderProperty, value); } }

        public DataTemplate CellTemplate { get { return (DataTemplate)GetValue(CellTemplateProperty); } set { SetValue(CellTemplateProperty, value); } }

        public double Width { get { return (double)GetValue(WidthProperty); } set { SetValue(WidthProperty, value); } }

        public bool Visible { get { return (bool)GetValue(VisibleProperty); } set { SetValue(VisibleProperty, value); } }

        public DefaultBoolean AllowBestFit { get { return (DefaultBoolean)GetValue(AllowBestFitProperty); } set { SetValue(AllowBestFitProperty, value); } }
    }

    public class TreeListColumn : ColumnBase
    {
    }

    public class TreeListColumnCollection : ObservableCollection<TreeListColumn>
    {
        public void AddRange(IEnumerable<TreeListColumn> columns)
        {
            if (columns == null)
                return;
            foreach (var column in columns)
                Add(column);
        }
    }

    /// <summary>What a cell template is given: the cell's value, its node and its column.</summary>
    public class GridCellData : INotifyPropertyChanged
    {
        private object _value;

        public event PropertyChangedEventHandler PropertyChanged;

        public object Value
        {
            get { return _value; }
            set { _value = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value))); }
        }

        public ColumnBase Column { get; internal set; }

        public override string ToString() => Convert.ToString(_value);
    }

    public class TreeListNode
    {
        internal TreeListNode(object content)
        {
            Content = content;
        }

        public object Content { get; }

        /// <summary>The node's index among the rows.</summary>
        public int RowHandle { get; internal set; }
    }

    public class TreeListCell
    {
        public TreeListCell(int rowHandle, ColumnBase column)
        {
            RowHandle = rowHandle;
            Column = column;
        }

        public int RowHandle { get; }

        public ColumnBase Column { get; }
    }

    /// <summary>A cell of a row; its content is the cell's GridCellData, shown by the column's template.</summary>
    public class LightweightCellEditor : ContentControl
    {
        internal LightweightCellEditor(GridCellData data, ColumnBase column)
        {
            CellData = data;
            Column = column;
            Content = data;
            ContentTemplate = column.CellTemplate;
            Focusable = true;
            Padding = new Thickness(2, 1, 2, 1);
            BorderBrush = Brushes.LightGray;
            BorderThickness = new Thickness(0, 0, 1, 1);
        }

        public GridCellData CellData { get; }

        public ColumnBase Column { get; }
    }

    public abstract class DataViewBase : Control
    {
        public static readonly DependencyProperty FocusedRowHandleProperty = DependencyProperty.Register(
            "FocusedRowHandle", typeof(int), typeof(DataViewBase), new PropertyMetadata(-1, (d, e) => ((DataViewBase)d).OnFocusedRowHandleChanged((int)e.NewValue)));

        public int FocusedRowHandle { get { return (int)GetValue(FocusedRowHandleProperty); } set { SetValue(FocusedRowHandleProperty, value); } }

        /// <summary>The presenter of the rows inside the view's scroll viewer.</summary>
        public abstract ScrollContentPresenter ScrollContentPresenter { get; }

        protected virtual void OnFocusedRowHandleChanged(int rowHandle)
        {
        }
    }

    /// <summary>Shows the nodes of its TreeListControl as rows.</summary>
    public class TreeListView : DataViewBase
    {
        private readonly ScrollViewer _scroll = new ScrollViewer { CanContentScroll = true, HorizontalScrollBarVisibility = ScrollBarVisibility.Auto, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        private readonly StackPanel _rows = new StackPanel();
        private readonly Grid _headerRow = new Grid();
        private readonly DockPanel _root = new DockPanel();
        private readonly List<TreeListNode> _roots = new List<TreeListNode>();
        private readonly List<TreeListCell> _selected = new List<TreeListCell>();
        private readonly Dictionary<Tuple<int, ColumnBase>, LightweightCellEditor> _cells = new Dictionary<Tuple<int, ColumnBase>, LightweightCellEditor>();

        public TreeListView()
        {
            _scroll.Content = _rows;
            DockPanel.SetDock(_headerRow, Dock.Top);
            _root.Children.Add(_headerRow);
            _root.Children.Add(_scroll);
            AddVisualChild(_root);
            Focusable = true;
        }

        internal TreeListControl DataControl { get; set; }

        public IList<TreeListNode> Nodes => _roots;

        public int TopRowIndex
        {
            get { return (int)_scroll.VerticalOffset; }
            set { _scroll.ScrollToVerticalOffset(Math.Max(0, value)); }
        }

        public IList<ColumnBase> VisibleColumns =>
            DataControl == null ? new List<ColumnBase>() : DataControl.Columns.Where(c => c.Visible).Cast<ColumnBase>().ToList();

        public override ScrollContentPresenter ScrollContentPresenter => FindPresenter(_scroll);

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

        public int GetNodeVisibleIndex(TreeListNode node) => _roots.IndexOf(node);

        public TreeListNode GetNodeByRowHandle(int rowHandle) => rowHandle >= 0 && rowHandle < _roots.Count ? _roots[rowHandle] : null;

        public TreeListNode GetNodeByContent(object content) => _roots.FirstOrDefault(n => Equals(n.Content, content));

        /// <summary>The value of the column's field in the node's content; the content itself when the column names no field.</summary>
        public object GetNodeValue(TreeListNode node, ColumnBase column)
        {
            if (node?.Content == null || column == null)
                return null;
            if (string.IsNullOrEmpty(column.FieldName))
                return node.Content;
            return TypeDescriptor.GetProperties(node.Content)[column.FieldName]?.GetValue(node.Content);
        }

        public FrameworkElement GetCellElementByRowHandleAndColumn(int rowHandle, ColumnBase column) =>
            _cells.TryGetValue(Tuple.Create(rowHandle, column), out var cell) ? cell : null;

        public IList<TreeListCell> GetSelectedCells() => _selected.ToList();

        public void SelectCell(int rowHandle, ColumnBase column)
        {
            if (GetNodeByRowHandle(rowHandle) == null || _selected.Any(c => c.RowHandle == rowHandle && c.Column == column))
                return;
            _selected.Add(new TreeListCell(rowHandle, column));
            MarkSelection();
        }

        public void UnselectCell(int rowHandle, ColumnBase column)
        {
            if (_selected.RemoveAll(c => c.RowHandle == rowHandle && c.Column == column) > 0)
                MarkSelection();
        }

        public void UnselectCell(TreeListNode node, ColumnBase column) => UnselectCell(node?.RowHandle ?? -1, column);

        public void BestFitColumns()
        {
            foreach (var column in VisibleColumns)
                BestFitColumn(column);
        }

        /// <summary>Sets the column as wide as its widest cell or header.</summary>
        public void BestFitColumn(ColumnBase column)
        {
            var width = MeasureWidth(column.Header);
            foreach (var cell in _cells.Where(c => c.Key.Item2 == column).Select(c => c.Value))
            {
                cell.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                width = Math.Max(width, cell.DesiredSize.Width);
            }
            column.Width = Math.Max(20, width + 4);
            BuildRows();
        }

        private static double MeasureWidth(object content)
        {
            var presenter = new ContentPresenter { Content = content };
            presenter.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return presenter.DesiredSize.Width;
        }

        /// <summary>Builds one root node per item.</summary>
        internal void BuildNodes(IEnumerable items)
        {
            _roots.Clear();
            foreach (var item in items?.Cast<object>() ?? Enumerable.Empty<object>())
                _roots.Add(new TreeListNode(item));
            _selected.Clear();
            BuildRows();
        }

        internal void BuildRows()
        {
            for (var i = 0; i < _roots.Count; i++)
                _roots[i].RowHandle = i;

            var columns = VisibleColumns;
            _headerRow.Children.Clear();
            _headerRow.ColumnDefinitions.Clear();
            for (var i = 0; i < columns.Count; i++)
            {
                _headerRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(columns[i].Width) });
                var header = new Border { BorderBrush = Brushes.Gray, BorderThickness = new Thickness(0, 0, 1, 1), Child = new ContentPresenter { Content = columns[i].Header, Margin = new Thickness(2) } };
                Grid.SetColumn(header, i);
                _headerRow.Children.Add(header);
            }

            _rows.Children.Clear();
            _cells.Clear();
            foreach (var node in _roots)
            {
                var row = new Grid();
                for (var i = 0; i < columns.Count; i++)
                {
                    row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(columns[i].Width) });
                    var data = new GridCellData { Value = GetNodeValue(node, columns[i]), Column = columns[i] };
                    var cell = new LightweightCellEditor(data, columns[i]);
                    var rowHandle = node.RowHandle;
                    var column = columns[i];
                    cell.PreviewMouseLeftButtonDown += (s, e) => FocusCell(rowHandle, column);
                    Grid.SetColumn(cell, i);
                    row.Children.Add(cell);
                    _cells[Tuple.Create(rowHandle, column)] = cell;
                }
                _rows.Children.Add(row);
            }
            MarkSelection();
        }

        private void FocusCell(int rowHandle, ColumnBase column)
        {
            _selected.Clear();
            _selected.Add(new TreeListCell(rowHandle, column));
            SetCurrentValue(FocusedRowHandleProperty, rowHandle);
            MarkSelection();
            DataControl?.RaiseSelectionChanged();
        }

        /// <summary>Up and Down move the selected cell to the row above or below.</summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled || (e.Key != Key.Up && e.Key != Key.Down) || _selected.Count == 0)
                return;
            var current = _selected[_selected.Count - 1];
            var next = current.RowHandle + (e.Key == Key.Up ? -1 : 1);
            if (GetNodeByRowHandle(next) == null)
                return;
            e.Handled = true;
            FocusCell(next, current.Column);
            (GetCellElementByRowHandleAndColumn(next, current.Column))?.Focus();
        }

        protected override void OnFocusedRowHandleChanged(int rowHandle)
        {
            if (rowHandle >= 0 && rowHandle < _rows.Children.Count)
                ((FrameworkElement)_rows.Children[rowHandle]).BringIntoView();
        }

        private void MarkSelection()
        {
            foreach (var pair in _cells)
                pair.Value.Background = _selected.Any(c => c.RowHandle == pair.Key.Item1 && c.Column == pair.Key.Item2)
                    ? SystemColors.HighlightBrush
                    : Brushes.Transparent;
        }

        private static ScrollContentPresenter FindPresenter(DependencyObject parent)
        {
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is ScrollContentPresenter presenter)
                    return presenter;
                var found = FindPresenter(child);
                if (found != null)
                    return found;
            }
            return null;
        }
    }

    public abstract class DataControlBase : Control
    {
        /// <summary>
        /// In this stub, only assigning a new ItemsSource rebuilds the nodes. Adding to or removing
        /// from a collection that raises change notifications changes nothing. The DevExpress grid
        /// follows such changes.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            nameof(ItemsSource), typeof(object), typeof(DataControlBase), new PropertyMetadata(null, (d, e) => ((DataControlBase)d).RefreshData()));

        public object ItemsSource { get { return GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }

        public abstract void RefreshData();
    }

    /// <summary>The tree list: its columns, its items and the view that shows them.</summary>
    [ContentProperty(nameof(Columns))]
    public class TreeListControl : DataControlBase
    {
        private TreeListView _view;

        public TreeListControl()
        {
            Columns = new TreeListColumnCollection();
            Columns.CollectionChanged += (s, e) => _view?.BuildRows();
            View = new TreeListView();
        }

        public event EventHandler<TreeListSelectionChangedEventArgs> SelectionChanged;

        public TreeListColumnCollection Columns { get; }

        public TreeListView View
        {
            get { return _view; }
            set
            {
                if (_view != null)
                {
                    RemoveVisualChild(_view);
                    RemoveLogicalChild(_view);
                    _view.DataControl = null;
                }
                _view = value;
                if (_view != null)
                {
                    _view.DataControl = this;
                    AddLogicalChild(_view);
                    AddVisualChild(_view);
                    RefreshData();
                }
                InvalidateMeasure();
            }
        }

        public override void RefreshData() => _view?.BuildNodes(ItemsSource as IEnumerable);

        internal void RaiseSelectionChanged() => SelectionChanged?.Invoke(this, new TreeListSelectionChangedEventArgs());

        protected override IEnumerator LogicalChildren => (_view == null ? new object[0] : new object[] { _view }).Concat(Columns).GetEnumerator();

        protected override int VisualChildrenCount => _view == null ? 0 : 1;

        protected override Visual GetVisualChild(int index) => _view;

        protected override Size MeasureOverride(Size constraint)
        {
            if (_view == null)
                return new Size();
            _view.Measure(constraint);
            return _view.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            _view?.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }
    }
}

namespace DevExpress.Xpf.Grid.TreeList
{
    public class TreeListSelectionChangedEventArgs : EventArgs
    {
    }
}
