/*
 * Picks the DevExpress tab panel's new-button mode from a SchemeTypeM. DSafePlc, ExpansionOnly and
 * LibraryMacro schemes hide the button (NoWhere), and every other type shows it in the tab panel.
 * The conversion is one-way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using DevExpress.Xpf.Core;
using SafePLC.MVVM.Model;

namespace SafePLCApp.MVVM.Converters
{
    public class SchemeTypeToDXTabNewButtonModeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var type = (SchemeTypeM)value;

            return type == SchemeTypeM.DSafePlc || type == SchemeTypeM.ExpansionOnly || type == SchemeTypeM.LibraryMacro ? (object)NewButtonShowMode.NoWhere : NewButtonShowMode.InTabPanel;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
