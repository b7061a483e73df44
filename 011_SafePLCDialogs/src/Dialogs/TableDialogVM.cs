/*
 * Base view model for table dialogs. It exposes add and remove commands for rows and columns whose
 * execute and can-execute checks forward to overridable hooks; by default the hooks allow
 * everything and do nothing.
 */
using System.Windows.Controls;
using SafePLCBase.Core.RelayCommands;

namespace SafePLCDialogs.Dialogs
{
    public abstract class TableDialogVM : BaseDialogVM
    {
        public SafePlcRelayCommand AddRowCommand { get; private set; }
        public SafePlcRelayCommand RemoveRowCommand { get; private set; }
        public SafePlcRelayCommand AddColumnCommand { get; private set; }
        public SafePlcRelayCommand RemoveColumnCommand { get; private set; }

        protected TableDialogVM()
        {
            // Each command is built once here and has a private setter, so derived classes change
            // behavior only by overriding the hooks, not by replacing the commands.
            AddRowCommand = new SafePlcRelayCommand(AddRowExecute, CanAddRowExecute);
            RemoveRowCommand = new SafePlcRelayCommand(RemoveRowExecute, CanRemoveRowExecute);
            AddColumnCommand = new SafePlcRelayCommand(AddColumnExecute, CanAddColumnExecute);
            RemoveColumnCommand = new SafePlcRelayCommand(RemoveColumnExecute, CanRemoveColumnExecute);
        }

        /// <summary>
        /// Default hooks: always enabled, and the matching action hooks below are empty.
        /// </summary>
        protected virtual bool CanAddRow() => true;

        protected virtual bool CanAddColumn() => true;

        protected virtual bool CanRemoveRow() => true;

        protected virtual bool CanRemoveColumn() => true;

        protected virtual void AddRow() { }

        protected virtual void AddColumn() { }

        protected virtual void RemoveRow() { }

        protected virtual void RemoveColumn() { }

        private bool CanAddRowExecute() => CanAddRow();

        private bool CanAddColumnExecute() => CanAddColumn();

        private bool CanRemoveRowExecute() => CanRemoveRow();

        private bool CanRemoveColumnExecute() => CanRemoveColumn();

        private void AddRowExecute() => AddRow();

        private void AddColumnExecute() => AddColumn();

        private void RemoveRowExecute() => RemoveRow();

        private void RemoveColumnExecute() => RemoveColumn();
    }
}
