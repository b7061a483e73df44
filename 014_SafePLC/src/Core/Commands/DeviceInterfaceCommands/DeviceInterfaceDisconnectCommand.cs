namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    sealed class DeviceInterfaceDisconnectCommand : DeviceInterfaceBaseCommand
    {
        /// <summary>
        /// Determine whether we can execute the <see cref="P:DeviceInterfaceDisconnectCommand" /> command
        /// </summary>
        /// <returns>Whether the command can execute or not</returns>
        public override bool CanExecute(object parameter)
        {
            // Initialization is not required, so disconnecting stays possible whatever the device
            // state.
            return IsAnyActiveDiVM && ActiveDiVM.CanDisconnect();
        }

        /// <summary>
        /// Execute the "DeviceInterfaceDisconnect" command
        /// </summary>
        /// <param name="parameter">The command parameter</param>
        protected override bool OnExecute(object parameter)
        {
            if (!CanExecute(parameter))
                return false;

            ActiveDiVM.Disconnect();
            return true;
        }
    }
}
