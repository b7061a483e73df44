/*
 * Code-behind whose constructor only loads this control's layout and bindings from its XAML.
 */
using SafePLC.MVVM.View.DataTreeViewScheme.Behaviors;
using System.Windows;
using System.Windows.Controls;

namespace SafePLC.MVVM.View.DataTreeViewScheme
{
    public partial class CategoryDataGrid : UserControl
    {
        public CategoryDataGrid()
        {
            InitializeComponent();
        }
    }
}
