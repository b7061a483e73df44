/*
 * Adds every selected logical item's connector that has a non-empty IDP_Symbol_Address to the
 * active real device interface as a function-block connector, then calls ClearSelSet. It is
 * enabled only when the base checks pass and that interface exists and is initialized.
 */
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Document;
using System.Linq;

namespace SafePLC.Core.Commands
{
    class AddFunctionBlockCommand : DeviceInterfaceCommands.DeviceInterfaceBaseCommand
    {
        public override bool CanExecute(object parameter)
        {
            if (!base.CanExecute(parameter))
                return false;

            if (MainVM.DocVM.ActiveRealDeviceInterfaceVM == null)
                return false;

            return MainVM.DocVM.ActiveRealDeviceInterfaceVM.IsInitialized;
        }

        protected override bool OnExecute(object parameter)
        {
            var li = MainVM.DocVM.SelectionSet.OfType<LogicalItemVM>().SelectMany(li2 => li2.GetAllConnectorsFromAllSchemes());

            var connectors = from c in li
                where c.HasDynamicProperty("IDP_Symbol_Address") && !string.IsNullOrEmpty(c["IDP_Symbol_Address"] as string)
                select c;

            foreach(VisualConnectorVM c2 in connectors)
            {
                MainVM.DocVM.ActiveRealDeviceInterfaceVM.AddFunctionBlockConnector(c2);
            }

            // Must stay after the loop, because the deferred query reads SelectionSet only as the
            // loop enumerates it.
            MainVM.DocVM.ClearSelSet();

            return true;
        }
    }
}
