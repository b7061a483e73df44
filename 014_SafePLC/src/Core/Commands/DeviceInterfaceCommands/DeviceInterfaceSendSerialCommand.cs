/*
 * A command that calls SendSerial on the active device view model.
 */
namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    class DeviceInterfaceSendSerialCommand : DeviceInterfaceBaseCommand
    {
        #region Overrides

        public override bool CanExecute(object parameter)
        {
            // DialogFormInst is tested before its ConnectClass, so the check stops at the first
            // missing object.
            return IsAnyActiveDiVM && ActiveDiVM.IsInitialized && ActiveDiVM.DialogFormInst != null && ActiveDiVM.DialogFormInst.ConnectClass != null;
        }

        protected override bool OnExecute(object parameter)
        {
            ActiveDiVM.SendSerial();

            return true;
        }

        #endregion
    }
}
