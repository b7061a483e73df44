/*
 * Routes links between pairs of points lying in two rows, with each horizontal leg placed on an
 * evenly spaced track between TopBoundary and BottomBoundary. Pairs are queued with
 * AddConnectorPair. Connect sorts them by the X of their upper point, lets GetConnectionMidPoints
 * give each pair a track index through the nested ConnectionHelper records, and then builds the
 * segments into new or reused connections. Both steps read the same sorted list, so entry i of
 * each mid point list belongs to pair i. GetBranchSegments and EnsureCorrectSegmentCount walk and
 * resize an existing chain of segments between two points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Diagnostics;

namespace SafePLC.MVVM.Model {
  internal class TwoRowPathFinder {
    protected ConnectionManagerM _conMgr;
    protected List<ConnectionHelper> _connections = new List<ConnectionHelper>();

    protected const double _horizontalSegmentsArea = 0.4;
    protected const double _offsetX = 5;

    public TwoRowPathFinder(ConnectionManagerM conMgr) {
      _conMgr = conMgr;
      TopBoundary = 0;
      BottomBoundary = 0;
      ClearExisting = true;
    }

    public double TopBoundary { get; set; }
    public double BottomBoundary { get; set; }
    public bool ClearExisting { get; set; }
    /// <summary>
    /// Yields each connection reached through the stored top points once, in list order, via
    /// Distinct.
    /// </summary>
    public IEnumerable<ConnectionM> Connections {
      get { return _connections.Select(obj => obj.TopPoint.ConnectionM).Distinct(); }
    }

    public void AddConnectorPair(IConPoint pnt1, IConPoint pnt2) {
      if (pnt1 == null || pnt2 == null)
        return;

      // The point with the smaller Y becomes TopPoint; on equal Y, pnt2 is taken as the top.
      if (pnt1.Pos.Y < pnt2.Pos.Y)
        _connections.Add(new ConnectionHelper(pnt1, pnt2));
      else
        _connections.Add(new ConnectionHelper(pnt2, pnt1));
    }

    public void Connect() {
      if (_connections.Count == 0)
        return;

      // The sort must happen before the mid points are computed, because track assignment relies
      // on neighbours appearing left to right.
      _connections.Sort((obj1, obj2) => obj1.TopPoint.Pos.X.CompareTo(obj2.TopPoint.Pos.X));

      List<Point> midPnts1 = new List<Point>(), midPnts2 = new List<Point>();
      GetConnectionMidPoints(midPnts1, midPnts2);

      // The suspender's scope covers every pair, so its Dispose runs once after the whole batch,
      // even when an exception escapes.
      using (new ConnectionUpdtSuspender(_conMgr)) {
        for (int i = 0; i < _connections.Count; ++i) {
          IConPoint pnt1 = _connections[i].TopPoint, pnt2 = _connections[i].BottomPoint;
          ConnectionM con1 = pnt1.ConnectionM, con2 = pnt2.ConnectionM;

          if (con1 != null && ClearExisting)
            con1.Delete();

          // With ClearExisting the old wiring is dropped and a fresh connection is made; otherwise
          // the top point's connection is reused, or the bottom point's if the top has none.
          con1 = ClearExisting ? null : (con1 ?? con2);

          if (pnt2.ConnectionM != null) {
            if (ClearExisting || con1 != pnt2.ConnectionM)
              pnt2.ConnectionM.Delete();
          }

          if (con1 == null)
            con1 = new ConnectionM(_conMgr);

          // Visual connectors are replaced by their offset points in con1, so the new segments
          // attach to those points and not to the connectors themselves.
          VisualConnectorM vcon = pnt1 as VisualConnectorM;
          if (vcon != null) {
            con1 = con1 ?? new ConnectionM(_conMgr);
            pnt1 = vcon.GetOffsetPointM(con1);
          }

          vcon = pnt2 as VisualConnectorM;
          if (vcon != null) {
            con1 = con1 ?? new ConnectionM(_conMgr);
            pnt2 = vcon.GetOffsetPointM(con1);
          }

          // Moves each offset point of the connection back onto its connector's offset position,
          // raising the change only when the position actually differs.
          foreach (VisualConnectorM con in con1.Connectors) {
            OffsetPointM offPnt = con.GetOffsetPointM();
            Point offPos = con.GetOffsetPos();
            if (!offPnt.Pos.Equals(offPos)) {
              offPnt.Pos = offPos;
              offPnt.OffsetSegmentM.RaiseConnectorPositionChanged();
            }
          }

          Point midPnt1 = midPnts1[i];
          Point midPnt2 = midPnts2[i];

          // Mid points are equal only when both ends share an X, because both mid points use the
          // same track Y; in that case a single straight segment is enough.
          if (midPnt1 == midPnt2) {
            ConSegmentM seg = new ConSegmentM(con1);
            seg.ConnectTo(pnt1);
            seg.ConnectTo(pnt2);
          }
          else {
            bool normalCon = true;
            if (ConPointM.IsMidPoint(pnt1) || ConPointM.IsMidPoint(pnt2)) {
              ConPointM conPnt = ConPointM.IsMidPoint(pnt1) ? (ConPointM)pnt1 : (ConPointM)pnt2;

              // An end that is already a mid point and lies inside the boundaries is moved onto
              // its track and joined through one corner, giving two segments instead of three.
              normalCon = conPnt.Pos.Y < TopBoundary || conPnt.Pos.Y > BottomBoundary;
              if (!normalCon) {
                if (ConPointM.IsMidPoint(pnt1)) {
                  pnt1.Pos = midPnt1;
                  ConSegmentM seg = new ConSegmentM(con1);
                  seg.ConnectTo(pnt1);

                  ConPointM conPnt2 = new ConPointM(midPnt2);
                  seg.ConnectTo(conPnt2);

                  seg = new ConSegmentM(con1);
                  seg.ConnectTo(conPnt2);
                  seg.ConnectTo(pnt2);
                }
                else {
                  pnt2.Pos = midPnt2;
                  ConSegmentM seg = new ConSegmentM(con1);
                  seg.ConnectTo(pnt2);

                  ConPointM conPnt2 = new ConPointM(midPnt1);
                  seg.ConnectTo(conPnt2);

                  seg = new ConSegmentM(con1);
                  seg.ConnectTo(conPnt2);
                  seg.ConnectTo(pnt1);
                }
              }
            }
            // The default shape is vertical, horizontal on the track, then vertical, using two new
            // corner points.
            if (normalCon) {
              ConSegmentM seg = new ConSegmentM(con1);
              seg.ConnectTo(pnt1);

              ConPointM conPnt = new ConPointM(midPnt1);
              seg.ConnectTo(conPnt);

              seg = new ConSegmentM(con1);
              seg.ConnectTo(conPnt);

              conPnt = new ConPointM(midPnt2);
              seg.ConnectTo(conPnt);

              seg = new ConSegmentM(con1);
              seg.ConnectTo(conPnt);
              seg.ConnectTo(pnt2);
            }
          }

          _conMgr.OnChanged(con1);
        }
      }
    }

    protected void GetConnectionMidPoints(List<Point> midPnts1, List<Point> midPnts2) {
      for (int i = 0; i < _connections.Count; ++i) {
        ConnectionHelper curCon = _connections[i];
        curCon.Index = i;
        // Takes the larger of the pair's two X values. A later pair whose top or bottom X lies
        // within _offsetX of it overlaps horizontally and is linked on both sides.
        double firstCordX = !curCon.IsTopOnLeft ? curCon.TopPoint.Pos.X : curCon.BottomPoint.Pos.X;
        for (int j = i+1; j < _connections.Count; ++j) {
          ConnectionHelper nextCon = _connections[j];
          if ((firstCordX + _offsetX >= nextCon.TopPoint.Pos.X) || (firstCordX + _offsetX >= nextCon.BottomPoint.Pos.X)) {
            curCon.RightHelpers.Add(nextCon);
            nextCon.LeftHelpers.Add(curCon);
          }
        }
      }

      for (int i = 0; i < _connections.Count; ++i) {
        ConnectionHelper curCon = _connections[i];
        // Vertical pairs keep HorizPos -1 and end up on TopBoundary, which is harmless because
        // they are drawn as one straight segment.
        if (curCon.NeedHorizPos) {
          if (i == 0)
            curCon.HorizPos = 0;
          else if (!curCon.LeftHelpers.Any())
            curCon.HorizPos = 0;
          else if (!curCon.IsTopOnLeft)
            curCon.LeftHelpers.ForEach(obj => curCon.HorizPos = Math.Max(curCon.HorizPos, obj.HorizPos+1));
          else {
            // A pair whose top is on the left takes track 0 and pushes every left neighbour, and
            // their linked pairs of lower index, down by one track. The handled set makes sure
            // each pair is shifted only once.
            curCon.HorizPos = 0;
            var handled = new HashSet<ConnectionHelper>();
            foreach (ConnectionHelper child in curCon.LeftHelpers)
              child.IncHorizPosRecursive(curCon.Index, handled);
          }
        }
      }

      int posCount = 0;
      foreach (ConnectionHelper curCon in _connections)
        posCount = Math.Max(posCount, curCon.HorizPos+1);

      // Spreads the tracks evenly. For example, with boundaries 0 and 100 and three tracks,
      // betweenSpace is 25 and tracks 0, 1 and 2 lie at Y 25, 50 and 75.
      double betweenSpace = (BottomBoundary - TopBoundary) / (posCount + 1);
      foreach (ConnectionHelper curCon in _connections) {
        Point topxy = curCon.TopPoint.Pos;
        Point bottomxy = curCon.BottomPoint.Pos;
        double betweenY = TopBoundary + (curCon.HorizPos + 1) * betweenSpace;

        Point midPnt1 = new Point(topxy.X, betweenY);
        midPnts1.Add(midPnt1);

        Point midPnt2 = new Point(bottomxy.X, betweenY);
        midPnts2.Add(midPnt2);
      }
    }

    protected List<ConSegmentM> GetBranchSegments(IConPoint pnt1, IConPoint pnt2) {
      List<ConSegmentM> branchSegms = new List<ConSegmentM>();
      if (pnt1 == null || pnt2 == null)
        return branchSegms;

      // Tries each non-offset segment of pnt1 and follows the chain through ConPointM corners
      // until it reaches pnt2 or stops at an offset point, a visual connector or a null end. It
      // returns the first chain that reaches pnt2, otherwise an empty list.
      for (int i = 0; i < pnt1.SegmentsCount; ++i) {
        ConSegmentM curSegm = pnt1.GetSegmentAt(i);
        if (curSegm is OffsetSegmentM)
          continue;

        bool found = false;
        IConPoint curPnt = pnt1;
        while (curPnt != null) {
          branchSegms.Add(curSegm);
          curPnt = curSegm.NextPoint(curPnt);
          if (curPnt == pnt2) {
            found = true;
            break;
          }
          if (curPnt is OffsetPointM || curPnt is VisualConnectorM)
            break;

          ConPointM conPnt = curPnt as ConPointM;
          if (conPnt != null)
            curSegm = conPnt.NextSegment(curSegm);
        }

        if (found)
          break;
        branchSegms.Clear();
      }

      return branchSegms;
    }

    protected void EnsureCorrectSegmentCount(List<ConSegmentM> segments, IConPoint pntEnd, int reqCount) {
      if (segments == null)
        return;

      // With too many segments, the segment at index reqCount-1 is cut from its next corner and
      // tied to pntEnd, and all later segments are deleted.
      if (segments.Count > reqCount) {
        ConSegmentM lastSegm = segments[reqCount - 1];
        ConSegmentM nextSegm = segments[reqCount];
        ConPointM commonPnt = lastSegm.CommonPoint(nextSegm);
        lastSegm.DisconnectFrom(commonPnt);
        lastSegm.ConnectTo(pntEnd);

        while (segments.Count != reqCount) {
          segments[reqCount].Delete();
          segments.RemoveAt(reqCount);
        }
      }
      else if (segments.Count < reqCount) {
        ConSegmentM lastSegm = segments.Last();
        segments.Remove(lastSegm);

        ConPointM curPnt = pntEnd as ConPointM;
        // With too few segments, new ones are chained outward from pntEnd and the old last segment
        // is reattached to the far end. Starting from one segment with reqCount 3, this adds two
        // segments and two corner points.
        for (int i = segments.Count; i < reqCount - 1; ++i) {
          ConSegmentM newSegm = new ConSegmentM(pntEnd.ConnectionM);
          newSegm.ConnectTo(curPnt);
          curPnt = new ConPointM();
          newSegm.ConnectTo(curPnt);
          segments.Add(newSegm);
        }

        lastSegm.DisconnectFrom(pntEnd);
        lastSegm.ConnectTo(curPnt);
        segments.Add(lastSegm);
      }
    }

    [DebuggerDisplay("[ConHelper] Index={Index}, HorizPos={HorizPos}")]
    protected class ConnectionHelper {
      public ConnectionHelper(IConPoint topPnt, IConPoint bottomPnt) {
        TopPoint = topPnt;
        BottomPoint = bottomPnt;
        LeftHelpers = new List<ConnectionHelper>();
        RightHelpers = new List<ConnectionHelper>();
        HorizPos = -1;
      }

      public IConPoint TopPoint { get; set; }
      public IConPoint BottomPoint { get; set; }
      public List<ConnectionHelper> LeftHelpers { get; set; }
      public List<ConnectionHelper> RightHelpers { get; set; }

      public int Index { get; set; }
      public int HorizPos { get; set; }

      /// <summary>
      /// Uses exact equality, so X values that differ only slightly still count as needing a track.
      /// </summary>
      public bool NeedHorizPos {
        get { return !(TopPoint.Pos.X == BottomPoint.Pos.X); }
      }

      public bool IsTopOnLeft {
        get { return TopPoint.Pos.X < BottomPoint.Pos.X;  }
      }

      /// <summary>
      /// Each pair is shifted once per call, guarded by handled. Right-hand links are followed only
      /// for pairs whose Index is below stopNdx, so pairs not yet placed are left untouched.
      /// </summary>
      public void IncHorizPosRecursive(int stopNdx, HashSet<ConnectionHelper> handled) {
        if (handled.Contains(this))
          return;

        ++HorizPos;
        handled.Add(this);
        foreach (ConnectionHelper child in LeftHelpers)
          child.IncHorizPosRecursive(stopNdx, handled);

        foreach (ConnectionHelper child in RightHelpers) {
          if (child.Index < stopNdx)
            child.IncHorizPosRecursive(stopNdx, handled);
        }
      }
    }
  }
}
