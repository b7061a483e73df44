/*
 * Enabled whenever any device interface is active, the dummy fallback included; execution requests
 * a direct device report and returns true.
 */
namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    class DeviceInterfaceDirectReportDeviceCommand : DeviceInterfaceBaseCommand
    {
        public override bool CanExecute(object parameter)
        {
            return IsAnyActiveDiVM;
        }

        protected override bool OnExecute(object parameter)
        {
            ActiveDiVM.DirectReportDevice();
            return true;
        }
    }
}
