/*
 * Declares interface contracts for view-model objects: a base exposing name, model, parent,
 * selection state and child attachment, plus extensions for sheet owners and pastable objects, and
 * a separate contract for hit-testable, highlightable selection.
 */
using System.Windows;

using SafePLC.MVVM.Model;

namespace SafePLC.MVVM.ViewModel.Document.Base
{
    interface IObjectVM
    {
        string Name { get; }
        ObjectM Model { get; }
        ObjectVM ParentVM { get; }
        bool IsSelected { get; set; }

        bool AttachChild(ObjectVM childVM, bool showErrorMsg = false, int? index = null, bool replaceMode = false);
    }

    interface ISheetOwnerVM : IObjectVM
    {
        LogicalDeviceVM RootAsMasterDevice { get; }
        LogicalDeviceVM GetParentMasterOrComplexDevice();
    }

    /// <summary>
    /// Does not extend IObjectVM, so a selectable item need not be a view-model object.
    /// </summary>
    interface ISelectionObj
    {
        bool CanHitTest { get; }

        bool UseTolerantSelect { get; }

        bool IsHighlighted { get; set; }

        bool IsSelected { get; set; }

        ISelectionObj LogicalSelection { get; }
    }

    interface IPastableVM : IObjectVM
    {
        void OnPasted();
    }
}
