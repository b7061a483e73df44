/*
 * Backs a message window with two behaviours. The IsBrightBackground flag records whether
 * BgTextBox has a bright solid background colour, and is checked once when that box loads. A hint
 * box shows over the search box only while the search box is unfocused and empty.
 */
namespace SafePLCApp.MVVM.View {
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using SafePLC.Core.Utilities;

    public partial class MessageWindowVDX {
        /// <summary>
        /// The property is registered without metadata, so it defaults to false and stays false
        /// when the background is not a solid colour brush.
        /// </summary>
        public static readonly DependencyProperty IsBrightBackgroundProperty =
            DependencyProperty.Register("IsBrightBackground", typeof(bool), typeof(MessageWindowVDX));

        public bool IsBrightBackground
        {
            get {
                return (bool)GetValue(IsBrightBackgroundProperty);
            }
            set {
                SetValue(IsBrightBackgroundProperty, value);

            }
        }

        public MessageWindowVDX() {
            InitializeComponent();

            BgTextBox.Loaded += BgTextBoxOnLoaded;
        }

        private void BgTextBoxOnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            if (((TextBox) sender).Background is SolidColorBrush background)
            {
                IsBrightBackground = ColorUtils.IsBrightColor(background.Color);
            }
        }

        private void SearchTextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) {
            if (FindName("HintTextBox") is TextBox currentOpTypeHintTextBox)
                currentOpTypeHintTextBox.Visibility = Visibility.Hidden;
        }

        private void SearchTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) {
            // Both controls are found by name, and if either is absent the hint is left as it is;
            // text made only of spaces counts as non-empty, so the hint stays hidden.
            if (FindName("HintTextBox") is TextBox currentOpTypeHintTextBox && FindName("SearchTextBox") is TextBox textBox) {
                if (string.IsNullOrEmpty(textBox.Text))
                    currentOpTypeHintTextBox.Visibility = Visibility.Visible;
            }
        }
    }
}
