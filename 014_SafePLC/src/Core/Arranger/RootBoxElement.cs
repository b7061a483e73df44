/*
 * Positions a complete layout on the sheet. The root is a horizontal stack whose children are laid
 * out first. The root is then shifted so that a descendant requesting sheet alignment, or
 * otherwise the root itself, lands left, center or right and top, center or bottom within
 * SheetArranger.SheetSize, snapped to the square grid.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using SafePLC.Core.Utilities;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.Core.Arranger {
  /// <summary>
  /// Root box element
  /// </summary>
  class RootBoxElement : StackPanelBoxElement {
    /// <summary> Constructor </summary>
    public RootBoxElement() : base(true) { }

    /// <summary> Calculate PlcLogicVM or SafetyLogicVM position relative to IDE sheet </summary> 
    public void CalculatePosition() {
      // Calculate internal relative position 
      RelativePos = new Point();
      // Layout runs with the root at the origin, so the sizes and positions read below reflect the
      // new arrangement.
      ComputeRelativePosition();

      // Calculate my size
      Size size = Size;

      // Calculate position on the sheet
      Point offset = new Point();

      bool posHorz = false;
      bool posVert = false;

      // When a box in the tree has a sheet alignment, that box's size sets the offset on each axis
      // it defines. Subtracting its position places that box, rather than the root's corner, at
      // the aligned spot.
      BoxElement boxElement = FindSheetAlignBox();
      if (boxElement != null) {
        Size boxElemSize = boxElement.Size;
        Point boxElemPos = boxElement.Pos;

        if (boxElement.SheetAlignH != BoxHAlignment.eUndefined) {
          posHorz = true;

          if (boxElement.SheetAlignH == BoxHAlignment.eLeft) {

            offset.X = 0;

          }
          else if (boxElement.SheetAlignH == BoxHAlignment.eCenter) {

            offset.X = 0.5 * (SheetArranger.SheetSize.Width - boxElemSize.Width);

          }
          else {

            offset.X = SheetArranger.SheetSize.Width - boxElemSize.Width;

          }

          offset.X -= boxElemPos.X;
        }

        if (boxElement.SheetAlignV != BoxVAlignment.eUndefined) {
          posVert = true;

          if (boxElement.SheetAlignV == BoxVAlignment.eTop) {

            offset.Y = 0;

          }
          else if (boxElement.SheetAlignV == BoxVAlignment.eCenter) {

            offset.Y = 0.5 * (SheetArranger.SheetSize.Height - boxElemSize.Height);

          }
          else {

            offset.Y = SheetArranger.SheetSize.Height - boxElemSize.Height;

          }

          offset.Y -= boxElemPos.Y;
        }
      }

      // Any axis the found box leaves undefined uses the root's own alignment and full size. Any
      // value other than left or center, including undefined, goes to the far edge. Example: on a
      // sheet 400 wide, a centered root 100 wide gets 150.
      if (!posHorz) {
        if (AlignH == BoxHAlignment.eLeft) {

          offset.X = 0;

        }
        else if (AlignH == BoxHAlignment.eCenter) {

          offset.X = 0.5 * (SheetArranger.SheetSize.Width - size.Width);

        }
        else {

          offset.X = SheetArranger.SheetSize.Width - size.Width;

        }
      }

      if (!posVert) {
        if (AlignV == BoxVAlignment.eTop) {

          offset.Y = 0;

        }
        else if (AlignV == BoxVAlignment.eCenter) {

          offset.Y = 0.5 * (SheetArranger.SheetSize.Height - size.Height);

        }
        else {

          offset.Y = SheetArranger.SheetSize.Height - size.Height;

        }
      }

      offset.X = offset.X.FloorToSquareSize();
      offset.Y = offset.Y.FloorToSquareSize();

      this.RelativePos = offset;
    }

    /// <summary>
    /// search box having aligngments 
    /// </summary>
    /// <returns></returns>
    protected BoxElement FindSheetAlignBox() {
      // A depth-first search with an explicit stack checks the root first. Children are pushed in
      // order, so later children are examined first. The first box with either sheet alignment is
      // returned, or null if none has one.
      Stack<BoxElement> stack = new Stack<BoxElement>();
      stack.Push(this);

      while (stack.Count != 0) {
        BoxElement current = stack.Pop();

        if (current.SheetAlignH != BoxHAlignment.eUndefined) {
          return current;
        }
        if (current.SheetAlignV != BoxVAlignment.eUndefined) {
          return current;
        }

        ComplexBoxElement complexElement = current as ComplexBoxElement;
        if (complexElement != null) {
          complexElement.Children.ToList().ForEach(obj => stack.Push(obj));
        }
      }
      return null;
    }
  }
}
