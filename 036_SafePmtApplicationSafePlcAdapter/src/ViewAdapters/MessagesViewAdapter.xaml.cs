using System.Windows.Controls;
using SafePLC.Core;

namespace SafePmt.Application.SafePlcAdapter.ViewAdapters
{
    /// <summary>
    /// Interaction logic for MessagesViewAdapter.xaml
    /// </summary>
    public partial class MessagesViewAdapter : UserControl
    {
        /// <summary>
        /// Shows the latest log line of its view model.
        /// </summary>
        public MessagesViewAdapter()
        {
            InitializeComponent();
        }
    }
}
