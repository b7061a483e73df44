/*
 * Finds the device interface view model that device-interface commands act on, and offers tests
 * built on it. ActiveDiVM returns null when there is no document or logical tree. It returns the
 * document's active real interface when any real master device exists, and otherwise the main view
 * model's dummy interface. The other properties derive from it or from the logical tree.
 */
using System.Linq;
using SafePLC.Core.Diag;
using SafePLC.MVVM.ViewModel;

namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    abstract class DeviceInterfaceBaseCommand : BaseCommand
    {
        protected bool IsAnyActiveDiVM
        {
            get { return ActiveDiVM != null; }
        }

        protected bool IsRealActiveDiVM
        {
            get { return ActiveDiVM != null && ActiveDiVM.MasterVM != null && !ActiveDiVM.MasterVM.IsDummyDevice; }
        }

        protected bool IsAnyExportDialogShowing
        {
            get { return MainVM.DocVM.LogicalTreeVM != null
                         && MainVM.DocVM.LogicalTreeVM.DummyXorMasterDevicesVM.Any(d => d.DeviceInterfaceVM.IsShowingExportDialog); }
        }

        protected DeviceInterfaceVM ActiveDiVM
        {
            get
            {
                if (MainVM.DocVM == null || MainVM.DocVM.LogicalTreeVM == null)
                {
                    return null;
                }
                if (!MainVM.DocVM.LogicalTreeVM.RealMasterDevicesVM.Any())
                {
                    return MainVM.DummyDeviceInterfaceVM;
                }
                return MainVM.DocVM.ActiveRealDeviceInterfaceVM;
            }
        }
    }
}
