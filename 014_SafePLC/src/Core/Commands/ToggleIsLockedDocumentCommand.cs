using System.Linq;
using SafePLC.MVVM.ViewModel;

namespace SafePLC.Core.Commands
{
    /// <summary>
    /// Command that toggles the locked state of the active document.
    /// </summary>
    internal class ToggleIsLockedDocumentCommand : BaseCommand
    {
        /// <summary>
        /// Checks whether command can execute.
        /// </summary>
        /// <param name="parameter"> for future extension.</param>
        /// <returns> true if command can be executed.</returns>
        public override bool CanExecute(object parameter)
        {
            if (!base.CanExecute(parameter))
            {
                return false;
            }

            // Locking is blocked while any real master device is connected.
            return MainVM.Singleton.DocVM != null && MainVM.Singleton.DocVM.LogicalTreeVM.RealMasterDevicesVM.All(
                m => !m.DeviceInterfaceVM.IsConnected);
        }

        /// <summary>
        /// Toggles the locked state of the active document.
        /// </summary>
        protected override bool OnExecute(object parameter)
        {
            // A missing document counts as success, so the command still reports that it executed.
            if (MainVM.Singleton.DocVM == null)
            {
                return true;
            }

            MainVM.Singleton.DocVM.IsLocked = !MainVM.Singleton.DocVM.IsLocked;
            return true;
        }
    }
}
