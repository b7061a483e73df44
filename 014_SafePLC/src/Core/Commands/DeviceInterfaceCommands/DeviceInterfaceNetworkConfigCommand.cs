namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    class DeviceInterfaceNetworkConfigCommand : DeviceInterfaceBaseCommand
    {
        /// <summary>
        /// Determine whether we can execute the command
        /// </summary>
        /// <returns>Can execute the command</returns>
        public override bool CanExecute(object parameter)
        {
            // Requires a real device whose interface currently allows sending a network
            // configuration.
            return IsRealActiveDiVM && ActiveDiVM.CanSendNetworkConfig();
        }

        /// <summary>
        /// Implemented action on execute
        /// </summary>
        /// <param name="parameter">Parameter</param>
        /// <returns>Return value</returns>
        protected override bool OnExecute(object parameter)
        {
            // Projects in the "SDM" series use the alternate form of the network configuration
            // send.
            if (ActiveDiVM.MasterVM.ProjectSeries != null && ActiveDiVM.MasterVM.ProjectSeries == "SDM")
            {
                ActiveDiVM.SendNetworkConfig(true);
            }
            else
            {
                ActiveDiVM.SendNetworkConfig(false);
            }
            return true;
        }
    }
}
