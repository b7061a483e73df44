/*
 * A command that opens the settings of an initialized active device that has a dialog form.
 */
namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    class DeviceInterfaceShowSettingsCommand : DeviceInterfaceBaseCommand
    {
        #region Overrides

        public override bool CanExecute(object parameter)
        {
            return IsAnyActiveDiVM && ActiveDiVM.IsInitialized && ActiveDiVM.DialogFormInst != null;
        }

        protected override bool OnExecute(object parameter)
        {
            // Checked again so that a direct call does nothing when the dialog form is missing.
            if (!CanExecute(parameter))
                return false;

            ActiveDiVM.ShowSettings();

            return true;
        }

        #endregion
    }
}
