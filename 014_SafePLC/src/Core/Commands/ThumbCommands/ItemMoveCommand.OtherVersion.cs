/*
 * Moves the selected elements of the active sheet on the drawing canvas, together with their
 * connection items. Pre-execution rebuilds the sheet's selection box and clears the overlap flags.
 * Each execution shifts the box and its items by a delta vector, with the shared
 * ConnectionItemMover moving connections between a RecordPos and a MoveUsingRecord call.
 * Post-execution snaps the selection to the grid, ends the mover and resets PartOfDrag.
 */
using SafePLC.Core.ErrorHandling;
using SafePLC.Core.Utilities;
using SafePLC.Core.Utilities.MVVMHelpers;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using System;
using System.Windows;
using SafePLC.Core;
using System.Linq;
namespace SafePLC.Core.Commands.ThumbCommands
{
    sealed class ItemMoveCommand : BaseThumbCommand
    {
        public ItemMoveCommand()
            : base("Move object")
        {
            // PartOfDrag starts false and is reset at the end of every post-execution, so a caller
            // must set it again for each run.
            PartOfDrag = false;
            MakesDocumentDirty = false;
        }

        public bool PartOfDrag
        {
            get;
            set;
        }

        protected override bool OnPreExecute(object parameter)
        {
                if (!base.OnPreExecute(parameter))
                return false;

            VisualElementVM element = (VisualElementVM)DraggedElementVm;
            //157963 - selection box reset - SelectedObject empty after begining of dragging
            if (ActiveSheet!=null)
            {
                // The box is refreshed first, then the item offsets relative to it, then its
                // starting position, so the moves in OnExecute begin from the current selection.
                ActiveSheet.SelectionBox.RefreshBox();
                ActiveSheet.SelectionBox.RefreshRelPositions();
                ActiveSheet.SelectionBox.RecordFirstPos();
            }

           foreach (var item in ActiveSheet.SelectedVisualElements)
            {
               if (item!=null)
                item.IsOverlapping = false;
            }
             element.IsOverlapping = false;

            

            return true;
        }

     protected override bool OnExecute(object parameter)
        {

            if (ActiveSheet == null)
                return false;
            // The parameter must be a Vector, or this cast throws; for example, (5, -3) moves the
            // selection 5 right and 3 up.
            Vector delta = (Vector)parameter;
            double deltaX = delta.X;
            double deltaY = delta.Y;

            #region highlighting connection items implemntation
            // The mover is started once and skips later calls while IsMoving holds. Distinct keeps
            // one entry when several selected items share a model.
            if (!ConnectionItemMover.Singleton.IsMoving)
            {
                var list = ActiveSheet.SelectedVisualElements.Select(o => o.MyCanvasItemVM).Select(obj => obj.ModelAsVisualElementM).Distinct().ToList();
                if (list.Count() != 0)
                    ConnectionItemMover.Singleton.Start(list, moveOnlyConnections: false, connectionItemToIgnore: null);
            }
            #endregion
            ActiveSheet.RootDocument.ClearSelSet(obj => !(obj is ConItemVM));
            ActiveSheet.ClearHighlightSet();
            // Positions are recorded before the box moves so MoveUsingRecord can shift connections
            // by the same displacement.
            ConnectionItemMover.Singleton.RecordPos();
            if (ActiveSheet != null)
            {
                bool isSnappedVertically;
                ActiveSheet.SelectionBox.MoveBox(deltaX, deltaY, out isSnappedVertically, usingThumb: false);
                ActiveSheet.SelectionBox.MoveItemsRelatively(usingThumb: false);
            }
            ConnectionItemMover.Singleton.MoveUsingRecord();

            return true;
        }


        protected override void OnPostExecute(object parameter, bool isAborted)
        {
            VisualElementVM item = (VisualElementVM)DraggedElementVm;
            ConnectionItemMover.Singleton.RecordPos();
            if (!isAborted && ActiveSheet != null)
            {

                // The offsets come only from the dragged element's absolute position, and the
                // whole selection moves by them, keeping its relative layout.
                double finalDiffX = MathUtils.GetDifToSquareSize(item.AbsLeft);
                double finalDiffY = MathUtils.GetDifToSquareSize(item.AbsTop);
                bool isSnappedVerically;
                ActiveSheet.SelectionBox.MoveBox(finalDiffX, finalDiffY, out isSnappedVerically, usingThumb: true);
                ActiveSheet.SelectionBox.MoveItemsRelatively(usingThumb: true);
            }
            ConnectionItemMover.Singleton.MoveUsingRecord();
            // Finish runs even on abort, receiving the flag.
            ConnectionItemMover.Singleton.Finish(isAborted); /// undo command batch is created on the ItemMove command (base class), this should end up there, but this call should stay.
            

            
            // Connections are auto-selected only when this run was not part of a drag.
            if (!PartOfDrag)
            {
                var list = ActiveSheet.SelectedVisualElements.OfType<VisualItemVM>().ToList();
                list.ForEach(obj => { obj.AutoSelectConnection(); });
            }               
               
            PartOfDrag = false;
            base.OnPostExecute(parameter, isAborted);
        }
    }
}
