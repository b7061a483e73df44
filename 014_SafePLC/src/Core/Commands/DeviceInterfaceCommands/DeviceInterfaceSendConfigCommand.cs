namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    class DeviceInterfaceSendConfigCommand : DeviceInterfaceBaseCommand
    {
        #region Overrides

        public override bool CanExecute(object parameter)
        {
            // Only a real device interface can receive a configuration.
            return IsRealActiveDiVM && ActiveDiVM.CanSendConfig();
        }

        protected override bool OnExecute(object parameter)
        {
            // CanExecute is checked again because state may change between the UI query and
            // execution.
            if (!CanExecute(parameter))
                return false;

            if (ActiveDiVM == null)
                return false;

            // Sends the configuration with the flag set to false.
            ActiveDiVM.SendConfig(false);

            return true;
        }

        #endregion
    }
}
