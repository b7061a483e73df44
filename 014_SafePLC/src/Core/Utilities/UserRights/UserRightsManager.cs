using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using SafePLC.Core.Settings;
using SafePLC.MVVM.ViewModel;
using UserManagementAPI;

namespace SafePLC.Core.Utilities.UserRights
{
    /// <summary>
    /// Holds the user database service, the plug-in (UserManagementService.dll beside the program)
    /// that implements IUserManagementService, and turns its users and groups into the core's
    /// User and UserGroup. A user change reported by the service becomes MainVM.CurrentUser.
    /// </summary>
    internal class UserRightsManager
    {
        public UserRightsManager()
        {
            string path = Path.Combine(AppInfo.Paths.ExecutingDir, PathSettings.UserManagementServiceFileName);
            Type serviceType = Assembly.LoadFrom(path).GetTypes()
                .First(type => typeof(IUserManagementService).IsAssignableFrom(type) && type.IsClass && !type.IsAbstract);

            UserDatabaseService = (IUserManagementService)Activator.CreateInstance(serviceType);
            UserDatabaseService.UserChanged += OnUserChanged;
        }

        public IUserManagementService UserDatabaseService { get; private set; }

        /// <summary>
        /// The database's groups, each with the users the database puts into it.
        /// </summary>
        public List<UserGroup> GetUserGroupsFromDatabase()
        {
            List<UserGroup> groups = UserDatabaseService.GetGroupList().Select(group => (UserGroup)group).ToList();
            foreach (UserDefinition user in UserDatabaseService.GetUserList())
            {
                UserGroup group = groups.FirstOrDefault(g => g.Name == user.GroupName);
                if (group != null)
                    group.UserList.Add(new User(user.Name, group));
            }
            return groups;
        }

        /// <summary>
        /// The service's current user in its database group; a user whose group the database does
        /// not define gets a group without any right. Null when the service has no current user.
        /// </summary>
        public User GetCurrentUser()
        {
            return ToUser(UserDatabaseService.CurrentUser);
        }

        private User ToUser(UserDefinition definition)
        {
            if (definition == null)
                return null;

            UserGroup group = GetUserGroupsFromDatabase().FirstOrDefault(g => g.Name == definition.GroupName)
                ?? new UserGroup(definition.GroupName, false, false, false);
            return new User(definition.Name, group);
        }

        private void OnUserChanged(object sender, UserChangedEventArgs e)
        {
            MainVM.CurrentUser = ToUser(e.NewUser);
        }
    }
}
