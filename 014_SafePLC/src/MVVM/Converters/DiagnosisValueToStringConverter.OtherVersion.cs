using System;
using System.Windows.Data;
using SafePLC.MVVM.ViewModel.DeviceInterface.Diagnosis;

namespace SafePLC.MVVM.Converters
{
    /// <summary>
    /// This converter takes a short amd converts it to a string
    /// Where -1 is shown as "-".  This is used for Variables
    /// in the Diangostics box.
    /// </summary>
    class DiagnosisValueToStringConverter : IValueConverter
    {
        #region constats

        private const String NotValidString = "-";

        #endregion

        #region IValueConverter Members

        /// <summary>
        /// The value must be a boxed short; any other type, including int, throws on unboxing. For
        /// example, -1 gives "-" and 42 gives "42".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((short)value == -1) return NotValidString;
            return value.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    #endregion
}
