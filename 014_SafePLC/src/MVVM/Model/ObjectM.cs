using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.Serialization;
using SafePLC.Core;
using SafePLC.Core.UndoFw;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.Model.Document.Export;

namespace SafePLC.MVVM.Model
{
	/// <summary>
	/// Base for all models
	/// </summary>
	[DataContract(IsReference = false)]
	[KnownType(typeof(DocumentM))]
	 [KnownType(typeof(SchemeM))]
	 [KnownType(typeof(SheetM))]
	 [KnownType(typeof(VisualChildItemM))]
	 [KnownType(typeof(VisualItemM))]
	 [KnownType(typeof(Document.VisualTextItemM))]
	 [KnownType(typeof(VisualElementM))]
	 [KnownType(typeof(VisualTitleItemM))]
	 [KnownType(typeof(VisualConnectorM))]
	 [KnownType(typeof(LogicalItemM))]
	 [KnownType(typeof(LogicalDeviceM))]
	 [KnownType(typeof(LogicalTitleM))]
	 [KnownType(typeof(ElementObjectM))]
	 [KnownType(typeof(LogicalTreeM))]
	 [KnownType(typeof(VisualTreeM))]
	 [KnownType(typeof(LogicalConnectorM))]
	 [KnownType(typeof(NetworkM))]
	 [KnownType(typeof(LogicalTerminalInM))]
	 [KnownType(typeof(LogicalTerminalOutM))]
	 [KnownType(typeof(VisualTerminalOutM))]
	 [KnownType(typeof(VisualTerminalInM))]
	 [KnownType(typeof(LogicalGroupM))]
	 [KnownType(typeof(VisualGroupM))]
	 [KnownType(typeof(LogicalGroupInterfaceM))]
	 [KnownType(typeof(ConnectionManagerM))]
	 [KnownType(typeof(Document.Properties.PropertyReferenceM))]
	 [KnownType(typeof(LogicalSDBusGroupM))]
 	 [KnownType(typeof(LogicalEncoderCombItemM))]
	 [KnownType(typeof(ExportElementM))]
	 [KnownType(typeof(ExportTreeM))]
	
	abstract class ObjectM : ICloneableObj
	{
		#region DataMembers

		[DataMember] Guid _id;	// GUID - used for identification of each object.
		/// <summary>
		/// The parent link is serialized with IsReference = false. The parent is therefore written
		/// by value and is not a shared reference.
		/// </summary>
		[DataMember] ObjectM _parentM;	// Owner of this object.
		[DataMember] UndoObservableCollection<ObjectM> _childrenM = new UndoObservableCollection<ObjectM>();	// All owned objects.
		[DataMember] bool _isMovingChildrenAllowed = true;	// Denies or allows changing order of _childrenM collection.
		[DataMember] string _name; // Name of the object. It IS NOT a part of Part Number!!! Part Number is got from LibraryElement.
		[DataMember] bool _isHiddenInBrowserByFilter;   //Filter in projekt browser
		/// <summary>
		/// Not serialized, so after loading this is false until it is set again.
		/// </summary>
		bool _isCreatingFromStoredObject;

		#endregion DataMembers

		protected ObjectM()
		{
			// Each new object gets a fresh GUID. Deserialization does not run this constructor and
			// restores the stored id instead.
			_id = Guid.NewGuid();
		}

		#region Properties

		/// <summary> GUID - used for identification of each object.  </summary>
		public Guid Id
		{
			get { return _id; }
		}

		/// <summary>  Owner of this object. </summary>
		public ObjectM ParentM
		{
			get { return _parentM; }
			set
			{
				if (_parentM == value)
					return;

				// Only the parent link changes here. The parent's ChildrenM is updated separately
				// by AttachChild or RemoveChild.
				Undo.OnChangingField(this, () => _parentM, _parentM, value);
				_parentM = value;
			}
		}

		/// <summary> All owned objects.  </summary>
		public ObservableCollection<ObjectM> ChildrenM
		{
			get { return _childrenM; }
		}

		/// <summary> Name of the object. It IS NOT a part of Part Number!!! Part Number is got from LibraryElement. </summary>
		public string Name
		{
			get { return _name; }
			set
			{
				if (_name == value)
					return;

				Undo.OnChangingField(this, () => _name, _name, value, true, false);
				_name = value;
			}
		}

		/// <summary> Denies or allows changing order of _childrenM collection.  </summary>
		protected bool IsMovingChildrenAllowed
		{
			get { return _isMovingChildrenAllowed; }
			set
			{
				if (_isMovingChildrenAllowed == value)
					return;

				Undo.OnChangingField(this, () => _isMovingChildrenAllowed, _isMovingChildrenAllowed, value);
				_isMovingChildrenAllowed = value;
			}
		}

		/// <summary> IsCreatingFromStoredObject </summary>
		public bool IsCreatingFromStoredObject
		{
			get { return _isCreatingFromStoredObject; }
			set
			{
				if (_isCreatingFromStoredObject == value)
					return;

				Undo.OnChangingField(this, () => _isCreatingFromStoredObject, _isCreatingFromStoredObject, value);
				_isCreatingFromStoredObject = value;

				// Setting the flag cascades through the whole subtree, and each level records its
				// own undo entry.
				foreach (ObjectM descendant in ChildrenM)
				{
				    descendant.IsCreatingFromStoredObject = value;
				}
			}
		}

		/// <summary> IsHiddenInBrowserByFilter </summary>
		public bool IsHiddenInBrowserByFilter
		{
			get { return _isHiddenInBrowserByFilter; }
			set
			{
				if (_isHiddenInBrowserByFilter == value)
					return;

				Undo.OnChangingField(this, () => _isHiddenInBrowserByFilter, _isHiddenInBrowserByFilter, value, true, false);
				_isHiddenInBrowserByFilter = value;
			}
		}

		/// <summary> Document which this object belongs to - either IteratorDocumentM or PsmDocumentM. </summary>
		public DocumentM RootDocument
		{
			get { return GetRoot() as DocumentM; }
		}
		#endregion
		
		#region ICloneable Members
		/// <summary>
		/// Creates copy of this object
		/// </summary>
		public virtual ICloneableObj Clone(CloneMgr mgr)
		{
			var clone = (ObjectM)MemberwiseClone();
			mgr.AddMap(this, clone);

			// A clone must never share its identity with the original, so it gets a new id. It
			// also starts detached until a parent attaches it.
			clone._id = Guid.NewGuid();
			clone._parentM = null;

			// create children copies
			clone._childrenM = new UndoObservableCollection<ObjectM>();
			foreach (ObjectM child in _childrenM)
			{
				ObjectM childClone = (ObjectM) mgr.Clone(child);
				if (childClone != null)
				{
					clone._childrenM.Add(childClone);
					// Children are re-parented to the clone; otherwise they would still point at
					// the original parent.
					childClone.ParentM = clone;
				}
			}

			return clone;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Attaches child at the defined position - child will be on this index in ChildrenM list of its parent - "this"
		/// </summary>
		/// <param name="childM">Child to attach</param>
		/// <param name="index">Where to attach child</param>
		/// <returns>True if was attached, otherwise false</returns>
		public bool AttachChild(ObjectM childM, int? index = null)
		{
			if (childM == null)
				return false;
			if (ChildrenM.Contains(childM))
				return false;

			// Attaching an ancestor or the object itself would create a cycle and make the upward
			// walks loop forever.
			if (IsDescendantOf(childM) || Equals(childM))
				return false;		// prevent cycles

			// check hierarchy
			if (childM.ParentM == null)
				childM.ParentM = this;
			else if (!Equals(childM.ParentM, this))
			{
				childM.ParentM = this;
			}

			// add to this.ChildrenM
			if (index.HasValue)
				ChildrenM.Insert(index.Value, childM);
			else
				ChildrenM.Add(childM);

			return true;
		}

		/// <summary> Removes child from the ChildrenM list of this object. Next step is to set its ParentM to null.</summary>
		public bool RemoveChild(ObjectM childM)
		{
			if (childM == null)
				return false;

			if (!ChildrenM.Contains(childM))
				return false;

			// The child's ParentM is left unchanged; the caller has to clear it.
			return ChildrenM.Remove(childM);
		}

		/// <summary> Changes position of a child from this object index to the newIndex.</summary>
		public void MoveChild(int index, int newIndex)
		{
			// Out-of-range indexes are ignored silently. The move is a remove followed by an
			// insert, so for example moving index 0 to 2 in [a,b,c] gives [b,c,a].
			if (index < 0 || index >= ChildrenM.Count ||
			    newIndex < 0 || newIndex >= ChildrenM.Count)
			{
				return;
			}

			ObjectM item = ChildrenM[index];
			ChildrenM.RemoveAt(index);
			ChildrenM.Insert(newIndex, item);
		}

		/// <summary> Returns true if parameter item is a parent of this or a parent of another descendant.</summary>
		public bool IsDescendantOf(ObjectM item)
		{
			if (item == null)
				return false;

			// Go up the tree starting from this and check if item matches any ancestor.
			for (ObjectM ancestor = this; ancestor.ParentM != null; ancestor = ancestor.ParentM)
			{
				if (Equals(ancestor.ParentM, item))
					return true;
			}
			return false;
		}


		/// <summary> Returns zero-based index of the child object in ChildrenM list.</summary>
		/// <param name="child">Child object</param>
		public int GetIndexOfChild(ObjectM child)
		{
			if (child == null)
				return -1;

			return ChildrenM.IndexOf(child);
		}

		/// <summary> Adds all subnodes of the node to childrenOut list which fulfil match condition.</summary>
		public void GetAllDescendants(IList<ObjectM> childrenOut, Predicate<ObjectM> match)
		{
			if (ChildrenM == null || childrenOut == null)
				return;

			foreach (ObjectM child in ChildrenM)
			{
				if(match(child))
					childrenOut.Add(child);

				// Recursion continues below matching children as well, so nested matches are all
				// collected in depth-first order.
				child.GetAllDescendants(childrenOut, match);
			}
		}

		/// <summary>
		/// Returns all descendants matching predicate and all of its subordinates are not not descendants.
		/// If some descendant matches predicate, its children are no more processed.
		/// </summary>
		/// <param name="predicate"> Predicate used for matching descendant.</param>
		/// <param name="list"> If not null, the result is added to this list.</param>
		public IList<ObjectM> GetAllDescendantsShallow(Predicate<ObjectM> predicate, IList<ObjectM> list = null)
		{
			if (list == null)
				list = new List<ObjectM>();

			if (ChildrenM == null || predicate == null)
				return null;

			foreach (ObjectM child in ChildrenM)
			{
				if (predicate(child))
					list.Add(child);
				else
					child.GetAllDescendantsShallow(predicate, list);
			}
			return list;
		}

		/// <summary> "First ancestor = first parent. <para/>
		/// Recursively accessed parents of this down to the root of the tree containing this until the parent is of the requested type. "</summary>
		/// <typeparam name="T">Ancestor type to find</typeparam>
		/// <param name="orThis">Return also self if matches the requested type</param>
		/// <returns>Requested type ancestor or null</returns>
		public T GetFirstAncestorAs<T>(bool orThis = false) where T : ObjectM
		{
			if (orThis)
			{
				var target = this as T;
				if (target != null)
					return target;
			}

			for (ObjectM ancestor = ParentM; ancestor != null; ancestor = ancestor.ParentM)
			{
				var target = ancestor as T;
				if (target != null)
					return target;
			}
			return null;
		}

		/// <summary> Updates ChildrenM collection according to the NotifyCollectionChangedAction.</summary>
		public void UpdateChildrenCollection(NotifyCollectionChangedAction action,
			IList<ObjectM> newChildren, int newStartingIndex,
			IList<ObjectM> oldChildren, int oldStartingIndex)
		{
			// Forbidden moves throw instead of being ignored, so any view that allows reordering
			// must respect IsMovingChildrenAllowed.
			if (action == NotifyCollectionChangedAction.Move && !IsMovingChildrenAllowed)
				throw new Exception("Moving children for this object is forbidden!" + Name);

			// set hierarchy
			if (newChildren != null)
			{
				foreach (ObjectM child in newChildren)
				{
					if (!Equals(child.ParentM, this))
						child.ParentM = this;
				}
			}

			// update
			CollectionUtils.UpdateListCollection(ChildrenM, action,
				newChildren, newStartingIndex,
				oldChildren, oldStartingIndex);
		}

		/// <summary>  Called after import. This sets references to all library objects used in view and inside properties. </summary>
		/// <returns> False if the model could not be created CorruptedDataException was thrown.</returns>
		public virtual bool SetReferencesToLibraryObjects()
		{
			foreach (ObjectM child in ChildrenM)
			{
				// Stops at the first child that fails; siblings after it are not processed.
				if (!child.SetReferencesToLibraryObjects())
					return false;
			}
			return true;
		}

		/// <summary> Gives children a chance to do some work before saving. </summary>
		public virtual void BeforeSave()
		{
			foreach (ObjectM child in ChildrenM)
			{
				child.BeforeSave();
			}
		}

		public int CountSubObjects()
		{
			// Counts every descendant but not this object itself. For example, a root with 2
			// children that each have 1 child gives 4.
			int count = ChildrenM.Count();

			foreach (ObjectM childM in ChildrenM)
			{
				count += childM.CountSubObjects();
			}

			return count;
		}

		protected ObjectM GetRoot()
		{
			ObjectM root = this;

			while (root.ParentM != null && root.ParentM != null)
			{
				root = root.ParentM;
			}

			return root;
		}
		#endregion
	}
}
