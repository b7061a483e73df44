/*
 * Maps canvas view-models to data templates: connectors, text and title items, child items,
 * general elements, connection managers, line segments and junctions each get a template looked up
 * by key in the resources visible from the item's container. Tests run top to bottom and return on
 * the first match, so an item whose type passes several tests gets the earliest template.
 */
namespace SafePLC.Core.Utilities
{
    using System.Windows;
    using System.Windows.Controls;
    using SafePLC.MVVM.ViewModel.Document;
    using SafePLC.MVVM.ViewModel.Document.Base;

    internal class BaseItemDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;

            if (element != null && item != null)
            {
                if (item is VisualConnectorVM)
                {
                    return element.FindResource("ConnectorDataTemplate") as DataTemplate;
                }
                if (item is VisualTextItemVM || item is VisualTitleItemVM)
                {
                    return element.FindResource("TextItemDataTemplate") as DataTemplate;
                }
                if (item is VisualChildItemVM)
                {
                    return element.FindResource("ChildItemDataTemplate") as DataTemplate;
                }
                // Kept after the VisualChildItemVM and text checks so that those items, if they
                // also pass this test, still get their own template.
                if (item is VisualElementVM)
                {
                    return element.FindResource("ItemDataTemplate") as DataTemplate;
                }
                if (item is ConnectionManagerVM)
                {
                    return element.FindResource("ConnectionManagerDataTemplate") as DataTemplate;
                }
                if (item is ConSegmentVM)
                {
                    // Double-line segments get their own template; all other segments get the
                    // single-line one.
                    if (((ConSegmentVM)item).IsDoubleLine)
                    {
                        return element.FindResource("ConDblSegmentDataTemplate") as DataTemplate;
                    }
                    else
                    {
                        return element.FindResource("ConSegmentDataTemplate") as DataTemplate;
                    }
                }
                if (item is ConJunctionVM)
                {
                    return element.FindResource("ConJunctionDataTemplate") as DataTemplate;
                }
            }

            return base.SelectTemplate(item, container);
        }
    }
}
