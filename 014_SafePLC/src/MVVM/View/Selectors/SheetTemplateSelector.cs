/*
 * Chooses a sheet's template: an item implementing ITreeViewSheet gets TreeViewSheetTemplate, and
 * any other item, including null, gets DefaultSheetTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.TreeViewScheme;

namespace SafePLC.MVVM.View.Selectors
{
    public class SheetTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DefaultSheetTemplate { get; set; }

        public DataTemplate TreeViewSheetTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is ITreeViewSheet)
                return TreeViewSheetTemplate;

            return DefaultSheetTemplate;
        }
    }
}
