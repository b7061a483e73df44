using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Data;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Library;

namespace SafePLC.MVVM.View.Helpers
{
    /// <summary>
    /// Picks the library root objects of one scheme type out of the library's dictionary:
    /// values[0] the dictionary, values[1] the scheme type of the view, values[2] the active scheme
    /// type (used when the view serves no scheme type of its own).
    /// </summary>
    internal class SchemeLibraryObjectsConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var roots = values[0] as IDictionary<SchemeTypeM, ObservableCollection<LibraryObjectVM>>;
            if (roots == null || values.Length < 3 || !(values[1] is SchemeTypeM) || !(values[2] is SchemeTypeM))
                return null;
            SchemeTypeM schemeType = (SchemeTypeM)values[1] != SchemeTypeM.NotDefined ? (SchemeTypeM)values[1] : (SchemeTypeM)values[2];
            ObservableCollection<LibraryObjectVM> objects;
            return roots.TryGetValue(schemeType, out objects) ? objects : null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
