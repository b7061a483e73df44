using SafePLC.MVVM.ViewModel.Document.Base;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace SafePLC.MVVM.Model
{
    // Rule for moving a horizontal or vertical connection segment
    class HVConSegmentMoveHandler : ConMoveHandler
    {
        private double _startPos;
        private bool _useSnap;

        // Constructor
        public HVConSegmentMoveHandler()
            : base()
        {}

        // Creates a helper segment at the given conPnt if required and there is no overlapping segment
        public static bool CreateHelperIfNeeded(ConSegmentM segment, IConPoint conPnt)
        {
            // Check segments
            if (segment == null || segment.Length == 0.0)
            {
                return false;
            }

            // Check rigidbody
            bool isRigid = conPnt.IsRigid;
            // A neighbour is treated as fixed if it is rigid or carries a segment parallel to this
            // one; moving it would then drag or distort that segment.
            for (int i = 0; !isRigid && i < conPnt.SegmentsCount; i++)
            {
                ConSegmentM tempSegment = conPnt.GetSegmentAt(i);
                if (tempSegment != segment)
                {
                    isRigid = tempSegment.IsParallelTo(segment, 1e-05);
                }
            }
            if (!isRigid)
            {
                return false;
            }

            // Create helper and reconnect
            ConSegmentM helper = new ConSegmentM(segment.ConnectionM);
            // Inserts a new corner point and a zero-length helper between the segment and the
            // fixed point, so the segment moves while the point stays.
            ConPointM crn = new ConPointM(conPnt.Pos);
            segment.DisconnectFrom(conPnt);
            segment.ConnectTo(crn);
            helper.ConnectTo(conPnt);
            helper.ConnectTo(crn);

            return true;
        }

        // Checks whether the moved conPnt can snap onto a parallel segment and returns the snap delta
        protected bool CanSnap(ConSegmentM segment, IConPoint conPnt, Vector delta, out Vector snapDelta)
        {
            snapDelta = new Vector();

            // Check for overlapping
            var overlappingSegments = segment.ConnectionM.Segments.Where(obj => obj != segment && segment.IsParallelTo(obj, 1e-05)).ToList();

            bool canSnap = false;
            double minSensitivity = double.MaxValue;
            Point newPos = conPnt.Pos + delta;
            foreach (ConSegmentM tempSegment in overlappingSegments)
            {
                Point pnt;
                double newLength;
                if (tempSegment.Project(newPos, out pnt))
                {
                    newLength = (pnt - newPos).Length;
                }
                else
                {
                    continue;
                }

                // Picks the nearest parallel segment within the sensitivity, so the moved segment
                // lines up with it.
                if (newLength <= _sensitivity && newLength <= minSensitivity)
                {
                    canSnap = true;
                    minSensitivity = newLength;
                    snapDelta = pnt - conPnt.Pos;
                }
            }

            return canSnap;
        }

        // Checks whether the given item can be handled by this mover
        public override bool CanHandle(object item)
        {
            // Check the type of the item
            ConSegmentM segment = item as ConSegmentM;
            if (segment == null)
            {
                return false;
            }

            // Check for rigidity
            if (segment.IsRigid)
            {
                return false;
            }

            // Check for horizontal or vertical segment
            if (!segment.IsHorizontal && !segment.IsVertical)
            {
                return false;
            }

            return true;
        }

        // Starts to move the given connection segment
        public override void Start(object item)
        {
            // Remember the start position
            ConSegmentM segment = (ConSegmentM)item;
            if (segment.IsHorizontal)
            {
                _startPos = segment.StartPnt.Pos.Y;
            }
            else
            {
                _startPos = segment.StartPnt.Pos.X;
            }
            _useSnap = false;

            // Read the segment Position reference and create help segments if required
            _useSnap |= CreateHelperIfNeeded(segment, segment.StartPnt);
            _useSnap |= CreateHelperIfNeeded(segment, segment.EndPnt);
        }

        // Moves the given connection segment from given position with given delta and always returns true
        public override bool Move(object item, Vector delta, ReadOnlyCollection<ISelectionObj> highlightSet)
        {
            ConSegmentM segment = (ConSegmentM)item;

            // Horizontal segments move only in Y, vertical ones only in X.
            if (segment.IsHorizontal)
            {
                delta.X = 0.0;

                // Snap back to the start line is preferred over snapping to other segments.
                if (_useSnap && System.Math.Abs(segment.StartPnt.Pos.Y + delta.Y - _startPos) < _sensitivity)
                {
                    delta.Y = _startPos - segment.StartPnt.Pos.Y;
                }
                else
                {
                    // Check for collisions with other segments
                    Vector snapDelta;
                    if (CanSnap(segment, segment.StartPnt, delta, out snapDelta) ||
                        CanSnap(segment, segment.EndPnt, delta, out snapDelta))
                    {
                        delta.Y = snapDelta.Y;
                    }
                }
            }
            else if (segment.IsVertical)
            {
                delta.Y = 0.0;

                if (_useSnap && System.Math.Abs(segment.StartPnt.Pos.X + delta.X - _startPos) < _sensitivity)
                {
                    delta.X = _startPos - segment.StartPnt.Pos.X;
                }
                else
                {
                    // Check for collisions with other segments
                    Vector snapDelta;
                    if (CanSnap(segment, segment.StartPnt, delta, out snapDelta) ||
                        CanSnap(segment, segment.EndPnt, delta, out snapDelta))
                    {
                        delta.X = snapDelta.X;
                    }
                }
            }

            // Move connection points of the segment
            segment.StartPnt.Pos += delta;
            segment.EndPnt.Pos += delta;

            return true;
        }

        // Finishes the move process for the given item
        public override void Finish(object item, bool abort, ReadOnlyCollection<ISelectionObj> highlightSet)
        {
            ConSegmentM segment = (ConSegmentM)item;

            // Handle abortion
            if (abort)
            {
                Vector restoreDelta = new Vector();
                if (segment.IsHorizontal)
                {
                    restoreDelta.X = 0.0;
                    restoreDelta.Y = _startPos - segment.StartPnt.Pos.Y;
                }
                else if (segment.IsVertical)
                {
                    restoreDelta.Y = 0.0;
                    restoreDelta.X = _startPos - segment.StartPnt.Pos.X;
                }

                Move(item, restoreDelta, null);
            }

            // Harmonize and force Undo/Redo
            var connection = segment.ConnectionM;
            // Harmonizing clears helpers and overlaps before the undo state is recorded.
            Harmonizer.Singleton.Harmonize(connection);
            connection.RecordUndoEvent();

            // Restoration
            base.Finish(item, abort, highlightSet);
        }
    }
}
