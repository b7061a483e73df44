/*
 * Asks the user for a license type and key in a dialog and passes them to SARCLicense on the
 * active device interface. CanExecute requires a real active interface that can disconnect and a
 * master that is not DCS. OnExecute takes the main view model's dialog service, falling back to
 * DialogServiceResolver, and builds the dialog with localized button and error texts. The base
 * command's automatic wait cursor is turned off in the constructor, so the wait cursor is set by
 * hand around the device call only.
 */
using DevExpress.Mvvm;
using SafePLC.Common.Gui.Dialogs.ViewModels;
using SafePLC.MVVM.ViewModel.DeviceInterface;
using System;
using System.Windows.Input;

namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    internal class DeviceInterfaceSARCLicense : DeviceInterfaceBaseCommand
    {
        public DeviceInterfaceSARCLicense()
        {
            UseWaitCursor = false;
        }

        public Func<DevExpress.Mvvm.IDialogService> DialogServiceResolver { get; set; }

        /// <summary>
        /// Can the command execute in the given context.
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public override bool CanExecute(object parameter)
        {
            return IsRealActiveDiVM && ActiveDiVM.CanDisconnect() && ActiveDiVM.MasterVM != null && !ActiveDiVM.MasterVM.IsDCS;
        }

        /// <summary>
        /// Executes the command in the given context.
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        protected override bool OnExecute(object parameter)
        {
            var ds = MainVM.DialogService
                        ?? DialogServiceResolver?.Invoke();

            if (ds == null)
            {
                return false;
            }

            string applyBtn = LocalizationMgr.GetString("IDS_Apply", true);
            string cancelBtn = LocalizationMgr.GetString("IDS_Cancel", true);
            string keyValidationError = LocalizationMgr.GetString("IDS_Licensing_Key_Not_Valid", true);
            string licensing = LocalizationMgr.GetString("IDS_Licensing_Licensing", true);

            var vm = new LicenseDialogViewModel(new LicenseDialogViewModel.LicenseDialogTranslations(applyBtn,
                cancelBtn,
                keyValidationError));

            // Any result other than the Apply command, or an Apply with validation errors, ends
            // the command without touching the device.
            if (!(ds.ShowDialog(vm.GetCommands(), licensing, vm) is LicenseDialogViewModel.ApplyUiCommand)
                || vm.HasErrors)
            {
                return false;
            }

            // The dialog index starts at 0 while the license type starts at 1, so index 0 becomes
            // type 1.
            var licenseType = (ushort)(vm.SelectedLicenseTypeIndex + 1);
            var licenseKey = vm.License;

            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                Mouse.UpdateCursor();
                ActiveDiVM.SARCLicense(licenseType, licenseKey);
            }
            finally
            {
                // Clearing the override in finally restores the normal cursor even when
                // SARCLicense throws.
                Mouse.OverrideCursor = null;
                Mouse.UpdateCursor();
            }

            return true;
        }
    }
}
