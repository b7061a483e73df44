namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    class DeviceInterfaceSendProjectCommand : DeviceInterfaceBaseCommand
    {
        /// <summary>
        /// Determine whether we can execute the command
        /// </summary>
        /// <returns>Can execute the command</returns>
        public override bool CanExecute(object parameter)
        {
            // Uses the same send-submenu conditions as sending the configuration.
            return IsRealActiveDiVM && ActiveDiVM.IsInitialized && ActiveDiVM.CanSendConfigSubmenu();
        }

        /// <summary>
        /// Implemented action on execute
        /// </summary>
        /// <param name="parameter">Parameter</param>
        /// <returns>Return value</returns>
        protected override bool OnExecute(object parameter)
        {
            // Re-checks the conditions because the state may have changed since the UI last
            // queried CanExecute.
            if (!CanExecute(parameter))
                return false;

            ActiveDiVM.SendProject();
            return true;
        }
    }
}
