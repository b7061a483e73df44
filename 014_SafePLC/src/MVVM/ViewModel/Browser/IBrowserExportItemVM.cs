/*
 * Browser item for export with help keywords, a checkmark icon size, and an any-user-active state
 * that can be refreshed for the item, its children or the whole tree.
 */
namespace SafePLC.MVVM.ViewModel.Browser
{
    public interface IBrowserExportItemVM : IBrowserItemVM, SafePLC.Core.Interfaces.IHasHelp
    {
        int CheckmarkIconSize { get; }
        bool IsAnyUserActiveForAnyProperty { get; }
        bool RefreshIsAnyUserActiveForAnyPropertyOnSelfAndChildren();
        void RefreshIsAnyUserActiveForAnyPropertyOnWholeTree();
    }
}
