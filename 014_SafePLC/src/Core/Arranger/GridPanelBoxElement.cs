/*
 * Lays out child boxes in a grid stored row-major in _children, so cell (row, col) sits at index
 * row * CountCol + col and every cell holds a box, with EmptyBoxElement as the placeholder.
 * SetRowCol, AddRow and AddCol size the grid. SetAt and GetAt redirect any cell covered by a span
 * to the span's first cell. Row heights and column widths come from the tallest or widest cell,
 * with a spanning box's size shared evenly among its cells. Size sums these, and
 * ComputeRelativePosition places each box from them, aligned in its cell and snapped to the square
 * grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SafePLC.Core.Utilities;

using System.Windows;

namespace SafePLC.Core.Arranger
{
    /// <summary>
    /// Straightforward implementation of a grid panel box
    /// </summary>
    class GridPanelBoxElement : ComplexBoxElement
    {
        #region Member Variables

        /// <summary>
        /// Row count; with _countCol it always equals _children.Count as rows × columns, which the
        /// row-major index arithmetic depends on.
        /// </summary>
        int _countRow;
        int _countCol;

        /// <summary>
        /// Row spans keyed by column: at most one (first row, last row) range per column, and only
        /// the first row's cell holds the spanning box.
        /// </summary>
        Dictionary<int /*col*/, KeyValuePair<int /*start*/, int /*end*/>> _rowSpan = new Dictionary<int, KeyValuePair<int, int>>();
        /// <summary>
        /// Column spans keyed by row, with the same one-range-per-row rule.
        /// </summary>
        Dictionary<int /*row*/, KeyValuePair<int /*start*/, int /*end*/>> _colSpan = new Dictionary<int, KeyValuePair<int, int>>();

        #endregion

        #region Properties

        /// <summary>
        /// How much rows
        /// </summary>
        public int CountRow { get { return _countRow; } }

        /// <summary>
        /// How much columns
        /// </summary>
        public int CountCol { get { return _countCol; } }

        /// <summary>
        /// Outer size in model units
        /// </summary>
        public override Size Size
        {
            // An empty grid reports zero size. Otherwise the result is the sum of row heights by
            // the sum of column widths, plus each margin counted in squares and scaled by Square.
            // Example: rows 30 and 50 and columns 40 and 60 give 80 by 100 before margins.
            get
            {
                Size sz = new Size();
                if (IsEmpty) return sz;

                List<double> vertSizes = new List<double>();
                for (int idxRow = 0; idxRow < CountRow; idxRow++)
                {
                    vertSizes.Add(GetRowSize(idxRow));
                }
                List<double> horzSizes = new List<double>();
                for (int idxCol = 0; idxCol < CountCol; idxCol++)
                {
                    horzSizes.Add(GetColSize(idxCol));
                }

                vertSizes.ForEach(obj => sz.Height += obj);
                horzSizes.ForEach(obj => sz.Width += obj);
                sz.Width += Square * GetMargin(GridPanelBoxElement.MarginPos.eLeft);
                sz.Width += Square * GetMargin(GridPanelBoxElement.MarginPos.eRight);
                sz.Height += Square * GetMargin(GridPanelBoxElement.MarginPos.eTop);
                sz.Height += Square * GetMargin(GridPanelBoxElement.MarginPos.eBottom);

                return sz;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Set row and column numbers at initialization
        /// </summary>
        /// <param name="row"></param>
        /// <param name="col"></param>
        public void SetRowCol(int row, int col)
        {
            // Counts and spans are reset first, then row × col placeholders are added; a zero row
            // or column count leaves no cells.
            Clear();
            for (int i = 0; i < row * col; i++)
            {
                _children.Add(new EmptyBoxElement());
            }
            _countRow = row;
            _countCol = col;
        }

        /// <summary>
        /// Add a new row
        /// </summary>
        /// <returns>index of the newly added row</returns>
        public int AddRow()
        {
            for (int col = 0; col < CountCol; col++)
            {
                _children.Add(new EmptyBoxElement());
            }
            // One placeholder per column is appended to add a full row, because storage is
            // row-major; the count before incrementing is the new row's index.
            return _countRow++;
        }

        /// <summary>
        /// Add a new column
        /// </summary>
        /// <returns>index of the newly added column</returns>
        public int AddCol()
        {
            // One placeholder is inserted at the end of each row, walking from the last row to the
            // first so that each insertion leaves the indices still to be used unchanged. CountCol
            // is incremented only afterwards, so row * CountCol uses the old width. Example: 2×2
            // [a b c d] becomes [a b c d E] and then [a b E c d E].
            for (int row = _countRow; row >= 1; row--)
            {
                _children.Insert(row * CountCol, new EmptyBoxElement());
            }

            return _countCol++;
        }

        /// <summary>
        /// Set box element at the specific place
        /// </summary>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <param name="boxElement"></param>
        public void SetAt(int row, int col, BoxElement boxElement)
        {
            // A cell inside a row span is redirected to the span's first row, and then a cell
            // inside a column span of that row is redirected to its first column. Writing to any
            // covered cell therefore replaces the span's box. The out value is the span's last
            // index and is unused here.
            int offsetRow;
            int rowStart = GetRowSpan(col, out offsetRow, row);
            if (rowStart != -1)
            {
                row = rowStart;
            }
            int offsetCol;
            int colStart = GetColSpan(row, out offsetCol, col);
            if (colStart != -1)
            {
                col = colStart;
            }

            _children[row * CountCol + col] = boxElement;
            boxElement.Parent = this;
        }

        /// <summary>
        /// Get box element at the specific place
        /// </summary>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <returns></returns>
        public BoxElement GetAt(int row, int col)
        {
            // Uses the same redirection as SetAt, so every cell of a span returns the same box.
            int offsetRow;
            int rowStart = GetRowSpan(col, out offsetRow, row);
            if (rowStart != -1)
            {
                row = rowStart;
            }
            int offsetCol;
            int colStart = GetColSpan(row, out offsetCol, col);
            if (colStart != -1)
            {
                col = colStart;
            }

            return _children[row * CountCol + col];
        }

        /// <summary>
        /// Set span of rows in given column
        /// </summary>
        /// <param name="col"></param>
        /// <param name="rowStart"></param>
        /// <param name="rowEnd"></param>
        public void SetRowSpan(int col, int rowStart = 0, int rowEnd = -1)
        {
            if (rowEnd == -1)
            {
                rowEnd = CountRow - 1;
            }

            // Covered rows are emptied before the span is recorded. If the span were recorded
            // first, SetAt would redirect these writes to the first cell and overwrite its box
            // with a placeholder. The default rowEnd of -1 runs the span to the last row.
            for (int row = rowStart + 1; row <= rowEnd; row++)
            {
                SetAt(row, col, new EmptyBoxElement());
            }
            _rowSpan[col] = new KeyValuePair<int, int>(rowStart, rowEnd);
        }

        /// <summary>
        /// Set span of columns in given row
        /// </summary>
        /// <param name="row"></param>
        /// <param name="colStart"></param>
        /// <param name="colEnd"></param>
        public void SetColSpan(int row, int colStart = 0, int colEnd = -1)
        {
            if (colEnd == -1)
            {
                colEnd = CountCol - 1;
            }

            // Covered columns are emptied before the span is stored, for the same reason as in
            // SetRowSpan; a new span replaces any earlier one for this row.
            for (int col = colStart + 1; col <= colEnd; col++)
            {
                SetAt(row, col, new EmptyBoxElement());
            }
            _colSpan[row] = new KeyValuePair<int, int>(colStart, colEnd);
        }

        /// <summary>
        /// Clear box element (including all its children)
        /// </summary>
        public override void Clear()
        {
            // Resets counts and spans so that SetRowCol starts from a grid with no rows, columns
            // or spans.
            _countRow = 0;
            _countCol = 0;
            _rowSpan.Clear();
            _colSpan.Clear();

            base.Clear();
        }

        /// <summary>
        /// Set relative positions to all its children
        /// </summary>
        public override void ComputeRelativePosition()
        {
            // Row heights and column widths are computed once and reused for spanned extents and
            // for the offsets of preceding rows and columns.
            List<double> vertSizes = new List<double>();
            for (int idxRow = 0; idxRow < CountRow; idxRow++)
            {
                vertSizes.Add(GetRowSize(idxRow));
            }
            List<double> horzSizes = new List<double>();
            for (int idxCol = 0; idxCol < CountCol; idxCol++)
            {
                horzSizes.Add(GetColSize(idxCol));
            }

            for (int row = 0; row < CountRow; row++)
            {
                for (int col = 0; col < CountCol; col++)
                {
                    // GetAt returns the spanning box for every covered cell. The two checks below
                    // skip all cells of a span except its first, so each box is positioned once.
                    BoxElement boxElement = GetAt(row, col);
                    if (boxElement.IsEmpty) continue;

                    int rowEnd;
                    int rowStart = GetRowSpan(col, out rowEnd, row);
                    if (rowStart < row && row <= rowEnd) continue;

                    int colEnd;
                    int colStart = GetColSpan(row, out colEnd, col);
                    if (colStart < col && col <= colEnd) continue;
                    Size size = boxElement.Size;
                    boxElement.ComputeRelativePosition();
                    // A spanning box gets the summed height of all rows it covers; row equals
                    // rowStart here, so the sum begins with that row.
                    double vert = vertSizes[row];
                    if (rowStart != -1)
                    {
                        for (int idx = rowStart + 1; idx <= rowEnd; idx++)
                        {
                            vert += vertSizes[idx];
                        }
                    }
                    double horz = horzSizes[col];
                    if (colStart != -1)
                    {
                        for (int idx = colStart + 1; idx <= colEnd; idx++)
                        {
                            horz += horzSizes[idx];
                        }
                    }


                    // The offset is the free space in the cell for right alignment, half of it for
                    // center, and none otherwise, plus the widths of all columns to the left.
                    // Example: with columns 40 and 60 wide, a centered box 20 wide in column 1
                    // gets 0.5 × (60 − 20) + 40 = 60.
                    double diffx = 0;
                    if (boxElement.AlignH == BoxHAlignment.eRight)
                    {
                        diffx = horz - size.Width;
                    }
                    else if (boxElement.AlignH == BoxHAlignment.eCenter)
                    {
                        diffx = 0.5 * (horz - size.Width);
                    }
                    for (int idx = 0; idx < col; idx++)
                    {
                        diffx += horzSizes[idx];
                    }

                    double diffy = 0;
                    if (boxElement.AlignV == BoxVAlignment.eBottom)
                    {
                        diffy = vert - size.Height;
                    }
                    else if (boxElement.AlignV == BoxVAlignment.eCenter)
                    {
                        diffy = 0.5 * (vert - size.Height);
                    }
                    for (int idx = 0; idx < row; idx++)
                    {
                        diffy += vertSizes[idx];
                    }


                    // Flooring snaps each box to the square grid at or before its computed spot.
                    diffx = diffx.FloorToSquareSize();
                    diffy = diffy.FloorToSquareSize();
                    boxElement.RelativePos = new Point(diffx, diffy);
                }
            }
        }

        /// <summary>
        /// Adds a new child
        /// </summary>
        /// <param name="childBox"></param>
        public override void AddChild(BoxElement childBox)
        {
            // Not supported
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Remove an existing child
        /// </summary>
        /// <param name="childBox"></param>
        public override void RemoveChild(BoxElement childBox)
        {
            // The slot is kept and filled with a placeholder, because removing it would shift
            // every later cell's row-major index; a box not in the grid is ignored.
            int index = _children.IndexOf(childBox);
            if (index >= 0)
            {
                _children[index] = new EmptyBoxElement();
                childBox.Parent = null;
            }
        }


        #endregion // Public Methods

        #region Helper Methods

        /// <summary>
        /// Search span of rows for given column
        /// </summary>
        /// <param name="col"></param>
        /// <param name="spanEnd"></param>
        /// <param name="row"></param>
        protected int GetRowSpan(int col, out int spanEnd, int row = -1)
        {
            // Returns the span's first row, with its last row in spanEnd, when col has a row span
            // and row is -1 or lies inside that span; otherwise both values are -1.
            spanEnd = -1;
            KeyValuePair<int, int> start_end;
            if (_rowSpan.TryGetValue(col, out start_end))
            {
                if (row == -1 || (start_end.Key <= row && row <= start_end.Value))
                {
                    spanEnd = start_end.Value;
                    return start_end.Key;
                }
            }
            return -1;
        }

        /// <summary>
        /// Search span of columns for given row
        /// </summary>
        /// <param name="row"></param>
        /// <param name="spanEnd"></param>
        /// <param name="col"></param>
        protected int GetColSpan(int row, out int spanEnd, int col = -1)
        {
            spanEnd = -1;
            KeyValuePair<int, int> start_end;
            if (_colSpan.TryGetValue(row, out start_end))
            {
                if (col == -1 || (start_end.Key <= col && col <= start_end.Value))
                {
                    spanEnd = start_end.Value;
                    return start_end.Key;
                }
            }
            return -1;
        }

        /// <summary>
        /// Calculate vertical size of given row
        /// </summary>
        protected double GetRowSize(int row)
        {
            // A row's height is the largest over its cells. A cell inside a row span contributes
            // the spanning box's height divided by the span length. Example: a box 90 high
            // spanning rows 0 to 2 adds 30 to each of those rows.
            double vert = 0;
            for (int col = 0; col < this.CountCol; col++)
            {
                int rowEnd;
                int rowStart = GetRowSpan(col, out rowEnd, row);
                if (rowStart != -1)
                {
                    double hgt = GetAt(rowStart, col).Size.Height;
                    hgt /= (rowEnd - rowStart + 1);
                    vert = Math.Max(vert, hgt);
                }
                else
                {
                    // GetAt may still redirect through a column span, so a box spanning columns
                    // contributes its full height to this row.
                    vert = Math.Max(vert, GetAt(row, col).Size.Height);
                }
            }
            return vert;
        }

        /// <summary>
        /// Calculate horizontal size of given column
        /// </summary>
        protected double GetColSize(int col)
        {
            // Mirrors GetRowSize: the largest width in the column, with a column-spanning box's
            // width split evenly over the columns it covers.
            double vert = 0;
            for (int row = 0; row < this.CountRow; row++)
            {
                int colEnd;
                int colStart = GetColSpan(row, out colEnd, col);
                if (colStart != -1)
                {
                    double wdt = GetAt(row, colStart).Size.Width;
                    wdt /= (colEnd - colStart + 1);
                    vert = Math.Max(vert, wdt);
                }
                else
                {
                    vert = Math.Max(vert, GetAt(row, col).Size.Width);
                }
            }
            return vert;
        }

        #endregion // Helper Methods
    }
}
