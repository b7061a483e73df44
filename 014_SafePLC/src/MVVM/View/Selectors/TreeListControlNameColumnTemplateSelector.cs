/*
 * Picks the name column template: an item implementing IBaseProperty shows
 * PropertyNameDataTemplate, and any other item, including null, falls back to
 * PropertyGroupNameDataTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using SafePLC.Core.Interfaces;

namespace SafePLC.MVVM.View.Selectors
{
    class TreeListControlNameColumnTemplateSelector : DataTemplateSelector
    {
        public DataTemplate PropertyGroupNameDataTemplate { get; set; }

        public DataTemplate PropertyNameDataTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is IBaseProperty)
                return PropertyNameDataTemplate;

            return PropertyGroupNameDataTemplate;
        }
    }
}
