/*
 * Command that reads the project through the active device interface, enabled only for an
 * initialized interface on a real master whose read-configuration submenu is allowed.
 */
using System.CodeDom;
using System.Windows;
using IPAddressAdministrator;
using SafePLC.Core.Diag;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    /// <summary>
    /// Read project via device interface.
    /// </summary>
    internal class DeviceInterfaceReadProjectCommand : DeviceInterfaceBaseCommand
    {
        /// <inheritdoc />
        public override bool CanExecute(object parameter)
        {
            return IsRealActiveDiVM && ActiveDiVM.IsInitialized && ActiveDiVM.CanReadConfigSubmenu();
        }
        /// <inheritdoc />
        protected override bool OnExecute(object parameter)
        {
            // Execution re-tests the enable conditions and returns false without reading if they
            // no longer hold.
            if (!CanExecute(parameter))
            {
                return false;
            }
            ActiveDiVM.ReadProject();
            return true;
        }
    }
}
