/*
 * Tree node for the tree dialog: name, tooltip, icon, children, a flag for whether it can be
 * chosen, and a settable selection state.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace SafePLC.Core.Interfaces
{
    public interface ISimpleDialogTreeItem
    {
        string Name { get; }
        string Tooltip { get; }
        ImageSource Icon { get; }
        IEnumerable<ISimpleDialogTreeItem> Children { get; }
        bool CanBeChosen { get; }
        bool IsSelected { get; set; }
    }
}
