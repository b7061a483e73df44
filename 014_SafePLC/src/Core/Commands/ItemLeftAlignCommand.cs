/*
 * Left-aligns the selected elements on functional or group sheets as one undoable step that leaves
 * the document's dirty flag unchanged. Unlike input alignment, any selected element may be moved.
 * OnPreExecute prepares the selection box, and OnExecute starts the shared ConnectionItemMover if
 * needed and does a first move. OnPostExecute does the final move, finishes the mover and, unless
 * PartOfDrag is set, reselects connections.
 */
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document;
using System.Linq;
using SafePLC.MVVM.Model.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using System.Collections.Generic;

namespace SafePLC.Core.Commands
{
    internal sealed class ItemLeftAlignCommand : UndoBaseCommand
    {

        public bool PartOfDrag { get; set; }

        public ItemLeftAlignCommand()
            : base("Left Justified")
        {
            PartOfDrag = false;
            MakesDocumentDirty = false;
        }

        protected override bool OnPreExecute(object parameter)
        {
            if (!base.OnPreExecute(parameter))
                return false;

            // In case of sheets with another scheme type as functional or group no align commands must be executed
            if (ActiveSheet == null || ActiveSheet.SchemeType != SchemeTypeM.Functional && ActiveSheet.SchemeType != SchemeTypeM.Groups)
                return false;

            if (ActiveSheet != null)
            {
                // The box and relative positions are refreshed first, so the recorded first
                // position reflects the current selection.
                ActiveSheet.SelectionBox.RefreshBox();
                ActiveSheet.SelectionBox.RefreshRelPositions();
                ActiveSheet.SelectionBox.RecordFirstPos();
            }

            foreach (var item in ActiveSheet.SelectedVisualElements)
            {
                if (item != null)
                    item.IsOverlapping = false;
            }
            return true;
        }

        protected override bool OnExecute(object parameter)
        {
            if (!ConnectionItemMover.Singleton.IsMoving)
            {
                // The mover is started only when nothing is moving yet, so an already running move
                // is not restarted; Distinct avoids registering a model twice.
                List<VisualElementM> ElementsWithConnectionItems = ActiveSheet.SelectedVisualElements.Select(o => o.MyCanvasItemVM).Select(obj => obj.ModelAsVisualElementM).Distinct().ToList();
                if (ElementsWithConnectionItems.Count > 0)
                {
                    ConnectionItemMover.Singleton.Start(
                        ElementsWithConnectionItems, false, null);
                }
            }

            // Connection items stay in the selection set while everything else is deselected.
            ActiveSheet.RootDocument.ClearSelSet(obj => !(obj is ConItemVM));

            ActiveSheet.ClearHighlightSet(null);

            // RecordPos before the move and MoveUsingRecord after it let the mover shift
            // connection items from their recorded positions to follow the aligned elements.
            ConnectionItemMover.Singleton.RecordPos();

            if (ActiveSheet != null)
            {
                ActiveSheet.SelectionBox.MoveItemsLeftAlign(false);
            }

            ConnectionItemMover.Singleton.MoveUsingRecord();

            return true;
        }

        protected override void OnPostExecute(object parameter, bool isAborted)
        {
            // MoveUsingRecord and Finish(isAborted) run even when the run is aborted and the final
            // move is skipped, so the mover is always closed out.
            ConnectionItemMover.Singleton.RecordPos();

            if (!isAborted && ActiveSheet != null)
            {
                ActiveSheet.SelectionBox.MoveItemsLeftAlign(true);
            }

            ConnectionItemMover.Singleton.MoveUsingRecord();

            ConnectionItemMover.Singleton.Finish(isAborted);

            if (!PartOfDrag)
            {
                ActiveSheet.SelectedVisualElements.OfType<VisualItemVM>().ToList().ForEach(obj => obj.AutoSelectConnection());
            }
            PartOfDrag = false;
            base.OnPostExecute(parameter, isAborted);
        }
    }
}
