namespace SafePLC.MVVM.Model
{
    /// <remarks>
    /// Default connection style in meant to be alredy ignoring selection,
    /// color and width anomalities
    /// </remarks>
    enum ConnectionStyle { eDefault, eDashed, eDoubleOneDashed, eTransparent };
}
