/*
 * Command that runs SafePMTHelper when any active device interface can both disconnect and run.
 * OnExecute checks this again and returns false without acting once the conditions no longer hold.
 */
namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{

    internal sealed class DeviceInterfaceSafePMTHelperCommand 
        : DeviceInterfaceBaseCommand
    {
        public override bool CanExecute(object parameter)
        {
            return IsAnyActiveDiVM && ActiveDiVM.CanDisconnect() && ActiveDiVM.CanRunDevice();
        }

        protected override bool OnExecute(object parameter)
        {
            if (CanExecute(parameter))
            {
                ActiveDiVM.SafePMTHelper();
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
