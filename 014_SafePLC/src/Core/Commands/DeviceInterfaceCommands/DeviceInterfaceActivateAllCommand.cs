using SafePLC.MVVM.ViewModel;

namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    class DeviceInterfaceActivateAllCommand : DeviceInterfaceBaseCommand
    {
        /// <summary>
        /// Determine whether we can execute the <see cref="P:DeviceInterfaceActivateAllCommand" /> command
        /// </summary>
        /// <returns>Whether the command can execute or not</returns>
        public override bool CanExecute(object parameter)
        {
            // A locked device cannot have its outputs switched.
            return IsAnyActiveDiVM && ActiveDiVM.IsInitialized && !ActiveDiVM.IsDeviceLocked;
        }

        /// <summary>
        /// Implemented action on execute
        /// </summary>
        /// <param name="parameter">Parameter</param>
        /// <returns>Return value</returns>
        protected override bool OnExecute(object parameter)
        {
            ActiveDiVM.ActivateAll();
            return true;
        }
    }
}
