using System.Collections.Generic;
using SafePLC.Core.Interfaces;

namespace SafePLC.MVVM.ViewModel.Document.Base
{
    interface ILockableObjectVM : IObjectVM
    {
        /// <summary>
        /// Is locked only if property label is not empty and length > 2.
        /// </summary>
        bool IsSupportedLockingForInstance { get; }
        bool IsLocked { get; }
        string OldPassword { get; }
        string LockedBy { get; }

        /// <summary>
        /// Lock takes the password and the lockedBy name. UnLock needs the same password to
        /// succeed.
        /// </summary>
        void Lock(string password, string lockedBy);

        /// <summary>
        /// Returns true if obj is unlocked or password is correct.
        /// Cannot change state of the object (unlocked - locked).
        /// </summary>
        bool ValidatePassword(string password);

        /// <summary>
        /// Unlocks the object if password is correct (returns true)
        /// otherwise (password is not correct) returns false
        /// </summary>
        bool UnLock(string password);

        /// <summary>
        /// Lower-case setHide as it stands; the model interface names its counterpart SetHide.
        /// </summary>
        void setHide(bool val);
        /// <summary>
        /// Property groups keyed by string, the same shape as on ILockableObjectM.
        /// </summary>
        Dictionary<string, List<IBaseProperty>> GetDictionaryOfProperties();
        List<string> AddProperties(Dictionary<string, List<IBaseProperty>> props);
        void ResetProperties();
    }
}
