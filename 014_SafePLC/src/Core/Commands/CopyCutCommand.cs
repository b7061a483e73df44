/*
 * Copy and cut commands for the selected visual elements of the active sheet. Both hand the sheet
 * and the selection to ClipboardHelper. Cut also disables the selected canvas items and subscribes
 * once to the clipboard monitor. On the next clipboard change, RealCutCommand deletes every
 * disabled canvas item as one undoable step if the clipboard carries the cut-pasted format;
 * otherwise every disabled canvas item in the document is enabled again.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using SafePLC.Core.ClipboardUtilities;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.Core.Commands
{
    internal class CopyCutCommand : BaseCommand
    {
        #region Constructors

        /// <summary>
        /// protected constructor for both copy and cut
        /// separate constructors for copy and cut
        /// </summary>
        /// <param name="isCutMode"></param>
        protected CopyCutCommand(bool isCutMode)
        {
            _isCutMode = isCutMode;
        }

        #endregion

        #region protected Fields
        /// <summary>
        /// Set only by the constructor and passed to SetToClipboard.
        /// </summary>
        protected bool _isCutMode;

        #endregion

        #region Overrides

        public override bool CanExecute(object parameter)
        {
            if (!base.CanExecute(parameter))
                return false;

            if (ActiveSheet == null)
                return false;

            // The selection must contain an element with a logical element, or else a text item.
            if (!ActiveSheet.SelectedVisualElements.Any(obj => obj.LogicalElementVM != null))
            {
                if (!ActiveSheet.SelectedVisualElements.Any(obj => obj is VisualTextItemVM))
                    return false;
            }

            return true;
        }

        protected override bool OnExecute(object parameter)
        {
            var help = new ClipboardHelper();
            //SheetXXXVM is transferred to ClipboardHelper for proper extraction of LogicalElement
            help.ActiveSheet = ActiveSheet;
            help.SelSet.AddRange(ActiveSheet.SelectedVisualElements);
            
            // When SetToClipboard fails, the clipboard is reset for the document and the command
            // reports failure.
            if (help.SetToClipboard(_isCutMode) == false)
            {
                ClipboardHelper.ResetClipboard(ActiveDocument);
                return false;
            }
            return true;
        }

        #endregion
    }

    internal class CopyCommand : CopyCutCommand
    {
        public CopyCommand() : base(false)
        {
            Gesture = new KeyGesture(Key.C, ModifierKeys.Control, LocalizationMgr.GetString("IDS_Key_Ctrl", true) + "+C");
        }
    }

    internal class CutCommand : CopyCutCommand
    {
        public CutCommand() : base(true)
        {
            Gesture = new KeyGesture(Key.X, ModifierKeys.Control, LocalizationMgr.GetString("IDS_Key_Ctrl", true) + "+X");
        }

        /// <summary>
        /// Cut also requires a writable sheet.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            if (!base.CanExecute(parameter))
                return false;

            if (ActiveSheet.CanWrite == false)
                return false;
            
            return true;
        }

        protected override bool OnExecute(object parameter)
        {
            base.OnExecute(parameter);

            // The disabled items mark what is being cut; they stay on the sheet until the
            // clipboard changes.
            ActiveSheet.SelectedVisualElements.OfType<VisualCanvasItemVM>().ToList()
                .ForEach(obj => obj.IsEnabled = false);

            ClipboardMonitor.Current.ClipboardChanged += OnClipboardChanged;
            ClipboardMonitor.Current.IsRegistered = true;
            
            return true;
        }

        private void OnClipboardChanged(object sender, System.EventArgs e)
        {
            // The format is read before unsubscribing; the handler removes itself, so it reacts to
            // only one clipboard change.
            var isRealCut = System.Windows.Clipboard.ContainsData(ClipboardHelper.CutPastedCBFormat);

            ClipboardMonitor.Current.ClipboardChanged -= OnClipboardChanged;
            ClipboardMonitor.Current.IsRegistered = false;
            
            if (isRealCut)
            {
                var doRCutCmd = new RealCutCommand();
                doRCutCmd.Execute(null);
            }
            else
            {
                // The whole document is searched rather than the earlier selection, so every
                // disabled canvas item is enabled again.
                var toFind = new List<ObjectVM>();
                ActiveDocument.GetAllDescendants(toFind, d => d is VisualCanvasItemVM && !((VisualCanvasItemVM)d).IsEnabled);
                toFind.OfType<VisualCanvasItemVM>().ToList().ForEach(obj => obj.IsEnabled = true);
            }
        }
    }

    internal class RealCutCommand : UndoBaseCommand
    {
        public RealCutCommand() : base("IDS_Undo_Cut_Items") { }

        /// <summary>
        /// Deletes every canvas item that is disabled anywhere in the document, which includes the
        /// items disabled by the cut.
        /// </summary>
        protected override bool OnExecute(object parameter)
        {
            var toFind = new List<ObjectVM>();
            ActiveDocument.GetAllDescendants(toFind, d => d is VisualCanvasItemVM && !((VisualCanvasItemVM)d).IsEnabled);
            toFind.ForEach(obj => obj.DoDelete());
            return true;
        }
    }
}
