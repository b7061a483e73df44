/*
 * Selects the export column's cell template for tree-list rows. Every item gets CellTemplate,
 * except enum properties when CellsDictionary is set, which get that dictionary's
 * emptyCellTemplate entry.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using SafePLC.Core.Interfaces;
using SafePLC.MVVM.Model.Document.Properties;

namespace SafePLC.MVVM.View.Selectors
{
    class TreeListControlExportColumnTemplateSelector : DataTemplateSelector
    {
        public DataTemplate CellTemplate { get; set; }

        public ResourceDictionary CellsDictionary { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // A missing key or an entry that is not a DataTemplate gives null here, not
            // CellTemplate.
            if (item is IBaseProperty)
                return item is IEnumProperty && CellsDictionary != null
                    ? CellsDictionary["emptyCellTemplate"] as DataTemplate
                    : CellTemplate;

            return CellTemplate;
        }
    }
}
