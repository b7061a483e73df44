/*
 * Adds the connectors of every F-Bus input and output block in the document to the active real
 * device interface. The command is enabled only when that interface exists and is initialized.
 * Execution walks every descendant of the document and keeps the logical items whose library id is
 * one of the two F-Bus ids.
 */
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.Core.Commands.DeviceInterfaceCommands;
using System;
using System.Linq;

namespace SafePLC.Core.Commands
{
    class AddFbusIOsCommand : DeviceInterfaceBaseCommand
    {
        public override bool CanExecute(object parameter)
        {
            if (!base.CanExecute(parameter)) return false;

            if (MainVM.DocVM.ActiveRealDeviceInterfaceVM == null) return false;

            return MainVM.DocVM.ActiveRealDeviceInterfaceVM.IsInitialized;
        }

        protected override bool OnExecute(object parameter)
        {
            // Each matching item contributes its connectors from all of its schemes, not only the
            // active one.
            foreach (VisualConnectorVM conVm in MainVM.DocVM.GetDescendants(null).OfType<LogicalItemVM>().Where(delegate(LogicalItemVM c) { return c.LibraryId.Equals("IDE_F-Bus_Input") || c.LibraryId.Equals("IDE_F-Bus_Output"); }).SelectMany(delegate(LogicalItemVM li) { return li.GetAllConnectorsFromAllSchemes(); }))
                MainVM.DocVM.ActiveRealDeviceInterfaceVM.AddFunctionBlockConnector(conVm);
            return true;
        }
    }
}
