/*
 * Base for helpers that move the points of one connector's connection while a connected item is
 * dragged. A subclass's Initialize stores the connector in _connector and may call SetupRefPoint
 * once for a reference point. SetupRefPoint records in _segment2HorizMap, keyed by segment index
 * at that point, whether each other segment there should stay horizontal. Move then calls
 * MoveRefPoint with the same point and segment; it shifts the point and slides each neighbor along
 * one axis only, so those segments keep their orientation.
 */
using System.Collections.Generic;
using System.Windows;

namespace SafePLC.MVVM.Model
{
    internal abstract class BaseConnectorMoveHelper
    {
        #region Public Abstract Methods

        /// <summary>
        /// Returns false when the connector gives nothing to move; the scale handler then drops the
        /// helper.
        /// </summary>
        public abstract bool Initialize(VisualConnectorM connector);
        public abstract void Move(Vector delta);

        #endregion

        #region Public Properties

        public VisualConnectorM Connector
        {
            get { return _connector; }
        }

        #endregion

        #region Protected Methods

        protected void SetupRefPoint(IConPoint refPnt, ConSegmentM refSegment)
        {
            if (refPnt == null)
                return;

            for (int i = 0; i < refPnt.SegmentsCount; i++)
            {
                ConSegmentM segment = refPnt.GetSegmentAt(i);
                if (segment != refSegment)
                {
                    // Grab a sibling segment and check its orientation
                    ConPointM sibling = segment.NextPoint(refPnt) as ConPointM;
                    bool siblingHorizontal = false;
                    // A zero-length segment has no orientation of its own. The orientation is
                    // taken from another segment at the sibling point and inverted, keeping the
                    // first one found that is not an OffsetSegmentM. If none is found it stays
                    // false.
                    if (segment.Length != 0)
                    {
                        siblingHorizontal = segment.IsHorizontal;
                    }
                    else
                    {
                        // find a valid sibling
                        ConSegmentM rayon = null;
                        for (int j = 0; j < sibling.SegmentsCount; j++)
                        {
                            ConSegmentM seg = sibling.GetSegmentAt(j);
                            if (seg != segment)
                            {
                                if (rayon == null || rayon is OffsetSegmentM)
                                {
                                    rayon = seg;
                                    siblingHorizontal = !seg.IsHorizontal;
                                }
                            }
                        }
                    }
                    // Keys are segment indices at refPnt, so the point's segment order must not
                    // change before MoveRefPoint reads them. Dictionary.Add throws if
                    // SetupRefPoint fills an index twice on this helper.
                    _segment2HorizMap.Add(i, siblingHorizontal);

                    // We might deal with inner elements that need their junction points fixed
                    HVConSegmentMoveHandler.CreateHelperIfNeeded(segment, sibling);
                }
            }
        }

        protected void MoveRefPoint(IConPoint refPnt, ConSegmentM refSegment, Vector delta)
        {
            if (refPnt == null)
                return;

            refPnt.Pos += delta;

            // move neighbors that are perpendicular to the reference point
            for (int i = 0; i < refPnt.SegmentsCount; i++)
            {
                ConSegmentM toConSegment = refPnt.GetSegmentAt(i);
                if (toConSegment != refSegment)
                {
                    IConPoint neighbor = toConSegment.NextPoint(refPnt);
                    // Example: delta (5,3) with a horizontal sibling moves the neighbor by (0,3),
                    // keeping that segment horizontal.
                    if (_segment2HorizMap[i])
                    {
                        neighbor.Pos += new Vector(0, delta.Y);
                    }
                    else
                    {
                        neighbor.Pos += new Vector(delta.X, 0);
                    }
                }
            }
        }

        #endregion

        #region Protected Members

        protected VisualConnectorM _connector;
        protected Dictionary<int, bool> _segment2HorizMap = new Dictionary<int, bool>();

        #endregion
    }
}
