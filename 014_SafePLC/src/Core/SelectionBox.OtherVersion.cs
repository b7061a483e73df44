namespace SafePLC.Core
{
	using SafePLC.Core.Utilities;
	using SafePLC.MVVM.ViewModel.Document;
	using SafePLC.MVVM.ViewModel.Document.Base;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows;

	/// <summary>
	/// Represents the user defined zone on the scheme containing visual elements
	/// </summary>
	internal class SelectionBox
	{
		#region Properties
		/// <summary>
		/// Gets the absolute position of first top left corner of the box (used for dragging action)
		/// </summary>
		public Point FirstPosition { get; set; }

		/// <summary>
		/// This maps each selected element to its top-left offset from the box centre, as recorded
		/// by RefreshRelPositions.
		/// </summary>
		private readonly Dictionary<VisualElementVM, Point> _dict;

		/// <summary>
		/// Gets the rectangle which forms the box
		/// </summary>
		public Rect Rect;

		/// <summary>
		/// Gets the position of the left side of the box
		/// </summary>
		public double Left
		{
			get { return Rect.Left; }
		}

		/// <summary>
		/// Gets the position of the top side of the box
		/// </summary>
		public double Top
		{
			get { return Rect.Top; }
		}

		/// <summary>
		/// Gets the width of the box
		/// </summary>
		public double Width
		{
			get { return Rect.Width; }
		}

		/// <summary>
		/// Gets the height of the box
		/// </summary>
		public double Height
		{
			get { return Rect.Height; }
		}

		/// <summary>
		/// Gets the location of the box
		/// </summary>
		public Point Location
		{
			get { return Rect.Location; }
			// Rect is a struct field, so this setter changes the box in place and does not work on
			// a copy.
			set { Rect.Location = value; }
		}

		private readonly SheetVM _sheetVM;

		#endregion // Properties

		#region ctor
		/// <summary>
		/// The constructor initializes the dictionary and rect which represents the geometry of the box
		/// </summary>
		public SelectionBox(SheetVM sheetVM)
		{
			_sheetVM = sheetVM;
			_dict = new Dictionary<VisualElementVM, Point>();
		}
		#endregion // ctor

		#region Local methods

		/// <summary>
		/// Adds new element to the dictionary which contains the positions (x, y) .
		/// </summary>
		/// <param name="visualElementVM">The visual element which position is about to change.</param>
		/// <param name="relPos">The object with the relative position.</param>
		public void AddVisualElementVM(VisualElementVM visualElementVM, Point relPos)
		{
			// Adding an element that is already present replaces its offset, so duplicates never
			// throw.
			if (_dict.ContainsKey(visualElementVM))
			{
				_dict[visualElementVM] = relPos;
				return;
			}

			_dict.Add(visualElementVM, relPos);
		}

		/// <summary>
		/// Get the relative position (x, y) of any visual element object that is in this dictionary.
		/// </summary>
		/// <returns>The relative position of some of the visual element objects.</returns>
		public Point GetRelPosOf(VisualElementVM visualElementVM)
		{
			if (!_dict.ContainsKey(visualElementVM))
				return new Point(0, 0);

			return _dict[visualElementVM];
		}

		/// <summary>
		/// Clears the dictionary with relative positions of all elements that are in the box.
		/// </summary>
		public void ClearDict()
		{
			_dict.Clear();
		}

		/// <summary>
		/// Refreshes the box rectangle and adjust the properties.
		/// </summary>
		public void RefreshBox()
		{
			if (_sheetVM == null)
				return;

			var visualElements = _sheetVM.SelectedVisualElements;
			if (!visualElements.Any())
				return;

			// The starting values are the far canvas edges, 1980 x 1440, so the first bounding box
			// replaces them. Bounds past those limits are still taken in by Min and Max.
			double top = 1440, left = 1980, right = 0, bottom = 0;

			// The tight bounding boxes are used only when no selected element snaps to the grid;
			// one snapping element switches every element to the expanded boxes.
			bool isInsideBoundsOnly = visualElements.All(i => !i.IsRoundedToGrid);

			foreach (VisualElementVM visualElement in visualElements)
			{
				Rect currBoundingBox = isInsideBoundsOnly ? visualElement.MyCanvasItemVM.BoundingBox : visualElement.MyCanvasItemVM.BoundingBoxExpanded;
				left = Math.Min(left, currBoundingBox.Left);
				top = Math.Min(top, currBoundingBox.Top);
				right = Math.Max(right, currBoundingBox.Right);
				bottom = Math.Max(bottom, currBoundingBox.Bottom);
			}

			// With no selection the method returned early, so the previous Rect is kept.
			Rect = new Rect(left, top, right - left, bottom - top);
		}

		/// <summary>
		/// Refreshes the box rectangle and computes their individual elements and its match-up of relative positions to the middle of box
		/// </summary>
		public void RefreshRelPositions()
		{
			if (_sheetVM == null)
				return;

			var visualElements = _sheetVM.SelectedVisualElements;
            
			// Offsets are measured from the current Rect, so RefreshBox should run before this.
			// Otherwise the offsets refer to an old box.
			ClearDict();

			Point middle = new Point(Left + (Width / 2), Top + (Height / 2));

			foreach (VisualElementVM visualElementVM in visualElements)
			{
				Rect currBoundingBox = visualElementVM.MyCanvasItemVM.BoundingBox;
				// Example: a box at (100,100) of size 200x100 has its centre at (200,150). An
				// element with its left edge at 120 and top at 110 gets the offset (-80,-40).
				Point relPos = new Point(currBoundingBox.Left - middle.X, currBoundingBox.Top - middle.Y);

				AddVisualElementVM(visualElementVM, relPos);
			}
		}

		/// <summary>
		/// Moves the box from its current location by the given parameters.
		/// </summary>
		/// <param name="deltaX">Differential x coordinates from a given location.</param>
		/// <param name="deltaY">Differential y coordinates from a given location.</param>
		/// <param name="isRectOutOfCanvas">Boolean value indicating whether the box should be placed out from the canvas or not.</param>
		/// <returns>Returns true if the Rect successfully moved otherwise returns false.</returns>
		/// <param name="isDragComplete">True if mouse is up on box while box is dragging on canvas.</param>
		public bool MoveBox(double deltaX, double deltaY, out bool isRectOutOfCanvas, bool isDragComplete)
		{
			isRectOutOfCanvas = false;

			double right = 1980;
			double bottom = 1440;

			if (_sheetVM == null)
				return false;

			if (isDragComplete)
			{
				if (_sheetVM.SelectedVisualElements.Any(i => i.IsRoundedToGrid))
                {
					// When the drag ends, the delta snaps the box's top-left corner to the grid.
					// Example: with square size 60, X 130 rounds to 120 or 180, depending on
					// MathUtils.
					deltaX = MathUtils.RoundToSquareSize(Location.X) - Location.X;
					deltaY = MathUtils.RoundToSquareSize(Location.Y) - Location.Y;
				}
				else
				{
					// A drag end with no grid-snapping element does not move the box any further.
					deltaX = deltaY = 0;
				}
			}

			var network = _sheetVM.ParentVM as SchemeVM;
			if (network != null && network.SchemeType == MVVM.Model.SchemeTypeM.Network)
			{
				// On a network scheme, a selection that includes a device is held to horizontal
				// moves only.
				if (_sheetVM.SelectedVisualElements.OfType<VisualItemVM>().Any(i => i.IsDevice))
					deltaY = 0;
			}

			// Near-zero deltas count as no move. The caller then gets false and does not
			// reposition the items.
			if (Math.Abs(deltaX) < 0.00001 && Math.Abs(deltaY) < 0.00001)
				return false;

			// top left
			if (deltaX < 0)
			{
				if (Rect.Left + deltaX < 0)
				{
					// The delta is clamped so the box stops at the edge, and the caller is told
					// the requested move went off the canvas.
					deltaX = -Left;
					isRectOutOfCanvas = true;
				}
			}
			// bottom right
			else if (deltaX > 0)
			{
				// The canvas limit here is 1980 x 1440, the same values RefreshBox starts from.
				if (Left + Width + deltaX > right)
				{
					deltaX = right - (Left + Width);
					isRectOutOfCanvas = true;
				}
			}

			if (deltaY < 0)
			{
				if (Top + deltaY < 0)
				{
					deltaY = -Top;
					isRectOutOfCanvas = true;
				}
			}
			else if (deltaY > 0)
			{
				if (Top + Height + deltaY > bottom)
				{
					deltaY = bottom - (Top + Height);
					isRectOutOfCanvas = true;
				}
			}

			// This is checked again after clamping: a box already at the edge gives a zero delta
			// and reports no move.
			if (Math.Abs(deltaX) < 0.00001 && Math.Abs(deltaY) < 0.00001)
				return false;

			Rect.Location = new Point(Location.X + deltaX, Location.Y + deltaY);

			return true;
		}

		/// <summary>
		/// Moves the items relatively to the middle of the box as the box moves.
		/// </summary>
		/// <param name="isDragComplete">True if mouse is up on box while box is dragging on canvas.</param>
		public void MoveItemsRelatively(bool isDragComplete = false)
		{
			if (_sheetVM == null)
				return;

			// the order is decisive for right moving action (when isDragComplete == true)
			var elements = !isDragComplete
				? _sheetVM.SelectedVisualElements.ToList()
				: _sheetVM.SelectedVisualElements.OrderByDescending(b => b.AbsLeft).ToList();

			foreach (VisualElementVM element in elements)
			{
				Point relPt = GetRelPosOf(element);

				// An element's position is the box centre plus its recorded offset, which keeps
				// the layout from RefreshRelPositions.
				Point pt = new Point(Left + (Width / 2) + relPt.X, Top + (Height / 2) + relPt.Y);

				if (element.MyCanvasItemVM != null)
				{
					var myItemVM = element.MyCanvasItemVM;

					if (isDragComplete)
						myItemVM.SetFinalPosition(pt);
					else
					{
						myItemVM.AbsLeft = pt.X;
						myItemVM.AbsTop = pt.Y;
					}
				}
			}
		}

		/// <summary>
		/// Records the position when the drag&amp;drop action is started (first position of the selection box)
		/// </summary>
		public void RecordFirstPos()
		{
			FirstPosition = Location;
		}

		/// <summary>
		/// Moves the box to the first y position of the selection box when the drag and drop action is performed inside the library tree view.
		/// </summary>
		public void MoveBoxToFirstPos()
		{
			// This is the counterpart of RecordFirstPos, which must have run first. Otherwise
			// FirstPosition is (0,0).
			Rect.Location = FirstPosition;
		}
		#endregion // Local methods
	}
}
