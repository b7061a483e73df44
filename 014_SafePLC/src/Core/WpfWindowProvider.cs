namespace SafePLC.Core
{
	using SafePLCBase.Interfaces;
	using System.Windows;

	/// <summary>
	/// Generic Window provider class
	/// </summary>
	class WpfWindowProvider : IWindowProvider
	{
		/// <summary>
		/// Returns new window
		/// </summary>
		public Window GetWindow()
		{
			// Each call returns a new, unshown window; the caller sets it up and opens it.
			return new Window();
		}
	}
}
