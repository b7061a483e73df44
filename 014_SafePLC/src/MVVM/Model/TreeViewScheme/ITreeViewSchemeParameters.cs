/*
 * Declares read-only access to a name and two boolean mode flags.
 */
namespace SafePLC.MVVM.Model.TreeViewScheme
{
    internal interface ITreeViewSchemeParameters
    {
        string Name { get; }
        bool IsExportMode { get; }
        bool IsInterfaceMode { get; }
    }
}
