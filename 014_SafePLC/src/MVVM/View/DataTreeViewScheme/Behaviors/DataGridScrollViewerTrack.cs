/*
 * Attached behavior that mirrors a DataGrid's horizontal scrolling onto another ScrollViewer. When
 * the grid loads, it finds the first ScrollViewer in the grid's visual tree, listens to its
 * ScrollChanged events and copies each horizontal offset to TrackedScrollViewer; vertical
 * scrolling is not copied. Detaching removes both the Loaded and ScrollChanged handlers.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Media;

namespace SafePLC.MVVM.View.DataTreeViewScheme.Behaviors
{
    public class DataGridScrollViewerTrack : Behavior<DataGrid>
    {
        public static readonly DependencyProperty TrackedScrollViewerProperty =
            DependencyProperty.Register(nameof(TrackedScrollViewer), typeof(ScrollViewer),
                typeof(DataGridScrollViewerTrack), new PropertyMetadata(null));

        private ScrollViewer _scrollViewer;

        public ScrollViewer TrackedScrollViewer
        {
            get { return (ScrollViewer) this.GetValue(TrackedScrollViewerProperty); }
            set { this.SetValue(TrackedScrollViewerProperty, value); }
        }

        /// <summary>
        /// The search waits for Loaded because the grid's template children are generally not in
        /// the visual tree before then; if none is found, nothing is tracked.
        /// </summary>
        private void AssociatedObjectLoaded(object sender, RoutedEventArgs e)
        {
            _scrollViewer = FindScrollViewer(AssociatedObject);
            if (_scrollViewer != null)
                _scrollViewer.ScrollChanged += ScrollViewerScrollChanged;
        }

        private void ScrollViewerScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            var scrollViewer = (ScrollViewer) sender;
            // With no TrackedScrollViewer bound, scroll events are simply ignored.
            if ((scrollViewer != null) && (TrackedScrollViewer != null))
                TrackedScrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset);
        }

        /// <summary>
        /// Depth-first, pre-order search that checks the node itself before its children and
        /// returns the first ScrollViewer met, or null when the subtree has none.
        /// </summary>
        private ScrollViewer FindScrollViewer(DependencyObject d)
        {
            if (d is ScrollViewer)
                return d as ScrollViewer;
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(d); i++)
            {
                var scrollViewer = FindScrollViewer(VisualTreeHelper.GetChild(d, i));
                if (scrollViewer != null)
                    return scrollViewer;
            }
            return null;
        }

        protected override void OnAttached()
        {
            AssociatedObject.Loaded += AssociatedObjectLoaded;
            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            AssociatedObject.Loaded -= AssociatedObjectLoaded;
            if (_scrollViewer != null)
                _scrollViewer.ScrollChanged -= ScrollViewerScrollChanged;
            base.OnDetaching();
        }
    }
}
