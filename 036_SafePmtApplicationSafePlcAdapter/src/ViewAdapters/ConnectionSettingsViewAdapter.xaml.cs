using System.Windows.Controls;

namespace SafePmt.Application.SafePlcAdapter.ViewAdapters
{
    /// <summary>
    /// The dialog of the Connection settings button, over ConnectionSettingsViewAdapterViewModel.
    /// </summary>
    public partial class ConnectionSettingsViewAdapter : UserControl
    {
        public ConnectionSettingsViewAdapter()
        {
            InitializeComponent();
        }
    }
}
