using System.Windows.Controls;

namespace SafePLC.MVVM.View
{
    /// <summary>
    /// Interaction logic for DocumentV.xaml
    /// </summary>
    public partial class DocumentV : UserControl
    {
        /// <summary>
        /// Hosts the document area.
        /// </summary>
        public DocumentV()
        {
            InitializeComponent();
        }
    }
}
