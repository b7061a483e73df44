/*
 * Calls GeneratePMT2Report on the active device interface. This is allowed only for a real active
 * interface whose master exists and is not DCS, and OnExecute returns false without acting when
 * that check fails.
 */
using SafePLC.MVVM.ViewModel.DeviceInterface;

namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    internal class DeviceInterfaceGenerateReportPMT2Command : DeviceInterfaceBaseCommand
    {
        public override bool CanExecute(object parameter)
        {
            return IsRealActiveDiVM && ActiveDiVM.MasterVM != null && !ActiveDiVM.MasterVM.IsDCS;
        }

        protected override bool OnExecute(object parameter)
        {
            if (!CanExecute(parameter))
            {
                return false;
            }

            this.ActiveDiVM.GeneratePMT2Report();

            return true;
        }
    }
}
