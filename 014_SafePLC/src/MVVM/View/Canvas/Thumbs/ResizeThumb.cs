/*
 * Resizes an item by dragging an edge or corner handle whose edge is given by the thumb's
 * alignment. Setup copies that alignment into the ResizeCommand and subscribes to the canvas's
 * stop-drag event. Drag completion unsubscribes that handler. Deltas go to the base class only
 * when there is a base item, no canvas action mode and no middle button. On the first unhandled
 * preview mouse move, a resize cursor is chosen from the alignment and kept.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace SafePLC.MVVM.View.Canvas.Thumbs
{
    /// <summary>
    /// Ресаймер thumb 
    /// </summary>
    class ResizeThumb : BaseThumb
    {
        /// <summary>
        /// Cursors для ресайза
        /// </summary>
        private Cursor _sizeThis;


        public ResizeThumb()
        {
            Command = SafePLC.Core.Commands.ThumbCommands.ThumbCommands.ResizeCommand;
        }

        #region Event Handlers

        protected override void OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            if (GetBaseItem() != null && GetCanvasV().ActionMode == Core.ActionModes.None && Mouse.MiddleButton != MouseButtonState.Pressed)  
                base.OnDragDelta(sender, e);

            // Left unhandled so the drag delta keeps routing to other handlers.
            e.Handled = false;
        }

        protected override void OnDragCompleted(object sender, DragCompletedEventArgs e)
        {
            // Removes the handler that OnSetupCommand adds.
            GetCanvasV().CanvasStopDrag -= OnCanvasStopDrag;

            // Passed as the cancelled flag, so a release outside the visible canvas counts as a
            // cancelled resize.
            bool oos = GetCanvasV().OutOfScrollViewer;
            
            DragCompletedEventArgs nargs = new DragCompletedEventArgs(e.HorizontalChange, e.VerticalChange, oos);

            base.OnDragCompleted(sender, nargs);
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);

            if (!e.Handled)
            {
                // Computed once and cached; later alignment changes do not update the cursor.
                if (_sizeThis == null)
                {
                    // Each edge adds a bit: Top 4, Bottom 8, Left 1, Right 2. The sum names the
                    // edge or corner; Top+Left gives 5 (SizeNWSE) and Bottom+Left gives 9
                    // (SizeNESW).
                    int sum = 0;

                    switch (VerticalAlignment)
                    {
                        case VerticalAlignment.Top:
                        {
                            sum += 4;
                            break;
                        }
                        case VerticalAlignment.Bottom:
                        {
                            sum += 8;
                            break;
                        }
                    }

                    switch (HorizontalAlignment)
                    {
                        case HorizontalAlignment.Left:
                        {
                            sum += 1;
                            break;
                        }
                        case HorizontalAlignment.Right:
                        {
                            sum += 2;
                            break;
                        }
                    }
                    // Center or Stretch alignments add nothing. A sum of 0 matches no case, so
                    // _sizeThis stays null and is recomputed on the next move.
                    switch (sum)
                    {
                        case 1:
                            {
                                _sizeThis = Cursors.SizeWE;
                                break;
                            }
                        case 2:
                            {
                                _sizeThis = Cursors.SizeWE;
                                break;
                            }
                        case 4:
                            {
                                _sizeThis = Cursors.SizeNS;
                                break;
                            }
                        case 8:
                            {
                                _sizeThis = Cursors.SizeNS;
                                break;
                            }
                        case 5:
                            {
                                _sizeThis = Cursors.SizeNWSE;
                                break;
                            }
                        case 6:
                            {
                                _sizeThis = Cursors.SizeNESW;
                                break;
                            }
                        case 9:
                            {
                                _sizeThis = Cursors.SizeNESW;
                                break;
                            }
                        case 10:
                            {
                                _sizeThis = Cursors.SizeNWSE;
                                break;
                            }
                    }
                    Cursor = _sizeThis;
                }
            }
        }

        protected override void OnSetupCommand()
        {
            // Alignment is copied into the command after the base setup.
            base.OnSetupCommand();
            ((Core.Commands.ThumbCommands.ResizeCommand)Command).HorizontalAlignment = this.HorizontalAlignment;
            ((Core.Commands.ThumbCommands.ResizeCommand)Command).VerticalAlignment = this.VerticalAlignment;
            // Paired with the removal in OnDragCompleted.
            GetCanvasV().CanvasStopDrag += OnCanvasStopDrag;
        }

        #endregion
    }
}
