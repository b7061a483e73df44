/*
 * Public view of an encoder combination, exposing two definition attributes.
 */
namespace SafePLC.LibraryProvider.LibraryObjects.Interfaces
{
    public interface IEncoderCombination : ILibraryObject
    {
        string ModuleIndent { get; }
        string ECatRevision { get; }
    }
}
