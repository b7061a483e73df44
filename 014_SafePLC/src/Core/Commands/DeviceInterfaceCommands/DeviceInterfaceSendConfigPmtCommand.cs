/*
 * Sends the PMT export configuration from the device's compilation layout to the active device
 * interface. CanExecute requires an interface, a device, a helper and the export file. OnExecute
 * replaces the CRC buffer, packs it into the layout, then reads the export file and passes it to
 * SendPMTConfig.
 */
using SafePLC.Core.Compiler;

namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    class DeviceInterfaceSendConfigPmtCommand : DeviceInterfaceBaseCommand
    {
        /// <summary>
        /// Determine whether we can execute the <see cref="P:DeviceInterfaceSendConfigPmtCommand" /> command
        /// </summary>
        /// <returns>Whether the command can execute or not</returns>
        public override bool CanExecute(object parameter)
        {
            return ActiveDiVM != null && ActiveDiVM.Device != null && ActiveDiVM.CanSendConfig() &&
                    ActiveDiVM.Device.CompilationHelper != null &&
                    ActiveDiVM.Device.CompilationHelper.ContainsFile("PMT export congifuration");
        }

        /// <summary>
        /// Execute the "SendConfigPmt" command
        /// </summary>
        /// <param name="parameter">The command parameter</param>
        protected override bool OnExecute(object parameter)
        {
            if (ActiveDiVM == null)
                return false;
            ActiveDiVM.ConnectClassInstance.Crcdata = new byte[0x20];
            // CanExecute already requires a helper, so this branch only matters when Execute runs
            // without that check.
            if (ActiveDiVM.Device.CompilationHelper == null)
                ActiveDiVM.Device.CompilationHelper = (SMXDeviceInterface.ICompilationHelper)CompilationHelper.NewInstance();
            // The buffer is packed under the name Crcdata before the export file is read from the
            // same layout.
            ActiveDiVM.Device.CompilationHelper.PackFileToLayout("Crcdata", ActiveDiVM.ConnectClassInstance.Crcdata);
            byte[] pmtConfiguration = ActiveDiVM.Device.CompilationHelper.GetFileFromLayout("PMT export congifuration");
            ActiveDiVM.SendPMTConfig(pmtConfiguration);
            return true;
        }
    }
}
