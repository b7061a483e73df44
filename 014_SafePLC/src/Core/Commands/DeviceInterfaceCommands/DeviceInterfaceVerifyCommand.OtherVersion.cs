/*
 * Command that verifies configurations through the active device interface. Any active interface
 * qualifies, the dummy fallback included, provided it is initialized and its dialog form has a
 * connection object; execution always reports success.
 */
using SafePLC.Core.Diag;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    /// <summary>
    /// Verify config via device interface.
    /// </summary>
    class DeviceInterfaceVerifyCommand : DeviceInterfaceBaseCommand
    {
        /// <inheritdoc />
        public override bool CanExecute(object parameter)
        {
            return IsAnyActiveDiVM && ActiveDiVM.IsInitialized && ActiveDiVM.DialogFormInst.ConnectClass != null;
        }
        /// <inheritdoc />
        protected override bool OnExecute(object parameter)
        {
            ActiveDiVM.VerifyConfigurations();
            return true;
        }
    }
}
