/*
 * Each GetWindow call returns a new, empty WPF Window.
 */
using System.Windows;
using SafePLCBase.Interfaces;

namespace SafePLC.Core
{
	internal class WpfWindowProvider : IWindowProvider
	{
		public Window GetWindow()
		{
			return new Window();
		}
	}
}
