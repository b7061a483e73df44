/*
 * Command that asks the active device interface to reset its password. It is enabled for a real
 * active device that can disconnect and has a non-DCS master.
 */
namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{

    internal class DeviceInterfaceResetSecurityCommand
        : DeviceInterfaceBaseCommand
    {
        public override bool CanExecute(object parameter)
        {
            return IsRealActiveDiVM && ActiveDiVM.CanDisconnect() && ActiveDiVM.MasterVM != null && !ActiveDiVM.MasterVM.IsDCS;
        }

        protected override bool OnExecute(object parameter)
        {
            ActiveDiVM.ResetPassword();
            return true;
        }
    }
}
