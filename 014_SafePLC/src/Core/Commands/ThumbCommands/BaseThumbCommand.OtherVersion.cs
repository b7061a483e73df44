using System;

namespace SafePLC.Core.Commands.ThumbCommands
{
    /// <summary>
    ///     Base for commands with additional abort parameter on postextecution
    /// </summary>
    internal class BaseThumbCommand : UndoBaseCommand
    {
        private object _draggedElementVm;

        protected BaseThumbCommand(string undoName) : base(undoName)
        {
        }

        /// <summary>
        /// Write-once per drag: assigning a value while one is held throws NotSupportedException.
        /// Completed clears it, so every drag must end before the next one sets it.
        /// </summary>
        public object DraggedElementVm
        {
            get => _draggedElementVm;

            set
            {
                if (_draggedElementVm == null)
                    _draggedElementVm = value;
                else
                    throw new NotSupportedException("DraggedElementVm is already set to a value --> drag is in progress!");
            }
        }

        /// <summary>
        ///     Used by componentUndoService
        /// </summary>
        public void Start()
        {
            // Start, Delta and Completed map a drag onto the pre-execute, execute and post-execute
            // phases; start and completion pass a null parameter.
            OnPreExecute(null);
        }

        /// <summary>
        ///     Used by componentUndoService
        /// </summary>
        /// <param name="parameter"></param>
        public bool Delta(object parameter)
        {
            return OnExecute(parameter);
        }

        /// <summary>
        ///     Used by componentUndoService
        /// </summary>
        /// <param name="isAborted"></param>
        public void Completed(bool isAborted)
        {
            OnPostExecute(null, isAborted);
        }

        /// <summary>
        /// Does nothing by default; a derived class supplies the per-step work.
        /// </summary>
        protected override bool OnExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        ///     For internal stuff only!
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="isAborted"></param>
        protected override void OnPostExecute(object parameter, bool isAborted)
        {
            // Released on both normal completion and abort.
            _draggedElementVm = null;
            base.OnPostExecute(parameter, isAborted);
        }
    }
}
