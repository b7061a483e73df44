/*
 * A command that saves the active device's file through its view model.
 */
using SafePLC.MVVM.ViewModel;

namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    internal class DeviceInterfaceSaveFileCommand : DeviceInterfaceBaseCommand
    {
        #region Overrides

        public override bool CanExecute(object parameter)
        {
            // The base check runs first; after that, a null CurrentUser disables the command.
            if (!base.CanExecute(parameter))
                return false;

            if (MainVM.CurrentUser == null)
            {
                return false;
            }
            return true;
        }

        protected override bool OnExecute(object parameter)
        {
            ActiveDiVM.SaveFile();

            return true;
        }

        #endregion
    }
}
