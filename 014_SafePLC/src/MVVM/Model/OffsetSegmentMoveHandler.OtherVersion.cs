/*
 * Drag handler for the offset segment of a connection. Start hides the connection by switching its
 * style to transparent and opens a connection creator from the branch point next to the segment's
 * connector. Move feeds the dragged position and any highlighted connector to that creator. Finish
 * restores the style and either aborts the creator or deletes the original branch and ends the new
 * route on the highlighted connector. Start must run before Move and Finish, because they use the
 * fields it sets.
 */
using System.Linq;
using SafePLC.MVVM.View.Canvas.Adorners;


namespace SafePLC.MVVM.Model
{
    internal class OffsetSegmentMoveHandler : ConMoveHandler
    {
        private ConnectionM _connection;
        private ConnectionStyle _conStyle;
        private OffsetSegmentM _offsetSeg;
        private VisualConnectorM _connector;
        private ConnectionCreator _conCreator;

        public OffsetSegmentMoveHandler(ConnectionItemMover owner) : base(owner)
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
            _offsetSeg = item as OffsetSegmentM;
            _connector = _offsetSeg.Connector;
            _connection = _offsetSeg.ConnectionM;
            _conStyle = _connection.Style;
            // The original style is kept in _conStyle so that Finish can restore it whatever the
            // outcome.
            _connection.Style = ConnectionStyle.eTransparent;
            var conManager = _connection.Owner;

            // The creator is anchored at the branch point that follows the connector, and its
            // current end is placed on the connector itself.
            var branch = Branch.CreateFrom(_connector);
            var nextPnt = branch.NextPoint(_connector);
            _conCreator = conManager.GetCreatorFor(nextPnt, nextPnt.Pos, false);
            _conCreator.SetCurrentPos(_connector.Pos, null, true);
        }

        public override bool Move(object item, System.Windows.Vector delta, System.Collections.ObjectModel.ReadOnlyCollection<SafePLC.MVVM.ViewModel.Document.Base.ISelectionObj> highlightSet)
        {
            IConItem conItem = null;

            // Only the first highlighted item that is a VisualConnectorVM counts as the target.
            if (highlightSet != null)
                conItem = highlightSet.OfType<SafePLC.MVVM.ViewModel.Document.VisualConnectorVM>().Select(obj => obj.ModelAsConnector).FirstOrDefault();

            var equalsWithConnectedObj = conItem == _connector;
            string msg;

            // Dropping back on the segment's own connector skips the connectability check; any
            // other target must pass CanConnectTo, or the move is refused.
            if (!equalsWithConnectedObj && conItem != null && !ConnectionCreatorV.CanConnectTo(conItem, out msg, _connection, _owner.SheetVM))
                return false;

            _conCreator.SetCurrentPos(_connector.Pos + delta, conItem, false);
            // True only while a connector is highlighted.
            return conItem != null;
        }

        public override void Finish(object item, bool abort, System.Collections.ObjectModel.ReadOnlyCollection<SafePLC.MVVM.ViewModel.Document.Base.ISelectionObj> highlightSet)
        {
            // retour au style original
            _connection.Style = _conStyle;

            IConItem conItem = null;
            if (highlightSet != null)
                conItem = highlightSet.OfType<SafePLC.MVVM.ViewModel.Document.VisualConnectorVM>().Select(obj => obj.ModelAsConnector).FirstOrDefault();

            // With no highlighted connector there is nothing to attach to, so the drag is aborted.
            abort |= conItem == null;

            string msg;
            if (!abort)
            {
                if (conItem != null && conItem != _connector && !ConnectionCreatorV.CanConnectTo(conItem, out msg, _connection, _owner.SheetVM))
                {
                    abort = true;
                }
            }

            // Deleting the old branch and completing the new route both happen inside one
            // ConnectionUpdtSuspender scope.
            using (new ConnectionUpdtSuspender(_connection.Owner))
            {
                if (abort)
                {
                    _conCreator.Abort = true;
                }
                else
                {
                    Branch orgBranch = Branch.CreateFrom(_connector);
                    orgBranch.Segments.ForEach(obj => obj.Delete());

                    _conCreator.EndPoint(conItem);
                }

                // The creator is disposed and cleared on both paths, so each drag needs a new
                // Start.
                _conCreator.Dispose();
                _conCreator = null;
            }

            base.Finish(item, abort, highlightSet);
        }
    }
}
