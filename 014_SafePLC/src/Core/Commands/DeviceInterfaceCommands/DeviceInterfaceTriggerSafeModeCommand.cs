namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    /// <summary>
    /// Class for triggering the safe mode on the device
    /// </summary>
    class DeviceInterfaceTriggerSafeModeCommand : DeviceInterfaceBaseCommand
    {
        /// <summary>
        /// Determine whether we can execute the command
        /// </summary>
        /// <returns>Can execute the command</returns>
        public override bool CanExecute(object parameter)
        {
            // Only a real device can be switched into safe mode; the dummy device never qualifies.
            return IsRealActiveDiVM;
        }

        /// <summary>
        /// Implemented action on execute
        /// </summary>
        /// <param name="parameter">Parameter</param>
        /// <returns>Return value</returns>
        protected override bool OnExecute(object parameter)
        {
            ActiveDiVM.TriggerSafeMode();
            return true;
        }
    }
}
