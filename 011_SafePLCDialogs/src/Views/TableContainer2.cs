/*
 * Extends TableContainer with a fourth boolean flag, ShowAdditionalPlusMinus, and applies its own
 * style.
 */
using System.Windows;

namespace SafePLCDialogs.Views
{
    public class TableContainer2 : TableContainer
    {
        public static readonly DependencyProperty ShowAdditionalPlusMinusProperty = DependencyProperty.Register("ShowAdditionalPlusMinus", typeof(bool), typeof(TableContainer2), new PropertyMetadata(false));

        public bool ShowAdditionalPlusMinus
        {
            get { return (bool)GetValue(ShowAdditionalPlusMinusProperty); }
            set { SetValue(ShowAdditionalPlusMinusProperty, value); }
        }

        public TableContainer2()
        {
            // Replaces the style that the base constructor, which runs first, has set.
            Style = SafePlcDialogsAdapter.GetStyle("TableContainer2Style");
        }
    }
}
