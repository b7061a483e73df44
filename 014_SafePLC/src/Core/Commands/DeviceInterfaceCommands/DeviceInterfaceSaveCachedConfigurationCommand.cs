/*
 * Saves the cached configuration of the active device interface, enabled only when a current user
 * is set and an interface is active.
 */
using System.Windows;

namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    class DeviceInterfaceSaveCachedConfigurationCommand : DeviceInterfaceBaseCommand
    {
        public override bool CanExecute(object parameter)
        {
            if (MVVM.ViewModel.MainVM.CurrentUser == null)
                return false;
            return IsAnyActiveDiVM;
        }

        protected override bool OnExecute(object parameter)
        {
            ActiveDiVM.SaveCachedConfiguration();
            return true;
        }


    }
}
