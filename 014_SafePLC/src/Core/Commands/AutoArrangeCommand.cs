/*
 * Flips MainVM.Singleton.IsAutoArrange as an undoable step named IDS_Undo_Toggle_Autoarrange. It
 * is enabled only when the base checks pass and the active sheet is a Terminal or Wiring scheme.
 */
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.Model;

namespace SafePLC.Core.Commands
{
    class AutoArrangeCommand : UndoBaseCommand
    {
        #region Constructor

        public AutoArrangeCommand() : base("IDS_Undo_Toggle_Autoarrange")
        {
        }
        #endregion

        #region Overriden Methods

        public override bool CanExecute(object parameter)
        {
            if (!base.CanExecute(parameter))
                return false;

            // With no active sheet there is no scheme type to check, so the command stays
            // disabled.
            if (ActiveSheet == null)
                return false;

            if (ActiveSheet.SchemeType != SchemeTypeM.Terminal && ActiveSheet.SchemeType != SchemeTypeM.Wiring)
                return false;

            return true;
        }

        protected override bool OnExecute(object parameter)
        {
            MainVM.Singleton.IsAutoArrange = !MainVM.Singleton.IsAutoArrange;
            return true;
        }
        #endregion
    }
}
