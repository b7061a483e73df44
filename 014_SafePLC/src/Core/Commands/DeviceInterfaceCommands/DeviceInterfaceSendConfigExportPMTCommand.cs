namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    /// <summary>
    /// Class for sending export configuration to device
    /// </summary>
    class DeviceInterfaceSendConfigExportPMTCommand : DeviceInterfaceBaseCommand
    {
        /// <summary>
        /// Determine whether we can execute the command
        /// </summary>
        /// <returns>Can execute the command</returns>
        public override bool CanExecute(object parameter)
        {
            // Requires a real device whose interface reports that sending is currently allowed.
            return IsRealActiveDiVM && ActiveDiVM.CanSendConfig();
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
            if (ActiveDiVM == null)
                return false;

            // True selects the PMT variant of the export send; the plain export command passes
            // false.
            ActiveDiVM.SendExportConfig(true);

            return true;
        }
    }
}
