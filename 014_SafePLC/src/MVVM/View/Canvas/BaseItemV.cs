using System.Windows.Controls;

namespace SafePLC.MVVM.View.Canvas
{
    /// <summary>
    /// Base of the views of the items on a canvas: a ContentControl whose DataContext is the
    /// item's view model. The move and resize thumbs in its template find it as their item
    /// (BaseThumb.GetBaseItem); its look comes from the styles in ItemViewStyle.xaml.
    /// </summary>
    class BaseItemV : ContentControl
    {
    }
}
