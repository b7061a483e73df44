/*
 * A command that calls UndoSelected on the active device view model.
 */
using SafePLC.Core.Interfaces;

namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    class DeviceInterfaceUndoSelectedCommand : DeviceInterfaceBaseCommand
    {
        #region Overrides

        /// <summary>
        /// Enabled only when an active device view model exists and its device is not locked.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            return IsAnyActiveDiVM && !ActiveDiVM.IsDeviceLocked;
        }

        protected override bool OnExecute(object parameter)
        {
            ActiveDiVM.UndoSelected();

            return true;
        }

        #endregion
    }
}
