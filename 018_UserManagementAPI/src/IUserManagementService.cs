/*
 * Defines a user-management service contract: permission flags, the current user, user and group
 * lists, and dialogs opened through a caller-supplied window provider.
 */
using System;
using System.Collections.Generic;
using SafePLCBase.Interfaces;

namespace UserManagementAPI
{
    public interface IUserManagementService
    {
        /// <summary>
        /// Handlers get the new user through UserChangedEventArgs.NewUser.
        /// </summary>
        event EventHandler<UserChangedEventArgs> UserChanged;

        bool CanChangeUserManually { get; }
        bool CanChangeSettings { get; }

        UserDefinition CurrentUser { get; }

        IEnumerable<UserDefinition> GetUserList();
        IEnumerable<GroupDefinition> GetGroupList();

        void ShowLoginDialog(IWindowProvider windowProvider);
        void LoadLastLoggedInUser();
        void ShowSettingsDialog(IWindowProvider windowProvider);
    }
}
