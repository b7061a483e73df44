/*
 * Command that only calls TriggerSafeMode(true) on the active device interface and reports
 * success. It is enabled for a real active non-DCS device that can be stopped.
 */
using SafePLC.Common;
using SafePLC.Core.Utilities;

namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    class DeviceInterfacePMTExport : DeviceInterfaceBaseCommand
    {
        public override bool CanExecute(object parameter)
        {
            return IsRealActiveDiVM && ActiveDiVM.MasterVM != null && !ActiveDiVM.MasterVM.IsDCS && ActiveDiVM.CanStopDevice();
        }

        protected override bool OnExecute(object parameter)
        {
            ActiveDiVM.TriggerSafeMode(true);

            return true;
        }
    }
}
