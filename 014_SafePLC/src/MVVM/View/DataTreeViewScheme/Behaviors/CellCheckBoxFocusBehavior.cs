/*
 * Moves keyboard focus to a CheckBox when a bound flag turns true. The IsCellFocused dependency
 * property's change callback passes the new value to the behavior instance. That instance then
 * calls Focus on its attached CheckBox, unless it is not yet attached.
 */
using System;
using System.Windows.Controls;

using System.Windows;
using System.Windows.Interactivity;

namespace SafePLC.MVVM.View.DataTreeViewScheme.Behaviors
{
    internal class CellCheckBoxFocusBehavior : Behavior<CheckBox>
    {
        /// <summary>
        /// Defaults to false. The callback runs only on a real value change, so setting true while
        /// already true does not refocus, and false does nothing.
        /// </summary>
        public static readonly DependencyProperty IsCellFocusedProperty =
            DependencyProperty.Register("IsCellFocused", typeof(Boolean), typeof(CellCheckBoxFocusBehavior),
            new PropertyMetadata(false, new PropertyChangedCallback(OnCellFocusedChanged)));

        public Boolean IsCellFocused
        {
            get
            {
                return (Boolean)GetValue(IsCellFocusedProperty);
            }
            set
            {
                SetValue(IsCellFocusedProperty, value);
            }
        }

        static void OnCellFocusedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CellCheckBoxFocusBehavior)d).OnCellFocusChanged((Boolean)e.NewValue);
        }

        void OnCellFocusChanged(Boolean isFocused)
        {
            if (AssociatedObject == null)
            {
                return;
            }
            if (isFocused)
            {
                AssociatedObject.Focus();
            }
        }
    }
}
