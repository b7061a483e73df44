/*
 * A DataGrid template column that also carries a UserGuid string.
 */
using System.Windows.Controls;

namespace SafePLC.Core.Export
{
    public class DataGridExportUserColumn : DataGridTemplateColumn
    {
        public string UserGuid { get; set; }
    }
}
