/*
 * Chooses between two application-level templates for the properties panel: the device one when
 * the item is a LogicalDeviceVM, otherwise the document one; a missing resource yields a null
 * template.
 */
namespace SafePLC.Core.Utilities
{
    using System.Windows;
    using System.Windows.Controls;
    using SafePLC.MVVM.ViewModel.Document;

    public class DocPropertiesTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is LogicalDeviceVM)
            {
                return Application.Current.TryFindResource("DevicePropertiesTemplate") as DataTemplate;
            }

            return Application.Current.TryFindResource("DocumentPropertiesTemplate") as DataTemplate;
        }
    }
}
