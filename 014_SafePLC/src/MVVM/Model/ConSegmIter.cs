using System;

namespace SafePLC.MVVM.Model {
  /// <summary>
  /// This class represents an iterator used for iterating over all line segments in a connection.
  /// </summary>
  internal class ConSegmIter : ConItemIterator {
    /// <summary>
    /// This class represents an iterator used for iterating over all line segments in a connection.
    /// </summary>
    public ConSegmIter(ConnectionM connection, Predicate<IConItem> itemFilter = null, Predicate<IConItem> stopCriteria = null, bool stopCriteriaSkipFirst = false)
      : base(connection, itemFilter, stopCriteria, stopCriteriaSkipFirst) { }
    /// <summary>
    /// This class represents an iterator used for iterating over all line segments attached to a given connector.
    /// </summary>
    public ConSegmIter(IConPoint conPnt, Predicate<IConItem> itemFilter = null, Predicate<IConItem> stopCriteria = null, bool stopCriteriaSkipFirst = false)
      : base(conPnt, itemFilter, stopCriteria, stopCriteriaSkipFirst) { }
    /// <summary>
    /// This class represents an iterator used for iterating over all line segments attached to a given connector.
    /// </summary>
    public ConSegmIter(IConPoint conPnt, ConSegmentM dir, Predicate<IConItem> itemFilter = null, Predicate<IConItem> stopCriteria = null, bool stopCriteriaSkipFirst = false)
      : base(conPnt, dir, itemFilter, stopCriteria, stopCriteriaSkipFirst) { }

    /// <summary>
    /// Gets the current line segment.
    /// </summary>
    public ConSegmentM CurrentSegment {
      // The cast holds because OnItemFilter only lets segments through.
      get { return (ConSegmentM)Current; }
    }

    /// <summary>
    /// Checks whether a given item is a line segment.
    /// </summary>
    /// <param name="item">item to be checked</param>
    /// <returns>true if item is a line segment, false otherwise</returns>
    protected override bool OnItemFilter(IConItem item) {
      // Applies the segment type check before any user filter, so user filters only ever see
      // segments.
      if (!(item is ConSegmentM))
        return false;

      return base.OnItemFilter(item);
    }
  }
}
