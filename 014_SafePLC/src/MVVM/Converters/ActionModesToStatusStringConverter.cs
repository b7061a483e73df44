/*
 * Turns an ActionModes value into localized status text for a WPF binding, and works in one
 * direction only.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using SafePLC.Core;

namespace SafePLC.MVVM.Converters
{
    class ActionModesToStatusStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or any value that is not an ActionModes is treated as None, so it shows no
            // text.
            var o = (value is ActionModes)
                ? (ActionModes) value
                : ActionModes.None;

            switch (o)
            {
                case ActionModes.None:
                    // None gives an empty string, not the text that the default case returns.
                    return string.Empty;
                case ActionModes.PanMode:
                    return LocalizationMgr.GetString("IDS_Action_Pan_Mode", true);
                case ActionModes.PastingMode:
                    return LocalizationMgr.GetString("IDS_Action_Pasting_Mode", true);
                case ActionModes.DrawingConnectionMode:
                    return LocalizationMgr.GetString("IDS_Action_Drawing_Connection_Mode", true);
                default:
                    // Reached for any other ActionModes value, including integers cast to the
                    // enum.
                    return LocalizationMgr.GetString("IDS_Action_None", true);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Throws, so bindings that use this converter must not write back.
            throw new NotImplementedException();
        }
    }
}
