/*
 * A command that calls ResetToOriginalGlobal on the active device view model.
 */
namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    internal class DeviceInterfaceResetToOriginalGlobalCommand : DeviceInterfaceBaseCommand
    {
        #region Overrides

        public override bool CanExecute(object parameter)
        {
            // Enabled only for an initialized device whose dialog form has a parent class and that
            // is not locked.
            return IsAnyActiveDiVM && ActiveDiVM.IsInitialized && ActiveDiVM.DialogFormInst.MyParentClass != null && !ActiveDiVM.IsDeviceLocked;
        }

        protected override bool OnExecute(object parameter)
        {
            ActiveDiVM.ResetToOriginalGlobal();

            return true;
        }

        #endregion
    }
}
