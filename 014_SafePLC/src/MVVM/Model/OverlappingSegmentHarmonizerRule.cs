/*
 * Replaces collinear, overlapping segments of a connection with a chain of segments that do not
 * overlap. AreOverlappingSegments decides whether a pair overlaps and collects their four
 * endpoints, sorted along the first segment's direction by PointDirComparer. Harmonize deletes
 * both segments of such a pair, drops duplicate references, merges distinct points at the same
 * position, and links the remaining points with new segments. After each replacement the scan
 * starts over on a fresh segment list, and offset segments are never examined.
 */
using SafePLC.Core.Utilities;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace SafePLC.MVVM.Model
{
    // Rule for removing overlapping segments
    class OverlappingSegmentHarmonizerRule : HarmonizerRule
    {
        /// <summary>
        /// Orders connection points by signed distance along _dir from _pnt. Points behind _pnt
        /// come first, then _pnt itself, then points ahead by increasing distance. Example: with
        /// _pnt (0,0) and _dir (1,0), the points (5,0), (0,0), (-3,0), (2,0) sort to (-3,0), (0,0),
        /// (2,0), (5,0).
        /// </summary>
        protected class PointDirComparer : IComparer<IConPoint>
        {
            protected Point _pnt;
            protected Vector _dir;

            // Constructor
            public PointDirComparer(Point pnt, Vector dir)
            {
                _pnt = pnt;
                _dir = dir;
                // Normalized so it can be compared with the normalized offset vectors in Compare.
                _dir.Normalize();
            }

            // Implementation of IComparer<T>
            public int Compare(IConPoint conPnt1, IConPoint conPnt2)
            {
                // Get the line for each connection point from user position
                Vector vec1 = conPnt1.Pos - _pnt;
                Vector vec2 = conPnt2.Pos - _pnt;

                double lenght1 = vec1.Length;
                double lenght2 = vec2.Length;

                if (lenght1 != 0.0)
                {
                    vec1.Normalize();
                }
                if (lenght2 != 0.0)
                {
                    vec2.Normalize();
                }

                // Differing unit vectors mean either one point lies at _pnt or the two points lie
                // on opposite sides of it; the point ahead along _dir sorts later.
                if (vec1 != vec2)
                {
                    if (lenght1 == 0.0)
                    {
                        // conPnt1 sits at _pnt, so it precedes conPnt2 only when conPnt2 lies
                        // ahead.
                        if (vec2.IsEqualTo(_dir, 1e-05))
                            return -1;
                        else
                            return 1;
                    }
                    else
                    {
                        if (vec1.IsEqualTo(_dir, 1e-05))
                            return 1;
                        else
                            return -1;
                    }
                }

                // Both points are on the same side of _pnt, so they are ordered by distance.
                // Behind _pnt the order is reversed so the farthest-back point comes first, and
                // two points at _pnt compare equal.
                int result = lenght1.CompareTo(lenght2);
                if (vec1 != _dir)
                {
                    result *= -1;
                }
                return result;
            }
        }

        // Checks whether the given segments are overlapping and writes the associated list of connection points
        protected bool AreOverlappingSegments(SafePLC.MVVM.Model.ConSegmentM segment1, SafePLC.MVVM.Model.ConSegmentM segment2, List<IConPoint> conPnts)
        {
            if (segment1 == null || segment2 == null || conPnts == null)
            {
                return false;
            }

            // Cleared first, so every false result returned after this point leaves the list
            // empty.
            conPnts.Clear();

            // Check is it intresting
            if (!segment1.IsParallelTo(segment2, 0.0))
            {
                return false;
            }
            if (segment1.StartPnt == null || segment1.EndPnt == null || segment2.StartPnt == null || segment2.EndPnt == null)
            {
                return false;
            }

            // Test the connection constellations
            int onCount = 0;
            if (segment1.IsPointOn(segment2.StartPnt.Pos, 0.0))
            {
                onCount++;
            }
            if (segment1.IsPointOn(segment2.EndPnt.Pos, 0.0))
            {
                onCount++;
            }
            if (segment2.IsPointOn(segment1.StartPnt.Pos, 0.0))
            {
                onCount++;
            }
            if (segment2.IsPointOn(segment1.EndPnt.Pos, 0.0))
            {
                onCount++;
            }

            // Counts endpoints the segments share by reference, as distinct from endpoints that
            // merely lie on the other segment.
            int connectedCount = 0;
            if (segment1.StartPnt == segment2.StartPnt || segment1.StartPnt == segment2.EndPnt)
            {
                connectedCount++;
            }
            if (segment1.EndPnt == segment2.StartPnt || segment1.EndPnt == segment2.EndPnt)
            {
                connectedCount++;
            }

            // With onCount 0, no endpoint lies on the other segment. The two combinations with
            // exactly one shared endpoint are also treated as not overlapping.
            if (onCount == 0)
                return false;
            if (onCount == 2 && connectedCount == 1)
                return false;
            if (onCount == 1 && connectedCount == 1)
                return false;

            // Fill the lsit of connection points
            conPnts.Add(segment1.StartPnt);
            conPnts.Add(segment1.EndPnt);
            conPnts.Add(segment2.StartPnt);
            conPnts.Add(segment2.EndPnt);

            // Sort the list
            conPnts.Sort(new PointDirComparer(conPnts[0].Pos, segment1.Direction));

            // Set result and finish
            return true;
        }

        // Applies this rule to the given connection
        public override bool Harmonize(SafePLC.MVVM.Model.ConnectionM connection)
        {
            if (connection == null)
            {
                return false;
            }

            bool hasFixedSomething = false;

            // Count taken on entry; a replacement that leaves more segments than this ends the
            // rule.
            int segmCount = connection.SegmentsCount;

            bool restartLoop = true;
            while (restartLoop)
            {
                restartLoop = false;

                // Offset segments are excluded. The list is rebuilt on each pass because deleting
                // and creating segments changes connection.Segments.
                List<ConSegmentM> segments = connection.Segments.Where(obj => !(obj is OffsetSegmentM)).ToList();
                foreach (ConSegmentM iter in segments)
                {
                    // Apply algorithm and remove overlapping segments
                    foreach (ConSegmentM segment in segments.Where(obj => obj != iter))
                    {
                        List<IConPoint> conPnts = new List<IConPoint>();
                        if (AreOverlappingSegments(iter, segment, conPnts))
                        {
                            // Remove overlapping segments
                            segment.Delete();
                            // Both segments are deleted before rebuilding; the sorted conPnts list
                            // holds the endpoints needed to reconnect.
                            iter.Delete();

                            // Create clean segments
                            for (int i = 0; i < conPnts.Count - 1; i++)
                            {
                                IConPoint conPnt1 = conPnts[i];
                                IConPoint conPnt2 = conPnts[i + 1];

                                // Remove segment
                                if (conPnt1 == conPnt2)
                                {
                                    // Adjacent identical references come from shared endpoints.
                                    // One copy is dropped and i steps back to recheck the new
                                    // neighbour. Example: the sorted list A, A, C, B becomes A, C,
                                    // B.
                                    conPnts.RemoveAt(i);
                                    i--;
                                }
                                // Remove connection point
                                else if (conPnt1.Pos.IsEqualTo(conPnt2.Pos, 0.0))
                                {
                                    // Distinct points at the same position are merged. An offset
                                    // point is swapped into conPnt2 so that it is the one kept,
                                    // and two offset points are left apart.
                                    if (conPnt1 is OffsetPointM)
                                    {
                                        if (conPnt2 is OffsetPointM)
                                        {
                                            if (conPnt1 == conPnt2)
                                            {
                                                conPnts.RemoveAt(i);
                                                i--;
                                            }
                                            continue;
                                        }
                                        else
                                        {
                                            // Exchange conPnt1 with conPnt2
                                            IConPoint conPnt = conPnt1;
                                            conPnt1 = conPnt2;
                                            conPnt2 = conPnt;
                                        }
                                    }

                                    // conPnt1 is merged into conPnt2 and removed from the list, so
                                    // the rebuilt chain passes through conPnt2 only.
                                    conPnt1.ConnectTo(conPnt2);
                                    conPnts.Remove(conPnt1);
                                    i--;
                                }
                            }

                            // Create new segments
                            for (int i = 0; i < conPnts.Count - 1; i++)
                            {
                                // Consecutive remaining points are chained, so A, C, B yields the
                                // segments A-C and C-B.
                                SafePLC.MVVM.Model.ConSegmentM newSegment = new SafePLC.MVVM.Model.ConSegmentM(connection);
                                newSegment.ConnectTo(conPnts[i]);
                                newSegment.ConnectTo(conPnts[i + 1]);
                            }

                            // Check whether the number of segments has not grown
                            if (segmCount >= connection.SegmentsCount)
                            {
                                // Yes: restart loop
                                restartLoop = true;
                                // Leaves the inner loop; the outer break below then restarts the
                                // scan with a fresh segment list.
                                break;
                            }
                            // No: Finish
                            else
                            {
                                // Returns false at once, even though segments have already been
                                // replaced.
                                return false;
                            }
                        }
                    }

                    // Update flags
                    hasFixedSomething |= restartLoop;

                    // Check for repeating
                    if (restartLoop)
                    {
                        break;
                    }
                }
            }

            // True when at least one replacement caused a restart.
            return hasFixedSomething;
        }
    }
}
