using System.CodeDom;
using System.Linq;
using IPAddressAdministrator;
using SafePLC.Core.Diag;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    /// <summary>
    /// Abstract base class for device interface commands.
    /// </summary>
    abstract class DeviceInterfaceBaseCommand : BaseCommand
    {
        /// <summary>
        /// Check if any DI is active.
        /// </summary>
        protected bool IsAnyActiveDiVM
        {
            get { return this.ActiveDiVM != null; }
        }

        /// <summary>
        /// Check if the active DI belongs to a real (non-dummy) master device.
        /// </summary>
        protected bool IsRealActiveDiVM
        {
            // A null MasterVM counts as not real.
            get { return this.ActiveDiVM != null && ActiveDiVM.MasterVM != null && !ActiveDiVM.MasterVM.IsDummyDevice; }
        }

        /// <summary>
        /// Check if an export dialog is currently open.
        /// </summary>
        protected bool IsAnyExportDialogShowing
        {
            get
            {
                // True while any dummy or master device is showing its export dialog.
                return MainVM.DocVM.LogicalTreeVM.DummyXorMasterDevicesVM
                    .Any(d => d.DeviceInterfaceVM.IsShowingExportDialog);
            }
        }

        /// <summary>
        /// Get DI of logical master device.
        /// </summary>
        protected DeviceInterfaceVM ActiveDiVM
        {
            get
            {
                // With no document open this returns null, which disables every command gated on
                // IsAnyActiveDiVM or IsRealActiveDiVM.
                if (MainVM.DocVM == null)
                {
                    return null;
                }
                // If at least one real master device exists, the document's active real interface
                // is used; otherwise it falls back to the application-wide dummy interface.
                if (MainVM.DocVM.LogicalTreeVM.RealMasterDevicesVM.Any())
                {
                    return MainVM.DocVM.ActiveRealDeviceInterfaceVM;
                }
                else
                {
                    return MainVM.DummyDeviceInterfaceVM;
                }
            }
        }
    }
}
