/*
 * Code-behind for the global search panel. A hint text box lies over the search box: the hint
 * hides when the search box gets keyboard focus and comes back when focus leaves an empty box. The
 * scroll viewer takes mouse wheel input in the preview phase and scrolls itself.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SafePLC.MVVM.View
{
    /// <summary>
    /// Interaction logic for GlobalSearchV.xaml
    /// </summary>
    public partial class GlobalSearchV : UserControl
    {
        public GlobalSearchV()
        {
            InitializeComponent();
        }

        private void SearchTextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // If no element named HintTextBox is found, or it is not a TextBox, nothing happens.
            if (this.FindName("HintTextBox") is TextBox textBox)
            {
                textBox.Visibility = Visibility.Collapsed;
            }
        }

        private void SearchTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            TextBox hintTextBox = this.FindName("HintTextBox") as TextBox;
            TextBox searchTextBox = this.FindName("SearchTextBox") as TextBox;
            // Typed text keeps the hint hidden; only a null or empty search text brings it back.
            if (hintTextBox != null && searchTextBox != null && string.IsNullOrEmpty(searchTextBox.Text))
            {
                hintTextBox.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Reads scrolling events from the parent elements too, 
        /// so that it works even if the mouse hovers over non-clickable controls
        /// </summary>
        protected void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scv = sender as ScrollViewer;
            if (scv != null)
            {
                // A positive Delta means the wheel moved up, so subtracting it scrolls up; for
                // example, Delta 120 at offset 300 asks for offset 180. Handling the event keeps
                // child controls from acting on the same wheel turn.
                scv.ScrollToVerticalOffset(scv.VerticalOffset - e.Delta);
                e.Handled = true;
            }
        }
    }
}
