/*
 * Saves the layout for the current mode, then closes the document; the device interface and
 * auto-recovery data are cleaned up only if that close succeeds.
 */
namespace SafePLC.Core.Commands
{
    internal sealed class CloseWindowCommand : BaseCommand
    {
        protected override bool OnExecute(object parameter)
        {
            Commands.SendNotificationCommand.Execute(MainVM.IsDeviceInterfaceMode ? "SaveUserLayoutDevInt" : "SaveUserLayout");
            if (!Commands.CloseDocumentCommand.TryExecute())
                return false;
            Commands.DeviceInterfaceCloseCommand.Execute(true);
            Commands.DeleteAutoRecoveryCommand.TryExecute();
            return true;
        }
    }
}
