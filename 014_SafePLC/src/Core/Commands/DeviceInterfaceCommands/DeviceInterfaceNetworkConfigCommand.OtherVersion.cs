/*
 * Command that sends the network configuration through the active device interface, enabled only
 * when that interface has a real, non-dummy master and itself reports it can send; execution does
 * not re-test these conditions.
 */
using SafePLC.Core.Diag;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    /// <summary>
    /// Send network config via device interface.
    /// </summary>
    class DeviceInterfaceNetworkConfigCommand : DeviceInterfaceBaseCommand
    {
        /// <inheritdoc />
        public override bool CanExecute(object parameter)
        {
            return IsRealActiveDiVM && ActiveDiVM.CanSendNetworkConfig();
        }
        /// <inheritdoc />
        protected override bool OnExecute(object parameter)
        {
            ActiveDiVM.SendNetworkConfig();
            return true;
        }
    }

}
