/*
 * Drags the selected items within the current sheet and, when the pointer leaves the canvas's
 * scroll viewer and rests on a sheet tab, switches to a drag-and-drop onto that sheet. At drag
 * start it builds a DragDropPreview. The preview is a frozen drawing of the selected items
 * rendered to bitmaps plus the selected lines, placed relative to the selection box. Each drag
 * delta sets TabUnderMouse, which restarts a 500 ms timer. When the timer fires over another
 * sheet's tab, the in-canvas drag is cancelled, that sheet is brought into view and DoDragDrop
 * carries the preview. Drag completion clears the tab and autoscroll state before calling the base
 * class.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;
using SafePLC.Core;
using SafePLC.Core.Utilities;
using SafePLC.Core.Utilities.DragAndDrop;
using SafePLC.MVVM.ViewModel.Document;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Linq;
using SafePLC.Core.Commands;
using SafePLC.Core.Commands.ThumbCommands;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.MVVM.View.Canvas.Thumbs
{
    /// <summary>
    /// Мувинг Thumb для элемента.
    /// Отвечает только за перетягивание элемента в пределах текущего листа.
    /// </summary>
    class ItemMoveThumb : BaseThumb
    {
        #region Fields

        /// <summary>
        /// Epsilon
        /// </summary>
        private const double Epsilon = 0.00001;

        /// <summary>
        /// Текущая вкладка листа
        /// </summary>
        private FrameworkElement _tabUnderMouse = null;

        /// <summary>
        /// Timer for waiting until Mouse stays over the tab
        /// </summary>
        private DispatcherTimer _mouseOverTabTimer = null;

        /// <summary>
        /// Информация о перетаскивании
        /// </summary>
        private DragDropPreview _dragDropPreview;

        #endregion

        #region Ctor

        /// <summary>
        /// Initially Ctor
        /// </summary>
        public ItemMoveThumb()
        {
            Command = ThumbCommands.ItemMoveCommand;
        }

        #endregion
        #region Properties

        /// <summary>
        /// Текущая вкладка листа
        /// При наведении выстарляется N-ое колличество времени - после этого автоматом переходим по вкладке
        /// </summary>
        private FrameworkElement TabUnderMouse
        {
            get { return _tabUnderMouse; }
            set
            {
                // Returning on the same tab keeps continued hovering from restarting the wait; a
                // different tab restarts the full 500 ms.
                if (_tabUnderMouse == value)
                    return;
                _tabUnderMouse = value;
                if (_tabUnderMouse != null)
                {
                    if (_mouseOverTabTimer == null)
                    {
                        // Created lazily on the first hover and reused afterwards.
                        _mouseOverTabTimer = new DispatcherTimer();
                        _mouseOverTabTimer.Tick += OnMouseOverTabTimeElapsed;
                        _mouseOverTabTimer.Interval = TimeSpan.FromMilliseconds(500);
                    }
                    else
                        _mouseOverTabTimer.Stop();
                    _mouseOverTabTimer.Start();
                }
                else
                {
                    // Clearing the tab stops any pending switch.
                    if (_mouseOverTabTimer != null)
                        _mouseOverTabTimer.Stop();
                }
            }
        }

        #endregion
        #region Event Handlers

        protected override void OnDragStarted(object sender, DragStartedEventArgs e)
        {
            // Set even when the method returns early below; OnDragCompleted clears it again.
            GetCanvasV().DoMoveThumbDuringAutoscroll = true;
            // The preview is built and the base drag started only when no action mode is active
            // and the item's data is a VisualElementVM.
            if (GetCanvasV().ActionMode != ActionModes.None)
                return;
            if (!(GetBaseItem().DataContext is VisualElementVM))
                return;

            _dragDropPreview = CreateDragDropPreview();
            base.OnDragStarted(sender, e);
        }

        
        protected override void OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            // Main-window coordinates; GetRelativePosition(Point, UIElement) later translates this
            // point into each target element.
            Point position = Mouse.GetPosition(Application.Current.MainWindow);
            OnDragDelta(sender, e, position);
        }

        protected void OnDragDelta(object sender, DragDeltaEventArgs e, Point position)
        {
            if (new ViewModelLocator().MainVM.ActionSubMode == ActionSubModes.PanningMode)
                return;

            // While the middle button is held the item is not moved, but the event is still marked
            // handled below.
            if (Mouse.MiddleButton != MouseButtonState.Pressed && GetBaseItem().DataContext is VisualElementVM)
            {
                // dragging the item here 
                base.OnDragDelta(sender, e);
                // GetTabItemAtPosition returns null inside the scroll viewer, so moving back onto
                // the canvas clears the tab and stops the timer.
                TabUnderMouse = GetTabItemAtPosition(position);
                // The No cursor shows only when the pointer is outside the visible canvas and not
                // over a tab.
                if (IsPointOutOfScrollViewer(position) && TabUnderMouse == null)
                    this.SetCursor(Cursors.No);
                else
                    this.SetCursor(Cursors.SizeAll);
            }

            e.Handled = true;
        }
        
        protected override void OnDragCompleted(object sender, DragCompletedEventArgs e)
        {
            Point position = Mouse.GetPosition(Application.Current.MainWindow);
            OnDragCompleted(sender, e, position);
        }

        protected void OnDragCompleted(object sender, DragCompletedEventArgs e, Point position)
        {
            // Clearing the tab first stops the timer, so no sheet switch can fire after the drop.
            TabUnderMouse = null;
            GetCanvasV().DoMoveThumbDuringAutoscroll = false;
            GetCanvasV().LastMousePosDuringMoving = null;

            VisualElementVM visualElement = GetBaseItem().DataContext as VisualElementVM;
            if (visualElement == null) return;
            SheetVM visualSheet = visualElement.GetFirstAncestorAs<SheetVM>();

            // Without an initialized command, the overlap check and the connection mover's Finish
            // run here, with the original cancel state.
            if (!IsCommandInitialized)
            {
                if (GetBaseItem().DataContext is VisualElementVM)
                {
                    //extra fix for 1 to many handle
                    visualSheet.CheckOverlapping1ToAll(GetBaseItem().DataContext as VisualElementVM);
                }

                ConnectionItemMover.Singleton.Finish(e.Canceled);
            }
         
            bool oos = IsPointOutOfScrollViewer(position);
            
            // The third constructor argument is the cancelled flag. The base class therefore
            // treats a release outside the visible canvas as cancelled and one inside as not,
            // whatever e.Canceled was.
            DragCompletedEventArgs nargs = new DragCompletedEventArgs(e.HorizontalChange, e.VerticalChange, oos);

            base.OnDragCompleted(sender, nargs);
        }

        /// <summary>
        /// Создание dragDrop preview.
        /// </summary>
        private DragDropPreview CreateDragDropPreview()
        {
            // The cast relies on OnDragStarted having checked for a VisualElementVM before calling
            // this.
            SheetVM sheetVm = ((VisualElementVM) GetBaseItem().DataContext).GetFirstAncestorAs<SheetVM>();
            CanvasV canvv = this.FindParentByType<CanvasV>(true);

            // The selection box is refreshed first, because its Left, Top, Width and Height are
            // the origin and size of the whole preview.
            canvv.SelectionBox.RefreshBox();
            canvv.SelectionBox.RefreshRelPositions();

            DrawingGroup drawGroup = new DrawingGroup();

            // jsut to make sure that all is cleared
            sheetVm.ClearHighlightSet();

            // Each selected VisualItemVM child is measured and arranged at its model size, so its
            // actual size is valid for RenderBitmap. It is then drawn at its offset from the
            // selection box.
            foreach (FrameworkElement child in canvv.Children)
            {
                if (!(child.DataContext is VisualItemVM)) continue;

                VisualItemVM vm = child.DataContext as VisualItemVM;
                if (!vm.IsSelected) continue;

                Size size = new Size(vm.Width, vm.Height);
                child.Measure(size);
                child.Arrange(new Rect(size));

                Point p = GetRelativePosition(new Point(vm.AbsLeft, vm.AbsTop), canvv.SelectionBox);

                var imageDrawing = new ImageDrawing(RenderBitmap(child), new Rect(p, size));
                drawGroup.Children.Add(imageDrawing);
            }

            GeometryGroup attachGeometryGroup = new GeometryGroup();

            // Collects selected child-item lines, plus connection segments that are selected and
            // whose connection has every connected item selected.
            Line[] attachments =
                (from Line line in canvv.FindVisualChildren<Line>(true)
                    where
                    (line.DataContext is VisualChildItemVM &&
                     ((VisualChildItemVM) line.DataContext).IsSelected) ||
                    (line.DataContext is ConSegmentVM &&
                     (((ConSegmentVM) line.DataContext).IsSelected
                      && ((ConSegmentVM) line.DataContext).Parent.ConnectedItems.All(t => t.IsSelected)))
                    select line).ToArray();

            foreach (Line line in attachments)
            {
                Point p1 = GetRelativePosition(new Point(line.X1, line.Y1), canvv.SelectionBox);
                Point p2 = GetRelativePosition(new Point(line.X2, line.Y2), canvv.SelectionBox);

                LineGeometry attachGeometry = new LineGeometry(p1, p2);
                attachGeometryGroup.Children.Add(attachGeometry);
            }

            // All collected lines are drawn as one geometry with a 1 px black pen.
            var attachGeometryDrawing = new GeometryDrawing(Brushes.White, new Pen(Brushes.Black, 1), attachGeometryGroup);
            drawGroup.Children.Add(attachGeometryDrawing);

            var imageSource = new DrawingImage(drawGroup);
            drawGroup.Freeze();

            // Mouse position in canvas coordinates, made relative to the selection box like the
            // drawing.
            Point initialMousePosition = GetRelativePosition(Mouse.GetPosition(canvv), canvv.SelectionBox);

            List<VisualItemVM> linkedItems =
                new ViewModelLocator().MainVM.DocVM.SelectionSet.OfType<LogicalElementVM>()
                    .Select(t => t.GetVisualChildInSheet(sheetVm)).ToList();

            DragDropPreview dg = new DragDropPreview(
                canvv.SelectionBox.Width,
                canvv.SelectionBox.Height,
                imageSource,
                initialMousePosition, linkedItems);

            // The layout transform is cloned, removed for one measure and arrange pass at the
            // current render size, then put back.
            var transform = canvv.LayoutTransform.Clone();

            canvv.LayoutTransform = null;
            canvv.Measure(canvv.RenderSize);
            canvv.Arrange(new Rect(canvv.RenderSize));
            canvv.LayoutTransform = transform;
            return dg;
        }

        /// <summary>
        /// Вычисляем позицию относительно Selection Box 
        /// </summary>
        /// <param name="position"></param>
        /// <param name="rect"></param>
        /// <returns></returns>
        private Point GetRelativePosition(Point position, SelectionBox rect)
        {
            // Subtracts the box's top-left corner: a point (120, 80) with the box at (100, 50)
            // gives (20, 30).
            return new Point(position.X - rect.Left, position.Y - rect.Top);
        }

        /// <summary>
        /// Вычисляем позицию относительно контрольного элемента 
        /// </summary>
        private Point GetRelativePosition(Point position, UIElement element)
        {
            // Expects a point in main-window coordinates and returns it in the element's
            // coordinates.
            return Application.Current.MainWindow.TranslatePoint(position, element);
        }

        /// <summary>
        /// Рендерим картинку.
        /// </summary>
        /// <param name="element">элемент</param>
        /// <returns>Изображение</returns>
        private RenderTargetBitmap RenderBitmap(FrameworkElement element)
        {
            // Size is truncated after adding one pixel, so ActualWidth 40.6 gives a 41-pixel
            // bitmap at 96 DPI.
            var bmp = new RenderTargetBitmap(
                (int) (element.ActualWidth + 1),
                (int) (element.ActualHeight + 1),
                96, 96, PixelFormats.Pbgra32);
            bmp.Render(element);
            return bmp;
        }


        /// <summary>
        /// Обработка на наведения на вкладку листа
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnMouseOverTabTimeElapsed(object sender, EventArgs e)
        {
            // Stopped first, so a hover triggers at most one switch until TabUnderMouse changes
            // again.
            if (_mouseOverTabTimer != null)
                _mouseOverTabTimer.Stop();

            if (TabUnderMouse != null && TabUnderMouse.DataContext is SheetVM)
            {
                SheetVM sheetVm = TabUnderMouse.DataContext as SheetVM;

                // The switch happens only for a sheet that is not already active, and only when
                // the dragged item is a VisualItemVM.
                if (sheetVm.ParentAsScheme.ActiveSheetVM != sheetVm &&
                    GetBaseItem().DataContext is VisualItemVM)
                {
                    // ReSharper disable RedundantNameQualifier
                    ItemMoveCommand cmd = Command as ItemMoveCommand;
                    // ReSharper restore RedundantNameQualifier
                    if (cmd != null)
                        cmd.PartOfDrag = true;

                    // The move command is marked as part of a drag before the thumb's own drag is
                    // cancelled.
                    CancelDrag();

                    sheetVm.BringToView();

                    // Drop targets must ask for this exact format name to get the preview.
                    DataObject data = new DataObject("ItemMoveThumbDragDrop", _dragDropPreview);
                    // DoDragDrop blocks until the drop operation ends, so TryToDrop runs only
                    // afterwards.
                    DragDrop.DoDragDrop(this, data, DragDropEffects.Move);

                    // ReSharper disable RedundantNameQualifier
                    DropCommand cmd2 = Commands.DropCommand as DropCommand;
                    // ReSharper restore RedundantNameQualifier
                    if (cmd2 != null)
                        cmd2.TryToDrop();
                }
            }
        }

        /// <summary>
        /// Мышь находится за пределами видимой части холста
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        private bool IsPointOutOfScrollViewer(Point point)
        {
            // CheckIsMouseOutOfScrollViewer updates OutOfScrollViewer, which is read back as the
            // result. It gets the point in scroll-viewer and canvas coordinates.
            CanvasV cv = GetCanvasV();
            Point pnt1 = GetRelativePosition(point, cv.ScrollViewer);
            Point pnt2 = GetRelativePosition(point, cv);
            RoutedEventArgs eArgs = new RoutedEventArgs(DragDeltaEvent, this);
            cv.CheckIsMouseOutOfScrollViewer(pnt1, pnt2, eArgs);
            return cv.OutOfScrollViewer;
        }

        /// <summary>
        /// Получает текущую обхасть над которой находится мышь
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        private FrameworkElement GetTabItemAtPosition(Point position)
        {
            // Tabs are only looked up while the pointer is outside the visible canvas.
            if (!IsPointOutOfScrollViewer(position)) return null;

            var tabControl = VisualUtils.FindAncestor<ItemsControl>(GetCanvasV(), "SheetTabControl");
            if (tabControl == null)
                return null;

            if (!VisualUtils.IsPositionOverElement(GetRelativePosition(position, tabControl), tabControl))
                return null;

            // get documents
            ObjectVM[] docObjects = ((IEnumerable<ObjectVM>)tabControl.ItemsSource).ToArray();

            // hittest - find tabitemheader which cointain mouse position point 
            for (int i = 0; i < docObjects.Length; i++)
            {

                // Indices follow the items source; items with no generated container are skipped.
                var tabItemHeader = tabControl.ItemContainerGenerator.ContainerFromIndex(i) as FrameworkElement;
                if (tabItemHeader == null)
                    continue;

                Point relPos = GetRelativePosition(position, tabItemHeader);
                if (VisualUtils.IsPositionOverElement(relPos, tabItemHeader))
                    return tabItemHeader;
            }

            return null;
        }


        #endregion
    }
}
