/*
 * Code-behind for the message window. It sets IsBrightBackground from the background colour of
 * BgTextBox once that box has loaded. It also hides a hint over the search box while the box has
 * focus, and shows the hint again when focus leaves an empty box.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using SafePLC.Core.Utilities;

namespace SafePLC.MVVM.View
{
    public partial class MessageWindowV
    {
        /// <summary>
        /// No metadata is given, so the default is false. It stays false if the background is not a
        /// SolidColorBrush.
        /// </summary>
        public static readonly DependencyProperty IsBrightBackgroundProperty =
            DependencyProperty.Register("IsBrightBackground", typeof(bool), typeof(MessageWindowV));

        public bool IsBrightBackground
        {
            get { return (bool)GetValue(IsBrightBackgroundProperty); }
            set { SetValue(IsBrightBackgroundProperty, value); }
        }

        public MessageWindowV()
        {
            InitializeComponent();
            // This subscription has to follow InitializeComponent, because BgTextBox is created
            // there.
            BgTextBox.Loaded += BgTextBoxOnLoaded;
        }

        void BgTextBoxOnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Gradient or other non-solid brushes skip this, leaving the property unchanged.
            if (((TextBox)sender).Background is SolidColorBrush scb)
            {
                IsBrightBackground = ColorUtils.IsBrightColor(scb.Color);
            }
        }

        private void SearchTextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (this.FindName("HintTextBox") is TextBox textBox)
            {
                textBox.Visibility = Visibility.Collapsed;
            }
        }

        private void SearchTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            TextBox hintTextBox = this.FindName("HintTextBox") as TextBox;
            TextBox searchTextBox = this.FindName("SearchTextBox") as TextBox;
            // Typed text keeps the hint hidden; it returns only for a null or empty search text.
            if (hintTextBox != null && searchTextBox != null && string.IsNullOrEmpty(searchTextBox.Text))
            {
                hintTextBox.Visibility = Visibility.Visible;
            }
        }
    }
}
