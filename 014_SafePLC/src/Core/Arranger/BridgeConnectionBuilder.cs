/*
 * Builds a horizontal bridge for each connector set. Both end points are projected onto a ray at
 * the middle of the band and joined by three line connections, and any network id attribute is
 * then copied onto the resulting wires.
 */
using System.Linq;
using System.Windows;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.Core.Arranger
{
    class BridgeConnectionBuilder : AreaMidConnectionBuilder
    {
        #region Contsructor

        public BridgeConnectionBuilder(string name, SheetVM sheet) : base(name, sheet)
        {
            IsHorizontal = true;
        }

        #endregion
        #region Overrides

        protected override void OnBuild(ConnectionManagerM conMgr)
        {
            double bridgeY = 0.5 * (MaxRange + MinRange);

            PathFinderRay bridgeRay = new PathFinderRay(new Point(0, bridgeY), new Vector(1, 0));

            foreach (ConnectorSet conSet in Sets)
            {
                IConPoint conPnt1, conPnt2;
                GetPointPair(conSet, out conPnt1, out conPnt2);

                Point bridgePnt1, bridgePnt2;
                bridgeRay.Project(conPnt1.Pos, out bridgePnt1, true);
                bridgeRay.Project(conPnt2.Pos, out bridgePnt2, true);

                // When the two end points belong to different existing connections, the connection
                // of the second point is deleted before the new segments are created.
                if (conPnt1.ConnectionM != null && conPnt2.ConnectionM != null && conPnt1.ConnectionM != conPnt2.ConnectionM)
                        conPnt2.ConnectionM.Delete();


                ConPointM conPnt1Second = new ConPointM(bridgePnt1);
                conMgr.CreateLineConnection(conPnt1, conPnt1Second, true);

                ConPointM conPnt2First = new ConPointM(bridgePnt2);
                conMgr.CreateLineConnection(conPnt1Second, conPnt2First, false);

                // Only this last of the three segments is added to _connections.
                ConnectionM wire = conMgr.CreateLineConnection(conPnt2First, conPnt2, false);
                _connections.Add(wire);
            }

            base.OnBuild(conMgr);
        }

        protected override void OnPostBuild()
        {
            // Only the first NetworkIdAttrib is used. It is removed from the builder's attributes,
            // and each connection in Connections receives its own new attribute carrying the same
            // id.
            NetworkIdAttrib networkAttrib = _conAttribs.OfType<NetworkIdAttrib>().FirstOrDefault();
            if (networkAttrib != null)
            {
                _conAttribs.Remove(networkAttrib);
                foreach (ConnectionM con in Connections)
                {
                    con.AddAttrib(new NetworkIdAttrib(networkAttrib.NetworkId));
                }
            }

            base.OnPostBuild();
        }

        #endregion
    }
}
