/*
 * A command that calls SaveAsFile on the active device view model and always returns true.
 */
using SafePLC.Core.Interfaces;

namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    internal class DeviceInterfaceSaveAsFileCommand : DeviceInterfaceBaseCommand
    {
        #region Overrides

        protected override bool OnExecute(object parameter)
        {
            ActiveDiVM.SaveAsFile();

            return true;
        }

        #endregion
    }
}
