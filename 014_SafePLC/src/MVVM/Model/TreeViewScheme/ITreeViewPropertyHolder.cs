/*
 * Declares the contract for an object that holds tree-view properties. It keeps a list of linked
 * sheets, yields element view models for a given selection strategy, and takes callbacks for child
 * attach and detach, parent changes, deletion and parameter updates.
 */
using SafePLC.Core;
using SafePLC.Core.Interfaces;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.MVVM.ViewModel.TreeViewScheme;
using System.Collections.Generic;

namespace SafePLC.MVVM.Model.TreeViewScheme
{
    internal interface ITreeViewPropertyHolder
    {
        /// <summary>
        /// Only a getter is declared, but the returned List&lt;T&gt; can be changed, so callers can
        /// add or remove linked sheets through it.
        /// </summary>
        List<ITreeViewSheet> LinkedTreeViewSheets { get; }

        IEnumerable<ElementObjectVM> GetPropertyHolders(TreeViewBrowserSelectionStrategy strategy);
        void OnPropertyOwnerChildAttached(ObjectVM attachedChild);
        void OnPropertyOwnerChildDetached(ObjectVM detachedChild);
        void OnPropertyOwnerDetached(ObjectVM oldParent);
        void OnPropertyOwnerAttachedToParent();
        void OnPropertyOwnerDeleted();
        void OnPropertyParametersUpdated();
        string BrowserName { get; }
    }
}
