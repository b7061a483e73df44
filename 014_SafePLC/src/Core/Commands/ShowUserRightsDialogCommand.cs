/*
 * Opens the user rights dialog as a modal window owned by the main window, and undoes its changes
 * if it is cancelled. Before the dialog is shown, each of the document's user groups is copied
 * with new UserGroup(t, true). If ShowDialog returns false, each group's default permissions and
 * each user's rights are restored from the copy by position. The current user is restored whenever
 * the window closes, whatever the result.
 */
using System.Windows;
using SafePLC.Core.Utilities.UserRights;
using SafePLC.MVVM.View;
using SafePLC.MVVM.ViewModel;

namespace SafePLC.Core.Commands
{
    internal sealed class ShowUserRightsDialogCommand : BaseCommand
    {
        public ShowUserRightsDialogCommand()
        {
            UseWaitCursor = false;
        }

        /// <summary>Activation code.</summary>
        /// <param name="parameter">Object to activate with.</param>
        /// <returns>True if allowed to execute.</returns>
        protected override bool OnExecute(object parameter)
        {
            var window = SafePlcApi.Current.WindowProvider.GetWindow();
            var dataContext = new UserRightsDialogVM();
            var userRightsView = new UserRightsDialogV { DataContext = dataContext };
            window.SizeToContent = SizeToContent.Width;
            window.ShowInTaskbar = false;
            window.Title = LocalizationMgr.GetString("IDS_User_Rights_Dialog");
            window.Icon = Branding.Icon_User_Lock_16;
            window.Owner = Application.Current.MainWindow;
            window.Content = userRightsView;
            
            // Because the user, or last control/button, etc. will made a current user change, store the current user and restore it after dialog closes
            var oldUser = MainVM.CurrentUser;
            window.Closed += delegate
            {
                MainVM.CurrentUser = oldUser;
            };
            // Keep the new width for UAC window
            window.ContentRendered += delegate
            {
                // After the content first renders, its measured width becomes the minimum width,
                // so the window cannot be made narrower than that.
                window.MinWidth = window.ActualWidth;
            };

            var groupsCopy = ActiveDocument.ModelAsDocumentM.UserGroups.ConvertAll(t => new UserGroup(t, true));

            // Restoring pairs groups and users by index. It therefore depends on the dialog
            // leaving the number and order of groups and users unchanged.
            if (window.ShowDialog() == false)
            {
                var groups = ActiveDocument.ModelAsDocumentM.UserGroups;
                for (var i = 0; i < groups.Count; i++)
                {
                    var originalGroup = groups[i];
                    var copiedGroup = groupsCopy[i];
                    originalGroup.DefaultPermissions = copiedGroup.DefaultPermissions;
                    for (var j = 0; j < originalGroup.UserList.Count; j++)
                    {
                        originalGroup.UserList[j].SetUserRights(copiedGroup.UserList[j].UserRights);
                    }
                    // These notifications let bindings re-read the document's read, write and link
                    // permissions after the rights are restored.
                    ActiveDocument.RaisePropertyChangedPublic("CanRead");
                    ActiveDocument.RaisePropertyChangedPublic("CanWrite");
                    ActiveDocument.RaisePropertyChangedPublic("CanLink");
                }
            }
            return true;
        }
    }
}
