/*
 * One cell of an export row, linking a column id to a property id.
 */
namespace SafePLC.MVVM.Model.Library.Export
{
    internal class ExportTableCell
    {
        public string ColumnId { get; set; }
        public string PropertyId { get; set; }
    }
}
