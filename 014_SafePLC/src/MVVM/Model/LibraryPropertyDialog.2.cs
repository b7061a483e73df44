using System.Windows;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;


namespace SafePLC.MVVM.Model
{
    /// <summary>
    /// Describes compilation property
    /// </summary>
    class LibraryPropertyDialog : LibraryPropertyString
    {
        /// <summary>
        /// Adds no members; a dialog property has the same defaults, migrations and fallback rules
        /// as a string property.
        /// </summary>
        public LibraryPropertyDialog()
        {
        }
    }
}
