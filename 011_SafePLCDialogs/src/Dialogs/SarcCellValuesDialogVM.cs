/*
 * Edits a cell-value table passed in the "CellValues" wrapper, whose row and column counts come
 * from "RowCount" and "ColCount". The table is built lazily on first access: both counts, held as
 * strings, are applied, and the result of UpdateTable becomes the instance every later call uses.
 * The TableDialogVM hooks forward add and remove requests to the table's own commands, within 0 to
 * 6 rows and 1 to 6 columns. OnOk writes the table and its current counts back to the wrappers.
 * BeforeOpen shows a message and refuses to open when no non-null "CellValues" entry exists.
 */
#region

using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SafePLCBase;
using SafePLCBase.Interfaces;
using static SafePLCBase.SafePlcBaseResources;

#endregion

namespace SafePLCDialogs.Dialogs
{
    class SarcCellValuesDialogVM : TableDialogVM
    {
        #region Properties

        /// <summary>
        /// Cached after the first read. The wrapper must hold an ITable, since the count
        /// assignments dereference it; the reference returned by UpdateTable replaces the cached
        /// one.
        /// </summary>
        private ITable CellValuesTable
        {
            get
            {
                if (_cellValuesTable == null && ProvidedData != null)
                {
                    var cellValuesProperty = ProvidedData["CellValues"] as IPropertyWrapper;
                    _cellValuesTable = cellValuesProperty != null ? cellValuesProperty.Value as ITable : null;
                    if (ColCount != null)
                    {
                        // Counts are stored as text, so int.Parse throws if the wrapper's value
                        // does not print as an integer.
                        _cellValuesTable.ColCount = int.Parse(ColCount);
                    }
                    if (RowCount != null)
                    {
                        _cellValuesTable.RowCount = int.Parse(RowCount);
                    }
                    _cellValuesTable = _cellValuesTable.UpdateTable();
                }
                
                return _cellValuesTable;
            }
        }

        private string RowCount
        {
            get
            {
                // The wrapper's value is cached as text (a value of 3 yields "3"); later changes
                // to the wrapper are not seen.
                if (_rowCount == null && ProvidedData != null)
                {
                    var cellValuesProperty = ProvidedData["RowCount"] as IPropertyWrapper;
                    _rowCount = cellValuesProperty != null ? cellValuesProperty.Value.ToString() : null;
                }

                return _rowCount;
            }
        }

        private string ColCount
        {
            get
            {
                if (_colCount == null && ProvidedData != null)
                {
                    var cellValuesProperty = ProvidedData["ColCount"] as IPropertyWrapper;
                    _colCount = cellValuesProperty != null ? cellValuesProperty.Value.ToString() : null;
                }

                return _colCount;
            }
        }

        #endregion

        #region Methods

        #region Overrides of BaseDialogVM

        protected override ContentControl GetContent()
        {
            var resource = SafePlcDialogsAdapter.GetResource("sarc_cell_values_dialog") as FrameworkElement;

            if (resource == null)
            {
                throw new System.NullReferenceException("Element must not be null!");
            }

            return new ContentControl
            {
                Content = resource,
                Style = SafePlcDialogsAdapter.GetStyle("PropertyDialogStyle")
            };
        }

        protected override bool BeforeOpen(System.Collections.Generic.IDictionary<string, object> providedData)
        {
            if (!base.BeforeOpen(providedData))
            {
                return false;
            }
            
            // Only a non-null "CellValues" entry is required; the ContainsKey test comes first so
            // the indexer is never reached for a missing key.
            var success = ProvidedData.ContainsKey("CellValues") && ProvidedData["CellValues"] != null;

            if (!success)
            {
                // On failure the user sees a message, and false is returned just as for a failing
                // base call.
                SimpleDialog.ShowMessageBox(SafePlcBaseResources.LocalizationMgr.GetStringInstance("IDS_Table_Not_Supported"),
                                            SafePlcBaseResources.LocalizationMgr.GetStringInstance("IDS_Table_Cell_Values"));
            }

            return success;
        }

        protected override void OnOk()
        {
            // base.OnOk runs first. The counts are then taken from the edited table, rows from
            // RowsString and columns from RowTemplate, and stored as ints over the values they
            // were first read from.
            base.OnOk();
            (ProvidedData["RowCount"] as IPropertyWrapper).Value = CellValuesTable.RowsString.Count();
            (ProvidedData["ColCount"] as IPropertyWrapper).Value = CellValuesTable.RowTemplate.Count();
            (ProvidedData["CellValues"] as IPropertyWrapper).Value = CellValuesTable;
        }
        #endregion

        #region Table helpers

        protected override bool CanAddRow()
        {
            // Adding a row is allowed while fewer than 6 exist; removing is allowed while at least
            // one remains.
            return CellValuesTable.RowsString.Count() < 6;
        }

        protected override bool CanRemoveRow()
        {
            return CellValuesTable.RowsString.Count() > 0;
        }

        protected override bool CanAddColumn()
        {
            // Columns range from 1 to 6: adding stops at 6 and removing stops at 1.
            return CellValuesTable.RowTemplate.Count() < 6;
        }

        protected override bool CanRemoveColumn()
        {
            return CellValuesTable.RowTemplate.Count() > 1;
        }

        protected override void AddRow()
        {
            // CellValuesTable is null only while ProvidedData is null, so an edit then fails with
            // an exception instead of being ignored.
            if (CellValuesTable == null)
            {
                throw new System.NullReferenceException("ProvidedData must contain desired values when calling Execute()!");
            }

            // The change is applied by the table's own command with a null parameter.
            CellValuesTable.AddRowCommand.Execute(null);
        }

        protected override void RemoveRow()
        {
            if (CellValuesTable == null)
            {
                throw new System.NullReferenceException("ProvidedData must contain desired values when calling Execute()!");
            }

            CellValuesTable.RemoveRowCommand.Execute(null);
        }

        protected override void AddColumn()
        {
            if (CellValuesTable == null)
            {
                throw new System.NullReferenceException("ProvidedData must contain desired values when calling Execute()!");
            }

            CellValuesTable.AddColumnCommand.Execute(null);
        }

        protected override void RemoveColumn()
        {
            if (CellValuesTable == null)
            {
                throw new System.NullReferenceException("ProvidedData must contain desired values when calling Execute()!");
            }

            CellValuesTable.RemoveColumnCommand.Execute(null);
        }

        #endregion
        #endregion

        #region Fields

        /// <summary>
        /// Lazy caches for the properties above; null means not read yet.
        /// </summary>
        private ITable _cellValuesTable;
        private string _rowCount;
        private string _colCount;

        #endregion
    }
}
