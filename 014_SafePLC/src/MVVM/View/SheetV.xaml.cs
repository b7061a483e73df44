using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.View.Canvas;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.MVVM.View
{
    /// <summary>
    /// Interaction logic for SheetV.xaml
    /// </summary>
    public partial class SheetV : UserControl
    {
        public SheetV()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Runs each time the canvas is loaded, so handlers registered here are paired with the
        /// unregister in OnCanvasUnloaded.
        /// </summary>
        private void OnCanvasLoaded(object sender, RoutedEventArgs e)
        {
            CanvasV canvas = sender as CanvasV;
            if (canvas == null) return;

            //Set the Sheet Viewer,in case it is null.
            if (canvas.ScrollViewer == null) canvas.ScrollViewer = SheetScrollViewer;

            SheetVM sheetVM = this.DataContext as SheetVM;
            if (sheetVM == null) return;

            //Attach and register canvas to sheet.
            if (sheetVM.MyCanvas as CanvasV != canvas) sheetVM.MyCanvas = canvas;

            // The saved centre is in unzoomed sheet units; multiplying by Zoom gives scroll units,
            // and half the viewport is subtracted so the point lands mid-view. Example: X 500 at
            // Zoom 2 with a 400 wide viewport gives offset 800.
            Vector? scrollCenter = sheetVM.InitialScrollCenter;
            if (scrollCenter != null)
            {
                // Set the center, that was saved in the Created Sheet.
                double horizontalOffset = (scrollCenter.Value.X * canvas.Zoom) - (canvas.ScrollViewer.ViewportWidth / 2);
                double verticalOffset = (scrollCenter.Value.Y * canvas.Zoom) - (canvas.ScrollViewer.ViewportHeight / 2);
                canvas.ScrollViewer.ScrollToHorizontalOffset(horizontalOffset);
                canvas.ScrollViewer.ScrollToVerticalOffset(verticalOffset);

                // Cleared after use so later loads keep the user's current scroll position instead
                // of jumping back.
                sheetVM.InitialScrollCenter = null;
            }

            canvas.RegisterEventHandlerForKeyPressed();
        }

        private void OnCanvasUnloaded(object sender, RoutedEventArgs e)
        {
            CanvasV canvas = sender as CanvasV;
            if (canvas == null) return;

            canvas.UnregisterEventHandlerForKeyPressed();
        }

        ///<summary>Handle the mouse event on the scroll viewer in the parts that are in the canvas, 
        ///while leaving unhandled in the areas where the background of the sheet has been drawn</summary>
        private void SheetScrollViewer_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            SheetV sheetV = this;
            // Looks up the first CanvasV in the visual tree on every press; with none found the
            // press is left to the scroll viewer.
            CanvasV canvas = sheetV.FindVisualChildren<CanvasV>().FirstOrDefault();

            // If the canvas has the drag offset visibility that it is said to be, then
            // Avoid creating the rubber band.
            var border = e.OriginalSource as Border;
            var borderParent = (border != null) ? VisualTreeHelper.GetParent(border) as FrameworkElement : null;
            // A press on the border inside the element named "DraggingState" returns before the
            // canvas sees it, so no rubber band starts there.
            if(borderParent != null && borderParent.Name == "DraggingState")
            {
                return;
            }

            if (canvas != null) canvas.ScrollViewer_PreviewMouseDown(e);
        }

        private void SheetV_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Print preview and a missing DataContext skip the refresh; the flag stays set, so the
            // refresh runs on a later show.
            if (this.DataContext == null || MainVM.Singleton.IsPrintPreviewVisible) return;

            if (e.NewValue.Equals(true))
            {
                var sheetVM = (SheetVM)this.DataContext;
                if (!sheetVM.NeedsRefreshingOfVisualItems) return;

                // Refresh happens before the flag is cleared, so an exception in
                // RefreshVisualItems leaves the flag set and a retry on the next show.
                sheetVM.RefreshVisualItems();

                sheetVM.NeedsRefreshingOfVisualItems = false;
            }
        }
    }
}
