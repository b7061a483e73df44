/*
 * Base for commands whose changes form one undo batch. OnPreExecute opens the batch once the base
 * pre-checks pass, and OnPostExecute marks the document dirty on success and closes the batch. An
 * aborted run that recorded entries is rolled back and the redo stack cleared.
 */
namespace SafePLC.Core.Commands
{    
    using SafePLC.Core.UndoFw;

    abstract class UndoBaseCommand : BaseCommand
    {
        /// <summary>
        /// Tracks whether this run opened a batch, so OnPostExecute closes only a batch it began.
        /// </summary>
        private bool _undoStarted;
        /// <summary>
        /// Defaults to true; the align commands set it to false.
        /// </summary>
        private bool _makesDocumentDirty = true;
        
        protected UndoBaseCommand(string undoName)
        {
            UndoName = undoName;
            _undoStarted = false;
        }

        public string UndoName { get; set; }

        protected virtual bool MakesDocumentDirty
        {
            get
            {
                return _makesDocumentDirty;
            }
            set
            {
                _makesDocumentDirty = value;
            }
        }
        
        protected override bool OnPreExecute(object parameter)
        {
            if (!base.OnPreExecute(parameter))
                return false;
            Undo.BeginCommandBatch(UndoName);
            _undoStarted = true;
            return true;
        }

        protected override void OnPostExecute(object parameter, bool isAborted)
        {
            base.OnPostExecute(parameter, isAborted);
            if (!isAborted && this.MakesDocumentDirty)
                 SafePlcApi.Current.Main.Document.IsDocumentDirty = true;

            if (_undoStarted)
            {
                //Undo command might be recorded even if the execution was not successful.
                //If aborted => undo all commands recorded during this command execution
                bool commandsWereRecorded = Undo.EndCommandBatch(UndoName);
                // Both flags are already computed, so the non-short-circuit & acts like &&; an
                // aborted run that recorded two moves has them undone and redo cleared.
                if (isAborted & commandsWereRecorded)
                    UndoRoot.Current.UndoAndClearRedo();

                _undoStarted = false;
            }
        }
    }
}
