namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    class DeviceInterfaceShowExportDialogCommand : DeviceInterfaceBaseCommand
    {
        /// <summary>
        /// Determine whether we can execute the <see cref="P:DeviceInterfaceShowExportDialogCommand" /> command
        /// </summary>
        /// <returns>Whether the command can execute or not</returns>
        public override bool CanExecute(object parameter)
        {
            // Only one export dialog may be open at a time across all devices, real and dummy.
            return !IsAnyExportDialogShowing && IsRealActiveDiVM && ActiveDiVM.CanShowExportDialog();
        }

        /// <summary>
        /// Implemented action on execute
        /// </summary>
        /// <param name="parameter">Parameter</param>
        /// <returns>Return value</returns>
        protected override bool OnExecute(object parameter)
        {
            if (!CanExecute(parameter))
                return false;

            ActiveDiVM.ShowExportDialog();
            return true;
        }
    }
}
