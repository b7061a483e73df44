/*
 * Models a scheme of a given SchemeTypeM and serializes its type together with the id of its
 * active sheet.
 */
using System;
using System.Windows;
using System.Runtime.Serialization;
using SafePLC.Core;
using SafePLC.Core.Utilities;
using SafePLC.Core.UndoFw;

namespace SafePLC.MVVM.Model
{
	/// <summary>
	/// Model part of an Scheme
	/// </summary>
	[DataContract(IsReference = false)]
	internal class SchemeM : ObjectM
	{
        [DataMember]
        SchemeTypeM _type;

        [DataMember]
        Guid? _activeSheetId;

        public SchemeM(SchemeTypeM type)
        {
            _type = type;
            // Only a GlobalNetwork scheme gets a sheet from this constructor; other types start
            // without one.
            if (type == SchemeTypeM.GlobalNetwork)
                AttachChild(new SheetM());
        }

        public SchemeTypeM SchemeTypeM
        {
            get { return _type; }
            set
            {
                if (_type == value)
                    return;

                Undo.OnChangingField(this, "_type", _type, value, true, true);

                _type = value;
            }
        }

        public Guid? ActiveSheetId 
        {
            get { return _activeSheetId; }
            // Unlike the type, the active sheet id is not recorded for undo and does not mark the
            // document dirty.
            set { _activeSheetId = value; }
        }
	}
}
