/*
 * Coordinates keyboard handling between a grid's LightweightCellEditor and the TextEdit inside it,
 * so that a tree list cell can be navigated and edited from the keyboard. While IsCellFocused is
 * true, the enclosing cell editor's key handlers are active. Typing a letter, digit or punctuation
 * key moves focus into the TextEdit, F2 does the same and puts the caret at the end, and Enter
 * moves to the next row whose cell holds an IProperty. Once the TextEdit has focus, its own
 * handlers take over Tab, Enter and Escape, and a mouse press anywhere in the window hands focus
 * back to the cell editor. GoToNextRow and FocusCellEditor both find their targets by walking up
 * the visual tree from the TextEdit.
 */
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Input;
using System.Windows.Media;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using SafePLC.Common.Model;

namespace SafePLC.Common.Gui.Behaviors
{
    public class CellTextEditFocusBehavior : Behavior<TextEdit>
    {
        public static readonly DependencyProperty IsCellFocusedProperty = DependencyProperty.Register(
            nameof(IsCellFocused),
            typeof(bool),
            typeof(CellTextEditFocusBehavior),
            new PropertyMetadata(false, OnCellFocusedChanged)
        );

        public static readonly DependencyProperty IsMultilineProperty = DependencyProperty.Register(
            nameof(IsMultiline),
            typeof(bool),
            typeof(CellTextEditFocusBehavior),
            new PropertyMetadata(false)
        );

        Window _parentWindow;

        /// <summary>
        /// Text at the moment the TextEdit gained focus; Escape restores it, discarding the edit.
        /// </summary>
        string _onFocusEditBoxText = string.Empty;

        public bool IsCellFocused
        {
            get { return (bool)GetValue(IsCellFocusedProperty); }
            set { SetValue(IsCellFocusedProperty, value); }
        }

        public bool IsMultiline
        {
            get { return (bool)GetValue(IsMultilineProperty); }
            set { SetValue(IsMultilineProperty, value); }
        }

        static void OnCellFocusedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CellTextEditFocusBehavior)d).OnCellFocusChanged((bool)e.NewValue);
        }

        void OnCellFocusChanged(bool isFocused)
        {
            if (AssociatedObject == null)
            {
                return;
            }

            // The cell editor is looked up on every change rather than stored, so the handlers are
            // added to and removed from whichever editor hosts this TextEdit at that time; with no
            // such editor, nothing changes.
            var parent = FindParent<LightweightCellEditor>(AssociatedObject);
            if (parent == null)
            {
                return;
            }

            if (isFocused)
            {
                parent.PreviewKeyUp -= CellEditorPreviewKeyUp;
                parent.PreviewKeyUp += CellEditorPreviewKeyUp;

                parent.PreviewKeyDown -= CellEditorPreviewKeyDown;
                parent.PreviewKeyDown += CellEditorPreviewKeyDown;
            }
            else
            {
                parent.PreviewKeyUp -= CellEditorPreviewKeyUp;
                parent.PreviewKeyDown -= CellEditorPreviewKeyDown;
            }
        }

        void CellEditorPreviewKeyDown(object sender, KeyEventArgs e)
        {
            var key = e.Key;
            if (IsAlphaKey(key) || IsDigitKey(key) || IsPunctuationKey(key))
            {
                // Focus moves into the TextEdit on the first printable key, so typing starts an
                // edit without pressing F2 first.
                AssociatedObject?.Focus();
            }
        }

        void CellEditorPreviewKeyUp(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    // In a multiline TextEdit that has focus, Enter is left alone so it can insert
                    // a new line, since AcceptsReturn follows IsMultiline; in every other case
                    // Enter moves to the next row.
                    if (!(IsMultiline && AssociatedObject != null && AssociatedObject.IsKeyboardFocusWithin))
                    {
                        GoToNextRow();
                    }
                    break;
                case Key.F2:
                    AssociatedObject?.Focus();
                    AssociatedObject.CaretIndex = AssociatedObject.Text.Length;
                    break;
            }
            // Every key-up in the cell editor except Escape is marked handled, including keys other
            // than Enter and F2.
            if (e.Key != Key.Escape)
            {
                e.Handled = true;
            }
        }

        protected override void OnAttached()
        {
            AssociatedObject.Loaded += AssociatedObjectLoaded;
            AssociatedObject.GotFocus += AssociatedObjectGotFocus;
            AssociatedObject.LostFocus += AssociatedObject_LostFocus;

            // AcceptsReturn follows IsMultiline as it stands when the behavior attaches;
            // IsMultiline registers no change callback, so later changes do not reach it.
            HandleMultiline(IsMultiline);
            base.OnAttached();
        }

        void HandleMultiline(bool isMultiline)
        {
            AssociatedObject.AcceptsReturn = isMultiline;
            // AcceptsTab is off in both modes, which leaves Tab to TextEditPreviewKeyDown and to
            // normal focus movement.
            AssociatedObject.AcceptsTab = false;
        }

        void AssociatedObject_LostFocus(object sender, RoutedEventArgs e)
        {
            var textEdit = (TextEdit)sender;
            // The TextEdit's own key handlers are live only while it has focus; GotFocus adds them
            // and LostFocus removes them, so they do not pile up across edits.
            textEdit.PreviewKeyUp -= TextEditPreviewKeyUp;
            textEdit.PreviewKeyDown -= TextEditPreviewKeyDown;
        }

        void AssociatedObjectGotFocus(object sender, RoutedEventArgs e)
        {
            var textEdit = (TextEdit)sender;
            textEdit.PreviewKeyUp += TextEditPreviewKeyUp;
            textEdit.PreviewKeyDown += TextEditPreviewKeyDown;
            _onFocusEditBoxText = AssociatedObject.Text;
        }

        void TextEditPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // In multiline mode, Enter inserts a line break, so Tab is the key that moves on to
            // the next row.
            if (e.Key == Key.Tab && IsMultiline)
            {
                e.Handled = true;
                GoToNextRow();
            }
        }

        void TextEditPreviewKeyUp(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    if (IsMultiline)
                    {
                        e.Handled = true;
                    }
                    else
                    {
                        GoToNextRow();
                    }
                    break;
                case Key.Escape:
                    // Escape puts back the text captured in AssociatedObjectGotFocus and returns
                    // focus to the cell editor.
                    AssociatedObject.Text = _onFocusEditBoxText;
                    FocusCellEditor();
                    break;
            }
        }

        void FocusCellEditor()
        {
            var lightweightCellEditor = FindParent<LightweightCellEditor>(AssociatedObject);
            lightweightCellEditor?.Focus();
        }

        void GoToNextRow()
        {
            var tableView = FindParent<TreeListView>(AssociatedObject);
            var lightweightCellEditor = FindParent<LightweightCellEditor>(AssociatedObject);
            // The current row is found from the cell's data value, and the rows below it are then
            // scanned in the same column. Example: from row handle 3, if rows 4 and 5 hold other
            // values and row 6 holds an IProperty, row 6 is selected; if no later row holds one,
            // focus just returns to the cell editor.
            var treeListNode = tableView.GetNodeByContent(lightweightCellEditor.CellData.Value);
            
            int next = treeListNode.RowHandle;
            TreeListNode nextTreeListNode;
            do
            {
                ++next;
                nextTreeListNode = tableView.GetNodeByRowHandle(next);
                if (nextTreeListNode == null)
                {
                    FocusCellEditor();
                    return;
                }
            }
            while (!(tableView.GetNodeValue(nextTreeListNode, lightweightCellEditor.Column) is IProperty));

            var treeListCellEditor = tableView.GetCellElementByRowHandleAndColumn(nextTreeListNode.RowHandle, lightweightCellEditor.Column);
            // The move happens only when the target cell element exists; otherwise the selection
            // is left as it is.
            if (treeListCellEditor != null)
            {
                tableView.UnselectCell(treeListNode, lightweightCellEditor.Column);
                tableView.SetCurrentValue(DataViewBase.FocusedRowHandleProperty, nextTreeListNode.RowHandle);
                tableView.SelectCell(nextTreeListNode.RowHandle, lightweightCellEditor.Column);
            }
        }

        void AssociatedObjectLoaded(object sender, RoutedEventArgs e)
        {
            _parentWindow = FindParent<Window>(AssociatedObject);

            if (_parentWindow == null)
            {
                return;
            }

            _parentWindow.PreviewMouseDown -= WindowPreviewMouseDown;
            // Remove-then-add keeps a single subscription if Loaded fires again, for example when
            // the element is added to the tree again.
            _parentWindow.PreviewMouseDown += WindowPreviewMouseDown;
        }

        void WindowPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a press while this TextEdit holds keyboard focus pulls focus back to the cell
            // editor; other presses are left alone.
            if (AssociatedObject.IsKeyboardFocusWithin)
            {
                FocusCellEditor();
            }
        }

        static bool IsAlphaKey(Key key)
        {
            return key >= Key.A && key <= Key.Z;
        }

        static bool IsDigitKey(Key key)
        {
            return key >= Key.D0 && key <= Key.D9 || key >= Key.NumPad0 && key <= Key.NumPad9;
        }

        static bool IsPunctuationKey(Key key)
        {
            return key == Key.Space || key >= Key.Oem1 && key <= Key.OemClear;
        }

        static T FindParent<T>(DependencyObject child)
                    where T : DependencyObject
        {
            // The search starts at the parent, so the child itself never matches; the result is
            // null when the root is reached without finding a T.
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);
            while (parentObject != null && !(parentObject is T))
            {
                parentObject = VisualTreeHelper.GetParent(parentObject);
            }
            return parentObject as T;
        }
    }
}
