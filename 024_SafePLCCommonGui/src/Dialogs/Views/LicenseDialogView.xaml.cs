using System.Windows.Controls;

namespace SafePLC.Common.Gui.Dialogs.Views
{
    /// <summary>
    /// The view a DevExpress dialog service shows for LicenseDialogViewModel (its ViewTemplate).
    /// </summary>
    public partial class LicenseDialogView : UserControl
    {
        public LicenseDialogView()
        {
            InitializeComponent();
        }
    }
}
