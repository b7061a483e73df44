using System;

namespace SafePLC.MVVM.Model {
  /// <summary>
  /// This class represents an iterator used for iterating over all connector points in a connection.
  /// </summary>
  internal class ConPntIter : ConItemIterator {
    /// <summary>
    /// This class represents an iterator used for iterating over all connector points in a connection.
    /// </summary>
    public ConPntIter(ConnectionM connection, Predicate<IConItem> itemFilter = null, Predicate<IConItem> stopCriteria = null, bool stopCriteriaSkipFirst = false)
      : base(connection, itemFilter, stopCriteria, stopCriteriaSkipFirst) { }
    /// <summary>
    /// This class represents an iterator used for iterating over all connector points attached to a given connector.
    /// </summary>
    public ConPntIter(IConPoint conPnt, Predicate<IConItem> itemFilter = null, Predicate<IConItem> stopCriteria = null, bool stopCriteriaSkipFirst = false)
      : base(conPnt, itemFilter, stopCriteria, stopCriteriaSkipFirst) { }
    /// <summary>
    /// This class represents an iterator used for iterating over all connector points attached to a given connector.
    /// </summary>
    public ConPntIter(IConPoint conPnt, ConSegmentM dir, Predicate<IConItem> itemFilter = null, Predicate<IConItem> stopCriteria = null, bool stopCriteriaSkipFirst = false) 
      : base(conPnt, dir, itemFilter, stopCriteria, stopCriteriaSkipFirst) { }


    /// <summary>
    /// Gets the current connector point.
    /// </summary>
    public IConPoint CurrentPoint {
      // The cast holds because OnItemFilter only lets points through.
      get { return (IConPoint)Current; }
    }

    /// <summary>
    /// Checks whether a given item is a point.
    /// </summary>
    /// <param name="item">item to be checked</param>
    /// <returns>true if item is a point, false otherwise</returns>
    protected override bool OnItemFilter(IConItem item) {
      // Applies the point type check before any user filter, so user filters only ever see points.
      if (!(item is IConPoint))
        return false;
      return base.OnItemFilter(item);
    }
  }
}
