using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using SafePLC.Core;
using SafePLC.Core.Commands;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.Messages;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.View.Canvas.Adorners;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.ContextMenu;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.MVVM.View.Canvas.Thumbs
{
    /// <summary>
    /// Base class for all ConSegmentVM and ConPointVM Move Thumbs.
    /// </summary>
    internal abstract class BaseConMoveThumb : BaseThumb
    {
        #region Protected Members

        /// <summary>
        /// True if currently in DragMode
        /// </summary>
        protected bool _dragMode;

        #endregion Protected Members

        #region Private Members

        /// <summary>
        /// Timer for when dragging should progess to Connecting.
        /// </summary>
        private DispatcherTimer _timer;
        /// <summary>
        /// Star/Stop connection creation time.
        /// </summary>
        private const int _conCreateTime = 2;
        /// <summary>
        /// True to use _conCreateTimer
        /// </summary>
        private readonly bool _useConCreateTimer;

        #endregion Private Members

        #region Protected Variable Members

        /// <summary>
        /// Holds the original _contextMenuOrigin
        /// </summary>
        protected Point _contextMenuOrigin;

        #endregion Protected Variable Members

        #region Protected Methods

        /// <summary>
        /// Setup up any Segment for dragging.
        /// </summary>
        /// <returns></returns>
        protected abstract bool OnSetupDrag();
        /// <summary>
        /// Setup the Drag cursor to use during dragging.
        /// </summary>
        protected abstract void OnSetupCursor();
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dataContext"></param>
        protected BaseConMoveThumb(ConSegmentVM dataContext)
        {
            // Drag mode starts on; the timer or the cursor setup can switch the thumb to
            // connecting mode instead.
            DataContext = dataContext;
            _dragMode = true;
        }

        #endregion Protected Methods

        #region Properties

        /// <summary>
        /// Get ConnectionVM
        /// </summary>
        public ConSegmentVM SegmentVM
        {
            // Null if DataContext is later set to something other than a ConSegmentVM.
            get { return DataContext as ConSegmentVM; }
        }
        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Returns false if there is a _segment in _connectionMover
        /// </summary>
        /// <returns></returns>
        public override bool CanHighlight()
        {
            // While the shared mover is active, it decides highlighting for every thumb, not this
            // thumb's own drag state.
            if (ConnectionItemMover.Singleton.IsMoving)
                return ConnectionItemMover.Singleton.CanHighlight();
            return base.CanHighlight();
        }

        /// <summary>
        /// Call Selected of parent ConnectionVM
        /// </summary>
        /// <param name="isHighlighted"></param>
        /// <param name="isSelected"></param>
        public virtual void Selected(bool isHighlighted, bool isSelected)
        {
            // Do nothing by default
        }
        /// <summary>
        /// Get the Clone and update Connection.
        /// </summary>
        public void RefreshData()
        {
            // Rebinds to the parent's current view model for the same model segment; if none is
            // found, the old DataContext stays.
            var modelSegment = SegmentVM.ModelAsConSegmentM;
            var conPntVm = SegmentVM.Parent.ConItemVMOf(modelSegment) as ConSegmentVM;
            if (conPntVm != null)
            {
                DataContext = conPntVm;
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Stars the conTimer for Connection creation.
        /// </summary>
        protected void StartTimer()
        {
            // _useConCreateTimer is never assigned, so it stays false and this method always
            // returns here.
            if (!_useConCreateTimer)
                return;
            if (GetIsDrag())
                return;
            if (_timer == null)
            {
                // Two-second single-shot interval; the tick handler stops and discards the timer.
                _timer = new DispatcherTimer {Interval = new TimeSpan(0, 0, _conCreateTime)};
                _timer.Tick += OnTimerTick;
            }
            // Restarting on every mouse move means the interval counts from the last movement, so
            // the pointer must rest.
            _timer.Stop();
            _timer.Start();
            OnSetupCursor();
        }

        /// <summary>
        /// Stops the current conTimer.
        /// </summary>
        protected void StopTimer()
        {
            if (_timer == null) return;
            _timer.Stop();
            // Dropped so the next StartTimer builds a new timer and subscribes again.
            _timer = null;
        }

        /// <summary>
        /// Starts Use connection?
        /// </summary>
        /// <param name="pnt"></param>
        /// <returns></returns>
        protected bool StartConnection(Point pnt)
        {
            // Start Connection
            bool result = ConnectionCreatorV.Singleton.Start(this, pnt);
            // make sure not selectd
            SegmentVM.IsSelected = false;
            // Clears visual state so the new connection's rubber band is not drawn over a
            // highlighted source.
            SegmentVM.IsHighlighted = false;
            return result;
        }

        /// <summary>
        /// Setups the drag.
        /// </summary>
        protected bool SetupDrag()
        {
            // Throws if no SheetVM ancestor exists; Network sheets never allow moving.
            SheetVM sheet = SegmentVM.Parent.ConnectionManagerVM.GetFirstAncestorAs<SheetVM>();
            if (sheet.SchemeType == SchemeTypeM.Network)
                return false;
            // make sure not selected
            SegmentVM.IsSelected = false;
            // Cleared before OnSetupDrag so a failed setup leaves the segment unhighlighted.
            SegmentVM.IsHighlighted = false;
            // Setup for proper drag
            if (!OnSetupDrag())
                return false;
            // Highlighted only after the mover has accepted the item.
            SegmentVM.IsHighlighted = true;
            // Get the ConnectionAdorner
            SegmentAdorner adorner = this.FindParentByType<SegmentAdorner>();
            if (adorner != null)
            {
                // Redraw it.
                adorner.InvalidateArrange();
            }
            // Called again on every delta as well; a missing adorner only skips the redraw.
            return true;
        }

        #endregion Private Methods

        #region Event Handlers

        /// <summary>
        /// Base DragStarted handler.
        /// Clears selset and sets thumbs pressed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void OnDragStarted(object sender, DragStartedEventArgs e)
        {
            // Check for ReadOnly
            if (SegmentVM.IsReadOnly)
            {
                // CancelDrag raises DragCompleted with Canceled set; the override returns early
                // there because IsDrag is false.
                CancelDrag();
                return;
            }
            // Deliberately skips the base handler, so this class never subscribes to
            // CanvasStopDrag and cancels through Escape via MainVM instead.
            SetIsDrag(false);
        }

        /// <summary>
        /// Base DragDelta handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            // In connecting mode, mouse deltas are ignored and the connection creator handles the
            // gesture.
            if (!_dragMode)
                return;

            // The first delta of a drag does the one-time setup.
            if (!GetIsDrag())
            {
                //leaving is over canvas only--custom objects must handle end differently
                SetIsDrag(true);
                // The timer must not switch to connecting mode in the middle of a move.
                StopTimer();
                // Subscribed before SetupDrag; on failure, CancelDrag runs OnDragCompleted, which
                // unsubscribes because IsDrag is already true.
                new ViewModelLocator().MainVM.KeyPressed += OnKeyPressed;
                if (!SetupDrag())
                {
                    CancelDrag();
                    return;
                }
            }

            //Move the selected point(s) and get the feedback status
            bool moveOK = ConnectionItemMover.Singleton.Move(new Vector(e.HorizontalChange, e.VerticalChange));

            // Lets subclasses reflect whether the last move was accepted, for example through the
            // cursor.
            OnDragFeedback(moveOK);
            
            SegmentAdorner adorner = this.FindParentByType<SegmentAdorner>();
            if (adorner != null)
            {
                //trigger arrange to redraw stuff
                adorner.InvalidateArrange();
            }
        }

        /// <summary>
        /// Called after Move.
        /// </summary>
        protected virtual void OnDragFeedback(bool moveOK)
        {
        }

        /// <summary>
        /// Base DragCompleted handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void OnDragCompleted(object sender, DragCompletedEventArgs e)
        {
            // Ignores completion of a drag that never started moving, or was cancelled before the
            // first delta.
            if (!GetIsDrag())
                return;
            // Unsubscribe KeyPressed
            new ViewModelLocator().MainVM.KeyPressed -= OnKeyPressed;
            // End it
            ConnectionItemMover.Singleton.Finish(e.Canceled);
            SetIsDrag(false);
            // Refresh ConnectionVM.
            SegmentVM.IsHighlighted = false; 
            // Toggled off and on to force change notification, so bound styles refresh after the
            // move.
            SegmentVM.IsHighlighted = true; 
        }

        /// <summary>
        /// Start Timer
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);

            // Hovering, then resting the pointer, arms the switch from moving to connecting.
            StartTimer();
        }
        /// <summary>
        /// Start Timer
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            StartTimer();
        }
        /// <summary>
        /// Stop Timer
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);

            // Leaving before the timer fires keeps the thumb in drag mode.
            StopTimer();
        }

        /// <summary>
        /// Sets Mode to Connecting and updates cursor
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnTimerTick(object sender, EventArgs e)
        {
            // Remains false until something else sets it; after this tick, every press on this
            // thumb starts a connection.
            _dragMode = false;
            // Stop otherwise it will be called again.
            StopTimer();
            // Change Cursor
            Cursor = Branding.AddCursor;
        }

        /// <summary>
        /// Base OnPreviewMouseLeftButtonDown handler. Checks connection mouse position of mouse.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Preview handling runs before Thumb's own press handling, so setting Handled below
            // prevents a move drag from starting.
            base.OnPreviewMouseLeftButtonDown(e);
            SegmentAdorner adorner = this.FindParentByType<SegmentAdorner>();
            if (adorner == null)
                return;
            // Get point inside adorned object
            Control control = adorner.AdornedElement as Control;
            // Throws if the adorned element is not a Control, or is not inside a CanvasV.
            CanvasV canvasV = control.FindParentByType<CanvasV>();
            SheetVM sheetVM = canvasV.GetParentSheetVM();
            // In drag mode, a press only updates selection and leaves Thumb free to start the
            // move.
            if (_dragMode)
            {
                // Set Selected, Handled
                OnSelect(sheetVM);
                return;
            }

            // Check for dropping on Connector or isValid document
            if (!(control is ConnectorV) && sheetVM.SchemeType != SchemeTypeM.Functional && sheetVM.SchemeType != SchemeTypeM.Groups && sheetVM.SchemeType != SchemeTypeM.FastChannel)
                return;

            if (!sheetVM.CanWrite)
                return;
          
            //get position of mouse inside control (not adorner)
            Point pt = e.GetPosition(canvasV);
            // Start connection
            if (StartConnection(pt))
                e.Handled = true;
        }

        /// <summary>
        /// Base OnPreviewMouseDoubleClick handler. Double click immediately starts a Connection drag.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewMouseDoubleClick(MouseButtonEventArgs e)
        {
            // Double click starts a connection regardless of _dragMode.
            base.OnPreviewMouseDoubleClick(e);
            SegmentAdorner adorner = this.FindParentByType<SegmentAdorner>();
            if (adorner == null)
                return;
            // Get point inside adorned object
            CanvasV canvasV = (adorner.AdornedElement as Control).FindParentByType<CanvasV>();
            SheetVM sheetVM = canvasV.GetParentSheetVM();

            if (!sheetVM.CanWrite)
                return;
            // Check for connectable Control and isValid documents            
            if (sheetVM.SchemeType != SchemeTypeM.Functional && sheetVM.SchemeType != SchemeTypeM.Groups && sheetVM.SchemeType != SchemeTypeM.FastChannel)
                return;
            //don't allow mouse drag to drag new connection if connection is readonly
            if (SegmentVM.IsReadOnly)
                return;
            
            //get position of mouse inside control (not adorner)
            Point pt = e.GetPosition(canvasV);
            // Start connection
            if (StartConnection(pt))
                e.Handled = true;
        }

        /// <summary>
        /// Sets context menu
        /// </summary>
        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            base.OnContextMenuOpening(e);
            SegmentAdorner adorner = this.FindParentByType<SegmentAdorner>();
            // Stored in adorner coordinates for the Add Junction and Add Segment commands built
            // below.
            _contextMenuOrigin = Mouse.GetPosition(adorner);
            // Clears selection
            SegmentVM.Parent.ConnectionManagerVM.RootDocument.ClearSelSet();
            // but ensures this one is selected
            SegmentVM.IsSelected = true;

            // Setup context menus
            ContextMenu = new ContextMenu
            {
                // ReSharper disable PossibleUnintendedReferenceComparison
                ItemsSource = GetContextMenuItems(),
                // ReSharper restore PossibleUnintendedReferenceComparison
                ItemContainerStyle = TryFindResource("ContextMenuItemStyle") as Style
            };
        }
        /// <summary>
        /// Default implementation.
        /// </summary>
        /// <returns></returns>
        protected virtual IEnumerable<IContextMenuItemVM> GetContextMenuItems()
        {
            // A null ItemsSource gives an empty menu.
            return null;
        }
        /// <summary>
        /// Default Implementation does nothing.
        /// </summary>
        /// <param name="sheetVM"></param>
        protected virtual void OnSelect(SheetVM sheetVM)
        {
            // Do nothing
        }
        /// <summary>
        /// Handles KeyPressed messages from MainVM.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnKeyPressed(object sender, KeyPressedEventArgs e)
        {
            // Only Escape cancels; other keys are ignored during a drag.
            if (e.KeyPressed == Key.Escape)
            {
                // End dragging
                CancelDrag();
            }
        }

        #endregion Private Methods
    }
}
