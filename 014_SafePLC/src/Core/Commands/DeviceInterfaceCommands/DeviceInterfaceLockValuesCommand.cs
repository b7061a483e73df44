using System.Windows;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    class DeviceInterfaceLockValuesCommand : DeviceInterfaceBaseCommand
    {
        /// <summary>
        /// Determine whether we can execute the command
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            // Always enabled, so execution depends on an active device interface being present.
            return true;
        }

        /// <summary>
        /// Implemented action on execute
        /// </summary>
        /// <param name="parameter">Parameter</param>
        /// <returns>Return value</returns>
        protected override bool OnExecute(object parameter)
        {
            ActiveDiVM.LockValues();

            return true;
        }
    }
}
