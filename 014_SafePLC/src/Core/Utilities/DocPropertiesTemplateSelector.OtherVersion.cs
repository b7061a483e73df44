/*
 * Shows the device properties template for a LogicalDeviceVM and the document properties template
 * for every other item, null included; TryFindResource returns null instead of throwing when a key
 * is missing.
 */
using System.Windows;
using System.Windows.Controls;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.Core;

namespace SafePLC.Core.Utilities
{
    public class DocPropertiesTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is LogicalDeviceVM)
                return Application.Current.TryFindResource("DevicePropertiesTemplate") as DataTemplate;

            return Application.Current.TryFindResource("DocumentPropertiesTemplate") as DataTemplate;
        }
    }
}
