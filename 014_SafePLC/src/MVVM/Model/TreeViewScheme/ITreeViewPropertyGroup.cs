using SafePLC.Core.Interfaces;
using System;
using System.Collections.Generic;

namespace SafePLC.MVVM.Model.TreeViewScheme
{
    /// <summary>
    /// Allowed to hold properties of the same type 
    /// </summary>
    internal interface ITreeViewPropertyGroup
    {
        /// <summary>
        /// All properties in a group share one Type.
        /// </summary>
        string Name { get; set; }

        Type Type { get; }
        
        string CategoryName { get; }

        IEnumerable<ITreeViewBaseProperty> Properties { get; set; }
        
        bool IsEqual(ITreeViewPropertyGroup toComparePropertyGroup);
    }
}
