/*
 * Base for drag-driven undo commands that a caller steps through Start, then Delta for each
 * movement, then Completed. These map to pre-execute, execute and post-execute, with a null
 * parameter where none is given. DraggedElementVm accepts a value only while it is empty and is
 * cleared on completion, so a second set before Completed throws NotSupportedException.
 */
namespace SafePLC.Core.Commands.ThumbCommands
{
    using System;

    class BaseThumbCommand : UndoBaseCommand
    {
        private object _draggedElementVm = null;

        protected BaseThumbCommand(string undoName)
            : base(undoName)
        { }

        public object DraggedElementVm
        {
            get
            {
                return _draggedElementVm;
            }
            set
            {
                if (_draggedElementVm == null)
                    _draggedElementVm = value;
                else
                    throw new NotSupportedException("DraggedElementVm is already set to a value --> drag is in progress!");
            }
        }

        public void Start()
        {
            OnPreExecute(null);
        }

        public bool Delta(object parameter)
        {
            return OnExecute(parameter);
        }

        public void Completed(bool isAborted)
        {
            OnPostExecute(null, isAborted);
        }
        
        /// <summary>
        /// The default movement step does nothing and reports success.
        /// </summary>
        protected override bool OnExecute(object parameter)
        {
            return true;
        }

        protected override void OnPostExecute(object parameter, bool isAborted)
        {
            _draggedElementVm = null;
            base.OnPostExecute(parameter, isAborted);
        }
    }
}
