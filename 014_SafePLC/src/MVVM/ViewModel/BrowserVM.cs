/*
 * Backs a tree browser whose root is a document, and turns drag-and-drop gestures in that tree
 * into either a reorder among siblings or a move onto a sheet. The constructor stores the document
 * and wires DropCommand to CanDrop and Drop, while Root exposes the document itself as the tree's
 * root item. CanDrop accepts only Move drops, checks every dragged item against the target, and
 * sets args.IsReordering when an item may be reordered next to the target. Drop reads that flag
 * from the same args, so CanDrop must run first for a reorder to happen. A reorder runs inside one
 * undo batch and then raises visual update events; any other move is handed to the shared
 * move-to-sheet command.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using GalaSoft.MvvmLight.Command;

using SafePLC.Core.Utilities;
using SafePLC.Core.Utilities.DragAndDrop;

using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Browser;
using SafePLC.MVVM.ViewModel.Document.Base;

using SafePLC.Core.Interfaces;
using SafePLC.Core.Commands;
using SafePLC.Core.UndoFw;
using SafePLC.Core.Observers;
using System.Windows;
using GalaSoft.MvvmLight;

namespace SafePLC.MVVM.ViewModel
{
    /// <summary>
    /// Represents the browser.
    /// </summary>
    internal class BrowserVM : ViewModelBase, IBrowserVM
    {
        #region Properties

        #region Model

        /// <summary>
        /// Backing field for DocumentVM, and through it the value that Root returns.
        /// </summary>
        private DocumentVM _documentVM;

        #endregion Model

        #region Calculated

        /// <summary>
        /// Drop runs only when CanDrop returns true for the same arguments.
        /// </summary>
        public RelayCommand<TreeDropCommandArgs> DropCommand { get; private set; }

        #endregion Calculated

        #endregion Properties

        #region Construction

        /// <summary>
        /// Standard constructor.
        /// </summary>
        /// <param name="docVM">The document to set as root.</param>
        public BrowserVM(DocumentVM docVM)
        {
            // Assigned through the property so the reference check and the change notification in
            // its setter apply here too.
            DocumentVM = docVM;

            // CanDrop also records the reorder decision in the args, and Drop reads it back later.
            DropCommand = new RelayCommand<TreeDropCommandArgs>(Drop, CanDrop);
        }

        #endregion Construction

        #region General

        /// <summary>
        /// Gets or sets the document.
        /// </summary>
        public DocumentVM DocumentVM
        {
            get { return _documentVM; }
            // Assigning the same reference again is ignored, so no change notification is raised
            // for it.
            set
            {
                //
                // Check.
                //
                if (object.ReferenceEquals(_documentVM, value)) return;

                //
                // Do.
                //
                _documentVM = value;

                RaisePropertyChanged("DocumentVM");
            }
        }

        /// <summary>
        /// Gets the browser root.
        /// </summary>
        public IBrowserItemVM Root
        {
            get
            {
                // Root has no field of its own; the document view model is itself the root browser
                // item.
                return DocumentVM;
            }
        }
        #endregion General

        #region Methods

        /// <summary>
        /// Handle the tree drop "can" command.
        /// </summary>
        /// <param name="args">Drop arguments.</param>
        /// <returns>Can be executed flag.</returns>
        private bool CanDrop(TreeDropCommandArgs args)
        {
            #region Preprocessing

            //
            // Check.
            //
            if (args == null) return false;

            //
            // Unpack arguments.
            //
            ObjectVM targetItem = args.TargetItemData as ObjectVM;

            // Dragged data may be one ObjectVM or a collection of browser items; both become one
            // sequence so the loop below handles them the same way.
            IEnumerable<IBrowserItemVM> draggedItem = null;

            // ObjectVM is tested before the collection case, and a single item is wrapped in a
            // one-element array.
            if (args.DraggedItemData is ObjectVM)
            {
                draggedItem = new ObjectVM[] { (ObjectVM)args.DraggedItemData };
            }
            else if (args.DraggedItemData is IEnumerable<IBrowserItemVM>)
            {
                // Data of any other type leaves draggedItem null, and the drop is then rejected
                // just below.
                draggedItem = (IEnumerable<IBrowserItemVM>)args.DraggedItemData;
            }

            //
            // Check.
            //
            if (draggedItem == null || targetItem == null) return false;

            #endregion Preprocessing

            #region Move

            //
            // Determine if it is move.
            //
            if (args.Effect == DragDropEffects.Move)
            {
                // Every dragged item must pass: one failing item returns false for the whole set,
                // while `continue` accepts the current item and moves on to the next.
                foreach(IBrowserItemVM itema in draggedItem)
                {
                    #region Checks abilities

                    //
                    // Cast.
                    //
                    ObjectVM objVMa = itema as ObjectVM;

                    //
                    // Check.
                    //
                    if (objVMa == null) return false;

                    //
                    // Check ability to transfer object to target.
                    //
                    if (objVMa is VisualItemVM && 
                        (((VisualItemVM)objVMa).TargetScheme == SchemeTypeM.Functional || (((VisualItemVM)objVMa).LogicalElementVM != null && ((VisualItemVM)objVMa).LogicalElementVM.RootAsMasterDevice.IsFastChannelSchemeEnabled() && ((VisualItemVM)objVMa).TargetScheme == SchemeTypeM.FastChannel)))
                    {
                        // Only a visual item linked to a logical element can cross sheets; masterA
                        // is the device that owns that element.
                        if (((VisualItemVM)objVMa).LogicalElementVM != null)
                        {
                            LogicalDeviceVM masterA = ((VisualItemVM)objVMa).LogicalElementVM.ParentDeviceVM;

                            //
                            // If drop on functional scheme element.
                            //
                            if (targetItem is VisualItemVM && 
                                (((VisualItemVM)targetItem).TargetScheme == SchemeTypeM.Functional || ((VisualItemVM)targetItem).TargetScheme == SchemeTypeM.FastChannel))
                            {
                                //
                                // Check target element.
                                //
                                if (((VisualItemVM)targetItem).LogicalElementVM != null && ((VisualItemVM)targetItem).LogicalElementVM.ParentDeviceVM == masterA)
                                {
                                    //
                                    // Check ability to reorder item.
                                    //
                                    if (objVMa.ParentVM != targetItem.ParentVM) continue;

                                    // The target is a functional or fast-channel element of the
                                    // same device. If the parents differ, the item was already
                                    // accepted as a plain move just above; if they match, it is
                                    // marked as a reorder.
                                    args.IsReordering = true;

                                    continue;
                                }
                            }

                            //
                            // If drop on scheme.
                            //
                            if (targetItem is SheetVM)
                            {
                                // Accepts the item as a move when it comes from another sheet
                                // whose scheme is functional or fast-channel and that sheet is
                                // owned by masterA; otherwise the normal sibling checks below
                                // decide.
                                SheetVM targetSheetA = targetItem as SheetVM;

                                //
                                // If it is the same - pass, if target sheet is not connected to master - deny.
                                //
                                if (((VisualItemVM)objVMa).ParentSheetVM != targetSheetA && (targetSheetA.ParentAsScheme != null && (targetSheetA.ParentAsScheme.SchemeType == SchemeTypeM.Functional || targetSheetA.ParentAsScheme.SchemeType == SchemeTypeM.FastChannel) && targetSheetA.Owner == masterA)) continue;
                            }
                        }
                    }

                    //
                    // If is normal dropping.
                    //
                    if (objVMa.ParentVM != targetItem.ParentVM) return false;

                    //
                    // If codeSDM is involved - check if dragged and target items are inside a slot, and if yes check is slot's connector type.
                    //
                    if (objVMa is LogicalItemVM && targetItem is LogicalItemVM &&
                        ((LogicalItemVM)objVMa).GetFirstOccupiedConnectorType() != ((LogicalItemVM)targetItem).GetFirstOccupiedConnectorType())
                    {
                        // Two logical items whose first occupied connector types differ cannot be
                        // reordered against each other.
                        return false;
                    }

                    // The loop never sets the flag back to false, so once any item passes here it
                    // stays true for the rest of the set.
                    args.IsReordering = true;

                    #endregion Checks abilities
                }
                
                // Reached when every item passed; an empty dragged collection also lands here,
                // because the loop body never runs.
                return true;
            }

            #endregion Move

            // Copy, link and every other non-Move effect are refused.
            return false;
        }

        /// <summary>
        /// Handle the tree drop command.
        /// </summary>
        /// <param name="args">Drop arguments.</param>
        private void Drop(TreeDropCommandArgs args)
        {
            #region Preprocessing

            //
            // Check.
            //
            if (args == null) return;
            // Unlike CanDrop, missing data is rejected before any cast is made.
            if (args.DraggedItemData == null || args.TargetItemData == null) return;

            //
            // Unpack arguments.
            //
            ObjectVM targetItem = args.TargetItemData as ObjectVM;

            IEnumerable<IBrowserItemVM> draggedItem = null;

            if (args.DraggedItemData is ObjectVM)
            {
                draggedItem = new ObjectVM[] { (ObjectVM)args.DraggedItemData };
            }
            else if (args.DraggedItemData is IEnumerable<IBrowserItemVM>)
            {
                draggedItem = (IEnumerable<IBrowserItemVM>)args.DraggedItemData;
            }

            //
            // Check.
            //
            if (draggedItem == null || draggedItem.Any() == false || targetItem == null) return;

            #endregion Preprocessing

            #region Move

            //
            // Determine if it is move.
            //
            if (args.Effect == DragDropEffects.Move)
            {
                #region Reorder

                // This flag was set by CanDrop during its earlier evaluation of the same args.
                if (args.IsReordering)
                {
                    //
                    // Reordering.
                    //
                    Undo.BeginCommandBatch("IDS_Undo_Reorder_Items_In_Browser");

                    // The order keeps the dragged order at the target. Before target T, A then B
                    // gives A,T and then A,B,T. After T, the reversed order B then A gives T,B and
                    // then T,A,B.
                    foreach (ObjectVM draggedItema in args.MoveBeforeTarget ? draggedItem.OfType<ObjectVM>() : draggedItem.OfType<ObjectVM>().Reverse())
                    {
                        // Items with a different parent, or with no parent, are skipped without
                        // any message.
                        if (draggedItema.ParentVM == targetItem.ParentVM && draggedItema.ParentVM != null)
                        {
                            if (args.MoveBeforeTarget)
                            {
                                draggedItema.ParentVM.MoveChildBeforeChild(draggedItema, targetItem);
                            }
                            else
                            {
                                draggedItema.ParentVM.MoveChildAfterChild(draggedItema, targetItem);
                            }
                        }
                    }

                    // Both events are raised once, after all moves and before the batch closes, so
                    // listeners see the final order.
                    VisualUpdateDispatcher.Singleton.RaiseEvent(null, VisualUpdateDispatcher.EventSkipLogicalUpdate);
                    VisualUpdateDispatcher.Singleton.RaiseEvent(null, VisualUpdateDispatcher.EventVisualRearrange);

                    // Closes the batch opened above, so every reorder in this drop undoes as a
                    // single step.
                    Undo.EndCommandBatch();
                }

                #endregion Reorder

                #region Move

                else
                {
                    #region Preprocessing

                    // The destination sheet comes from the target's ancestry; the move command
                    // checks it first through CanExecute.
                    SheetVM targetSheetVM = targetItem.GetFirstAncestorAs<SheetVM>();

                    // One shared command instance, configured through properties. MoveBeforeTarget
                    // and TargetItem are assigned only when the target is a visual item; otherwise
                    // they keep whatever values they already hold.
                    MoveItemToSheetCommand moveToSheet = (MoveItemToSheetCommand)Commands.MoveItemToSheetCommand;

                    //
                    // Check if it is a visual item.
                    //
                    if (targetItem is VisualItemVM)
                    {
                        moveToSheet.MoveBeforeTarget = args.MoveBeforeTarget;
                        moveToSheet.TargetItem = (VisualItemVM)targetItem;
                    }

                    #endregion Preprocessing

                    //
                    // Check ability.
                    //
                    if (moveToSheet.CanExecute(targetSheetVM))
                    {
                        // Runs only after CanExecute accepts the same sheet, so a refused move
                        // does nothing.
                        moveToSheet.Execute(targetSheetVM);
                    }
                }

                #endregion Move
            }

            #endregion Move
        }

        #endregion Methods
    }
}
