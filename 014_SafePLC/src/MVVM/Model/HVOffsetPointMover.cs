using System.Windows;

namespace SafePLC.MVVM.Model
{
    //
    // This class is used when we want to move an selected offset point, 
    // while maintaining a proper offset connection
    // Special care is taken since we are dealing with the offset point and segment connectors
    // 
    // In general for offset connections and inner connector points, the right angle
    // segments connectors use all the remaining available space instead of connecting just with the 
    // junction point.
    //
    // An important additional assumption is that we are dealing with a properly horizontal/vertical connection
    //
    // This approach is superior to the Move(aConnector, aVector) since we are acting on a precise selection
    // point rather than a neighborhood
    //
    internal class HVOffsetPointMover
    {
        #region Singleton

        // for singleton pattern
        private static HVOffsetPointMover _singleton;
        public static HVOffsetPointMover Singleton
        {
            get
            {
                if (_singleton == null)
                {
                    _singleton = new HVOffsetPointMover();
                }
                return _singleton;
            }
        }
        #endregion

        #region Ctor

        protected HVOffsetPointMover()
        {
        }
        #endregion

        #region Public Virtual Methods

        /// <summary>
        /// Realigns an offset point with its connector's offset position. Returns false when the
        /// point is null or already in place.
        /// </summary>
        public bool Move(OffsetPointM offsetPnt, bool doHarmonize = true)
        {
            if (offsetPnt == null)
                return false;

            OffsetSegmentM seg = offsetPnt.OffsetSegmentM;
            Point pnt = offsetPnt.Pos;
            Vector delta = seg.Connector.GetOffsetPos() - pnt;
            if (delta.Length == 0)
                return false;

            for (int i = 0; i < offsetPnt.SegmentsCount; i++)
            {
                ConSegmentM seg1 = offsetPnt.GetSegmentAt(i);
                if (seg1 != seg)
                {
                    IConPoint pnt1 = seg1.NextPoint(offsetPnt);
                    // The helper may insert a point on seg1, so the neighbour is fetched again to
                    // move the correct point.
                    if (HVConSegmentMoveHandler.CreateHelperIfNeeded(seg1, pnt1))
                    {
                        pnt1 = seg1.NextPoint(offsetPnt);
                    }
                    // Zero-length segments have no orientation to keep, so they are not adjusted.
                    if (seg1.Length != 0)
                    {
                        if (seg1.IsHorizontal)
                        {
                            // A horizontal neighbour gets only the vertical part of delta, which
                            // keeps it horizontal.
                            pnt1.Pos += new Vector(0, delta.Y);
                        }
                        else
                        {
                            pnt1.Pos += new Vector(delta.X, 0);
                        }
                    }
                }
            }

            // move the point itself
            offsetPnt.Pos += delta;

            if(doHarmonize)
                Harmonizer.Singleton.Harmonize(seg.ConnectionM);

            seg.ConnectionM.RecordUndoEvent();
            return true;
        }
        #endregion
    }
}
