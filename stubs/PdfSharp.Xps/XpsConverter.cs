// Stand-in for PdfSharp.Xps's converter (PdfSharp.Xps is not served): each page of the XPS
// document is rendered by WPF and placed as a picture on a PDF page of the same size (PDFsharp).
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace PdfSharp.Xps
{
    public static class XpsConverter
    {
        private const double Dpi = 150;

        /// <summary>Writes the pages of the XPS document as a PDF file; docIndex picks the fixed document.</summary>
        public static void Convert(XpsModel.XpsDocument xpsDocument, string pdfFilename, int docIndex)
        {
            var sequence = xpsDocument.Document.GetFixedDocumentSequence();
            var paginator = sequence.References[docIndex].GetDocument(false).DocumentPaginator;
            using (var pdf = new PdfDocument())
            {
                for (int i = 0; i < paginator.PageCount; i++)
                {
                    var page = paginator.GetPage(i);
                    Size size = page.Size;
                    var bitmap = new RenderTargetBitmap((int)(size.Width * Dpi / 96), (int)(size.Height * Dpi / 96), Dpi, Dpi, PixelFormats.Pbgra32);
                    var background = new DrawingVisual();
                    using (DrawingContext dc = background.RenderOpen())
                        dc.DrawRectangle(Brushes.White, null, new Rect(size));
                    bitmap.Render(background);
                    bitmap.Render(page.Visual);
                    var encoder = new PngBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(bitmap));
                    using (var png = new MemoryStream())
                    {
                        encoder.Save(png);
                        png.Position = 0;
                        PdfPage pdfPage = pdf.AddPage();
                        // WPF units are 1/96 inch, PDF points 1/72 inch.
                        pdfPage.Width = XUnit.FromPoint(size.Width * 72 / 96);
                        pdfPage.Height = XUnit.FromPoint(size.Height * 72 / 96);
                        using (XGraphics gfx = XGraphics.FromPdfPage(pdfPage))
                        using (XImage image = XImage.FromStream(png))
                            gfx.DrawImage(image, 0, 0, pdfPage.Width.Point, pdfPage.Height.Point);
                    }
                }
                pdf.Save(pdfFilename);
            }
        }
    }
}
