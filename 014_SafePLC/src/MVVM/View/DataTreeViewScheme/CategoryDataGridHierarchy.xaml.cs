/*
 * Code-behind for the hierarchy control; its constructor only loads the XAML markup.
 */
using System.Windows.Controls;

namespace SafePLC.MVVM.View.DataTreeViewScheme
{
    public partial class CategoryDataGridHierarchy : UserControl
    {
        public CategoryDataGridHierarchy()
        {
            InitializeComponent();
        }
    }
}
