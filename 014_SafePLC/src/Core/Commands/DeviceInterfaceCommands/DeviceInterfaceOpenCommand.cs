/*
 * Switches the application into device interface mode. It first offers to save a dirty document,
 * then initializes the active device view model and attaches a compilation helper when the
 * document holds a .pmtexp file. Next it initializes every uninitialized diagnostic device
 * interface in the logical tree and announces the mode change over the MvvmLight messenger. The
 * isExecutingDeviceInterfaceOpenCommand flag on DocVM is set for the whole run and cleared on
 * every return path shown, and CanExecute refuses while it is set.
 */
using System;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using SafePLC.Core.Interfaces;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    internal sealed class DeviceInterfaceOpenCommand : DeviceInterfaceBaseCommand
    {
        #region Overrides

        public override bool CanExecute(object parameter)
        {
            // Also requires that no export dialog is showing, that an active device view model
            // exists and is not yet initialized, and that a sheet is active.
            return !MainVM.DocVM.isExecutingDeviceInterfaceOpenCommand && !IsAnyExportDialogShowing && IsAnyActiveDiVM && !ActiveDiVM.IsInitialized && MainVM.IsAnyActiveSheet();
        }

        protected override bool OnExecute(object parameter)
        {
            MainVM.DocVM.isExecutingDeviceInterfaceOpenCommand = true;
            if (MainVM.DocVM.IsDocumentDirty)
            {
                // Clears the wait cursor so the message box shows a normal pointer. The wait
                // cursor is restored afterwards when UseWaitCursor is set.
                Mouse.OverrideCursor = null;
                Mouse.UpdateCursor();

                MessageBoxResult saveYesNo = SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Device_Interface_Save_Document_Content", "IDS_Device_Interface_Save_Document_Title", MessageBoxButton.YesNoCancel);

                if (UseWaitCursor && Mouse.OverrideCursor != Cursors.Wait)
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    Mouse.UpdateCursor();
                }
                // Cancel aborts. No continues without saving. Yes saves only if the save command
                // can execute, and a failed save aborts.
                if (saveYesNo == MessageBoxResult.Cancel)
                {
                    MainVM.DocVM.isExecutingDeviceInterfaceOpenCommand = false;
                    return false;
                }
                if (saveYesNo == MessageBoxResult.Yes && Commands.SaveDocumentCommand.CanExecute(null))
                {
                    if (!Commands.SaveDocumentCommand.TryExecute(null))
                    {
                        MainVM.DocVM.isExecutingDeviceInterfaceOpenCommand = false;
                        return false;
                    }
                }
            }

            if (!ActiveDiVM.IsInitialized)
                ActiveDiVM.OnActivated();

            if (ActiveDiVM.Device.CompilationHelper == null)
            {
                // A helper is attached only when none is set yet and the document contains a
                // .pmtexp file.
                if (SafePlcApi.Current.MainVM.DocVM.ModelAsDocumentM.ContainsFile(".pmtexp"))
                    ActiveDiVM.Device.CompilationHelper = (SMXDeviceInterface.ICompilationHelper)SafePLC.Core.Compiler.CompilationHelper.Instance();
            }

            foreach (ILogicalDeviceVM logicalDevice in SafePlcApi.Current.Main.Document.LogicalTree.LogicalDevices)
            {
                IDeviceInterfaceVM diVm = logicalDevice.DeviceInterface;
                if (diVm is Diag.DeviceInterfaceVM && !((Diag.DeviceInterfaceVM)diVm).IsInitialized)
                    ((Diag.DeviceInterfaceVM)diVm).OnActivated();
            }

            MainVM.IsDeviceInterfaceMode = true;
            SafePlcApi.Current.Main.MessageWindow.SetActiveOutputType(MessageWindowOutputType.DeviceInterface);
            Messenger.Default.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage("EnablingDeviceInterfaceMode"));

            // In recording mode the command connects, shows the scope, selects the schema, device
            // and axis, and starts capturing to SafePlcApi.recordingPath, with fixed sleeps
            // between the steps.
            if(SafePlcApi.Recording)
            {
                System.Threading.Thread.Sleep(3000);
                Commands.DeviceInterfaceConnectCommand.Execute(null);
                System.Threading.Thread.Sleep(3000);
                ActiveDiVM.IsScopeVisible = true;
                System.Threading.Thread.Sleep(1000);

                // Starts with the first schema item; the last item whose schema equals the parsed
                // SafePlcApi.schema replaces it. If parsing fails, schemaToSet holds the enum's
                // default value.
                object selectedItem = ActiveDiVM.ScopeForm.ScopeControl.SchemacomboBox.Items[0];
                Enum.TryParse(SafePlcApi.schema, out Scope.ScopeControl.ScopeType schemaToSet);
                foreach (object item in ActiveDiVM.ScopeForm.ScopeControl.SchemacomboBox.Items)
                {
                    if(((Scope.ScopeControl.SchemaComboboxItem)item).Schema == schemaToSet)
                    {
                        selectedItem = item;
                    }
                }
                ActiveDiVM.ScopeForm.ScopeControl.SchemacomboBox.SelectedItem = selectedItem;
                ActiveDiVM.ScopeForm.ScopeControl.DevicecomboBox.SelectedIndex = Int32.Parse(SafePlcApi.device);
                ActiveDiVM.ScopeForm.ScopeControl.IDcomboBox.SelectedIndex = byte.Parse(SafePlcApi.axis);
                ActiveDiVM.ScopeForm.ScopeControl.StartCapturing(SafePlcApi.recordingPath);
            }

            MainVM.DocVM.isExecutingDeviceInterfaceOpenCommand = false;

            return true;
        }

        #endregion
    }
}
