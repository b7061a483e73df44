using System.Runtime.Serialization;
using SafePLC.Core;
using SafePLC.Core.UndoFw;

namespace SafePLC.MVVM.Model
{
	/// <summary>
	/// Property in category - specifies ID of the property and flag that specifies whether the referenced property is read only.
	/// </summary>
	[DataContract(IsReference = false)]
	class PropertyInCategory : ICloneableObj
	{
		#region DataMembers

		/// <summary>
		/// The id only refers to a property by key. Resolving it against an element's Properties is
		/// left to the caller.
		/// </summary>
		[DataMember] string _propertyId;
		[DataMember] bool _readOnly;

		#endregion DataMembers

		public string PropertyId
		{
			get { return _propertyId; }
			set
			{
				if (_propertyId == value)
					return;

				Undo.OnChangingField(this, () => _propertyId, _propertyId, value);
				_propertyId = value;
			}
		}

		public bool ReadOnly
		{
			get { return _readOnly; }
			set
			{
				if (_readOnly == value)
					return;

				Undo.OnChangingField(this, () => _readOnly, _readOnly, value);
				_readOnly = value;
			}
		}


		#region ICloneable Members

		/// <summary>
		/// Creates copy of this object
		/// </summary>
		public ICloneableObj Clone(CloneMgr mgr)
		{
			// MemberwiseClone is enough here because both fields are immutable values. The manager
			// map is still recorded so references can be remapped.
			PropertyInCategory clone = (PropertyInCategory)MemberwiseClone();
			mgr.AddMap(this, clone);

			return clone;
		}
		#endregion

	}
}
