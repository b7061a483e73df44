using SafePLC.Core.Commands;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    /// <summary>
    /// This class is a subcommand of the OpenDeviceInterface command. This one open the diag for a Device wich
    /// is stored into the parameter when calling the run.
    /// </summary>
    class DeviceInterfaceOpenForDeviceCommand : BaseCommand
    {
        public override bool CanExecute(object parameter)
        {
            var device = parameter as LogicalDeviceVM;
            if (!base.CanExecute(parameter) || device == null)
                return false;

            // Disabled only when the device interface is already open for this same device.
            return !MainVM.IsDeviceInterfaceMode || MainVM.DocVM.ActiveMasterDevice != device;
        }
        /// <summary>
        /// Execute the "DeviceInterface" command
        /// </summary>
        /// <param name="parameter">The command parameter</param>
        protected override bool OnExecute(object parameter)
        {
            var device = parameter as LogicalDeviceVM;
            if (device == null)
                return false;

            // The active devices must be set before the open command is asked, because its checks
            // depend on which device is active.
            MainVM.DocVM.SetActiveDevices(device);
            
            if (Commands.DeviceInterfaceOpenCommand.CanExecute(null))
            {
                Commands.DeviceInterfaceOpenCommand.Execute(null);
                return true;
            }
            return false;
        }
    }
}
