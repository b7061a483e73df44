/*
 * Records an undoable override of one property value: the target property id, the new value and an
 * index. Each setter marks both the document and the compilation dirty.
 */
using System;
using System.Runtime.Serialization;
using SafePLC.Core;
using SafePLC.Core.UndoFw;

namespace SafePLC.MVVM.Model
{
	[DataContract(IsReference = false)]
	internal class PropertyOverrideXmlData : ICloneableObj
	{
        [DataMember]
		string _propertyId;
        [DataMember]
		object _newValue;
        [DataMember]
		int _index;

		public string PropertyId
		{
			get { return _propertyId; }
			set
			{
				if (_propertyId == value)
					return;

				Undo.OnChangingField(this, "_propertyId", _propertyId, value, makeDocumentDirty: true, makeCompilationDirty: true);

				_propertyId = value;
			}
		}

		public object NewValue
		{
			get { return _newValue; }
			set
			{
				// Comparison on object is by reference, so a boxed value equal to the current one
				// but a different instance still records an undo step.
				if (_newValue == value)
					return;

				Undo.OnChangingField(this, "_newValue", _newValue, value, makeDocumentDirty: true, makeCompilationDirty: true);

				_newValue = value;
			}
		}

		public int Index
		{
			get { return _index; }
			set
			{
				if (_index == value)
					return;

				Undo.OnChangingField(this, "_index", _index, value, makeDocumentDirty: true, makeCompilationDirty: true);

				_index = value;
			}
		}

		public virtual ICloneableObj Clone(CloneMgr mgr)
		{
			// MemberwiseClone is shallow, so the clone shares the _newValue object with the
			// original.
			var clone = (PropertyOverrideXmlData)this.MemberwiseClone();
			mgr.AddMap(this, clone);
			return clone;
		}
	}
}
