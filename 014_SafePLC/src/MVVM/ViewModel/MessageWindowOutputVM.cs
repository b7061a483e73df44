/*
 * Keeps a timestamped message log for one output pane and holds the same inlines in two places:
 * the Inlines list and a single Paragraph inside a FlowDocument shown by a scroll viewer built in
 * code. The constructor runs Initialize, which creates the Paragraph, the document and the viewer
 * before any text can be added. AddLine formats a message and passes it to AddInlines, which
 * writes to both the paragraph and the list. SetInlines and Clear reset both stores together. The
 * viewer's own scrollbars are disabled, so mouse-wheel input is passed to an enclosing
 * ScrollViewer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using GalaSoft.MvvmLight;
using SafePLC.Core;
using SafePLC.Core.Utilities;
using AlneZo;

namespace SafePLC.MVVM.ViewModel
{
    internal class MessageWindowOutputVM : ViewModelBase
    {
        private List<Inline> _inlines;

        public List<Inline> Inlines
        {
            get
            {
                // Created lazily, so callers such as Clear and AddLine never see a null list.
                return _inlines ?? (_inlines = new List<Inline>());
            }

            private set
            {
                if (_inlines == value)
                {
                    return;
                }

                // Records the old and new list with the undo framework before the field changes,
                // so a SetInlines call can be undone.
                Core.UndoFw.Undo.OnChangingProperty(this, "Inlines", _inlines, value, true, true);
                _inlines = value;
            }
        }

        public Paragraph Paragraph { get; private set; }

        public FlowDocument FlowDocument { get; private set; }

        public FlowDocumentScrollViewer FdScrollViewer { get; private set; }

        public MessageWindowOutputType Type { get; private set; }

        public MessageWindowOutputVM(MessageWindowOutputType type, IEnumerable<object> contextMenuItems)
        {
            Type = type;
            Initialize(contextMenuItems);
        }

        public void AddLine(string text, SharedEnums.MessageKind kind)
        {
            // Drops the oldest list entry once the list holds more than 500. With 501 entries, one
            // is removed and the new line is appended, so the list stays at 501.
            if (Inlines.Count > 500)
            {
                Inlines.RemoveAt(0);
            }

            var inlineCompResult = new SafePLC.Core.Compiler.InlineCompilerResult();
            inlineCompResult.Initialize(null);
            // "T" is the long time pattern of the current culture. The leading NewLine in the
            // format places each message on its own line in the paragraph.
            string time = DateTime.Now.ToString("T");
            inlineCompResult.Add(string.Format("{0}{1}:   {2}", Environment.NewLine, time, text));        
            // Only the first inline the compiler result produced is shown.
            AddInlines(inlineCompResult.Inlines[0]);
        }

        public void SetInlines(List<Inline> inlines)
        {
            Inlines = inlines;

            // clear
            Paragraph.Inlines.Clear();
            // The setter above has already swapped the list, and the paragraph is then rebuilt
            // from the same inlines.
            AddContentToParagraph(inlines);
        }

        public void AddInlines(Inline inline)
        {
            AddContentToParagraph(new[] { inline });

            if (inline != null)
            {
                // The inline goes to the paragraph first, and only a non-null inline is also kept
                // in the list.
                Inlines.Add(inline);
            }
        }

        public void Clear()
        {
            if (Paragraph != null)
            {
                Paragraph.Inlines.Clear();
            }

            Inlines.Clear();
        }

        private void Initialize(IEnumerable<object> contextMenuItems)
        {
            Paragraph = new Paragraph()
            {
                FontFamily = new FontFamily("Segoe UI"),
                FontSize = 12,
            };

            // ColumnWidth 500 keeps the text in one column of at most that width instead of
            // splitting it into page columns.
            FlowDocument = new FlowDocument { ColumnWidth = 500 };

            FdScrollViewer = new FlowDocumentScrollViewer()
            {
                Document = FlowDocument,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
                VerticalScrollBarVisibility = ScrollBarVisibility.Disabled,
            };

            FdScrollViewer.ContextMenu = new System.Windows.Controls.ContextMenu()
            {
                ItemsSource = contextMenuItems,
                ItemContainerStyle = Application.Current.TryFindResource("ContextMenuItemStyle") as Style,
            };

            FdScrollViewer.PreviewMouseWheel += FdScrollViewerOnPreviewMouseWheel;
        }

        private void FdScrollViewerOnPreviewMouseWheel(
            object sender, MouseWheelEventArgs e)
        {
            if ((sender is FlowDocumentScrollViewer) == false)
            {
                return;
            }

            // ReSharper disable once PossibleNullReferenceException
            var sv = (sender as FlowDocumentScrollViewer).FindParentByType<ScrollViewer>(true);

            if (sv == null)
            {
                return;
            }

            // A positive Delta (wheel up, such as 120) lowers the offset by 120 and moves the view
            // up. Handled stops the event from going further.
            sv.ScrollToVerticalOffset(sv.VerticalOffset - e.Delta);
            e.Handled = true;
        }

        private void AddContentToParagraph(IEnumerable<Inline> inlines)
        {
            if (FlowDocument != null)
            {
                // Reattaches the shared Paragraph whenever it is not among the document's blocks,
                // so added inlines always land in visible content.
                if (!FlowDocument.Blocks.Any() || !FlowDocument.Blocks.Contains(Paragraph))
                {
                    FlowDocument.Blocks.Add(Paragraph);
                }
            }

            if (inlines != null)
            {
                foreach (var inline in inlines)
                {
                    Paragraph.Inlines.Add(inline);
                }
            }
        }
    }
}
