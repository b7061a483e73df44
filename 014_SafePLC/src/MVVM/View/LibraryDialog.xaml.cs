using System.Windows;

namespace SafePLC.MVVM.View
{
    /// <summary>
    /// Interaction logic for LibraryDialogV.xaml
    /// </summary>
    public partial class LibraryDialog : Window
    {
        /// <summary>
        /// Modal window that hosts the component library.
        /// </summary>
        public LibraryDialog()
        {
            InitializeComponent();
        }
    }
}
