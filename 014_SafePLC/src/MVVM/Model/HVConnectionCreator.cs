using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace SafePLC.MVVM.Model
{
    /// <summary>
    /// Connection creator that routes lines horizontally and vertically: the free preview is a
    /// two-segment rubber band with one bend, and snapping onto an item hands the routing to
    /// PathFinder.
    /// </summary>
    class HVConnectionCreator : ConnectionCreator
    {
        /// <summary>
        /// True while the current rubber bands came from PathFinder; then they must be rebuilt
        /// rather than reused on the next position update.
        /// </summary>
        protected bool _hasPathFinderResult;     // The result of the last pathfinding operation

        // Constructor
        public HVConnectionCreator(ConnectionManagerM parent)
            : base(parent)
        {
            _hasPathFinderResult = false;
        }

        // Replaces the rubber bands by regular segments, either at the given position or up to the given connection point - Create
        protected void ReplaceRubberbands(IConPoint conPnt, Point pnt)
        {
            // Positions the rubber bands first so that the segments replaced below match the final
            // preview.
            OnCurrentPos(pnt, conPnt);

            if (conPnt == null)
            {
                // Assumes the free HV preview: _actPnt's only segment is the helper band, whose
                // other end is the bend point.
                RubberbandSegmentM segment = _actPnt.GetSegmentAt(0) as RubberbandSegmentM;
                ConPointM actPnt = segment.NextPoint(_actPnt) as ConPointM;

                // Delete old segments
                segment.Delete();
                (actPnt.GetSegmentAt(0) as RubberbandSegmentM).Delete();

                // Create new segment at the last position
                ConSegmentM newSegment = new ConSegmentM(_connection);
                // The new regular segment runs from the last fixed point to the bend point, and
                // the bend point becomes the new moving point.
                newSegment.ConnectTo(_lastPnt);
                newSegment.ConnectTo(actPnt);
                _actPnt = actPnt;
            }
            else
            {
                // Create new segment between start and end point of each rubber band segment
                foreach (RubberbandSegmentM rbSegment in GetRubberbandSegments())
                {
                    // The end points are read before Delete because the rubber band's references
                    // may not survive it.
                    IConPoint startPnt = rbSegment.StartPnt;
                    IConPoint endPnt = rbSegment.EndPnt;
                    rbSegment.Delete();

                    ConSegmentM newSegment = new ConSegmentM(_connection);
                    newSegment.ConnectTo(startPnt);
                    newSegment.ConnectTo(endPnt);
                }

                // Connect endPnt to the used connection point
                _actPnt.ConnectTo(conPnt);
                // Cleared so that no rubber band continues from a point that is now attached to
                // the end connection point.
                _actPnt = null;
            }
        }

        // Returns the list of rubber band segments
        protected List<RubberbandSegmentM> GetRubberbandSegments()
        {
            // Walks from the moving point through rubber band segments only and stops at the first
            // regular segment, so committed segments are never collected.
            ConItemCollector collector = new ConItemCollector(_actPnt)
            {
                Filter = obj => obj is RubberbandSegmentM
            };
            collector.SetStopCriteria(obj => obj is ConSegmentM && !(obj is RubberbandSegmentM), false);

            return collector.Collect().OfType<RubberbandSegmentM>().ToList();
        }

        // Does X- and Y-corrections of the current position (if possible) and adapts the rubber bands - Create
        protected override bool OnCurrentPos(Point pnt, IConItem conItem)
        {
            // No fixed start point yet, so there is nothing to draw a rubber band from.
            if (_lastPnt == null)
            {
                return false;
            }
            
            // Delete existing rubber bands
            if (_hasPathFinderResult || conItem != null)
            {
                // Bands built by PathFinder, or any band when an item is targeted, are discarded
                // and rebuilt; a plain HV band is reused instead.
                foreach (RubberbandSegmentM segment in GetRubberbandSegments())
                {
                    segment.Delete();
                }
            }

            // No valid segment or point: create a HV rubber band
            if (conItem == null)
            {
                ConPointM secPnt = null;

                // A new band pair is needed after a PathFinder result, or when no moving point
                // exists yet.
                if (_hasPathFinderResult || _actPnt == null)
                {
                    // Create a new rubber band segment
                    secPnt = new ConPointM();

                    if (_actPnt == null)
                    {
                        _actPnt = new ConPointM();
                    }

                    RubberbandSegmentM main = new RubberbandSegmentM(_connection);
                    main.ConnectTo(_lastPnt);
                    main.ConnectTo(secPnt);

                    // Segment for preserving actPnt as long as this segment exist --> required to edit an existing connection
                    RubberbandSegmentM helper = new RubberbandSegmentM(_connection)
                    {
                        IsHelper = true
                    };
                    helper.ConnectTo(secPnt);
                    helper.ConnectTo(_actPnt);
                }
                else
                {
                    // Reuse the existing rubber band segment
                    secPnt = (_actPnt.GetSegmentAt(0) as RubberbandSegmentM).NextPoint(_actPnt) as ConPointM;
                }

                _actPnt.Pos = pnt;

                // The larger absolute offset decides the first leg. Example: last (0,0), pnt
                // (10,3) gives dx 10 > dy 3, so the bend is at (10,0): horizontal first, then
                // vertical.
                Vector dir = pnt - _lastPnt.Pos;
                dir.X = System.Math.Abs(dir.X);
                dir.Y = System.Math.Abs(dir.Y);
                if (dir.X > dir.Y)
                {
                    secPnt.Pos = new Point(pnt.X, _lastPnt.Pos.Y);
                }
                else
                {
                    secPnt.Pos = new Point(_lastPnt.Pos.X, pnt.Y);
                }

                // The band is now a plain HV pair, so the next call can reuse it.
                _hasPathFinderResult = false;

                return true;
            }

            // X- and Y-Correction with PathFinder
            IConPoint pThrough = _actPnt;
            // Temporary band to the connector position of an offset point; it is deleted again
            // after routing.
            RubberbandSegmentM additionalRBSegment = null;

            // Correct the position
            if (conItem is ConSegmentM)
            {
                Point offsetPnt;
                // A segment target is approached at the foot of the perpendicular from the last
                // point, which keeps the final leg orthogonal when projection succeeds.
                if ((conItem as ConSegmentM).Project(_lastPnt.Pos, out offsetPnt))
                {
                    pnt = offsetPnt;
                }
            }
            else if (conItem is VisualConnectorM)
            {
                VisualConnectorM connector = conItem as VisualConnectorM;
                pnt = connector.Pos;
                // PathFinder routes to the connector's offset position, and a band bridges from
                // there to the connector itself.
                pThrough = new ConPointM(connector.GetOffsetPos());

                RubberbandSegmentM segmentM = new RubberbandSegmentM(_connection);
                segmentM.ConnectTo(_actPnt);
                segmentM.ConnectTo(pThrough);
            }
            else if (conItem is OffsetPointM)
            {
                OffsetPointM offsetPnt = conItem as OffsetPointM;
                pnt = offsetPnt.Pos;
                ConPointM conPos = new ConPointM(offsetPnt.OffsetSegmentM.Connector.Pos);

                additionalRBSegment = new RubberbandSegmentM(_connection);
                additionalRBSegment.ConnectTo(_actPnt);
                additionalRBSegment.ConnectTo(conPos);
            }

            // Get the updated line with the PathFinder
            PathFinder finder = new PathFinder(_parent.GetFirstAncestorAs<SheetM>(false));
            // If routing fails, a single straight band from the last point still shows the
            // preview.
            finder.IsRubberbandMode = true;
            finder.ConPoint1 = _lastPnt;
            finder.ConPoint2 = pThrough;

            _actPnt.Pos = pnt;
            if (!finder.Connect())
            {
                RubberbandSegmentM segment = new RubberbandSegmentM(_connection);
                segment.ConnectTo(_lastPnt);
                segment.ConnectTo(_actPnt);
            }

            if (additionalRBSegment != null)
            {
                additionalRBSegment.Delete();
            }

            // Marks the bands as PathFinder-made so the next update deletes them.
            _hasPathFinderResult = true;
            return true;
        }

        // Event handler for the removal of the previous point - Create
        protected override void OnPreviousPoint()
        {
            // The bands belong to the removed point, so the next update must build a fresh band
            // pair.
            _hasPathFinderResult = false;

            base.OnPreviousPoint();
        }

        // Event handler, which requests a new position - Create
        protected override bool OnNextPoint(Point pnt)
        {
            // Turns the current bands into regular segments before the base class records the new
            // point.
            ReplaceRubberbands(null, pnt);

            return base.OnNextPoint(pnt);
        }

        // Event handler, which splits a connection segment for creating a junction line - Create
        protected override IConPoint OnSplitSegment(ConSegmentM segment, Point pnt)
        {
            if (segment == null)
            {
                return null;
            }

            Point refPoint;
            // Splits at the perpendicular foot from the last point so the junction meets the
            // segment at a right angle; otherwise splits at the clicked position.
            if (segment.Project(_lastPnt.Pos, out refPoint))
            {
                return segment.SplitAt(refPoint);
            }

            return segment.SplitAt(pnt);
        }

        // Event handler, which requests an explicit endPoint - Create
        protected override bool OnEndPoint(IConPoint conPnt)
        {
            // Without a target point the connection cannot end.
            if (conPnt == null)
            {
                return false;
            }
            
            //Orth-correction
            ReplaceRubberbands(conPnt, conPnt.Pos);

            //Create connection
            return base.OnEndPoint(conPnt);
        }
    }
}
