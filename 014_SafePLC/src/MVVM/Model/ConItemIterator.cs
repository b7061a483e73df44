using System;
using System.Collections.Generic;
using System.Linq;

namespace SafePLC.MVVM.Model {
  /// <summary>
  /// This class provides an iterator for all connecters (connector points and line segments) of a connection.
  /// </summary>
  internal class ConItemIterator {
    /// <summary>
    /// The start point is remembered so that skipFirst can exempt it from the stop criteria.
    /// </summary>
    protected IConItem _startItem;
    protected ConSegmentM _helperItem;

    protected IConItem _curItem;
    protected bool _isSegmentActive;

    protected ConSegmentM _lastSegment;
    protected IConPoint _lastPnt;

    /// <summary>
    /// Maps each segment still to be walked to the point it is entered from. A segment reached a
    /// second time while already pending means the connection loops.
    /// </summary>
    protected Dictionary<ConSegmentM, IConPoint> _pendingSegments = new Dictionary<ConSegmentM, IConPoint>();
    protected List<IConPoint> _visitedJunctions = new List<IConPoint>();

    protected Predicate<IConItem> _itemFilter;
    protected Predicate<IConItem> _stopCriteria;
    protected bool _stopCriteriaSkipFirst;

    /// <summary>
    /// The walk starts at the output connector, otherwise at the first input connector, otherwise
    /// at the temporary start point. With none of these, Current stays null and IsDone is true at
    /// once.
    /// </summary>
    public ConItemIterator(ConnectionM connection, Predicate<IConItem> itemFilter = null, Predicate<IConItem> stopCriteria = null, bool stopCriteriaSkipFirst = false) {
      _itemFilter = itemFilter;
      _stopCriteria = stopCriteria;
      _stopCriteriaSkipFirst = stopCriteriaSkipFirst;

      if (connection.OutputConnector != null)
        Initialize(connection.OutputConnector);
      else if (connection.InputConnectorsCount != 0)
        Initialize(connection.GetInputConnectorAt(0));
      else if (connection.TempStartPoint != null)
        Initialize(connection.TempStartPoint);
    }

    public ConItemIterator(IConPoint conPnt, Predicate<IConItem> itemFilter = null, Predicate<IConItem> stopCriteria = null, bool stopCriteriaSkipFirst = false) {
      _itemFilter = itemFilter;
      _stopCriteria = stopCriteria;
      _stopCriteriaSkipFirst = stopCriteriaSkipFirst;
      Initialize(conPnt);
    }

    public ConItemIterator(IConPoint conPnt, ConSegmentM dir, Predicate<IConItem> itemFilter = null, Predicate<IConItem> stopCriteria = null, bool stopCriteriaSkipFirst = false) {
      _itemFilter = itemFilter;
      _stopCriteria = stopCriteria;
      _stopCriteriaSkipFirst = stopCriteriaSkipFirst;
      Initialize(conPnt, dir);
    }

    public IConItem Current {
      get { return _curItem; }
    }

    /// <summary>
    /// Stops iterating if the connection is iterated completely or if stop conditions are fulfilled.
    /// </summary>
    public bool IsDone {
      // Done when no item is left or the stop criteria match the current item.
      get { return OnIsDone(); }
    }

    /// <summary>
    /// When filtering is active, the iterator returns only connectors that passed the filter. 
    /// </summary>
    public Predicate<IConItem> Filter {
      set { _itemFilter = value; }
    }

    /// <summary>
    /// Example of a stop criteria function for an iterator. Iterating will break at furthers junction of a connection.
    /// </summary>
    /// <param name="item">item to be checked</param>
    /// <returns>shows whether a given item is a junction or not</returns>
    public static bool StopIfJunction(IConItem item) {
      IConPoint pnt = item as IConPoint;
      if (pnt != null && pnt.IsJunction)
        return true;

      return false;
    }

    /// <summary>
    /// Iterates to the next item
    /// </summary>
    public void Next() {
      // Steps until an item passes the filter or the walk ends.
      do {
        //just step to the next item
        OnStep();

      } while (!IsDone && !OnItemFilter(_curItem));
    }

    protected void Initialize(IConPoint conPnt, ConSegmentM dir = null) {
      _startItem = conPnt;
      _curItem = conPnt;
      _helperItem = dir;

      // find first item that freely passes the filter
      while (!IsDone && !OnItemFilter(Current))
        Next();
    }

    /// <summary>
    /// With skipFirst, the start point and the given direction segment never stop the walk, so a
    /// walk that starts on a junction can leave it.
    /// </summary>
    protected virtual bool OnIsDone() {
      if (_curItem == null)
        return true;

      if (_stopCriteria != null) {
        if (_stopCriteriaSkipFirst) {
          if (_startItem != _curItem && _helperItem != _curItem && _stopCriteria(_curItem))
            return true;
        }
        else if (_stopCriteria(_curItem))
          return true;
      }

      return false;
    }

    /// <summary>
    /// To be overriden, checks whether a given item passes the filter implemented by derived classes.
    /// </summary>
    /// <param name="item">item to be filtered</param>
    /// <returns>shows whether a given item passes the filter implemented by derived classes</returns>
    protected virtual bool OnItemFilter(IConItem item) {
      if (_itemFilter != null && !_itemFilter(item))
        return false;
      return true;
    }

    /// <summary>
    /// The first call sets up the walk: with a direction it walks only that segment first; without
    /// one it queues every segment of the start point. Points are reported once each; junctions
    /// queue their other segments, and two-segment points continue straight through.
    /// </summary>
    protected virtual void OnStep() {
      if (_lastPnt == null) {
        _lastPnt = _curItem as IConPoint;
        _lastSegment = _helperItem;

        if (_helperItem != null) {
          _curItem = _helperItem;
          _isSegmentActive = true;
          return;
        }
        else {
          for (int i = 0; i < _lastPnt.SegmentsCount; ++i)
            _pendingSegments.Add(_lastPnt.GetSegmentAt(i), _lastPnt);
          _isSegmentActive = false;
        }
      }

      _curItem = null;

      if (_isSegmentActive) {
        // go to the further point
        _lastPnt = _lastSegment.NextPoint(_lastPnt);
        // A missing end or an already visited junction closes this branch, and the pending queue
        // supplies the next one.
        if (_lastPnt != null && !_visitedJunctions.Contains(_lastPnt)) {
          if (_lastPnt.IsJunction) {
            // if current point is junction, we collect other segments for further
            // iterating
            _visitedJunctions.Add(_lastPnt);
            for (int i = 0; i < _lastPnt.SegmentsCount; ++i) {
              ConSegmentM curSegm = _lastPnt.GetSegmentAt(i);
              if (curSegm != _lastSegment) {
                if (_pendingSegments.ContainsKey(curSegm))
                  OnCycle(curSegm);
                else
                  _pendingSegments.Add(curSegm, _lastPnt);
              }
            }
          }
          _curItem = _lastPnt;
          _isSegmentActive = false;
          return;
        }
        else {
          // This is raised for null ends as well as for revisited junctions.
          OnCycle(_lastPnt);
          if (_pendingSegments.ContainsKey(_lastSegment))
            _pendingSegments.Remove(_lastSegment);
          _lastPnt = null;
        }
      }

      // Points with exactly two segments are passed straight through. The cast assumes such points
      // are ConPointM.
      if (_lastPnt != null && _lastSegment != null && _lastPnt.SegmentsCount == 2) {
        // go over the segment
        _lastSegment = ((ConPointM)_lastPnt).NextSegment(_lastSegment);
        _curItem = _lastSegment;
        _isSegmentActive = true;
        return;
      }

      _lastSegment = null;
      if (_pendingSegments.Count > 0) {
        _lastSegment = _pendingSegments.Keys.First();
        _lastPnt = _pendingSegments[_lastSegment];
        _pendingSegments.Remove(_lastSegment);

        OnNextBranch(_lastPnt, _lastSegment);
      }
      // An empty queue leaves Current null, which ends the walk.
      _curItem = _lastSegment;
      _isSegmentActive = true;
    }

    /// <summary>
    /// To be overriden as an event handler, occures when a new segment branch was found.
    /// </summary>
    /// <param name="startPnt">Junction point or an ending point to be iterated now</param>
    /// <param name="branchDir">Last known not iterated segment</param>
    protected virtual void OnNextBranch(IConPoint startPnt, ConSegmentM branchDir) { }
    /// <summary>
    /// To be overriden as an event handler, occures when an item is about to be iterated second time (for example if connection is connected circularly).
    /// </summary>
    /// <param name="cycleItem">Item thats already been iterated one time and is about to be iterated again</param>
    protected virtual void OnCycle(IConItem cycleItem) { }
  }
}
