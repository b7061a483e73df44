/*
 * Models a connector pin that joins a connection through at most one OffsetSegmentM. Direction,
 * orientation and connection type are read from the element's properties, and Pos is the absolute
 * position from its visual data. GetOffsetPointM attaches the connector on demand: it creates a
 * segment and an offset point just outside the pin, then registers the connector as an input or as
 * the connection's output. CanConnectTo and GetOffsetPointM refuse a second, different output
 * connector on one connection.
 */
using System;
using System.Windows;
using System.Diagnostics;
using System.Collections.Generic;
using System.Runtime.Serialization;
using SafePLC.Core;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.Core.UndoFw;

namespace SafePLC.MVVM.Model
{
	[DataContract(IsReference = false)]
	[DebuggerDisplay("[VisualConnectorM] pos={Pos}")]
	internal class VisualConnectorM : VisualChildItemM, IConPoint
	{
		#region Data
		[DataMember]
		OffsetSegmentM _segment;
		#endregion

		#region Ctors
		/// <summary>
		/// A null visualData is replaced with new VisualData(null), so the base class receives an
		/// instance from this constructor.
		/// </summary>
		public VisualConnectorM(int version, ElementData elementData, VisualData visualData)
			: base(version, elementData, visualData != null ? visualData : new VisualData(null))
		{
		}
		#endregion

		#region Public methods
		public OffsetSegmentM Segment
		{
			get { return _segment; }
			set
			{
				if (_segment == value)
					return;

				// Segment changes dirty the document but not the compilation.
				Undo.OnChangingField(this, "_segment", _segment, value, makeDocumentDirty: true, makeCompilationDirty: false);

				_segment = value;
			}
		}

		public bool IsInput
		{
			get
			{
				string s = this["IDP_BaseConnector_Inp_Out"] as string;
				if (s == null)
					return false;

				// Any value other than exactly "Input", including a missing property, makes the
				// connector count as an output.
				return s == "Input";
			}
		}

        public Orientation Orientation
        {
            get
            {
                string s = this["IDP_ChildrenArrayProp_Orientation"] as string;
                if (s == null)
                    return Orientation.None;

                // Enum.Parse is case-sensitive here and throws if the stored text names no
                // Orientation member.
                return (Orientation)Enum.Parse(typeof(Orientation), s);
            }
        }

        public string ConnectionType
        {
            get
            {
                var prop = this.Property("IDP_BaseConnector_Type");
                if (prop != null)
                    return (string)prop.Value;

                return null;
            }
        }

		public static ObjectM CreateInstance(bool isInput, string type, Orientation orientation, double offset)
		{
			// A missing library object, an incomplete parse or a library object of another type
			// each return null instead of an instance.
			var id = SafePLC.SafePlcApi.Current.LibraryProvider.GetLibraryObject("ID_Base_Connector");
			if (id == null)
				return null;

			string error = null;
			if (!SafePLC.SafePlcApi.Current.LibraryProvider.IsFullyParsed(id, ref error, true))
				return null;

            if (id is LibraryVisualConnector)
            {
                return ((LibraryVisualConnector)id).CreateInstance(isInput, type, orientation, offset);
            }
            
            return null;
		}

		public OffsetPointM GetOffsetPointM(ConnectionM connection = null)
		{
			// An existing segment means the connector is already linked, so the next point along
			// that segment is returned and the connection argument is ignored.
			if (Segment != null)
				return (OffsetPointM)Segment.NextPoint(this);

			if (connection == null)
				return null;

			// With no segment, a new one is created for the given connection, and both this
			// connector and a new offset point are attached to it.
			var segment = new OffsetSegmentM(connection);
			ConnectTo(segment);

			var res = new OffsetPointM()
			{
				Pos = GetOffsetPos(),
			};
			res.ConnectTo(segment);

			if (IsInput)
			{
				connection.AddInputConnector(this);
			}
			else
			{
				// Example: if the connection already has output connector A and this is output B,
				// the call throws; if the output is A itself or unset, this becomes the output.
				if (connection.OutputConnector != null && connection.OutputConnector != this)
					throw new Exception("Merge two different output connectors!");
				connection.OutputConnector = this;
			}
			return res;
		}

        public Point GetOffsetPos() 
        {
            Vector offset;
            const double offsetVal = 18.5;
		    offset = new Vector();

            // Example: a Right connector at (100, 50) gives (118.5, 50); Orientation.None adds no
            // offset and returns Pos.
            switch (Orientation)
            {
                case Orientation.Top:
                    offset.Y = -offsetVal; 
                    break;
                case Orientation.Bottom:
                    offset.Y = offsetVal;
                    break;
                case Orientation.Left:
                    offset.X = -offsetVal;
                    break;
                case Orientation.Right:
                    offset.X = offsetVal;
                    break;
            }

            return Pos + offset;
        }

		#endregion

        #region Visual connector to canvas interface

        public Point Pos
        {
            get
            {
                var absPos = this.VisualData.AbsPos;
                return (Point)absPos;
            }
            // Every assignment to Pos throws; the value only comes from the visual data.
            set { throw new Exception("Invalid call!"); }
        }

		/// <summary>
		/// With no segment this returns an empty array.
		/// </summary>
		public IEnumerable<ConSegmentM> Segments
		{
			get { return _segment == null ? new ConSegmentM[0] : new ConSegmentM[] { _segment }; }
		}

		public int SegmentsCount
		{
			get { return Segment == null ? 0 : 1; }
		}

        public bool IsJunction
        {
            get { return false; }
        }

		public ConSegmentM GetSegmentAt(int ndx)
		{
			// Index 0 is the only valid index, and only while a segment is attached.
			if (ndx != 0 || Segment == null)
				throw new Exception("Invalid segment index!");

			return Segment;
		}

		public void DisconnectFrom(ConSegmentM segment)
		{
			if (Segment == segment)
			{
				// Clearing Segment first means that a call from the segment back into this method
				// finds no match and returns. The connection is captured before the segment
				// disconnects, so it is still available for RemoveConnector.
				Segment = null;
				var cm = segment.ConnectionM;
                segment.DisconnectFrom(this);
				cm.RemoveConnector(this);
			}
		}

        public ConnectionM ConnectionM
        {
            get
            {
                if (Segment == null)
                    return null;

                return Segment.ConnectionM;
            }
            set
            {
                // The connection comes only from the attached segment and cannot be assigned.
                throw new NotSupportedException();
            }
        }

   		public virtual bool IsRigid
        {
            get { return true; }
        }

        #endregion
        #region Interface IConItem

		public bool CanConnectTo(IConItem item)
		{
			var connection = item.ConnectionM;
			// Connecting to an item with no connection, or to this connector's own connection, is
			// refused.
			if(connection == null || this.ConnectionM == connection)
				return false;

			VisualConnectorM output = null;
			// The output to check is this connector if it is an output, or else the output of the
			// connection this input already belongs to.
			if (IsInput == false)
				output = this;
			else if (this.ConnectionM != null)
				output = this.ConnectionM.OutputConnector;

			// Only output connector can be connected
			if (connection.OutputConnector != null && output != null && connection.OutputConnector != output)
				return false;

			return true;
		}

		public bool ConnectTo(IConItem item)
		{
			if (item == null)
				return false;

			if (!(item is OffsetSegmentM))
				return false;

			// Reconnecting to the current segment returns true without recording an undo step.
			if (Segment == item)
				return true;

			// The segment is stored before it is asked to connect back, and it stays stored even
			// if that call returns false.
			Segment = (OffsetSegmentM)item;
			return Segment.ConnectTo(this);
		}


		#endregion


		public override ICloneableObj Clone(CloneMgr mgr)
		{
            var res = (VisualConnectorM)base.Clone(mgr);
            // The segment is cloned through mgr.Clone rather than looked up with CloneOf as SheetM
            // does for its owner.
            res._segment = (OffsetSegmentM)mgr.Clone(_segment);
            return res;
		}

	}
}
