using System.Windows.Media;

namespace SafePmt.Application.Core.ShellInterfaces
{
    public enum IconSource
    {
        Static,
        FileResource,
        // Both take the icon from the images of the open PMT file.
        CurrentFile,
        Library,
    }

    /// <summary>
    /// The overload without a source leaves the choice of icon source to the implementation.
    /// </summary>
    public interface IIconProvider
    {
        ImageSource GetIcon(string key);
        ImageSource GetIcon(string key, IconSource source);
    }
}
