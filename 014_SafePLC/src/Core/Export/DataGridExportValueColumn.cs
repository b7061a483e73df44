using System.Windows;
using System.Windows.Controls;

namespace SafePLC.Core.Export
{
    /// <summary>
    /// Class for Grid template column. Let grid know 
    /// that column can be exported.
    /// </summary>
    public class DataGridExportValueColumn : DataGridTemplateColumn
    {
        public static readonly DependencyProperty PropertyIdProperty =
            DependencyProperty.Register("PropertyId", typeof(string), typeof(DataGridExportValueColumn)
            );

        public string PropertyId
        {
            get { return (string)GetValue(PropertyIdProperty); }
            set
            {
                SetValue(PropertyIdProperty, value);
            }
        }
    }
}
