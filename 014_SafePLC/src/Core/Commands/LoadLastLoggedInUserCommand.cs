namespace SafePLC.Core.Commands
{
    /// <summary>
    /// Logs in again the user who was logged in last (as the user database remembers them),
    /// at start-up before the login dialog is offered.
    /// </summary>
    internal sealed class LoadLastLoggedInUserCommand : BaseCommand
    {
        public LoadLastLoggedInUserCommand()
        {
            UseWaitCursor = false;
        }

        public override bool CanExecute(object parameter)
        {
            return SafePlcApi.Current.UserRightsManager.UserDatabaseService.CanChangeUserManually;
        }

        protected override bool OnExecute(object parameter)
        {
            var rights = SafePlcApi.Current.UserRightsManager;
            rights.UserDatabaseService.LoadLastLoggedInUser();
            if (rights.UserDatabaseService.CurrentUser == null)
                return false;
            SafePLC.MVVM.ViewModel.MainVM.CurrentUser = rights.GetCurrentUser();
            return true;
        }

        protected override void WriteCommnadToScript(object parameter)
        {
        }
    }
}
