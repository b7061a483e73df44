/*
 * Routes pairs of visual connectors through an S-shaped path with four bends. The path leaves the
 * first connector to a lane beside `_side1`, crosses along a lane near `_mid`, and reaches the
 * second connector from a lane beside `_side2`. Lanes are staggered by a common step so parallel
 * connections do not overlap. In horizontal mode the sides are X values and `_mid` is a Y value;
 * in vertical mode the axes swap.
 */
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document;
using System;
using System.Linq;
using System.Windows;

namespace SafePLC.Core.Arranger
{
	class SConnectionBuilder : ConnectionBuilder
	{
		private double _mid;
		private double _side1;
		private double _side2;
		private bool _horizontal = true;

		public SConnectionBuilder(string name, double mid, double side1, double side2, bool horizontal, SheetVM sheet)
			: base(name, sheet)
		{
			_mid = mid;
			_horizontal = horizontal;
			// Normalises the sides so that `_side1` is never greater than `_side2`.
			if (side1 < side2)
			{
				_side1 = side1;
				_side2 = side2;
			}
			else
			{
				_side1 = side2;
				_side2 = side1;
			}
		}
		protected override Comparison<ConnectorSet> OnGetSorter()
		{
			return (obj1, obj2) => obj1.PrimaryPoint.Pos.Y.CompareTo(obj2.PrimaryPoint.Pos.Y);
		}

		protected override void OnBuild(ConnectionManagerM conMgr)
		{
			int conNum = Sets.Count();
			// With 3 sets, `delta` is 15, so lanes start at `_side1`-45, `_mid`-15 and
			// `_side2`+45. Each built connection then moves them 15 inward or downward. `conNum`
			// counts every set, including sets skipped for not having exactly two points.
			double delta = 60.0 / (conNum + 1);
			double pos1 = _side1 - 60.0 + delta;
			double pos2 = _side2 + 60.0 - delta;
			double posM = _mid - 30.0 + delta;

			foreach (var iSet in Sets)
			{
				var lst = iSet.Points.OfType<VisualConnectorM>().ToList();
				if (lst.Count == 2)
				{
					var pnt1 = lst[0];
					var pnt2 = lst[1];

					Point p1 = new Point();
					Point p2 = new Point();
					Point p3 = new Point();
					Point p4 = new Point();
					if (_horizontal)
					{
						// Swaps the pair so that `pnt1` is the connector closer to `_side1` and
						// gets the `_side1` lane.
						if (Math.Abs(pnt2.Pos.X - _side1) < Math.Abs(pnt1.Pos.X - _side1))
						{
							var t = pnt1;
							pnt1 = pnt2;
							pnt2 = t;
						}
						p1.X = pos1;
						p1.Y = pnt1.Pos.Y;
						p3.X = pos1;
						p3.Y = posM;
						p4.X = pos2;
						p4.Y = posM;
						p2.X = pos2;
						p2.Y = pnt2.Pos.Y;
					}
					else
					{
						if (Math.Abs(pnt2.Pos.Y - _side1) < Math.Abs(pnt1.Pos.Y - _side1))
						{
							var t = pnt1;
							pnt1 = pnt2;
							pnt2 = t;
						}
						p1.Y = pos1;
						p1.X = pnt1.Pos.X;
						p3.Y = pos1;
						p3.X = posM;
						p4.Y = pos2;
						p4.X = posM;
						p2.Y = pos2;
						p2.X = pnt2.Pos.X;
					}

					ConnectionM con = conMgr.CreateConnectionAtPoints(pnt1, pnt2, new[] { p1, p3, p4, p2 });
					_connections.Add(con);

					// Lanes advance only after a connection is actually built.
					pos1 += delta;
					posM += delta;
					pos2 -= delta;
				}
			}

			base.OnBuild(conMgr);
		}

	}
}
