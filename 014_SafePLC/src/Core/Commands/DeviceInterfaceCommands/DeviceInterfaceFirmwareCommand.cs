namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    class DeviceInterfaceFirmwareCommand : DeviceInterfaceBaseCommand
    {
        /// <summary>
        /// Determine whether we can execute the <see cref="P:DeviceInterfaceFirmwareCommand" /> command
        /// </summary>
        /// <returns>Whether the command can execute or not</returns>
        public override bool CanExecute(object parameter)
        {
            // Any active device interface is enough, including the dummy one.
            return IsAnyActiveDiVM;
        }

        /// <summary>
        /// Implemented action on execute
        /// </summary>
        /// <param name="parameter">Parameter</param>
        /// <returns>Return value</returns>
        protected override bool OnExecute(object parameter)
        {
            ActiveDiVM.FirmwareEditor();
            return true;
        }
    }
}
