namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    class DeviceInterfaceCIPSafetyEditorCommand : DeviceInterfaceBaseCommand
    {
        /// <summary>
        /// Determine whether we can execute the <see cref="P:DeviceInterfaceCIPSafetyEditorCommand" /> command
        /// </summary>
        /// <returns>Whether the command can execute or not</returns>
        public override bool CanExecute(object parameter)
        {
            // Any active device interface is enough, including the dummy one used when no real
            // device exists.
            return IsAnyActiveDiVM;
        }

        /// <summary>
        /// Execute the "CIPSafetyEditor" command
        /// </summary>
        /// <param name="parameter">The command parameter</param>
        protected override bool OnExecute(object parameter)
        {
            ActiveDiVM.CIPSafetyEditor();
            return true;
        }
    }
}
