/*
 * Supplies child rows to the DevExpress tree list: an ITreeViewHierarchyPropertyGroup exposes its
 * Properties as children, and any other item returns null, so it gets no child nodes.
 */
using System.Collections;
using System.Collections.Generic;
using DevExpress.Xpf.Grid;
using SafePLC.Core.Interfaces;
using SafePLC.MVVM.Model.Document.Properties;
using SafePLC.MVVM.Model.TreeViewScheme;

namespace SafePLC.MVVM.View.Selectors
{
    class TreeListControlPropertyGroupChildrenSelector : IChildNodesSelector
    {
        public IEnumerable SelectChildren(object item)
        {
            if (item is ITreeViewHierarchyPropertyGroup propertyGroup)
                return propertyGroup.Properties;

            return null;
        }
    }
}
