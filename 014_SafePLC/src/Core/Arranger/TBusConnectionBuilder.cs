/*
 * Replaces the connections of all sets with a T-bus. A straight line is drawn at coordinate
 * `_busPos`, spanning from the first to the last point along the bus axis. Each point is then
 * projected onto that line, the bus is split at the projection, and a branch connects the point to
 * the split. A set's helper point is used when it has one, otherwise its primary point.
 */
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace SafePLC.Core.Arranger
{
	class TBusConnectionBuilder : AreaConnectionBuilder
	{
		private double _busPos;

		public TBusConnectionBuilder(string name, double busPos, bool isHorizontal, SheetVM sheet)
			: base(name, sheet)
		{
			_busPos = busPos;
			IsHorizontal = isHorizontal;
		}

		protected override void OnBuild(ConnectionManagerM conMgr)
		{
			List<IConPoint> pntLst = new List<IConPoint>();
			foreach (var set in Sets)
			{
				var helperPoint = set.GetHelperOf(set.PrimaryPoint) ?? set.PrimaryPoint;
				pntLst.Add(helperPoint);
			}
			// Sorting along the bus axis makes `First` and `Last` the extreme points, so the bus
			// covers them all. `First` throws when there are no sets.
			if (IsHorizontal)
				pntLst.Sort((pnt1, pnt2) => pnt1.Pos.X.CompareTo(pnt2.Pos.X));
			else
				pntLst.Sort((pnt1, pnt2) => pnt1.Pos.Y.CompareTo(pnt2.Pos.Y));

			// Removing all connections
			foreach (var pnt in pntLst)
			{
				// Existing connections are deleted before the bus is drawn, so each point starts
				// unconnected.
				if (pnt.ConnectionM != null)
					pnt.ConnectionM.Delete();
			}

			// Now creating a bus
			ConnectionM con = null;
			if (IsHorizontal)
			{
				Point pos1 = new Point(pntLst.First().Pos.X, _busPos);
				Point pos2 = new Point(pntLst.Last().Pos.X, _busPos);

				con = conMgr.CreateLineConnection(new ConPointM(pos1), new ConPointM(pos2), false);
			}
			else
			{
				Point pos1 = new Point(_busPos, pntLst.First().Pos.Y);
				Point pos2 = new Point(_busPos, pntLst.Last().Pos.Y);

				con = conMgr.CreateLineConnection(new ConPointM(pos1), new ConPointM(pos2), false);
			}
			// The new bus has a single segment, and every point is projected onto it.
			ConSegmentM seg = con.Segments.First();

			// Step 1: Projecting all points onto bus;
			Dictionary<IConPoint, Point> dict = new Dictionary<IConPoint, Point>();
			foreach (var pnt in pntLst)
			{
				Point newPos;
				seg.Project(pnt.Pos, out newPos);
				dict[pnt] = newPos;
			}
			// Step 2: Splitting bus and creating elementary connections
			foreach (var iterPair in dict)
			{
				if (con == null)
					break;

				// After earlier splits the line has several segments, so the one containing the
				// projected point is searched for.
				ConSegmentM segment = con.Segments.FirstOrDefault(obj => obj.IsPointOn(iterPair.Value));

				if (segment != null)
				{
					// `SplitAt` yields the split point that becomes the branch's other end.
					var sp = segment.SplitAt(iterPair.Value);
					con = conMgr.CreateLineConnection(iterPair.Key, sp);
				}
			}
			_connections.Add(con);

			base.OnBuild(conMgr);
		}
	}
}
