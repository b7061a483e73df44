/*
 * A command that calls UnlockValues on the active device view model.
 */
using System.Windows;
using SafePLC.Core.Interfaces;

namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    class DeviceInterfaceUnlockValuesCommand : DeviceInterfaceBaseCommand
    {
        #region Overrides

        /// <summary>
        /// Always enabled; this command checks no condition on the device or the user.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            return true;
        }

        protected override bool OnExecute(object parameter)
        {
            ActiveDiVM.UnlockValues();

            return true;
        }

        #endregion
    }
}
