/*
 * An undoable collection of rows whose cells come from a column template, grown or shrunk through
 * bound commands up to MaxRowsCount and serializable into a fixed-size byte image. Rows are
 * UndoObservableCollection<object> instances; GetNewRow fills a new one with cloned defaults from
 * RowTemplate. GetData and GetPRFTableData derive the row width from the template defaults' types,
 * then pack each cell's bytes in row order into a buffer sized for the requested row count. Every
 * change to the row list raises PropertyChanged for IsEmpty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using SafePLCBase.Interfaces;
using SafePLC.Core.UndoFw;

namespace SafePLC.Core.Utilities
{
    internal sealed class Table : UndoObservableCollection<UndoObservableCollection<object>>, ITable, ICloneableObj
    {
        /// <summary>
        /// Command instances, each created on first access by its property below and then reused.
        /// </summary>
        private RelayCommand _addRowCommand;
        private RelayCommand<int> _addRowAtCommand;
        private RelayCommand<int> _removeRowAtCommand;
        private RelayCommand _removeRowCommand;

        public IEnumerable<IColumnDefinition> RowTemplate
        { get; set; }

        /// <summary>
        /// Returns the table itself, so enumerating Rows and enumerating the table visit the same
        /// row objects.
        /// </summary>
        public new IEnumerable<System.Collections.Generic.IList<object>> Rows
        { get { return this; } }

        public bool IsEmpty
        { get { return Count == 0; } }

        public int MaxRowsCount
        { get; set; }

        public ICommand AddRowCommand
        {
            get
            {
                return _addRowCommand
                    ?? (_addRowCommand = new RelayCommand(AddRowExecute, CanAddRowExecute));
            }
        }

        public ICommand AddRowAtCommand
        {
            get
            {
                return _addRowAtCommand
                    ?? (_addRowAtCommand = new RelayCommand<int>(AddRowAtExexute, CanAddRowAtExecute));
            }
        }

        public ICommand RemoveRowAtCommand
        {
            get
            {
                return _removeRowAtCommand
                    ?? (_removeRowAtCommand = new RelayCommand<int>(RemoveRowAtExecute, CanRemoveRowAtExecute));
            }
        }

        public ICommand RemoveRowCommand
        {
            get { return _removeRowCommand
                    ?? (_removeRowCommand = new RelayCommand(RemoveRowExecute, CanRemoveRowExecute)); }
        }


        /// <summary>
        /// The parameterless constructor leaves MaxRowsCount at 0, which keeps the add commands
        /// disabled until it is set.
        /// </summary>
        public Table()
        {
            // Any change to the outer row list raises PropertyChanged for IsEmpty; edits inside a
            // row don't.
            CollectionChanged += OnCollectionChanged;
        }

        /// <param name="rowTemplate"></param>
        /// <param name="maxRowsCount"></param>
        public Table(IEnumerable<IColumnDefinition> rowTemplate, int maxRowsCount) :  this()
        {
            RowTemplate = rowTemplate;
            MaxRowsCount = maxRowsCount;
        }

        public void AddRow()
        {
            // Appends a row of cloned template defaults; the MaxRowsCount limit applies only to
            // the command, not to this call.
            Add(GetNewRow());
        }

        /// <param name="idx"></param>
        public void AddRowAt(int idx)
        {
            // The new row becomes row idx and later rows shift down one.
            Insert(idx, GetNewRow());
        }

        public void RemoveRow()
        {
            // Removes the last row; callers must make sure the table isn't empty, as the command's
            // CanExecute does.
            RemoveRowAt(Count - 1);
        }

        /// <param name="idx"></param>
        public void RemoveRowAt(int idx)
        {
            RemoveAt(idx);
        }


        /// <summary>
        /// Collects rows in which any of the first RowTemplate.Count() cells differs from its
        /// column default; each dirty row appears once, in table order.
        /// </summary>
        public IEnumerable<IEnumerable<object>> GetDirtyRows()
        {
            var columnCount = RowTemplate.Count();

            var dirtyRows = new System.Collections.Generic.List<System.Collections.Generic.IEnumerable<object>>();
            foreach (UndoObservableCollection<object> collectionRow in this)
            {
                for (int i = 0; i < columnCount; i++)
                {
                    var value = collectionRow[i];
                    // Uses the cell's Equals, which for boxed numbers also compares types: int 0
                    // against an int default 0 is clean, against a long 0 it's dirty. Cells must
                    // be non-null and rows at least as wide as the template.
                    if (!value.Equals(RowTemplate.ElementAt(i).DefaultValue))
                    {
                        dirtyRows.Add(collectionRow);
                        break;
                    }
                }
            }

            return dirtyRows;
        }

        /// <param name="requestedRowCount"></param>
        public byte[] GetData(int requestedRowCount)
        {
            //Wenn PRF speichern soll in die auflistung des ausgewählten device speichern
            int rowSize = 0;
            // Row width is the sum of the default values' byte sizes, e.g. int plus ushort plus
            // byte gives 7; one unsupported default such as a string returns null.
            foreach (var templateEntry in RowTemplate)
            {
                int size = GetSizeOfPrimitiveType(templateEntry.DefaultValue);
                if (size != 0) //else invalid
                {
                    rowSize += size;
                }
                else
                {
                    return null;
                }
            }

            // Sized for requestedRowCount rows whatever the table holds: 10 requested 7-byte rows
            // give 70 bytes, with missing rows left zero.
            int totalSize = rowSize * requestedRowCount;
            var result = new byte[totalSize];

            int currentSize = 0;
            foreach (var rowEntry in Rows)
            {
                foreach (var cellEntry in rowEntry)
                {
                    // Bytes follow each cell's own runtime type; a cell of unsupported type is
                    // skipped with no padding, shifting later cells forward.
                    var data = GetDataOfPrimitiveType(cellEntry);
                    if (data != null)
                    {
                        // A cell that would run past the buffer end is dropped, so rows beyond
                        // requestedRowCount are cut off.
                        if (data.Length + currentSize <= totalSize)
                        {
                            Buffer.BlockCopy(data, 0, result, currentSize, data.Length);
                            currentSize += data.Length;
                        }
                    }
                }
            }

            return result;
        }

        /// <param name="requestedRowCount"></param>
        public byte[] GetPRFTableData(int requestedRowCount)
        {
            //Wenn PRF speichern soll in die auflistung des ausgewählten device speichern
            int rowSize = 0;
            foreach (var templateEntry in RowTemplate)
            {
                int size = GetSizeOfPrimitiveType(templateEntry.DefaultValue);
                if (size != 0) //else invalid
                {
                    rowSize += size;
                }
                else
                {
                    return null;
                }
            }

            // Only 4-byte rows are supported, such as a single int, uint or float column.
            if (rowSize != 4)
            {
                return null;
            }

            int totalSize = rowSize * requestedRowCount;
            var result = new byte[totalSize];

            // Fill with 0x7FFFFFFE
            byte[] PRFInvalid = GetDataOfPrimitiveType((UInt32)0x7FFFFFFE);
            // Pre-fills each of the requestedRowCount slots with the same 4 bytes, so rows the
            // table doesn't supply keep that pattern instead of zero; 3 slots give 12 bytes.
            for (int i = 0; i < totalSize / rowSize; i++)
            {
                Buffer.BlockCopy(PRFInvalid, 0, result, i * rowSize, PRFInvalid.Length);
            }

            int currentSize = 0;
            foreach (var rowEntry in Rows)
            {
                foreach (var cellEntry in rowEntry)
                {
                    var data = GetDataOfPrimitiveType(cellEntry);
                    if (data != null)
                    {
                        if (data.Length + currentSize <= totalSize)
                        {
                            Buffer.BlockCopy(data, 0, result, currentSize, data.Length);
                            currentSize += data.Length;
                        }
                    }
                }
            }

            return result;
        }



        /// <param name="variable"></param>
        public static int GetSizeOfPrimitiveType(object variable)
        {
            // Matches the exact runtime type, so enums, decimals and strings give 0; variable must
            // not be null.
            Type type = variable.GetType();
            if (type == typeof(int))
            {
                return 4;
            }
            else if (type == typeof(uint))
            {
                return 4;
            }
            else if (type == typeof(short))
            {
                return 2;
            }
            else if (type == typeof(ushort))
            {
                return 2;
            }
            else if (type == typeof(byte))
            {
                return 1;
            }
            else if (type == typeof(sbyte))
            {
                return 1;
            }
            else if (type == typeof(long))
            {
                return 8;
            }
            else if (type == typeof(ulong))
            {
                return 8;
            }
            else if (type == typeof(char))
            {
                return 2;
            }
            else if (type == typeof(float))
            {
                return 4;
            }
            else if (type == typeof(double))
            {
                return 8;
            }
            else if (type == typeof(bool))
            {
                return 1;
            }
            else //unsupported type
            {
                return 0; //indicates invalid
            }
        }


        public static byte[] GetDataOfPrimitiveType(object variable)
        {
            // Encodes with BitConverter in the machine's byte order; byte and sbyte are returned
            // as single bytes, sbyte -1 as 0xFF, and bool as one byte of 0 or 1.
            Type type = variable.GetType();
            if (type == typeof(int))
            {
                return BitConverter.GetBytes((int)variable);
            }
            else if (type == typeof(uint))
            {
                return BitConverter.GetBytes((UInt32)variable);
            }
            else if (type == typeof(short))
            {
                return BitConverter.GetBytes((short)variable);
            }
            else if (type == typeof(ushort))
            {
                return BitConverter.GetBytes((ushort)variable);
            }
            else if (type == typeof(byte))
            {
                return (new byte[] { (byte)variable });
            }
            else if (type == typeof(sbyte))
            {
                return (new byte[] { (byte)((sbyte)variable) });
            }
            else if (type == typeof(long))
            {
                return BitConverter.GetBytes((long)variable);
            }
            else if (type == typeof(ulong))
            {
                return BitConverter.GetBytes((ulong)variable);
            }
            else if (type == typeof(char))
            {
                return BitConverter.GetBytes((char)variable);
            }
            else if (type == typeof(float))
            {
                return BitConverter.GetBytes((float)variable);
            }
            else if (type == typeof(double))
            {
                return BitConverter.GetBytes((double)variable);
            }
            else if (type == typeof(bool))
            {
                return BitConverter.GetBytes((bool)variable);
            }
            else
            {
                return null;
            }
        }

        /// <param name="i">column index</param>
        /// <param name="j">row index</param>
        public object GetSMFCellData(int i, int j, int tableColumnCount)
        {
            if (i < tableColumnCount)
            {
                // Treats the table as a row-major list holding one value per outer row: with 3
                // columns, column 1 of row 2 is element 7. Out-of-range indices or an empty row
                // give null.
                int dataIdx = j * tableColumnCount + i;
                if (dataIdx < Count)
                {
                    if (this[dataIdx].Count >= 1)
                        return this[dataIdx][0];
                }
            }
            return null;
        }

        private UndoObservableCollection<object> GetNewRow()
        {
            var newRow = new UndoObservableCollection<object>();
            // One cell per template column, in template order.
            foreach (var cd in RowTemplate)
                newRow.Add(Utils.GetClonedValue(cd.DefaultValue));
            return newRow;
        }


        #region ICommands

        private bool CanAddRowExecute()
        {
            // Enabled while Count is below MaxRowsCount.
            return Count < MaxRowsCount;
        }

        private void AddRowExecute()
        {
            AddRow();
        }

        private bool CanAddRowAtExecute(int idx)
        {
            return CanAddRowExecute();
        }

        private void AddRowAtExexute(int idx)
        {
            AddRowAt(idx);
        }

        private bool CanRemoveRowExecute()
        {
            // Enabled while at least one row exists; the indexed variant ignores its index here.
            return Count > 0;
        }

        private void RemoveRowExecute()
        {
            RemoveRow();
        }

        private bool CanRemoveRowAtExecute(int idx)
        {
            return CanRemoveRowExecute();
        }

        private void RemoveRowAtExecute(int idx)
        {
            // Removes directly, with the same effect as RemoveRowAt.
            this.RemoveAt(idx);
        }

        #endregion

        private void OnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(new PropertyChangedEventArgs("IsEmpty"));
        }

        public ICloneableObj Clone(CloneMgr mgr)
        {
            // The copy shares the RowTemplate instance and is registered in mgr before rows are
            // copied; rows and cells are new, each cell through Utils.GetClonedValue.
            Table newTable = new Table(this.RowTemplate,this.MaxRowsCount);

            mgr.AddMap(this, newTable); //add is only for data, for reference use, not used anyway, then filter not serializeable

            foreach (UndoObservableCollection<object> row in this)
            {
                UndoObservableCollection<object> clonedRow = new UndoObservableCollection<object>();
                foreach (var cell in row)
                {
                    clonedRow.Add(Utils.GetClonedValue(cell));
                }
                newTable.Add(clonedRow);
            }
            return newTable;
        }

        #region explicit interface impl

        /// <summary>
        /// Non-generic IList callers reach the same Clear.
        /// </summary>
        void System.Collections.IList.Clear()
        { Clear(); }


        #endregion explicit interface impl


    }

}
