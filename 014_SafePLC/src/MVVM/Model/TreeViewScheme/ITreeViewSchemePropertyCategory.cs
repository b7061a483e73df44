/*
 * Declares a property category with a settable name, a read-only Id, a replaceable list of
 * properties, an identifiable owner and a selection flag.
 */
using SafePLC.Core.Interfaces;
using System.Collections.Generic;

namespace SafePLC.MVVM.Model.TreeViewScheme
{
    internal interface ITreeViewSchemePropertyCategory
    {
        string Name { get; set; }
        string Id { get; }
        IList<ITreeViewBaseProperty> Properties { get; set; }
        IIdentifiable Owner { get; set; }
        bool IsSelected { get; set; }
    }
}
