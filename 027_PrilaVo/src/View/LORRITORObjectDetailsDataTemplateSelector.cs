/*
 * Chooses the details template for the selected structure item. An item that is a
 * LORRITORDeviceViewModel gets DeviceDetailsTemplate, any other item gets DefaultDetailsTemplate,
 * and no item gets null.
 */
using System.Windows;
using System.Windows.Controls;
using PrilaVo.View.ViewModels.LORRITORStructureViewModels;

namespace PrilaVo.View
{
    public class LORRITORObjectDetailsDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DefaultDetailsTemplate { get; set; }

        public DataTemplate DeviceDetailsTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // No selection gives no template, so the details area stays empty.
            if (item == null)
            {
                return null;
            }

            if (!(item is LORRITORDeviceViewModel))
            {
                return DefaultDetailsTemplate;
            }

            return DeviceDetailsTemplate;
        }
    }
}
