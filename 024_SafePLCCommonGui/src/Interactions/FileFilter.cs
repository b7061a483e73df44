/*
 * Title and extension pair that becomes one entry of a file dialog filter.
 */
namespace SafePLC.Common.Gui.Interactions
{
    public struct FileFilter
    {
        public string Title { get; set; }
        public string Extension { get; set; }
    }
}
