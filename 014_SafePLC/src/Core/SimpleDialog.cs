namespace SafePLC.Core
{
	using System.Windows;

	/// <summary>
	/// standard simple dialog implementation
	/// </summary>
	internal class SimpleDialog : BaseSimpleDialog
	{
		/// <summary>
		/// Internal method to open the messagebox.
		/// </summary>
		/// <param name="message">The message to show.</param>
		/// <param name="title">The title of the message box.</param>
		/// <param name="button">One of the enum <see cref="MessageBoxButton"/> values that specifies which button or buttons to display.</param>
		/// <param name="icon">One of the enum <see cref="MessageBoxImage"/> values that specifies the icon to display.</param>
		/// <returns>The result of the dialog.</returns>
		protected override MessageBoxResult DoShowMessageBoxInternal(string message, string title, MessageBoxButton button, MessageBoxImage icon)
		{
			// Using the main window as owner keeps the message box modal to the application and on
			// top of it.
			return MessageBox.Show(Application.Current.MainWindow, message, title, button, icon);
		}
	}
}
