/*
 * Code-behind for the scheme view. When a drag enters a sheet's tab, that sheet is brought into
 * view, so a dragged item can reach a sheet that is not on screen.
 */
using System.Windows;
using System.Windows.Controls;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.MVVM.View
{
    /// <summary>
    /// Interaction logic for SchemeV.xaml
    /// </summary>
    public partial class SchemeV : UserControl
    {
        public SchemeV()
        {
            InitializeComponent();
        }

        private void TabItem_DragEnter(object sender, DragEventArgs e)
        {
            if (sender is ContentControl senButton)
            {
                var vm = senButton.DataContext;
                // Other data contexts are ignored, and the event is left unhandled so the drag
                // goes on.
                if (vm is SheetVM sheetVm)
                {
                    sheetVm.BringToView();
                }
            }
        }
    }
}
