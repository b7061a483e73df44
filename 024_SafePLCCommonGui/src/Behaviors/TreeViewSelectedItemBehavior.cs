/*
 * Exposes the tree view's read-only SelectedItem as a bindable dependency property. The flow goes
 * one way: each SelectedItemChanged copies the new item into SelectedItem. Setting SelectedItem
 * from a binding triggers no change callback and selects nothing in the tree.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace SafePLC.Common.Gui.Behaviors
{
    public class TreeViewSelectedItemBehavior : Behavior<TreeView>
    {
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
            "SelectedItem",
            typeof(object),
            typeof(TreeViewSelectedItemBehavior),
            new PropertyMetadata(null)
        );

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.SelectedItemChanged += AssociatedObject_OnSelectedItemChanged;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.SelectedItemChanged -= AssociatedObject_OnSelectedItemChanged;
            base.OnDetaching();
        }

        void AssociatedObject_OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            SelectedItem = e.NewValue;
        }
    }
}
