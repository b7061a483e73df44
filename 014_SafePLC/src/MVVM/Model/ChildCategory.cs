using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using SafePLC.Core;
using SafePLC.Core.UndoFw;
using SafePLC.Core.Utilities;

namespace SafePLC.MVVM.Model
{
	/// <summary>
	/// Serialized by value, so each category keeps its own copy of the data below; shared instances
	/// are not preserved through a save and load.
	/// </summary>
	[DataContract(IsReference = false)]
	class ChildCategory : BaseCategory
	{
		[DataMember]
		string _libraryObjectId;	// Id libraryObject from this children is created.
		[DataMember]
		UndoObservableCollection<PropertyOverrideXmlData> _overrideProps = new UndoObservableCollection<PropertyOverrideXmlData>();	// Overrided properties of all children with this category
		[DataMember]
		VisualData _visualData;	// Visual data of all children with this category.
		[DataMember]
		ConnectionData _connectionData;	// ConnectionData of all children with this category.

		#region Properties

		public string LibraryObjectId
		{
			get { return _libraryObjectId; }
			set
			{
				if (_libraryObjectId == value)
					return;

				Undo.OnChangingField(this, () => _libraryObjectId, _libraryObjectId, value);
				_libraryObjectId = value;
			}
		}

		public UndoObservableCollection<PropertyOverrideXmlData> OverrideProps
		{
			get { return _overrideProps; }
		}

		/// <summary> Visual data of all children with this category.  </summary>
		public VisualData VisualData
		{
			get { return _visualData; }
			set
			{
				if (_visualData == value)
					return;

				Undo.OnChangingField(this, () => _visualData, _visualData, value);
				_visualData = value;
			}
		}

		/// <summary> ConnectionData of all children with this category.  </summary>
		public ConnectionData ConnectionData
		{
			get { return _connectionData; }
			set
			{
				if (_connectionData == value)
					return;

				Undo.OnChangingField(this, () => _connectionData, _connectionData, value);
				_connectionData = value;
			}
		}
		#endregion

		#region Overrides

		/// <summary>
		/// Creates copy of this object
		/// </summary>
		public override ICloneableObj Clone(CloneMgr mgr)
		{
			// The base clone registers this object with the manager first, so the copies made
			// below can map references back to the clone.
			ChildCategory clone = (ChildCategory)base.Clone(mgr);

			//categories
			clone._visualData = (VisualData)mgr.Clone(_visualData);
			// A copied VisualData would otherwise still point at the original category as its
			// owner.
			if (clone._visualData != null)
				clone._visualData.Owner = clone;

			clone._connectionData = (ConnectionData)mgr.Clone(_connectionData);
			if (clone._connectionData != null)
				clone._connectionData.Owner = clone;

			// A new collection is needed because MemberwiseClone copied the reference, and edits
			// to the clone would otherwise change the original's overrides.
			clone._overrideProps = new UndoObservableCollection<PropertyOverrideXmlData>();
			foreach (var rule in _overrideProps)
			{
				PropertyOverrideXmlData ruleClone = (PropertyOverrideXmlData)mgr.Clone(rule);
				// Entries that the manager returns as null are dropped, so the clone may hold
				// fewer overrides than the original.
				if(ruleClone != null)
					clone._overrideProps.Add(ruleClone);
			}
			return clone;
		}

		/// <summary>
		/// Adds strings of references to psl library objects into list.
		/// </summary>
		public override void AddReferecesToList(ref List<string> list)
		{
			base.AddReferecesToList(ref list);

			// LibraryObjectId is added even when it is null, so callers may see null entries in
			// the list.
			list.Add(LibraryObjectId);
		}

		#endregion

		#region Methods

		/// <summary> Instantiate child model and add it to object tree if visualParentM oraz logicalParentM is not null. Otherwise create the child model.</summary>
		public override List<ObjectM> AddChildToObjectM(LibraryProvider library, ObjectM logicalParentM, ObjectM visualParentM, List<ObjectM> list = null)
		{
			if (list == null)
				list = new List<ObjectM>();
			if (library == null)
				return list;
			// At least one parent is required. With only one parent given, instances of the other
			// kind are still created and initialised but are never attached.
			if (visualParentM == null && logicalParentM == null)
				return list;

			IEnumerable<ObjectM> instances = ElementObjectM.CreateInstances(LibraryObjectId, new Point(), SchemeTypeM.NotDefined, false, logicalParentM, visualParentM, this);  //instantiate child model
			if (instances == null || !instances.Any())
				return list;

			foreach (ObjectM instance in instances)
			{
				// Logical elements go under the logical parent and everything else under the
				// visual parent, so one library object can produce instances in both trees.
				if (instance is LogicalElementM)
				{
					if (logicalParentM != null)
						logicalParentM.AttachChild(instance);
				}
				else
				{
					if (visualParentM != null)
						visualParentM.AttachChild(instance);
				}
				// Initialisation runs after attaching, so OverrideProperty can already read the
				// instance's ParentM.
				InitializeChildIstance(instance);
			}

			// This null check can never be true at this point, because null was already handled
			// above.
			if (instances != null)
				list.AddRange(instances);

			return list;
		}

		/// <summary> Adds all ChildCategory which has appropriate associatedProp into list prameter.</summary>
		/// <param name="associatedProp"> Id of the PropertyEnumDynamic property.</param>
		/// <param name="categories"> List into which this function adds appropriate ChildrenArrayCategories. </param>
		public override void ChildrenArrayForAssocProperty(string associatedProp, ref List<BaseCategory> categories)
		{

		}

		/// <summary> Adds all ChildCategory which has appropriate associatedID into list prameter.</summary>
		/// <param name="associatedID"> Id of the appropriate LibraryObject </param>
		/// <param name="categories">  List into which this function adds appropriate ChildrenArrayCategories. </param>
		public override void ChildrenArrayForAssociatedLibraryObjectId(string associatedID, ref List<BaseCategory> categories)
		{

		}

		/// <summary> Returns ids of all LogicalLevelTerminalsOut which ObjectM corresponds to a child of this ChildCategory. </summary> 
		/// <param name="categoriesIds"> List into which this function adds appropriate GUIDs.</param>
		public override void ChildrenArrayCategoriesIds(ref List<string> categoriesIds)
		{
		}

		/// <summary> Initialises child instance </summary>
		public override void InitializeChildIstance(ObjectM objectM)
		{
			//Sets IDs
			if (!(objectM is ElementObjectM))
				return;

			(objectM as ElementObjectM).InstanceId = Id;

			//Sets Property Overrides
			foreach (PropertyOverrideXmlData overrideProp in OverrideProps)
			{
				// Overrides are applied in collection order, so a later entry for the same
				// PropertyId wins.
				OverrideProperty(objectM, overrideProp.PropertyId, overrideProp.NewValue);
			}
		}

		/// <summary> Overrides property defined by property Id of object </summary>
		public static bool OverrideProperty(ObjectM owner, string propId, object newValue)
		{
			// A null value means "no override" and reports failure instead of clearing the
			// property.
			if (owner == null || newValue == null)
				return false;

			BaseProperty propToOverride = null;
			if (owner is ElementObjectM)
				propToOverride = (owner as ElementObjectM).Property(propId);

			if (propToOverride == null)
				return false;

			// When the string names a property of the parent element, it is treated as a reference
			// to that property. No value is written, but true is still returned.
			if (owner.ParentM is ElementObjectM && newValue is string)
			{
				if ((owner.ParentM as ElementObjectM).Property(newValue as string) != null)
					return true;
			}

			if (propToOverride is PropertyBool)
			{
				if (newValue is bool)
					propToOverride.Value = (bool)newValue;
				else
					propToOverride.Value = Convert.ToBoolean(newValue.ToString());
			}

			else if (propToOverride is PropertyEnum)
				propToOverride.Value = newValue.ToString();

			else if (propToOverride is PropertyInt)
			{
				Int32 val;
				// The parse result is ignored, so unparsable text stores 0. For example, "abc"
				// becomes 0.
				MathUtils.TryParseIntegerOrHexNumber(newValue.ToString(), out val);
				propToOverride.Value = val;
			}

			else if (propToOverride is PropertyUInt)
			{
				UInt32 val;
				MathUtils.TryParseUIntegerOrHexNumber(newValue.ToString(), out val);
				propToOverride.Value = val;
			}

			else if (propToOverride is PropertyFloat)
				propToOverride.Value = double.Parse(newValue.ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);

			else if (propToOverride is PropertyString)
				propToOverride.Value = newValue.ToString();
			else
				return false;

			return true;
		}

		/// <summary> Creates new property with propId and sets its value to newValue prameter. It adds the property into its owner.</summary>
		public static bool AddNewProperty(ObjectM owner, string propId, PropertyType propType, object newValue)
		{
			// An empty propId is rejected because it could not match any code library property.
			if (owner == null || newValue == null || string.IsNullOrEmpty(propId))
				return false;

			LibraryBaseProperty libProp = SafePlcApi.Current.LibraryProvider.GetCodeLibraryProperty(propId);
			if (libProp == null)
				return false;

			BaseProperty prop = null;
			if(propType == PropertyType.PropertyEnum)
				prop = new PropertyEnum(newValue);
			else if(propType == PropertyType.PropertyEnumDynamic)
				prop = new PropertyEnumDynamic(newValue, null);
			else if(propType == PropertyType.PropertyEnumDynamicDisplayName)
				prop = new PropertyEnumDynamicDisplayName(newValue);
			else
			{
				// For the other types the library property decides how the value is typed. If no
				// property can be created, the call fails and nothing is added.
				prop = Utils.CreateProperty(libProp, propType);
				if (prop == null)
					return false;

				prop.Value = newValue;
			}

			prop.LibraryProperty = libProp;

			// Returns false when the owner is not an element or the id already exists, and the new
			// property is then discarded.
			return owner is ElementObjectM && (owner as ElementObjectM).AddProperty(prop);
		}
		#endregion
	}
}
