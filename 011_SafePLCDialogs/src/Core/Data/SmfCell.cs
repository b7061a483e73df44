/*
 * Provides a bindable view of one cell in a row-major flat table whose entries each hold their
 * value in element 0. Writes go through to the shared list and raise PropertyChanged.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace SafePLCDialogs.Core.Data
{
    public class SmfCell<T> : INotifyPropertyChanged
    {
        public int Row { get; private set; }
        public int Column { get; private set; }
        public int ColumnsCount { get; private set; }
        public IList<IList<object>> SourceTable { get; private set; }
        public T Value
        {
            // Index example: row 2, column 1 with 3 columns maps to entry 7. The cast throws if
            // the stored object is not a T.
            get => (T)SourceTable[Row * ColumnsCount + Column][0];
            set
            {
                SourceTable[Row * ColumnsCount + Column][0] = value;
                // Only writes through this property notify; direct edits to SourceTable raise no
                // event.
                OnPropertyChanged(nameof(Value));
            }
        }

        public SmfCell(int row, int column, int columnsCount, IList<IList<object>> sourceTable)
        {
            Row = row;
            Column = column;
            ColumnsCount = columnsCount;
            SourceTable = sourceTable;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
