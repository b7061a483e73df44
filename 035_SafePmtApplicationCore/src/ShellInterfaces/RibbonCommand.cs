/*
 * Settable data object for one ribbon entry: key, title, small and large images, the command it
 * runs, where it goes and its style.
 */
namespace SafePmt.Application.Core.ShellInterfaces
{
	using System.Windows.Input;
	using System.Windows.Media;

	public class RibbonCommand : IRibbonCommand
	{
		public string Key { get; set; }
		public string Title { get; set; }
		public ImageSource Glyph { get; set; }
		public ImageSource LargeGlyph { get; set; }
		public ICommand Command { get; set; }
		public IRibbonCommandTargetPlace TargetPlace { get; set; }
		public RibbonCommandStyle CommandStyle { get; set; }
	}
}
