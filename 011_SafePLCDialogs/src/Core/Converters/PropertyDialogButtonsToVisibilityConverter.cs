/*
 * Decides whether a dialog button is visible from a DialogButtons value and the button name given
 * as the converter parameter.
 */
using System;
using System.Windows;
using System.Windows.Data;
using SafePLCDialogs.Core.Enums;

namespace SafePLCDialogs.Core.Converters
{
    public class PropertyDialogButtonsToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxing cast: a null or non-DialogButtons value throws.
            var dialogButtons = (DialogButtons)value;
            var para = parameter as string;

            // if parameter is null or empty
            if (string.IsNullOrEmpty(para))
            {
                // With no button name, every set except Custom is visible.
                return dialogButtons == DialogButtons.Custom
                    ? Visibility.Collapsed
                    : Visibility.Visible;
            }

            switch (dialogButtons)
            {
                case DialogButtons.Ok:
                    // Names are compared case-sensitively, so a parameter of "Ok" collapses.
                    return para == "OK" ? Visibility.Visible : Visibility.Collapsed;

                case DialogButtons.Cancel:
                    return para == "Cancel" ? Visibility.Visible : Visibility.Collapsed;

                case DialogButtons.OkCancel:
                    return para == "OK" || para == "Cancel" ? Visibility.Visible : Visibility.Collapsed;

                case DialogButtons.Custom:
                    return Visibility.Collapsed;

                // OkApplyCancel reaches this branch, so any named button is shown, including names
                // such as "Apply".
                default:
                    return Visibility.Visible;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only: writing back throws.
            throw new NotImplementedException();
        }
    }
}
