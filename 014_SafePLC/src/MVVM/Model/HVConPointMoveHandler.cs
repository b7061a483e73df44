using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace SafePLC.MVVM.Model
{
    // Rule for moving a connection point horizontal and vertical
    class HVConPointMoveHandler : ConMoveHandler
    {
        /// <summary>
        /// Orientation of each segment, keyed by its index at Start; this assumes the segment order
        /// does not change during the move.
        /// </summary>
        protected Dictionary<int, bool> _segment2HorizMap = new Dictionary<int, bool>();
        private Point _startPos;
        private bool _useSnapX;
        private bool _useSnapY;

        // Constructor
        public HVConPointMoveHandler()
            : base()
        {}

        // Checks whether the given item can be handled by this mover
        public override bool CanHandle(object item)
        {
            // Check the type of the item
            ConPointM conPnt = item as ConPointM;
            if (conPnt == null)
            {
                return false;
            }

            // Check for rigidity
            if (conPnt.IsRigid)
            {
                return false;
            }

            // All associated segments must be horizontal or vertical
            for (int i = 0; i < conPnt.SegmentsCount; i++)
            {
                ConSegmentM segment = conPnt.GetSegmentAt(i);
                // Diagonal segments cannot be kept orthogonal, so such points are refused.
                if (!segment.IsHorizontal && !segment.IsVertical)
                {
                    return false;
                }
            }

            return true;
        }

        // Starts to move the given connection poin in the same directions as the associated segments
        public override void Start(object item)
        {
            // Check for a segment
            if (item == null)
            {
                return;
            }
            IConPoint conPnt = (IConPoint)item;
            _startPos = conPnt.Pos;
            _useSnapX = false;
            _useSnapY = false;

            // Read the connection point constellation and create help segments if required
            _segment2HorizMap.Clear();
            for (int i = 0; i < conPnt.SegmentsCount; i++)
            {
                ConSegmentM segment = conPnt.GetSegmentAt(i);

                // Map the orientation of each segment
                _segment2HorizMap.Add(i, segment.IsHorizontal);

                IConPoint otherConPnt = segment.NextPoint(conPnt);
                // A helper segment keeps the neighbouring corner in place, which makes a return to
                // the start position useful along that axis.
                bool helperCreated = HVConSegmentMoveHandler.CreateHelperIfNeeded(segment, otherConPnt);

                if (System.Math.Abs(segment.Direction.Y) < 1e-05)   // Horizontal segment --> snap for Y
                    _useSnapY |= helperCreated;
                else                                                // Vertical segment --> snap for X
                    _useSnapX |= helperCreated;
            }
        }

        // Moves the given connection segment from given position with given delta and always returns true
        public override bool Move(object item, Vector delta, ReadOnlyCollection<SafePLC.MVVM.ViewModel.Document.Base.ISelectionObj> highlightSet)
        {
            // Check for a conPoint
            if (item == null)
            {
                return false;
            }
            ConPointM conPoint = (ConPointM)item;
            bool didSnapping = false;

            // Snapping
            if (_useSnapX)
            {
                // Snaps back to the start coordinate within the sensitivity band. Example: start X
                // 100, target 104, sensitivity 7 gives a delta that lands on X 100.
                if (System.Math.Abs(conPoint.Pos.X + delta.X - _startPos.X) < _sensitivity)
                {
                    didSnapping = true;
                    delta.X = _startPos.X - conPoint.Pos.X;
                }
            }
            if (_useSnapY)
            {
                if (System.Math.Abs(conPoint.Pos.Y + delta.Y - _startPos.Y) < _sensitivity)
                {
                    didSnapping = true;
                    delta.Y = _startPos.Y - conPoint.Pos.Y;
                }
            }
            
            // Without snapping back, the point snaps into line with a neighbour instead, which
            // yields a straight run.
            if (!didSnapping)
            {
                // Check for collisions with other positions
                for (int i = 0; i < conPoint.SegmentsCount; i++)
                {
                    // Calculate direction from original conPnt to associated point
                    IConPoint snapConPoint = conPoint.GetSegmentAt(i).NextPoint(conPoint);
                    Vector otherDelta = snapConPoint.Pos - conPoint.Pos - delta;

                    // Apply snap delta if it's in snap area
                    if (_segment2HorizMap[i])
                    {
                        if (System.Math.Abs(otherDelta.X) < _sensitivity)
                        {
                            delta.X = snapConPoint.Pos.X - conPoint.Pos.X;
                        }
                    }
                    else
                    {
                        if (System.Math.Abs(otherDelta.Y) < _sensitivity)
                        {
                            delta.Y = snapConPoint.Pos.Y - conPoint.Pos.Y;
                        }
                    }
                }
            }

            // Adapt associated points
            for (int i = 0; i < conPoint.SegmentsCount; i++)
            {
                IConPoint otherConPnt = conPoint.GetSegmentAt(i).NextPoint(conPoint);
                // A horizontal segment's neighbour follows only in Y, and a vertical one's only in
                // X, so each segment stays horizontal or vertical.
                if (_segment2HorizMap[i])
                {
                    otherConPnt.Pos += new Vector(0.0, delta.Y);
                }
                else
                {
                    otherConPnt.Pos += new Vector(delta.X, 0.0);
                }
            }

            // Move connection point
            conPoint.Pos += delta;

            return true;
        }

        // Finishes the move process for the given item
        public override void Finish(object item, bool abort, ReadOnlyCollection<SafePLC.MVVM.ViewModel.Document.Base.ISelectionObj> highlightSet)
        {
            // Check for a segment
            if (item == null)
            {
                return;
            }
            ConPointM conPoint = (ConPointM)item;

            // Handle abortion
            if (abort)
            {
                // Aborting moves back by the full offset; the snapping in Move may shift this a
                // little.
                Vector restoreDelta = new Vector
                {
                    X = _startPos.X - conPoint.Pos.X,
                    Y = _startPos.Y - conPoint.Pos.Y
                };
                Move(item, restoreDelta, null);
            }

            // Harmonize and force Undo/Redo
            var connection = conPoint.ConnectionM;
            // Harmonization runs even after an abort, to remove helper segments left from Start.
            Harmonizer.Singleton.Harmonize(connection);
            connection.RecordUndoEvent();

            // Restoration
            base.Finish(item, abort, highlightSet);
        }
    }
}
