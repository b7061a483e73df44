using System;
using System.Collections.Generic;
using System.Windows;
using SafePLC.Core.UndoFw;

namespace SafePLC.MVVM.Model {
  /// <summary>
  /// This abstract class forms the base for all connection creators.
  /// </summary>
  internal abstract class ConnectionCreator : IDisposable {
    protected readonly double _sensitivity;

    protected ConnectionManagerM _parent;
    protected bool _abort;

    protected ConnectionM _connection;
    protected bool _ownedConnection;
    protected IConPoint _lastPnt;
    protected IConPoint _actPnt;

    /// <summary>
    /// Inititalizes the fields and gets the thickness of the connection line selector.
    /// </summary>
    protected ConnectionCreator(ConnectionManagerM parent) {
      _parent = parent;
      _abort = false;

      // The resource is a pick tolerance in pixels, 7 when it is not found. NextPoint also uses it
      // to ignore clicks that land next to the previous point.
      _sensitivity = Application.Current.TryFindResource("ConnectionLineSelectorThickness") as double? ?? 7d;
    }

    /// <summary>
    /// This method gets the connection contained in the connection creator object.
    /// </summary>
    public ConnectionM ConnectionM {
      get { return _connection; }
    }

    /// <summary>
    /// This method gets or sets whether to abort the creation process.
    /// </summary>
    public bool Abort {
      get { return _abort; }
      set { _abort = value; }
    }

    /// <summary>
    /// Begins drawing of a connection starting at an existing connect point.
    /// </summary>
    /// <param name="conItem">item where the starting position belongs to</param>
    /// <param name="pnt">point to identify the splitting position if the starting item is a line segment</param>
    /// <returns>Operation success/fail indicator</returns>
    public bool StartDrawing(IConItem conItem, Point pnt = default(Point), bool startUndo = true) {
      // The undo command must be opened before any model change so that the whole drawing can be
      // undone as one step.
      if (startUndo)
        SafePLC.Core.UndoFw.Undo.NewUndoCommand("IDS_Undo_Draw_Connection");

      _ownedConnection = false;

      if (conItem is VisualConnectorM) {
        VisualConnectorM sourceDeviceM = (VisualConnectorM)conItem;

        // A connector with no segments needs a new connection. Dispose deletes that connection
        // unless EndPoint has completed and cleared it.
        _ownedConnection = sourceDeviceM.SegmentsCount == 0;
        if (_ownedConnection)
          _connection = new ConnectionM(_parent);

        _lastPnt = sourceDeviceM.GetOffsetPointM(_connection);
      }
      else if (conItem is ConSegmentM) {
        _lastPnt = ((ConSegmentM)conItem).SplitAt(pnt);
      }
      else if (conItem is IConPoint) {
        _lastPnt = (IConPoint)conItem;
      }

      // This overrides the connection chosen above with the item's own one; a new connection
      // reaches here only if the connector's ConnectionM returns it.
      _connection = conItem.ConnectionM;
      if (_connection == null)
        return false;
      // Preview marks the connection as still being drawn; EndPoint and Dispose reset it.
      _connection.IsPreview = true;


      if (!SetCurrentPos(_lastPnt.Pos, null, true))
        return false;

      _parent.OnChanged(_connection);
      return true;
    }

    /// <summary>
    /// Changes the position of the last point.
    /// </summary>
    /// <param name="pnt">new position of the last point</param>
    /// <param name="conItem">connecter item that belongs to the last point position</param>
    /// <param name="checkCanConnect">flag that shows whether to check if it is allowed to connect the connection to the given item</param>
    /// <returns>Operation success/fail indicator</returns>
    public bool SetCurrentPos(Point pnt, IConItem conItem = null, bool checkCanConnect = true) {
      bool ret = true;

      if (conItem != null) {
        // A connector that is not allowed is ignored, but the point still moves and the call
        // reports false.
        if (checkCanConnect && !CanConnectTo(conItem)) {
          ret = false; //it can be an error - connection will go over the interlocked area
          conItem = null; //ignore the connector if it is not last
        }
      }

      if (!OnCurrentPos(pnt, conItem))
        return false;

      // While hovering over a connectable item the active point becomes a RubberbandPointM, and it
      // goes back to a ConPointM when the item is left, so hover state is carried by the point
      // type.
      if (_actPnt != null) {
        // switch dynamic point
        IConPoint dynPnt = null;
        if (conItem != null && !(_actPnt is RubberbandPointM))
          dynPnt = new RubberbandPointM(_actPnt.Pos);
        else if (conItem == null && _actPnt is RubberbandPointM)
          dynPnt = new ConPointM(_actPnt.Pos);

        if (dynPnt != null) {
          ConSegmentM seg = _actPnt.GetSegmentAt(0);
          seg.DisconnectFrom(_actPnt);
          seg.ConnectTo(dynPnt);

          _actPnt = dynPnt;
        }
      }

      return ret;
    }

    /// <summary>
    /// Goes back to the last point created, clears the current one.
    /// </summary>
    public void PreviousPoint() {
      if (_lastPnt is OffsetPointM)
        return;
      OnPreviousPoint();
    }

    /// <summary>
    /// Finishes the current point and creates a new one (if the last point and the current point are on the same position - they will be joined together).
    /// </summary>
    /// <param name="pnt">position to be set for the current point</param>
    /// <returns>Operation success/fail indicator</returns>
    public bool NextPoint(Point pnt) {
      if (!SetCurrentPos(pnt, null, true))
        return false;

      // A click less than _sensitivity from the last point in both X and Y counts as success but
      // adds no point.
      if (Math.Abs(_lastPnt.Pos.X - _actPnt.Pos.X) < _sensitivity) {
        if (Math.Abs(_lastPnt.Pos.Y - _actPnt.Pos.Y) < _sensitivity)
          return true;
      }

      // Likewise for clicks on the connector that owns the offset start point.
      if (_lastPnt is OffsetPointM) {
        Point destXY = ((OffsetPointM)_lastPnt).OffsetSegmentM.Connector.Pos;
        if (Math.Abs(destXY.X - _actPnt.Pos.X) < _sensitivity) {
          if (Math.Abs(destXY.Y - _actPnt.Pos.Y) < _sensitivity)
            return true;
        }
      }

      if (!OnNextPoint(pnt))
        return false;

      return SetCurrentPos(pnt, null, true);
    }

    /// <summary>
    /// Checks whether it is allowed to connect the connection to a given item using the connection manager.
    /// </summary>
    /// <param name="conItem">Connecter item to be checked</param>
    /// <returns>Flag that shows whether it is allowed to connect the connection to the given item</returns>
    public bool CanConnectTo(IConItem conItem) {
      if (!_connection.CanConnectTo(conItem))
        return false;

      return true;
    }

    /// <summary>
    /// Finishes the normal connection phase.
    /// </summary>
    /// <param name="conItem">Connecter item to be set as the last point</param>
    /// <param name="pnt">Position of connecter item in the connection space</param>
    public void EndPoint(IConItem conItem, Point pnt = default(Point)) {
      if (conItem == null)
        return;
      // Taken before the conversion: a target that already has a connection keeps that connection,
      // and this drawing is merged into it.
      ConnectionM oldCon = conItem.ConnectionM;

      if (conItem is VisualConnectorM)
        conItem = ((VisualConnectorM)conItem).GetOffsetPointM(_connection);
      else if (conItem is ConSegmentM) {
        conItem = OnSplitSegment((ConSegmentM)conItem, pnt);
      }

      IConPoint endPnt = conItem as IConPoint;
      if (endPnt == null)
        throw new Exception("Unexpected end point!");

      if (!OnEndPoint(endPnt))
        throw new Exception("Can't finish the connection!");

      if (_actPnt != null) {
        _actPnt.ConnectTo(endPnt);
        _actPnt = null;
      }

      // Dropping into empty space keeps the drawn connection; joining an existing one removes the
      // drawn connection after harmonizing.
      ConnectionM newCon = oldCon;
      if (oldCon == null) {
        newCon = _connection;
        _connection.IsPreview = false;

        _connection = null;
      }
      newCon.IsPreview = false;
      Harmonizer.Singleton.Harmonize(newCon);

      if (newCon != _connection && _connection != null) {
        _parent.Remove(_connection);
        _connection = null;
      }
      OnFinishConnection();
    }

    /// <summary>
    /// Changes the position of the current point; implemented by child classes.
    /// </summary>
    protected abstract bool OnCurrentPos(Point pnt, IConItem conItem);

    /// <summary>
    /// Splits a line segment at a given position; implemented by child classes.
    /// </summary>
    protected abstract IConPoint OnSplitSegment(ConSegmentM segment, Point pnt);

    /// <summary>
    /// This function SHALL be overriden in child classes, to perform an action after the previous point is selected.
    /// </summary>
    protected virtual void OnPreviousPoint() {
      // Deletes segments from the active point back to the last fixed point, then one more segment
      // behind it, so the previous fixed point becomes the moving end again. Expects one segment
      // on each point it visits.
      Point pntPos = _actPnt.Pos;

      IConPoint newActPnt = _actPnt;
      _actPnt = null;

      do {
        // delete segment
        ConSegmentM connSegm = newActPnt.GetSegmentAt(0);
        newActPnt = connSegm.NextPoint(newActPnt);

        connSegm.Delete();
      }
      while (newActPnt != _lastPnt);

      ConSegmentM segmentM = _lastPnt.GetSegmentAt(0);
      _lastPnt = segmentM.NextPoint(_lastPnt);

      segmentM.Delete();

      SetCurrentPos(pntPos, null, true);
    }

    /// <summary>
    /// This function SHALL be overriden in child classes, to perform an action after the next point is selected.
    /// </summary>
    protected virtual bool OnNextPoint(Point pnt) {
      // The active point becomes fixed; OnCurrentPos makes the next active point.
      _lastPnt = _actPnt;
      _actPnt = null;

      return true;
    }

    /// <summary>
    /// This function SHALL be overriden in child classes, to perform an action after the last point is selected.
    /// </summary>
    /// <param name="conPnt">last point to be set</param>
    protected virtual bool OnEndPoint(IConPoint conPnt) {
      return true;
    }

    /// <summary>
    /// Resets the last and the current point after the connection is finished.
    /// </summary>
    protected virtual void OnFinishConnection() {
      _lastPnt = null;
      _actPnt = null;
    }

    /// <summary>
    /// This class member disposes internal members of the connection creator like lastPnt, actPnt, the implicitly used connection and others.
    /// </summary>
    public void Dispose() {
      // An owned connection that is not finished is deleted as a whole. On an aborted non-owned
      // connection, segments are removed back from the active point until a point with two or more
      // segments, so the existing line stays.
      if (_connection != null) {
        if (_ownedConnection) {
          _connection.Delete();
          _connection = null;
        }
        else if (_abort) {
          // break created connection 
          IConPoint junction = _actPnt;
          while (junction.SegmentsCount < 2) {
            ConSegmentM conSegm = junction.GetSegmentAt(0);
            junction = conSegm.NextPoint(junction);

            conSegm.Delete();
          }

          Harmonizer.Singleton.Harmonize(_connection);
        }
      }

      if (_connection != null)
        _connection.IsPreview = false;
      _lastPnt = null;
      _actPnt = null;
    }
  } // end of ConnectionCreator class definition
} // end of SafePLC.MVVM.Model namespace definition
