/*
 * A command that sends the PRF table when IsRealActiveDiVM holds and the active device's
 * CanSendPRFTable is true.
 */
namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    class DeviceInterfaceSendPRFTableCommand : DeviceInterfaceBaseCommand
    {
        #region Overrides

        public override bool CanExecute(object parameter)
        {
            return IsRealActiveDiVM && ActiveDiVM.CanSendPRFTable;
        }

        protected override bool OnExecute(object parameter)
        {
            ActiveDiVM.SendPRFTable();

            return true;
        }

        #endregion
    }
}
