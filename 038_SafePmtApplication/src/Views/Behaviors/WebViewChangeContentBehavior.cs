/*
 * Hooks a WebView2 control's initialization and focus events; once the core is ready, its settings
 * are passed to CustomizeToolbar.
 */
using System.Windows;
using System.Windows.Interactivity;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;

namespace SafePmt.Application.Views.Behaviors;

class WebViewChangeContentBehavior : Behavior<WebView2>
{
    protected override void OnAttached()
    {
        AssociatedObject.CoreWebView2InitializationCompleted += this.CoreWebView2InitializationCompleted;
        AssociatedObject.GotFocus += this.AssociatedObjectGotFocus;
        base.OnAttached();
    }

    private void AssociatedObjectGotFocus(object sender, RoutedEventArgs e)
    {
        // Marking GotFocus handled stops the routed event from bubbling on to the WebView's
        // ancestors.
        e.Handled = true;
    }

    private void CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
    {
        CustomizeToolbar(AssociatedObject.CoreWebView2.Settings);
    }

    private void CustomizeToolbar(CoreWebView2Settings settings)
    {
    }
}
