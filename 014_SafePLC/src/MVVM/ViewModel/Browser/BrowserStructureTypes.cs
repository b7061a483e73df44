/*
 * Lists three structure kinds; None is first, so an unset value defaults to None.
 */
namespace SafePLC.MVVM.ViewModel.Browser
{
    internal enum BrowserStructureTypes
    {
        None,
        Default,
        PmtExport
    }
}
