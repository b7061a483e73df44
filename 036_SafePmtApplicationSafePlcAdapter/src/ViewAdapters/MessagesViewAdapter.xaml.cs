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
        /// The view has no content of its own.
        /// </summary>
        public MessagesViewAdapter()
        {
            InitializeComponent();
        }
    }
}
