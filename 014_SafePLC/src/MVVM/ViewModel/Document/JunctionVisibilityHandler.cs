/*
 * Decides which connection junctions are drawn. For each junction it counts the valid, visible
 * segments that start or end exactly at the junction's position and sets IsVisible from that
 * count: rubberband junctions are always shown, three or more segments show it, exactly two show
 * it only for a redundant ConPointM, and fewer hide it. Segment end points are cached so each
 * segment's positions are read once per update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SafePLC.MVVM.Model;

namespace SafePLC.MVVM.ViewModel.Document
{
    class JunctionVisibilityHandler
    {
        /// <summary>
        /// Both sources are delegates called on each update, so every run sees the current
        /// junctions and segments.
        /// </summary>
        private readonly Func<IEnumerable<ConJunctionVM>> _junctions;
        private readonly Func<IEnumerable<ConSegmentVM>> _segments;

        public JunctionVisibilityHandler(
            Func<IEnumerable<ConJunctionVM>> junctions,
            Func<IEnumerable<ConSegmentVM>> segments
        )
        {
            _junctions = junctions;
            _segments = segments;
        }

        public void UpdateJunctionsVisibility()
        {
            IEnumerable<ConJunctionVM> junctions = _junctions();
            IEnumerable<ConSegmentVM> segments = _segments();

            foreach (var kv in GetSegmentsMapping(junctions, segments))
            {
                ConJunctionVM junction = kv.Key;
                SegmentsCountInfo segmentsCountInfo = kv.Value;

                if (junction.IsRubberband)
                {
                    junction.IsVisible = true;
                    continue;
                }

                UpdateJunctionVisibility(junction, segmentsCountInfo);
            }
        }

        private static IDictionary<ConJunctionVM, SegmentsCountInfo> GetSegmentsMapping(
            IEnumerable<ConJunctionVM> junctions,
            IEnumerable<ConSegmentVM> segments)
        {
            // The filter is a deferred query, so it is re-run every time the cache enumerates
            // segments; only the end points are cached.
            IEnumerable<ConSegmentVM> validSegments = segments.Where(x => x.IsValid && x.IsVisible);

            var positionsCache = new SegmentPositionsCache(validSegments);

            // Each junction must be distinct, or ToDictionary throws on the duplicate key.
            return junctions.ToDictionary(
                x => x,
                x => GetSegmentsCountInfo(positionsCache, x.ModelAsIConPoint.Pos)
            );
        }

        private static void UpdateJunctionVisibility(ConItemVM junction, SegmentsCountInfo segmentsCountInfo)
        {
            switch (segmentsCountInfo)
            {
                case SegmentsCountInfo.GreaterThanTwo:
                    junction.IsVisible = true;
                    break;
                case SegmentsCountInfo.EqualToTwo:
                    // A plain pass-through point with two segments is hidden unless its model is a
                    // ConPointM marked redundant.
                    var redundantPoint = junction.Model as ConPointM;
                    if (redundantPoint != null && redundantPoint.IsRedundant)
                    {
                        junction.IsVisible = true;
                        break;
                    }

                    junction.IsVisible = false;
                    break;
                case SegmentsCountInfo.LessThanTwo:
                    junction.IsVisible = false;
                    break;
            }
        }

        /// <summary>
        /// Counting stops at three because the result only distinguishes fewer than two, two and
        /// more than two. Example: a junction at (10,10) with segments (0,10)-(10,10),
        /// (10,10)-(10,20) and (10,10)-(20,10) reaches three and returns GreaterThanTwo. A segment
        /// with both ends on the junction counts once, and points must be exactly equal.
        /// </summary>
        private static SegmentsCountInfo GetSegmentsCountInfo(
            SegmentPositionsCache positionsCache,
            Point junctionPoint)
        {
            int segmentsRepeatsCount = 0;

            foreach (SegmentPositionsCache.SegmentPosition segmentPosition in positionsCache.GetSegmentPositions())
            {
                if (segmentPosition.StartPoint == junctionPoint || segmentPosition.EndPoint == junctionPoint)
                    segmentsRepeatsCount++;

                if (segmentsRepeatsCount == 3)
                    break;
            }

            if (segmentsRepeatsCount < 2)
                return SegmentsCountInfo.LessThanTwo;
            if (segmentsRepeatsCount == 2)
                return SegmentsCountInfo.EqualToTwo;

            return SegmentsCountInfo.GreaterThanTwo;
        }

        private enum SegmentsCountInfo
        {
            GreaterThanTwo,
            EqualToTwo,
            LessThanTwo
        }

        /// <summary>
        /// Enumerated once per junction; the first pass over a segment stores its start and end
        /// points and later passes reuse them. An early break leaves later segments uncached until
        /// a later junction reaches them.
        /// </summary>
        private class SegmentPositionsCache
        {
            private readonly IEnumerable<ConSegmentVM> _segments;
            private readonly IDictionary<ConSegmentVM, SegmentPosition> _cache;

            public SegmentPositionsCache(IEnumerable<ConSegmentVM> segments)
            {
                _segments = segments;
                _cache = new Dictionary<ConSegmentVM, SegmentPosition>();
            }

            public IEnumerable<SegmentPosition> GetSegmentPositions()
            {
                foreach (ConSegmentVM segment in _segments)
                {
                    SegmentPosition cachedItem;
                    if (_cache.TryGetValue(segment, out cachedItem))
                    {
                        yield return cachedItem;
                        continue;
                    }

                    var segmentPosition = new SegmentPosition
                    {
                        StartPoint = segment.StartPnt,
                        EndPoint = segment.EndPnt
                    };

                    _cache.Add(segment, segmentPosition);
                    yield return segmentPosition;
                }
            }

            public struct SegmentPosition
            {
                public Point StartPoint { get; set; }

                public Point EndPoint { get; set; }
            }
        }
    }
}
