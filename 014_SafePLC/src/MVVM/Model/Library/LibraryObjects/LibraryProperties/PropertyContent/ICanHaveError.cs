/*
 * Adds a line to an error string that the caller passes by ref.
 */
namespace SafePLC.MVVM.Model.Library.LibraryObjects.LibraryProperties.PropertyContent
{
    interface ICanHaveError
    {
        void AddErrorLine(ref string error, string add);
    }
}
