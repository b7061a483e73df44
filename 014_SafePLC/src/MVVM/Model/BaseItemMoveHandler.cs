/*
 * Drag handler for selected visual elements that carry connectors with connections. Start gathers
 * those connectors and sorts their connections. A connection whose every endpoint connector is
 * selected is translated whole; otherwise a subclass-built helper reshapes only the part near the
 * moved connector. Move applies the drag delta to both groups. Finish audits the touched
 * connections, harmonizes the partially moved ones and records undo before clearing the lists, so
 * Start must precede Move and Finish in each drag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SafePLC.MVVM.ViewModel.Document.Base;
using System.Collections.ObjectModel;

namespace SafePLC.MVVM.Model
{
    internal abstract class BaseItemMoveHandler : ConMoveHandler
    {
        #region Public Abstract Methods

        /// <summary>
        /// Returns null when no helper applies; such a connector is then left alone during the
        /// drag.
        /// </summary>
        protected abstract BaseConnectorMoveHelper OnBuildHelper(VisualConnectorM connector);

        #endregion

        #region Public Virtual Methods

        public override bool CanHandle(object item)
        {
            // Only an exact List<VisualElementM> is accepted; a derived list type fails the
            // GetType comparison.
            if (item == null || item.GetType() != typeof(List<VisualElementM>))
                return false;

            foreach (VisualElementM elem in (List<VisualElementM>)item)
            {
                List<ObjectM> connectorList = new List<ObjectM>();
                elem.GetAllDescendants(connectorList, obj => obj is VisualConnectorM);
                // One element with a connected connector anywhere among its descendants is enough.
                if (connectorList.OfType<VisualConnectorM>().Any(iterCon => iterCon.ConnectionM != null))
                    return true;
            }

            return false;
        }

        public override void Start(object item)
        {
            if (item == null)
                return;

            List<VisualElementM> elemList = (List<VisualElementM>)item;
            _connectors.Clear();
            foreach (VisualElementM elem in elemList)
            {
                List<ObjectM> connectorList = new List<ObjectM>();
                elem.GetAllDescendants(connectorList, obj => obj is VisualConnectorM);
                _connectors.AddRange(connectorList.OfType<VisualConnectorM>().Where(iterCon => iterCon.ConnectionM != null));
            }

            _partialConnectors.Clear();
            _fullConnections.Clear();
            foreach (VisualConnectorM conn in _connectors)
            {
                // connCount is the number of endpoints of the connection, and counter is how many
                // of those connectors are being moved. Example: two inputs and an output give 3;
                // if all three are selected, counter is 3 and the connection moves rigidly.
                int connCount = conn.ConnectionM.InputConnectorsCount;
                if (conn.ConnectionM.OutputConnector != null)
                    connCount++;

                int counter = 0;
                if (_connectors.Contains(conn.ConnectionM.OutputConnector))
                    counter++;
                for (int i = 0; i < conn.ConnectionM.InputConnectorsCount; i++)
                {
                    if (_connectors.Contains(conn.ConnectionM.GetInputConnectorAt(i)))
                        counter++;
                }

                if (counter == connCount)
                {
                    // Several selected connectors can share a connection, so it is added once.
                    if (!_fullConnections.Contains(conn.ConnectionM))
                        _fullConnections.Add(conn.ConnectionM);
                    continue;
                }

                BaseConnectorMoveHelper helper = OnBuildHelper(conn);
                if (helper != null)
                    _partialConnectors.Add(helper);
            }
        }

        public override bool Move(object item, Vector delta, ReadOnlyCollection<ISelectionObj> highlightSet)
        {
            
            // Full connections get the raw delta on every point, so their shape is unchanged;
            // partial ones are reshaped by their helpers.
            _partialConnectors.ForEach(iter => iter.Move(delta));
            foreach (ConnectionM conn in _fullConnections)
            {
                conn.ConPoints.ForEach(iterPnt => iterPnt.Pos += delta);
            }

            return true;
        }

        public override void Finish(object item, bool abort, ReadOnlyCollection<ISelectionObj> highlightSet)
        {
            // Distinct keeps a connection touched by several helpers from being audited and
            // harmonized more than once.
            List<ConnectionM> modifiedConnections = _partialConnectors
                .Where(iter => iter.Connector.ConnectionM != null)
                .Select(iter => iter.Connector.ConnectionM)
                .Distinct()
                .ToList();
            modifiedConnections.ForEach(obj => obj.Audit());
            foreach (ConnectionM conn in modifiedConnections)
            {
                Harmonizer.Singleton.Harmonize(conn);
                conn.RecordUndoEvent();
            }

            // Fully moved connections were only translated, so they are audited and recorded
            // without harmonizing.
            _fullConnections.ForEach(iter => iter.Audit());
            _fullConnections.ForEach(iter => iter.RecordUndoEvent());

            // The lists are cleared before the base call so the next drag starts from empty state.
            _connectors.Clear();
            _partialConnectors.Clear();
            _fullConnections.Clear();

            base.Finish(item, abort, highlightSet);
        }

        public override void RecordPos(object item)
        {
            if (_connectors.Count != 0)
            {
                // Only the first collected connector's position is stored; with no connectors
                // nothing is recorded.
                _recordedPos = _connectors.First().Pos;
                _isPosRecorded = true;
            }
        }

        #endregion

        #region Ctor

        protected BaseItemMoveHandler()
            : base(null) // this is an abstract class
        {
        }
        #endregion

        #region Protected Members

        protected List<VisualConnectorM> _connectors = new List<VisualConnectorM>();
        protected List<BaseConnectorMoveHelper> _partialConnectors = new List<BaseConnectorMoveHelper>();
        protected List<ConnectionM> _fullConnections = new List<ConnectionM>();
        #endregion
    }
}
