/*
 * The entries currently on top of the undo and redo stacks, as text.
 */
namespace SafePLC.Core.Interfaces
{
    public interface IMufVM
    {
        string TopOfUndoStack { get; }
        string TopOfRedoStack { get; }
    }
}
