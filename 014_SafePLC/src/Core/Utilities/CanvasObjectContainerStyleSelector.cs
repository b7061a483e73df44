/*
 * Chooses a container style for each canvas item by view-model type, looked up by resource key:
 * child items first, then items, text items and junctions with the common canvas style, then
 * connection managers and segments with the CanvasContainerStyleZIndexOnly style. Anything else,
 * and calls without a FrameworkElement container or with a null item, fall back to the base
 * selector.
 */
namespace SafePLC.Core.Utilities
{
    using System.Windows;
    using System.Windows.Controls;
    using SafePLC.MVVM.ViewModel.Document;

    internal class CanvasObjectContainerStyleSelector : StyleSelector
    {
        public override Style SelectStyle(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;

            if (element != null && item != null)
            {
                if (item is VisualChildItemVM)
                {
                    return element.FindResource("ItemChildContainerStyle") as Style;
                }

                if (item is VisualItemVM || item is VisualTextItemVM || item is ConJunctionVM)
                {
                    return element.FindResource("CanvasContainerStyle") as Style;
                }
                if (item is ConnectionManagerVM || item is ConSegmentVM)
                {
                    return element.FindResource("CanvasContainerStyleZIndexOnly") as Style;
                }
            }

            return base.SelectStyle(item, container);
        }
    }
}
