/*
 * Holds the rows of a table built for export and lists the ActiveUsers property id of each row, in
 * row order.
 */
namespace SafePLC.MVVM.Model.Library.Export
{
    using System.Collections.Generic;
    using System.Linq;

    internal class ExportTable
    {
        private readonly List<ExportTableRow> _rows = new List<ExportTableRow>();

        public List<ExportTableRow> Rows => _rows;

        /// <summary>
        /// A row without a usable ActiveUsers cell yields the string "null", not a null reference.
        /// </summary>
        public IEnumerable<string> GetActiveUsersPropertyIds()
        {
            return Rows.Select(r => r.ActiveUsersCell.PropertyId);
        }
    }
}
