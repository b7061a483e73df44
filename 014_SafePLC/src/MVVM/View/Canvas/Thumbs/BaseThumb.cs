using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using SafePLC.Core.Commands.ThumbCommands;
using SafePLC.Core.Utilities;

namespace SafePLC.MVVM.View.Canvas.Thumbs
{
    /// <summary>
    /// Base for editor thumbs. A drag command is built lazily on the first DragDelta, so a click
    /// without movement never starts a command.
    /// </summary>
    internal  abstract class BaseThumb : Thumb
    {
        /// <summary>
        /// Either passed in or found lazily by walking up the visual tree on first use.
        /// </summary>
        private CanvasV _canvasV;

        private ContentControl _baseItem;

        /// <summary>
        /// Only read and written through GetIsDragFinished and SetIsDragFinished; nothing in this
        /// class sets it.
        /// </summary>
        private bool _isDragFinished;
        /// <summary>
        /// Constructor
        /// </summary>
        protected BaseThumb()
        {
            // Subclasses override the virtual handlers rather than subscribing again, so each
            // event runs exactly one handler chain.
            DragStarted += OnDragStarted;
            DragDelta += OnDragDelta;
            DragCompleted += OnDragCompleted;
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="canvasV"></param>
        protected BaseThumb(CanvasV canvasV) : this()
        {
            _canvasV = canvasV;
        }
        /// <summary>
        /// Is Command Initialized
        /// </summary>
        protected bool IsCommandInitialized { get; set; }
        /// <summary>
        /// Current ThumbCommand
        /// </summary>
        internal BaseThumbCommand Command { get; set; }

        /// <summary>
        /// Returns IsDrag if Command is Initialized
        /// </summary>
        /// <returns></returns>
        public bool GetIsDrag()
        {
            // IsDrag and IsCommandInitialized are the same flag, so "dragging" means a command has
            // been started.
            return IsCommandInitialized;
        }

        /// <summary>
        /// Default implementation
        /// </summary>
        /// <returns></returns>
        public virtual bool CanHighlight()
        {
            // Hover highlighting is suppressed while a drag is in progress.
            return !GetIsDrag();
        }

        #region Virtual Event Handlers

        /// <summary>
        /// Default implementation of OnDragStarted.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void OnDragStarted(object sender, DragStartedEventArgs e)
        {
            // Subscribe to CanvasStopDrag
            GetCanvasV().CanvasStopDrag += OnCanvasStopDrag;
        }
        /// <summary>
        /// Default implementation of OnDragDelta that handles all DragCommands.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            // if not initizlized create one and start
            if (!IsCommandInitialized)
            {
                // The subclass must assign Command before calling base.OnSetupCommand, or the base
                // call and Start will throw on a null Command.
                OnSetupCommand();
                Command.Start();
                // Set only after Start returns, so if Start throws, the next delta tries setup
                // again.
                IsCommandInitialized = true;
            }
            // Do delta
            Command.Delta(new Vector(e.HorizontalChange, e.VerticalChange));
        }
        /// <summary>
        /// Default implementation of OnDragCompleted that handles all DragCommands.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>

        protected virtual void OnDragCompleted(object sender, DragCompletedEventArgs e)
        {
            // A drag that never moved has no command to complete.
            if (IsCommandInitialized)
            {
                Command.Completed(e.Canceled);
                // Cleared so the next drag builds a fresh command.
                IsCommandInitialized = false;
            }
            // Unsubscribe to CanvasStopDrag
            GetCanvasV().CanvasStopDrag -= OnCanvasStopDrag;
            // Reset cursor
            SetCursor(null);
        }

        #endregion Virtual Event Handlers

        #region Virtual Methods

        /// <summary>
        /// Default implementation that sets up for Common commands.
        /// </summary>
        protected virtual void OnSetupCommand()
        {
            // The dragged element is the thumb's view model, not the thumb itself.
            Command.DraggedElementVm = DataContext;
        }

        #endregion Virtual Methods

        #region Protected Methods

        /// <summary>
        /// Sets the cursor to use while dragging.
        /// </summary>
        /// <param name="cursor"></param>
        protected void SetCursor(Cursor cursor)
        {
            // OverrideCursor applies application-wide; passing null restores normal per-element
            // cursors, which is why drag completion always calls this.
            Mouse.OverrideCursor = cursor;
        }
        /// <summary>
        /// Gets ContentControl parent
        /// </summary>
        /// <returns></returns>
        protected ContentControl GetBaseItem()
        {
            // Cached after the first successful lookup; a null result is not cached and is
            // searched for again.
            return _baseItem ?? (_baseItem = this.FindParentByBaseType<BaseItemV>());
        }
        /// <summary>
        /// Gets the CanvasV.
        /// </summary>
        /// <returns></returns>
        protected CanvasV GetCanvasV()
        {
            // A thumb not yet in a CanvasV's tree gets null here, and the drag handlers would then
            // throw.
            return _canvasV ?? (_canvasV = this.FindParentByType<CanvasV>());
        }
        /// <summary>
        /// Sets IsDrag
        /// </summary>
        /// <param name="value"></param>
        protected void SetIsDrag(bool value)
        {
            // Writing this flag directly bypasses the Command lifecycle in OnDragDelta and
            // OnDragCompleted.
            IsCommandInitialized = value;
        }
        /// <summary>
        /// Gets IsDragFinished
        /// </summary>
        /// <returns></returns>
        protected bool GetIsDragFinished()
        {
            return _isDragFinished;
        }
        /// <summary>
        /// Sets IsDragFinished
        /// </summary>
        /// <param name="value"></param>
        protected void SetIsDragFinished(bool value)
        {
            _isDragFinished = value;
        }
        #endregion Protected Methods

        #region Event Handlers

        /// <summary>
        /// Handles End Drag Requests from CanvasV's sender.
        /// Triggered by esc key typically.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        protected void OnCanvasStopDrag(object sender, EventArgs eventArgs)
        {
            // End dragging
            CancelDrag();
        }

        #endregion Event Handlers
    }

}
