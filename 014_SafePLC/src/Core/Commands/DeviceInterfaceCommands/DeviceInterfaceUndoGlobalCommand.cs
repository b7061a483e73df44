/*
 * A command that calls UndoGlobal on the active device view model, enabled only while the device
 * is not locked.
 */
namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    class DeviceInterfaceUndoGlobalCommand: DeviceInterfaceBaseCommand
    {
        #region Overrides

        public override bool CanExecute(object parameter)
        {
            return IsAnyActiveDiVM && !ActiveDiVM.IsDeviceLocked;
        }
        protected override bool OnExecute(object parameter)
        {
            ActiveDiVM.UndoGlobal();

            return true;
        }

        #endregion
    }
}
