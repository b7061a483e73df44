/*
 * A command that sends the SMF when IsRealActiveDiVM holds and the active device's CanSendSMF is
 * true.
 */
namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    class DeviceInterfaceSendSMFCommand : DeviceInterfaceBaseCommand
    {
        #region Overrides

        public override bool CanExecute(object parameter)
        {
            return IsRealActiveDiVM && ActiveDiVM.CanSendSMF;
        }

        protected override bool OnExecute(object parameter)
        {
            ActiveDiVM.SendSMF();

            return true;
        }

        #endregion
    }
}
