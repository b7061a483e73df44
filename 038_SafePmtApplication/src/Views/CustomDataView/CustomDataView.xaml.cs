/*
 * Code-behind for a user control that loads its XAML markup and answers IDocumentInfo's title
 * request with a fixed string.
 */
using SafePmt.Application.Regions;
using System.Windows.Controls;

namespace SafePmt.Application.Views.CustomDataView
{
    public partial class CustomDataView : UserControl, IDocumentInfo
    {
        public CustomDataView()
        {
            InitializeComponent();
        }

        public string GetTitle()
        {
            return "";
        }
    }
}
