/*
 * Chooses the WPF data template for each document view-model on the canvas by testing its runtime
 * type in a fixed order and fetching the template by resource key from the container's resource
 * scope. The first matching test wins, so more specific types are tested before broader ones.
 * Items that match none, and calls without a FrameworkElement container or without an item, get
 * the base selector's result.
 */
using System.Windows;
using System.Windows.Controls;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.Core.Utilities
{
    internal class BaseItemDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {

            // FindResource is only available on FrameworkElement, so any other container skips all
            // checks.
            var element = container as FrameworkElement;
            if (element != null && item != null)
            {
                //reihenfolgen beachten, wegen Vererbung, braucht nur ein Data template
                //hauptfunktion -> diese verwendet, anstatt wegen dem code zu rattern
                if (item is VisualConnectorVM)
                    return element.FindResource("ConnectorDataTemplate") as DataTemplate;

                // FindResource throws when a key can't be resolved, so every key used here must
                // exist in reachable resources.
                if (item is VisualTextItemVM || item is VisualTitleItemVM)
                    return element.FindResource("TextItemDataTemplate") as DataTemplate;

                if (item is VisualChildItemVM)
                    return element.FindResource("ChildItemDataTemplate") as DataTemplate;

                if (item is VisualElementVM)
                    return element.FindResource("ItemDataTemplate") as DataTemplate;

                if (item is ConnectionManagerVM)
                    return element.FindResource("ConnectionManagerDataTemplate") as DataTemplate;

                if (item is ConSegmentVM)
                {
                    ConSegmentVM seg = (ConSegmentVM)item;
                    if(seg.IsDoubleLine)
                        return element.FindResource("ConDblSegmentDataTemplate") as DataTemplate;

                    return element.FindResource("ConSegmentDataTemplate") as DataTemplate;
                }
                if (item is ConJunctionVM)
                    return element.FindResource("ConJunctionDataTemplate") as DataTemplate;
            }

            return base.SelectTemplate(item, container);
        }
    }
}
