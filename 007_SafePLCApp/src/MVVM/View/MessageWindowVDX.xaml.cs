/*
 * Exposes, as a bindable flag, whether the BgTextBox background colour is bright; the flag is
 * computed once, when that box loads. It also hides a hint box while the search box has keyboard
 * focus and shows the hint again when focus leaves an empty search box.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SafePLC.Core.Services;
using SafePLC.Core.Utilities;

namespace SafePLCApp.MVVM.View
{
    public partial class MessageWindowVDX : UserControl
    {
        /// <summary>
        /// Registered without metadata, so the value stays false until the load handler sets it.
        /// </summary>
        public static readonly DependencyProperty IsBrightBackgroundProperty =
            DependencyProperty.Register(nameof(IsBrightBackground), typeof(bool), typeof(MessageWindowVDX));

        public bool IsBrightBackground
        {
            get { return (bool)GetValue(IsBrightBackgroundProperty); }
            set { SetValue(IsBrightBackgroundProperty, value); }
        }

        public MessageWindowVDX()
        {
            InitializeComponent();
            BgTextBox.Loaded += BgTextBoxOnLoaded;
        }

        private void BgTextBoxOnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Only a SolidColorBrush has a single colour to test; any other brush, or no brush,
            // leaves the flag unchanged.
            var title = (sender as TextBox)?.Background as SolidColorBrush;
            if (title != null)
                IsBrightBackground = ColorUtils.IsBrightColor(title.Color);
        }

        private void SearchTextBox_GotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            var HintTextBox = this.FindName("HintTextBox") as System.Windows.Controls.TextBox;

            if (HintTextBox != null) HintTextBox.Visibility = System.Windows.Visibility.Hidden;
        }

        private void SearchTextBox_LostKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            // Both boxes are looked up by name, and if either is missing the hint is left as it
            // is. The hint reappears only when the search text is null or empty, so typed text
            // keeps it hidden.
            var HintTextBox    = this.FindName("HintTextBox")    as System.Windows.Controls.TextBox;
            var SearchTextBox = this.FindName("SearchTextBox") as System.Windows.Controls.TextBox;

            if ((HintTextBox != null)&&(SearchTextBox != null))
            {
                if (string.IsNullOrEmpty(SearchTextBox.Text)) HintTextBox.Visibility = Visibility.Visible;
            }
        }
    }
}
