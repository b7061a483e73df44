/*
 * Fits print preview content inside the margins held on the main view model by scaling every child
 * of each fixed page in the preview's first referenced document. The command returns false when no
 * preview document exists and writes nothing to the script.
 */
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using SafePLC.MVVM.ViewModel;

namespace SafePLC.Core.Commands
{
    internal class ChangePreviewDocumentMargin : BaseCommand
    {
        protected override bool OnExecute(object parameter)
        {
            var margins = new Thickness(MainVM.PrintPreviewLeftMargin, MainVM.PrintPreviewTopMargin, MainVM.PrintPreviewRightMargin, MainVM.PrintPreviewBottomMargin);

            if (MainVM.PrintPreviewDocument == null)
                return false;

            foreach (FixedPage page in MainVM.PrintPreviewDocument.References.First().GetDocument(false).Pages.Select(t => t.Child))
            {
                foreach (FrameworkElement child in page.Children.Cast<FrameworkElement>())
                {
                    // The scale is the share of the page left inside the margins, for example
                    // width 800 with left 40 and right 40 gives 720 / 800 = 0.9.
                    double fX = (page.Width - margins.Left - margins.Right) / page.Width;
                    double fY = (page.Height - margins.Top - margins.Bottom) / page.Height;

                    // The origin sits at the left margin's share of both side margins, for example
                    // left 60 and right 20 give 0.75; zero margins on both sides give origin 0
                    // with scale 1.
                    double pointX = (margins.Right + margins.Left) != 0 ? margins.Left / (margins.Right + margins.Left) : 0;
                    double pointY = (margins.Bottom + margins.Top) != 0 ? margins.Top / (margins.Bottom + margins.Top) : 0;

                    child.RenderTransformOrigin = new Point(pointX, pointY);
                    child.RenderTransform = new ScaleTransform(fX, fY);
                }
            }

            return true;
        }


        protected override void WriteCommnadToScript(object parameter)
        {
        }
    }
}
