/*
 * Holds a named user's per-item permissions, keyed by Guid, layered over the default permissions
 * of the user's group. Only items whose rights differ from the defaults are meant to be stored.
 * The getters fall back to the defaults when an id is absent. The setters add an entry on the
 * first change and remove it once it equals the defaults again. Equality and hashing go by user
 * name and group name.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

#pragma warning disable 1591

namespace SafePLC.Core.Utilities.UserRights
{
    [DataContract(IsReference = false)]
    internal class User : IEquatable<User>
    {
        [DataMember]
        private string _name;
        [DataMember]
        private UserGroup _group;
        [DataMember]
        private readonly Dictionary<Guid, Permissions> _userRights;

        public User(string name, UserGroup group)
        {
            Name = name;
            Group = group;
            _userRights = new Dictionary<Guid, Permissions>();
        }

        /// <summary>
        /// Builds a copy that shares the same UserGroup instance but rebuilds each rights entry
        /// through the Permissions copy constructor.
        /// </summary>
        public User(User user)
        {
            Name = user.Name;
            Group = user.Group;

            _userRights = new Dictionary<Guid, Permissions>();
            foreach (var right in user.UserRights)
                UserRights.Add(right.Key, new Permissions(right.Value));
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public UserGroup Group
        {
            get { return _group; }
            protected set { _group = value; }
        }

        public Dictionary<Guid, Permissions> UserRights
        {
            get { return _userRights; }
        }

        /// <summary>
        /// Read through Group on every call, so changing the group's defaults changes the result
        /// for every id without an override.
        /// </summary>
        private Permissions DefaultPermissions
        {
            get { return Group.DefaultPermissions; }
        }

        /// <summary>
        /// Clears first, then adds the given pairs as they are, without pruning entries that equal
        /// the defaults.
        /// </summary>
        public void SetUserRights(IEnumerable<KeyValuePair<Guid, Permissions>> userRights)
        {
            UserRights.Clear();
            foreach (var right in userRights)
                UserRights.Add(right.Key, right.Value);
        }

        /// <summary>
        /// Returns the override when one exists, else the group default; for example, with defaults
        /// read=true and no entry for id, the result is true.
        /// </summary>
        public bool GetCanRead(Guid id)
        {
            if (!UserRights.ContainsKey(id))
                return DefaultPermissions.CanRead;

            return UserRights[id].CanRead;
        }

        public bool GetCanWrite(Guid id)
        {
            if (!UserRights.ContainsKey(id))
                return DefaultPermissions.CanWrite;

            return UserRights[id].CanWrite;
        }

        public bool GetCanLink(Guid id)
        {
            if (!UserRights.ContainsKey(id))
                return DefaultPermissions.CanLink;

            return UserRights[id].CanLink;
        }

        /// <summary>
        /// For example, with defaults (read, no write, no link), SetCanRead(id, false) adds (false,
        /// false, false); a later SetCanRead(id, true) makes the entry equal the defaults again and
        /// removes it.
        /// </summary>
        public void SetCanRead(Guid id, bool canRead)
        {
            if (!UserRights.ContainsKey(id))
                UserRights.Add(id, new Permissions(canRead, DefaultPermissions.CanWrite, DefaultPermissions.CanLink));
            else
            {
                var permissions = UserRights[id];
                permissions.CanRead = canRead;
                if (permissions.Equals(DefaultPermissions))
                    UserRights.Remove(id);
            }
        }

        /// <summary>
        /// Same add-or-update-then-prune rule as SetCanRead, applied to the write flag.
        /// </summary>
        public void SetCanWrite(Guid id, bool canWrite)
        {
            if (!UserRights.ContainsKey(id))
                UserRights.Add(id, new Permissions(DefaultPermissions.CanRead, canWrite, DefaultPermissions.CanLink));
            else
            {
                var permissions = UserRights[id];
                permissions.CanWrite = canWrite;
                if (permissions.Equals(DefaultPermissions))
                    UserRights.Remove(id);
            }
        }

        public void SetCanLink(Guid id, bool canLink)
        {
            if (!UserRights.ContainsKey(id))
                UserRights.Add(id, new Permissions(DefaultPermissions.CanRead, DefaultPermissions.CanWrite, canLink));
            else
            {
                var permissions = UserRights[id];
                permissions.CanLink = canLink;
                if (permissions.Equals(DefaultPermissions))
                    UserRights.Remove(id);
            }
        }

        #region Overrides

        public bool Equals(User other)
        {
            if (ReferenceEquals(null, other))
                return false;
            if (ReferenceEquals(this, other))
                return true;
            return string.Equals(_name, other._name) && _group.Name == other._group.Name;
        }

        /// <summary>
        /// Group.GetHashCode hashes only the group name, which keeps this consistent with Equals; a
        /// null Name counts as 0.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                return (Name == null ? 0 : Name.GetHashCode()) ^ Group.GetHashCode();
            }
        }

        #endregion 
    }
}
