/*
 * Copies and pastes the values of selected DataGrid cells through the clipboard under a private
 * format key. A preview key-up handler, added on attach and removed on detach, sends Ctrl+C and
 * Ctrl+V here. Both directions map each selected cell to its DataRowView and take the row item at
 * the column's display index. Only items implementing ICopyPastable take part. Copy stores each
 * item's type and OnCopy payload, and paste hands payloads to OnPaste on items of the same type.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;

using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Linq;
using System.Xml.Serialization;
using SafePLC.MVVM.Model.TreeViewScheme;
using System.Data;
using SafePLC.MVVM.View.DataTreeViewScheme.Additional;
using System.Collections;

namespace SafePLC.MVVM.View.DataTreeViewScheme.Behaviors
{
    public class CellCopyPasteBehavior : Behavior<DataGrid>
    {
        /// <summary>
        /// Clipboard data format name used by both copy and paste. Paste ignores clipboard content
        /// stored under any other format.
        /// </summary>
        private readonly String _format = "A32D04BBABFD421AA71351A93FB7594E";

        protected override void OnAttached()
        {
            Keyboard.AddPreviewKeyUpHandler(AssociatedObject, OnKeyEvent);
            base.OnAttached();
        }

        private void OnKeyEvent(Object sender, KeyEventArgs e)
        {
            // Needs Control alone, because this is an equality test: Ctrl+Shift+C does nothing.
            if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.C)
            {
                OnCopy();
            }
            if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.V)
            {
                OnPaste();
            }
        }

        private void OnPaste()
        {
            if (!Clipboard.ContainsData(_format))
            {
                return;
            }

            // Data that cannot be read as a sequence of CellCopyItem ends the paste with no
            // changes.
            if (!(Clipboard.GetData(_format) as IEnumerable<CellCopyItem> is IEnumerable<CellCopyItem> extracted))
            {
                return;
            }

            IList<DataGridCellInfo> selectedCells = AssociatedObject.SelectedCells;
            List<ICopyPastable> copyPastables = new List<ICopyPastable>();

            foreach (DataGridCellInfo cell in selectedCells)
            {
                int columnIndex = cell.Column.DisplayIndex;
                if (!cell.IsValid)
                {
                    continue;
                }

                if (!(cell.Column.GetCellContent(cell.Item)?.Parent as DataGridCell is DataGridCell gridCell))
                {
                    continue;
                }

                if (!(gridCell.DataContext as DataRowView is DataRowView rowView))
                {
                    continue;
                }

                // Cells whose row value is not ICopyPastable are left out, so list positions count
                // only pastable cells.
                ICopyPastable copyPastable = rowView.Row.ItemArray[columnIndex] as ICopyPastable;
                if (copyPastable != null)
                {
                    copyPastables.Add(copyPastable);
                }
            }

            // A single copied item is broadcast to every selected pastable cell whose runtime type
            // name matches. For example, one copied value fills five matching selected cells.
            if (extracted.Count() == 1)
            {
                foreach(ICopyPastable copyPastable in copyPastables)
                {
                    if (extracted.ElementAt(0).TypeFullName != copyPastable.GetType().FullName)
                    {
                        continue;
                    }

                    copyPastable.OnPaste(extracted.ElementAt(0).Payload);
                }
            }
            else
            {
                // Several items pair by position: item i goes to the i-th pastable cell. For
                // example, three copied items and two pastable cells paste items 0 and 1 and drop
                // item 2.
                for (int i = 0; i < extracted.Count(); i++)
                {
                    CellCopyItem extr = extracted.ElementAt(i);

                    if (copyPastables.Count() < i + 1)
                    {
                        continue;
                    }

                    var copyPastable = copyPastables.ElementAt(i);
                    // A type mismatch skips only this pair, and later pairs still paste.
                    if (extr.TypeFullName != copyPastable.GetType().FullName)
                    {
                        continue;
                    }

                    copyPastable.OnPaste(extr.Payload);
                }
            }
        }

        private void OnCopy()
        {
            IList<DataGridCellInfo> selectedCells = AssociatedObject.SelectedCells;
            List<CellCopyItem> list = new List<CellCopyItem>();

            foreach (DataGridCellInfo cell in selectedCells)
            {
                int columnIndex = cell.Column.DisplayIndex;
                if (!cell.IsValid)
                {
                    continue;
                }

                if (!(cell.Column.GetCellContent(cell.Item)?.Parent as DataGridCell is DataGridCell gridCell))
                {
                    continue;
                }

                if (!(gridCell.DataContext as DataRowView is DataRowView rowView))
                {
                    continue;
                }

                ICopyPastable copyPastable = rowView.Row.ItemArray[columnIndex] as ICopyPastable;
                if (copyPastable != null)
                {
                    list.Add(new CellCopyItem(copyPastable.GetType(), copyPastable.OnCopy()));
                }
            }

            // Clearing first leaves only this format on the clipboard. An empty list is still
            // stored when no selected cell is pastable.
            Clipboard.Clear();
            Clipboard.SetData(_format, list);
        }

        protected override void OnDetaching()
        {
            Keyboard.RemovePreviewKeyUpHandler(AssociatedObject, OnKeyEvent);
            base.OnDetaching();
        }

    }
}
