/*
 * A command that validates and saves through the active device view model.
 */
using SafePLC.MVVM.ViewModel;

namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    class DeviceInterfaceValidateAndSaveCommand : DeviceInterfaceBaseCommand
    {
        #region Overrides

        public override bool CanExecute(object parameter)
        {
            // Enabled whenever CurrentUser is set; this command checks nothing about the active
            // device.
            if (MainVM.CurrentUser == null)
            {
                return false;
            }
            return true;
        }

        protected override bool OnExecute(object parameter)
        {
            ActiveDiVM.ValidateAndSave();

            return true;
        }

        #endregion
    }
}
