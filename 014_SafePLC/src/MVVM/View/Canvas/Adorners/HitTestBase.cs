/*
 * Runs a visual-tree hit test on a CanvasV and passes each hit visual, with its geometry
 * intersection detail, to the derived OnObjectHit. Derived classes may replace the default point
 * test with other parameters or filter visuals.
 */
using System.Windows;
using System.Windows.Media;

namespace SafePLC.MVVM.View.Canvas.Adorners
{
    abstract class HitTestBase
    {
        /// <summary>
        /// Set before the tree walk so OnObjectHit can read the query point.
        /// </summary>
        protected Point _pnt;
        protected abstract bool OnObjectHit(DependencyObject o, IntersectionDetail detail);
        
        public void HitTest(CanvasV canvas, Point pnt)
        {
            this._pnt = pnt;
            VisualTreeHelper.HitTest(
                canvas,
                OnFilterObject,
                OnHitTestResult,
                OnGetHitTestParameters(pnt));
        }

        private HitTestResultBehavior OnHitTestResult(HitTestResult result)
        {
            // Point hits carry no geometry detail, so NotCalculated is passed for them.
            IntersectionDetail detail = IntersectionDetail.NotCalculated;
            var res = result as GeometryHitTestResult;
            if (res != null)
            {
                detail = res.IntersectionDetail;
            }
            // OnObjectHit returning false stops the walk; true goes on to further visuals.
            if (!OnObjectHit(result.VisualHit, detail))
            {
                return HitTestResultBehavior.Stop;
            }
            return HitTestResultBehavior.Continue;
        }

        protected virtual HitTestParameters OnGetHitTestParameters(Point pnt)
        {
            return new PointHitTestParameters(pnt);
        }

        protected virtual HitTestFilterBehavior OnFilterObject(DependencyObject o)
        {
            return HitTestFilterBehavior.Continue;
        }
    }
}
