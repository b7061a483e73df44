using System.Collections.Generic;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Xps;
using SafePLC.Core.Settings;
using SafePLC.MVVM.View;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.Core.Utilities.Printing
{
    /// <summary>
    /// Pages of a document's sheets for the print preview, the printer and the XPS/PDF files: one
    /// page per sheet, the sheet's view in a viewbox of fixed aspect ratio fitted into the page,
    /// with the page size, orientation and margins of the print settings.
    /// </summary>
    internal static class PrintUtils
    {
        // Sheets are drawn with this width to height ratio (as ResizePreviewDocumentCommand fits
        // them).
        private const double ViewboxAspectRatio = 1.375;

        /// <summary>
        /// The pages of the sheets in the format of the print preview settings.
        /// </summary>
        public static FixedDocument CreateFixedDocumentWithPages(DocumentVM document, IEnumerable<ObjectVM> sheets)
        {
            return CreateFixedDocument(sheets, AppInfo.SettingFile.PrintingSettings);
        }

        /// <summary>
        /// Writes the pages of the sheets: in the format of the print preview settings when format
        /// is set, else in the default format (A4 landscape, no margins).
        /// </summary>
        public static void PrintDocumentWithFormat(XpsDocumentWriter writer, DocumentVM document, IEnumerable<ObjectVM> sheets, bool format)
        {
            writer.Write(CreateFixedDocument(sheets, format ? AppInfo.SettingFile.PrintingSettings : new PrintingSettings()));
        }

        /// <summary>
        /// Writes the pages of the sheets, as PrintDocumentWithFormat does.
        /// </summary>
        public static void PrintDocument(XpsDocumentWriter writer, DocumentVM document, IEnumerable<ObjectVM> sheets, bool format)
        {
            PrintDocumentWithFormat(writer, document, sheets, format);
        }

        private static FixedDocument CreateFixedDocument(IEnumerable<ObjectVM> sheets, PrintingSettings format)
        {
            Size pageSize = format.PageOrientation == PageOrientation.Portrait
                ? new Size(format.PageMediaSizeWidth, format.PageMediaSizeHeight)
                : new Size(format.PageMediaSizeHeight, format.PageMediaSizeWidth);
            Thickness margins = new Thickness(format.LeftMargin, format.TopMargin, format.RightMargin, format.BottomMargin);

            FixedDocument fixedDocument = new FixedDocument();
            fixedDocument.DocumentPaginator.PageSize = pageSize;
            foreach (SheetVM sheet in sheets.OfType<SheetVM>())
            {
                FixedPage page = CreatePage(sheet, pageSize, margins);
                PageContent content = new PageContent();
                ((System.Windows.Markup.IAddChild)content).AddChild(page);
                fixedDocument.Pages.Add(content);
            }
            return fixedDocument;
        }

        private static FixedPage CreatePage(SheetVM sheet, Size pageSize, Thickness margins)
        {
            // Fit by width when the page is taller than the ratio allows, else by height.
            Size viewboxSize;
            Point viewboxPosition;
            if (pageSize.Width / ViewboxAspectRatio < pageSize.Height)
            {
                viewboxSize = new Size(pageSize.Width, pageSize.Width / ViewboxAspectRatio);
                viewboxPosition = new Point(0d, (pageSize.Height - viewboxSize.Height) * 0.5);
            }
            else
            {
                viewboxSize = new Size(pageSize.Height * ViewboxAspectRatio, pageSize.Height);
                viewboxPosition = new Point((pageSize.Width - viewboxSize.Width) * 0.5, 0d);
            }

            Viewbox viewbox = new Viewbox
            {
                Width = viewboxSize.Width,
                Height = viewboxSize.Height,
                Child = new SheetV { DataContext = sheet }
            };
            Canvas.SetLeft(viewbox, viewboxPosition.X);
            Canvas.SetTop(viewbox, viewboxPosition.Y);

            Canvas background = new Canvas { Width = pageSize.Width, Height = pageSize.Height, Background = Brushes.White };
            background.Children.Add(viewbox);

            // The margins shrink the content toward the sides in proportion to their widths, as
            // ChangePreviewDocumentMargin does on the preview.
            background.RenderTransformOrigin = new Point(
                margins.Left + margins.Right != 0d ? margins.Left / (margins.Left + margins.Right) : 0d,
                margins.Top + margins.Bottom != 0d ? margins.Top / (margins.Top + margins.Bottom) : 0d);
            background.RenderTransform = new ScaleTransform(
                (pageSize.Width - margins.Left - margins.Right) / pageSize.Width,
                (pageSize.Height - margins.Top - margins.Bottom) / pageSize.Height);

            FixedPage page = new FixedPage { Width = pageSize.Width, Height = pageSize.Height };
            page.Children.Add(background);
            page.Measure(pageSize);
            page.Arrange(new Rect(pageSize));
            page.UpdateLayout();
            return page;
        }
    }
}
