using System.Windows;

namespace SafePmt.Application.Views
{
    /// <summary>
    /// The shell: ribbon, browser, documents and messages, each a region filled by the modules.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
