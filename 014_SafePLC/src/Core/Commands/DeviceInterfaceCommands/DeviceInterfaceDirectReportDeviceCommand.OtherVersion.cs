/*
 * Command that requests a direct device report from the active device interface; any active
 * interface enables it, the dummy fallback included, and execution always reports success.
 */
using System.Windows;
using SafePLC.Core.Diag;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    /// <summary>
    /// Read device interface.
    /// </summary>
    class DeviceInterfaceDirectReportDeviceCommand : DeviceInterfaceBaseCommand
    {
        /// <inheritdoc />
        public override bool CanExecute(object parameter)
        {
            return IsAnyActiveDiVM;
        }
        /// <inheritdoc />
        protected override bool OnExecute(object parameter)
        {
            ActiveDiVM.DirectReportDevice();
            return true;
        }
    }

}
