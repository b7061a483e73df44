/*
 * Shows a data template over a FrameworkElement whose attached AdornerContentTemplate is set to a
 * non-null value. The change callback waits until the element is loaded and then adds a
 * ContentAdorner to the element's adorner layer. The adorner hosts one ContentControl, whose
 * template stays bound to the element's attached value and whose content is the element's
 * DataContext at that moment. Layout sizes the adorner to the adorned element and places the
 * content at its top-left corner.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Data;

namespace SafePLC.Core
{
	public class ContentAdorner : Adorner
	{
		private readonly VisualCollection _children;
		private readonly FrameworkElement _child;

		public ContentAdorner(UIElement adornedElement)
			: base(adornedElement)
		{
			_children = new VisualCollection(this);
			var cc = new ContentControl();
			var b = new Binding();
			b.Path = new PropertyPath(AdornerContentTemplateProperty);
			b.Source = adornedElement;
			cc.SetBinding(ContentControl.ContentTemplateProperty, b);
			// This is assigned once and not bound, so a later DataContext change on the element is
			// not reflected here.
			cc.Content = ((FrameworkElement)adornedElement).DataContext;
			_child = cc;
			_children.Add(_child);
			AddLogicalChild(_child);
		}

		public static DependencyProperty AdornerContentTemplateProperty =
			DependencyProperty.RegisterAttached(
				"AdornerContentTemplate",
				typeof(DataTemplate),
				typeof(ContentAdorner),
				new PropertyMetadata(null, OnAdornerContentTemplatePropertyChanged));

		public static DataTemplate GetAdornerContentTemplate(DependencyObject element)
		{
			if (element == null)
				return null;

			return (DataTemplate)element.GetValue(AdornerContentTemplateProperty);
		}

		public static void SetAdornerContentTemplate(DependencyObject element, DataTemplate value)
		{
			if (element == null)
				return;

			element.SetValue(AdornerContentTemplateProperty, value);
		}

		private static void OnAdornerContentTemplatePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var feSender = (FrameworkElement)sender;

			if (e.NewValue != null)
			{
				// The adorner layer is found by walking up the visual tree, which is only in place
				// once the element has loaded.
				if (feSender.IsLoaded)
					ApplyContentAdorner(feSender);
				else
					feSender.Loaded += OnAdornerTargetLoaded;
			}
		}

		private static void OnAdornerTargetLoaded(object sender, RoutedEventArgs e)
		{
			var feSender = (FrameworkElement)sender;
			// The handler is unhooked first so that a later Loaded on the same element does not
			// add a second adorner.
			feSender.Loaded -= OnAdornerTargetLoaded;
			ApplyContentAdorner(feSender);
		}

		private static void ApplyContentAdorner(FrameworkElement target)
		{
			var adornerLayer = AdornerLayer.GetAdornerLayer(target);
			if (adornerLayer == null)
				return;
			var wvkAdorner = new ContentAdorner(target);
			adornerLayer.Add(wvkAdorner);
		}

		protected override Visual GetVisualChild(int index)
		{
			return _children[index];
		}

		protected override int VisualChildrenCount
		{
			get { return _children.Count; }
		}

		protected override Size MeasureOverride(Size constraint)
		{
			_child.Measure(constraint);
			// Reporting the adorned element's size makes the adorner cover it exactly, whatever
			// size the content asks for.
			return AdornedElement.RenderSize;
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			var p = new Point(0, 0);
			var rect = new Rect(p, finalSize);
			_child.Arrange(rect);
			return _child.RenderSize;
		}
	}
}
