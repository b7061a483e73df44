/*
 * Keeps the application-wide undo and redo history as two stacks of ChangeSet objects, reached
 * through the lazily created Current instance. Edits arrive through AddChange, which pushes a
 * pending change set on first use and clears the redo stack. Undo and Redo move one set between
 * the stacks while IsUndoingOrRedoing is true, so the replayed edits are not recorded again.
 * BeginCommandBatch pushes a batch marker, and EndCommandBatch later folds the sets that followed
 * it into that marker, so a batch must be ended before its sets become one undo step.
 */
using SafePLC.Core.Observers;
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace SafePLC.Core.UndoFw
{
	internal class UndoRoot
	{
		private static UndoRoot _current;
		private LimitedStack _undoStack = new LimitedStack();
		private LimitedStack _redoStack = new LimitedStack();
		private bool _isUndoingOrRedoing = false;
		private bool _isUndoEnabled = true;
		/// <summary>
		/// A change set prepared by NewUndoCommand but not yet on the stack. It is pushed only when
		/// a change arrives, so commands that change nothing leave no undo entry.
		/// </summary>
		private ChangeSet _emptyChangeSet;

		public event EventHandler TopOfUndoStackChanged;
		public event EventHandler TopOfRedoStackChanged;

		public static UndoRoot Current
		{
			get
			{
				if (UndoRoot._current == null)
					UndoRoot._current = new UndoRoot();
				return UndoRoot._current;
			}
		}

		public UndoRoot()
		{
			this._undoStack.ChangeCountLimit = 50000;
			this._redoStack.ChangeCountLimit = 50000;
		}

		public IEnumerable<ChangeSet> UndoStack
		{
			get
			{
				return (IEnumerable<ChangeSet>)this._undoStack.Content;
			}
		}

		public IEnumerable<ChangeSet> RedoStack
		{
			get
			{
				return (IEnumerable<ChangeSet>)this._redoStack.Content;
			}
		}

		public ChangeSet UndoStackTop
		{
			get
			{
				return this._undoStack.Top;
			}
		}

		public bool IsUndoingOrRedoing
		{
			get
			{
				return this._isUndoingOrRedoing;
			}
		}

		public bool CanUndo
		{
			get
			{
				return this._undoStack.Top != null;
			}
		}

		public bool CanRedo
		{
			get
			{
				return this._redoStack.Top != null;
			}
		}

		public bool IsUndoEnabled
		{
			get
			{
				return this._isUndoEnabled;
			}
			set
			{
				this._isUndoEnabled = value;
			}
		}

		public string UndoChangeCount
		{
			get
			{
				return this._undoStack.ChangeCount.ToString((IFormatProvider)CultureInfo.InvariantCulture);
			}
		}

		public string RedoChangeCount
		{
			get
			{
				return this._redoStack.ChangeCount.ToString((IFormatProvider)CultureInfo.InvariantCulture);
			}
		}

		public void NewUndoCommand(string commandName)
		{
			// A pending set flagged as a batch is pushed before being replaced so it is not lost.
			if (this._emptyChangeSet != null && this._emptyChangeSet.IsCommandBatch)
			{
				this._undoStack.Push(this._emptyChangeSet);
				this.OnTopOfUndoStackChanged();
			}
			this._emptyChangeSet = new ChangeSet(commandName, false);
		}

		public void BeginCommandBatch(string commandBatchName)
		{
			if (this._emptyChangeSet != null && this._emptyChangeSet.IsCommandBatch)
				this._undoStack.Push(this._emptyChangeSet);
			this._undoStack.Push(new ChangeSet(commandBatchName, true));
			this._emptyChangeSet = (ChangeSet)null;
			this.OnTopOfUndoStackChanged();
		}

		public bool EndCommandBatch(string commandBatchName = null)
		{
			VisualUpdateDispatcher.Singleton.RaiseEvent(null, VisualUpdateDispatcher.EventPostExecute);
			if (this._emptyChangeSet != null && this._emptyChangeSet.IsCommandBatch)
			{
				this._emptyChangeSet = (ChangeSet)null;
				return false;
			}
			this._emptyChangeSet = (ChangeSet)null;
			List<ChangeSet> changeSets = new List<ChangeSet>();
			bool batchFound = false;
			// Pops ordinary sets until the batch marker is on top; the marker itself stays on the
			// stack.
			while (!batchFound && this.UndoStackTop != null)
			{
				if (this.UndoStackTop.IsCommandBatch)
				{
					batchFound = true;
				}
				else
				{
					changeSets.Add(this._undoStack.Pop());
				}
			}
			// Restores chronological order, oldest first, before merging.
			changeSets.Reverse();
			if (batchFound)
			{
				foreach (ChangeSet undoChange in changeSets)
					this.UndoStackTop.MergeChangeSet(undoChange);
				this.UndoStackTop.IsCommandBatch = false;
				// A batch whose changes all cancelled is removed and reported with false.
				if (this.UndoStackTop.Empty)
				{
					this._undoStack.Pop();
					this._emptyChangeSet = (ChangeSet)null;
					this.OnTopOfUndoStackChanged();
					return false;
				}
			}
			else if (changeSets.Count != 0)
			{
				// Without a marker, the popped sets are pushed back in their original order,
				// leaving the stack as it was.
				foreach (ChangeSet undoChange in changeSets)
					this._undoStack.Push(undoChange);
			}
			this.OnTopOfUndoStackChanged();
			return true;
		}

		public void Undo()
		{
			if (!this.CanUndo)
				return;
			// Set so that AddChange and the other Add methods ignore property writes made by the
			// replay; the finally clears it even if a change throws.
			this._isUndoingOrRedoing = true;
			try
			{
				ChangeSet changeSet = this._undoStack.Pop();
				changeSet.Undo();
				this._redoStack.Push(changeSet);
			}
			finally
			{
				this._isUndoingOrRedoing = false;
			}
			this.OnTopOfUndoStackChanged();
			this.OnTopOfRedoStackChanged();
		}

		public void Redo()
		{
			if (!this.CanRedo)
				return;
			this._isUndoingOrRedoing = true;
			try
			{
				ChangeSet changeSet = this._redoStack.Pop();
				changeSet.Redo();
				this._undoStack.Push(changeSet);
			}
			finally
			{
				this._isUndoingOrRedoing = false;
			}
			this.OnTopOfUndoStackChanged();
			this.OnTopOfRedoStackChanged();
		}

		public void UndoAndClearRedo()
		{
			this.Undo();
			// Discards the step just undone so it cannot be redone.
			this._redoStack.Clear();
			this._emptyChangeSet = (ChangeSet)null;
			this.OnTopOfRedoStackChanged();
		}

		public void AddChange(object instance, string propertyName, UndoBaseChange undoChange, bool makeDocumentDirty, bool makeCompilationDirty)
		{
			if (this._isUndoingOrRedoing)
				return;
			
			if (!this.IsUndoEnabled)
				return;
		
			// Starts a pending set named "Selection" when there is nothing to record into.
			if(this.UndoStackTop == null && this._emptyChangeSet == null)
			{
				this.NewUndoCommand("Selection");
			}
			
			if (this._emptyChangeSet != null)
			{
				// An empty, non-batch set on top is replaced rather than left as an empty undo
				// step.
				if (this.UndoStackTop != null && this.UndoStackTop.Empty && !this.UndoStackTop.IsCommandBatch)
					this._undoStack.Pop();
				this._undoStack.Push(this._emptyChangeSet);
				this._emptyChangeSet = (ChangeSet)null;
				this.OnTopOfUndoStackChanged();
			}
			// If the change was not kept and the set is empty, the set goes back to pending so the
			// next change can reuse it.
			if (!this.UndoStackTop.AddChange(instance, propertyName, undoChange, makeDocumentDirty, makeCompilationDirty) && this.UndoStackTop.Empty)
			{
				this._emptyChangeSet = this._undoStack.Pop();
				this.OnTopOfUndoStackChanged();
			}
			// Any recorded change invalidates the redo history.
			if (this._redoStack.Top == null)
				return;
			this._redoStack.Clear();
			this.OnTopOfRedoStackChanged();
		}

		public void Clear()
		{
			if (this._isUndoingOrRedoing)
				throw new InvalidOperationException("Unable to clear the undo history because the system is collecting a batch of changes, or is in the process of undoing / redoing a change.");
			this._undoStack.Clear();
			this._redoStack.Clear();
			this._emptyChangeSet = (ChangeSet)null;
			this.OnTopOfUndoStackChanged();
			this.OnTopOfRedoStackChanged();
		}

		public void AddRaisePropertyChange(object instance, string propertyName)
		{
			if (this.IsUndoingOrRedoing)
				return;
			
			if (!this.IsUndoEnabled)
				return;
			
			// With an empty undo stack the note is dropped, even when a pending set exists.
			if (this.UndoStackTop == null)
				return;
	
			this.UndoStackTop.RaisePropertyChangedEventNotes.Add(new RaisePropertyChangedEventNote(instance, propertyName));
		}

		public void AddRaiseObservableCollectionChanged(object instance)
		{
			if (this.IsUndoingOrRedoing)
				return;
			
			if (!this.IsUndoEnabled)
				return;
			
			if (this.UndoStackTop == null)
				return;
			
			this.UndoStackTop.RaiseObservableCollectionChanged.Add(instance);
		}

		private void OnTopOfUndoStackChanged()
		{
			if (this.TopOfUndoStackChanged != null)
				this.TopOfUndoStackChanged((object)this, EventArgs.Empty);
		}

		private void OnTopOfRedoStackChanged()
		{
			if (this.TopOfRedoStackChanged != null)
				this.TopOfRedoStackChanged((object)this, EventArgs.Empty);
		}
	}
}
