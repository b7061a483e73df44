/*
 * Stores a table-valued property backed by a Table. The row template, size limits and default row
 * count come from the attached library property, which must be a LibraryPropertyTable. Value
 * changes go through the undo system. The table can be rebuilt to its default shape or exported as
 * bytes, with the row limit coming from the library maximum or, without one, from the current row
 * count.
 */
using SafePLC.Core;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.Model;
using SafePLCBase.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using SafePLC.Core.UndoFw;

namespace SafePLC.MVVM.Model
{
    [KnownType(typeof(Table))]
    [DataContract(IsReference = false)]
    class PropertyTable : BaseProperty
    {
        [DataMember]
        Table _table;

        /// <summary>
        /// Only the setter is overridden. It pushes the template and row limit into an existing
        /// table, so a table created before the library property is attached also receives them.
        /// </summary>
        public override LibraryBaseProperty LibraryProperty
        {
            set
            {
                base.LibraryProperty = value;
                if (_table != null && value != null)
                {
                    LibraryPropertyTable p = (LibraryPropertyTable)LibraryProperty;
                    _table.RowTemplate = p.RowTemplate;
                    if (p.MaxRowsCount != null)
                        _table.MaxRowsCount = p.MaxRowsCount.Value;
                }
            }
        }

        public int? DefaultRowsCount
        {
            get
            {
                return ((LibraryPropertyTable)LibraryProperty).DefaultRowsCount;
            }
        }

        public int? MaxRowsCount
        {
            get
            {
                return ((LibraryPropertyTable)LibraryProperty).MaxRowsCount;
            }
        }

        public int? DefaultColumnsCount
        {
            get
            {
                return ((LibraryPropertyTable)LibraryProperty).DefaultColumnsCount;
            }
        }

        public int? MaxColumnsCount
        {
            get
            {
                return ((LibraryPropertyTable)LibraryProperty).MaxColumnsCount;
            }
        }

        public IEnumerable<ColumnDefinition> RowTemplate
        {
            get
            {
                return ((LibraryPropertyTable)LibraryProperty).RowTemplate;
            }
        }     

        /// <summary>
        /// Total number of rows in the table
        /// </summary>
        public int RowCount
        {
            get { return _table.Count; }
        }

        /// <summary>
        /// Column count in the table
        /// </summary>
        public int ColumnCount
        {
            // Taken from the first row, so it is 0 for a table with no rows.
            get
            {
                if (!_table.Any())
                    return 0;

                return _table.First().Count;
            }
        }

        public override object Value
        {
            get
            {
                return _table;
            }
            set
            {
                //Value type is being checked on setter in root class -> BaseProperty.
                //It will signal Undo/Redo system that something was changed.
                if (_table == value)
                    return;

                // Records the old and new tables together with the document and compilation dirty
                // flags. A value that is not a Table is stored as null.
                Undo.OnChangingField(this, "_table", _table, value, MakeDocumentDirty, MakeCompilationDirty);
                _table = value as Table;
            }
        }

        /// <summary>
        /// Only a missing table counts as the default.
        /// </summary>
        public override bool IsUsedDefaultValue()
        {
            return _table == null;
        }

        public override ICloneableObj Clone(CloneMgr mgr)
        {
            var clone = (PropertyTable)base.Clone(mgr);
            clone._table = (Table)mgr.Clone(this._table);
            
            return clone;
        }

        /// <summary>
        /// Empties the current table object row by row and then replaces it with a freshly
        /// initialized table.
        /// </summary>
        public override void ResetToDefaultValue()
        {
            foreach (var v in _table.ToList())
            {
                _table.Remove(v);
            }

            Initialize();
        }

        /// <summary>
        /// Compares by reference, so an equal but separate table returns false.
        /// </summary>
        public override bool IsEqualValue(object left)
        {
            var t = left as Table;
            if (t == null)
                return false;

            return t == _table;
        }

        public override object DefaultValue()
        {
            return null;
        }

        public override object DefaultDefaultValue()
        {
            return null;
        }

        public void Initialize()
        {
            // Without library limits, rows are capped at int.MaxValue and columns at 1.
            _table = new Table(RowTemplate.Select(cd => (IColumnDefinition)cd), MaxRowsCount ?? int.MaxValue, MaxColumnsCount ?? 1);
            // With DefaultRowsCount null the comparison is false, so no rows are added; with 3,
            // three empty rows are added.
            for (int i = 0; i < DefaultRowsCount; ++i)
                _table.AddRow();
        }

        /// <summary>
        /// Example: a table with 2 rows and MaxRowsCount 8 is exported with 8 as the row count;
        /// with no maximum, 2 is used.
        /// </summary>
        public byte[] GetData()
        {
            var maxRows = 0;
            if (MaxRowsCount == null)
                maxRows = _table.Rows.Count();
            else
                maxRows = MaxRowsCount.Value;

            return _table.GetData(maxRows);
        }

        public byte[] GetPRFTableData()
        {
            var maxRows = 0;
            if (MaxRowsCount == null)
                maxRows = _table.Rows.Count();
            else
                maxRows = MaxRowsCount.Value;

            return _table.GetPRFTableData(maxRows);
        }

        public object GetSMFCellData(int i, int j, int tableColumnCount)
        {
            return _table.GetSMFCellData(i, j, tableColumnCount);
        }

        /// <summary>
        /// The row index arrives as text and int.Parse throws on non-numeric input. An index at or
        /// past the end gives an empty string; otherwise the first cell of that row is returned.
        /// </summary>
        internal object GetCellValue(string row)
        {
            int rowInt = int.Parse(row);

            if (RowCount <= rowInt)
                return string.Empty;

            return _table[rowInt][0];
        }
    }
}
