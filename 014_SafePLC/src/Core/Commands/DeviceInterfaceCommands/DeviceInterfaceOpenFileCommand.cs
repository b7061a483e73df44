/*
 * A command that asks the active device view model to open a file and always returns true.
 */
using SafePLC.Core.Interfaces;

namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    internal class DeviceInterfaceOpenFileCommand : DeviceInterfaceBaseCommand
    {
        #region Methods

        protected override bool OnExecute(object parameter)
        {
            ActiveDiVM.OpenFile();

            return true;
        }
        #endregion
    }
}
