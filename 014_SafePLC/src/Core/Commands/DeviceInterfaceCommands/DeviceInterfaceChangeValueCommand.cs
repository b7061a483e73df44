/*
 * Forwards a change-value request to the active device interface view model, with no enabling
 * condition of its own.
 */
namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    class DeviceInterfaceChangeValueCommand : DeviceInterfaceBaseCommand
    {
        public override bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Implemented action on execute
        /// </summary>
        /// <param name="parameter">Parameter</param>
        /// <returns>Return value</returns>
        protected override bool OnExecute(object parameter)
        {
            // CanExecute always returns true, so this null check is the only guard, and false
            // reports that nothing ran.
            if (ActiveDiVM == null)
            {
                return false;
            }
            ActiveDiVM.ChangeValue();
            return true;
        }
    }
}
