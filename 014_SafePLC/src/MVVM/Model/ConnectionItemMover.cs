using SafePLC.Core.UndoFw;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace SafePLC.MVVM.Model
{
    // Abstract baseclass of a handler for moving a connection item
    abstract class ConMoveHandler
    {
        protected ConnectionItemMover _owner;
        /// <summary>
        /// Snap distance in pixels, taken from the line selector thickness resource; 7.0 if the
        /// resource is missing.
        /// </summary>
        protected readonly double _sensitivity;
        protected bool _isPosRecorded;
        protected Point _recordedPos;

        //Constructor
        protected ConMoveHandler(ConnectionItemMover owner = null)
        {
            _owner = owner;
            _sensitivity = (Application.Current.TryFindResource("ConnectionLineSelectorThickness") as double?) ?? 7.0;
        }

        // returns whether the highlight state can be used or changed
        public virtual bool CanHighlight => false;

        // Checks whether the given item can be handled by this mover
        public abstract bool CanHandle(object item);

        // Starts to move the given item
        public abstract void Start(object item);

        // Moves the given item from given position with given delta and return whether to continue movement
        public abstract bool Move(object item, Vector delta, ReadOnlyCollection<ISelectionObj> highlightSet);

        // Stops to move the given item
        public virtual void Finish(object item, bool abort, ReadOnlyCollection<ISelectionObj> highlightSet)
        {
            _isPosRecorded = false;
        }

        // Records the curent position
        public virtual void RecordPos(object item)
        {
            _isPosRecorded = false;
        }

        // Moves the item using the recorded position
        public virtual void MoveUsingRecord(object item)
        {
            // Acts only when a derived handler has set _isPosRecorded; the base RecordPos always
            // clears it.
            if (!_isPosRecorded)
            {
                return;
            }

            // Calculate the delta vector
            Point refPos = _recordedPos;
            // Records the new position first, so the delta is new minus old.
            RecordPos(item);
            Vector delta = _recordedPos - refPos;

            // Move the item
            Move(item, delta, null);
        }
    }

    // Singleton: Class for moving a connection item
    class ConnectionItemMover
    {
        protected static ConnectionItemMover _singleton;
        protected object _item;
        protected SheetVM _sheet;
        protected bool _undoStarted;

        /// <summary>
        /// The first handler whose CanHandle accepts the item wins, so the order of this list sets
        /// the priority.
        /// </summary>
        protected List<ConMoveHandler> _handlers = new List<ConMoveHandler>();

        // Singleton pattern
        protected ConnectionItemMover()
        {
            // Fill handler list
            _handlers.Add(new HVConSegmentMoveHandler());
            _handlers.Add(new HVConPointMoveHandler());
            _handlers.Add(new ScaleItemMoveHandler());
            _handlers.Add(new OffsetSegmentMoveHandler(this));
        }

        // Singletone member
        public static ConnectionItemMover Singleton
        {
            get
            {
                if (_singleton == null)
                {
                    _singleton = new ConnectionItemMover();
                }

                return _singleton;
            }
        }

        // access to the sheetVM
        public SheetVM SheetVM
        {
            get { return _sheet; }
            set { _sheet = value; }
        }

        // Checks whether a move operation is active
        public bool IsMoving => (_item != null);

        // Starts moving the given connection item
        public bool Start(object item, bool primaryCall = true, SheetVM sheet = null)
        {
            // Check for a valid item
            if (item == null)
            {
                return false;
            }

            // Check for handler
            ConMoveHandler handler = GetHandlerOf(item);
            if (handler == null)
            {
                return false;
            }

            // Initialize the Undo/Redo for this event
            if (primaryCall)
            {
                // Only the primary call opens an undo batch, so nested starts do not open a second
                // batch; Finish closes it.
                _undoStarted = true;
                Undo.BeginCommandBatch("IDS_Undo_Move_Connection_Item");
            }
            else
            {
                _undoStarted = false;
            }

            // Adjust internal structures
            _item = item;
            SheetVM = sheet;

            // Invoke handler
            handler.Start(item);

            return true;
        }

        // returns whether the highlight state can be used or changed
        public bool CanHighlight()
        {
            ConMoveHandler handler = GetHandlerOf(_item);
            if (handler == null)
            {
                return false;
            }
            return handler.CanHighlight;
        }

        // Moves the current connection item in the given direction
        public bool Move(Vector delta)
        {
            ConMoveHandler handler = GetHandlerOf(_item);
            if (handler != null)
            {
                return handler.Move(_item, delta, _sheet?.HighlightSet);
            }

            return false;
        }

        // Finished the moving of the current connection item
        public void Finish(bool abort = false)
        {
            ConMoveHandler handler = GetHandlerOf(_item);
            if (handler != null)
            {
                handler.Finish(_item, abort, _sheet?.HighlightSet);
            }

            // Clean up internal data structures
            SheetVM = null;
            // Clearing _item ends IsMoving even when no handler matched.
            _item = null;

            // Finalize the Undo/Redo process
            if (_undoStarted)
            {
                _undoStarted = false;
                Undo.EndCommandBatch("IDS_Undo_Move_Connection_Item");
            }
        }

        // Records the current position
        public void RecordPos()
        {
            ConMoveHandler handler = GetHandlerOf(_item);
            if (handler != null)
            {
                handler.RecordPos(_item);
            }
        }

        // Moves the item using the recorded position
        public void MoveUsingRecord()
        {
            ConMoveHandler handler = GetHandlerOf(_item);
            if (handler != null)
            {
                handler.MoveUsingRecord(_item);
            }
        }

        // Returns the handler for the given item, null if no handler can be used to move the given item
        protected ConMoveHandler GetHandlerOf(object item)
        {
            if (item == null)
            {
                return null;
            }

            return _handlers.FirstOrDefault(obj => obj.CanHandle(item));
        }
    }
}
