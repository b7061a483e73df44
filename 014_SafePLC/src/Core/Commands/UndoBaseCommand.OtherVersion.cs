using SafePLC.Core.UndoFw;

namespace SafePLC.Core.Commands
{
    /// <summary>
    /// Base command class for commands that use undo batch processing.
    /// </summary>
    internal abstract class UndoBaseCommand : BaseCommand
    {
        #region Members (_undoStarted, _makesDocumentDirty)
        private bool _undoStarted;
        private bool _makesDocumentDirty = true;
        #endregion

        #region Constructors
        protected UndoBaseCommand(string undoName)
        {
            UndoName = undoName;
            _undoStarted = false;
        }
        #endregion

        #region Properties (UndoName, MakesDocumentDirty)

        public string UndoName { get; set; }

        /// <summary>
        /// Determines whether execution of this command makes document dirty or not.
        /// </summary>
        protected virtual bool MakesDocumentDirty
        {
            get { return _makesDocumentDirty; }
            set { _makesDocumentDirty = value; }
        }
        #endregion

        #region Methods (OnPreExecute, OnPostExecute)

        /// <summary>
        /// The batch opens only after base pre-execution succeeds. The flag makes post-execute
        /// close exactly what was opened.
        /// </summary>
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

            // set whether the command affect document that should be saved
            if (!isAborted && MakesDocumentDirty)
                SafePlcApi.Current.Main.Document.IsDocumentDirty = true;

            // If the batch recorded entries and the command was aborted, they are undone and redo
            // is cleared, so nothing of the command remains.
            if (_undoStarted)
            {
                var batchWasUsed = Undo.EndCommandBatch(UndoName);

                // Invoke clear redo stack if the command which adding undo entries is stopped (e.g. aborted)
                if (isAborted && batchWasUsed) UndoRoot.Current.UndoAndClearRedo();

                _undoStarted = false;
            }
        }
        #endregion
    }
}
