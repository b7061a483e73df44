using System.Windows.Controls;

namespace SafePmt.Application.Views.Settings
{
    /// <summary>
    /// The settings dialog of the Settings button.
    /// </summary>
    public partial class SettingsView : UserControl
    {
        public SettingsView()
        {
            InitializeComponent();
        }
    }
}
