/*
 * Plain settable menu item: a title, the command it runs and the name of the parent it sits under.
 */
namespace SafePmt.Application.Core.ShellMenu
{
	using Prism.Commands;
	using Prism.Modularity;
	using ShellInterfaces;
	using SafePlc.Common.Localization.Manager;
	using System.Windows.Input;
 

	internal class ShellMenuItem: IMenuItem
	{
		#region Public Properties
		public string Parent { get; set; }
		
		public string Title { get; set; }
		
		public ICommand Command { get; set; }
		#endregion
	}
}
