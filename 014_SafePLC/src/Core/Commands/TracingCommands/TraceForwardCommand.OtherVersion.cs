/*
 * Starts a forward trace from a sheet element and is bound to Alt+Right. The element is the
 * command parameter, or the selection's trace element when the parameter is the string
 * GlobalKeybinding. It must exist and be traceable for the command to be enabled.
 */
using System.Linq;
using System.Windows.Input;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.Core.Commands.TracingCommands
{
    /// <summary>
    ///     safe plc sheet trace forward
    /// </summary>
    internal class TraceForwardCommand : BaseCommand
    {
        public TraceForwardCommand()
        {
            Gesture = new KeyGesture(Key.Right, ModifierKeys.Alt,
                LocalizationMgr.GetString("IDS_Key_Alt", wantSpace: true) + "+" +
                LocalizationMgr.GetString("IDS_Key_Right", wantSpace: true));
        }

        public override bool CanExecute(object parameter)
        {
            var p = parameter as VisualElementVM;
            if (p == null && parameter as string == "GlobalKeybinding")
                p = Utils.GetVisEleFromSelectionForTrace();

            return p != null && p.CanBeTraced;
        }

        protected override bool OnExecute(object parameter)
        {
            var p = parameter as VisualElementVM;
            if (p == null && parameter as string == "GlobalKeybinding")
                p = Utils.GetVisEleFromSelectionForTrace();

            // A TerminalIn with more than one connected element hands the trace to the first
            // connected element of exact type VisualItemVM; if none has that type, p is null and
            // the command returns false.
            if (p != null && p.FilterParameter == "TerminalIn" && p.ConnectedElementsByConnection.Count() > 1)
                p = p.ConnectedElementsByConnection.Find(item => item.GetType() == typeof(VisualItemVM));

            if (p == null) return false;

            p.OnTraceForward();

            return true;
        }
    }
}
