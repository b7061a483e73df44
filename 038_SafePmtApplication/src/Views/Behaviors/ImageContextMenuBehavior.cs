/*
 * Makes an Image open its context menu, placed at the image, when the left button is released, and
 * marks the right-button release handled. The handlers are added on attach and removed on detach.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace SafePmt.Application.Views.Behaviors;

class ImageContextMenuBehavior : Behavior<Image>
{
    protected override void OnAttached()
    {
        AssociatedObject.PreviewMouseLeftButtonUp += this.PreviewMouseLeftButtonUp;
        AssociatedObject.PreviewMouseRightButtonUp += this.PreviewMouseRightButtonUp;
        base.OnAttached();
    }

    private void PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        // Skipped when the image has no menu or the menu is already open, so repeated clicks do
        // not reopen it.
        if (AssociatedObject.ContextMenu != null && !AssociatedObject.ContextMenu.IsOpen)
        {
            AssociatedObject.ContextMenu.PlacementTarget = AssociatedObject;
            AssociatedObject.ContextMenu.IsOpen = true;
        }
    }

    protected override void OnDetaching()
    {
        AssociatedObject.PreviewMouseLeftButtonUp -= this.PreviewMouseLeftButtonUp;
        AssociatedObject.PreviewMouseRightButtonUp -= this.PreviewMouseRightButtonUp;
        base.OnDetaching();
    }

    private void PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
    {
        e.Handled = true;
    }
}
