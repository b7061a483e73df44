using System;
using System.Windows.Data;
using SafePLC.Core;

namespace SafePLCApp.MVVM.Converters
{
    /// <summary>
    /// Names a save-document setting for the settings window: the localized text
    /// "IDS_SaveDocumentSetting_&lt;value&gt;" (e.g. IDS_SaveDocumentSetting_EmbeddedLibrary).
    /// </summary>
    public class SaveDocumentSettingToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value == null ? string.Empty : LocalizationMgr.GetString("IDS_SaveDocumentSetting_" + value, false);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
