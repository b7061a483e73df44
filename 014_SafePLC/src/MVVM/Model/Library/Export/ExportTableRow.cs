/*
 * One export table row whose cells are looked up by fixed column names through GetCell.
 */
namespace SafePLC.MVVM.Model.Library.Export
{
    using System.Collections.Generic;
    using System.Linq;

    internal class ExportTableRow
    {
        private readonly List<ExportTableCell> _cells = new List<ExportTableCell>();

        public string Id { get; set; }

        public List<ExportTableCell> Cells => _cells;

        public ExportTableCell IndexCell => GetCell("Index");

        public ExportTableCell ActiveUsersCell => GetCell("ActiveUsers");

        public ExportTableCell NameCell => GetCell("Name");

        public ExportTableCell ValueCell => GetCell("Value");

        public ExportTableCell MinimumCell => GetCell("Minimum");

        public ExportTableCell MaximumCell => GetCell("Maximum");

        public ExportTableCell UnitCell => GetCell("Unit");

        public ExportTableCell DescriptionCell => GetCell("Description");

        /// <summary>
        /// Returns the first cell for the column whose property id is non-empty; cells with a null
        /// or empty id are skipped. If none fits, a new cell with PropertyId "null" is returned but
        /// not added to the list. Callers therefore never get null, and each such call builds a
        /// fresh cell.
        /// </summary>
        private ExportTableCell GetCell(string columnId)
        {
            var cell = _cells
                .FirstOrDefault(r => !string.IsNullOrEmpty(r.PropertyId) && r.ColumnId == columnId);
            if (cell == null)
            {
                cell = new ExportTableCell
                {
                    ColumnId = columnId,
                    PropertyId = "null"
                };
            }
            return cell;
        }
    }
}
