using System.Collections.Generic;
using SafePLC.Core.Interfaces;

namespace SafePLC.MVVM.Model.TreeViewScheme
{
    /// <summary>
    /// Properties grouped by owner; a null export flag means mixed selection.
    /// </summary>
    internal interface ITreeViewHierarchyPropertyGroup : ITreeViewHierarchyItem
    {
        IIdentifiable Owner { get; set; }

        bool? IsSelectedForExport { get; set; }    // in export mode indicates if some of the property of owner element is exportable

        bool IsTreeViewFocused { get; set; }

        IEnumerable<ITreeViewBaseProperty> Properties { get; set; }
    }
}
