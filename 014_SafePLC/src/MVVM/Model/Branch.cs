using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace SafePLC.MVVM.Model
{
    /// <summary>
    /// A run of segments between two end points. Interior points have exactly two segments. Either
    /// end is a free end, a junction or a connector. ConPoint1/Segment1 and ConPoint2/Segment2 are
    /// the ends and the segments touching them, or null for an empty branch.
    /// </summary>
    [DebuggerDisplay("[Branch] segments={Segments.Count}, pnt1={ConPoint1.Pos}, pnt2={ConPoint2.Pos}")]
    class Branch
    {
        /// <summary>
        /// eNone (the default value) means not worked out yet. eUnknown means it could not be
        /// worked out, and it is kept so it is not retried.
        /// </summary>
        internal enum SegmentDirection { eNone, eUnknown, eInput, eOutput }
        
        protected SegmentDirection _dir1;
        protected SegmentDirection _dir2;

        protected Branch ()
        {
            Segments = new List<ConSegmentM>();
        }

        public List<ConSegmentM> Segments { get; protected set; }
        public IConPoint ConPoint1 { get; protected set; }
        public IConPoint ConPoint2 { get; protected set; }
        public ConSegmentM Segment1 { get; protected set; }
        public ConSegmentM Segment2 { get; protected set; }
        public SegmentDirection Dir1 
        { 
            get
            {
                // Worked out lazily on first read. A known result also sets Dir2 to the opposite,
                // so the two ends never disagree.
                if (_dir1 == SegmentDirection.eNone)
                {
                    _dir1 = GetSegmentDirection(ConPoint1, Segment1);
                    if (_dir1 != SegmentDirection.eUnknown)
                    {
                        _dir2 = _dir1 == SegmentDirection.eInput ? SegmentDirection.eOutput : SegmentDirection.eInput;
                    }
                }
                return _dir1;
            }
        }
        public SegmentDirection Dir2
        {
            get
            {
                // Mirror of Dir1: a known result also sets Dir1 to the opposite.
                if (_dir2 == SegmentDirection.eNone)
                {
                    _dir2 = GetSegmentDirection(ConPoint2, Segment2);
                    if (_dir2 != SegmentDirection.eUnknown)
                    {
                        _dir1 = _dir2 == SegmentDirection.eInput ? SegmentDirection.eOutput : SegmentDirection.eInput;
                    }
                }
                return _dir2;
            }
        }
        public double Length 
        {
            get 
            {
                // Sum of segment lengths; 0 for an empty branch.
                double lng = 0;
                Segments.ForEach(obj => lng += obj.Length);
                return lng;
            }
        }

        /// <summary>
        /// Creates a branch start at conItem (either starting/stopping at any junction point
        /// or at the closest connector).
        /// </summary>
        /// <param name="conItem"></param>
        /// <returns></returns>
        public static Branch CreateFrom(IConItem conItem)
        {
            Branch branch = new Branch();
            IConPoint startPnt = null;
            ConSegmentM startSegm = null;
            if (conItem is ConSegmentM)
            {
                startSegm = (ConSegmentM)conItem;
                // Starting from a junction end would stop the walk at once, so the walk starts
                // from the other end.
                startPnt = startSegm.StartPnt.IsJunction ? startSegm.EndPnt : startSegm.StartPnt;
            }
            else if (conItem is IConPoint)
            {
                startPnt = (IConPoint)conItem;
                // A junction or a point with no segments gives an empty branch with no end points.
                if (startPnt.IsJunction || startPnt.SegmentsCount == 0)
                {
                    return branch;
                }
                startSegm = startPnt.GetSegmentAt(0);
            }
            
            // Follow segments from startPnt/startSegm in both directions to create the branch.
            IConPoint prevPoint = null;
            // Walk away from the start until a junction or the end of the wire. prevPoint keeps
            // the point visited just before the stop point.
            ConPntIter iter = new ConPntIter(startPnt, startSegm, null, null, false);
            while (!iter.IsDone)
            {
                prevPoint = startPnt;
                startPnt = iter.CurrentPoint;
                if (startPnt.IsJunction)
                {
                    break;
                }
                iter.Next();
            }

            // The segment between the stop point and the one before it seeds the collection. When
            // no segment joins them, as when the walk made no step, the starting segment is used.
            ConSegmentM segment = ConSegmentM.Common(startPnt, prevPoint);
            if (segment == null)
            {
                segment = startSegm;
            }
            ConItemCollector cic = new ConItemCollector(startPnt, segment);
            cic.Filter = (IConItem obj) => obj is ConSegmentM;
            // Collection stops at junctions, so only the segments of this one run are gathered.
            cic.SetStopCriteria((IConItem obj) => ConItemIterator.StopIfJunction(obj), true);
            branch.Segments.AddRange(cic.Collect().OfType<ConSegmentM>());
            branch.Setup();
            return branch;
        }

        /// <summary>
        /// Creates a branch using the given segments as branch segments.
        /// </summary>
        /// <param name="segments"></param>
        /// <returns></returns>
        public static Branch CreateFrom(List<ConSegmentM> segments)
        {
            Branch branch = new Branch();
            branch.Segments.AddRange(segments);
            branch.Setup();
            return branch;
        }
                
        /// <summary>
        /// Creates a branch by searching paths between connection points.
        /// The method searches for paths, looks for branch segments and combines
        /// the segments from a found path to create a compound branch.
        /// </summary>
        /// <param name="conPntS"></param>
        /// <param name="conPntE"></param>
        /// <returns></returns>
        public static Branch CreateFrom(IConPoint conPntS, IConPoint conPntE)
        {
            // If the is at least a branch for conPntS, start from there. 
            if (conPntS.SegmentsCount > 0)
            {
                // Each segment at conPntS is tried in turn, and the first that leads to conPntE
                // wins. The segments of every branch on that path are merged into one compound
                // branch. If no segment leads there, an empty branch is returned.
                for (int ndx = 0; ndx < conPntS.SegmentsCount; ndx++)
                {
                    ConSegmentM segment = conPntS.GetSegmentAt(ndx);
                    Branch refBranch = CreateFrom(segment);
                    List<Branch> branchPath = FindPaths(conPntS, refBranch, conPntE, new List<Branch>());
                    if (branchPath != null)
                    {
                        List<ConSegmentM> segments = new List<ConSegmentM>();
                        branchPath.ForEach(obj => segments.AddRange(obj.Segments));
                        return Branch.CreateFrom(segments);                        
                    }
                }
            }
            return new Branch();
        }

        /// <summary>
        /// Returns "the other" connection point.
        /// </summary>
        /// <param name="conPnt"></param>
        /// <returns></returns>
        public IConPoint NextPoint(IConPoint conPnt)
        {
            if (ConPoint1 == conPnt)
            {
                return ConPoint2;
            }
            if (ConPoint2 == conPnt)
            {
                return ConPoint1;
            }
            // Null when conPnt is not an end of this branch.
            return null;
        }

        /// <summary>
        /// Indicates that the branch connects to the given connection point.
        /// </summary>
        /// <param name="conPnt"></param>
        /// <returns></returns>
        public bool HasPoint(IConPoint conPnt)
        {
            return ConPoint1 == conPnt || ConPoint2 == conPnt;
        }

        /// <summary>
        /// Sets the Conpoint1, Conpoint2, Dir1 and Dir2 properties.
        /// </summary>
        protected void Setup()
        {
            if (Segments.Count == 0)
            {
                return;
            }
            List<IConPoint> pntList = new List<IConPoint>();
            foreach (ConSegmentM seg in Segments)
            {
                // Points with exactly two segments are interior. Any other count (a free end with
                // one segment, a junction with three or more) marks a possible end.
                if (seg.StartPnt.SegmentsCount != 2)
                {
                    pntList.Add(seg.StartPnt);
                }
                if (seg.EndPnt.SegmentsCount != 2)
                {
                    pntList.Add(seg.EndPnt);                    
                }
            }
            // Ascending by segment count, so free ends and connectors come before junctions when
            // the two ends are picked.
            pntList.Sort((IConPoint conPnt1, IConPoint conPnt2) => conPnt1.SegmentsCount.CompareTo(conPnt2.SegmentsCount));

            // There is the possibility that the branch is a closed circle.
            // In this case we randomly select one connection point.
            foreach (IConPoint conPnt in pntList)
            {
                ConSegmentM segment = null;
                for (int ndx = 0; ndx < conPnt.SegmentsCount; ndx++)
                {
                    ConSegmentM s = conPnt.GetSegmentAt(ndx);
                    if (Segments.Contains(s))
                    {
                        segment = s;
                        break;
                    }
                }
                if (ConPoint1 == null)
                {
                    ConPoint1 = conPnt;
                    Segment1 = segment;
                }
                else
                {
                    ConPoint2 = conPnt;
                    Segment2 = segment;
                    break;
                }                
            }
            // No end was found (closed loop), so the start point of the first segment is used.
            if (ConPoint1 == null)
            {
                ConPoint1 = Segments[0].StartPnt;
                Segment1 = Segments[0];
            }
            // Only one end was found, so the far point of the first segment is used as the second
            // end.
            if (ConPoint2 == null)
            {
                Segment2 = Segment1;
                ConPoint2 = Segment1.NextPoint(ConPoint1);
            }
            // Input < | > Output
            bool startsInput = false;
            // After the swap, ConPoint1 is a connector whenever either end is. When both ends are
            // connectors and only ConPoint1 is an input, the output connector comes first.
            startsInput = ConPoint1 is VisualConnectorM
                        ? ((VisualConnectorM)ConPoint1).IsInput && ConPoint2 is VisualConnectorM && !((VisualConnectorM)ConPoint2).IsInput
                        : ConPoint2 is VisualConnectorM;
            if (startsInput)
            {
                IConPoint swpPnt = ConPoint1;
                ConPoint1 = ConPoint2;
                ConPoint2 = swpPnt;
                ConSegmentM swpSeg = Segment1;
                Segment1 = Segment2;
                Segment2 = swpSeg;
            }

            // Setup the direction.
            if (ConPoint1 is VisualConnectorM)
            {
                // A connector end fixes both directions at once. When neither end is a connector,
                // both stay eNone and Dir1/Dir2 work them out on demand.
                if (((VisualConnectorM)ConPoint1).IsInput)
                {
                    _dir1 = SegmentDirection.eInput;
                    _dir2 = SegmentDirection.eOutput;
                }
                else
                {
                    _dir1 = SegmentDirection.eOutput;
                    _dir2 = SegmentDirection.eInput;
                }
            }
            else if (ConPoint2 is VisualConnectorM)
            {
                if (((VisualConnectorM)ConPoint2).IsInput)
                {
                    _dir2 = SegmentDirection.eInput;
                    _dir1 = SegmentDirection.eOutput;
                }
                else
                {
                    _dir2 = SegmentDirection.eOutput;
                    _dir1 = SegmentDirection.eInput;
                }
            }
        }

        /// <summary>
        /// Moves over connection points and segments to look for the segment. 
        /// Then, the direction determined is whether the segment was found in input
        /// or output connector paths.
        /// </summary>
        /// <param name="conPnt"></param>
        /// <param name="segment"></param>
        protected SegmentDirection GetSegmentDirection(IConPoint conPnt, ConSegmentM segment)
        {
            // The direction is judged against the path from the connection's output connector to
            // conPnt. A segment on that path is eInput, any other is eOutput. Without an output
            // connector or a path, the result is eUnknown.
            VisualConnectorM outputCon = segment.ConnectionM.OutputConnector;
            if (outputCon == null)
            {
                return SegmentDirection.eUnknown;
            }
            Branch refBranch = CreateFrom(outputCon);
            List<Branch> path = FindPaths(outputCon, refBranch, conPnt, new List<Branch>());
            if (path == null)
            {
                // If path is not found, we return this.
                return SegmentDirection.eUnknown;
            }
            bool found = false;
            foreach (Branch branch in path)
            {
                if (branch.Segments.Any(obj => obj == segment))
                {
                    found = true;
                    break;
                }
            }
            return found ? SegmentDirection.eInput : SegmentDirection.eOutput;            
        }
                
        /// <summary>
        /// Recursive function to search for the path between the start connection point
        /// and the end connection point through branch segments. Returns paths found.
        /// </summary>
        /// <param name="curPnt"></param>
        /// <param name="refBranch"></param>
        /// <param name="endPnt"></param>
        /// <param name="curPath"></param>
        /// <returns></returns>
        protected static List<Branch> FindPaths(IConPoint curPnt, Branch refBranch, IConPoint endPnt, List<Branch> curPath)
        {
            // A branch already on the current path is never revisited, which stops endless
            // recursion around closed loops.
            if (curPath.Contains(refBranch))
            {
                return null;
            }
            // Copy the curPath and add the Branch to check
            List<Branch> path = new List<Branch>();
            path.AddRange(curPath);
            path.Add(refBranch);

            if (refBranch.HasPoint(endPnt))
            {
                return path;
            }
            // Depth-first: the first path found is returned, not necessarily the shortest. The
            // result runs from the start branch to the one touching endPnt.
            IConPoint nextPnt = refBranch.NextPoint(curPnt);
            for (int ndx = 0; ndx < nextPnt.SegmentsCount; ndx++)
            {
                ConSegmentM segment = nextPnt.GetSegmentAt(ndx);
                if (!refBranch.Segments.Contains(segment))
                {
                    Branch branch = CreateFrom(segment);
                    List<Branch> res = FindPaths(nextPnt, branch, endPnt, path);
                    if (res != null)
                    {
                        return res;
                    }
                }                
            }
            return null;
        }
        
    }
}
