/*
 * Builds one horizontal line named SDBusDev from the point pair of the first set only, then runs
 * the base build step.
 */
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document;
using System.Linq;

namespace SafePLC.Core.Arranger
{
    class SDBusDevConnectionBuilder : AreaMidConnectionBuilder
    {
        public SDBusDevConnectionBuilder(SheetVM sheet)
            : base("SDBusDev", sheet)
        {
            IsHorizontal = true;
        }

        protected override void OnBuild(ConnectionManagerM conMgr)
        {
            IConPoint src, dest;
            // First throws when no set was added.
            GetPointPair(Sets.First(), out src, out dest);

            var connection = conMgr.CreateLineConnection(src, dest, true);

            _connections.Add(connection);

            base.OnBuild(conMgr);
        }
    }
}
