namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    class DeviceInterfaceReadProjectCommand : DeviceInterfaceBaseCommand
    {
        /// <summary>
        /// Determine whether we can execute the command
        /// </summary>
        /// <returns>Can execute the command</returns>
        public override bool CanExecute(object parameter)
        {
            // Uses the same read-submenu conditions as reading the configuration.
            return IsRealActiveDiVM && ActiveDiVM.IsInitialized && ActiveDiVM.CanReadConfigSubmenu();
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

            ActiveDiVM.ReadProject();
            return true;
        }
    }
}
