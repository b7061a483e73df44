/*
 * Keeps one shared slot for the command that is currently running, so any code can flag that
 * command as aborted through the static SetAborted without holding a reference to it.
 */
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document;
using System.Windows;
using System.Windows.Forms;

namespace SafePLC.Core.Commands
{
	class ActiveCommand
	{
		private static ActiveCommand _singleton = new ActiveCommand();
		private BaseCommand _activeCmd = null;

		protected ActiveCommand() { }


		public static ActiveCommand Singleton { get { return _singleton; } }

		public BaseCommand RunningCommand { get { return _activeCmd; } set { _activeCmd = value; } }


		public static void SetAborted()
		{
			// With no running command stored, SetAborted does nothing.
			if (ActiveCommand.Singleton.RunningCommand != null)
			{
				ActiveCommand.Singleton.RunningCommand.IsAborted = true;
			}
		}
	}
}
