/*
 * Picks the is-export column template by row kind: an item implementing IBaseProperty gets
 * ChildTemplate, and every other item gets ParentTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using SafePLC.Core.Interfaces;

namespace SafePLC.MVVM.View.Selectors
{
    class TreeListControlIsExportColumnTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ParentTemplate { get; set; }

        public DataTemplate ChildTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is IBaseProperty)
                return ChildTemplate;

            return ParentTemplate;
        }
    }
}
