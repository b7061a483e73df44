/*
 * Copies or cuts the active sheet's selected elements through the clipboard. Copy just places the
 * selection on the clipboard. Cut does the same, then disables the selected canvas items and waits
 * for the next clipboard change. If that change carries the cut-paste format, RealCutCommand
 * deletes every disabled canvas item as an undoable step; otherwise the items are re-enabled. The
 * disabled state is the only link between the cut, the clipboard handler and the delete.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.Core.Commands
{
	/// <summary>
	/// Common base for copy and cut; the flag passed by each subclass tells the clipboard helper
	/// which mode to use.
	/// </summary>
	internal class CopyCutCommand : BaseCommand
	{
		protected bool _isCutMode;

		protected CopyCutCommand(bool isCutMode)
		{
			_isCutMode = isCutMode;
		}

		public override bool CanExecute(object parameter)
		{
			if (!base.CanExecute(parameter))
			{
				return false;
			}

			if (ActiveSheet == null)
			{
				return false;
			}

			// A selection qualifies if some element has a logical element, or failing that if some
			// element is a text item; a selection of only plain visuals without either leaves the
			// command disabled.
			if (!ActiveSheet.SelectedVisualElements.Any(obj => obj.LogicalElementVM != null))
			{
				if (!ActiveSheet.SelectedVisualElements.Any(obj => obj is VisualTextItemVM))
				{
					return false;
				}
			}

			return true;
		}

		protected override bool OnExecute(object parameter)
		{
			var helper = new ClipboardHelper { ActiveSheet = ActiveSheet };
			helper.SelSet.AddRange(ActiveSheet.SelectedVisualElements);
			// Only an explicit false counts as failure and clears the clipboard for the document;
			// null and true both report success.
			bool? retVal = helper.SetToClipboard(_isCutMode);
			if (retVal == false)
			{
				ClipboardHelper.ResetClipboard(ActiveDocument);
				return false;
			}

			return true;
		}
	}

	internal class CopyCommand : CopyCutCommand
	{
		public CopyCommand()
			: base(false)
		{
			this.Gesture = new KeyGesture(Key.C, ModifierKeys.Control, LocalizationMgr.GetString("IDS_Key_Ctrl", true) + "+C");
		}
	}

	internal class CutCommand : CopyCutCommand
	{
		public CutCommand()
			: base(true)
		{
			this.Gesture = new KeyGesture(Key.X, ModifierKeys.Control, LocalizationMgr.GetString("IDS_Key_Ctrl", true) + "+X");
		}

		public override bool CanExecute(object parameter)
		{
			if (!base.CanExecute(parameter))
			{
				return false;
			}

			if (!ActiveSheet.CanWrite)
			{
				return false;
			}

			return true;
		}

		protected override bool OnExecute(object parameter)
		{
			base.OnExecute(parameter);
			// Disabled items mark the pending cut; both the clipboard handler and RealCutCommand
			// find them by this flag alone.
			ActiveSheet.SelectedVisualElements.OfType<VisualCanvasItemVM>().ToList().ForEach(obj => obj.IsEnabled = false);

			// The subscription lasts for one change only, because the handler removes itself on
			// the first notification.
			ClipboardUtilities.ClipboardMonitor.Current.ClipboardChanged += OnClipboardChanged;
			ClipboardUtilities.ClipboardMonitor.Current.IsRegistered = true;
			return true;
		}

		private void OnClipboardChanged(object sender, EventArgs e)
		{
			// Any clipboard change settles the pending cut: the paste marker means the items were
			// pasted and must go, anything else cancels the cut.
			bool clipboardHasPasteInfo = Clipboard.ContainsData(ClipboardHelper.CutPastedCBFormat);
			ClipboardUtilities.ClipboardMonitor.Current.ClipboardChanged -= OnClipboardChanged;
			ClipboardUtilities.ClipboardMonitor.Current.IsRegistered = false;
			if (clipboardHasPasteInfo)
			{
				//The cut items were pasted - delete them with an undoable command
				var realCutCommand = new RealCutCommand();
				realCutCommand.Execute(null);
			}
			else
			{
				var x = new System.Collections.Generic.List<ObjectVM>();
				// The search covers the whole document, so disabled items are restored even if
				// another sheet is now active.
				ActiveDocument.GetAllDescendants(x, obj => (obj is VisualCanvasItemVM) && !(obj as VisualCanvasItemVM).IsEnabled);
				x.OfType<VisualCanvasItemVM>().ToList().ForEach(obj => obj.IsEnabled = true);
			}
		}
	}

	internal class RealCutCommand : UndoBaseCommand
	{
		public RealCutCommand() : base("IDS_Undo_Cut_Items") { }

		protected override bool OnExecute(object parameter)
		{
			var x = new System.Collections.Generic.List<ObjectVM>();
			// Every disabled canvas item in the document is deleted, not only those of the active
			// sheet.
			ActiveDocument.GetAllDescendants(x, obj => (obj is VisualCanvasItemVM) && !(obj as VisualCanvasItemVM).IsEnabled);
			x.ForEach(obj => obj.DoDelete());
			return true;
		}
	}
}
