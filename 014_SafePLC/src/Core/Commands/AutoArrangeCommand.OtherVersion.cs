/*
 * Toggles the shared IsAutoArrange flag on MainVM.Singleton as an undoable step named
 * IDS_Undo_Toggle_Autoarrange. It is enabled only when the base checks pass and the active sheet's
 * scheme is Terminal or Wiring.
 */
using SafePLC.MVVM.Model;

namespace SafePLC.Core.Commands
{
    internal class AutoArrangeCommand : UndoBaseCommand
    {
        public AutoArrangeCommand()
            : base("IDS_Undo_Toggle_Autoarrange") {}

        public override bool CanExecute(object parameter)
        {
            if (!base.CanExecute(parameter)) return false;

            //if no Document is active it doesn't make sense to enable autoarrange
            if (ActiveSheet == null) return false;

            if (ActiveSheet.SchemeType != SchemeTypeM.Terminal
                && ActiveSheet.SchemeType != SchemeTypeM.Wiring)
                return false;

            return true;
        }

        protected override bool OnExecute(object parameter)
        {
            // Flips the current value, so running the command twice restores the original setting.
            MVVM.ViewModel.MainVM.Singleton.IsAutoArrange = !MVVM.ViewModel.MainVM.Singleton.IsAutoArrange;
            return true;
        }
    }
}
