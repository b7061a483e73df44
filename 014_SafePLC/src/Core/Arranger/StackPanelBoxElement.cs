/*
 * Lays out the non-empty children of a box in sequence, left to right when horizontal and top to
 * bottom otherwise. Size adds the children's extents along the stacking axis, takes the largest
 * across it, and adds the margins. ComputeRelativePosition walks the children in the same order.
 * It gives each child a running offset along the axis and an aligned offset across it, then lets
 * the child lay out its own children.
 */
using System;
using System.Linq;

using SafePLC.Core.Utilities;

using System.Windows;

namespace SafePLC.Core.Arranger
{
    /// <summary>
    /// Straightforward implementation of a stack panel box
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{GetType().Name,nq}: horiz={_isHorizontal}, children={_children.Count}")]
    class StackPanelBoxElement : ComplexBoxElement
    {
        #region Members

        /// <summary>
        /// Stacking direction; it decides which axis Size sums and ComputeRelativePosition advances
        /// along.
        /// </summary>
        bool _isHorizontal;

        #endregion // Members

        #region C-tor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="isHorizontal"></param>
        public StackPanelBoxElement(bool isHorizontal)
        {
            _isHorizontal = isHorizontal;
        }

        #endregion // C-tor

        #region Properties

        /// <summary> Horizontal or vertical arrangement? If true, horizontal; if false, vertical. </summary>
        public bool IsHorizontal {
            get { return _isHorizontal; }
            set { _isHorizontal = value; }
        }

        /// <summary>
        /// Outer size in model units
        /// </summary>
        public override Size Size
        {
            get
            {
                Size sz = new Size();
                // An empty panel reports zero size, without margins.
                if (IsEmpty) return sz;

                if (IsHorizontal)
                {
                    for (int idx = 0; idx < _children.Count; idx++)
                    {
                        BoxElement boxElement = _children[idx];
                        // Empty children take no space. Example: children 30 and 50 wide and 20
                        // and 40 high give 80 by 40 before margins.
                        if (boxElement.IsEmpty) continue;

                        Size childSz = boxElement.Size;
                        sz.Width += childSz.Width;
                        sz.Height = Math.Max(sz.Height, childSz.Height);
                    }
                }
                else
                {
                    for (int idx = 0; idx < _children.Count; idx++)
                    {
                        BoxElement boxElement = _children[idx];
                        if (boxElement.IsEmpty) continue;

                        Size childSz = boxElement.Size;
                        sz.Height += childSz.Height;
                        sz.Width = Math.Max(sz.Width, childSz.Width);
                    }
                }
                // Margins are counted in squares and scaled by Square.
                sz.Width += Square * GetMargin(MarginPos.eLeft);
                sz.Width += Square * GetMargin(MarginPos.eRight);
                sz.Height += Square * GetMargin(MarginPos.eTop);
                sz.Height += Square * GetMargin(MarginPos.eBottom);

                return sz;
            }
        }

        #endregion // Properties

        #region Overrides

        /// <summary>
        /// Set relative positions to all its children
        /// </summary>
        public override void ComputeRelativePosition()
        {
            // The inner area, Size minus the margins, is the room in which children are aligned
            // across the stacking axis.
            Size mySize = this.Size;
                     
            mySize.Width -= Square * GetMargin(MarginPos.eLeft);
            mySize.Width -= Square * GetMargin(MarginPos.eRight);
            mySize.Height -= Square * GetMargin(MarginPos.eTop);
            mySize.Height -= Square * GetMargin(MarginPos.eBottom);

            double diff = 0;
            if (IsHorizontal)
            {
                // The running offset starts after the leading margin.
                diff += Square * GetMargin(MarginPos.eLeft);
                for (int idx = 0; idx < _children.Count; idx++)
                {
                    BoxElement boxElement = _children[idx];
                    if (boxElement.IsEmpty) continue;

                    // The child's size is read before it lays out its own children and moves the
                    // running offset on afterwards.
                    Size childSz = boxElement.Size;
                    boxElement.ComputeRelativePosition();

                    // Bottom alignment takes all free inner height, center takes half, and
                    // anything else takes none; the top margin is added after that. Example: an
                    // inner height of 40 and a centered child 20 high give 10.
                    double diffy = 0;
                    if (boxElement.AlignV == BoxVAlignment.eBottom)
                    {
                        diffy = mySize.Height - childSz.Height;
                    }
                    else if (boxElement.AlignV == BoxVAlignment.eCenter)
                    {
                        diffy = 0.5 * (mySize.Height - childSz.Height);
                    }
                    diffy += Square * GetMargin(MarginPos.eTop);

                    // Both offsets are floored before use, so each child starts on a square
                    // boundary even when earlier sizes are not whole squares.
                    diff = diff.FloorToSquareSize();
                    diffy = diffy.FloorToSquareSize();
                    boxElement.RelativePos = new Point(diff, diffy);
                    diff += childSz.Width;
                }
            }
            else
            {
                diff += Square * GetMargin(MarginPos.eTop);
                for (int idx = 0; idx < _children.Count; idx++)
                {
                    BoxElement boxElement = _children[idx];
                    if (boxElement.IsEmpty) continue;
                    Size childSz = boxElement.Size;
                    boxElement.ComputeRelativePosition();

                    // Mirrors the horizontal case: the child is aligned right or center within the
                    // inner width, and then the left margin is added.
                    double diffx = 0;
                    if (boxElement.AlignH == BoxHAlignment.eRight)
                    {
                        diffx = mySize.Width - childSz.Width;
                    }
                    else if (boxElement.AlignH == BoxHAlignment.eCenter)
                    {
                        diffx = 0.5 * (mySize.Width - childSz.Width);
                    }
                    diffx += Square * GetMargin(MarginPos.eLeft);

                    diff = diff.FloorToSquareSize();
                    diffx = diffx.FloorToSquareSize();
                    boxElement.RelativePos = new Point(diffx, diff);
                    diff += childSz.Height;
                }
            }
        }

        #endregion // Overrides        
    }

}
