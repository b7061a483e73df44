namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    class DeviceInterfaceGenerateReportCommand : DeviceInterfaceBaseCommand
    {
        /// <summary>
        /// Determine whether we can execute the command
        /// </summary>
        /// <returns>Can execute the command</returns>
        public override bool CanExecute(object parameter)
        {
            // Works with the dummy device whenever its interface allows a report.
            return IsAnyActiveDiVM && ActiveDiVM.CanGenerateReport();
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

            ActiveDiVM.GenerateReport();
            return true;
        }
    }
}
