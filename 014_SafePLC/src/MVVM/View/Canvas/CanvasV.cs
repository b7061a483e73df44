using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using RelayCommand = GalaSoft.MvvmLight.Command.RelayCommand;
using SafePLC.Core;
using SafePLC.Core.Commands;
using SafePLC.Core.Interfaces;
using SafePLC.Core.Utilities;
using SafePLC.Core.Utilities.DragAndDrop;
using SafePLC.MVVM.Messages;
using SafePLC.MVVM.View.Canvas.Adorners;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.MVVM.View.Canvas
{
    /// <summary>
    /// The drawing area of one sheet: the items panel of the sheet's ItemsControl, so its children
    /// are the containers of the sheet's items (DataContext = item view model), and its own
    /// DataContext is the SheetVM. It zooms by a layout transform bound to SheetVM.Zoom, selects by
    /// click and by rubber band, pans with the middle button or in pan mode, takes library drops
    /// and scrolls its ScrollViewer.
    /// </summary>
    class CanvasV : System.Windows.Controls.Canvas, ICanvas
    {
        #region Fields

        public static readonly DependencyProperty ZoomProperty = DependencyProperty.Register("Zoom", typeof(double), typeof(CanvasV),
            new FrameworkPropertyMetadata(1d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnZoomChanged, CoerceZoom));

        /// <summary>
        /// Distance from the viewport edge, in pixels, within which a dragged item scrolls the view.
        /// </summary>
        private const double AutoScrollBand = 20d;

        private Point _mousePos;
        private Point? _panStart;
        private Point _panStartOffset;
        private Point? _rubberbandStart;
        private RubberbandAdorner _rubberband;
        private bool _isKeyHandlerRegistered;
        private ScrollViewer _scrollViewer;

        #endregion

        #region Constructor

        public CanvasV()
        {
            AllowDrop = true;
            Focusable = true;

            ZoomTo10 = new RelayCommand(() => Zoom = 0.10);
            ZoomTo25 = new RelayCommand(() => Zoom = 0.25);
            ZoomTo50 = new RelayCommand(() => Zoom = 0.50);
            ZoomTo75 = new RelayCommand(() => Zoom = 0.75);
            ZoomTo100 = new RelayCommand(() => Zoom = 1.0);
            ZoomTo200 = new RelayCommand(() => Zoom = 2.0);
            ZoomTo500 = new RelayCommand(() => Zoom = 5.0);
            ZoomIn = new RelayCommand(() => Zoom += ZoomIncrement);
            ZoomOut = new RelayCommand(() => Zoom -= ZoomIncrement);
            ZoomAll = new RelayCommand(DoZoomAll);

            LayoutTransform = new ScaleTransform(Zoom, Zoom);
        }

        #endregion

        #region Events

        /// <summary>
        /// Asks every running drag (thumbs) to end; raised on Escape.
        /// </summary>
        public event EventHandler CanvasStopDrag;

        /// <summary>
        /// Raised when the canvas cursor changes: the sender is the canvas while it shows its own
        /// cursor, null when the cursor is reset.
        /// </summary>
        public event EventHandler CursorChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Zoom factor, 1 = 100 %; kept between the ZoomMin and ZoomMax of the canvas settings.
        /// </summary>
        public double Zoom
        {
            get { return (double)GetValue(ZoomProperty); }
            set { SetValue(ZoomProperty, value); }
        }

        public ICommand ZoomTo10 { get; private set; }
        public ICommand ZoomTo25 { get; private set; }
        public ICommand ZoomTo50 { get; private set; }
        public ICommand ZoomTo75 { get; private set; }
        public ICommand ZoomTo100 { get; private set; }
        public ICommand ZoomTo200 { get; private set; }
        public ICommand ZoomTo500 { get; private set; }
        public ICommand ZoomIn { get; private set; }
        public ICommand ZoomOut { get; private set; }
        public ICommand ZoomAll { get; private set; }

        /// <summary>
        /// The scroll viewer around the canvas; set by the sheet view when the canvas is loaded.
        /// The sheet keeps its scroll position (SheetVM.ScrollX/ScrollY, saved with the document),
        /// and a newly set scroll viewer goes back to it (unless the sheet view centres an item).
        /// </summary>
        public ScrollViewer ScrollViewer
        {
            get { return _scrollViewer; }
            set
            {
                if (_scrollViewer != null)
                {
                    _scrollViewer.ScrollChanged -= OnScrollChanged;
                }
                _scrollViewer = value;
                if (_scrollViewer == null)
                {
                    return;
                }
                _scrollViewer.ScrollChanged += OnScrollChanged;

                SheetVM sheet = GetParentSheetVM();
                if (sheet != null && sheet.InitialScrollCenter == null && (sheet.ScrollX != 0 || sheet.ScrollY != 0))
                {
                    double scrollX = sheet.ScrollX, scrollY = sheet.ScrollY;
                    Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
                    {
                        _scrollViewer.ScrollToHorizontalOffset(scrollX);
                        _scrollViewer.ScrollToVerticalOffset(scrollY);
                    }));
                }
            }
        }

        /// <summary>
        /// The action mode of the program (the canvas has none of its own).
        /// </summary>
        public ActionModes ActionMode
        {
            get { return MainVM.ActionMode; }
            set { MainVM.ActionMode = value; }
        }

        /// <summary>
        /// Whether the last point checked by CheckIsMouseOutOfScrollViewer lay outside the visible
        /// part of the canvas.
        /// </summary>
        public bool OutOfScrollViewer { get; private set; }

        /// <summary>
        /// Set by the item move thumb while it drags: the view then scrolls when the mouse comes
        /// near its edge.
        /// </summary>
        public bool DoMoveThumbDuringAutoscroll { get; set; }

        /// <summary>
        /// Last mouse position (canvas coordinates) of a move drag that scrolled the view.
        /// </summary>
        public Point? LastMousePosDuringMoving { get; set; }

        public SelectionBox SelectionBox
        {
            get
            {
                SheetVM sheet = GetParentSheetVM();
                return sheet != null ? sheet.SelectionBox : null;
            }
        }

        /// <summary>
        /// Last mouse position over the canvas, in canvas (unzoomed) coordinates.
        /// </summary>
        public Point MousePos
        {
            get { return _mousePos; }
        }

        /// <summary>
        /// Mouse position snapped to the grid, in canvas coordinates; also kept in SheetVM.CursorPos
        /// (where paste places the clipboard).
        /// </summary>
        public Point CursorPos
        {
            get { return new Point(MathUtils.RoundToSquareSize(_mousePos.X), MathUtils.RoundToSquareSize(_mousePos.Y)); }
        }

        private static MainVM MainVM
        {
            get { return new ViewModelLocator().MainVM; }
        }

        private static double ZoomIncrement
        {
            get { return AppInfo.SettingFile != null ? AppInfo.SettingFile.CanvasSettings.ZoomIncrement : 0.1d; }
        }

        #endregion

        #region ICanvas

        public bool IsDragging()
        {
            return _panStart.HasValue || _rubberbandStart.HasValue || DoMoveThumbDuringAutoscroll;
        }

        /// <summary>
        /// Scrolls so that the rectangle (canvas coordinates) is visible; it is centred when asked
        /// or when it was not fully visible.
        /// </summary>
        public void ScrollToItem(Rect itemRect, bool forceToCenter)
        {
            if (ScrollViewer == null)
            {
                return;
            }
            UpdateLayout();

            Rect viewRect = new Rect(ScrollViewer.HorizontalOffset, ScrollViewer.VerticalOffset, ScrollViewer.ViewportWidth, ScrollViewer.ViewportHeight);
            Rect itemInView = new Rect(ToScrollExtent(itemRect.TopLeft), ToScrollExtent(itemRect.BottomRight));
            if (!forceToCenter && viewRect.Contains(itemInView))
            {
                return;
            }

            Point center = ToScrollExtent(new Point(itemRect.Left + itemRect.Width / 2, itemRect.Top + itemRect.Height / 2));
            ScrollViewer.ScrollToHorizontalOffset(center.X - ScrollViewer.ViewportWidth / 2);
            ScrollViewer.ScrollToVerticalOffset(center.Y - ScrollViewer.ViewportHeight / 2);
        }

        public void OnLibraryItemDragOver(DragEventArgs e)
        {
            SheetVM sheet = GetParentSheetVM();
            UpdateMousePos(e.GetPosition(this));
            e.Effects = sheet != null && sheet.CanWrite ? (e.AllowedEffects & (DragDropEffects.Copy | DragDropEffects.Move)) : DragDropEffects.None;
            AutoScroll(e.GetPosition(ScrollViewer));
            e.Handled = true;
        }

        public void OnLibraryItemDragLeave(DragEventArgs e)
        {
            LastMousePosDuringMoving = null;
            e.Handled = true;
        }

        public object GetSheetOwner()
        {
            SheetVM sheet = GetParentSheetVM();
            return sheet != null ? sheet.Owner : null;
        }

        #endregion

        #region Public methods

        public SheetVM GetParentSheetVM()
        {
            return DataContext as SheetVM;
        }

        public void RegisterEventHandlerForKeyPressed()
        {
            if (_isKeyHandlerRegistered)
            {
                return;
            }
            MainVM.KeyPressed += OnKeyPressed;
            _isKeyHandlerRegistered = true;
        }

        public void UnregisterEventHandlerForKeyPressed()
        {
            MainVM.KeyPressed -= OnKeyPressed;
            _isKeyHandlerRegistered = false;
        }

        /// <summary>
        /// Press anywhere in the sheet's scroll viewer (the sheet view forwards it): the middle
        /// button, or the left one in pan mode, starts panning; the left button on the background
        /// drops the item chosen for drop-by-click or starts a rubber band selection.
        /// </summary>
        public void ScrollViewer_PreviewMouseDown(MouseButtonEventArgs e)
        {
            Point pos = e.GetPosition(this);
            UpdateMousePos(pos);

            if (e.ChangedButton == MouseButton.Middle || (e.ChangedButton == MouseButton.Left && ActionMode == ActionModes.PanMode))
            {
                StartPanning(e);
                return;
            }

            if (e.ChangedButton != MouseButton.Left || !IsBackground(e.OriginalSource as DependencyObject))
            {
                return;
            }

            Focus();
            SheetVM sheet = GetParentSheetVM();
            if (sheet == null)
            {
                return;
            }

            if (MainVM.ObjectToDropByClick != null)
            {
                SafePLC.Core.Commands.Commands.DropByClickCommand.TryExecute(new DropByClickEventArgs(MainVM.ObjectToDropByClick, CursorPos));
                e.Handled = true;
                return;
            }

            if (MainVM.SelectionMode == SelectionModes.Normal)
            {
                sheet.RootDocument.ClearSelSet();
            }
            StartRubberband(pos);
            e.Handled = true;
        }

        /// <summary>
        /// Sets OutOfScrollViewer: whether a point (given in scroll viewer and in canvas
        /// coordinates) lies outside the visible part of the canvas. Inside, near the edge, a move
        /// drag scrolls the view.
        /// </summary>
        public void CheckIsMouseOutOfScrollViewer(Point pntScrollViewer, Point pntCanvas, RoutedEventArgs e)
        {
            if (ScrollViewer == null)
            {
                OutOfScrollViewer = false;
                return;
            }

            OutOfScrollViewer = pntScrollViewer.X < 0 || pntScrollViewer.Y < 0 ||
                                pntScrollViewer.X > ScrollViewer.ViewportWidth || pntScrollViewer.Y > ScrollViewer.ViewportHeight;
            if (!OutOfScrollViewer && DoMoveThumbDuringAutoscroll)
            {
                if (AutoScroll(pntScrollViewer))
                {
                    LastMousePosDuringMoving = pntCanvas;
                }
            }
        }

        public void Adorner_MouseDown(MouseButtonEventArgs e)
        {
            UpdateMousePos(e.GetPosition(this));
        }

        public void Adorner_MouseMove(MouseEventArgs e)
        {
            Point pos = e.GetPosition(this);
            UpdateMousePos(pos);
            if (_rubberbandStart.HasValue && _rubberband != null)
            {
                _rubberband.SetRect(new Rect(_rubberbandStart.Value, pos));
                AutoScroll(e.GetPosition(ScrollViewer));
            }
        }

        public void Adorner_MouseUp(MouseButtonEventArgs e)
        {
            if (_rubberbandStart.HasValue)
            {
                EndRubberband(e.GetPosition(this), false);
            }
        }

        public void Adorner_MouseWheel(MouseWheelEventArgs e)
        {
            OnPreviewMouseWheel(e);
        }

        #endregion

        #region Overrides

        protected override Size MeasureOverride(Size constraint)
        {
            base.MeasureOverride(constraint);

            // A canvas reports no size of its own; the sheet's extent (its children plus the canvas
            // margin, at least one page) gives the scroll viewer something to scroll.
            double margin = AppInfo.SettingFile != null ? AppInfo.SettingFile.CanvasSettings.CanvasMargin : 20d;
            Size size = new Size();
            foreach (UIElement child in InternalChildren)
            {
                if (child == null)
                {
                    continue;
                }
                double left = GetLeft(child);
                double top = GetTop(child);
                left = double.IsNaN(left) ? 0 : left;
                top = double.IsNaN(top) ? 0 : top;
                size.Width = Math.Max(size.Width, left + child.DesiredSize.Width);
                size.Height = Math.Max(size.Height, top + child.DesiredSize.Height);
            }
            // An empty or small sheet still shows the whole page.
            Size page = SafePLC.Core.Arranger.SheetArranger.SheetSize;
            return new Size(Math.Max(size.Width + margin, page.Width), Math.Max(size.Height + margin, page.Height));
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == CursorProperty && CursorChanged != null)
            {
                CursorChanged(e.NewValue != null ? this : null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A left press on an item selects it (Ctrl toggles, Shift adds) before its thumb starts a
        /// move, so the move takes the current selection.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            Point pos = e.GetPosition(this);
            UpdateMousePos(pos);

            SheetVM sheet = GetParentSheetVM();
            if (sheet == null || ActionMode == ActionModes.PanMode || ActionMode == ActionModes.DrawingConnectionMode || IsBackground(e.OriginalSource as DependencyObject))
            {
                return;
            }

            CanvasHitTest hitTest = new CanvasHitTest(this);
            hitTest.HitTest(this, pos);
            ISelectionObj hit = hitTest.Selections.FirstOrDefault();
            if (hit == null)
            {
                return;
            }
            Select(sheet, new[] { hit }, false);
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);
            UpdateMousePos(e.GetPosition(this));

            if (_panStart.HasValue && ScrollViewer != null)
            {
                Vector delta = e.GetPosition(ScrollViewer) - _panStart.Value;
                ScrollViewer.ScrollToHorizontalOffset(_panStartOffset.X - delta.X);
                ScrollViewer.ScrollToVerticalOffset(_panStartOffset.Y - delta.Y);
            }
            else if (e.LeftButton == MouseButtonState.Released && !IsDragging())
            {
                UpdateHighlight(e.GetPosition(this));
            }
        }

        /// <summary>
        /// Leaving the canvas ends the highlight, except onto an adorner over it (the move thumbs of a
        /// highlighted connection), which would otherwise vanish under the mouse.
        /// </summary>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            SheetVM sheet = GetParentSheetVM();
            var over = Mouse.DirectlyOver as DependencyObject;
            if (sheet != null && !IsDragging() && (over == null || over.FindParentByType<Adorner>(true) == null))
            {
                sheet.ClearHighlightSet();
            }
        }

        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseUp(e);
            if (_panStart.HasValue)
            {
                StopPanning();
                e.Handled = true;
            }
            else if (_rubberbandStart.HasValue)
            {
                EndRubberband(e.GetPosition(this), false);
            }
        }

        /// <summary>
        /// Ctrl + wheel zooms by one step; the plain wheel is left to the scroll viewer.
        /// </summary>
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            base.OnPreviewMouseWheel(e);
            if ((Keyboard.Modifiers & ModifierKeys.Control) == 0)
            {
                return;
            }
            Zoom += e.Delta > 0 ? ZoomIncrement : -ZoomIncrement;
            e.Handled = true;
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            OnLibraryItemDragOver(e);
        }

        protected override void OnDragLeave(DragEventArgs e)
        {
            base.OnDragLeave(e);
            OnLibraryItemDragLeave(e);
        }

        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);
            Point pos = e.GetPosition(this);
            UpdateMousePos(pos);
            LastMousePosDuringMoving = null;
            SafePLC.Core.Commands.Commands.DropCommand.TryExecute(new DragDropData { EventArgs = e, Position = pos });
            e.Handled = true;
        }

        #endregion

        #region Private

        private static void OnZoomChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var canvas = (CanvasV)d;
            double zoom = (double)e.NewValue;
            canvas.LayoutTransform = new ScaleTransform(zoom, zoom);
        }

        private static object CoerceZoom(DependencyObject d, object baseValue)
        {
            double zoom = (double)baseValue;
            double min = 0.1d, max = 5d;
            if (AppInfo.SettingFile != null)
            {
                min = AppInfo.SettingFile.CanvasSettings.ZoomMin;
                max = AppInfo.SettingFile.CanvasSettings.ZoomMax;
            }
            if (double.IsNaN(zoom) || zoom < min)
            {
                return min;
            }
            return zoom > max ? max : zoom;
        }

        /// <summary>
        /// Zooms so that all items of the sheet fit into the view, and centres them.
        /// </summary>
        private void DoZoomAll()
        {
            SheetVM sheet = GetParentSheetVM();
            if (sheet == null || ScrollViewer == null)
            {
                return;
            }

            Rect bounds = Rect.Empty;
            foreach (VisualElementVM element in sheet.ChildrenVMReadOnly.OfType<VisualElementVM>())
            {
                bounds.Union(element.BoundingBoxExpanded);
            }
            if (bounds.IsEmpty || bounds.Width <= 0 || bounds.Height <= 0)
            {
                Zoom = 1.0;
                return;
            }

            double margin = AppInfo.SettingFile != null ? AppInfo.SettingFile.CanvasSettings.CanvasMargin : 20d;
            Zoom = Math.Min(ScrollViewer.ViewportWidth / (bounds.Width + 2 * margin), ScrollViewer.ViewportHeight / (bounds.Height + 2 * margin));
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() => ScrollToItem(bounds, true)));
        }

        /// <summary>
        /// A point of the canvas in the coordinates of the scroll viewer's content (its scroll
        /// offsets), zoom included.
        /// </summary>
        private Point ToScrollExtent(Point canvasPoint)
        {
            var content = ScrollViewer.Content as UIElement;
            if (content != null && (content == this || content.IsAncestorOf(this)))
            {
                return TranslatePoint(canvasPoint, content);
            }
            return new Point(canvasPoint.X * Zoom, canvasPoint.Y * Zoom);
        }

        private void OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            SheetVM sheet = GetParentSheetVM();
            if (sheet != null && (e.HorizontalChange != 0 || e.VerticalChange != 0))
            {
                sheet.ScrollX = _scrollViewer.HorizontalOffset;
                sheet.ScrollY = _scrollViewer.VerticalOffset;
            }
        }

        private void UpdateMousePos(Point pos)
        {
            _mousePos = pos;
            SheetVM sheet = GetParentSheetVM();
            if (sheet != null)
            {
                sheet.CursorPos = CursorPos;
            }
        }

        /// <summary>
        /// True for a press outside every item: on the canvas itself or on the scroll viewer
        /// around it.
        /// </summary>
        private bool IsBackground(DependencyObject source)
        {
            if (source == null || source == this)
            {
                return true;
            }
            if (!(source is Visual) || !IsAncestorOf(source))
            {
                // outside the canvas: the empty part of the scroll viewer, but not its scroll bars
                return source.FindParentByType<System.Windows.Controls.Primitives.ScrollBar>(true) == null;
            }
            return false;
        }

        /// <summary>
        /// Scrolls one step when the point (scroll viewer coordinates) lies near the viewport edge.
        /// </summary>
        private bool AutoScroll(Point pntScrollViewer)
        {
            if (ScrollViewer == null)
            {
                return false;
            }
            bool scrolled = false;
            if (pntScrollViewer.X < AutoScrollBand)
            {
                ScrollViewer.ScrollToHorizontalOffset(ScrollViewer.HorizontalOffset - AutoScrollBand);
                scrolled = true;
            }
            else if (pntScrollViewer.X > ScrollViewer.ViewportWidth - AutoScrollBand)
            {
                ScrollViewer.ScrollToHorizontalOffset(ScrollViewer.HorizontalOffset + AutoScrollBand);
                scrolled = true;
            }
            if (pntScrollViewer.Y < AutoScrollBand)
            {
                ScrollViewer.ScrollToVerticalOffset(ScrollViewer.VerticalOffset - AutoScrollBand);
                scrolled = true;
            }
            else if (pntScrollViewer.Y > ScrollViewer.ViewportHeight - AutoScrollBand)
            {
                ScrollViewer.ScrollToVerticalOffset(ScrollViewer.VerticalOffset + AutoScrollBand);
                scrolled = true;
            }
            return scrolled;
        }

        /// <summary>
        /// The object under the mouse is highlighted (a highlighted connection shows its move
        /// thumbs); every other object loses its highlight.
        /// </summary>
        private void UpdateHighlight(Point pos)
        {
            SheetVM sheet = GetParentSheetVM();
            if (sheet == null || ActionMode == ActionModes.DrawingConnectionMode)
            {
                return;
            }
            CanvasHitTest hitTest = new CanvasHitTest(this);
            hitTest.HitTest(this, pos);
            ISelectionObj hit = hitTest.Selections.FirstOrDefault();
            sheet.ClearHighlightSet(hit != null ? new System.Collections.Generic.List<ISelectionObj> { hit } : null);
            sheet.AddToHighlightSet(hit);
        }

        private void StartPanning(MouseButtonEventArgs e)
        {
            if (ScrollViewer == null)
            {
                return;
            }
            _panStart = e.GetPosition(ScrollViewer);
            _panStartOffset = new Point(ScrollViewer.HorizontalOffset, ScrollViewer.VerticalOffset);
            MainVM.ActionSubMode = ActionSubModes.PanningMode;
            Cursor = Cursors.ScrollAll;
            CaptureMouse();
            e.Handled = true;
        }

        private void StopPanning()
        {
            _panStart = null;
            MainVM.ActionSubMode = ActionSubModes.None;
            Cursor = null;
            ReleaseMouseCapture();
        }

        private void StartRubberband(Point pos)
        {
            _rubberbandStart = pos;
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
            if (layer == null)
            {
                return;
            }
            _rubberband = new RubberbandAdorner(this);
            _rubberband.SetRect(new Rect(pos, pos));
            layer.Add(_rubberband);
            _rubberband.CaptureMouse();
        }

        /// <summary>
        /// Ends the rubber band; unless cancelled, everything the rectangle takes in is selected
        /// (left to right: only what lies fully inside; right to left: also what it touches).
        /// </summary>
        private void EndRubberband(Point pos, bool cancel)
        {
            Point start = _rubberbandStart.Value;
            _rubberbandStart = null;
            if (_rubberband != null)
            {
                _rubberband.ReleaseMouseCapture();
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
                if (layer != null)
                {
                    layer.Remove(_rubberband);
                }
                _rubberband = null;
            }

            SheetVM sheet = GetParentSheetVM();
            if (cancel || sheet == null || (start - pos).Length < 1)
            {
                return;
            }

            WindowSelectHitTest hitTest = new WindowSelectHitTest(start, pos);
            hitTest.HitTest(this, start);
            Select(sheet, hitTest.Selections.ToList(), true);
        }

        /// <summary>
        /// Applies hits to the document's selection as the modifier keys ask: replace, add,
        /// remove, or toggle.
        /// </summary>
        private static void Select(SheetVM sheet, System.Collections.Generic.IList<ISelectionObj> hits, bool isWindowSelect)
        {
            DocumentVM document = sheet.RootDocument;
            if (document == null)
            {
                return;
            }
            switch (MainVM.SelectionMode)
            {
                case SelectionModes.Normal:
                    // A click on an already selected item keeps the selection, so a group can be
                    // moved as a whole.
                    if (isWindowSelect || !hits.All(obj => obj.IsSelected))
                    {
                        document.ClearSelSet(obj => hits.Contains(obj) || hits.Any(hit => hit.LogicalSelection == obj));
                    }
                    foreach (var hit in hits)
                    {
                        document.AddToSelSet(hit);
                    }
                    break;
                case SelectionModes.Add:
                    foreach (var hit in hits)
                    {
                        document.AddToSelSet(hit);
                    }
                    break;
                case SelectionModes.Remove:
                    foreach (var hit in hits)
                    {
                        document.RemoveFromSelSet(hit);
                    }
                    break;
                case SelectionModes.Reverse:
                    foreach (var hit in hits)
                    {
                        if (hit.IsSelected)
                        {
                            document.RemoveFromSelSet(hit);
                        }
                        else
                        {
                            document.AddToSelSet(hit);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Escape stops every drag: thumbs (through CanvasStopDrag), panning and the rubber band.
        /// </summary>
        private void OnKeyPressed(object sender, KeyPressedEventArgs e)
        {
            if (e.KeyPressed != Key.Escape)
            {
                return;
            }
            if (CanvasStopDrag != null)
            {
                CanvasStopDrag(this, EventArgs.Empty);
            }
            if (_panStart.HasValue)
            {
                StopPanning();
            }
            if (_rubberbandStart.HasValue)
            {
                EndRubberband(_rubberbandStart.Value, true);
            }
        }

        #endregion
    }
}
