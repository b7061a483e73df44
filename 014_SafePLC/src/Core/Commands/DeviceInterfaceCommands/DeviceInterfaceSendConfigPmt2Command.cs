/*
 * Command that sends a PMT configuration buffer, supplied earlier through SetPmtValues, to the
 * active device. The constructor subscribes to document and device events so the enabled state is
 * rechecked when compilation dirtiness or the device's send conditions change.
 */
using System.ComponentModel;
using System.Windows;
using SafePLC.Core.Compiler;
using SafePLC.MVVM.Model;

namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    class DeviceInterfaceSendConfigPmt2Command : DeviceInterfaceBaseCommand
    {
        private byte[] _cfg = null;

        public override bool CanExecute(object parameter)
        {
            // With no document, the null-conditional chain yields null, which is not false, so the
            // command stays disabled. A null buffer also disables it until SetPmtValues is called.
            return _cfg != null && ActiveDiVM != null && ActiveDiVM.Device != null && ActiveDiVM.CanSendConfig() && (SafePlcApi.Current?.MainVM?.DocVM?.IsCompilationDirty == false);
        }

        public void SetPmtValues(byte[] cfg)
        {
            _cfg = cfg;
            RaiseCanExecuteChanged();
        }

        protected override bool OnExecute(object parameter)
        {
            if (ActiveDiVM == null)
            {
                return false;
            }

            ActiveDiVM.SendPMTConfig(_cfg);
            return true;
        }

        /// <summary>
        /// The handlers attach to the document and active device present at construction; if either
        /// is null then, that source is never observed by this instance.
        /// </summary>
        public DeviceInterfaceSendConfigPmt2Command()
        {
            if (SafePlcApi.Current?.MainVM?.DocVM != null)
            {
                SafePlcApi.Current.MainVM.DocVM.PropertyChanged += DocVmPropertyChanged;
            }

            if (ActiveDiVM != null)
            {
                ActiveDiVM.CanSendConfigConditionChanged += ActiveDeviceCanSendConfigConditionChanged;
            }

            RaiseCanExecuteChanged();
        }

        private void ActiveDeviceCanSendConfigConditionChanged()
        {
            // Dispatcher.Invoke runs the notification on the UI thread and blocks until it
            // finishes.
            Application.Current.Dispatcher.Invoke(RaiseCanExecuteChanged);
        }

        private void DocVmPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The nameof expressions yield "IsCompilationDirty" and "DocVM".
            if (e.PropertyName == nameof(SafePlcApi.Current.MainVM.DocVM.IsCompilationDirty) || e.PropertyName == nameof(SafePlcApi.Current.MainVM.DocVM))
            {
                RaiseCanExecuteChanged();
            }
        }
    }
}
