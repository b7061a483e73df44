/*
 * Command that triggers safe mode through the active device interface; it is enabled only for an
 * interface with a real, non-dummy master and always reports success.
 */
using SafePLC.Core.Diag;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    /// <summary>
    /// Set device interface to safe mode.
    /// </summary>
    class DeviceInterfaceTriggerSafeModeCommand : DeviceInterfaceBaseCommand
    {
        /// <inheritdoc />
        public override bool CanExecute(object parameter)
        {
            return IsRealActiveDiVM;
        }
        /// <inheritdoc />
        protected override bool OnExecute(object parameter)
        {
            ActiveDiVM.TriggerSafeMode();
            return true;
        }
    }
}
