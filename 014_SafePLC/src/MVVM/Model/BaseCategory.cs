/*
 * Models a tree of categories, each with an id, a display name and an undoable list of
 * subcategories, serialized as a data contract that may hold ChildCategory, ChildrenArrayCategory
 * or PropertyGridCategory nodes. The collecting methods walk SubCategories recursively and pass
 * one shared list down, so every level appends into it. Subclasses override the virtual methods to
 * add their own entries. Setters record old and new values through Undo before the field changes,
 * and Clone copies the whole subtree while registering each pair with the CloneMgr.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using SafePLC.Core;
using SafePLC.Core.UndoFw;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.MVVM.Model
{
	[DataContract(IsReference=false)]
	[KnownType(typeof(ChildCategory))]
	[KnownType(typeof(ChildrenArrayCategory))]
	[KnownType(typeof(PropertyGridCategory))]
	internal class BaseCategory : ICloneableObj
	{
		#region Data
        [DataMember]
		string _id;
        [DataMember]
		string _displayName;
        [DataMember]
		UndoObservableCollection<BaseCategory> _subCategories = new UndoObservableCollection<BaseCategory>();
		#endregion

		#region Public methods

		public string Id
		{
			get { return _id; }
			set
			{
				if (_id == value)
					return;

				// Changing the id is recorded for undo but marks neither the document nor the
				// compilation dirty, unlike DisplayName.
				Undo.OnChangingField(this, "_id", _id, value, makeDocumentDirty: false, makeCompilationDirty: false);

				_id = value;
			}
		}

		public string DisplayName
		{
			get { return _displayName;}
			set
			{
				if (_displayName == value)
					return;

				Undo.OnChangingField(this, "_displayName", _displayName, value, makeDocumentDirty: true, makeCompilationDirty: true);

				_displayName = value;
			}
		}

        public UndoObservableCollection<BaseCategory> SubCategories
        {
            get { return _subCategories; }
        }
		#endregion

		#region ICloneableObj implementation

		// NOTE: Deep clone
		public virtual ICloneableObj Clone(CloneMgr mgr)
		{
			// MemberwiseClone copies the _subCategories reference, so the clone gets its own
			// collection below; otherwise both trees would share one list.
			var clone = (BaseCategory)MemberwiseClone();
			mgr.AddMap(this, clone);

			clone._subCategories = new UndoObservableCollection<BaseCategory>();
			foreach (var cat in _subCategories)
			{
				var catClone = (BaseCategory)mgr.Clone(cat);
				// A child whose clone comes back null is left out of the copied list.
				if (catClone != null)
					clone._subCategories.Add(catClone);
			}

			return clone;
		}
		#endregion


        public virtual void AddReferecesToList(ref List<string> list)
        {
            foreach (var cat in this.SubCategories)
                cat.AddReferecesToList(ref list);
        }


		public virtual List<ObjectM> AddChildToObjectM(LibraryProvider library, ObjectM logicalParentM, ObjectM visualParentM, List<ObjectM> list = null)
		{
			// The list is created only at the top call; recursive calls pass it on, so all
			// descendants append into one result.
			if (list == null)
				list = new List<ObjectM>();

			foreach (var cat in SubCategories)
				cat.AddChildToObjectM(library, logicalParentM, visualParentM, list);

			return list;
		}

		// This works only for logical children
		public virtual void ChildrenArrayForAssocProperty(string associatedProp, ref List<BaseCategory> categories)
		{
			foreach (var cat in SubCategories)
				cat.ChildrenArrayForAssocProperty(associatedProp, ref categories);
		}

		public virtual void ChildrenArrayForAssociatedLibraryObjectId(string associatedLibraryObjectId, ref List<BaseCategory> categories)
		{
			foreach (var cat in SubCategories)
			{
				// A matching ChildrenArrayCategory is collected and its subtree is not searched
				// further; any other child is searched recursively.
				if (cat is ChildrenArrayCategory && (cat as ChildrenArrayCategory).LibraryObjectId == associatedLibraryObjectId)
					categories.Add(cat);
				else
					cat.ChildrenArrayForAssociatedLibraryObjectId(associatedLibraryObjectId, ref categories);
			}
		}

		public void GetAllChildrenArrayCategories(ref List<ChildrenArrayCategory> categories)
		{
			// A ChildrenArrayCategory adds itself and stops, so arrays nested beneath it are not
			// collected.
			if (this is ChildrenArrayCategory)
			{
				categories.Add(this as ChildrenArrayCategory);
				return;
			}

			foreach (var child in SubCategories)
			{
                if (child is ChildrenArrayCategory)
                {
                    categories.Add(child as ChildrenArrayCategory);
                }
                else
                {
                    child.GetAllChildrenArrayCategories(ref categories);
                }
			}
		}

		public void GetAllChildCategories(ref List<ChildCategory> categories)
		{
			// As with arrays, a ChildCategory adds itself and its own subcategories are not
			// visited.
			if (this is ChildCategory)
			{
				categories.Add(this as ChildCategory);
				return;
			}

			foreach (var child in SubCategories)
				child.GetAllChildCategories(ref categories);
		}

        public virtual void ChildrenArrayCategoriesIds(ref List<string> categoriesIds)
        {
            foreach (var cat in SubCategories)
                cat.ChildrenArrayCategoriesIds(ref categoriesIds);
        }

		/// <summary>
		/// Does nothing in the base class; only an override gives it an effect.
		/// </summary>
		public virtual void InitializeChildIstance(ObjectM objectM)
		{

		}
	}
}
