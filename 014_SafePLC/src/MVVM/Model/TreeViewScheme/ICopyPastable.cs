namespace SafePLC.MVVM.Model.TreeViewScheme
{
    /// <summary>
    /// Copied data need not be same concrete type as receiving.
    /// For example: TreeViewBaseProperty -> TreeViewIntProperty
    /// </summary>
    internal interface ICopyPastable
    {
        /// <summary>
        /// The pasted value may be of a different concrete type from this object.
        /// </summary>
        void OnPaste(object pasted);
        object OnCopy();
    }
}
