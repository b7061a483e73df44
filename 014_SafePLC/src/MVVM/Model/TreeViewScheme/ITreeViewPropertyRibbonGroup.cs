/*
 * Declares a contract whose only member is a read-only string name.
 */
namespace SafePLC.MVVM.Model.TreeViewScheme
{
    internal interface ITreeViewPropertyRibbonGroup
    {
        string Name { get; }
    }
}
