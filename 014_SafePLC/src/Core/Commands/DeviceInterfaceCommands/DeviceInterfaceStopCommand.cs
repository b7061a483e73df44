/*
 * A command that stops the active device when its view model reports that it can be stopped.
 */
namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    internal sealed class DeviceInterfaceStopCommand : DeviceInterfaceBaseCommand
    {
        #region Methods

        public override bool CanExecute(object parameter)
        {
            return IsAnyActiveDiVM && ActiveDiVM.CanStopDevice();
        }

        protected override bool OnExecute(object parameter)
        {
            // The guard is repeated here so that a direct call returns false instead of stopping
            // the device.
            if (!CanExecute(parameter))
                return false;

            ActiveDiVM.StopDevice();

            return true;
        }

        #endregion
    }
}
