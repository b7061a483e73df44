/*
 * Rejoins each connector set as a chain. Connectors are sorted left to right, their old
 * connections are deleted, and each neighbouring pair is joined, so n connectors give n-1
 * connections.
 */
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document;
using System;
using System.Linq;

namespace SafePLC.Core.Arranger
{
    class MultiConnectionBuilder : ConnectionBuilder
    {
        public MultiConnectionBuilder(string name, SheetVM sheet)
            : base(name, sheet)
        {
        }

        protected override void OnBuild(ConnectionManagerM conMgr)
        {
            foreach (var iterSet in Sets)
            {
                // Uses the manager of the first connector sheet that differs from this builder's,
                // else the builder's own.
                var target = iterSet.ConnectorsVM.Select(obj => obj.ParentSheetVM.ConnectionManagerVM.ModelAsConnectionManager)
                                                 .FirstOrDefault(obj => obj != conMgr) ?? conMgr;

                var connectors = iterSet.ConnectorsVM.ToList();
                // For example, AbsLeft values 30, 10, 20 sort to 10, 20, 30 and are joined as
                // 10–20 and 20–30.
                connectors.Sort((con1, con2) => con1.AbsLeft.CompareTo(con2.AbsLeft));

                var connections = connectors.Select(obj => obj.ConnectionVM.ModelAsConnectionM)
                                            .Distinct().Where(obj => obj != null).ToList();
                connections.ForEach(obj => obj.Delete());

                for (int i = 0; i < connectors.Count - 1; i++)
                {
                    var newConnection = target.CreateConnection(connectors[i].ModelAsConnector, connectors[i + 1].ModelAsConnector);
                    // Null and repeated results are skipped.
                    if(newConnection != null && !_connections.Contains(newConnection)) _connections.Add(newConnection);
                }
            }
        }
    }
}
