/*
 * Resizes the dragged element by one or two of its edges during a thumb drag, with
 * DraggedElementVm set before Start. HorizontalAlignment and VerticalAlignment choose the edges.
 * Each Delta call turns the drag vector into a crop per axis and limits it so the size stays at
 * least the model's minimum. The crop is grid-rounded when the element asks for that and kept
 * within 0 to 1440 vertically and 0 to 1980 horizontally. Connections are realigned after a real
 * change, and completion without abort checks overlap.
 */
using System;
using System.Windows;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.Core.Commands.ThumbCommands
{
    /// <summary>
    ///     Command for moving of safeplc sheet item ONLY USE VIA "ThumbCommands" by ThumbCmd(=>ResizeVM..!)
    /// </summary>
    internal sealed class ResizeCommand : BaseThumbCommand
    {
        /// <summary>
        /// Starting size and position of the dragged element, captured before the drag and reset to
        /// defaults when it ends.
        /// </summary>
        private Size _firstSize;
        private Point _firstPosition;
        /// <summary>
        ///     ctor
        /// </summary>
        public ResizeCommand() : base("Size object")
        {
            UseWaitCursor = false;
        }

        public HorizontalAlignment HorizontalAlignment { get; set; }

        public VerticalAlignment VerticalAlignment { get; set; }

        /// <summary>
        ///     Before the command is executed
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        protected override bool OnPreExecute(object parameter)
        {
            if (!base.OnPreExecute(parameter))
                return false;

            var drag = (VisualElementVM) DraggedElementVm;

            // for later cancellation
            _firstSize = new Size((double) drag["IDP_Width"], (double) drag["IDP_Height"]);
            _firstPosition = new Point(drag.AbsLeft, drag.AbsTop);

            return true;
        }

        /// <summary>
        ///     During the command
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        protected override bool OnExecute(object parameter)
        {
            var delta = (Vector) parameter;
            var x = delta.X;
            var y = delta.Y;
            var firstItem = (VisualElementVM) DraggedElementVm;
            var modelCore = (ElementObjectM) firstItem.Model;
            var minHeight = (modelCore.Property("IDP_Height") as PropertyFloat).MinimumCache.Value;
            var minWidth = (modelCore.Property("IDP_Width") as PropertyFloat).MinimumCache.Value;
            var hasConnectorMoved = false;
            double cropSize, minV;

            // Text items dragged by a corner, meaning a Left or Right plus a Top or Bottom
            // alignment, skip the vertical part and change only width; every other case runs it.
            if (!(firstItem is VisualTextItemVM) ||
                (HorizontalAlignment != HorizontalAlignment.Left &&
                 HorizontalAlignment != HorizontalAlignment.Right)
                || (VerticalAlignment != VerticalAlignment.Top &&
                    VerticalAlignment != VerticalAlignment.Bottom))
            {
                #region vertical

                switch (VerticalAlignment)
                {
                    case VerticalAlignment.Top:
                        // Positive y moves the top edge down, and capping at Height minus
                        // minHeight keeps the minimum. Example: Height 100, minHeight 20 and y 90
                        // give 80 without grid rounding, so Height becomes 20 and AbsTop grows by
                        // 80.
                        minV =
                            Math.Min(y, firstItem.Height - minHeight);
                        cropSize = firstItem.IsRoundedToGrid ? MathUtils.RoundToSquareSize(minV) : minV;

                        // The top edge stops at 0: AbsTop 10 with a crop of -30 gives -10, so
                        // AbsTop ends at 0 and Height grows by 10.
                        if (firstItem.AbsTop + cropSize < 0)
                            cropSize = -firstItem.AbsTop;

                        // Applied only if the new height is positive; either branch moves AbsTop
                        // by the crop and Height by its negative, keeping the bottom edge fixed.
                        if (firstItem.Height - cropSize > 0)
                        {
                            //lefttop negativ cropSize correction
                            if (cropSize < 0)
                            {
                                firstItem.AbsTop += cropSize;
                                firstItem.Height = firstItem.Height - cropSize;
                            }
                            else
                            {
                                firstItem.Height = firstItem.Height - cropSize;
                                firstItem.AbsTop += cropSize;
                            }
                        }

                        if (Math.Abs(cropSize) > 0.00001)
                            hasConnectorMoved = true;
                        break;

                    case VerticalAlignment.Bottom:
                        // The crop is negated here, so dragging down grows the element: Height 100
                        // and y 30 give min(-30, Height - minHeight) = -30, and Height becomes
                        // 130.
                        minV = Math.Min(-y, firstItem.Height - minHeight);
                        cropSize = firstItem.IsRoundedToGrid ? MathUtils.RoundToSquareSize(minV) : minV;

                        // The bottom edge stops at 1440: AbsTop 1400, Height 30 and crop -20 would
                        // reach 1450, so the crop becomes -10 and Height ends at 40.
                        if (firstItem.AbsTop + firstItem.Height - cropSize > 1440d)
                        {
                            cropSize = -1440d + firstItem.AbsTop + firstItem.Height;
                        }

                        if (firstItem.Height - cropSize > 0)
                            firstItem.Height = firstItem.Height - cropSize;

                        if (Math.Abs(cropSize) > 0.00001)
                            hasConnectorMoved = true;
                        break;
                }

                #endregion
            }

            #region horizontal
            switch (HorizontalAlignment)
            {
                case HorizontalAlignment.Left:
                    minV =
                        Math.Min(x, firstItem.Width - minWidth);
                    cropSize = firstItem.IsRoundedToGrid ? MathUtils.RoundToSquareSize(minV) : minV;

                    // The left edge stops at 0: AbsLeft 5 with a crop of -15 becomes -5, so
                    // AbsLeft ends at 0 and Width grows by 5.
                    if (firstItem.AbsLeft + cropSize < 0)
                        cropSize = -firstItem.AbsLeft;

                    if (firstItem.Width - cropSize > 0)
                    {
                        //lefttop negativ cropSize correction
                        if (cropSize < 0)
                        {
                            firstItem.AbsLeft += cropSize;
                            firstItem.Width = firstItem.Width - cropSize;
                        }
                        else
                        {
                            firstItem.Width = firstItem.Width - cropSize;
                            firstItem.AbsLeft += cropSize;
                        }
                    }

                    if (Math.Abs(cropSize) > 0.00001)
                        hasConnectorMoved = true;
                    break;

                case HorizontalAlignment.Right:
                    // Dragging right grows the element: Width 200, minWidth 40 and x 50 give
                    // min(-50, 160) = -50, so Width becomes 250.
                    minV =
                        Math.Min(-x, firstItem.Width - minWidth);
                    cropSize = firstItem.IsRoundedToGrid ? MathUtils.RoundToSquareSize(minV) : minV;

                    // The right edge stops at 1980: AbsLeft 1900, Width 60 and crop -40 would
                    // reach 2000, so the crop becomes -20 and Width ends at 80.
                    if (firstItem.AbsLeft + firstItem.Width - cropSize > 1980d)
                    {
                        cropSize = -1980d + firstItem.AbsLeft + firstItem.Width;
                    }

                    if (firstItem.Width - cropSize > 0)
                        firstItem.Width = firstItem.Width - cropSize;

                    if (Math.Abs(cropSize) > 0.00001)
                        hasConnectorMoved = true;
                    break;
            }
            #endregion

            if (hasConnectorMoved)
                firstItem.AdjustConnectionsToConnectors();

            return true;
        }

        /// <summary>
        ///     After the command is executed (abort state has been considered)
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="isAborted">!</param>
        protected override void OnPostExecute(object parameter, bool isAborted)
        {
            // Overlap is checked only when the resize completes; an aborted resize skips it.
            if (!isAborted)
            {
                var drag = (VisualElementVM) DraggedElementVm;

                var sheetVm = drag.GetFirstAncestorAs<SheetVM>();

                if (sheetVm != null)
                {
                    // check overlapping
                    foreach (var el in sheetVm.SelectedVisualElements)
                        sheetVm.CheckOverlapping1ToAll(el);
                }
            }

            _firstSize = new Size();
            _firstPosition = new Point();

            base.OnPostExecute(parameter, isAborted);
        }
    }
}
