/*
 * Scrolls a DevExpress tree list so that the row belonging to the bound FocusedElement sits in the
 * middle of the viewport. When FocusedElement changes, the matching node is the one whose content
 * is a property group owned by that element. The node's visible index then sets TopRowIndex.
 */
using DevExpress.Xpf.Grid;
using SafePLC.Core;
using SafePLC.MVVM.Model.TreeViewScheme;
using SafePLC.MVVM.ViewModel.Document;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace SafePLC.MVVM.View.DataTreeViewScheme.Behaviors
{
    internal class TreeListFocusElementBehavior : Behavior<TreeListControl>
    {
        public static readonly DependencyProperty FocusedElementProperty =
            DependencyProperty.Register("FocusedElement", typeof(ObjectVM), typeof(TreeListFocusElementBehavior), 
                new PropertyMetadata(null, OnFocusedElementChanged));

        public ObjectVM FocusedElement { get => (ObjectVM)GetValue(FocusedElementProperty); set => SetValue(FocusedElementProperty, value); }

        private static void OnFocusedElementChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as TreeListFocusElementBehavior)?.OnFocusedElementChanged(e.NewValue as ObjectVM);
        }

        public void OnFocusedElementChanged(ObjectVM element)
        {
            // Null is ignored, so clearing the property keeps the current scroll position.
            if (element == null)
                return;

            // SingleOrDefault throws if more than one node's group has this owner. If no node
            // matches, the scroll position stays unchanged.
            var row = AssociatedObject.View.Nodes.SingleOrDefault(d => d.Content is ITreeViewHierarchyPropertyGroup a && a.Owner == element);

            void CenterRow(TreeListView view, TreeListNode node)
            {
                // A negative visible index means the node is not currently shown, so nothing
                // scrolls. Example: an index of 40 and a viewport height of 21 give TopRowIndex 40
                // - 10 = 30.
                int ind = view.GetNodeVisibleIndex(node);
                if (ind < 0)
                    return;
                double visibleHeight = ((ScrollViewer)view.ScrollContentPresenter.TemplatedParent).ViewportHeight;
                view.TopRowIndex = ind - (int)Math.Floor(visibleHeight / 2);
            }

            if (row == null)
                return;

            CenterRow(AssociatedObject.View, row);
        }

    }
}
