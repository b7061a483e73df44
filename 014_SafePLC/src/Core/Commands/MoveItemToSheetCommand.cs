/*
 * Moves the selected logical elements and text items to another sheet of the active scheme that
 * has the same owner as the active sheet, and can take along the peripherals connected to selected
 * devices. The target sheet comes either from the command parameter (sheet context menu) or from a
 * selection dialog in OnActivate. It is held in TrgSheet until OnExecute uses it and clears it.
 * TargetItem and MoveBeforeTarget, set by the caller, also reorder the moved items next to a given
 * item on the target sheet, and connection segments in the selection are ignored rather than
 * blocking the command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using SafePLC.Core.Arranger;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.MVVM.Model;

namespace SafePLC.Core.Commands
{
    internal class MoveItemToSheetCommand : BaseSelCommand
    {
        #region constructor

        internal MoveItemToSheetCommand()
            : base("Move Items to Sheet")
        {
            SupportedSelections.Add(typeof(LogicalElementVM));
            SupportedSelections.Add(typeof(VisualTextItemVM));
            IgnorableSelections.Add(typeof(ConSegmentVM));
        }

        #endregion

        #region properties

        /// <summary>
        /// Optional neighbour item on the target sheet. OnExecute resets it to null after each run,
        /// so the caller must set it again for every execution.
        /// </summary>
        public VisualItemVM TargetItem { get; set; }
        public bool MoveBeforeTarget { get; set; }

        protected SheetVM TrgSheet { get; set; }
        protected bool MovePeripherals { get; set; }

        #endregion
        
        #region overrides

        /// <summary>Activation code.</summary>
        /// <param name="parameter">Object representing the selection in the editor.</param>
        /// <returns>True if allowed to execute.</returns>
        public override bool CanExecute(object parameter)
        {
            if (!base.CanExecute(parameter))
            {
                return false;
            }
            // The command is disabled when no scheme is active and for Groups and SDBusGroups
            // schemes.
            if (ActiveScheme == null || ActiveScheme.SchemeType == SchemeTypeM.Groups || ActiveScheme.SchemeType == SchemeTypeM.SDBusGroups)
            {
                return false;
            }
            // parameter may be ref. to Sheet in ContextMenu scenario,
            // don't perform execute/activate checks
            if (!(parameter is SheetVM)
                && !ActiveScheme.SheetsVM.Any(obj => obj != ActiveSheet && ActiveSheet != null && obj.Owner == ActiveSheet.Owner))
            {
                return false;
            }
            return true;
        }

        /// <summary>Activation code.</summary>
        /// <param name="parameter">Only used if called from Sheets ContextMenu, specifying the target sheet.</param>
        /// <returns>True if allowed to activate.</returns>
        protected override bool OnActivate(object parameter)
        {
            if (!base.OnActivate(parameter))
            {
                return false;
            }
            TrgSheet = parameter as SheetVM;
            // Reset on every activation so an earlier choice does not carry over. A sheet passed
            // in directly never moves peripherals.
            MovePeripherals = false;
            if (TrgSheet == null)
            {
                // Called from a MenuButton
                // - Show selection dialog
                var sheetsList = ActiveScheme.SheetsVM.Where(obj => obj != ActiveSheet && obj.Owner == ActiveSheet.Owner).ToList();
                var sheetsDesc = sheetsList.Select(obj => new Tuple<string, ImageSource>(obj.Name, obj.Icon));
                // The checkbox state starts as true only when a logical device is selected,
                // otherwise null. A null coming back from the dialog falls back to true.
                bool? movePerToo = true;
                if (!SelSet.Any(obj => obj is LogicalDeviceVM))
                {
                    movePerToo = null;
                }
                var sel = SafePlcApi.Current.SimpleDialogProvider.ShowSingleSelectionListBoxWithCheckbox("IDS_MoveItemToSheetTitle", "IDS_SelectSheet", sheetsDesc, 0, "SimpleDialogListSmallItemTemplate", "IDS_MovePeripheralsToo", ref movePerToo);
                // A cancelled dialog or an index outside the candidate list ends activation.
                if (sel == null || (sel < 0 || sel >= sheetsList.Count))
                {
                    return false;
                }
                TrgSheet = sheetsList[sel.Value];
                MovePeripherals = movePerToo ?? true;
            }
            if (TrgSheet == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>Activation code.</summary>
        /// <param name="parameter">Object representing the selection in the editor.</param>
        /// <returns>True if allowed to execute.</returns>
        protected override bool OnExecute(object parameter)
        {
            if (TrgSheet == null)
            {
                return false;
            }
            var selectedItems = SelSet.OfType<LogicalElementVM>().ToList();
            // append connected entities of logical devices as well
            if (MovePeripherals)
            {
                var connEntityList = new List<LogicalElementVM>();
                foreach (var obj in selectedItems.OfType<LogicalDeviceVM>())
                {
                    connEntityList.AddRange(obj.ConnectedElementsVM);
                }
                selectedItems.AddRange(connEntityList);
                selectedItems = selectedItems.Distinct().ToList();
            }

            var ofsVisualCanvasItems = new List<VisualCanvasItemVM>();
            foreach (var obj in selectedItems)
            {
                // Each logical element contributes its visual child for the target sheet's scheme
                // type, if it has one. Selected text items are added as they are.
                var visItem = obj.GetVisualChildForSchemeType(TrgSheet.SchemeType);
                if (visItem != null)
                {
                    ofsVisualCanvasItems.Add((VisualCanvasItemVM)visItem);
                }
            }
            ofsVisualCanvasItems.AddRange(SelSet.OfType<VisualTextItemVM>());

            var move = new ItemRestructure(TrgSheet);
            // ItemRestructure moves all gathered visual items to TrgSheet in a single call.
            move.MoveItems(ofsVisualCanvasItems, null, true);

            if (TargetItem != null)
            {
                // The target index is read once. Each moved item is repositioned only when it is
                // not already on the wanted side of the target: with the target at index 5 and
                // MoveBeforeTarget, an item at 4 is left alone and an item at 9 is moved before
                // it.
                var indexOfTargetItem = TargetItem.ParentVM.GetIndexOfChild(TargetItem);
                foreach (var obj in selectedItems)
                {
                    var visItem = obj.GetVisualChildInSheet(TrgSheet);
                    if (visItem != null)
                    {
                        var indexOfMovedItem = TargetItem.ParentVM.GetIndexOfChild(visItem);
                        if (MoveBeforeTarget)
                        {
                            if (indexOfMovedItem != indexOfTargetItem - 1)
                            {
                                TargetItem.ParentVM.MoveChildBeforeChild(visItem, TargetItem);
                            }
                        }
                        else
                        {
                            if (indexOfMovedItem != indexOfTargetItem + 1)
                            {
                                TargetItem.ParentVM.MoveChildAfterChild(visItem, TargetItem);
                            }
                        }
                    }
                }
                // The target sheet is made active only when items were reordered around a target
                // item.
                TrgSheet.IsActive = true;
            }
            TrgSheet = null;
            TargetItem = null;
            return true;
        }

        #endregion
    }
}
