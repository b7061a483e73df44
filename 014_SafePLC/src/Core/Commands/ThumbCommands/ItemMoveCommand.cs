/*
 * Moves the selected items of the active sheet during a thumb drag, with DraggedElementVm set to
 * the grabbed element before Start. Each Delta call shifts the selection box by the drag vector
 * and moves items relative to it, while the shared ConnectionItemMover records and replays wire
 * positions around the move. On completion without abort, the box moves once more by
 * MathUtils.GetDifToSquareSize of the dragged element's left and top. Then the wire move is
 * finished, and connections are reselected unless PartOfDrag is set.
 */
using System.Linq;
using System.Windows;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.Core.Commands.ThumbCommands
{
    /// <summary>
    ///     Command for moving of safeplc sheet item ONLY USE VIA "ThumbCommands" by ThumbCmd(=>Moving..!)
    /// </summary>
    internal sealed class ItemMoveCommand : BaseThumbCommand
    {
        /// <summary>
        ///     ctor
        /// </summary>
        public ItemMoveCommand() : base("Move object")
        {
            PartOfDrag = false;
            MakesDocumentDirty = false;
        }

        /// <summary>
        /// Post-execution resets this to false after every drag.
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

            // DraggedElementVm must already hold a VisualElementVM; it is dereferenced below.
            var drag = (VisualElementVM) DraggedElementVm;

            if (ActiveSheet != null)
            {
                ActiveSheet.SelectionBox.RefreshBox();
                ActiveSheet.SelectionBox.RefreshRelPositions();
                ActiveSheet.SelectionBox.RecordFirstPos();
            }

            foreach (var el in ActiveSheet.SelectedVisualElements)
                if (el != null)
                    el.IsOverlapping = false;
            // The dragged element's flag is cleared too, whether or not it is selected.
            drag.IsOverlapping = false;

            return true;
        }

        /// <summary>
        ///     During the command
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        protected override bool OnExecute(object parameter)
        {
            // The parameter must be a boxed Vector holding the movement for this step.
            var delta = (Vector) parameter;
            var x = delta.X;
            var y = delta.Y;

            // The mover is started only when it is not already moving; later Delta calls reuse it.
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
            // Recording before the move and replaying after it lets the wires follow the items.
            ConnectionItemMover.Singleton.RecordPos();

            if (ActiveSheet != null)
            {
                bool tempChecked;
                ActiveSheet.SelectionBox.MoveBox(x, y, out tempChecked);
                ActiveSheet.SelectionBox.MoveItemsRelatively();
            }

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
            var drag = (VisualElementVM) DraggedElementVm;

            ConnectionItemMover.Singleton.RecordPos();

            // On abort no correction move is made, but recorded wire positions are still replayed
            // and the mover is finished.
            if (!isAborted && ActiveSheet != null)
            {
                var posChange =
                    MathUtils.GetDifToSquareSize(drag.AbsLeft);

                var posChange2 =
                    MathUtils.GetDifToSquareSize(drag.AbsTop);

                bool tempChecked;
                ActiveSheet.SelectionBox.MoveBox(posChange, posChange2, out tempChecked, true);
                ActiveSheet.SelectionBox.MoveItemsRelatively(true);
            }

            ConnectionItemMover.Singleton.MoveUsingRecord();
            ConnectionItemMover.Singleton.Finish(isAborted);

            //autoselect wires hides up
            if (!PartOfDrag)
                ActiveSheet.SelectedVisualElements.OfType<VisualItemVM>()
                    .ToList().ForEach(obj => obj.AutoSelectConnection());

            PartOfDrag = false;
            // The base call clears DraggedElementVm, so the next drag can set it.
            base.OnPostExecute(parameter, isAborted);
        }
    }
}
