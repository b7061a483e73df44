/*
 * Command that shows a PSC1_IP_Administrator_Form window, held in a field between runs. It is
 * enabled when any initialized device interface with a dialog form instance is active, and
 * execution re-tests that first.
 */
using System.CodeDom;
using System.Windows;
using IPAddressAdministrator;
using SafePLC.Core.Diag;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    /// <summary>
    /// Show IP Configuration Dialog.
    /// </summary>
    class DeviceInterfaceShowIPAdministratorCommand : DeviceInterfaceBaseCommand
    {
        private PSC1_IP_Administrator_Form ipAdmin;

        /// <inheritdoc />
        public override bool CanExecute(object parameter)
        {
            return IsAnyActiveDiVM && ActiveDiVM.IsInitialized && ActiveDiVM.DialogFormInst != null;
        }
        /// <inheritdoc />
        protected override bool OnExecute(object parameter)
        {
            if (!CanExecute(parameter))
            {
                return false;
            }
            // An existing form is disposed and replaced, so each run shows a new form and the
            // command holds at most one.
            if (ipAdmin != null)
            {
                ipAdmin.Dispose();
                ipAdmin = null;
                ipAdmin = new PSC1_IP_Administrator_Form();
            }
            if (ipAdmin == null)
            {
                ipAdmin = new PSC1_IP_Administrator_Form();
            }
            ipAdmin.Show();
            return true;
        }
    }
}
