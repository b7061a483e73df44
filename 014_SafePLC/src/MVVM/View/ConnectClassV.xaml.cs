using System.Windows.Controls;

namespace SafePLC.MVVM.View
{
    /// <summary>
    /// Interaction logic for ConnectClassV.xaml
    /// </summary>
    public partial class ConnectClassV : UserControl
    {
        /// <summary>
        /// Shows the connection settings, and DocumentPropertiesV finds its expander by this
        /// content type.
        /// </summary>
        public ConnectClassV()
        {
            InitializeComponent();
        }
    }
}
