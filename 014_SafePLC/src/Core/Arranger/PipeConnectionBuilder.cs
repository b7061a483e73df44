/*
 * Draws one straight line per connector set between the two points GetPointPair yields, skipping
 * sets where either point is null, then runs the base build step.
 */
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.Core.Arranger
{
    class PipeConnectionBuilder : AreaConnectionBuilder
    {
        public PipeConnectionBuilder(string name, SheetVM sheet, bool isHorizontal = false)
            : base(name, sheet)
        {
            IsHorizontal = isHorizontal;
        }

        protected override void OnBuild(ConnectionManagerM conMgr)
        {
            foreach (var iterCon in Sets)
            {
                IConPoint src, dest;
                GetPointPair(iterCon, out src, out dest);

                if (src != null && dest != null)
                {
                    // Passes false, as the bus builder does for its drop lines.
                    _connections.Add(conMgr.CreateLineConnection(src, dest, false));
                }
            }

            base.OnBuild(conMgr);
        }
    }
}
