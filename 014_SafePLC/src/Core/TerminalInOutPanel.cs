/*
 * Draws a terminal's outline as two arrow-shaped geometries, NormalData and ReversedData, sized to
 * the width of its label. A change of TextBlockActualWidth adds 16 to the width and stores the
 * result in the IBaseTerminalInOutVM's TextSize. Both geometries are then rebuilt from TextSize,
 * and IsIn picks which end carries the arrow tip.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SafePLC.Core.Interfaces;

namespace SafePLC.Core
{
    public class TerminalInOutPanel : ContentPresenter
    {
        public static readonly DependencyProperty NormalDataProperty =
            DependencyProperty.Register("NormalData", typeof(Geometry), typeof(TerminalInOutPanel), new PropertyMetadata(null));

        public Geometry NormalData
        {
            get { return (Geometry)GetValue(NormalDataProperty); }
            set { SetValue(NormalDataProperty, value); }
        }

        public static readonly DependencyProperty ReversedDataProperty =
            DependencyProperty.Register("ReversedData", typeof(Geometry), typeof(TerminalInOutPanel), new PropertyMetadata(null));

        public Geometry ReversedData
        {
            get { return (Geometry)GetValue(ReversedDataProperty); }
            set { SetValue(ReversedDataProperty, value); }
        }

        public static readonly DependencyProperty TextBlockActualWidthProperty =
            DependencyProperty.Register("TextBlockActualWidth", typeof(double), typeof(TerminalInOutPanel), new PropertyMetadata(0.0, OnTextBlockActualWidthChanged));
        private static void OnTextBlockActualWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var panel = d as TerminalInOutPanel;
            if (panel == null)
                return;

            if(double.IsNaN((double)e.NewValue))
                return;

            var topMargin = 8;
            var bottomMargin = 8;
            double newWidth = (double)e.NewValue + topMargin + bottomMargin;

            var vm = panel.DataContext as IBaseTerminalInOutVM;
            if (vm == null)
                return;
            
            // An old value of 0 marks the first measurement. That first change leaves the view
            // model's TextSize as it was, so the paths use the stored size, and later changes
            // overwrite it. For example, a label width of 44 gives a TextSize of 60.
            if((double)e.OldValue !=0)
                vm.TextSize = newWidth;

            panel.UpdatePaths(vm.TextSize);
        }
        public double TextBlockActualWidth
        {
            get { return (double)GetValue(TextBlockActualWidthProperty); }
            set { SetValue(TextBlockActualWidthProperty, value); }
        }

        public static readonly DependencyProperty IsInProperty =
            DependencyProperty.Register("IsIn", typeof(bool), typeof(TerminalInOutPanel), new PropertyMetadata(false));
        /// <summary>
        /// This is read only when the width changes; IsIn has no change callback, so changing it
        /// alone does not redraw the shapes.
        /// </summary>
        public bool IsIn
        {
            get { return (bool)GetValue(IsInProperty); }
            set { SetValue(IsInProperty, value); }
        }

        private void UpdatePaths(double eleNewWidth)
        {
            var newWidth = eleNewWidth;

            if (IsIn)
            {
                // All shapes are 14 high, with the tip at mid-height 7. With a width of 60 the
                // normal shape is a box from 0 to 50 whose tip points right at x 58. The reversed
                // shape spans from 61 to 10 with its tip pointing left at x 2.
                NormalData = Geometry.Parse(string.Format(CultureInfo.InvariantCulture, "M 0,0 L {0},0 L {1},7 L {0},14 L 0,14 L 0,0", newWidth - 10, newWidth - 2));           //10=8+2
                ReversedData = Geometry.Parse(string.Format(CultureInfo.InvariantCulture, "M {0},0 L 10,0 L 2,7 L 10,14 L {0},14 L {0},0", newWidth + 1));
            }
            else
            {
                // For outputs, the normal shape points left with its tip at x 4, and the reversed
                // shape points right with its tip at width minus 4.
                NormalData = Geometry.Parse(string.Format(CultureInfo.InvariantCulture, "M {0},0 L 12,0 L 4,7 L 12,14 L {0},14 L {0},0", newWidth - 1));
                ReversedData = Geometry.Parse(string.Format(CultureInfo.InvariantCulture, "M 0,0 L {0},0 L {1},7 L {0},14 L 0,14 L 0,0", newWidth - 12, newWidth - 4));
            }
        }
    }
}
