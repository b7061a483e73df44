/*
 * Tracks a rectangle enclosing the selected elements of a sheet and moves those elements with it.
 * RefreshBox fits Rect around the selection's bounding boxes, RefreshRelPositions then stores each
 * element's left-top offset from the box centre in a shared dictionary, and MoveBox shifts only
 * Rect, clamped to a 1980 by 1440 canvas and optionally snapped to the grid. MoveItemsRelatively
 * places every element at the current centre plus its stored offset, so offsets must be refreshed
 * before the box moves and applied after it. The align methods reposition elements directly, and
 * RecordFirstPos with MoveBoxToFirstPos save and restore the box location.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.Core
{
    /// <summary>
    /// Box for selecting SheetItems
    /// </summary>
    internal class SelectionBox
    {
        /// <summary>
        /// Rect with position and size of box
        /// </summary>
        public Rect Rect;

        /// <summary>
        /// SheetVM this box is located on
        /// </summary>
        private readonly SheetVM _sheetVM;

        /// <summary>
        /// Dictionary contains relative positions of SheetItems
        /// </summary>
        private readonly Dictionary<VisualElementVM, Point> _dict;

        /// <summary>
        /// Point of contact to which relative distances in dictionary are calculated
        /// </summary>
        public Point FirstPosition { get; set; }

        /// <summary>
        /// Left property
        /// </summary>
        public double Left => Rect.Left;

        /// <summary>
        /// Top property
        /// </summary>
        public double Top => Rect.Top;

        /// <summary>
        /// Width property
        /// </summary>
        public double Width => Rect.Width;

        /// <summary>
        /// Height property
        /// </summary>
        public double Height => Rect.Height;

        /// <summary>
        /// Location property
        /// </summary>
        public Point Location
        {
            get { return Rect.Location; }
            // Rect is a mutable struct held in a field, so assigning its Location changes the
            // stored value in place; were Rect turned into a property, this line and the similar
            // ones below would no longer compile.
            set { Rect.Location = value; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sheetVM"></param>
        public SelectionBox(SheetVM sheetVM)
        {
            // A null sheet is accepted; every refresh, move and align method then returns without
            // doing anything.
            _sheetVM = sheetVM;
            _dict = new Dictionary<VisualElementVM, Point>();
        }

        /// <summary>
        /// Adds a SheetItem with its relative position to the box
        /// </summary>
        /// <param name="visualElementVM"></param>
        /// <param name="relPos"></param>
        public void AddVisualElementVM(VisualElementVM visualElementVM, Point relPos)
        {
            // Re-adding an element overwrites its offset instead of throwing on the duplicate key.
            if (_dict.ContainsKey(visualElementVM))
            {
                _dict[visualElementVM] = relPos;
                return;
            }
            _dict.Add(visualElementVM, relPos);
        }

        /// <summary>
        /// Returns rel Pos of given SheelItem
        /// </summary>
        /// <param name="visualElementVM"></param>
        /// <returns></returns>
        public Point GetRelPosOf(VisualElementVM visualElementVM)
        {
            // An element without a stored offset gets (0,0), which MoveItemsRelatively turns into
            // putting its left-top corner on the box centre.
            return !_dict.ContainsKey(visualElementVM) ? new Point() : _dict[visualElementVM];
        }

        /// <summary>
        /// Clear content of dict
        /// </summary>
        public void ClearDict()
        {
            _dict.Clear();
        }

        /// <summary>
        /// Refresh Rect
        /// </summary>
        public void RefreshBox()
        {
            if (_sheetVM == null) return;

            List<VisualElementVM> visualElementVMsSelected = _sheetVM.SelectedVisualElements;
            // With no selection Rect keeps its previous value rather than collapsing.
            if (!visualElementVMsSelected.Any()) return;

            // The minimums start at the canvas extents (the same 1980 by 1440 that MoveBox clamps
            // to) and the maximums at 0, so any item inside the canvas tightens them. Example:
            // boxes at (10,20) sized 30x40 and at (100,5) sized 50x10 give left 10, top 5, right
            // 150, bottom 60, so Rect becomes (10,5) sized 140x55.
            double top = 1440;
            double left = 1980;
            double right = 0;
            double bottom = 0;

            // If even one selected element is rounded to the grid, every element contributes its
            // expanded bounding box instead of the plain one.
            bool notRoundedToGrid = visualElementVMsSelected.All(i => !i.IsRoundedToGrid);

            foreach (VisualElementVM visualElementVM in visualElementVMsSelected)
            {
                Rect boundingBox = notRoundedToGrid ? visualElementVM.MyCanvasItemVM.BoundingBox : visualElementVM.MyCanvasItemVM.BoundingBoxExpanded;
                left = System.Math.Min(left, boundingBox.Left);
                top = System.Math.Min(top, boundingBox.Top);
                right = System.Math.Max(right, boundingBox.Right);
                bottom = System.Math.Max(bottom, boundingBox.Bottom);
            }
            Rect = new Rect(left, top, right - left, bottom - top);
        }

        /// <summary>
        /// Refresh rel positions in dict
        /// </summary>
        public void RefreshRelPositions()
        {
            if (_sheetVM == null) return;
            List<VisualElementVM> visualElementVMsSelected = _sheetVM.SelectedVisualElements;

            // Clearing first drops offsets of elements that are no longer selected.
            ClearDict();

            // Offsets are measured from the box centre, so Rect should be current (RefreshBox)
            // before this runs. Continuing the example above, the centre is (80,32.5) and the
            // element at (100,5) is stored as (20,-27.5).
            var brnPoint = new Point(Left + Width / 2, Top + Height / 2);

            foreach (VisualElementVM visualElementVM in visualElementVMsSelected)
            {
                // The plain bounding box is used here even when RefreshBox used the expanded one.
                Rect boundingBox = visualElementVM.MyCanvasItemVM.BoundingBox;
                var relPos = new Point(boundingBox.Left - brnPoint.X, boundingBox.Top - brnPoint.Y);
                AddVisualElementVM(visualElementVM, relPos);
            }
        }

        /// <summary>
        /// Move Box with adding deltas to Rect
        /// </summary>
        public bool MoveBox(double deltaX, double deltaY, out bool isRectOutOfCanvas, bool isDragComplete = false)
        {
            isRectOutOfCanvas = false;
            const double canvasWidth = 1980.0;
            const double canvasHeight = 1440.0;

            if (_sheetVM == null) return false;

            // At drag end the caller's deltas are discarded: the box is snapped so its location
            // lands on MathUtils.RoundToSquareSize's result if any element is grid-rounded,
            // otherwise it stays put.
            if (isDragComplete)
            {
                if (_sheetVM.SelectedVisualElements.Any(i => i.IsRoundedToGrid))
                {
                    deltaX = MathUtils.RoundToSquareSize(Location.X) - Location.X;
                    deltaY = MathUtils.RoundToSquareSize(Location.Y) - Location.Y;
                }
                else
                {
                    deltaX = deltaY = 0;
                }
            }

            // In a network scheme a selection that contains a device may only move horizontally.
            if (_sheetVM.ParentVM is SchemeVM && ((SchemeVM) _sheetVM.ParentVM).SchemeType == SchemeTypeM.Network)
            {
                if (_sheetVM.SelectedVisualElements.OfType<VisualItemVM>().Any(i => i.IsDevice))
                {
                    deltaY = 0;
                }
            }

            // Moves below 1e-05 in both axes count as no move and leave isRectOutOfCanvas false.
            if (System.Math.Abs(deltaX) < 1e-05 && System.Math.Abs(deltaY) < 1e-05)
            {
                return false;
            }

            // Each axis is clamped so the box stays within the canvas, and the flag records that
            // clamping happened. Example: Left 10 with deltaX -25 becomes deltaX -10; Left 1800,
            // Width 100 with deltaX 150 becomes deltaX 80.
            if (deltaX < 0)
            {
                if (Rect.Left + deltaX < 0)
                {
                    deltaX = -Left;
                    isRectOutOfCanvas = true;
                }
            }
            else if (deltaX > 0)
            {
                if (Left + Width + deltaX > canvasWidth)
                {
                    deltaX = canvasWidth - (Left + Width);
                    isRectOutOfCanvas = true;
                }
            }

            if (deltaY < 0)
            {
                if (Top + deltaY < 0)
                {
                    deltaY = -Top;
                    isRectOutOfCanvas = true;
                }
            }
            else if (deltaY > 0)
            {
                if (Top + Height + deltaY > canvasHeight)
                {
                    deltaY = canvasHeight - (Top + Height);
                    isRectOutOfCanvas = true;
                }
            }

            // A move clamped to zero in both axes returns false yet may still report
            // isRectOutOfCanvas as true.
            if (System.Math.Abs(deltaX - 0) < 1e-05 && System.Math.Abs(deltaY - 0) < 1e-05)
            {
                return false;
            }

            // Only the box moves; elements follow when MoveItemsRelatively is called afterwards.
            Rect.Location = new Point(Location.X + deltaX, Location.Y + deltaY);
            return true;
        }

        /// <summary>
        /// Move left-top positions of elements relatively
        /// </summary>
        public void MoveItemsRelatively(bool isDragComplete = false)
        {
            if (_sheetVM == null) return;

            // At drag end elements are handled from the largest AbsLeft downwards; otherwise in
            // selection order.
            List<VisualElementVM> items = !isDragComplete
                ? _sheetVM.SelectedVisualElements.ToList()
                : _sheetVM.SelectedVisualElements.OrderByDescending(b => b.AbsLeft).ToList();
            foreach (VisualElementVM visualElementVM in items)
            {
                Point relativePoint = GetRelPosOf(visualElementVM);
                // The target left-top is the box centre plus the stored offset; in the example, a
                // box now at (20,5) sized 140x55 has centre (90,32.5) and puts the element with
                // offset (20,-27.5) at (110,5).
                var absPosPoint = new Point(Left + Width / 2 + relativePoint.X, Top + Height / 2 + relativePoint.Y);
                // Elements without a canvas item are skipped.
                if (visualElementVM.MyCanvasItemVM != null)
                {
                    VisualCanvasItemVM myCanvasItemVM = visualElementVM.MyCanvasItemVM;
                    // At drag end the position goes through SetFinalPosition; while dragging, the
                    // canvas item's AbsLeft and AbsTop are written directly.
                    if (isDragComplete)
                    {
                        myCanvasItemVM.SetFinalPosition(absPosPoint);
                    }
                    else
                    {
                        myCanvasItemVM.AbsLeft = absPosPoint.X;
                        myCanvasItemVM.AbsTop = absPosPoint.Y;
                    }

                }
            }
        }

        /// <summary>
        /// Moves all selected items to the left
        /// Select the most left edge in the selection and move all to the given edge position
        /// </summary>
        public void MoveItemsLeftAlign(bool isDragComplete = false)
        {
            if (_sheetVM == null) return;

            // isDragComplete only changes processing order here; the result does not depend on it.
            List<VisualElementVM> items = !isDragComplete
                ? _sheetVM.SelectedVisualElements.ToList()
                : _sheetVM.SelectedVisualElements.OrderByDescending(i => i.AbsLeft).ToList();

            // A lone element goes to the canvas left edge, x = 0.
            if (items.Count == 1)
            {
                items[0].AbsLeft = 0;
                return;
            }

            // Several elements share the smallest AbsLeft; for AbsLeft 40, 10 and 70 all end at
            // 10. Rect is left unchanged by this method.
            if (items.Count > 1)
            {
                double left = items[0].AbsLeft;
                for (int i = 1; i < items.Count; i++)
                {
                    if (items[i].AbsLeft < left)
                        left = items[i].AbsLeft;
                }
                for (int i = 0; i < items.Count; i++)
                {
                    items[i].AbsLeft = left;
                }
            }
        }

        /// <summary>
        /// Moves all selected items to the right
        /// Select the most right edge in the selection and move all to the given edge position (size of a one unit)
        /// </summary>
        public void MoveItemsRightAlign(bool isDragComplete = false)
        {
            if (_sheetVM == null) return;

            List<VisualElementVM> items = !isDragComplete
                ? _sheetVM.SelectedVisualElements.ToList()
                : _sheetVM.SelectedVisualElements.OrderByDescending(i => i.AbsLeft).ToList();

            // A lone element is placed so its right edge meets the canvas width of 1980.
            if (items.Count == 1)
            {
                items[0].AbsLeft = 1980 - items[0].BoundingBox.Width;
                return;
            }

            // Right edges, AbsLeft plus bounding-box width, are aligned to the largest one.
            // Example: an element at 10 of width 50 (right 60) and one at 100 of width 20 (right
            // 120) end at AbsLeft 70 and 100.
            if (items.Count > 1)
            {
                double right = items[0].AbsLeft + items[0].BoundingBox.Width;
                for (int i = 1; i < items.Count; i++)
                {
                    if (items[i].AbsLeft + items[i].BoundingBox.Width > right)
                        right = items[i].AbsLeft + items[i].BoundingBox.Width;
                }
                for (int i = 0; i < items.Count; i++)
                {
                    items[i].AbsLeft = right - items[i].BoundingBox.Width;
                }
            }
        }

        /// <summary>
        /// Moves all selected items to one edge of the middle channel
        /// </summary>
        public void MoveItemsInputAlign(bool isDragComplete = false)
        {
            if (_sheetVM == null) return;

            List<VisualElementVM> items = !isDragComplete
                ? _sheetVM.SelectedVisualElements.ToList()
                : _sheetVM.SelectedVisualElements.OrderByDescending(i => i.AbsLeft).ToList();

            double deltaX = 0;
            double deltaY = 0;

            // These deltas are the same drag-end snap as in MoveBox and are applied only to Rect
            // at the end, not to the elements.
            if (isDragComplete)
            {
                if (_sheetVM.SelectedVisualElements.Any(i => i.IsRoundedToGrid))
                {
                    deltaX = MathUtils.RoundToSquareSize(Location.X) - Location.X;
                    deltaY = MathUtils.RoundToSquareSize(Location.Y) - Location.Y;
                }
                else
                {
                    deltaX = deltaY = 0;
                }
            }

            // For each element the first qualifying connection decides the adjustment; setting j
            // and i to their counts ends both loops, so later connections of that element are left
            // untouched.
            foreach (VisualElementVM visualElementVM in items)
            {
                for (int i = 0; i < visualElementVM.ConnectionsVM.Count; i++)
                {
                    ConnectionVM connection = visualElementVM.ConnectionsVM.ElementAt(i);
                    // Connections with three or more connectors are skipped.
                    if (connection.Connectors.Count() >= 3)
                    {
                        continue;
                    }

                    for (int j = 0; j < connection.Connectors.Count(); j++)
                    {
                        // A match needs one of the listed output connector IDs on a connector
                        // whose canvas item has the element's BrowserName.
                        if ((connection.Connectors.ElementAt(j).InstanceId == "IDCH_Output_Connector" ||
                             connection.Connectors.ElementAt(j).InstanceId == "IDCH_Output_Connectors" ||
                             connection.Connectors.ElementAt(j).InstanceId == "IDC_Outputs_Connectors" ||
                             connection.Connectors.ElementAt(j).InstanceId == "IDC_Outputs_Connector")
                            && connection.Connectors.ElementAt(j).MyCanvasItemVM.BrowserName ==
                            visualElementVM.BrowserName)
                        {
                            // The connected item is centred vertically on the opposite connector:
                            // its AbsTop becomes that connector's AbsTop minus half its own
                            // height, e.g. connector AbsTop 200 and height 40 give 180. Which pair
                            // is used depends on whether connector 0 is an input; this needs at
                            // least two connectors and two connected items, or ElementAt throws.
                            if (!connection.Connectors.ElementAt(0).IsInput)
                            {
                                connection.ConnectedItems.ElementAt(0).AbsTop =
                                    connection.Connectors.ElementAt(1).AbsTop -
                                    connection.ConnectedItems.ElementAt(0).BoundingBox.Height/2;
                            }
                            else if (connection.Connectors.ElementAt(0).IsInput)
                            {
                                connection.ConnectedItems.ElementAt(1).AbsTop =
                                    connection.Connectors.ElementAt(0).AbsTop -
                                    connection.ConnectedItems.ElementAt(1).BoundingBox.Height/2;
                            }
                            j = connection.Connectors.Count();
                            i = visualElementVM.ConnectionsVM.Count;
                            continue;
                        }

                        // Input connector IDs are handled with the index pairs swapped relative to
                        // the output case.
                        if ((connection.Connectors.ElementAt(j).InstanceId == "IDCH_Input_Connector" ||
                            connection.Connectors.ElementAt(j).InstanceId == "IDCH_Input_Connectors")
                            && connection.Connectors.ElementAt(j).MyCanvasItemVM.BrowserName ==
                            visualElementVM.BrowserName)
                        {
                            if (!connection.Connectors.ElementAt(0).IsInput)
                            {
                                connection.ConnectedItems.ElementAt(1).AbsTop =
                                    connection.Connectors.ElementAt(0).AbsTop -
                                    connection.ConnectedItems.ElementAt(1).BoundingBox.Height/2;
                            }
                            else if (connection.Connectors.ElementAt(0).IsInput)
                            {
                                connection.ConnectedItems.ElementAt(0).AbsTop =
                                    connection.Connectors.ElementAt(1).AbsTop -
                                    connection.ConnectedItems.ElementAt(0).BoundingBox.Height/2;
                            }
                            j = connection.Connectors.Count();
                            i = visualElementVM.ConnectionsVM.Count;
                            continue;
                        }
                    }
                }
            }
            // Only the box is shifted by the snap deltas; elements keep their new AbsTop values.
            Rect.Location = new Point(Location.X + deltaX, Location.Y + deltaY);
        }

        /// <summary>
        /// Moves all selected items to one edge of the middle channel
        /// </summary>
        public void MoveItemsOutputAlign(bool isDragComplete = false)
        {
            if (_sheetVM == null) return;

            List<VisualElementVM> items = !isDragComplete
                ? _sheetVM.SelectedVisualElements.ToList()
                : _sheetVM.SelectedVisualElements.OrderByDescending(i => i.AbsLeft).ToList();

            double deltaX = 0;
            double deltaY = 0;

            if (isDragComplete)
            {
                if (_sheetVM.SelectedVisualElements.Any(i => i.IsRoundedToGrid))
                {
                    deltaX = MathUtils.RoundToSquareSize(Location.X) - Location.X;
                    deltaY = MathUtils.RoundToSquareSize(Location.Y) - Location.Y;
                }
                else
                {
                    deltaX = deltaY = 0;
                }
            }
            foreach (VisualElementVM visualElementVM in items)
            {
                // Unlike MoveItemsInputAlign, connections of any connector count are checked and
                // only input connector IDs match; the pairing and early exit are the same as that
                // method's input branch.
                for (int i = 0; i < visualElementVM.ConnectionsVM.Count; i++)
                {
                    ConnectionVM connection = visualElementVM.ConnectionsVM.ElementAt(i);
                    for (int j = 0; j < connection.Connectors.Count(); j++)
                    {
                        if (connection.Connectors.ElementAt(j).InstanceId == "IDCH_Input_Connector" ||
                            connection.Connectors.ElementAt(j).InstanceId == "IDCH_Input_Connectors")
                        {
                            if (connection.Connectors.ElementAt(j).MyCanvasItemVM.BrowserName ==
                                visualElementVM.BrowserName)
                            {
                                if (!connection.Connectors.ElementAt(0).IsInput)
                                {
                                    connection.ConnectedItems.ElementAt(1).AbsTop =
                                        connection.Connectors.ElementAt(0).AbsTop -
                                        connection.ConnectedItems.ElementAt(1).BoundingBox.Height/2;
                                }
                                else if (connection.Connectors.ElementAt(0).IsInput)
                                {
                                    connection.ConnectedItems.ElementAt(0).AbsTop =
                                        connection.Connectors.ElementAt(1).AbsTop -
                                        connection.ConnectedItems.ElementAt(0).BoundingBox.Height/2;
                                }
                                j = connection.Connectors.Count();
                                i = visualElementVM.ConnectionsVM.Count;
                                continue;
                            }
                        }
                    }
                }
            }
            Rect.Location = new Point(Location.X + deltaX, Location.Y + deltaY);
        }

        /// <summary>
        /// Records current position of Box as first position (in order to calculate relative pos of all items
        /// </summary>
        public void RecordFirstPos()
        {
            FirstPosition = Location;
        }

        /// <summary>
        /// Moves the box to its first position
        /// </summary>
        public void MoveBoxToFirstPos()
        {
            // If RecordFirstPos was never called, FirstPosition is (0,0) and the box jumps to the
            // canvas origin; elements are not moved by this.
            Rect.Location = FirstPosition;
        }
    }
}
