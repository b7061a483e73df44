using SafePLC.Core;

namespace SafePLC.MVVM.Model.Document.Base
{
    /// <summary>
    /// Encapuslates metadata which is needed when locking a object in design.
    /// </summary>
    class LockParameters : ILockParameters
    {
        #region ILockParameters

        public string Password { get; }

        public string LockedBy { get; }

        public bool IsHideInternalLogic { get; }
        #endregion

        public LockParameters(string password, string lockedBy, bool isHideInternalLogic)
        {
            Password = password;
            LockedBy = lockedBy;
            IsHideInternalLogic = isHideInternalLogic;
        }
    }
}
