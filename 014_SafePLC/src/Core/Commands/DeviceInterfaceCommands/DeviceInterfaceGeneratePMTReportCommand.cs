namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    /// <summary>
    /// Class for generating the PMT report
    /// </summary>
    class DeviceInterfaceGeneratePMTReportCommand : DeviceInterfaceBaseCommand
    {
        /// <summary>
        /// Determine whether we can execute the command
        /// </summary>
        /// <returns>Can execute the command</returns>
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
            ActiveDiVM.GeneratePMTReport();
            return true;
        }
    }
}
