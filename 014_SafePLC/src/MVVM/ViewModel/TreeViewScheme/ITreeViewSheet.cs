/*
 * Declares a tree-view sheet on top of the public sheet contract. It adds a settable owner, a XAML
 * path, a filter flag, observable collections of properties and categories, the element owners,
 * and the holder and selection strategy it uses. Five of its callbacks match the holder's own
 * events but take the holder as their first argument, so the sheet learns which holder raised each
 * one.
 */
using System.Collections.Generic;
using SafePLC.Core;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.Model.TreeViewScheme;
using System.Collections.ObjectModel;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.MVVM.ViewModel.TreeViewScheme
{
    internal interface ITreeViewSheet : ITreeViewSheetPublic
    {
        ISheetOwnerVM Owner { get; set; }
        string XamlFilePath { get; set; }
        string BrowserName { get; }
        bool IsSelectedByFilter { get; set; }

        ObservableCollection<ITreeViewBaseProperty> Properties { get; set; }
        ObservableCollection<ITreeViewSchemePropertyCategory> Categories { get; set; }
        IEnumerable<ElementObjectVM> PropertyOwners { get; }
        TreeViewBrowserSelectionStrategy TreeViewBrowserSelectionStrategy { get; }
        ITreeViewPropertyHolder TreeViewPropertyHolder { get; }

        void OnPropertyOwnerChildAttached(ITreeViewPropertyHolder propOwner, ObjectVM attachedChild);
        void OnPropertyOwnerChildDetached(ITreeViewPropertyHolder propOwner, ObjectVM detachedChild);
        void OnPropertyOwnerAttachedToParent(ITreeViewPropertyHolder propOwner);
        void OnPropertyOwnerDetached(ITreeViewPropertyHolder propOwner, ObjectVM oldParent);
        void OnPropertyOwnerDeleted(ITreeViewPropertyHolder propOwner);
        /// <summary>
        /// Unlike the owner callbacks above, this one takes no holder argument.
        /// </summary>
        void OnPropertyOwnerParametersUpdated();
        /// <summary>
        /// Takes a focused object, and this callback has no counterpart on the holder interface.
        /// </summary>
        void OnAssociatedObjectFocused(ObjectVM objectVM);
    }
}
