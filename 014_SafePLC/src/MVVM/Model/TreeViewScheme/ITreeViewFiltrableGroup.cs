/*
 * A group that filters a sequence of T items and carries an IsUsed flag.
 */
using System.Collections.Generic;

namespace SafePLC.MVVM.Model.TreeViewScheme
{
    internal interface ITreeViewFiltrableGroup<T>
    {
        IEnumerable<T> Filter(IEnumerable<T> input);

        bool IsUsed { get; set; }
    }
}
