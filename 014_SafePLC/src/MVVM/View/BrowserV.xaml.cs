/*
 * Code-behind for the project browser tree: it handles inline renaming, hides the context menu for
 * unreadable items and starts drags. When an item's edit box becomes visible it takes keyboard
 * focus and selects all its text. When the box loses focus the item's editing flag is cleared.
 * Items that are being renamed are not offered to the drag helper.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SafePLC.Core.Utilities.DragAndDrop;
using SafePLC.MVVM.ViewModel.Browser;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.MVVM.View
{
    public partial class BrowserV
    {
        public BrowserV()
        {
            InitializeComponent();
        }

        private void textEdit_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            if (textBox.DataContext is IBrowserItemVM browserItem)
            {
                // The flag is read before it is cleared so that EditingNameJustEnded is raised
                // only when a rename was really in progress, not on every focus loss.
                bool isEditingName = browserItem.IsEditingName;
                browserItem.IsEditingName = false;
                if (isEditingName)
                {
                    browserItem.EditingNameJustEnded = true;
                }
            }
        }

        /// <summary>
        /// Give keyboard focus to the textbox and select all text when taking focus
        /// </summary>
        private void textEdit_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            if (textBox.IsVisible)
            {
                textBox.Focus();
                textBox.SelectAll();
            }
        }

        private void ContextMenu_OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (sender is TreeViewItem treeViewItem)
            {
                // Marking the event handled keeps the menu closed only for an ObjectVM whose
                // CanRead is false; any other data context opens the menu normally.
                if (treeViewItem.DataContext is ObjectVM objVm && !objVm.CanRead)
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Dragging a project item (not while its name is edited) puts it onto the sheet it is
        /// let go on.
        /// </summary>
        private void TreeViewItem_MouseMove(object sender, MouseEventArgs e)
        {
            ObjectVM objVm = ((TreeViewItem)sender).DataContext as ObjectVM;
            // The helper gets null instead of the item when the data context is not an ObjectVM or
            // its name is being edited.
            TreeDragDropHelper.DragOnMouseMove(sender, e, objVm != null && !objVm.IsEditingName ? objVm : null);
        }
    }
}
