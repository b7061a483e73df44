/*
 * A thumb laid over one connection segment lets the user drag it or open its context menu. The
 * constructor applies the default style and picks a cursor from the segment's orientation, and
 * Selected later swaps styles as highlight and selection change. During a drag the base class
 * calls OnSetupDrag once to hand the segment model and its sheet to the ConnectionItemMover
 * singleton, then calls OnDragFeedback after each Move. On a left click in drag mode the base
 * class calls OnSelect, which applies the main view model's current selection mode to this
 * segment.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using SafePLC.Core;
using SafePLC.Core.Commands;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.Messages;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.ContextMenu;
using System.Windows.Input;
using SafePLC.MVVM.ViewModel.Document;
using System.Windows;



namespace SafePLC.MVVM.View.Canvas.Thumbs
{
    /// <summary>
    /// Thumb for moving ConSegmentVMs.
    /// Handles all input events from mouse for moving and connecting with the exception of Context Menus.
    /// </summary>
    internal class ConSegmentMoveThumb : BaseConMoveThumb
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dataContext"></param>
        public ConSegmentMoveThumb(ConSegmentVM dataContext) : base(dataContext)
        {
            // FindResource throws if the key is not found, so the style must exist in application
            // resources before any thumb is built.
            var res = System.Windows.Application.Current.FindResource("ConSegmentMoveThumbStyle");
            Style = (Style)res;
            // The cursor is chosen here from the segment's current state; the base StartTimer
            // calls OnSetupCursor again while the mouse hovers.
            OnSetupCursor();
        }

        #endregion Constructor

        #region Public Methods

        /// <summary>
        /// Sets the resoruce for this Thumb.
        /// </summary>
        /// <param name="isHighlighted"></param>
        /// <param name="isSelected"></param>
        public override void Selected(bool isHighlighted, bool isSelected)
        {
            // Highlight is checked first, so a segment that is both highlighted and selected shows
            // the highlighted style.
            if (isHighlighted)
            {
                Style = (Style)System.Windows.Application.Current.FindResource("ConSegmentMoveHighlightedThumbStyle");
            }
            else if (isSelected)
            {
                Style = (Style)System.Windows.Application.Current.FindResource("ConSegmentMoveSelectedThumbStyle");
            }
            else
            {
                Style = (Style)System.Windows.Application.Current.FindResource("ConSegmentMoveThumbStyle");
            }
        }
        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Setup drag for ConnectionItemMover singleton.
        /// </summary>
        protected override bool OnSetupDrag()
        {
            // The as-cast gives null when the connection manager's parent is not a SheetVM, and
            // that null is passed on to Start unchanged.
            var sheetVM = SegmentVM.Parent.ConnectionManagerVM.ParentVM as SheetVM;
            return ConnectionItemMover.Singleton.Start(SegmentVM.ModelAsConSegmentM, true,sheetVM);
        }

        /// <summary>
        /// Setup cursor for ConSegmentVMs
        /// </summary>
        protected override void OnSetupCursor()
        {
            // An invalid or read-only segment, or any segment on a Network sheet, keeps its cursor
            // untouched; the base SetupDrag also refuses drags on Network sheets.
            if (SegmentVM.IsValid && !SegmentVM.IsReadOnly && SegmentVM.Parent.ConnectionManagerVM.GetFirstAncestorAs<SheetVM>().SchemeType != SchemeTypeM.Network)
            {
                if (!SegmentVM.IsRigid)
                {
                    // A horizontal segment is shown with the north-south cursor and a vertical one
                    // with the west-east cursor; a segment that is neither gets SizeAll.
                    if (SegmentVM.IsHorizontal)
                    {
                        Cursor = System.Windows.Input.Cursors.SizeNS;
                    }
                    else if (SegmentVM.IsVertical)
                    {
                        Cursor = System.Windows.Input.Cursors.SizeWE;
                    }
                    else
                    {
                        Cursor = System.Windows.Input.Cursors.SizeAll;
                    }
                }else if (SegmentVM.Model is OffsetSegmentM)
                {
                    // A rigid segment gets a move cursor only when its model is an OffsetSegmentM.
                    Cursor = System.Windows.Input.Cursors.SizeAll;
                }
            }
        }

        protected override void OnDragFeedback(bool moveOK)
        {
            if (SegmentVM.Model is OffsetSegmentM)
            {
                // After each delta, an offset segment shows AddCursor when Move returned true and
                // Cross when it returned false; other segments keep their cursor.
                Cursor = moveOK ? Branding.AddCursor : Cursors.Cross;
            }
        }





        /// <summary>
        /// Adds Junction, Segment and Delete items.
        /// </summary>
        /// <returns></returns>
        protected override IEnumerable<IContextMenuItemVM> GetContextMenuItems()
        {
            // The CommandParameter reads _contextMenuOrigin when the menu enumerates this
            // iterator, after OnContextMenuOpening has set it.
            yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Add_Junction"), SegmentVM.AddJunction, Branding.Icon_AddNewSheet_16, null, null)
            {
                CommandParameter = new ConSegmentContextMenuEventArgs
                {
                    SegmentVM = SegmentVM,
                    OriginPosition = _contextMenuOrigin
                }
            };
            yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Add_Segment"), SegmentVM.AddSegment, Branding.Icon_AddNewSheet_16, null, null)
            {
                CommandParameter = new ConSegmentContextMenuEventArgs
                {
                    SegmentVM = SegmentVM,
                    OriginPosition = _contextMenuOrigin
                }
            };
            yield return new ContextMenuItemVM();
            // Before the menu opens, OnContextMenuOpening clears the selection set and selects
            // this segment, so Delete acts on this segment.
            yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Delete"), SafePLC.Core.Commands.Commands.DeleteSelectedObjectsCommand, Branding.Icon_Delete_16, null);
        }


        protected override void OnSelect(SheetVM sheetVM)
        {
            // A mode other than the three cases below leaves selection unchanged.
            switch (new ViewModelLocator().MainVM.SelectionMode)
            {
                case SelectionModes.Normal:
                    // Normal mode clears the selection set using a predicate that matches this
                    // segment, then selects it; Add keeps the existing selection, and Remove
                    // deselects only this segment.
                    sheetVM.RootDocument.ClearSelSet(obj => obj == SegmentVM);
                    SegmentVM.IsSelected = true;
                    break;
                case SelectionModes.Add:
                    SegmentVM.IsSelected = true;
                    break;
                case SelectionModes.Remove:
                    SegmentVM.IsSelected = false;
                    break;
            }
        }

        #endregion Protected Methods






    }
}
