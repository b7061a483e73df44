/*
 * Resizes the dragged sheet element from the edges chosen by HorizontalAlignment and
 * VerticalAlignment, with DraggedElementVm set before Start and each Delta call receiving the
 * movement as a Vector. Per axis the movement becomes a crop that leaves at least the model's
 * minimum size. The crop is rounded to the grid when the element is marked for it and kept so the
 * element stays within 0 to 1440 vertically and 0 to 1980 horizontally. Connections are realigned
 * after a real change, and completion without abort checks overlap of the sheet's selected
 * elements.
 */
using System;
using System.Windows;
using SafePLC.Core.Commands.ThumbCommands;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.Core.Commands.ThumbCommands
{
    sealed class ResizeCommand :BaseThumbCommand
    {
        /// <summary>
        /// Captured from the dragged element in pre-execution and reset to defaults in
        /// post-execution.
        /// </summary>
        Size _firstSize;
        Point _firstPosition;

        public ResizeCommand() :base("Size object")
        {
            UseWaitCursor = false;
        }

        /// <summary>
        /// Define wether we resize horizontally or vertically and wether we align right or left 
        /// (When we resize on the left part of the object for example)
        /// </summary>
        public HorizontalAlignment HorizontalAlignment { get; set; }

        /// <summary>
        /// Define wether we resize horizontally or vertically and wether we align Top or Bottom 
        /// (When we resize on the top part of the object for example)
        /// </summary>
        public VerticalAlignment VerticalAlignment { get; set; }

        protected override bool OnPreExecute(object parameter)
        {
            if (!base.OnPreExecute(parameter))
                return false;

            // The cast requires DraggedElementVm to hold a VisualElementVM; its IDP_Width and
            // IDP_Height values must be boxed doubles.
            VisualElementVM item = (VisualElementVM)DraggedElementVm;
            _firstSize = new Size((double)item["IDP_Width"], (double)item["IDP_Height"]);
            _firstPosition = new Point(item.AbsLeft, item.AbsTop);
            return true;
        }

        protected override bool OnExecute(object parameter)
        {
            var vec = (Vector)parameter;
            double x = vec.X;
            double y = vec.Y;

            VisualElementVM item = (VisualElementVM)DraggedElementVm;
            ElementObjectM model = (ElementObjectM) item.Model;


            // Both minimum caps and the positive-size checks use these values, read before any
            // change.
            double currentHeight = item.Height;
            double currentWidth = item.Width;
            double minimumHeight = ((PropertyFloat) model.Property("IDP_Height")).MinimumCache.Value;
            double minimumWidth = ((PropertyFloat) model.Property("IDP_Width")).MinimumCache.Value;

            bool successfulResize = false;

            double cropNum;
            double validatedCrop;

            // Because && binds tighter than ||, the vertical part runs unless the item is a text
            // item dragged by a corner, Left or Right together with Top or Bottom; such text items
            // change only width.
            if (!(item is VisualTextItemVM) || HorizontalAlignment != HorizontalAlignment.Left &&
                HorizontalAlignment != HorizontalAlignment.Right ||
                VerticalAlignment != VerticalAlignment.Top && VerticalAlignment != VerticalAlignment.Bottom)
            {
                switch (VerticalAlignment)
                {
                    case VerticalAlignment.Top:
                    {
                        // Example without grid rounding: currentHeight 60, minimumHeight 15 and y
                        // 50 give min(50, 45) = 45, so Height becomes 15 and AbsTop moves down 45.
                        cropNum = Math.Min(y, currentHeight - minimumHeight);

                        // limit validated crop to position values
                        validatedCrop = item.IsRoundedToGrid ?
                                       MathUtils.RoundToSquareSize(cropNum)
                                       : cropNum;

                        // Keeps AbsTop from going negative: AbsTop 20 and a crop of -35 become
                        // -20, leaving AbsTop at 0 and Height 20 larger.
                        if (item.AbsTop + validatedCrop < 0)
                            validatedCrop = -item.AbsTop;

                        // offset rectangle to simulate crop
                        // (since crop cannot be lower than 0)
                        if (currentHeight - validatedCrop > 0)
                        {
                            // Both branches shift AbsTop by the crop and Height by its negative,
                            // so the bottom edge stays put.
                            if (validatedCrop < 0)
                            {
                                item.AbsTop += validatedCrop;
                                item.Height -= validatedCrop;
                            }
                            else // crop > 0
                            {
                                item.Height -= validatedCrop;
                                item.AbsTop += validatedCrop;
                            }
                        }

                        // Changes of 0.00001 or less do not count, so no connection realignment
                        // follows them.
                        if (Math.Abs(validatedCrop) > 0.00001)
                            successfulResize = true;
                    }
                        break;
                    case VerticalAlignment.Bottom:
                        // RESIZE HEIGHT
                    {
                        // Negating y makes a downward drag grow the element: y 25 on height 60
                        // gives a crop of -25 and Height 85.
                        cropNum = Math.Min(-y, currentHeight - minimumHeight);

                        validatedCrop = item.IsRoundedToGrid ?
                                       MathUtils.RoundToSquareSize(cropNum)
                                       : cropNum;

                        // Caps the bottom edge at 1440: AbsTop 1420, Height 10 and crop -30 would
                        // reach 1460, so the crop becomes -10 and Height ends at 20.
                        if (item.AbsTop + item.Height - validatedCrop > 1440)
                            validatedCrop = item.AbsTop + item.Height - 1440;

                        if (currentHeight - validatedCrop > 0)
                            item.Height -= validatedCrop;
                        if (Math.Abs(validatedCrop) > 0.00001)
                            successfulResize = true;
                    }
                        break;
                }
            }

            switch (HorizontalAlignment)
            {
                case HorizontalAlignment.Left:
                {
                    // RESIZE WIDTH
                    cropNum = Math.Min(x, currentWidth - minimumWidth);

                    validatedCrop = item.IsRoundedToGrid ?
                                   MathUtils.RoundToSquareSize(cropNum)
                                   : cropNum;

                    // Keeps AbsLeft from going negative by shrinking a negative crop to -AbsLeft.
                    if (item.AbsLeft + validatedCrop < 0)
                        validatedCrop = -item.AbsLeft;

                    // offset rectangle to simulate crop
                    // (since crop cannot be lower than 0)
                    if (currentWidth - validatedCrop > 0)
                    {
                        if (validatedCrop < 0)
                        {
                            item.AbsLeft += validatedCrop;
                            item.Width -= validatedCrop;
                        }
                        else // crop > 0
                        {
                            item.Width -= validatedCrop;
                            item.AbsLeft += validatedCrop;
                        }
                    }
                    if (Math.Abs(validatedCrop) > 0.00001)
                        successfulResize = true;
                }
                    break;

                case HorizontalAlignment.Right:
                {
                    // RESIZE WIDTH
                    cropNum = Math.Min(-x, currentWidth - minimumWidth);

                    validatedCrop = item.IsRoundedToGrid ?
                                   MathUtils.RoundToSquareSize(cropNum)
                                   : cropNum;

                    // Caps the right edge at 1980: AbsLeft 1950, Width 20 and crop -30 would reach
                    // 2000, so the crop becomes -10 and Width ends at 30.
                    if (item.AbsLeft + item.Width - validatedCrop > 1980)
                        validatedCrop = item.AbsLeft + item.Width - 1980;

                    if (currentWidth - validatedCrop > 0)
                        item.Width -= validatedCrop;
                    if (Math.Abs(validatedCrop) > 0.00001)
                        successfulResize = true;
                }
                    break;
            }

            if (successfulResize)
            {
                item.AdjustConnectionsToConnectors();
            }

            return true;
        }

        protected override void OnPostExecute(object parameter, bool isAborted)
        {
            // Overlap checks run only for a completed resize; an aborted one leaves them out.
            if (!isAborted)
            {
                VisualElementVM item = (VisualElementVM) DraggedElementVm;
                SheetVM logicSheet = item.GetFirstAncestorAs<SheetVM>();
                if (logicSheet != null)
                {
                    foreach (VisualElementVM elem in logicSheet.SelectedVisualElements)
                    {
                        logicSheet.CheckOverlapping1ToAll(elem);
                    }
                }
            }

            _firstSize = new Size();
            _firstPosition = new Point();
            // Calling the base last clears DraggedElementVm, allowing the next drag.
            base.OnPostExecute(parameter, isAborted);
        }
    }
}
