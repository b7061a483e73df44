/*
 * Connectable item: its ConnectionM, its rigidity, and a check-then-connect pair.
 */
namespace SafePLC.MVVM.Model
{
    interface IConItem
    {
        ConnectionM ConnectionM { get; }
        bool IsRigid { get; }
        bool CanConnectTo(IConItem item);
        bool ConnectTo(IConItem item);
    }
}
