namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    sealed class DeviceInterfaceConnectCommand : DeviceInterfaceBaseCommand
    {
        /// <summary>
        /// Determine whether we can execute the <see cref="P:DeviceInterfaceConnectCommand" /> command
        /// </summary>
        /// <returns>Whether the command can execute or not</returns>
        public override bool CanExecute(object parameter)
        {
            // The device must be initialized and its interface must report that a connection is
            // possible.
            return IsAnyActiveDiVM && ActiveDiVM.IsInitialized && ActiveDiVM.CanConnect();
        }

        /// <summary>
        /// Execute the "DeviceInterfaceConnect" command
        /// </summary>
        /// <param name="parameter">The command parameter</param>
        protected override bool OnExecute(object parameter)
        {
            // Re-checks the conditions because the state may have changed since the UI last
            // queried CanExecute.
            if (!CanExecute(parameter))
                return false;

            ActiveDiVM.Connect();
            return true;
        }
    }
}
