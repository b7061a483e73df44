/*
 * Command that calls ConfigToSD on the active device interface.
 */
namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{

    internal class DeviceInterfaceConfigToSDCommand
        : DeviceInterfaceBaseCommand
    {
        public override bool CanExecute(object parameter)
        {
            return IsRealActiveDiVM && ActiveDiVM.IsInitialized && ActiveDiVM.CanSendConfigSubmenu();
        }

        protected override bool OnExecute(object parameter)
        {
            // The condition is checked again here, so a call that bypasses the enabled state
            // returns false and does nothing.
            if (CanExecute(parameter))
            {
                ActiveDiVM.ConfigToSD();
                return true;
            } else
            {
                return false;
            }
        }
    }
}
