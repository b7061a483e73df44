/*
 * A command that calls ResetToOriginalSelected on the active device view model.
 */
namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    internal class DeviceInterfaceResetToOriginalSelectedCommand : DeviceInterfaceBaseCommand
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
            ActiveDiVM.ResetToOriginalSelected();

            return true;
        }

        #endregion
    }
}
