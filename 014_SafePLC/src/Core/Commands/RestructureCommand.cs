/*
 * Rearranges, as one undoable step, the devices under the logical element that owns the active
 * sheet. It is offered only on terminal or wiring sheets whose owner has logical descendants.
 * Execution clears the selection, restructures each logical device among the owner and its
 * descendants, and arranges the whole list compactly onto the sheet. Visual updates stay suspended
 * during arranging, and the two dispatcher events raised afterwards follow on from that
 * arrangement.
 */
using System.Linq;
using SafePLC.Core.Arranger;
using SafePLC.Core.Observers;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.Core.Commands
{
    internal class RestructureCommand : UndoBaseCommand
    {
        #region Constructor      
        public RestructureCommand()
            : base("IDS_Undo_Rearrage_Document")
        {
        }
        #endregion

        #region Overrides        
        public override bool CanExecute(object parameter)
        {
            if (!base.CanExecute(parameter))
                return false;

            if (ActiveSheet == null)
                return false;

            if (ActiveSheet.SchemeType != SchemeTypeM.Terminal && ActiveSheet.SchemeType != SchemeTypeM.Wiring)
                return false;

            var logVM = (LogicalElementVM)ActiveSheet.Owner;
            if (logVM == null)
                return false;

            if (!logVM.GetAllDescendantsAs<LogicalElementVM>().Any())
                return false;

            return true;
        }

        protected override bool OnExecute(object parameter)
        {
            ActiveDocument.ClearSelSet();

            var logVM = (LogicalElementVM)ActiveSheet.Owner;
            var logVmList = logVM.GetAllDescendantsAs<LogicalElementVM>().ToList();
            // The owner is placed first, so it is both restructured when it is a device and handed
            // to the arranger ahead of its descendants.
            logVmList.Insert(0, logVM);

            logVmList.OfType<LogicalDeviceVM>().ToList().ForEach(obj => DeviceRestructure.RestructureDevice(obj));

            // The suspender is disposed right after arranging, so the events below are raised only
            // once suspension has ended.
            using (new VisualItemUpdtSuspender())
                DeviceRestructure.CompressedArrangeDevToSheet(ActiveSheet, logVmList);

            VisualUpdateDispatcher.Singleton.RaiseEvent(null, VisualUpdateDispatcher.EventSkipLogicalUpdate);
            VisualUpdateDispatcher.Singleton.RaiseEvent(null, VisualUpdateDispatcher.EventForceArrange);

            return true;
        }
        #endregion
    }
}
