using System.Collections.Generic;
using SafePLC.Core.Interfaces;

namespace SafePLC.MVVM.Model.TreeViewScheme
{
    /// <summary>
    /// Filter (group) use only positive filters. 
    /// For example: hide all (no filter selected), select HexaDecimal + Real filter to return joined properties of such filters.
    /// </summary>
    internal interface ITreeViewPropertyFilterGroup : ITreeViewPropertyRibbonGroup
    {
        /// <summary>
        /// The group's display name.
        /// </summary>
        string Name { get; }
        
        IEnumerable<ITreeViewPropertyFilter> Filters { get; set; }

        void Update(params object[] arguments);
    }
}
