/*
 * Picks a WPF DataGrid column kind for a cell's .NET type, optionally wiring in a binding.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;

namespace SafePLCBase.Core.Utilities
{
    public static class TableUtils
    {
        public static DataGridColumn GetColumnFromType(Type type, Binding sourceBinding)
        {
            // Only exact type matches count: int? or long fall through to the exception.
            if (type == typeof (int) || type == typeof (double) || type == typeof (string) || type == typeof (byte))
            {
                // A null binding gives an unbound column.
                return (sourceBinding == null)
                    ? new DataGridTextColumn()
                    : new DataGridTextColumn { Binding = sourceBinding };
            }
            else if (type == typeof (bool))
            {
                return (sourceBinding == null)
                    ? new DataGridCheckBoxColumn()
                    : new DataGridCheckBoxColumn { Binding = sourceBinding };
            }
            else
            {
                // Callers get no fallback column for other types.
                throw new NotSupportedException("Not supported type!");
            }
        }
    }
}
