using System;
using System.Collections.Generic;

namespace SafePLC.MVVM.Model {
  /// <summary>
  /// This class provides collectiong all connecters (connector points and line segments) of a connection.
  /// </summary>
  internal class ConItemCollector {
    /// <summary>
    /// Only one of the two sources is set; a collector built from a connection ignores any point.
    /// </summary>
    protected ConnectionM _connection;
    protected IConPoint _conPnt;
    protected ConSegmentM _dir;

    protected Predicate<IConItem> _itemFilter;
    protected Predicate<IConItem> _stopCriteria;
    protected bool _stopCriteriaSkipFirst;

    /// <summary>
    /// Collects the items of a whole connection.
    /// </summary>
    public ConItemCollector(ConnectionM connection) {
      _connection = connection;
    }

    /// <summary>
    /// Collects the items starting at a given connector point, optionally in a given direction.
    /// </summary>
    public ConItemCollector(IConPoint conPnt, ConSegmentM dir = null) {
      _conPnt = conPnt;
      _dir = dir;
    }

    public Predicate<IConItem> Filter {
      set { _itemFilter = value; }
    }
 
    public void SetStopCriteria(Predicate<IConItem> criteria, bool skipFirst = false) {
      _stopCriteria = criteria;
      _stopCriteriaSkipFirst = skipFirst;
    }

    /// <summary>
    /// Collects all items.
    /// </summary>
    public List<IConItem> Collect() {
      // Gathers into a list every item the iterator returns, with the same filter and stop rules.
      // If neither source is set the list is empty.
      List<IConItem> iterItems = new List<IConItem>();

      ConItemIterator iter = null;
      if (_connection != null)
        iter = new ConItemIterator(_connection, _itemFilter, _stopCriteria, _stopCriteriaSkipFirst);
      else if (_conPnt != null)
        iter = new ConItemIterator(_conPnt, _dir, _itemFilter, _stopCriteria, _stopCriteriaSkipFirst);
      else
        return iterItems;

      for (; !iter.IsDone; iter.Next())
        iterItems.Add(iter.Current);

      return iterItems;
    }
  }
}
