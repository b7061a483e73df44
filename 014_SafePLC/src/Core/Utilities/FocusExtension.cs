/*
 * Defines an attached IsFocused flag that lets a binding drive keyboard focus: true makes the
 * element focusable and focuses it, false makes it unfocusable.
 */
using System.Windows;

namespace SafePLC.Core.Utilities
{
    internal class FocusExtension
    {
        public static bool GetIsFocused(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsFocusedProperty);
        }



        public static void SetIsFocused(DependencyObject obj, bool value)
        {
            obj.SetValue(IsFocusedProperty, value);
        }




        public static readonly DependencyProperty IsFocusedProperty =
            DependencyProperty.RegisterAttached("IsFocused", typeof(bool), typeof(FocusExtension),
                new UIPropertyMetadata(false, OnIsFocusedPropertyChanged));


        /// <summary>
        /// Runs only when the value changes, so setting true twice does not refocus; d must be a
        /// UIElement or the cast throws.
        /// </summary>
        private static void OnIsFocusedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var uie = (UIElement)d;
            if ((bool)e.NewValue)
            {
                uie.Focusable = true;
                uie.Focus();
            }
            else
                uie.Focusable = false;
        }
    }
}
