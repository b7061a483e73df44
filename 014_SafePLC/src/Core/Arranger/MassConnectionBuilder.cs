using System;
using System.Windows;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.Core.Arranger
{
    /// <summary>
    /// Routes many two-point sets through one horizontal band between MinRange and MaxRange: each
    /// set goes straight to its own lane in the band, along it and straight on to its other point,
    /// so the wires of a row of peripherals run side by side without crossing.
    /// </summary>
    class MassConnectionBuilder : AreaConnectionBuilder
    {
        public MassConnectionBuilder(string name, SheetVM sheet)
            : base(name, sheet)
        {
            IsHorizontal = true;
            ClearExisting = true;
        }

        /// <summary>
        /// True: the old connections of both end points are replaced. False: an existing connection
        /// at the start point is continued.
        /// </summary>
        public bool ClearExisting { get; set; }

        protected override void OnBuild(ConnectionManagerM conMgr)
        {
            foreach (ConnectorSet conSet in Sets)
            {
                IConPoint conPnt1, conPnt2;
                GetPointPair(conSet, out conPnt1, out conPnt2);
                if (conPnt1 == null || conPnt2 == null)
                {
                    continue;
                }

                if (ClearExisting && conPnt1.ConnectionM != null && conPnt2.ConnectionM != null && conPnt1.ConnectionM != conPnt2.ConnectionM)
                {
                    conPnt2.ConnectionM.Delete();
                }

                // Connectors are joined at their offset points, so the lane corners are taken
                // from there.
                Point pos1 = RoutePos(conPnt1);
                Point pos2 = RoutePos(conPnt2);

                ConnectionM wire;
                if (Math.Abs(pos1.X - pos2.X) < 0.00001)
                {
                    wire = conMgr.CreateLineConnection(conPnt1, conPnt2, ClearExisting);
                }
                else
                {
                    double lane = HelperPointCoord(conPnt1, conSet);
                    ConPointM corner1 = new ConPointM(new Point(pos1.X, lane));
                    ConPointM corner2 = new ConPointM(new Point(pos2.X, lane));
                    conMgr.CreateLineConnection(conPnt1, corner1, ClearExisting);
                    conMgr.CreateLineConnection(corner1, corner2, false);
                    wire = conMgr.CreateLineConnection(corner2, conPnt2, false);
                }

                _connections.Add(wire);
            }

            base.OnBuild(conMgr);
        }

        private static Point RoutePos(IConPoint conPnt)
        {
            var connector = conPnt as VisualConnectorM;
            return connector != null ? connector.GetOffsetPos() : conPnt.Pos;
        }
    }
}
