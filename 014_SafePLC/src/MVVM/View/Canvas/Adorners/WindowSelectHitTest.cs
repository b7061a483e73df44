using SafePLC.Core.Utilities;
using SafePLC.MVVM.View.Canvas;
using SafePLC.MVVM.ViewModel.Document;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.MVVM.View.Canvas.Adorners
{
    /// <summary>
    /// Hit test object with filter criteria: Return all connection segments and visual canvas items
    /// that are hit by the selection rectangle
    /// </summary>
    internal class WindowSelectHitTest : HitTestBase
    {
        #region privates

        private Point _pntS;
        private Point _pntE;

        #endregion

        public WindowSelectHitTest(Point pntS, Point pntE)
        {
            _pntS = pntS;
            _pntE = pntE;
            Selections = new HashSet<ISelectionObj>();
        }

        #region properities

        public HashSet<ISelectionObj> Selections { get; set; }

        #endregion

        /// <summary>
        /// Hit testing uses the rectangle between the two drag corners, not the point passed in.
        /// </summary>
        protected override HitTestParameters OnGetHitTestParameters(Point pnt)
        {
            return new GeometryHitTestParameters(new RectangleGeometry(new Rect(_pntS, _pntE)));
        }

        /// <summary>
        /// collect the hits: connection segments and visual canvas items which are part of the selected rectangle
        /// </summary>
        /// <param name="o">the framework element we've hit</param>
        /// <param name="detail">hit detail, either Fully in the Rect or Intersects</param>
        /// <returns>true to query even more objects.</returns>
        protected override bool OnObjectHit(DependencyObject o, IntersectionDetail detail)
        {
            var elem = o as FrameworkElement;
            if (elem != null) {
                // Dragging left to right selects only fully enclosed items; right to left also
                // selects items that just intersect.
                if (_pntS.X < _pntE.X) {
                    if (detail != IntersectionDetail.FullyInside)
                        return true;
                }
                else if (detail == IntersectionDetail.FullyInside || detail == IntersectionDetail.Intersects) {

                }
                else
                    return true;

                if (elem.DataContext is ConSegmentVM){
                    Selections.Add((ConSegmentVM)elem.DataContext);
                }
                else if (elem.DataContext is VisualCanvasItemVM && elem is System.Windows.Shapes.Rectangle && elem.Name == "HitTestRectangle") {
                    Selections.Add((ISelectionObj)elem.DataContext);
                }
            }
            // Always true, so hit testing goes on through every visual under the rectangle.
            return true;
        }
    }
}
