/*
 * Chooses the template for a tree-view ribbon group: ITreeViewPropertyFilterGroup items get
 * FilterTemplate, and every other item falls through to ExportTemplate, so any other group type is
 * shown with the export template.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core.DataPager;
using SafePLC.MVVM.Model.TreeViewScheme;
using SafePLC.MVVM.ViewModel.TreeViewScheme;

namespace SafePLC.MVVM.View.Selectors
{
    public class TreeViewRibbonGroupsTemplateSelector : DataTemplateSelector
    {
        public DataTemplate FilterTemplate { get; set; }

        public DataTemplate ExportTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is ITreeViewPropertyFilterGroup)
                return FilterTemplate;

            return ExportTemplate;
        }
    }
}
