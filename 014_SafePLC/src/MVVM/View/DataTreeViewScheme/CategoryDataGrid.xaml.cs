using SafePLC.MVVM.View.DataTreeViewScheme.Behaviors;
using System.Windows;
using System.Windows.Controls;
using SafePLC.MVVM.Model.ByteMapping;
using SafePLC.MVVM.ModelBehavior.ByteMapping;
using SafePLC.MVVM.Model.ByteArrayScheme;
using SafePLC.MVVM.ViewModel.ByteMapping;

namespace SafePLC.MVVM.View.DataTreeViewScheme
{
    public partial class CategoryDataGrid : UserControl
    {
        /// <summary>
        /// Hosts a DataGrid whose property group binding comes from the behavior attached in its
        /// XAML.
        /// </summary>
        public CategoryDataGrid()
        {
            InitializeComponent();
        }
    }
}
