/*
 * Models one node of a layout tree. Each element stores its offset from its parent, and `Pos` adds
 * those offsets up the parent chain to get an absolute point. An element also holds alignment
 * settings, four margins and a list of kickable items, where adding an item that is already listed
 * has no effect. `Parent` is assigned by the composite's `AddChild` and cleared by its
 * `RemoveChild`, which `Disconnect` calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace SafePLC.Core.Arranger
{
	class BoxElement
	{
		public enum MarginPos { eLeft, eTop, eRight, eBottom }

		ComplexBoxElement _parent;
		bool _isDirty;

		BoxHAlignment _alignH = BoxHAlignment.eCenter;
		BoxVAlignment _alignV = BoxVAlignment.eCenter;
		BoxHAlignment _sheetAlignH;
		BoxVAlignment _sheetAlignV;
		Point _relPos;
		/// <summary>
		/// Indexed by casting `MarginPos`, so the enum order must stay left, top, right, bottom to
		/// match this array.
		/// </summary>
		int[] _margin = new int[4];	// left, top, right, bottom

		List<ItemBoxElement> _kickables = new List<ItemBoxElement>();

		protected BoxElement()
		{ }
		
		public static double Square { get { return 60; } }
		
		public ComplexBoxElement Parent 
		{ 
			get { return _parent; } 
			set { _parent = value; } 
		}
		public bool IsDirty
		{
			get { return _isDirty; }
			set { _isDirty = value; }
		}
		public BoxHAlignment AlignH
		{
			get { return _alignH; }
			set { _alignH = value; }
		}
		public BoxVAlignment AlignV
		{
			get { return _alignV; }
			set { _alignV = value; }
		}
		public BoxHAlignment SheetAlignH
		{
			get { return _sheetAlignH; }
			set { _sheetAlignH = value; }
		}
		public BoxVAlignment SheetAlignV
		{
			get { return _sheetAlignV; }
			set { _sheetAlignV = value; }
		}
		/// <summary>
		/// True as soon as at least one kickable item is registered.
		/// </summary>
		public bool IsKickable { get { return Kickables.Count() != 0; } }
		public IEnumerable<ItemBoxElement> Kickables { get { return _kickables; } }
		public Point RelativePos
		{
			get { return _relPos; }
			set { _relPos = value; }
		}
		public Point Pos
		{
			get
			{
				Point p = new Point();
				// Sums `RelativePos` from this element up to the root, and the root's own offset
				// is included. For example, a child at (10,5) in a parent at (100,200) under a
				// root at (0,0) gives (110,205).
				for (BoxElement box = this; box != null; box = box.Parent)
					p += (Vector)box.RelativePos;
				return p;
			}
		}
		public virtual Size Size { get { return new Size(); } }
		public virtual bool IsEmpty { get { return false; } }

		public void SetMargin(int left, int top, int right, int bottom)
		{
			_margin[(int)MarginPos.eLeft] = left;
			_margin[(int)MarginPos.eTop] = top;
			_margin[(int)MarginPos.eRight] = right;
			_margin[(int)MarginPos.eBottom] = bottom;
		}

		public int GetMargin(MarginPos pos)
		{
			return _margin[(int)pos];
		}

		/// <summary>
		/// Each item is stored at most once, so one `RemoveKickable` call fully removes it.
		/// </summary>
		public virtual void AddKickable(ItemBoxElement boxElement)
		{
			if (!_kickables.Contains(boxElement))
				_kickables.Add(boxElement);
		}
		public void RemoveKickable(ItemBoxElement boxElement)
		{
			_kickables.Remove(boxElement);
		}
		public void ClearKickables()
		{
			_kickables.Clear();
		}

		/// <summary>
		/// Goes through the parent's `RemoveChild` so that the parent's child list and this
		/// element's `Parent` are both cleared. On a root element it does nothing.
		/// </summary>
		public void Disconnect()
		{
			if(_parent!=null)
				_parent.RemoveChild(this);
		}

		public virtual void ComputeRelativePosition() { }

		/// <summary>
		/// A leaf tests only itself. Composites override this to recurse into their children.
		/// </summary>
		public virtual void Collect(List<BoxElement> result, Predicate<BoxElement> accepter)
		{
			if (accepter(this))
				result.Add(this);
		}

	}
}
