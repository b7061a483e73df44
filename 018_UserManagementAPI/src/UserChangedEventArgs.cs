/*
 * Carries the new user for change notifications; the value is fixed at construction.
 */
using System;

namespace UserManagementAPI
{
    public class UserChangedEventArgs : EventArgs
    {
        public UserChangedEventArgs(UserDefinition newUser)
        {
            NewUser = newUser;
        }

        public UserDefinition NewUser { get; private set; }
    }
}
