using System.Windows.Controls;

namespace SafePmt.Application.Views.Pdf
{
    /// <summary>
    /// Shows report PDFs, one tab a file; the panel's caption is the view model's name.
    /// </summary>
    public partial class PdfView : UserControl
    {
        public PdfView()
        {
            InitializeComponent();
        }
    }
}
