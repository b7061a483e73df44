/*
 * Models one sheet of a scheme. It holds an owner object and serialized view state (scroll offsets
 * and a zoom that starts at 0.75), and finds its connection manager among its children.
 */
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using SafePLC.Core;
using SafePLC.Core.UndoFw;

namespace SafePLC.MVVM.Model
{
	[DataContract(IsReference = false)]
	internal class SheetM : ObjectM
	{
        [DataMember]
        private ObjectM _owner;

        [DataMember]
        private double _scrollX;

        [DataMember]
        double _scrollY;

        [DataMember]
        double _zoom = 0.75;

		public SheetM() { }

        public ObjectM Owner 
        {
            get { return _owner; }
            set
            {
                if (_owner == value)
                    return;

                // Changing the owner is undoable and dirties both document and compilation,
                // whereas the zoom and scroll setters bypass Undo.
                Undo.OnChangingField(this, "_owner", _owner, value, true, true);

                _owner = value;
            }
        }

		public double Zoom
		{
			get { return _zoom; }
			set { _zoom = value; }
		}

		public double ScrollX
		{
			get { return _scrollX; }
			set { _scrollX = value; }
		}

		public double ScrollY
		{
			get { return _scrollY; }
			set { _scrollY = value; }
		}

		public SchemeM ParentAsScheme
		{
			get { return ParentM as SchemeM; }
		}

		public ConnectionManagerM ConnectionManagerM
		{
			// Returns the first ConnectionManagerM child, or null when the sheet has none.
			get { return this.ChildrenM.OfType<ConnectionManagerM>().FirstOrDefault(); }
		}

		public override ICloneableObj Clone(CloneMgr mgr)
		{
			var res = (SheetM)base.Clone(mgr);
			// The owner is looked up with mgr.CloneOf instead of being cloned with mgr.Clone,
			// unlike the segment in VisualConnectorM.
			res._owner = (ObjectM)mgr.CloneOf(_owner);

			var itemM = res.ChildrenM.Any(child => child is VisualTitleItemM);

			return res;
		}
	}
}
