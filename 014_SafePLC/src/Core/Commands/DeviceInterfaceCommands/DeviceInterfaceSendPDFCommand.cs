/*
 * A command that sends the PDF through the active device view model when IsRealActiveDiVM holds
 * and the device reports that it can send it.
 */
namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    class DeviceInterfaceSendPDFCommand : DeviceInterfaceBaseCommand
    {
        #region Overrides

        public override bool CanExecute(object parameter)
        {
            return IsRealActiveDiVM && ActiveDiVM.CanSendPDF();
        }

        protected override bool OnExecute(object parameter)
        {
            ActiveDiVM.SendPDF();

            return true;
        }

        #endregion
    }
}
