using System.Windows;
using System.Windows.Controls;

namespace SafePmt.Application.Views.Browser
{
    public partial class BrowserView : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML and hands the tree's selection, which cannot be bound,
        /// to the view model; the logic lives in the view model.
        /// </summary>
        public BrowserView()
        {
            this.InitializeComponent();
        }

        private void OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (DataContext is BrowserViewModel viewModel)
            {
                viewModel.SelectedNode = e.NewValue as BrowserViewModelNode;
            }
        }
    }
}
