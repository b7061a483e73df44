/*
 * Opens an Image's context menu with the left mouse button and keeps the right button from opening
 * it; both handlers are attached in OnAttached and removed in OnDetaching.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace SafePLC.MVVM.View.DataTreeViewScheme.Behaviors
{
    internal class ImageContextMenuBehavior :
        System.Windows.Interactivity.Behavior<Image>
    {
        protected override void OnAttached()
        {
            AssociatedObject.PreviewMouseLeftButtonUp += PreviewMouseLeftButtonUp;
            AssociatedObject.PreviewMouseRightButtonUp += PreviewMouseRightButtonUp;
            base.OnAttached();
        }

        private void PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Does nothing when the image has no menu or it is already open; PlacementTarget
            // positions the menu at the image.
            if (AssociatedObject.ContextMenu != null && !AssociatedObject.ContextMenu.IsOpen)
            {
                AssociatedObject.ContextMenu.PlacementTarget = AssociatedObject;
                AssociatedObject.ContextMenu.IsOpen = true;
            }
        }

        protected override void OnDetaching()
        {
            AssociatedObject.PreviewMouseLeftButtonUp -= PreviewMouseLeftButtonUp;
            AssociatedObject.PreviewMouseRightButtonUp -= PreviewMouseRightButtonUp;
            base.OnDetaching();
        }

        /// <summary>
        /// Marking the right-button release handled stops the usual right-click opening of the
        /// menu.
        /// </summary>
        private void PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e) => e.Handled = true;
    }
}
