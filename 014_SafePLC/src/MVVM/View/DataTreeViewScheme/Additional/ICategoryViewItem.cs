/*
 * Declares a view item that carries a settable double width and a string name.
 */
namespace SafePLC.MVVM.View.DataTreeViewScheme.Additional
{
    internal interface ICategoryViewItem
    {
        double Width { get; set; }
        string Name { get; set; }
    }
}
