/*
 * When loaded, clears any DevExpress theme set directly on the attached element and applies the
 * bound Theme to the nearest DocumentPanel above it in the visual tree. Both the load and unload
 * handlers are detached on the first unload.
 */
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Media;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Docking;
using Theme = DevExpress.Xpf.Core.Theme;

namespace SafePmt.Application.Views.Behaviors;
public class ResetDevExpressThemeBehavior : Behavior<FrameworkElement>
{
    public static readonly DependencyProperty ThemeProperty = DependencyProperty.Register(
        "Theme",
        typeof(Theme),
        typeof(ResetDevExpressThemeBehavior),
        new PropertyMetadata(null));

    public Theme Theme
    {
        get { return (Theme)GetValue(ThemeProperty); }
        set { SetValue(ThemeProperty, value); }
    }

    protected override void OnAttached()
    {
        AssociatedObject.Loaded += this.AssociatedObject_Loaded;
        AssociatedObject.Unloaded += this.AssociatedObject_Unloaded;
        base.OnAttached();
    }

    private void AssociatedObject_Unloaded(object sender, RoutedEventArgs e)
    {
        AssociatedObject.Loaded -= this.AssociatedObject_Loaded;
        AssociatedObject.Unloaded -= this.AssociatedObject_Unloaded;
    }

    private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
    {
        // Setting null removes the element's own theme; applying the theme to the panel is skipped
        // when there is no DocumentPanel ancestor.
        ThemeManager.SetTheme(AssociatedObject, null);
        DocumentPanel parentDocumentPanel = FindParent<DocumentPanel>(AssociatedObject);
        if (parentDocumentPanel != null)
        {
            ThemeManager.SetTheme(parentDocumentPanel, Theme);
        }
    }

    /// <summary>
    /// Walks up VisualTreeHelper parents recursively and returns the first one of type T, or null
    /// on reaching the root; the child itself is never tested.
    /// </summary>
    private static T FindParent<T>(DependencyObject child) where T : DependencyObject
    {
        DependencyObject parent = VisualTreeHelper.GetParent(child);
        if (parent == null)
        {
            return null;
        }

        var parentT = parent as T;
        return parentT ?? FindParent<T>(parent);
    }
}
