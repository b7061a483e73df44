/*
 * Holds a table-valued property as a TableString and reads its limits and column layout from the
 * attached library property. When the library property is attached, and whenever the value is read
 * or written, updateTableTo1Row collapses a table with several rows into a single row, so later
 * reads see that one-row form. Value changes are recorded through the undo framework. Initialize
 * builds the default table from the library limits.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;

using SafePLC.Core.UndoFw;
using SafePLC.Core;
using SafePLC.Core.Utilities;
using SafePLCBase.Interfaces;

namespace SafePLC.MVVM.Model
{
  [DataContract(IsReference = false)]
  [KnownType(typeof(TableString))]
  class PropertyTableString : BaseProperty
  {
    [DataMember]
    private TableString _table;

    #region private

    /// <summary>
    /// Acts only when the table has more than one row and the first row has more than one cell. It
    /// builds a replacement whose template keeps just the first column definition and records the
    /// original column and row counts in ColCount and RowCount. It then fills one row column by
    /// column, so 3 rows of 2 cells become r0c0, r1c0, r2c0, r0c1, r1c1, r2c1.
    /// </summary>
    private void updateTableTo1Row()
    {
      if (_table != null && _table.RowsString.Count() > 1 && _table.RowsString.First().Count() > 1)
      {
        var tb = new TableString(_table.RowTemplate.Take(1), _table.MaxRowsCount, _table.MaxColumnsCount);
        tb.ColCount = _table.RowTemplate.Count();
        tb.RowCount = _table.RowsString.Count();
        int index = 0;
        UndoObservableCollection<string> row = new UndoObservableCollection<string>();
        for (; index < _table.RowTemplate.Count(); index++)
        {
          foreach (var tableRrow in _table)
          {
            row.Add(tableRrow[index].ToString());
          }
        }
        tb.Add(row);
        _table = tb;
      }
    }

    #endregion

    #region public

    public override LibraryBaseProperty LibraryProperty
    {
      set
      {
        base.LibraryProperty = value;
        if (_table != null && value != null)
        {
          // The cast assumes the attached library property is a LibraryPropertyTableString. The
          // template and row limit are pushed onto the existing table before it is flattened.
          var libProp = (LibraryPropertyTableString)LibraryProperty;
          _table.RowTemplate = libProp.RowTemplate;
          if (libProp.MaxRowsCount.HasValue)
            _table.MaxRowsCount = libProp.MaxRowsCount.Value;
          updateTableTo1Row();
        }
      }
    }

    public int? DefaultRowsCount
    {
      get
      {
        return ((LibraryPropertyTableString)LibraryProperty).DefaultRowsCount;
      }
    }

    public int? MaxRowsCount
    {
      get
      {
        return ((LibraryPropertyTableString)LibraryProperty).MaxRowsCount;
      }
    }

    public int? DefaultColumnsCount
    {
      get
      {
        return ((LibraryPropertyTableString)LibraryProperty).DefaultColumnsCount;
      }
    }

    public int? MaxColumnsCount
    {
      get
      {
        return ((LibraryPropertyTableString)LibraryProperty).MaxColumnsCount;
      }
    }

    public IEnumerable<ColumnDefinition> RowTemplate
    {
      get
      {
        return ((LibraryPropertyTableString)LibraryProperty).RowTemplate;
      }
    }

    public int RowCount
    {
      get
      {
        return _table.Count;
      }
    }

    public int ColumnCount
    {
      get
      {
        // An empty table has no first row to count, so 0 is returned.
        if (_table.Any() == false)
          return 0;
        return _table.First().Count;
      }
    }

    #endregion

    public override object Value {
      get {
        // Reading flattens first, so callers get the one-row form even when the stored table still
        // has several rows.
        updateTableTo1Row();
        return _table;
      }
      set
      {
        if (_table == value)
          return;
        // The undo record is taken before the field changes. A value that is not a TableString is
        // stored as null.
        Undo.OnChangingField(this, "_table", _table, value, this.MakeDocumentDirty, this.MakeCompilationDirty);
        _table = value as TableString;
        updateTableTo1Row();
      }
    }
    public override bool IsUsedDefaultValue()
    {
      return _table == null;
    }

    public override ICloneableObj  Clone(CloneMgr mgr)
    {
      PropertyTableString result = (PropertyTableString)base.Clone(mgr);
      result._table = (TableString)mgr.Clone(_table);
      return result;
    }

    public override void ResetToDefaultValue()
    {
      // ToList snapshots the rows so each one can be removed from the live table during the loop.
      // Initialize then replaces the table with a fresh default one.
      foreach(var tableRow in _table.ToList())
      {
        _table.Remove(tableRow);
      }
      Initialize();
    }

    public override bool IsEqualValue(object left)
    {
      TableString leftTable = left as TableString;
      if (leftTable == null) return false;
      return leftTable == _table;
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
      // Without library limits, the row cap defaults to int.MaxValue and the column cap to 1. When
      // DefaultRowsCount is null, i < null is false, so no rows are added.
      _table = new TableString(RowTemplate.Select(cd => (IColumnDefinition)cd), MaxRowsCount ?? int.MaxValue, MaxColumnsCount ?? 1);
      for (int i = 0; i < DefaultRowsCount; i++)
      {
        _table.AddRow();
      }
    }

    public byte[] GetData()
    {
      int rowCount = 0;
      // A set MaxRowsCount fixes the count passed on regardless of how many rows exist. For
      // example, a maximum of 8 passes 8 even when one row is held.
      if (MaxRowsCount == null) rowCount = _table.RowsString.Count();
      else rowCount = MaxRowsCount.Value;
      
      return _table.GetData(rowCount);
    }
    public byte[] GetPRFTableData()
    {
      int rowCount = 0;
      if (MaxRowsCount == null) rowCount = _table.RowsString.Count();
      else rowCount = MaxRowsCount.Value;

      return _table.GetPRFTableData(rowCount);
    }
    public Object GetSMFCellData(int i, int j, int tableColumnCount)
    {
      return _table.GetSMFCellData(i, j, tableColumnCount);
    }

    internal object GetCellValue(string row)
    {
      // The argument is a cell index into the first row, which after flattening holds every cell.
      // Indexes at or beyond ColumnCount give an empty string.
      int nrow = int.Parse(row);
      if (ColumnCount <= nrow)
        return string.Empty;
      return _table[0][nrow];
    }
  }
}
