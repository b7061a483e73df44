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
            // A host that compiles the PMT configuration itself (SafePMT) hands it in to be sent.
            if (_pmtExportConfig != null)
                ActiveDiVM.SendPMTConfig(_pmtExportConfig);
            else
                ActiveDiVM.SendConfig(false);

            return true;
        }

        private byte[] _pmtExportConfig;

        /// <summary>
        /// Sets the PMT configuration this command sends; false when there is none.
        /// </summary>
        public bool SetPmtExportConfig(byte[] cfg)
        {
            _pmtExportConfig = cfg != null && cfg.Length > 0 ? cfg : null;
            RaiseCanExecuteChanged();
            return _pmtExportConfig != null;
        }

        #endregion
    }
}
