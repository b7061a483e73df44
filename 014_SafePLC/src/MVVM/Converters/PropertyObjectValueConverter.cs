/*
 * Converts property values between the model and the view. The runtime type of the converter
 * parameter (PropertyBool, PropertyInt and so on) decides which value type is expected. A null
 * argument or a type that does not match produces an exception object, which is returned as the
 * converted value instead of being thrown. ConvertBack covers fewer kinds than Convert: icons and
 * content have no way back.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using SafePLC.MVVM.Model;

namespace SafePLC.MVVM.Converters
{
    internal class PropertyObjectValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Both null checks run before the type dispatch, so a null value always yields
            // InvalidDataException, whatever the parameter.
            if (parameter == null)
                return new InvalidDataException();
            if (value == null)
                return new InvalidDataException();

            if (parameter is PropertyBool)
            {
                if (value is bool)
                {
                    // bool.FalseString and bool.TrueString are "False" and "True", so the view
                    // receives text rather than a bool.
                    if (!(bool)value)
                        return bool.FalseString;

                    return bool.TrueString;
                }
            }
            else if (parameter is PropertyEnum)
            {
                if (value is string)
                {
                    return (string)value;
                }
            }
            else if (parameter is PropertyInt)
            {
                if (value is int)
                {
                    return (int)value;
                }
            }
            else if (parameter is PropertyUInt)
            {
                if (value is uint)
                {
                    return (uint)value;
                }
            }
            else if (parameter is PropertyFloat)
            {
                if (value is double)
                {
                    return (double)value;
                }
            }
            else if (parameter is PropertyIcon)
            {
                if (value is BitmapImage)
                {
                    return (BitmapImage)value;
                }
            }
            else if (parameter is PropertyContent)
            {
                if (value is FrameworkElement)
                {
                    return (FrameworkElement)value;
                }
            }
            else if (parameter is PropertyString)
            {
                if (value is string)
                {
                    return (string)value;
                }
            }

            // Reached when the parameter is none of the listed kinds, or when the value's runtime
            // type differs. For example, PropertyInt with a boxed long 5 or a string "5" ends
            // here.
            return new InvalidCastException();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter == null)
                return new InvalidDataException();
            if (value == null)
                return new InvalidDataException();

            // Only the bool kind accepts text and parses it. Every other kind requires the value
            // to already have its exact target type.
            if (parameter is PropertyBool)
            {
                if (value is bool)
                {
                    return value;
                }
                else if (value is string)
                {
                    try
                    {
                        // Convert.ToBoolean accepts "true" or "false" without regard to case. Text
                        // such as "1" or "yes" throws FormatException, which becomes an
                        // InvalidCastException object.
                        return System.Convert.ToBoolean((string)value);
                    }
                    catch (FormatException)
                    {
                        return new InvalidCastException();
                    }
                }
            }
            else if (parameter is PropertyEnum)
            {
                if (value is string)
                {
                    return value;
                }
            }
            else if (parameter is PropertyString)
            {
                if (value is string)
                {
                    return (string)value;
                }
            }
            else if (parameter is PropertyInt)
            {
                if (value is int)
                {
                    return (int)value;
                }
            }
            else if (parameter is PropertyUInt)
            {
                if (value is uint)
                {
                    return (uint)value;
                }
            }
            else if (parameter is PropertyFloat)
            {
                if (value is double)
                {
                    return (double)value;
                }
            }
            // PropertyIcon and PropertyContent have no branch here, so converting them back always
            // lands on this result.
            return new InvalidCastException();
        }
    }
}
