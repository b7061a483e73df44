/*
 * Keeps Up/Down arrow navigation in a tree list from resting on cells whose value is not an
 * IProperty. The view's PreviewKeyDown records the last Up or Down key in _key, a mouse-up clears
 * it, and SelectionChanged consumes it, so only a selection change that follows an arrow key can
 * cause a jump. When exactly one cell is selected and its value is not an IProperty, JumpRow scans
 * rows in the arrow's direction within the same column. It moves the selection to the first cell
 * there that holds an IProperty or a string.
 */
using System.Linq;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Input;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.TreeList;
using SafePLC.Common.Model;

namespace SafePLC.Common.Gui.Behaviors
{
    public class AvoidUnusedCellsBehavior : Behavior<TreeListControl>
    {
        /// <summary>
        /// Last arrow key seen; null means the next selection change did not come from Up or Down
        /// and is left alone.
        /// </summary>
        Key? _key;

        protected override void OnAttached()
        {
            AssociatedObject.Loaded += AssociatedObject_Loaded;
            base.OnAttached();
        }

        void AssociatedObjectKeyDown(object sender, KeyEventArgs e)
        {
            _key = null;
            if (e.Key == Key.Down || e.Key == Key.Up)
            {
                _key = e.Key;
            }
        }

        void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            // PreviewKeyDown runs before the view handles the key, so _key is set before the
            // SelectionChanged that the key causes reads it.
            AssociatedObject.View.PreviewKeyDown += AssociatedObjectKeyDown;
            
            AssociatedObject.SelectionChanged += AssociatedObject_SelectionChanged;
            AssociatedObject.PreviewMouseUp += AssociatedObject_PreviewMouseUp;
        }

        void AssociatedObject_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            _key = null;
        }

        void AssociatedObject_SelectionChanged(object sender, TreeListSelectionChangedEventArgs e)
        {
            // The key is taken and cleared at once, so one arrow press drives at most one jump,
            // even when this handler returns early below.
            var key = _key;
            _key = null;
            var view = AssociatedObject.View;
            var selectedCells = view.GetSelectedCells();
            if (selectedCells.Count != 1)
            {
                return;
            }
            var treeListCell = selectedCells.First();

            var column = treeListCell.Column;
            var treeListNode = view.GetNodeByRowHandle(treeListCell.RowHandle);
            
            if (treeListNode == null || column == null)
            {
                return;
            }

            object value = AssociatedObject.View.GetNodeValue(treeListNode, column);
            // An IProperty cell is a usable target, so the selection stays where the arrow put it.
            if (value is IProperty)
            {
                return;
            }

            if (key.HasValue)
            {
                switch (key.Value)
                {
                    case Key.Up:
                        JumpRow(treeListNode, column, true);
                        break;
                    case Key.Down:
                        JumpRow(treeListNode, column);
                        break;
                }
            }
        }

        void JumpRow(TreeListNode treeListNode, ColumnBase column, bool isUp = false)
        {
            var view = AssociatedObject.View;
            // The scan starts at the selected row itself, so if that cell holds a string it is
            // reselected in place; otherwise it steps one row handle at a time, up when isUp is
            // set and down otherwise.
            int next = treeListNode.RowHandle;
            while (true)
            {
                var nodeByRowHandle = AssociatedObject.View.GetNodeByRowHandle(next);
                // Running past the first or last row ends the scan with the selection unchanged.
                if (nodeByRowHandle == null)
                {
                    break;
                }
                object nodeValue = AssociatedObject.View.GetNodeValue(nodeByRowHandle, column);
                if (nodeValue is IProperty || nodeValue is string)
                {
                    view.UnselectCell(treeListNode, column);
                    // The old cell is unselected first, which leaves a single selected cell;
                    // SelectionChanged acts only when exactly one cell is selected.
                    view.SetCurrentValue(DataViewBase.FocusedRowHandleProperty, nodeByRowHandle.RowHandle);
                    view.SelectCell(nodeByRowHandle.RowHandle, column);
                    break;
                }
                if (nodeByRowHandle.RowHandle == 0)
                {
                    view.SetCurrentValue(DataViewBase.FocusedRowHandleProperty, treeListNode.RowHandle + 1);
                    view.SelectCell(treeListNode.RowHandle + 1, column);
                    view.UnselectCell(treeListNode.RowHandle, column);
                    break;
                }
                
                next = isUp ? next - 1 : next + 1;
            }
        }
    }
}
