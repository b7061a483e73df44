
/*
 * Command that runs SCXSafeMode on the active device interface. It is enabled for a real active
 * device that can disconnect and has a non-DCS master.
 */
namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    internal class DeviceInterfaceSCXSafeModeCommand : DeviceInterfaceBaseCommand
    {
        public override bool CanExecute(object parameter)
        {
            return IsRealActiveDiVM && ActiveDiVM.CanDisconnect() && ActiveDiVM.MasterVM != null && !ActiveDiVM.MasterVM.IsDCS;
        }

        protected override bool OnExecute(object parameter)
        {
            ActiveDiVM.SCXSafeMode();
            return true;
        }
    }
}
