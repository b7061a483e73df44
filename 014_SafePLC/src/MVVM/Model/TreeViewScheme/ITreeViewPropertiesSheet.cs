using SafePLC.Core;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.MVVM.ViewModel.TreeViewScheme;
using System.Collections.Generic;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.MVVM.Model.TreeViewScheme
{
    /// <summary>
    /// Properties sheet with ribbon groups, export mode and presentation.
    /// </summary>
    internal interface ITreeViewPropertiesSheet 
        : ITreeViewSheet
        , ITreeViewSheetPublic
    {
        IEnumerable<ITreeViewPropertyRibbonGroup> RibbonGroups { get; }
        
        /// <summary>
        /// Export mode and the only-selected filter together control which properties are exported.
        /// </summary>
        bool IsExportMode { get; set; }

        bool IsOnlySelectedForExport { get; set; }
        
        TreeViewDataViewPresentation Presentation { get; set; }

        /// <summary>
        /// Updates tree view data source based by active document selected elements.
        /// Active document holds information about selected elements. Tree view sheet reacts upon this information and populates itself.
        /// </summary>
        void UpdatePropertiesOnBrowserSelection(ITreeViewPropertyHolder parentPropertyHolder, IEnumerable<ElementObjectVM> propOwners, TreeViewBrowserSelectionStrategy selectionStrategy);
                
        ObjectVM FocusedElement { get; set; }
    }
}
