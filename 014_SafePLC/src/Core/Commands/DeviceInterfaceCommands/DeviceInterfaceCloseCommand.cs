using System;
using GalaSoft.MvvmLight.Messaging;
using SafePLC.MVVM.ViewModel;

namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    /// <summary>
    /// Leaves device interface mode and deactivates the dummy interface and every real one.
    /// </summary>
    class DeviceInterfaceCloseCommand : DeviceInterfaceBaseCommand
    {
        /// <summary>
        /// Implemented action on execute
        /// </summary>
        /// <param name="parameter">Parameter</param>
        protected override bool OnExecute(object parameter)
        {
            // The mode flag is recorded before it is cleared, so the message condition below can
            // still check whether the mode was active.
            var wasDeviceInterfaceMode = MainVM.IsDeviceInterfaceMode;
            MainVM.IsDeviceInterfaceMode = false;
            
            if (MainVM.DummyDeviceInterfaceVM != null)
                MainVM.DummyDeviceInterfaceVM.OnDeactivated();

            foreach (var device in MainVM.DocVM.LogicalTreeVM.RealMasterDevicesVM)
            {
                device.DeviceInterfaceVM.OnDeactivated();
            }

            try
            {
                // Any exception raised while sending the message is swallowed, so closing always
                // completes.
                if (!(parameter is bool) || (bool)parameter && wasDeviceInterfaceMode)
                    Messenger.Default.Send(new NotificationMessage("DisablingDeviceInterfaceMode"));
            }
            catch (Exception)
            {
            }

            // Switches the message window back to the compilation output once the device interface
            // is closed.
            var sheet = SafePlcApi.Current.Main.MessageWindow;
            sheet.SetActiveOutputType(MessageWindowOutputType.Compilation);

            return true;
        }

        /// <summary>
        /// Left empty on purpose, so closing the interface is never written to the script.
        /// </summary>
        protected override void WriteCommnadToScript(object parameter)
        {
            
        }
    }
}
