/*
 * A command that calls SelectAll on the active device view model, enabled only once that view
 * model is initialized.
 */
namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    class DeviceInterfaceSelectAllCommand : DeviceInterfaceBaseCommand
    {
        #region Overrides

        public override bool CanExecute(object parameter)
        {
            return IsAnyActiveDiVM && ActiveDiVM.IsInitialized;
        }

        protected override bool OnExecute(object parameter)
        {
            ActiveDiVM.SelectAll();

            return true;
        }

        #endregion
    }
}
