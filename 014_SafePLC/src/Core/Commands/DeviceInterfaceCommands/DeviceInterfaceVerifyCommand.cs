namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    class DeviceInterfaceVerifyCommand : DeviceInterfaceBaseCommand
    {
        /// <summary>
        /// Determine whether we can execute the command
        /// </summary>
        /// <returns>Can execute the command</returns>
        public override bool CanExecute(object parameter)
        {
            // Requires a real device whose interface currently allows sending.
            return IsRealActiveDiVM && ActiveDiVM.CanSendConfig();
        }

        /// <summary>
        /// Implemented action on execute
        /// </summary>
        /// <param name="parameter">Parameter</param>
        /// <returns>Return value</returns>
        protected override bool OnExecute(object parameter)
        {
            // Unlike the other send commands, this one does not re-check its conditions before
            // running.
            ActiveDiVM.VerifyConfigurations();

            return true;
        }
    }
}
