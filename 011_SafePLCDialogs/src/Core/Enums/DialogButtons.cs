/*
 * Button sets a dialog can show; OkCancel is the default value.
 */
namespace SafePLCDialogs.Core.Enums
{
    public enum DialogButtons
    {
        OkCancel,
        Ok,
        Cancel,
        OkApplyCancel,
        Custom
    }
}
