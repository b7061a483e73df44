 /*
  * Harmonizer rule that removes redundant loops from a connection. BranchCollector walks the
  * connection's segments, cuts them into branches and notes whether a cycle was met. If there is a
  * cycle, CollectPaths enumerates every branch sequence from the reference branch until a dead
  * end. Paths sharing the same start and end point are ranked by CompareBranches and the preferred
  * one is kept. Segments of branches used only by the losing paths are deleted. _collector lives
  * only during a Harmonize call, and _paths is emptied at its end.
  */
 using System;
using System.Collections.Generic;
using System.Linq;

namespace SafePLC.MVVM.Model
{
    internal class LoopHarmonizerRule : HarmonizerRule
    {
        #region Data Members

        protected BranchCollector _collector;

        #endregion

        #region Public Virtual Methods

        public override bool Harmonize(ConnectionM connection)
        {
            // CollectPaths reads _collector through NextBranches, so it is usable only until the
            // field is reset below.
            _collector = new BranchCollector(connection);
            _collector.Collect();

            if (!_collector.HasCycle)
            {
                _collector = null;
                return false;
            }

            // collect all possible paths
            CollectPaths(_collector.ReferenceBranch.ConPoint1, _collector.ReferenceBranch, new List<Branch>());
            _collector = null;

            List<Branch> toRemove = new List<Branch>();
            for (int i = 0; i < _paths.Count; i++)
            {
                List<Branch> path = _paths[i];

                // identify start and end point for this path
                IConPoint start = path.First().ConPoint1;
                // A single-branch path ends at its ConPoint2; a longer path uses the ConPoint1 of
                // its last branch as its end.
                IConPoint end = path.Count == 1 ? path.First().ConPoint2 : path.Last().ConPoint1;

                // Search for all paths that have the exact start/end points
                for (int j = i + 1; j < _paths.Count; j++)
                {
                    List<Branch> iterPath = _paths[j];

                    // identify start and end point for iter path
                    IConPoint iterStart = iterPath.First().ConPoint1;
                    IConPoint iterEnd = iterPath.Count == 1 ? iterPath.First().ConPoint2 : iterPath.Last().ConPoint1;


                    if (start == iterStart && end == iterEnd)
                    {
                        // ok, we've 2 paths with the same start/end point. 
                        // Now check if any of them is overlapping on the other
                        if (!CompareBranches(path, iterPath))
                        {
                            // swap them if it makes more sense this way
                            _paths[i] = iterPath;
                            iterPath = path;
                            path = _paths[i];
                        }

                        // all segments from the other path that do not exist in this one can be dropped
                        toRemove = toRemove.Union(iterPath.Except(path)).ToList();
                        _paths.RemoveAt(j);
                        // RemoveAt shifts later paths down one slot, so j is stepped back to test
                        // the path now at j.
                        j--;
                    }
                }
            }

            foreach (List<Branch> path in _paths)
            {
                // all segments from this path that do exist in other paths should be kept
                toRemove = toRemove.Except(path).ToList();
            }
            _paths.Clear();

            foreach (Branch branch in toRemove)
            {
                // remove all segments from the redundant branches
                branch.Segments.ForEach(obj => obj.Delete());
            }

            // True means segments were deleted, so the connection changed.
            return toRemove.Count != 0;
        }

        #endregion

        #region Protected Virtual Methods

        /// <summary>
        /// Returns true if the refPath is overlapping the path.
        /// </summary>
        /// <param name="refPath"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        protected bool CompareBranches(List<Branch> refPath, List<Branch> path)
        {
            if (refPath == null || path == null)
                return false;

            double lngRef = 0;
            refPath.ForEach(obj => lngRef += obj.Length);
            double lng = 0;
            path.ForEach(obj => lng += obj.Length);

            if (lngRef < lng)
                return true;
            if (lngRef > lng)
                return false;

            if (refPath.Count < path.Count)
                return true;
            if (refPath.Count > path.Count)
                return false;

            List<Branch> refDist = refPath.Except(path).ToList();
            List<Branch> pathDist = path.Except(refPath).ToList();

            lngRef = 0;
            refDist.ForEach(obj => lngRef += obj.Length);
            lng = 0;
            pathDist.ForEach(obj => lng += obj.Length);
            if (lngRef < lng)
                return true;
            if (lngRef > lng)
                return false;

            if (refDist.Count < pathDist.Count)
                return true;
            if (refDist.Count > pathDist.Count)
                return false;

            if (refDist.Count == 0 || pathDist.Count == 0) // same branches?!?!
                return true;


            // Counts how many ends of refPath's distinct section continue straight into a segment
            // outside pathDist; the same count is made for path below.
            int refCount = 0;
            {
                Branch b = refDist.First();
                IConPoint pnt = b.ConPoint1;
                if (HasStraightConnection(pnt, b.Segment1, pathDist))
                    refCount++;

                b = refDist.Last();
                // Same end convention as in Harmonize: a lone branch ends at ConPoint2.
                pnt = refDist.Count == 1 ? b.ConPoint2 : b.ConPoint1;
                if (HasStraightConnection(pnt, b.Segment2, pathDist))
                    refCount++;
            }

            int pathCount = 0;
            {
                Branch b = pathDist.First();
                IConPoint pnt = b.ConPoint1;
                if (HasStraightConnection(pnt, b.Segment1, refDist))
                    pathCount++;

                b = pathDist.Last();
                pnt = pathDist.Count == 1 ? b.ConPoint2 : b.ConPoint1;
                if (HasStraightConnection(pnt, b.Segment2, refDist))
                    pathCount++;
            }

            if (refCount > pathCount)
                return true;
            if (refCount < pathCount)
                return false;

            return true;
        }

        /// <summary>
        /// True if some segment at conPnt, other than refSegment and not in any branch of
        /// ignorePath, is parallel to refSegment within 1e-05. A null point or segment gives false.
        /// </summary>
        protected bool HasStraightConnection(IConPoint conPnt, ConSegmentM refSegment, List<Branch> ignorePath)
        {
            if (conPnt == null || refSegment == null)
                return false;

            for (int i = 0; i < conPnt.SegmentsCount; i++)
            {
                ConSegmentM seg = conPnt.GetSegmentAt(i);
                if (seg == refSegment || ignorePath.Any(obj => obj.Segments.Contains(seg)))
                    continue;

                if (refSegment.IsParallelTo(seg, 1e-05))
                {
                    // we found a straight connection
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Depth-first enumeration in which each call copies curPath, so sibling recursions do not
        /// share a list. A branch already on the path ends that walk without recording it, so only
        /// walks reaching a point with no further branches land in _paths.
        /// </summary>
        protected void CollectPaths(IConPoint curPnt, Branch refBranch, List<Branch> curPath)
        {
            if (refBranch == null || curPath.Contains(refBranch))
                return;

            List<Branch> path = new List<Branch>();
            path.AddRange(curPath);
            path.Add(refBranch);

            IConPoint nextPnt = refBranch.NextPoint(curPnt);
            List<Branch> nextBranches = _collector.NextBranches(nextPnt, refBranch);
            if (nextBranches.Count == 0)
            {
                _paths.Add(path);
                return;
            }

            foreach (Branch nextBranch in nextBranches)
            {
                CollectPaths(nextPnt, nextBranch, path);
            }
        }

        #endregion

        #region Protected Members

        protected List<List<Branch>> _paths = new List<List<Branch>>();

        #endregion

        #region Branch Collector Helper Class

        /// <summary>
        /// Iterates the connection's segments in walk order and groups them into a new Branch at
        /// each branch start. The first non-empty group becomes ReferenceBranch.
        /// </summary>
        internal class BranchCollector : ConItemIterator
        {
            #region Ctor

            public BranchCollector(ConnectionM connection)
            : base(connection, obj => obj is ConSegmentM, null, false)
            {
                HasCycle = false;
                Branches = new List<Branch>();
            }
            #endregion

            #region Public Virtual Methods

            public bool HasCycle { get; protected set; }
            public Branch ReferenceBranch { get; protected set; }
            public List<Branch> Branches { get; protected set; }

            public void Collect()
            {
                while (!IsDone)
                {
                    _curSegments.Add(Current as ConSegmentM);
                    Next();
                }

                // Flushes the segments gathered after the last branch start, which no callback
                // would otherwise package.
                NextBranch();
            }

            public List<Branch> NextBranches(IConPoint conPnt, Branch refBranch)
            {
                // Excludes refBranch so a walk does not turn straight back along the branch it
                // arrived by.
                return Branches.Where(obj => obj.HasPoint(conPnt) && obj != refBranch).ToList();
            }

            #endregion

            #region Protected Virtual Methods

            //
            // We want to collect the segment series that define the current branch.
            //
            protected List<ConSegmentM> _curSegments = new List<ConSegmentM>();
            protected void NextBranch()
            {
                if (_curSegments.Count != 0)
                {
                    Branch branch = Branch.CreateFrom(_curSegments);
                    if (ReferenceBranch == null)
                        ReferenceBranch = branch;

                    Branches.Add(branch);
                }

                _curSegments.Clear();
            }

            protected override void OnNextBranch(IConPoint startPnt, ConSegmentM branchDir)
            {
                // Each OnNextBranch callback closes the group gathered so far before the new
                // branch's segments arrive.
                NextBranch();
            }

            protected override void OnCycle(IConItem cycleItem)
            {
                // Any cycle callback marks the connection as looped; Harmonize changes nothing
                // without it.
                HasCycle = true;
            }

            #endregion
        }
        #endregion
    }
}
