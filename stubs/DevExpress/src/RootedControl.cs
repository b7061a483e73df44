// Stand-in for DevExpress WPF: a helper base of the stand-in's controls, which build their look in code.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DevExpress.Xpf.Core.Native
{
    /// <summary>A control that draws one element of its own, built in code.</summary>
    public abstract class RootedControl : Control
    {
        private FrameworkElement _root;

        protected FrameworkElement Root
        {
            get { return _root; }
            set
            {
                if (_root != null)
                    RemoveVisualChild(_root);
                _root = value;
                if (_root != null)
                    AddVisualChild(_root);
                InvalidateMeasure();
            }
        }

        protected override int VisualChildrenCount => _root == null ? 0 : 1;

        protected override Visual GetVisualChild(int index) => _root;

        protected override Size MeasureOverride(Size constraint)
        {
            if (_root == null)
                return new Size();
            _root.Measure(constraint);
            return _root.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            _root?.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }
    }

}
