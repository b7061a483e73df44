using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.MVVM.View.Canvas.Adorners
{
    class CanvasHitTest : HitTestBase
    {
        /// <summary>
        /// layer for visual selection items
        /// </summary>
        protected CanvasV _canvas = null;

        /// <summary>
        /// number of pixels we might miss a row and still have the click count 
        /// as a hit
        /// </summary>
        protected double _sensitivity = 5;

        protected List<Shape> _selSet = new List<Shape>();
        
        public CanvasHitTest(CanvasV canvas, bool isSingleSelection = true) 
        {
            _canvas = canvas;

            IsSingleSelection = isSingleSelection;
        }

        /// <summary>
        /// запрос выборки объектов
        /// </summary>
        public List<ISelectionObj> Selections
        {
            get
            {
                // Several shapes may share one view model, so the result is reduced to distinct
                // selection objects.
                return
                    _selSet.Select(obj => obj.DataContext as ISelectionObj)
                        .Where(obj => obj != null)
                        .Distinct()
                        .ToList();
            }
        }

        /// <summary>
        /// только один объект может быть помечен как выделенный
        /// </summary>
        public bool IsSingleSelection { get; set; }
        
        /// <summary>
        /// adds a new shape to the hit tests selection
        /// </summary>
        /// <param name="element"></param>
        protected void AddToSelection(Shape element)
        {
            if (!OnCanAddSelection(element))
                return;

            // In single mode the new shape replaces the current one; OnCanAddSelection has already
            // decided it is the better choice.
            if (IsSingleSelection)
                _selSet.Clear();

            _selSet.Add(element);
        }

        /// <summary>
        /// узнать, попадает ли объект в выборку
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        protected bool OnCanAddSelection(Shape element)
        {
            // ellipse geometry hit testing selects everything underneath the
            // ellipse, yet only the nearest element is actually selected
            if (_selSet.Contains(element))
                return false;

            var sel = element.DataContext as ISelectionObj;
            if ((sel == null) || (!sel.CanHitTest))
                return false;
            
            // already one to many points
            if (_selSet.Any(obj => ReferenceEquals(obj.DataContext, sel)))
                return false;

            // Shapes inside thumbs (handles) are never hit-test results.
            if (element.FindParentKindOfType<Thumb>(true) != null)
                return false;

            // we're in single selection mode & 
            // we have a selection selected. Here we decide which of these two is
            // the best item to be selected
            if (!IsSingleSelection || Selections.Count == 0)
                return true;

            var selectedShape = _selSet.First();
            var selectedElem = (ISelectionObj)selectedShape.DataContext;

            // which one is on top of which
            int zIndeX = this.CompareByZIndex(element, selectedShape);
            // Z-order decides first; a higher shape wins whatever its geometry.
            if (zIndeX > 0)
                return true;

            if (zIndeX < 0)
                return false;

            // Along z-index same elements. Take nearest geometry.            
            // TintersectionDetail.FullyContains tricks us if element and selectedElem
            // are both of intersectionType == line, for some reason..            
            // Bounds gives us by far faster results than FillContainsWithDetail, but
            // it is less accurate
            // take the bounding box, if its to small add a given "sensitivity" range around
            var selectedElemBounds = selectedShape.RenderedGeometry.Bounds;
            
            // Bounds are in Frameworkelement coordinates and Points are in Window coordinates
            // Transform Bounds to root coordinates, to have it comparable to the points
            selectedElemBounds = selectedShape.TransformToAncestor(_canvas).TransformBounds(selectedElemBounds);

            // Lines have zero width or height; inflating by the sensitivity gives them a hit area,
            // e.g. a horizontal line becomes 10 px tall.
            if (selectedElemBounds.Width == 0 || selectedElemBounds.Height == 0)
                selectedElemBounds.Inflate(_sensitivity, _sensitivity);

            var bounds = element.RenderedGeometry.Bounds;
            bounds = element.TransformToAncestor(_canvas).TransformBounds(bounds);

            if (bounds.Width == 0 || bounds.Height == 0)
                bounds.Inflate(_sensitivity, _sensitivity);
            
            // two first checks makes the selection magnetic for the currently selected 
            // thumb and thumb border - given that we select inside
            bool selectedElemContainsPoint = selectedElemBounds.Contains(_pnt);
            bool elementContainsPoint = bounds.Contains(_pnt);

            // if none of the both contains the mouse position, return the one who is near 
            // (continue with parent below) 
            if (selectedElem.UseTolerantSelect == sel.UseTolerantSelect)
            {
                if (elementContainsPoint && !selectedElemContainsPoint)
                {
                    return true;
                }
                if (!elementContainsPoint && selectedElemContainsPoint)
                {
                    return false;
                }
            }
            else
            {
                return sel.UseTolerantSelect;
            }

            // exact hit testing for edge cases
            Geometry selectedElemGeometry = selectedShape.RenderedGeometry;
            Geometry elementGeometry = element.RenderedGeometry;
            // Decides by containment next: a shape lying fully inside the current one wins, being
            // more specific.
            IntersectionDetail intersectionDetail = elementGeometry.FillContainsWithDetail(selectedElemGeometry);

            if (intersectionDetail == IntersectionDetail.FullyInside)
            {
                return true;
            }
            if (intersectionDetail == IntersectionDetail.FullyContains)
            {
                return false;
            }
            
            // decide by area
            double selectedElemArea  = selectedElemGeometry.GetArea();
            double elementArea  = elementGeometry.GetArea();

            if (elementArea < selectedElemArea)
            {
                return true;
            }
            if (elementArea > selectedElemArea)
            {
                return false;
            }
            
            // choose nearest to the center of its bounds
            double dist1 = (selectedElemBounds.Location + 0.5 * (Vector)selectedElemBounds.Size - _pnt).Length;

            if ((bounds.Location + 0.5 * (Vector)bounds.Size - _pnt).Length < dist1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Compares the indizies of the given two shapes, so the shape with the greater index
        /// should be on top.
        /// </summary>
        /// <param name="shape1"></param>
        /// <param name="shape2"></param>
        /// <returns></returns>
        protected int CompareByZIndex( Shape shape1, Shape shape2)
        {
            // Z-indices are only comparable under a shared parent; -1 from GetZIndexOf makes the
            // comparison a tie.
            DependencyObject parent = shape1.FindCommonVisualAncestor((DependencyObject)shape2);

            int zIndex1 = GetZIndexOf( shape1, parent);
            int zIndex2 = GetZIndexOf( shape2, parent);

            if (zIndex1 < 0 || zIndex2 < 0)
                return 0;

            return zIndex1.CompareTo(zIndex2);
        }

        /// <summary>
        /// Gets the Zindex of the given element. Searches in the visual tree upwards for the 
        /// given parent, so is also works with nested shapes.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        protected int GetZIndexOf(UIElement element, DependencyObject parent)
        {
            // Walks up to the child right below the given parent and reads that child's ZIndex, so
            // shapes nested in items use their item's order.
            for (DependencyObject obj = element; obj != null; obj = VisualTreeHelper.GetParent(obj))
            {
                DependencyObject potentialParent = VisualTreeHelper.GetParent(obj);

                if (potentialParent == parent)
                {
                    return System.Windows.Controls.Panel.GetZIndex((UIElement)obj);
                }
            }

            // should never happen
            return -1;
        }

        protected override HitTestParameters OnGetHitTestParameters(Point pnt)
        {
            // Tests a circle of radius equal to the sensitivity around the point, so thin lines
            // within 5 px count as hits.
            return new GeometryHitTestParameters(new EllipseGeometry(pnt, _sensitivity, _sensitivity));
        }

        protected override bool OnObjectHit(DependencyObject o, IntersectionDetail detail)
        {
            var shape = o as Shape;
            if (shape != null)
                AddToSelection(shape);
            
            // Always continues, so every shape under the circle gets compared and the best one is
            // kept.
            return true;
        }
    }
}
