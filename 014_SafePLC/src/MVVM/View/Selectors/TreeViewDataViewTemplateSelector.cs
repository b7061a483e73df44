using System.Windows;
using System.Windows.Controls;

namespace SafePLC.MVVM.View.Selectors
{
    /// <summary>
    /// Данный селектор выбирает вью для отображения дерева параметров TreeView
    /// </summary>
    public class TreeViewDataViewTemplateSelector : DataTemplateSelector
    {
        public DataTemplate PropertiesTemplate { get; set; }

        /// <summary>
        /// Every item gets the same template, whatever its type.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container) => PropertiesTemplate;
    }
}
