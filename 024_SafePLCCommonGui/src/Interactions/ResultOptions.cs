/*
 * Holds a single answer, not flags; Ok is 3 here but 4 in RequestOptions.
 */
namespace SafePLC.Common.Gui.Interactions
{
    public enum ResultOptions
    {
        None   = 0,
        Yes    = 1,
        No     = 2,
        Ok     = 3,
        Cancel = 4
    }
}
