using System;
using System.Globalization;
using System.Windows.Data;

namespace SafePLC.MVVM.Converters
{
    /// <summary>
    /// Converter for PixelLength to Unit-Length ("/mm) and vice versa
    /// </summary>
    public class PixelLengthToLengthConverter : IValueConverter
    {
        /// <summary>
        /// Converts PixelLength to Length
        /// </summary>
        /// <param name="value">The length in pixels</param>
        /// <param name="targetType">Not used</param>
        /// <param name="parameter">Not used</param>
        /// <param name="culture">Not used</param>
        /// <returns>Length as Number-Format in (mm, ")</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed double; other numeric types throw on the cast.
            var val = (double) value;

            // The unit is read on every conversion, so a changed setting applies the next time the
            // binding updates.
            var unit = AppInfo.SettingFile.PrintingSettings.Unit;

            //convert depending on the unit
            return unit switch
            {
                @"""" => // inch
                    // 1 inch = 96 px
                    val / 96,
                "mm" => // metric
                    // 1 inch = 96 px
                    // 1 inch = 25.4 mm
                    (val / 96 * 25.4),
                _ => (object)0
            };
        }

        /// <summary>
        /// Converts Length to PixelLength
        /// </summary>
        /// <param name="value">The length in the unit of the settings</param>
        /// <param name="targetType">Not used</param>
        /// <param name="parameter">Not used</param>
        /// <param name="culture">Not used</param>
        /// <returns>Pixel-Length as double</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var val = System.Convert.ToDouble(value);

            // Must use the same unit as Convert so a round trip returns the pixel value, e.g. 25.4
            // mm -> 96 px -> 25.4 mm.
            var unit = AppInfo.SettingFile.PrintingSettings.Unit;

            //convert depending on the unit
            return unit switch
            {
                @"""" => // inch
                    // 1 inch = 96 px
                    val * 96,
                "mm" => // metric
                    // 1 inch = 96 px
                    // 1 inch = 25.4 mm
                    (val * 96 / 25.4),
                _ => (object)0
            };
        }
    }
}
