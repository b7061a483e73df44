/*
 * A command that runs the active device, passing the document view model.
 */
namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    internal sealed class DeviceInterfaceRunCommand : DeviceInterfaceBaseCommand
    {
        #region Overrides

        public override bool CanExecute(object parameter)
        {
            return IsAnyActiveDiVM && ActiveDiVM.CanRunDevice();
        }

        protected override bool OnExecute(object parameter)
        {
            // Repeats the CanExecute check so that a direct call returns false instead of running
            // a device that cannot run.
            if (!CanExecute(parameter))
                return false;

            ActiveDiVM.RunDevice(MainVM.DocVM);

            return true;
        }

        #endregion
    }
}
