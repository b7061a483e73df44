/*
 * Enables or disables the scrollable content of a DevExpress TreeListControl from the bound
 * IsDisabled value. It does this by switching IsEnabled on the ScrollContentPresenter of the first
 * TreeListView found in the control's visual tree.
 */
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Media;
using DevExpress.Xpf.Grid;

namespace SafePLC.MVVM.View.DataTreeViewScheme.Behaviors
{
    internal class TreeListViewDisableBehavior : Behavior<TreeListControl>
    {
        public static readonly DependencyProperty IsDisabledProperty = DependencyProperty.Register("IsDisabled", typeof(bool), typeof(TreeListViewDisableBehavior),
            new PropertyMetadata(false, OnDisabledChanged));
        public bool IsDisabled { get => (bool)GetValue(IsDisabledProperty); set => SetValue(IsDisabledProperty, value); }

        private static void OnDisabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Before the behavior is attached, AssociatedObject is null, and OnAttached applies
            // the value later.
            TreeListControl treeListView = ((TreeListViewDisableBehavior)d).AssociatedObject;
            bool isDisabled = (bool)e.NewValue;
            if (treeListView == null)
            {
                return;
            }

            // Only the scroll content is disabled, so the rest of the control stays usable. The
            // change applies when IsDisabled changes, when the behaviour is attached and on load.
            SetTreeListViewContentEnabled(treeListView, !isDisabled);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += OnAssociatedObjectLoaded;
            // The visual tree may not contain the view yet at this point. The lookup then finds
            // nothing, and the Loaded handler has to apply the value instead.
            SetTreeListViewContentEnabled(AssociatedObject, !IsDisabled);
        }

        protected override void OnDetaching()
        {
            AssociatedObject.Loaded -= OnAssociatedObjectLoaded;
            base.OnDetaching();
        }

        private void OnAssociatedObjectLoaded(object sender, RoutedEventArgs e)
        {
            SetTreeListViewContentEnabled(AssociatedObject, !IsDisabled);
        }

        /// <summary>
        /// Does nothing when no TreeListView is found or it has no presenter.
        /// </summary>
        private static void SetTreeListViewContentEnabled(TreeListControl treeListControl, bool isEnabled)
        {
            TreeListView treeListView = GetFirstChildren<TreeListView>(treeListControl);

            if (treeListView?.ScrollContentPresenter != null)
            {
                treeListView.ScrollContentPresenter.IsEnabled = isEnabled;
            }
        }

        /// <summary>
        /// Searches depth-first, checking each child before descending into it, and returns the
        /// first T found in that order, or null when there is none. The parent itself is never
        /// tested.
        /// </summary>
        public static T GetFirstChildren<T>(DependencyObject parent)
            where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T result)
                {
                    return result;
                }

                T tempResult = GetFirstChildren<T>(child);
                if (tempResult != null)
                {
                    return tempResult;
                }
            }

            return default;
        }
    }
}
