/*
 * A named filter that is switched on or off through IsSelected.
 */
namespace SafePLC.MVVM.Model.TreeViewScheme
{
    internal interface ITreeViewPropertyFilter
    {
        string Name { get; }
        bool IsSelected { get; set; }
    }
}
