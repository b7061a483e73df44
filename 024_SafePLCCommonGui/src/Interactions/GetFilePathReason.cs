/*
 * Tells a file-path request whether the file is opened or saved.
 */
namespace SafePLC.Common.Gui.Interactions
{
    public enum GetFilePathReason
    {
        OpenFile,
        SaveFile
    }
}
