/*
 * DevExpress window that hosts dialogs and carries a Prism dialog result through the IDialogWindow
 * Result property.
 */
using System.Windows;
using DevExpress.Xpf.Core;
using Prism.Services.Dialogs;

namespace SafePLC.Common.Gui.Interactions
{
    /// <summary>
    /// Interaction logic for DialogWindow.xaml
    /// </summary>
    public partial class DialogWindow : DXWindow, IDialogWindow
    {
        #region Constructors
        public DialogWindow()
        {
            InitializeComponent();
        }

        public IDialogResult Result { get; set; }

        #endregion
    }
}
