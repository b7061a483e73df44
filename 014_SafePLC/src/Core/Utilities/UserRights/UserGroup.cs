/*
 * Defines a named user group with default permissions and a list of member users. A group can be
 * built from flag values, from another group, from a tuple or from an API group definition.
 * Equality and hashing go by name only.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UserManagementAPI;

namespace SafePLC.Core.Utilities.UserRights
{
    [DataContract(IsReference = false)]
    internal class UserGroup : IEquatable<UserGroup>
    {
        [DataMember]
        private string _name;
        [DataMember]
        private Permissions _defaultPermissions;
        [DataMember]
        private readonly List<User> _userList;

        public UserGroup(string name, bool canRead, bool canWrite, bool canLink, IEnumerable<User> users = null)
            : this(name, new Permissions(canRead, canWrite, canLink), users)
        {
        }

        /// <summary>
        /// A null users argument yields an empty list; otherwise the users are put in a new list,
        /// so later changes to the source sequence do not reach it.
        /// </summary>
        public UserGroup(string name, Permissions defaultPermissions, IEnumerable<User> users = null)
        {
            Name = name;
            DefaultPermissions = new Permissions(defaultPermissions);
            _userList = users == null ? new List<User>() : new List<User>(users);
        }

        /// <summary>
        /// With deepCopy, each user is copied with its rights and keeps its original group; without
        /// it, each user is recreated by name only, with no overrides and this new group as its
        /// Group.
        /// </summary>
        public UserGroup(UserGroup group, bool deepCopy = false)
        {
            Name = group.Name;
            DefaultPermissions = new Permissions(group.DefaultPermissions);

            _userList = deepCopy ? group.UserList.ConvertAll(t => new User(t)) : group.UserList.ConvertAll(t => new User(t.Name, this));
        }

        public string Name { get { return _name; } set { _name = value; } }
        public Permissions DefaultPermissions { get { return _defaultPermissions; } set { _defaultPermissions = value; } }
        public List<User> UserList { get { return _userList; } }

        #region Casting

        /// <summary>
        /// Item1 is the name and Item2 to Item4 are read, write and link; the group starts with no
        /// users.
        /// </summary>
        public static explicit operator UserGroup(Tuple<string, bool, bool, bool> tuple)
        {
            return new UserGroup(tuple.Item1, new Permissions(tuple.Item2, tuple.Item3, tuple.Item4));
        }

        public static explicit operator UserGroup(GroupDefinition group)
        {
            return new UserGroup(group.Name,new Permissions(group.CanRead,group.CanWrite,group.CanLink));
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Only the name takes part, matching GetHashCode below.
        /// </summary>
        public bool Equals(UserGroup other)
        {
            if (ReferenceEquals(null, other))
                return false;
            if (ReferenceEquals(this, other))
                return true;
            return string.Equals(_name, other._name);
        }

        public override int GetHashCode()
        {
            return Name != null ? Name.GetHashCode() : 0;
        }

        public override string ToString()
        {
            return Name;
        }
        #endregion 
    }
}
