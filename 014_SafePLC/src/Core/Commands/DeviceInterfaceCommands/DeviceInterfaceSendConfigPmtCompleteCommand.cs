/*
 * Sends the PMT export configuration through SendPMTConfigComplete instead of SendPMTConfig, with
 * the same steps as the plain PMT send. CanExecute also needs the "PMT CRCs" and "_export.toc"
 * files in the layout, although OnExecute reads only the export configuration.
 */
using SafePLC.Core.Compiler;

namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    class DeviceInterfaceSendConfigPmtCompleteCommand : DeviceInterfaceBaseCommand
    {
        /// <summary>
        /// Determine whether we can execute the <see cref="P:DeviceInterfaceSendConfigPmtCompleteCommand" /> command
        /// </summary>
        /// <returns>Whether the command can execute or not</returns>
        public override bool CanExecute(object parameter)
        {
            // The null checks on the interface, device and helper come first, so the later calls
            // never run on null.
            return
                ActiveDiVM != null &&
                ActiveDiVM.Device != null &&
                ActiveDiVM.Device.CompilationHelper != null &&
                ActiveDiVM.CanSendConfig() &&
                ActiveDiVM.Device.CompilationHelper.ContainsFile("PMT export congifuration") &&
                ActiveDiVM.Device.CompilationHelper.ContainsFile("PMT CRCs") &&
                ActiveDiVM.Device.CompilationHelper.ContainsFile("_export.toc");
        }

        /// <summary>
        /// Execute the "SendConfigPmt" command
        /// </summary>
        /// <param name="parameter">The command parameter</param>
        protected override bool OnExecute(object parameter)
        {
            if (ActiveDiVM == null)
                return false;
            // A new 0x20-byte array replaces the connection's Crcdata on every run, so no earlier
            // buffer carries into this send.
            ActiveDiVM.ConnectClassInstance.Crcdata = new byte[0x20];
            if (ActiveDiVM.Device.CompilationHelper == null)
                ActiveDiVM.Device.CompilationHelper = (SMXDeviceInterface.ICompilationHelper)CompilationHelper.NewInstance();
            ActiveDiVM.Device.CompilationHelper.PackFileToLayout("Crcdata", ActiveDiVM.ConnectClassInstance.Crcdata);
            byte[] pmtConfiguration = ActiveDiVM.Device.CompilationHelper.GetFileFromLayout("PMT export congifuration");
            ActiveDiVM.SendPMTConfigComplete(pmtConfiguration);
            return true;
        }
    }
}
