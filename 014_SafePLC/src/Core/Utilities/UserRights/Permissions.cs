using System;
using System.Runtime.Serialization;

namespace SafePLC.Core.Utilities.UserRights
{
    /// <summary>
    /// Read, write and link flags of a user group's defaults or of one user's override for an item.
    /// Two permissions are equal when all three flags are.
    /// </summary>
    [DataContract(IsReference = false)]
    internal class Permissions : IEquatable<Permissions>
    {
        /// <summary>
        /// The fields, not the properties, are the data members, so renaming a field changes the
        /// serialized contract.
        /// </summary>
        [DataMember]
        private bool _canRead;
        [DataMember]
        private bool _canWrite;
        [DataMember]
        private bool _canLink;

        public Permissions(bool canRead, bool canWrite, bool canLink)
        {
            _canRead = canRead;
            _canWrite = canWrite;
            _canLink = canLink;
        }

        /// <summary>
        /// Copy constructor. A null argument throws NullReferenceException.
        /// </summary>
        public Permissions(Permissions permissions)
            : this(permissions.CanRead, permissions.CanWrite, permissions.CanLink)
        {
        }

        public bool CanRead { get { return _canRead; } set { _canRead = value; } }
        public bool CanWrite { get { return _canWrite; } set { _canWrite = value; } }
        public bool CanLink { get { return _canLink; } set { _canLink = value; } }

        #region Overrides

        public bool Equals(Permissions other)
        {
            if (ReferenceEquals(null, other))
                return false;
            return _canRead == other._canRead && _canWrite == other._canWrite && _canLink == other._canLink;
        }

        /// <summary>
        /// Null or any object that is not a Permissions compares unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as Permissions);
        }

        public override int GetHashCode()
        {
            // Each flag owns one bit, so the hash lies in 0..7 and equal permissions hash alike.
            // Example: read and link give 1 | 4 = 5. The hash follows the current flags, so it
            // changes when a setter runs.
            return (_canRead ? 1 : 0) | (_canWrite ? 2 : 0) | (_canLink ? 4 : 0);
        }

        #endregion
    }
}
