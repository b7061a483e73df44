/*
 * Copying contract in which a CloneMgr is handed to each Clone call.
 */
namespace SafePLC.Core
{
    interface ICloneableObj
    {
        ICloneableObj Clone(CloneMgr mgr);
    }
}
