/*
 * Exposes the root item of the browser's item tree.
 */
using SafePLC.MVVM.ViewModel.Browser;

namespace SafePLC.Core.Interfaces
{
    public interface IBrowserVM
    {
        IBrowserItemVM Root { get; }
    }
}
