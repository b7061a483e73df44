/*
 * Code-behind for a DevExpress window whose constructor only loads its XAML-defined content.
 */
using System.Windows;
using DevExpress.Xpf.Core;


namespace SafePLC.Core.Import
{
	public partial class PrilaVoDialog : DXWindow
	{
		#region ctor

		public PrilaVoDialog()
		{
			InitializeComponent();
		}
		#endregion
	}
}
