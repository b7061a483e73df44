namespace SafePLC.MVVM.View.Canvas
{
    /// <summary>
    /// View of an item (device, peripheral, terminal ...) on a canvas; its template shows the
    /// library drawing of the item, its connectors and its move and resize thumbs.
    /// </summary>
    class ItemV : BaseItemV
    {
    }
}
