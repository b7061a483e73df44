/*
 * Keeps the list of connections and creates connections in three ways. CreateLineConnection adds
 * one straight segment between two points. CreateConnection hands the work to an
 * HVConnectionCreator. CreateConnectionAtPoints builds an axis-aligned polyline between two
 * connectors. Each path registers its result through OnChanged, which adds the connection once,
 * sets its Owner and raises "_connections" unless suspended. Remove reverses this, and
 * ConnectionUpdtSuspender calls OnChanged(null) when the last suspension ends.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using SafePLC.Core;
using SafePLC.Core.UndoFw;
using SafePLC.Core.Utilities;
namespace SafePLC.MVVM.Model
{
    [DataContract]
    class ConnectionManagerM : ObjectM, INotifyPropertyChanged
    {
        #region member variables
        [DataMember]
        private UndoObservableCollection<ConnectionM> _connections = new UndoObservableCollection<ConnectionM>(true, false);
        #endregion

        #region constructors
        public ConnectionManagerM()
        {
        }
        #endregion

        #region public properties
        public IEnumerable<ConnectionM> Connections
        {
            get
            {
                return _connections;
            }
        }
        #endregion

        #region public methods
        /// <summary>
        /// The connection is chosen in this order: reuseConnection, then conPnt1's, then conPnt2's,
        /// then a new one. With isClear both existing connections are deleted first. The first
        /// one's object is still reused, and OnChanged registers it again. Returns null when the
        /// two points are not on a horizontal or vertical line. Any deletion under isClear has
        /// already happened by then.
        /// </summary>
        public ConnectionM CreateLineConnection(IConPoint conPnt1, IConPoint conPnt2, bool isClear = false, ConnectionM reuseConnection = null)
        {
            // If a connection already exists, we're going to use it.
            ConnectionM conn = conPnt1.ConnectionM;
            if (isClear)
            {
                if (conn != null)
                {
                    conn.Delete();
                }
                conn = conn == null ? conPnt2.ConnectionM : conn;
                if (conPnt2.ConnectionM != null)
                {
                    conPnt2.ConnectionM.Delete();
                }
            }
            else
            {
                conn = conn == null ? conPnt2.ConnectionM : conn;
            }
            if (reuseConnection != null)
            {
                conn = reuseConnection;
            }
            if (conn == null)
            {
                conn = new ConnectionM(this);
            }
            if (conPnt1 is VisualConnectorM)
            {
                // A visual connector is replaced by its offset point for this connection, so
                // segments never attach to the connector itself.
                conPnt1 = ((VisualConnectorM)conPnt1).GetOffsetPointM(conn);
            }
            if (conPnt2 is VisualConnectorM)
            {
                conPnt2 = ((VisualConnectorM)conPnt2).GetOffsetPointM(conn);
            }
            // Test if the same points are on a line to make a segment.
            if (Math.Abs(conPnt1.Pos.X - conPnt2.Pos.X) > 0.00001 &&
                Math.Abs(conPnt1.Pos.Y - conPnt2.Pos.Y) > 0.00001)
            {
                return null;
            }            
            // If conPnt2 is not a mid point, the ends swap. The handling below then applies to the
            // original conPnt1.
            if (!ConPointM.IsMidPoint(conPnt2))
            {
                IConPoint swp = conPnt1;
                conPnt1 = conPnt2;
                conPnt2 = swp;
            }
            ConSegmentM segment = new ConSegmentM(conn);
            segment.ConnectTo(conPnt1);
            if (conPnt2.ConnectionM == null || conPnt2.ConnectionM == conn)
            {
                segment.ConnectTo(conPnt2);
            }
            else
            {
                // Can be connected if they are both to be connected. We just need to add aMidPoint.
                ConPointM midPnt = new ConPointM(conPnt2.Pos);
                segment.ConnectTo(midPnt);
                conPnt2.ConnectTo(midPnt);
            }
            // A connection with no connectors yet remembers its first point as the drawing start.
            // The start is cleared once a connector is present.
            if (conn.Connectors.Count == 0)
            {
                conn.TempStartPoint = conPnt1;
            }
            else if (conn.TempStartPoint != null)
            {
                conn.TempStartPoint = null;
            }
            
            OnChanged(conn);
            return conn;
        }
        public ConnectionM CreateConnection(IConPoint conPnt1, IConPoint conPnt2, bool checkCanConnect = true)
        {
            // Returns null if StartDrawing rejects conPnt1. With checkCanConnect, the creator may
            // also reject conPnt2.
            ConnectionCreator creator = GetCreatorFor(conPnt1);
            if (creator == null)
            {
                return null;
            }
            // For general test of possibility to connect.
            if (checkCanConnect && !creator.CanConnectTo(conPnt2))
            {
                return null;
            }
            creator.EndPoint(conPnt2);
            // The result is whatever connection conPnt2 belongs to after EndPoint finishes.
            return conPnt2.ConnectionM;
        }
        public ConnectionM CreateConnectionAtPoints(VisualConnectorM con1, VisualConnectorM con2, params Point[] points)
        {
            if (con1 == null || con2 == null || points == null)
            {
                return null;
            }
            // The route is connector offset, then the given bends, then connector offset. Each
            // point must align with the one before it. Example: offsets (0,0) and (10,5) with bend
            // (10,0) pass. Without the bend they fail and null is returned before anything is
            // deleted.
            Point ep1 = con1.GetOffsetPos();
            Point ep2 = con2.GetOffsetPos();
            List<Point> attr = new List<Point>(points);
            attr.Insert(0, ep1);
            attr.Add(ep2);
            Point start = attr.First();
            foreach (Point p in attr)
            {
                if (!MathUtils.IsAlignedWith(p, start))
                {
                    return null;
                }
                start = p;
            }
            // Deletes and reuses existing connections in the same way as CreateLineConnection with
            // isClear.
            ConnectionM conn = con1.ConnectionM;
            if (conn != null)
            {
                conn.Delete();
            }
            conn = conn == null ? con2.ConnectionM : conn;
            if (con2.ConnectionM != null)
            {
                con2.ConnectionM.Delete();
            }                        

            if (conn == null)
            {
                conn = new ConnectionM(this);
            }
            OffsetPointM sPnt = con1.GetOffsetPointM(conn);
            OffsetPointM ePnt = con2.GetOffsetPointM(conn);

            List<ConPointM> offPts = points.Select(p => new ConPointM(p)).ToList();
            offPts.Insert(0, sPnt);
            offPts.Add(ePnt);

            // With n bend points there are n+2 points and n+1 segments. Each segment joins
            // consecutive points, so a bend ConPointM is shared by two segments.
            for (int ndx = 0; ndx < offPts.Count - 1; ndx++)
            {
                ConPointM start1 = offPts[ndx];
                ConPointM end1 = offPts[ndx + 1];
                ConSegmentM seg = new ConSegmentM(conn);
                seg.ConnectTo(start1);
                seg.ConnectTo(end1);
            }

            OnChanged(conn);
            return conn;
        }
        public ConnectionCreator GetCreatorFor(IConItem conItem, Point pnt = new Point(), bool startUndo = true)
        {
            // Each call creates a new creator, and returns null when StartDrawing refuses the
            // item.
            ConnectionCreator creator = new HVConnectionCreator(this);
            if (!creator.StartDrawing(conItem, pnt, startUndo))
            {
                creator = null;
            }
            return creator;
        }
        public void Remove(ConnectionM connection)
        {
            // Does not check membership. Owner is cleared and the change is raised unless
            // suspended.
            _connections.Remove(connection);
            connection.Owner = null;
            if (!ConnectionUpdtSuspender.SuspendUpdate)
            {
                OnPropertyChanged("_connections");
            }
        }
        public void OnChanged(ConnectionM connection)
        {
            // Accepts null, which only raises the notification. A connection already in the list
            // is not added twice.
            if (connection != null && !_connections.Contains(connection))
            {
                _connections.Add(connection);
                connection.Owner = this;
            }
            if (!ConnectionUpdtSuspender.SuspendUpdate)
            {
                OnPropertyChanged("_connections");
            }
        }
        #endregion

        #region OnPropertyChanged
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region ICloneableObj
        public override ICloneableObj Clone(CloneMgr mgr)
        {
            ConnectionManagerM obj = (ConnectionManagerM)base.Clone(mgr);
            obj._connections = new UndoObservableCollection<ConnectionM>();
            foreach (ConnectionM conn in _connections)
            {
                // Clones each connection through mgr and skips null results. Each clone's Owner is
                // set to the new manager, because ConnectionM.Clone leaves it null.
                ConnectionM n = (ConnectionM)mgr.Clone(conn);
                if (n != null)
                {
                    obj._connections.Add(n);
                    n.Owner = obj;
                }
            }
            return obj;
        }
        #endregion

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
