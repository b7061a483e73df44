/*
 * Holds a user's name, group name, password and MAC, read-only from outside the class; the two
 * constructors differ only in whether MAC is given.
 */
namespace UserManagementAPI
{
    public class UserDefinition
    {
        public UserDefinition(string name, string groupName, string password)
        {
            Name = name;
            GroupName = groupName;
            Password = password;
            // An omitted MAC becomes an empty string, not null.
            MAC = "";
        }

        public UserDefinition(string name, string groupName, string password, string mac)
        {
            Name = name;
            GroupName = groupName;
            Password = password;
            MAC = mac;
        }

        public string Name { get; private set; }
        public string GroupName { get; private set; }

        public string Password { get; private set; }

        public string MAC { get; private set; }
    }
}
