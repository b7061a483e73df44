/*
 * Command that sends the profile configuration through the active device interface; it is enabled
 * only for an interface with a real, non-dummy master and always reports success.
 */
using SafePLC.Core.Diag;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    /// <summary>
    /// Send profile config via device interface.
    /// </summary>
    class DeviceInterfaceSendProfileConfigCommand : DeviceInterfaceBaseCommand
    {
        /// <inheritdoc />
        public override bool CanExecute(object parameter)
        {
            return IsRealActiveDiVM;
        }
        /// <inheritdoc />
        protected override bool OnExecute(object parameter)
        {
            ActiveDiVM.SendProfileConfig();
            return true;
        }
    }
}
