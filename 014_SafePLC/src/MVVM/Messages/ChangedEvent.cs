/*
 * Message keys for change notifications, each string equal to its constant's name.
 */
namespace SafePLC.MVVM.Messages
{
    public static class ChangedEvent
    {
        public const string SchemeChanged = "SchemeChanged";
        public const string ClosedProject = "ClosedProject";
    }
}
