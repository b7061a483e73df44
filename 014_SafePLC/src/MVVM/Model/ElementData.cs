using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using SafePLC.Core;
using SafePLC.Core.UndoFw;
using SafePLC.Core.Utilities;

namespace SafePLC.MVVM.Model
{
	/// <summary>
	/// Data of logical and visual element - properties of this element, references to library objects, etc.
	/// Base for both LogicalLevelElementData and VisualLevelElementData
	/// </summary>
	[DataContract(IsReference = false)]
	class ElementData : ICloneableObj
	{
		#region DataMembers

		[DataMember] string _libraryObjectId;	// ID of the library object which corresponds to the element.
		/// <summary>
		/// Keys are property ids and must match each BaseProperty.Id, as AddProperty enforces.
		/// </summary>
		[DataMember] UndoObservableDictionary<string, BaseProperty> _properties = new UndoObservableDictionary<string, BaseProperty>(false, false);	// Dictionary - all properties from the library element,

		#endregion

		#region Properties

		/// <summary> ID of the library object which corresponds to the element. </summary>
		public string LibraryObjectId
		{
			get { return _libraryObjectId; }
			set
			{
				if (_libraryObjectId == value)
					return;

				// The two extra flags make this change behave differently from a default undo
				// entry; the other setters in this file leave them at their defaults.
				Undo.OnChangingField(this, () => _libraryObjectId, _libraryObjectId, value, false, false);
				_libraryObjectId = value;
			}
		}

		/// <summary> Dictionary - all properties from the library element.  </summary>
		public UndoObservableDictionary<string, BaseProperty> Properties
		{
			get { return _properties; }
		}
		#endregion

		public virtual ICloneableObj Clone(CloneMgr mgr)
		{
			var clone = (ElementData)MemberwiseClone();
			mgr.AddMap(this, clone);

			// The clone's dictionary is built with the default constructor, not the (false, false)
			// flags used for the field, so the copy may behave differently.
			clone._properties = new UndoObservableDictionary<string, BaseProperty>();
			if(_properties != null)
			{
				foreach (var propertyPair in _properties)
				{
					clone._properties.Add(propertyPair.Key,
					                      (BaseProperty)mgr.Clone(propertyPair.Value));
				}
			}

			return clone;
		}

		/// <summary> Adds new property to Properties dictionary.</summary>
		public bool AddProperty(BaseProperty prop)
		{
			if (prop == null)
				return false;
			// Duplicate ids are rejected rather than replaced, so an existing property keeps its
			// value.
			if (Properties.ContainsKey(prop.Id))
				return false;

			Properties.Add(prop.Id, prop);

			return true;
		}

		public void RemoveProperty(string key)
		{
			if (key == null)
				return;

			if (Property(key) != null)
				Properties.Remove(key);
		}

		/// <summary> Access to specific property from Properties dictionary defined by prop id.</summary>
		public BaseProperty Property(string key)
		{
			if (key == null)
				return null;

			if (Properties.ContainsKey(key))
				return Properties[key];

			return null;
		}


		/// <summary> Library object which corresponds to the eleemnt reference, defined by LibraryObjectId, is set for all properties of the element.</summary>
		public void SetReferencesToLibraryObjects(LibraryElement libraryElement)
		{
			// Keys are collected first and removed after the loop, because removing entries while
			// enumerating the dictionary would throw.
			List<string> removedKeys = new List<string>();

			foreach (KeyValuePair<string, BaseProperty> pair in Properties)
			{
				//some properties doesn't have reference to library. for example symbol color.
				if (pair.Value.LibraryProperty == null)
				{
					// The library object's own definition is tried first, and then the code
					// library for properties injected from code.
					if (libraryElement.LibraryElementData.LibraryProperties.ContainsKey(pair.Key))
						pair.Value.LibraryProperty = libraryElement.LibraryElementData.LibraryProperties[pair.Key];
					else
					{
						LibraryBaseProperty injectedLibProperty = SafePlcApi.Current.LibraryProvider.GetCodeLibraryProperty(pair.Key);
						if (injectedLibProperty != null)
							pair.Value.LibraryProperty = injectedLibProperty;
						else
							removedKeys.Add(pair.Key);
					}
				}
			}

			foreach (string key in removedKeys)
			{
				Properties.Remove(key);
			}

			//add missing properties
			foreach (KeyValuePair<string, BaseProperty> pair in libraryElement.ElementData.Properties)
			{
				if (!Properties.ContainsKey(pair.Key))
				{
					// Each missing property is cloned with a fresh manager, so its references are
					// not shared with the library element's property.
					BaseProperty missingProp = pair.Value.Clone(new CloneMgr(null)) as BaseProperty;
					// Assumes every property of the library element has a matching entry in
					// LibraryProperties; otherwise the indexer throws KeyNotFoundException.
					missingProp.LibraryProperty = libraryElement.LibraryElementData.LibraryProperties[pair.Key];
					AddProperty(missingProp);
				}
			}
		}
	}
}
