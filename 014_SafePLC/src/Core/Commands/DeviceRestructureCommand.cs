/*
 * Restructures every selected logical device. It then asks the visual update dispatcher to skip
 * the logical update pass and force a re-arrange so the editor shows the new layout.
 * LogicalDeviceVM is the only selection type registered as supported.
 */
using System.Linq;
using SafePLC.Core.Arranger;
using SafePLC.Core.Observers;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.Core.Commands
{
    internal class DeviceRestructureCommand : BaseSelCommand
    {
        #region constructor

        internal DeviceRestructureCommand()
            : base("Restructure Device")
        {
            SupportedSelections.Add(typeof(LogicalDeviceVM));
        }

        #endregion

        #region overrides

        /// <summary>Activation code.</summary>
        /// <param name="parameter">Object to activate with.</param>
        /// <returns>True if allowed to execute.</returns>
        protected override bool OnExecute(object parameter)
        {
            // ToList takes a copy of the filtered selection, so the loop walks a fixed list while
            // each device is restructured.
            SelSet.OfType<LogicalDeviceVM>().ToList().ForEach(obj => DeviceRestructure.RestructureDevice(obj));
            VisualUpdateDispatcher.Singleton.RaiseEvent(null, VisualUpdateDispatcher.EventSkipLogicalUpdate);
            VisualUpdateDispatcher.Singleton.RaiseEvent(null, VisualUpdateDispatcher.EventForceArrange);
            return true;
        }

        #endregion
    }
}
