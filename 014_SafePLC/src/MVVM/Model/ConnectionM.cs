/*
 * Models one connection net: an optional output connector, a list of input connectors, and the
 * segments and points reached from them. Segments, junctions and points are not stored here; each
 * list property walks the net again with ConItemCollector or ConSegmIter on every access. A
 * ConnectionManagerM owns the connection, and Delete removes it from that owner. Most setters and
 * mutators pass !ConnectionUpdtSuspender.SuspendUpdate to SetField or test it before raising a
 * change, so they notify differently while a suspension scope is open. RecordUndoEvent records an
 * undo entry that later sets RaisePropertyChangedForUndoProperty, which raises FullRefresh.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using SafePLC.Core;
using SafePLC.Core.UndoFw;

namespace SafePLC.MVVM.Model
{
    [DebuggerDisplay("[ConnectionM] id={_id}")]
    [DataContract]
    class ConnectionM : Root, IConPointSet
    {
        #region member variables
        /// <summary>
        /// Shared by all instances and not serialized. Each construction, deserialization and clone
        /// takes the next value, so ids start at 1 and only increase while the process runs.
        /// </summary>
        private static int _idGenerator = 1;
        [DataMember]
        private ConnectionManagerM _owner;
        [DataMember]
        private VisualConnectorM _output;
        [DataMember]
        private UndoObservableCollection<VisualConnectorM> _inputs = new UndoObservableCollection<VisualConnectorM>(true, false);
        [DataMember]
        private ConnectionStyle _style;
        [DataMember]
        private bool _hideJunction;
        [DataMember]
        private string _conTypeOverride;
        /// <summary>
        /// RecordUndoEvent registers this name, and RaisePropertyChangedForUndoProperty compares
        /// incoming values against it.
        /// </summary>
        private const string _connectionUndoEvent = "ConnectionUndoEvent";
        
        bool _preview;
        // If this connection is not owned by the ConnectionManager, ie while drawing, this is the start point.
        IConPoint _tmpStartPoint;
        /// <summary>
        /// Not a DataMember, so OnDeserializing assigns a fresh value instead of restoring the
        /// saved one.
        /// </summary>
        int _id;
        #endregion

        #region constructors
        public ConnectionM(ConnectionManagerM owner = null)
        {
            _owner = owner;
            _style = ConnectionStyle.eDefault;
            _id = _idGenerator++;
        }
        #endregion
        
        #region public properties

        public ConnectionManagerM Owner
        {
            get
            {
                return _owner;
            }
            set
            {
                // While any ConnectionUpdtSuspender is alive, the last argument to SetField is
                // false.
                SetField(ref _owner, value, "_owner", !ConnectionUpdtSuspender.SuspendUpdate);
            }
        }
        public ConnectionStyle Style
        {
            get { return _style; }
            set { SetField(ref _style, value, "_style", !ConnectionUpdtSuspender.SuspendUpdate); }
        }
        public bool HideJunction
        {
            get { return _hideJunction; }
            set { SetField(ref _hideJunction, value, "_hideJunction", !ConnectionUpdtSuspender.SuspendUpdate); }
        }
        public string ConTypeOverride
        {
            get { return _conTypeOverride; }
            set { SetField(ref _conTypeOverride, value, "_conTypeOverride", !ConnectionUpdtSuspender.SuspendUpdate); }
        }
        public VisualConnectorM OutputConnector
        {
            get { return _output; }
            set { SetField(ref _output, value, "_output", !ConnectionUpdtSuspender.SuspendUpdate); }
        }
        public IConPoint TempStartPoint
        {
            // Passes true even while updates are suspended, unlike the other setters.
            set { SetField(ref _tmpStartPoint, value, "_tmpStartPoint", true); }
            get { return _tmpStartPoint; }
        }
        public bool IsPreview
        {
            get { return _preview; }
            set { SetField(ref _preview, value, "_preview", !ConnectionUpdtSuspender.SuspendUpdate); }
        }
        public int Id 
        { 
            get 
            { 
                return _id; 
            } 
        }
        /// <summary>
        /// Counts the segments by iterating the whole net on every read, so a loop that reads this
        /// repeatedly walks the net each time.
        /// </summary>
        public int SegmentsCount
        {
            get
            {
                int count = 0;
                ConSegmIter iter = new ConSegmIter(this, null, null, false);
                while (!iter.IsDone)
                {
                    count++;
                    iter.Next();
                }
                return count;
            }
        }
        /// <summary>
        /// Counts inputs only; the output connector is not included.
        /// </summary>
        public int InputConnectorsCount { get { return _inputs.Count; } }
        /// <summary>
        /// Returns the list of segments visible on the connection.
        /// </summary>
        public List<ConSegmentM> Segments
        {            
            get
            {
                // Builds a new list on each access. Callers that change segments, such as Delete,
                // take a snapshot first.
                ConItemCollector icc = new ConItemCollector(this);
                icc.Filter = (IConItem obj) => obj is ConSegmentM;
                return icc.Collect().OfType<ConSegmentM>().ToList();
            }
        } 
        /// <summary>
        /// Returns the list of junction points of the connection.
        /// </summary>
        public List<IConPoint> Junctions
        {            
            get
            {
                ConItemCollector icc = new ConItemCollector(this);
                icc.Filter = (IConItem obj) => obj is IConPoint && ((IConPoint)obj).IsJunction;
                return icc.Collect().OfType<IConPoint>().ToList();
            }
        } 
        public List<IConPoint> VisiblePoints
        {
            get
            {
                if (HideJunction)
                {
                    return new List<IConPoint>();
                }
                ConItemCollector icc = new ConItemCollector(this);
                // The && operators bind tighter than ||. A point passes if it is a
                // RubberbandPointM, a junction ConPointM, or, only when not a preview, a redundant
                // ConPointM.
                icc.Filter = (IConItem obj) => obj is RubberbandPointM || obj is ConPointM && ((ConPointM)obj).IsJunction ||
                    (!IsPreview && obj is ConPointM && ((ConPointM)obj).IsRedundant);
                
                return icc.Collect().OfType<IConPoint>().ToList();
            }
        }
        public List<IConPoint> ConPoints
        {
            get
            {
                ConItemCollector icc = new ConItemCollector(this);
                icc.Filter = (IConItem obj) => obj is ConPointM;
                return icc.Collect().OfType<IConPoint>().ToList();
            }
        }
        public List<OffsetPointM> OffsetPoints
        {
            get
            {
                ConItemCollector icc = new ConItemCollector(this)
                {
                    Filter = obj => obj is OffsetPointM
                };
                return icc.Collect().OfType<OffsetPointM>().ToList();
            }
        }
        public string ConnectionType
        {
            get
            {
                // An override wins only if it is non-empty. Otherwise the output's type is used,
                // then the first input whose type is non-empty. Example: no output and inputs
                // typed "" and "X" give "X". With nothing set the result can be null or empty.
                if (!string.IsNullOrEmpty(ConTypeOverride))
                {
                    return ConTypeOverride;
                }
                string conType = null;
                if (_output != null)
                {
                    conType = _output.ConnectionType;
                }
                for (int ndx = 0; ndx < _inputs.Count && string.IsNullOrEmpty(conType); ndx++)
                {
                    conType = _inputs[ndx].ConnectionType;
                }
                return conType;
            }
        }
        public List<VisualConnectorM> Connectors
        {
            get
            {
                // Puts the output first, if present, followed by the inputs in order.
                // CreateLineConnection treats Count == 0 as a connection still being drawn.
                List<VisualConnectorM> connectors = new List<VisualConnectorM>();
                if (_output != null)
                {
                    connectors.Add(_output);
                }
                connectors.AddRange(_inputs);
                return connectors;
            }
        }
        public static string FullRefresh
        {
            get { return "fullRefresh"; }
        }
        /// <summary>
        /// This property is set by the UndoServiceEx class upon raising the property changed event. It allows the
        /// variable aware conversion algorithm to be executed in the ConnectionManager class.
        /// </summary>
        public string RaisePropertyChangedForUndoProperty
        {
            set
            {
                // Only the undo event name matters, and only for an owned connection. Any other
                // value is ignored.
                if (value == _connectionUndoEvent && Owner != null)
                {
                    OnPropertyChanged(FullRefresh);
                }
            }
        }
        #endregion

        #region public methods
        /// <summary>
        /// Aligns the offset points of the connectors and moves them when necessary.
        /// Then, try to harmonize the connection so that offset points don't go across other segments.
        /// Note that Harmonize is called ONLY IF all segments have 2 points, so that it doesn't loop infinitely.
        /// </summary>
        /// <returns></returns>
        public bool Audit()
        {
            // Accumulates with |= so every connector's offset point is moved even after one
            // reports a change.
            bool audited = false;
            foreach (VisualConnectorM con in Connectors)
            {
                audited |= HVOffsetPointMover.Singleton.Move(con.GetOffsetPointM(null), false);
            }
            // Harmonizer is very costly to call everytime. Improved by testing if some point was actually moved.
            if (audited && !Segments.Any(obj => obj.StartPnt == null || obj.EndPnt == null))
            {
                Harmonizer.Singleton.Harmonize(this);
            }
            return audited;
        }
        public VisualConnectorM GetInputConnectorAt(int ndx)
        {
            return _inputs[ndx];
        }
        public void AddInputConnector(VisualConnectorM connector)
        {
            // Adding a duplicate does nothing and raises no notification.
            if (_inputs.Contains(connector))
            {
                return;
            }
            _inputs.Add(connector);
            if (!ConnectionUpdtSuspender.SuspendUpdate)
            {
                OnPropertyChanged("_inputs");
            }
        }
        public void ClearInputConnectors(bool cleanupConnector = false)
        {
            // With cleanupConnector, each input's Segment is set to null before the list is
            // cleared, so the connectors no longer point into this net.
            if (cleanupConnector)
            {
                foreach (VisualConnectorM con in _inputs)
                {
                    con.Segment = null;
                }
            }
            _inputs.Clear();
            if (!ConnectionUpdtSuspender.SuspendUpdate)
            {
                OnPropertyChanged("_inputs");
            }
        }
        public void RemoveConnector(VisualConnectorM connector)
        {
            // An input is removed only if it is in the list. Any non-input connector clears the
            // output slot through the property setter.
            if (connector.IsInput)
            {
                if (_inputs.Contains(connector))
                {
                    _inputs.Remove(connector);
                    if (!ConnectionUpdtSuspender.SuspendUpdate)
                    {
                        OnPropertyChanged("_inputs");
                    }
                }
            }
            else
            {
                OutputConnector = null;
            }            
        }
        public bool CanConnectTo(IConItem conItem)
        {
            // An item already in this connection cannot be connected to it again.
            if (this == conItem.ConnectionM)
            {
                return false;
            }
            VisualConnectorM outCon = null;
            List<VisualConnectorM> inpCons = new List<VisualConnectorM>();
            // Gathers the other side's output, and its inputs, from its connection. A bare
            // connector counts as an input or an output by IsInput. An item with neither throws.
            if (conItem.ConnectionM != null)
            {
                outCon = conItem.ConnectionM.OutputConnector;
                for (int ndx = 0; ndx < conItem.ConnectionM.InputConnectorsCount; ndx++)
                {
                    inpCons.Add(conItem.ConnectionM.GetInputConnectorAt(ndx));
                }
            }
            else if (conItem is VisualConnectorM)
            {
                VisualConnectorM connector = (VisualConnectorM)conItem;
                if (connector.IsInput)
                {
                    inpCons.Add(connector);
                }
                else
                {
                    outCon = connector;
                }
            }
            else
            {
                throw new Exception("Unexpected connection item");
            }
            // Output-Output, no good.
            if (OutputConnector != null && outCon != null)
            {
                return false;
            }
            return true;
        }
        public void Delete(List<IConItem> delItems = null)
        {
            // Each item grows to its whole Branch, which runs from junction to junction or
            // connector. Union drops segments shared by two items, so no segment is deleted twice.
            if (delItems != null)
            {
                List<ConSegmentM> delSegments = new List<ConSegmentM>();
                foreach (IConItem delItem in delItems)
                {
                    Branch branch = Branch.CreateFrom(delItem);
                    delSegments = delSegments.Union(branch.Segments).ToList();
                }
                delSegments.ForEach(obj => obj.Delete());
                // If any connector remains, the net is harmonized and kept. Otherwise control
                // falls through to deleting the whole connection.
                if (_inputs.Count != 0 || OutputConnector != null)
                {
                    Harmonizer.Singleton.Harmonize(this);
                    return;
                }
            }
            // Snapshot taken before deleting, because Segments rebuilds its list from the live net
            // on each read.
            List<ConSegmentM> allSegments = Segments;
            foreach (var seg in allSegments)
            {
                seg.Delete();
            }
            // Detaches every connector's Segment, clears the temporary start point, and then
            // unregisters from the owner.
            ClearInputConnectors(true);
            if (OutputConnector != null)
            {
                OutputConnector.Segment = null;
            }
            OutputConnector = null;
            TempStartPoint = null;
            if (Owner != null)
            {
                // Remove also clears Owner, so the next line only repeats that through the setter.
                Owner.Remove(this);
                Owner = null;
            }
        }
        public void RecordUndoEvent()
        {
            // Stores a property-change entry for this object under the undo event name. Replaying
            // it sets RaisePropertyChangedForUndoProperty.
            UndoRoot.Current.AddRaisePropertyChange(this, _connectionUndoEvent);
        }
        public void OnSegmentChanged(ConSegmentM segment)
        {
            if (!ConnectionUpdtSuspender.SuspendUpdate)
            {
                // Notifies only when both ends are set or both are null. A segment with exactly
                // one end, as while it is being connected, raises nothing.
                if (segment.StartPnt != null && segment.EndPnt != null)
                {
                    OnPropertyChanged("segment");
                    return;
                }
                if (segment.StartPnt == null && segment.EndPnt == null)
                {
                    OnPropertyChanged("segment");
                }
            }
        }

        [OnDeserializing]
        public void OnDeserializing(StreamingContext context)
        {
            // The constructor does not run when DataContract deserializes an object, so the id is
            // assigned here.
            _id = _idGenerator++;
        }

        #endregion
        
        #region ICloneableObj
        public override ICloneableObj Clone(CloneMgr mgr)
        {
            // The clone gets a new id and no owner. ConnectionManagerM.Clone sets the owner again.
            // Connectors are cloned through mgr, and inputs whose clone is null are dropped.
            ConnectionM obj = (ConnectionM)base.Clone(mgr);
            obj._id = _idGenerator++;
            obj._owner = null;
            obj._output = (VisualConnectorM)mgr.Clone(_output);
            obj._inputs = new UndoObservableCollection<VisualConnectorM>();
            foreach (VisualConnectorM con in _inputs)
            {
                VisualConnectorM n = (VisualConnectorM)mgr.Clone(con);
                if (n != null)
                {
                    obj._inputs.Add(n);
                }
            }
            return obj;
        }
        #endregion
    }
}
