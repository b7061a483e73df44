namespace SafePLC.MVVM.ViewModel.TreeViewScheme
{
    /// <summary>
    /// Public face of a tree view sheet; ITreeViewSheet adds the members the core uses.
    /// </summary>
    public interface ITreeViewSheetPublic
    {
    }
}
