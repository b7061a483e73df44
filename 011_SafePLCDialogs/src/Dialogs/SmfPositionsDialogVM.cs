/*
 * Runs a table dialog that edits a positions table and keeps a flat CellValues table sized to
 * match it. Opening requires CellValues, Positions, OtherPositions and IsSourceX in the provided
 * data, and the tables are then read lazily from property wrappers. Adding or removing a positions
 * row changes PositionsTable first, then changes CellValues by one row per OtherPositions row.
 * When IsSourceX is true, this happens at computed block ends; otherwise it goes through the plain
 * row commands. Validate rejects positions that do not rise strictly across the whole table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using SafePLCBase.Core;
using SafePLCBase.Core.RelayCommands;
using SafePLCBase.Interfaces;

namespace SafePLCDialogs.Dialogs
{
    internal class SmfPositionsDialogVM : TableDialogVM
    {
        /// <summary>
        /// Caches for the provided tables and flag; null means the value has not been resolved yet.
        /// </summary>
        private ITable _positionsTable;
        private ITable _otherPositionsTable;
        private ITable _cellValuesTable;
        private bool? _isSourceX;

        private ITable PositionsTable
        {
            get
            {
                // An entry that is not an IPropertyWrapper holding an ITable leaves the cache
                // null, so the lookup repeats on every access.
                if (_positionsTable == null && ProvidedData != null)
                {
                    _positionsTable = ProvidedData["Positions"] as IPropertyWrapper != null ? (ProvidedData["Positions"] as IPropertyWrapper).Value as ITable : null;
                }
                return _positionsTable;
            }
        }

        private ITable OtherPositionsTable
        {
            get
            {
                if (_otherPositionsTable == null && ProvidedData != null)
                {
                    _otherPositionsTable = ProvidedData["OtherPositions"] as IPropertyWrapper != null ? (ProvidedData["OtherPositions"] as IPropertyWrapper).Value as ITable : null;
                }
                return _otherPositionsTable;
            }
        }

        private ITable CellValuesTable
        {
            get
            {
                if (_cellValuesTable == null && ProvidedData != null)
                {
                    _cellValuesTable = ProvidedData["CellValues"] as IPropertyWrapper != null ? (ProvidedData["CellValues"] as IPropertyWrapper).Value as ITable : null;
                }
                return _cellValuesTable;
            }
        }

        private bool? IsSourceX
        {
            get
            {
                // The entry must be a string or the cast throws; bool.Parse accepts "True" or
                // "False" in any letter case and throws on anything else, such as "yes".
                if (!_isSourceX.HasValue && ProvidedData != null && ProvidedData.ContainsKey("IsSourceX"))
                {
                    _isSourceX = bool.Parse((string)ProvidedData["IsSourceX"]);
                }

                return _isSourceX;
            }
        }

        protected override ContentControl GetContent()
        {
            // The resource must be a FrameworkElement; a missing resource or any other type
            // throws.
            var dialog = SafePlcDialogsAdapter.GetResource("smf_positions_dialog") as FrameworkElement;

            if (dialog == null)
            {
                throw new NullReferenceException("Element must not be null!");
            }

            return new ContentControl()
            {
                Content = dialog,
                Style = SafePlcDialogsAdapter.GetStyle("PropertyDialogStyle")
            };
        }

        protected override bool BeforeOpen(IDictionary<string, object> providedData)
        {
            if (!base.BeforeOpen(providedData))
            {
                return false;
            }

            // Only presence and non-null values are checked here; an entry of the wrong type
            // passes, leaves a table property null, and then makes AddRow or RemoveRow throw.
            var showDialog =
                ProvidedData.ContainsKey("CellValues") && ProvidedData["CellValues"] != null &&
                ProvidedData.ContainsKey("Positions") && ProvidedData["Positions"] != null &&
                ProvidedData.ContainsKey("OtherPositions") && ProvidedData["OtherPositions"] != null &&
                ProvidedData.ContainsKey("IsSourceX") && ProvidedData["IsSourceX"] != null;

            if (!showDialog)
            {
                // When data is missing, the user is told and the method returns false.
                SafePLCBase.SafePlcBaseResources.SimpleDialog.ShowMessageBox(SafePLCBase.SafePlcBaseResources.LocalizationMgr.GetStringInstance("IDS_Table_Not_Supported"),
                    SafePLCBase.SafePlcBaseResources.LocalizationMgr.GetStringInstance("IDS_Table_Positions"));
            }

            return showDialog;
        }

        protected override bool Validate()
        {
            // Throws if the Positions entry is not a wrapped ITable.
            var positions = ProvidedData["Positions"] as IPropertyWrapper != null ? (ProvidedData["Positions"] as IPropertyWrapper).Value as ITable : null;
            if (positions == null)
            {
                throw new NullReferenceException("Table in ProvidedData not found!");
            }

            var invalidRowIdxs = new List<int>();
            // currVal starts at 0 and carries over between rows, so the flattened values must rise
            // strictly and the first must be positive. Example: rows [5], [3], [3] flag rows 1 and
            // 2. A row is listed once per failing entry.
            double currVal = 0;
            for (var i = 0; i < positions.Count; i++)
            {
                // Each row is cast to IList and every entry is unboxed as int; entries of any
                // other type throw.
                foreach (int row in (IList)positions[i])
                {
                    if (row <= currVal)
                    {
                        invalidRowIdxs.Add(i);
                    }

                    currVal = row;
                }
            }

            if (invalidRowIdxs.Any())
            {
                var builder = new StringBuilder();
                // Row indices are reported zero-based, one line each.
                invalidRowIdxs.ForEach(r => builder.AppendLine(string.Format("{0} {1}", SafePLCBase.SafePlcBaseResources.LocalizationMgr.GetStringInstance("IDS_Table_Position"), r)));
                var error = SafePLCBase.SafePlcBaseResources.LocalizationMgr.GetStringInstance("IDS_Table_Positions_Ascending_Order_Zero_Error");
                var table = SafePLCBase.SafePlcBaseResources.LocalizationMgr.GetStringInstance("IDS_Table_Invalid_Cells");
                var infoMsg = string.Format("{0}\n\n{1}\n{2}", error, table, builder);
                // The window title serves as the caption of the warning.
                SafePLCBase.SafePlcBaseResources.SimpleDialog.ShowMessageBox(infoMsg, Window.Title, MessageBoxButton.OK, MessageBoxImage.Exclamation);

                return false;
            }

            return true;
        }

        protected override bool CanAddRow()
        {
            // Enabled state follows the positions table's own command; it is false while that
            // table is unresolved.
            return PositionsTable != null && PositionsTable.AddRowCommand.CanExecute(null);
        }

        protected override void AddRow()
        {
            // All three tables are required in both modes, because each branch reads
            // OtherPositionsTable and CellValuesTable.
            if (PositionsTable == null || OtherPositionsTable == null || CellValuesTable == null)
            {
                throw new NullReferenceException("ProvidedData must contain desired values when calling Execute()!");
            }

            // Must come before the CellValues update, because OnAddRowX reads the grown
            // PositionsTable.Count. If IsSourceX is null, the exception below comes after this row
            // has already been added.
            PositionsTable.AddRowCommand.Execute(null);

            if (IsSourceX.HasValue)
            {
                if (IsSourceX.Value)
                {
                    OnAddRowX();
                }
                else
                {
                    OnAddRowY();
                }
            }
            else
            {
                throw new NullReferenceException("IsSourceX or ProvidedData not found when adding row!");
            }
        }

        protected override bool CanRemoveRow()
        {
            // Enabled state mirrors the positions table's remove command.
            return PositionsTable != null && PositionsTable.RemoveRowCommand.CanExecute(null);
        }

        protected override void RemoveRow()
        {
            if (PositionsTable == null || OtherPositionsTable == null || CellValuesTable == null)
            {
                throw new NullReferenceException("ProvidedData must contain desired values when calling Execute()!");
            }

            // Also runs before the CellValues update; OnRemoveRowX adds 1 to the reduced count to
            // recover the old block size.
            PositionsTable.RemoveRowCommand.Execute(null);

            if (IsSourceX.HasValue)
            {
                if (IsSourceX.Value)
                {
                    OnRemoveRowX();
                }
                else
                {
                    OnRemoveRowY();
                }
            }
            else
            {
                throw new NullReferenceException("IsSourceX or ProvidedData not found when adding row!");
            }
        }

        /// <summary>
        /// Treats CellValues as OtherPositions.Count blocks of positions rows. With N as the new
        /// positions count, i·N−1 is the end of block i once the earlier inserts are in place.
        /// Example: three blocks of 2 rows and N=3 give inserts at 2, 5 and 8. An empty
        /// OtherPositions table leaves CellValues unchanged.
        /// </summary>
        private void OnAddRowX()
        {
            // Add a row for each OtherPositions
            for (var i = 1; i <= OtherPositionsTable.Count; i++)
            {
                CellValuesTable.AddRowAtCommand.Execute(i * PositionsTable.Count - 1);
            }
        }

        private void OnRemoveRowX()
        {
            // Remove a row for each OtherPositions
            for (var i = OtherPositionsTable.Count; i > 0; i--)
            {
                // Walks the blocks from last to first so each removal does not shift the indices
                // still to come; with an old block size of 3 and three blocks it removes 8, 5 and
                // 2.
                CellValuesTable.RemoveRowAtCommand.Execute(i * (PositionsTable.Count + 1) - 1);
            }
        }

        /// <summary>
        /// In Y mode, rows are added through the table's plain add command with no target index,
        /// once per OtherPositions row.
        /// </summary>
        private void OnAddRowY()
        {
            // Add another row for each OtherPositions
            for (var i = 0; i < OtherPositionsTable.Count; i++)
            {
                CellValuesTable.AddRowCommand.Execute(null);
            }
        }

        /// <summary>
        /// Mirrors OnAddRowY by executing the plain remove command once per OtherPositions row.
        /// </summary>
        private void OnRemoveRowY()
        {
            // Remove a row for each OtherPositions
            for (var i = 0; i < OtherPositionsTable.Count; i++)
            {
                CellValuesTable.RemoveRowCommand.Execute(null);
            }
        }
    }
}
