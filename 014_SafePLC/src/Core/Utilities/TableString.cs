/*
 * Holds a table of string cells in which each element is one row, an undo-aware observable
 * collection of strings, shaped by a row template of column definitions whose default values set
 * both a new cell's text and the value type of its column. UI commands drive row and column edits,
 * gated by MaxRowsCount and by the template, and most edits re-apply the template of an attached
 * DataGrid. GetData and GetPRFTableData convert each cell to its column's type and pack the values
 * into a byte array with BitConverter. UpdateTable unfolds a single flat row into RowCount rows of
 * ColCount cells, and Clone deep-copies the rows through a CloneMgr.
 */
namespace SafePLC.Core.Utilities
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Controls;
    using System.Windows.Input;
    using GalaSoft.MvvmLight.Command;
    using SafePLC.Core.UndoFw;
    using SafePLCBase.Interfaces;

    [Serializable]
    internal sealed class TableString : UndoObservableCollection<UndoObservableCollection<string>>, ICloneableObj, ITable
    {
        /// <summary>
        /// Each command field is created on the first read of its property and reused after that,
        /// so every binding gets the same instance.
        /// </summary>
        private RelayCommand _addRowCommand;
        private RelayCommand<int> _addRowAtCommand;
        private RelayCommand<int> _removeRowAtCommand;
        private RelayCommand _removeRowCommand;

        // Unlimited columns now
        private RelayCommand _addColumnCommand;
        private RelayCommand _removeColumnCommand;

        // ----------- Constructors ----------------

        public TableString()
        {
            // Both constructors pass through here, so every Add, Insert, RemoveAt or Clear raises
            // a change notification for IsEmpty.
            this.CollectionChanged += this.OnCollectionChanged;
        }

        public TableString(IEnumerable<IColumnDefinition> rowTemplate, int maxRowsCount, int maxColumnsCount = 6)
            : this()
        {
            this.RowTemplate = rowTemplate;
            this.MaxRowsCount = maxRowsCount;
            this.MaxColumnsCount = maxColumnsCount;
        }

        // ------------ Properties ---------------

        public DataGrid TableView { get; set; }

        /// <summary>
        /// ColCount and RowCount are read only by UpdateTable; nothing here keeps them in step with
        /// Count or with the template.
        /// </summary>
        public int ColCount { get; set; }

        public int RowCount { get; set; }

        public IEnumerable<IColumnDefinition> RowTemplate { get; set; }

        /// <summary>
        /// The table itself is returned, so the rows it yields are the live row collections and
        /// editing them edits the table, as AddColumn and RemoveColumn do.
        /// </summary>
        public IEnumerable<IList<string>> RowsString
        {
            get
            {
                return this;
            }
        }

        public bool IsEmpty
        {
            get
            {
                return this.Count == 0;
            }
        }

        public int MaxRowsCount { get; set; }

        public int MaxColumnsCount { get; set; }

        public ICommand AddRowCommand
        {
            get
            {
                return this._addRowCommand ??
                       (this._addRowCommand = new RelayCommand(this.AddRowExecute, this.CanAddRowExecute));
            }
        }

        public ICommand AddRowAtCommand
        {
            get
            {
                return this._addRowAtCommand ??
                       (this._addRowAtCommand = new RelayCommand<int>(this.AddRowAtExexute, this.CanAddRowAtExecute));
            }
        }

        public ICommand RemoveRowAtCommand
        {
            get
            {
                return this._removeRowAtCommand ??
                       (this._removeRowAtCommand = new RelayCommand<int>(this.RemoveRowAtExecute, this.CanRemoveRowAtExecute));
            }
        }

        public ICommand RemoveRowCommand
        {
            get
            {
                return this._removeRowCommand ??
                       (this._removeRowCommand = new RelayCommand(this.RemoveRowExecute, this.CanRemoveRowExecute));
            }
        }

        public ICommand AddColumnCommand
        {
            get { return this._addColumnCommand ?? (this._addColumnCommand = new RelayCommand(this.AddColumnExecute, this.CanAddColumnExecute)); }
        }

        public ICommand RemoveColumnCommand
        {
            get { return this._removeColumnCommand ?? (this._removeColumnCommand = new RelayCommand(this.RemoveColumnExecute, this.CanRemoveColumnExecute)); }
        }

        /// <summary>
        /// Each enumeration builds new List&lt;object&gt; copies of the rows, so edits to the
        /// returned lists never reach the table.
        /// </summary>
        public IEnumerable<IList<object>> Rows
        {
            get
            {
                return this.RowsString.Select(r => (IList<object>)r.Cast<object>().ToList());
            }
        }
        // ------------ Methods ---------------
        public void AddRow()
        {
            this.Add(this.GetNewRow());
            this.reloadGridView();
        }

        public void AddColumn()
        {
            // The header number is the template size before the add, so a three-column template
            // gets "ID-X 3". The default is the string "0", so GetTypedCell leaves this column's
            // cells as text, and GetData and GetPRFTableData return null once it is in the
            // template.
            string id = "ID-X "+this.RowTemplate.Count();
            this.RowTemplate = this.RowTemplate.Concat(new[] { new ColumnDefinition { DefaultValue = "0", Header = id } });
            foreach (IList<string> rowString in this.RowsString)
            {
                // Every existing row gets one cell, so rows keep one cell per template column.
                rowString.Add("0");
            }
            this.reloadGridView();
        }

        public void RemoveColumn()
        {
            // The template and every row both lose their last column, which keeps them the same
            // width; the command path only allows this while the template has at least one column.
            this.RowTemplate = this.RowTemplate.TakeAllButLast();
            foreach (IList<string> rowString in this.RowsString)
            {
                rowString.RemoveAt(rowString.Count - 1);
            }
            this.reloadGridView();
        }

        public void AddRowAt(int idx)
        {
            this.Insert(idx, this.GetNewRow());
            this.reloadGridView();
        }
        
        /// <summary>
        /// Nothing happens when no DataGrid is attached.
        /// </summary>
        private void reloadGridView()
        {
            if (this.TableView != null)
            {
                this.TableView.OnApplyTemplate();
            }
        }
        public void RemoveRow()
        {
            // On an empty table this asks for index -1; RemoveRowCommand only runs while Count >
            // 0.
            this.RemoveRowAt(this.Count - 1);
        }

        public void RemoveRowAt(int idx)
        {
            this.RemoveAt(idx);
            if (this.TableView != null)
            {
                // Unlike reloadGridView, the grid's ItemsSource is also set back to this table
                // before the template is re-applied.
                this.TableView.ItemsSource = this;
                this.TableView.OnApplyTemplate();
            }
        }

        public IEnumerable<IEnumerable<string>> GetDirtyRowsString()
        {
            // A row counts as dirty when any cell within the template's width differs, as text,
            // from its column default's ToString(). With defaults (int)0 and (int)5, row ["0","5"]
            // is clean and ["0","6"] is dirty. Text such as "00" also counts as dirty. Cells past
            // the template width are not compared.
            int templateColumnCount = this.RowTemplate.Count();

            List<IEnumerable<string>> list = new List<IEnumerable<string>>();

            foreach (var row in this)
            {
                for (int j = 0; j < templateColumnCount; j++)
                {
                    if (!row[j].Equals(this.RowTemplate.ElementAt(j).DefaultValue.ToString()))
                    {
                        list.Add(row);
                        // The break adds each dirty row once, however many of its cells differ.
                        break;
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// For RAW tables only.
        /// only uses the template column for max size
        /// </summary>
        /// <param name="requestedRowCount"> </param>
        public byte[] GetData (int requestedRowCount)
        {
            // The row size is the sum of the template defaults' sizes. For defaults int, ushort
            // and byte that is 4 + 2 + 1 = 7 bytes, so 10 requested rows give a 70-byte buffer.
            int bytesPerRow = 0;

            foreach (IColumnDefinition column in this.RowTemplate)
            {
                int elementSize = GetSizeOfPrimitiveType(column.DefaultValue);
                // invalid type, can't send data
                if (elementSize != 0)
                {
                    bytesPerRow += elementSize;
                }
                else
                {
                    // A default of any other type, including string, gives size 0, and the whole
                    // result is null.
                    return null;
                }
            }

            int totalSize = bytesPerRow*requestedRowCount;
            // The buffer is sized from requestedRowCount rather than Count, so unused space stays
            // zero-filled.
            byte[] buff = new byte[totalSize];

            int buffOffset = 0;

            foreach (IList<string> row in this.RowsString)
            {
                int column = 0;
                foreach (string value in row)
                {
                    // Cells are packed back to back in row order, in the byte order BitConverter
                    // uses on this machine. A cell whose text did not convert stays a string,
                    // gives null and is skipped without advancing the offset, so the cells after
                    // it move up.
                    byte[] cellData = GetDataOfPrimitiveType(this.GetTypedCell(value, column++));

                    // A cell that would run past the buffer is dropped, but the offset stays put,
                    // so a later and smaller cell can still be written.
                    if (cellData != null && cellData.Length + buffOffset <= totalSize)
                    {
                        Buffer.BlockCopy(cellData, 0, buff, buffOffset, cellData.Length);
                        buffOffset += cellData.Length;
                    }
                }
            }
            return buff;
        }

        /// <summary>
        /// For PRF type only, rows are 32-bits based and we need to fill the remaining DWords 
        /// with the Disable value
        /// </summary>
        /// <param name="requestedRowCount"></param>
        public byte[] GetPRFTableData(int requestedRowCount)
        {
            // Same sizing as GetData, but only a template totalling exactly 4 bytes per row is
            // accepted, for example one int or uint column or two short columns.
            int bytesPerRow = 0;

            // This table definition is not always the one from the device
            foreach (IColumnDefinition column in this.RowTemplate)
            {
                int elementSize = GetSizeOfPrimitiveType(column.DefaultValue);
                // invalid type, can't send data
                if (elementSize != 0)
                {
                    bytesPerRow += elementSize;
                }
                else
                {
                    return null;
                }
            }
            if(bytesPerRow != 4)
                return null;

            int totalSize = bytesPerRow * requestedRowCount;
            byte[] buff = new byte[totalSize];
            // The bytes of this uint fill every 4-byte slot first, so slots past the table's rows
            // keep it and packed rows overwrite it.
            byte[] disablearray = GetDataOfPrimitiveType((uint)2147483646);
            
            // Disable Value
            for (int i = 0; i < totalSize/bytesPerRow; i++)
            {
                Buffer.BlockCopy(disablearray, 0, buff, i * bytesPerRow, disablearray.Length);
            }
                        
            int buffOffset = 0;

            foreach (IList<string> row in this.RowsString)
            {
                int column = 0;
                foreach (string value in row)
                {
                    // Packing follows the same rules as GetData, including skipped cells and the
                    // end-of-buffer check.
                    byte[] cellData = GetDataOfPrimitiveType(this.GetTypedCell(value, column++));

                    if (cellData != null && cellData.Length + buffOffset <= totalSize)
                    {
                        Buffer.BlockCopy(cellData, 0, buff, buffOffset, cellData.Length);
                        buffOffset += cellData.Length;
                    }
                }
            }
            return buff;
        }

        /// <summary>
        /// GetType is called on the argument, so a null default throws here. char counts 2 bytes
        /// and bool counts 1. Any other type gives 0, which both packers read as unsupported.
        /// </summary>
        public static int GetSizeOfPrimitiveType(object variable)
        {
            Type currentType = variable.GetType();
            if (currentType == typeof(int)) return sizeof(int);
            if (currentType == typeof(uint)) return sizeof(uint);
            if (currentType == typeof(short)) return sizeof(short);
            if (currentType == typeof(ushort)) return sizeof(ushort);
            if (currentType == typeof(byte)) return sizeof(byte);
            if (currentType == typeof(sbyte)) return sizeof(sbyte);
            if (currentType == typeof(long)) return sizeof(long);
            if (currentType == typeof(ulong)) return sizeof(ulong);
            if (currentType == typeof(char)) return sizeof(char);
            if (currentType == typeof(float)) return sizeof(float  );
            if (currentType == typeof(double)) return sizeof(double);
            if (currentType == typeof(bool)) return 1;

            return 0;
        }

        /// <summary>
        /// The byte counts match GetSizeOfPrimitiveType: BitConverter writes one byte for bool and
        /// two for char. Any other type, such as a string left by GetTypedCell, gives null.
        /// </summary>
        public static byte[] GetDataOfPrimitiveType(object variable)
        {
            Type currentType = variable.GetType();
            if (currentType == typeof(int)) return BitConverter.GetBytes((int)variable);
            if (currentType == typeof(uint)) return BitConverter.GetBytes((uint)variable);
            if (currentType == typeof(short)) return BitConverter.GetBytes((short)variable);
            if (currentType == typeof(ushort)) return BitConverter.GetBytes((ushort)variable);
            if (currentType == typeof(byte)) return new byte[] { (byte)variable };
            if (currentType == typeof(sbyte)) return new byte[] { (byte)(sbyte)variable };
            if (currentType == typeof(long)) return BitConverter.GetBytes((long)variable);
            if (currentType == typeof(ulong)) return BitConverter.GetBytes((ulong)variable);
            if (currentType == typeof(char)) return BitConverter.GetBytes((char)variable);
            if (currentType == typeof(float)) return BitConverter.GetBytes((float)variable);
            if (currentType == typeof(double)) return BitConverter.GetBytes((double)variable);
            if (currentType == typeof(bool)) return BitConverter.GetBytes((bool)variable);

            return null;
        }

        /// <summary>
        /// Reads the table as a flat list of one-cell rows, tableColumnCount per line: cell (i, j)
        /// is the first cell of row j*tableColumnCount + i, so i = 1, j = 2 with width 3 reads row
        /// 7. The result is null when i is outside the width, the index is past Count, or that row
        /// is empty.
        /// </summary>
        public object GetSMFCellData(int i, int j, int tableColumnCount)
        {
            if (i < tableColumnCount)
            {
                int k = j * tableColumnCount + i;
                if (k < this.Count && this[k].Count >= 1)
                {
                    return this[k][0];
                }
            }
            return null;
        }


        private UndoObservableCollection<string> GetNewRow()
        {
            UndoObservableCollection<string> row = new UndoObservableCollection<string>();

            foreach (IColumnDefinition def in this.RowTemplate)
            {
                // Each cell starts as the text of its column's default value.
                row.Add(Utils.GetClonedValue(def.DefaultValue).ToString());
            }

            return row;
        }

        /// <summary>
        /// The cell's text as a value of its template column's type. Text that does not convert,
        /// or a cell beyond the template, stays text and so is skipped.
        /// </summary>
        private object GetTypedCell(string value, int column)
        {
            IColumnDefinition def = this.RowTemplate.ElementAtOrDefault(column);
            try
            {
                // Convert.ChangeType parses with the current culture, so the same float text can
                // convert differently on machines with different regional settings.
                return def == null ? value : Convert.ChangeType(value, def.DefaultValue.GetType());
            }
            catch (FormatException)
            {
                return value;
            }
            catch (OverflowException)
            {
                return value;
            }
        }

        private bool CanAddRowExecute()
        {
            // With the parameterless constructor MaxRowsCount stays 0, so the command never allows
            // a row to be added.
            return this.Count < this.MaxRowsCount;
        }

        private void AddRowExecute()
        {
            this.AddRow();
        }

        /// <summary>
        /// The index is ignored; only the row limit matters.
        /// </summary>
        private bool CanAddRowAtExecute(int idx)
        {
            return this.CanAddRowExecute();
        }

        private void AddRowAtExexute(int idx)
        {
            this.AddRowAt(idx);
        }

        private bool CanRemoveRowExecute()
        {
            return this.Count > 0;
        }

        private void RemoveRowExecute()
        {
            this.RemoveRow();
        }

        private bool CanRemoveRowAtExecute(int idx)
        {
            return this.CanRemoveRowExecute();
        }

        private void RemoveRowAtExecute(int idx)
        {
            // This calls RemoveAt directly, not RemoveRowAt, so an attached grid is not reset or
            // refreshed here.
            this.RemoveAt(idx);
        }

        private void OnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.OnPropertyChanged(new PropertyChangedEventArgs("IsEmpty"));
        }

        private bool CanAddColumnExecute()
        {
            // Columns have no limit here; MaxColumnsCount is not checked.
            return true;
        }

        private void AddColumnExecute()
        {
            this.AddColumn();
        }

        private bool CanRemoveColumnExecute()
        {
            return this.RowTemplate.Count() > 0;
        }

        private void RemoveColumnExecute()
        {
            this.RemoveColumn();
        }

        public ICloneableObj Clone(CloneMgr mgr)
        {
            // The copy shares the RowTemplate sequence object. ColCount, RowCount and TableView
            // are not copied.
            TableString rst = new TableString(this.RowTemplate, this.MaxRowsCount, this.MaxColumnsCount);
            // The mapping is registered before the rows are copied.
            mgr.AddMap(this, rst);
            
            foreach (UndoObservableCollection<string> uoc in this)
            {
                UndoObservableCollection<string> newrow = new UndoObservableCollection<string>();
                
                foreach (string str in uoc)
                {
                    newrow.Add(Utils.GetClonedValue(str).ToString());
                }
                rst.Add(newrow);
            }
            return rst;
        }

        #region ITable Members

        public ITable UpdateTable()
        {
            // The table is returned unchanged unless its first row holds exactly RowCount ×
            // ColCount cells, read column by column. With RowCount 2 and ColCount 3, cells
            // [a,b,c,d,e,f] become rows [a,c,e] and [b,d,f]. Only the first row is read.
            if (this.RowsString.Count() == 0 || this.RowCount == 0 || this.RowsString.ElementAt(0).Count() != this.RowCount * this.ColCount)
            {
                return this;
            }
            TableString tStr;
            tStr = new TableString(this.RowTemplate, this.MaxRowsCount, this.MaxColumnsCount);
            tStr.ColCount = this.ColCount;
            tStr.RowCount = this.RowCount;
            tStr.TableView = this.TableView;

            for (int i = 0; i < this.RowCount; i++)
            {
                var row = new UndoObservableCollection<string>();
                for (int j = 0; j < this.ColCount; j++)
                {
                    row.Add(this.RowsString.ElementAt(0)[i + j * this.RowCount]);
                }

                tStr.Add(row);
            }

            if (this.TableView != null)
            {
                // An attached grid is switched over to the new table.
                this.TableView.ItemsSource = tStr;
            }

            // The new rows are ColCount wide, so the template is padded to match.
            tStr.UpdateRowTemplate();

            return tStr;
        }

        public void UpdateRowTemplate()
        {
            if (this.RowsString.Count() == 0)
            {
                return;
            }
            // The template only grows, with string "0" columns named as in AddColumn, until it is
            // as wide as the first row; it never shrinks.
            while (this.RowTemplate.Count() < this.RowsString.ElementAt(0).Count)
            {
                string id = "ID-X " + this.RowTemplate.Count().ToString();
                this.RowTemplate = this.RowTemplate.Concat(new[] { new ColumnDefinition { DefaultValue = "0", Header = id } });
            }
        }

        public IEnumerable<IEnumerable<object>> GetDirtyRows()
        {
            // The same list is returned; it is typed as IEnumerable<IEnumerable<object>> through
            // covariance.
            return this.GetDirtyRowsString();
        }

        #endregion


        #region IList Members

        void IList.Clear()
        {
            // Forwards to the collection's Clear, which raises the IsEmpty notification.
            this.Clear();
        }
        #endregion
    }
}
