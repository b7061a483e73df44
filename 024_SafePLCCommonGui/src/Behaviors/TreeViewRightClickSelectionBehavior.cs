/*
 * Makes a right click on a tree view item focus that item before the context menu opens; focusing
 * a TreeViewItem also selects it, so the menu acts on the item under the mouse.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace SafePLC.Common.Gui.Behaviors
{
    public class TreeViewRightClickSelectionBehavior : Behavior<TreeView>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewMouseRightButtonDown += AssociatedObject_OnPreviewMouseRightButtonDown;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.PreviewMouseRightButtonDown -= AssociatedObject_OnPreviewMouseRightButtonDown;
            base.OnDetaching();
        }

        void AssociatedObject_OnPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // An OriginalSource that is not a FrameworkElement, such as a Run inside a TextBlock,
            // gives null here, and the click is left to the tree.
            var treeViewItem = GetParentTreeViewItem(e.OriginalSource as FrameworkElement);
            if (treeViewItem == null)
            {
                return;
            }
            treeViewItem.Focus();
            e.Handled = true;
        }

        static TreeViewItem GetParentTreeViewItem(FrameworkElement element)
        {
            while (element != null && !(element is TreeViewItem))
            {
                // The logical parent is tried first, then the templated parent for parts generated
                // by a control template.
                element = (element.Parent as FrameworkElement) ?? (element.TemplatedParent as FrameworkElement);
            }

            return element as TreeViewItem;
        }
    }
}
