/*
 * Code-behind for the status bar view; its constructor only loads the XAML content through
 * InitializeComponent and adds no logic of its own.
 */
using DevExpress.Xpf.Bars;
using System.Windows;
using SafePLC.Core;
using SafePLC.Core.Interfaces;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.MVVM.View
{
    /// <summary>
    /// Interaction logic for StatusBarView
    /// </summary>
    public partial class StatusBarView
    {
        public StatusBarView()
        {
            InitializeComponent();
        }
    }
}
