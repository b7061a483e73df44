/*
 * One context menu entry, which may be a separator. Otherwise it carries text, a command, an icon
 * as both control and source, gesture text, and nested child entries.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using SafePLC.Core.Interfaces;

namespace SafePLC.MVVM.ViewModel.ContextMenu
{
    interface IContextMenuItemVM
    {
        bool IsSeparator { get; }
        string Text { get; }
        ICommand Command { get; }
        Image Icon { get; }
        ImageSource IconSource { get; }
        string KeyGestureText { get; }        
        IEnumerable<IContextMenuItemVM> Children { get; }
    }
}
