using SafePLC.Core.Interfaces;
using System;
using System.Collections.Generic;

namespace SafePLC.MVVM.Model
{
    interface ILockableObjectM
    {
        string LockedBy { get; }
        DateTime LockedTime { get; }

        /// <summary>
        /// Returns true if object is locked
        /// </summary>
        bool IsLocked();

        /// <summary>
        /// Overrides old password and lockedBy by new password and new lockedBy
        /// </summary>
        void SetPassword(string newPassword, string lockedBy);

        /// <summary>
        /// Returns true if object is unlocked or password is stored in passwordStorage.
        /// </summary>
        bool ValidatePassword(string password);

        void ResetPassword();

        /// <summary>
        /// Hide state has a query method and a setter method rather than a property.
        /// </summary>
        bool IsHide();

        void SetHide(bool val);

        /// <summary>
        /// Properties grouped under string keys. AddProperties takes the same shape and returns a
        /// list of strings.
        /// </summary>
        Dictionary<string, List<IBaseProperty>> GetDictionaryOfProperties();

        List<string> AddProperties(Dictionary<string, List<IBaseProperty>> props);

        void ResetProperties();
    }
}
