/*
 * Declares settable state for a property scheme: two boolean flags plus the presentation of the
 * active sheet.
 */
using SafePLC.Core;

namespace SafePLC.MVVM.ViewModel.TreeViewScheme
{
    internal interface ITreeViewPropertyScheme
    { 
        bool IsOnlySelectedForExport { get; set; }
        bool IsActiveSheetInPmtExportMode { get; set; }

        TreeViewDataViewPresentation ActiveSheetPresentation { get; set; }
    }
}
