/*
 * Ribbon command that asks the active device interface to change its security password. It is
 * enabled only for a real active device that can disconnect and whose master exists and is not
 * DCS.
 */
namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{

    internal class DeviceInterfaceChangeSecurityCommand 
        : DeviceInterfaceBaseCommand
    {
        public override bool CanExecute(object parameter)
        {
            return IsRealActiveDiVM && ActiveDiVM.CanDisconnect() && ActiveDiVM.MasterVM != null && !ActiveDiVM.MasterVM.IsDCS;
        }

        protected override bool OnExecute(object parameter)
        {
            ActiveDiVM.ChangeSecurityPassword();
            return true;
        }
    }
}
