using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Controls.Primitives;

using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.View.Canvas.Thumbs;
using SafePLC.Core.Utilities;

namespace SafePLC.MVVM.View.Canvas
{
    /// <summary>
    /// Shows move thumbs for the selected segments and junctions of one connection. Every thumb in
    /// the two thumb lists must also be in _visualChildren, or it is never drawn or hit-tested.
    /// </summary>
    class SegmentAdorner : Adorner
    {
        #region Fields
        private CanvasV _canvas;
        private List<ConItemVM> _items = new List<ConItemVM>();
        private List<ConSegmentMoveThumb> _segmentMoveThumbs = new List<ConSegmentMoveThumb>();
        private List<ConPointMoveThumb> _pntMoveThumbs = new List<ConPointMoveThumb>();
        private readonly VisualCollection _visualChildren;
        private readonly double _thumbThickness;

        #endregion

        #region Constructor
        public SegmentAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            // Set connection line
            ConnectionV con = (ConnectionV)adornedElement;
            _canvas = con.FindParentByType<CanvasV>(true);

            // Create collection for visual children
            _visualChildren = new VisualCollection(this);

            // Set line thickness
            _thumbThickness = Application.Current.TryFindResource("ConnectionLineSelectorThickness") as double? ?? 5.5;

            // Forward mouse events
            this.PreviewMouseDown   += OnMouseButtonForwarder;
            this.PreviewMouseUp     += OnMouseButtonForwarder;
            this.PreviewMouseWheel  += OnMouseWheelForwarder;
        }
        #endregion

        #region Properties
        public bool IsEmpty
        {
            get
            {
                // The adorner counts as empty only when it holds no items and no thumbs, so thumbs
                // kept alive by a drag also keep it from being empty.
                return _items.Count == 0 && _segmentMoveThumbs.Count == 0 && _pntMoveThumbs.Count == 0;
            }
        }
        #endregion
        #region Public functions
        public void AddItem(ConItemVM item)
        {
            // To clean the thumbs before add any thumbs
            RemoveInvalidThumbs();

            // if the item is already in the items
            if (_items.Contains(item))
            {
                // Update the adorner
                UpdateSegment(item);
                return;
            }
            // Check if the item is a valid segment
            if (!item.IsValid)
                return;
            // Check to see if the item is a segment
            if (item is ConSegmentVM)
            {
                ConSegmentVM segment = (ConSegmentVM)item;
                // if the segment is shorter than the thumb length no thumbs are created
                Vector diff = (segment.EndPnt - segment.StartPnt);
                // A segment shorter than the thumb thickness on both axes gets no thumbs. With
                // thickness 5.5, a segment spanning (3, 4) gets none, while one spanning (3, 6)
                // does.
                if (Math.Abs(diff.X) < _thumbThickness && Math.Abs(diff.Y) < _thumbThickness)
                {
                    return; 
                }

                // if the segment thumb is not existed
                if (segment.IsHorizontal || segment.IsVertical)
                {
                    if (! GetThumbsOf(segment).OfType<ConSegmentMoveThumb>().Any())
                    {
                        ConSegmentMoveThumb t = new ConSegmentMoveThumb(segment);
                        _segmentMoveThumbs.Add(t);
                        _visualChildren.Add(t);
                    }
                }
                // if the start point is not existed. Create it.
                if (_pntMoveThumbs.FirstOrDefault(obj => obj.ModelConPoint == segment.ModelAsConSegmentM.StartPnt) == null)
                {
                    ConPointMoveThumb t = new ConPointMoveThumb(segment, true);
                    _pntMoveThumbs.Add(t);
                    _visualChildren.Add(t);
                }
                // if the end point is not existed. Create it.
                if (_pntMoveThumbs.FirstOrDefault(obj => obj.ModelConPoint == segment.ModelAsConSegmentM.EndPnt) == null)
                {
                    ConPointMoveThumb t = new ConPointMoveThumb(segment, false);
                    _pntMoveThumbs.Add(t);
                    _visualChildren.Add(t);
                }
            }
            else
            {   // it is a junction
                ConJunctionVM junction = (ConJunctionVM)item;
                if (_pntMoveThumbs.FirstOrDefault(obj => obj.ModelConPoint == junction.ModelAsIConPoint) == null)
                {
                    // A junction's thumb is anchored on its first segment, and isStartPnt picks
                    // which end of that segment the junction is. First() throws if the junction
                    // has no segments.
                    ConSegmentVM segment = junction.Segments.First();
                    bool isStartPnt = segment.ModelAsConSegmentM.StartPnt == junction.ModelAsIConPoint;
                    ConPointMoveThumb t = new ConPointMoveThumb(segment, isStartPnt);
                    _pntMoveThumbs.Add(t);
                    _visualChildren.Add(t);
                }
            }
            // When all the visual changer completed then add the item into the item list.
            _items.Add(item);
            UpdateSegment(item);
            // Re-arrange this adorner
            InvalidateArrange();
        }
        public void RemoveItem(ConItemVM item)
        {
            // remove the invalid thumbs first
            RemoveInvalidThumbs();
            // if not exist then return
            if(!_items.Contains(item))
                return;
            // remove the item first
            _items.Remove(item);

            // Get the thumbs of the item
            List<BaseConMoveThumb> thumbs = GetThumbsOf(item).Where(obj => !obj.GetIsDrag()).ToList();

            // Remove from the segment thumb list
            _segmentMoveThumbs = _segmentMoveThumbs.Except(thumbs.OfType<ConSegmentMoveThumb>()).ToList();
            _pntMoveThumbs = _pntMoveThumbs.Except(thumbs.OfType<ConPointMoveThumb>()).ToList();
            // Remove the visual child
            thumbs.ForEach(obj => _visualChildren.Remove(obj));

            // Arrange again.
            InvalidateArrange();
        }
        public void Clear()
        {
            // segment may be removed, clear the thumbs
            List<ConSegmentMoveThumb> threadSegmentThumbs = _segmentMoveThumbs.Where(obj => !obj.GetIsDrag()).ToList();
            _segmentMoveThumbs = _segmentMoveThumbs.Except(threadSegmentThumbs).ToList();
            threadSegmentThumbs.ForEach(obj => _visualChildren.Remove(obj));
            // segment may be removed, clear the thumbs
            ConSegmentMoveThumb dragSegThumb = _segmentMoveThumbs.FirstOrDefault();
            List<ConPointMoveThumb> threadPntThumbs = null;
            if (dragSegThumb == null)
            {
                threadPntThumbs = _pntMoveThumbs.Where(obj => !obj.GetIsDrag()).ToList();
            }
            else
            {
                threadPntThumbs = _pntMoveThumbs.Where(obj => !dragSegThumb.SegmentVM.ModelAsConSegmentM.HasPoint(obj.ModelConPoint)).ToList();
            }
            _pntMoveThumbs = _pntMoveThumbs.Except(threadPntThumbs).ToList();
            threadPntThumbs.ForEach(obj => _visualChildren.Remove(obj));

            // The surviving thumbs belong to no item now, so they are refreshed rather than
            // updated through an item.
            _items.Clear();
            // Update the left thumbs
            _segmentMoveThumbs.ForEach(obj => obj.RefreshData());
            _pntMoveThumbs.ForEach(obj => obj.RefreshData());
            InvalidateArrange();
        }
        #endregion
        #region Protected functions 
        protected void RemoveInvalidThumbs()
        {
            // Find the invalid thumbs
            List<ConSegmentMoveThumb> threadSegmentThumbs = _segmentMoveThumbs.Where(obj => !obj.SegmentVM.IsValid).ToList();
            // A thumb can match both conditions and so appear twice in this list. Except and
            // Remove still drop it once.
            threadSegmentThumbs.AddRange(_segmentMoveThumbs.Where(obj => !obj.GetIsDrag() && !_items.Contains(obj.SegmentVM)));
            // remove it
            _segmentMoveThumbs = _segmentMoveThumbs.Except(threadSegmentThumbs).ToList();
            // remove the visual child
            threadSegmentThumbs.ForEach(obj => _visualChildren.Remove(obj));

            // Find the invalid thumbs
            List<ConPointMoveThumb> threadPntThumbs = _pntMoveThumbs.Where(obj => obj.ModelConPoint == null).ToList();
            // Point thumbs are kept only while their segment or their junction is still selected
            // or while they are being dragged.
            threadPntThumbs.AddRange(_pntMoveThumbs.Where(obj => !obj.GetIsDrag() && !_items.Contains(obj.SegmentVM)
                && !_items.OfType<ConJunctionVM>().Any(j => j.ModelAsIConPoint == obj.ModelConPoint)));
            _pntMoveThumbs = _pntMoveThumbs.Except(threadPntThumbs).ToList();
            // remove the visual child
            threadPntThumbs.ForEach(obj => _visualChildren.Remove(obj));

            // Remove the items which is invalid
            List<ConItemVM> threadItems = _items.Where(obj => !obj.IsValid).ToList();
            // Items that are no longer valid are dropped after their thumbs, so those thumbs were
            // already removed by the rules above.
            _items = _items.Except(threadItems).ToList();
        }
        protected void UpdateSegment(ConItemVM item)
        {
            // This cleanup runs first so that stale thumbs are not given a selection state.
            RemoveInvalidThumbs();
            if (item is ConSegmentVM)
            {
                // Update the segment
                GetThumbsOf(item).ForEach(obj => obj.Selected(item.IsHighlighted, item.IsSelected));
            }
            else
            {
                // Update the points
                GetThumbsOf(item).OfType<ConPointMoveThumb>().ToList().ForEach(obj => 
                        obj.Selected(item.IsHighlighted, item.IsSelected));
            }
        }
        // if the item is segmentVM return its segment thumb and point thumbs
        protected  List<BaseConMoveThumb> GetThumbsOf(ConItemVM item)
        {
            List<BaseConMoveThumb> thumbs = new List<BaseConMoveThumb>();
            if (item is ConSegmentVM)
            {
                // Find the segment thumb of this item
                thumbs = thumbs.Union(_segmentMoveThumbs.Where(obj => obj.SegmentVM == (ConSegmentVM)item)).ToList();
                // Find the segment Points of this item
                thumbs = thumbs.Union(_pntMoveThumbs.Where(obj => obj.SegmentVM == (ConSegmentVM)item)).ToList();
            }
            else
            {
                // Find the segment Points of this item
                ConJunctionVM junction = item as ConJunctionVM;
                // For a junction this also finds the segment thumbs that touch it. UpdateSegment
                // applies only the point thumbs of this result.
                thumbs = thumbs.Union(_segmentMoveThumbs.Where(obj => obj.SegmentVM.ModelAsConSegmentM.HasPoint(junction.ModelAsIConPoint))).ToList();
                thumbs = thumbs.Union(_pntMoveThumbs.Where(obj => obj.ModelConPoint == junction.ModelAsIConPoint)).ToList();
            }

            return thumbs;
        }
        #endregion

        #region Overrides
        /// <summary>
        /// These overrides expose _visualChildren to WPF, so drawing and hit testing see exactly
        /// the thumbs held in that collection.
        /// </summary>
        protected override int VisualChildrenCount { get { return _visualChildren.Count; } }
        protected override Visual GetVisualChild(int index) { return _visualChildren[index]; }
        protected override Size ArrangeOverride(Size finalSize)
        {
            // Thumbs that have become invalid are removed before layout, so no thumb is arranged
            // for a segment that no longer exists.
            RemoveInvalidThumbs();

            // update the the threadSegmentThumbs
            foreach(ConSegmentMoveThumb threadSegmentThumb in _segmentMoveThumbs)
            {
                if(threadSegmentThumb.SegmentVM.IsValid)
                {
                    // Find the boundary
                    double minX = Math.Min(threadSegmentThumb.SegmentVM.StartPnt.X, threadSegmentThumb.SegmentVM.EndPnt.X);
                    double minY = Math.Min(threadSegmentThumb.SegmentVM.StartPnt.Y, threadSegmentThumb.SegmentVM.EndPnt.Y);
                    double maxX = Math.Max(threadSegmentThumb.SegmentVM.StartPnt.X, threadSegmentThumb.SegmentVM.EndPnt.X);
                    double maxY = Math.Max(threadSegmentThumb.SegmentVM.StartPnt.Y, threadSegmentThumb.SegmentVM.EndPnt.Y);
                    // if the horizontal thumb are too short, make it longer
                    if (threadSegmentThumb.SegmentVM.IsHorizontal)
                    {
                        // A short segment is stretched to one thickness, which leaves the thumb
                        // width at 0. This keeps the Rect size from going negative, because a
                        // negative width makes the Rect constructor throw. For a segment 20 long
                        // with thickness 5.5, the thumb starts 2.75 in from the left end and is
                        // 14.5 wide. This leaves the ends free for the point thumbs.
                        if (maxX - minX < _thumbThickness)
                            maxX = minX + _thumbThickness;
                        // leave half a thickness free at both ends of the thread
                        Rect finalRect = new Rect(
                            minX + _thumbThickness / 2, 
                            minY - _thumbThickness / 2, 
                            maxX - minX - _thumbThickness, 
                            _thumbThickness);
                        threadSegmentThumb.Arrange(finalRect);
                    }
                    else if (threadSegmentThumb.SegmentVM.IsVertical)
                    {
                        // The vertical case follows the same rule. A segment 2 long gets a thumb
                        // of height 0, and one 20 long gets a thumb 14.5 high.
                        if (maxY - minY < _thumbThickness)
                            maxY = minY + _thumbThickness;
                        // leave half a thickness free at both ends of the thread
                        Rect finalRect = new Rect(
                            minX - _thumbThickness / 2, 
                            minY + _thumbThickness / 2, 
                            _thumbThickness,
                            maxY - minY - _thumbThickness);
                        threadSegmentThumb.Arrange(finalRect);
                    }
                }
            }

            // update the pnt thumbs
            foreach(ConPointMoveThumb pntThumb in _pntMoveThumbs)
            {
                // A point thumb is a square one thickness wide, centred on its point. With
                // thickness 5.5 and a point at (100, 40), it covers 97.25 to 102.75 across and
                // 37.25 to 42.75 down.
                Rect finalRect = new Rect(
                    pntThumb.Position.X - _thumbThickness / 2,
                    pntThumb.Position.Y - _thumbThickness / 2,
                    _thumbThickness,
                    _thumbThickness);
                pntThumb.Arrange(finalRect);
            }
            return finalSize;
        }
        #endregion
        #region Event handlers
        protected void OnMouseButtonForwarder(object sender, RoutedEventArgs e)
        {
            // This handler is attached only to the preview button events, so the cast to
            // MouseButtonEventArgs holds.
            MouseButtonEventArgs meeArgs = (MouseButtonEventArgs)e;
            // Forward middle button response to the LayoutCanvas otherwise do nothing
            if(meeArgs.ChangedButton == MouseButton.Middle)
            {
                // The loop works on a copy, so if changing selection alters _items, the
                // enumeration is not affected.
                List<ConItemVM> items = _items.ToList();
                items.ForEach(obj => obj.IsSelected = false);
                items.ForEach(obj => obj.IsHighlighted = false);
                // The middle button first clears selection and highlight, then hands the same
                // event to the canvas. Other buttons stay with the thumbs.
                _canvas.RaiseEvent(e);
            }
        }
        protected void OnMouseWheelForwarder(object sender, RoutedEventArgs e)
        {
            // Wheel input is always passed on to the canvas, so scrolling or zooming still works
            // while the pointer is over a thumb.
            _canvas.RaiseEvent(e);
        }
        #endregion
    }
}
