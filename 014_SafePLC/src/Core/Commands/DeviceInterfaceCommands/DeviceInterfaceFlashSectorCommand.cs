/*
 * Enables flashing a sector on the active device interface only when one is active, it can send
 * configuration, and its master is modular or compact. OnExecute rechecks these conditions before
 * calling FlashSector.
 */
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.DeviceInterface;

namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    internal class DeviceInterfaceFlashSectorCommand : DeviceInterfaceBaseCommand
    {
        public override bool CanExecute(object parameter)
        {
            return IsAnyActiveDiVM && ActiveDiVM.CanSendConfig() && ActiveDiVM.MasterVM != null && (ActiveDiVM.MasterVM.IsModular || ActiveDiVM.MasterVM.IsCompact);
        }

        protected override bool OnExecute(object parameter)
        {
            if (!CanExecute(parameter))
            {
                return false;
            }

            ActiveDiVM.FlashSector();

            return true;
        }
    }
}
