/*
 * Sets Mouse.OverrideCursor for the lifetime of an instance. A process-wide stack lets nested
 * scopes restore the outer scope's cursor, or the normal cursor once none remain. Dispose pops the
 * top entry whichever instance is disposed, so scopes must be disposed in reverse order of
 * creation.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace SafePLC.Common.Gui.Helpers
{
    public class OverrideCursor : IDisposable
    {
        private static readonly Stack<Cursor> _cursors = new Stack<Cursor>();

        public OverrideCursor(Cursor changeToCursor)
        {
            _cursors.Push(changeToCursor);

            if (Mouse.OverrideCursor == changeToCursor)
            {
                return;
            }

            Mouse.OverrideCursor = changeToCursor;
        }

        public void Dispose()
        {
            _cursors.Pop();

            var cursor = _cursors.Count > 0 ? _cursors.Peek() : null;
            if (cursor == Mouse.OverrideCursor)
            {
                return;
            }

            Mouse.OverrideCursor = cursor;
        }
    }
}
