using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using SafePLC.Core;
using SafePLC.Core.UndoFw;

namespace SafePLC.MVVM.Model
{
	/// <summary>
	/// Category - used to structure properties. Defines list of properties that belongs to this category.
	/// </summary>
	[DataContract(IsReference = false)]
	[KnownType(typeof(ChildCategory))]
	[KnownType(typeof(ChildrenArrayCategory))]
	class PropertyGridCategory : BaseCategory
	{
		#region DataMembers

		/// <summary>
		/// The order of this collection decides the order in which properties are listed within the
		/// category in the property grid.
		/// </summary>
		[DataMember] UndoObservableCollection<PropertyInCategory> _propertiesIds = new UndoObservableCollection<PropertyInCategory>();
		[DataMember] bool _expanded;

		#endregion DataMembers

		#region Properties

		/// <summary> True if the category is expanded in the PropertyGrid.  </summary>
		public bool Expanded
		{
			get { return _expanded; }
			set
			{
				if (_expanded == value)
					return;

				Undo.OnChangingField(this, () => _expanded, _expanded, value);
				_expanded = value;
			}
		}

		/// <summary> Collection of references to the properties which belongs to this category.  </summary>
		public UndoObservableCollection<PropertyInCategory> PropertiesIds
		{
			get { return _propertiesIds; }
		}
		#endregion

		#region Overrides

		/// <summary>
		/// Creates copy of this object
		/// </summary>
		public override ICloneableObj Clone(CloneMgr mgr)
		{
			PropertyGridCategory clone = (PropertyGridCategory)base.Clone(mgr);

			// The collection is rebuilt so that the clone's edits and undo history stay separate
			// from the original.
			clone._propertiesIds = new UndoObservableCollection<PropertyInCategory>();
			foreach (PropertyInCategory propertyInCategory in _propertiesIds)
			{
				PropertyInCategory propertyInCategoryClone = (PropertyInCategory)mgr.Clone(propertyInCategory);
				if (propertyInCategoryClone != null)
					clone._propertiesIds.Add(propertyInCategoryClone);
			}
			return clone;
		}
		#endregion

	}
}
