using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace SafePLC.MVVM.View.Canvas.Adorners
{
    /// <summary>
    /// The rubber band of a window selection, drawn over the canvas; its mouse input goes to the
    /// canvas through BaseAdorner.
    /// </summary>
    class RubberbandAdorner : BaseAdorner
    {
        private readonly Rectangle _rectangle;

        public RubberbandAdorner(CanvasV canvasV)
            : base(canvasV)
        {
            // Dashed one-pixel highlight outline over a low-alpha fill, so items under the band
            // stay visible.
            _rectangle = new Rectangle
            {
                Stroke = SystemColors.HighlightBrush,
                StrokeThickness = 1,
                StrokeDashArray = new DoubleCollection { 2, 2 },
                Fill = new SolidColorBrush(Color.FromArgb(0x20, 0x33, 0x99, 0xFF))
            };
            GetAdornerCanvas().Children.Add(_rectangle);
            // The adorner canvas is the only visual child. VisualChildrenCount and GetVisualChild
            // must stay in step with this.
            AddVisualChild(GetAdornerCanvas());
        }

        /// <summary>
        /// The rectangle in canvas coordinates.
        /// </summary>
        public void SetRect(Rect rect)
        {
            // Left and Top are relative to the adorner canvas. That canvas is arranged over the
            // whole adorned element, so canvas coordinates carry over unchanged.
            System.Windows.Controls.Canvas.SetLeft(_rectangle, rect.Left);
            System.Windows.Controls.Canvas.SetTop(_rectangle, rect.Top);
            _rectangle.Width = rect.Width;
            _rectangle.Height = rect.Height;
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            // index is ignored because there is exactly one child.
            return GetAdornerCanvas();
        }

        protected override Size MeasureOverride(Size constraint)
        {
            GetAdornerCanvas().Measure(constraint);
            // Reports the adorned element's size rather than the band's, so the adorner always
            // covers the whole canvas.
            return AdornedElement.RenderSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // The inner canvas is arranged to the full final size so the positions set in SetRect
            // land where expected.
            GetAdornerCanvas().Arrange(new Rect(finalSize));
            return finalSize;
        }
    }
}
