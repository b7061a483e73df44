/*
 * Resizes the pages of the print preview document to the chosen paper size and orientation, then
 * reassigns the document so the preview redraws. Landscape swaps width and height. Each page's
 * first child is a page-sized canvas, whose first child is a viewbox fitted and centred at a fixed
 * 1.375 width-to-height ratio.
 */
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using SafePLC.MVVM.ViewModel;

namespace SafePLC.Core.Commands
{
    /// <summary>
    /// This command allows to set to document for printing and shows them on PrintPreviewWindow
    /// </summary>
    internal class ResizePreviewDocumentCommand : BaseCommand
    {
        protected override bool OnExecute(object parameter)
        {

            if (MainVM.PrintPreviewDocument == null)
                return false;

            Size pageMediaSize;
            var orientation = MainVM.PrintPreviewPageOrientation;

            if (orientation == PageOrientation.Portrait)
            { 
                pageMediaSize = new Size(MainVM.PrintPreviewPageMediaSizeWidth, MainVM.PrintPreviewPageMediaSizeHeight);
            }
            else
            {
                pageMediaSize = new Size(MainVM.PrintPreviewPageMediaSizeHeight, MainVM.PrintPreviewPageMediaSizeWidth);
            }

            Size preflightSize;
            Point preflightOffset;

            double preflightCoeff = 1.375;

            // Fits the largest box of that ratio. With 800 x 1100, 800 / 1.375 ≈ 581.8 < 1100, so
            // the box is 800 x 581.8 at y ≈ 259.1. With 1100 x 800, 1100 / 1.375 = 800 is not
            // smaller, so the box is 1100 x 800 at x = 0.
            if (pageMediaSize.Width / preflightCoeff < pageMediaSize.Height)
            {
                preflightSize = new Size(pageMediaSize.Width, pageMediaSize.Width / preflightCoeff);
                preflightOffset = new Point(0, (pageMediaSize.Height - preflightSize.Height) / 2);
            }
            else
            {
                preflightSize = new Size(pageMediaSize.Height * preflightCoeff, pageMediaSize.Height);
                preflightOffset = new Point((pageMediaSize.Width - preflightSize.Width) / 2, 0);
            }

            var oldDocument = MainVM.PrintPreviewDocument;
            // Only the first referenced document is resized.
            var docReference = oldDocument.References.First();
            var doc = docReference.GetDocument(false);
            doc.DocumentPaginator.PageSize = pageMediaSize;

            foreach (var fixedPage in doc.Pages.Select(t => t.Child))
            {
                //Set FixedPage scrollviewr
                fixedPage.Width = pageMediaSize.Width;
                fixedPage.Height = pageMediaSize.Height;

                var canvas = (Canvas)fixedPage.Children[0];
                //preflight image
                canvas.Width = pageMediaSize.Width;
                canvas.Height = pageMediaSize.Height;

                //Set ViewBox & its position
                var viewBox = (Viewbox)canvas.Children[0];
                viewBox.Width = preflightSize.Width;
                viewBox.Height = preflightSize.Height;
                Canvas.SetLeft(viewBox, preflightOffset.X);
                Canvas.SetTop(viewBox, preflightOffset.Y);
            }

            MainVM.PrintPreviewDocument = null; //Keep these to lines for force update
            MainVM.PrintPreviewDocument = oldDocument;

            return true;
        }

        #region Overrides of BaseCommand

        /// <summary>
        /// Overridden with an empty body, so this command writes nothing through
        /// WriteCommnadToScript.
        /// </summary>
        protected override void WriteCommnadToScript(object parameter) { }

        #endregion
    }
}
