using System.Linq;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.Core.Arranger
{
    internal class TerminalDeleteConHandler : DeleteConHandler
    {
        public TerminalDeleteConHandler(SchemeVM scheme) : base(scheme)
        {
        }

        public override void OnHandle(bool isAutoArrange)
        {
            foreach (var a in _conSets)
            {
                // Only if a single Device is connected to a single Peripheral and all intermediates have logs. Otherwise, we don't have any anchor.
                var dev = (VisualItemVM)a.ElementsWithLog.FirstOrDefault(obj => obj.IsDevice);
                // Don't update physical through a connection. So, we're not checking rendered here. Pure logical.
                if (dev != null && a.ElementsWithLog.Count(obj => obj.IsPeripheral) == 1)
                {
                    var per = a.ElementsWithLog.FirstOrDefault(obj => obj.IsPeripheral);
                    dev.LogicalElementVM.DisconnectFrom(per.LogicalElementVM);
                    // Terminals are deleted only during auto-arrange; otherwise only the logical
                    // link is removed.
                    if (isAutoArrange)
                    {
                        a.ElementsWithLog.Where(obj => obj.IsTerminal).ToList().ForEach(obj => obj.DoDelete());
                    }
                }
            }
            // Runs after the logical links are cut, so the base handling sees the sets in their
            // disconnected state.
            base.OnHandle(isAutoArrange);
        }
    }
}
