/*
 * Code-behind for the tree-view sheet that ties a CanvasV inside it to the control's lifetime and
 * input. Key handlers are registered on the canvas when it loads and removed when it unloads.
 * Mouse presses on the scroll viewer are forwarded to the first CanvasV found in the visual tree.
 * A SheetVM's visual items are rebuilt the next time the sheet becomes visible, if the view model
 * has flagged them.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DevExpress.Xpf.Grid;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.View.Canvas;
using SafePLC.MVVM.View.Selectors;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.TreeViewScheme;

namespace SafePLC.MVVM.View
{
    /// <summary>
    /// Interaction logic for TreeViewSheetV
    /// </summary>
    public partial class TreeViewSheetV : UserControl
    {
        public TreeViewSheetV()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Pairs with OnCanvasUnloaded, so each load registers the key handler and each unload
        /// removes it again.
        /// </summary>
        private void OnCanvasLoaded(object sender, RoutedEventArgs e)
        {
            if (!(sender is CanvasV canvasV))
                return;

            canvasV.RegisterEventHandlerForKeyPressed();
        }

        private void OnCanvasUnloaded(object sender, RoutedEventArgs e)
        {
            if (!(sender is CanvasV canvasV))
                return;

            canvasV.UnregisterEventHandlerForKeyPressed();
        }

        private void SheetScrollViewer_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var canvas = this.FindVisualChildren<CanvasV>(true).FirstOrDefault();
            // The parent is looked up only when the press started on a Border; for any other
            // source it stays null.
            var parent = e.OriginalSource is Border border ? VisualTreeHelper.GetParent(border) as FrameworkElement : null;

            // A press on a border directly inside the element named DraggingState is left to that
            // element and is not forwarded to the canvas.
            if (parent != null && parent.Name == "DraggingState") return;

            canvas?.ScrollViewer_PreviewMouseDown(e);
        }

        private void SheetV_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Nothing is refreshed while the print preview is shown; the view model's flag stays
            // set for a later visibility change.
            if (DataContext == null || MainVM.Singleton.IsPrintPreviewVisible)
                return;

            // Only the change to visible triggers a refresh; hiding the sheet is ignored.
            if (!e.NewValue.Equals(true))
                return;

            var vm = DataContext as SheetVM;

            if (vm == null || !vm.NeedsRefreshingOfVisualItems)
                return;

            vm.RefreshVisualItems();
            // The flag is cleared after the refresh, so later visibility changes skip the rebuild
            // until the view model sets it again.
            vm.NeedsRefreshingOfVisualItems = false;
        }
    }
}
