/*
 * Makes a TextBox act as a read-only label until it is double-clicked, then lets it be edited in
 * place. OnAttached sets the read-only state and hooks three events: a double-click turns editing
 * on, and losing focus or pressing Return turns it off, each time restoring IsReadOnly and the
 * arrow cursor together. OnDetaching removes the same three handlers.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SafePLC.MVVM.View.DataTreeViewScheme.Behaviors
{
    public class DxTabItemHeaderTextBoxBehavior :
        System.Windows.Interactivity.Behavior<TextBox>
    {
        public static readonly DependencyProperty DefaultCursorProperty =
            DependencyProperty.Register(
                nameof(DefaultCursor),
                typeof(Cursor),
                typeof(DxTabItemHeaderTextBoxBehavior),
                new PropertyMetadata(null));

        public Cursor DefaultCursor
        {
            get => (Cursor)GetValue(DefaultCursorProperty);
            set => SetValue(DefaultCursorProperty, value);
        }

        protected override void OnAttached()
        {
            // Starts read-only with an arrow cursor so the box looks like plain header text.
            AssociatedObject.IsReadOnly = true;
            AssociatedObject.Cursor = Cursors.Arrow;
            AssociatedObject.MouseDoubleClick += AssociatedObject_MouseDoubleClick;
            AssociatedObject.LostFocus += AssociatedObject_LostFocus;
            AssociatedObject.KeyDown += AssociatedObject_KeyDown;
            base.OnAttached();
        }

        private void AssociatedObject_KeyDown(object sender, KeyEventArgs e)
        {
            // Return ends editing directly, since clearing keyboard focus alone does not raise LostFocus.
            if (e.Key == Key.Return)
            {
                AssociatedObject.IsReadOnly = true;
                AssociatedObject.Cursor = Cursors.Arrow;
                Keyboard.ClearFocus();
            }
        }

        protected override void OnDetaching()
        {
            AssociatedObject.LostFocus -= AssociatedObject_LostFocus;
            AssociatedObject.MouseDoubleClick -= AssociatedObject_MouseDoubleClick;
            AssociatedObject.KeyDown -= AssociatedObject_KeyDown;
            base.OnDetaching();
        }

        /// <summary>
        /// Switches to editing with the I-beam cursor, write access, keyboard focus and the caret
        /// after the last character, so typing appends; for text of length 5 the caret goes to
        /// index 5.
        /// </summary>
        private void AssociatedObject_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            AssociatedObject.Cursor = Cursors.IBeam;
            AssociatedObject.IsReadOnly = false;
            AssociatedObject.Focus();
            AssociatedObject.CaretIndex = AssociatedObject.Text.Length;
        }

        private void AssociatedObject_LostFocus(object sender, RoutedEventArgs e)
        {
            AssociatedObject.IsReadOnly = true;
            AssociatedObject.Cursor = Cursors.Arrow;
        }
    }
}
