/*
 * Picks the cell template for a property row from the interfaces the bound item implements, and
 * falls back to an empty template for anything else.
 */
using SafePLC.Core.Interfaces;
using SafePmt.Model.Interfaces;

using System.Windows;
using System.Windows.Controls;

namespace SafePmt.Application.SafePlcAdapter.ViewAdapters.DataView.Selectors
{
    public class PmtValueCellTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DefaultTemplate { get; set; }
        public DataTemplate EnumTemplate { get; set; }
        public DataTemplate EmptyTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The enum test runs first, so an item that implements both interfaces gets
            // EnumTemplate. A null item matches neither test and gets EmptyTemplate.
            if (item is IPmtExportablePropertyEnum)
            {
                return EnumTemplate;
            }
            if (item is IBaseProperty)
            {
                return DefaultTemplate;
            }
            return EmptyTemplate;
        }
    }
}
