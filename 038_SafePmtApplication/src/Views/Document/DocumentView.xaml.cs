/*
 * Code-behind for a user control that loads its XAML markup and reports a fixed title string
 * through IDocumentInfo.
 */
using SafePmt.Application.Regions;
using System.Windows.Controls;

namespace SafePmt.Application.Views.Document
{
    public partial class DocumentView : UserControl, IDocumentInfo
    {
        public DocumentView()
        {
            InitializeComponent();
        }

        public string GetTitle()
        {
            return "IDS_Pmt_Data_View";
        }
    }
}
