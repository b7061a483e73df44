namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    class DeviceInterfaceLockConfigCommand : DeviceInterfaceBaseCommand
    {
        /// <summary>
        /// Determine whether we can execute the command
        /// </summary>
        /// <returns>Can execute the command</returns>
        public override bool CanExecute(object parameter)
        {
            // Works with any active interface that reports locking is allowed.
            return IsAnyActiveDiVM && ActiveDiVM.CanLockConfig();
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

            ActiveDiVM.LockConfig();
            return true;
        }
    }
}
