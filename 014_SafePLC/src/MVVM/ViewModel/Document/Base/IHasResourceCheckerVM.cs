/*
 * Gives access to the resource checker model behind a view model.
 */
using SafePLC.MVVM.Model.ResourceChecker;

namespace SafePLC.MVVM.ViewModel.Document.Base
{
    interface IHasResourceCheckerVM
    {
        ResourceCheckerM ResourceChecker { get; }
    }
}
