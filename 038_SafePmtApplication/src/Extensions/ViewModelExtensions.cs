/*
 * Helpers that remove views from the "DocumentRegion" region: either the one view bound to a given
 * view model, or every active view of a type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Prism.Regions;

namespace SafePmt.Application.Extensions;

internal static class ViewModelExtensions
{
    public static void CloseAssociatedView(this IRegionManager regionManager, object viewModel)
    {
        Control view = regionManager.Regions["DocumentRegion"].ActiveViews.OfType<Control>()
            .SingleOrDefault(c => c.DataContext == viewModel);
        if (view is not null)
        {
            regionManager.Regions["DocumentRegion"].Remove(view);
        }
    }

    public static void CloseViewsOfType<T>(this IRegionManager regionManager)
    {
        // ToList takes a snapshot of the matches first, because removing views while enumerating
        // ActiveViews would change the collection being read.
        IEnumerable<T> views = regionManager.Regions["DocumentRegion"].ActiveViews.OfType<T>().ToList();
        foreach (T view in views)
        {
            regionManager.Regions["DocumentRegion"].Remove(view);
        }
    }
}
