/*
 * Base for a recorded change: undo or redo it on a named member, merge a later change, and count
 * it.
 */
using System;

namespace SafePLC.Core.UndoFw
{
    abstract class UndoBaseChange
    {

        public abstract void Undo(Object instance, string propertyName);
        public abstract void Redo(Object instance, string propertyName);
        public abstract bool Merge(UndoBaseChange undoChange);

        public abstract int GetChangeCount();
    }
}
