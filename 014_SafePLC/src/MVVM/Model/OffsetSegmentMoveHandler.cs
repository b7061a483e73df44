/*
 * Moves the connector end of an offset segment by rebuilding its route. Start saves the
 * connection's style, sets it to transparent and creates a connection creator anchored at the
 * branch point next to the connector. Move passes the shifted position and the highlighted
 * connector to the creator. Finish restores the style and, unless aborted, deletes the old branch
 * and ends the creator on the target. Move and Finish use the fields set in Start.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using SafePLC.MVVM.View.Canvas.Adorners;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.MVVM.Model
{
  internal class OffsetSegmentMoveHandler : ConMoveHandler
  {
    private ConnectionM _connection;
    private ConnectionStyle _conStyle;
    private OffsetSegmentM _offsetSeg;
    private VisualConnectorM _connector;
    private ConnectionCreator _conCreator;

    public OffsetSegmentMoveHandler(ConnectionItemMover owner)
      : base(owner)
    {
    }

    public override bool CanHighlight
    {
      get { return true; }
    }

    public override bool CanHandle(object item)
    {
      return item is OffsetSegmentM;
    }

    public override void Start(object item)
    {
      if (item == null) return;
      _offsetSeg = item as OffsetSegmentM;
      _connector = _offsetSeg.Connector;
      _connection = _offsetSeg.ConnectionM;
      _conStyle = _connection.Style;
      _connection.Style = ConnectionStyle.eTransparent;
      var conMgrM = _connection.Owner;
      // Branch.CreateFrom gives the branch that contains the connector; the point after the
      // connector on that branch anchors the new route.
      var nextPoint = Branch.CreateFrom(_connector).NextPoint(_connector);
      _conCreator = conMgrM.GetCreatorFor(nextPoint, nextPoint.Pos);
      _conCreator.SetCurrentPos(_connector.Pos);
    }

    public override bool Move(object item, Vector delta, ReadOnlyCollection<ISelectionObj> highlightSet)
    {
      IConItem conItem = null;
      if(highlightSet != null)
        conItem = highlightSet.OfType<SafePLC.MVVM.ViewModel.Document.VisualConnectorVM>().Select(obj => obj.ModelAsConnector).FirstOrDefault();
      string msg;
      // The segment's own connector is always accepted; any other connector must pass
      // CanConnectTo.
      if (conItem != _connector
        && conItem != null
        && !ConnectionCreatorV.CanConnectTo(conItem, out msg, _connection, _owner.SheetVM))
      {
        return false;
      }
      _conCreator.SetCurrentPos(_connector.Pos + delta, conItem);
      return conItem != null;
    }

    public override void Finish(object item, bool abort, ReadOnlyCollection<ISelectionObj> highlightSet)
    {
      _connection.Style = _conStyle;
      IConItem conItem = null;
      if (highlightSet != null)
        conItem = highlightSet.OfType<SafePLC.MVVM.ViewModel.Document.VisualConnectorVM>().Select(obj => obj.ModelAsConnector).FirstOrDefault();
      // Releasing over no connector turns the finish into an abort.
      abort |= conItem == null;
      string msg;
      if (!abort
          && conItem != null
          && conItem != _connector
          && !ConnectionCreatorV.CanConnectTo(conItem, out msg, _connection, _owner.SheetVM))
      {
        abort = true;
      }

      using (new ConnectionUpdtSuspender(_connection.Owner))
      {
        if (abort)
          _conCreator.Abort = true;
        else
        {
          // On success the whole original branch is deleted before the creator ends on conItem.
          var branch = Branch.CreateFrom(_connector);
          branch.Segments.ForEach(obj => obj.Delete());
          _conCreator.EndPoint(conItem, new Point());
        }
        // _conCreator is cleared after disposal, so Start must run again before the next Move.
        _conCreator.Dispose();
        _conCreator = null;
      }
      base.Finish(item, abort, highlightSet);
    }
  }
}
