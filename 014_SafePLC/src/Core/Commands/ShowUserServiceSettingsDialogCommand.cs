using System.Windows;
using SafePLC.Core.Utilities.UserRights;

namespace SafePLC.Core.Commands
{
    /// <summary>
    /// Command that show settings dialog for user database service.
    /// </summary>
    internal class ShowUserServiceSettingsDialogCommand : BaseCommand
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ShowUserServiceSettingsDialogCommand()
        {
            this.UseWaitCursor = false;
        }
        /// <summary>
        /// Can this command be executed.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            // Depends only on the service setting, without base.CanExecute.
            return SafePlcApi.Current.UserRightsManager.UserDatabaseService.CanChangeSettings;
        }

        /// <summary>
        /// Show user database service settings dialog and updates an user database with a new settings.
        /// </summary>
        protected override bool OnExecute(object parameter)
        {
            SafePlcApi.Current.UserRightsManager.UserDatabaseService.ShowSettingsDialog(SafePlcApi.Current.WindowProvider);
            return true;
        }
    }
}
