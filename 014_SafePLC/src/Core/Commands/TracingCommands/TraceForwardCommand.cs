/*
 * Starts a forward trace from a sheet element on Alt+Right. The element comes from the parameter,
 * or from the selection when the parameter is the string GlobalKeybinding; the command is enabled
 * only when that element exists and CanBeTraced.
 */
using System.Collections.Generic;
using System.Windows.Input;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.Core.Commands.TracingCommands
{
    class TraceForwardCommand : BaseCommand
    {
        public TraceForwardCommand()
        {
            // Gesture text joins the localized key names with a plus sign.
            Gesture = new KeyGesture(Key.Right, ModifierKeys.Alt, LocalizationMgr.GetString("IDS_Key_Alt", true) + "+" + LocalizationMgr.GetString("IDS_Key_Right", true));
        }

        public override bool CanExecute(object parameter)
        {
            VisualElementVM parameterElem = parameter as VisualElementVM;
            if ((parameterElem == null) && (parameter as string == "GlobalKeybinding"))
            {
                parameterElem = Utils.GetVisEleFromSelectionForTrace();
            }

            return ((parameterElem != null) && parameterElem.CanBeTraced);
        }

        protected override bool OnExecute(object parameter)
        {
            VisualElementVM parameterElem = parameter as VisualElementVM;
            if ((parameterElem == null) && (parameter as string == "GlobalKeybinding"))
            {
                parameterElem = Utils.GetVisEleFromSelectionForTrace();
            }
            if (parameterElem == null)
                return false;

            // OnTraceForward gets a new string list that is cleared after the trace returns;
            // nothing here reads it.
            var traced = new List<string>();
            parameterElem.OnTraceForward(traced);
            traced.Clear();

            return true;
        }
    }
}
