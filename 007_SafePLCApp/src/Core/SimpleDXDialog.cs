/*
 * Implements the base dialog's message box hook with a DevExpress message box owned by the
 * application's main window.
 */
using DevExpress.Xpf.Core;
using SafePLC.Core;
using System.Windows;

namespace SafePLCApp.Core
{
    class SimpleDXDialog : BaseSimpleDialog
    {
        protected override MessageBoxResult DoShowMessageBoxInternal(string message, string title, MessageBoxButton button, MessageBoxImage icon)
        {
            return DXMessageBox.Show(Application.Current.MainWindow, message, title, button, icon);
        }
    }
}
