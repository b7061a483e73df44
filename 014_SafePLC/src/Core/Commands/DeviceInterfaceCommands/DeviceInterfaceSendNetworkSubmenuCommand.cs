namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    class DeviceInterfaceSendNetworkSubmenuCommand : DeviceInterfaceBaseCommand
    {
        /// <summary>
        /// Determine whether we can execute the command
        /// </summary>
        /// <returns>Can execute the command</returns>
        public override bool CanExecute(object parameter)
        {
            // The command needs a real, initialized device that currently allows sending from the
            // submenu.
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

            ActiveDiVM.SendNetworkSubmenu();
            return true;
        }
    }
}
