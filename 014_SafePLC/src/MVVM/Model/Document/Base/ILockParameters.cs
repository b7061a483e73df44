namespace SafePLC.MVVM.Model.Document.Base
{
    /// <summary>
    /// Parameters used when locking an element.
    /// </summary>
    internal interface ILockParameters
    {
        string Password { get; }        // represents Password to unlock Locked Element
        string LockedBy { get; }        // represents username locked the Element
        bool IsHideInternalLogic { get; }  // represents lock type for locking Internal logic of particular Element
    }
}
