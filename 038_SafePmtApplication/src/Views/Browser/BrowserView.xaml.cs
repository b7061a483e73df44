using System.Windows.Controls;

namespace SafePmt.Application.Views.Browser
{
    public partial class BrowserView : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML; the logic lives in the view model.
        /// </summary>
        public BrowserView()
        {
            this.InitializeComponent();
        }
    }
}
