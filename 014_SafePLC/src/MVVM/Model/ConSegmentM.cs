/*
 * Models one straight piece of a connection line between two connection points, kept in the start
 * and end fields. It joins and detaches points in both directions: the segment updates its own
 * field and then calls the point's matching method. It also supplies the geometry that editing
 * relies on: unit direction, length, parametric position, projection, parallel tests and splitting
 * into two segments. SplitAt ties these together. It projects a position onto the segment, clamps
 * it into range, and then puts a new point between the old start and the end.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using SafePLC.Core;
using System.Runtime.Serialization;
using SafePLC.Core.UndoFw;
using System.Windows;

namespace SafePLC.MVVM.Model
{
    [DebuggerDisplay("[{GetType().Name}] pntS={_pntS != null ? _pntS.Pos.ToString() : \"null\"}, pntE={_pntE != null ? _pntE.Pos.ToString() : \"null\"}, dir={Direction}, conId={ConnectionM != null ? ConnectionM.Id : -1}")]
    [DataContract(IsReference = false)]
    [KnownType(typeof(ConPointM))]
    [KnownType(typeof(OffsetPointM))]
    class ConSegmentM : Root, IConItem, IConPointSet
    {
        #region Fields

        /// <summary>
        /// Start point of the segment; null while the segment is empty or after it has been
        /// detached from this end.
        /// </summary>
        [DataMember]
        IConPoint _pntS = null;
        [DataMember]
        IConPoint _pntE = null;
        [DataMember]
        ConnectionM _connection = null;

        #endregion

        #region Constructors        

        /// <summary>
        /// The connection may be null here and set later through ConnectionM.
        /// </summary>
        public ConSegmentM(ConnectionM connection = null)
        {
            _connection = connection;
        }

        #endregion

        #region Properties

        public IConPoint StartPnt
        {
            get { return _pntS; }
            set { SetField(ref _pntS, value, "_pntS"); }
        }

        public IConPoint EndPnt
        {
            get { return _pntE; }
            set { SetField(ref _pntE, value, "_pntE"); }
        }

        public ConnectionM ConnectionM
        {
            get { return _connection; }
            set { SetField(ref _connection, value, "_connection"); }
        }
        public virtual bool IsRigid
        {
            get { return false; }
        }
        /// <summary>
        /// Uses a 1e-5 tolerance on Y and expects both endpoints to be set. A zero-length segment
        /// counts as both horizontal and vertical.
        /// </summary>
        public bool IsHorizontal
        {
            get { return Math.Abs(StartPnt.Pos.Y - EndPnt.Pos.Y) < 1e-5; }
        }

        public bool IsVertical
        {
            get { return Math.Abs(StartPnt.Pos.X - EndPnt.Pos.X) < 1e-5; }
        }

        /// <summary>
        /// Returns the unit vector from start to end. If either point is missing, or both share one
        /// position, it returns the zero vector instead of normalizing.
        /// </summary>
        public Vector Direction
        {
            get 
            { 
                if(StartPnt == null || EndPnt == null)
                    return new Vector();

                Vector v = EndPnt.Pos - StartPnt.Pos;
                if (v.Length != 0)
                    v.Normalize();
                return v;
            }
        }

        public double Length
        {
            get 
            {
                return (EndPnt.Pos - StartPnt.Pos).Length;
            }
        }

        /// <summary>
        /// Expects both endpoints to be set. It is true when either endpoint is attached to this
        /// segment alone.
        /// </summary>
        public bool IsBlind
        {
            get
            {
                // Connection point who has single segment is considered blind
                // it is clear by mathemathics def: "blind segment is segment with some blind point inside"
                if(StartPnt.SegmentsCount == 1)
                    return true;

                if (EndPnt.SegmentsCount == 1)
                    return true;

                return false;
            }
        }
        #endregion

        #region Operations
        /// <summary>
        /// Looks for a segment whose endpoints are exactly these two point objects by scanning the
        /// segments of the first point. It returns null for null input or when both arguments are
        /// the same point.
        /// </summary>
        public static ConSegmentM Common(IConPoint conPnt1, IConPoint conPnt2)
        {
            if (conPnt1 == null || conPnt2 == null || conPnt1 == conPnt2)
                return null;

            for (int i = 0; i < conPnt1.SegmentsCount; ++i)
            {
                ConSegmentM seg = conPnt1.GetSegmentAt(i);
                if (seg.HasPoint(conPnt2))
                    return seg;
            }

            return null;
        }

        /// <summary>
        /// Finds a point shared with another segment by identity. The start point is tried first,
        /// and the result is null when the shared point is not a ConPointM.
        /// </summary>
        public ConPointM CommonPoint(ConSegmentM segment)
        {
            if (segment == null)
                return null;

            if (segment.HasPoint(StartPnt) == true)
                return StartPnt as ConPointM;
            
            if (segment.HasPoint(EndPnt) == true)
                return EndPnt as ConPointM;

            return null;           
        }
        
        public bool HasPoint(IConPoint conPnt)
        {
            return (StartPnt == conPnt || EndPnt == conPnt);
        }

        /// <summary>
        /// Matches by exact position equality with no tolerance; the start point wins if both
        /// endpoints share the position.
        /// </summary>
        public IConPoint PointAt(Point pnt)
        {
            // Workaround because of ConPointM.Pos is emtpy point instead of null.
            if (StartPnt != null)
            {
                if (StartPnt.Pos.Equals(pnt))
                    return StartPnt;
            }

            if (EndPnt != null)
            {
                if (EndPnt.Pos.Equals(pnt))
                    return EndPnt;
            }

            return null;
        }

        /// <summary>
        /// Tries identity first and then falls back to a point at the same position. The recursion
        /// ends after one step, because PointAt returns one of this segment's own endpoints.
        /// </summary>
        public IConPoint NextPoint(IConPoint conPnt)
        {
            if (conPnt == null)
                return null;

            if (StartPnt == conPnt)
                return EndPnt;

            if (EndPnt == conPnt)
                return StartPnt;

            IConPoint point = PointAt(conPnt.Pos);
            if (point != null)
                return NextPoint(point);

            return null;
        }

        /// <summary>
        /// Clears the field before telling the point to drop this segment, so the link is removed
        /// on both sides; a point that is not an endpoint is ignored.
        /// </summary>
        public void DisconnectFrom(IConPoint conPnt)
        {
            if (conPnt == null)
                return;

            if (StartPnt == conPnt)
            {
                StartPnt = null;
                conPnt.DisconnectFrom(this);                
            }
            else if (EndPnt == conPnt)
            {
                EndPnt = null;
                conPnt.DisconnectFrom(this);
            }
        }

        /// <summary>
        /// Detaches both endpoints in both directions and then drops the owning connection.
        /// </summary>
        public void Delete()
        {
            DisconnectFrom(StartPnt);
            DisconnectFrom(EndPnt);

            ConnectionM = null;
        }

        /// <summary>
        /// Example with start (0,0), end (10,0) and pnt (4,3): the projection is (4,0) and the
        /// parameter is 0.4, so the split happens at (4,0). A parameter below 0 or above 1 snaps to
        /// an existing endpoint, which is then returned unchanged.
        /// </summary>
        public virtual IConPoint SplitAt(Point pnt)
        {
            var r = new PathFinderRay(StartPnt.Pos, Direction);
            Point projPnt;
            r.Project(pnt, out projPnt);

            double par;
            GetParameterOf(projPnt, out par);

            if (par < 0)
                pnt = StartPnt.Pos;
            else if (par > 1)
                pnt = EndPnt.Pos;
            else
                pnt = projPnt;

            var spPnt = PointAt(pnt);
            if(spPnt != null)
                return spPnt;

            // The cast expects the start point to be a ConPointM.
            var tempSpp = (ConPointM)StartPnt;
            if (tempSpp == null)
                return null;
            
            var newSeg = new ConSegmentM(ConnectionM);
            var newSpp = new ConPointM(pnt);

            // This segment gives up its old start and takes the new point, so it now runs from the
            // split point to the old end. Connecting to a null start slot fills StartPnt.
            this.DisconnectFrom(tempSpp);
            this.ConnectTo(newSpp);

            // The new segment covers the old start up to the split point, in the same connection.
            newSeg.ConnectTo(tempSpp);
            newSeg.ConnectTo(newSpp);

            return newSpp;
        }

        /// <summary>
        /// pntProj is always written. The result only says whether the projection falls within the
        /// segment, endpoints included.
        /// </summary>
        public bool Project(Point pnt, out Point pntProj)
        {
            var r = new PathFinderRay(StartPnt.Pos, Direction);
            r.Project(pnt, out pntProj);

            double par;
            if (!GetParameterOf(pntProj, out par))
                return false;

            if (par < 0 || par > 1)
                return false;

            return true;
        }

        /// <summary>
        /// Returns t such that pnt = start + t·(end − start), together with whether pnt lies on
        /// that line. Example: start (0,0), end (10,10) and pnt (5,5) give 0.5 on both axes, so the
        /// result is true. A near-zero axis is skipped, and then only the other axis supplies t,
        /// with an offset check on the skipped axis.
        /// </summary>
        public bool GetParameterOf(Point pnt, out double param, double tolerance = 1e-5)
        {
            Vector v = EndPnt.Pos - StartPnt.Pos;
            Point p = StartPnt.Pos;
            
            bool xi = Math.Abs(v.X) <= tolerance;
            bool yi = Math.Abs(v.Y) <= tolerance;

            // -1 marks an axis that was not computed.
            double xl = -1;
            if (!xi)
                xl = (pnt.X - p.X) / v.X;

            double yl = -1;
            if (!yi)
                yl = (pnt.Y - p.Y) / v.Y;
  
            if (xi)
            {
                param = yl;
                return Math.Abs(p.X - pnt.X) <= tolerance;
            }
            if(yi)
            {
                param = xl;
                return Math.Abs(p.Y - pnt.Y) <= tolerance;
            }
            param = xl;
            // On a diagonal segment, both axis parameters must agree within tolerance for the
            // point to lie on the line.
            if (Math.Abs(xl - yl) > tolerance)
                return false;

            return true;
        }

        /// <summary>
        /// Uses the cross product of the unit directions. Because a zero-length segment has a zero
        /// direction, it tests parallel to every segment.
        /// </summary>
        public bool IsParallelTo(ConSegmentM segment, double tolerance = 1e-5)
        {
            if (segment == null)
                return false;

            return Math.Abs(this.Direction.X * segment.Direction.Y - this.Direction.Y * segment.Direction.X) <= tolerance;
        }
        #endregion

        /// <summary>
        /// The tolerance is passed to GetParameterOf, where it applies to coordinate offsets and to
        /// the difference between the two axis parameters.
        /// </summary>
        public bool IsPointOn(Point pnt, double tolerance = 1e-5)
        {
            double par;
            if (!GetParameterOf(pnt, out par, tolerance))
                return false;

            if (par < 0 || par > 1)
                return false;

            return true;
        }

        #region IConectionItem

        /// <summary>
        /// The change is raised under the same field names used by SetField; a point that is not
        /// the start is reported as the end.
        /// </summary>
        public void OnPointChanged(IConPoint conPnt)
        {
            if (conPnt == StartPnt)
                OnPropertyChanged("_pntS");
            else
                OnPropertyChanged("_pntE");
        }

        

        public bool CanConnectTo(IConItem item)
        {
            return false;
        }

        /// <summary>
        /// Fills an empty start slot first, then an empty end slot. With both slots full, a point
        /// at the same position as an endpoint replaces it after the old one is detached. Any other
        /// point throws. Adding an already attached point returns true without calling the point
        /// again.
        /// </summary>
        public bool ConnectTo(IConItem item)
        {
            IConPoint pnt = item as IConPoint;
            if (pnt == null)
                return false;

            if (this.StartPnt == pnt || EndPnt == pnt)
                return true;

            if (StartPnt == null)
            {
                // empty segment
                StartPnt = pnt;
            }
            else if (EndPnt == null)
            {
                // single point segment
                EndPnt = pnt;
            }
            else if (StartPnt.Pos.Equals(pnt.Pos))
            {
                DisconnectFrom(StartPnt);
                StartPnt = pnt;
            }
            else if (EndPnt.Pos.Equals(pnt.Pos))
            {
                DisconnectFrom(EndPnt);
                EndPnt = pnt;
            }
            else
                throw new Exception("Connection item connect failed!");

            // The point side of the link is made last, and its result becomes the overall result.
            return pnt.ConnectTo(this);
        }
        #endregion

        #region IConPointSet
        /// <summary>
        /// A new list is built on each call, and it may contain null entries for missing endpoints.
        /// </summary>
        public List<IConPoint> ConPoints
        {
            get
            {
                return new List<IConPoint>() { StartPnt, EndPnt };
            }
        } 
        #endregion
        /// <summary>
        /// The connection and both points are passed to the clone manager, and the objects it
        /// returns are stored in the clone's fields.
        /// </summary>
        public override ICloneableObj Clone(CloneMgr mgr)
        {
            ConSegmentM clone = (ConSegmentM)base.Clone(mgr);
            clone._connection = (ConnectionM)mgr.Clone(this._connection);
            clone._pntS = (IConPoint)mgr.Clone(_pntS as ICloneableObj);
            clone._pntE = (IConPoint)mgr.Clone(_pntE as ICloneableObj);
            return clone;
        }
    }
}
