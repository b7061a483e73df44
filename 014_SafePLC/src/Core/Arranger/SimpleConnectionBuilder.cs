/*
 * Builds one connection for each set in Sets that holds exactly two visual connectors, and adds
 * each to _connections. If the set has other points, their positions become waypoints between the
 * two connectors. Otherwise each endpoint is swapped for its helper where one exists, and the pair
 * is joined by a line connection or a plain connection. ClearExisting decides whether the
 * endpoints' existing connections are removed first.
 */
using System.Linq;
using System.Windows;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.Core.Arranger
{
    internal class SimpleConnectionBuilder : ConnectionBuilder
    {
        #region Constructors

        public SimpleConnectionBuilder(string name, SheetVM sheet) : base(name, sheet)
        {
            // Plain connections are the default, and existing connections are cleared by default.
            UseLinear = false;
            ClearExisting = true;
        }

        #endregion

        #region Members

        public bool UseLinear { get; set; }

        public bool ClearExisting { get; set; }

        #endregion

        #region Support Methods

        protected override void OnBuild(ConnectionManagerM conMgr)
        {
            foreach (var c in Sets)
            {
                var spec = c.Points.OfType<VisualConnectorM>().ToList();
                if (spec.Count == 2)
                {
                    // Uses the manager of the first connector whose sheet's manager differs from
                    // conMgr, so a cross-sheet set is built there; conMgr is used when none
                    // differs.
                    var finalMgr = c.ConnectorsVM.Select(obj => obj.ParentSheetVM.ConnectionManagerVM.ModelAsConnectionManager).FirstOrDefault(obj => obj != conMgr) ?? conMgr;

                    ConnectionM con = null;
                    // Points other than the two connectors count only by position.
                    var extraPoints = c.Points.Except(spec).Select(obj => obj.Pos).ToArray();
                    if (extraPoints.Length != 0)
                    {
                        con = finalMgr.CreateConnectionAtPoints(spec[0], spec[1], extraPoints);
                    }
                    else
                    {
                        var finals = spec.OfType<IConPoint>().ToList();
                        for (int i = 0; i < finals.Count; i++)
                        {
                            // A helper found for an endpoint replaces that endpoint as the
                            // connection end.
                            var helper = c.GetHelperOf(finals[i]);
                            if (helper != null)
                                finals[i] = helper;
                        }

                        // Simple straight line or Bend. -OR- terminal direct connection.
                        if (UseLinear)
                        {
                            con = finalMgr.CreateLineConnection(finals[0], finals[1], ClearExisting, null);
                        }
                        else
                        {
                            if (ClearExisting)
                            {
                                // The existing connection on each endpoint is deleted before the
                                // new one is created.
                                var d = finals[0].ConnectionM;
                                if (d != null)
                                    d.Delete(null);

                                d = finals[1].ConnectionM;
                                if (d != null)
                                    d.Delete(null);
                            }

                            con = finalMgr.CreateConnection(finals[0], finals[1], false);
                        }
                    }
                    // Holds whatever connection the chosen branch returned.
                    _connections.Add(con);
                }
            }
        }

        #endregion
    }
}
