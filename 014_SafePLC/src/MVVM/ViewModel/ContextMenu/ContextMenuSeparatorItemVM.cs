namespace SafePLC.MVVM.ViewModel.ContextMenu
{
    /// <summary>
    /// A separator line in a context menu (a ContextMenuItemVM made by its separator constructor).
    /// </summary>
    class ContextMenuSeparatorItemVM : ContextMenuItemVM
    {
        public ContextMenuSeparatorItemVM() : base()
        {
        }
    }
}
