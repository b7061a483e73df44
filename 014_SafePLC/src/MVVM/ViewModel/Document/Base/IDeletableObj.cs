namespace SafePLC.MVVM.ViewModel.Document.Base
{
    interface IDeletableObj
    {
        bool CanBeDeletedByUser { get; }
        bool CanBeDeleted { get; }
        string Name { get; }
        /// <summary>
        /// The object a delete acts on, which can differ from this one.
        /// </summary>
        IDeletableObj ObjectToDelete { get; }
        /// <summary>
        /// Returns false if object cannot be deleted for some reason
        /// </summary>
        bool DoDelete();
    }
}
