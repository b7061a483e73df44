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
            // Works with any active interface that reports locking is allowed, and, once a host
            // has told the signed state of the shown report (SafePMT), only while it is signed.
            return IsAnyActiveDiVM && ActiveDiVM.CanLockConfig() && _isReportSigned != false;
        }

        private bool? _isReportSigned;

        /// <summary>
        /// Tells whether the report of the configuration is signed; locking waits for it.
        /// </summary>
        public void SetReportSigned(bool isReportSigned)
        {
            _isReportSigned = isReportSigned;
            RaiseCanExecuteChanged();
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
