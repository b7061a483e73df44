/*
 * Command that sends the saved project file through the active device interface. It is enabled for
 * an initialized interface on a real master whose send-configuration submenu is allowed, and it
 * re-tests that before acting.
 */
using System.Windows;
using SafePLC.Core.Diag;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    /// <summary>
    /// Send project via device interface.
    /// </summary>
    class DeviceInterfaceSendProjectCommand : DeviceInterfaceBaseCommand
    {
        /// <inheritdoc />
        public override bool CanExecute(object parameter)
        {
            return IsRealActiveDiVM && ActiveDiVM.IsInitialized && ActiveDiVM.CanSendConfigSubmenu();
        }
        /// <inheritdoc />
        protected override bool OnExecute(object parameter)
        {
            if (!this.CanExecute(parameter))
            {
                return false;
            }
            // A project without a current file path is not sent; the user sees a localized warning
            // and the command still returns true.
            if (MainVM.CurrentFilePath != null)
            {
                ActiveDiVM.SendProject(MainVM.CurrentFilePath);
            }
            else
            {
                MessageBoxResult result = SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Project_Not_Saved", "IDS_Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            return true;
        }
    }
}
