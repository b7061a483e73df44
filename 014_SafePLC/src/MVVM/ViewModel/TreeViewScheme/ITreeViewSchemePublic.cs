namespace SafePLC.MVVM.ViewModel.TreeViewScheme
{
    /// <summary>
    /// Public face of a tree view scheme; ITreeViewScheme adds the members the core uses.
    /// </summary>
    public interface ITreeViewSchemePublic
    {
    }
}
