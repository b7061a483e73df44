/*
 * Supplies the base dialog's message box through the DevExpress message box, owned by the
 * application's main window, and returns the button the user chose.
 */
using DevExpress.Xpf.Core;
using SafePLC.Core;
using System.Windows;

namespace SafePLCApp.Core
{
    class SimpleDXDialog : BaseSimpleDialog
    {
        protected override MessageBoxResult DoShowMessageBoxInternal(string message, string title, MessageBoxButton button,
            MessageBoxImage icon)
        {
            return DXMessageBox.Show(Application.Current.MainWindow, message, title, button, icon);
        }

    }
}
