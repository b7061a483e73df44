/*
 * Shows BaseSimpleDialog's message boxes through MessageBox.Show, with the application's main
 * window as owner.
 */
using System.Windows;
using SafePLCBase.Utils;

namespace SafePLC.Core
{
	internal class SimpleDialog : BaseSimpleDialog
	{
		protected override MessageBoxResult DoShowMessageBoxInternal(string message, string title, MessageBoxButton button, MessageBoxImage icon)
		{
			return MessageBox.Show(Application.Current.MainWindow, message, title, button, icon);
		}
	}
}
