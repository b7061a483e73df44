/*
 * Right-aligns the selected items of the active functional or groups sheet as one undoable step,
 * with their wires following. Pre-execution snapshots the selection box and clears overlap flags.
 * Execution and post-execution each record wire positions, run the selection box's right-align and
 * replay the wires; the second align runs with its flag set, and only when not aborted. The shared
 * ConnectionItemMover singleton must see Start, RecordPos, MoveUsingRecord and Finish in that
 * order.
 */
using System.Linq;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.Core.Commands
{
    /// <summary>
    ///     Command for right align of items of the active safeplc sheet that isn't aim to a drag operation.
    /// </summary>
    internal sealed class ItemRightAlignCommand : UndoBaseCommand
    {
        /// <summary>
        ///     ctor
        /// </summary>
        public ItemRightAlignCommand() : base("Right Justified")
        {
            PartOfDrag = false;
            MakesDocumentDirty = false;
        }

        /// <summary>
        /// When true, post-execution skips automatic connection selection; post-execution always
        /// resets it to false, so it must be set before each run.
        /// </summary>
        public bool PartOfDrag { get; set; }

        /// <summary>
        ///     Before the command is executed
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        protected override bool OnPreExecute(object parameter)
        {
            if (!base.OnPreExecute(parameter))
                return false;

            // Only functional and groups sheets can be aligned; with no active sheet or another
            // scheme type, pre-execution returns false.
            if (ActiveSheet == null ||
                (ActiveSheet.SchemeType != SchemeTypeM.Functional && ActiveSheet.SchemeType != SchemeTypeM.Groups))
                return false;

            if (ActiveSheet != null)
            {
                // Refresh the box and relative positions before recording the first position, so
                // the align starts from the current selection.
                ActiveSheet.SelectionBox.RefreshBox();
                ActiveSheet.SelectionBox.RefreshRelPositions();
                ActiveSheet.SelectionBox.RecordFirstPos();
            }


            foreach (var el in ActiveSheet.SelectedVisualElements)
                if (el != null)
                    el.IsOverlapping = false;

            return true;
        }

        /// <summary>
        ///     During the command
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        protected override bool OnExecute(object parameter)
        {
            // The mover starts only when it is not already moving, and only with a non-empty,
            // duplicate-free list of the selected elements' models.
            if (!ConnectionItemMover.Singleton.IsMoving)
            {
                var vmColWires = ActiveSheet.SelectedVisualElements
                    .Select(o => o.MyCanvasItemVM)
                    .Select(obj => obj.ModelAsVisualElementM)
                    .Distinct()
                    .ToList();

                if (vmColWires.Count != 0)
                    ConnectionItemMover.Singleton.Start(vmColWires, false);
            }

            ActiveSheet.RootDocument.ClearSelSet(obj => !(obj is ConItemVM));
            ActiveSheet.ClearHighlightSet();
            // Positions are recorded before the align and replayed after it, so attached wires
            // follow the moved items.
            ConnectionItemMover.Singleton.RecordPos();

            if (ActiveSheet != null)
                ActiveSheet.SelectionBox.MoveItemsRightAlign();

            ConnectionItemMover.Singleton.MoveUsingRecord();

            return true;
        }

        /// <summary>
        ///     After the command is executed (abort state has been considered)
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="isAborted">!</param>
        protected override void OnPostExecute(object parameter, bool isAborted)
        {
            ConnectionItemMover.Singleton.RecordPos();

            if (!isAborted && ActiveSheet != null)
                ActiveSheet.SelectionBox.MoveItemsRightAlign(true);

            ConnectionItemMover.Singleton.MoveUsingRecord();
            ConnectionItemMover.Singleton.Finish(isAborted);

            //autoselect wires hides up
            if (!PartOfDrag)
                ActiveSheet.SelectedVisualElements.OfType<VisualItemVM>()
                    .ToList().ForEach(obj => obj.AutoSelectConnection());

            PartOfDrag = false;
            base.OnPostExecute(parameter, isAborted);
        }
    }
}
